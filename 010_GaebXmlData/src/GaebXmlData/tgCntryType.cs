/*
 * Two choices, EEA (0) and Other (1), in a named XML type written by member name.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute()]
    public enum tgCntryType {

        EEA,

        Other,
    }
}
