/*
 * Turns one quantity split of a GAEB item into a three-cell table row holding a name, the quantity
 * with three decimals and a unit. The name is built from the split's catalogue assignments, each
 * labelled with the reference that parentInfo.CatalogIds maps its catalogue ID to. QtySplitRow
 * picks the linked variant whenever parentInfo knows any BIM catalogue IDs. That variant turns the
 * name into a navigation element aimed at a code that both a BIM catalogue and ParserGlobals'
 * link-file set contain. BimLinksAsString separately gathers the BIM codes as one tab-separated
 * string. tgCtlgAssign is the catalogue ID/code pair read from the XML.
 */
using System;
using System.Linq;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.ComponentModel;
using FenveLin;
using FenveLin.DataObjects;
using FenveLin.LoadStatistics;

namespace GaebXmlData
{
    #region Type tgQtySplit
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgQtySplit
    {
        #region Fields
            /// <summary>
            /// Quantity value; it is read from either a Qty or a QtyPcnt element, and
            /// itemElementNameField records which one.
            /// </summary>
            private decimal itemField;
            private ItemChoiceType1 itemElementNameField;
            private tgCtlgAssign[] ctlgAssignField;
        #endregion

        #region Methods
            /// <summary>
            /// Any entry in BimCatalogIds selects the linked variant, even if no code of this split
            /// ends up linked. In that case the row still shows a plain span name.
            /// </summary>
            public MarkupElement QtySplitRow(string sQttyUnit, InfoClass parentInfo)
            {
                if (parentInfo.BimCatalogIds.Any())
                {
                    return QtySplitRowWithLink(sQttyUnit, parentInfo);
                }
                else
                {
                    return QtySplitRowWoLink(sQttyUnit, parentInfo);
                }
            }

            public string GetAllBimLinks(InfoClass parentInfo)
            {
                return BimLinksAsString(parentInfo);
            }

            /// <summary>
            /// Joins, with tab characters, the CtlgCode of every assignment whose CtlgID is a BIM
            /// catalogue, in array order. For example, assignments A (BIM), B (not BIM) and C (BIM)
            /// give "A\tC". No assignments or no matches give "".
            /// </summary>
            public string BimLinksAsString(InfoClass parentInfo)
            {
                string codesString = "";
                bool first = true;

                // Iterate through all CtlgAssign instances
                if (CtlgAssign != null)
                {
                    foreach (var ctlgAssign in CtlgAssign)
                    {
                        // Check if CtlgCode should be a BIM link
                        if (!string.IsNullOrEmpty(ctlgAssign.CtlgID) && parentInfo.BimCatalogIds.Contains(ctlgAssign.CtlgID))
                        {

                            bool isBimLinkForObject  = true;
                            // An empty link-file set accepts every BIM code. A non-empty set keeps
                            // only the codes it contains.
                            if (ParserGlobals.Instance.BimLinksFromLinkFile.Count > 0)
                            {
                                isBimLinkForObject = ParserGlobals.Instance.BimLinksFromLinkFile.Contains(ctlgAssign.CtlgCode);
                            }
                            if (isBimLinkForObject ) 
                            { 
                                // Append CtlgCode to the string
                                if (first)
                                {
                                    codesString = ctlgAssign.CtlgCode;
                                    first = false;
                                }
                                else
                                {
                                    codesString += "\t" + ctlgAssign.CtlgCode;
                                }
                            }
                        }
                    }
                }

                return codesString;
            }

        /// <summary>
        /// Builds the name exactly as QtySplitRowWoLink does. A code becomes the link target only
        /// when its catalogue is a BIM catalogue and the link-file set contains it, so an empty
        /// link-file set gives no link here. If several codes qualify, the last one wins.
        /// </summary>
        public MarkupElement QtySplitRowWithLink(string sQttyUnit, InfoClass parentInfo)
            {
                string sPosName = "";
                string linkElementId = null;
                if (CtlgAssign != null)
                {
                    foreach (var item in CtlgAssign)
                    {
                        string ctlgName = string.Empty;
                        // The separator is skipped while the name so far is blank. Because of
                        // that, a first entry that adds only a space does not produce a leading "
                        // / ".
                        string linefeed = string.IsNullOrWhiteSpace(sPosName) ? string.Empty : " / ";
                        string reference;
                        if (!string.IsNullOrWhiteSpace (item.CtlgID) && parentInfo.CatalogIds.TryGetValue(item.CtlgID, out reference))
                        {
                            ctlgName = $"{reference}: ";
                        }
                        // Each entry ends with a space. For example, an ID mapped to "DIN 276"
                        // with code "330", followed by a code "X" without a mapped ID, gives "DIN
                        // 276: 330 / X ".
                        sPosName = $"{sPosName}{linefeed}{ctlgName}{item.CtlgCode} ";

                        if (!string.IsNullOrEmpty(item.CtlgID) && parentInfo.BimCatalogIds.Contains(item.CtlgID) && ParserGlobals.Instance.BimLinksFromLinkFile.Contains(item.CtlgCode))
                            linkElementId = item.CtlgCode;
                    }
                }
                else
                {
                    // A null array gives this placeholder, while an empty array leaves the name
                    // "".
                    sPosName = "<Kein Name angegeben>";
                }

                // Interpolation formats with the current culture, so 12.5 becomes "12.500" or
                // "12,500" depending on that culture.
                string sItemValue = $"{Item:F3}";  // three digits behind comma
                // A split read from QtyPcnt is shown in percent regardless of the unit the caller
                // passes.
                string sUnit = (ItemElementName == ItemChoiceType1.QtyPcnt ? "%" : sQttyUnit);

                // Create row with quantity name, quantity value, unit
                MarkupElement qqButton;
                MarkupElement row;
                if (string.IsNullOrEmpty(linkElementId))
                {
                    qqButton = MarkupElement.Span(sPosName);
                    row = TableElementBuilder.Row(
                                            TableElementBuilder.Cell(qqButton),
                                            TableElementBuilder.Cell(sItemValue),
                                            TableElementBuilder.Cell(sUnit));
                }
                else
                {
                    // The first cell becomes clickable and carries the chosen code as the element
                    // to highlight in the model.
                    qqButton = new NavigationMarkupElement(
                                                sPosName,
                                                linkElementId,
                                                NavigationMarkupElement.BimLink_HighlightInModel);
                    row = TableElementBuilder.Row(
                                            TableElementBuilder.Cell(qqButton),
                                            TableElementBuilder.Cell(sItemValue),
                                            TableElementBuilder.Cell(sUnit));
                }
                return row;
            }

            /// <summary>
            /// Used when the document declares no BIM catalogues, so the name is plain text in the
            /// first cell.
            /// </summary>
            public MarkupElement QtySplitRowWoLink(string sQttyUnit, InfoClass parentInfo)
            {
                string sPosName = "";
                if (CtlgAssign != null)
                {
                    foreach (var item in CtlgAssign)
                    {
                        string ctlgName = string.Empty;
                        string linefeed = string.IsNullOrWhiteSpace(sPosName) ? string.Empty : " / ";
                        string reference;
                        if (!string.IsNullOrWhiteSpace(item.CtlgID) && parentInfo.CatalogIds.TryGetValue(item.CtlgID, out reference))
                        {
                            ctlgName = $"{reference}: ";
                        }
                        // Same naming rule as the linked variant: "reference: code " per
                        // assignment, joined with " / ".
                        sPosName = $"{sPosName}{linefeed}{ctlgName}{item.CtlgCode} ";
                    }
                }
                else
                {
                    sPosName = "<Kein Name angegeben>";
                }

                string sItemValue = $"{Item:F3}";  // three digits behind comma
                string sUnit = (ItemElementName == ItemChoiceType1.QtyPcnt ? "%" : sQttyUnit);

                // Create row with quantity name, quantity value, unit
                var row = TableElementBuilder.Row(
                                        TableElementBuilder.Cell(sPosName),
                                        TableElementBuilder.Cell(sItemValue),
                                        TableElementBuilder.Cell(sUnit));
                return row;
            }
        #endregion

        #region Properties
            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute("Qty", typeof(decimal))]
            [System.Xml.Serialization.XmlElementAttribute("QtyPcnt", typeof(decimal))]
            [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
            public decimal Item
            {
                // XmlSerializer uses ItemElementName to decide whether this value is written as
                // Qty or as QtyPcnt.
                get {return this.itemField;}
                set {this.itemField = value;}
            }

            /// <remarks/>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public ItemChoiceType1 ItemElementName
            {
                get {return this.itemElementNameField;}
                set {this.itemElementNameField = value;}
            }

            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute("CtlgAssign")]
            public tgCtlgAssign[] CtlgAssign
            {
                get {return this.ctlgAssignField;}
                set {this.ctlgAssignField = value;}
            }

            /// <remarks/>
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string GUID { get; set; }
         #endregion
    }
    #endregion

    #region Type tgCtlgAssign
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute()]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class tgCtlgAssign {
        private string ctlgIDField;
        private string ctlgCodeField;

        #region Constructor
            public tgCtlgAssign() {
                ctlgIDField = null;
                ctlgCodeField = null;
            }
        #endregion
        #region Copy Constructor
            /// <summary>
            /// Copies both strings from src. A null src throws because it is dereferenced.
            /// </summary>
            public tgCtlgAssign(tgCtlgAssign src) : this()
            {
                if(src.ctlgIDField != null)
                    ctlgIDField = src.ctlgIDField;
                if(src.ctlgCodeField != null)
                    ctlgCodeField = src.ctlgCodeField;
            }
        #endregion


        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString")]
        public string CtlgID {
            get {
                return this.ctlgIDField;
            }
            set {
                this.ctlgIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString")]
        public string CtlgCode {
            get {
                return this.ctlgCodeField;
            }
            set {
                this.ctlgCodeField = value;
            }
        }

        public void UpdateTree(DataClass treeNode, InfoClass parentInfo)
        {
            
        }
    }
    #endregion
}
