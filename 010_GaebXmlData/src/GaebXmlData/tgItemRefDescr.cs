/*
 * Ref (0) or Rep (1), an anonymous XML type serialized by name.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum tgItemRefDescr {

        Ref,

        Rep,
    }
}
