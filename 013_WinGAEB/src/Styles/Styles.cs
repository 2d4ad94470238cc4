using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WinGAEB;

namespace WinGAEB.Styles
{
    /// <summary>
    /// Types of style elements
    /// </summary>
    [Flags]
    public enum ElementType : uint
    {
        /// <summary>
        /// All sets every bit, so it matches any combination, including bit 1, which no named
        /// member uses.
        /// </summary>
        All = 0xffffffff,
        Table = 2,
        TableCell = 4,
        TableHeader = 8,
        TableRow = 16,
        Paragraph = 32,
        Div = 64,
        UList = 128,
        OList = 256,
        Image = 512              
    }

    /// <summary>
    /// Intreface to be implemented
    /// by Style- and ValueClass
    /// </summary>
    public interface IStyleValue
    {
        String StyleProperty { get; set; }
        /// <summary>
        /// Inside WinGAEB.Styles this ValueType is the flags enum from StyleDefinition, not
        /// System.ValueType.
        /// </summary>
        ValueType ValueTypes { get; set; }
        bool SetValue(String value);
        object Value { get; }


    }    
}
