namespace GaebXmlData
{
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// The XML signature (xmldsig) of a GAEB file; its content is kept as read and written back unchanged.
    /// </summary>
    [XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class SignatureType
    {
        [XmlAnyElement]
        public XmlElement[] Any { get; set; }

        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }
}
