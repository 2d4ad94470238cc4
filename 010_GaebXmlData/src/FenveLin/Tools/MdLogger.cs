/*
 * Small helper types for counting, tracing and logging. Counter and CentralResetCounter are
 * mutable integer counters that remember their start value, and every CentralResetCounter
 * registers itself with one static delegate so that ResetAll puts them all back at once.
 * CentralResetString steps a single character up to 'Z' and then wraps. CustomTraceListener turns
 * trace output into events, while FileLogger and StatisticsLogger are LoggerBaseClass sinks that
 * send each written line to a text file or to a LoadStatistics object.
 */
using System;
using System.Diagnostics;
using FenveLin.LoadStatistics;

namespace FenveLin.Tools
{
	public class Counter
	{
		#region Data
		protected Int32 _count;
		private Int32 _init;
		#endregion

		#region Constructors

		/// <summary>
		/// _init keeps the start value so that Reset can return to it after any number of
		/// increments.
		/// </summary>
		public Counter(Int32 init = 0)
		{
			this._count = init;
			this._init = init;
		}

		#endregion

		#region Functions / Operators

		public void Reset()
		{
			this._count = this._init;
		}

		/// <summary>
		/// Increments the instance itself and returns it, so every reference to that Counter sees
		/// the new value. For example, a counter created with 5 and incremented twice reads 7
		/// through each reference.
		/// </summary>
		public static Counter operator ++(Counter op)
		{
			op._count++;
			return op;
		}

		/// <summary>
		/// Lets a Counter be used wherever an int is expected, giving its current count.
		/// </summary>
		public static implicit operator int(Counter op)
		{
			return op._count;
		}

		public override String ToString()
		{
			return _count.ToString();
		}

		public String ToString(String format)
		{
			return _count.ToString(format);
		}

		#endregion
	}

	public class CentralResetCounter : Counter
	{
		#region Delegates + 'static Delegates'

		public delegate void CentralResetFuncType();

		public static CentralResetFuncType CentralReset;

		#endregion

		#region Constructors

		public CentralResetCounter(Int32 init = 0) : base(init)
		{
			// Each instance adds its own Reset to the shared static delegate, so ResetAll resets
			// every CentralResetCounter constructed so far.
			CentralReset += Reset;
		}

		#endregion

		#region Functions / Operators

		public static void ResetAll()
		{
			CentralReset();
		}

		/// <summary>
		/// Declared again for the derived type so that ++ on a CentralResetCounter variable returns
		/// that type and can be assigned back to it. The base operator would return a plain
		/// Counter.
		/// </summary>
		public static CentralResetCounter operator ++(CentralResetCounter op)
		{
			op._count++;
			return op;
		}

		#endregion
	}

	public class CentralResetString
	{
		#region Data
		protected Char _count;
		private const Char DefaultInitChar = 'A';
		private const Char LastChar = 'Z';
		private Char _init;		
		#endregion

		#region Constructors + Functions
		public CentralResetString(Char init = DefaultInitChar)
		{
			this._count = init;
			this._init = init;
		}

		public void Reset()
		{
			this._count = this._init;
		}


		/// <summary>
		/// Replaces the start character as well as the current one, so later wraps and Reset()
		/// calls return to the new start.
		/// </summary>
		public void Reset(Char init)
		{
			this._count = init;
			this._init = init;
		}

		/// <summary>
		/// Moves one character forward, and at 'Z' goes back to the start character instead of
		/// moving past it. Started at 'X', it yields Y, Z and then X again.
		/// </summary>
		public static CentralResetString operator ++(CentralResetString op)
		{
			if (op.IsMax)
				op.Reset();
			else
				op._count++;


			return op;
		}

		public override String ToString()
		{
			return _count.ToString();
		}

		public Boolean IsMax
		{
			get { return this._count == LastChar; }
		}

		#endregion
	}


	public class TraceMessageEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public delegate void TraceMessage(object sender, TraceMessageEventArgs e);

	public class CustomTraceListener : TraceListener
	{
		public event TraceMessage TraceMessage;

		public CustomTraceListener() : base()
		{
		}

