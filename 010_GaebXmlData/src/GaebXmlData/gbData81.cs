/*
 * Holds XML-serializable data types for bank details, additional texts, articles and sub-quantity
 * markups, and turns additional texts into tree nodes, table markup, Excel rows and fixed-width
 * export lines. tgAddText is the core type. Its outline text is lazily split at "<br>" markers
 * into a first line and further lines. These supply the tree-node name and the ZT rows of the
 * Excel export. Its detail text is chunked into two-column tables for markup and exported as LT
 * rows. tgArticle builds its markup from its own fields, its outline text and each of its
 * tgAddText entries; copy constructors clone nested text objects, tgBank contributes no markup and
 * tgMarkupSubQty adds nothing to the tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace GaebXmlData
{
    /// <remarks/>
    [XmlType(AnonymousType = true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class tgBank : IXml2Markup
    {

        private string lblBankField;

        private string bRNoField;

        private string acctNoField;

        /// <remarks/>
        public tgBank()
        {
            this.lblBankField = null;
            this.bRNoField = null;
            this.acctNoField = null;
        }

        /// <remarks/>
        public tgBank(tgBank src)
        {
            // Strings are immutable, so copying the references is enough. BIC and IBAN are copied
            // unconditionally, nulls included.
            if (src.lblBankField != null)
            {
                this.lblBankField = src.lblBankField;
            }
            if (src.bRNoField != null)
            {
                this.bRNoField = src.bRNoField;
            }
            if (src.acctNoField != null)
            {
                this.acctNoField = src.acctNoField;
            }
            this.BIC = src.BIC;
            this.IBAN = src.IBAN;
        }

        /// <remarks/>
        [XmlElement(DataType = "normalizedString")]
        public string LblBank
        {
            get
            {
                return this.lblBankField;
            }
            set
            {
                this.lblBankField = value;
            }
        }

        /// <remarks/>
        [XmlElement(DataType = "normalizedString")]
        public string BRNo
        {
            get
            {
                return this.bRNoField;
            }
            set
            {
                this.bRNoField = value;
            }
        }

        /// <remarks/>
        [XmlElement(DataType = "normalizedString")]
        public string AcctNo
        {
            get
            {
                return this.acctNoField;
            }
            set
            {
                this.acctNoField = value;
            }
        }

        public string BIC { get; set; }
        public string IBAN { get; set; }

        #region IXml2Markup Members
        /// <summary>
        /// Bank data produces no markup: every call returns a new empty list, so callers can add to
        /// it without side effects.
        /// </summary>
        public List<FenveLin.MarkupElement> MarkupElements(FenveLin.InfoClass parentInfo)
        {
            return new List<FenveLin.MarkupElement>();
        }
        #endregion
    }

    /// <remarks/>
    [XmlType(AnonymousType = true)]
    public class tgAddText : IXml2Tree, IXml2Markup
    {
        /// <summary>
        /// Outline text, the source of the short text that FillShortText splits into a first line
        /// and further lines.
        /// </summary>
        private tgMLText outlineAddTextField;

        /// <summary>
        /// Detail text, the source of the long text, of the chunked table markup and of the LT rows
        /// in the Excel export.
        /// </summary>
        private tgFText detailAddTextField;

        #region IXml2Tree Members
        /// <summary>
        /// Appends one Text node for this additional text under treeNode and fills its markup, its
        /// short text and, when detail text exists, its long text. The node name is the trimmed
        /// first short-text line, which is "Zusatztext" unless the outline supplies a header. As a
        /// side effect, parentInfo.ID is overwritten with the new id, so the caller sees that id
        /// after the call.
        /// </summary>
        public void UpdateTree(FenveLin.DataClass treeNode, FenveLin.InfoClass parentInfo)
        {
            FenveLin.DataClass aClass = new FenveLin.DataClass(parentInfo.VatRateCenter);
            aClass.Type = FenveLin.NodeType.Text;
            string name = ShortTextFirstLine(parentInfo.LoadStats);
            if (name != null)
            {
                name = name.Trim();
            }
            aClass.Name = name;
            aClass.ElementType = FenveLin.DataElementType.HeaderInfo;
            // A non-None element type from the parent overrides the HeaderInfo default. Only a
            // node that ends up as HeaderInfo is marked as containing no editable markup.
            if (parentInfo.ElementType != FenveLin.DataElementType.None)
            {
                aClass.ElementType = parentInfo.ElementType;
            }
            if (aClass.ElementType == FenveLin.DataElementType.HeaderInfo)
            {
                aClass.ContainedEditType = FenveLin.ContainsEditableMarkupElementType.ContainsNoEditableMarkupIsHeader;
            }
            treeNode.AddChild(aClass);

            // _counter is static, so ids are numbered across all instances: the first call yields
            // "AddText1", the next "AddText2". The id is assigned before MarkupElements and the
            // detail strings are read below, so both receive it through parentInfo.
            parentInfo.ID = String.Format("AddText{0}", ++_counter);
            aClass.GaebId = parentInfo.ID;

            FenveLin.MarkupElement cRoot = new FenveLin.MarkupElement(FenveLin.ElementType.Root);
            aClass.Markup = cRoot;
            // The same element objects from this list go into the root here and, for detail text
            // with more than one element, into LongTextMarkup below, so both trees share them.
            List<FenveLin.MarkupElement> l = MarkupElements(parentInfo);
            cRoot.Children.AddRange(l);

            // The short-text markup is the node name as a bold span inside a div; only the div is
            // stored on the node.
            FenveLin.MarkupElement me1 = FenveLin.MarkupElement.Span(aClass.Name, "font-weight:bold;");
            FenveLin.MarkupElement me2 = new FenveLin.MarkupElement(FenveLin.ElementType.td);
            FenveLin.MarkupElement me3 = new FenveLin.MarkupElement(FenveLin.ElementType.div);
            me2.Children.Add(me3);
            me3.Children.Add(me1);

            aClass.ShortTextMarkup = me3;

            if (this.DetailAddText != null)
            {
                aClass.ShortTextString = aClass.Name;
                // Reads the detail strings with LoadStatistics.GetDummy() rather than
                // parentInfo.LoadStats, with OZ and the new id as message source, and fuses them
                // into one string.
                aClass.LongTextString = StringHelper.StringListFusion(this.DetailAddText.Strings(FenveLin.LoadStatistics.LoadStatistics.GetDummy(), new FenveLin.LoadStatistics.tMessageSource(parentInfo.OZ, parentInfo.ID), tgspan.SuppressStrikeThrough.Suppress));

                if (l != null)
                {
                    // With detail text the list holds at least one table. More than one element
                    // means a further table or a trailing pbr element followed.
                    if (l.Count > 1)
                    {
                        aClass.LongTextMarkup = new FenveLin.MarkupElement(FenveLin.ElementType.Root);
                        aClass.LongTextMarkup.Children.AddRange(l);
                    }
                }
            }
        }
        #endregion

        #region IXml2Markup Members
        /// <summary>
        /// Splits the detail text's markup into a sequence of two-column tables whose first cell
        /// holds the elements and whose second cell is empty. A new table is started when the
        /// editable or markup type of the next element differs from the current run, at each pbr
        /// element, or at a p or br element after more than ten elements. Returns an empty list
        /// when there is no detail text.
        /// </summary>
        public List<FenveLin.MarkupElement> MarkupElements(FenveLin.InfoClass parentInfo)
        {
            List<FenveLin.MarkupElement> result = new List<FenveLin.MarkupElement>();

            // Table mit Breitenvektor füllen
            FenveLin.MarkupElement tbl1 = FenveLin.DataObjects.TableElementBuilder.Table(FenveLin.DataObjects.TableElementBuilder.TableWidthRow(0, 10));
            FenveLin.MarkupElement cell1 = new FenveLin.MarkupElement(FenveLin.ElementType.td);
            // Only the first cell pair gets this margin style and CellWithMargin; cells created
            // after a break are plain cells.
            cell1.Style = "margin-top:2;";
            FenveLin.MarkupElement cell2 = FenveLin.DataObjects.TableElementBuilder.CellWithMargin("");

            if (this.DetailAddText != null)
            {
                List<FenveLin.MarkupElement> l = this.DetailAddText.MarkupElements(parentInfo);
                int lines = 0;
                // fAllInOne ends up true only when the list is empty or its last element is a pbr,
                // and it decides whether a trailing pbr is appended.
                bool fAllInOne = true;

                FenveLin.EditableMarkupElementType eType = FenveLin.EditableMarkupElementType.NotEditable;
                FenveLin.MarkupElementType mType = FenveLin.MarkupElementType.CompleteTextUnswitched;
                cell1.EditableMarkupType = eType;
                cell1.MarkupType = mType;

                foreach (FenveLin.MarkupElement me in l)
                {
                    lines++;
                    bool breakLine = false;
                    bool breakText = false;
                    bool fContinue = false;
                    fAllInOne = false;

                    FenveLin.EditableMarkupElementType eTypeMe = me.EditableMarkupTypeRaw;
                    // MarkupType None is treated as CompleteTextUnswitched, so elements without an
                    // explicit type join the default run instead of forcing a break.
                    FenveLin.MarkupElementType mTypeMe = (me.MarkupType == FenveLin.MarkupElementType.None ? FenveLin.MarkupElementType.CompleteTextUnswitched : me.MarkupType);
                    // On a type change, the finished cell is stamped with the old run's types
                    // before it is closed, and the new types are kept for the following cell. The
                    // element itself goes into the new cell.
                    if (eType != eTypeMe || mType != mTypeMe)
                    {
                        breakLine = true;
                        cell1.EditableMarkupType = eType;
                        cell1.MarkupType = mType;
                        eType = eTypeMe;
                        mType = mTypeMe;
                    }
                    // A pbr element closes the current table and is itself emitted directly into
                    // the result with its markup type reset. It is never put into a cell.
                    if (me.Type == FenveLin.ElementType.pbr)
                    {
                        breakLine = true;
                        fContinue = true;
                        breakText = true;
                        fAllInOne = true;
                    }
                    else if (lines > 10)
                    {
                        // After more than ten elements since the last break, a p starts a new
                        // table and is kept in it, while a br closes the table and is dropped.
                        switch (me.Type)
                        {
                            case FenveLin.ElementType.p:
                                breakLine = true;
                                break;

                            case FenveLin.ElementType.br:
                                breakLine = true;
                                fContinue = true;
                                break;
                        }
                    }

                    if (breakLine)
                    {
                        // Closing a table: the row takes the cell's types, the table goes into the
                        // result, and fresh cell and table objects are created, so later elements
                        // never land in an already emitted table. lines is reset here, so the
                        // element that caused the break is not counted.
                        FenveLin.MarkupElement row = FenveLin.DataObjects.TableElementBuilder.Row(cell1, cell2);
                        row.EditableMarkupType = cell1.EditableMarkupTypeRaw;
                        row.MarkupType = cell1.MarkupType;
                        tbl1.Children.Add(row);
                        result.Add(tbl1);
                        cell1 = new FenveLin.MarkupElement(FenveLin.ElementType.td);
                        cell1.EditableMarkupType = eType;
                        cell1.MarkupType = mType;
                        cell2 = FenveLin.DataObjects.TableElementBuilder.Cell("");
                        tbl1 = FenveLin.DataObjects.TableElementBuilder.Table(FenveLin.DataObjects.TableElementBuilder.TableWidthRow(0, 10));
                        lines = 0;
                    }
                    if (breakText)
                    {
                        me.MarkupType = FenveLin.MarkupElementType.CompleteTextUnswitched;
                        result.Add(me);
                    }
                    if (!fContinue)
                    {
                        cell1.Children.Add(me);
                    }
                }

                // The last open table is always emitted, even when its first cell is empty, as for
                // an empty detail list or when the final element was a pbr.
                FenveLin.MarkupElement row2 = FenveLin.DataObjects.TableElementBuilder.Row(cell1, cell2);
                row2.EditableMarkupType = cell1.EditableMarkupTypeRaw;
                row2.MarkupType = cell1.MarkupType;
                tbl1.Children.Add(row2);
                result.Add(tbl1);
                // Trace: elements p1, pbr, p2 with default types give table(p1), pbr, table(p2)
                // and, because p2 came last, a trailing pbr.
                if (!fAllInOne)
                {
                    FenveLin.MarkupElement me = new FenveLin.MarkupElement(FenveLin.ElementType.pbr);
                    me.MarkupType = FenveLin.MarkupElementType.CompleteTextUnswitched;
                    result.Add(me);
                }
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Shared across all instances and never reset here; it numbers the ids created in
        /// UpdateTree.
        /// </summary>
        public static int _counter = 0;
        /// <summary>
        /// Short-text cache, filled once by FillShortText on the first call of any ShortText
        /// accessor and kept afterwards. Later changes to OutlineAddText or a different
        /// loadStatistics argument do not alter the result.
        /// </summary>
        private bool _shortTextAnalyzed = false;
        private string _shortTextFirstLine = null;
        private List<string> _shortTextOtherLines = null;

        /// <summary>
        /// Returns the cached header line, which is "Zusatztext" when the outline yields none.
        /// </summary>
        public string ShortTextFirstLine(FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            if (!_shortTextAnalyzed)
            {
                FillShortText(loadStatistics);
            }
            return _shortTextFirstLine;
        }

        /// <summary>
        /// Returns the cached list itself, not a copy, so changes made by the caller alter later
        /// results.
        /// </summary>
        public List<string> ShortTextOtherLines(FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            if (!_shortTextAnalyzed)
            {
                FillShortText(loadStatistics);
            }
            return _shortTextOtherLines;
        }

        /// <summary>
        /// Builds a new list on each call: the first line, if any, followed by the further lines.
        /// </summary>
        public List<string> ShortTextLines(FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            if (!_shortTextAnalyzed)
            {
                FillShortText(loadStatistics);
            }
            List<string> lList = new List<string>();
            if (_shortTextFirstLine != null)
            {
                lList.Add(_shortTextFirstLine);
            }
            if (_shortTextOtherLines != null)
            {
                if (_shortTextOtherLines.Count > 0)
                {
                    lList.AddRange(_shortTextOtherLines);
                }
            }
            return lList;
        }

        /// <summary>
        /// Sets the defaults first, then splits the outline strings at "&lt;br&gt;" entries.
        /// Elements before the first "&lt;br&gt;" are joined with single spaces into the first
        /// line, and the rest is split into further lines at each "&lt;br&gt;". Example: A, B,
        /// &lt;br&gt;, C, &lt;br&gt;, D gives first line "A B" and further lines "C", "D". An
        /// outline beginning with "&lt;br&gt;" keeps the default first line, and two adjacent
        /// "&lt;br&gt;" entries after the header yield an empty further line.
        /// </summary>
        private void FillShortText(FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            // The flag is set before the work, so if reading the outline fails below, the defaults
            // stay cached and the split is not retried.
            _shortTextAnalyzed = true;

            _shortTextFirstLine = "Zusatztext";
            _shortTextOtherLines = new List<string>();

            if (this.OutlineAddText != null)
            {
                List<string> rawList = this.OutlineAddText.Strings(loadStatistics, new FenveLin.LoadStatistics.tMessageSource(null, "AddText"), tgspan.SuppressStrikeThrough.Suppress);

                List<string> brokenList = new List<string>();
                bool fHeader = true;
                
                string theHeader = "";
                string aSpace = "";
                foreach(string elem in rawList)
                {
                    if (fHeader)
                    {
                        // FirstLine kann auch aus mehreren Absätzen bestehen
                        if (elem == "<br>")
                        {
                            fHeader = false;
                        }
                        else
                        {
                            theHeader += aSpace + elem;
                            aSpace = " ";
                        }
                    }
                    else
                    {
                        brokenList.Add(elem);
                    }
                }
                if (theHeader.Length > 0)
                {
                    this._shortTextFirstLine = theHeader;
                }

                theHeader = "";
                aSpace = "";
                foreach (string elem in brokenList)
                {
                    if (elem == "<br>")
                    {
                        this._shortTextOtherLines.Add(theHeader);
                        theHeader = "";
                        aSpace = "";
                    }
                    else
                    {
                        theHeader += aSpace + elem;
                        aSpace = " ";
                    }
                }
                // A trailing segment without a closing "<br>" is kept only when it is non-empty.
                if (theHeader.Length > 0)
                {
                    this._shortTextOtherLines.Add(theHeader);
                }
            }

        }

        /// <summary>
        /// Appends rows to export: first the short-text lines with OZ "ZT", then the detail strings
        /// with OZ "LT", but only if detail text exists and the Langtext flag is set in
        /// toExport.DetailsToExport. Within each group, strings are joined with spaces until a
        /// "&lt;br&gt;" entry closes a row, and only the group's first row gets a Descr.
        /// </summary>
        public void GetExcelExport(FenveLin.ExportOrder toExport, FenveLin.LoadStatistics.LoadStatistics loadStatistics, FenveLin.ExcelExportData export)
        {
            List<string> lines = this.ShortTextLines(loadStatistics);
            bool firstOZLine = true;
            FenveLin.ExcelExportLine aLine = null;

            foreach (string elem in lines)
            {
                if (elem != "<br>")
                {
                    if (aLine == null)
                    {
                        aLine = new FenveLin.ExcelExportLine();
                        aLine.Text = elem;
                    }
                    else
                    {
                        aLine.Text = aLine.Text + " " + elem;
                    }
                }
                else
                {
                    if (aLine != null)
                    {
                        if (firstOZLine)
                        {
                            firstOZLine = false;
                            aLine.Descr = "Zusatztextzeile";
                        }
                        aLine.OZ = "ZT";
                        export.Add(aLine);
                        aLine = null;
                    }
                }
            }
            // Flushes a row left open at the end. aLine is reset to null so the long-text group
            // starts with a fresh row.
            if (aLine != null)
            {
                if (firstOZLine)
                {
                    firstOZLine = false;
                    aLine.Descr = "Zusatztextzeile";
                }
                aLine.OZ = "ZT";
                export.Add(aLine);
                aLine = null;
            }
            if (this.DetailAddText != null && (toExport.DetailsToExport & FenveLin.ExportType.Langtext) == FenveLin.ExportType.Langtext)
            {
                // Langtext aus Zusatztext
                List<string> allLines = this.DetailAddText.Strings(loadStatistics, new FenveLin.LoadStatistics.tMessageSource(null, "AddText"), tgspan.SuppressStrikeThrough.Suppress);
                // Example: detail strings a, b, <br>, c give an LT row "a b" with Descr
                // "Langtextzeile" and an LT row "c" without Descr.
                bool firstLineLT = true;
                foreach (string elem in allLines)
                {
                    if (elem != "<br>")
                    {
                        if (aLine == null)
                        {
                            aLine = new FenveLin.ExcelExportLine();
                            aLine.Text = elem;
                        }
                        else
                        {
                            aLine.Text = aLine.Text + " " + elem;
                        }
                    }
                    else
                    {
                        if (aLine != null)
                        {
                            if (firstLineLT)
                            {
                                firstLineLT = false;
                                aLine.Descr = "Langtextzeile";
                            }
                            aLine.OZ = "LT";
                            export.Add(aLine);
                            aLine = null;
                        }
                    }
                }
                if (aLine != null)
                {
                    if (firstLineLT)
                    {
                        firstLineLT = false;
                        aLine.Descr = "Langtextzeile";
                    }
                    aLine.OZ = "LT";
                    export.Add(aLine);
                    aLine = null;
                }
            }
        }

        /// <summary>
        /// Returns a new instance holding reduced copies of whichever parts are set, leaving this
        /// instance unchanged. Only the outline call passes the strike-through suppression
        /// argument.
        /// </summary>
        public tgAddText GetReducedXML(FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            tgAddText lcPos = new tgAddText();
            if (outlineAddTextField != null)
            {
                lcPos.outlineAddTextField = outlineAddTextField.GetReducedXML(loadStatistics, new FenveLin.LoadStatistics.tMessageSource(null, "AddText"), tgspan.SuppressStrikeThrough.Suppress);
            }
            if (detailAddTextField != null)
            {
                lcPos.detailAddTextField = detailAddTextField.GetReducedXML(loadStatistics, new FenveLin.LoadStatistics.tMessageSource(null, "AddText"));
            }
            return lcPos;
        }

        /// <summary>
        /// Concatenates the outline's export lines and the detail's export lines for the given line
        /// length. If both first lines are non-empty and equal apart from trailing whitespace, the
        /// detail's first line is dropped, so a paragraph present in both is written once. Example:
        /// outline "Wall" and detail "Wall  ", "thick" give "Wall", "thick".
        /// </summary>
        public List<string> GetGAEB90ExportTextLines(int lineLength, FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            List<string> lcPos = new List<string>();
            string lastElement = null;

            if (outlineAddTextField != null)
            {
                lcPos.AddRange(outlineAddTextField.GetGAEB90ExportTextLines(lineLength, loadStatistics, new FenveLin.LoadStatistics.tMessageSource(null, "AddText")));

                if (lcPos.Count() > 0)
                {
                    lastElement = lcPos.ElementAt(0);
                }
            }
            if (detailAddTextField != null)
            {
                List<string> lcDetailLines = detailAddTextField.GetGAEB90ExportTextLines(lineLength, loadStatistics, new FenveLin.LoadStatistics.tMessageSource(null, "AddText"));
                if (lcDetailLines.Count() > 0)
                {
                    if (
                        !string.IsNullOrEmpty(lcDetailLines.ElementAt(0))
                        && !string.IsNullOrEmpty(lastElement)
                        && lcDetailLines.ElementAt(0).TrimEnd() == lastElement.TrimEnd()
                        )
                    {
                        // doppelten ersten Absatz entfernen
                        lcDetailLines.RemoveAt(0);
                    }
                }
                lcPos.AddRange(lcDetailLines);
            }

            return lcPos;
        }

        /// <summary>
        /// Replaces the outline with a new tgMLText. A short text already cached by FillShortText
        /// is not recomputed.
        /// </summary>
        public void SetOutlineText(string text)
        {
            this.OutlineAddText = new tgMLText(text);
        }

        /// <summary>
        /// Replaces the detail text with a new tgFText built from the string.
        /// </summary>
        public void SetDetailText(string text)
        {
            this.DetailAddText = new tgFText(text);
        }

        /// <remarks/>
        public tgMLText OutlineAddText
        {
            get
            {
                return this.outlineAddTextField;
            }
            set
            {
                this.outlineAddTextField = value;
            }
        }

        /// <remarks/>
        public tgFText DetailAddText
        {
            get
            {
                return this.detailAddTextField;
            }
            set
            {
                this.detailAddTextField = value;
            }
        }

        /// <remarks/>
        public tgAddText()
        {
            this.outlineAddTextField = null;
            this.detailAddTextField = null;
        }

        /// <remarks/>
        public tgAddText(tgAddText src) : this()
        {
            // Nested texts are cloned through their copy constructors, so the copy can be changed
            // without affecting src.
            if (src.outlineAddTextField != null)
            {
                this.outlineAddTextField = new tgMLText(src.outlineAddTextField);
            }
            if (src.detailAddTextField != null)
            {
                this.detailAddTextField = new tgFText(src.detailAddTextField);
            }
        }

        /// <remarks/>
        public tgAddText(GAEB90Node src) : this()
        {
            // Marks the GAEB90 node consumed. With at least two children, the text of the second
            // child becomes the outline in the fixed-length font.
            src.Consumed = true;

            if (src.Children != null)
            {
                if (src.Children.Count > 1)
                {
                    GAEB90Node child1 = src.Children[1];
                    string text = child1.Text();
                    if (text != null)
                    {
                        if (text.Length > 0)
                        {
                            // Emptiness is checked before trimming, so whitespace-only text still
                            // yields an outline holding an empty string.
                            text = text.TrimEnd();
                            this.outlineAddTextField = new tgMLText(text, "font-family:" + FenveLin.MarkupElement.FIXED_LENGTH_FONT + ";");
                            // Bei GAEB90 kein Zusatztext zur OZ möglich
                            child1.Consumed = false;
                        }
                    }
                }
            }
            // The detail text is built from the whole node after child1's flag has been set back.
            this.detailAddTextField = tgFText.BuildObject(src, false);
        }

        /// <remarks/>
        public tgAddText(FenveLin.DataPos src) : this()
        {
            // Marks the position consumed. A non-empty Artikel becomes the outline, untrimmed, in
            // the fixed-length font, and the detail text is built from the position.
            src.Consumed = true;

            string text = src.Artikel;
            if (text != null)
            {
                if (text.Length > 0)
                {
                    this.outlineAddTextField = new tgMLText(text, "font-family:" + FenveLin.MarkupElement.FIXED_LENGTH_FONT + ";");
                }
            }
            this.detailAddTextField = tgFText.BuildObject(src);
        }
    }

    /// <remarks/>
    [XmlType(AnonymousType = true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class tgArticle : IXml2Markup
    {
        private string brandField;

        private string artNoField;

        private decimal qtyField;

        /// <summary>
        /// Specified flag for Qty: by the XmlSerializer convention, Qty is written only when this
        /// is true, and the flag is set when Qty is read.
        /// </summary>
        private bool qtyFieldSpecified;

        private string quField;

        private tgMLText artOutlineField;

        /// <summary>
        /// Additional texts, serialized as repeated AddText elements.
        /// </summary>
        private tgAddText[] addTextField;

        /// <remarks/>
        public tgArticle()
        {
            this.brandField = null;
            this.artNoField = null;
            this.qtyField = 0;
            this.qtyFieldSpecified = false;
            this.quField = null;
            this.artOutlineField = null;
            this.addTextField = null;
        }

        /// <remarks/>
        public tgArticle(tgArticle src)
        {
            // Strings and scalars are copied directly, while outline and additional texts are
            // cloned. Entries of src.addTextField must be non-null, because the tgAddText copy
            // constructor reads fields of its argument.
            if (src.brandField != null)
            {
                this.brandField = src.brandField;
            }
            else
            {
                this.brandField = null;
            }
            if (src.artNoField != null)
            {
                this.artNoField = src.artNoField;
            }
            else
            {
                this.artNoField = null;
            }
            this.qtyField = src.qtyField;
            this.qtyFieldSpecified = src.qtyFieldSpecified;
            if (src.quField != null)
            {
                this.quField = src.quField;
            }
            else
            {
                this.quField = null;
            }
            if (src.artOutlineField != null)
            {
                this.artOutlineField = new tgMLText(src.artOutlineField);
            }
            else
            {
                this.artOutlineField = null;
            }
            if (src.addTextField != null)
            {
                this.addTextField = new tgAddText[src.addTextField.Length];
                int i = 0;
                foreach (tgAddText elem in src.addTextField)
                {
                    this.addTextField[i++] = new tgAddText(elem);
                }
            }
            else
            {
                this.addTextField = null;
            }
        }

        /// <remarks/>
        [XmlElement(DataType = "normalizedString")]
        public string Brand
        {
            get
            {
                return this.brandField;
            }
            set
            {
                this.brandField = value;
            }
        }

        /// <remarks/>
        [XmlElement(DataType = "normalizedString")]
        public string ArtNo
        {
            get
            {
                return this.artNoField;
            }
            set
            {
                this.artNoField = value;
            }
        }

        /// <remarks/>
        public decimal Qty
        {
            get
            {
                return this.qtyField;
            }
            set
            {
                this.qtyField = value;
            }
        }

        /// <remarks/>
        [XmlIgnore]
        public bool QtySpecified
        {
            get
            {
                return this.qtyFieldSpecified;
            }
            set
            {
                this.qtyFieldSpecified = value;
            }
        }

        /// <remarks/>
        [XmlElement(DataType = "normalizedString")]
        public string QU
        {
            get
            {
                return this.quField;
            }
            set
            {
                this.quField = value;
            }
        }

        /// <remarks/>
        public tgMLText ArtOutline
        {
            get
            {
                return this.artOutlineField;
            }
            set
            {
                this.artOutlineField = value;
            }
        }

        /// <remarks/>
        [XmlElement("AddText")]
        public tgAddText[] AddText
        {
            get
            {
                return this.addTextField;
            }
            set
            {
                this.addTextField = value;
            }
        }

        #region IXml2Markup Members
        /// <summary>
        /// Builds one row with the brand label and, if an article number exists, that number. It
        /// then appends the outline's markup and the markup of each additional text in order. A
        /// null brand leaves just the label text.
        /// </summary>
        public List<FenveLin.MarkupElement> MarkupElements(FenveLin.InfoClass parentInfo)
        {
            List<FenveLin.MarkupElement> result = new List<FenveLin.MarkupElement>();

            result.Add(FenveLin.DataObjects.TableElementBuilder.Row(
                FenveLin.DataObjects.TableElementBuilder.Cell("Artikelinformationen: " + this.brandField),
                FenveLin.DataObjects.TableElementBuilder.Cell(((!string.IsNullOrEmpty(this.artNoField)) ? "Art. Nr.:" + this.artNoField : ""))
                ));
            if (this.artOutlineField != null)
            {
                result.AddRange(this.artOutlineField.MarkupElements(parentInfo));
            }
            if (this.AddText != null)
            {
                if (this.AddText.Length > 0)
                {
                    foreach (tgAddText elem in this.AddText)
                    {
                        result.AddRange(elem.MarkupElements(parentInfo));
                    }
                }
            }

            return result;
        }
        #endregion
    }

    /// <remarks/>
    [XmlType(AnonymousType = true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class tgMarkupSubQty : IXml2Tree
    {
        private tgRefItem refItemField;

        private decimal subQtyField;

        /// <summary>
        /// Specified flag for SubQty, following the same XmlSerializer convention as Qty in
        /// tgArticle.
        /// </summary>
        private bool subQtyFieldSpecified;

        #region IXml2Tree Members
        /// <summary>
        /// Sub-quantity markups add nothing to the tree; the call is a no-op.
        /// </summary>
        public void UpdateTree(FenveLin.DataClass treeNode, FenveLin.InfoClass parentInfo)
        {
        }
        #endregion

        /// <remarks/>
        public tgRefItem RefItem
        {
            get
            {
                return this.refItemField;
            }
            set
            {
                this.refItemField = value;
            }
        }

        /// <remarks/>
        public decimal SubQty
        {
            get
            {
                return this.subQtyField;
            }
            set
            {
                this.subQtyField = value;
            }
        }

        /// <remarks/>
        [XmlIgnore]
        public bool SubQtySpecified
        {
            get
            {
                return this.subQtyFieldSpecified;
            }
            set
            {
                this.subQtyFieldSpecified = value;
            }
        }
    }
}
