/*
 * Builds table trees out of MarkupElement nodes and splits nested tables into several tables.
 * Cell, Row and Table nest td elements inside tr rows inside a table element, and each level
 * records a column count that the next level reads back. The TableWidthRow helpers build a twr row
 * of twd elements whose Style holds each column's width, and the fixed-layout helpers wrap one
 * such row in a table. SplitTables walks an element tree and asks NeedsSplit about each nested
 * table. When a split is due, it moves the rows from the breaking row onward into a new table
 * placed right after the original, then rescans the same parent so the new table can be split
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using FenveLin.DataObjects;

namespace FenveLin.DataObjects
{
    public class TableElementBuilder
    {
        /// <summary>
        /// Wraps an element that is already built in a new td, so the cell has no style of its own
        /// and its only child is content.
        /// </summary>
        public static MarkupElement Cell(MarkupElement content)
        {
            MarkupElement newCell = new MarkupElement(ElementType.td);
            newCell.Children.Add(content);

            return newCell;
        }

        /// <summary>
        /// The text goes both to the td constructor and into a child span made by
        /// MarkupElement.Span.
        /// </summary>
        public static MarkupElement Cell(string content)
        {
            MarkupElement newCell = new MarkupElement(ElementType.td, content);
            newCell.Children.Add(MarkupElement.Span(content));

            return newCell;
        }

        /// <summary>
        /// Same as Cell(string), but also sets a top margin of 2 in the cell's style;
        /// CellWithMoreMargin below differs only in using 5.
        /// </summary>
        public static MarkupElement CellWithMargin(string content)
        {
            MarkupElement newCell = new MarkupElement(ElementType.td, content);
            newCell.Style = "margin-top:2;";
            MarkupElement span = MarkupElement.Span(content);
            newCell.Children.Add(span);
            return newCell;
        }

        public static MarkupElement CellWithMoreMargin(string content)
        {
            MarkupElement newCell = new MarkupElement(ElementType.td, content);
            newCell.Style = "margin-top:5;";
            MarkupElement span = MarkupElement.Span(content);
            newCell.Children.Add(span);
            return newCell;
        }

        /// <summary>
        /// Unlike the other string overloads, the td is made without the text. The text lives only
        /// in the span, which gets spanStyle (null by default), while the cell gets cellStyle.
        /// </summary>
        public static MarkupElement Cell(string content, string cellStyle, string spanStyle = null)
        {
            MarkupElement newCell = new MarkupElement(ElementType.td);

            // A null or empty cellStyle leaves Style as the td constructor set it.
            if (cellStyle != null && cellStyle.Length > 0)
            {
                newCell.Style = cellStyle;
            }

            MarkupElement span = MarkupElement.Span(content, spanStyle);
            newCell.Children.Add(span);

            return newCell;
        }

        /// <summary>
        /// The column count is the number of cells passed, so three cells give 3 whatever span
        /// style a cell carries. Table reads this count back from the first row.
        /// </summary>
        public static MarkupElement Row(params MarkupElement[] cells)
        {
            MarkupElement row = new MarkupElement(ElementType.tr);
            row._columnCount = cells.Length;

            foreach (MarkupElement cell in cells)
            {
                row.Children.Add(cell);
            }

            return row;
        }

        /// <summary>
        /// The table takes its column count from the first row only; with no rows the count keeps
        /// the MarkupElement default. Rows are added in argument order.
        /// </summary>
        public static MarkupElement Table(params MarkupElement[] rows)
        {
            MarkupElement tab = new MarkupElement(ElementType.table);

            if(rows.Length > 0)
            {
                tab._columnCount = rows[0]._columnCount;
            }

            foreach(MarkupElement row in rows)
            {
                tab.Children.Add(row);
            }

            return tab;
        }

        /// <summary>
        /// Puts firstRow ahead of rows and takes the column count from it. SplitTables uses this to
        /// place a copied width row in front of the rows it moves. rows is iterated, so it must not
        /// be null.
        /// </summary>
        public static MarkupElement Table(MarkupElement firstRow, MarkupElement[] rows)
        {
            MarkupElement tab = new MarkupElement(ElementType.table);
            tab.Children.Add(firstRow);
            tab._columnCount = firstRow._columnCount;

            foreach (MarkupElement row in rows)
            {
                tab.Children.Add(row);
            }
            return tab;
        }

        /// <summary>
        /// new int[2] holds two zeros, and a zero width gives a twd with no style, so neither
        /// column gets a set width.
        /// </summary>
        public static MarkupElement TwoColumnsTable()
        {
            MarkupElement tableWidthRow = TableElementBuilder.TableWidthRow(new int[2]);
            MarkupElement headerTable = TableElementBuilder.Table(new MarkupElement[] { tableWidthRow });
            return headerTable;
        }

        public static MarkupElement ThreeColumnsTable()
        {
            // Two columns fixed at 100 are followed by one with no width set.
            MarkupElement tableWidthRow = TableElementBuilder.TableWidthRow(new int[] { 100, 100, 0 });
            MarkupElement headerTable = TableElementBuilder.Table(new MarkupElement[] { tableWidthRow });
            return headerTable;
        }

        /// <summary>
        /// Four zero widths give four twd elements without style.
        /// </summary>
        public static MarkupElement FourColumnsTable()
        {
            MarkupElement tableWidthRow = TableElementBuilder.TableWidthRow(new int[4]);
            MarkupElement headerTable = TableElementBuilder.Table(new MarkupElement[] { tableWidthRow });
            return headerTable;
        }

        public static MarkupElement FiveColumnsTable()
        {
            // Two outer columns fixed at 75 surround three columns with no width.
            MarkupElement tableWidthRow = TableElementBuilder.TableWidthRow(new int[] { 75, 0, 0, 0, 75  });
            MarkupElement headerTable = TableElementBuilder.Table(new MarkupElement[] { tableWidthRow });
            return headerTable;
        }

        /// <summary>
        /// Maps each int to a twd style. A positive value gives a fixed width, a negative one gives
        /// a star width of its absolute value, and 0 gives no style. For example,
        /// TableWidthRow(120, -2, 0) yields 'width:120;', 'width:2*;' and null.
        /// </summary>
        public static MarkupElement TableWidthRow(params int[] columnWidths)
        {
            MarkupElement row = new MarkupElement(ElementType.twr);
            row._columnCount = columnWidths.Length;

            foreach (int itemWidth in columnWidths)
            {
                string style = null;

                MarkupElement st = new MarkupElement(ElementType.twd);
                if (itemWidth > 0)
                {
                    // {0:D} writes the plain integer, so 250 gives 'width:250;'.
                    style = string.Format("width:{0:D};", itemWidth);
                }
                else if (itemWidth < 0)
                {
                    string stringFormat = "width:{0:D}*;";
                    // Negating turns -3 into 3 for the 'width:3*;' form.
                    int itemWidthNeg = itemWidth * -1;
                    style = string.Format(stringFormat, itemWidthNeg);
                }

                st.Style = style;
                row.Children.Add(st);
            }

            return row;
        }

        /// <summary>
        /// Takes a whole style string per column and caps any width of 500 or more at 500. Null or
        /// empty entries give a twd with no style. A non-empty string without a width entry is kept
        /// as given by the else branch below.
        /// </summary>
        public static MarkupElement TableWidthRow(params String[] columnWidths)
        {
            MarkupElement row = new MarkupElement(ElementType.twr);
            row._columnCount = columnWidths.Length;

            foreach (String itemWidth in columnWidths)
            {
                MarkupElement st = new MarkupElement(ElementType.twd);
                string style = null;

                if (itemWidth != null && itemWidth.Length > 0)
                {
                    KeyValuePair<string, string> elementOut;
                    if (WinGAEBStyleBase.GetKeyValuePairFromStyleString(itemWidth, "width", out elementOut))
                    {
                        int parsedWidth;
                        // Star and px suffixes are removed and the text trimmed before parsing, so
                        // '300*', '300px' and ' 300 ' all parse as 300.
                        if (Int32.TryParse(elementOut.Value.Replace("*", "").Replace("px","").Trim(), out parsedWidth))
                        {
                            // Grösse bleibt erhalten wenn <500px, sonst wird auf 500px gesetzt. Byte-Size Anforderung.
                            if (parsedWidth < 500)
                            {
                                style = itemWidth;
                            }
                            else
                            {
                                // Only 'width:' followed by digits and ';' is rewritten, so
                                // 'width:800;' becomes 'width:500;'.
                                style = System.Text.RegularExpressions.Regex.Replace(itemWidth, @"width:\d+;", "width:500;");
                            }
                        }
                        else
                        {
                            // A value that is not a whole number, such as '120.5px', is split at
                            // the dot and its integer part '120' is tried instead. If that also
                            // fails, style stays null and the twd gets no style.
                            String[] splittedString = elementOut.Value.Split('.');
                            String splittedFirsString = splittedString.First();
                            if (Int32.TryParse(splittedFirsString, out parsedWidth))
                            {
                                if (parsedWidth < 500)
                                {
                                    // The pattern covers the digits, an optional decimal part and
                                    // trailing letters up to ';'. So 'width:120.5px;' becomes
                                    // 'width:120;', and both the fraction and the unit are
                                    // dropped.
                                    style = System.Text.RegularExpressions.Regex.Replace(itemWidth, @"width:\d+\.?((?<=\.)\d+)?\w*;", $"width:{splittedFirsString};");
                                }
                                else
                                {
                                    // Same rewrite but capped, so 'width:750.25;' becomes
                                    // 'width:500;'.
                                    style = System.Text.RegularExpressions.Regex.Replace(itemWidth, @"width:\d+\.?((?<=\.)\d+)?\w*;", "width:500;");
                                }
                            }
                        }
                    }
                    else
                    {
                        style = itemWidth;
                    }
                }

                st.Style = style;
                row.Children.Add(st);
            }

            return row;
        }

        /// <summary>
        /// Builds a fresh width row with the same column count and one new twd per source child,
        /// carrying only the source child's Style string. SplitTables uses it so a split-off table
        /// gets width elements of its own instead of sharing the original's.
        /// </summary>
        public static MarkupElement TableWidthRow(MarkupElement srcTableWidthRow)
        {
            MarkupElement newTableWidthRow = new MarkupElement(ElementType.twr);
            newTableWidthRow._columnCount = srcTableWidthRow._columnCount;

            foreach (MarkupElement cell in srcTableWidthRow.Children)
            {
                MarkupElement newCell = new MarkupElement(ElementType.twd);
                newCell.Style = cell.Style;

                newTableWidthRow.Children.Add(newCell);
            }

            return newTableWidthRow;
        }
        

        /// <summary>
        /// True when a tr or twr row has a cell whose Style contains 'span:'; any other element
        /// type gives false. Contains is called on each cell's Style directly, so every cell needs
        /// a non-null Style here.
        /// </summary>
        static bool ColumnSpan(MarkupElement row)
        {
            bool isColumnSpanned = false;

            if (row.Type == ElementType.tr || row.Type == ElementType.twr)
            {
                foreach (MarkupElement cell in row.Children)
                {
                    if (cell.Style.Contains("span:"))
                    {
                        isColumnSpanned = true;
                        break;
                    }
                }
            }

            return isColumnSpanned;
        }

        /// <summary>
        /// Scans the children of tableToSplit and splits at most one nested table per pass, then
        /// rescans the same parent with inRecursion true. Other children are descended into only
        /// while inRecursion is false. Example with sizeSplit, a width row and rows r1, r2, r3:
        /// pass one keeps [twr, r1] and inserts [twr copy, r2, r3] behind it. The rescan splits the
        /// new table into [twr copy, r2] and [twr copy, r3], and a third pass finds nothing to
        /// split.
        /// </summary>
        public static void SplitTables(MarkupElement tableToSplit, DataClass.SplitParam splitParam, bool inRecursion)
        {
            // i is the index of referencedElement in tableToSplit.Children, so a split-off table
            // can be inserted directly behind its source.
            int i = 0;
            MarkupElement lastSplitedTable = null;
            // Nothing happens for SplitParam.none or for a parent with no children.
            if (splitParam != DataClass.SplitParam.none && tableToSplit.Children != null && tableToSplit.Children.Count > 0)
            {
                foreach (MarkupElement referencedElement in tableToSplit.Children)
                {
                    if (referencedElement.Type == ElementType.table)
                    {
                        // NeedsSplit is called on the nested referencedElement, so the decision
                        // depends on that table's own rows.
                        bool? split2 = TableElementBuilder.NeedsSplit(referencedElement, splitParam);

                        // NeedsSplit returns true when a split is due. It returns null when the
                        // type check ran and every row matched the first. It returns false when
                        // the size check found at most one row or neither check applied. With
                        // null, both branches below are skipped.
                        if (split2 == true)
                        {
                            MarkupElementType refMarkuptype2 = MarkupElementType.None;
                            // The table's flags are captured before the first row's flags are
                            // merged in, so the split-off table later gets the table's flags as
                            // they were before the merge.
                            MarkupElementType tableToSplitMarkupType = referencedElement.MarkupType;

                            EditableMarkupElementType refEditableMarkupType2 = EditableMarkupElementType.NotEditable;
                            EditableMarkupElementType tableToSplitEditableMarkupType = referencedElement.EditableMarkupType;

                            bool isFirstTime = true;
                            // This index is raised for every child, width rows included, so at the
                            // break it equals the list index of the row being looked at.
                            int firstBreakingRowIndex = 0;
                            MarkupElement itemToClone = null;

                            MarkupElement[] splittedTableElements = null;

                            foreach (MarkupElement child in referencedElement.Children)
                            {
                                if (child.Type == ElementType.twr)
                                {
                                    // The last width row seen is cloned, so the new table gets its
                                    // own column widths. If there was no width row, itemToClone
                                    // stays null and the new table is built from its rows alone.
                                    itemToClone = TableElementBuilder.TableWidthRow(child);
                                }
                                else if (child.Type == ElementType.tr)
                                {
                                    if (isFirstTime)
                                    {
                                        isFirstTime = false;
                                        refMarkuptype2 = child.MarkupType;
                                        refEditableMarkupType2 = child.EditableMarkupType;

                                        // The first row's flags are OR-ed into the table when the
                                        // row has a bit the table lacks. For example, a table with
                                        // A and a row with A|B leave the table at A|B.
                                        if (((tableToSplitMarkupType & refMarkuptype2) != refMarkuptype2) ||
                                            ((tableToSplitEditableMarkupType & refEditableMarkupType2) != refEditableMarkupType2))
                                        {
                                            referencedElement.MarkupType = tableToSplitMarkupType | refMarkuptype2;
                                            referencedElement.EditableMarkupType = tableToSplitEditableMarkupType | refEditableMarkupType2;
                                        }
                                    }
                                    else
                                    {
                                        // A row whose flags differ from the first row's starts the
                                        // split. With sizeSplit every row after the first does, so
                                        // only the first row stays.
                                        if (child.MarkupType != refMarkuptype2 ||
                                            child.EditableMarkupType != refEditableMarkupType2 ||
                                            splitParam == DataClass.SplitParam.sizeSplit)
                                        {
                                            int numberOfSplitedFields = referencedElement.Children.Count - firstBreakingRowIndex;

                                            splittedTableElements = new MarkupElement[numberOfSplitedFields];
                                            // Everything from the breaking row to the end is
                                            // copied out, then removed. The original keeps its
                                            // width rows and the rows before the break, and the
                                            // break stops the loop over the list that was just
                                            // changed.
                                            referencedElement.Children.CopyTo(firstBreakingRowIndex, splittedTableElements, 0, numberOfSplitedFields);
                                            referencedElement.Children.RemoveRange(firstBreakingRowIndex, numberOfSplitedFields);
                                            break;

                                        }
                                    }
                                }
                                firstBreakingRowIndex++;
                            }

                            // No breaking row was found, so nothing moves and this table is not
                            // descended into in this pass.
                            if (splittedTableElements == null)
                            {
                                i++;
                                continue;
                            }

                            // With a width row, a fresh copy of it heads the moved rows and sets
                            // the column count. Without one, the count comes from the first moved
                            // row.
                            lastSplitedTable = itemToClone != null
                                ? TableElementBuilder.Table(itemToClone, splittedTableElements)
                                : TableElementBuilder.Table(splittedTableElements);
                            lastSplitedTable.MarkupType = tableToSplitMarkupType;
                            lastSplitedTable.EditableMarkupType = tableToSplitEditableMarkupType;

                            // Inserting changes the list being enumerated, so the outer loop has
                            // to stop right after. The rescan at the end of the method continues
                            // from the start and reaches the new table.
                            tableToSplit.Children.Insert(i + 1, lastSplitedTable);
                            splittedTableElements = null;
                            break;
                        }
                        else if (split2 == false)
                        {
                            // Without a split, only the first tr's flags are merged into the
                            // table. Width rows before it are skipped, and later rows are not
                            // read.
                            MarkupElementType refMarkuptype2 = MarkupElementType.None;
                            MarkupElementType tableToSplitMarkupType = referencedElement.MarkupType;

                            EditableMarkupElementType refEditableMarkupType2 = EditableMarkupElementType.NotEditable;
                            EditableMarkupElementType tableToSplitEditableMarkupType = referencedElement.EditableMarkupType;

                            foreach (MarkupElement child in referencedElement.Children)
                            {
                                if (child.Type == ElementType.twr)
                                {
                                    continue;
                                }
                                else if (child.Type == ElementType.tr)
                                {
                                    refMarkuptype2 = child.MarkupType;
                                    refEditableMarkupType2 = child.EditableMarkupType;

                                    if (((tableToSplitMarkupType & refMarkuptype2) != refMarkuptype2) ||
                                        ((tableToSplitEditableMarkupType & refEditableMarkupType2) != refEditableMarkupType2))
                                    {
                                        referencedElement.MarkupType = tableToSplitMarkupType |= refMarkuptype2;
                                        referencedElement.EditableMarkupType = tableToSplitEditableMarkupType |= refEditableMarkupType2;
                                    }

                                    break;
                                }
                            }
                        }

                        /* We may never split a clone, because then the split tables are a total mess.
                         * In some cases the table is part of an pre or post income and then the table has already be splitted.
                         * We should stop the subsequent splitting; too much and unpredictable side effects
                         */
                        if (inRecursion == false)
                        {
                            TableElementBuilder.SplitTables(referencedElement, splitParam, false);
                        }
                    }
                    else
                    {
                        // Non-table children such as rows and cells are searched as well, which is
                        // how tables nested inside cells are reached.
                        if (inRecursion == false)
                        {
                            TableElementBuilder.SplitTables(referencedElement, splitParam, false);
                        }
                    }
                    i++;
                }

                // A split happened in this pass, so the same parent is scanned again from the
                // start with inRecursion true. This repeats until a pass splits nothing.
                if (lastSplitedTable != null)
                {
                    lastSplitedTable = null;
                    TableElementBuilder.SplitTables(tableToSplit, splitParam, true);
                }

            }
        }

        /// <summary>
        /// With the typeSplit bit set, the result starts as null and becomes true at the first tr
        /// whose flags differ from the first tr's; other children are ignored. With sizeSplit and
        /// no typeSplit bit, any table with two or more tr rows gives true. Every other case gives
        /// false, including non-table elements.
        /// </summary>
        public static bool? NeedsSplit(MarkupElement tableToSplit, DataClass.SplitParam splitParam)
        {
            bool? split = false;
            if (splitParam != DataClass.SplitParam.none)
            {
                // typeSplit is tested as a bit, so combined values that include it take this
                // branch.
                if((splitParam & DataClass.SplitParam.typeSplit)==DataClass.SplitParam.typeSplit && tableToSplit.Type == ElementType.table)
                {
                    MarkupElementType refMarkuptype = MarkupElementType.None;
                    EditableMarkupElementType refEditableMarkupType = EditableMarkupElementType.NotEditable;

                    // Left as null when no row differs; SplitTables then neither splits nor merges
                    // flags for this table.
                    split = null;
                    bool isFirstTime = true;

                    foreach (MarkupElement child in tableToSplit.Children)
                    {
                        if (child.Type == ElementType.twr)
                        {
                            continue;
                        }
                        else if (child.Type == ElementType.tr)
                        {
                            if (isFirstTime)
                            {
                                isFirstTime = false;
                                refMarkuptype = child.MarkupType;
                                refEditableMarkupType = child.EditableMarkupType;
                            }
                            else if (child.MarkupType != refMarkuptype || child.EditableMarkupType != refEditableMarkupType)
                            {
                                split = true;
                                break;
                            }
                        }
                    }
                }
                else if (splitParam == DataClass.SplitParam.sizeSplit)
                {
                    if (tableToSplit.Type == ElementType.table)
                    {
                        bool isFirstTime = true;

                        foreach (MarkupElement child in tableToSplit.Children)
                        {
                            if (child.Type == ElementType.twr)
                            {
                                continue;
                            }
                            else if (child.Type == ElementType.tr)
                            {
                                if (isFirstTime)
                                {
                                    isFirstTime = false;
                                }
                                else
                                {
                                    split = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }


            return split;
        }
    }
}
