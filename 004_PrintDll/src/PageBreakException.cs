/*
 * Signals, while an item panel is built, that its page should end.
 */
using System;

namespace PrintDll
{
    public class PageBreakException : Exception
    {
        public PageBreakException() : base() 
        { }

    }
}
