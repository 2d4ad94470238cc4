/*
 * Bit flags for kinds of styled document element, so one value can combine several kinds; zero
 * means none.
 */
using System;

namespace WinGAEB
{
    [Flags]
    public enum StyleType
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
}
