/*
 * Holds an ordered, mixed list of MaterialItem, MarkupItemOWN, MarkupItemCTR and HourItem
 * elements; the XmlElement attributes map each element name to its type when reading and writing.
 */
namespace GaebXmlData {
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgMastAgrItems {
        
        private object[] itemsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MaterialItem", typeof(tgMaterialItem))]
        [System.Xml.Serialization.XmlElementAttribute("MarkupItemOWN", typeof(tgMarkupItemOWN))]
        [System.Xml.Serialization.XmlElementAttribute("MarkupItemCTR", typeof(tgMarkupItemCTR))]
        [System.Xml.Serialization.XmlElementAttribute("HourItem", typeof(tgHourItem))]
        public object[] Items {
            // Entries of any type not listed above cannot be serialized, and the array order is
            // the element order in the XML.
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }
}
