/*
 * A period unit, Years (0) or Months (1); XmlSerializer writes the member name as text.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum tgAwardInfoWarrUnit {

        Years,

        Months,
    }
}
