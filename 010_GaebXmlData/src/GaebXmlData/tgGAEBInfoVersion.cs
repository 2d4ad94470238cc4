/*
 * Values count up in declaration order, from NotSet (0) to Item90 (10), so Item32 is 5 and the
 * integer has no relation to its XML text "3.2"; ordered comparisons follow the listed order.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum tgGAEBInfoVersion {

        /// <summary>
        /// NotSet is 0 and maps to the text "0", so default(tgGAEBInfoVersion) writes as "0".
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("0")]
        NotSet,

        [System.Xml.Serialization.XmlEnumAttribute("2.0")]
        Item20,

        [System.Xml.Serialization.XmlEnumAttribute("2.1")]
        Item21,

        [System.Xml.Serialization.XmlEnumAttribute("3.0")]
        Item30,

        [System.Xml.Serialization.XmlEnumAttribute("3.1")]
        Item31,

        [System.Xml.Serialization.XmlEnumAttribute("3.2")]
        Item32,

        [System.Xml.Serialization.XmlEnumAttribute("3.3")]
        Item33,

        [System.Xml.Serialization.XmlEnumAttribute("3.4")]
        Item34,

        [System.Xml.Serialization.XmlEnumAttribute("3.5")]
        Item35,

        [System.Xml.Serialization.XmlEnumAttribute("3.6")]
        Item36,

        [System.Xml.Serialization.XmlEnumAttribute("90")]
        Item90,
    }
}
