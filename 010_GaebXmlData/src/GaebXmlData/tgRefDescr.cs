/*
 * Ref (0) or Rep (1), like tgItemRefDescr but as a named XML type.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    
    
    [System.Xml.Serialization.XmlTypeAttribute()]
    public enum tgRefDescr {

        Ref,

        Rep,
    }
}
