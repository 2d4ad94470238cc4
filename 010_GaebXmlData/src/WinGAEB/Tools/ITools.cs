/*
 * Contracts for formula lines and logging. A formula line exposes its markup and recalculates from
 * new text, a delegate carries trace messages, and a logger writes at a given level.
 */
using System;

using WinGAEB.Settings;

namespace WinGAEB.Tools {
    /// <summary>
    /// Provides for methods to calculate.
    /// </summary>
    public interface IFormulaEditorLine {
        EditableMarkupElement FormulaMarkup { get; }
        void Calculate(string newContent);
    }

    public delegate void TraceMessage(object Sender, TraceMessageEventArgs e);

    public enum LogFormat {
        None,
        WithDateTime,
        WithDateTimeAndLogLevel,
        LogLevelOnly,
        Custom
    }

    /// <summary>
    /// Ordered by severity from Blather 0 to Critical 4, so levels compare as integers.
    /// </summary>
    public enum LogLevel {
        Blather,
        Info,
        Warning,
        Error,
        Critical
    }

    public interface ILogger {
        void Log(LogLevel logLevel, string headerInfo, string message);
        void LogInfo(string headerInfo, string message);
        void LogException(LogLevel logLevel, string header, Exception e);
        void Write(string line);
    }
}
