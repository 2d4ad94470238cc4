/*
 * Defines XML-serializable GAEB data classes for notification site, construction site, inserted-as
 * details, contractor and requester, and turns them into display markup. tgCTR carries most of the
 * logic. Its copy constructor deep-copies the address, InsAs and AddText entries, while Merge,
 * MergeX31, Separate, GetX31 and GetReducedXML build new or combined contractor records from other
 * loaded data. UpdateTree adds one child node to the data tree whose label and editability depend
 * on the loaded file type. For editable nodes, EditableElements builds the rows, and its button
 * calls FillFromSettings to copy settings values into the address through the field edit spans.
 * Enum and date values are paired with Specified flags that XmlSerializer checks before writing
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Xml;
using System.Linq;
using FenveLin;
using FenveLin.DataObjects;
using FenveLin.LoadStatistics;

namespace GaebXmlData
{
    [XmlTypeAttribute]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class tgNotifSite : IXml2Markup
    {

        /// <summary>
        /// Postal data of the notification site; the MarkupElements method of this partial class
        /// appends its rows to the same table as the caption and name row.
        /// </summary>
        private tgAddress addressField;

        /// <summary>
        /// Serialized as an XML normalizedString; the markup built for this class shows the site
        /// name but never this identifier.
        /// </summary>
        private string notifSiteIDNoField;

        private string notifSiteNameField;

        /// <summary>
        /// Each entry is rendered after the address table as its own top-level markup, in array
        /// order; null and empty arrays add nothing.
        /// </summary>
        private tgAddText[] addTextField;

        public tgAddress Address
        {
            get
            {
                return this.addressField;
            }
            set
            {
                this.addressField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string NotifSiteIDNo
        {
            get
            {
                return this.notifSiteIDNoField;
            }
            set
            {
                this.notifSiteIDNoField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string NotifSiteName
        {
            get
            {
                return this.notifSiteNameField;
            }
            set
            {
                this.notifSiteNameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("AddText")]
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
    }

    [System.Xml.Serialization.XmlTypeAttribute]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class tgCnstSite : IXml2Markup
    {

        /// <summary>
        /// Construction site address, rendered inside the caption table by MarkupElements when
        /// non-null.
        /// </summary>
        private tgAddress addressField;

        /// <summary>
        /// Serialized identifier of the construction site; it is not part of the rendered markup.
        /// </summary>
        private string cnstSiteIDNoField;

        private string cnstSiteNameField;

        private tgAddText[] addTextField;

        public tgAddress Address
        {
            get
            {
                return this.addressField;
            }
            set
            {
                this.addressField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string CnstSiteIDNo
        {
            get
            {
                return this.cnstSiteIDNoField;
            }
            set
            {
                this.cnstSiteIDNoField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string CnstSiteName
        {
            get
            {
                return this.cnstSiteNameField;
            }
            set
            {
                this.cnstSiteNameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("AddText")]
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
    }

    [System.Xml.Serialization.XmlTypeAttribute]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class tgInsAs
    {

        private string insAsNameField;

        /// <summary>
        /// DateTime.MinValue together with a false Specified flag is how this class represents an
        /// absent date.
        /// </summary>
        private System.DateTime insAsDateField;

        private bool insAsDateFieldSpecified;

        private string insAsNoField;

        /// <summary>
        /// Starts with no date, so InsAsDate is not serialized until a parsable value is assigned.
        /// </summary>
        public tgInsAs()
        {
            insAsNameField = null;
            insAsDateField = DateTime.MinValue;
            insAsDateFieldSpecified = false;
            insAsNoField = null;
        }


        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string InsAsName
        {
            get
            {
                return this.insAsNameField;
            }
            set
            {
                this.insAsNameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string InsAsDate
        {
            // Formats with a fixed culture so the text is always year-month-day with Latin digits;
            // an unset date yields 0001-01-01, which is why serialization depends on the Specified
            // flag.
            get
            {
                var enUS = new System.Globalization.CultureInfo("en-US");
                return insAsDateField.ToString("yyyy-MM-dd", enUS);
            }
            set
            {
                // The parse uses the current culture; null or unparsable text leaves the date at
                // MinValue and clears the flag, so a bad value is dropped rather than thrown.
                if (DateTime.TryParse(value, out this.insAsDateField))
                    insAsDateFieldSpecified = true;
                else
                {
                    insAsDateField = DateTime.MinValue;
                    insAsDateFieldSpecified = false;
                }
            }
        }

        /// <summary>
        /// Hidden from the XML itself; XmlSerializer reads it by name to decide whether InsAsDate
        /// is written, so it must be true for a date to appear.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InsAsDateSpecified
        {
            get
            {
                return this.insAsDateFieldSpecified;
            }
            set
            {
                this.insAsDateFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string InsAsNo
        {
            get
            {
                return this.insAsNoField;
            }
            set
            {
                this.insAsNoField = value;
            }
        }

        /// <summary>
        /// Intentionally empty: an InsAs element adds nothing to the tree.
        /// </summary>
        public void UpdateTree(DataClass treeNode, InfoClass parentInfo)
        {
        }

        /// <summary>
        /// Copy constructor with no this() chain; strings are shared references and the date and
        /// flag copied together, so a copy keeps the source's specified state. A null src throws
        /// NullReferenceException.
        /// </summary>
        public tgInsAs(tgInsAs src)
        {
            if (src.insAsNameField != null)
                insAsNameField = src.insAsNameField;
            insAsDateField = src.insAsDateField;
            insAsDateFieldSpecified = src.insAsDateFieldSpecified;
            if (src.insAsNoField != null)
                insAsNoField = src.insAsNoField;
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute]
    public partial class tgCTR : IXml2Tree
    {

        /// <summary>
        /// Contractor address; UpdateTree creates an empty one for editable nodes, and
        /// FillFromSettings, Merge and MergeX31 write into it.
        /// </summary>
        private tgAddress addressField;

        private string dPNoField;

        private string awardNoField;

        private string acctsPayNoField;

        private string bidderNoField;

        private tgCntryType cntryTypeField;

        /// <summary>
        /// Each Specified flag pairs with the enum field before it; the enum always holds some
        /// member, so only the flag tells XmlSerializer whether that element is written.
        /// </summary>
        private bool cntryTypeFieldSpecified;

        private string cntryNameField;

        private tgCTRSectorType sectorTypeField;

        private bool sectorTypeFieldSpecified;

        private tgCTRPrefBidType prefBidTypeField;

        private bool prefBidTypeFieldSpecified;

        private tgCTRSCType sCTypeField;

        private bool sCTypeFieldSpecified;

        /// <summary>
        /// Deep-copied by the copy constructor; Separate, GetReducedXML and GetX31 leave it null in
        /// their results.
        /// </summary>
        private tgInsAs insAsField;

        private tgAddText[] addTextField;

        /// <summary>
        /// Enum fields get placeholder members with every Specified flag false, so a fresh record
        /// serializes none of them.
        /// </summary>
        public tgCTR()
        {
            addressField = null;
            dPNoField = null;
            awardNoField = null;
            acctsPayNoField = null;
            bidderNoField = null;
            cntryTypeField = tgCntryType.EEA;
            cntryTypeFieldSpecified = false;
            cntryNameField = null;
            sectorTypeField = tgCTRSectorType.Crafts;
            sectorTypeFieldSpecified = false;
            prefBidTypeField = tgCTRPrefBidType.DisplPers;
            prefBidTypeFieldSpecified = false;
            sCTypeField = tgCTRSCType.InHouseWrk;
            sCTypeFieldSpecified = false;
            insAsField = null;
            addTextField = null;
        }

        public tgAddress Address
        {
            get
            {
                return this.addressField;
            }
            set
            {
                this.addressField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string DPNo
        {
            get
            {
                return this.dPNoField;
            }
            set
            {
                this.dPNoField = value;
            }
        }
        /// <summary>
        /// Method form of the DPNo setter, with identical effect.
        /// </summary>
        public void SetDPNo(string value)
        {
            this.dPNoField = value;
        }
        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string AwardNo
        {
            get
            {
                return this.awardNoField;
            }
            set
            {
                this.awardNoField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string AcctsPayNo
        {
            get
            {
                return this.acctsPayNoField;
            }
            set
            {
                this.acctsPayNoField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string BidderNo
        {
            get
            {
                return this.bidderNoField;
            }
            set
            {
                this.bidderNoField = value;
            }
        }

        public tgCntryType CntryType
        {
            get
            {
                return this.cntryTypeField;
            }
            set
            {
                this.cntryTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CntryTypeSpecified
        {
            get
            {
                return this.cntryTypeFieldSpecified;
            }
            set
            {
                this.cntryTypeFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string CntryName
        {
            get
            {
                return this.cntryNameField;
            }
            set
            {
                this.cntryNameField = value;
            }
        }

        public tgCTRSectorType SectorType
        {
            get
            {
                return this.sectorTypeField;
            }
            set
            {
                this.sectorTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SectorTypeSpecified
        {
            get
            {
                return this.sectorTypeFieldSpecified;
            }
            set
            {
                this.sectorTypeFieldSpecified = value;
            }
        }

        public tgCTRPrefBidType PrefBidType
        {
            get
            {
                return this.prefBidTypeField;
            }
            set
            {
                this.prefBidTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PrefBidTypeSpecified
        {
            get
            {
                return this.prefBidTypeFieldSpecified;
            }
            set
            {
                this.prefBidTypeFieldSpecified = value;
            }
        }

        public tgCTRSCType SCType
        {
            get
            {
                return this.sCTypeField;
            }
            set
            {
                this.sCTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SCTypeSpecified
        {
            get
            {
                return this.sCTypeFieldSpecified;
            }
            set
            {
                this.sCTypeFieldSpecified = value;
            }
        }

        public tgInsAs InsAs
        {
            get
            {
                return this.insAsField;
            }
            set
            {
                this.insAsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("AddText")]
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

        /// <summary>
        /// Same defaults as the parameterless constructor, but begins with an address built from
        /// sAddress.
        /// </summary>
        public tgCTR(string sAddress)
        {
            addressField = new tgAddress(sAddress);
            dPNoField = null;
            awardNoField = null;
            acctsPayNoField = null;
            bidderNoField = null;
            cntryTypeField = tgCntryType.EEA;
            cntryTypeFieldSpecified = false;
            cntryNameField = null;
            sectorTypeField = tgCTRSectorType.Crafts;
            sectorTypeFieldSpecified = false;
            prefBidTypeField = tgCTRPrefBidType.DisplPers;
            prefBidTypeFieldSpecified = false;
            sCTypeField = tgCTRSCType.InHouseWrk;
            sCTypeFieldSpecified = false;
            insAsField = null;
            addTextField = null;
        }

        /// <summary>
        /// Runs this() first so every field the source leaves null keeps its default, then clones
        /// address, InsAs and each AddText entry into new objects so the copy shares no mutable
        /// state with src.
        /// </summary>
        public tgCTR(tgCTR src) :this()
        {
            if (src.addressField != null)
                addressField = new tgAddress(src.addressField);
            if (src.dPNoField != null)
                dPNoField = src.dPNoField;
            if (src.awardNoField != null)
                awardNoField = src.awardNoField;
            if (src.acctsPayNoField != null)
                acctsPayNoField = src.acctsPayNoField;
            if (src.bidderNoField != null)
                bidderNoField = src.bidderNoField;
            cntryTypeField = src.cntryTypeField;
            cntryTypeFieldSpecified = src.cntryTypeFieldSpecified;
            if (src.cntryNameField != null)
                cntryNameField = src.cntryNameField;
            sectorTypeField = src.sectorTypeField;
            sectorTypeFieldSpecified = src.sectorTypeFieldSpecified;
            prefBidTypeField = src.prefBidTypeField;
            prefBidTypeFieldSpecified = src.prefBidTypeFieldSpecified;
            sCTypeField = src.sCTypeField;
            sCTypeFieldSpecified = src.sCTypeFieldSpecified;
            if (src.insAsField != null)
                insAsField = new tgInsAs(src.insAsField);
            // An empty source array leaves the copy's AddText null, not a zero-length array.
            if (src.addTextField != null && src.addTextField.Length > 0)
            {
                addTextField = new tgAddText[src.addTextField.Length];
                int i = 0;
                foreach (tgAddText it in src.addTextField)
                    addTextField[i++] = new tgAddText(it);
            }
        }
        /// <summary>
        /// Builds a slim record: a copied address with contact, communication, tax, bank, Items and
        /// the third and fourth name lines cleared, plus the four identifiers; country, sector,
        /// InsAs and AddText stay at constructor defaults.
        /// </summary>
        public tgCTR GetReducedXML(LoadStatistics loadStatistics)
        {
            tgCTR  ctr = new tgCTR();
            if (Address != null)
            {
                ctr.Address = new tgAddress(Address);
                ctr.Address.Name3 = null;
                ctr.Address.Name4 = null;
                ctr.Address.Items = null;
                ctr.Address.Contact = null;
                ctr.Address.Phone = null;
                ctr.Address.Fax = null;
                ctr.Address.Email = null;
                ctr.Address.VATID = null;
                ctr.Address.Bank = null;
                // A null or empty postal code becomes an empty string, so the reduced address
                // never has a null PCode.
                if (String.IsNullOrEmpty(ctr.Address.PCode))
                    ctr.Address.PCode = "";
            }
            ctr.DPNo = DPNo;
            ctr.AwardNo = AwardNo;
            ctr.AcctsPayNo = AcctsPayNo;
            ctr.BidderNo = BidderNo;
            return ctr;

        }
        /// <summary>
        /// Adds one child node for this contractor under treeNode. The loaded file type picks the
        /// label and editability: 83/84 give editable bidder data, 85 gives read-only bidder data,
        /// 86 gives contractor data whose editability follows LoadingEditableDA86, and any other
        /// unlisted type keeps the name unset and stays editable.
        /// </summary>
        public void UpdateTree(DataClass treeNode, InfoClass parentInfo)
        {
            DataClass dcChild = new  DataClass(parentInfo.VatRateCenter);
            bool bEditable = true;
            switch (parentInfo.RequestLoaded)
            {
                case InfoClass.FileLoadedType.x83:
                case InfoClass.FileLoadedType.x84:
                case InfoClass.FileLoadedType.d83:
                case InfoClass.FileLoadedType.d84:
                    dcChild.Name = "Bieterdaten";
                    bEditable = true;
                    break;
                case InfoClass.FileLoadedType.x85:
                case InfoClass.FileLoadedType.d85:
                    dcChild.Name = "Bieterdaten";
                    bEditable = false;
                    break;
                case InfoClass.FileLoadedType.x86:
                case InfoClass.FileLoadedType.d86:
                    dcChild.Name = "Auftragnehmerdaten";
                    // Ausnahme: In 83-Download darf die 86 genau wie eine 83 / 84
                    // behandelt werden, da diese Daten vom Download aus den lokalen Einstellungen
                    // kommen und auch die Adresse im x83 stehen hätte.
                    bEditable = ParserGlobals.Instance.LoadingEditableDA86;
                    break;
                case InfoClass.FileLoadedType.x80:
                case InfoClass.FileLoadedType.x81:
                case InfoClass.FileLoadedType.x82:
                case InfoClass.FileLoadedType.d81:
                case InfoClass.FileLoadedType.d82:
                    dcChild.Name = " ";
                    // Returns before AddChild, so for these file types no contractor node is added
                    // at all.
                    return;

                default:
                    break;
            }
            // Editable nodes get a price object and the empty-bidder-complement marker; read-only
            // nodes become plain text headers without a price.
            if (bEditable)
            {
                dcChild.Type = NodeType.OtherEditable;
                dcChild.ContainedEditType = ContainsEditableMarkupElementType.ContainsEmptyBidderComplement;
                dcChild.OwnPrice = new PositionPrice();
            }
            else
            {
                dcChild.Type = NodeType.Text;
                dcChild.ContainedEditType = ContainsEditableMarkupElementType.ContainsNoEditableMarkupIsHeader;
                dcChild.OwnPrice = null;
            }
            // The child is attached first; rootMarkupElement is set as its Markup and filled
            // afterwards.
            treeNode.AddChild(dcChild);
            MarkupElement rootMarkupElement = new MarkupElement(ElementType.Root);
            dcChild.ElementType = DataElementType.HeaderInfo;
            dcChild.Markup = rootMarkupElement;
            List<MarkupElement> lWriteItems = null;
            if (bEditable)
            {
                // while bEditable is true, Address is always assigned
                if (Address == null)
                    Address = new tgAddress("");
                // Contact visibility follows the same global setting that makes 86 data editable.
                Address.AlwaysShowContact = ParserGlobals.Instance.LoadingEditableDA86;
                // The header text is the node name plus a colon, for example Bieterdaten: for an
                // 84 file.
                lWriteItems = EditableElements(parentInfo, dcChild.Name + ":");
            }
            else
            {
                // A read-only node without an address leaves lWriteItems null, and no markup is
                // added below.
                if (Address != null)
                {
                    // Read-only layout: one two-column table with the node name in large bold
                    // type, followed by the address rows.
                    Address.AlwaysShowContact = false;
                    List<MarkupElement> lWItems = new List<MarkupElement>();
                    MarkupElement meHeaderBidder = TableElementBuilder.TwoColumnsTable();
                    lWItems.Add(meHeaderBidder);
                    MarkupElement meName = TableElementBuilder.Row(TableElementBuilder.Cell(dcChild.Name + ":", "margin-top:5;", "font-size:large;font-weight:bold;"), TableElementBuilder.Cell(content: "", cellStyle: "margin-top:5;"));
                    meHeaderBidder.Children.Add(meName);
                    meHeaderBidder.Children.AddRange(Address.MarkupElements(parentInfo));
                    lWriteItems = lWItems;
                }
            }
            // Stays null for a read-only node without an address, so the root markup then has no
            // children.
            if (lWriteItems != null)
                rootMarkupElement.Children.AddRange((IEnumerable<MarkupElement>)lWriteItems);


            // Progress counters: an editable node is one fillable item and counts as open while
            // its markup content is invalid (ContentIsValid false gives OwnOpenFillableItems 1);
            // read-only nodes count nothing.
            if (bEditable)
            {
                dcChild.OwnFillableItems = 1;
                dcChild.OwnPositions = 0;
                dcChild.OwnOpenFillableItems = dcChild.Markup.ContentIsValid ? 0 : 1;
            }
            else
            {
                dcChild.OwnFillableItems = 0;
                dcChild.OwnPositions = 0;
                dcChild.OwnOpenFillableItems = 0;
            }
        }

        /// <summary>
        /// Builds the editable markup. It is a two-column table whose first row holds the header
        /// text and, unless both FixedAN and FixedAG are set, a button wired to FillFromSettings.
        /// The address edit rows follow in the same table, and each AddText entry is appended after
        /// it as separate markup. Before the rows are built, copy-protection locks are applied to
        /// the address and a long company name may raise a warning.
        /// </summary>
        public List<MarkupElement> EditableElements(InfoClass parentInfo, string sAddressHeader)
        {
            List<MarkupElement> markupElements = new List<MarkupElement>();

            MarkupElement HeaderBidder = TableElementBuilder.TwoColumnsTable();
            markupElements.Add(HeaderBidder);

            MarkupElement tdRight = new MarkupElement(ElementType.td);
            MarkupElement tdLeftInnerTdDiv = new MarkupElement(ElementType.td);
            MarkupElement tdLeftInnerDiv = new MarkupElement(ElementType.div);
            MarkupElement tdLeftInnerDiv2 = new MarkupElement(ElementType.div);
            MarkupElement tdLeftInnerDiv3 = new MarkupElement(ElementType.div);
            MarkupElement tdLeftInnerHeader = MarkupElement.Span(sAddressHeader, "font-size:large;font-weight:bold;");
            MarkupElement tdLeftInnerButton;
            // With both flags set an empty cell replaces the button, since every address line is
            // locked further down.
            if (ParserGlobals.Instance.GlobalCopyProtection.FixedAN && ParserGlobals.Instance.GlobalCopyProtection.FixedAG)
                tdLeftInnerButton = new MarkupElement(ElementType.td);
            else
                tdLeftInnerButton = new ButtonMarkupElement("Aus Einstellungen übernehmen", FillFromSettings);

            tdRight.Style = "margin-top:5;";
            tdLeftInnerDiv.Children.Add(tdLeftInnerHeader);
            tdLeftInnerDiv3.Style = "align:right;vertical-align:middle;";
            tdLeftInnerDiv3.Children.Add(tdLeftInnerButton);
            tdLeftInnerDiv2.Children.Add(tdLeftInnerDiv);
            tdLeftInnerDiv2.Children.Add(tdLeftInnerDiv3);
            tdRight.Children.Add(tdLeftInnerDiv2);
            MarkupElement columnheader = TableElementBuilder.Row(tdRight, tdLeftInnerTdDiv);
            HeaderBidder.Children.Add(columnheader);
            // Filled with the license key's identifier only when FixedAN alone is set; it then
            // overwrites Name1 below.
            string lockedAN = null;
            // Both flags lock every address line; FixedAN alone locks only the first line; with
            // neither flag nothing is locked here.
            if (ParserGlobals.Instance.GlobalCopyProtection.FixedAN && ParserGlobals.Instance.GlobalCopyProtection.FixedAG)
            {
                if (Address != null)
                {
                    Address.FirstLineLocked = true;
                    Address.OtherLinesLocked = true;
                }
            }
            else if (ParserGlobals.Instance.GlobalCopyProtection.FixedAN)
            {
                if (Address!=null)
                    Address.FirstLineLocked = true;
                lockedAN = ParserGlobals.Instance.GlobalCopyProtection.CurrentKey.AGANIdentifier;
            }


            if (Address != null)
            {
                if (lockedAN != null)
                    Address.Name1 = lockedAN;

                // GAEB-XML only allows for 40 chars in a address line, so warn the user if the calculated maximum length exceeds 40
                if (!string.IsNullOrEmpty(Address.Name1) && Address.Name1.Length > 40 && parentInfo.GaebTypeOfRequest == InfoClass.GAEBType.GAEBXML) { 
                    // Recorded as a short title and a full description in LoadStats and as a
                    // message object in MessagesQuote. Example: a 45-character Name1 in a GAEB XML
                    // request triggers it, while the same name in a GAEB90 request does not.
                    parentInfo.LoadStats.AddWarning("Langer Firmenname");
                    string sDesc = "Ihr Firmenname ist länger als die von GAEB XML vorgesehenen 40 Zeichen. Dies kann unter Umständen zu Problemen bei der Verarbeitung Ihres Angebots führen.";

                    tMessage o = new tMessage("W2237",
                        "GAEB_DA_XML.Convert", "GaebXmlData.tgCTR", "EditableElements", "Warning", "Langer Firmenname", sDesc);
                    parentInfo.LoadStats.AddWarning(sDesc);
                    parentInfo.LoadStats.MessagesQuote.AddWarning(o);
                }
                // Wenn 90 geladen wird, nur AN Anschrift (Name1) mit Firmenname ausfüllen, andere Zeilen (bspw. PLZ) keine Warnung
                if (parentInfo.GaebTypeOfRequest == InfoClass.GAEBType.GAEB90)
                    Address.OtherLinesLocked = true;

                // Address edit rows go into the header table after the header row, so they share
                // its two columns.
                HeaderBidder.Children.AddRange((IEnumerable<MarkupElement>)Address.EditableElements(parentInfo));
            }

            if (AddText != null && AddText.Length != 0)
            {
                // Additional texts are appended outside the header table, one markup block set per
                // entry in array order.
                foreach (tgAddText tgAddText in AddText)
                    markupElements.AddRange((IEnumerable<MarkupElement>)tgAddText.MarkupElements(parentInfo));
            }

            return markupElements;
        }

        /// <summary>
        /// Copies the contractor values from application settings into the address and requires a
        /// Plus license; without one only the license notice is shown. Each field is written
        /// through its edit span when one exists and through the matching Set method otherwise.
        /// Nothing changes when the settings hold no contractor or Address is null.
        /// </summary>
        public void FillFromSettings()
        {
            if (ParserGlobals.Instance.GlobalCopyProtection.IsPlusLicense)
            {
                ParserSettings parserSettings = ParserGlobals.Instance.WinGAEBApplicationSettings;
                if (parserSettings.CTR != null && Address != null)
                {
                    // Under FixedAN, Name1 comes from the license key identifier instead of the
                    // settings, matching the value EditableElements forces into a locked first
                    // line.
                    if (!ParserGlobals.Instance.GlobalCopyProtection.FixedAN)
                        if (Address.Name1EditSpan != null)
                            Address.Name1EditSpan.Content = parserSettings.CTR.Name1;
                        else Address.SetName1(parserSettings.CTR.Name1);
                    else
                        if (Address.Name1EditSpan != null)
                        Address.Name1EditSpan.Content = ParserGlobals.Instance.GlobalCopyProtection.CurrentKey.AGANIdentifier;
                    else Address.SetName1(ParserGlobals.Instance.GlobalCopyProtection.CurrentKey.AGANIdentifier);
                    // The remaining fields are taken from settings regardless of FixedAN or any
                    // line lock.
                    if (Address.Name2EditSpan != null)
                        Address.Name2EditSpan.Content = parserSettings.CTR.Name2;
                    else Address.SetName2(parserSettings.CTR.Name2);
                    if (Address.StreetEditSpan != null)
                        Address.StreetEditSpan.Content = parserSettings.CTR.Street;
                    else
                        Address.SetStreet(parserSettings.CTR.Street);
                    if (Address.PCodeEditSpan != null)
                        Address.PCodeEditSpan.Content = parserSettings.CTR.PCode;
                    else Address.SetPCode(parserSettings.CTR.PCode);
                    if (Address.CityEditSpan != null)
                        Address.CityEditSpan.Content = parserSettings.CTR.City;
                    else Address.SetCity(parserSettings.CTR.City);
                    if (Address.ContactEditSpan != null)
                        Address.ContactEditSpan.Content = parserSettings.CTR.Contact;
                    else Address.SetContact(parserSettings.CTR.Contact);
                    if (Address.PhoneEditSpan != null)
                        Address.PhoneEditSpan.Content = parserSettings.CTR.Phone;
                    else Address.SetPhone(parserSettings.CTR.Phone);
                    if (Address.FaxEditSpan != null)
                        Address.FaxEditSpan.Content = parserSettings.CTR.Fax;
                    else Address.SetFax(parserSettings.CTR.Fax);
                    if (Address.EmailEditSpan != null)
                        Address.EmailEditSpan.Content = parserSettings.CTR.Email;
                    else Address.SetEmail(parserSettings.CTR.Email);

                }
            }
            else ParserGlobals.Instance.ShowNeedsLicenseDelegate("Plus-Lizenz erforderlich",
                               "Für diese Funktion benötigen Sie eine \"Plus\"-Lizenz.\nFür weitere Informationen besuchen Sie unsere Website:",
                               null, null);
        }



        /// <summary>
        /// Merges an 84 contractor into this one: the address goes through the private Merge, and
        /// DPNo is overwritten only by a non-null value. The missing bidder name warning is
        /// recorded whenever x84 is null, has no address, or has an address with an empty Name1.
        /// </summary>
        public void Merge(tgCTR x84, LoadStatistics loadStatistics)
        {
            bool isNew83 = true;
            if (x84 != null)
            {
                isNew83 = Merge(x84.Address, loadStatistics);
                if (x84.DPNo != null) DPNo = x84.DPNo;
            }
            if (isNew83)
            {
                // Recorded as a short title and a full description in loadStatistics and as a
                // message object in MessagesQuote.
                loadStatistics.AddWarning("Bietername nicht angegeben");
                string sDesc = "Bietername nicht angegeben.";
                tMessage o = new tMessage("W2160",
                            "GAEB_DA_XML.Convert", "GaebXmlData.tgCTR", "Merge(tgCTR x84)", "Warning", "Bietername nicht ausgefüllt", sDesc);
                loadStatistics.AddWarning(sDesc);
                loadStatistics.MessagesQuote.AddWarning(o);
            }
        }

        /// <summary>
        /// Returns true when the incoming address is null or lacks a Name1. An existing address is
        /// merged in place; a missing one is replaced by a copy of the incoming address; if both
        /// are missing an empty address is created, so Address is never null afterwards. Example:
        /// Address null and a non-empty x84Address.Name1 give a copied address and false.
        /// </summary>
        private bool Merge(tgAddress x84Address, LoadStatistics loadStatistics)
        {
            bool isNew = true;
            if (this.Address != null)
            {
                if (x84Address != null)
                {
                    // With an existing address but a null incoming one, isNew keeps its initial
                    // true and nothing is merged.
                    if (x84Address.Name1 != null && x84Address.Name1 != "") isNew = false; else isNew = true; 
                    this.Address.Merge(x84Address, loadStatistics);
                }
            }
            else if (x84Address != null)
            {
                if (String.IsNullOrEmpty(x84Address.Name1)) isNew = true; else isNew = false; 
                Address = new tgAddress(x84Address);
            }
            else
            {
                //Both new => Also new, but filled with empty contents
                isNew = true;
                Address = new tgAddress("");
            }
            return isNew;
        }

        /// <summary>
        /// Applies an X31 contractor. The address is copied when none exists and merged otherwise,
        /// and a non-empty AddText array replaces the current one by reference, so both records
        /// then share that array. A null x31 throws NullReferenceException.
        /// </summary>
        public void MergeX31(tgCTR x31, LoadStatistics loadStatistics)
        {
            if (x31.Address != null)
            {
                if (Address == null)
                    Address = new tgAddress(x31.Address);
                else Address.MergeX31(x31.Address, loadStatistics);
            }
            if (x31.AddText != null && x31.AddText.Count() > 0)
                AddText = x31.AddText;
        }

        /// <summary>
        /// Returns a new record holding only a copied address and DPNo; everything else stays at
        /// constructor defaults.
        /// </summary>
        public tgCTR Separate()
        {
            tgCTR separate = new  tgCTR();
            if (Address != null)
                separate.Address = new tgAddress(Address);
            separate.DPNo = this.DPNo;
            return separate;
        }
        /// <summary>
        /// The address is reduced through tgAddress.GetX31, and the AddText array reference is
        /// shared with this record rather than cloned.
        /// </summary>
        public tgCTR GetX31(bool reduced)
        {
            tgCTR x31Contractor = new tgCTR();
            if (Address != null)
                x31Contractor.Address = Address.GetX31();
            x31Contractor.addTextField = AddText;
            return x31Contractor;
        }
        /// <summary>
        /// Fills the export header with the award number and the address name, street, postal code
        /// and city; the address fields are not set when Address is null.
        /// </summary>
        public void GetExcelExportHeaderData(FenveLin.ImExport.ExcelExportHeaderDataDetailsOffer export)
        {
            export.OWNAwardNo = AwardNo;
            if (Address != null)
            {
                export.CTRAddressName1 = Address.Name1;
                export.CTRAddressStreet = Address.Street;
                export.CTRAddressPcode = Address.PCode;
                export.CTRAddressCity = Address.City;
            }
        }
    }


    [XmlTypeAttribute]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class tgRequester : IXml2Markup
    {

        /// <summary>
        /// Rendered by MarkupElements below, after the caption and an optional name row.
        /// </summary>
        private tgAddress addressField;

        /// <summary>
        /// Serialized request identifier; the markup shows only the name.
        /// </summary>
        private string requestIDNoField;

        private string requestNameField;

        private tgAddText[] addTextField;

        public tgAddress Address
        {
            get
            {
                return this.addressField;
            }
            set
            {
                this.addressField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string RequestIDNo
        {
            get
            {
                return this.requestIDNoField;
            }
            set
            {
                this.requestIDNoField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string RequestName
        {
            get
            {
                return this.requestNameField;
            }
            set
            {
                this.requestNameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("AddText")]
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

        /// <summary>
        /// Renders a two-column table with the requester caption, then a name row only for a
        /// non-empty RequestName, then the address rows. Each AddText entry follows as separate
        /// markup outside the table, so the table is always the first element returned.
        /// </summary>
        public List<MarkupElement> MarkupElements(InfoClass parentInfo)
        {
            List<MarkupElement> markupElements = new List<MarkupElement>();
            MarkupElement HeaderSender = TableElementBuilder.TwoColumnsTable();
            markupElements.Add(HeaderSender);

            MarkupElement columnheader = TableElementBuilder.Row(TableElementBuilder.Cell("Bedarfsträger-Daten:", null, "font-size:large;font-weight:bold;"), TableElementBuilder.Cell(""));
            HeaderSender.Children.Add(columnheader);

            if (RequestName != null && RequestName.Length != 0)
            {
                MarkupElement NameRow = TableElementBuilder.Row(TableElementBuilder.Cell("Name:"), TableElementBuilder.Cell(RequestName));
                HeaderSender.Children.Add(NameRow);
            }

            if (Address != null)
                HeaderSender.Children.AddRange((IEnumerable<MarkupElement>)Address.MarkupElements(parentInfo));

            if (AddText != null && AddText.Length != 0)
            {
                foreach (tgAddText tgAddText in AddText)
                    markupElements.AddRange((IEnumerable<MarkupElement>)tgAddText.MarkupElements(parentInfo));
            }

            return markupElements;

        }
    }
}
