/*
 * A single member, Available, at value 0, which is also the type's default; hidden from editor
 * completion lists.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum tgGAEBInfoCertific {

        Available,
    }
}
