/*
 * Parses an XML string, removes every non-root Person element whose Name child equals a fixed
 * value, and returns the reformatted XML.
 */
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;


namespace DalreRel.src.Tools
{
    public class XmlAnonymizer
    {
        public XmlAnonymizer()
        {
        }

        public static string Anonymize(string xml)
        {
            XDocument doc = XDocument.Parse(xml);

            // Remove elements
            doc.Descendants().Elements("Person").Where(x => x.Element("Name")?.Value == "John").Remove();

            return doc.ToString();
        }
    }
}
