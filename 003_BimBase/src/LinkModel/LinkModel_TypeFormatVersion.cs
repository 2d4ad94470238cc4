/*
 * Format versions of a link model, written as "2.0.0" or "2.1.0" in XML.
 */
using System.Xml.Serialization;

namespace LinkModel
{
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
  public enum LinkModel_TypeFormatVersion
  {
    [XmlEnum("2.0.0")]
    Item200,

    [XmlEnum("2.1.0")]
    Item210,
  } // LinkModel_TypeFormatVersion
} // LinkModel
