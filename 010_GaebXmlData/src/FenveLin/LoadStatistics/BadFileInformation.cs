/*
 * Holds a file name and a GaebVersion string as two plain settable properties.
 */
using FenveLin;

namespace FenveLin.LoadStatistics
{
    public class BadFileInformation
    {
        public string FileName
        {
            get;
            set;
        }
        public string GaebVersion
        {
            get;
            set;
        }
    }
}
