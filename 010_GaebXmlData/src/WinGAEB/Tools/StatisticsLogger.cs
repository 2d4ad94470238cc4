/*
 * Logger that turns its lines into info entries named "Logging message" in a LoadStatistics
 * object; while LoadStatistics is null, lines are dropped.
 */
using System;


namespace WinGAEB.Tools
{
    public class StatisticsLogger : LoggerBaseClass
    {
        public LoadStatistics.LoadStatistics LoadStatistics { get; set; }

        /// <summary>
        /// Keeps the base defaults and has no statistics target, so it writes nothing until
        /// LoadStatistics is set.
        /// </summary>
        public StatisticsLogger() : base(false)
        {
            LoadStatistics = null;
        }

        public StatisticsLogger(LogLevel logLevel, LogFormat logFormat, Boolean enableTrace, LoadStatistics.LoadStatistics loadStatistics) : base(enableTrace)
        {
            Level = logLevel;
            Format = logFormat;
            CustomLogFormat = "";
            LoadStatistics = loadStatistics;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public override void Write(string line)
        {
            if (LoadStatistics != null)
            {
                LoadStatistics.AddInfo("Logging message", line);
            }
        }


        public new void LogInfo(String headerInfo, String message)
        {
            base.LogInfo(headerInfo, message);
        }
    }
}
