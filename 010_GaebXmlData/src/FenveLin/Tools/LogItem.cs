/*
 * Log severities run from Blather (0) to Prio0 (5), alongside the possible log line layouts.
 */
namespace FenveLin.Tools {
	public enum LogLevel 
	{
		Blather=0,
		Info,
		Warning,
		Error,
		Critical,
		// always written
		Prio0,
	}

 	public enum LogFormat 
  	{
		None,
		WithDateTime,
		WithDateTimeAndLogLevel,
		LogLevelOnly,
		Custom,
	}


} // FenveLin.Tools namespace
