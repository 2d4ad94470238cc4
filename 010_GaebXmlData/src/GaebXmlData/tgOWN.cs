namespace GaebXmlData {
    using System.Xml.Serialization;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Xml;
    using System.ComponentModel;
    using FenveLin;
    using FenveLin.LoadStatistics;
    using FenveLin.ImExport;
    using DataObjects = FenveLin.DataObjects;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3761.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgOWN : IXml2Markup {
        
        private tgAddress addressField;
        
        private string dPNoField;
        
        private string awardNoField;
        
        private string acctRecNoField;
        
        private tgCntryType cntryTypeField;

        private bool cntryTypeFieldSpecified;

        private string cntryNameField;

        private tgAddText[] addTextField;

        public void UpdateTree(DataClass treeNode, InfoClass parentInfo) {
            DataClass child1 = new DataClass(parentInfo.VatRateCenter);
            child1.Name = "Auftraggeberdaten";
            child1.Type = NodeType.Text;
            child1.ContainedEditType = ContainsEditableMarkupElementType.ContainsNoEditableMarkupIsHeader;
            child1.OwnPrice = null;
            child1.OwnFillableItems = 0;
            child1.OwnPositions = 0;
            child1.OwnOpenFillableItems = 0;
            treeNode.AddChild(child1);
            MarkupElement root = new MarkupElement(FenveLin.ElementType.Root);
            child1.ElementType = DataElementType.HeaderInfo;
            child1.Markup = root;

            List<MarkupElement> motherElements = new List<MarkupElement>();
            if(Address != null) {
                Address.AlwaysShowContact = false;
                List<MarkupElement> table = new List<MarkupElement>();
                MarkupElement tmpTable = DataObjects.TableElementBuilder.TwoColumnsTable();
                table.Add(tmpTable);
                MarkupElement tmpRow = DataObjects.TableElementBuilder.Row(
                    DataObjects.TableElementBuilder.Cell($"{child1.Name}:", "margin-top:5;", "font-size:large;font-weight:bold;"),
                    DataObjects.TableElementBuilder.Cell("", "margin-top:5;"));
                tmpTable.Children.Add(tmpRow);
                tmpTable.Children.AddRange(Address.MarkupElements(parentInfo));
                motherElements = table;
            }
            root.Children.AddRange(motherElements);
        }

        public List<MarkupElement> MarkupElements(InfoClass parentInfo) {
            List<MarkupElement> motherElements = new List<MarkupElement>();
            MarkupElement tmpTable = DataObjects.TableElementBuilder.TwoColumnsTable();
            motherElements.Add(tmpTable);
            MarkupElement tmpRow = DataObjects.TableElementBuilder.Row(
                DataObjects.TableElementBuilder.Cell("Auftraggeberdaten:", "margin-top:5;", "font-size:large;font-weight:bold;"),
                DataObjects.TableElementBuilder.Cell("", "margin-top:5;"));
            tmpTable.Children.Add(tmpRow);
            if(Address != null) {
                tmpTable.Children.AddRange(Address.MarkupElements(parentInfo));
            }

            if(AddText != null && AddText.Length > 0) {
                foreach(tgAddText item in AddText) {
                    motherElements.AddRange(item.MarkupElements(parentInfo));
                }
            }
            return motherElements;
        }

        public tgOWN GetReducedXML(LoadStatistics loadStatistics) {
            tgOWN reduced = new tgOWN();
            if(Address != null) {
                reduced.Address = new tgAddress(Address);
                reduced.Address.Name3 = null;		// nicht mehr verwenden
                reduced.Address.Name4 = null;		// nicht mehr verwenden
                reduced.Address.Items = null;		// nicht verwendet
                reduced.Address.Contact = null;     // den analysieren wir nicht
                reduced.Address.Phone = null;       // die analysieren wir nicht
                reduced.Address.Fax = null;         // die analysieren wir nicht
                reduced.Address.Email = null;       // die analysieren wir nicht
                reduced.Address.VATID = null;       // die analysieren wir nicht
                reduced.Address.Bank = null;		// nicht verwendet
                if(string.IsNullOrEmpty(reduced.Address.PCode)) {
                    reduced.Address.PCode = "";
                }
            }
            reduced.DPNo = this.DPNo;
            reduced.AwardNo = this.AwardNo;

            return reduced;
        }

        /// <summary>
        /// erstellt eine neue tgOWN-Instanz mit denselben Properties, sollte im Prinzip nicht mehr nötig sein, nachdem die Properties geprüft sind
        /// </summary>
        /// <returns></returns>
        public tgOWN Separate() {
            return new tgOWN() {
                Address = new tgAddress(Address)
            };
        }

        /// <summary>
        /// übernimmt die relevanten Einträge aus dem x31
        /// </summary>
        /// <param name="reduced"></param>
        /// <returns></returns>
        public tgOWN GetX31(bool reduced) {
            tgOWN newOwn = new tgOWN();
            if(this.Address != null) {
                newOwn.Address = this.Address.GetX31();
            }
            newOwn.addTextField = this.AddText;
            return newOwn;
        }

        /// <summary>
        /// Zum Mergen von x86 und x31
        /// Prüfen, ob die Ausschreibung zur Abrechnung gehört und ggf. zu DP spalten
        /// </summary>
        /// <param name="x86"></param>
        /// <param name="x31"></param>
        public static void MergeX31(tgOWN x86, tgOWN x31, LoadStatistics loadStatistics) {
            bool awardNoError = false;
            bool dPNoError = false;
            if(x86 != null && x31 != null) {
                if(!string.IsNullOrEmpty(x31.AwardNo)) {
                    if(!string.IsNullOrEmpty(x86.AwardNo)) {
                        if(x86.AwardNo != x31.AwardNo) awardNoError = true;
                    } else awardNoError = true;
                }
                if(!string.IsNullOrEmpty(x31.DPNo)) {
                    if(!string.IsNullOrEmpty(x86.DPNo)) {
                        if(x86.DPNo != x31.DPNo) dPNoError = true;
                    } else dPNoError = true;
                }
            }
            if(awardNoError) {
                string text = "Die Vergabenummer <AwardNo> der Abrechnung entpricht nicht der Vergabenummer des Auftrags. Bitte prüfen Sie, ob die Abrechnung wirklich zu diesem Auftrag gehört.";
                loadStatistics.AddError(text);
                FenveLin.LoadStatistics.tMessage message = new tMessage("E1214", "GAEB_DA_XML.Convert", "GaebXmlData.tgOWN",
                    "MergeX31()", "Error", "AwardNo Mismatch", text);
                loadStatistics.MessagesQuote.AddError(message);
            }
            if(dPNoError) {
                string text = "Die DV-Nummer <DPNo> der Abrechnung entpricht nicht der DV-Nummer des Auftrags. Bitte prüfen Sie, ob die Abrechnung wirklich zu diesem Auftrag gehört.";
                loadStatistics.AddError(text);
                FenveLin.LoadStatistics.tMessage message = new tMessage("E1215", "GAEB_DA_XML.Convert", "GaebXmlData.tgOWN",
                    "MergeX31()", "Error", "DpNo Mismatch", text);
                loadStatistics.MessagesQuote.AddError(message);
            }
        }

        /// <summary>
        /// Daten für den Export erheben
        /// </summary>
        /// <param name="export"></param>
        public void GetExcelExportHeaderData(ExcelExportHeaderDataDetailsAward export) {
            export.OWNAwardNo = this.AwardNo;
            if(Address != null) {
                export.OWNAddressName1 = Address.Name1;
                export.OWNAddressStreet = Address.Street;
                export.OWNAddressPcode = Address.PCode;
                export.OWNAddressCity = Address.City;
            }
        }

        /// <summary>
        /// Daten für den Export erheben
        /// </summary>
        /// <param name="export"></param>
        public void GetExcelExportHeaderData(ExcelExportHeaderDataDetailsOffer export) {
            export.OWNAwardNo = this.AwardNo;
        }

        /// <remarks/>
        public tgAddress Address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString")]
        public string DPNo {
            get {
                return this.dPNoField;
            }
            set {
                this.dPNoField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString")]
        public string AwardNo {
            get {
                return this.awardNoField;
            }
            set {
                this.awardNoField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString")]
        public string AcctRecNo {
            get {
                return this.acctRecNoField;
            }
            set {
                this.acctRecNoField = value;
            }
        }

        /// <remarks/>
        public tgCntryType CntryType {
            get {
                return this.cntryTypeField;
            }
            set {
                this.cntryTypeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CntryTypeSpecified {
            get {
                return this.cntryTypeFieldSpecified;
            }
            set {
                this.cntryTypeFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString")]
        public string CntryName {
            get {
                return this.cntryNameField;
            }
            set {
                this.cntryNameField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("AddText")]
        public tgAddText[] AddText {
            get {
                return this.addTextField;
            }
            set {
                this.addTextField = value;
            }
        }

        public tgOWN() {
            this.addressField = null;
            this.dPNoField = null;
            this.awardNoField = null;
            this.acctRecNoField = null;
            this.cntryTypeField = tgCntryType.EEA;
            this.cntryTypeFieldSpecified = false;
            this.cntryNameField = null;
            this.addTextField = null;
        }

        public tgOWN(string sAddress) : this() {
            this.addressField = new tgAddress(sAddress);
        }
    }
}
