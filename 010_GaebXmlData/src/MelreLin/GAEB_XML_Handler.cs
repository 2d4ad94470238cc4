/*
 * Keeps the currently open GAEB bill of quantities (the main file) and an offer file loaded
 * against it (the additional file). It exposes their paths, the save state and the data context as
 * properties, and raises change notifications for some of them. LoadAdditionalOffer detects the
 * file type and license situation and hands the file to a format-specific opener. The openers
 * merge offer prices into _myGAEB, refresh the data context through UpdateDataContext, and report
 * every outcome in a LoadStatistics object rather than throwing. The class is a partial
 * COM-visible type, so further members live beside this code.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using MelreLin.Tools;
using System.ComponentModel;
using GaebXmlData;
using System.Windows.Forms;
using MelreLin.Import;
using MelreLin.LoadStatistics;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Runtime.InteropServices;


namespace MelreLin
{
    [ClassInterface(ClassInterfaceType.AutoDual), Guid("2547DEAB-9FCC-4a30-AD27-D3EC53B7AF28"), ComVisible(true), ProgId("MelreLin.GAEB_XML_Handler")]
    public partial class GAEB_XML_Handler: INotifyPropertyChanged
    {
        /// <summary>
        /// File type identifiers. LoadAdditionalOffer compares the string returned by FileType
        /// against these constants to pick a loader.
        /// </summary>
        public const string FILETYPE_UNKNOWN = "unknown";
        public const string FILETYPE_GAEB90 = "GAEB90";
        public const string FILETYPE_GAEB2000 = "GAEB2000";
        public const string FILETYPE_GAEBXML = "GAEBXML";
        public const string FILETYPE_GAEBXML_X31 = "GAEBXMLX31";
        public const string FILETYPE_OTHERXML = "OTHERXML";
        public const string FILETYPE_SAPXML = "SAPXML";
        public const string FILETYPE_GAEBCSV = "GAEBCSV";
        public const int FILETYPE_SEARCH_CHARS = 500;

        /// <summary>
        /// The open bill. It stays null until a main file is loaded, and every opener here refuses
        /// with a fatal "no bill of quantities open" error while it is null.
        /// </summary>
        GaebXmlData.tgGAEB _myGAEB;
        GaebXmlX31Data.tgGAEBQD _myGAEBx31;
        /// <summary>
        /// The main file is the opened bill. The additional-file fields describe an offer loaded on
        /// top of it.
        /// </summary>
        string _currentMainFile;
        FileInfo _currentMainFileInfo;
        string _currentAdditionalFile;
        FileInfo _currentAdditionalFileInfo;
        /// <summary>
        /// Set by the CSV import instead of _currentAdditionalFile, and used as a fallback by
        /// CurrentAdditionalFileWithFallback.
        /// </summary>
        string _lastLoadedAdditionalFile;
        /// <summary>
        /// Created in the constructor and never replaced here, so the properties that forward to it
        /// can dereference it without a null check.
        /// </summary>
        SaveInfo _saveInfo;
        DataClass _dataContext;
        Exception _saveException;
        VatRateCenter _vatRateCenter;
        /// <summary>
        /// Read by the two statistics export methods. When it is null, the reduced and new exports
        /// behave differently.
        /// </summary>
        LoadStatistics.LoadStatistics _loadStatistics;
        /// <summary>
        /// Rewritten at the start of every LoadAdditionalOffer call with the path and a default
        /// version text. Only the GAEB 2000 branch replaces that version text.
        /// </summary>
        public BadFileInformation _badFileInformation;
        public System.Threading.Mutex _openFileMutex;
        InfoClass _infoClassObject;

        /// <summary>
        /// Builds "&lt;program name&gt; &lt;long version&gt;: &lt;assembly path&gt;" from the
        /// global program name, version and load path.
        /// </summary>
        public string SayHello()
        {
            string programName = GaebXmlData.tgGAEBInfo.OwnProgramName;
            string versionString = MelreLinGlobals.VersionStringLong();
            string loadPath = MelreLinGlobals.ASSEMBLY_PATH;
            string str3 = string.Format("{0} {1}: {2}", programName, versionString, loadPath);
            return str3;
        } 

        public string ReturnOneString(string input)
        {
            return input;
        }

        /// <summary>
        /// Raised through NotifyPropertyChanged by the setters of CurrentAdditionalFile,
        /// CurrentAdditionalFileInfo and DataContext, and only when the value actually changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns the text of the stored statistics. When none are stored, it returns the text of
        /// a fresh, empty statistics object, so callers get text even before any load.
        /// </summary>
        public string LoadStatisticsFromGaebXmlToReducedXml()
        {
            if (_loadStatistics != null)
            {
                return _loadStatistics.ToString();
            }
            else
            {
                LoadStatistics.LoadStatistics load = new LoadStatistics.LoadStatistics();

                return load.ToString();
            }
        }

        public LoadStatistics.LoadStatistics GetLoadStatistics()
        {
            return _loadStatistics;
        }


        /// <summary>
        /// Returns the stored statistics as serialized GAEB load statistics, or an empty string
        /// when none are stored. Before serializing, it sets two output flags, enriches the object
        /// with data from the open bill, sorts its messages and fills its counters. These steps
        /// change the stored object itself, so repeated calls work on the same instance.
        /// </summary>
        public string NewLoadStatisticsFromGaebXmlToReducedXml()
        {
            if (_loadStatistics != null)
            {
                // The Plus statistics output follows the current license flag on every call, not
                // the state at load time.
                if (MelreLinGlobals.CopyProtection.Plus)
                    _loadStatistics.WritePlusStatistics = true;
                else
                    _loadStatistics.WritePlusStatistics = false;

                // Offer data is written only when an additional file path is set. A null or empty
                // CurrentAdditionalFile turns Write84Data off.
                if (string.IsNullOrEmpty(CurrentAdditionalFile))
                {
                    _loadStatistics.Write84Data = false;
                }
                else
                {
                    _loadStatistics.Write84Data = true;
                }

                // Receives both the current bill and this handler, so the enrichment can draw on
                // handler state as well as on the GAEB data.
                _loadStatistics.EnrichLoadStatisticsWithData(MyGAEB, this);
                _loadStatistics.SortMessages();
                _loadStatistics.FillStatisticCounters();

                // Converts the enriched statistics into the GAEB load statistics form and
                // serializes that form. The conversion happens after the sort and counter steps
                // above.
                return LoadStatistics.LoadStatistics.AsGaebLoadStatistics(_loadStatistics).Serialize();
            }

            return "";
        }

        /// <summary>
        /// Gets GAEB data or null.
        /// </summary>
        public GaebXmlData.tgGAEB MyGAEB
        {
            get
            {
                return _myGAEB;
            }
        }

        /// <summary>
        /// Gets GAEB Data XML 3.1 or null.
        /// </summary>
        public GaebXmlX31Data.tgGAEBQD MyGAEBx31
        {
            get
            {
                return _myGAEBx31;
            }

            // Unlike MyGAEB, the 3.1 data can be replaced from outside through this public setter.
            set
            {
                _myGAEBx31 = value;
            }
        }

        /// <summary>
        /// Gets the path of the current main file or null.
        /// </summary>
        public string CurrentMainFile
        {
            get
            {
                return _currentMainFile;
            }
            // Only code in the same assembly can change the path. COM and other callers see a
            // read-only value.
            internal set
            {
                _currentMainFile = value;
            }
        }

        /// <summary>
        /// Gets the file information of the current main file or null.
        /// </summary>
        public FileInfo CurrentMainFileInfo
        {
            get
            {
                return _currentMainFileInfo;
            }
            internal set
            {
                _currentMainFileInfo = value;
            }
        }

        /// <summary>
        /// Gets the path of the current additional file or null.
        /// </summary>
        public string CurrentAdditionalFile
        {
            get
            {
                return _currentAdditionalFile;
            }
            internal set
            {
                // The equality check suppresses notifications for unchanged values, so assigning
                // the same path twice raises PropertyChanged only once.
                if (value != _currentAdditionalFile)
                {
                    _currentAdditionalFile = value;
                    NotifyPropertyChanged("CurrentAdditionalFile");
                }
            }
        }

        /// <summary>
        /// Prefers the open additional file and otherwise falls back to the last loaded one. After
        /// a CSV import, for example, only LastLoadedAdditionalFile is set, so this returns the CSV
        /// path while CurrentAdditionalFile keeps its previous value, possibly null.
        /// </summary>
        public string CurrentAdditionalFileWithFallback
        {
            get
            {
                return _currentAdditionalFile ?? _lastLoadedAdditionalFile; // solange es offen ist ist in _currentAdditionalFile der Pfad
            }
        }

        public string LastLoadedAdditionalFile
        {
            get { return _lastLoadedAdditionalFile; }
            // Unlike the neighbouring setters, this one raises no PropertyChanged event.
            internal set { if (value != _lastLoadedAdditionalFile) _lastLoadedAdditionalFile = value; }
        }

        /// <summary>
        /// Gets the file information of the current additional file or null.
        /// </summary>
        public FileInfo CurrentAdditionalFileInfo
        {
            get
            {
                return _currentAdditionalFileInfo;
            }
            internal set
            {
                // FileInfo is compared by reference here. A new FileInfo for the same path
                // therefore counts as a change and raises the notification again, as OpenD84File
                // does on each successful load.
                if (value != _currentAdditionalFileInfo)
                {
                    _currentAdditionalFileInfo = value;
                    NotifyPropertyChanged("CurrentAdditionalFileInfo");
                }
            }
        }

        /// <summary>
        /// If true, the .D84-File will also be saved as a compound D85 for the user to make quotations on it.
        /// </summary>
        public bool SaveDA84FileAsCompound
        {
            get
            {
                // Forwards to the save info. Neither this getter nor its setter does any other
                // check.
                return _saveInfo.SaveDA84FileAsCompound;
            }
            internal set
            {
                _saveInfo.SaveDA84FileAsCompound= value;
            }
        }

        /// <summary>
        /// Gets or sets whether there are unsaved changes that require to save.
        /// </summary>
        public bool SaveAsNeeded
        {
            get
            {
                // Reports a needed save whenever no additional file is open, whatever the stored
                // flag says. For example, after OpenD84String sets CurrentAdditionalFile to
                // "string.D84" and the flag to false, this returns false. With a null additional
                // file, it returns true even after SaveAsNeeded = false.
                bool b = false;
                if (_currentAdditionalFile == null || _saveInfo.SaveAsNeeded)
                {
                    b = true;
                }
                return b;
            }
            set
            {
                _saveInfo.SaveAsNeeded = value;
            }
        }

        /// <summary>
        /// Gets or sets the invoice type, that is to be saved.
        /// </summary>
        public tgInvoiceHeaderInvoiceType? InvoiceType
        {
            get
            {
                // Null means no invoice type has been chosen for saving.
                return _saveInfo.InvoiceType;
            }
            set
            {
                _saveInfo.InvoiceType = value;
            }
        }

        /// <summary>
        /// Gets or sets the sequential number, that is to be saved.
        /// </summary>
        public string SequentialNo
        {
            get
            {
                return _saveInfo.SequentialNo;
            }

            set
            {
                _saveInfo.SequentialNo = value;
            }
        }

        /// <summary>
        /// Gets or sets the HTA data context.
        /// </summary>
        public DataClass DataContext
        {
            get
            {
                return _dataContext;
            }
            set
            {
                // The change check is a reference comparison on DataClass. Only assigning a
                // different instance notifies listeners.
                if (value != _dataContext)
                {
                    _dataContext = value;
                    NotifyPropertyChanged("DataContext");
                }
            }
        }

        /// <summary>
        /// Gets the VAT rate.
        /// </summary>
        public VatRateCenter VatRateCenter
        {
            get
            {
                // The same instance is shared with the root DataClass created in the constructor.
                return _vatRateCenter;
            }
        }

        /// <summary>
        /// Gets or sets the info class object.
        /// </summary>
        public InfoClass InfoClassObject
        {
            get
            {
                return _infoClassObject;
            }

            set
            {
                _infoClassObject = value;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public GAEB_XML_Handler()
        {
            _currentMainFile = null;
            _currentMainFileInfo = null;
            _currentAdditionalFile = null;
            _currentAdditionalFileInfo = null;
            _lastLoadedAdditionalFile = null;
            // Creates the save info before anything else so the forwarding properties work right
            // after construction.
            _saveInfo = new SaveInfo();
            // The VAT rate center must exist before the DataClass, which receives it in its
            // constructor.
            _vatRateCenter = new VatRateCenter();
            _dataContext = new DataClass(_vatRateCenter);
            // Names the top node of the data context. Other code may look it up by this name.
            _dataContext.Name = "Root";
            _badFileInformation = new BadFileInformation();
            // Logs the configured temp path once per handler instance.
            MelreLinGlobals.FileLog.LogInfo("GAEB_XML_Handler() temp path is: ", MelreLinGlobals.MELRELIN_TEMP_PATH);
        }

        /// <summary>
        /// Load additional offer.
        /// </summary>
        /// <param name="filePath">Path of file to be loaded.</param>
        /// <param name="openCsv">If true, CSV files are allowed.</param>
        public LoadStatistics.LoadStatistics LoadAdditionalOffer(string filePath, bool openCsv)
        {
            // Always returns a statistics object. Each branch either builds a fatal error result
            // or calls an opener.
            LoadStatistics.LoadStatistics loadStatistics = null;
            Exception exception = null;
            MelreLinGlobals.FileLog.LogInfo("LoadAdditionalOffer", filePath);
            // FileType reports read failures through the out parameter. The exception is checked
            // first, so a failed detection is reported as an open error and never treated as a
            // recognised type.
            string fileType = FileType(filePath, out exception);
            _badFileInformation.FileName = filePath;
            // Default version text for the bad-file record. Only the GAEB 2000 branch replaces it
            // with the detected type.
            _badFileInformation.GaebVersion = "unbekanntes Format";

            if (exception != null)
            {
                MelreLinGlobals.FileLog.LogException(LogLevel.Error, "Opening file", exception);
                // Each refusal branch follows the same pattern. It creates new statistics, adds
                // the generic fatal heading "Ladefehler" and then the detailed message, and adds a
                // tMessage with its own E100x code to the quote messages.
                loadStatistics = new LoadStatistics.LoadStatistics();
                loadStatistics.AddFatalError("Ladefehler");
                string message = "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]" + StringHelper.Message(exception, 3);
                loadStatistics.AddFatalError(message);
                tMessage oneMessage2 = new tMessage("E1001", "GAEB_XML_Handler", "GAEB_XML_Handler", "LoadAdditionalOffer()", "Error", "Ladefehler", message, null);
                loadStatistics.MessagesQuote.AddError(oneMessage2);
            }
            else if (fileType == FILETYPE_UNKNOWN)
            {
                // Reached when detection succeeded but matched no known format.
                MelreLinGlobals.FileLog.Log(LogLevel.Error, "Opening file", FILETYPE_UNKNOWN);
                loadStatistics = new LoadStatistics.LoadStatistics();
                loadStatistics.AddFatalError("Ladefehler");
                string message = "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]Der Dateityp wird nicht unterstützt.";
                loadStatistics.AddFatalError(message);
                tMessage oneMessage3 = new tMessage("E1002", "GAEB_XML_Handler", "GAEB_XML_Handler", "LoadAdditionalOffer()", "Error", "Ladefehler", message, null);
                loadStatistics.MessagesQuote.AddError(oneMessage3);
            }
            else if (fileType == FILETYPE_GAEB90)
            {
                // GAEB 90 offers are refused while an editable DA86 is being loaded (E1003).
                if (MelreLinGlobals.LoadingEditableDA86)
                {
                    loadStatistics = new LoadStatistics.LoadStatistics();
                    loadStatistics.AddFatalError("Ladefehler");
                    string message = "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]GAEB 90 Dateien werden an dieser Stelle nicht unterstützt.";
                    loadStatistics.AddFatalError(message);
                    tMessage oneMessage4 = new tMessage("E1003", "GAEB_XML_Handler", "GAEB_XML_Handler", "LoadAdditionalOffer()", "Error", "Ladefehler", message, null);
                    loadStatistics.MessagesQuote.AddError(oneMessage4);
                }
                else if (_myGAEB != null && _myGAEB.GaebFormatType == InfoClass.GAEBType.GAEBXML)
                {
                    // Loading a GAEB 90 offer into an open GAEB XML bill needs the ThirdPartyDA84
                    // license flag. Without it, error E1004 is returned and nothing is opened.
                    if (MelreLinGlobals.CopyProtection.ThirdPartyDA84)
                    {
                        loadStatistics = OpenD84File(filePath);
                    }
                    else
                    {
                        loadStatistics = new LoadStatistics.LoadStatistics();
                        loadStatistics.AddFatalError("Ladefehler");
                        string message = "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]Sie benötigen eine \"Plus\"-Lizenz, um mit anderen Programmen erstellte Angebote dazu zu laden.[nl]Für weitere Informationen klicken Sie hier:[nl]http://www.vendor.example/xml-handwerker-preisvergleich.php";
                        loadStatistics.AddFatalError(message);
                        tMessage oneMessage5 = new tMessage("E1004", "GAEB_XML_Handler", "GAEB_XML_Handler", "LoadAdditionalOffer()", "Error", "Ladefehler", message, null);
                        loadStatistics.MessagesQuote.AddError(oneMessage5);
                    }
                }
                else
                {
                    // Reached when no bill is open or the open bill is not GAEB XML. With no bill,
                    // OpenD84File itself returns fatal error E1013.
                    loadStatistics = OpenD84File(filePath);
                }

            }
            else if (fileType == FILETYPE_GAEB2000)
            {
                MelreLinGlobals.FileLog.Log(LogLevel.Error, "Opening file", FILETYPE_GAEB2000);
                loadStatistics = new LoadStatistics.LoadStatistics();
                loadStatistics.AddFatalError("Ladefehler");
                string message = "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]Der Dateityp GAEB 2000 wird nicht unterstützt.";
                loadStatistics.AddFatalError(message);
                tMessage oneMessage6 = new tMessage("E1006", "GAEB_XML_Handler", "GAEB_XML_Handler", "LoadAdditionalOffer()", "Error", "Ladefehler", message, null);
                loadStatistics.MessagesQuote.AddError(oneMessage6);
                // The only branch that records a concrete GAEB version in the bad-file
                // information.
                _badFileInformation.GaebVersion = FILETYPE_GAEB2000;
            }
            else if (fileType == FILETYPE_OTHERXML || fileType == FILETYPE_SAPXML)
            {
                // SAP XML and other XML share one refusal message (E1007). The log entry names
                // FILETYPE_OTHERXML in both cases.
                MelreLinGlobals.FileLog.Log(LogLevel.Error, "Opening file", FILETYPE_OTHERXML);
                loadStatistics = new LoadStatistics.LoadStatistics();
                loadStatistics.AddFatalError("Ladefehler");
                string message = "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]Es ist keine GAEB XML Datei.";
                loadStatistics.AddFatalError(message);
                tMessage oneMessage7 = new tMessage("E1007", "GAEB_XML_Handler", "GAEB_XML_Handler", "LoadAdditionalOffer()", "Error", "Ladefehler", message, null);
                loadStatistics.MessagesQuote.AddError(oneMessage7);
            }
            else if (fileType == FILETYPE_GAEBCSV)
            {
                if (MelreLinGlobals.LoadingEditableDA86)
                {
                    // With the Excel import/export license, external D84 writing is enabled as a
                    // side effect of loading a CSV while a DA86 is being edited. This happens
                    // whether or not openCsv allows the load.
                    if (MelreLinGlobals.CopyProtection.ExcelImportExport)
                    {
                        MelreLinGlobals.CopyProtection.D84WriteAllowedExternal = true;
                    }

                    // openCsv decides whether CSV is accepted. The second argument to OpenCsvFile
                    // tells it whether a DA86 is open for editing.
                    if (openCsv)
                    {
                        loadStatistics = OpenCsvFile(filePath, true);
                    }
                    else
                    {
                        loadStatistics = new LoadStatistics.LoadStatistics();
                        loadStatistics.AddFatalError("Ladefehler");
                        string message = "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]CSV / TXT Dateien werden an dieser Stelle nicht unterstützt.";
                        loadStatistics.AddFatalError(message);
                        tMessage oneMessage8 = new tMessage("E1008", "GAEB_XML_Handler", "GAEB_XML_Handler", "LoadAdditionalOffer()", "Error", "Ladefehler", message, null);
                        loadStatistics.MessagesQuote.AddError(oneMessage8);
                    }
                }
                else
                {
                    // Outside DA86 editing, the same openCsv switch applies, but the refusal text
                    // (E1009) refers to the license instead.
                    if (openCsv)
                    {
                        loadStatistics = OpenCsvFile(filePath, false);
                    }
                    else
                    {
                        loadStatistics = new LoadStatistics.LoadStatistics();
                        loadStatistics.AddFatalError("Ladefehler");
                        string message = "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]Der Dateityp CSV wird von Ihrer Lizenz nicht unterstützt.";
                        loadStatistics.AddFatalError(message);
                        tMessage oneMessage9 = new tMessage("E1009", "GAEB_XML_Handler", "GAEB_XML_Handler", "LoadAdditionalOffer()", "Error", "Ladefehler", message, null);
                        loadStatistics.MessagesQuote.AddError(oneMessage9);
                    }
                }
            }
            else if (MelreLinGlobals.LoadingEditableDA86)
            {
                // When an editable DA86 is loading, plain GAEB XML goes to the X86 opener and
                // every other remaining type goes to the 3.1 opener.
                if (fileType == FILETYPE_GAEBXML)
                {
                    loadStatistics = OpenAdditionalX86File(filePath);
                }
                else
                {
                    loadStatistics = OpenX31File(filePath);
                }
            }
            else if (fileType == FILETYPE_GAEBXML_X31)
            {
                // Outside DA86 editing, 3.1 files get their own opener. Plain GAEB XML and any
                // unmatched type string fall through to OpenX84File.
                loadStatistics = OpenX31File(filePath);
            }
            else
            {
                loadStatistics = OpenX84File(filePath);
            }

            // Records the loaded path on the result. The check guards against an opener returning
            // null.
            if (loadStatistics != null)
            {
                loadStatistics.Last_file_loaded = filePath;
            }
            return loadStatistics;
        }

        /// <summary>
        /// Open file in CSV format.
        /// </summary>
        /// <param name="filePath">Path of file to be opened.</param>
        /// <param name="Da86OpenForEditing">Indicates whether DA86 files may be edited.</param>
        /// <returns>Returns load statistics.</returns>
        LoadStatistics.LoadStatistics OpenCsvFile(string filePath, bool Da86OpenForEditing)
        {
            // Returned unchanged only when no bill is open. Otherwise ReadFromFile supplies the
            // statistics through its out parameter.
            LoadStatistics.LoadStatistics loadStatistics = new LoadStatistics.LoadStatistics();

            // A CSV import only fills prices into an existing bill, so it needs _myGAEB to be
            // open.
            if (_myGAEB != null)
            {
                try
                {
                    MelreLinGlobals.FileLog.LogInfo("OpenCsvFile", filePath);
                    ExcelImportData excelImportData = new ExcelImportData();

                    // On success, the Excel data is applied to the bill and its messages go into
                    // the statistics ReadFromFile returned.
                    if (excelImportData.ReadFromFile(filePath, out loadStatistics))
                    {
                        _myGAEB.ApplyExcelImport(excelImportData, loadStatistics);

                        // Follow-up steps run only when neither reading nor applying produced a
                        // fatal error.
                        if (!loadStatistics.HasFatalErrors())
                        {
                            // UpdateDataContext gets its own empty statistics object. As a result,
                            // the import's messages stay only in the returned object.
                            var los = new LoadStatistics.LoadStatistics();
                            // Only LastLoadedAdditionalFile is set. CurrentAdditionalFile keeps
                            // its old value, so SaveAsNeeded and CurrentAdditionalFileWithFallback
                            // see the CSV differently from a D84 load.
                            LastLoadedAdditionalFile = filePath;
                            UpdateDataContext(los, filePath, _myGAEB.MainFileType, InfoClass.FileLoadedType.other, _myGAEB.GaebFormatType, null);
                            // Marks the data context as edited after the import.
                            DataContext.Edited = true;
                        }
                    }
                    else
                    {
                        // The OnTop variants place the fatal heading and message ahead of any
                        // messages ReadFromFile had already collected (E1011).
                        loadStatistics.AddFatalErrorOnTop("Ladefehler");
                        string message = "Schwerer Fehler beim dazu Laden des Angebotes.";
                        loadStatistics.AddFatalErrorOnTop(message);
                        tMessage oneMessage = new tMessage("E1011", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenCsvFile()", "Error", "Ladefehler", message, null);
                        loadStatistics.MessagesQuote.AddErrorOnTop(oneMessage);
                        FileInfo file2 = new FileInfo(filePath);
                        // Stores only the file name, without its directory, in the quote's file
                        // information so the failed file is named in the result.
                        loadStatistics.GaebData.FileInformationQuote.FileName = (file2 != null ? file2.Name : filePath);
                    }
                }
                catch (System.Exception ex3)
                {
                    // Any exception from reading or applying becomes fatal error E1012, with the
                    // exception text included in the message.
                    loadStatistics.AddFatalErrorOnTop("Ladefehler");
                    string message = string.Format("Schwerer Fehler beim dazu Laden des Angebotes: {0}", StringHelper.Message(ex3, 3));
                    loadStatistics.AddFatalErrorOnTop(message);
                    tMessage oneMessage = new tMessage("E1012", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenCsvFile()", "Error", "Ladefehler", message, null);
                    loadStatistics.MessagesQuote.AddErrorOnTop(oneMessage);
                    FileInfo file2 = new FileInfo(filePath);
                    loadStatistics.GaebData.FileInformationQuote.FileName = (file2 != null ? file2.Name : filePath);
                }
            }
            else
            {
                // No bill is open, so nothing is read and error E1010 is reported.
                loadStatistics.AddFatalError("Ladefehler");
                string message = "Fehler beim dazu Laden des Angebotes: Kein Leistungsverzeichnis offen";
                loadStatistics.AddFatalError(message);
                tMessage oneMessage = new tMessage("E1010", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenCsvFile()", "Error", "Ladefehler", message, null);
                loadStatistics.MessagesQuote.AddError(oneMessage);
            }

            return loadStatistics;
        }

        /// <summary>
        /// Open file in GAEB 90 format.
        /// </summary>
        /// <param name="filePath">Path of file to be opened.</param>
        /// <returns>Returns load statistics.</returns>
        LoadStatistics.LoadStatistics OpenD84File(string filePath)
        {
            // Used as is only when no bill is open. Otherwise ReadD84FromFile replaces it through
            // its out parameter.
            LoadStatistics.LoadStatistics loadStatistics = new LoadStatistics.LoadStatistics();

            if (_myGAEB != null)
            {
                try
                {
                    MelreLinGlobals.FileLog.LogInfo("OpenD84File", filePath);
                    DA90ImportData interpreter = new DA90ImportData();

                    // Reads the GAEB 90 offer into the interpreter. Structure checks and the merge
                    // run only when this succeeds.
                    if (interpreter.ReadD84FromFile(filePath, out loadStatistics))
                    {
                        // Counts the file's lines for record marker "23" and stores the result as
                        // the PositionsInFile counter. That count is later compared with the
                        // number of positions actually assigned.
                        int positionsInFile = DA90ImportData.CountLines(filePath, "23");
                        loadStatistics.Statistics.SetCounterQuote(CounterTypeEnum.PositionsInFile, positionsInFile);
                        OzMask ozMaskFromDA84 = interpreter.OzMask;
                        // Builds the bill's OZ mask from its BoQBkdn so it can be compared with
                        // the mask read from the offer.
                        OzMask ozMaskFromGaebXmlBoQBkdn = OzMask.FromGaebXMLBoQBkdn(_myGAEB.Award.BoQ.BoQInfo.BoQBkdn);
                        GaebXmlData.tgGAEB.SameStructureReturn sameStructureResult = OzMask.SameStructure(ozMaskFromGaebXmlBoQBkdn, ozMaskFromDA84);
                        // Each listed mismatch adds a warning with both masks in dotted form, but
                        // the import still continues. Any other comparison result adds no warning.
                        if (sameStructureResult == GaebXmlData.tgGAEB.SameStructureReturn.different)
                        {
                            string message = "Die OZ-Struktur des Angebots passt nicht zum Leistungsverzeichnis.[nl]OZ Struktur Anfrage (DA83): " + ozMaskFromGaebXmlBoQBkdn.AsStringWithDots + "[nl]OZ Struktur Angebot (DA84): " + ozMaskFromDA84.AsStringWithDots + "[nl]Es wurde dennoch versucht, Angebotsdaten zuzuordnen.";
                            loadStatistics.AddWarning(message);
                            tMessage oneMessage2 = new tMessage("W2181", "MelreLin", "GAEB_XML_Handler", "OpenD84File()", "Warning", "OZ-Struktur passt nicht", message, null);
                            loadStatistics.MessagesQuote.AddWarning(oneMessage2);
                        }
                        else if (sameStructureResult == GaebXmlData.tgGAEB.SameStructureReturn.unknown)
                        {
                            // Raised when the two structures cannot be compared at all (W2182).
                            // The user is asked to check the result carefully.
                            string message = "Die Strukturinformationen von Ausschreibung (x83) und Angebot (x84) sind nicht vergleichbar.[nl]Bitte überprüfen Sie aufmerksam das Ergebnis des Importes.";
                            loadStatistics.AddWarning(message);
                            tMessage oneMessage3 = new tMessage("W2182", "MelreLin", "GAEB_XML_Handler", "OpenD84File()", "Warning", "Strukturinformationen nicht vergleichbar", message, null);
                            loadStatistics.MessagesQuote.AddWarning(oneMessage3);
                        }
                        else if (sameStructureResult == GaebXmlData.tgGAEB.SameStructureReturn.sameExeptLot)
                        {
                            // The offer lacks the lot level that the bill has (W2183).
                            string message = "Die Angebotsdatei enthält kein Loskennzeichen.[nl]OZ Struktur Anfrage (DA83): " + ozMaskFromGaebXmlBoQBkdn.AsStringWithDots + "[nl]OZ Struktur Angebot (DA84): " + ozMaskFromDA84.AsStringWithDots + "[nl]Es wurde dennoch versucht, Angebotsdaten zuzuordnen.";
                            loadStatistics.AddWarning(message);
                            tMessage oneMessage3 = new tMessage("W2183", "MelreLin", "GAEB_XML_Handler", "OpenD84File()", "Warning", "Angebotsdatei enthält kein Loskennzeichen", message, null);
                            loadStatistics.MessagesQuote.AddWarning(oneMessage3);
                        }
                        else if (sameStructureResult == GaebXmlData.tgGAEB.SameStructureReturn.sameExeptIndexLhs)
                        {
                            // Per the message, the offer carries indices that the bill does not.
                            string message = "Das Angebot enthält im Gegensatz zum Leistungsverzeichnis Indizes.[nl]OZ Struktur Anfrage (DA83): " + ozMaskFromGaebXmlBoQBkdn.AsStringWithDots + "[nl]OZ Struktur Angebot (DA84): " + ozMaskFromDA84.AsStringWithDots + "[nl]Es wurde dennoch versucht, Angebotsdaten zuzuordnen.";
                            loadStatistics.AddWarning(message);
                            tMessage oneMessage3 = new tMessage("W2184", "MelreLin", "GAEB_XML_Handler", "OpenD84File()", "Warning", "Angebot enthält Indices", message, null);
                            loadStatistics.MessagesQuote.AddWarning(oneMessage3);
                        }
                        else if (sameStructureResult == GaebXmlData.tgGAEB.SameStructureReturn.sameExeptIndexRhs)
                        {
                            // Per the message, the bill carries indices that the offer does not.
                            // The code and title are the same as in the previous case.
                            string message = "Das Angebot enthält im Gegensatz zum Leistungsverzeichnis keine Indizes.[nl]OZ Struktur Anfrage (DA83): " + ozMaskFromGaebXmlBoQBkdn.AsStringWithDots + "[nl]OZ Struktur Angebot (DA84): " + ozMaskFromDA84.AsStringWithDots + "[nl]Es wurde dennoch versucht, Angebotsdaten zuzuordnen.";
                            loadStatistics.AddWarning(message);
                            tMessage oneMessage3 = new tMessage("W2184", "MelreLin", "GAEB_XML_Handler", "OpenD84File()", "Warning", "Angebot enthält Indices", message, null);
                            loadStatistics.MessagesQuote.AddWarning(oneMessage3);
                        }

                        // Merges the offer prices into the bill and returns how many positions
                        // were assigned.
                        int i = _myGAEB.ApplyDA90Import(interpreter, loadStatistics);
                        if (!loadStatistics.HasFatalErrors())
                        {
                            // A count mismatch is reported as a non-fatal error (E1203). For
                            // example, 118 assigned against 120 counted gives "(118) … (120)", and
                            // the load still completes.
                            if (i != positionsInFile)
                            {
                                string message = string.Format("Die Anzahl zugeordneter Positionen ({0}) stimmt nicht mit der vorgelesenen Anzahl ({1}) überein.[nl]Bitte überprüfen Sie das Ergebnis des Importes.", i, positionsInFile);
                                loadStatistics.AddError(message);
                                tMessage oneMessage5 = new tMessage("E1203", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenD84File()", "Error", "Item Count", message, null);
                                loadStatistics.MessagesQuote.AddError(oneMessage5);
                            }

                            // Switches the global state to price editing before the data context
                            // is refreshed for the d84 load.
                            MelreLinGlobals.CurrentState = State.EditingPrices;
                            UpdateDataContext(loadStatistics, filePath, _myGAEB.MainFileType, InfoClass.FileLoadedType.d84, _myGAEB.GaebFormatType, null);
                            // When the bill itself is GAEB 90, the offer becomes the current
                            // additional file and counts as unchanged and saved. For an XML bill,
                            // the merged data counts as edited and the additional file path is
                            // left untouched.
                            if (MyGAEB.GaebFormatType == InfoClass.GAEBType.GAEB90)
                            {
                                DataContext.Edited = false;
                                CurrentAdditionalFile = filePath;
                                CurrentAdditionalFileInfo = new FileInfo(filePath);
                                SaveAsNeeded = false;
                            }
                            else
                            {
                                DataContext.Edited = true;
                            }
                        }

                    }
                    else
                    {
                        // Read failure (E1014). The heading and message are put on top of messages
                        // the reader already added, and the bare file name is recorded.
                        loadStatistics.AddFatalErrorOnTop("Ladefehler");
                        string message = "Schwerer Fehler beim dazu Laden des Angebotes.";
                        loadStatistics.AddFatalErrorOnTop(message);

                        tMessage oneMessage2 = new tMessage("E1014", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA84File()", "Error", "Ladefehler", message, null);
                        loadStatistics.MessagesQuote.AddErrorOnTop(oneMessage2);

                        FileInfo file2 = new FileInfo(filePath);
                        loadStatistics.GaebData.FileInformationQuote.FileName = (file2 != null ? file2.Name : filePath);
                    }
                }
                catch (System.Exception ex3)
                {
                    // Any exception during reading, comparing or merging becomes fatal error E1015
                    // with the exception text.
                    loadStatistics.AddFatalErrorOnTop("Ladefehler");
                    string message = string.Format("Schwerer Fehler beim dazu Laden des Angebotes: {0}", StringHelper.Message(ex3, 3));
                    loadStatistics.AddFatalErrorOnTop(message);
                    tMessage oneMessage = new tMessage("E1015", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA84File()", "Error", "Ladefehler", message, null);
                    loadStatistics.MessagesQuote.AddErrorOnTop(oneMessage);
                    FileInfo file2 = new FileInfo(filePath);
                    loadStatistics.GaebData.FileInformationQuote.FileName = (file2 != null ? file2.Name : filePath);
                }
            }
            else
            {
                // No bill is open, so nothing is read and error E1013 is reported.
                loadStatistics.AddFatalError("Ladefehler");
                string message = "Fehler beim dazu Laden des Angebotes: Kein Leistungsverzeichnis offen";
                loadStatistics.AddFatalError(message);
                tMessage oneMessage2 = new tMessage("E1013", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA84File()", "Error", "Ladefehler", message, null);
                loadStatistics.MessagesQuote.AddError(oneMessage2);
            }

            return loadStatistics;
        }

        /// <summary>
        /// Opens D84 file from string.
        /// </summary>
        /// <param name="fileContent">File content.</param>
        /// <returns>Returns load statistics.</returns>
        LoadStatistics.LoadStatistics OpenD84String(string fileContent)
        {
            // Unlike OpenD84File, the reader fills this same statistics object, and no position
            // count or OZ structure check is done.
            LoadStatistics.LoadStatistics loadStatistics = new LoadStatistics.LoadStatistics();

            if (_myGAEB != null)
            {
                try
                {
                    MelreLinGlobals.FileLog.LogInfo("OpenD84String ", "Start");
                    DA90ImportData interpreter = new DA90ImportData();
                    // The using block disposes the reader after the import, including when an
                    // exception is thrown.
                    using (StringReader reader = new StringReader(fileContent))
                    {
                        if (interpreter.ReadD84FromStream(reader, loadStatistics))
                        {
                            _myGAEB.ApplyDA90Import(interpreter, loadStatistics);
                            if (!loadStatistics.HasFatalErrors())
                            {
                                MelreLinGlobals.CurrentState = State.EditingPrices;
                                // Passes the placeholder "string" as the file path, because no
                                // file exists.
                                UpdateDataContext(loadStatistics, "string", _myGAEB.MainFileType, InfoClass.FileLoadedType.d84, _myGAEB.GaebFormatType, null);
                                if (MyGAEB.GaebFormatType == InfoClass.GAEBType.GAEB90)
                                {
                                    DataContext.Edited = false;
                                    // A GAEB 90 bill gets the placeholder name "string.D84" and a
                                    // null FileInfo. SaveAsNeeded then reads false, because an
                                    // additional file name is set.
                                    CurrentAdditionalFile = "string.D84";
                                    CurrentAdditionalFileInfo = null;
                                    SaveAsNeeded = false;
                                }
                                else
                                {
                                    // For other bill formats, the merge counts as an edit and the
                                    // additional file is left unchanged.
                                    DataContext.Edited = true;
                                }
                            }
                        }
                        else
                        {
                            // Read failure (E1017). The generic heading and message go on top of
                            // the reader's own messages.
                            loadStatistics.AddFatalErrorOnTop("Ladefehler");
                            string message = "Schwerer Fehler beim dazu Laden des Angebotes.";
                            loadStatistics.AddFatalErrorOnTop(message);

                            tMessage oneMessage2 = new tMessage("E1017", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenD84String()", "Error", "Ladefehler", message, null);
                            loadStatistics.MessagesQuote.AddErrorOnTop(oneMessage2);
                        }
                    }
                }
                catch (System.Exception ex3)
                {
                    // Any exception is turned into fatal error E1018 and not rethrown.
                    loadStatistics.AddFatalErrorOnTop("Ladefehler");
                    string message = string.Format("Schwerer Fehler beim dazu Laden des Angebotes: {0}", StringHelper.Message(ex3, 3));
                    loadStatistics.AddFatalErrorOnTop(message);
                    tMessage oneMessage = new tMessage("E1018", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenD84String()", "Error", "Ladefehler", message, null);
                    loadStatistics.MessagesQuote.AddErrorOnTop(oneMessage);
                }
            }
            else
            {
                // No bill is open, so the content is not read and error E1016 is reported.
                loadStatistics.AddFatalError("Ladefehler");
                string message = "Fehler beim dazu Laden des Angebotes: Kein Leistungsverzeichnis offen";
                loadStatistics.AddFatalError(message);
                tMessage oneMessage2 = new tMessage("E1016", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenD84String()", "Error", "Ladefehler", message, null);
                loadStatistics.MessagesQuote.AddError(oneMessage2);
            }

            return loadStatistics;
        }
    }
}
