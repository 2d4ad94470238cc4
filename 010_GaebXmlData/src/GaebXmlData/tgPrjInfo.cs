/*
 * Holds the project header data of a GAEB XML document, read and written by XmlSerializer, and
 * feeds the loaded tree and the merge steps. UpdateTree turns name, label, description and added
 * texts into a header node with a two-column markup table, then pushes the BidCommPerm and
 * UPFracDig settings into the shared InfoClass. Merge folds the communications of a second
 * instance into this one and logs GUID conflicts to LoadStatistics. GetReducedXML and Separate
 * build trimmed instances for output, and AddX86BillMarker and ContainsX86BillMarker manage the
 * allowance marker entry in the communication list.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;
using FenveLin;
using FenveLin.LoadStatistics;
using FenveLin.ImExport;
using FenveLin.DataObjects;
using FenveLin.Tools;

namespace GaebXmlData
{
    /// <remarks/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [XmlType]
    public class tgPrjInfo : IXml2Tree
    {
        /// <remarks/>
        private string namePrjField;
        /// <remarks/>
        private string lblPrjField;
        /// <remarks/>
        private tgFText descripField;
        /// <remarks/>
        private string curField;
        /// <remarks/>
        private string curLblField;
        /// <remarks/>
        private tgYesNo bidCommPermField;
        /// <remarks/>
        private bool bidCommPermFieldSpecified;
        /// <remarks/>
        private tgYes alterBidPermField;
        /// <remarks/>
        private bool alterBidPermFieldSpecified;
        /// <remarks/>
        private tgCommunication[] communicationField;
        /// <remarks/>
        private tgAddText[] addTextField;
        /// <remarks/>
        private string uPFracDigField;

        /// <summary>
        /// The name starts as an empty string rather than null; the default BidCommPerm and
        /// AlterBidPerm values are written only once their Specified flags are set.
        /// </summary>
        public tgPrjInfo()
        {
            this.namePrjField = "";
            this.lblPrjField = null;
            this.descripField = null;
            this.curField = null;
            this.curLblField = null;
            this.bidCommPermField = tgYesNo.No;
            this.bidCommPermFieldSpecified = false;
            this.alterBidPermField = tgYes.Yes;
            this.alterBidPermFieldSpecified = false;
            this.communicationField = null;
            this.addTextField = null;
            this.uPFracDigField = null;
        }

        // copy constructor
        public tgPrjInfo(tgPrjInfo src) : this()
        {
            namePrjField = src.namePrjField;
            lblPrjField = src.lblPrjField;
            // Descrip is cloned rather than shared, so edits on the copy leave src unchanged.
            if (src.Descrip != null)
            {
                Descrip = new tgFText(src.Descrip);
            }
            curField = src.curField;
            curLblField = src.curLblField;
            bidCommPermField = src.bidCommPermField;
            bidCommPermFieldSpecified = src.bidCommPermFieldSpecified;
            alterBidPermField = src.alterBidPermField;
            alterBidPermFieldSpecified = src.alterBidPermFieldSpecified;
            if (src.communicationField != null
                && src.communicationField.Length > 0
                )
            {
                // Non-null entries are packed to the front; when src has null entries, the same
                // number of trailing slots stay null.
                communicationField = new tgCommunication[src.communicationField.Length];
                int i = 0;
                foreach (tgCommunication c in src.communicationField)
                {
                    // The cast to object makes this a plain reference check instead of a call into
                    // tgCommunication's own == operator.
                    if ((object)c != null)
                    {
                        communicationField[i++] = new tgCommunication(c);
                    }
                }
            }
            if (src.addTextField != null
                && src.addTextField.Length > 0
                )
            {
                addTextField = new tgAddText[src.addTextField.Length];
                int i = 0;
                foreach (tgAddText t in src.addTextField)
                {
                    if (t != null)
                    {
                        addTextField[i++] = new tgAddText(t);
                    }
                }
            }
            if (src.uPFracDigField != null)
            {
                uPFracDigField = src.uPFracDigField;
            }

            // GUID is copied too, so Merge treats the copy as belonging to the same project.
            GUID = src.GUID;
        }

        public static bool operator ==(tgPrjInfo op1, tgPrjInfo op2)
        {
            // Strings and enum fields are compared by value, with null equal only to null. Descrip
            // and each entry of Communication and AddText are compared by object identity, so a
            // deep copy made by the copy constructor is not equal to its source when any of them
            // is set. GUID takes no part in the comparison.
            if ((object)op1 == null || (object)op2 == null) return (object)op1 == (object)op2;
            bool tbc = (op1.namePrjField == null && op2.namePrjField == null) || (op1.namePrjField != null && op2.namePrjField != null && op1.namePrjField == op2.namePrjField);
            tbc = tbc && ((op1.lblPrjField == null && op2.lblPrjField == null) || (op1.lblPrjField != null && op2.lblPrjField != null && op1.lblPrjField == op2.lblPrjField));
            tbc = tbc && ((op1.descripField == null && op2.descripField == null) || (op1.descripField != null && op2.descripField != null && (object)op1.descripField == (object)op2.descripField));
            tbc = tbc && ((op1.curField == null && op2.curField == null) || (op1.curField != null && op2.curField != null && op1.curField == op2.curField));
            tbc = tbc && ((op1.curLblField == null && op2.curLblField == null) || (op1.curLblField != null && op2.curLblField != null && op1.curLblField == op2.curLblField));
            tbc = tbc && (op1.bidCommPermField == op2.bidCommPermField);
            tbc = tbc && (op1.bidCommPermFieldSpecified == op2.bidCommPermFieldSpecified);
            tbc = tbc && (op1.alterBidPermField == op2.alterBidPermField);
            tbc = tbc && (op1.alterBidPermFieldSpecified == op2.alterBidPermFieldSpecified);
            // Both arrays must be null, or both must have the same length, before their entries
            // are compared; the loop stops at the first entry that differs.
            tbc = tbc && ((op1.communicationField == null && op2.communicationField == null) || (op1.communicationField != null && op2.communicationField != null && op1.communicationField.Length == op2.communicationField.Length));
            if (tbc && op1.communicationField != null && op1.communicationField.Length > 0)
            {
                for (int i = 0; i < op1.communicationField.Length && tbc; i++)
                {
                    tbc = ((object)op1.communicationField[i] == (object)op2.communicationField[i]);
                }
            }
            tbc = tbc && ((op1.addTextField == null && op2.addTextField == null) || (op1.addTextField != null && op2.addTextField != null && op1.addTextField.Length == op2.addTextField.Length));
            if (tbc && op1.addTextField != null && op1.addTextField.Length > 0)
            {
                for (int i = 0; i < op1.addTextField.Length && tbc; i++)
                {
                    tbc = ((object)op1.addTextField[i] == (object)op2.addTextField[i]);
                }
            }
            tbc = tbc && ((op1.uPFracDigField == null && op2.uPFracDigField == null) || (op1.uPFracDigField != null && op2.uPFracDigField != null && op1.uPFracDigField == op2.uPFracDigField));

            return tbc;
        }

        public static bool operator !=(tgPrjInfo op1, tgPrjInfo op2)
        {
            return !(op1 == op2);
        }

        /// <summary>
        /// Builds a header node only when a name or label is present; the permission and digit
        /// settings at the end are applied to parentInfo in every case.
        /// </summary>
        public void UpdateTree(DataClass treeNode, InfoClass parentInfo)
        {
            // Projekt
            if (NamePrj != null && NamePrj.Length > 0
                    || LblPrj != null && LblPrj.Length > 0
                    )
            {
                // Errors while building markup are logged and swallowed, and any node already
                // added to treeNode stays in place.
                try
                {
                    DataClass prjInfoNode = new DataClass(parentInfo.VatRateCenter);
                    prjInfoNode.ContainedEditType = ContainsEditableMarkupElementType.ContainsNoEditableMarkupIsHeader;
                    prjInfoNode.Name = "Projektdaten";
                    // The node is attached before its markup is filled, so the table built below
                    // is what the tree shows.
                    treeNode.AddChild(prjInfoNode);

                    MarkupElement markupRoot = new MarkupElement(ElementType.Root);
                    prjInfoNode.ElementType = DataElementType.HeaderInfo;
                    prjInfoNode.Markup = markupRoot;

                    MarkupElement table = TableElementBuilder.TwoColumnsTable();
                    table.Style = "margin-top:5;";
                    markupRoot.Children.Add(table);

                    // The first row is a bold title with an empty second cell; each later row adds
                    // one label and value pair, and only for a non-empty value.
                    MarkupElement mat1 = TableElementBuilder.Row(
                        TableElementBuilder.Cell("Projektdaten:", null, "font-size:large;font-weight:bold;"),
                        TableElementBuilder.Cell("")
                        );
                    table.Children.Add(mat1);

                    if (NamePrj != null && NamePrj.Length > 0)
                    {
                        MarkupElement row = TableElementBuilder.Row(
                            TableElementBuilder.CellWithMargin("Projektname:"),
                            TableElementBuilder.CellWithMargin(NamePrj)
                            );
                        table.Children.Add(row);
                    }
                    if (LblPrj != null && LblPrj.Length > 0)
                    {
                        MarkupElement row = TableElementBuilder.Row(
                            TableElementBuilder.CellWithMargin("Projektbezeichnung:"),
                            TableElementBuilder.CellWithMargin(LblPrj)
                            );
                        table.Children.Add(row);
                    }

                    if (Descrip != null)
                    {
                        List<MarkupElement> descripMarkup = Descrip.MarkupElements(parentInfo);

                        MarkupElement td = new MarkupElement(FenveLin.ElementType.td);
                        td.Children.AddRange(descripMarkup);

                        // The description goes into the second column next to an empty label cell,
                        // which keeps it aligned with the values above.
                        MarkupElement row = TableElementBuilder.Row(
                            TableElementBuilder.CellWithMargin(""),
                            td
                            );
                        table.Children.Add(row);
                    }

                    if (AddText != null && AddText.Length > 0)
                    {
                        foreach (tgAddText text in AddText)
                        {
                            // Added texts go directly under the root, after the table rather than
                            // inside it.
                            markupRoot.Children.AddRange(text.MarkupElements(parentInfo));
                        }
                    }
                }
                catch (Exception exc)
                {
                    ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgPrjInfo::UpdateTree()", exc);
                }
            }

                // BidCommPermitted becomes true or false only when the flag was present in the
                // XML; otherwise it is set to null.
                if (this.BidCommPermSpecified)
                {
                    parentInfo.BidCommPermitted = (BidCommPerm == tgYesNo.Yes);
                }
                else
                {
                    parentInfo.BidCommPermitted = null;
                }
                if (uPFracDigField != null)
                {
                    // Only the exact text "2" enforces two digits: "2" gives true, "3" or "02"
                    // gives false, and a missing value gives null.
                    if (uPFracDigField == "2")
                    {
                        parentInfo.TwoDigitsEnforced = true;
                    }
                    else
                    {
                        parentInfo.TwoDigitsEnforced = false;
                    }
                }
                else
                {
                    parentInfo.TwoDigitsEnforced = null;
                }
        }

        /// <summary>
        /// Changes only the communications of this instance and reports GUID conflicts; x84 and
        /// loadStatistics must not be null.
        /// </summary>
        public void Merge(tgPrjInfo x84, LoadStatistics loadStatistics)
        {
            if (x84.communicationField != null
                && x84.communicationField.Length > 0
                )
            {
                // When this instance has no entries of its own, all entries of x84 are cloned in
                // their order.
                if (this.communicationField == null || this.communicationField.Length == 0)
                {
                    communicationField = new tgCommunication[x84.communicationField.Length];
                    int i = 0;
                    foreach (tgCommunication c in x84.communicationField)
                    {
                        communicationField[i++] = new tgCommunication(c);
                    }
                }
                else
                {
                    // Existing entries are cloned as well, so the result holds new objects only.
                    List<tgCommunication> all = new List<tgCommunication>();
                    // clone fields
                    foreach (tgCommunication c in this.communicationField)
                    {
                        all.Add(new tgCommunication(c));
                    }
                    foreach (tgCommunication c in x84.communicationField)
                    {
                        // Entries match on question text, with null matching null. For example, an
                        // own question Q without an answer is replaced by an incoming Q that has
                        // answer A; an incoming question R with no match is appended; an own Q
                        // that already has an answer is kept even when x84 answers it differently.
                        int sameQuestionPos = all.FindIndex(c.sameQuestion);
                        if (sameQuestionPos >= 0 && sameQuestionPos < all.Count)
                        {
                            if (!all.Find(c.sameQuestion).HasAnswer() && c.HasAnswer())
                            {
                                all[sameQuestionPos] = new tgCommunication(c);
                            }
                        }
                        else
                        {
                            all.Add(new tgCommunication(c));
                        }
                    }
                    // The merged list replaces the array: own entries keep their order, and new
                    // questions follow them.
                    communicationField = all.ToArray();
                }
            }

            // Errors are reported only when both GUIDs are set and differ (E1212) or when only x84
            // has one (E1213); when only this instance has a GUID, nothing is reported. Each
            // reported case adds two plain errors and one structured message.
            if (!String.IsNullOrEmpty(this.GUID) && !String.IsNullOrEmpty(x84.GUID))
            {
                if (this.GUID != x84.GUID)
                {
                    loadStatistics.AddError("GUID");
                    loadStatistics.AddError("Die eindeutige GUID des Projekts in <PrjInfo> entpricht nicht der GUID der Anfrage. Bitte prüfen Sie, ob das Angebot wirklich zur Anfrage passt.");
                    tMessage message = new tMessage("E1212", "GAEB_DA_XML.Convert", "GaebXmlData.tgPrjInfo", "Merge", "Error",
                        "Abweichende GUID des Angebots",
                        "Die eindeutige GUID des Projekts in <PrjInfo> entpricht nicht der GUID der Anfrage. Bitte prüfen Sie, ob das Angebot wirklich zur Anfrage passt.",
                        null);
                    loadStatistics.MessagesQuote.AddError(message);
                }
            }
            else if (String.IsNullOrEmpty(this.GUID) && !String.IsNullOrEmpty(x84.GUID))
            {
                loadStatistics.AddError("GUID");
                loadStatistics.AddError("Das Angebot enthält eine eindeutige GUID in <PrjInfo>, die Anfrage aber nicht. Bitte prüfen Sie, ob das Angebot wirklich zur Anfrage passt.");
                tMessage message = new tMessage("E1213", "GAEB_DA_XML.Convert", "GaebXmlData.tgPrjInfo", "Merge", "Error",
                    "Abweichende GUID des Angebots",
                    "Das Angebot enthält eine eindeutige GUID in <PrjInfo>, die Anfrage aber nicht. Bitte prüfen Sie, ob das Angebot wirklich zur Anfrage passt.",
                    null);
                loadStatistics.MessagesQuote.AddError(message);
            }
        }

        /// <summary>
        /// Builds a new instance carrying only the name and the BidCommPerm pair. When the name is
        /// null or empty, the label cut to its first 60 characters fills the name slot.
        /// </summary>
        public tgPrjInfo GetReducedXML(LoadStatistics loadStatistics)
        {
            tgPrjInfo reducedPrjInfoGuarantyField = new tgPrjInfo();

            if (!String.IsNullOrEmpty(namePrjField))
            {
                reducedPrjInfoGuarantyField.namePrjField = namePrjField;
            }
            else if (lblPrjField != null)
            {
                if (lblPrjField.Length > 60)
                {
                    reducedPrjInfoGuarantyField.namePrjField = lblPrjField.Substring(0, 60);
                }
                else
                {
                    reducedPrjInfoGuarantyField.namePrjField = lblPrjField;
                }
            }

            // Only the presence flag is carried over; the value is No in both branches.
            if (bidCommPermFieldSpecified)
            {
                reducedPrjInfoGuarantyField.bidCommPermFieldSpecified = true;
                reducedPrjInfoGuarantyField.bidCommPermField = tgYesNo.No; // BidCommPermSpecified cannot be true when BidCommPerm is false
            }
            else
            {
                reducedPrjInfoGuarantyField.bidCommPermFieldSpecified = false;
                reducedPrjInfoGuarantyField.bidCommPermField = tgYesNo.No; // BidCommPermSpecified cannot be true when BidCommPerm is false
            }

            return reducedPrjInfoGuarantyField;
        }

        /// <summary>
        /// Name and a non-empty GUID always come along, while label and communications are dropped
        /// when reduced is true. Description, currency, added texts and UPFracDig are not carried
        /// over, and both permission flags are cleared, so neither permission element is written.
        /// </summary>
        public tgPrjInfo Separate(bool reduced, LoadStatistics loadStatistics)
        {
            tgPrjInfo separatedPrjInfoGuarantyField = new tgPrjInfo();

            if (namePrjField != null)
            {
                separatedPrjInfoGuarantyField.namePrjField = namePrjField;
            }
            if (lblPrjField != null && !reduced)
            {
                separatedPrjInfoGuarantyField.lblPrjField = lblPrjField;
            }
            if (!String.IsNullOrEmpty(GUID))
            {
                separatedPrjInfoGuarantyField.GUID = GUID;
            }

            separatedPrjInfoGuarantyField.bidCommPermFieldSpecified = false;
            separatedPrjInfoGuarantyField.alterBidPermFieldSpecified = false;

            if (communicationField != null && communicationField.Length > 0
                   && !reduced)
            {
                // Packs entries to the front in the same way as the copy constructor: null entries
                // are skipped and leave trailing null slots.
                separatedPrjInfoGuarantyField.communicationField = new tgCommunication[communicationField.Length];
                int j = 0;
                foreach (tgCommunication c in communicationField)
                {
                    if ((object)c != null)
                    {
                        separatedPrjInfoGuarantyField.communicationField[j] = new tgCommunication(c);
                        j++;
                    }
                }
            }

            return separatedPrjInfoGuarantyField;
        }

        /// <summary>
        /// Appends the marker only when none is present, so repeated calls add at most one; a null
        /// or empty list becomes a single-entry array.
        /// </summary>
        public void AddX86BillMarker()
        {
            tgCommunication marker = tgCommunication.BuildAllowanceMarker();
            if (communicationField != null && communicationField.Length > 0)
            {
                if (!ContainsX86BillMarker())
                {
                    // Arrays cannot grow, so a list is built, extended and converted back.
                    List<tgCommunication> extended = communicationField.ToList();
                    extended.Add(marker);
                    communicationField = extended.ToArray();
                }
            }
            else
            {
                communicationField = new tgCommunication[] { marker };
            }
        }

        public bool ContainsX86BillMarker()
        {
            // Scans the entries in order and stops at the first one whose question starts with the
            // marker text.
            bool found = false;
            if (communicationField != null && communicationField.Length > 0)
            {
                foreach (tgCommunication comm in communicationField)
                {
                    if (comm.IsAllowanceMarker())
                    {
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Copies name and label into the award section; export and its HeaderDataDetailsAward must
        /// not be null.
        /// </summary>
        public void GetExcelExportHeaderData(ExcelExportHeaderData export)
        {
            export.HeaderDataDetailsAward.PrjInfoNamePrj = NamePrj;
            export.HeaderDataDetailsAward.PrjInfoLblPrj = LblPrj;
        }

        /// <remarks/>
        [XmlElement(DataType = "normalizedString")]
        public string NamePrj
        {
            get
            {
                return this.namePrjField;
            }
            set
            {
                this.namePrjField = value;
            }
        }
        /// <remarks/>
        [XmlElement(DataType = "normalizedString")]
        public string LblPrj
        {
            get
            {
                return this.lblPrjField;
            }
            set
            {
                this.lblPrjField = value;
            }
        }
        /// <remarks/>
        public tgFText Descrip
        {
            get
            {
                return this.descripField;
            }
            set
            {
                this.descripField = value;
            }
        }
        /// <remarks/>
        [XmlElement(DataType = "normalizedString")]
        public string Cur
        {
            get
            {
                return this.curField;
            }
            set
            {
                this.curField = value;
            }
        }
        /// <remarks/>
        [XmlElement(DataType = "normalizedString")]
        public string CurLbl
        {
            get
            {
                return this.curLblField;
            }
            set
            {
                this.curLblField = value;
            }
        }
        /// <remarks/>
        public tgYesNo BidCommPerm
        {
            // Written only when BidCommPermSpecified is true, and UpdateTree reads the value only
            // under that flag.
            get
            {
                return this.bidCommPermField;
            }
            set
            {
                this.bidCommPermField = value;
            }
        }
        /// <remarks/>
        [XmlIgnore]
        public bool BidCommPermSpecified
        {
            get
            {
                return this.bidCommPermFieldSpecified;
            }
            set
            {
                this.bidCommPermFieldSpecified = value;
            }
        }
        /// <remarks/>
        public tgYes AlterBidPerm
        {
            get
            {
                return this.alterBidPermField;
            }
            set
            {
                this.alterBidPermField = value;
            }
        }
        /// <remarks/>
        [XmlIgnore]
        public bool AlterBidPermSpecified
        {
            get
            {
                return this.alterBidPermFieldSpecified;
            }
            set
            {
                this.alterBidPermFieldSpecified = value;
            }
        }
        /// <remarks/>
        [XmlElement("Communication")]
        public tgCommunication[] Communication
        {
            // Each entry becomes its own Communication element with no wrapper; AddText below
            // works the same way.
            get
            {
                return communicationField;
            }
            set
            {
                communicationField = value;
            }
        }
        /// <remarks/>
        [XmlElement("AddText")]
        public tgAddText[] AddText
        {
            get
            {
                return addTextField;
            }
            set
            {
                addTextField = value;
            }
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "integer")]
        public string UPFracDig
        {
            // The XML type is integer, but the value is kept as a string, and UpdateTree compares
            // it to "2" as text.
            get
            {
                return this.uPFracDigField;
            }
            set
            {
                this.uPFracDigField = value;
            }
        }

        /// <summary>
        /// Written as an attribute on the element; the copy constructor, Merge and Separate use it,
        /// while the equality operator ignores it.
        /// </summary>
        [XmlAttribute]
        public string GUID { get; set; }
    };
}
