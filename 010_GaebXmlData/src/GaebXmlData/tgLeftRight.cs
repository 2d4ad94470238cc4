/*
 * left (0) or right (1), a named XML type written by name.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    
    
    [System.Xml.Serialization.XmlTypeAttribute()]
    public enum tgLeftRight {

        left,

        right,
    }
}
