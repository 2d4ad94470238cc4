/*
 * Bidder (0) or Owner (1), serialized by member name and hidden from editor completion lists.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum tgTextComplementKind {

        Bidder,

        Owner,
    }
}
