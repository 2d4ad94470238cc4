/*
 * Raised when no model is loaded or when a unit conversion fails.
 */
using System;

namespace Cyritor.Bim.Ifc
{
    public class EngineException : Exception
    {
        public EngineException(string message) : base(message) { }
    }
}
