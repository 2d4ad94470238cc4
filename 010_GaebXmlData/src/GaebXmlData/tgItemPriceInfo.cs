/*
 * The markers scope, to, approx and lump take values 0 to 3 and are serialized by name.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum tgItemPriceInfo {

        scope,

        to,

        approx,

        lump,
    }
}
