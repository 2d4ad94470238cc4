/*
 * Reads and writes the root GAEB element of a quantity-determination file with XmlSerializer; the
 * element holds an info block, an invoice header, the quantity determination and additional texts.
 * LoadFromFile reads the whole file and hands the text to Deserialize. Deserialize replaces
 * non-breaking spaces, takes the default namespace from the root element and reports unknown XML
 * through handlers that write to a static LoadStatistics, which is set only for that call.
 * SaveToFile writes the result of Serialize, which emits the DA31 3.2 default namespace with a
 * "wingaeb" prefix. BuildOZ starts position numbering for the whole tree with empty prefixes.
 */
using System;
using System.Linq;                       
using System.Xml.Serialization;          
using System.Xml;                        
using System.IO;                         
using FenveLin;
using FenveLin.LoadStatistics;
using FenveLin.Tools;

// this class is written, from an XSD-File (for example, GAEB 90)
// for the main root element: "GAEB"
namespace GaebXmlX31Data
{
    [XmlRootAttribute("GAEB", IsNullable = false)]
    public class tgGAEBQD
    {
        private GaebXmlData.tgGAEBInfo gAEBInfoField;
        private tgInvoiceHeader invoiceHeaderField;
        private tgQtyDetermination qtyDetermField;
        private GaebXmlData.tgAddText[] addTextField;

        // holt die GAEBInfo
        public GaebXmlData.tgGAEBInfo GAEBInfo
        {
            get
            {
                return this.gAEBInfoField;
            }
            set
            {
                this.gAEBInfoField = value;
            }
        }

        // Rechnungskopf
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.wingaeb.de/DA31/3.2")]
        public tgInvoiceHeader InvoiceHeader {
            get {
                return this.invoiceHeaderField;
            }
            set {
                this.invoiceHeaderField = value;
            }
        }

        // holt die Mengenermittlung
        public tgQtyDetermination QtyDeterm
        {
            get
            {
                return this.qtyDetermField;
            }
            set
            {
                this.qtyDetermField = value;
            }
        }

        // holt die optionalen Zusaztexte als array
        [System.Xml.Serialization.XmlElementAttribute("AddText")]
        public GaebXmlData.tgAddText[] AddText
        {
            get
            {
                return this.addTextField;
            }
            set
            {
                this.addTextField = value;
            }
        }
        public virtual String Serialize()
        {
            try
            {
                // Elements without their own namespace are written in this default namespace;
                // InvoiceHeader goes into the wingaeb namespace declared below.
                String xmlns = "http://www.gaeb.de/GAEB_DA_XML/DA31/3.2";

                XmlSerializer serializer = new XmlSerializer(this.GetType(), xmlns);

                XmlWriterSettings xmlws = new XmlWriterSettings();
                xmlws.NewLineChars = "\r\n";
                xmlws.Indent = true;
                xmlws.IndentChars = "\t";
                MemoryStream xmlStream = new MemoryStream();
                XmlWriter w = XmlWriter.Create(xmlStream, xmlws);

                // The prefix is registered once per instance, so repeated calls do not add it
                // again.
                if (_ns.Count == 0)
                {
                    _ns.Add("wingaeb", "http://www.wingaeb.de/DA31/3.2");
                }

                serializer.Serialize(w, this, _ns);

                xmlStream.Seek(0, SeekOrigin.Begin);

                StreamReader reader = new StreamReader(xmlStream);
                return reader.ReadToEnd();
            }
            catch (Exception ex)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgGAEBQD::Serialize()", ex);
            }
            return "";
        }

        private XmlSerializerNamespaces _ns = new XmlSerializerNamespaces();

