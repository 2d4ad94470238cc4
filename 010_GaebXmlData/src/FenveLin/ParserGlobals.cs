/*
 * Gives each thread its own ParserGlobalsData, created on first read of Instance.
 */
using System;
using System.Threading;

namespace FenveLin
{
    public class ParserGlobals
    {
        public const string CRLF = "\r\n";

        /// <summary>
        /// Each thread sees its own copy, null at start, so the getter builds one object per
        /// thread.
        /// </summary>
        [ThreadStatic]
        static ParserGlobalsData _instance;
        public static ParserGlobalsData Instance
        {
            get
            {
                if (null == _instance)
                {
                    _instance = new ParserGlobalsData();
                }
                return _instance;
            }
            // Setting null makes the next read on that thread create a fresh object.
            protected set
            {
                _instance = value;
            }
        }
        private ThreadLocal<String> ThreadName = new ThreadLocal<String>(() =>
        {
            return "Thread" + Thread.CurrentThread.ManagedThreadId;
        });
    }
}
