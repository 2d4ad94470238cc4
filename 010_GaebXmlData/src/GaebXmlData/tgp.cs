/*
 * Represents a paragraph of GAEB formatted text. XmlSerializer binds its Items to a mix of line
 * breaks (stored as strings), images, spans and TextComplement blocks. The methods walk Items by
 * runtime type and turn the paragraph into editor markup (MarkupElements, InnerMarkupElements),
 * plain text lines (Strings), a reduced copy (GetReducedXml) or GAEB 90 D83 export lines
 * (GetD83Export). A second group works only on the TextComplement items, mostly those whose
 * WantMerge() is true: counting them, finding them by MarkLbl, merging bidder data into them,
 * separating them and zeroing prices. The text paths replace each image with a "<Grafik fehlt>"
 * placeholder and raise the ReducePositionsGraficRemoved counter in LoadStatistics.
 */
namespace GaebXmlData
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using Newtonsoft.Json;
    using FenveLin;
    using FenveLin.LoadStatistics;
    using static FenveLin.MarkupElement;
    using static FenveLin.WinGAEBStyleBase;

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgp : IXml2Markup
    {
        /// <summary>
        /// Mixed content in document order. A string item stands for a br element and the
        /// converters below never read its value; the other entries are tgImage, tgspan or
        /// tgTextComplement. Null means the paragraph has no content.
        /// </summary>
        private object[] itemsField;

        /// <summary>
        /// Paragraph style attribute; MarkupElements and InnerMarkupElements copy it into the p
        /// element and use "" when it is null.
        /// </summary>
        private string styleField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("br", typeof(string), DataType="normalizedString")]
        [System.Xml.Serialization.XmlElementAttribute("image", typeof(tgImage))]
        [System.Xml.Serialization.XmlElementAttribute("span", typeof(tgspan))]
        [System.Xml.Serialization.XmlElementAttribute("TextComplement", typeof(tgTextComplement))]
        public object[] Items
        {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="normalizedString")]
        public string style {
            get {
                return this.styleField;
            }
            set {
                this.styleField = value;
            }
        }

        /// <summary>
        /// Used by XmlSerializer and chained by the List&lt;string&gt; constructor; null Items is
        /// the "no content" state that MarkupElements renders as a blank placeholder paragraph.
        /// </summary>
        public tgp() : base()
        {
            this.itemsField = null;
            this.styleField = null;
        }

        /// <summary>
        /// Builds a paragraph with one span. The style argument goes to the span through
        /// tgspan.NewSpan, while the paragraph's own style field stays null.
        /// </summary>
        public tgp(string text, string style) : base()
        {
            itemsField = new object[1];
            var span = tgspan.NewSpan(text, style);
            itemsField[0] = span;
        }

        /// <summary>
        /// Builds a paragraph from text lines in which the "&lt;br&gt;" marker becomes a break item
        /// (an empty string) and every other entry becomes an unstyled span. For example,
        /// ["a","&lt;br&gt;","b"] gives span, break, span. A null or empty list leaves Items null
        /// from this().
        /// </summary>
        public tgp(List<string> content)
            : this()
        {
            if (content != null && content.Count > 0)
            {
                itemsField = new object[content.Count];
                for (var i = 0; i < content.Count; i++)
                {
                    // Only an entry equal to "<br>" is a break; text that merely contains the
                    // marker becomes an ordinary span.
                    if (content[i] == "<br>")
                    {
                        itemsField[i] = "";
                    }
                    else
                    {
                        itemsField[i] = tgspan.NewSpan(content[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Copy constructor. Images, spans and complements are copied through their own copy
        /// constructors, break strings are reused because strings are immutable, and the style is
        /// copied unchanged.
        /// </summary>
        public tgp(tgp src)
        {
            if (src.Items != null)
            {
                this.Items = new object[src.Items.Length];
                if (src.Items.Length > 0)
                {
                    var k = 0;
                    foreach (var src1 in src.Items)
                    {
                        if (src1 is string s)
                        {
                            this.Items[k++] = s;
                        }
                        else if (src1 is tgImage image)
                        {
                            this.Items[k++] = new tgImage(image);
                        }
                        else if (src1 is tgspan tgspan)
                        {
                            this.Items[k++] = new tgspan(tgspan);
                        }
                        else if (src1 is tgTextComplement complement)
                        {
                            this.Items[k++] = new tgTextComplement(complement);
                        }
                    }
                }
            }

            if (src.styleField != null)
            {
                this.styleField = src.styleField;
            }
        }

        /// <summary>
        /// Gibt eine reduzierte Objekt-Kopie zurück, von der nur die Inhalte der Textblöcke der Ausschreibung belassen wird und eine TextComplement-"Owner"-Sparte.
        /// </summary>
        public tgp GetReducedXml(LoadStatistics loadStatistics, tMessageSource messageSource)
        {
            // The result starts with null Items and null style, and style is never set on it, so
            // the reduced copy carries no paragraph style.
            var ret = new tgp();
            if (Items != null)
            {
                var newItems = new List<object>();

                if (Items.Length > 0)
                {
                    // Every kind is reduced to plain spans. Breaks are kept, an image becomes a
                    // placeholder span and is counted, a span is flattened to its text with
                    // strike-through suppressed, and an Owner complement adds one span per text
                    // line. Any other complement, such as Bidder, is dropped.
                    foreach (object o in Items)
                    {
                        if (o is string s)
                        {
                            newItems.Add(s);
                        }
                        else if (o is tgImage)
                        {
                            newItems.Add(tgspan.NewSpan("<Grafik fehlt>"));
                            loadStatistics.Statistics.IncreaseCounterAward(CounterTypeEnum.ReducePositionsGraficRemoved);
                        }
                        else if (o is tgspan span)
                        {
                            var str = span.String(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress);
                            newItems.Add(tgspan.NewSpan(str));
                        }
                        else if (o is tgTextComplement complement)
                        {
                            if (complement.Kind == tgTextComplementKind.Owner)
                            {
                                var list = complement.Strings(loadStatistics, messageSource);
                                foreach (var line in list)
                                {
                                    newItems.Add(tgspan.NewSpan(line));
                                }
                            }
                        }
                    }
                }

                // Null Items stays null in the copy; an empty array gives an empty array.
                ret.Items = newItems.ToArray();
            }

            return ret;
        }

        /// <summary>
        /// Stellt eine Liste der in diesem Markup vorhandenen Bieter-Sparten zurück.
        /// </summary>
        public List<tgTextComplement> GetBidderTextComplements(LoadStatistics loadStatistics, tMessageSource messageSource)
        {
            // Collects only complements of kind Bidder. Each one is added as the copy returned by
            // GetReducedXML, not the original object. Null or empty Items gives an empty list.
            List<tgTextComplement> list = new List<tgTextComplement>();
            if (Items != null && Items.Length != 0)
            {
                foreach (object o in Items)
                {
                    if (o is tgTextComplement complement && complement.Kind == tgTextComplementKind.Bidder)
                    {
                        list.Add(complement.GetReducedXML(loadStatistics, messageSource));
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Konvertiert die Objekt-Daten in ein neues MarkupElement-Objekt.
        /// </summary>
        public List<MarkupElement> MarkupElements(InfoClass parentInfo)
        {
            List<MarkupElement> list = new List<MarkupElement>();
            if (Items != null)
            {
                // The paragraph currently being filled. After a split below it is replaced by a
                // fresh p with the same style, and the finished one is already in list.
                var p = new MarkupElement(ElementType.p) { Content = null, Style = style ?? "" };

                // Counts the items placed in the current paragraph. Once that count passes five,
                // the next break item closes the paragraph instead of emitting a br. Example:
                // span, br, span, br, span, br, span reaches i = 6 at the third br, so the first p
                // holds span br span br span and the last span opens a second p.
                var i = 0;
                foreach (var item in Items)
                {
                    i++;
                    // Set when this break item was used to split, so the string branch below must
                    // not also emit a br for it.
                    var addedBr = false;
                    if (i > 5)
                    {
                        bool split = false;

                        // Blöcke nur nach einzelnen BR-Element aufspalten. Grafik und Span-Elemente sind für Break nicht geeignet.
                        if (item is string)
                        {
                            split = true;
                            addedBr = true;
                        }

                        if (split)
                        {
                            list.Add(p);

                            p = new MarkupElement(ElementType.p) { Content = null, Style = style ?? "" };
                            i = 0;
                        }
                    }

                    if (item is tgspan itemSpan)
                    {
                        p.Children.AddRange(itemSpan.MarkupElements(parentInfo));
                    }
                    else if (item is string)
                    {
                        // A break that triggered a split is dropped; otherwise the new paragraph
                        // would start with an empty line.
                        if (!addedBr)
                        {
                            var markupElement = new MarkupElement(ElementType.br);
                            p.Children.Add(markupElement);
                        }
                    }
                    else if (item is tgImage image)
                    {
                        p.Children.AddRange(image.MarkupElements(parentInfo));
                    }
                    else if (item is tgTextComplement itemComplement)
                    {
                        p.Children.AddRange(itemComplement.MarkupElements(parentInfo));

                        // A bidder complement marks the current paragraph as an editable empty
                        // bidder complement, unless parentInfo.PartOfUpDownBoqCtgy is set.
                        if (itemComplement.Kind == tgTextComplementKind.Bidder && !parentInfo.PartOfUpDownBoqCtgy)
                        {
                            p.EditableMarkupType = EditableMarkupElementType.EmptyBidderComplement;
                        }
                    }
                }

                // Remove last line break
                var count = p.Children.Count;
                // Drops only a trailing br, and only when it is not the sole child, so a paragraph
                // that consists of one break keeps it. This trims just the last paragraph built.
                if (count > 1 && p.Children[count - 1].Type == ElementType.br)
                {
                    p.Children.RemoveAt(count - 1);
                }

                list.Add(p);
            }

            else  // Blank element for insertion of bidder text
            {
                // With null Items the result is a single p whose only child is a span holding one
                // space, styled like a normal paragraph.
                var p = new MarkupElement(ElementType.p) { Content = null, Style = style ?? "" };
                var br = MarkupElement.Span(" ");
                p.Children.Add(br);
                list.Add(p);
            }

            return list;
        }

        /// /// <summary>
        /// Konvertiert die Objekt-Daten in eine Liste neuer MarkupElement-Objekte (ohne "P"-Markup).
        /// </summary>
        public List<MarkupElement> InnerMarkupElements(InfoClass parentInfo)
        {
            // Handles items like MarkupElements but without the p wrapper and without the
            // five-item split. TextComplement items produce nothing here.
            List<MarkupElement> list = new List<MarkupElement>();
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    var addedBr = false;

                    if (item is tgspan tgspan)
                    {
                        list.AddRange(tgspan.MarkupElements(parentInfo));
                    }
                    else if (item is string)
                    {
                        if (!addedBr)
                        {
                            var markupElement = new MarkupElement(ElementType.br);
                            list.Add(markupElement);
                        }
                    }
                    else if (item is tgImage image)
                    {
                        list.AddRange(image.MarkupElements(parentInfo));
                    }
                }

                // A trailing br is removed unless it is the only element in the list.
                var count = list.Count;
                if (count > 1 && list[count - 1].Type == ElementType.br)
                {
                    list.RemoveAt(count - 1);
                }
            }

            else  // Blank element for insertion of bidder text
            {
                // Unlike the populated case, the null-Items case does return a p wrapper, here
                // containing one br.
                var p = new MarkupElement(ElementType.p) { Content = null, Style = style ?? "" };
                var br = new MarkupElement(ElementType.br);
                p.Children.Add(br);
                list.Add(p);
            }

            return list;
        }

        /// <summary>
        /// Konvertiert die Objekt-Daten in eine Liste von Text-Zeilen.
        /// </summary>
        public List<string> Strings(LoadStatistics loadStatistics, tMessageSource messageSource, tgspan.SuppressStrikeThrough suppressStrikeThrough = tgspan.SuppressStrikeThrough.Suppress)
        {
            // Produces one line per item: a span gives its text and a break gives the literal
            // "<br>" marker (the marker the List<string> constructor turns back into a break). An
            // image gives "<Grafik fehlt>" and is counted, and a complement contributes all of its
            // lines.
            List<string> list = new List<string>();
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    if (item is tgspan tgspan)
                    {
                        var str = tgspan.String(loadStatistics, messageSource, suppressStrikeThrough);
                        // A span without text adds nothing, unless it is the paragraph's only
                        // item; then a single space is added so the paragraph still yields one
                        // line.
                        if (str != null)
                        {
                            list.Add(str);
                        }
                        else if (Items.Length == 1)  // ElementCount = 0
                        {
                            list.Add(" ");
                        }
                    }
                    else if (item is string)
                    {
                        list.Add("<br>");
                    }
                    else if (item is tgImage image)
                    {
                        list.Add("<Grafik fehlt>");
                        loadStatistics.Statistics.IncreaseCounterAward(CounterTypeEnum.ReducePositionsGraficRemoved);
                    }
                    else if (item is tgTextComplement itemComplement)
                    {
                        var strings = itemComplement.Strings(loadStatistics, messageSource);
                        if (strings != null)
                        {
                            list.AddRange(strings);
                        }
                    }
                    else
                    {
                        // An item of an unknown type adds no line and is reported as an internal
                        // error.
                        StringHelper.ShowError("Strings(): unbekanntes objekt in \"tgp.Items\"", ErrorLevel.Error, ErrorAudience.Internal);
                    }
                }
            }

            else  // Blank element for insertion of bidder text
            {
                // Null Items returns an empty list and raises an internal warning.
                StringHelper.ShowError("\"Strings()\" auf leerem tgp aufgerufen", ErrorLevel.Warning, ErrorAudience.Internal);
            }

            return list;
        }

        /// <summary>
        /// Gibt ein neues D83-Export-Node-Objekt zurück, das die Daten des XMl-Objekts enthält.
        /// </summary>
        public tgTextComplementKind? GetD83Export(GAEB90ExportNode itemNode, LoadStatistics loadStatistics, tMessageSource messageSource)
        {
            // Starts as null and changes only when a complement is met. Once a Bidder complement
            // is recorded it stays Bidder; otherwise each complement overwrites it. The result is
            // therefore Bidder if any complement is a bidder one, else the kind of the last
            // complement, or null when there is none.
            tgTextComplementKind? firstkind = null;

            try
            {
                if (Items != null)
                {
                    // Gathers plain text lines using the same rules as Strings. They are passed to
                    // tgFText.StringsToD83 before each complement and again after the loop, so
                    // text that precedes a complement is written ahead of that complement's lines.
                    var list = new List<string>();
                    foreach (var item in Items)
                    {
                        if (item is tgImage image)
                        {
                            list.Add("<Grafik fehlt>");
                            loadStatistics.Statistics.IncreaseCounterAward(CounterTypeEnum.ReducePositionsGraficRemoved);
                        }
                        else if (item is string)
                        {
                            list.Add("<br>");
                        }
                        else if (item is tgspan itemSpan)
                        {
                            var str = itemSpan.String(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress);
                            if (str != null)
                            {
                                list.Add(str);
                            }
                            else if (Items.Length == 1)  // ElementCount = 0
                            {
                                // A paragraph made of one empty span still exports one line
                                // holding a single space.
                                list.Add(" ");
                            }
                        }
                        else if (item is tgTextComplement itemComplement)
                        {
                            // Exportierte Texte, Bieterangaben können im  LV verbunden werden
                            tgFText.StringsToD83(itemNode, loadStatistics, list);

                            if (firstkind != tgTextComplementKind.Bidder)
                            {
                                firstkind = itemComplement.Kind;
                            }

                            // eigentliche Sparten-Text-Zeilen
                            var comp = itemComplement.TextComplements(loadStatistics, messageSource, 55, false);
                            // Each complement line is written with its Id and content, together
                            // with the one-letter kind marker chosen below.
                            if (comp != null && comp.Count > 0)
                            {
                                foreach (var t in comp)
                                {
                                    // "B" = Bieter, "A" = Auftraggeber
                                    var kind = itemComplement.Kind == tgTextComplementKind.Bidder ? "B" : "A";
                                    itemNode.AddTextComplementLine(t.Id, t.Content, kind);
                                }
                            }
                        }
                    }

                    // Exportierte Texte, Bieterangaben können im  LV verbunden werden
                    tgFText.StringsToD83(itemNode, loadStatistics, list);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and recorded as two fatal errors plus message E1122 in
                // MessagesAward. The method still returns the kind recorded before the failure.
                ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "tgp::GetGAEB90Export", ex);
                loadStatistics.AddFatalError("Exception", null);

                var message = string.Format("Fehler beim Exportieren einer D83[nl]{0}", StringHelper.Message(ex, 3));
                loadStatistics.AddFatalError(message, null);

                var em = new tMessage("E1122", "GAEB_DA_XML.Convert", "GaebXmlData.tgp", "GetD83Export()", "Error", "Exception", message, messageSource);
                loadStatistics.MessagesAward.AddError(em);
            }

            return firstkind;
        }

        public bool WantMerge()
        {
            // True as soon as one TextComplement item reports WantMerge(); false for null Items or
            // when none does.
            var ret = false;
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    if (item is tgTextComplement complement)
                    {
                        if (complement.WantMerge())
                        {
                            ret = true;
                            break;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Stellt sicher, wenn TextComplement-Sparte Bieter mit Referenzwert vorhanden.
        /// </summary>
        public bool HasBidderComplement(string sID)
        {
            // Delegates the sID test to each complement and stops at the first match.
            var ret = false;
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    if (item is tgTextComplement complement && complement.HasBidderComplement(sID))
                    {
                        ret = true;
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the first complement that passes the same HasBidderComplement(sID) test as
        /// above, or null.
        /// </summary>
        public tgTextComplement GetBidderComplement(string sID)
        {
            tgTextComplement found = null;
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    if (item is tgTextComplement complement && complement.HasBidderComplement(sID))
                    {
                        found = complement;
                        break;
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Prüft, ob ein gültige Bieter-Sparte (ggf. mit TextComplementLine-Objekten) vorhanden sind.
        /// </summary>
        public bool BidderComplementIsFilled()
        {
            // True once any complement reports BidderComplementIsFilled(); false for null Items or
            // when none does.
            var ret = false;
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    if (item is tgTextComplement complement)
                    {
                        if (complement.BidderComplementIsFilled())
                        {
                            ret = true;
                            break;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Concatenates the bidder lines of every complement that both wants merging and is filled,
        /// in item order. Other complements contribute nothing.
        /// </summary>
        public List<TextComplementLine> BidderComplements(LoadStatistics loadStatistics, tMessageSource messageSource)
        {
            List<TextComplementLine> lines = new List<TextComplementLine>();
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    if (item is tgTextComplement complement)
                    {
                        if (complement.WantMerge() && complement.BidderComplementIsFilled())
                        {
                            lines.AddRange(complement.BidderComplements(loadStatistics, messageSource));
                        }
                    }
                }
            }

            return lines;
        }

        public bool HasValidContent()
        {
            // False when no complement wants merging. Otherwise it stops at the first
            // merge-wanting complement whose content is invalid and returns false, so true means
            // every merge-wanting complement is valid.
            var ret = false;
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    if (item is tgTextComplement complement)
                    {
                        if (complement.WantMerge())
                        {
                            ret = complement.HasValidContent();
                            if (!ret)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Stellt die Anzahl vorhandener Bieter-Text-Sparten zurück.
        /// </summary>
        public int CountBidderTextComplements()
        {
            // Counts complements by WantMerge(), not by Kind, so the count covers the same set
            // that Merge, Separate and IdsOfBidderComplements act on.
            var cnt = 0;
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    if (item is tgTextComplement complement)
                    {
                        if (complement.WantMerge())
                        {
                            cnt++;
                        }
                    }
                }
            }

            return cnt;
        }

        /// <summary>
        /// MarkLbl of the first merge-wanting complement, or null when there is none.
        /// </summary>
        public string IdOfFirstBidderComplement()
        {
            string id = null;
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    if (item is tgTextComplement complement)
                    {
                        if (complement.WantMerge())
                        {
                            id = complement.MarkLbl;
                            break;
                        }
                    }
                }
            }

            return id;
        }

        public List<string> IdsOfBidderComplements()
        {
            // MarkLbl of every merge-wanting complement, in item order; empty when Items is null.
            var list = new List<string>();
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    if (item is tgTextComplement complement)
                    {
                        if (complement.WantMerge())
                        {
                            list.Add(complement.MarkLbl);
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Merges into at most one complement: the first that wants merging and whose MarkLbl
        /// equals that of x84TextComplement. When ignoreId is true, simply the first one that wants
        /// merging. Returns false when nothing matched.
        /// </summary>
        public bool Merge(tgTextComplement x84TextComplement, bool ignoreId, LoadStatistics loadStatistics)
        {
            var ret = false;
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    if (item is tgTextComplement complement)
                    {
                        if (complement.WantMerge() && (ignoreId || complement.MarkLbl == x84TextComplement.MarkLbl))
                        {
                            complement.Merge(x84TextComplement, loadStatistics);
                            ret = true;
                            break;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Each merge-wanting complement receives the first entry of bieterangaben whose Taken flag
        /// is false at that moment, or null if there is no such entry. Returns true if at least one
        /// complement was merged.
        /// </summary>
        public bool Merge(List<Bieterangabe> bieterangaben)
        {
            var ret = false;
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    if (item is tgTextComplement complement)
                    {
                        if (complement.WantMerge())
                        {
                            var bieterangabe = bieterangaben.FirstOrDefault(a => !a.Taken);
                            complement.Merge(bieterangabe);
                            ret = true;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Trennt die TextComplement/Bieterangabe-Blöcke von der/den Ausschreibungsspalten(en). Wird mit false aufgerufen, dann werden Auftraggeber-Bieter-Sparten herauskopiert, für
        /// die Auftraggeber-Sparte wird ein zusätzliches <tgp>-Objekt angelegt. Wird mit true aufgerufen, dann wird nur die Bieter-Sparte herauskopiert und das Original Auftraggeber-Objekt
        /// auf einen kurzen Text gekürzt.
        /// </summary>
        public List<tgTextComplement> Separate(bool reduced)
        {
            // Collects the non-null results of complement.Separate(reduced) for merge-wanting
            // complements, in item order; reduced is passed through unchanged.
            var ret = new List<tgTextComplement>();

            if (Items != null)
            {
                foreach (var item in Items)
                {
                    if (item is tgTextComplement complement)
                    {
                        if (complement.WantMerge())
                        {
                            var comp = complement.Separate(reduced);
                            if (comp != null)
                            {
                                ret.Add(comp);
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Zeroprices
        /// </summary>
        public int ZeroPrices(LoadStatistics loadStatistics)
        {
            // Zeroes prices in every complement with valid content, without the WantMerge() filter
            // used elsewhere. Returns 1 if at least one complement was processed, otherwise 0.
            var ret = 0;
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    if (item is tgTextComplement complement)
                    {
                        if (complement.HasValidContent())
                        {
                            complement.ZeroPrices(loadStatistics);
                            ret = 1;
                        }
                    }
                }
            }

            return ret;
        }
    }
}
