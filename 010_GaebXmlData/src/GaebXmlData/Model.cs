/*
 * Models GAEB XML text content for serialization and turns it into markup elements, editable
 * strings, plain lines, Excel rows and reduced copies. tgpMLText keeps a paragraph as a mixed
 * array of spans and strings. Strings stored by the serializer become spans lazily on the first
 * Items get, guarded by _itemsAnalyzed. tgComplBodyDec and tgComplBodyInt each carry one value and
 * render it as a span. tgOutlineText holds a yes/no flag and an ordered list of texts and text
 * complements; its methods walk that list, dispatch on each item's type and skip any other type.
 */
#pragma warning disable 1591

namespace GaebXmlData
{
    using System;
    using System.Linq;
    using System.Xml.Serialization;
    using System.Collections.Generic;
    using FenveLin;


    /// <remarks/>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgpMLText : IXml2Markup
    {
        // BuildSpansFromStrings analyzed the importd strings
        private bool _itemsAnalyzed;

        /// <summary>
        /// Mixed content in document order: tgspan objects and strings, where string entries render
        /// as line breaks. It is null when the paragraph has no content. Non-empty strings remain
        /// only until the first Items get converts them into spans.
        /// </summary>
        private object[] itemsField;

        private string styleField;

        /// <summary>
        /// The flag stays false here, so when the serializer fills Items through the setter after
        /// this constructor, the first get still converts the raw strings.
        /// </summary>
        public tgpMLText()
        {
            _itemsAnalyzed = false;
            this.itemsField = null;
            this.styleField = null;
        }

        public tgpMLText(tgpMLText src)
        {
            // The copy does the conversion itself below, so the flag is set at once and the getter
            // will not run BuildSpansFromStrings again.
            _itemsAnalyzed = true;
            if (src.itemsField !=null)
            {
                // The array keeps the source's length, but only spans and strings are written,
                // packed from the front by itemCount.
                this.itemsField = new object[src.itemsField.Length];
                if (src.itemsField.Length!=0)
                {
                    int itemCount = 0;
                    foreach (object item in src.itemsField)
                    {
                        if (item is tgspan)
                        {
                            itemsField[itemCount++] = new tgspan((tgspan)item);
                        }
                        else if (item is string)
                        {
                            // The source is read through its field, not through Items, so an
                            // unanalyzed source is left untouched. Its non-empty strings are
                            // converted here the same way BuildSpansFromStrings would convert
                            // them.
                            if (!src._itemsAnalyzed)
                            {
                                // Array noch nicht ganz aufgebaut
                                if (String.IsNullOrEmpty((string)item))
                                {
                                    // leere Strings NIcht als span übernehmen
                                    itemsField[itemCount++] = (string)item;
                                }
                                else
                                {
                                    itemsField[itemCount++] = tgspan.NewSpan((string)item);
                                }

                            }
                            else
                            {
                                // Array ist schon aufgebaut
                                itemsField[itemCount++] = (string)item;
                            }
                        }
                    }
                }
            }
            // Strings are immutable, so sharing the style reference ties nothing between copy and
            // source.
            if (src.styleField!=null)
            {
                this.styleField = src.styleField;
            }
        }

        /// <summary>
        /// Builds a one-span paragraph; a null content leaves Items null. The flag is set after
        /// this(), because the default constructor clears it and the span already exists.
        /// </summary>
        public tgpMLText(string content, string style) 
            : this()
        {
            if (content != null)
            {
                this.itemsField = new object[1];
                itemsField[0] = tgspan.NewSpan(content, style);
            }
            _itemsAnalyzed = true;
        }

        /// <summary>
        /// One span per list entry, in order. A null or empty list leaves Items null, which
        /// MarkupElements and Strings render as a single line break.
        /// </summary>
        public tgpMLText(List<string> content)
            : this()
        {
            if (content != null && content.Count > 0)
            {
                this.itemsField = new object[content.Count];
                for (int lineCount = 0; lineCount < content.Count; lineCount++)
                {
                    itemsField[lineCount] = tgspan.NewSpan(content[lineCount]);
                }
            }
            _itemsAnalyzed = true;
        }


        /// <summary>
        /// Für Kurztexte. Nicht leere Strings werden in spans umgewandelt
        /// </summary>
        private void BuildSpansFromStrings()
        {
            // Rebuilds the array in order: spans and empty strings pass through, and each
            // non-empty string becomes a span. Entries of any other type, including nulls, are
            // dropped, so the array can shrink. Example: {"A", "", span} becomes {span("A"), "",
            // span}.
            if (itemsField!=null && itemsField.Length!=0)
            {
                List<object> items = new List<object>();
                foreach (object item in itemsField)
                {
                    if (item is tgspan)
                    {
                        items.Add(item);
                    }
                    else if (item is string)
                    {
                        if (String.IsNullOrEmpty((string)item))
                        {
                            // Leere Strings nicht verarbeiten, aber übernehmen
                            items.Add(item);
                        }
                        else
                        {
                            string interim = (string)item;
                            items.Add(tgspan.NewSpan(interim));
                        }
                    }
                }
                itemsField = items.ToArray();
            }
            // Set even for a null or empty array, so the getter stops checking after the first
            // call.
            _itemsAnalyzed = true;
        }

        /// <summary>
        /// Returns exactly one p element. Its children are the markup of each span plus a br for
        /// every string entry. Reading Items may convert raw strings first. With null Items the p
        /// holds one br, so an empty paragraph still takes up a line.
        /// </summary>
        public List<MarkupElement> MarkupElements(InfoClass parentInfo)
        {
            List<MarkupElement> returnVal = new List<MarkupElement>();
            MarkupElement paragraph = new MarkupElement(ElementType.p);
            paragraph.Content = null;
            // A null style becomes the empty string, so the element never carries a null style.
            paragraph.Style = style??"";
            returnVal.Add(paragraph);

            if (Items!=null)
            {
                foreach (object item in Items)
                {
                    if (item is tgspan)
                    {
                        tgspan interim = (tgspan) item;
                        paragraph.Children.AddRange(interim.MarkupElements(parentInfo));
                    }
                    else if (item is string)
                    {
                        MarkupElement lineBreak = new MarkupElement(ElementType.br);
                        paragraph.Children.Add(lineBreak);
                    }
                }
            }
            else
            {
                MarkupElement lineBreak2 = new MarkupElement(ElementType.br);
                paragraph.Children.Add(lineBreak2);
            }
            return returnVal;
        }

        /// <summary>
        /// Returns one editable string per span, in Items order; string entries add nothing. Index
        /// i lines up with index i of EditableElementStyles and SetterFunctions, which walk Items
        /// the same way. With null Items a warning goes to parentInfo.LoadStats, so parentInfo must
        /// not be null then.
        /// </summary>
        public List<string> EditableElements(InfoClass parentInfo)
        {
            List<string> returnVal = new List<string>();

            if (Items != null)
            {
                foreach (object item in Items)
                {
                    if (item is tgspan)
                    {
                        tgspan interim = (tgspan)item;
                        returnVal.Add(interim.EditableElement());
                    }
                    else
                    {
                    }
                }
            }
            else
            {
                parentInfo.LoadStats.AddWarning("Interner Fehler: Leerer Paragraph");
            }
            return returnVal;
        }

        /// <summary>
        /// Same walk as EditableElements, one style per span, which may be null. Null Items gives
        /// an empty list without any warning.
        /// </summary>
        public List<string> EditableElementStyles(InfoClass parentInfo)
        {
            List<string> editableElementStyles = new List<string>();
            if (Items != null)
            {
                foreach (object item in Items)
                {
                    if (item is tgspan)
                    {
                        tgspan interim = (tgspan)item;
                        editableElementStyles.Add(interim.style);
                    }
                    else
                    {
                    }
                }
            }
            return editableElementStyles;
        }

        /// <summary>
        /// One setter per span, parallel to EditableElements. Null Items reports an internal error
        /// through StringHelper.ShowError and still returns an empty list.
        /// </summary>
        public List<MarkupElement.FunctionToCallOnEditType> SetterFunctions()
        {
            List<MarkupElement.FunctionToCallOnEditType> returnVal = new List<MarkupElement.FunctionToCallOnEditType>();

            if (Items != null)
            {
                foreach (object item in Items)
                {
                    if (item is tgspan)
                    {
                        tgspan interim = (tgspan)item;
                        returnVal.Add(interim.SetterFunction());
                    }
                    else
                    {
                    }
                }
            }
            else
            {
                StringHelper.ShowError(
                    "SetterFunctions auf leerem Markup Text aufgerufen", 
                    ErrorLevel.Error, 
                    ErrorAudience.Internal);
            }
            return returnVal;
        }


        /// <summary>
        /// Flattens the paragraph into lines. Each span contributes its String result unless that
        /// is null. An empty string entry becomes the marker "&lt;br&gt;", and a non-empty string
        /// is passed on unchanged. Null Items yields the single line "&lt;br&gt;".
        /// </summary>
        public List<string> Strings(
            FenveLin.LoadStatistics.LoadStatistics loadStatistics,
            FenveLin.LoadStatistics.tMessageSource messageSource,
            tgspan.SuppressStrikeThrough suppressStrikeThrough)
        {
            List<string> returnVal = new List<string>();
            if (Items!=null)
            {
                foreach (object item in Items)
                {
                    tgspan interim = item as tgspan;
                    if (interim!=null)
                    {
                        string toAdd = interim.String(loadStatistics, messageSource, suppressStrikeThrough);
                        if (toAdd!=null)
                        { 
                            returnVal.Add(toAdd);
                        }
                    }
                    else
                    {
                        string line = item as string;
                        if (line!=null)
                        {
                            if (String.IsNullOrEmpty(line))
                            {
                                returnVal.Add("<br>");
                            }
                            else
                            {
                                returnVal.Add(line);
                            }
                        }
                    }
                }
            }
            else
            {
                returnVal.Add("<br>");
            }
            return returnVal;
        }

        /// <summary>
        /// Copies into a new tgp: spans through the tgspan copy constructor, strings by reference,
        /// other entries dropped. Reading Items lets an unanalyzed paragraph convert its strings
        /// first. The style is copied even when there are no items.
        /// </summary>
        public tgp GetAsP()
        {
            tgp returnVal = new tgp();
            // Count() enumerates the array through LINQ and gives its Length; an empty array
            // leaves the tgp's Items unset.
            if (Items!=null && Items.Count()>0)
            {
                List<object> items = new List<object>();
                foreach (object item in this.Items)
                {
                    if (item is tgspan)
                    {
                        items.Add(new tgspan((tgspan)item));
                    }
                    else if (item is string)
                    {
                        items.Add((string)item);
                    }
                }
                returnVal.Items = items.ToArray();
            }
            returnVal.style = this.styleField;
            return returnVal;
        }


        /// <summary>
        /// The serializer maps br elements and bare text to strings and span elements to tgspan.
        /// The getter converts non-empty strings once. The setter replaces the array without
        /// touching _itemsAnalyzed, so only an array set before the first get is converted.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("br", typeof(string), DataType = "normalizedString")]
        [System.Xml.Serialization.XmlElementAttribute("span", typeof(tgspan))]
        [System.Xml.Serialization.XmlTextAttribute(typeof(string), DataType = "normalizedString")]
        public object[] Items
        {
            get
            {
                if (!_itemsAnalyzed)
                {
                    BuildSpansFromStrings();
                }
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "normalizedString")]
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
    }


