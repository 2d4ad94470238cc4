using System;
using System.Diagnostics;
using GaebXmlData;

namespace FenveLin.Tools
{
   public abstract class LoggerBaseClass
   {
      #region Properties

      /// <summary>
      /// Default logging level
      /// </summary>
      public LogLevel Level { get; set; }
      /// <summary>
      /// Threshold for the trace listener, kept apart from Level, which controls Write.
      /// </summary>
      public LogLevel TraceLevel { get; set; }

      /// <summary>
      /// Reteive/set log format
      /// </summary>
      private LogFormat _logFormat;

      /// <summary>
      /// Reteive/set log format
      /// </summary>
      public LogFormat Format
      {
         get { return _logFormat; }
         set { _logFormat = value; }
      }

      /// <summary>
      /// Retreive/set custom log format
      /// </summary>
      private string _customLogFormat;

      /// <summary>
      /// Retreive/set custom log format
      /// </summary>
      public string CustomLogFormat
      {
         get { return _customLogFormat; }
         set { _customLogFormat = value; }
      }

      #endregion

      #region Fields

      /// <summary>
      /// _logFormatNone
      /// </summary>
      private static readonly string _logFormatNone = "{0} - {1}";

      /// <summary>
      /// _logFormatWithDateTime
      /// </summary>
      private static readonly string _logFormatWithDateTime = "{0:dd/M/yyyy HH:mm:ss} {1} - {2}";

      /// <summary>
      /// _logFormatWithDateTimeAndLogLevel
      /// </summary>
      private static readonly string _logFormatWithDateTimeAndLogLevel =
          "[{0}] {1:dd/M/yyyy HH:mm:ss} - {2} - {3}";

      /// <summary>
      /// _logFormatLogLevelOnly
      /// </summary>
      private static readonly string _logFormatLogLevelOnly = "[{0}] {1} - {2}";

      #endregion

      private CustomTraceListener _defaultListener;

      /// <summary>
      /// BaseClass constructor
      /// </summary>
      /// <param name="enableTracing"></param>
      public LoggerBaseClass(Boolean enableTracing)
      {
         _logFormat = LogFormat.WithDateTimeAndLogLevel;
         _customLogFormat = "";

         // Without tracing no listener exists, so TraceMessage does nothing and
         // TraceMessageHandler cannot be set.
         if (enableTracing)
         {
            _defaultListener = new CustomTraceListener();
            Trace.Listeners.Add(_defaultListener);
            Trace.AutoFlush = true;
         }
      }

      /// <summary>
      /// Writes the string.  Method is marked synchronized so that only one request at a time will be honored
      /// </summary>
      /// <param name="line"></param>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      public abstract void Write(String line);

      /// <remarks>
      /// Returns appropriately formatted Log String.
      /// </remarks>
      /// <param name="format"></param>
      /// <param name="customFormat"></param>
      /// <param name="logLevel"></param>
      /// <param name="header"></param>
      /// <param name="message"></param>
      /// <returns></returns>
      public static String LogString(LogFormat format, String customFormat, LogLevel logLevel, String header, String message)
      {
         DateTime currentDateTime = DateTime.Now;
         String log = "";
         // The level is written in upper case, for example "ERROR".
         string s_LogLevel = logLevel.ToString().ToUpper();

         switch (format)
         {
            case LogFormat.None:
               log = string.Format(_logFormatNone, header, message);
               break;
            case LogFormat.WithDateTime:
               log = string.Format(_logFormatWithDateTime, currentDateTime, header, message);
               break;
            case LogFormat.WithDateTimeAndLogLevel:
               log = String.Format(_logFormatWithDateTimeAndLogLevel,
                  s_LogLevel, currentDateTime, header, message);
               break;
            case LogFormat.LogLevelOnly:
               log = String.Format(_logFormatLogLevelOnly,
                  s_LogLevel, header, message);
               break;
            case LogFormat.Custom:
               // A custom format containing "{1}" receives header as {0} and message as {1};
               // otherwise only the message is passed as {0}.
               if (customFormat.Contains("{1}"))
                  log = string.Format(customFormat, header, message);
               else
                  log = string.Format(customFormat, message);
               break;
         }
         return log;
      }

      /// <summary>
      /// Logs a message
      /// </summary>
      /// <param name="logLevel"></param>
      /// <param name="headerInfo"></param>
      /// <param name="message"></param>
      public void Log(LogLevel logLevel, string headerInfo, string message)
      {
         string logEntry = LogString(_logFormat, _customLogFormat, logLevel, headerInfo, message);

         // The trace output is filtered by TraceLevel independently of Level, so an entry may be
         // traced but not written, or the reverse.
         TraceMessage(logLevel, logEntry);

         // Only entries at or above Level reach the concrete Write.
         if (logLevel >= Level)
            Write(logEntry);
      }
      public void TraceMessage(LogLevel level, string message)
      {
         if ((_defaultListener == null) || (level < TraceLevel))
            return;
         _defaultListener.Write(message);
      }
      public void TraceMessage(LogLevel level, string headerInfo, string message)
      {
         if ((_defaultListener == null) || (level < TraceLevel))
            return;
         _defaultListener.Write(LogString(_logFormat, _customLogFormat, level, headerInfo, message));
      }

      /// <summary>
      /// Logs a message at Info level
      /// </summary>
      /// <param name="headerInfo"></param>
      /// <param name="message"></param>
      public void LogInfo(string headerInfo, string message)
      {
         Log(LogLevel.Info, headerInfo, message);
      }

      /// <summary>
      /// Use this property to register method to capture 
      /// log lines at the time of writing
      /// </summary>
      public Object TraceMessageHandler
      {
         // Requires tracing to be enabled in the constructor, and value must be a TraceMessage
         // delegate or the cast fails.
         set { _defaultListener.TraceMessage += (TraceMessage)value; }
      }

      /// <summary>
      /// Log Exception message and its inner exceptions if exists
      /// </summary>
      /// <param name="e"></param>
      public void LogException(LogLevel logLevel, string header, Exception e)
      {
         // The inner exception is appended after e.ToString(), so it appears twice in the entry.
         Log(logLevel, header, e.ToString() + InnerException(e));
      }

      /// <summary>
      /// Returns the text of the inner exception, if there is one
      /// </summary>
      /// <param name="e"></param>
      /// <returns></returns>
      public string InnerException(Exception e)
      {
         string ls_InnerException = "";
         if (e.InnerException != null)
            ls_InnerException = e.InnerException.ToString();
         return ls_InnerException;
      }
   }
}
