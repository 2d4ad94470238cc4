using System.Globalization;

namespace Cyritor.Bim.Helper
{
    public static class StringExtensions
    {
        /// <summary>
        /// Reads a step file time stamp (ISO 8601, e.g. "2021-03-04T10:15:30"); a missing or
        /// unreadable value gives DateTime.MinValue.
        /// </summary>
        public static DateTime AsDateTime(this string value)
        {
            DateTime result;
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out result)
                ? result
                : DateTime.MinValue;
        }
    }
}