    /// <remarks/>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgComplBodyDec : IXml2Markup
    {
        private decimal valueField;

        /// <summary>
        /// XmlSerializer writes the Value attribute only when ValueSpecified is true, and sets it
        /// to true when the attribute is read.
        /// </summary>
        private bool valueFieldSpecified;

        /// <summary>
        /// Yields one span with the value, or an empty list when no value was given.
        /// Decimal.ToString uses the current culture, so 1.5 shows as "1,5" under a German culture.
        /// </summary>
        public List<MarkupElement> MarkupElements(InfoClass parentInfo)
        {
            List<MarkupElement> returnVal = new List<MarkupElement>();
            if (this.ValueSpecified)
            {
                MarkupElement valueField = MarkupElement.Span(this.Value.ToString());
                returnVal.Add(valueField);
            }
            return returnVal;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute()]
        public decimal Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ValueSpecified
        {
            get
            {
                return this.valueFieldSpecified;
            }
            set
            {
                this.valueFieldSpecified = value;
            }
        }

        public tgComplBodyDec()
        {
            this.valueField = 0;
            this.valueFieldSpecified = false;
        }

        /// <summary>
        /// A null source leaves the defaults: value 0, not specified.
        /// </summary>
        public tgComplBodyDec(tgComplBodyDec src) : this()
        {
            if (src != null)
            {
                this.valueField = src.valueField;
                this.valueFieldSpecified = src.valueFieldSpecified;
            }
        }
    }


