/*
 * Defines XmlSerializer-mapped types for GAEB XML table rows, header cells, data cells and
 * multi-line formatted text, and converts them into MarkupElement trees, plain string lists and
 * span editing hooks. Each cell or text object keeps its mixed children in one object array, and
 * the entries are told apart only by runtime type. Every conversion walks that array in order and
 * hands each div, paragraph, span or table to that type's own conversion. A row delegates to its
 * cells and a cell to its nested content, so a table row becomes one tr MarkupElement whose
 * children are cell elements. tgMLText can also be built from GAEB90 line nodes, merge
 * neighbouring spans, rebuild a reduced copy of itself from its own strings, pass imported DA90
 * lines to span setters by index, convert to tgFText and round-trip through XML text.
 */
namespace GaebXmlData
{
    using FenveLin;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using LoadStatistics = FenveLin.LoadStatistics;
    using GAEB_Import = FenveLin.Import;
    using TMessageSource = FenveLin.LoadStatistics.tMessageSource;

    /// <summary>
    /// Table row: XmlSerializer fills th and td from repeated th and td child elements, and
    /// MarkupElements turns the row into a single tr element whose children are all header cells
    /// followed by all data cells.
    /// </summary>
    [XmlType]
    public class tgtr
    {
        private tgth[] thField;
        private tgtd[] tdField;
        private tgAttAlign alignField;
        private bool alignFieldSpecified;
        private string styleField;
        private tgAttValign valignField;
        private bool valignFieldSpecified;

