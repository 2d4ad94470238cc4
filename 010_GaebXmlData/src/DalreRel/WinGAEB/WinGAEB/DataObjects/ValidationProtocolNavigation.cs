using System;

namespace DalreRel.WinGAEB.WinGAEB.DataObjects
{
    /// <summary>
    /// Pairs a navigation type with its string value.
    /// </summary>
    public class ValidationProtocolNavigation
    {
        public ValidationProtocolNavigationType Type { get; set; }
        public string Value { get; set; }
    }
}