    /// <remarks/>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgComplBodyInt : IXml2Markup
    {
        /// <summary>
        /// Kept as a string, which is how the serializer maps the XML integer type; no numeric
        /// parsing happens in this class.
        /// </summary>
        private string valueField;
        /// <summary>
        /// Always yields one span, even when Value is null, unlike the decimal variant, which
        /// checks ValueSpecified.
        /// </summary>
        public List<MarkupElement> MarkupElements(InfoClass parentInfo)
        {
            List<MarkupElement> returnVal = new List<MarkupElement>();
            MarkupElement valueElement = MarkupElement.Span(this.Value);
            returnVal.Add(valueElement);
            return returnVal;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttribute(DataType = "integer")]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
        public tgComplBodyInt()
        {
            this.valueField = null;
        }

        /// <summary>
        /// A null source leaves Value null.
        /// </summary>
        public tgComplBodyInt(tgComplBodyInt src)
            : this()
        {
            if (src != null)
            {
                this.valueField = src.valueField;
            }
        }
    }

    /// <remarks/>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgOutlineText : IXml2Markup
    {
        /// <summary>
        /// Written to XML only while outlTSAFieldSpecified is true; Add merges it by its own rule.
        /// </summary>
        private tgYesNo outlTSAField;

        private bool outlTSAFieldSpecified;

        /// <summary>
        /// Ordered list of tgMLText and tgTextComplement items.
        /// </summary>
        private object[] outlTxtField;

        /// <summary>
        /// Produces markup only for text complements; tgMLText items are skipped here. Each
        /// returned top-level element whose raw type is NotEditable is then tagged as outline text,
        /// while editable ones keep their type. Children of these elements are not visited.
        /// </summary>
        public List<MarkupElement> MarkupElements(InfoClass parentInfo)
        {
            List<MarkupElement> returnVal = new List<MarkupElement>();
            if (OutlTxt!=null)
            {
                foreach (object item in OutlTxt)
                {
                    // Admits only tgTextComplement items that are not also tgMLText.
                    if ((!(item is tgMLText)) && (item is tgTextComplement))
                    {
                        returnVal.AddRange((item as tgTextComplement).MarkupElements(parentInfo));
                    }
                }
            }
            // Wenn noch nicht geschehen, den Elementen die Markuptype Überschriftszeile zuweisen
            foreach (MarkupElement element in returnVal)
            {
                if (element.EditableMarkupTypeRaw == EditableMarkupElementType.NotEditable)
                {
                    element.MarkupType = MarkupElementType.OutlineText;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Concatenates the lines of every text and complement in list order. The strike-through
        /// setting reaches only the tgMLText items.
        /// </summary>
        public List<string> Strings(
            FenveLin.LoadStatistics.LoadStatistics loadStatistics,
            FenveLin.LoadStatistics.tMessageSource messageSource,
            tgspan.SuppressStrikeThrough suppressStrikeThrough = tgspan.SuppressStrikeThrough.No)
        {
            List<string> returnVal = new List<string>();
            if (OutlTxt!=null)
            {
                foreach (object item in this.OutlTxt)
                {
                    tgMLText mlitem = item as tgMLText;
                    if (mlitem!=null)
                    {
                        returnVal.AddRange(mlitem.Strings(loadStatistics, messageSource, suppressStrikeThrough));
                    }
                    else
                    {
                        tgTextComplement tcitem = item as tgTextComplement;
                        if (tcitem != null)
                        {
                            returnVal.AddRange(tcitem.Strings(loadStatistics, messageSource));
                        }
                    }
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Liefert eine Liste der Elemente, die in den Excel-Report exportiert werden.
        /// </summary>
        public List<FenveLin.ExcelExportLine> GetExcelExport(
            FenveLin.LoadStatistics.LoadStatistics loadStatistics,
            FenveLin.LoadStatistics.tMessageSource messageSource)
        {
            // Groups lines into rows. Consecutive non-"<br>" values are joined with single spaces,
            // and a "<br>" closes the open row. Repeated markers create no empty rows. Only the
            // first row gets the description, and every row gets OZ "LT". Example:
            // ["A","B","<br>","<br>","C"] gives "A B" with the description, then "C" without.
            List<FenveLin.ExcelExportLine> returnVal = new List<FenveLin.ExcelExportLine>();
            List<string> values = this.Strings(loadStatistics, messageSource);
            bool firstValue = true;
            FenveLin.ExcelExportLine line = null;
            foreach (string value in values)
            {
                if (value!= "<br>")
                {
                    if (line==null)
                    {
                        line = new FenveLin.ExcelExportLine();
                        line.Text = value;
                        // A newly opened row holds just this value; the next non-marker value is
                        // appended after a space.
                        continue;
                    }
                    else
                    {
                        line.Text = line.Text + " " + value;
                    }
                }
                else if (line!=null)
                {
                    if (firstValue)
                    {
                        firstValue = false;
                        line.Descr = "Kurztextzeile";
                    }
                    line.OZ = "LT";
                    returnVal.Add(line);
                    line = null;
                }
            }
            // A last row with no closing "<br>" is emitted by the same rules, so it gets the
            // description if it is the only row.
            if (line!=null)
            {
                if (firstValue)
                {
                    firstValue = false;
                    line.Descr = "Kurztextzeile";
                }
                line.OZ = "LT";
                returnVal.Add(line);
                line = null;
            }
            return returnVal;
        }

        /// <summary>
        /// Liefert eine XML- und Gaeb-90-Compatible Kopie
        /// </summary>
        public tgOutlineText GetReducedXML(
            FenveLin.LoadStatistics.LoadStatistics loadStatistics,
            FenveLin.LoadStatistics.tMessageSource messageSource)
        {
            // The flag and its Specified state are copied unchanged. A null OutlTxt leaves the
            // copy's list null. Texts are reduced without strike-through suppression, and items of
            // other types are dropped.
            tgOutlineText returnVal = new tgOutlineText();
            returnVal.outlTSAField = this.outlTSAField;
            returnVal.outlTSAFieldSpecified = this.outlTSAFieldSpecified;
            if (this.OutlTxt != null)
            {
                List<object> items = new List<object>();
                foreach (object item in this.OutlTxt)
                {
                    if (item is tgMLText)
                    {
                        items.Add((item as tgMLText).GetReducedXML(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.No));
                    }
                    else if (item is tgTextComplement)
                    {
                        // Bidder complements stay structured key-value pairs. Every other kind is
                        // flattened into a plain paragraph of its lines, so the reduced copy holds
                        // only what the older format can express.
                        if ((item as tgTextComplement).Kind == tgTextComplementKind.Bidder)
                        {
                            // Das ist eine key-value-pair
                            items.Add((item as tgTextComplement).GetReducedXML(loadStatistics, messageSource));
                        }
                        else
                        {
                            // Das ist ein Kopiervorlagenabschnitt
                            items.Add(new tgMLText((item as tgTextComplement).Strings(loadStatistics, messageSource)));
                        }
                    }
                }
                returnVal.outlTxtField = items.ToArray();
            }
            return returnVal;
        }


        /// <summary>
        /// Returns null, not an empty list, when there is no list at all; after Add the list is
        /// never null, so the result is then a list, possibly empty. Texts are converted through
        /// GetAsFText, complements are copied, and items of other types are dropped.
        /// </summary>
        public List<object> GetDetailCompatibleObjectList()
        {
            List<object> returnVal = null;
            if (outlTxtField != null)
            {
                returnVal = new List<object>();
                foreach (object item in this.OutlTxt)
                {
                    tgMLText nettoitem = item as tgMLText;
                    if (nettoitem != null)
                    {
                        tgFText toReturn = nettoitem.GetAsFText();
                        returnVal.Add(toReturn);
                    }
                    else
                    {
                        if (item is tgTextComplement) 
                        {
                            tgTextComplement tcItem = new tgTextComplement(item as tgTextComplement);
                            returnVal.Add(tcItem);
                        }
                    }
                }
            }
            return returnVal;
        }


        /// <summary>
        /// A null op is ignored. op's items are appended by reference after this instance's own, so
        /// both objects share them afterwards.
        /// </summary>
        public void Add(tgOutlineText op)
        {
            if (op == null)
            {
                return;
            }

            // Regel für outlTSA: 
            // Ist nur einer gefüllt, gilt dessen Wert,
            // sind beide gefüllt und einer ist Yes, gilt Yes
            if ((this.outlTSAFieldSpecified) || (op.outlTSAFieldSpecified))
            {
                // Only this side is specified, so its value stays.
                if ((this.outlTSAFieldSpecified) && (!op.outlTSAFieldSpecified))
                {
                }
                else if ((!this.outlTSAFieldSpecified) && (op.outlTSAFieldSpecified))
                {
                    this.outlTSAField = op.outlTSAField;
                    this.outlTSAFieldSpecified = true;
                }
                else if ((this.outlTSAField == tgYesNo.Yes) || (op.outlTSAField == tgYesNo.Yes))
                {
                    // Both sides are specified and one is Yes, so the result is Yes; two No values
                    // leave this side's No in place.
                    this.outlTSAField = tgYesNo.Yes;
                }
            }
            List<object> outlTxt = new List<object>();
            if (this.outlTxtField != null)
            {
                foreach (object item in this.outlTxtField)
                {
                    outlTxt.Add(item);
                }
            }
            if (op.outlTxtField != null)
            {
                foreach (object item in op.outlTxtField)
                {
                    outlTxt.Add(item);
                }
            }
            // Always a non-null array, empty when both lists were null.
            this.outlTxtField = outlTxt.ToArray();
        }

        /// <summary>
        /// A null or empty text is ignored; otherwise a new paragraph goes first and the existing
        /// items follow by reference.
        /// </summary>
        public void AddAsFirstTextLine(string op)
        {
            if (op == null || op.Length == 0)
            {
                return;
            }
            List<object> outlTxt = new List<object>();
            outlTxt.Add(tgMLText.NewParagraph(op));
            if (outlTxtField != null)
            {
                foreach (object item in this.outlTxtField)
                {
                    outlTxt.Add(item);
                }
            }
            this.outlTxtField = outlTxt.ToArray();
        }

        /// <summary>
        /// Exports only tgMLText lines; text complements are left out.
        /// </summary>
        public void GetD83Export(
            FenveLin.GAEB90ExportHinweistextNode itemNode,            
            FenveLin.LoadStatistics.LoadStatistics loadStatistics,
            FenveLin.LoadStatistics.tMessageSource messageSource)
        {
            // With a non-null list a trailing " " line is always written, even when no text line
            // was collected.
            if (this.OutlTxt!=null)
            {
                List<string> lines = new List<string>();
                foreach (object item in this.OutlTxt)
                {
                    tgMLText mlItem = item as tgMLText;
                    if (mlItem != null)
                    {
                        lines.AddRange(mlItem.Strings(loadStatistics, messageSource));
                    }
                }
                // The collected lines are reformatted by StringHelper.StringListConversion before
                // each becomes a full-text line of itemNode.
                List<string> reformattedLines = StringHelper.StringListConversion(lines, 55, loadStatistics);
                foreach (string line in reformattedLines)
                {
                    itemNode.AddFullTextLine(line);
                }
                // Eine Leerzeile einfügen
                itemNode.AddFullTextLine(" ");
            }
        }




        /// <remarks/>
        public tgYesNo OutlTSA
        {
            get
            {
                return this.outlTSAField;
            }
            set
            {
                this.outlTSAField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OutlTSASpecified
        {
            // When false, OutlTSA is omitted from the XML and Add treats the flag as absent.
            get
            {
                return this.outlTSAFieldSpecified;
            }
            set
            {
                this.outlTSAFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("TextComplement", typeof(tgTextComplement), IsNullable = false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("TextOutlTxt", typeof(tgMLText), IsNullable = false)]
        public object[] OutlTxt
        {
            // Serialized as a wrapper element holding TextComplement and TextOutlTxt children in
            // list order.
            get
            {
                return this.outlTxtField;
            }
            set
            {
                this.outlTxtField = value;
            }
        }

        /// <summary>
        /// The value defaults to Yes but is unspecified, so it is not written and loses to any
        /// specified value in Add.
        /// </summary>
        public tgOutlineText()
        {
            this.outlTSAField = tgYesNo.Yes;
            this.outlTSAFieldSpecified = false; 
            this.outlTxtField = null;
        }

        /// <summary>
        /// A null source gives the defaults. Texts and complements are rebuilt through their copy
        /// constructors, and items of any other type are not carried over.
        /// </summary>
        public tgOutlineText(tgOutlineText src) : this()
        {
            if (src != null)
            {
                this.outlTSAField = src.outlTSAField;
                this.outlTSAFieldSpecified = src.outlTSAFieldSpecified;
                if (src.outlTxtField != null)
                {
                    List<object> newField = new List<object>();
                    foreach (object item in src.outlTxtField)
                    {
                        if (item is tgMLText)
                        {
                            tgMLText interim = new tgMLText(item as tgMLText);
                            newField.Add(interim);
                        }
                        else if (item is tgTextComplement)
                        { 
                            tgTextComplement interim = new tgTextComplement(item as tgTextComplement);
                            newField.Add(interim);
                        }
                    }
                    outlTxtField = newField.ToArray();
                }
            }
        }


        /// <summary>
        /// Holds a single text item built from text and style.
        /// </summary>
        public tgOutlineText(string text, string style)
            : this()
        {
            outlTxtField = new object[1];
            outlTxtField[0] = new tgMLText(text, style);
        }

        public tgOutlineText(string text)
            : this()
        {
            outlTxtField = new object[1];
            outlTxtField[0] = new tgMLText(text);
        }

        /// <summary>
        /// Both lists go to one tgMLText, so the list holds a single item however many lines are
        /// given.
        /// </summary>
        public tgOutlineText(List<string> texts, List<string> styles)
            : this()
        {
            outlTxtField = new object[1];
            outlTxtField[0] = new tgMLText(texts, styles);
        }
    }

}

#pragma warning restore 1591
