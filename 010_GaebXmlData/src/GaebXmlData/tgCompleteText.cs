/*
 * Models a GAEB XML complete text. It holds an optional outline text, an ordered detail array of
 * formatted texts, text complements and attachment strings, and two yes/no flags that are
 * serialized only when marked specified. Nearly every method walks the detail array, tests each
 * item against those three types and delegates to the item, often only when the item reports
 * WantMerge. The results feed display markup, plain string lists, Excel lines and GAEB90-style
 * export nodes. Merge, MergeOrders and ImportDA90Line copy bidder entries from another source into
 * matching complements, chosen by MarkLbl or ID. Separate, GetReducedXML, the Add methods and the
 * constructors build new instances or extend existing ones.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using FenveLin;
    using FenveLin.Tools;
    using FenveLin.LoadStatistics;
    using FenveLin.Import;

    /// <summary>
    /// XmlType lets XmlSerializer map this class, and EditorBrowsable Never hides it from editor
    /// completion lists; the IXml2Markup contract is met by MarkupElements.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgCompleteText : IXml2Markup  {

        /// <summary>
        /// Defaults to Yes in the constructor; Add combines it with another instance's value, and
        /// GetReducedXML resets it to No and unspecified.
        /// </summary>
        private tgYesNo complTSAField;

        /// <summary>
        /// XmlSerializer's Specified pattern: ComplTSA is written only while this flag is true, so
        /// a Yes default stays out of the XML until something sets the flag.
        /// </summary>
        private bool complTSAFieldSpecified;

        private tgYesNo complTSBField;

        /// <summary>
        /// Set by the GAEB90 constructor when a bidder marker "X" is found or a text complement was
        /// built, and copied unchanged by GetReducedXML.
        /// </summary>
        private bool complTSBFieldSpecified;

        /// <summary>
        /// Holds tgFText, tgTextComplement or string items in document order, matching the three
        /// XmlArrayItem mappings on DetailTxt; null means no detail text, and the Add methods
        /// replace the whole array rather than resizing it.
        /// </summary>
        private object[] detailTxtField;

        /// <summary>
        /// Outline text; Strings, GetReducedXML and the export methods read it separately from the
        /// detail array.
        /// </summary>
        private tgOutlineText outlineTextField;

        /// <summary>
        /// Builds display markup from the detail array only; the outline text is not included. Each
        /// item's own markup is kept in order, but some markup types are overwritten depending on
        /// whether the parent is a preface or trailer.
        /// </summary>
        public List<MarkupElement> MarkupElements(InfoClass parentInfo) {
            List<MarkupElement> result = new List<MarkupElement>();
            // Preface and trailer parents get CompletionTextIdentifier; every other parent gets
            // LangtextAbsatz for the retyped elements below.
            bool PrefaceOrTrailer = (parentInfo.ElementType == DataElementType.Preface) || (parentInfo.ElementType == DataElementType.Trailer);
            if (this.DetailTxt != null) {
                foreach (object item in this.DetailTxt) {
                    if (item is tgFText) {
                        List<MarkupElement> fTextExtraction = (item as tgFText).MarkupElements(parentInfo);
                        foreach (MarkupElement m in fTextExtraction) {
                            // Only non-editable elements are retyped, so editable elements
                            // produced by the formatted text keep whatever markup type it gave
                            // them.
                            if (m.EditableMarkupTypeRaw == EditableMarkupElementType.NotEditable) {
                                m.MarkupType = PrefaceOrTrailer ? MarkupElementType.CompletionTextIdentifier : MarkupElementType.LangtextAbsatz;
                            }
                        }
                        result.AddRange(fTextExtraction);
                    } else if (item is tgTextComplement) {
                        List<MarkupElement> complementExtraction = (item as tgTextComplement).MarkupElements(parentInfo);
                        // A bidder complement outside an UpDown BoQ category is flagged as an
                        // empty bidder complement and keeps its returned markup type; all other
                        // complements are retyped like ordinary text paragraphs.
                        if (((item as tgTextComplement).Kind == tgTextComplementKind.Bidder) && (!parentInfo.PartOfUpDownBoqCtgy)) {
                            foreach (MarkupElement m in complementExtraction) {
                                m.EditableMarkupType = EditableMarkupElementType.EmptyBidderComplement;
                            }
                        } else {
                            foreach (MarkupElement m in complementExtraction) {
                                m.MarkupType = PrefaceOrTrailer ? MarkupElementType.CompletionTextIdentifier : MarkupElementType.LangtextAbsatz;
                            }
                        }
                        result.AddRange(complementExtraction);
                    } else if (item is string) {
                        // A bare string becomes a paragraph element wrapping a single span with
                        // the string, typed the same way as text paragraphs.
                        string content = (string)item;
                        MarkupElement p = new MarkupElement(ElementType.p);
                        p.MarkupType = PrefaceOrTrailer ? MarkupElementType.CompletionTextIdentifier : MarkupElementType.LangtextAbsatz;
                        MarkupElement sourounding = MarkupElement.Span(content);
                        p.Children.Add(sourounding);
                        result.Add(p);
                    } else {
                        // Unknown item types are reported as an internal error and add nothing to
                        // the result; the loop continues with the next item.
                        StringHelper.ShowError("Unbekanntes Element in CompleteText", ErrorLevel.Error, ErrorAudience.Internal);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Returns only the outline text lines, with strike-through not suppressed; detail text is
        /// left out, and a null outline gives an empty list.
        /// </summary>
        public List<string> Strings(LoadStatistics loadStatistics, tMessageSource messageSource) {
            List<string> result = new List<string>();
            if (this.OutlineText != null) {
                result.AddRange(this.OutlineText.Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.No));
            }
            return (result);
        }
        /// <summary>
        /// Flattens the detail array to strings in item order; formatted texts honour the given
        /// strike-through choice, complements always use their own Strings, and attachment strings
        /// are passed through unchanged.
        /// </summary>
        public List<string> DetailStrings(
            LoadStatistics loadStatistics, 
            tMessageSource messageSource,
            tgspan.SuppressStrikeThrough suppressStrikeThrough) {
            List<string> result = new List<string>();
            if (this.DetailTxt != null) {
                foreach (object item in this.DetailTxt) {
                    // The as-casts are tried in turn, so an item that is neither formatted text,
                    // complement nor string reaches the error branch.
                    tgFText fText = item as tgFText;
                    if (fText != null) {
                        result.AddRange(fText.Strings(loadStatistics, messageSource, suppressStrikeThrough));
                    }
                    else {
                        tgTextComplement txtCplt = item as tgTextComplement;
                        if (txtCplt != null) {
                            result.AddRange (txtCplt.Strings (loadStatistics, messageSource));
                        }
                        else {
                            string str = item as string;
                            if (str != null) {
                                result.Add(str);
                            }
                            else {
                                StringHelper.ShowError("Unbekanntes Element in CompleteText", ErrorLevel.Error, ErrorAudience.Internal);
                            }
                        }
                    }
                }
            }
            return (result);
        }

        /// <summary>
        /// Same flattening as DetailStrings with strike-through always suppressed, but each string
        /// is paired with a flag: true marks lines that came from a text complement, false marks
        /// formatted text or attachments. GetExcelExport and GetExcelExportBidderComplement rely on
        /// this flag to separate bidder lines.
        /// </summary>
        public List<KeyValuePair<bool, string>> DetailStringsEx(LoadStatistics loadStatistics, tMessageSource messageSource) {
            List<KeyValuePair<bool, string>> result = new List<KeyValuePair<bool, string>>();
            if (this.DetailTxt != null) {
                foreach (object item in this.DetailTxt) {
                    tgFText fText = item as tgFText;
                    if (fText != null) {
                        foreach (string s in fText.Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress)) {
                            result.Add(new KeyValuePair<bool, string>(false, s));
                        }
                    } else {
                        tgTextComplement txtCplt = item as tgTextComplement;
                        if (txtCplt != null) {
                            foreach (string s in txtCplt.Strings(loadStatistics, messageSource)) {
                                result.Add(new KeyValuePair<bool, string>(true, s));
                            }
                        } else {
                            // string
                            if (item is string) {
                                result.Add(new KeyValuePair<bool, string>(false, item as string));
                            } else {
                                StringHelper.ShowError("Unbekanntes Element in CompleteText", ErrorLevel.Error, ErrorAudience.Internal);
                            }
                        }
                    }
                }
            }
            return (result);
        }

        /// <summary>
        /// Collects bidder complement lines only from items that want merging and report a filled
        /// bidder complement; attachment strings are skipped without a message, and only other
        /// unknown types are reported.
        /// </summary>
        public List<TextComplementLine> BidderComplements(LoadStatistics loadStatistics, tMessageSource messageSource) {
            List<TextComplementLine> result = new List<TextComplementLine>();
            if (this.DetailTxt != null) {
                foreach (object item in this.DetailTxt) {
                    if (item is tgFText) {
                        // Vergessene Bieterergänzungen sind in Textabschnit nicht sinnvoll, aber trotzdem Sicherheitshalber abfangen.
                        if ((item as tgFText).WantMerge()) { 
                            if ((item as tgFText).BidderComplementIsFilled()) {
                                result.AddRange((item as tgFText).BidderComplements (loadStatistics, messageSource));
                            }
                        }
                    } else if (item is tgTextComplement) {
                        if ((item as tgTextComplement).WantMerge()) {
                            if ((item as tgTextComplement).BidderComplementIsFilled()) {
                                result.AddRange((item as tgTextComplement).BidderComplements(loadStatistics, messageSource));
                            }
                        }
                    } else {
                        // string
                        if (!(item is string)) {
                            StringHelper.ShowError("Unbekanntes Element in CompleteText", ErrorLevel.Error, ErrorAudience.Internal);
                        }
                    }
                }
            }
            return (result);
        }

        /// <summary>
        /// True as soon as any complement or formatted text in the detail array wants merging. A
        /// null parentInfo skips the category check, while a parent inside an UpDown BoQ category
        /// always yields false.
        /// </summary>
        public bool WantMerge (InfoClass parentInfo) {
            bool result = false;

            if (this.DetailTxt != null) {
                if ((parentInfo == null) || (parentInfo.PartOfUpDownBoqCtgy == false)) {
                    foreach (object item in this.DetailTxt) {
                        if (item is tgTextComplement) {
                            // result is overwritten per item, but the loop stops at the first
                            // true, so the final value is true exactly when some item wants
                            // merging.
                            result = (item as tgTextComplement).WantMerge ();
                        } else if (item is tgFText) {
                            result = (item as tgFText).WantMerge ();
                        }
                        if (result) {
                            break;
                        }
                    }
                }
            }
            return (result);
        }

        /// <summary>
        /// Checks only items that want merging and stops at the first invalid one. It returns false
        /// when there are no such items or any of them is invalid, and true only when at least one
        /// exists and all checked ones are valid.
        /// </summary>
        public bool HasValidContent() {
            bool result = false;
            if (this.DetailTxt != null) {
                foreach (object item in this.DetailTxt) {
                    if (item is tgTextComplement) {
                        if ((item as tgTextComplement).WantMerge()) {
                            result = (item as tgTextComplement).HasValidContent ();
                            if (result == false) {
                                break;
                            }
                        }
                    }
                    else if (item is tgFText) {
                        // Überälssigen Ergänzungen am Textabschnitt sind nicht sinnvoll. -> sollen Fehlermeldung verursachen.
                        if ((item as tgFText).WantMerge()) {
                            result = (item as tgFText).HasValidContent ();
                            if (result == false) {
                                break;
                            }
                        }
                    }
                }
            }
            return (result);
        }

        /// <summary>
        /// Copies bidder entries from x84 into this instance. Each incoming complement that wants
        /// merging is matched to a counterpart here and merged into it. Failures to match and
        /// exceptions are recorded per item in loadStatistics as warnings tagged with oz, and
        /// processing continues with the next item. Nothing happens when either detail array is
        /// null or empty.
        /// </summary>
        public void Merge(tgCompleteText x84, LoadStatistics loadStatistics, string oz) {
            if (
                (this.DetailTxt != null && this.DetailTxt.Length > 0) &&
                (x84.DetailTxt != null && x84.DetailTxt.Length > 0)) {
                // With exactly one bidder complement on each side, MarkLbl is ignored. For
                // example, counts 1 and 1 give handleSingle true, and the first merge-wanting item
                // here receives the entry even if its label differs; counts 2 and 2 require
                // matching labels.
                bool handleSingle = false;
                int countSelf = CountBidderTextComplements ();
                int countOther = x84.CountBidderTextComplements ();
                if (
                    (countSelf == 1) && 
                    (countOther == 1)
                    ) {
                    handleSingle = true;
                }

                foreach (object item in x84.DetailTxt) {
                    // The try sits inside the loop, so an exception on one incoming complement
                    // yields a W2094 warning and the remaining complements are still merged.
                    try {
                        if (item is tgTextComplement) {
                            if ((item as tgTextComplement).WantMerge()) {
                                // Passendes Pendant finden
                                // Sonderfall: nur ein Element und dieses ist ein TextComplement -> nehmen, wenn es WantMerge ist.
                                bool found = false;
                                // Scans this instance's items in order and merges into the first
                                // counterpart that fits; later candidates with the same label are
                                // not touched.
                                foreach (object subItem in DetailTxt) {
                                    if (subItem is tgTextComplement) {
                                        if ((subItem as tgTextComplement).WantMerge()) {
                                            if ( 
                                                (handleSingle) ||
                                                ((subItem as tgTextComplement).MarkLbl == (item as tgTextComplement).MarkLbl)
                                                ) {
                                                (subItem as tgTextComplement).Merge(item as tgTextComplement, loadStatistics);
                                                found = true;
                                                break;
                                            }
                                        }
                                    }
                                    else if(subItem is tgFText) {
                                        if ((subItem as tgFText).WantMerge()) { 
                                            // In single mode a merge-wanting formatted text takes
                                            // the entry directly, passing true so it does not need
                                            // to match the label.
                                            if (handleSingle) {
                                                (subItem as tgFText).Merge(item as tgTextComplement, true, loadStatistics);
                                                found = true;
                                                break;
                                            } else {
                                                // Otherwise a formatted text is chosen only if it
                                                // contains a complement with the incoming MarkLbl.
                                                // found then takes the Merge result, so a false
                                                // result still ends the scan but produces the
                                                // unmatched warning.
                                                if ((subItem as tgFText).HasBidderComplement((item as tgTextComplement).MarkLbl)) {
                                                    found = (subItem as tgFText).Merge (item as tgTextComplement, false, loadStatistics);
                                                    break;
                                                }

                                            }
                                        }
                                    }
                                }
                                // An unmatched complement is reported twice as plain warnings and
                                // once as a W2093 message in the quote messages, each naming the
                                // label and oz.
                                if (!found) {
                                    loadStatistics.AddWarning("Zuordnung Textergänzung");
                                    string message = String.Format("Die zu importierende Textergänzung {0} zu Position {1} konnte nicht zugeordnet werden.", 
                                                                   (item as tgTextComplement).MarkLbl, 
                                                                   oz);
                                    loadStatistics.AddWarning(message);
                                    tMessageSource msg = new FenveLin.LoadStatistics.tMessageSource(oz, null);
                                    tMessage w = new tMessage("W2093", "GAEB_DA_XML.Convert", "GaebXmlData.tgCompleteText", "Merge(tgCompleteText x84)", "Warning", "Zuordnung Textergänzung", message, msg);
                                    loadStatistics.MessagesQuote.AddWarning(w);
                                }
                            }
                        }
                    }
                    catch (System.Exception ex) {
                        loadStatistics.AddWarning("Exception");
                        string message = String.Format("Ausnahmefehler beim Import einer Textergänzung von Position {0}: {1}", oz, StringHelper.Message (ex, 2));
                        loadStatistics.AddWarning(message);
                        tMessageSource msg = new FenveLin.LoadStatistics.tMessageSource (oz, null);
                        tMessage w = new tMessage("W2094", "GAEB_DA_XML.Convert", "GaebXmlData.tgCompleteText", "Merge(tgCompleteText x84)", "Warning", "Exception", message, msg);
                        loadStatistics.MessagesQuote.AddWarning(w);
                    }
                }
            }
        }

        /// <summary>
        /// Fills merge-wanting complements and formatted texts from a list of bidder entries. Each
        /// complement receives the first entry whose Taken is false at that moment, and each
        /// formatted text receives the whole list.
        /// </summary>
        public void Merge(List<Bieterangabe> bieterangaben) {
            if (
                (this.DetailTxt != null && this.DetailTxt.Length > 0) &&
                (bieterangaben != null && bieterangaben.Count > 0)) {
                // The single try wraps the whole loop, so an exception leaves the remaining items
                // unmerged and records no message.
                try {

                    foreach (object item in this.DetailTxt) {
                        if (item is tgTextComplement) {
                            if ((item as tgTextComplement).WantMerge()) {
                                // taker may be null once every entry reports Taken, and it is
                                // still passed to Merge.
                                Bieterangabe taker = bieterangaben.FirstOrDefault(a => a.Taken == false);
                                (item as tgTextComplement).Merge(taker);   // auch, wenn das taker == null ist.
                            }
                        }
                        else if (item is tgFText) {
                            if ((item as tgFText).WantMerge()) {
                                (item as tgFText).Merge(bieterangaben);
                            }
                        }
                    }
                } catch (Exception) {}
            }
        }

        /// <summary>
        /// Same matching as Merge(x84) except that only text complements here can receive entries;
        /// formatted texts are never searched, so entries that would only fit a nested complement
        /// are reported as unmatched.
        /// </summary>
        public void MergeOrders(tgCompleteText x86, LoadStatistics loadStatistics, string oz) {
            if (
                (this.DetailTxt != null && this.DetailTxt.Length > 0) &&
                (x86.DetailTxt != null && x86.DetailTxt.Length > 0)) {
                bool handleSingle = false;
                int countSelf = CountBidderTextComplements ();
                int countOther = x86.CountBidderTextComplements ();
                if (
                    (countSelf == 1) && 
                    (countOther == 1)
                ) {
                    handleSingle = true;
                }
                foreach (object item in x86.DetailTxt) {
                    try {
                        if (item is tgTextComplement) {
                            if (((tgTextComplement)item).WantMerge()) {
                                // Passendes Pendant finden
                                // Sonderfall: nur ein Element und dieses ist ein TextComplement -> nehmen, wenn es WantMerge ist.
                                bool found = false;
                                // Reads the backing field directly, which equals DetailTxt, so the
                                // outer null check also covers this loop.
                                foreach (object subItem in this.detailTxtField) {
                                    if (subItem is tgTextComplement) {
                                        if (((tgTextComplement)subItem).WantMerge()) {
                                            if (
                                                (handleSingle) ||
                                                (((tgTextComplement)subItem).MarkLbl == ((tgTextComplement)item).MarkLbl)
                                                ) {
                                                ((tgTextComplement)subItem).Merge((tgTextComplement)item, loadStatistics);
                                                found = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (!found) {
                                    loadStatistics.AddWarning("Zuordnung Textergänzung");
                                    string message = String.Format("Die zu importierende Textergänzung {0} zu Position {1} konnte nicht zugeordnet werden.", 
                                        ((tgTextComplement)item).MarkLbl, 
                                        oz);
                                    loadStatistics.AddWarning(message);
                                    tMessageSource msg = new FenveLin.LoadStatistics.tMessageSource(oz, null);
                                    tMessage w = new tMessage("W2093", "GAEB_DA_XML.Convert", "GaebXmlData.tgCompleteText", "MergeOrders(tgCompleteText x86)", "Warning", "Zuordnung Textergänzung", message, msg);
                                    loadStatistics.MessagesQuote.AddWarning(w);
                                }
                            }
                        }
                    }
                    catch (System.Exception ex) {
                        loadStatistics.AddWarning("Exception");
                        string message = String.Format("Ausnahmefehler beim Import einer Textergänzung von Position {0}: {1}",
                            oz, StringHelper.Message(ex, 2));
                        loadStatistics.AddWarning(message);
                        tMessageSource msg = new FenveLin.LoadStatistics.tMessageSource (oz, null);
                        tMessage w = new tMessage("W2094", "GAEB_DA_XML.Convert", "GaebXmlData.tgCompleteText", "MergeOrders(tgCompleteText x86)", "Warning", "Exception", message, msg);
                        loadStatistics.MessagesQuote.AddWarning(w);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new instance holding only the parts needed for bidder merging, or returns null
        /// when nothing qualifies. With reduced set and some item wanting merge, a reduced copy of
        /// every detail item is added first. Separated complements from every merge-wanting item
        /// are then appended after them.
        /// </summary>
        public tgCompleteText Separate (bool reduced) {
            tgCompleteText result = null;
            List<object> retainedItems = new List<object>();

            if (reduced) {
                if (this.WantMerge (null)) {
                    if (this.DetailTxt != null) {
                        foreach (object item in this.DetailTxt) {
                            tgFText fittingText = item as tgFText;
                            if (fittingText != null) {
                                // A dummy statistics object is used, so messages produced while
                                // reducing are not recorded in any caller's statistics.
                                tgFText newItem = fittingText.GetReducedXML(LoadStatistics.GetDummy(), null);
                                retainedItems.Add(newItem);
                            }
                            else {
                                tgTextComplement fittingComplement = item as tgTextComplement;
                                if (fittingComplement != null) {
                                    List<string> strings = fittingComplement.StringsShortVersion (LoadStatistics.GetDummy(), null);
                                    // A complement is flattened to a new formatted text built from
                                    // its short-version strings, so the reduced copy carries its
                                    // wording without being a complement.
                                    tgFText newFText = new tgFText (strings.ToArray(), false);
                                    retainedItems.Add (newFText);
                                }
                            }
                            // Strings are neither formatted texts nor complements, so this check
                            // is independent of the branches above and keeps attachments in place.
                            if (item is string) {
                                retainedItems.Add(item);
                            }
                        }
                    }
                }
            }

            // Runs whether or not reduced is set; each merge-wanting item contributes its
            // separated complements, and null or empty results add nothing.
            if (this.DetailTxt != null) {
                foreach (object item in this.DetailTxt) {
                    tgTextComplement txtCpl = item as tgTextComplement;
                    if (txtCpl != null) {
                        if (txtCpl.WantMerge()) {
                            tgTextComplement newItem = txtCpl.Separate(reduced);
                            if (newItem != null) {
                                retainedItems.Add(newItem);
                            }
                        }
                    }
                    else {
                        tgFText fTExt = item as tgFText;
                        if (fTExt != null) {
                            if (fTExt.WantMerge()) {
                                List<tgTextComplement> fittingComplements = fTExt.Separate(reduced);
                                if (fittingComplements != null && fittingComplements.Count > 0) {
                                    retainedItems.AddRange(fittingComplements);
                                }
                            }
                        }
                    }
                }
            }

            // An empty list yields null rather than an instance with an empty detail array, so
            // callers must handle null.
            if (retainedItems.Count > 0) {
                result = new tgCompleteText();
                result.DetailTxt = retainedItems.ToArray();
            }

            return result;
        }

        /// <summary>
        /// Turns the detail text into Excel lines marked "LT". Text is first cut into pieces of at
        /// most 250 characters and stripped of bidder-block tags. The pieces are then joined with
        /// spaces into lines of at most 250 characters, and each "&lt;br&gt;" ends the current
        /// line.
        /// </summary>
        public List<ExcelExportLine> GetExcelExport(LoadStatistics loadStatistics, tMessageSource messageSource) {
            List<ExcelExportLine> result = new List<ExcelExportLine>();
            List<KeyValuePair<bool, string>> d84Strings = this.DetailStringsEx(loadStatistics, messageSource);
            List<KeyValuePair<bool, string>> _d84Strings = new List<KeyValuePair<bool, string>>();
            // bei den Strings nach dem Import wurden umbrüche nun als <br> übergeben
            foreach (KeyValuePair<bool, string> ps in d84Strings) {
                // Only non-bidder strings are split; bidder strings are kept whole even if longer
                // than 250.
                if (!ps.Key) // nicht bei Bieterergänzungen neue Zeilen anlegen
                {
                    // Example: a 600-character string becomes pieces of 250, 250 and 100; a
                    // 500-character one becomes 250 and 250, because the loop runs only while more
                    // than 250 remain. Split pieces skip the tag filter below.
                    if (ps.Value.Length > 250) {
                        string beginn = ps.Value.Substring(0, 250);
                        _d84Strings.Add(new KeyValuePair<bool, string>(false, beginn));
                        string rest = ps.Value.Substring(250);

                        while (rest.Length > 250) {
                            beginn = rest.Substring(0, 250);
                            _d84Strings.Add(new KeyValuePair<bool, string>(false, beginn));
                            rest = rest.Substring(250);
                        }
                        _d84Strings.Add(new KeyValuePair<bool, string>(false, rest));
                    } else {
                        // Short strings that open a "<bc" block or equal "</bc>" are dropped, so
                        // block markers never reach the Excel text.
                        if (!ps.Value.StartsWith("<bc") &&
                            !(ps.Value == "</bc>")) {
                            _d84Strings.Add(ps);
                        }
                    }
                } else {
                    if (!ps.Value.StartsWith("<bc") &&
                        !(ps.Value == "</bc>")) {
                        _d84Strings.Add(ps);
                    }
                }
            }

            // first makes only the earliest emitted line carry Descr "Langtextzeile"; later lines
            // get only OZ.
            bool first = true;
            ExcelExportLine currentLine = null;
            foreach (KeyValuePair<bool, string> ps in _d84Strings) {
                // A "<br>" string is not added as text; it flushes the line being built, and
                // consecutive breaks produce no empty lines because a null current line is
                // skipped.
                if (ps.Value != "<br>") {
                    // keine unnötigen Leerzeilen einfügen
                    if (currentLine == null) {
                        currentLine = new ExcelExportLine();
                        currentLine.Text = ps.Value;
                    } else {
                        // Joining adds one space. Example: a 200-character line and a 60-character
                        // piece give 261, so the line is flushed and the piece starts a new one,
                        // while a 40-character piece gives 241 and is appended.
                        if ((currentLine.Text.Length + 1 + ps.Value.Length) > 250) {
                            if (first) {
                                first = false;
                                // Langtextzeile nur in der ersten Langtextzeile eintragen
                                // Notwendige Info ob der LangText ausgefüüllt werden soll
                                currentLine.Descr = "Langtextzeile";
                            }

                            // neue Zeile anlegen um in diese zu schreiben
                            currentLine.OZ = "LT";
                            result.Add(currentLine);
                            currentLine = null;
                            currentLine = new ExcelExportLine();
                            currentLine.Text = ps.Value;
                        } else {
                            currentLine.Text = currentLine.Text + " " + ps.Value;
                        }
                    }
                } else {
                    // Die Info, ob spezielle Langtextzeilen ausgefüllt werden sollen, muss von der 
                    // ersten eingetragenen Langtextzeile kommen.

                    if (currentLine != null) {
                        // A line flushed at a break is the first emitted line if no earlier flush
                        // happened, so it gets the Descr marker here.
                        if (first) {
                            first = false;
                            // Langtextzeile nur in der ersten Langtextzeile eintragen
                            // Notwendige Info ob der LangText ausgefüüllt werden soll
                            currentLine.Descr = "Langtextzeile";
                        }
                        currentLine.OZ = "LT";
                        result.Add(currentLine);
                        currentLine = null;
                    }
                }
            }
            // Flushes the last open line, which also receives the Descr marker when it is the only
            // line.
            if (currentLine != null) {
                if (first) {
                    first = false;
                    // Langtextzeile nur in der ersten Langtextzeile eintragen
                    // Notwendige Info ob der LangText ausgefüüllt werden soll
                    currentLine.Descr = "Langtextzeile";
                }
                currentLine.OZ = "LT";
                result.Add(currentLine);
                currentLine = null;
            }

            return result;
        }

        /// <summary>
        /// Extracts bidder entries for Excel from the complement lines only. Each non-empty line
        /// between a line starting "&lt;bc" and one starting "&lt;/bc" becomes an ExcelExportLine
        /// with the text as Quantity, Descr "Bieterangabe" and OZ "BA". The marker lines themselves
        /// and any text outside such a block are dropped.
        /// </summary>
        public List<ExcelExportLine> GetExcelExportBidderComplement(LoadStatistics loadStatistics, tMessageSource messageSource) {
            List<ExcelExportLine> result = new List<ExcelExportLine>();
            List<KeyValuePair<bool, string>> d84Strings = this.DetailStringsEx(loadStatistics, messageSource);

            List<string> _d84Strings = new List<string>();
            bool fullBCLines = false;
            // bei den Strings nach dem Import wurden umbrüche nun als <br> übergeben
            foreach (KeyValuePair<bool, string> ps in d84Strings) {
                // The pair key from DetailStringsEx is true only for complement strings, so
                // formatted text never reaches this list.
                if (ps.Key) {
                    _d84Strings.Add(ps.Value);
                }
            }

            foreach (string currentLine in _d84Strings) {
                if (!string.IsNullOrEmpty(currentLine) && (currentLine != "<br>")) {
                    // fullBCLines tracks whether the scan is inside a bidder block; an opening
                    // line only switches the state and produces no output.
                    if (!fullBCLines) {
                        if (currentLine.StartsWith("<bc")) {
                            fullBCLines = true;
                        }
                    } else {
                        if (currentLine.StartsWith("</bc"))
                        { fullBCLines = false; } else {
                            ExcelExportLine e = new ExcelExportLine();
                            e.Quantity = currentLine;
                            e.Descr = "Bieterangabe";
                            e.OZ = "BA";
                            result.Add(e);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Counts merge-wanting complements directly, and for merge-wanting formatted texts adds
        /// their own nested count; Merge, MergeOrders and ImportDA90Line use the result to decide
        /// on single-entry matching.
        /// </summary>
        public int CountBidderTextComplements() {
            int result = 0;
            if (this.DetailTxt != null) {
                foreach (object item in this.DetailTxt) {
                    if (item is tgTextComplement) {
                        if ((item as tgTextComplement).WantMerge ()) {
                            ++result;
                        }
                    } else if (item is tgFText) {
                        if ((item as tgFText).WantMerge ()) {
                            result+=(item as tgFText).CountBidderTextComplements ();
                        }
                    }
                }
            }
            return (result);
        }

        /// <summary>
        /// Writes each bidder complement of a DA90 line into the matching merge-wanting complement
        /// here, by ID or, when both sides have exactly one, to the first one found. Only top-level
        /// complements are searched, not those inside formatted texts.
        /// </summary>
        public bool ImportDA90Line (DA90ImportLine line, LoadStatistics loadStatistics) {
            bool result = false;
            bool handleSingle = false;
            if (
                (this.detailTxtField != null && this.detailTxtField.Length > 0)  &&
                (line.BidderComplement != null && line.BidderComplement.Count > 0)
            ) {
                int count = CountBidderTextComplements ();
                if (
                    (count == 1) && 
                    (line.BidderComplement.Count == 1)
                ) {
                    handleSingle = true;
                }
                // The import runs only when the detail array has at least as many items as the
                // line has bidder complements; otherwise nothing is imported and false is
                // returned.
                if (this.detailTxtField.Length >= line.BidderComplement.Count) {  
                    foreach (SingleBidderComplement l in line.BidderComplement) {
                        try {
                            foreach (object item in detailTxtField) {
                                if (item is tgTextComplement) {
                                    if (((tgTextComplement)item).WantMerge()) {
                                        if ( 
                                            (handleSingle) ||
                                            (((tgTextComplement)item).MarkLbl == l.ID) 
                                        ) {
                                            // result holds the outcome of the last import reached,
                                            // so an earlier failure can be hidden by a later
                                            // success.
                                            result = ((tgTextComplement)item).ImportDA90Line (l);
                                            break;
                                        }
                                    }
                                }
                            }
                        } catch (System.Exception ex) {
                            // An exception is logged to the file log and the loop continues with
                            // the next bidder complement; it does not change result.
                            ParserGlobals.Instance.FileLog.LogException (LogLevel.Error, "tgCompleteText::ImportDA90Line()", ex);
                        }
                    }
                }
            }
            return (result);
        }

        /// <summary>
        /// Returns the MarkLbl of the first merge-wanting complement, or the first id reported by
        /// the first merge-wanting formatted text; null when the detail array is empty or nothing
        /// wants merging.
        /// </summary>
        public string IdOfFirstBidderComplement() {
            string result = null;
            if (this.DetailTxt != null && this.DetailTxt.Length > 0) {
                foreach (object item in this.DetailTxt) {
                    if (item is tgTextComplement) {
                        if ((item as tgTextComplement).WantMerge()) { 
                            result = (item as tgTextComplement).MarkLbl;
                            break;
                        }
                    }
                    else if (item is tgFText) {
                        if ((item as tgFText).WantMerge()) {
                            // The loop stops at the first merge-wanting formatted text even if it
                            // reports no id, so later complements are not consulted.
                            result = (item as tgFText).IdOfFirstBidderComplement ();
                            break;
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Collects the labels of all merge-wanting complements and the ids from merge-wanting
        /// formatted texts in item order. It returns null when no item wants merging, so callers
        /// must test for null as well as for an empty list.
        /// </summary>
        public List<string> IdsOfBidderComplements() {
            List<string> result = null;
            if (this.DetailTxt != null && this.DetailTxt.Length > 0) {
                foreach (object item in this.DetailTxt) {
                    if (item is tgTextComplement) {
                        if ((item as tgTextComplement).WantMerge()) { 
                            if (result == null) {
                                result = new List<string>();
                            }
                            result.Add((item as tgTextComplement).MarkLbl);
                        }
                    }
                    else if (item is tgFText) {
                        if ((item as tgFText).WantMerge()) {
                            if (result == null) {
                                result = new List<string>();
                            }
                            result.AddRange ((item as tgFText).IdsOfBidderComplements ());
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// True when any merge-wanting complement or formatted text reports the given id; items
        /// that do not want merging are never asked.
        /// </summary>
        public bool HasBidderComplement(string sID) {
            bool result = false;
            if (this.DetailTxt != null && this.DetailTxt.Length > 0) {
                foreach (object item in this.DetailTxt) {
                    if (item is tgTextComplement) {
                        if ((item as tgTextComplement).WantMerge()) { 
                            if ((item as tgTextComplement).HasBidderComplement(sID)) {
                                result = true;
                                break;
                            }
                        }
                    } else if (item is tgFText) {
                        if ((item as tgFText).WantMerge()) {
                            if ((item as tgFText).HasBidderComplement (sID)) {
                                result = true;
                                break;
                            }
                        }
                    }
                }
            }
            return (result);
        }

        /// <summary>
        /// Builds a reduced copy for bidder exchange: formatted texts are reduced and followed by
        /// their extracted bidder complements, bidder complements are reduced, other complements
        /// become plain formatted text, and attachments are kept. ComplTSB is copied, while
        /// ComplTSA is set to No and left unspecified so it is not serialized.
        /// </summary>
        public tgCompleteText GetReducedXML(LoadStatistics loadStatistics, tMessageSource messageSource) {
            tgCompleteText result = new tgCompleteText();
            bool first = false;
            string outLineText = null;
            result.ComplTSA = tgYesNo.No;
            result.ComplTSASpecified = false;
            result.ComplTSB = this.ComplTSB;
            result.ComplTSBSpecified = this.ComplTSBSpecified;

            // When there is no outline text, the first formatted text supplies the outline later;
            // first is set only in that case.
            if (this.DetailTxt != null) {
                if (this.OutlineText == null) {
                    first = true;
                }
                List<object> newDetailTxt = new List<object>();
                foreach (object item in this.DetailTxt) {
                    tgFText fText = item as tgFText;
                    if (fText != null) {
                        newDetailTxt.Add(fText.GetReducedXML(loadStatistics, messageSource));
                        if (first) {
                            first = false;
                            // The first line of the first formatted text is taken with argument 40
                            // and saved as the outline text for the copy.
                            outLineText = fText.GetFirstLine(40, loadStatistics, messageSource);
                        }
                        // Bidder complements nested in a formatted text are placed right after the
                        // reduced text, so they become top-level items in the copy.
                        List<tgTextComplement> txtCpls = fText.GetBidderTextComplements(loadStatistics, messageSource);
                        if (txtCpls.Count > 0) {
                            newDetailTxt.AddRange(txtCpls);
                        }
                    } else {
                        tgTextComplement txtCplx = item as tgTextComplement;
                        if (txtCplx != null) {
                            if (txtCplx.Kind == tgTextComplementKind.Bidder) {
                                newDetailTxt.Add(txtCplx.GetReducedXML(loadStatistics, messageSource));
                            } else {
                                // Non-bidder complements keep only their wording, flattened into a
                                // new formatted text with the same strings.
                                List<string> tcStrings = txtCplx.Strings(loadStatistics, messageSource);
                                tgFText newTxtCpx = new tgFText(tcStrings.ToArray(), false);
                                newDetailTxt.Add(newTxtCpx);
                            }
                        }
                    }
                    if (item is string) {
                        newDetailTxt.Add(item);
                    }
                }
                result.detailTxtField = newDetailTxt.ToArray();
            }

            // An existing outline is reduced; without one, an outline is built from the saved
            // first line even if no formatted text supplied it. When both outline and detail are
            // null, the copy has no outline.
            if(this.OutlineText!=null) {
                result.OutlineText = this.OutlineText.GetReducedXML(loadStatistics, messageSource);
            } else if (this.DetailTxt!=null) {
                result.OutlineText = new tgOutlineText(outLineText); // Die ausgeblendete Kurztextzeile wird gesichert.
            }
            return result;
        }

        /// <summary>
        /// Appends another complete text to this one. Each flag is taken from op when only op has
        /// it specified, and when both are specified Yes wins: Yes and No give Yes, No and No stay
        /// No. The new detail array is this instance's items, a single-space formatted text as
        /// separator, op's outline converted to detail items, then op's detail items.
        /// </summary>
        public void Add(tgCompleteText op) {

            if (op == null) {return;}
            // Nothing changes when op's flag is unspecified, whatever this instance holds.
            if (((this.complTSAFieldSpecified) && (op.complTSAFieldSpecified == false)) || ((this.complTSAFieldSpecified == false) && (op.complTSAFieldSpecified == false))) {
                // do nothing
            } else if ((this.complTSAFieldSpecified == false) && (op.complTSAFieldSpecified)) {
                this.complTSAField = op.complTSAField;
                this.complTSAFieldSpecified = true;
            } else {
                if ((this.complTSAField == tgYesNo.Yes) || (op.complTSAField == tgYesNo.Yes)) {
                    this.complTSAField = tgYesNo.Yes;
                }
            }

            if (((this.complTSBFieldSpecified) && (op.complTSBFieldSpecified == false)) || ((this.complTSBFieldSpecified == false) && (op.complTSBFieldSpecified == false))) {
                // do nothing
            } else if ((this.complTSBFieldSpecified == false) && (op.complTSBFieldSpecified)) {
                this.complTSBField = op.complTSBField;
                this.complTSBFieldSpecified = true;
            } else {
                if ((this.complTSBField == tgYesNo.Yes) || (op.complTSBField == tgYesNo.Yes)) {
                    this.complTSBField = tgYesNo.Yes;
                }
            }

            List<object> newList = new List<object>();
            if(this.detailTxtField!=null) {
                foreach (object item in this.detailTxtField) {
                    newList.Add(item);
                }
            }
            // The separator is added only if op contributes outline or detail text, so appending
            // an empty op leaves the detail array unchanged apart from being rebuilt.
            if ((op.outlineTextField != null)||(op.detailTxtField!=null)) {
                newList.Add(new tgFText(" "));
            }
            if(op.outlineTextField!=null) {
                newList.AddRange(op.outlineTextField.GetDetailCompatibleObjectList());
            }
            if (op.detailTxtField != null) {
                foreach (object item in op.detailTxtField) {
                    newList.Add(item);
                }
            }
            this.detailTxtField = newList.ToArray();
        }

        /// <summary>
        /// Appends the given items after the existing detail items, creating the array if it was
        /// null; a null or empty list leaves the instance untouched. The items are not type-checked
        /// here.
        /// </summary>
        public void Add(List<object> op) {
            if (op == null || op.Count == 0) {return;}
            List<object> newList = new List<object>();
            if (this.detailTxtField != null) {
                foreach (object item in this.detailTxtField) {
                    newList.Add(item);
                }
            }
            foreach (object item in op) {
                newList.Add(item);
            }
            this.detailTxtField = newList.ToArray();
        }

        /// <summary>
        /// Prepends a new paragraph built from op before all existing detail items; a null or empty
        /// op does nothing.
        /// </summary>
        public void AddAsFirstLongTextLine(string op) {
            if (op == null || op.Length == 0) {return;}
            List<object> newList = new List<object>();
            newList.Add(tgFText.NewParagraph(op));
            if (this.detailTxtField != null) {
                foreach (object item in this.detailTxtField) {
                    newList.Add(item);
                }
            }
            this.detailTxtField = newList.ToArray();
        }

        /// <summary>
        /// Passes op to the outline text so it becomes its first line; a null or empty op does
        /// nothing.
        /// </summary>
        public void AddAsFirstShortTextLine(string op) {
            if (op == null || op.Length == 0) {return;}
            this.outlineTextField.AddAsFirstTextLine (op);
        }

        /// <summary>
        /// Writes detail text and complement lines to a GAEB90 export node and returns the
        /// complement kind found. Bidder wins once seen; before that, the last non-null kind from a
        /// formatted text or complement is kept. Example: an A-kind complement followed by a Bidder
        /// one returns Bidder, and the reverse order also returns Bidder.
        /// </summary>
        public tgTextComplementKind? GetD83Export(GAEB90ExportNode itemNode, LoadStatistics loadStatistics, tMessageSource messageSource) {
            tgTextComplementKind? result = null;
            try {
                if (this.DetailTxt != null) {
                    foreach (object item in this.DetailTxt) {
                        tgFText detailText = item as tgFText;
                        if (detailText != null) {
                            tgTextComplementKind? tc = detailText.GetD83Export (itemNode, loadStatistics, messageSource);
                            // The condition reduces to result not yet being Bidder, so a later
                            // non-bidder kind cannot replace Bidder.
                            if ((result == null || result != tgTextComplementKind.Bidder) && (tc != null)) {
                                result = tc;
                            }
                        }
                        else {
                            if (item is tgTextComplement) {
                                tgTextComplement aToGAEB = ((tgTextComplement)item) as tgTextComplement;
                                if ((result == null || result != tgTextComplementKind.Bidder)) {
                                    result = aToGAEB.Kind;
                                }
                                List<TextComplementLine> tcl = aToGAEB.TextComplements(loadStatistics, messageSource, 55, false);
                                if (tcl != null && tcl.Count > 0) {
                                    foreach (TextComplementLine tcLine in tcl) {
                                        // Complement lines are requested at width 55 and tagged
                                        // "B" for bidder complements and "A" for every other kind.
                                        string kind = aToGAEB.Kind == tgTextComplementKind.Bidder ? "B" : "A";
                                        itemNode.AddTextComplementLine (tcLine.Id, tcLine.Content, kind);
                                    }
                                }
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                // An exception stops the export and is logged, recorded twice as a fatal error and
                // added as error E1122 to the award messages. The kind found so far is still
                // returned.
                ParserGlobals.Instance.FileLog.LogException (LogLevel.Error, "tgCompleteText::GetGAEB90Export", ex);
                loadStatistics.AddFatalError ("Exception", null);
                string message = "Fehler beim Exportieren einer D83[nl]" + StringHelper.Message (ex, 3);
                loadStatistics.AddFatalError (message, null);
                tMessage e = new tMessage("E1122", "GAEB_DA_XML.Convert", "GaebXmlData.tgCompleteText", "GetD83Export()", "Error", "Exception", message, messageSource);
                loadStatistics.MessagesAward.AddError(e);
            }
            return result;
        }

        /// <summary>
        /// Writes outline text as short text lines wrapped at 70, formatted texts as full text
        /// lines wrapped at 55 with strike-through suppressed, and each complement's lines tagged
        /// "B" or "A". Attachment strings are not exported, and nothing is returned.
        /// </summary>
        public void GetD83Export(AusfuehrungsbeschreibungsTeil itemNode, LoadStatistics loadStatistics, tMessageSource messageSource) {
            try {
                if (this.OutlineText != null) {
                    // The outline is tested through the property but read through the field; both
                    // refer to the same value.
                    foreach (string line in StringHelper.StringListConversion(outlineTextField.Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.No), 70, loadStatistics)) {
                        itemNode.AddShortTextLine(line);
                    }
                }
                if (this.DetailTxt != null) {
                    foreach (object item in this.detailTxtField) {
                        if (item is tgFText) {
                            foreach (string line in StringHelper.StringListConversion((item as tgFText).Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress), 55, loadStatistics)) {
                                itemNode.AddFullTextLine(line);
                            }
                        } else {
                            tgTextComplement txtCplx = item as tgTextComplement;
                            if (txtCplx != null) {
                                List<TextComplementLine> tcl = txtCplx.TextComplements(loadStatistics, messageSource, 55, false);
                                if (tcl != null && tcl.Count > 0) {
                                    foreach (TextComplementLine tcLine in tcl) {
                                        string kind = txtCplx.Kind == tgTextComplementKind.Bidder ? "B" : "A";
                                        itemNode.AddTextComplementLine (tcLine.Id, tcLine.Content, kind);
                                    }
                                }
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                // Failures are recorded like the other exports, under code E1124.
                ParserGlobals.Instance.FileLog.LogException (LogLevel.Error, "tgCompleteText::GetGAEB90Export", ex);
                loadStatistics.AddFatalError ("Exception", null);
                string message = "Fehler beim Exportieren einer D83[nl]" + StringHelper.Message (ex, 3);
                loadStatistics.AddFatalError (message, null);
                tMessage e = new tMessage("E1124", "GAEB_DA_XML.Convert", "GaebXmlData.tgCompleteText", "GetD83Export()", "Error", "Exception", message, messageSource);
                loadStatistics.MessagesAward.AddError(e);
            }
        }

        /// <summary>
        /// Writes the outline as short text lines at width 70 and then only bidder complement
        /// lines. Formatted texts and non-bidder complements are skipped entirely.
        /// </summary>
        public void GetD84Export(AusfuehrungsbeschreibungsTeil itemNode, LoadStatistics loadStatistics, tMessageSource messageSource) {
            try {
                if (this.OutlineText != null) { 
                    // Entweder ist das OutlineText oder alle DetailText[Actually one FText] Elemente gesetzt.
                    foreach (string line in StringHelper.StringListConversion(outlineTextField.Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.No), 70, loadStatistics)) {
                        itemNode.AddShortTextLine(line);
                    }
                }

                if (this.DetailTxt != null) {
                    foreach (object item in this.detailTxtField) {
                        if (item is tgFText) {
                            // Das werden alle ignoriert, die nicht beim Bieter angezeigt werden.
                        } else {
                            tgTextComplement txtCplx = item as tgTextComplement;
                            if (txtCplx != null) {
                                // The last argument here is true, unlike the false passed by the
                                // export methods above.
                                List<TextComplementLine> tcl = txtCplx.TextComplements(loadStatistics, messageSource, 55, true);
                                if (tcl != null && tcl.Count > 0) {
                                    foreach (TextComplementLine tcLine in tcl) {
                                        // The kind test is inside the line loop, so non-bidder
                                        // complements still have their lines built but none are
                                        // written.
                                        if (txtCplx.Kind == tgTextComplementKind.Bidder) {
                                            string kind = "B";
                                            itemNode.AddTextComplementLine (tcLine.Id, tcLine.Content, kind);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                ParserGlobals.Instance.FileLog.LogException (LogLevel.Error, "tgCompleteText::GetGAEB90Export", ex);
                loadStatistics.AddFatalError ("Exception", null);
                string message = "Fehler beim Exportieren einer D83[nl]" + StringHelper.Message (ex, 3);
                loadStatistics.AddFatalError (message, null);
                tMessage e = new tMessage("E1124", "GAEB_DA_XML.Convert", "GaebXmlData.tgCompleteText", "GetD83Export()", "Error", "Exception", message, messageSource);
                loadStatistics.MessagesAward.AddError(e);
            }
        }

        /// <summary>
        /// Like the item-node overload, but the outline text is written as full text lines at width
        /// 55 followed by one line holding a single space, ahead of the detail items. It returns
        /// the same Bidder-wins kind.
        /// </summary>
        public tgTextComplementKind? GetD83Export(GAEB90ExportHinweistextNode itemNode, LoadStatistics loadStatistics, tMessageSource messageSource) {
            tgTextComplementKind? result = null;
            try {
                if (outlineTextField != null) {
                    foreach (string line in StringHelper.StringListConversion(outlineTextField.Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.No), 55, loadStatistics)) {
                        itemNode.AddFullTextLine (line);
                    }
                    itemNode.AddFullTextLine (" ");
                }

                if (this.detailTxtField != null) {
                    foreach (object item in this.detailTxtField) {
                        tgFText detailText = item as tgFText;
                        if (detailText != null) {
                            tgTextComplementKind? tc = detailText.GetD83Export (itemNode, loadStatistics, messageSource);
                            if ((result == null || result != tgTextComplementKind.Bidder) && (tc != null)) {
                                result = tc;
                            }
                        } else if (item is tgTextComplement) {
                            tgTextComplement aToGAEB = ((tgTextComplement)item) as tgTextComplement;
                            if ((result == null || result != tgTextComplementKind.Bidder)) {
                                result = aToGAEB.Kind;
                            }
                            List<TextComplementLine> tcl = aToGAEB.TextComplements(loadStatistics, messageSource, 55, false);
                            if (tcl != null && tcl.Count > 0) {
                                foreach (TextComplementLine tcLine in tcl) {
                                    string kind = aToGAEB.Kind == tgTextComplementKind.Bidder ? "B" : "A";
                                    itemNode.AddTextComplementLine (tcLine.Id, tcLine.Content, kind);
                                }
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                ParserGlobals.Instance.FileLog.LogException (LogLevel.Error, "tgCompleteText::GetGAEB90Export", ex);
                loadStatistics.AddFatalError ("Exception", null);
                string message = "Fehler beim Exportieren einer D83[nl]" + StringHelper.Message (ex, 3);
                loadStatistics.AddFatalError (message, null);
                // Failures here are recorded under code E1125.
                tMessage e = new tMessage("E1125", "GAEB_DA_XML.Convert", "GaebXmlData.tgCompleteText", "GetD83Export()", "Error", "Exception", message, messageSource);
                loadStatistics.MessagesAward.AddError(e);
            }
            return result;
        }

        /// <summary>
        /// True only when every id is found; stops at the first missing one. An empty list returns
        /// false because result is never set.
        /// </summary>
        public bool HasBidderComplements (List<string> sIDs) {
            bool result = false;
            foreach (string sID in sIDs) {
                result = HasBidderComplement (sID);
                if (!result) {
                    break;
                }
            }
            return (result);
        }
        /// <summary>
        /// Returns 1 when any merge-wanting item reports a count above zero, else 0, never a total.
        /// Every merge-wanting item is still called after a hit because the loop does not break.
        /// </summary>
        public int ZeroPrices(LoadStatistics loadStatistics) {
            int result = 0;
            if (this.DetailTxt != null && this.DetailTxt.Length > 0) {
                foreach (object item in this.DetailTxt) {
                    if (item is tgTextComplement) {
                        if ((item as tgTextComplement).WantMerge()) { 
                            if ((item as tgTextComplement).ZeroPrices(loadStatistics) > 0) {
                                result = 1;
                            }
                        }
                    }
                    else if (item is tgFText) {
                        if ((item as tgFText).WantMerge()) {
                            if ((item as tgFText).ZeroPrices(loadStatistics) > 0) {
                                result = 1;
                            }
                        }
                    }
                }
            }
            return (result);
        }

        /// <remarks/>
        public tgYesNo ComplTSA {
            get {
                return this.complTSAField;
            }
            set {
                this.complTSAField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ComplTSASpecified {
            // XmlIgnore keeps the flag out of the XML; XmlSerializer reads it to decide whether
            // ComplTSA is written.
            get {
                return this.complTSAFieldSpecified;
            }
            set {
                this.complTSAFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public tgYesNo ComplTSB {
            get {
                return this.complTSBField;
            }
            set {
                this.complTSBField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ComplTSBSpecified {
            // Same Specified pattern for ComplTSB.
            get {
                return this.complTSBFieldSpecified;
            }
            set {
                this.complTSBFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Text", typeof(tgFText), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("TextComplement", typeof(tgTextComplement), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("attachment", typeof(string), DataType="normalizedString", IsNullable=false)]
        public object[] DetailTxt {
            // The XmlArrayItem attributes map the elements "Text", "TextComplement" and
            // "attachment" to tgFText, tgTextComplement and string. That is why the loops in this
            // class test exactly these three types and treat anything else as unknown.
            get {
                return this.detailTxtField;
            }
            set {
                this.detailTxtField = value;
            }
        }
        
        /// <remarks/>
        public tgOutlineText OutlineText {
            get {
                return this.outlineTextField;
            }
            set {
                this.outlineTextField = value;
            }
        }

        /// <summary>
        /// Both flags start as Yes but unspecified, so a fresh instance serializes neither flag and
        /// has no outline or detail text.
        /// </summary>
        public tgCompleteText() {
            this.complTSAField = tgYesNo.Yes;
            this.complTSAFieldSpecified = false;
            this.complTSBField = tgYesNo.Yes;
            this.complTSBFieldSpecified = false;
            this.detailTxtField = null;
            this.outlineTextField = null;
        }

        /// <summary>
        /// Copies the flags and rebuilds the detail array through the item copy constructors, so
        /// the copy does not share formatted texts or complements with src. Strings are reused,
        /// being immutable, and items of any other type are dropped. A null src leaves the
        /// defaults.
        /// </summary>
        public tgCompleteText(tgCompleteText src) : this() {
            if (src != null) {
                this.complTSAField = src.complTSAField;
                this.complTSAFieldSpecified = src.complTSAFieldSpecified;
                this.complTSBField = src.complTSBField;
                this.complTSBFieldSpecified = src.complTSBFieldSpecified;
                // An empty source array stays null in the copy rather than becoming an empty
                // array.
                if (src.detailTxtField != null && src.detailTxtField.Length > 0) {
                    List<object> items = new List<object>();
                    foreach (object item in src.detailTxtField) {
                        if (item is tgFText) {
                            tgFText newItem = new tgFText(item as tgFText);
                            items.Add(newItem);
                        } else if (item is tgTextComplement) {
                            tgTextComplement newItem = new tgTextComplement(item as tgTextComplement);
                            items.Add(newItem);
                        } else if (item is string) {
                            string newItem = (string)item;
                            items.Add(newItem);
                        }
                    }
                    this.detailTxtField = items.ToArray();
                }
                if (src.outlineTextField != null) {
                    this.outlineTextField = new tgOutlineText(src.outlineTextField);
                }
            }
        }

        /// <summary>
        /// Builds a complete text from a GAEB90 node. The bidder marker is read from the first
        /// child found of line type "21", "24", "20" or "42", in that order of preference. The
        /// outline comes from lines of type "25", and the detail items come from repeated builder
        /// calls on src.
        /// </summary>
        public tgCompleteText(GAEB90Node src, LoadStatistics loadStatistics) : this() {
            if (src != null) {
                if (src.Children != null) {
                    // Only the first type present is consulted: if a "21" line exists without "X",
                    // the other line types are not checked even if one carries the marker.
                    GAEB90Node s21 = src.Children.Find(node => node.LineType == "21");
                    if (s21 != null) {
                        if (s21.TextComplementBidder() == "X") {
                            this.complTSBField = tgYesNo.Yes;
                            this.complTSBFieldSpecified = true;
                        }
                    } else {
                        GAEB90Node s24 = src.Children.Find(node => node.LineType == "24");
                        if (s24 != null) {
                            if (s24.TextComplementBidder() == "X") {
                                this.complTSBField = tgYesNo.Yes;
                                this.complTSBFieldSpecified = true;
                            }
                        } else {
                            GAEB90Node s20 = src.Children.Find(node => node.LineType == "20");
                            if (s20 != null) {
                                if (s20.TextComplementBidder() == "X") {
                                    this.complTSBField = tgYesNo.Yes;
                                    this.complTSBFieldSpecified = true;
                                }
                            } else {
                                GAEB90Node s42 = src.Children.Find(node => node.LineType == "42");
                                if (s42 != null) {
                                    if (s42.TextComplementBidder() == "X") {
                                        this.complTSBField = tgYesNo.Yes;
                                        this.complTSBFieldSpecified = true;
                                    }
                                }
                            }
                        }
                    }
                    // Every "25" line with text becomes an outline line, end-trimmed and styled
                    // with the fixed-length font. Blank lines are skipped and not marked consumed.
                    List<GAEB90Node> outlines = src.Children.FindAll(node => node.LineType == "25");
                    if (outlines != null && outlines.Count>0) {
                        List<string> lines = new List<string>();
                        List<string> styles = new List<string>();
                        foreach (GAEB90Node node in outlines) {
                            if (node != null) {
                                string txt = node.Text();
                                if (txt != null && txt.Length > 0) {
                                    txt = txt.TrimEnd();
                                    lines.Add(txt);
                                    styles.Add("font-family:" + FenveLin.MarkupElement.FIXED_LENGTH_FONT + ";");
                                    // Consumed marks the node as handled, and the outline is
                                    // created even when every "25" line was blank, giving an empty
                                    // outline.
                                    node.Consumed = true;
                                }
                            }
                        }
                        this.OutlineText = new tgOutlineText(lines, styles);
                    }
                }
            }
            bool hasTextComplement = false;
            // hasFText is true, so the condition below holds and the detail array is always built
            // by the loop.
            bool hasFText = true; 
            // we want text comments anyway (an empty F-Text)
            if (((this.complTSBField == tgYesNo.Yes && this.complTSBFieldSpecified) || hasFText)) {
                List<object> items = new List<object>();
                object item1;
                object item2;
                // Each round asks for one formatted text and one complement from src and adds
                // whichever is non-null, text first. The loop ends when both builders return null
                // in the same round, so the builders must consume their lines for the loop to end.
                for (item1 = tgFText.BuildObject (src, true), item2 = tgTextComplement.Create (src, loadStatistics);
                    item1 != null || item2 != null;
                    item1 = tgFText.BuildObject (src, true), item2 = tgTextComplement.Create (src, loadStatistics)) {
                    if (item1 != null) {
                        items.Add (item1);
                    }
                    if (item2 != null) {
                        items.Add (item2);
                        hasTextComplement = true;
                    }
                }
                this.detailTxtField = items.ToArray();
            } else {
                this.detailTxtField = new object[] { tgFText.BuildObject(src, false) };
            }
            // Any complement built forces ComplTSB to Yes and specified, even when no bidder
            // marker line was found above.
            if (hasTextComplement) {
                if ((this.complTSBField != tgYesNo.Yes || !this.complTSBFieldSpecified)) {
                    this.complTSBField = tgYesNo.Yes;
                    this.complTSBFieldSpecified = true;
                }
            }
        }
    }
}
