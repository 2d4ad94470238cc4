#pragma warning disable 1591

namespace GaebXmlData {
    [System.Xml.Serialization.XmlTypeAttribute()]
    public partial class tgPerfDescr : IXml2Tree, ILineImporter {
        
        private string perfNoField;
        
        private string perfLblField;
        
        private tgDescription[] descriptionField;
        
        private string cONoField;
        
        private tgAlterBidStatus alterBidStatusField;
        
        private bool alterBidStatusFieldSpecified;
        
        private string idField;
        
        private FenveLin.ContainsEditableMarkupElementGroup _myBidderComplementTypeGroup;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string PerfNo {
            get {
                return this.perfNoField;
            }
            set {
                this.perfNoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString")]
        public string PerfLbl {
            get {
                return this.perfLblField;
            }
            set {
                this.perfLblField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Description")]
        public tgDescription[] Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string CONo {
            get {
                return this.cONoField;
            }
            set {
                this.cONoField = value;
            }
        }
        
        public tgAlterBidStatus AlterBidStatus {
            get {
                return this.alterBidStatusField;
            }
            set {
                this.alterBidStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnore()]
        public bool AlterBidStatusSpecified {
            get {
                return this.alterBidStatusFieldSpecified;
            }
            set {
                this.alterBidStatusFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="ID")]
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string GUID {
            get;
            set;
        }
        
        public tgPerfDescr()
        {
            this.perfNoField = null;
            this.perfLblField = null;
            this.descriptionField = null;
            this.cONoField = null;
            this.alterBidStatusField = tgAlterBidStatus.Identical;
            this.alterBidStatusFieldSpecified = false;
            this.idField = null;            
        }
    }
}

#pragma warning restore 1591
