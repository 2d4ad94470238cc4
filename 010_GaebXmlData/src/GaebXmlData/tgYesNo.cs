/*
 * Holds the same six names and values as tgYes, declared in a different order.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    
    
    [System.Xml.Serialization.XmlTypeAttribute()]
    public enum tgYesNo {

        Yes = 0,

        No = 1,

        YES = 0,

        NO = 1,

        yes = 0,

        no = 1,
    }
}
