namespace Cyritor.Engine.Logging;

/// <summary>
/// The viewer's log: writes to Serilog's static logger and also takes a bare exception.
/// </summary>
internal static class Log
{
    public static void Debug(Exception exception)
        => Serilog.Log.Debug(exception, exception.Message);

    public static void Information(string message)
        => Serilog.Log.Information(message);

    public static void Warning(string message)
        => Serilog.Log.Warning(message);

    public static void Error(string message)
        => Serilog.Log.Error(message);

    public static void Error(Exception exception)
        => Serilog.Log.Error(exception, exception.Message);
}
