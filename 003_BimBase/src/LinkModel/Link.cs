/*
 * Reads a LinkModel XML file and turns it into a lookup from one model's ids to the ids linked to
 * them in the other model. The serializer classes mirror the XML: a LinkModel root holds Link
 * elements, each Link holds Relatum elements with id and m attributes, and any element may carry
 * MetaData. LoadFromFile reads the file as text and passes it to Deserialize, which leaves
 * Entities null. FillEntities must then be called with the two m values to build the
 * LinkFileEntities lookup. These classes are separate from the same-named ones in MMContainer.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

namespace LinkModel
{  
    /// <summary> Einschränkung gemäss LinkModel BSP2.2
    /// Pro Link-Tag wird nur ein Element assoziiert d.h.
    /// von jedem Link sind nur 1 GAEB- <--> 1 IFC-Objekt verlinkt
    /// GAEB:
    /// <gaeb_document>
    ///      <data id="XYZ123"> ...
    /// IFC:
    ///  #12345= IfcDoor(xyz,'#XYZ123:17883',.....)
    /// </summary>
    public class LinkFileEntities
    {
        /// <summary> Der Dictionary-Key entspricht der GaebId, die List<Werte> entspricht den mit der GaebId
        /// verlinkten IfcIds, obwohl Einschränkung auf max 1 pro GaebId gem. LinkModel gegeben ist, gibt es im 
        /// Einzelfall auch eine Liste
        /// </summary>
        private Dictionary<string, List<string>> _entities;

        /// <summary> Anzahl wie viele Links im Linkobjekt vorhanden sind </summary>
        public int Count => _entities.Count;

        public LinkFileEntities()
        {
            _entities = new Dictionary<string, List<string>>();
        }

        /// <summary>
        /// A repeated gaebId appends to its existing list instead of replacing it:
        /// AddEntity("A","1") then AddEntity("A","2") gives A -&gt; [1, 2], and Count stays 1
        /// because it counts keys. Duplicate ifc ids are kept, and a null gaebId makes the
        /// dictionary throw.
        /// </summary>
        public void AddEntity(string gaebId, string ifcId)
        {
            if (_entities.TryGetValue(gaebId, out List<string> list))
            {
                list.Add(ifcId);
            }
            else
            {
                List<string> listNew = new List<string> { ifcId };
                _entities.Add(gaebId, listNew);
            }
        }

        /// <summary>
        /// Answers by key presence only; any key present has a list with at least one id, because
        /// entries are created only by AddEntity.
        /// </summary>
        public bool HasListForGeabId(string gaebId)
        {
            bool result = false;
            if (_entities.TryGetValue(gaebId, out List<string> list))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Returns the stored list itself, so changes made by the caller alter the lookup; returns
        /// null when the id has no entry.
        /// </summary>
        public List<string> GetListForGeabId(string gaebId)
        {
            if (!_entities.TryGetValue(gaebId, out List<string> list))
            {
                list = null;
            }

            return list;
        }

        /// <summary> Übergabe einer Liste mit Geabids, Abholung der zu den Gaebids korrespondierenden IfcIds </summary>
        /// <returns> Liste der IfcIds oder eine leere Liste </returns>
        public List<string> GetListForGeabIds(List<string> gaebIds)
        {
            List<string> result = new List<string>();
            // Ids without an entry are skipped, and results are appended in the order of gaebIds.
            // With A -> [1, 2] and B absent, ["A","B"] gives [1, 2], and an id listed twice adds
            // its links twice.
            foreach (var gaebId in gaebIds)
            {
                if (HasListForGeabId(gaebId))
                {
                    var ifcIds = GetListForGeabId(gaebId);
                    if (ifcIds != null)
                    {
                        result.AddRange(ifcIds);
                    }
                }
            }

            return result;
        }

        /// <summary> Holen aller GaebIds </summary>        
        /// <returns> Liste alle Gaebids</returns>        
        public Dictionary<string, List<string>>.KeyCollection GetAllGaebIds()
        {
            // The key collection is a live view of the dictionary, so later AddEntity calls show
            // up in it.
            return _entities.Keys;
        }
    }

    /// <summary>
    /// Root type of the LinkModel document; Link and formatVersion come from the XML, while
    /// Entities is built afterwards by FillEntities.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute()]
    [System.Xml.Serialization.XmlRootAttribute("LinkModel")]
    public class LinkModel_Type : MetaData_Type
    {      
        private Link_Type[] linkField;

        private LinkModel_TypeFormatVersion formatVersionField;


        [System.Xml.Serialization.XmlElementAttribute("Link")]
        public Link_Type[] Link
        {
            get
            {
                return this.linkField;
            }
            set
            {
                this.linkField = value;
            }
        }
                
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public LinkModel_TypeFormatVersion formatVersion
        {
            get
            {
                return this.formatVersionField;
            }
            set
            {
                this.formatVersionField = value;
            }
        }

        /// <summary>
        /// The constructor sets an empty lookup, but Deserialize clears it to null, so it is usable
        /// only after FillEntities.
        /// </summary>
        public LinkFileEntities Entities { get; set; }

        public LinkModel_Type() 
        {
            Entities = new LinkFileEntities();
        }

        #region Statische Methoden

        /// <summary>
        /// If the file cannot be read, returns false with a new empty model rather than null, and
        /// passes the exception in the out value; parse failures come back the same way from
        /// Deserialize.
        /// </summary>
        public static Boolean LoadFromFile(string fileName, out LinkModel_Type obj, out Exception exception)
        {
            try
            {
                // Öffnet die Datei und liest alle Inhalte in einen String
                var readStream = System.IO.File.OpenRead(fileName);
                StreamReader reader = new StreamReader(readStream);
                string strMultiModelXML = reader.ReadToEnd();
                reader.Close();
                readStream.Close();

                // Übergibt den Inhalt (string) an die die statische Member-Funktion "Deserialize";
                // die Methode Deserialize enthält Attribut out, d.h. Rückgabe != vom Rückgabetyp der Methode
                return Deserialize(strMultiModelXML, out obj, out exception);
            }
            catch (Exception e)
            {
                obj = new LinkModel_Type();
                exception = e;

                return false;
            }
        }

        /// <summary>
        /// Returns true only when the root element is LinkModel and the serializer finishes;
        /// otherwise it returns false, a new empty model and the exception.
        /// </summary>
        public static Boolean Deserialize(string xml, out LinkModel_Type obj, out Exception exception)
        {
            var deserialized = false;
            exception = null;

            try
            {
                // Rückgabewert true wenn keine Fehler aufgetreten sind (deserialized)
                StringReader _TextReader = new StringReader(xml);

                // per definitionem wird in der XMLReaderSettings Instanz  "IgnoreWhitespace" auf false gesetzt !!!
                // im Endeffekt sind alle verfügbaren Properties auch auf den false-Wert gesetzt
                // darüberhinaus wurde das CheckCharaters -Flag auf false gesetzt; sonst würde die CheckValidChars-Methode im XmlReader aufgerufen werden
                XmlReaderSettings setting = new XmlReaderSettings();
                // Comments, processing instructions and whitespace are dropped, and character
                // checking is off, so characters outside the XML range do not make the reader
                // throw.
                setting.IgnoreComments = true;
                setting.IgnoreProcessingInstructions = true;
                setting.IgnoreWhitespace = true;
                setting.CheckCharacters = false;

                using (XmlReader _xmlReader = XmlReader.Create(_TextReader, setting))
                {
                    // XMLReader instanzieren : im Konstruktor wird der Reader auf das erste Element gesetzt 
                    if (_xmlReader.IsStartElement("LinkModel"))
                    {
                        // mit xmlns attribut
                        string xmlns = _xmlReader["xmlns"];

                        // Ein XmlSerializer dient in diesem Fall dazu, die xml-Daten zu deserialisieren                            
                        XmlSerializer _XmlSerializer = new XmlSerializer(typeof(LinkModel_Type), xmlns);

                        // XmlSerializer -> von .NET bitte entwickelt mit vier vordefinierten XmlNode-Events,
                        // hier angebunden (verknüpft) mit 3 managed Event-Handlern 
                        _XmlSerializer.UnknownNode += new XmlNodeEventHandler(serializer_UnknownNode);
                        // The handlers are empty, so unknown nodes, attributes and elements are
                        // skipped without notice; the serializer was created with the root's own
                        // xmlns value, so the document is read whether or not it declares a
                        // default namespace.
                        _XmlSerializer.UnknownAttribute += new XmlAttributeEventHandler(serializer_UnknownAttribute);
                        _XmlSerializer.UnknownElement += new XmlElementEventHandler(serializer_UnknownElement);

                        // "Reader" zur Deserialisierung verwenden
                        obj = (LinkModel_Type)_XmlSerializer.Deserialize(_xmlReader);
                        // Cleared because the lookup must be built for chosen tags by
                        // FillEntities.
                        obj.Entities = null;
                    }
                    else
                    {
                        // A different root goes through the catch below, so the caller gets false
                        // and this message in the exception.
                        throw new Exception("StartElement \"LinkModel\" not found");
                    }
                }
                deserialized = true;
            }
            catch (Exception e)
            {
                obj = new LinkModel_Type();
                exception = e;
                deserialized = false;
            }

            return deserialized;
        }

        private static void serializer_UnknownNode(object sender, XmlNodeEventArgs e)
        {
        }

        private static void serializer_UnknownAttribute(object sender, XmlAttributeEventArgs e)
        {
        }

        private static void serializer_UnknownElement(object sender, XmlElementEventArgs e)
        {
        }

        public int FillEntities(string gaebTag, string ifcTag)
        {
            Entities = new LinkFileEntities();
            // With no Link elements the result is an empty lookup and 0.
            if (Link != null)
            {
                foreach (var link in Link)
                {
                    if (link?.Relatum?.Length > 1)
                    {
                        var gaebId = string.Empty;
                        var ifcId = string.Empty;
                        foreach (var relatum in link.Relatum)
                        {
                            if (relatum.m == gaebTag)
                            {
                                gaebId = relatum.id;
                            }

                            if (relatum.m == ifcTag)
                            {
                                ifcId = relatum.id;
                            }
                        }

                        // A link is dropped when the id on either side is empty or missing.
                        if (!string.IsNullOrEmpty(gaebId) && !string.IsNullOrEmpty(ifcId))
                        {
                            Entities.AddEntity(gaebId, ifcId);
                        }
                    }
                }
            }

            return Entities.Count;
        }
        #endregion
    }

    /// <summary>
    /// One Link element; its Relatum children appear directly inside it, without a wrapper element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class Link_Type : MetaData_Type
    {
        private Relatum_Type[] relatumField;

        [System.Xml.Serialization.XmlElementAttribute("Relatum")]
        public Relatum_Type[] Relatum
        {
            get
            {
                return this.relatumField;
            }
            set
            {
                this.relatumField = value;
            }
        }        
    }

    /// <summary>
    /// One side of a link; FillEntities reads only id and m, while Rate, f and r are carried along.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class Relatum_Type : MetaData_Type
    {
        private Relatum_TypeRate[] rateField;

        private string idField;

        private string mField;

        private string fField;

        private string rField;

        [System.Xml.Serialization.XmlElementAttribute("Rate")]
        public Relatum_TypeRate[] Rate
        {
            get
            {
                return this.rateField;
            }
            set
            {
                this.rateField = value;
            }
        }
     
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }
      
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string m
        {
            get
            {
                return this.mField;
            }
            set
            {
                this.mField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string f
        {
            get
            {
                return this.fField;
            }
            set
            {
                this.fField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string r
        {
            get
            {
                return this.rField;
            }
            set
            {
                this.rField = value;
            }
        }
    }

    /// <summary>
    /// Maps the t, v and m attributes of a Rate element inside a Relatum.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class Relatum_TypeRate
    {

        private string tField;

        private string vField;

        private string mField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string t
        {
            get
            {
                return this.tField;
            }
            set
            {
                this.tField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string v
        {
            get
            {
                return this.vField;
            }
            set
            {
                this.vField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string m
        {
            get
            {
                return this.mField;
            }
            set
            {
                this.mField = value;
            }
        }
    }

    /// <summary>
    /// t starts as "xs:string"; with the DefaultValue attribute, the serializer omits t on write
    /// while it still has that value, and a read without t keeps it.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class Meta_Type
    {

        private string kField;

        private string vField;

        private string tField;

        private string cField;

        public Meta_Type()
        {
            this.tField = "xs:string";
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string k
        {
            get
            {
                return this.kField;
            }
            set
            {
                this.kField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string v
        {
            get
            {
                return this.vField;
            }
            set
            {
                this.vField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("xs:string")]
        public string t
        {
            get
            {
                return this.tField;
            }
            set
            {
                this.tField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string c
        {
            get
            {
                return this.cField;
            }
            set
            {
                this.cField = value;
            }
        }
    }

    /// <summary>
    /// Base for every element that may carry metadata; MetaData is written as a MetaData wrapper
    /// element with one Meta child per entry.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute()]    
    public abstract class MetaData_Type
    {
      
        private Meta_Type[] metaDataField;

        [System.Xml.Serialization.XmlArrayItemAttribute("Meta", IsNullable = false)]
        public Meta_Type[] MetaData
        {
            get
            {
                return this.metaDataField;
            }
            set
            {
                this.metaDataField = value;
            }
        }
    }
}
