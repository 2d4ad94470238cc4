/*
 * One named count for a CounterTypeEnum value, written by XmlSerializer under the type name
 * StatisticCounter.
 */
using System.Xml.Serialization;

namespace FenveLin.LoadStatistics
{
    [XmlType("StatisticCounter")]
    public class tStatisticCounter
    {
        public CounterTypeEnum CounterType { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Count { get; set; }

        public tStatisticCounter()
        {
            CounterType = CounterTypeEnum.Undefined;
            Name = null;
            Description = null;
            Count = 0;
        }

        /// <summary>
        /// Name and Description come from the tGaebStatistics lookups, so a type that is not listed
        /// there gets empty strings.
        /// </summary>
        public tStatisticCounter(CounterTypeEnum counterType, int count)
        {
            CounterType = counterType;
            Name = tGaebStatistics.GetCounterName(counterType);
            Description = tGaebStatistics.GetCounterDescription(counterType);
            Count = count;
        }

        /// <summary>
        /// A null src leaves the defaults of the parameterless constructor: Undefined, no texts and
        /// count 0.
        /// </summary>
        public tStatisticCounter(tStatisticCounter src) : this()
        {
            if (src != null)
            {
                CounterType = src.CounterType;
                Name = src.Name;
                Description = src.Description;
                Count = src.Count;
            }
        }

    }
}
