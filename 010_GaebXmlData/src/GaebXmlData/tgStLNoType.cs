/*
 * XmlEnum maps STLBBauZ to "STLB-BauZ", since an identifier cannot hold a hyphen; StLB and StLK
 * use their own names.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum tgStLNoType {

        [System.Xml.Serialization.XmlEnumAttribute("STLB-BauZ")]
        STLBBauZ,

        StLB,

        StLK,
    }
}
