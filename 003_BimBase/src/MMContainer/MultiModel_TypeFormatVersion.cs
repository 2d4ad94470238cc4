/*
 * Format versions of a multi-model, written as "2.0.0" or "2.1.0" in XML.
 */
using System.Xml.Serialization;

namespace MMContainer
{
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
  public enum MultiModel_TypeFormatVersion
  {
    [XmlEnum("2.0.0")]
    Item200,

    [XmlEnum("2.1.0")]
    Item210,
  } // MultiModel_TypeFormatVersion
} // MMContainer
