/*
 * Common logging core. Log formats a line with LogString and sends it to the optional trace
 * listener when its level reaches TraceLevel. It passes the line to the subclass's Write when the
 * level reaches Level. Subclasses only decide where Write puts the line. Tracing is set up in the
 * constructor only.
 */
using System;
using System.Linq;

namespace WinGAEB.Tools
{
    public abstract class LoggerBaseClass : ILogger
    {
        /// <summary>
        /// Format strings, one per LogFormat; the date parts read day/month/year with 24-hour time.
        /// </summary>
        static readonly String _logFormatNone = "{0} - {1}";
        static readonly String _logFormatWithDateTime = "{0:dd/M/yyyy HH:mm:ss} {1} - {2}";
        static readonly String _logFormatWithDateTimeAndLogLevel = "[{0}] {1:dd/M/yyyy HH:mm:ss} - {2} - {3}";
        static readonly String _logFormatLogLevelOnly = "[{0}] {1} - {2}";

        LogLevel _logLevel;
        LogLevel _traceLogLevel;
        LogFormat _logFormat;
        String _customLogFormat;
        CustomTraceListener _defaultListener;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public abstract void Write(String line);

        /// <summary>
        /// With tracing on, the listener joins the process-wide Trace listeners and Trace.AutoFlush
        /// is switched on globally. Format starts as WithDateTimeAndLogLevel, while Level and
        /// TraceLevel start at the enum's default value.
        /// </summary>
        public LoggerBaseClass(Boolean enableTracing)
        {
            _logFormat = LogFormat.WithDateTimeAndLogLevel;
            _customLogFormat = "";
            if (enableTracing)
            {
                _defaultListener = new CustomTraceListener();
                System.Diagnostics.Trace.Listeners.Add(_defaultListener);
                System.Diagnostics.Trace.AutoFlush = true;
            }
        }

        /// <summary>
        /// The level is printed in upper case. Custom passes header and message as {0} and {1} when
        /// the format contains "{1}"; otherwise it passes only the message as {0}. A format not
        /// listed gives an empty string.
        /// </summary>
        public static String LogString(LogFormat format, String customFormat, LogLevel logLevel, String header, String message)
        {
            DateTime now = DateTime.Now;
            String s = "";
            String logLevelString = logLevel.ToString().ToUpper();
            switch (format)
            {
                case LogFormat.None:
                    s = String.Format(_logFormatNone, header, message);
                    break;
                case LogFormat.WithDateTime:
                    s = String.Format(_logFormatWithDateTime, now, header, message);
                    break;
                case LogFormat.WithDateTimeAndLogLevel:
                    s = String.Format(_logFormatWithDateTimeAndLogLevel, logLevelString, now, header, message);
                    break;
                case LogFormat.LogLevelOnly:
                    s = String.Format(_logFormatLogLevelOnly, logLevelString, header, message);
                    break;
                case LogFormat.Custom:
                    if (customFormat.Contains("{1}"))
                    {
                        s = String.Format(customFormat, header, message);
                    }
                    else
                    {
                        s = String.Format(customFormat, message);
                    }
                    break;
            }
            return s;
        }

        /// <summary>
        /// Written only when logLevel compares greater than or equal to Level. Tracing is checked
        /// separately against TraceLevel, so a line can reach one target and not the other.
        /// </summary>
        public void Log(LogLevel logLevel, String headerInfo, String message)
        {
            String s = LogString(_logFormat, _customLogFormat, logLevel, headerInfo, message);

            TraceMessage(logLevel, s);
            if (logLevel >= _logLevel)
            {
                Write(s);
            }
        }

        /// <summary>
        /// Both overloads return silently when tracing is off or the level is below TraceLevel.
        /// </summary>
        public void TraceMessage(LogLevel level, String message)
        {
            if (level < _traceLogLevel || _defaultListener == null)
            {
                return;
            }
            _defaultListener.Write(message);
        }

        public void TraceMessage(LogLevel level, String headerInfo, String message)
        {
            if (level < _traceLogLevel || _defaultListener == null)
            {
                return;
            }
            _defaultListener.Write(LogString(_logFormat, _customLogFormat, level, headerInfo, message));
        }

        public void LogInfo(String headerInfo, String message)
        {
            Log(LogLevel.Info, headerInfo, message);
        }

        /// <summary>
        /// Needs tracing enabled at construction, since otherwise the listener field is null; each
        /// assignment adds a handler and never replaces one.
        /// </summary>
        public TraceMessage TraceMessageHandler
        {
            set { _defaultListener.TraceMessage += value; }
        }

        public LogLevel Level
        {
            get { return _logLevel; }
            set { _logLevel = value; }
        }

        public LogLevel TraceLevel
        {
            get { return _traceLogLevel; }
            set { _traceLogLevel = value; }
        }

        public LogFormat Format
        {
            get { return _logFormat; }
            set { _logFormat = value; }
        }

        public String CustomLogFormat
        {
            get { return _customLogFormat; }
            set { _customLogFormat = value; }
        }

        /// <summary>
        /// Logs the exception text followed by the inner exception's text, or nothing extra when
        /// there is none.
        /// </summary>
        public void LogException(LogLevel logLevel, String header, Exception e)
        {
            Log(logLevel, header, e.ToString()+InnerException(e));
        }

        public String InnerException(Exception e)
        {
            String exception = "";
            if (e.InnerException != null)
            {
                exception = e.InnerException.ToString();
            }
            return exception;
        }

    }
}
