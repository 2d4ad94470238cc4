/*
 * Maint, MastAgree and MastMaintAgree take values 0 to 2, matching BesondereVergabeartTyp, and are
 * hidden from editor completion lists.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum tgAwardInfoSpecialType {

        Maint,

        MastAgree,

        MastMaintAgree,
    }
}