        public static Boolean Deserialize(String xml, out tgGAEBQD obj, out System.Exception exception, LoadStatistics loadStatistics)
        {
            _loadStatistics = loadStatistics;

            exception = null;
            obj = null;
            bool success = false;

            try
            {
                // Both the named entity and the raw U+00A0 character are replaced by a normal
                // space before parsing.
                xml = xml.Replace("&nbsp;", " "); // GAEBTrainComplete.d83 fail
                xml = xml.Replace("\u00A0", " "); // same fail, also in GAEBTrainComplete.d83

                StringReader sr = new StringReader(xml);
                
                XmlReaderSettings xre = new XmlReaderSettings();
                xre.IgnoreComments = true;
                xre.IgnoreProcessingInstructions = true;
                xre.IgnoreWhitespace = true;
                // With CheckCharacters false the reader accepts characters that are invalid in XML
                // instead of throwing.
                xre.CheckCharacters = false;

                using (XmlReader reader = XmlReader.Create(sr, xre))
                {
                    // Only a document whose root element is GAEB is deserialized. Otherwise obj
                    // stays null, yet the method still returns true.
                    if (reader.IsStartElement("GAEB") == true)
                    {
                        // The serializer's default namespace is taken from the root's xmlns
                        // attribute, so element names are matched in whatever default namespace
                        // the file declares.
                        string xmlns = reader["xmlns"];
                        XmlSerializer xmlSer = new XmlSerializer(typeof(tgGAEBQD), xmlns);

                        xmlSer.UnknownNode += new XmlNodeEventHandler(serializer_UnknownNode);
                        xmlSer.UnknownAttribute += new XmlAttributeEventHandler(serializer_UnknownAttribute);
                        xmlSer.UnknownElement += new XmlElementEventHandler(serializer_UnknownElement);

                        obj = (tgGAEBQD)xmlSer.Deserialize(reader);
                    }
                }
                success = true;
            }
            catch (System.Exception ex)
            {
                exception = ex;
                success = false;
            }

            // Cleared on both success and failure, since exceptions are caught above.
            _loadStatistics = null;

            return success;
        }

        // Logging-Functions
        private static void serializer_UnknownNode(object sender, XmlNodeEventArgs e)
        {
            // Only nodes whose name carries no prefix are reported.
            if (e.Name == e.LocalName)
            {
                _loadStatistics.AddInfo("Unbekanntes Objekt", String.Format("In Zeile {0} ist das unbekannte Objekt: \"{1}\" mit Inhalt: \"{2}\"", e.LineNumber, e.Name, e.Text));
            }
        }

        private static void serializer_UnknownAttribute(object sender, XmlAttributeEventArgs e)
        {
            _loadStatistics.AddInfo("Unbekanntes Attribut", String.Format("In Zeile {0} ist das unbekannte Attribut: \"{1}\" mit Inhalt: \"{2}\"", e.LineNumber, e.Attr.Name, e.Attr.Value));
        }

        private static void serializer_UnknownElement(object sender, XmlElementEventArgs e)
        {
            _loadStatistics.AddInfo("Unbekanntes Element", String.Format("In Zeile {0} ist ein unbekanntes Element mit Inhalt: \"{1}\"", e.LineNumber, e.Element.InnerText));
        }

        /// <summary>
        /// Serialize returns an empty string on failure; the file is then left untouched and false
        /// is returned.
        /// </summary>
        public virtual Boolean SaveToFile(String fileName, out System.Exception exception)
        {
            exception = null;

            try
            {
                String xmlString = this.Serialize();

                if (String.IsNullOrEmpty(xmlString))
                {
                    throw new InvalidOperationException("Serialization produced no output.");
                }

                FileInfo fi = new FileInfo(fileName);

                // CreateText creates or overwrites the file, and WriteLine adds a line break after
                // the XML.
                StreamWriter sw = fi.CreateText();

                sw.WriteLine(xmlString);

                sw.Close();

                return true;
            }
            catch (System.Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        /// <summary>
        /// Errors from opening or reading the file come back in exception; the parse result and
        /// parse errors come from Deserialize.
        /// </summary>
        public static Boolean LoadFromFile(String fileName, out tgGAEBQD obj, out System.Exception exception, LoadStatistics loadStatistics)
        {
            exception = null;
            obj = null;

            try
            {
                FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);

                StreamReader sr = new StreamReader(fs);

                String fileContent = sr.ReadToEnd();

                sr.Close();

                fs.Close();

                return tgGAEBQD.Deserialize(fileContent, out obj, out exception, loadStatistics);
            }
            catch (System.Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        /// <summary>
        /// The Unknown handlers read this field. It is non-null only while Deserialize runs.
        /// </summary>
        private static LoadStatistics _loadStatistics;
        
        /// <summary>
        /// Empty prefixes make top-level items start their OZ with their own RNoPart. Returns null
        /// when there is no quantity determination; otherwise returns whatever QtyDeterm.BuildOZ
        /// returns.
        /// </summary>
        public DoubleInt BuildOZ()
        {
            // to init the OZ
            DoubleInt ret = null;
            String ozPart = "";
            String normalizedOzPart = "";

            if (this.QtyDeterm != null)
            {
                ret = this.QtyDeterm.BuildOZ(ozPart, normalizedOzPart);
            }

            return ret;
        }

    }
}
