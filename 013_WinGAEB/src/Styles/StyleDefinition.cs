/*
 * Declares three style vocabularies. StyleElementType holds bit flags for kinds of styled element,
 * with the same names and values as StyleType. StyleString names keyword values. ValueType holds
 * bit flags for the unit and format kinds a style value may take, so one value can allow several.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using mshtml;
using WinGAEB.Tools;

namespace WinGAEB.Styles
{
    [Flags]
    public enum StyleElementType
    {
        NotDefined = 0,
        TextBlock = 1,
        Table = 2,
        TableHeader = 4,
        TabelRow = 8,
        TableCell = 16,
        Paragraph = 32,
        Div = 64,
        Ol = 128,
        Ul = 256,
        Image = 512
    }
    public enum StyleString
    {
        Italic,
        Normal,
        Bold,
        LineThrough,
        Overline,
        Underline,
        None,
        Top,
        Middle,
        Bottom,
        Sub,
        Super,
        Left,
        Center,
        Right,
        Justify,
        Disc,
        Circle,
        Square,
        Decimal,
        LowerRoman,
        UpperRoman,
        LowerAlpha,
        UpperAlpha,
        Inside,
        Outside,
        Dotted,
        Dashed,
        Solid,
        Double
    }
    [Flags]
    public enum ValueType : uint
    {
        String = 1,
        Point = 2,
        Centimeter = 4,
        Millimeter = 8,
        Inch = 16,
        Pica = 32,
        Pixel = 64,
        Percent = 128,
        HTMLColor = 256,
        RGBColor = 512,
        FontSize = 1024
    }

}
