/*
 * Holds an item's description in two slots for XML serialization: a standard-text reference
 * (tgSTLBBau or tgStLNo) and the text itself (tgCompleteText or tgOutlineText). Most methods check
 * the runtime type of the text slot and forward to the matching text class, returning null, false,
 * zero or an empty result when the type doesn't fit. A description is built by deserialization, by
 * deep-copying another description, or from a GAEB90Node tree, and is then merged, separated,
 * reduced or exported. The short text is split into display pieces on first request and cached in
 * private fields shared by the accessor methods. Exceptions in export and markup paths are caught
 * and reported through LoadStatistics and the file log rather than rethrown.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using FenveLin;
using FenveLin.LoadStatistics;
using FenveLin.Tools;
using FenveLin.Import;
using System.Linq;

namespace GaebXmlData
{
    /// <summary>
    /// Serializable description whose two object-typed properties are polymorphic: XmlSerializer
    /// writes and reads each one under the element name registered for its runtime type.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgDescription : IXml2Markup
    {
        /// <summary>
        /// Set by FillShortText. Once true, the short-text accessors return the cached pieces and
        /// never split again; nothing in this class clears it, so later Add or Merge calls don't
        /// change the cached pieces.
        /// </summary>
        private bool _shortTextAnalyzed;

        /// <summary>
        /// Start of the first short-text line, cut to at most 55 characters, preferably at a space.
        /// </summary>
        private string _shortTextFirstLinePart1;

        /// <summary>
        /// Rest of the first short-text line after the 55-character cut, empty when the line fits.
        /// </summary>
        private string _shortTextFirstLinePart2;

        /// <summary>
        /// Start of the first short-text line, cut hard at 250 characters with no search for a
        /// space.
        /// </summary>
        private string _shortExcelTextFirstLinePart1;

        /// <summary>
        /// Rest of the first short-text line after the 250-character cut, empty when the line fits.
        /// </summary>
        private string _shortExcelTextFirstLinePart2;

        /// <summary>
        /// Lines of the short text after the first "&lt;br&gt;", one entry per
        /// "&lt;br&gt;"-terminated group of fragments.
        /// </summary>
        private List<string> _shortTextOtherLines;

        private string idField;

        /// <summary>
        /// Holds either a tgSTLBBau or a tgStLNo, as declared by the XmlElement attributes on Item;
        /// other types cause a serialization error.
        /// </summary>
        private object itemField;

        private string wICNoField;

        /// <summary>
        /// Holds either a tgCompleteText or a tgOutlineText; nearly every method below branches on
        /// which one it is.
        /// </summary>
        private object item1Field;

        /// <summary>
        /// Serialized as an XML attribute of schema type ID, so the value must be unique within the
        /// document.
        /// </summary>
        [XmlAttribute(DataType = "ID")]
        public string ID
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        /// <summary>
        /// The element name written is STLBBau or StLNo, depending on the runtime type of the
        /// value.
        /// </summary>
        [XmlElement("STLBBau", typeof(tgSTLBBau))]
        [XmlElement("StLNo", typeof(tgStLNo))]
        public object Item
        {
            get
            {
                return this.itemField;
            }
            set
            {
                this.itemField = value;
            }
        }

        /// <summary>
        /// Serialized with schema type normalizedString, which has no carriage returns, line feeds
        /// or tabs.
        /// </summary>
        [XmlElement(DataType = "normalizedString")]
        public string WICNo
        {
            get
            {
                return this.wICNoField;
            }
            set
            {
                this.wICNoField = value;
            }
        }

        /// <summary>
        /// The element name written is CompleteText or OutlineText, depending on the runtime type
        /// of the value.
        /// </summary>
        [XmlElement("CompleteText", typeof(tgCompleteText))]
        [XmlElement("OutlineText", typeof(tgOutlineText))]
        public object Item1
        {
            get
            {
                return this.item1Field;
            }
            set
            {
                this.item1Field = value;
            }
        }

        /// <summary>
        /// Parameterless constructor used by XmlSerializer; all four slots start as null.
        /// </summary>
        public tgDescription()
        {
            idField = null;
            itemField = null;
            wICNoField = null;
            item1Field = null;
        }

        /// <summary>
        /// Deep copy: Item and Item1 are rebuilt through their own copy constructors, so changes to
        /// the copy leave src untouched. A slot holding any other type stays null. A null src gives
        /// an empty description.
        /// </summary>
        public tgDescription(tgDescription src)
            : this()
        {
            if (src != null)
            {
                idField = src.idField;
                if (src.itemField != null)
                {
                    if (src.itemField is tgSTLBBau)
                    {
                        tgSTLBBau itemNew = new tgSTLBBau(src.itemField as tgSTLBBau);
                        itemField = itemNew;
                    }
                    else if (src.itemField is tgStLNo)
                    {
                        tgStLNo itemNew = new tgStLNo(src.itemField as tgStLNo);
                        itemField = itemNew;
                    }
                }

                wICNoField = src.wICNoField;

                if (src.item1Field != null)
                {
                    if (src.item1Field is tgCompleteText)
                    {
                        tgCompleteText newItem = new tgCompleteText(src.item1Field as tgCompleteText);
                        item1Field = newItem;

                    }
                    else if (src.item1Field is tgOutlineText)
                    {
                        tgOutlineText newItem = new tgOutlineText(src.item1Field as tgOutlineText);
                        item1Field = newItem;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a description from an imported node tree. The standard-text slot is filled only
        /// when the node has more than one child. Any child of line type "79" gives an empty
        /// tgSTLBBau. Otherwise the first child of type 20, 21, 24 or 42 whose text system number
        /// is "1" or "2" gives a tgStLNo. The text slot is always a tgCompleteText built from the
        /// whole node, and it is built even when src is null.
        /// </summary>
        public tgDescription(GAEB90Node src, LoadStatistics loadStatistics)
            : this()
        {
            if (src?.Children != null && src.Children.Count > 1)
            {
                List<GAEB90Node> children79 = src.Children.FindAll((node) => { return node.LineType == "79"; });
                if (children79 != null && children79.Count > 0)
                {
                    itemField = new tgSTLBBau();
                }
                else
                {
                    // Find returns the first match in child order, so the earliest of these line
                    // types decides the text system number.
                    GAEB90Node child20 = src.Children.Find((node) => { return node.LineType == "20" || node.LineType == "21" || node.LineType == "24" || node.LineType == "42"; });
                    if (child20 != null)
                    {
                        string textSysNo = child20.TextSysNo();
                        if ((textSysNo == "1") || (textSysNo == "2"))
                        {
                            string stlNo = child20.STLNo();
                            itemField = new tgStLNo(textSysNo, stlNo);
                        }
                    }
                }
            }

            wICNoField = null;

            item1Field = new tgCompleteText(src, loadStatistics);
        }

        /// <summary>
        /// Returns the markup of the text slot. An exception is logged and the list built so far is
        /// returned, which is empty when the text's own call threw, so callers never get null.
        /// </summary>
        public List<MarkupElement> MarkupElements(InfoClass parentInfo)
        {
            List<MarkupElement> retVal = new List<MarkupElement>();
            try
            {
                if (Item1 != null)
                {
                    if (Item1 is tgCompleteText)
                    {
                        retVal = (Item1 as tgCompleteText).MarkupElements(parentInfo);
                    }
                    else if (Item1 is tgOutlineText)
                    {
                        retVal = (Item1 as tgOutlineText).MarkupElements(parentInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgDescription::MarkupElements()", ex);
            }

            return retVal;
        }

        /// <summary>
        /// A tgSTLBBau takes precedence and receives the context and message source for its own
        /// lookup. A tgStLNo produces its number without arguments. With neither, the result is
        /// null.
        /// </summary>
        public string STLNumber(InfoClass parentInfo, tMessageSource messageSource)
        {
            string retVal = null;

            tgSTLBBau aBau = Item as tgSTLBBau;
            if (aBau != null)
            {
                retVal = aBau.STLNumber(parentInfo, messageSource);
            }
            else
            {
                tgStLNo aNo = Item as tgStLNo;
                if (aNo != null)
                {
                    retVal = aNo.STLNumber();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Only this accessor passes shortTextAward. Because FillShortText runs once, the flags
        /// given on the first call of any accessor decide which warnings are raised; later flags
        /// are ignored.
        /// </summary>
        public string ShortTextFirstLinePart1(LoadStatistics loadStatistics, tMessageSource messageSource, bool bPartOfItem, bool shortTextAward = false)
        {
            if (!_shortTextAnalyzed)
            {
                FillShortText(loadStatistics, messageSource, bPartOfItem, shortTextAward);
            }

            return _shortTextFirstLinePart1;
        }

        public string ShortExcelTextFirstLinePart1(LoadStatistics loadStatistics, tMessageSource messageSource, bool bPartOfItem)
        {
            if (!_shortTextAnalyzed)
            {
                FillShortText(loadStatistics, messageSource, bPartOfItem);
            }

            return _shortExcelTextFirstLinePart1;
        }

        public string ShortTextFirstLinePart2(LoadStatistics loadStatistics, tMessageSource messageSource, bool bPartOfItem)
        {
            if (!_shortTextAnalyzed)
            {
                FillShortText(loadStatistics, messageSource, bPartOfItem);
            }

            return _shortTextFirstLinePart2;
        }

        public string ShortExcelTextFirstLinePart2(LoadStatistics loadStatistics, tMessageSource messageSource, bool bPartOfItem)
        {
            if (!_shortTextAnalyzed)
            {
                FillShortText(loadStatistics, messageSource, bPartOfItem);
            }

            return _shortExcelTextFirstLinePart2;
        }

        public List<string> ShortTextOtherLines(LoadStatistics loadStatistics, tMessageSource messageSource, bool bPartOfItem)
        {
            if (!_shortTextAnalyzed)
            {
                FillShortText(loadStatistics, messageSource, bPartOfItem);
            }

            return _shortTextOtherLines;
        }

        /// <summary>
        /// Splits the short text into cached pieces and may raise warnings. The text is taken as a
        /// flat list of fragments in which "&lt;br&gt;" marks a line end: fragments before the
        /// first "&lt;br&gt;" form the first line, joined with single spaces; the rest are grouped
        /// into further lines. The flag is set first and every piece reset to empty, so even with
        /// no text slot or an unknown text type the accessors return "" and an empty list instead
        /// of null.
        /// </summary>
        private void FillShortText(LoadStatistics loadStatistics, tMessageSource messageSource, bool bPartOfItem, bool shortTextAward = false)
        {

            _shortTextAnalyzed = true;

            _shortTextFirstLinePart1 = "";
            _shortTextFirstLinePart2 = "";
            _shortExcelTextFirstLinePart1 = "";
            _shortExcelTextFirstLinePart2 = "";
            _shortTextOtherLines = new List<string>();

            List<string> allStrings = null;

            if (Item1 != null)
            {
                tgCompleteText aCompleteText = Item1 as tgCompleteText;
                if (aCompleteText != null)
                {
                    allStrings = aCompleteText.Strings(loadStatistics, messageSource);
                }
                else
                {
                    tgOutlineText aOutlineText = Item1 as tgOutlineText;
                    if (aOutlineText != null)
                    {
                        // Outline text has only a short text. Inside an item, unless the caller is
                        // asking for the award short text, a W2237 warning reports that the long
                        // text is missing.
                        allStrings = aOutlineText.Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.No);

                        if (bPartOfItem && !shortTextAward)
                        {
                            String sMessage = String.Format("Die Position {0} enthält keinen Langtext, obwohl das LV als Langext-LV gekennzeichnet ist", messageSource);
                            loadStatistics.AddWarning(sMessage);
                            tMessage message = new tMessage("W2237", "GAEB_DA_XML.tgDescription", "GaebXmlData.tgDescription", "FillShortText()", "Warning", "Langtext fehlt", sMessage, messageSource);
                            loadStatistics.MessagesAward.AddWarning(message);
                        }
                    }
                    else
                    {
                        // Unknown text type: treat it as having no fragments, so the empty-text
                        // check and the split below still run.
                        allStrings = new List<string>();
                    }
                }

                // Inside an item, a text with no fragments raises a W2226 warning about an empty
                // short text.
                if (bPartOfItem && allStrings.Count == 0)
                {
                    String sMessage = String.Format("Position \"{0}\" hat keinen Kurztext", messageSource);
                    loadStatistics.AddWarning(sMessage);
                    tMessage message = new tMessage("W2226", "GAEB_DA_XML.Convert", "GaebXmlData.tgDescription", "FillShortText()", "Warning", "Kurztext leer", sMessage, messageSource);
                    loadStatistics.MessagesAward.AddWarning(message);
                }

                List<string> otherLines = new List<string>();
                bool bFirstLine = true;
                string sNextPart = "";
                string sConnector = "";
                // Collects the first line. sConnector stays "" until the first fragment is added,
                // so the joined line has no leading space.
                foreach (string s in allStrings)
                {
                    if (bFirstLine)
                    {
                        if (s == "<br>")
                        {
                            bFirstLine = false;
                        }
                        else
                        {
                            sNextPart += sConnector + s;
                            sConnector = " ";
                        }
                    }
                    else
                    {
                        otherLines.Add(s);
                    }
                }

                // Splits the first line near 55 characters. The first 56 characters are reversed
                // and the last 30 of them searched for a space. Reversed position r matches
                // original index 55 - r, and the cut is made after that space. Example: in a
                // 60-character line whose last space in range is at index 45, r is 10 and
                // index55std becomes 9. Part1 is then the first 46 characters, ending with the
                // space, and Part2 is the remaining 14.
                if (sNextPart.Length > 55)
                {
                    int index55std = StringHelper.Reverse(sNextPart.Substring(0, 56)).IndexOf(' ', 0, 30);

                    // A space found at index 54 or 55 (r of 0 or 1), or none at all between
                    // indices 26 and 55, gives the hard cut at 55 in the else branch.
                    if (index55std > 1)
                    {
                        index55std--;

                        // A cut within 8 characters of the limit is moved back to an earlier
                        // space, searched for up to 30 characters before the first one. Here the
                        // cut falls at that earlier space itself, so the space begins Part2
                        // instead of ending Part1.
                        if (index55std < 8)
                        {
                            int index55alt8 = StringHelper.Reverse(sNextPart.Substring(0, 55 - index55std)).IndexOf(' ', 1, 30);
                            if (index55alt8 > 0)
                            {
                                index55std += (1 + index55alt8);
                            }
                        }
                        _shortTextFirstLinePart1 = sNextPart.Substring(0, 55 - index55std);
                        _shortTextFirstLinePart2 = sNextPart.Substring(55 - index55std);
                    }
                    else // kein Trennpunkt gefunden
                    {
                        _shortTextFirstLinePart1 = sNextPart.Substring(0, 55);
                        _shortTextFirstLinePart2 = sNextPart.Substring(55);
                    }
                }
                else
                {
                    _shortTextFirstLinePart1 = sNextPart;
                    _shortTextFirstLinePart2 = "";
                }

                // The second split uses a fixed 250-character cut with no search for a space; it
                // is used by the Excel accessors.
                if (sNextPart.Length > 250)
                {
                    _shortExcelTextFirstLinePart1 = sNextPart.Substring(0, 250);
                    _shortExcelTextFirstLinePart2 = sNextPart.Substring(250);
                }
                else
                {
                    _shortExcelTextFirstLinePart1 = sNextPart;
                    _shortExcelTextFirstLinePart2 = "";
                }

                sNextPart = "";

                // Each "<br>" closes a line, so two "<br>" in a row add an empty line. A trailing
                // group without a closing "<br>" is kept only when it isn't empty.
                foreach (string s in otherLines)
                {
                    if (s == "<br>")
                    {
                        _shortTextOtherLines.Add(sNextPart);
                        sNextPart = "";
                        sConnector = "";
                    }
                    else
                    {
                        sNextPart += sConnector + s;
                        sConnector = " ";
                    }
                }

                if (sNextPart.Length > 0)
                {
                    _shortTextOtherLines.Add(sNextPart);
                }
            }
        }

        /// <summary>
        /// Returns the raw short-text fragments without caching or splitting, and an empty list
        /// when the text slot is empty or of another type. One trailing "&lt;br&gt;" is removed,
        /// but only when more than one fragment exists, so a lone "&lt;br&gt;" is returned as it
        /// is.
        /// </summary>
        public List<string> ShortTextStrings(LoadStatistics loadStatistics, tMessageSource messageSource)
        {
            List<string> allStrings = new List<string>();

            tgCompleteText aCompleteText = Item1 as tgCompleteText;
            if (aCompleteText != null)
            {
                allStrings = aCompleteText.Strings(loadStatistics, messageSource);
            }
            else
            {
                tgOutlineText aOutlineText = Item1 as tgOutlineText;
                if (aOutlineText != null)
                {
                    allStrings = aOutlineText.Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.No);
                }
            }

            if (allStrings.Count > 1)
            {
                if (allStrings[allStrings.Count - 1] == "<br>")
                {
                    allStrings.RemoveAt(allStrings.Count - 1);
                }
            }

            return allStrings;
        }

        /// <summary>
        /// Long text exists only in a complete text; outline text and an empty slot give null.
        /// </summary>
        public List<string> LongTextStrings(LoadStatistics loadStatistics, tMessageSource messageSource, tgspan.SuppressStrikeThrough suppressStrikeThrough)
        {
            List<string> retVal = null;

            tgCompleteText aCompleteText = Item1 as tgCompleteText;
            if (aCompleteText != null)
            {
                // tgspan.WarningFired is reset before and after the call, so warnings are not
                // suppressed by earlier calls and the flag set during this call does not carry
                // over to later ones.
                tgspan.WarningFired = false;
                retVal = aCompleteText.DetailStrings(loadStatistics, messageSource, suppressStrikeThrough);
                tgspan.WarningFired = false;
            }

            return retVal;
        }

        /// <summary>
        /// Bidder complements exist only in a complete text; otherwise the result is null, not an
        /// empty list.
        /// </summary>
        public List<TextComplementLine> BidderComplements(LoadStatistics loadStatistics, tMessageSource messageSource)
        {
            List<TextComplementLine> retVal = null;

            tgCompleteText aCompleteText = Item1 as tgCompleteText;
            if (aCompleteText != null)
            {
                retVal = aCompleteText.BidderComplements(loadStatistics, messageSource);
            }

            return retVal;
        }

        /// <summary>
        /// Only a complete text can ask to be merged; otherwise the result is false.
        /// </summary>
        public bool WantMerge(InfoClass parentInfo)
        {
            bool retVal = false;
            tgCompleteText aCompleteText = Item1 as tgCompleteText;
            if (aCompleteText != null)
            {
                retVal = aCompleteText.WantMerge(parentInfo);
            }

            return retVal;
        }

        /// <summary>
        /// Content counts as valid only in a complete text, so an outline text always gives false.
        /// </summary>
        public bool HasValidContent()
        {
            bool retVal = false;
            tgCompleteText aCompleteText = Item1 as tgCompleteText;
            if (aCompleteText != null)
            {
                retVal = aCompleteText.HasValidContent();
            }

            return retVal;
        }

        /// <summary>
        /// Null when the text isn't a complete text or it has no bidder complement;
        /// HasBidderComplement() relies on that null.
        /// </summary>
        public string IdOfFirstBidderComplement()
        {
            string retVal = null;
            tgCompleteText aCompleteText = Item1 as tgCompleteText;
            if (aCompleteText != null)
            {
                retVal = aCompleteText.IdOfFirstBidderComplement();
            }

            return retVal;
        }

        /// <summary>
        /// Null, not an empty list, when the text isn't a complete text.
        /// </summary>
        public List<string> IdsOfBidderComplements()
        {
            List<string> retVal = null;
            tgCompleteText aCompleteText = Item1 as tgCompleteText;
            if (aCompleteText != null)
            {
                retVal = aCompleteText.IdsOfBidderComplements();
            }

            return retVal;
        }

        /// <summary>
        /// True when the complete text reports the ID of a first bidder complement, which is always
        /// false for outline text.
        /// </summary>
        public bool HasBidderComplement()
        {
            string sID = null;
            tgCompleteText aCompleteText = Item1 as tgCompleteText;
            if (aCompleteText != null)
            {
                sID = aCompleteText.IdOfFirstBidderComplement();
            }

            return sID != null;
        }

        /// <summary>
        /// Checks for a bidder complement with the given ID; false for outline text or an empty
        /// slot.
        /// </summary>
        public bool HasBidderComplement(string sID)
        {
            bool retVal = false;
            tgCompleteText aCompleteText = Item1 as tgCompleteText;
            if (aCompleteText != null)
            {
                retVal = aCompleteText.HasBidderComplement(sID);
            }

            return retVal;
        }

        /// <summary>
        /// Merges the text of another description into this one, but only when both texts are
        /// complete texts; in every other case, including a null x84, nothing changes. sOZ is
        /// passed on to the complete text's merge.
        /// </summary>
        public void Merge(tgDescription x84, LoadStatistics loadStatistics, String sOZ)
        {
            tgCompleteText aCompleteText = Item1 as tgCompleteText;
            if (aCompleteText != null)
            {
                tgCompleteText x84CT = x84?.Item1 as tgCompleteText;
                if (x84CT != null)
                {
                    aCompleteText.Merge(x84CT, loadStatistics, sOZ);
                }
            }
        }

        /// <summary>
        /// A null list or a text that isn't a complete text leaves the description unchanged.
        /// </summary>
        public void Merge(List<Bieterangabe> bieterangaben)
        {
            tgCompleteText aCompleteText = Item1 as tgCompleteText;
            if (aCompleteText != null)
            {
                if (bieterangaben != null)
                {
                    aCompleteText.Merge(bieterangaben);
                }
            }
        }

        /// <summary>
        /// Like Merge, this takes effect only when both descriptions hold complete texts and x86
        /// isn't null.
        /// </summary>
        public void MergeOrders(tgDescription x86, LoadStatistics loadStatistics, string sOZ)
        {
            tgCompleteText aCompleteText = Item1 as tgCompleteText;
            if (aCompleteText != null)
            {
                tgCompleteText x86CT = x86?.Item1 as tgCompleteText;
                if (x86CT != null)
                {
                    aCompleteText.MergeOrders(x86CT, loadStatistics, sOZ);
                }
            }
        }

        /// <summary>
        /// Wraps the part split off by the complete text in a new description. ID is copied only
        /// when reduced is false, and Item and WICNo are never copied. The result is null when
        /// there is no complete text or its Separate returns null.
        /// </summary>
        public tgDescription Separate(bool reduced)
        {
            tgDescription retVal = null;

            tgCompleteText aCompleteText = Item1 as tgCompleteText;
            if (aCompleteText != null)
            {
                tgCompleteText newItem84CompleteText = aCompleteText.Separate(reduced);
                if (newItem84CompleteText != null)
                {
                    retVal = new tgDescription();
                    retVal.Item1 = newItem84CompleteText;
                    if (!reduced)
                    {
                        retVal.ID = this.ID;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Collects export rows from the text slot. On an exception two fatal errors are recorded
        /// and the rows added so far are returned, so the result is never null.
        /// </summary>
        public ExcelExportData GetExcelExport(LoadStatistics loadStatistics, tMessageSource messageSource)
        {
            ExcelExportData retVal = new ExcelExportData();
            try
            {
                if (Item1 != null)
                {
                    tgCompleteText aCompleteText = Item1 as tgCompleteText;
                    if (aCompleteText != null)
                    {
                        retVal.AddRange(aCompleteText.GetExcelExport(loadStatistics, messageSource));
                    }
                    else
                    {
                        tgOutlineText aOutlineText = Item1 as tgOutlineText;
                        if (aOutlineText != null)
                        {
                            retVal.AddRange(aOutlineText.GetExcelExport(loadStatistics, messageSource));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                loadStatistics.AddFatalError("Ladefehler", null);
                loadStatistics.AddFatalError(String.Format("Exception in tgDescription::GetExcelExport {0}", exception.Message), null);
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgDescription::GetExcelExport()", exception);
            }

            return retVal;
        }

        /// <summary>
        /// Only complete texts carry bidder complements, so outline text yields an empty export;
        /// errors are handled as in GetExcelExport.
        /// </summary>
        public ExcelExportData GetExcelExportBidderComplement(LoadStatistics loadStatistics, tMessageSource messageSource)
        {
            ExcelExportData retVal = new ExcelExportData();
            try
            {
                if (Item1 != null && Item1 is tgCompleteText)
                {
                    retVal.AddRange(((tgCompleteText)Item1).GetExcelExportBidderComplement(loadStatistics, messageSource));
                }
            }
            catch (Exception exception)
            {
                loadStatistics.AddFatalError("Ladefehler", null);
                loadStatistics.AddFatalError(String.Format("Exception in tgDescription::GetExcelExport {0}", exception.Message), null);
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgDescription::GetExcelExport()", exception);
            }

            return retVal;
        }

        /// <summary>
        /// Returns true only when the text slot is a complete text that accepts the line. The is
        /// check is false for null as well, so an empty slot gives false.
        /// </summary>
        public bool ImportDA90Line(DA90ImportLine line, LoadStatistics loadStatistics)
        {
            return item1Field != null && item1Field is tgCompleteText && ((tgCompleteText)item1Field).ImportDA90Line(line, loadStatistics);
        }

        /// <summary>
        /// GetReducedXML
        /// </summary>
        public tgDescription GetReducedXML(LoadStatistics loadStatistics, tMessageSource messageSource)
        {
            // The reduced copy keeps WICNo and a reduced text but not ID or Item. On an exception
            // the fields copied so far are returned and a fatal error is recorded.
            tgDescription retVal = new tgDescription();
            try
            {
                // *** WICNo ***
                retVal.wICNoField = this.WICNo;

                // *** Description ***
                if (Item1 != null)
                {
                    tgCompleteText aCompleteText = Item1 as tgCompleteText;
                    if (aCompleteText != null)
                    {
                        retVal.Item1 = aCompleteText.GetReducedXML(loadStatistics, messageSource);
                    }
                    else
                    {
                        tgOutlineText aOutlineText = Item1 as tgOutlineText;
                        if (aOutlineText != null)
                        {
                            retVal.Item1 = aOutlineText.GetReducedXML(loadStatistics, messageSource);
                        }
                    }
                }

            }
            catch (Exception exception)
            {
                loadStatistics.AddFatalError(exception.Message, null);
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgDescription::GetReducedXML()", exception);
            }

            return retVal;
        }

        /// <summary>
        /// Appends the text of op to this text. A complete text takes a complete text directly; any
        /// other op text is cast to tgOutlineText and converted to detail objects first, so op must
        /// be non-null with a text slot of one of the two types. An outline text accepts only
        /// outline text; a complete text from op is ignored.
        /// </summary>
        public void Add(tgDescription op)
        {
            if (Item1 != null)
            {
                if (Item1 is tgCompleteText)
                {
                    if (op.Item1 is tgCompleteText)
                    {
                        ((tgCompleteText)Item1).Add((tgCompleteText)op.Item1);
                    }
                    else
                    {
                        ((tgCompleteText)Item1).Add(((tgOutlineText)op.Item1).GetDetailCompatibleObjectList());
                    }
                }
                else if (Item1 is tgOutlineText && op.Item1 is tgOutlineText)
                {
                    ((tgOutlineText)Item1).Add((tgOutlineText)op.Item1);
                }
            }
            else
            {
                // When Item1 is null, a copy of the text of op is taken over, so later Adds leave
                // op unchanged.
                this.item1Field = new tgDescription(op).item1Field;
            }
        }

        /// <summary>
        /// Null text is ignored. Outline text has a single kind of line, so the long-text and
        /// short-text variants both end in AddAsFirstTextLine there.
        /// </summary>
        public void AddAsFirstLongTextLine(string op)
        {
            if (Item1 != null && op != null)
            {
                if (Item1 is tgCompleteText)
                {
                    ((tgCompleteText)Item1).AddAsFirstLongTextLine(op);
                }
                else if (Item1 is tgOutlineText)
                {
                    ((tgOutlineText)Item1).AddAsFirstTextLine(op);
                }
            }
        }

        /// <summary>
        /// Same dispatch as AddAsFirstLongTextLine, but a complete text puts the line at the start
        /// of its short text.
        /// </summary>
        public void AddAsFirstShortTextLine(string op)
        {
            if (Item1 != null && op != null)
            {
                if (Item1 is tgCompleteText)
                {
                    ((tgCompleteText)Item1).AddAsFirstShortTextLine(op);
                }
                else if (Item1 is tgOutlineText)
                {
                    ((tgOutlineText)Item1).AddAsFirstTextLine(op);
                }
            }
        }

        /// <summary>
        /// Export is done only by complete texts; for outline text or an empty slot the result is
        /// null. An exception is recorded as fatal errors plus an award error E1118, and null is
        /// returned.
        /// </summary>
        public tgTextComplementKind? GetD83Export(GAEB90ExportNormalbeschreibungNode itemNode, LoadStatistics loadStatistics, tMessageSource messageSource)
        {
            tgTextComplementKind? retVal = null;

            try
            {
                if (item1Field is tgCompleteText)
                {
                    retVal = ((tgCompleteText)item1Field).GetD83Export(itemNode, loadStatistics, messageSource);
                }
            }
            catch (Exception exception)
            {
                loadStatistics.AddFatalError("Exception", null);
                string sMessage = "Fehler beim Exportieren einer D83[nl]" + exception.Message;
                loadStatistics.AddFatalError(sMessage, null);
                tMessage message = new tMessage("E1118", "GAEB_DA_XML.Convert", "GaebXmlData.tgDescription", "GetD83Export()", "Error", "Exception", sMessage, messageSource);
                loadStatistics.MessagesAward.AddError(message);
            }

            return retVal;
        }

        /// <summary>
        /// Same pattern as the overload above, but the exception is also written to the file log
        /// and reported as E1119.
        /// </summary>
        public tgTextComplementKind? GetD83Export(GAEB90ExportUnterbeschreibungNode itemNode, LoadStatistics loadStatistics, tMessageSource messageSource)
        {
            tgTextComplementKind? retVal = null;

            try
            {
                if (item1Field is tgCompleteText)
                {
                    retVal = ((tgCompleteText)item1Field).GetD83Export(itemNode, loadStatistics, messageSource);
                }
            }
            catch (Exception exception)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgDescription::GetGAEB90Export", exception);
                loadStatistics.AddFatalError("Exception", null);
                string sMessage = "Fehler beim Exportieren einer D83[nl]" + exception.Message;
                loadStatistics.AddFatalError(sMessage, null);
                tMessage message = new tMessage("E1119", "GAEB_DA_XML.Convert", "GaebXmlData.tgDescription", "GetD83Export()", "Error", "Exception", sMessage, messageSource);
                loadStatistics.MessagesAward.AddError(message);
            }

            return retVal;
        }

        /// <summary>
        /// A new part is filled first and attached to the parent only after filling succeeds, so a
        /// failed export leaves the parent without a half-built part. Errors are reported as E1120.
        /// </summary>
        public void GetD83Export(GAEB90ExportAusfuehrungsbeschreibungNode parentNode, LoadStatistics loadStatistics, tMessageSource messageSource)
        {
            try
            {
                if (item1Field is tgCompleteText)
                {
                    AusfuehrungsbeschreibungsTeil ab = new AusfuehrungsbeschreibungsTeil();

                    ((tgCompleteText)item1Field).GetD83Export(ab, loadStatistics, messageSource);

                    parentNode.AddAusfuehrungsbeschreibungsTeil(ab);
                }
            }
            catch (Exception exception)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgDescription::GetGAEB90Export", exception);
                loadStatistics.AddFatalError("Exception", null);
                string sMessage = "Fehler beim Exportieren einer D83[nl]" + exception.Message;
                loadStatistics.AddFatalError(sMessage, null);
                tMessage message = new tMessage("E1120", "GAEB_DA_XML.Convert", "GaebXmlData.tgDescription", "GetD83Export()", "Error", "Exception", sMessage, messageSource);
                loadStatistics.MessagesAward.AddError(message);
            }
        }

        /// <summary>
        /// Same order as the D83 variant: fill a new part, then attach it. Failures are reported as
        /// E1200.
        /// </summary>
        public void GetD84Export(GAEB90ExportAusfuehrungsbeschreibungNode parentNode, LoadStatistics loadStatistics, tMessageSource messageSource)
        {
            try
            {
                if (item1Field is tgCompleteText)
                {
                    AusfuehrungsbeschreibungsTeil ab = new AusfuehrungsbeschreibungsTeil();

                    ((tgCompleteText)item1Field).GetD84Export(ab, loadStatistics, messageSource);

                    parentNode.AddAusfuehrungsbeschreibungsTeil(ab);
                }
            }
            catch (Exception exception)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgDescription::GetGAEB90Export", exception);
                loadStatistics.AddFatalError("Exception", null);
                string sMessage = "Fehler beim Exportieren einer D84[nl]" + exception.Message;
                loadStatistics.AddFatalError(sMessage, null);
                tMessage message = new tMessage("E1200", "GAEB_DA_XML.Convert", "GaebXmlData.tgDescription", "GetD84Export()", "Error", "Exception", sMessage, messageSource);
                loadStatistics.MessagesAward.AddError(message);
            }
        }

        /// <summary>
        /// Unlike the other overloads, outline text is exported here too, but its call returns
        /// nothing, so the result stays null for outline text. Errors are reported as E1121.
        /// </summary>
        public tgTextComplementKind? GetD83Export(GAEB90ExportHinweistextNode itemNode, LoadStatistics loadStatistics, tMessageSource messageSource)
        {
            tgTextComplementKind? retVal = null;
            try
            {
                tgCompleteText aCompleteText = item1Field as tgCompleteText;
                if (aCompleteText != null)
                {
                    retVal = aCompleteText.GetD83Export(itemNode, loadStatistics, messageSource);
                }
                else
                {
                    tgOutlineText aOutlineText = item1Field as tgOutlineText;
                    if (aOutlineText != null)
                    {
                        aOutlineText.GetD83Export(itemNode, loadStatistics, messageSource);
                    }
                }
            }
            catch (Exception exception)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgDescription::GetGAEB90Export", exception);
                loadStatistics.AddFatalError("Exception", null);
                string sMessage = "Fehler beim Exportieren einer D83[nl]" + exception.Message;
                loadStatistics.AddFatalError(sMessage, null);
                tMessage message = new tMessage("E1121", "GAEB_DA_XML.Convert", "GaebXmlData.tgDescription", "GetD83Export()", "Error", "Exception", sMessage, messageSource);
                loadStatistics.MessagesAward.AddError(message);
            }

            return retVal;
        }

        /// <summary>
        /// Delegates the ID list to the complete text; false for outline text or an empty slot.
        /// </summary>
        public bool HasBidderComplements(List<String> sIDs)
        {
            bool retVal = false;

            if (item1Field is tgCompleteText)
            {
                retVal = ((tgCompleteText)item1Field).HasBidderComplements(sIDs);
            }

            return retVal;
        }

        /// <summary>
        /// Forwards to the complete text and returns its result; outline text and an empty slot
        /// give 0.
        /// </summary>
        public int ZeroPrices(LoadStatistics loadStatistics)
        {
            if ((Item1 != null) && (Item1 is tgCompleteText))
            {
                return (Item1 as tgCompleteText).ZeroPrices(loadStatistics);
            }

            return 0;
        }


    }
}
