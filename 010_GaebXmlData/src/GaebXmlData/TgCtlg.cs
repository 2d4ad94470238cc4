/*
 * Holds one catalog reference as four XML-serializable strings. UpdateTree meets the IXml2Tree
 * contract but adds nothing to the tree. GetReducedXML makes a fresh copy that keeps the ID, type
 * and name. CtlgAssignType is left null in that copy, so it is not carried into reduced output.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    using FenveLin;
    
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgCtlg : IXml2Tree
    {
        
        private string ctlgIDField;
        
        private string ctlgTypeField;
        
        private string ctlgNameField;
        
        private string ctlgAssignTypeField;
        
        /// <summary>
        /// Empty body, so a catalog entry contributes no node to the tree and ignores both
        /// arguments.
        /// </summary>
        public void UpdateTree(DataClass treeNode, InfoClass parentInfo) {
        }
        
        /// <summary>
        /// A shallow copy of three of the four properties; the assignment type is deliberately not
        /// set.
        /// </summary>
        public tgCtlg GetReducedXML() {
            tgCtlg result = new tgCtlg
            { 
                CtlgID = this.CtlgID, 
                CtlgType = this.CtlgType, 
                CtlgName = this.CtlgName 
            };
            return result;
        }
        [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString")]
        public string CtlgID {
            get {
                return this.ctlgIDField;
            }
            set {
                this.ctlgIDField = value;
            }
        }
        
        public string CtlgType {
            get {
                return this.ctlgTypeField;
            }
            set {
                this.ctlgTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString")]
        public string CtlgName {
            get {
                return this.ctlgNameField;
            }
            set {
                this.ctlgNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString")]
        public string CtlgAssignType {
            get {
                return this.ctlgAssignTypeField;
            }
            set {
                this.ctlgAssignTypeField = value;
            }
        }
    }
}
