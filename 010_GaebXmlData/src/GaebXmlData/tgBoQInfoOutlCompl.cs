/*
 * AllTxt, OutTxt and DetailTxt take values 0 to 2 and are serialized by name.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum tgBoQInfoOutlCompl {

        AllTxt,

        OutTxt,

        DetailTxt,
    }
}
