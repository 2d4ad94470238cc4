/*
 * Extension methods that style a ClosedXML column and hand back the same column so calls can be
 * chained. Hidden header columns are hidden, sized and given text format, with Arial 10 applied
 * unless setFont is false. Visible data columns get Calibri 10, not bold.
 */
using ClosedXML.Excel;

namespace FenveLin.ImExport
{
    static class IXLColumnExtensions
    {
        public static IXLColumn ConfigureHiddenHeaderColumn(this IXLColumn column, bool setFont = true)
        {
            column.Hide();
            column.AdjustToContents();

            // "@" is the text number format, so values written into these columns are shown as
            // written.
            column.Style.NumberFormat.Format = "@";

            if (setFont)
            {
                column.SetHiddenColumnFont();
            }

            return column;
        }

        public static IXLColumn SetHiddenColumnFont(this IXLColumn column)
        {
            column.Style.Font.FontName = "Arial";
            column.Style.Font.FontSize = 10;
            return column;
        }

        public static IXLColumn SetColumnCellFont(this IXLColumn column)
        {
            column.Style.Font.FontName = "Calibri";
            column.Style.Font.FontSize = 10;
            column.Style.Font.Bold = false;
            return column;
        }
    }
}
