/*
 * Six names share two values: all spellings of yes are 0 and all spellings of no are 1.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    
    
    [System.Xml.Serialization.XmlTypeAttribute()]
    public enum tgYes {

        Yes = 0,

        YES = 0,

        yes = 0,

        No = 1,

        NO = 1,

        no = 1,
    }
}
