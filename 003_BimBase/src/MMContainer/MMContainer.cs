/*
 * Reads MultiModel.xml and collects the files it names: link files, bill-of-quantities files and
 * building-model files. LoadFromFile reads the file as text, and Deserialize maps it onto the
 * serializer classes. FillFileDescriptions then walks LinkModels and ApplicationModels to fill a
 * fresh MultiModelFileContainedFileDescriptions. Application models are sorted by comparing their
 * modelType with the ModelType string of each FileDescriptionList, and only the location of the
 * first data resource of the first model data becomes the file name. The classes here are separate
 * from the same-named ones in the LinkModel namespace.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using System.Collections.Generic;

namespace MMContainer
{
    /// <summary>
    /// Root of MultiModel.xml; ApplicationModels and LinkModels are read from wrapper elements that
    /// hold ApplicationModel and LinkModel children.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute()]
    [System.Xml.Serialization.XmlRootAttribute("MultiModel", IsNullable = false)]
    public class MultiModel_Type : MetaData_Type
    {

        private ApplicationModel_Type[] applicationModelsField;

        private LinkModel_Type[] linkModelsField;

        private string uuidField;

        private MultiModel_TypeFormatVersion formatVersionField;

        private string mmDomainField;

        [System.Xml.Serialization.XmlArrayItemAttribute("ApplicationModel", IsNullable = false)]
        public ApplicationModel_Type[] ApplicationModels
        {
            get
            {
                return this.applicationModelsField;
            }
            set
            {
                this.applicationModelsField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("LinkModel", IsNullable = false)]
        public LinkModel_Type[] LinkModels
        {
            get
            {
                return this.linkModelsField;
            }
            set
            {
                this.linkModelsField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string uuid
        {
            get
            {
                return this.uuidField;
            }
            set
            {
                this.uuidField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MultiModel_TypeFormatVersion formatVersion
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

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "anyURI")]
        public string mmDomain
        {
            get
            {
                return this.mmDomainField;
            }
            set
            {
                this.mmDomainField = value;
            }
        }

        /// <summary>
        /// Not part of the XML; filled only by FillFileDescriptions.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public MultiModelFileContainedFileDescriptions FileDescriptions 
        {
            get;
            set;
        }

        #region Statische Methode

        /// <summary>
        /// If the file cannot be read, returns false and obj stays null, unlike the LinkModel
        /// loader, which returns an empty object.
        /// </summary>
        public static Boolean LoadFromFile(string fileName, out MultiModel_Type obj, out Exception exception)
        {
            obj = null;

            try
            {
                // Datei öffnen
                FileStream rd = System.IO.File.OpenRead(fileName);
                StreamReader reader = new StreamReader(rd);

                string strMultiModelXML = reader.ReadToEnd();

                reader.Close();
                rd.Close();

                return Deserialize(strMultiModelXML, out obj, out exception);
            }
            catch (Exception es)
            {
                exception = es;
                
                return false;
            }
        }

        /// <summary>
        /// A root other than MultiModel skips the serializer and still returns true with obj null,
        /// so callers must check obj; false comes only together with an exception in the out value.
        /// </summary>
        public static Boolean Deserialize(string xml, out MultiModel_Type obj, out Exception exception)
        {
            exception = null;
            obj = null;
            var deserialized = false;

            try
            {
                // Rückgabewert true wenn keine Fehler aufgetreten sind (deserialized)
                StringReader _TextReader = new StringReader(xml);

                // per definitionem wird in der XMLReaderSettings Instanz  "IgnoreWhitespace" auf false gesetzt !!!
                // im Endeffekt sind alle verfügbaren Properties auch auf den false-Wert gesetzt
                // darüberhinaus wurde das CheckCharaters -Flag auf false gesetzt; sonst würde die CheckValidChars-Methode im XmlReader aufgerufen werden
                XmlReaderSettings setting = new XmlReaderSettings();
                // These are the same reader settings as in the link model reader: comments,
                // processing instructions and whitespace are skipped and character checking is
                // off.
                setting.IgnoreComments = true;
                setting.IgnoreProcessingInstructions = true;
                setting.IgnoreWhitespace = true;
                setting.CheckCharacters = false;

                using (XmlReader _xmlReader = XmlReader.Create(_TextReader, setting))
                {
                    // XMLReader instanzieren : im Konstruktor wird der Reader auf das erste Element gesetzt 
                    if (_xmlReader.IsStartElement("MultiModel"))
                    {
                        // mit xmlns attribut
                        string xmlns = _xmlReader["xmlns"];

                        // Ein XmlSerializer dient in diesem Fall dazu, die xml-Daten zu deserialisieren                            
                        XmlSerializer _XmlSerializer = new XmlSerializer(typeof(MultiModel_Type), xmlns);
                        // The serializer uses the root's own xmlns value as its namespace, so the
                        // document's default namespace is accepted; the empty handlers let unknown
                        // content pass without notice.
                        _XmlSerializer.UnknownNode += new XmlNodeEventHandler(SerializerUnknownNode);
                        _XmlSerializer.UnknownAttribute += new XmlAttributeEventHandler(SerializerUnknownAttribute);
                        _XmlSerializer.UnknownElement += new XmlElementEventHandler(SerializerUnknownElement);

                        // "Reader" zur Deserialisierung verwenden
                        obj = _XmlSerializer.Deserialize(_xmlReader) as MultiModel_Type;
                        obj.FileDescriptions = null;
                    }
                }

                deserialized = true;
            }
            catch (Exception ex)
            {
                exception = ex;
                deserialized = false;
            }
            return deserialized;
        }

        // managed deserializer events

        static void SerializerUnknownNode(object sender, XmlNodeEventArgs e)
        {
        }

        static void SerializerUnknownAttribute(object sender, XmlAttributeEventArgs e)
        {
        }

        static void SerializerUnknownElement(object sender, XmlElementEventArgs e)
        {
        }

        #endregion
        #region Öffentliche Methoden

        /// <summary> Allfällige Linkmodelldatei gemäss Erfahrungswert immer in der ersten Stelle
        ///, selbstverständlich kann es auch das Modeell nur den Linkmodell (Anzahl == 1) sein </summary>
        public int FillFileDescriptions()
        {
            // The return value counts only link entries with a location, so it is 0 when
            // MultiModel.xml names building-model or bill-of-quantities files but no link file;
            // the caller treats 0 as no processable content.
            var result = 0;

            // A new container is built on each call, so repeated calls do not accumulate entries.
            FileDescriptions = new MultiModelFileContainedFileDescriptions();

            // LinkModel
            foreach (LinkModel_Type linkModel in LinkModels ?? new LinkModel_Type[0])
            {
                // Entries whose location is null, empty or whitespace are skipped and not counted.
                if (!string.IsNullOrWhiteSpace(linkModel?.location))
                {
                    FileDescriptions.LinkFiles.Add(linkModel.location);
                    result++;
                }
            }

            foreach (ApplicationModel_Type applicationModel in ApplicationModels ?? new ApplicationModel_Type[0])
            {
                // The comparison is exact and case-sensitive against "Building Model"; a modelType
                // that also fails the "Bill of Quantities" test is ignored. Example: id="m1",
                // modelType="Building Model", with first ModelData and first DataRessource
                // location="house.ifc", adds ("house.ifc", "m1").
                if (applicationModel.modelType == FileDescriptions.BuildingModelFiles.ModelType )
                {
                    // BuildingModel
                    var id = applicationModel.id;
                    string resLoc = null; // resourceLoactation - Dateiname

                    // id muss gefüllt sein, bei GAEB muss data.DataRessource[0].location gefüllt sein
                    if (applicationModel.ModelData?.Length > 0
                           && applicationModel.ModelData[0]?.DataRessource?.Length > 0 )
                        resLoc = applicationModel.ModelData[0].DataRessource[0].location;

                    // An entry needs both a non-empty id and a location; further ModelData or
                    // DataRessource entries are never looked at.
                    if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(resLoc))
                    {
                        FileDescriptions.BuildingModelFiles.Add(new MultiModelFileDescription(resLoc, id));
                    }
                }
                else if (applicationModel.modelType == FileDescriptions.BoQFiles.ModelType)
                {
                    // BoQ                    
                    var id = applicationModel.id;
                    string resLoc = null; // resourceLoactation - Dateiname

                    // id muss gefüllt sein, bei GAEB muss data.DataRessource[0].location gefüllt sein
                    if (applicationModel.ModelData?.Length > 0
                           && applicationModel.ModelData[0]?.DataRessource?.Length > 0)
                        resLoc = applicationModel.ModelData[0].DataRessource[0].location;

                    // Bill-of-quantities entries follow the same rule; both lists keep document
                    // order, so First() in the caller picks the earliest entry listed.
                    if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(resLoc))
                    {
                        FileDescriptions.BoQFiles.Add(new MultiModelFileDescription(resLoc, id));
                    }
                }
            }

            return result;
        }

        #endregion
    }

    /// <summary>
    /// One application model; FillFileDescriptions reads its id, modelType and ModelData.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class ApplicationModel_Type : MetaData_Type
    {

        private ModelData_Type[] modelDataField;

        private string idField;

        private string modelTypeField;

        [System.Xml.Serialization.XmlElementAttribute("ModelData")]
        public ModelData_Type[] ModelData
        {
            get
            {
                return this.modelDataField;
            }
            set
            {
                this.modelDataField = value;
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
        public string modelType
        {
            get
            {
                return this.modelTypeField;
            }
            set
            {
                this.modelTypeField = value;
            }
        }
    }

    /// <summary>
    /// Model data of an application model; its DataRessource children appear directly inside it,
    /// and only they are read by FillFileDescriptions.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class ModelData_Type : MetaData_Type
    {

        private DataRessource_Type[] dataRessourceField;

        private string idField;

        private string formatTypeField;

        private string formatVersionField;

        [System.Xml.Serialization.XmlElementAttribute("DataRessource")]
        public DataRessource_Type[] DataRessource
        {
            get
            {
                return this.dataRessourceField;
            }
            set
            {
                this.dataRessourceField = value;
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
        public string formatType
        {
            get
            {
                return this.formatTypeField;
            }
            set
            {
                this.formatTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string formatVersion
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
    }

    /// <summary>
    /// location is declared as anyURI but held as a plain string; FillFileDescriptions uses it as
    /// the file name of a description.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class DataRessource_Type : MetaData_Type
    {

        private string idField;

        private string locationField;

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

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "anyURI")]
        public string location
        {
            get
            {
                return this.locationField;
            }
            set
            {
                this.locationField = value;
            }
        }
    }

    /// <summary>
    /// The XmlInclude attributes make these derived types known to the serializer wherever this
    /// base type is declared.
    /// </summary>
    [XmlInclude(typeof(MultiModel_Type))]
    [XmlInclude(typeof(DataRessource_Type))]
    [XmlInclude(typeof(ModelData_Type))]
    [XmlInclude(typeof(ApplicationModel_Type))]
    [XmlInclude(typeof(LinkModel_Type))]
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

    /// <summary>
    /// Same shape as the metadata entry in the LinkModel namespace, but with the attribute names
    /// key, value, type and category; type starts as "xs:string" and is omitted on write while it
    /// keeps that value.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class Meta_Type
    {

        private string keyField;

        private string valueField;

        private string typeField;

        private string categoryField;

        public Meta_Type()
        {
            this.typeField = "xs:string";
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string key
        {
            get
            {
                return this.keyField;
            }
            set
            {
                this.keyField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("xs:string")]
        public string type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string category
        {
            get
            {
                return this.categoryField;
            }
            set
            {
                this.categoryField = value;
            }
        }
    }

    /// <summary>
    /// Link entry within MultiModel.xml; only location is read, and BimFileHandler combines it with
    /// the extraction folder to reach the link file.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class LinkModel_Type : MetaData_Type
    {

        private string[] linkedModelField;

        private string locationField;

        [System.Xml.Serialization.XmlElementAttribute("LinkedModel")]
        public string[] LinkedModel
        {
            get
            {
                return this.linkedModelField;
            }
            set
            {
                this.linkedModelField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "anyURI")]
        public string location
        {
            get
            {
                return this.locationField;
            }
            set
            {
                this.locationField = value;
            }
        }
    }
    
    /// <summary>
    /// Immutable pair of file name and model id; ToString returns the file name, so any text
    /// formatting of the object shows that name.
    /// </summary>
    public class MultiModelFileDescription
    {
        public string FileName { get; }

        public string Id { get; }

        public MultiModelFileDescription(string name, string id)
        {
            FileName = name;
            Id = id;
        }

        public override string ToString() => FileName; 
    }

    /// <summary>
    /// Holds the three file lists; FillFileDescriptions creates a fresh instance on each call.
    /// </summary>
    public class MultiModelFileContainedFileDescriptions 
    {
        public List<string> LinkFiles { get; set; }

        public FileDescriptionList BoQFiles { get; set; }

        public FileDescriptionList BuildingModelFiles { get; set; }

        public MultiModelFileContainedFileDescriptions()
        {
            LinkFiles = new List<string>();
            // These strings are the modelType values that FillFileDescriptions accepts, so
            // changing them changes which application models are recognized.
            BoQFiles = new FileDescriptionList("Bill of Quantities");
            BuildingModelFiles = new FileDescriptionList("Building Model");
        }

        /// <summary>
        /// Liste der FIleDescriptions, versehen mit dem Modelltype
        /// </summary>                
        public class FileDescriptionList : List<MultiModelFileDescription>
        {
            /// <summary>
            /// Fixed at construction and used as the match key for modelType in
            /// FillFileDescriptions.
            /// </summary>
            public string ModelType { get; }

            public FileDescriptionList(string modelType)
            {
                ModelType = modelType;
            }
        }
    }    
}
