/*
 * Builds an in-memory xlsx price sheet from ExcelExportData with ClosedXML. Export first styles 20
 * columns and writes two header rows. CreateHierarchy then turns the flat line list into a tree of
 * GroupItems, giving each line its own worksheet row from row 3 on. IterateGroups walks that tree
 * depth-first, writing each group's row, then its direct items, then its subgroups through
 * CreateLine. Item rows get EP, GP, discount and GB formulas, and group rows get a GP formula over
 * their subgroups and active items. The static helpers map a line description to a short type code
 * that drives grouping, nesting level and cell styling.
 */
using ClosedXML.Excel;
using GaebXmlData;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace FenveLin.ImExport
{
    public class XlsxExcelExporter
    {
        /// <summary>
        /// Fill colour for the filled cells of both header rows.
        /// </summary>
        private readonly XLColor _firstRowColor = XLColor.FromArgb(245, 189, 0);
        private string _currencyFormat = "#,##0.00 €";
        private string _numberFormat = "0.000";
        private string _percentFormat = "0.00 %";


        /// <summary>
        /// Returns the saved workbook as a stream rewound to position 0 and sets exception to null.
        /// On any failure the message goes to the console and the exception is handed back through
        /// the out parameter. If the failure happens before the stream is created, the return value
        /// is null. The stream is not disposed here, so the caller must dispose it.
        /// </summary>
        public Stream Export(ExcelExportData exportData, ExportType toExport, out Exception exception)
        {
            Stream ms = null;
            exception = null;
            try
            {
                using (var workBook = new XLWorkbook())
                {
                    var workSheet = workBook.AddWorksheet();
                    workSheet.Name = "wingaeb LV";
                    // Column styling runs before any cell is written, and ConfigureColumnsAutoSize
                    // runs after all rows so the widths fit the written content.
                    ConfigureColumns(workSheet);

                    CreateHeader(exportData, workSheet);

                    // Rows 1 and 2 hold the header, so the first data line lands on row 3.
                    const int rowOffset = 3;
                    var columnInfo = new ColumnInfo(workSheet, exportData.HeaderData.NoUPComps);
                    var hierarchyRootItem = CreateHierarchy(exportData, rowOffset);
                    IterateGroups(hierarchyRootItem, columnInfo, workSheet);

                    ConfigureColumnsAutoSize(workSheet);
                    ms = new MemoryStream();
                    // Saving happens inside the using block while the workbook is still alive. The
                    // MemoryStream is declared outside it, so it outlives the workbook's disposal.
                    workBook.SaveAs(ms);
                }
                ms.Seek(0, SeekOrigin.Begin);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                exception = e;
            }

            return ms;
        }


        /// <summary>
        /// Writes one group's row and formula, then its direct items, then recurses into its
        /// subgroups. Each row number was fixed in CreateHierarchy, so the write order does not
        /// change where anything lands.
        /// </summary>
        private void IterateGroups(GroupItem groupItem, ColumnInfo columnInfo, IXLWorksheet worksheet)
        {
            // The root made in CreateHierarchy has row 0 and gets no sheet row of its own, but its
            // items and subgroups are still written below.
            if (groupItem.Row != 0)
            {
                CreateLine(groupItem, columnInfo, worksheet);
                var cell = worksheet.Cell(groupItem.Row, columnInfo.GpColLetter);
                if (groupItem.SubGroups.Any())
                {
                    // Adds up the GP cells of the direct subgroups. For example, with GP in column
                    // M, subgroups on rows 9 and 14 and items on rows 6 to 8, the result is
                    // M9+M14+SUMIF(C6:C8,"ü",M6:M8) when the active column is C.
                    cell.FormulaA1 = string.Join("+", groupItem.SubGroups.Select(g => $"{columnInfo.GpColLetter}{g.Row}")) ?? "";
                    if (groupItem.SubItems.Any())
                    {
                        cell.FormulaA1 += "+";
                    }
                }

                if (groupItem.SubItems.Any())
                {
                    // Only items whose active cell holds "ü" count toward the group total. The
                    // first-to-last range is valid because CreateHierarchy gives a group's direct
                    // items the consecutive rows right after the group row.
                    cell.FormulaA1 +=
                        $"SUMIF({columnInfo.ActiveColLetter}{groupItem.SubItems.First().Row}:{columnInfo.ActiveColLetter}{groupItem.SubItems.Last().Row},\"ü\",{columnInfo.GpColLetter}{groupItem.SubItems.First().Row}:{columnInfo.GpColLetter}{groupItem.SubItems.Last().Row})";
                }
            }


            foreach (var lineData in groupItem.SubItems)
            {
                CreateLine(lineData, columnInfo, worksheet);
            }

            foreach (var group in groupItem.SubGroups)
            {
                IterateGroups(group, columnInfo, worksheet);
            }
        }

        /// <summary>
        /// Fills every cell of one row from lineData and styles it by its short line type. Position
        /// rows get value cells and formulas; group and text rows get mostly styling.
        /// </summary>
        private void CreateLine(LineData lineData, ColumnInfo columnInfo, IXLWorksheet worksheet)
        {
            worksheet.Cell(lineData.Row, columnInfo.HiddenTypeColLetter).Value = lineData.ShortLineType;
            worksheet.Cell(lineData.Row, columnInfo.OzColLetter).Value = lineData.Oz;

            var activeCell = worksheet.Cell(lineData.Row, columnInfo.ActiveColLetter);
            activeCell.Style.Font.FontName = "Wingdings";
            // This "ü" marker must match the SUMIF criterion in IterateGroups and the active check
            // for the GP format below.
            activeCell.Value = lineData.IsActive ? "ü" : "";

            worksheet.Cell(lineData.Row, columnInfo.GroupColLetter).Value = "GG / AG";
            worksheet.Cell(lineData.Row, columnInfo.FreeQuantityColLetter).Value = lineData.IsFreeQuantity ? "ja" : "";

            var hierarchyCell = worksheet.Cell(lineData.Row, columnInfo.HierarchyColLetter);
            hierarchyCell.Value = lineData.Hierarchy;
            StyleCell(hierarchyCell, lineData.ShortLineType);
            hierarchyCell.Style.Font.Bold = true;

            var typeCell = worksheet.Cell(lineData.Row, columnInfo.TypeColLetter);
            typeCell.Value = lineData.Type;
            StyleCell(typeCell, lineData.ShortLineType);

            // hasPriceParts is the running index into PricePartColLetters, so PriceParts may hold
            // no more entries than there are part columns.
            var hasPriceParts = 0;
            var hasPriceValues = false;
            foreach (var price in lineData.PriceParts)
            {
                var pricePartCell = worksheet.Cell(lineData.Row, columnInfo.PricePartColLetters[hasPriceParts]);
                if (price.HasValue)
                {
                    pricePartCell.Value = price;
                    pricePartCell.Style.NumberFormat.Format = _currencyFormat;
                    hasPriceValues = true;
                }
                else
                {
                    // A missing part on a position is stored as 0 with a format that displays
                    // "---". It reads as a dash, yet the EP sum still counts it as zero.
                    if (lineData.IsPosition)
                    {
                        pricePartCell.Value = 0;
                        pricePartCell.Style.NumberFormat.Format = "---";
                    }
                    else
                    {
                        pricePartCell.Value = "";
                    }
                }
                StyleCell(pricePartCell, lineData.ShortLineType);

                hasPriceParts++;
            }
            

            var epCell = worksheet.Cell(lineData.Row, columnInfo.EpColLetter);
            StyleCell(epCell, lineData.ShortLineType);
            // With at least one part value, EP sums every part column. For example, parts 10, none
            // and 2.5 become 10, 0 and 2.5, giving 12.5. Without any part value, UnitPrice is
            // written directly.
            if (lineData.IsPosition)
            {
                if (hasPriceValues)
                {
                    epCell.FormulaA1 =
                        $"=SUM({columnInfo.PricePartColLetters.First()}{lineData.Row}:{columnInfo.PricePartColLetters.Last()}{lineData.Row})";
                }
                else
                {
                    epCell.Value = lineData.UnitPrice;
                }

                epCell.Style.NumberFormat.Format = _currencyFormat;
            }


            var gpCell = worksheet.Cell(lineData.Row, columnInfo.GpColLetter);
            StyleCell(gpCell, lineData.ShortLineType);

            var quantityCell = worksheet.Cell(lineData.Row, columnInfo.QuantityColLetter);
            StyleCell(quantityCell, lineData.ShortLineType);
            // A free quantity gets no value, only a note and a yellow fill, so the GP formula
            // multiplies by an empty cell, which Excel treats as 0.
            if (lineData.IsFreeQuantity)
            {
                quantityCell.GetComment().AddText("freie Menge");
                quantityCell.Style.Fill.BackgroundColor = XLColor.LightYellow;
            }
            else
            {
                if (lineData.IsPosition)
                {
                    // A position without a quantity leaves the cell empty, which also gives a GP
                    // of 0.
                    if (lineData.Quantity.HasValue)
                    {
                        quantityCell.Value = lineData.Quantity;
                        quantityCell.Style.NumberFormat.Format = _numberFormat;
                    }
                }
            }

            if (lineData.IsPosition)
            {
                // GP is EP times quantity, for example 12.5 times 4 gives 50. Inactive positions
                // keep that value but show it in parentheses, and the group SUMIF leaves them out.
                gpCell.FormulaA1 = $"={epCell.Address.ToStringRelative()}*{quantityCell.Address.ToStringRelative()}";
                if (activeCell.Value.ToString() != "ü")
                {
                    gpCell.Style.NumberFormat.Format = $"({_currencyFormat})";
                }
                else
                {
                    gpCell.Style.NumberFormat.Format = _currencyFormat;
                }
            }
            else
            {
                gpCell.Style.NumberFormat.Format = _currencyFormat;
            }


            var unitCell = worksheet.Cell(lineData.Row, columnInfo.UnitColLetter);
            unitCell.Value = lineData.Unit;
            StyleCell(unitCell, lineData.ShortLineType);

            var shortTextCell = worksheet.Cell(lineData.Row, columnInfo.ShortTextColLetter);
            shortTextCell.Value = lineData.ShortText;
            StyleCell(shortTextCell, lineData.ShortLineType);


            var discountPercentCell = worksheet.Cell(lineData.Row, columnInfo.DiscountPercentColLetter);
            // Zero discounts leave the cell empty, and the GB formula reads an empty cell as 0.
            if (lineData.DiscountPercent != 0)
            {
                discountPercentCell.Value = lineData.DiscountPercent;
            }

            discountPercentCell.Style.NumberFormat.Format = _percentFormat;
            StyleCell(discountPercentCell, lineData.ShortLineType);


            var discountEurCell = worksheet.Cell(lineData.Row, columnInfo.DiscountEurColLetter);
            if (lineData.DiscountEur != 0)
            {
                discountEurCell.Value = lineData.DiscountEur;
            }

            discountEurCell.Style.NumberFormat.Format = _currencyFormat;
            StyleCell(discountEurCell, lineData.ShortLineType);

            var discountTotalCell = worksheet.Cell(lineData.Row, columnInfo.DiscountColLetter);
            discountTotalCell.Style.NumberFormat.Format = _currencyFormat;
            StyleCell(discountTotalCell, lineData.ShortLineType);

            var gbCell = worksheet.Cell(lineData.Row, columnInfo.GbEurColLetter);
            // GB = ROUND(GP + GP*percent + amount, 2), so a reduction needs negative values. For
            // example, GP 100 with -5 % and -2 EUR gives 93.
            gbCell.FormulaA1 =
                $"=ROUND({gpCell.Address.ToStringRelative()}+{gpCell.Address.ToStringRelative()}*{discountPercentCell.Address.ToStringRelative()}+{discountEurCell.Address.ToStringRelative()},2)";
            gbCell.Style.NumberFormat.Format = _currencyFormat;
            StyleCell(gbCell, lineData.ShortLineType);

            // Only positions and groups get the difference GB minus GP, -7 in the example above.
            // Other rows keep the GB formula but no total.
            if (lineData.IsPosition || lineData.IsGroup)
            {
                discountTotalCell.FormulaA1 = $"={gbCell.Address.ToStringRelative()}-{gpCell.Address.ToStringRelative()}";
            }
        }

        /// <summary>
        /// Turns the flat line list into a tree under a synthetic root. Every line, group or not,
        /// takes the next row, so a line's row is rowOffset plus its index.
        /// </summary>
        private GroupItem CreateHierarchy(ExcelExportData excelExportData, int rowOffset)
        {
            var lines = excelExportData.ToList();
            var row = rowOffset;

            // Level -1 lets even an H0 line, level 0, nest under the root. Row 0 tells
            // IterateGroups not to write the root.
            var rootGroup = new GroupItem(null, 0, 0) {Level = -1};
            var currentGroup = rootGroup;

            foreach (var line in lines)
            {
                var shortLineType = GetShortLineType(line.Descr, line.OZ);
                if (IsGroup(shortLineType))
                {
                    // The level is the number after the leading character, for example "H3" gives
                    // 3.
                    var groupLevel = int.Parse(shortLineType.Remove(0, 1));
                    var newGroup = new GroupItem(line, row, excelExportData.HeaderData.NoUPComps) {Level = groupLevel, Parent = currentGroup};
                    // Any deeper level becomes a child of the current group, even if levels are
                    // skipped, for example H1 followed directly by H3.
                    if (groupLevel > currentGroup.Level)
                    {
                        currentGroup.SubGroups.Add(newGroup);
                        currentGroup = newGroup;
                    }
                    else
                    {
                        // The same or a shallower level is attached to the nearest ancestor with a
                        // lower level, so a sibling of the same level shares the current group's
                        // parent, and becomes the current group.
                        var parentGroup = currentGroup.Parent;
                        // For example, after 1 (H1) and 1.1 (H2), a new H1 walks up from the first
                        // H1 to the root at level -1 and is added to the root.
                        while (parentGroup.Level >= groupLevel)
                        {
                            parentGroup = parentGroup.Parent;
                        }
                        parentGroup.SubGroups.Add(newGroup);
                        newGroup.Parent = parentGroup;
                        currentGroup = newGroup;
                    }
                }
                else
                {
                    // Every non-group line, including those with an unknown type "", joins the
                    // current group. Lines before the first group join the root and are still
                    // written.
                    var lineData = new LineData();
                    lineData.FromExcelExportLine(line, row, excelExportData.HeaderData.NoUPComps);
                    currentGroup.SubItems.Add(lineData);
                }

                row++;
            }

            return rootGroup;
        }

        /// <summary>
        /// Row 1 gets the labels and row 2 gets the part labels and bottom borders. For example,
        /// with three parts they take columns 8 to 10 and EP to GB take columns 11 to 19.
        /// </summary>
        private void CreateHeader(ExcelExportData exportData, IXLWorksheet worksheet)
        {
            
            // The first five header cells are not filled because they sit over the hidden columns.
            StyleFirstRowHeaderCell(worksheet, 1, 1, false).Value = "TYP";
            StyleFirstRowHeaderCell(worksheet, 1, 2, false).Value = "OZ";
            StyleFirstRowHeaderCell(worksheet, 1, 3, false).Value = "AKTIV";
            StyleFirstRowHeaderCell(worksheet, 1, 4, false).Value = "Grundgruppe/Alternativgruppe";
            StyleFirstRowHeaderCell(worksheet, 1, 5, false).Value = "Freie Menge";
            StyleFirstRowHeaderCell(worksheet, 1, 6).Value = "Hierarchie";
            StyleFirstRowHeaderCell(worksheet, 1, 7).Value = "Typ";

            var epPartColFirst = 8;
            var epPartColLast = epPartColFirst + exportData.HeaderData.NoUPComps - 1;

            for (var i = 0; i < exportData.HeaderData.NoUPComps; i++)
            {
                StyleFirstRowHeaderCell(worksheet, 1, epPartColFirst + i).Value = $"EP-Anteil {i + 1}";
            }

            var lastCol = epPartColLast;
            StyleFirstRowHeaderCell(worksheet, 1, ++lastCol).Value = "EP (EUR)";
            StyleFirstRowHeaderCell(worksheet, 1, ++lastCol).Value = "GP (EUR)";
            StyleFirstRowHeaderCell(worksheet, 1, ++lastCol).Value = "Menge";
            StyleFirstRowHeaderCell(worksheet, 1, ++lastCol).Value = "Einheit";
            StyleFirstRowHeaderCell(worksheet, 1, ++lastCol).Value = "Kurztext";
            StyleFirstRowHeaderCell(worksheet, 1, ++lastCol).Value = "Nachlass %";
            StyleFirstRowHeaderCell(worksheet, 1, ++lastCol).Value = "Nachlass (EUR)";
            StyleFirstRowHeaderCell(worksheet, 1, ++lastCol).Value = "Nachlass gesamt";
            StyleFirstRowHeaderCell(worksheet, 1, ++lastCol).Value = "GB (EUR)";

            
            for (var i = 1; i <= 5; i++)
            {
                StyleSecondRowHeaderCell(worksheet, 2, i, false);
            }
            StyleSecondRowHeaderCell(worksheet, 2, 6);
            StyleSecondRowHeaderCell(worksheet, 2, 7);

            for (var i = 0; i < exportData.HeaderData.NoUPComps; i++)
            {
                // LblUPComps needs at least NoUPComps entries.
                StyleSecondRowHeaderCell(worksheet, 2, epPartColFirst + i).Value = exportData.HeaderData.LblUPComps[i];
            }

            // Styles from the last part column through the nine columns after it, for example
            // columns 10 to 19 with three parts.
            for (var i = epPartColLast; i <= epPartColLast + 9; i++)
            {
                StyleSecondRowHeaderCell(worksheet, 2, i);
            }
        }


        private IXLCell StyleFirstRowHeaderCell(IXLWorksheet worksheet, int row, int column, bool fill = true)
        {
            var cell = worksheet.Cell(row, column);
            if (fill)
            {
                cell.Style.Fill.BackgroundColor = _firstRowColor;
                cell.Style.Font.Bold = true;
            }

            return cell;
        }

        /// <summary>
        /// Same fill as the first row, plus a thin bottom border on every cell.
        /// </summary>
        private IXLCell StyleSecondRowHeaderCell(IXLWorksheet worksheet, int row, int column, bool fill = true)
        {
            var cell = worksheet.Cell(row, column);

            cell.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
            if (fill)
            {
                cell.Style.Fill.BackgroundColor = _firstRowColor;
                cell.Style.Font.Bold = true;
            }

            return cell;
        }

        /// <summary>
        /// Picks the fill and font from the short line type and then gives every cell thin borders.
        /// </summary>
        private void StyleCell(IXLCell cell, string lineType)
        {
            // This check comes first because H0 and H1 would also pass the digit test below.
            if (lineType is "H0" or "H1")
            {
                cell.Style.Font.Bold = true;
                cell.Style.Font.FontColor = XLColor.White;
                cell.Style.Fill.BackgroundColor = XLColor.FromArgb(0, 64, 64, 64);
            }
            else if (lineType.Length >= 2 && int.TryParse(lineType[1].ToString(), NumberStyles.None, CultureInfo.InvariantCulture, out _))
            {
                cell.Style.Font.Bold = true;
                cell.Style.Font.FontColor = XLColor.White;
                cell.Style.Fill.BackgroundColor = XLColor.FromArgb(0, 166, 166, 166);
            }
            else if (lineType is not "HT")
            {
                cell.Style.Font.Bold = false;
                cell.Style.Fill.BackgroundColor = XLColor.FromArgb(0, 252, 252, 232);
            }


            cell.Style.Border.TopBorder = XLBorderStyleValues.Thin;
            cell.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
            cell.Style.Border.RightBorder = XLBorderStyleValues.Thin;
            cell.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
        }

        /// <summary>
        /// Columns 1 to 5 become hidden text columns, and columns 6 to 20 get the data font and an
        /// autofilter.
        /// </summary>
        private void ConfigureColumns(IXLWorksheet worksheet)
        {
            for (var i = 1; i <= 20; i++)
            {
                if (i <= 5)
                {
                    if (i != 3)
                    {
                        worksheet.Column(i).ConfigureHiddenHeaderColumn();
                    }
                    else
                    {
                        // Column 3 skips the column-wide Arial because CreateLine sets Wingdings
                        // on each active cell.
                        worksheet.Column(i).ConfigureHiddenHeaderColumn(false);
                    }
                }
                else
                {
                    worksheet.Column(i).SetColumnCellFont().SetAutoFilter();
                }
            }
        }

        private void ConfigureColumnsAutoSize(IXLWorksheet worksheet)
        {
            for (var i = 1; i <= 20; i++)
            {
                worksheet.Column(i).AdjustToContents();
            }
        }

        /// <summary>
        /// Maps a GAEB line description to a short type code. The description must match exactly,
        /// so unmatched text maps to "".
        /// </summary>
        internal static string GetShortLineType(string longLineType, string oz)
        {
            switch (longLineType)
            {
                case "Angebot":
                    return "H0";
                case "LV-Gruppe Normalgruppe":
                case "LV-Gruppe Los":
                case "LV-Gruppe Grundgruppe":
                case "LV-Gruppe Alternativgruppe":
                    // One more than CountOccurencesOfChar for '.' in oz. IsGroup and
                    // CreateHierarchy read this number as the nesting level.
                    return $"H{oz.CountOccurencesOfChar('.') + 1}";
                case "Normalbeschreibung":
                    return "PE";
                // The trailing space is part of the key, here and in IsPosition.
                case "Bedarfsposition mit GB ":
                    return "PMGB";
                case "Bedarfsposition ohne GB":
                    return "POGB";
                case "Grundposition":
                    return "PG";
                case "Alternativposition":
                    return "PA";
                case "Unterbeschreibung":
                    return "PU";
                case "Leitbeschreibung":
                    return "PL";
                case "Bezugsbeschreibung":
                    return "PB";
                case "Zuschlagsposition":
                    return "PZ";
                case "Zusatztextzeile":
                    return "ZT";
                case "Langtextzeile":
                    return "LT";
                case "Hinweistext":
                    return "HT";
                case "Bieterangabe":
                    return "BT";
                // "" is neither a group nor a styled group type, so such lines become items with
                // the pale fill.
                default:
                    return "";
            }
        }

        /// <summary>
        /// True for the priced position kinds, including Bieterangabe. Every other description,
        /// listed or not, is false.
        /// </summary>
        internal static bool IsPosition(string description)
        {
            switch (description)
            {
                case "Bedarfsposition mit GB ":
                case "Bedarfsposition ohne GB":
                case "Grundposition":
                case "Alternativposition":
                case "Normalbeschreibung":
                case "Bezugsbeschreibung":
                case "Zuschlagsposition":
                case "Unterbeschreibung":
                case "Bieterangabe":
                case "Leitbeschreibung":
                    return true;
                case "LV-Gruppe Los":
                case "Langtextzeile":
                case "LV-Gruppe Normalgruppe":
                case "LV-Gruppe Grundgruppe":
                case "LV-Gruppe Alternativgruppe":
                case "Angebot":
                case "Zusatztextzeile":
                case "Hinweistext":
                default:
                    return false;
            }
        }

        internal static bool IsGroup(string lineType)
        {
            // Accepts any type whose second character is a digit, for example "H12". A type
            // shorter than two characters is never a group.
            if (lineType is "H0" or "H1" || (lineType.Length >= 2 && int.TryParse(lineType[1].ToString(), NumberStyles.None, CultureInfo.InvariantCulture, out _)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only PE, PMGB, PG, PB and PZ are active. PA, POGB, PU, PL, BT and every other code are
        /// not.
        /// </summary>
        internal static bool GetAktivValue(string shortLineType)
        {
            if (shortLineType is "PE" or "PMGB" or "PG" or "PB" or "PZ")
            {
                return true;
            }

            return false;
        }
    }
}
