using System;
using System.IO;
using FenveLin.Import;
using FenveLin.Tools;

namespace FenveLin
{
    public partial class GAEB_XML_Handler
    {
        #region Files

        /// <summary>
        /// True while a bill of quantities, an offer alone or a quantity takeoff alone is loaded.
        /// </summary>
        public bool IsFileOpen => _myGAEB != null || _myGAEBx31 != null;

        /// <summary>
        /// Number of fill-in fields still open in the loaded document.
        /// </summary>
        public int OpenFillableItems => _dataContext?.OpenFillableItems ?? 0;

        /// <summary>
        /// Drops the loaded document and every file reference, so the handler is as after
        /// construction. The file mutex stays with the caller, which replaces it on the next open.
        /// </summary>
        public void Close()
        {
            ParserGlobals.Instance.FileLog.LogInfo("Close", _currentMainFile ?? _currentAdditionalFile);

            _myGAEB = null;
            _myGAEBx31 = null;

            CurrentMainFile = null;
            CurrentMainFileInfo = null;
            CurrentAdditionalFile = null;
            _currentAdditionalFileInfo = null;
            LastLoadedAdditionalFile = null;

            _saveInfo = new SaveInfo();
            _loadStatistics = null;
            _infoClassObject = null;

            ParserGlobals.Instance.CurrentState = State.NoFileOpen;

            DataClass root = new DataClass(_vatRateCenter);
            root.Name = "Root";
            DataContext = root;
        }

        /// <summary>
        /// Saves the current content to the file it came from: a quantity takeoff (x31) for an
        /// order, a d84 for a GAEB 90 tender, an x84 otherwise. statusMessage carries the warning
        /// or error text of the x31 save.
        /// </summary>
        public bool Save(bool saveAsCompoundXml, out string statusMessage)
        {
            statusMessage = null;

            if (_myGAEB == null || string.IsNullOrEmpty(_currentAdditionalFile))
            {
                return false;
            }

            if (_myGAEB.IsDA86() == true)
            {
                return SaveX31ToFile(_currentAdditionalFile, out statusMessage);
            }
            else if (_myGAEB.GaebFormatType == InfoClass.GAEBType.GAEB90)
            {
                return SaveD84ToFile(_currentAdditionalFile);
            }
            return SaveX84ToFile(_currentAdditionalFile, saveAsCompoundXml, true);
        }

