/*
 * Logger that writes each formatted line to a text file and flushes after every line. The file is
 * opened in the constructor or, with openFileOnFirstWrite, by the first Write. Close releases it,
 * and a later Write reopens the same path.
 */
using System;
using System.IO;


namespace WinGAEB.Tools
{
    public class FileLogger : LoggerBaseClass
    {
        TextWriter _logFile;
        String _logFilePath = Path.Combine(Path.GetTempPath(), "FileLogger.txt");

        public FileLogger() : base(false)
        {
        }

        public FileLogger(String logFilePath, LogLevel logLevel, LogFormat logFormat, String customFormatString, Boolean openFileOnFirstWrite, Boolean enableTrace) : base(enableTrace)
        {
            Level = logLevel;
            Format = logFormat;
            CustomLogFormat = customFormatString;
            _logFilePath = logFilePath;

            if (!openFileOnFirstWrite)
            {
                Open(logFilePath);
            }
        }

        /// <summary>
        /// Opens only when no file is open yet. StreamWriter creates or overwrites the file, and
        /// any exception is swallowed, so the method then just returns false.
        /// </summary>
        public Boolean Open(String logFilePath)
        {
            Boolean ret = false;
            if (_logFile == null)
            {
                try
                {
                    _logFilePath = logFilePath;
                    _logFile = new StreamWriter(_logFilePath);
                    if (_logFile != null)
                    {
                        ret = true;
                    }
                }
                catch (Exception)
                {
                }
            }
            return ret;
        }


        /// <summary>
        /// Synchronized makes concurrent Write calls on the same logger instance run one after
        /// another.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public override void Write(string line)
        {
            // If opening fails here, the line is dropped without notice.
            if (_logFile == null)
            {
                Open(_logFilePath);
            }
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

        public void Close()
        {
            if (_logFile != null)
            {
                _logFile.Close();
                _logFile = null;
            }
        }
    }
}