        /// <summary>
        /// Convert this GaebMediaBase object to markup language elements
        /// </summary>
        /// <param name="parentInfo">description of current content state</param>
        /// <param name="oneRowOnly"> if there is only one row to be displayed (for proper colspan)</param>
        /// <returns></returns>
        public List<MarkupElement> MarkupElements(InfoClass parentInfo, bool oneRowOnly)
        {
            // The list stays empty when the row has neither header nor data cells, so an empty row
            // produces no tr element at all.
            List<MarkupElement> retval = new List<MarkupElement>();
            if ((th != null) || (td != null))
            {
                // Content stays null because the row's text is carried only by the cell elements
                // added as its children.
                MarkupElement rowElement = new MarkupElement(ElementType.tr);
                rowElement.Content = null;
                // A missing style becomes an empty string, so later string operations on Style
                // need no null check.
                rowElement.Style = (style ?? "");
                // The row is added to the result before its cells are filled in; the list holds
                // the same object, so the cells added below still end up in the returned row.
                retval.Add(rowElement);
                if (th != null)
                {
                    // All header cells are emitted before any data cell, so an interleaving of th
                    // and td in the source row is not kept, because the serializer collects them
                    // into two separate arrays.
                    foreach (tgth thi in th)
                    {
                        rowElement.Children.AddRange(thi.MarkupElements(parentInfo));
                    }
                }
                if (td != null)
                {
                    foreach (tgtd tdi in td)
                    {
                        // Only data cells receive oneRowOnly, which decides whether a cell's
                        // colspan is written into its style.
                        rowElement.Children.AddRange(tdi.MarkupElements(parentInfo, oneRowOnly));
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Gathers the plain text of all header cells and then all data cells and passes the
        /// combined list to StringHelper.AddBlanks before returning it.
        /// </summary>
        public List<string> Strings(LoadStatistics.LoadStatistics loadStatistics, TMessageSource messageSource)
        {
            var retval = new List<string>();
            if (th != null)
            {
                foreach (var xni in th)
                    retval.AddRange(xni.Strings(loadStatistics, messageSource));
            }
            if (td != null)
            {
                foreach (var xni in td)
                    retval.AddRange(xni.Strings(loadStatistics, messageSource));
            }
            return StringHelper.AddBlanks(retval);
        }

        /// <summary>
        /// table header cell
        /// </summary>
        [XmlElement("th")]
        public tgth[] th
        {
            get
            {
                return this.thField;
            }
            set
            {
                this.thField = value;
            }
        }

        /// <summary>
        /// table data cell
        /// </summary>
        [XmlElement("td")]
        public tgtd[] td
        {
            get
            {
                return this.tdField;
            }
            set
            {
                this.tdField = value;
            }
        }

        [XmlAttribute]
        public tgAttAlign align
        {
            get
            {
                return this.alignField;
            }
            set
            {
                this.alignField = value;
            }
        }

        /// <summary>
        /// Follows the XmlSerializer Specified convention: it is set when the align attribute was
        /// read, and align is written back only while this is true.
        /// </summary>
        [XmlIgnore]
        public bool alignSpecified
        {
            get
            {
                return this.alignFieldSpecified;
            }
            set
            {
                this.alignFieldSpecified = value;
            }
        }

        [XmlAttribute(DataType = "normalizedString")]
        public string style
        {
            get
            {
                return this.styleField;
            }
            set
            {
                this.styleField = value;
            }
        }

        [XmlAttribute]
        public tgAttValign valign
        {
            get
            {
                return this.valignField;
            }
            set
            {
                this.valignField = value;
            }
        }

        /// <summary>
        /// Same Specified convention for valign: the attribute is only serialized while this flag
        /// is true.
        /// </summary>
        [XmlIgnore]
        public bool valignSpecified
        {
            get
            {
                return this.valignFieldSpecified;
            }
            set
            {
                this.valignFieldSpecified = value;
            }
        }
    }
    /// <summary>
    /// Header cell: Items holds br strings and div, p, span and table objects in document order,
    /// and the XmlElement attributes on Items decide which element name maps to which type.
    /// </summary>
    [XmlType]
    public class tgth : IXml2Markup
    {
        private object[] itemsField;
        private tgAttAlign alignField;
        private bool alignFieldSpecified;
        private string styleField;
        private tgAttValign valignField;
        private bool valignFieldSpecified;

        /// <summary>
        /// Returns either an empty list, when the cell has no items, or a single th element that
        /// carries the cell's style and the converted items as children.
        /// </summary>
        public List<MarkupElement> MarkupElements(InfoClass parentInfo)
        {
            List<MarkupElement> retval = new List<MarkupElement>();
            if (this.Items != null)
            {
                MarkupElement Item = new MarkupElement(ElementType.th);
                Item.Content = null;
                Item.Style = (style ?? "");
                retval.Add(Item);
                // Items are dispatched by runtime type. A br arrives as a string and becomes a br
                // element, and an item of any other type is skipped without a message.
                foreach (object item in Items)
                    if (item is tgdiv)
                        Item.Children.AddRange(((tgdiv)item).MarkupElements(parentInfo));
                    else if (item is tgp)
                        Item.Children.AddRange(((tgp)item).MarkupElements(parentInfo));
                    else if (item is tgspan)
                        Item.Children.AddRange(((tgspan)item).MarkupElements(parentInfo));
                    else if (item is tgtable)
                        Item.Children.AddRange(((tgtable)item).MarkupElements(parentInfo));
                    else if (item is string)
                        Item.Children.Add(new MarkupElement(ElementType.br));
            }
            return retval;
        }

        /// <summary>
        /// Flattens the cell into plain strings. Unlike MarkupElements, an unknown item type is
        /// reported through StringHelper.ShowError, and a br contributes a single blank instead of
        /// a line break.
        /// </summary>
        public List<string> Strings(LoadStatistics.LoadStatistics loadStatistics, TMessageSource messageSource)
        {
            List<string> retval = new List<string>();
            if (this.Items != null)
            {
                foreach (object item in Items)
                {
                    tgdiv div = item as tgdiv;
                    if (div != null)
                        retval.AddRange(div.Strings(loadStatistics, messageSource));
                    else
                    {
                        tgp p = item as tgp;
                        if (p != null)
                            retval.AddRange(p.Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress)); // false: suppress strike through in da 81 text
                        else
                        {
                            tgspan span = item as tgspan;
                            if (span != null)
                            {
                                // Empty span text is dropped so that it adds no empty entry to the
                                // list.
                                string spanStr = span.String(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress); // false: suppress strike through in da 81 text
                                if (!string.IsNullOrEmpty(spanStr))
                                    retval.Add(spanStr);
                            }
                            else
                            {
                                // A nested table is flattened into the same list, so its text
                                // follows the cell's earlier items directly.
                                tgtable table = item as tgtable;
                                if (table != null)
                                    retval.AddRange(table.Strings(loadStatistics, messageSource));
                                else if (item is string)
                                    retval.Add(" "); // ASSUMPTION! 
                                else
                                    StringHelper.ShowError("Strings(): unbekanntes objekt in \"tgth.Items\"", ErrorLevel.Error, ErrorAudience.Internal);
                            }
                        }
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// The array of span elements and of the break elements.
        /// </summary>
        [XmlElement("br", typeof(string), DataType = "normalizedString")]
        [XmlElement("div", typeof(tgdiv))]
        [XmlElement("p", typeof(tgp))]
        [XmlElement("span", typeof(tgspan))]
        [XmlElement("table", typeof(tgtable))]
        public object[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }

        /// <summary>
        /// Alignment attribute of the header cell; it is serialized only while alignSpecified is
        /// true.
        /// </summary>
        [XmlAttribute]
        public tgAttAlign align
        {
            get
            {
                return this.alignField;
            }
            set
            {
                this.alignField = value;
            }
        }

        /// <summary>
        /// XmlSerializer Specified flag for align, set when the attribute was present in the input.
        /// </summary>
        [XmlIgnore]
        public bool alignSpecified
        {
            get
            {
                return this.alignFieldSpecified;
            }
            set
            {
                this.alignFieldSpecified = value;
            }
        }

        [XmlAttribute(DataType = "normalizedString")]
        public string style
        {
            get
            {
                return this.styleField;
            }
            set
            {
                this.styleField = value;
            }
        }

        [XmlAttribute]
        public tgAttValign valign
        {
            get
            {
                return this.valignField;
            }
            set
            {
                this.valignField = value;
            }
        }

        [XmlIgnore]
        public bool valignSpecified
        {
            get
            {
                return this.valignFieldSpecified;
            }
            set
            {
                this.valignFieldSpecified = value;
            }
        }
    }

    /// <summary>
    /// Data cell with the same item kinds as tgth plus colspan and rowspan attributes, which are
    /// kept as strings because XmlSerializer maps xs:integer to string.
    /// </summary>
    [XmlType]
    public class tgtd
    {
        /// <summary>
        /// Upper bound applied to colspan when building markup. For example, a colspan of 45 is
        /// written as colspan:30.
        /// </summary>
        private const int MAX_COLSPAN = 30;

        private object[] itemsField;
        private tgAttAlign alignField;
        private bool alignFieldSpecified;
        private string colspanField;
        private string rowspanField;
        private string styleField;
        private tgAttValign valignField;
        private bool valignFieldSpecified;

        /// <summary>
        /// Convert this tgtd object to markup language element
        /// </summary>
        /// <param name="parentInfo">description of current content state</param>
        /// <param name="oneRowOnly">if this table has only one row</param>
        public List<MarkupElement> MarkupElements(InfoClass parentInfo, bool oneRowOnly)
        {
            // A cell without items yields an empty list, so no td element is produced for it.
            List<MarkupElement> retval = new List<MarkupElement>();
            if (Items != null)
            {
                MarkupElement Item = new MarkupElement(ElementType.td);
                Item.Content = null;
                // Every occurrence of text-align is renamed to align by plain substring
                // replacement, so a style text-align:center; becomes align:center;.
                string styles = style ?? "";
                if (styles.Contains("text-align"))
                    Item.Style = styles.Replace("text-align", "align");
                else
                    Item.Style = styles;
                // colspan is added as a pseudo style entry colspan:N; appended directly to the
                // existing style text. It is left out when the style mentions width and the table
                // has only one row. Example: with style width:5cm; and colspan 3, oneRowOnly true
                // writes no colspan, while oneRowOnly false gives width:5cm;colspan:3;.
                if ((colspan != null) && (colspan != ""))
                    if (!(Item.Style.Contains("width") && oneRowOnly))
                    {
                        // The attribute text is parsed as an integer and capped at MAX_COLSPAN
                        // before it is written.
                        int colspanValue = Math.Min(int.Parse(colspan), tgtd.MAX_COLSPAN);
                        Item.Style = Item.Style + "colspan:" + colspanValue.ToString() + ";";
                    }
                retval.Add(Item);
                // Items are dispatched by runtime type as in tgth. A br string becomes a br
                // element, and unknown types are skipped silently here.
                foreach (object item in Items)
                {
                    if (item is tgdiv)
                    {
                        List<MarkupElement> me = ((tgdiv)item).MarkupElements(parentInfo);
                        Item.Children.AddRange(me);
                    }
                    else if (item is tgp)
                    {
                        List<MarkupElement> me = ((tgp)item).MarkupElements(parentInfo);
                        Item.Children.AddRange(me);
                    }
                    else if (item is tgspan)
                        Item.Children.AddRange(((tgspan)item).MarkupElements(parentInfo));
                    else if (item is tgtable)
                        Item.Children.AddRange(((tgtable)item).MarkupElements(parentInfo));
                    else if (item is string)
                        Item.Children.Add(new MarkupElement(ElementType.br));
                }
            }
            return retval;
        }

        /// <summary>
        /// Same flattening as tgth.Strings: paragraphs and spans are read with strike-through
        /// suppressed, empty span text is dropped, a br adds one blank, and unknown items are
        /// reported.
        /// </summary>
        public List<string> Strings(LoadStatistics.LoadStatistics loadStatistics, TMessageSource messageSource)
        {
            List<string> retval = new List<string>();
            if (Items != null)
            {
                foreach (object item in Items)
                {
                    {
                        tgdiv div = item as tgdiv;
                        if (div != null)
                            retval.AddRange(div.Strings(loadStatistics, messageSource));
                        else
                        {
                            tgp p = item as tgp;
                            if (p != null)
                                retval.AddRange(p.Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress)); // false: suppress strike through in da 81 text
                            else
                            {
                                tgspan span = item as tgspan;
                                if (span != null)
                                {
                                    string spanStr = span.String(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress); // false: suppress strike through in da 81 text
                                    if (!string.IsNullOrEmpty(spanStr))
                                        retval.Add(spanStr);
                                }
                                else
                                {
                                    // A nested table is flattened into this cell's list in place.
                                    tgtable table = item as tgtable;
                                    if (table != null)
                                        retval.AddRange(table.Strings(loadStatistics, messageSource));
                                    else if (item is string)
                                        retval.Add(" "); // ASSUMPTION! 
                                    else
                                        StringHelper.ShowError("Strings(): unbekanntes objekt in \"tgtd.Items\"", ErrorLevel.Error, ErrorAudience.Internal);
                                }
                            }
                        }
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// The array of span elements and of the break elements.
        /// </summary>
        [XmlElement("br", typeof(string), DataType = "normalizedString")]
        [XmlElement("div", typeof(tgdiv))]
        [XmlElement("p", typeof(tgp))]
        [XmlElement("span", typeof(tgspan))]
        [XmlElement("table", typeof(tgtable))]
        public object[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }

        [XmlAttribute]
        public tgAttAlign align
        {
            get
            {
                return this.alignField;
            }
            set
            {
                this.alignField = value;
            }
        }

        [XmlIgnore]
        public bool alignSpecified
        {
            get
            {
                return this.alignFieldSpecified;
            }
            set
            {
                this.alignFieldSpecified = value;
            }
        }

        /// <summary>
        /// Kept as the raw attribute text. MarkupElements parses it only when it is neither null
        /// nor empty.
        /// </summary>
        [XmlAttribute(DataType = "integer")]
        public string colspan
        {
            get
            {
                return this.colspanField;
            }
            set
            {
                this.colspanField = value;
            }
        }

        [XmlAttribute(DataType = "integer")]
        public string rowspan
        {
            get
            {
                return this.rowspanField;
            }
            set
            {
                this.rowspanField = value;
            }
        }

        /// <summary>
        /// Raw style text. MarkupElements copies it into the td element after renaming text-align
        /// and possibly appending colspan.
        /// </summary>
        [XmlAttribute(DataType = "normalizedString")]
        public string style
        {
            get
            {
                return this.styleField;
            }
            set
            {
                this.styleField = value;
            }
        }

        [XmlAttribute]
        public tgAttValign valign
        {
            get
            {
                return this.valignField;
            }
            set
            {
                this.valignField = value;
            }
        }

        [XmlIgnore]
        public bool valignSpecified
        {
            get
            {
                return this.valignFieldSpecified;
            }
            set
            {
                this.valignFieldSpecified = value;
            }
        }
    }


    /// <summary>
    /// Obsolete: use GaebXmlData.tgpMLText instead
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [XmlType]
    public class tgMLText : IXml2Markup
    {
        /// <summary>
        /// Holds br strings and div, tgpMLText paragraph and span objects in document order. Every
        /// method of this class dispatches on these four runtime types, and Items is null until
        /// content is assigned.
        /// </summary>
        private object[] itemsField;
        /// <summary>
        /// textWidth attribute text. It is copied unchanged by the copy constructor and passed on
        /// by GetAsFText.
        /// </summary>
        private string textWidthField;

        /// <summary>
        /// Both fields start null, so a default instance has no items. SetterFunctions,
        /// EditableElements and EditableElementStyles report an error when called in that state.
        /// </summary>
        public tgMLText()
        {
            itemsField = null;
            textWidthField = null;
        }


        /// <summary>
        /// New instance from a single span object
        /// </summary>
        /// <param name="spanText"></param>
        public tgMLText(string spanText) : this()
        {
            // The content is a single span created by tgspan.NewSpan, with no paragraph around it.
            itemsField = new object[] { tgspan.NewSpan(spanText) };
            textWidthField = null;
        }

        /// <summary>
        /// New instance as a span object with given style
        /// </summary>
        /// <param name="spanText"></param>
        /// <param name="style"></param>
        public tgMLText(string spanText, string style) : this()
        {
            // Same as the single-span constructor, but the style is passed on to tgspan.NewSpan.
            itemsField = new object[] { tgspan.NewSpan(spanText, style) };
            textWidthField = null;
        }

        /// <summary>
        /// As a paragraph with multiple span elements, and corresponding styles
        /// </summary>
        /// <param name="spanTexts"></param>
        /// <param name="spanStyles"></param>
        public tgMLText(List<string> spanTexts, List<string> spanStyles) : this()
        {
            // Texts and styles must both be non-empty and of equal length; otherwise Items stays
            // null. Each text becomes its own tgpMLText paragraph paired with the style at the
            // same index, so two texts and two styles give two paragraphs.
            if ((spanTexts != null) && (spanTexts.Count > 0) &&
                (spanStyles != null) && (spanStyles.Count > 0) &&
                (spanStyles.Count == spanTexts.Count))
            {
                List<object> spans = new List<object>();
                // The style enumerator is advanced once per text. The equal-count check above
                // keeps MoveNext from running past the last style.
                var spanStylesEnumerator = spanStyles.GetEnumerator();
                foreach (var span in spanTexts)
                {
                    spanStylesEnumerator.MoveNext();
                    spans.Add(new tgpMLText(span, spanStylesEnumerator.Current));
                }
                itemsField = spans.ToArray();
                textWidthField = null;
            }
        }

        /// <summary>
        /// As a paragraph with multiple span elements, without styles
        /// </summary>
        /// <param name="spanTexts"></param>
        public tgMLText(List<string> spanTexts) : this()
        {
            // All texts go into one single tgpMLText, unlike the styled overload, which makes one
            // paragraph per text.
            if ((spanTexts != null) && (spanTexts.Count > 0))
            {
                List<object> spans = new List<object>();
                spans.Add(new tgpMLText(spanTexts));
                itemsField = spans.ToArray();
                textWidthField = null;
            }

        }

        /// <summary>
        /// As an exact copy
        /// </summary>
        /// <param name="src">tgMLText instance to be copied</param>
        public tgMLText(tgMLText src) : this()
        {
            // A null source yields an empty instance instead of throwing.
            if (src != null)
            {
                if (src.itemsField != null)
                {
                    // The new array has the source's length. Div, paragraph and span items are
                    // copied through their own copy constructors and br strings are reused. Items
                    // of any other type are not copied, so their slots remain null at the end of
                    // the array.
                    this.itemsField = new object[src.itemsField.Length];
                    if (src.itemsField.Length > 0)
                    {
                        int i = 0;
                        foreach (object item in src.itemsField)
                        {
                            if (item is tgdiv)
                                this.itemsField[i++] = new tgdiv((tgdiv)item);
                            else if (item is tgpMLText)
                                this.itemsField[i++] = new tgpMLText((tgpMLText)item);
                            else if (item is tgspan)
                                this.itemsField[i++] = new tgspan((tgspan)item);
                            else if (item is string)
                                this.itemsField[i++] = (string)item;
                        }
                    }
                }
                if (src.textWidthField != null)
                    this.textWidthField = src.textWidthField;
            }
        }

        /// <summary>
        /// Gets all the tgMLText items from a given GaebMediaNode
        /// </summary>
        /// <param name="src"></param>
        /// <returns>An array of tgMLText objects is generated and returned as "value" </returns>
        public static explicit operator tgMLText(GAEB90Node src)
        {
            // Collects the node's unconsumed Zeile children whose text complement kind is M, in
            // order, marking each one consumed. Children of other types and children already
            // consumed are passed over, and the first unconsumed Zeile of another kind ends the
            // scan. Returns null when the node has no children or no non-blank line was found.
            tgMLText retval = null;
            if (src.Children != null && src.Children.Count > 0)
            {
                List<string> spanTexts = new List<string>();
                List<string> spanStyles = new List<string>();
                foreach (var child in src.Children)
                {
                    if (!child.Consumed && child.Type == TNode.Zeile)
                    {
                        // Stopping here leaves that line and all later ones unconsumed, so later
                        // readers of the same node still see them.
                        if (child.TextComplementKind() != "M")
                            break;
                        // A line is marked consumed before its text is checked, so blank lines are
                        // also used up.
                        child.Consumed = true;
                        string text = child.Text();
                        if (!string.IsNullOrEmpty(text))
                        {
                            // Trailing whitespace is cut, and a line that becomes empty adds
                            // nothing.
                            text = text.TrimEnd();
                            if (!string.IsNullOrEmpty(text))
                            {
                                spanTexts.Add(text);
                                // An empty style for each line satisfies the equal-count rule of
                                // the two-list constructor, which then turns every line into its
                                // own paragraph.
                                spanStyles.Add("");
                            }
                        }
                    }
                }
                if (spanTexts.Count > 0)
                {
                    retval = new tgMLText(spanTexts, spanStyles);
                }
            }
            return retval;
        }

        /// <summary>
        /// Wraps the whole text in one tgpMLText paragraph with a null style.
        /// </summary>
        public static tgMLText NewParagraph(string text)
        {
            tgMLText retval = new tgMLText();
            retval.itemsField = new object[] { new tgpMLText(text, null) };
            retval.textWidthField = null;
            return retval;
        }

        /// <summary>
        /// Melt each two consecutive spans into one single span
        /// </summary>
        public void MeltSpans()
        {
            // Walks the items once and copies the kept ones into nu. A span directly after a span
            // is appended to the earlier span's Value and dropped. A br string after a span is
            // also dropped, and lastWasSpan stays set, so spans that are separated only by line
            // breaks are joined too. Example: span a, br, span b, p gives span ab, p with removed
            // = 2.
            int removed = 0;
            bool lastWasSpan = false;
            object[] nu = null;
            object[] filtered = null;
            if (itemsField != null)
            {
                nu = new object[itemsField.Length];
                if (itemsField.Length > 0)
                {
                    int i = 0;
                    foreach (var item in itemsField)
                    {
                        if (item is tgdiv)
                        {
                            nu[i++] = item;
                            lastWasSpan = false;
                        }
                        else if (item is tgpMLText)
                        {
                            nu[i++] = item;
                            lastWasSpan = false;
                        }
                        else if (item is tgspan)
                        {
                            // The earlier span kept in nu is the same object as in the current
                            // Items array, so the concatenation changes that span object itself.
                            if (lastWasSpan)
                            {
                                ((tgspan)nu[i - 1]).Value += ((tgspan)item).Value;
                                removed++;
                            }
                            else
                            {
                                nu[i++] = item;
                                lastWasSpan = true;
                            }
                        }
                        else if (item is string)
                        {
                            // lastWasSpan is not reset after a dropped break, so the next span
                            // still merges into the span before that break.
                            if (lastWasSpan)
                                removed++;
                            else
                                nu[i++] = ((string)item);
                        }
                    }
                }
            }
            // When nothing was removed, Items keeps its current array. Otherwise the first Length
            // minus removed entries of nu, which hold the kept items in order, become the new
            // array.
            if (removed > 0)
            {
                filtered = new object[itemsField.Length - removed];
                for (int i = 0; i < itemsField.Length - removed; i++)
                {
                    filtered[i] = nu[i];
                }
                this.itemsField = filtered;
            }
        }

        /// <summary>
        /// Convert this tgMLText object to markup language element
        /// </summary>
        /// <param name="parentInfo">description of current content state</param>
        public List<MarkupElement> MarkupElements(InfoClass parentInfo)
        {
            // Emits the converted items one after another with no wrapping element. A br string
            // becomes a br element, and other item types add nothing.
            List<MarkupElement> retval = new List<MarkupElement>();
            if (Items != null)
            {
                foreach (object item in Items)
                {
                    if (item is tgdiv)
                    {
                        retval.AddRange(((tgdiv)item).MarkupElements(parentInfo));
                    }
                    else if (item is tgpMLText)
                    {
                        retval.AddRange(((tgpMLText)item).MarkupElements(parentInfo));
                    }
                    else if (item is tgspan)
                        retval.AddRange(((tgspan)item).MarkupElements(parentInfo));
                    else if (item is string)
                        retval.Add(new MarkupElement(ElementType.br));
                }
            }
            return retval;
        }

        /// <summary>
        /// retrieves a list of setter functions to call when markup language insertions are made
        /// </summary>
        /// <returns></returns>
        public List<MarkupElement.FunctionToCallOnEditType> SetterFunctions()
        {
            // Collects one edit setter per span in document order, descending into divs and
            // paragraphs. ImportDA90Line hands imported lines to these setters by index, so their
            // order matters; br items add no entry.
            List<MarkupElement.FunctionToCallOnEditType> retval = new List<MarkupElement.FunctionToCallOnEditType>();
            if (Items != null)
            {
                foreach (object item in Items)
                {
                    if (item is tgdiv)
                    {
                        retval.AddRange(((tgdiv)item).SetterFunctions());
                    }
                    else if (item is tgpMLText)
                    {
                        retval.AddRange(((tgpMLText)item).SetterFunctions());
                    }
                    else if (item is tgspan)
                        retval.Add(((tgspan)item).SetterFunction());
                    else // (item is string) or (item is tgibr) 
                    {
                        //nix tun
                    }
                }
            }
            else
                StringHelper.ShowError("SetterFunctions auf leerem Markup Text aufgerufen", ErrorLevel.Error, ErrorAudience.Internal);
            return retval;
        }

        public List<string> EditableElements(InfoClass parentInfo)
        {
            // Walks the items in the same order and over the same kinds as SetterFunctions, adding
            // each span's editable text. At this level, entry i therefore belongs to the same span
            // as setter i.
            List<string> retval = new List<string>();
            if (Items != null)
            {
                foreach (object item in Items)
                {
                    if (item is tgdiv)
                    {
                        retval.AddRange(((tgdiv)item).EditableElements(parentInfo));
                    }
                    else if (item is tgpMLText)
                    {
                        retval.AddRange(((tgpMLText)item).EditableElements(parentInfo));
                    }
                    else if (item is tgspan)
                        retval.Add(((tgspan)item).EditableElement());
                    else // (item is string) or (item is tgibr) 
                    {
                        //nix tun
                    }
                }
            }
            else
                StringHelper.ShowError("EditableElements auf leerem Markup Text aufgerufen", ErrorLevel.Error, ErrorAudience.Internal);
            return retval;
        }


        public List<string> EditableElementStyles(InfoClass parentInfo)
        {
            // Same walk a third time, returning each span's raw style attribute, which can be
            // null.
            List<string> retval = new List<string>();
            if (Items != null)
            {
                foreach (object item in Items)
                {
                    if (item is tgdiv)
                    {
                        retval.AddRange(((tgdiv)item).EditableElementStyles(parentInfo));
                    }
                    else if (item is tgpMLText)
                    {
                        retval.AddRange(((tgpMLText)item).EditableElementStyles(parentInfo));
                    }
                    else if (item is tgspan)
                        retval.Add(((tgspan)item).style);
                    else // (item is string) or (item is tgibr) 
                    {
                        //bleibt leer, nichts zu tun
                    }
                }
            }
            else
                StringHelper.ShowError("EditableElementStyles auf leerem Markup Text aufgerufen", ErrorLevel.Error, ErrorAudience.Internal);
            return retval;
        }


        /// <summary>
        /// Flattens the text into a string list in which the marker &lt;br&gt; separates lines. A
        /// paragraph gets a &lt;br&gt; before it, unless the list is empty or already ends with
        /// one, and a &lt;br&gt; after it. A span containing newlines is split into lines joined by
        /// &lt;br&gt;, and a br item adds &lt;br&gt;. Example: span a, paragraph b, span c gives a,
        /// &lt;br&gt;, b, &lt;br&gt;, c when the paragraph yields only b.
        /// </summary>
        public List<string> Strings(LoadStatistics.LoadStatistics loadStatistics, TMessageSource messageSource, tgspan.SuppressStrikeThrough suppressStrikeThrough = tgspan.SuppressStrikeThrough.Suppress)
        {
            List<string> retval = new List<string>();
            if (Items != null)
            {
                foreach (object item in Items)
                {
                    tgdiv div = item as tgdiv;
                    if (div != null)
                        retval.AddRange(div.Strings(loadStatistics, messageSource));
                    else
                    {
                        tgpMLText p = item as tgpMLText;
                        if (p != null)
                        {
                            // The last-entry check avoids doubled markers when a paragraph follows
                            // a break or another paragraph.
                            if ((retval.Count > 0) && (retval.Last() != "<br>"))
                                retval.Add("<br>");
                            retval.AddRange(p.Strings(loadStatistics, messageSource, suppressStrikeThrough)); // false: suppress strike through in da 81 text
                            if ((retval.Count > 0) && (retval.Last() != "<br>"))
                                retval.Add("<br>");
                        }
                        else
                        {
                            tgspan span = item as tgspan;
                            if (span != null)
                            {
                                string spanStr = span.String(loadStatistics, messageSource, suppressStrikeThrough);
                                // A null span text is skipped, but an empty string is still added
                                // as an entry.
                                if (spanStr != null)
                                {
                                    if (spanStr.Contains(Environment.NewLine))
                                    {
                                        // RemoveEmptyEntries means consecutive newlines create no
                                        // empty line, so only one <br> appears between the
                                        // surrounding lines.
                                        string[] lines = spanStr.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                                        bool first = true;
                                        foreach (var line in lines)
                                        {
                                            if (first)
                                                first = false;
                                            else
                                                retval.Add("<br>");
                                            retval.Add(line);
                                        }
                                    }
                                    else
                                        retval.Add(spanStr); // false: suppress strike through in da 81 text
                                }
                            }
                            else
                            {
                                // Anything that is not a div, paragraph, span or br string is
                                // skipped without a message.
                                if (item is string)
                                    retval.Add("<br>");
                            }
                        }
                    }
                }
            }
            return retval;
        }


        /// <summary>
        /// Import a tgMLText from an ImportItem consisting of one or more lines.
        /// The number of lines must match the number of functions to call for inserting the data.
        /// Exception: one line only in case of one insert funciton
        /// </summary>
        /// <param name="importItem">The ImportItem holding the text</param>
        /// <returns>true=Import successful</returns>
        public bool ImportDA90Line(GAEB_Import.SingleBidderComplement importItem)
        {
            // Stays false unless at least one setter was called.
            bool retval = false;
            List<MarkupElement.FunctionToCallOnEditType> lsFunktionen = this.SetterFunctions();
            // Nothing is imported when there is no setter or no text. SetterFunctions itself
            // reports an error when Items is null.
            if ((lsFunktionen != null) && (lsFunktionen.Count > 0) && (importItem.Text != null))
            {
                // Lines in the import are separated by a tab character - we have to run the setter functions accordingly
                string[] lines = importItem.Text.Split(new char[] { GAEB_Import.SingleBidderComplement.MultilineSeparator }, StringSplitOptions.RemoveEmptyEntries);
                // Lines go to setters by index only when there are several setters and several
                // non-empty lines, and no more lines than setters. Example: with 3 setters, text
                // split into a and b calls setter 0 with a and setter 1 with b. With 2 setters and
                // three parts, the fallback below is used instead.
                if ((lsFunktionen.Count > 1) && (lines.Length > 1) && (lines.Length <= lsFunktionen.Count))
                {
                    int i = 0;
                    foreach (string line in lines)
                    {
                        lsFunktionen[i++](line);
                        retval = true;
                    }
                }
                else
                {
                    // Fallback: the whole text, with each separator turned into a blank, goes to
                    // the first setter only. For example, parts a and b arrive there as a b.
                    string line = importItem.Text;
                    if (line.Contains(GAEB_Import.SingleBidderComplement.MultilineSeparator))
                        line = line.Replace(GAEB_Import.SingleBidderComplement.MultilineSeparator, ' ');
                    lsFunktionen[0](line);
                    retval = true;
                }
            }
            return retval;
        }


        public List<string> GetGAEB90ExportTextLines(int lineLength, LoadStatistics.LoadStatistics loadStatistics, LoadStatistics.tMessageSource messageSource)
        {
            // The <br> markers from Strings are passed along with the text to
            // StringHelper.StringListConversion together with lineLength and the statistics
            // object.
            var strings = Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress); // false: suppress strike through in da 81 text
            return StringHelper.StringListConversion(strings, lineLength, loadStatistics);
        }

        /// <summary>
        /// Returns a tgMLText element with the same information, but stripped from redundant aspects virtually
        /// spans are split up if necessary
        /// colors are discarded
        /// </summary>
        /// <param name="loadStatistics"></param>
        /// <param name="messageSource"></param>
        /// <param name="suppressStrikeThrough"></param> 
        /// <returns></returns>
        public tgMLText GetReducedXML(LoadStatistics.LoadStatistics loadStatistics, TMessageSource messageSource, tgspan.SuppressStrikeThrough suppressStrikeThrough = tgspan.SuppressStrikeThrough.Suppress)
        {
            // Rebuilds a reduced copy from Strings. Each run of strings between <br> markers
            // becomes one tgpMLText, and when no marker occurs at all, each string becomes a
            // separate span. Example: a, <br>, b, c gives paragraphs [a] and [b, c], while a, b
            // gives spans a and b. Items stays null when Strings yields nothing.
            tgMLText retval = new tgMLText();
            var strings = Strings(loadStatistics, messageSource, suppressStrikeThrough); // false: suppress strike through in da 81 text
            if (strings != null && strings.Count > 0)
            {
                List<object> objects = new List<object>();
                List<string> spanLines = null;
                bool multiLine = false;
                foreach (string text in strings)
                {
                    if (text == "<br>")
                    {
                        // Consecutive markers produce no empty paragraph, because a paragraph is
                        // only created when collected lines are pending.
                        multiLine = true;
                        if (spanLines != null)
                        {
                            objects.Add(new tgpMLText(spanLines));
                            spanLines = null;
                        }
                    }
                    else
                    {
                        if (spanLines == null)
                            spanLines = new List<string>();
                        spanLines.Add(text);
                    }
                }
                // Once any marker has been seen, the final run also becomes a paragraph rather
                // than loose spans.
                if (spanLines != null)
                {
                    if (multiLine)
                        objects.Add(new tgpMLText(spanLines));
                    else
                    {
                        foreach (string line in spanLines)
                            objects.Add(tgspan.NewSpan(line));
                    }
                    spanLines = null;
                }
                retval.itemsField = objects.ToArray();
                retval.textWidthField = null;
            }
            return retval;
        }

        public tgFText GetAsFText()
        {
            // Items and ItemsElementName are filled in parallel, one entry each per item, so index
            // i of ItemsElementName names the element kind of Items[i]. Paragraphs are converted
            // through GetAsP, divs and spans are copied, and br strings map to the br choice.
            tgFText retval = new tgFText();

            if ((itemsField != null) && (itemsField.Count() > 0))
            {
                List<object> Items = new List<object>();
                List<ItemsChoiceType> ItemsElementName = new List<ItemsChoiceType>();

                // Item types other than the four handled ones add no entry to either list, which
                // keeps both lists the same length.
                foreach (object item in itemsField)
                {
                    if (item is tgdiv)
                    {
                        Items.Add(new tgdiv((tgdiv)item));
                        ItemsElementName.Add(ItemsChoiceType.div);
                    }
                    else if (item is tgpMLText)
                    {
                        tgp p = ((tgpMLText)item).GetAsP();
                        Items.Add(p);
                        ItemsElementName.Add(ItemsChoiceType.p);
                    }
                    else if (item is tgspan)
                    {
                        Items.Add(new tgspan((tgspan)item));
                        ItemsElementName.Add(ItemsChoiceType.span);
                    }
                    else if (item is string)
                    {
                        Items.Add((string)item);
                        ItemsElementName.Add(ItemsChoiceType.br);
                    }
                }

                retval.Items = Items.ToArray();
                retval.ItemsElementName = ItemsElementName.ToArray();
            }

            // textWidth is copied only when set, so the tgFText keeps its own default otherwise.
            if (textWidthField != null)
            {
                retval.textWidth = textWidthField;
            }

            return retval;
        }

        public bool HasValidContent()
        {
            // Uses a dummy statistics object and no message source, because only the text matters
            // here and no load messages are wanted.
            string cmp = StringHelper.StringListFusion(this.Strings(LoadStatistics.LoadStatistics.GetDummy(), null), true, false);
            // Quotes, blanks, tabs and dots are trimmed from both ends, so text made only of
            // these, such as ..., counts as no content.
            cmp = cmp.Trim('\'', ' ', '\t', '\"', '.');
            return (cmp.Length > 0);
        }

        [XmlElement("br", typeof(string), DataType = "normalizedString")]
        [XmlElement("div", typeof(tgdiv))]
        [XmlElement("p", typeof(tgpMLText))]
        [XmlElement("span", typeof(tgspan))]
        public object[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }

        [XmlAttribute(DataType = "normalizedString")]
        public string textWidth
        {
            get
            {
                return this.textWidthField;
            }
            set
            {
                this.textWidthField = value;
            }
        }

        /// <summary>
        /// Receives character data written directly inside the element rather than in span or p
        /// children. No method here reads it.
        /// </summary>
        [XmlText()]
        public string AsString { get; set; }

        public virtual string Serialize()
        {
            // The serializer is created for the runtime type, so a subclass instance is written
            // with its own members.
            var serializer = new XmlSerializer(this.GetType());
            var stream = new System.IO.MemoryStream();
            serializer.Serialize(stream, this);
            // Serialize leaves the stream position at the end, so it is rewound before the text is
            // read back.
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            System.IO.StreamReader sr = new System.IO.StreamReader(stream);
            return sr.ReadToEnd();
        }

        public static bool Deserialize(string xml, out tgMLText obj, out Exception exception)
        {
            // Failure is reported through the return value and the exception out parameter rather
            // than by throwing. obj stays null in that case.
            exception = null;
            obj = null;
            try
            {
                var reader = new System.Xml.XmlTextReader(new System.IO.StringReader(xml));
                // DTDs are ignored and no XmlResolver is set, so external entities and DTDs
                // referenced by the input are not loaded.
                reader.DtdProcessing = System.Xml.DtdProcessing.Ignore;
                reader.XmlResolver = null;
                var ser = new XmlSerializer(typeof(tgMLText));
                // Any parse or mapping error lands in the catch block below and becomes a false
                // return.
                obj = (tgMLText)ser.Deserialize(reader);
                return true;
            }
            catch (Exception e)
            {
                exception = e;
                return false;
            }
        }
    }

}
