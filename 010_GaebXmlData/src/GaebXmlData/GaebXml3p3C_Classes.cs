/*
 * Two XML-serializable reference types each carry one IDREF attribute and render it as markup. The
 * XmlSerializer fills IDRef from the element's attribute, and MarkupElements then wraps that
 * string in a single span element for the caller's markup list. Both classes share the same shape:
 * a default constructor leaving the reference null, a copy constructor, and an error path that
 * logs and still returns the list.
 */
#pragma warning disable 1591

namespace GaebXmlData {
    using System.Xml.Serialization;

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlType]
    public class tgRefLotGrp : IXml2Markup {
        
        private string iDRefField;
        
        public tgRefLotGrp() {
            this.iDRefField = null;
        }
        
        /// <summary>
        /// Copies the reference only when it is set; because a new instance's field starts out
        /// null, the copy ends up equal to src either way.
        /// </summary>
        public tgRefLotGrp ( tgRefLotGrp src ) {
            if (src.iDRefField != null) {
                this.iDRefField = src.iDRefField;
            }
        }
        
        /// <summary>
        /// Serialized as an XML attribute of type IDREF, that is, a reference to an ID declared
        /// elsewhere in the same XML document.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="IDREF")]
        public string IDRef {
            get {
                return this.iDRefField;
            }
            set {
                this.iDRefField = value;
            }
        }

        /// <inheritdoc />
        public System.Collections.Generic.List<FenveLin.MarkupElement> MarkupElements ( FenveLin.InfoClass parentInfo ) {
            System.Collections.Generic.List<FenveLin.MarkupElement> lstResult = new System.Collections.Generic.List<FenveLin.MarkupElement>();

            // If building the span throws, the error is shown and also written to the file log,
            // and the list comes back empty, so callers get zero or one element.
            try {
                FenveLin.MarkupElement newMarkupElement = FenveLin.MarkupElement.Span(this.iDRefField);
                lstResult.Add(newMarkupElement);
            }
            catch (System.Exception ex) {
                StringHelper.ShowError(ex, ErrorLevel.Error, ErrorAudience.Internal);
                FenveLin.ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "tgRefLotGrp::MarkupElements()", ex);
            }

            return lstResult;
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlType]
    public class tgRefBoQ : IXml2Markup {
        
        private string iDRefField;
        
        public tgRefBoQ() {
            this.iDRefField = null;
        }
        
        public tgRefBoQ ( tgRefBoQ src) {
            if (src.iDRefField != null) {
                this.iDRefField = src.iDRefField;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="IDREF")]
        public string IDRef {
            get {
                return this.iDRefField;
            }
            set {
                this.iDRefField = value;
            }
        }

        /// <inheritdoc />
        public System.Collections.Generic.List<FenveLin.MarkupElement> MarkupElements ( FenveLin.InfoClass parentInfo ) {

            System.Collections.Generic.List<FenveLin.MarkupElement> lstResult = new System.Collections.Generic.List<FenveLin.MarkupElement>();

            // Unlike tgRefLotGrp, a failure here is only written to the file log and not shown;
            // the caller still receives the list, empty in that case.
            try {
                FenveLin.MarkupElement newMarkupElement = FenveLin.MarkupElement.Span(this.iDRefField);
                lstResult.Add(newMarkupElement);
            }
            catch (System.Exception ex) {
                FenveLin.ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "tgRefBoQ::MarkupElements()", ex);
            }
            return lstResult;
        }
    }
}

#pragma warning restore 1591
