/*
 * Eight kinds, values 0 to 7. XmlEnum gives six of them XML text with spaces, such as "cost group
 * DIN 276-81" for costgroupDIN27681; locality and miscellaneous carry no attribute and are written
 * as their own names.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    
    
    [System.Xml.Serialization.XmlTypeAttribute()]
    public enum tgCtlgType {

        [System.Xml.Serialization.XmlEnumAttribute("cost group DIN 276-81")]
        costgroupDIN27681,

        [System.Xml.Serialization.XmlEnumAttribute("cost group DIN 276-93")]
        costgroupDIN27693,

        [System.Xml.Serialization.XmlEnumAttribute("cost group DIN 276-06")]
        costgroupDIN27606,

        [System.Xml.Serialization.XmlEnumAttribute("cost group DIN 276-1 2008-12")]
        costgroupDIN2761,

        locality,

        [System.Xml.Serialization.XmlEnumAttribute("work category")]
        workcategory,

        [System.Xml.Serialization.XmlEnumAttribute("cost unit")]
        costunit,

        miscellaneous,
    }
}