        /// <summary>
        /// Writes the quantities of the loaded order as a quantity takeoff (x31). On success the
        /// x31 becomes the additional file. serr holds the warning of the conversion or the error
        /// of the write.
        /// </summary>
        public bool SaveX31ToFile(string filePath, out string serr)
        {
            bool doResult = false;
            serr = null;

            try
            {
                ParserGlobals.Instance.FileLog.LogInfo("SaveX31ToFile", filePath);

                string warning = null;
                GaebXmlX31Data.tgGAEBQD x31 = _myGAEB.GetX31(false, ref warning);
                serr = warning;

                if (x31.SaveToFile(filePath, out _saveException))
                {
                    this.CurrentAdditionalFile = filePath;
                    this.CurrentAdditionalFileInfo = new FileInfo(filePath);
                    this.LastLoadedAdditionalFile = filePath;
                    this.DataContext.Edited = false;
                    this.SaveAsNeeded = false;

                    doResult = true;
                    ParserGlobals.Instance.FileLog.LogInfo("File save success!", filePath);
                }
                else
                {
                    ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "SaveX31ToFile", _saveException);
                    serr = "Fehler beim Speichern der Datei \"" + filePath + "\"" + Environment.NewLine
                        + GaebXmlData.StringHelper.Message(_saveException, 3);
                }
            }
            catch (Exception ex)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "Saving file", ex);
                serr = "Fehler beim Speichern der Datei \"" + filePath + "\"" + Environment.NewLine
                    + GaebXmlData.StringHelper.Message(ex, 3);
            }

            return doResult;
        }

        /// <summary>
        /// Writes an x86 next to the loaded document; the loaded files stay as they are. asCompound
        /// writes the whole order built from the priced tender, otherwise the bill of the loaded
        /// order is written.
        /// </summary>
        public bool SaveX86ToFile(string filePath, LoadStatistics.LoadStatistics loadStatistics, bool asCompound)
        {
            return SaveFile("SaveX86ToFile", filePath, () =>
            {
                if (loadStatistics == null)
                {
                    loadStatistics = new LoadStatistics.LoadStatistics();
                }
                GaebXmlData.tgGAEB x86 = asCompound ? _myGAEB.GetX86(loadStatistics) : _myGAEB.GetX86Bill(loadStatistics);
                return x86.SaveToFile(filePath, false, out _saveException);
            });
        }

        /// <summary>
        /// Writes the offer reduced to the priced data (without the tender). Recorded like an
        /// offer saved with SaveX84ToFile.
        /// </summary>
        public bool SaveReducedX84ToFile(string filePath, LoadStatistics.LoadStatistics loadStatistics)
        {
            return SaveFile("SaveReducedX84ToFile", filePath, () =>
            {
                GaebXmlData.tgGAEB x84 = _myGAEB.GetX84(true, loadStatistics ?? new LoadStatistics.LoadStatistics());
                x84.GAEBBackup = null;
                x84.CleanX84BeforeSave();

                if (!x84.SaveToFile(filePath, true, out _saveException))
                {
                    return false;
                }
                this.CurrentAdditionalFile = filePath;
                this.CurrentAdditionalFileInfo = new FileInfo(filePath);
                this.SaveDA84FileAsCompound = false;
                this.DataContext.Edited = false;
                this.SaveAsNeeded = false;
                return true;
            });
        }

        /// <summary>
        /// Writes the loaded document reduced (as C_GaebXmlToReducedXml does for a string); the
        /// loaded files stay as they are. conserveIDs keeps the GAEB IDs of the source.
        /// </summary>
        public bool SaveReducedXMLToFile(string filePath, LoadStatistics.LoadStatistics loadStatistics, bool conserveIDs)
        {
            return SaveFile("SaveReducedXMLToFile", filePath, () =>
            {
                InfoClass infoClass = new InfoClass(loadStatistics, _vatRateCenter, _myGAEB.MainFileType, InfoClass.FileLoadedType.none, _myGAEB.GaebFormatType);
                infoClass.ConserveIDs = conserveIDs;
                GaebXmlData.tgGAEB reducedGAEB = _myGAEB.GetReducedXML(loadStatistics, infoClass);
                reducedGAEB.GAEBBackup = null;
                return reducedGAEB.SaveToFile(filePath, false, out _saveException);
            });
        }

        /// <summary>
        /// Logs a save under the name of the calling method, runs write (true when the file was
        /// written; else the reason is in _saveException) and logs its outcome or its exception.
        /// </summary>
        private bool SaveFile(string method, string filePath, Func<bool> write)
        {
            bool doResult = false;

            try
            {
                ParserGlobals.Instance.FileLog.LogInfo(method, filePath);

                if (write())
                {
                    doResult = true;
                    ParserGlobals.Instance.FileLog.LogInfo("File save success!", filePath);
                }
                else
                {
                    ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, method, _saveException);
                }
            }
            catch (Exception ex)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "Saving file", ex);
            }

            return doResult;
        }

        /// <summary>
        /// Checks whether the OZ mask of the loaded document fits GAEB 90.
        /// </summary>
        public OzMask.CompatibilityError CheckGaebXMLBoQBkdn()
        {
            return _myGAEB.CheckGaebXMLBoQBkdn();
        }

        /// <summary>
        /// File name (without folder and extension) proposed for the Excel export: that of the
        /// offer when one is loaded, else that of the tender.
        /// </summary>
        public string MatchingXLSName()
        {
            string source = !string.IsNullOrEmpty(_currentAdditionalFile) ? _currentAdditionalFile : _currentMainFile;
            return string.IsNullOrEmpty(source) ? string.Empty : Path.GetFileNameWithoutExtension(source);
        }

        #region partner files
        // A partner file lies in the same folder under the same name; only the phase in the
        // extension differs (Bau.x83 / Bau.x84, Bau.d83 / Bau.d84). Quantity takeoffs are named
        // after their order with a suffix (Bau.x86 / "Bau Abschlag 03.x31").

        /// <summary>
        /// The offer (x84 / d84) belonging to a tender (x83 / d83), or null.
        /// </summary>
        public static string MatchingDA84Name(string filePath)
        {
            return MatchingPhaseName(filePath, "83", "84");
        }

        public static bool MatchingDA84Exists(string filePath)
        {
            return MatchingDA84Name(filePath) != null;
        }

        /// <summary>
        /// The tender (x83 / d83) belonging to an offer (x84 / d84), or null.
        /// </summary>
        public static string MatchingDA83Name(string filePath)
        {
            return MatchingPhaseName(filePath, "84", "83");
        }

        public static bool MatchingDA83Exists(string filePath)
        {
            return MatchingDA83Name(filePath) != null;
        }

        /// <summary>
        /// The order (x86) a quantity takeoff (x31) was named after: the x86 in the same folder
        /// whose name starts the x31's name, the longest such name if several do; or null.
        /// </summary>
        public static string MatchingDA86Name(string filePath)
        {
            string ret = null;
            try
            {
                string name31 = Path.GetFileNameWithoutExtension(filePath);
                string folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
                foreach (string file86 in Directory.GetFiles(folder, "*.x86"))
                {
                    string name86 = Path.GetFileNameWithoutExtension(file86);
                    if (name31.StartsWith(name86, StringComparison.OrdinalIgnoreCase)
                        && (ret == null || name86.Length > Path.GetFileNameWithoutExtension(ret).Length))
                    {
                        ret = file86;
                    }
                }
            }
            catch (Exception ex)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "MatchingDA86Name", ex);
            }
            return ret;
        }

        public static bool MatchingDA86Exists(string filePath)
        {
            return MatchingDA86Name(filePath) != null;
        }

        /// <summary>
        /// True if a quantity takeoff named after the order exists next to it (Bau.x86 ->
        /// Bau*.x31), the files the load dialog then offers.
        /// </summary>
        public static bool MatchingDA31Exist(string filePath)
        {
            try
            {
                string name86 = Path.GetFileNameWithoutExtension(filePath);
                string folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
                return Directory.GetFiles(folder, name86 + "*.x31").Length > 0;
            }
            catch (Exception ex)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "MatchingDA31Exist", ex);
            }
            return false;
        }

        /// <summary>
        /// Swaps the phase of an x/d extension, keeping its letter and case (.X83 -> .X84), and
        /// returns the path if that file exists.
        /// </summary>
        private static string MatchingPhaseName(string filePath, string fromPhase, string toPhase)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }
            string extension = Path.GetExtension(filePath);
            if (extension.Length != 4 || extension.Substring(2) != fromPhase
                || "xXdD".IndexOf(extension[1]) < 0)
            {
                return null;
            }
            string partner = Path.ChangeExtension(filePath, extension.Substring(0, 2) + toPhase);
            return File.Exists(partner) ? partner : null;
        }
        #endregion partner files

        #endregion Files
    }
}
