/*
 * Holds a GAEB table, bound by XmlSerializer as tgtr rows plus HTML-like attributes, and converts
 * it into editor markup or plain text lines. MarkupElements builds a table element from the rows
 * and tracks the row with the most columns, counting colspan. From that row's cell styles it
 * prepends a width row made by TableElementBuilder.TableWidthRow, so column widths follow the
 * widest row rather than the first one. Before that, a one-row table loses its first empty cell
 * through HasOneLineWithEmptyCell and RemoveEmptyCellFromTable. Strings flattens the rows into
 * lines with a "<br>" marker after each non-empty row.
 */
namespace GaebXmlData
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml.Serialization;
    using Newtonsoft.Json;
    using FenveLin;
    using FenveLin.DataObjects;
    using FenveLin.LoadStatistics;
    using static FenveLin.MarkupElement;
    using static FenveLin.WinGAEBStyleBase;

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgtable : IXml2Markup
    {
        /// <summary>
        /// Table rows in document order; null means no rows, and MarkupElements then returns an
        /// empty list.
        /// </summary>
        private tgtr[] trField;

        private tgAttAlignTable alignField;

        /// <summary>
        /// With XmlSerializer, the align attribute is written only when this flag is true;
        /// frameFieldSpecified and orgFieldSpecified play the same role for frame and org.
        /// </summary>
        private bool alignFieldSpecified;

        private string borderField;

        private string cellpaddingField;

        private tgAttFrame frameField;

        private bool frameFieldSpecified;

        private string heightField;

        private string styleField;

        private string widthField;

        private tgAttOrg orgField;

        private bool orgFieldSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("tr")]
        public tgtr[] tr
        {
            get { return this.trField; }
            set { this.trField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public tgAttAlignTable align
        {
            get { return this.alignField; }
            set { this.alignField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool alignSpecified
        {
            get { return this.alignFieldSpecified; }
            set { this.alignFieldSpecified = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string border
        {
            get { return this.borderField; }
            set { this.borderField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "normalizedString")]
        public string cellpadding
        {
            get { return this.cellpaddingField; }
            set { this.cellpaddingField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public tgAttFrame frame
        {
            get { return this.frameField; }
            set { this.frameField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool frameSpecified
        {
            get { return this.frameFieldSpecified; }
            set { this.frameFieldSpecified = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "normalizedString")]
        public string height
        {
            get { return this.heightField; }
            set { this.heightField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "normalizedString")]
        public string style
        {
            get { return this.styleField; }
            set { this.styleField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "normalizedString")]
        public string width
        {
            get { return this.widthField; }
            set { this.widthField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public tgAttOrg org
        {
            get { return this.orgField; }
            set { this.orgField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool orgSpecified
        {
            get { return this.orgFieldSpecified; }
            set { this.orgFieldSpecified = value; }
        }

        /// <summary>
        /// Defaults are align left, frame box and org TAB, all with their Specified flags false,
        /// and every string attribute null.
        /// </summary>
        public tgtable() : base()
        {
            this.trField = null;
            this.alignField = tgAttAlignTable.left;
            this.alignFieldSpecified = false;
            this.borderField = null;
            this.cellpaddingField = null;
            this.frameField = tgAttFrame.box;
            this.frameFieldSpecified = false;
            this.heightField = null;
            this.styleField = null;
            this.widthField = null;
            this.orgField = tgAttOrg.TAB;
            this.orgFieldSpecified = false;
        }

        /// <summary>
        /// Attributes are copied by value. The row array is new but holds the same tgtr objects as
        /// the source, so changing a row affects both tables.
        /// </summary>
        public tgtable(tgtable src) : this()
        {
            if (src.trField != null)
            {
                this.trField = new tgtr[src.trField.Length];
                if (src.trField.Length > 0)
                {
                    var k = 0;
                    foreach (var src1 in src.trField)
                    {
                        this.trField[k++] = src1;
                    }
                }
            }


            this.alignField = src.alignField;
            this.alignFieldSpecified = src.alignFieldSpecified;
            // Null string attributes in the source leave the values from this() in place, which
            // are null as well.
            if (src.borderField != null)
            {
                this.borderField = src.borderField;
            }

            if (src.cellpaddingField != null)
            {
                this.cellpaddingField = src.cellpaddingField;
            }

            this.frameField = src.frameField;
            this.frameFieldSpecified = src.frameFieldSpecified;
            if (src.heightField != null)
            {
                this.heightField = src.heightField;
            }

            if (src.styleField != null)
            {
                this.styleField = src.styleField;
            }

            if (src.widthField != null)
            {
                this.widthField = src.widthField;
            }

            this.orgField = src.orgField;
            this.orgFieldSpecified = src.orgFieldSpecified;
        }

        /// <summary>
        /// Konvertiert die Objekt-Daten in eine Liste neuer MarkupElement-Objekte.
        /// </summary>
        public List<MarkupElement> MarkupElements(InfoClass parentInfo)
        {
            List<MarkupElement> list = new List<MarkupElement>();
            if (this.tr != null)
            {
                // There seems to be a bug in WYSIWYG Editor Squire.js that don't apply the correct width to table col.
                // Width table col is set dynamically be the JavaScript function updateAllColumnWidths() in the file columnResizing.js when loading the table or resize the rows.
                // If the first table row contains Squire elements (<div>) possible that the width is not updated correctly.
                // Our workaround:
                // Detect largest table row and update the table width row with the compute values from this row.

                int maxColumns = 0;
                // One style per logical column of the widest row seen so far, with colspan cells
                // expanded into several slots; passed to TableWidthRow at the end.
                string[] tableWidthRowStyles = null;

                var table = new MarkupElement(ElementType.table) { Content = null, Style = style ?? "" };
                list.Add(table);

                // Passed on to tgtr.MarkupElements. It reflects the source row count, including
                // rows that are skipped below for having no cells.
                bool isOneRow = this.tr.Length == 1;

                foreach (tgtr trX in this.tr)
                {
                    if (trX.td != null && trX.td.Count() > 0) // Filter rows where the number of cells is zero (bid-text between the tables)
                    {
                        List<MarkupElement> tr = trX.MarkupElements(parentInfo, isOneRow);

                        // Width tracking considers only rows that convert to exactly one element
                        // with children; other rows are still added to the table.
                        if (tr.Count == 1 && tr[0].Children != null)
                        {
                            // Starts from the cell count and adds colspan - 1 for each spanning
                            // cell. For example, three cells where one has colspan 3 count as 5
                            // columns.
                            int columns = tr[0].Children.Count;

                            try
                            {
                                // Count colspan attribute
                                foreach (MarkupElement td in tr[0].Children)
                                {
                                    if (td != null && td.Style != null && td.Style != "" && td.Style.Contains("colspan"))
                                    {
                                        if (GetKeyValuePairFromStyleString(td.Style, "colspan", out var kvp))
                                        {
                                            if (int.TryParse(kvp.Value, out var colspan))
                                            {
                                                if (colspan > 1)
                                                {
                                                    columns += colspan - 1;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (System.Exception exception)
                            {
                                // A failure while counting colspans is logged, and the column
                                // count reached so far is used.
                                ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "tgTable::MarkupElements", exception);
                            }

                            // Only a strictly larger row replaces the stored styles, so among rows
                            // of equal width the first one wins.
                            if (columns > maxColumns)
                            {
                                // Found the larger row

                                maxColumns = columns;
                                tableWidthRowStyles = new string[maxColumns];

                                // Logical column index. A spanning cell fills colspan slots and
                                // advances i by colspan - 1 before the shared i++ at the end of
                                // the loop.
                                int i = 0;
                                foreach (MarkupElement td in tr[0].Children)
                                {
                                    // this table row is larger then the widths are copied and used for the create missing width row
                                    if (td.Style != null && td.Style.Contains("width"))
                                    {
                                        if (td.Style.Contains("colspan"))
                                        {
                                            if (GetKeyValuePairFromStyleString(td.Style, "colspan", out var kvp1))
                                            {
                                                if (int.TryParse(kvp1.Value, out var colspan))
                                                {
                                                    if (colspan > 1)
                                                    {
                                                        // Split cell width and column count into muliple array entries with same value

                                                        if (GetKeyValuePairFromStyleString(td.Style, "width", out var kvpWidth))
                                                        {
                                                            // Example: if the cell style is
                                                            // "width:300px;colspan:3;" and the width read is
                                                            // 300px, then width is 300 and cellWidth is 100. The
                                                            // width entry becomes "width:100;", the colspan
                                                            // entry is removed, and that style fills three
                                                            // consecutive slots. Integer division drops any
                                                            // remainder, so 100px over 3 columns gives 33 each.
                                                            if (int.TryParse(kvpWidth.Value.Replace("*", "").Replace("px", "").Trim(), out var width))
                                                            {
                                                                int cellWidth = (int)(width / colspan);
                                                                var tdStyle = string.Format("width:{0};", cellWidth);
                                                                var cleanStyle = Regex.Replace(td.Style, @"width:\s*\d+\s*(px|\*)?\s*;", tdStyle);
                                                                cleanStyle = Regex.Replace(cleanStyle, @"colspan:\d+;", "");

                                                                for (var c = 0; c < colspan; c++)
                                                                {
                                                                    tableWidthRowStyles[i + c] = cleanStyle;
                                                                }

                                                                i += colspan - 1;
                                                            }
                                                            else
                                                            {
                                                                // A width that is not a whole number after removing
                                                                // * and px leaves every spanned slot with an empty
                                                                // style.
                                                                for (var c = 0; c < colspan; c++)
                                                                {
                                                                    tableWidthRowStyles[i + c] = "";
                                                                }

                                                                i += colspan - 1;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            for (var c = 0; c < colspan; c++)
                                                            {
                                                                tableWidthRowStyles[i + c] = "";
                                                            }

                                                            i += colspan - 1;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A colspan of 1, or a colspan that cannot be read
                                                        // or parsed, keeps the cell's full style in a single
                                                        // slot.
                                                        tableWidthRowStyles[i] = td.Style;
                                                    }
                                                }
                                                else
                                                {
                                                    tableWidthRowStyles[i] = td.Style;
                                                }
                                            }
                                            else
                                            {
                                                tableWidthRowStyles[i] = td.Style;
                                            }
                                        }
                                        else
                                        {
                                            tableWidthRowStyles[i] = td.Style;
                                        }
                                    }
                                    else if (td.Style != null && td.Style.Contains("colspan"))
                                    {
                                        if (GetKeyValuePairFromStyleString(td.Style, "colspan", out var kvp1))
                                        {
                                            if (int.TryParse(kvp1.Value, out var colspan))
                                            {
                                                if (colspan > 1)
                                                {
                                                    // Split column count into multiple array entries 

                                                    for (var c = 0; c < colspan; c++)
                                                    {
                                                        tableWidthRowStyles[i + c] = "";
                                                    }

                                                    i += colspan - 1;
                                                }
                                                else
                                                {
                                                    tableWidthRowStyles[i] = "";
                                                }
                                            }
                                            else
                                            {
                                                tableWidthRowStyles[i] = "";
                                            }
                                        }
                                        else
                                        {
                                            tableWidthRowStyles[i] = "";
                                        }
                                    }
                                    else
                                    {
                                        // Cells with neither width nor colspan get an empty style
                                        // for their column.
                                        tableWidthRowStyles[i] = "";
                                    }

                                    i++;
                                }
                            }
                        }

                        table.Children.AddRange(tr);
                    }
                }

                // Runs before the width row is inserted, because both helpers require the table to
                // have exactly one child row.
                if (HasOneLineWithEmptyCell(table))
                {
                    RemoveEmptyCellFromTable(table);
                }

                // add new row for setting the column width
                if (maxColumns > 0)
                {
                    // The width row is placed ahead of all data rows. It is not added when no row
                    // produced a column count, for example when every row has no cells.
                    table.Children.Insert(0, TableElementBuilder.TableWidthRow(tableWidthRowStyles));
                }
            }

            return list;
        }

        /// <summary>
        /// True when the table has exactly one row with more than one cell, and at least one of
        /// those cells has no children.
        /// </summary>
        private bool HasOneLineWithEmptyCell(MarkupElement table)
        {
            var ret = false;

            if (table.Children != null && table.Children.Count == 1 && table.Children[0] != null && table.Children[0].Children != null && table.Children[0].Children.Count > 1)
            {
                foreach (var td in table.Children[0].Children)
                {
                    if (td.Children == null || td.Children.Count == 0)
                    {
                        ret = true;
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Concatenates the lines of each row, each row followed by a "&lt;br&gt;" marker. A row
        /// that returns null or no lines adds nothing, not even the marker.
        /// </summary>
        public List<string> Strings(LoadStatistics loadStatistics, tMessageSource messageSource)
        {
            var ret = new List<string>();

            if (this.tr != null)
            {
                foreach (var itemA in this.tr)
                {
                    var list = itemA.Strings(loadStatistics, messageSource);
                    if (list != null && list.Count > 0)
                    {
                        ret.AddRange(list);
                        ret.Add("<br>");
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Uses the same conditions as HasOneLineWithEmptyCell and removes only the first empty
        /// cell. Because Count must exceed 1, the row always keeps at least one cell. Returning
        /// right after Remove means the foreach never resumes on the modified list.
        /// </summary>
        private void RemoveEmptyCellFromTable(MarkupElement table)
        {
            if (table.Children != null && table.Children.Count == 1 && table.Children[0] != null && table.Children[0].Children != null && table.Children[0].Children.Count > 1)
            {
                foreach (var td in table.Children[0].Children)
                {
                    if (td.Children == null || td.Children.Count == 0)
                    {
                        table.Children[0].Children.Remove(td);
                        return;
                    }
                }
            }
        }
    }
}