		/// <summary>
		/// Raises TraceMessage with the text only when at least one handler is attached; otherwise
		/// the output is dropped.
		/// </summary>
		public override void Write(string message)
		{
			if (TraceMessage != null)
			{
				TraceMessageEventArgs args = new TraceMessageEventArgs();
				args.Message = message;
				TraceMessage(this, args);
			}
		}

		public override void WriteLine(string message)
		{
			// Goes through Write, so each line reaches subscribers as a single event with the line
			// ending already appended.
			Write(message + "\n\r");
		}
	}

	public class FileLogger : LoggerBaseClass
	{
		#region Data

		private System.IO.TextWriter _logFile;

		/// <summary>
		/// Takes the path of the Logfile ... where %TEMP% and %USERPROFILE% will be Mapped to the directories defined in the Windows Enviorment (set as system variable).
		/// The Location of the Logfile will not be checked 
		/// </summary>
		private String _logFilePath = @"%TEMP%\FileLogger.txt";
		#endregion

		#region Constructors

		public FileLogger()
			: base(false)
		{

		}

		public FileLogger(String logFilePath,
										LogLevel logLevel,
										LogFormat logFormat,
										String customFormatString,
										Boolean openFileOnFirstWrite,
										Boolean enableTrace)
										:base(enableTrace)
		{
			this.Level = logLevel;
			this.Format = logFormat;
			this.CustomLogFormat = customFormatString;
			this._logFilePath = logFilePath;


			// When openFileOnFirstWrite is set, the file is not created here but on the first
			// Write.
			if (!openFileOnFirstWrite)
				Open(logFilePath);
		}
		#endregion

		#region Methods

		/// <summary>
		/// Opens only when no file is open yet, after expanding environment variables in the path.
		/// It returns false both when a file is already open and when creating the writer throws,
		/// because the exception is swallowed. A StreamWriter built from a path replaces an
		/// existing file, so reopening after Close starts the file empty.
		/// </summary>
		public Boolean Open(String logFilePath)
		{
			Boolean opened = false;
			if (_logFile == null)
			{
				try
				{
					_logFilePath = logFilePath;
					_logFile = new System.IO.StreamWriter(Environment.ExpandEnvironmentVariables(_logFilePath));
					if (_logFile != null)
						opened = true;
				}
				catch (Exception)
				{
				}

			}
			return opened;
		}

		/// <summary>
		/// Synchronized locks on the instance, so lines from concurrent callers do not interleave.
		/// If opening fails, the line is lost. Each line is flushed at once.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public override void Write(string line)
		{
			if (_logFile == null)
				this.Open(_logFilePath);
			if (_logFile != null)
			{
				_logFile.WriteLine(line);
				_logFile.Flush();
			}
		}

		public new void LogInfo(String headerInfo, String message)
		{
			base.LogInfo(headerInfo, message);
		}

		/// <summary>
		/// Setting the field to null lets a later Write or Open create the file again.
		/// </summary>
		public void Close()
		{
			if (_logFile != null)
			{
				_logFile.Close();
				_logFile = null;
			}
		}

    #endregion
  }

	public class StatisticsLogger : LoggerBaseClass
	{
    #region Constructors

    public StatisticsLogger() : base(false)
		{
			this.LoadStatistics = null;
		}
		public StatisticsLogger(LogLevel logLevel,
										LogFormat logFormat,
										Boolean enableTrace,
										LoadStatistics.LoadStatistics loadStatistics)
										:base(enableTrace)
		{
			this.Level = logLevel;
			this.Format = logFormat;
			this.CustomLogFormat = "";
			this.LoadStatistics = loadStatistics;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Each line becomes an info entry headed "Logging message" in the attached LoadStatistics.
		/// Without one, the line is dropped.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public override void Write(string line)
		{
			if (this.LoadStatistics != null)
				this.LoadStatistics.AddInfo("Logging message", line);
		}

		public new void LogInfo(String headerInfo, String message)
		{
			base.LogInfo(headerInfo, message);
		}

		#endregion

		#region Properties

		/// <summary>
		/// If no LoadStatistics is set, we cant add any log entries
		/// </summary>
		public FenveLin.LoadStatistics.LoadStatistics LoadStatistics { get; set; }

		#endregion
	}
}
