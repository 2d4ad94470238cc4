/*
 * Models the award part of a GAEB XML document for XmlSerializer: the data phase (DP) with its
 * Specified flag, award info, owner, contractor, requesters, sites, additional texts, the bill of
 * quantities (BoQ) and WgChange. It is built either by deserialization or from a GAEB90 import
 * tree, then fills a display tree in three passes (about, body, trailer), merges in a second file
 * (DA84, DA86 quantities or orders, DA31), and derives new awards (reduced, X84, X86, X31) or
 * exports to Excel, D84 and GAEB90. Almost all real work is delegated to BoQ and AwardInfo. A
 * missing BoQ is reported into LoadStatistics instead of being thrown. SaveLotNoCTRTotalsPredQty
 * and ReSaveLotNoCTRTotalsPredQty must be called as a pair, because they move CTR into a backup
 * field and switch the static tgItem.serializePredQty flag.
 */
using ClosedXML.Excel;
using GaebXmlX31Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using FenveLin;
using FenveLin.DataObjects;
using FenveLin.ImExport;
using FenveLin.Import;
using FenveLin.LoadStatistics;

namespace GaebXmlData
{
    /// <summary>
    /// Serialized as an XML type and hidden from editor member lists; the public properties without
    /// XmlIgnore become child elements in declaration order.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute()]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class tgAward
    {
        public tgIndivAgrInfo IndivAgrInfo { get; set; }
        /// <summary>
        /// The DP value and its flag follow the XmlSerializer "Specified" pattern: DP is written
        /// only when DPSpecified is true, and every IsDA* query returns null while the flag is
        /// false.
        /// </summary>
        private tgAwardDP dpField;
        private bool dpFieldSpecified;
        #region X84/DP tag als Attribut
        /// <summary>
        /// Data phase of a second file merged into this award (set in Merge from the x84 award's
        /// DP). It is XmlIgnore, so it only affects in-memory decisions such as HasDA84 and the
        /// Excel DP label.
        /// </summary>
        private tgAwardDP dpAdditionalFile;
        private bool dpAdditionalFileSpecified;
        [XmlIgnore]
        public tgAwardDP DPAdditionalFile
        {
            get { return dpAdditionalFile; }
            // Assigning through this setter always marks the value as specified; no member of this
            // class clears the flag again.
            set 
            { 
                dpAdditionalFile = value;
                dpAdditionalFileSpecified = true;
            }
        }
        /// <summary>
        /// Read-only view of the flag; it becomes true only through the DPAdditionalFile setter or
        /// Merge(tgAward, LoadStatistics).
        /// </summary>
        [XmlIgnore]
        public bool DPAdditionalFileSpecified { get { return dpAdditionalFileSpecified; } }
        #endregion

        private tgAwardInfo awardInfoField;

        private tgOWN oWNField;

        private tgRequester[] requesterField;

        private tgCTR cTRField;
        /// <summary> used to secure CTR.
        /// <para>If GAEB-2.x is converted into DCX, CTR is superfluous.</para>
        /// <para>So CTR will not be saved.</para>
        /// <para>But we do not delete CTR at all, to be able to resave the previously laded GAEB-1.x.</para>
        /// <para>So the backup</para></summary>
        private tgCTR cTRBackup;

        private tgCnstSite[] cnstSiteField;

        private tgNotifSite[] notifSiteField;

        private tgAddText[] addTextField;

        private tgBoQ boQField;

        private tgWgChange wgChangeField;

        /// <summary>
        /// X31 quantity-determination info, not serialized with the award. Merge(x31) replaces it
        /// with the DA31 file's object, and GetX31 creates it when it is still null.
        /// </summary>
        private GaebXmlX31Data.tgQtyDetermInfo qtyDetermInfoField;

        [XmlIgnore]
        public GaebXmlX31Data.tgQtyDetermInfo QtyDetermInfo
        {
            get { return this.qtyDetermInfoField; }
            set { this.qtyDetermInfoField = value; }
        }

        /// <summary>
        /// The setter does not touch DPSpecified, so assigning DP alone is not enough for it to be
        /// written or seen by the IsDA* queries; MakeDA83 and MakeDA86 set both.
        /// </summary>
        public tgAwardDP DP
        {
            get
            {
                return this.dpField;
            }
            set
            {
                this.dpField = value;
            }
        }

        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DPSpecified
        {
            get
            {
                return this.dpFieldSpecified;
            }
            set
            {
                this.dpFieldSpecified = value;
            }
        }

        public tgAwardInfo AwardInfo
        {
            get
            {
                return this.awardInfoField;
            }
            set
            {
                this.awardInfoField = value;
            }
        }

        public tgOWN OWN
        {
            get
            {
                return this.oWNField;
            }
            set
            {
                this.oWNField = value;
            }
        }

        /// <summary>
        /// Each array entry becomes its own repeated Requester element without a wrapper element;
        /// the same holds for CnstSite, NotifSite and AddText below.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute("Requester")]
        public tgRequester[] Requester
        {
            get
            {
                return this.requesterField;
            }
            set
            {
                this.requesterField = value;
            }
        }

        public tgCTR CTR
        {
            get
            {
                return this.cTRField;
            }
            set
            {
                this.cTRField = value;
            }
        }

        [global::System.Xml.Serialization.XmlElementAttribute("CnstSite")]
        public tgCnstSite[] CnstSite
        {
            get
            {
                return this.cnstSiteField;
            }
            set
            {
                this.cnstSiteField = value;
            }
        }

        [global::System.Xml.Serialization.XmlElementAttribute("NotifSite")]
        public tgNotifSite[] NotifSite
        {
            get
            {
                return this.notifSiteField;
            }
            set
            {
                this.notifSiteField = value;
            }
        }

        [global::System.Xml.Serialization.XmlElementAttribute("AddText")]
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

        public tgBoQ BoQ
        {
            get
            {
                return this.boQField;
            }
            set
            {
                this.boQField = value;
            }
        }

        public tgWgChange WgChange
        {
            get { return wgChangeField; }
            set { wgChangeField = value; }
        }

        public tgAward()
        {
            // A new award defaults to Item83 but unspecified, so the DP is not serialized and
            // IsDA83 returns null rather than true until a phase is set explicitly.
            this.dpField = tgAwardDP.Item83;
            this.dpFieldSpecified = false;
            this.awardInfoField = null;
            this.oWNField = null;
            this.requesterField = null;
            this.cTRField = null;
            this.cnstSiteField = null;
            this.notifSiteField = null;
            this.addTextField = null;
            this.boQField = null;
            this.wgChangeField = null;
        }

        #region Import 90
        /// <summary>
        /// konvertiert Gaeb90 in XML
        /// </summary>
        /// <param name="buildInfo"></param>
        /// <param name="importData"></param>
        /// <param name="loadStatistics"></param>
        public tgAward(GAEBBuildInfo buildInfo, GAEB90RootNode importData, LoadStatistics loadStatistics) : this()
        {
            // Null or empty keeps the defaults from this(). A known code such as "84" gives Item84
            // with Specified true. Any other code, for example "90", falls to Item31 with
            // Specified false, so nothing is serialized for it.
            var dpString = importData.DP();
            if (dpString != null && dpString.Length > 0)
            {
                switch (dpString)
                {
                    case "31":
                        this.dpField = tgAwardDP.Item31;
                        this.dpFieldSpecified = true;
                        break;
                    case "81":
                        this.dpField = tgAwardDP.Item81;
                        this.dpFieldSpecified = true;
                        break;
                    case "82":
                        this.dpField = tgAwardDP.Item82;
                        this.dpFieldSpecified = true;
                        break;
                    case "83":
                        this.dpField = tgAwardDP.Item83;
                        this.dpFieldSpecified = true;
                        break;
                    case "84":
                        this.dpField = tgAwardDP.Item84;
                        this.dpFieldSpecified = true;
                        break;
                    case "85":
                        this.dpField = tgAwardDP.Item85;
                        this.dpFieldSpecified = true;
                        break;
                    case "86":
                        this.dpField = tgAwardDP.Item86;
                        this.dpFieldSpecified = true;
                        break;
                    default: // da31
                        this.dpField = tgAwardDP.Item31;
                        this.dpFieldSpecified = false;
                        break;
                }
            }

            // Award info is read from the root node itself; the child loop below reads only
            // contract-rule nodes.
            awardInfoField = new tgAwardInfo(importData);

            // Collects the contract-rule nodes at the start of the root's children only. The loop
            // stops at the first child of another type, so such nodes placed after it are not
            // turned into additional texts here.
            var additionalTextList = new List<tgAddText>();
            var je = importData.Children.GetEnumerator();
            while (je.MoveNext())
            {
                var ji = je.Current as GAEB90Node;
                if (ji.Type == TNode.VertraglRegel)
                {
                    var children = ji.Children;
                    if (children != null && children.Count > 0)
                    {
                        var children_enu = children.GetEnumerator();
                        while (children_enu.MoveNext())
                        {
                            var vreg = children_enu.Current;
                            // Each child of a contract-rule node becomes one additional text, kept
                            // in file order.
                            var addText = new tgAddText(vreg);
                            additionalTextList.Add(addText);
                            addText = null;
                        }
                    }
                    // The contract-rule node is flagged as consumed even when it has no children.
                    ji.Consumed = true;
                }
                else
                {
                    break;
                }
            }
            // After a GAEB90 import AddText is never null; it is an empty array when no leading
            // contract-rule nodes exist.
            addTextField = additionalTextList.ToArray();

            // The BoQ receives the whole root, including the contract-rule nodes flagged as
            // consumed above.
            boQField = new tgBoQ(buildInfo, importData, loadStatistics);
        }
        #endregion Import 90

        #region tree
        /// <summary>
        /// load
        /// </summary>
        /// <param name="treeNode"></param>
        /// <param name="parentInfo"></param>
        public void UpdateTreeAbout(DataClass treeNode, InfoClass parentInfo, tgGAEB gaeb)
        {
            // AWARD data node ("Vergabedaten")
            var dataClass = new DataClass(parentInfo.VatRateCenter);
            // First of the children added under treeNode, in this order: header data, owner,
            // contractor, summary, preface texts, then the BoQ's about nodes. The header name
            // depends on parentInfo.Dp, not on this award's own DP.
            dataClass.ElementType = DataElementType.HeaderInfo;
            if (parentInfo.Dp == tgAwardDP.Item86)
            {
                dataClass.Name = $"Bestelldaten";
            }
            else
            {
                dataClass.Name = $"Vergabedaten";
            }
            // A global loading mode turns the header into an editable node with a zero price for
            // the bidder's complement; otherwise it stays a read-only text header without a price.
            if (FenveLin.ParserGlobals.Instance.LoadingEditableDA86)
            {
                dataClass.Type = NodeType.OtherEditable;
                dataClass.ContainedEditType = ContainsEditableMarkupElementType.ContainsEmptyBidderComplement;
                dataClass.OwnPrice = new PositionPrice(0, false, null);
            }
            else
            {
                dataClass.Type = NodeType.Text;
                dataClass.ContainedEditType = ContainsEditableMarkupElementType.ContainsNoEditableMarkupIsHeader;
                dataClass.OwnPrice = null;
            }
            // The node is added before its markup is built; the markup is attached to the same
            // object below, so it still shows up in the tree.
            treeNode.AddChild(dataClass);

            var markup = new MarkupElement(ElementType.Root);
            dataClass.ElementType = DataElementType.HeaderInfo;
            dataClass.Markup = markup;
            // Only AwardInfo rows go into the two-column table; requester and site markup is
            // appended to the root after the table, not inside it.
            var table = TableElementBuilder.TwoColumnsTable();
            markup.Children.Add(table);
            if (this.AwardInfo != null)
            {
                table.Children.AddRange(this.AwardInfo.MarkupElements(parentInfo, this));
            }

            if (Requester != null && Requester.Length > 0)
            {
                foreach (var element in Requester)
                {
                    markup.Children.AddRange(element.MarkupElements(parentInfo));
                }
            }

            if (CnstSite != null && CnstSite.Length > 0)
            {
                foreach (var element in CnstSite)
                {
                    markup.Children.AddRange(element.MarkupElements(parentInfo));
                }
            }

            if (NotifSite != null && NotifSite.Length > 0)
            {
                foreach (var element in NotifSite)
                {
                    markup.Children.AddRange(element.MarkupElements(parentInfo));
                }
            }

            // An empty owner is created when none exists, so an owner node always appears; this
            // changes the award itself, not only the tree.
            if (OWN == null) { OWN = new tgOWN(""); }
            if (OWN != null)
            {
                if (OWN.Address != null)
                {
                    // Keeps the name read from the file before the copy-protection branch below
                    // may overwrite Name1.
                    OWN.Address.Name1FromFile = OWN.Address.Name1;
                }

                // When the copy-protection key is fixed on the AG side but not on the AN side, the
                // owner name is replaced by the key identifier, and an address is created if there
                // is none.
                if (ParserGlobals.Instance.GlobalCopyProtection.FixedAG && !ParserGlobals.Instance.GlobalCopyProtection.FixedAN)
                {
                    if (OWN.Address != null)
                    {
                        OWN.Address.Name1 = ParserGlobals.Instance.GlobalCopyProtection.CurrentKey.AGANIdentifier;
                    }
                    else
                    {
                        OWN.Address = new tgAddress(ParserGlobals.Instance.GlobalCopyProtection.CurrentKey.AGANIdentifier);
                    }
                }
                OWN.UpdateTree(treeNode, parentInfo);
            }

            // Like the owner, a missing contractor is created empty so its node is always built,
            // and it stays on this award for later calls.
            if (CTR == null) { CTR = new tgCTR(""); }
            CTR.UpdateTree(treeNode, parentInfo);

            // summary node
            var summaryNode = new DataClass(parentInfo.VatRateCenter);
            summaryNode.ContainedEditType = ContainsEditableMarkupElementType.ContainsNoEditableMarkupIsHeader;
            // The summary label follows the data phase. For example, Item84Z gives
            // "Angebotsdaten", Item86ZR gives "Auftragssumme", and Item31 gives
            // "Abrechnungssumme". Item80 to Item82, any unlisted phase and a null Dp all fall back
            // to "LV-Summe".
            var dp = parentInfo.Dp;
            if (dp != null)
            {
                switch (dp)
                {
                    case tgAwardDP.Item31:
                        summaryNode.Name = $"Abrechnungssumme";
                        break;
                    case tgAwardDP.Item81:
                    case tgAwardDP.Item82:
                    case tgAwardDP.Item80:
                        summaryNode.Name = $"LV-Summe";
                        break;
                    case tgAwardDP.Item83:
                    case tgAwardDP.Item83Z:
                    case tgAwardDP.Item84:
                    case tgAwardDP.Item84Z:
                    case tgAwardDP.Item85:
                        summaryNode.Name = $"Angebotsdaten";
                        break;
                    case tgAwardDP.Item86:
                    case tgAwardDP.Item86Z:
                    case tgAwardDP.Item86ZE:
                    case tgAwardDP.Item86ZR:
                        summaryNode.Name = $"Auftragssumme";
                        break;
                    default:
                        summaryNode.Name = $"LV-Summe";
                        break;
                }
            }
            else
            {
                summaryNode.Name = $"LV-Summe";
            }
            summaryNode.ElementType = DataElementType.HeaderInfo;
            treeNode.AddChild(summaryNode);

            var summaryMarkup = new MarkupElement(ElementType.Root);
            summaryNode.ElementType = DataElementType.HeaderInfo;
            summaryNode.Markup = summaryMarkup;
            // BoQ is tested for null here as in a later step in this method. An award without a
            // BoQ gets a summary node without totals.
            if (BoQ != null)
                summaryMarkup.Children.AddRange(BoQ.TotalsMarkupElements(parentInfo, gaeb));

            // The preface node appears only when there is at least one additional text; its name
            // is the plural form when there are two or more.
            if (AddText != null && AddText.Length > 0)
            {
                var prefaceDataNode = new DataClass(parentInfo.VatRateCenter);
                prefaceDataNode.Name = AddText.Length > 1 ? "Zusatztexte" : "Zusatztext";
                prefaceDataNode.ElementType = DataElementType.Preface;
                treeNode.AddChild(prefaceDataNode);
                // A child InfoClass with element type Preface is shared by all texts, so each text
                // builds its subtree under prefaceDataNode in preface context.
                var prefaceInfo = new InfoClass(parentInfo, null);
                prefaceInfo.ElementType = DataElementType.Preface;
                foreach (var preface in AddText)
                {
                    preface.UpdateTree(prefaceDataNode, prefaceInfo);
                }
            }

            // The BoQ's about nodes come last, after the preface node, so they appear below it in
            // the tree.
            if (BoQ != null)
                BoQ.UpdateTreeAbout(treeNode, parentInfo);

            return;
        }

        public void UpdateTreeBody(DataClass treeNode, InfoClass parentInfo, tgGAEB gaeb)
        {
            // The body pass consists only of the BoQ and does nothing when the award has none.
            BoQ?.UpdateTree(treeNode, parentInfo, gaeb);
        }
        public void UpdateTreeTrailer(DataClass treeNode, InfoClass parentInfo)
        {
            // The trailer is built only when the BoQ reports one, so the tree gets no empty
            // trailer node.
            if (BoQ != null && BoQ.HasTrailer())
            {
                BoQ.UpdateTreeTrailer(treeNode, parentInfo);
            }
        }
        #endregion

        public List<FenveLin.MarkupElement> CashDiscountMarkup(InfoClass parentInfo)
        {
            // Returns null, not an empty list, when there is no AwardInfo. The cash-discount
            // fields are rebuilt right before the markup is read from them.
            List<FenveLin.MarkupElement> retVal = null;
            if (this.AwardInfo != null)
            {
                this.AwardInfo.BuildCashDiscountFields();
                retVal = this.AwardInfo.CashDiscountMarkup(parentInfo);
            }
            return retVal;
        }

        /// <summary>
        /// Each IsDA* query is three-valued: null when DP is not specified, otherwise true or false
        /// from a comparison with the listed phases.
        /// </summary>
        public bool? IsDA80() { bool? retVal = null; if (this.DPSpecified) { if (this.DP == tgAwardDP.Item80) { retVal = true; } else { retVal = false; } } return retVal; }
        public bool? IsDA81() { bool? retVal = null; if (this.DPSpecified) { if (this.DP == tgAwardDP.Item81) { retVal = true; } else { retVal = false; } } return retVal; }
        public bool? IsDA82() { bool? retVal = null; if (this.DPSpecified) { if (this.DP == tgAwardDP.Item82) { retVal = true; } else { retVal = false; } } return retVal; }
        /// <summary>
        /// Also true for the Z variant, so a file in Item83Z counts as DA83 here; IsDA83Z singles
        /// out the variant.
        /// </summary>
        public bool? IsDA83() { bool? retVal = null; if (this.DPSpecified) { if (this.DP == tgAwardDP.Item83) { retVal = true; } else if (this.DP == tgAwardDP.Item83Z) { retVal = true; } else { retVal = false; } } return retVal; }
        public bool? IsDA83Z() { bool? retVal = null; if (this.DPSpecified) { if (this.DP == tgAwardDP.Item83Z) { retVal = true; } else { retVal = false; } } return retVal; }
        /// <summary>
        /// Also true for Item84Z, in the same way as IsDA83.
        /// </summary>
        public bool? IsDA84() { bool? retVal = null; if (this.DPSpecified) { if (this.DP == tgAwardDP.Item84) { retVal = true; } else if (this.DP == tgAwardDP.Item84Z) { retVal = true; } else { retVal = false; } } return retVal; }
        /// <summary>
        /// Unlike its neighbours, this one looks at the merged additional file's phase, not at DP;
        /// it is null until a Merge has recorded one.
        /// </summary>
        public bool? HasDA84() { bool? retVal = null; if (this.DPAdditionalFileSpecified) { if (this.DPAdditionalFile == tgAwardDP.Item84) { retVal = true; } else if (this.DPAdditionalFile == tgAwardDP.Item84Z) { retVal = true; } else { retVal = false; } } return retVal; }
        public bool? IsDA84Z() { bool? retVal = null; if (this.DPSpecified) { if (this.DP == tgAwardDP.Item84Z) { retVal = true; } else { retVal = false; } } return retVal; }
        public bool? IsDA85() { bool? retVal = null; if (this.DPSpecified) { if (this.DP == tgAwardDP.Item85) { retVal = true; } else { retVal = false; } } return retVal; }
        /// <summary>
        /// True for Item86 and all three Z variants (86Z, 86ZE, 86ZR).
        /// </summary>
        public bool? IsDA86() { bool? retVal = null; if (this.DPSpecified) { if (this.DP == tgAwardDP.Item86) { retVal = true; } else if (this.DP == tgAwardDP.Item86Z) { retVal = true; } else if (this.DP == tgAwardDP.Item86ZE) { retVal = true; } else if (this.DP == tgAwardDP.Item86ZR) { retVal = true; } else { retVal = false; } } return retVal; }
        /// <summary>
        /// True only for the Z variants of 86; plain Item86 and every other phase give false.
        /// </summary>
        public bool? IsDA86Zx() { bool? retVal = null; if (this.DPSpecified) { if (this.DP == tgAwardDP.Item86) { retVal = false; } else if (this.DP == tgAwardDP.Item86Z) { retVal = true; } else if (this.DP == tgAwardDP.Item86ZE) { retVal = true; } else if (this.DP == tgAwardDP.Item86ZR) { retVal = true; } else { retVal = false; } } return retVal; }
        public bool? IsDA86Z() { bool? retVal = null; if (this.DPSpecified) { if (this.DP == tgAwardDP.Item86Z) { retVal = true; } else { retVal = false; } } return retVal; }
        public bool? IsDA86ZE() { bool? retVal = null; if (this.DPSpecified) { if (this.DP == tgAwardDP.Item86ZE) { retVal = true; } else { retVal = false; } } return retVal; }
        public bool? IsDA86ZR() { bool? retVal = null; if (this.DPSpecified) { if (this.DP == tgAwardDP.Item86ZR) { retVal = true; } else { retVal = false; } } return retVal; }
        /// <summary>
        /// True for 80, 81, 82, 85 and every 86 variant; false for 31, 83, 83Z, 84 and 84Z.
        /// </summary>
        public bool? IsDA8_01256_() { bool? retVal = null; if (this.DPSpecified) { if (this.DP == tgAwardDP.Item80 || this.DP == tgAwardDP.Item81 || this.DP == tgAwardDP.Item82 || this.DP == tgAwardDP.Item85 || this.DP == tgAwardDP.Item86 || this.DP == tgAwardDP.Item86Z || this.DP == tgAwardDP.Item86ZE || this.DP == tgAwardDP.Item86ZR) { retVal = true; } else { retVal = false; } } return retVal; }


        /// <summary> Wenn das DP Bild sx83 ist, dann wird es auf DA83 umgesetzt.</summary>
        public void MakeDA83()
        {
            // Both branches end with DP set to Item83 and marked specified; a Z variant such as
            // Item83Z is therefore set back to Item83.
            if (this.DPSpecified)
            {
                this.DP = tgAwardDP.Item83;
            }
            else
            {
                this.DPSpecified = true;
                this.DP = tgAwardDP.Item83;
            }
        }

        /// <summary> Setzt das DP Bild auf DA86.</summary>
        public void MakeDA86()
        {
            // Writes the fields directly, so the phase becomes Item86 and is specified whatever it
            // was before.
            this.dpFieldSpecified = true;
            this.dpField = tgAwardDP.Item86;
        }

        /// <summary>Die Merge-Funktionen wurden für gemischte Dateien erstellt. </summary>
        /// <param name="x84">Hauptbild von DA84. Ist ein State in der maschine.
        /// Kann wahrscheinlich aufgelöst und entfallen.</param>
        /// <param name="loadStatistics">statistik und meldungenübergreifend</param>
        public void Merge(tgAward x84, LoadStatistics loadStatistics)
        {
            // The x84 phase is recorded as the additional-file phase, and this award's own DP is
            // left unchanged. An unspecified x84 DP leaves any earlier additional-file phase in
            // place.
            if (x84.DPSpecified)
            {
                this.dpAdditionalFile = x84.DP;
                this.dpAdditionalFileSpecified = true;
            }
            // Award info is merged only when both sides have it; when this award has none, x84's
            // info is dropped instead of adopted.
            if (this.awardInfoField != null && x84.awardInfoField != null)
            {
                awardInfoField.Merge(x84.awardInfoField, loadStatistics);
            }

            // A missing contractor here is replaced by x84's own CTR instance rather than a copy,
            // so both awards then refer to the same object.
            if (x84.CTR != null)
            {
                if (CTR != null)
                {
                    CTR.Merge(x84.CTR, loadStatistics);
                }
                else
                {
                    CTR = x84.CTR;
                }
            }

            // A missing BoQ on either side is a fatal load error. The generic "Ladefehler" entry
            // is added only when no fatal error exists yet, so repeated failures do not repeat it;
            // the specific text and message E1149 are always added.
            if (this.BoQ != null && x84.BoQ != null)
            {
                this.BoQ.Merge(x84.BoQ, loadStatistics);
            }
            else
            {
                if (!loadStatistics.HasFatalErrors())
                {
                    loadStatistics.AddFatalError("Ladefehler", null);
                }

                var text = "Fehler: Ausschreibung ohne Leistungsverzeichnis (boQField ist null).";
                loadStatistics.AddFatalError(text, null);

                var messageDatum = new tMessage("E1149", "GAEB_DA_XML.Convert", typeof(tgAward).Namespace + "." + nameof(tgAward), "Merge()", "Error", "Ladefehler", text, null);
                loadStatistics.MessagesQuote.AddError(messageDatum);
            }

            // WgChange is merged only when both sides have one; a missing local WgChange is not
            // filled from x84.
            if (wgChangeField != null && x84.wgChangeField != null)
            {
                wgChangeField.Merge(x84.wgChangeField, loadStatistics);
            }

        }

        /// <summary>
        /// </summary>
        /// <param name="x86">hier ist ein DA86 gemeint, welches dieser Bodyteil enhält. Es handelt sich hier um ein realloaded DA86, oder wie teils genannt, X86Bill
        /// oder auch, das per Copy and Paste der Body reveived und dann programatisch in den Body CopaAndReceived gesetzt wird.</param>
        /// <param name="loadStatistics"></param>
        public void MergeQuantities(tgAward x86, LoadStatistics loadStatistics)
        {
            // Quantities are carried over at BoQ level only. Header data, CTR and DP of x86 are
            // not touched, and a missing BoQ follows the same error pattern as Merge with message
            // E1150.
            if (this.BoQ != null && x86.BoQ != null)
            {
                this.BoQ.MergeQuantities(x86.BoQ, loadStatistics);
            }
            else
            {
                if (!loadStatistics.HasFatalErrors())
                {
                    loadStatistics.AddFatalError("Ladefehler", null);
                }

                var text = "Fehler: Ausschreibung ohne Leistungsverzeichnis (boQField ist null).";
                loadStatistics.AddFatalError(text, null);

                var messageDatum = new tMessage("E1150", "GAEB_DA_XML.Convert", typeof(tgAward).Namespace + "." + nameof(tgAward), "MergeQuantities()", "Error", "Ladefehler", text, null);
                loadStatistics.MessagesQuote.AddError(messageDatum);
            }
        }

        public void MergeOrders(tgAward x86, LoadStatistics loadStatistics)
        {
            // Same pattern as MergeQuantities but merges orders through BoQ.MergeOrders; its error
            // message uses the same code and method name as MergeQuantities.
            if (this.BoQ != null && x86.BoQ != null)
            {
                this.BoQ.MergeOrders(x86.BoQ, loadStatistics);
            }
            else
            {
                if (!loadStatistics.HasFatalErrors())
                {
                    loadStatistics.AddFatalError("Ladefehler", null);
                }

                var text = "Fehler: Ausschreibung ohne Leistungsverzeichnis (boQField ist null).";
                loadStatistics.AddFatalError(text, null);

                var messageDatum = new tMessage("E1150", "GAEB_DA_XML.Convert", typeof(tgAward).Namespace + "." + nameof(tgAward), "MergeQuantities()", "Error", "Ladefehler", text, null);
                loadStatistics.MessagesQuote.AddError(messageDatum);
            }
        }

        /// <summary>Builds a reduced copy, Z variants of DA83 and DA86 are set back to their base data phase.</summary>
        public tgAward GetReducedXML(LoadStatistics loadStatistics, InfoClass parentInfo)
        {
            // The Z variants collapse to their base phase: Item86Z, Item86ZE and Item86ZR become
            // Item86, and Item83Z becomes Item83. An unspecified DP turns into a specified Item83,
            // so the copy always carries a phase.
            var ret = new tgAward();
            if (this.dpFieldSpecified)
            {
                ret.DP = this.DP;
                ret.DPSpecified = true;
                if (ret.DP == tgAwardDP.Item86Z || ret.DP == tgAwardDP.Item86ZE || ret.DP == tgAwardDP.Item86ZR)
                { ret.DP = tgAwardDP.Item86; }
                if (ret.DP == tgAwardDP.Item83Z)
                { ret.DP = tgAwardDP.Item83; }
            }
            else
            {
                ret.dpField = tgAwardDP.Item83;
                ret.dpFieldSpecified = true;
            }
            // Each part is reduced through its own GetReducedXML. Requester, CnstSite, NotifSite,
            // WgChange, IndivAgrInfo and QtyDetermInfo are not copied and stay null in the result.
            if (awardInfoField != null)
            {
                ret.awardInfoField = awardInfoField.GetReducedXML(loadStatistics);
            }
            if (oWNField != null)
            {
                ret.oWNField = oWNField.GetReducedXML(loadStatistics);
            }
            if (this.cTRField != null)
            {
                ret.cTRField = cTRField.GetReducedXML(loadStatistics);
            }
            // An empty AddText array leaves the copy's AddText null instead of an empty array.
            if (addTextField != null && addTextField.Count() > 0)
            {
                var list = new List<tgAddText>();
                foreach (var rem in addTextField)
                {
                    list.Add(rem.GetReducedXML(loadStatistics));
                }
                ret.addTextField = list.ToArray();
            }
            if (boQField != null)
            {
                ret.boQField = boQField.GetReducedXML(loadStatistics, parentInfo);
            }
            return ret;
        }

        /// <summary>Separates the DA84 part into a new award.</summary>
        public tgAward SeparateX84(bool reduced, LoadStatistics loadStatistics)
        {
            // The result is always a specified Item84, whatever this award's phase is. Owner and
            // additional texts are not carried over.
            var x84 = new tgAward();
            x84.dpField = tgAwardDP.Item84;
            x84.dpFieldSpecified = true;
            if (this.AwardInfo != null)
            {
                x84.AwardInfo = this.AwardInfo.SeparateX84(reduced);
            }
            if (this.CTR != null)
            {
                // The reduced form reduces the contractor; the full form takes it through
                // tgCTR.Separate.
                if (reduced)
                {
                    x84.CTR = this.CTR.GetReducedXML(loadStatistics);
                }
                else
                {
                    x84.CTR = this.CTR.Separate();
                }
            }
            if (this.BoQ != null)
            {
                x84.boQField = this.BoQ.Separate(reduced, loadStatistics);
            }
            // WgChange is copied only for the full, unreduced separation; the reduced result has
            // none.
            if (this.WgChange != null)
            {
                if (reduced == false) 
                    x84.wgChangeField = new tgWgChange(this.WgChange, loadStatistics);
            }
            return x84;
        }

        /// <summary>The t-GAEB hierarchy of loading a DA86 or X86.</summary>
        /// <param name="loadStatistics"></param>
        public tgAward GetX86Bill(LoadStatistics loadStatistics)
        {
            // The result is a specified Item86. Owner and contractor go through their GetX31(true)
            // conversion, AwardInfo and BoQ through their GetX86Bill forms, and additional texts
            // are not carried over.
            var ret = new tgAward();
            ret.MakeDA86();
            if (this.awardInfoField != null)
            {
                ret.awardInfoField = this.awardInfoField.GetX86Bill();
            }
            if (this.OWN != null)
            {
                ret.OWN = this.OWN.GetX31(true);
            }
            if (this.CTR != null)
            {
                ret.CTR = this.CTR.GetX31(true);
            }
            if (this.boQField != null)
            {
                ret.boQField = this.boQField.GetX86Bill();
            }
            if (this.wgChangeField != null)
            {
                ret.wgChangeField = new tgWgChange(this.wgChangeField, loadStatistics);
            }
            return ret;
        }
        public tgAward GetX86(LoadStatistics loadStatistics)
        {
            // Unlike GetX86Bill, OWN, CTR, AddText and BoQ are the same instances as in this
            // award, so changes made through the result also show up here. Only AwardInfo and
            // WgChange are newly built.
            var ret = new tgAward();
            ret.MakeDA86();
            if (this.AwardInfo != null)
            {
                ret.AwardInfo = this.AwardInfo.GetX86();
            }
            if (this.OWN != null)
            {
                ret.OWN = this.OWN;
            }
            if (this.CTR != null)
            {
                ret.CTR = this.CTR;
            }
            if (this.AddText != null)
            {
                ret.AddText = this.AddText;
            }
            if (this.BoQ != null)
            {
                ret.BoQ = this.BoQ;
            }
            if (this.wgChangeField != null)
            {
                ret.wgChangeField = new tgWgChange(this.wgChangeField, loadStatistics);
            }
            return ret;
        }

        /// <summary> Makes a DA31 from the recievied data in x83/x84.</summary>
        /// <param name="reduced">If this DA31 is going to be reduced to a DA83, reduced is true.</param>
        /// <param name="warning">If the CTR is not implemented, this warning is set.</param>
        public GaebXmlX31Data.tgQtyDetermination GetX31(bool reduced, ref string warning)
        {
            // The data phase of the result is the string "31", as in the X31 schema type.
            var retDA31 = new GaebXmlX31Data.tgQtyDetermination();
            retDA31.DP = "31";
            // The QtyDetermInfo object is created on this award when missing and shared with the
            // result, so the contract data written below changes both.
            if (this.QtyDetermInfo == null) { this.QtyDetermInfo = new GaebXmlX31Data.tgQtyDetermInfo(); }
            retDA31.QtyDetermInfo = this.QtyDetermInfo;
            if (this.AwardInfo != null)
            {
                // QtyDetermInfo is set by Merge with a DA31, or created empty above otherwise.
                this.QtyDetermInfo.ContrNo = this.AwardInfo.ContrNo;
                // The contract date is copied only when it is specified; otherwise any date
                // already present from an earlier Merge with a DA31 is kept.
                if (this.AwardInfo.ContrDateSpecified)
                {
                    this.QtyDetermInfo.ContrDate = AwardInfo.ContrDateAsDateTime;
                    this.QtyDetermInfo.ContrDateSpecified = AwardInfo.ContrDateSpecified;
                }
            }
            // The method description is always overwritten, including on info taken from a merged
            // DA31.
            this.QtyDetermInfo.MethodDescription = GaebXmlX31Data.tgQtyDetermInfoMethodDescription.REB230032009;
            if (this.OWN != null)
            {
                retDA31.OWN = this.OWN.GetX31(reduced);
            }
            if (this.CTR != null)
            {
                retDA31.CTR = this.CTR.GetX31(reduced);
            }
            if (this.boQField != null)
            {
                // An empty X31 BoQ is created and filled by the BoQ's own GetX31, which may set
                // the warning; without a BoQ the result has no BoQ and the warning is left as it
                // was.
                retDA31.BoQ = new GaebXmlX31Data.tgBoQQD();
                this.boQField.GetX31(retDA31.BoQ, ref warning);
            }
            return retDA31;
        }

        public void CleanBeforeSave()
        {
            if (this.AwardInfo != null)
            {
                this.AwardInfo.CleanBeforeSave();
            }
        }

        public void GetExcelExport(ExportOrder toExport, LoadStatistics loadStatistics, ExcelExportData export)
        {
            // Additional texts are exported only when DetailsToExport has the Vorbemerkungen flag
            // set, which is tested with a bitwise AND.
            if (this.AddText != null && this.AddText.Length > 0)
            {
                if ((toExport.DetailsToExport & (ExportType.Vorbemerkungen)) == (ExportType.Vorbemerkungen))
                {
                    foreach (var rem in this.AddText)
                    {
                        rem.GetExcelExport(toExport, loadStatistics, export);
                    }
                }
            }
            if (this.BoQ != null)
            {
                // The merged additional file's phase takes precedence over DP as the label passed
                // to the BoQ export.
                var dp = StringHelper.AsLongString(this.DP);
                if (this.dpAdditionalFileSpecified)
                {
                    dp = StringHelper.AsLongString(this.dpAdditionalFile);
                }
                this.BoQ.GetExcelExport(toExport, loadStatistics, export, dp);
            }
            else
            {
                // Without a BoQ nothing is exported beyond the texts above, and only a fatal error
                // is recorded; no tMessage is added here.
                var text = string.Format("Die Ausschreibung hat keinen LV Hauptteil", new object[] { });
                loadStatistics.AddFatalError(text, null);
            }
        }
        public ExcelExportHeaderData GetExcelExportHeaderData()
        {
            // The DP labels are filled first, then award info; the owner goes into both the award
            // and offer details, and the contractor only into the offer details.
            var export = new ExcelExportHeaderData();
            this.GetExcelExportHeaderData(export);
            if (this.AwardInfo != null)
            {
                this.AwardInfo.GetExcelExportHeaderData(export);
            }
            if (this.OWN != null)
            {
                this.OWN.GetExcelExportHeaderData(export.HeaderDataDetailsAward);
                this.OWN.GetExcelExportHeaderData(export.HeaderDataDetailsOffer);
            }
            if (this.CTR != null)
            {
                this.CTR.GetExcelExportHeaderData(export.HeaderDataDetailsOffer);
            }
            if (this.BoQ != null)
            {
                this.BoQ.GetExcelExportHeaderData(export);
            }
            return export;
        }
        public void GetExcelExportHeaderData(ExcelExportHeaderData export)
        {
            // Reads the enum field for each phase by its member name through reflection. The offer
            // label uses dpAdditionalFile whether or not it is specified.
            var typeOfDP = this.DP.GetType();
            export.HeaderDataDetailsAward.AwardDp = StringHelper.GetXMLString(typeOfDP.GetMember(this.DP.ToString()));
            export.HeaderDataDetailsOffer.AwardDp = StringHelper.GetXMLString(typeOfDP.GetMember(this.dpAdditionalFile.ToString()));
        }

        public void GetD84Export(GAEB90ExportRootNode parent, LoadStatistics loadStatistics)
        {
            // Any exception from the BoQ export or the field formatting is caught and recorded as
            // fatal error E1152, so the caller gets no exception.
            try
            {
                if (this.boQField != null)
                {
                    this.boQField.GetD84Export(parent, loadStatistics);
                    if (this.awardInfoField != null)
                    {
                        // Looks for an EndeLV node only among the parent's direct children after
                        // the BoQ export; if none is found, the discount and VAT fields are not
                        // set.
                        var remNode = parent.Children.Find(node => node.Type == TNode.EndeLV) as GAEB90ExportEndeLVNode;
                        if (remNode != null)
                        {
                            // Defaults are blanks of the field width: two spaces for days, four
                            // for percent, used when there is no cash discount entry or the first
                            // entry lacks a percent or a day count.
                            var days = "  ";
                            var percent = "    ";
                            if (awardInfoField.CashDiscount != null && awardInfoField.CashDiscount.Length > 0)
                            {
                                // Only the first cash discount entry is used. For 14 days and 2.5
                                // percent: days gives "14", and 2.5*100 = 250 gives "0250". D2 and
                                // D4 set only a minimum width, so 120 days becomes "120".
                                var ableistung = awardInfoField.CashDiscount[0];
                                if (ableistung.DiscountPcntSpecified && ableistung.CashDiscDays != null)
                                {
                                    if (ableistung.CashDiscDays.GetDays().HasValue)
                                    {
                                        var valderable = (int)ableistung.CashDiscDays.GetDays().Value;
                                        days = string.Format("{0:D2}", valderable);
                                        var valder = (int)(ableistung.DiscountPcnt * 100);
                                        percent = string.Format("{0:D4}", valder);
                                    }
                                }
                            }

                            remNode.CashDiscountDays = days;
                            remNode.CashDiscountPercent = percent;
                            // mehrwertsteuerzyklus
                            var gegbeniszu_seinSchmer2 = (int)(parent.ExportHelper.Vat * 100);
                            var gegbeniszu_seinSchmer5 = string.Format("{0:D4}", gegbeniszu_seinSchmer2);
                            remNode.Vat = gegbeniszu_seinSchmer5;
                        }
                    }
                }
                else
                {
                    var text = "Die Ausschreibung hat keinen LV Hauptteil";
                    loadStatistics.AddFatalError(text, null);

                    var messageDatum = new tMessage("E1151", "GAEB_DA_XML.Convert", typeof(tgAward).Namespace + "." + nameof(tgAward), "GetD84Export()", "Error", "Die Ausschreibung hat keinen LV Hauptteil", text, null);
                    loadStatistics.MessagesQuote.AddError(messageDatum);
                }
            }
            catch (Exception exc)
            {
                var text = "Fehler beim Speichern des Leistungsverzeichnisses" + StringHelper.Message(exc, 3);
                loadStatistics.AddFatalError(text, null);
                var messageDatum = new tMessage("E1152", "GAEB_DA_XML.Convert", typeof(tgAward).Namespace + "." + nameof(tgAward), "GetD84Export()", "Error", "Exception", text, null);
                loadStatistics.MessagesQuote.AddError(messageDatum);
            }
        }

        public ILineImporter GetObjectByOZ(string oz, string los)
        {
            ILineImporter retVal = null;
            // Returns null for a null or empty oz or when there is no BoQ; los is passed through
            // unchecked.
            if (!string.IsNullOrEmpty(oz) && this.BoQ != null)
            {
                retVal = this.BoQ.GetObjectByOZ(oz, los);
            }
            return retVal;
        }

        public List<ILineImporter> GetRemarks()
        {
            List<ILineImporter> remarks = null;
            if (this.BoQ != null )
            {
                remarks = this.BoQ.GetRemarks();
            }
            return remarks;
        }

        /// <summary>ONLY for X86. Called when GAEB XML is loaded from a X86 file and a corresponding X83 file should be merged.</summary>
        /// <param name="los">Nur für X86</param>
        /// <returns></returns>
        public ILineImporter GetObjectByOZ(string los)
        {
            ILineImporter retVal = null;
            // Needs a non-empty los and a BoQ; otherwise returns null.
            if (los != null && los.Length > 0 )
            {
                if (this.boQField != null)
                {
                    retVal = this.boQField.GetObjectByOZ(los);
                }
            }
            return retVal;
        }

        public ILineImporter GetObjectByBidderComplementID(FenveLin.Import.DA90ImportLine line)
        {
            ILineImporter retVal = null;
            // Returns null when the line has no substitute ID or the award has no BoQ; the lookup
            // itself is done by the BoQ.
            var substID = line.OzSubstituteID;
            if (substID != null && substID.Length > 0)
            {
                if (this.boQField != null)
                {
                    retVal = this.BoQ.GetObjectByBidderComplementID(line);
                }
            }
            return retVal;
        }
        /// <summary>
        /// </summary>
        /// <param name="line">OzSubstituteID: Kennzeichen erstattet.
        /// Normalisierter OZ-Anteil, der diese Kurztextzeile repräsentiert (Einfügeebene bei fehlender Mengen-OZ falls
        /// EZ+GP vorhanden sind; bei fehlender Mengen-OZ ohne Preisangaben falls ein voller OZ den Eingabezeilen
        /// zugeordnet werden kann)</param>
        /// <returns></returns>
        public ILineImporter GetObjectByPerfDescID(FenveLin.Import.DA90ImportLine line)
        {
            ILineImporter retVal = null;
            // Same guard as GetObjectByBidderComplementID: a non-empty substitute ID and a BoQ,
            // otherwise null.
            if (!string.IsNullOrEmpty(line.OzSubstituteID) && (this.BoQ != null))
            {
                retVal = this.BoQ.GetObjectByPerfDescID(line);
            }
            return retVal;
        }

        public int BuildOZ(LoadStatistics loadStatistics, string ozPart, string normalizedOzPart)
        {
            // Returns 0 when there is no BoQ; otherwise the BoQ's result.
            var retVal = 0;
            if (this.BoQ != null)
            {
                retVal = this.BoQ.BuildOZ(loadStatistics, ozPart, normalizedOzPart);
            }
            return retVal;
        }

        public tgGAEB.SameStructureReturn SameStructure(tgAward cmp)
        {
            // Stays unknown unless both awards have a BoQ; only the BoQ structures are compared,
            // not header data or DP.
            var ret = tgGAEB.SameStructureReturn.unknown;
            if (this != null && cmp != null)
            {
                if (this.BoQ != null && cmp.BoQ != null)
                {
                    ret = this.BoQ.SameStructure(cmp.BoQ);
                }
            }
            return ret;
        }
        /// <summary>Dies für Testzwecke, nicht perf.
        /// Analog zur tgGAEB Variante.</summary>
        /// <param name="cmp"></param>
        /// <returns></returns>
        public tgGAEB.SameStructureReturn SameStructure(GaebXmlX31Data.tgQtyDetermination cmp)
        {
            // Compares this award's BoQ with the BoQ of a DA31 quantity determination; unknown
            // when either one is missing.
            var ret = tgGAEB.SameStructureReturn.unknown;
            if (this != null && cmp != null)
            {
                if (this.BoQ != null && cmp.BoQ != null)
                {
                    ret = this.BoQ.SameStructure(cmp.BoQ);
                }
            }
            return ret;
        }

        /// <summary>Die Merge-Funktionen wurden für gemischte Dateien erstellt. </summary>
        /// <param name="x31">DA31 for future GAEB_Change functionality</param>
        /// <param name="parentInfo">statistik und meldungenübergreifend</param>
        public void Merge(GaebXmlX31Data.tgQtyDetermination x31, InfoClass parentInfo)
        {
            // The contractor is merged through MergeX31, or the DA31's instance is adopted when
            // this award has none.
            if (x31.CTR != null)
            {
                if (this.CTR != null)
                {
                    this.CTR.MergeX31(x31.CTR, parentInfo.LoadStats);
                }
                else
                {
                    this.CTR = x31.CTR;
                }
            }

            tgOWN.MergeX31(this.OWN, x31.OWN, parentInfo.LoadStats);
            // Replaces QtyDetermInfo with the DA31's object, including with null; GetX31 later
            // reads and extends this same object.
            this.QtyDetermInfo = x31.QtyDetermInfo;
            // AwardInfo is created when missing so the DA31 contract data has somewhere to go. The
            // contract number is copied even when it is null; the date is copied only when
            // specified.
            if (this.AwardInfo == null)
            {
                AwardInfo = new tgAwardInfo();
            }
            if (x31.QtyDetermInfo != null)
            {
                this.AwardInfo.ContrNo = x31.QtyDetermInfo.ContrNo;
                if (x31.QtyDetermInfo.ContrDateSpecified)
                {
                    this.AwardInfo.ContrDateAsDateTime = x31.QtyDetermInfo.ContrDate;
                    this.AwardInfo.ContrDateSpecified = x31.QtyDetermInfo.ContrDateSpecified;
                }
                // Records the data exchange phase "31" in the load statistics, but only when the
                // DA31 carries QtyDetermInfo.
                parentInfo.LoadStats.GaebData.FileInformationQuote.DataExchangePhase = "31";
            }

            // A missing BoQ on either side is a fatal error reported with message E1153, with the
            // same one-time "Ladefehler" entry as in the other Merge.
            if (this.BoQ != null && x31.BoQ != null)
            {
                this.BoQ.Merge(x31.BoQ, parentInfo);
            }
            else
            {
                if (!parentInfo.LoadStats.HasFatalErrors())
                {
                    parentInfo.LoadStats.AddFatalError("Ladefehler", null);
                }

                var text = "Fehler: Ausschreibung ohne Leistungsverzeichnis (boQField ist null).";
                parentInfo.LoadStats.AddFatalError(text, null);

                var messageDatum = new tMessage("E1153", "GAEB_DA_XML.Convert", typeof(tgAward).Namespace + "." + nameof(tgAward), "Merge()", "Error", "Ausschreibung ohne Leistungsverzeichnis", text, null);
                parentInfo.LoadStats.MessagesQuote.AddError(messageDatum);
            }
        }

        /// <summary>
        /// returns true if all quantitys are not zero.</summary>
        /// <returns></returns>
        public bool ContainsQuantities()
        {
            // False when there is no BoQ; otherwise the BoQ decides.
            var retVal = false;
            if (this.BoQ != null)
            {
                retVal = BoQ.ContainsQuantities();
            }
            return retVal;
        }

        /// <summary> Note: this function was written for future generated functions. It i not widely tested.</summary>
        /// <param name="loadStatistics"></param>
        /// <returns></returns>
        public int ZeroQty(LoadStatistics loadStatistics)
        {
            // Returns 0 when there is no BoQ.
            int retVal = 0;
            if (this.BoQ != null)
            {
                retVal = BoQ.ZeroQty(loadStatistics);
            }
            return retVal;
        }

        /// <summary> Note: this function was written for future generated functions. It i not widely tested.</summary>
        /// <param name="loadStatistics"></param>
        /// <returns></returns>
        public int ZeroPrices(LoadStatistics loadStatistics)
        {
            // Award-level prices are zeroed too, but only the BoQ's count is returned, so the
            // result is 0 without a BoQ even if AwardInfo was changed.
            int retVal = 0;
            if (this.AwardInfo != null)
            {
                AwardInfo.ZeroPrices(loadStatistics);
            }
            if (this.BoQ != null)
            {
                retVal = BoQ.ZeroPrices(loadStatistics);
            }
            return retVal;
        }

        /// <summary> Note: this function was written for future generated functions. It i not widely tested.</summary>
        /// <returns></returns>
        public int BackupQty()
        {
            // Returns 0 when there is no BoQ.
            int retVal = 0;
            if (this.BoQ != null)
            {
                retVal = BoQ.BackupQty();
            }
            return retVal;
        }

        public void GetGAEB90Export(GAEB90ExportRootNode parent, LoadStatistics loadStatistics)
        {
            // Exceptions are caught and recorded as fatal error E1155. Unlike the other exports,
            // messages here go to MessagesAward instead of MessagesQuote.
            try
            {
                if (this.awardInfoField != null)
                {
                    // Award dates go into the BeginnLV node before the BoQ export runs. Each date
                    // is written only when it is specified, with a two-digit year; the colon in
                    // "HH:mm" is the culture's time separator.
                    var remNode = parent.Children.Find(node => node.Type == TNode.BeginnLV) as GAEB90ExportBeginnLVNode;
                    if (remNode != null)
                    {
                        if (this.awardInfoField.OpenDateSpecified)
                        {
                            var string_datum = this.awardInfoField.OpenDateAsDateTime.ToString("dd.MM.yy");
                            remNode.Datang = string_datum;
                        }
                        if (this.awardInfoField.OpenTimeSpecified)
                        {
                            var string_datum = this.awardInfoField.OpenTimeAsDateTime.ToString("HH:mm");
                            remNode.Datuhr = string_datum;
                        }
                        if (this.awardInfoField.EvalEndSpecified)
                        {
                            var string_datum = this.awardInfoField.EvalEndAsDateTime.ToString("dd.MM.yy");
                            remNode.Datzus = string_datum;
                        }
                    }
                }

                // A missing BoQ is reported as fatal error E1154 after the date fields have
                // already been written.
                if (this.boQField != null)
                {
                    this.boQField.GetGAEB90Export(parent, loadStatistics, parent.ExportHelper);
                }
                else
                {
                    var text = "Die Ausschreibung hat keinen LV Hauptteil.";
                    loadStatistics.AddFatalError(text, null);

                    var messageDatum = new tMessage("E1154", "GAEB_DA_XML.Convert", typeof(tgAward).Namespace + "." + nameof(tgAward), "GetGAEB90Export()", "Error", "Ausschreibung hat keinen LV Hauptteil", text, null);
                    loadStatistics.MessagesAward.AddError(messageDatum);
                }
            }
            catch (Exception exc)
            {
                var text = "Fehler beim Konvertieren des Leistungsverzeichnisses" + StringHelper.Message(exc, 3);
                loadStatistics.AddFatalError(text, null);

                var messageDatum = new tMessage("E1155", "GAEB_DA_XML.Convert", typeof(tgAward).Namespace + "." + nameof(tgAward), "GetGAEB90Export()", "Error", "Exception", text, null);
                loadStatistics.MessagesAward.AddError(messageDatum);
            }
        }
        #region Backup CTR and Betrags
        /// <summary>
        /// Backup CTR and Betrags before generate DA83 or DCX file
        /// </summary>
        public void SaveLotNoCTRTotalsPredQty()
        {
            // CTR is moved into cTRBackup and cleared, so it is not serialized in the next save. A
            // second call without ReSave finds CTR null and keeps the first backup.
            if (this.CTR != null)
            {
                this.cTRBackup = this.CTR;
                this.CTR = null;
            }
            if (this.BoQ != null)
            {
                this.BoQ.SaveLotNoTotals();
            }
            // A static flag, so it turns off serialization of predicted quantities for every
            // tgItem in the process, not only this award's, until ReSaveLotNoCTRTotalsPredQty sets
            // it back.
            tgItem.serializePredQty = false;
        }
        /// <summary>
        /// reSave CTR and quantities after translated into D83 
        /// </summary>
        public void ReSaveLotNoCTRTotalsPredQty()
        {
            // Restores CTR only when a backup exists, leaving an existing CTR alone otherwise. The
            // static flag is set back to true in either case, even without an earlier Save call.
            if (this.cTRBackup != null)
            {
                this.CTR = this.cTRBackup;
                this.cTRBackup = null;
            }
            if (this.BoQ != null)
            {
                this.BoQ.ReSaveLotNoTotals();
            }
            tgItem.serializePredQty = true;
        }
        #endregion

        #region AddLotLevel
        public FenveLin.LoadStatistics.LoadStatistics AddLotLevel(string lotNo)
        {
            // Returns null, not an empty statistics object, when there is no BoQ.
            if (this.BoQ != null)
            {
                return BoQ.AddLotLevel(lotNo);
            }
            return null;
        }
        public string GetOzOfFirstLot()
        {
            // Returns null when there is no BoQ.
            if (this.BoQ != null)
            {
                return BoQ.GetOzOfFirstLot();
            }
            return null;
        }
        #endregion

        /// <summary>When doing smart calculation, it is a good idea to zero all items before.</summary>
        public void MarkItemsAsUntouched()
        {
            // Does nothing without a BoQ; the marks are kept by the BoQ's items.
            if (this.BoQ != null)
            {
                this.BoQ.MarkItemsAsUntouched();
            }
        }
        public void MarkItemsAsNotAppl()
        {
            // Does nothing without a BoQ.
            if (this.BoQ != null)
            {
                this.BoQ.MarkItemsAsNotAppl();
            }
        }
        /// <summary>After marking the a and m items ist is a good idea to raise a warning about 
        /// any untouched item.</summary>
        public void UntouchedItemsWarning(LoadStatistics loadStatistics)
        {
            // Reports through the given load statistics and does nothing without a BoQ.
            if (this.BoQ != null)
            {
                this.BoQ.UntouchedItemsWarning(loadStatistics);
            }
        }
    }
}
