/*
 * Turns exported line records into typed row data for one worksheet and fixes where each field
 * goes on it. LineData.FromExcelExportLine parses the text fields of an ExcelExportLine with the
 * culture chosen by CultureHelper. GroupItem adds the parent, level and child lists that arrange
 * those rows as a tree. ColumnInfo turns a price-part count into column letters: seven fixed
 * columns, then one per price part, then nine more. Each entry of PriceParts lines up with its
 * column only when FromExcelExportLine and ColumnInfo get the same pricePartAmount.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ClosedXML.Excel;
using Microsoft.Win32;

namespace FenveLin.ImExport
{
    public static class CultureHelper
    {
        /// <summary>
        /// Every parse in LineData.FromExcelExportLine reads this field. The static constructor
        /// sets it before first use, but the field is public and writable, so a later assignment
        /// changes how all following lines are parsed.
        /// </summary>
        public static System.Globalization.CultureInfo SelectedCulture = System.Globalization.CultureInfo.InvariantCulture;

        // Perform static construction.
        static CultureHelper()
        {
            // Any current culture whose language is German, such as "de", "de-DE" or "de-AT", parses
            // in that culture, in which the lines were written. That makes "1234,5" read as 1234.5
            // under "de-DE". Every other culture parses with the invariant culture.
            if (string.Equals(System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName, "de", StringComparison.OrdinalIgnoreCase))
            {
                SelectedCulture = System.Globalization.CultureInfo.CurrentCulture;
            }
        }
    }

    public class LineData
    {
        /// <summary>
        /// FromExcelExportLine fills this in part order. Null marks a part whose text did not
        /// parse, which keeps a blank part apart from a real 0.
        /// </summary>
        public List<double?> PriceParts { get; set; }= new List<double?>();

        public LineData()
        {
        }

        public int Row { get; set; }

        public bool IsGroup { get; set; }

        public bool IsPosition { get; set; }

        public string ShortLineType { get; set; }

        public string Oz { get; set; }

        public bool IsActive { get; set; }

        public string Group { get; set; }

        public bool IsFreeQuantity { get; set; }

        public string Hierarchy { get; set; }

        public string Type { get; set; }

        public double? Quantity { get; set; }

        public string Unit { get; set; }

        public double UnitPrice { get; set; }

        public string ShortText { get; set; }

        public double DiscountPercent { get; set; }

        public double DiscountEur { get; set; }

        /// <summary>
        /// Row is set before the null check, so a null line leaves every other property at its
        /// default. NumberStyles.Float accepts a sign, a decimal point and an exponent but no
        /// thousands separator, so under "de-DE" the text "1234,5" parses while "1.234,5" fails.
        /// </summary>
        public void FromExcelExportLine(ExcelExportLine line, int row, int pricePartAmount)
        {
            Row = row;
            if (line == null)
                return;

            ShortLineType = XlsxExcelExporter.GetShortLineType(line.Descr, line.OZ);
            IsGroup = XlsxExcelExporter.IsGroup(ShortLineType);
            IsPosition = XlsxExcelExporter.IsPosition(line.Descr);
            // Only OZ text that starts with "OZ" yields an ordinal, and every "OZ" in it is
            // removed: "OZ 01.02" gives "01.02", while any other text gives an empty string.
            Oz = line.OZ.StartsWith("OZ") ? line.OZ.Replace("OZ", "").Trim() : "";
            IsActive = XlsxExcelExporter.GetAktivValue(ShortLineType);
            // Always the same literal, whatever the line holds.
            Group = "GG / AG";
            // Exact, case-sensitive comparison with the quantity text.
            IsFreeQuantity = line.Quantity == "freie Menge";
            Hierarchy = line.OZ;
            Type = line.Descr;
            if (Double.TryParse(line.UnitPrice, System.Globalization.NumberStyles.Float, CultureHelper.SelectedCulture, out double unitPrice))
            {
                UnitPrice = unitPrice;
            }
            else
            {
                // A unit price that does not parse is stored as 0, unlike Quantity, which stays
                // null.
                UnitPrice = 0;
            }
            // The index runs from 1 to pricePartAmount, so PriceParts[i - 1] holds part i, and a
            // count of 0 adds nothing. Entries are appended to whatever the list already holds.
            for (int i = 1; i <= pricePartAmount; i++)
            {
                if (Double.TryParse(line.PricePart(i), System.Globalization.NumberStyles.Float, CultureHelper.SelectedCulture, out double pricePart))
                {
                    PriceParts.Add(pricePart);
                }
                else
                {
                    PriceParts.Add(null);
                }
            }

            // There is no else branch, so quantity text that does not parse leaves Quantity null.
            if (Double.TryParse(line.Quantity, System.Globalization.NumberStyles.Float, CultureHelper.SelectedCulture, out double quantity))
            {
                Quantity = quantity;
            }
            Unit = line.Unit;
            ShortText = line.Text;
            // Stored as a fraction, so "15" becomes 0.15. If parsing fails here or for DiscountEur
            // below, the earlier value stays, which is 0 on a new object.
            if (Double.TryParse(line.DiscountRelative, System.Globalization.NumberStyles.Float, CultureHelper.SelectedCulture, out double discountPercent))
            {
                DiscountPercent = discountPercent / 100;
            }
            if (Double.TryParse(line.DiscountAbsolute, System.Globalization.NumberStyles.Float, CultureHelper.SelectedCulture, out double discountEur))
            {
                DiscountEur = discountEur * 1;
            }
        }
    }

    /// <summary>
    /// The constructor only copies the line's fields. Parent, Level, SubItems and SubGroups are
    /// left for the caller to fill.
    /// </summary>
    public class GroupItem : LineData
    {
        public GroupItem(ExcelExportLine excelExportLine, int row, int pricePartAmount)
        {
            FromExcelExportLine(excelExportLine, row, pricePartAmount);
        }

        public int Level { get; set; }

        public GroupItem Parent { get; set; }

        public List<LineData> SubItems { get; set; } = new List<LineData>();

        public List<GroupItem> SubGroups { get; set; } = new List<GroupItem>();

        public override string ToString()
        {
            // Empty for lines whose OZ text did not start with "OZ".
            return Oz;
        }
    }

    public class ColumnInfo
    {
        public List<string> PricePartColLetters = new List<string>();

        public string HiddenTypeColLetter;
        public string OzColLetter;
        public string ActiveColLetter;
        public string GroupColLetter;
        public string FreeQuantityColLetter;
        public string HierarchyColLetter;
        public string TypeColLetter;
        public string EpColLetter;
        public string GpColLetter;
        public string QuantityColLetter;
        public string UnitColLetter;
        public string ShortTextColLetter;
        public string DiscountPercentColLetter;
        public string DiscountEurColLetter;
        public string DiscountColLetter;
        public string GbEurColLetter;

        /// <summary>
        /// With pricePartAmount 2 the price parts take H and I, then EP J, GP K, quantity L, unit
        /// M, short text N, discount percent O, discount EUR P, discount Q and GB EUR R. With 0
        /// price parts, EP starts at H.
        /// </summary>
        public ColumnInfo(IXLWorksheet worksheet, int pricePartAmount)
        {
            HiddenTypeColLetter = worksheet.Column(1).ColumnLetter();
            OzColLetter = worksheet.Column(2).ColumnLetter();
            ActiveColLetter = worksheet.Column(3).ColumnLetter();
            GroupColLetter = worksheet.Column(4).ColumnLetter();
            FreeQuantityColLetter = worksheet.Column(5).ColumnLetter();
            HierarchyColLetter = worksheet.Column(6).ColumnLetter();
            TypeColLetter = worksheet.Column(7).ColumnLetter();
            for (int pricePartIndex = 1; pricePartIndex <= pricePartAmount; pricePartIndex++)
            {
                PricePartColLetters.Add(worksheet.Column(7 + pricePartIndex).ColumnLetter());
            }
            var startColNoUp = 7 + pricePartAmount;
            EpColLetter = worksheet.Column(startColNoUp + 1).ColumnLetter();
            GpColLetter = worksheet.Column(startColNoUp + 2).ColumnLetter();
            QuantityColLetter = worksheet.Column(startColNoUp + 3).ColumnLetter();
            UnitColLetter = worksheet.Column(startColNoUp + 4).ColumnLetter();
            ShortTextColLetter = worksheet.Column(startColNoUp + 5).ColumnLetter();
            DiscountPercentColLetter = worksheet.Column(startColNoUp + 6).ColumnLetter();
            DiscountEurColLetter = worksheet.Column(startColNoUp + 7).ColumnLetter();
            DiscountColLetter = worksheet.Column(startColNoUp + 8).ColumnLetter();
            GbEurColLetter = worksheet.Column(startColNoUp + 9).ColumnLetter();
        }
    }
}
