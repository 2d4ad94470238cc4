/*
 * Unknown is 4, not 0, so the default value is Wages.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    
    
    public enum tgUpCompType {

        Wages,

        Materials,

        Plant,

        Miscellaneous,

        Unknown,
    }
}
