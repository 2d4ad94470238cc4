/*
 * The XML texts contain a space, which a C# identifier cannot, so XmlEnum maps workdays to "work
 * days", weekdays to "week days" and calendardays to "calendar days"; values run 0 to 2.
 */
namespace GaebXmlData {
    using System.Xml.Serialization;
    
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum tgCashDiscDaysTypeOfDays {

        [System.Xml.Serialization.XmlEnumAttribute("work days")]
        workdays,

        [System.Xml.Serialization.XmlEnumAttribute("week days")]
        weekdays,

        [System.Xml.Serialization.XmlEnumAttribute("calendar days")]
        calendardays,
    }
}
