/*
 * Loads additional offer files into an already opened GAEB document and reports each load as a
 * LoadStatistics object. It also holds the file paths and save settings that describe the current
 * session. LoadAdditionalOffer classifies the file with FileType, then either builds an error-only
 * statistics object or hands off to an opener. OpenCsvFile and OpenD84File need _myGAEB to be
 * loaded first. On success they record LastLoadedAdditionalFile and call UpdateDataContext. The
 * two statistics serializers set their Write flags from the license and from
 * ParserGlobals.Instance.MainFileType, so they reflect whatever main file type the last successful
 * load wrote there. Changes to CurrentAdditionalFile, CurrentAdditionalFileInfo and DataContext
 * raise PropertyChanged; the other setters stay silent.
 */
using BimBase;
using GaebXmlData;
using GaebXmlX31Data;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Xml.Schema;
using System.Xml.Serialization;
using FenveLin.Import;
using FenveLin.LoadStatistics;
using FenveLin.Tools;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FenveLin
{
    public partial class GAEB_XML_Handler : INotifyPropertyChanged
    {
        /// <summary>
        /// File type tokens compared by plain string equality in LoadAdditionalOffer. GAEBXML and
        /// GAEBXMLX31 lead to the XML openers, while UNKNOWN, GAEB2000, OTHERXML and SAPXML always
        /// end in an error-only result there.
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
        /// Builds a single line of the form "name version: path" from the program name and the
        /// version and assembly path held in ParserGlobals.
        /// </summary>
        public static string SayHello()
        {
            string name = GaebXmlData.tgGAEBInfo.OwnProgramName;
            string version = ParserGlobals.Instance.VersionStringLong;
            string path = ParserGlobals.Instance.AssemblyPath;
            return $"{name} {version}: {path}";
        }

        /// <summary>
        /// Returns its argument unchanged, null included.
        /// </summary>
        public string ReturnOneString(string input)
        {
            return input;
        }

        /// <summary>
        /// The opened main document. OpenCsvFile and OpenD84File refuse to import while it is null,
        /// and LoadAdditionalOffer reads its GaebFormatType to choose the GAEB 90 route.
        /// </summary>
        private tgGAEB _myGAEB;
        private tgGAEBQD _myGAEBx31;
        //Main File => DX0 Files (X13, X11, X12, X81 ...)
        private string _currentMainFile;
        private FileInfo _currentMainFileInfo;
        //Additional File => DA83 Files (X83, X84, X85, X86, X87)
        //null => current content was not saved
        //"" => current content is new and has never been stored
        private string _currentAdditionalFile;
        /// <summary>
        /// Holder for the additional file's FileInfo and its tag flag. It stays null until
        /// CurrentAdditionalFileInfo is first given a non-null value.
        /// </summary>
        private AdditionalFileInfo _currentAdditionalFileInfo;

        /// <summary>
        /// Set by the openers after an import without fatal errors.
        /// CurrentAdditionalFileWithFallback uses it when _currentAdditionalFile is null.
        /// </summary>
        private string _lastLoadedAdditionalFile;

        /// <summary>
        /// Backing store for SaveDA84FileAsCompound, the stored SaveAsNeeded flag, InvoiceType and
        /// SequentialNo. The constructor creates it, so those properties never meet a null holder.
        /// </summary>
        private SaveInfo _saveInfo;

        /// <summary>
        /// Root data object. The openers set its Edited flag after a successful import.
        /// </summary>
        private DataClass _dataContext;
        private Exception _saveException;

        private VatRateCenter _vatRateCenter;

        /// <summary>
        /// Statistics serialized by the string methods below. While it is null, the first method
        /// returns the text of a new empty object and the other two return an empty string.
        /// </summary>
        private LoadStatistics.LoadStatistics _loadStatistics;
        /// <summary>
        /// LoadAdditionalOffer fills this with the file name and a version label before it branches
        /// on the file type.
        /// </summary>
        public BadFileInformation _badFileInformation;

        /// <summary>
        /// Taken from the constructor and stored as given.
        /// </summary>
        public FileOpenMutex _openFileMutex;

        private InfoClass _infoClassObject;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns text even when nothing has been loaded, by falling back to a newly created empty
        /// statistics object. No Write flags are set on this path.
        /// </summary>
        public string LoadStatisticsFromGaebXmlToReducedXml()
        {
            if (_loadStatistics != null)
            {
                return _loadStatistics.ToString();
            }
            else
            {
                return new LoadStatistics.LoadStatistics().ToString();
            }
        }

        public LoadStatistics.LoadStatistics GetLoadStatistics()
        {
            return _loadStatistics;
        }

        /// <summary>
        /// Steps run in a fixed order: set the Write flags, enrich with MyGAEB and this handler,
        /// sort messages, fill counters, then serialize through AsGaebLoadStatistics. The flags are
        /// set first so they are already in place when enrichment and serialization run.
        /// </summary>
        public string NewLoadStatisticsFromGaebXmlToReducedXml()
        {
            if (_loadStatistics != null)
            {
                // Plus statistics follow the license's Plus flag here, whereas
                // GetLoadStatisticsAsString always turns them on.
                if (ParserGlobals.Instance.GlobalCopyProtection.Plus)
                {
                    _loadStatistics.WritePlusStatistics = true;
                }
                else
                {
                    _loadStatistics.WritePlusStatistics = false;
                }

                // An empty string counts as no additional file. For example, a current path of ""
                // gives Write84Data false even if a file was loaded earlier, because the fallback
                // only applies to null.
                if (string.IsNullOrEmpty(CurrentAdditionalFileWithFallback))
                {
                    _loadStatistics.Write84Data = false;
                }
                else
                {
                    _loadStatistics.Write84Data = true;
                }

                // Main file type is whatever the last successful load stored in ParserGlobals;
                // OpenD84File writes it from _myGAEB.MainFileType.
                if (ParserGlobals.Instance.MainFileType == InfoClass.FileLoadedType.x86
                    || ParserGlobals.Instance.MainFileType == InfoClass.FileLoadedType.d86)
                {
                    _loadStatistics.Write86Data = true;
                }
                else
                {
                    _loadStatistics.Write86Data = false;
                }

                // Four main file types enable the 82 data: x82, d82, x85 and d85.
                if (ParserGlobals.Instance.MainFileType == InfoClass.FileLoadedType.x82
                    || ParserGlobals.Instance.MainFileType == InfoClass.FileLoadedType.d82
                    || ParserGlobals.Instance.MainFileType == InfoClass.FileLoadedType.x85
                    || ParserGlobals.Instance.MainFileType == InfoClass.FileLoadedType.d85)
                {
                    _loadStatistics.Write82Data = true;
                }
                else
                {
                    _loadStatistics.Write82Data = false;
                }

                // Sorting comes before FillStatisticCounters, so the counters are computed from
                // the final message list that gets serialized.
                _loadStatistics.EnrichLoadStatisticsWithData(MyGAEB, this);
                _loadStatistics.SortMessages();
                _loadStatistics.FillStatisticCounters();

                string result = LoadStatistics.LoadStatistics.AsGaebLoadStatistics(_loadStatistics).Serialize();

                return result;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Same sequence as NewLoadStatisticsFromGaebXmlToReducedXml, except WritePlusStatistics is
        /// forced to true whatever the license allows.
        /// </summary>
        public string GetLoadStatisticsAsString()
        {
            if (_loadStatistics != null)
            {
                _loadStatistics.WritePlusStatistics = true;
                if (string.IsNullOrEmpty(CurrentAdditionalFileWithFallback))
                {
                    _loadStatistics.Write84Data = false;
                }
                else
                {
                    _loadStatistics.Write84Data = true;
                }

                if (ParserGlobals.Instance.MainFileType == InfoClass.FileLoadedType.x86
                    || ParserGlobals.Instance.MainFileType == InfoClass.FileLoadedType.d86)
                {
                    _loadStatistics.Write86Data = true;
                }
                else
                {
                    _loadStatistics.Write86Data = false;
                }

                if (ParserGlobals.Instance.MainFileType == InfoClass.FileLoadedType.x82
                    || ParserGlobals.Instance.MainFileType == InfoClass.FileLoadedType.d82
                    || ParserGlobals.Instance.MainFileType == InfoClass.FileLoadedType.x85
                    || ParserGlobals.Instance.MainFileType == InfoClass.FileLoadedType.d85)
                {
                    _loadStatistics.Write82Data = true;
                }
                else
                {
                    _loadStatistics.Write82Data = false;
                }

                _loadStatistics.EnrichLoadStatisticsWithData(MyGAEB, this);
                _loadStatistics.SortMessages();
                _loadStatistics.FillStatisticCounters();

                string result = LoadStatistics.LoadStatistics.AsGaebLoadStatistics(_loadStatistics).Serialize();

                return result;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Starts with no main or additional file and no loaded document. _myGAEB and
        /// _loadStatistics stay null until assigned elsewhere, so the openers report the missing
        /// document until then.
        /// </summary>
        public GAEB_XML_Handler(FileOpenMutex fileMutex)
        {
            _currentMainFile = null;
            _currentMainFileInfo = null;

            _currentAdditionalFile = null;
            _currentAdditionalFileInfo = null;

            _lastLoadedAdditionalFile = null;

            _saveInfo = new SaveInfo();

            _vatRateCenter = new VatRateCenter();
            // The data context is built on the same VatRateCenter instance that the VatRateCenter
            // property exposes, so rates seen through either refer to one object.
            _dataContext = new DataClass(_vatRateCenter);
            _dataContext.Name = "Root";

            _badFileInformation = new LoadStatistics.BadFileInformation();

            _openFileMutex = fileMutex;
        }

        /// <summary>
        /// MyGAEB is read-only from outside; MyGAEBx31 can be replaced by any caller.
        /// </summary>
        public tgGAEB MyGAEB => _myGAEB;
        public GaebXmlX31Data.tgGAEBQD MyGAEBx31 { get => _myGAEBx31; set => _myGAEBx31 = value; }

        /// <summary>
        /// Main File => DX0 Files (X13, X11, X12, X81 ...)
        /// </summary>
        public string CurrentMainFile
        {
            get
            {
                return _currentMainFile;
            }
            // Internal setter with no change notification, unlike CurrentAdditionalFile.
            internal set
            {
                _currentMainFile = value;
            }
        }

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
        /// Additional File => DA83 Files (X83, X84, X85, X86, X87)
        /// </summary>
        public string CurrentAdditionalFile
        {
            get
            {
                return _currentAdditionalFile;
            }
            // Strings compare by value, so assigning an equal path raises no notification. Null
            // and "" count as different values.
            internal set
            {
                if (value != _currentAdditionalFile)
                {
                    _currentAdditionalFile = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Returns the current path unless it is null, in which case the last loaded path is used.
        /// For example, current null and last "a.x84" gives "a.x84"; current "" gives "", because
        /// "" is not null.
        /// </summary>
        public string CurrentAdditionalFileWithFallback
        {
            get
            {
                return _currentAdditionalFile ?? _lastLoadedAdditionalFile;
            }
        }

        public string LastLoadedAdditionalFile
        {
            get => _lastLoadedAdditionalFile;
            // Stores only on change and raises no PropertyChanged.
            internal set
            {
                if (value != _lastLoadedAdditionalFile)
                {
                    _lastLoadedAdditionalFile = value;
                }
            }
        }

        public FileInfo CurrentAdditionalFileInfo
        {
            get
            {
                // Null when no holder exists, as well as when the holder's FileInfo is null.
                return _currentAdditionalFileInfo?.FileInfo;
            }
            internal set
            {
                // A holder is created only for a non-null value. Assigning null while no holder
                // exists leaves it absent, because the comparison below is then null against null.
                // Assigning null to an existing holder clears only FileInfo and keeps
                // ContainsMelreLinTag.
                if (value != null && _currentAdditionalFileInfo == null)
                {
                    _currentAdditionalFileInfo = new AdditionalFileInfo();
                }
                // FileInfo has no equality operator, so this is a reference comparison: assigning
                // a new FileInfo for the same path still counts as a change and notifies.
                if (value != _currentAdditionalFileInfo?.FileInfo)
                {
                    _currentAdditionalFileInfo.FileInfo = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Reads null while no holder exists. The setter writes straight into the holder, so a
        /// non-null CurrentAdditionalFileInfo must have been assigned before it.
        /// </summary>
        public bool? AdditionalFileContainsMelreLinTag
        {
            get
            {
                return _currentAdditionalFileInfo?.ContainsMelreLinTag;
            }
            internal set
            {
                _currentAdditionalFileInfo.ContainsMelreLinTag = value;
            }
        }

        public bool SaveDA84FileAsCompound
        {
            get => _saveInfo.SaveDA84FileAsCompound;
            set => _saveInfo.SaveDA84FileAsCompound = value;
        }

        /// <summary>
        /// Reads true when the current additional file is null, when the stored flag is set, or
        /// when both FixedAN and FixedAG are set. The setter stores only the flag, so setting false
        /// can still read back true; for example, with a null current file it stays true.
        /// </summary>
        public bool SaveAsNeeded
        {
            get
            {
                var save = false;
                if (_currentAdditionalFile == null
                    || _saveInfo.SaveAsNeeded
                    || (ParserGlobals.Instance.GlobalCopyProtection.FixedAN && ParserGlobals.Instance.GlobalCopyProtection.FixedAG))
                {
                    save = true;
                }
                return save;
            }
            set => _saveInfo.SaveAsNeeded = value;
        }
        /// <summary>
        /// Pass-through to the save settings holder, like SequentialNo below.
        /// </summary>
        public tgInvoiceHeaderInvoiceType? InvoiceType
        {
            get => _saveInfo.InvoiceType;
            set => _saveInfo.InvoiceType = value;
        }
        public string SequentialNo
        {
            get => _saveInfo.SequentialNo;
            set => _saveInfo.SequentialNo = value;
        }

        public DataClass DataContext
        {
            get
            {
                return _dataContext;
            }
            set
            {
                // Notifies only when a different object is assigned, by reference.
                if (value != _dataContext)
                {
                    _dataContext = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public VatRateCenter VatRateCenter => _vatRateCenter;
        public InfoClass InfoClassObject { get => _infoClassObject; set => _infoClassObject = value; }

        /// <summary>
        /// Classifies filePath, then picks an opener or builds a LoadStatistics whose fatal errors
        /// and quote messages (E1001 to E1009) explain the refusal. The result is stamped with the
        /// loaded path at the end.
        /// </summary>
        public LoadStatistics.LoadStatistics LoadAdditionalOffer(string filePath, bool openCsv)
        {
            LoadStatistics.LoadStatistics loadStatistics = null;

            ParserGlobals.Instance.FileLog.LogInfo("LoadAdditionalOffer", filePath);

            string fileType = GAEB_XML_Handler.FileType(filePath, out Exception ex);

            _badFileInformation.FileName = filePath;
            // Default version label for the bad-file record. Only the GAEB 2000 branch overwrites
            // it.
            _badFileInformation.GaebVersion = "unbekanntes Format";

            // A classification exception takes precedence over the returned type, which is not
            // inspected in that case.
            if (ex != null)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "Opening file", ex);
                loadStatistics = new LoadStatistics.LoadStatistics();
                loadStatistics.AddFatalError("Ladefehler");

                // The user message joins the quoted path and the exception text from
                // StringHelper.Message on a new line. The same text goes to both the fatal error
                // list and the quote message list.
                string message = "Fehler beim Öffnen der Datei \"" + filePath + "\"" + Environment.NewLine + GaebXmlData.StringHelper.Message(ex, 3);
                loadStatistics.AddFatalError(message);
                LoadStatistics.tMessage error = new LoadStatistics.tMessage("E1001", "GAEB_XML_Handler", "GAEB_XML_Handler", "LoadAdditionalOffer()", "Error", "Ladefehler", message, null);
                loadStatistics.MessagesQuote.AddError(error);
            }
            else if (fileType == FILETYPE_UNKNOWN)
            {
                ParserGlobals.Instance.FileLog.Log(LogLevel.Error, "Opening file", FILETYPE_UNKNOWN);
                loadStatistics = new LoadStatistics.LoadStatistics();
                loadStatistics.AddFatalError("Ladefehler");

                string message = "Fehler beim Öffnen der Datei \"" + filePath + "\"" + Environment.NewLine + "Der Dateityp wird nicht unterstützt.";
                loadStatistics.AddFatalError(message);
                LoadStatistics.tMessage error = new LoadStatistics.tMessage("E1002", "GAEB_XML_Handler", "GAEB_XML_Handler", "LoadAdditionalOffer()", "Error", "Ladefehler", message, null);
                loadStatistics.MessagesQuote.AddError(error);

            }
            else if (fileType == FILETYPE_GAEB90)
            {
                // GAEB 90 offers are refused while an editable DA86 is being loaded.
                if (ParserGlobals.Instance.LoadingEditableDA86)
                {
                    loadStatistics = new LoadStatistics.LoadStatistics();
                    loadStatistics.AddFatalError("Ladefehler");

                    string message = "Fehler beim Öffnen der Datei \"" + filePath + "\"" + Environment.NewLine + "GAEB 90 Dateien werden an dieser Stelle nicht unterstützt.";
                    loadStatistics.AddFatalError(message);
                    LoadStatistics.tMessage error = new LoadStatistics.tMessage("E1003", "GAEB_XML_Handler", "GAEB_XML_Handler", "LoadAdditionalOffer()", "Error", "Ladefehler", message, null);
                    loadStatistics.MessagesQuote.AddError(error);
                }
                else
                {
                    // Adding a GAEB 90 offer to a GAEB XML document needs the ThirdPartyDA84
                    // license. With no document, or with a non-XML document, OpenD84File is called
                    // directly and reports any missing document itself.
                    if (_myGAEB != null && _myGAEB.GaebFormatType == InfoClass.GAEBType.GAEBXML)
                    {
                        if (ParserGlobals.Instance.GlobalCopyProtection.ThirdPartyDA84)
                        {
                            loadStatistics = OpenD84File(filePath);
                        }
                        else
                        {
                            loadStatistics = new LoadStatistics.LoadStatistics();
                            loadStatistics.AddFatalError("Ladefehler");

                            // License message shown when a third-party GAEB 90 offer is added
                            // without the required license.
                            string message = "Fehler beim Öffnen der Datei \"" + filePath + "\""
                                + Environment.NewLine + "Sie benötigen eine \"Plus\"-Lizenz, um mit anderen Programmen erstellte Angebote dazu zu laden."
                                + Environment.NewLine + "Für weitere Informationen klicken Sie hier:"
                                + Environment.NewLine + "https://vendor.example/produkt/bietertool/";
                            loadStatistics.AddFatalError(message);
                            LoadStatistics.tMessage error = new LoadStatistics.tMessage("E1004", "GAEB_XML_Handler", "GAEB_XML_Handler", "LoadAdditionalOffer()", "Error", "Ladefehler", message, null);
                            loadStatistics.MessagesQuote.AddError(error);
                        }
                    }
                    else
                    {
                        loadStatistics = OpenD84File(filePath);
                    }
                }
            }
            else if (fileType == FILETYPE_GAEB2000)
            {
                ParserGlobals.Instance.FileLog.Log(LogLevel.Error, "Opening file", FILETYPE_GAEB2000);
                loadStatistics = new LoadStatistics.LoadStatistics();
                loadStatistics.AddFatalError("Ladefehler");

                string message = "Fehler beim Öffnen der Datei \"" + filePath + "\"" + Environment.NewLine + "Der Dateityp GAEB 2000 wird nicht unterstützt.";
                loadStatistics.AddFatalError(message);
                LoadStatistics.tMessage error = new LoadStatistics.tMessage("E1006", "GAEB_XML_Handler", "GAEB_XML_Handler", "LoadAdditionalOffer()", "Error", "Ladefehler", message, null);
                loadStatistics.MessagesQuote.AddError(error);

                // Only this branch records a concrete version on the bad-file record.
                _badFileInformation.GaebVersion = FILETYPE_GAEB2000;
            }
            else if (fileType == FILETYPE_OTHERXML || fileType == FILETYPE_SAPXML)
            {
                // OTHERXML and SAPXML share one error; the log entry names OTHERXML for both.
                ParserGlobals.Instance.FileLog.Log(LogLevel.Error, "Opening file", FILETYPE_OTHERXML);
                loadStatistics = new LoadStatistics.LoadStatistics();
                loadStatistics.AddFatalError("Ladefehler");

                string message = "Fehler beim Öffnen der Datei \"" + filePath + "\"" + Environment.NewLine + "Es ist keine GAEB XML Datei.";
                loadStatistics.AddFatalError(message);
                LoadStatistics.tMessage error = new LoadStatistics.tMessage("E1007", "GAEB_XML_Handler", "GAEB_XML_Handler", "LoadAdditionalOffer()", "Error", "Ladefehler", message, null);
                loadStatistics.MessagesQuote.AddError(error);
            }
            else if (fileType == FILETYPE_GAEBCSV)
            {

                // In editable DA86 mode the external D84 write permission follows the
                // ExcelImportExport license. The openCsv argument alone decides whether the CSV is
                // imported; the two refusal messages differ (E1008 and E1009).
                if (ParserGlobals.Instance.LoadingEditableDA86)
                {
                    if (ParserGlobals.Instance.GlobalCopyProtection.ExcelImportExport)
                    {
                        // Set before the openCsv check, so it takes effect even when the CSV is
                        // then refused.
                        ParserGlobals.Instance.GlobalCopyProtection.D84WriteAllowedExternal = true;
                    }

                    if (openCsv)
                    {
                        loadStatistics = OpenCsvFile(filePath, true);
                    }
                    else
                    {
                        loadStatistics = new LoadStatistics.LoadStatistics();
                        loadStatistics.AddFatalError("Ladefehler");

                        string message = "Fehler beim Öffnen der Datei \"" + filePath + "\"" + Environment.NewLine + "CSV / TXT Dateien werden an dieser Stelle nicht unterstützt.";
                        loadStatistics.AddFatalError(message);
                        LoadStatistics.tMessage error = new LoadStatistics.tMessage("E1008", "GAEB_XML_Handler", "GAEB_XML_Handler", "LoadAdditionalOffer()", "Error", "Ladefehler", message, null);
                        loadStatistics.MessagesQuote.AddError(error);
                    }
                }
                else
                {
                    if (openCsv)
                    {
                        loadStatistics = OpenCsvFile(filePath, false);
                    }
                    else
                    {
                        loadStatistics = new LoadStatistics.LoadStatistics();
                        loadStatistics.AddFatalError("Ladefehler");

                        string message = "Fehler beim Öffnen der Datei \"" + filePath + "\"" + Environment.NewLine + "Der Dateityp CSV wird von Ihrer Lizenz nicht unterstützt.";
                        loadStatistics.AddFatalError(message);
                        LoadStatistics.tMessage error = new LoadStatistics.tMessage("E1009", "GAEB_XML_Handler", "GAEB_XML_Handler", "LoadAdditionalOffer()", "Error", "Ladefehler", message, null);
                        loadStatistics.MessagesQuote.AddError(error);
                    }
                }
            }
            else
            {
                // Any remaining token, normally GAEBXML or GAEBXMLX31, ends here. In editable DA86
                // mode, GAEBXML goes to the X86 opener and every other token to the X31 opener.
                // Outside that mode, X31 goes to its opener and the rest to the X84 opener.
                if (ParserGlobals.Instance.LoadingEditableDA86)
                {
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
                    loadStatistics = OpenX31File(filePath);
                }
                else
                {
                    loadStatistics = OpenX84File(filePath);
                }
            }

            // The result comes from an opener in several branches, so the path is stamped only
            // when an object came back.
            if (loadStatistics != null)
            {
                loadStatistics.Last_file_loaded = filePath;
            }
            return loadStatistics;
        }

        /// <summary>
        /// Needs an open document. ExcelImportData reads the file and supplies the statistics
        /// through its out argument, replacing the object created here, and the import is applied
        /// to _myGAEB only when reading succeeds.
        /// </summary>
        private LoadStatistics.LoadStatistics OpenCsvFile(string filePath, bool Da86OpenForEditing)
        {
            LoadStatistics.LoadStatistics loadStatistics = new LoadStatistics.LoadStatistics();

            if (_myGAEB == null)
            {
                loadStatistics.AddFatalError("Ladefehler");
                string message = "Fehler beim dazu Laden des Angebotes: Kein Leistungsverzeichnis offen";
                loadStatistics.AddFatalError(message);
                LoadStatistics.tMessage error = new LoadStatistics.tMessage("E1010", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenCsvFile()", "Error", "Ladefehler", message, null);
                loadStatistics.MessagesQuote.AddError(error);
            }
            else
            {
                try
                {
                    ParserGlobals.Instance.FileLog.LogInfo("OpenCsvFile", filePath);
                    ExcelImportData excelData = new ExcelImportData();
                    // The out argument aliases this local, so if ReadFromFile throws, the catch
                    // block writes into whatever object the local then holds: the initial one or
                    // one the reader already assigned.
                    if (excelData.ReadFromFile(filePath, out loadStatistics))
                    {
                        _myGAEB.ApplyExcelImport(excelData, loadStatistics);

                        if (!loadStatistics.HasFatalErrors())
                        {
                            LoadStatistics.LoadStatistics newLoadStatistics = new LoadStatistics.LoadStatistics();
                            LastLoadedAdditionalFile = filePath;
                            // The data context is updated with a new empty statistics object and
                            // the loaded type "other", not with the import's statistics that this
                            // method returns.
                            UpdateDataContext(newLoadStatistics, filePath, _myGAEB.MainFileType, InfoClass.FileLoadedType.other, _myGAEB.GaebFormatType);

                            DataContext.Edited = true;
                        }
                    }
                    else
                    {
                        // The OnTop variants place the generic fatal lines ahead of messages the
                        // reader has already recorded. The quote record keeps only the bare file
                        // name, for example "b.csv" from a full path.
                        loadStatistics.AddFatalErrorOnTop("Ladefehler");

                        string message = "Schwerer Fehler beim dazu Laden des Angebotes.";
                        loadStatistics.AddFatalErrorOnTop(message);
                        LoadStatistics.tMessage error = new LoadStatistics.tMessage("E1011", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenCsvFile()", "Error", "Ladefehler", message, null);
                        loadStatistics.MessagesQuote.AddErrorOnTop(error);
                        FileInfo fi = new FileInfo(filePath);
                        loadStatistics.GaebData.FileInformationQuote.FileName = fi != null ? fi.Name : filePath;
                    }
                }
                catch (Exception ex)
                {
                    loadStatistics.AddFatalErrorOnTop("Ladefehler");

                    string message = "Schwerer Fehler beim dazu Laden des Angebotes: " + GaebXmlData.StringHelper.Message(ex, 3);
                    loadStatistics.AddFatalErrorOnTop(message);
                    LoadStatistics.tMessage error = new LoadStatistics.tMessage("E1012", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenCsvFile()", "Error", "Ladefehler", message, null);
                    loadStatistics.MessagesQuote.AddErrorOnTop(error);
                    FileInfo fi = new FileInfo(filePath);
                    loadStatistics.GaebData.FileInformationQuote.FileName = fi != null ? fi.Name : filePath;
                }
            }
            return loadStatistics;
        }

        /// <summary>
        /// Imports a GAEB 90 offer into the open document. It counts the file's lines, compares the
        /// OZ structure with the request, applies the data and then checks the counts. Structure
        /// differences only add warnings (W2181 to W2184); the import goes on in every case.
        /// </summary>
        private LoadStatistics.LoadStatistics OpenD84File(string filePath)
        {
            LoadStatistics.LoadStatistics loadStatistics = new LoadStatistics.LoadStatistics();

            if (_myGAEB == null)
            {
                loadStatistics.AddFatalError("Ladefehler");
                string message = "Fehler beim dazu Laden des Angebotes: Kein Leistungsverzeichnis offen";
                loadStatistics.AddFatalError(message);
                LoadStatistics.tMessage error = new LoadStatistics.tMessage("E1013", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA84File()", "Error", "Ladefehler", message, null);
                loadStatistics.MessagesQuote.AddError(error);
            }
            else
            {
                try
                {
                    ParserGlobals.Instance.FileLog.LogInfo("OpenD84File", filePath);
                    DA90ImportData dA90ImportData = new DA90ImportData();
                    // As in OpenCsvFile, the reader supplies the statistics object through the out
                    // argument.
                    if (dA90ImportData.ReadD84FromFile(filePath, out loadStatistics))
                    {
                        // Counts the file lines that CountLinesFile matches for "23" and stores
                        // the total as the PositionsInFile quote counter; both count checks below
                        // use this value.
                        int positionsInFile = DA90ImportData.CountLinesFile(filePath, "23");
                        loadStatistics.Statistics.SetCounterQuote(CounterTypeEnum.PositionsInFile, positionsInFile);

                        OzMask oZStrukturAngebot = dA90ImportData.OzMask;
                        // The request mask is built from the open document's BoQ breakdown.
                        // SameStructure's result picks at most one warning, and a matching
                        // structure adds none.
                        OzMask oZStrukturAnfrage = OzMask.FromGaebXMLBoQBkdn(_myGAEB.Award.BoQ.BoQInfo.BoQBkdn);
                        tgGAEB.SameStructureReturn returnValue = OzMask.SameStructure(oZStrukturAnfrage, oZStrukturAngebot);

                        if (returnValue == tgGAEB.SameStructureReturn.different)
                        {
                            string message = "Die OZ-Struktur des Angebots passt nicht zum Leistungsverzeichnis." + Environment.NewLine +
                                "OZ Struktur Anfrage: " + oZStrukturAnfrage.AsStringWithDotsAndLot + Environment.NewLine +
                                "OZ Struktur Angebot: " + oZStrukturAngebot.AsStringWithDotsAndLot + Environment.NewLine +
                                "Es wurde dennoch versucht, Angebotsdaten zuzuordnen.";
                            loadStatistics.AddWarning(message);
                            LoadStatistics.tMessage warning = new LoadStatistics.tMessage("W2181", "MelreLin", "GAEB_XML_Handler", "OpenD84File()", "Warning", "Struktur abweichend", message, null);
                            loadStatistics.MessagesQuote.AddWarning(warning);
                        }
                        else if (returnValue == tgGAEB.SameStructureReturn.unknown)
                        {
                            string message = @"Die Strukturinformationen von Ausschreibung (x83) und Angebot (x84) sind nicht vergleichbar." + Environment.NewLine +
                                "Bitte überprüfen Sie aufmerksam das Ergebnis des Importes.";
                            loadStatistics.AddWarning(message);
                            LoadStatistics.tMessage warning = new LoadStatistics.tMessage("W2182", "MelreLin", "GAEB_XML_Handler", "OpenD84File()", "Warning", "Struktur nicht vergleichbar", message, null);
                            loadStatistics.MessagesQuote.AddWarning(warning);
                        }
                        else if (returnValue == tgGAEB.SameStructureReturn.sameExeptLot)
                        {
                            string message = "Die Angebotsdatei enthält kein Loskennzeichen." + Environment.NewLine +
                            "OZ Struktur Anfrage (DA83): " + oZStrukturAnfrage.AsStringWithDots + Environment.NewLine +
                            "OZ Struktur Angebot (DA84): " + oZStrukturAngebot.AsStringWithDots + Environment.NewLine +
                            "Es wurde dennoch versucht, Angebotsdaten zuzuordnen.";
                            loadStatistics.AddWarning(message);
                            LoadStatistics.tMessage warning = new LoadStatistics.tMessage("W2183", "MelreLin", "GAEB_XML_Handler", "OpenD84File()", "Warning", "Angebotsdatei enthält kein Loskennzeichen", message, null);
                            loadStatistics.MessagesQuote.AddWarning(warning);
                        }
                        else if (returnValue == tgGAEB.SameStructureReturn.sameExeptIndexLhs)
                        {
                            string message = "Das Angebot enthält im Gegensatz zum Leistungsverzeichnis Indizes." + Environment.NewLine +
                            "OZ Struktur Anfrage (DA83): " + oZStrukturAnfrage.AsStringWithDots + Environment.NewLine +
                            "OZ Struktur Angebot (DA84): " + oZStrukturAngebot.AsStringWithDots + Environment.NewLine +
                            "Es wurde dennoch versucht, Angebotsdaten zuzuordnen.";
                            loadStatistics.AddWarning(message);
                            LoadStatistics.tMessage warning = new LoadStatistics.tMessage("W2184", "MelreLin", "GAEB_XML_Handler", "OpenD84File()", "Warning", "Angebot enthält Indices", message, null);
                            loadStatistics.MessagesQuote.AddWarning(warning);
                        }
                        else if (returnValue == tgGAEB.SameStructureReturn.sameExeptIndexRhs)
                        {
                            string message = "Das Angebot enthält im Gegensatz zum Leistungsverzeichnis keine Indizes." + Environment.NewLine +
                            "OZ Struktur Anfrage (DA83): " + oZStrukturAnfrage.AsStringWithDots + Environment.NewLine +
                            "OZ Struktur Angebot (DA84): " + oZStrukturAngebot.AsStringWithDots + Environment.NewLine +
                            "Es wurde dennoch versucht, Angebotsdaten zuzuordnen.";
                            loadStatistics.AddWarning(message);
                            LoadStatistics.tMessage warning = new LoadStatistics.tMessage("W2184", "MelreLin", "GAEB_XML_Handler", "OpenD84File()", "Warning", "Angebot enthält Indices", message, null);
                            loadStatistics.MessagesQuote.AddWarning(warning);
                        }

                        // Returns the number of positions actually assigned, which is compared
                        // with the counted lines once no fatal error is present.
                        int positionsApplied = _myGAEB.ApplyDA90Import(dA90ImportData, loadStatistics);

                        if (!loadStatistics.HasFatalErrors())
                        {
                            // A mismatch is reported as an error, not a fatal one, so loading
                            // still completes. For example, 120 counted and 118 applied gives
                            // message E1203.
                            if (positionsApplied != positionsInFile)
                            {
                                string message = string.Format("Die Anzahl zugeordneter Positionen ({0}) stimmt nicht mit der vorgelesenen Anzahl ({1}) überein." + Environment.NewLine + "Bitte überprüfen Sie das Ergebnis des Importes.", positionsApplied, positionsInFile);
                                loadStatistics.AddError(message);
                                LoadStatistics.tMessage error = new LoadStatistics.tMessage("E1203", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenD84File()", "Error", "Einlesen unvollständig", message, null);
                                loadStatistics.MessagesQuote.AddError(error);
                            }

                            // These globals are what the statistics serializers read: MainFileType
                            // decides Write82Data and Write86Data there.
                            ParserGlobals.Instance.CurrentState = State.EditingPrices;
                            ParserGlobals.Instance.MainFileType = _myGAEB.MainFileType;
                            LastLoadedAdditionalFile = filePath;
                            UpdateDataContext(loadStatistics, filePath, _myGAEB.MainFileType, InfoClass.FileLoadedType.d84, _myGAEB.GaebFormatType);

                            // A second plausibility check compares the offer's counted lines with
                            // the request's own position count.
                            if (positionsInFile != _myGAEB.MyInternalInfo.PositionCount)
                            {
                                string message = string.Format($"Die Anzahl an Positionen des Angebots ({positionsInFile}) entspricht nicht der Anzahl der Anfrage ({_myGAEB.MyInternalInfo.PositionCount}). Bitte prüfen Sie, ob das Angebot wirklich zur Anfrage passt.");
                                loadStatistics.AddError(message);
                                LoadStatistics.tMessage error = new LoadStatistics.tMessage("E1214", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX84File()", "Error", "Anzahl Positionen des Angebots entspricht nicht der Anzahl der Anfrage.", message, null);
                                loadStatistics.MessagesQuote.AddError(error);
                            }

                            // For a GAEB 90 main document, the offer becomes the current
                            // additional file and SaveAsNeeded is cleared. The getter then reads
                            // false unless both fixed license flags are set.
                            if (MyGAEB.GaebFormatType == InfoClass.GAEBType.GAEB90)
                            { 
                                //GAEB90-Anbindung soll keine Änderungen am Angebot ermöglichen
                                //sofortiger einfacher Export
                                this.DataContext.Edited = false;
                                this.CurrentAdditionalFile = filePath;
                                this.CurrentAdditionalFileInfo = new FileInfo(filePath);
                                this.SaveAsNeeded = false;
                            }
                            else
                            {
                                // For other formats the current additional file stays as it was,
                                // so SaveAsNeeded keeps reading true while that path is null.
                                this.DataContext.Edited = true;
                            }
                        }
                    }
                    else
                    {
                        // Reading failed: the same on-top fatal entries as in OpenCsvFile, with
                        // the bare file name recorded on the quote.
                        loadStatistics.AddFatalErrorOnTop("Ladefehler");

                        string message = "Schwerer Fehler beim dazu Laden des Angebotes.";
                        loadStatistics.AddFatalErrorOnTop(message);
                        LoadStatistics.tMessage error = new LoadStatistics.tMessage("E1014", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA84File()", "Error", "Ladefehler", message, null);
                        loadStatistics.MessagesQuote.AddErrorOnTop(error);
                        FileInfo fi = new FileInfo(filePath);
                        loadStatistics.GaebData.FileInformationQuote.FileName = fi != null ? fi.Name : filePath;
                    }
                }
                catch (Exception ex)
                {
                    loadStatistics.AddFatalErrorOnTop("Ladefehler");

                    string message = "Schwerer Fehler beim dazu Laden des Angebotes: " + GaebXmlData.StringHelper.Message(ex, 3);
                    loadStatistics.AddFatalErrorOnTop(message);
                    LoadStatistics.tMessage error = new LoadStatistics.tMessage("E1015", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA84File()", "Error", "Ladefehler", message, null);
                    loadStatistics.MessagesQuote.AddErrorOnTop(error);
                    FileInfo fi = new FileInfo(filePath);
                    loadStatistics.GaebData.FileInformationQuote.FileName = fi != null ? fi.Name : filePath;
                }
            }
            return loadStatistics;
        }
    }
}
