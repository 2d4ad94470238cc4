/*
 * CallChangOrder, SupplBid and SupplAgree take values 0 to 2 in a named XML type that is hidden
 * from editor lists.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute()]
    public enum tgCOPhase {

        CallChangOrder,

        SupplBid,

        SupplAgree,
    }
}
