/*
 * One member, base64, at value 0, so it is also the default.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum tgImageEncoding {

        base64,
    }
}
