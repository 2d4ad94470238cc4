namespace GaebXmlX31Data {

    /// <summary>
    /// Verfahren zurm Aufmaß
    /// </summary>
    [System.SerializableAttribute()]
    public enum tgQtyDetermInfoMethodDescription {

        /// <summary>
        /// REB 23 003/11 1979
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("REB23003-1979")]
        REB230031979,

        /// <summary>
        /// REB 23 003/11 2009
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("REB23003-2009")]
        REB230032009
    }
}
