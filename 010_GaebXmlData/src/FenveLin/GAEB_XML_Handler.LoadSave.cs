/*
 * Loads, reloads and saves the GAEB documents held by the handler: a main file such as an X83/D83
 * price request or an X86 order, and an additional bid file in X84/D84 form. Each loader chooses a
 * path from the type FileType reports and builds a tgGAEB into _myGAEB. It then sets the editing
 * state and main file type on ParserGlobals and refreshes the view through UpdateDataContext. Load
 * failures are caught and reported in the returned LoadStatistics: two fatal errors plus a coded
 * message each. The loaders and savers share _saveException, the CurrentMainFile and
 * CurrentAdditionalFile references, and the SaveDA84FileAsCompound and SaveAsNeeded flags, so a
 * compound X84 written by SaveX84ToFile can later be reopened by ReloadCurrentMainFile.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;

using GaebXmlData;
using FenveLin.LoadStatistics;
using FenveLin.Tools;

using __Msg = FenveLin.LoadStatistics.tMessage;

using FenveLin.Import;

namespace FenveLin
{
    public partial class GAEB_XML_Handler : INotifyPropertyChanged
    {
        #region __LoadSaveMethodes

        /// <summary>
        /// Re-reads CurrentMainFile from disk and replaces _myGAEB, dispatching on the type
        /// FileType reports. Only GAEB 90 and GAEB XML are actually loaded; every other type ends
        /// in a fatal error with its own code in the range E1170 to E1184. CurrentMainFile must be
        /// set before the call, and the caller has to inspect the returned statistics, because load
        /// errors are caught here rather than passed on.
        /// </summary>
        public LoadStatistics.LoadStatistics ReloadCurrentMainFile()
        {
            // One statistics object collects every error of this reload and is returned on each
            // path, including the two early returns.
            LoadStatistics.LoadStatistics theLoadStatistics = new LoadStatistics.LoadStatistics();
            Exception theException = null;
            try
            {

                ParserGlobals.Instance.FileLog.LogInfo("ReloadCurrentMainFile", "begin");

                // Filled before any check so that a failed load can still report which file
                // failed; GaebVersion is narrowed further only in the GAEB 2000 and foreign XML
                // branches.
                _badFileInformation.FileName = CurrentMainFile;
                _badFileInformation.GaebVersion = "unbekanntes Format";

                // FileType reports problems through the out exception instead of throwing, so the
                // exception is tested before the returned type string is trusted.
                string filetype = FileType(this.CurrentMainFile, out theException);

                if (theException != null)
                {

                    string errmsg =
                        "Fehler beim erneuten Öffnen der Datei \"" + this.CurrentMainFile + "\"[nl]" +
                        StringHelper.Message(theException, 3);

                    // Every failure branch follows the same pattern: a generic Ladefehler heading,
                    // then the detailed text, both added as fatal errors, plus a coded message for
                    // the award list; only the code and text differ between branches.
                    theLoadStatistics.AddFatalError("Ladefehler", null);
                    theLoadStatistics.AddFatalError(errmsg, null);

                    __Msg theErrorMessage = new __Msg(
                        "E1170", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", errmsg, null);

                    theLoadStatistics.MessagesAward.AddError(theErrorMessage);

                }
                else if (filetype == GAEB_XML_Handler.FILETYPE_UNKNOWN)
                {
                    string errmsg =
                        "Fehler beim erneuten Öffnen der Datei \"" + this.CurrentMainFile + "\"[nl]" +
                        "Der Dateityp wird nicht unterstützt.";

                    theLoadStatistics.AddFatalError("Ladefehler", null);
                    theLoadStatistics.AddFatalError(errmsg, null);

                    __Msg theErrorMessage = new __Msg(
                        "E1171", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", errmsg, null);

                    theLoadStatistics.MessagesAward.AddError(theErrorMessage);
                }
                else if (filetype == GAEB_XML_Handler.FILETYPE_GAEB90)
                {

                    FenveLin.Import.Gaeb90Parser theParser = null;

                    // LoadGAEB90LV parses the fixed-format file into theParser.Baum and hands
                    // errors back through theException; a null parser or a null tree without an
                    // exception is reported separately below as E1175 or E1174.
                    this.LoadGAEB90LV(this.CurrentMainFile, out theParser, out theException, theLoadStatistics);

                    if (theException != null)
                    {
                        string errmsg =
                            "Fehler beim erneuten Öffnen der Datei \"" + this.CurrentMainFile + "\"[nl]" +
                            StringHelper.Message(theException, 3);

                        theLoadStatistics.AddFatalError("Ladefehler", null);
                        theLoadStatistics.AddFatalError(errmsg, null);

                        __Msg theErrorMessage = new __Msg(
                            "E1172", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", errmsg, null);

                        theLoadStatistics.MessagesAward.AddError(theErrorMessage);
                    }
                    else if (theParser != null)
                    {
                        // Baum is the parsed GAEB 90 tree that BuildObjectTree turns into the
                        // object model; without it there is nothing to build.
                        if (theParser.Baum != null)
                        {
                            GaebXmlData.GAEBBuildInfo theBuildInfo;

                            //  just to be sure
                            //
                            this.CurrentAdditionalFile = null;
                            this.LastLoadedAdditionalFile = null;
                            this.CurrentAdditionalFileInfo = null;
                            //  just to be sure

                            this._myGAEB = GaebXmlData.tgGAEB.BuildObjectTree(theParser.Baum, theLoadStatistics, out theBuildInfo);
                            // BuildObjectTree has already replaced _myGAEB at this point. A tree
                            // whose DP() is 84, a bid, is rejected as main document, and the
                            // message calls this case not implemented.
                            if (theParser.Baum.DP() == "84")
                            {
                                string x84__ErrorMessage =
                                  "Interner Fehler beim erneuten Öffnen der Datei \"" + this.CurrentMainFile + "\"[nl]" +
                                  "Die Datei ist als X84 gekennzeichent war aber als X83 geladen.[nl]" +
                                  "Dieser Fall ist nicht implementiert.";

                                theLoadStatistics.AddFatalError("Ladefehler", null);
                                theLoadStatistics.AddFatalError(x84__ErrorMessage, null);

                                __Msg theErrorMessage = new __Msg(
                                  "E1173", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", x84__ErrorMessage, null);

                                theLoadStatistics.MessagesAward.AddError(theErrorMessage);

                                // All five file references are cleared so that no file stays
                                // associated with the rejected tree.
                                this.CurrentMainFile = null;
                                this.CurrentMainFileInfo = null;

                                this.LastLoadedAdditionalFile = null;

                                this.CurrentAdditionalFile = null;
                                this.CurrentAdditionalFileInfo = null;
                            }
                            else if (this._myGAEB == null)
                            {
                                // A null result from BuildObjectTree clears the file references
                                // without adding a message here; any details are whatever
                                // BuildObjectTree recorded in theLoadStatistics.
                                this.CurrentMainFile = null;
                                this.CurrentMainFileInfo = null;

                                this.CurrentAdditionalFile = null;

                                this.LastLoadedAdditionalFile = null;

                                this.CurrentAdditionalFileInfo = null;
                            }
                            else
                            {

                                // The freshly built tree has no user changes, so the edited flag
                                // is reset before the state is derived from the file kind.
                                this.DataContext.Edited = false;

                                ParserGlobals.Instance.FileLog.LogInfo("File open success!", this.CurrentMainFile);

                                // DP() selects the editing state: 83 allows price entry, while 81,
                                // 86 and any other value open read-only, the last being recorded
                                // as d82. For example a DP() of 85 falls through to
                                // ReadOnlyFileOpen with type d82.
                                if (theParser.Baum.DP() == "83")
                                {
                                    ParserGlobals.Instance.CurrentState = State.EditingPrices;
                                    ParserGlobals.Instance.MainFileType = InfoClass.FileLoadedType.d83;
                                }
                                else if (theParser.Baum.DP() == "81")
                                {
                                    ParserGlobals.Instance.CurrentState = State.ReadOnlyFileOpen;
                                    ParserGlobals.Instance.MainFileType = InfoClass.FileLoadedType.d81;
                                }
                                else if (theParser.Baum.DP() == "86")
                                {
                                    ParserGlobals.Instance.CurrentState = State.ReadOnlyFileOpen;
                                    ParserGlobals.Instance.MainFileType = InfoClass.FileLoadedType.d86;
                                }
                                else
                                {
                                    ParserGlobals.Instance.CurrentState = State.ReadOnlyFileOpen;
                                    ParserGlobals.Instance.MainFileType = InfoClass.FileLoadedType.d82;
                                }

                                // The view is refreshed with no additional file and with the
                                // build's OzMask, which only this GAEB 90 path supplies; the XML
                                // path passes null.
                                UpdateDataContext(theLoadStatistics,
                                    this.CurrentMainFile,
                                    InfoClass.FileLoadedType.d83,
                                    InfoClass.FileLoadedType.none, // File::X84 or none
                                    InfoClass.GAEBType.GAEB90,
                                    theBuildInfo.OzMask);

                                ParserGlobals.Instance.FileLog.LogInfo("UpdateDataContext success!", this.CurrentMainFile);

                            }
                        }
                        else
                        {
                            string noThrownErrorMessage =
                                  "Fehler beim erneuten Öffnen der Datei \"" + this.CurrentMainFile + "\"[nl]" +
                                  "Keine Exception, aber auch kein GAEB 90 Baum Objekt";

                            theLoadStatistics.AddFatalError("Ladefehler", null);
                            theLoadStatistics.AddFatalError(noThrownErrorMessage, null);

                            __Msg theErrorMessage = new __Msg(
                              "E1174", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", noThrownErrorMessage, null);

                            theLoadStatistics.MessagesAward.AddError(theErrorMessage);
                        }
                    }
                    else
                    {
                        string noThrownErrorMessage =
                                  "Fehler beim erneuten Öffnen der Datei \"" + this.CurrentMainFile + "\"[nl]" +
                                  "Keine exception, aber auch kein Parser Objekt.";

                        theLoadStatistics.AddFatalError("Ladefehler", null);
                        theLoadStatistics.AddFatalError(noThrownErrorMessage, null);

                        __Msg theErrorMessage = new __Msg(
                          "E1175", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", noThrownErrorMessage, null);

                        theLoadStatistics.MessagesAward.AddError(theErrorMessage);
                    }
                }
                else if (filetype == GAEB_XML_Handler.FILETYPE_GAEB2000)
                {
                    string errmsg =
                        "Fehler beim erneuten Öffnen der Datei \"" + this.CurrentMainFile + "\"[nl]" +
                        "Der Dateityp GAEB 2000 wird nicht unterstützt.";

                    theLoadStatistics.AddFatalError("Ladefehler", null);
                    theLoadStatistics.AddFatalError(errmsg, null);

                    __Msg theErrorMessage = new __Msg(
                        "E1176", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", errmsg, null);

                    theLoadStatistics.MessagesAward.AddError(theErrorMessage);

                    // Recorded so that the bad-file report names GAEB 2000 instead of the generic
                    // unknown format set at the start.
                    this._badFileInformation.GaebVersion = GAEB_XML_Handler.FILETYPE_GAEB2000;
                }
                else if (filetype == GAEB_XML_Handler.FILETYPE_OTHERXML)
                {
                    string errmsg =
                        "Fehler beim erneuten Öffnen der Datei \"" + this.CurrentMainFile + "\"[nl]" +
                        "Es ist keine GAEB XML Datei.";

                    theLoadStatistics.AddFatalError("Ladefehler", null);
                    theLoadStatistics.AddFatalError(errmsg, null);

                    __Msg theErrorMessage = new __Msg(
                        "E1177", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", errmsg, null);

                    theLoadStatistics.MessagesAward.AddError(theErrorMessage);

                    this._badFileInformation.GaebVersion = "unbekanntes XML Format";
                }
                else if (filetype == GAEB_XML_Handler.FILETYPE_GAEBCSV)
                {
                    // A GAEB CSV file is refused as main file; the message asks the user to load
                    // it as a bid to an existing document instead.
                    string csvErrorMessageContainer =
                        "Fehler beim erneuten Öffnen der Datei \"" + this.CurrentMainFile + "\"[nl]" +
                        "Bitte laden Sie diese Datei als Angebot dazu.";

                    theLoadStatistics.AddFatalError("Ladefehler", null);
                    theLoadStatistics.AddFatalError(csvErrorMessageContainer, null);

                    __Msg theErrorMessage = new __Msg(
                        "E1178", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", csvErrorMessageContainer, null);

                    theLoadStatistics.MessagesAward.AddError(theErrorMessage);
                }
                else
                {
                    // Unlike OpenDA86File, the XML tree is written straight into _myGAEB through
                    // the out parameter.
                    GaebXmlData.tgGAEB.LoadFromFile(this.CurrentMainFile, out this._myGAEB, out theException, theLoadStatistics);
                    if (theException != null)
                    {

                        string errmsg =
                            "Fehler beim erneuten Öffnen der Datei \"" + this.CurrentMainFile + "\"[nl]" +
                            StringHelper.Message(theException, 3);

                        theLoadStatistics.AddFatalError("Ladefehler", null);
                        theLoadStatistics.AddFatalError(errmsg, null);

                        __Msg theErrorMessage = new __Msg(
                            "E1179", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", errmsg, null);

                        theLoadStatistics.MessagesAward.AddError(theErrorMessage);
                    }
                    else if (this._myGAEB != null)
                    {
                        //
                        // just to be sure
                        //

                        this.CurrentAdditionalFile = null;
                        this.LastLoadedAdditionalFile = null;
                        this.CurrentAdditionalFileInfo = null;

                        // Defaults for a plain X83: the next bid save is a compound file and still
                        // pending; the compound branch below overrides SaveAsNeeded.
                        this.SaveDA84FileAsCompound = true;
                        this.SaveAsNeeded = true;

                        // A compound file written by SaveX84ToFile with bSaveCompoundfile carries
                        // the X83 as GAEBBackup. When that backup has an award with a BoQ it
                        // becomes the main document, and the same path also counts as the
                        // additional bid file, so the bid is treated as already saved.
                        if (this._myGAEB.GAEBBackup != null)
                        {
                            if( this._myGAEB.GAEBBackup.Award != null 
                             && this._myGAEB.GAEBBackup.Award.BoQ != null)
                            {
                                this._myGAEB = (GaebXmlData.tgGAEB)this._myGAEB.GAEBBackup;

                                this.CurrentAdditionalFile = this.CurrentMainFile;
                                this.LastLoadedAdditionalFile = this.CurrentMainFile;
                                this.CurrentAdditionalFileInfo = new FileInfo(this.CurrentMainFile);
                                this.SaveDA84FileAsCompound = true;
                                this.SaveAsNeeded = false;
                            }
                            else
                            {
                                // A backup that lacks Award or BoQ cannot be restored and is
                                // rejected with E1180, using the same X84 text as the GAEB 90
                                // path.
                                string x84__ErrorMessage =
                                  "Interner Fehler beim erneuten Öffnen der Datei \"" + this.CurrentMainFile + "\"[nl]" +
                                  "Die Datei ist als X84 gekennzeichent war aber als X83 geladen.[nl]" +
                                  "Dieser Fall ist nicht implementiert.";

                                theLoadStatistics.AddFatalError("Ladefehler", null);
                                theLoadStatistics.AddFatalError(x84__ErrorMessage, null);

                                __Msg theErrorMessage = new __Msg(
                                  "E1180", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", x84__ErrorMessage, null);

                                theLoadStatistics.MessagesAward.AddError(theErrorMessage);

                                this.CurrentMainFile = null;
                                this.CurrentMainFileInfo = null;

                                this.CurrentAdditionalFile = null;
                                this.LastLoadedAdditionalFile = null;
                                this.CurrentAdditionalFileInfo = null;
                                // Returning here skips the state setting and view update below,
                                // which would otherwise run on the rejected tree.
                                return theLoadStatistics;
                            }
                        }
                        else if (this._myGAEB.IsDA84() == true)
                        {
                            // Without a backup, a tree marked DA84 is a bare bid and is rejected
                            // in the same way as a GAEB 90 file with DP 84.
                            string x84__ErrorMessage =
                                  "Interner Fehler beim erneuten Öffnen der Datei \"" + this.CurrentMainFile + "\"[nl]" +
                                  "Die Datei ist als X84 gekennzeichent war aber als X83 geladen.[nl]" +
                                  "Dieser Fall ist nicht implementiert.";

                            theLoadStatistics.AddFatalError("Ladefehler", null);
                            theLoadStatistics.AddFatalError(x84__ErrorMessage, null);

                            __Msg theErrorMessage = new __Msg(
                              "E1181", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", x84__ErrorMessage, null);

                            theLoadStatistics.MessagesAward.AddError(theErrorMessage);

                            this.CurrentMainFile = null;
                            this.CurrentMainFileInfo = null;

                            this.CurrentAdditionalFile = null;

                            this.LastLoadedAdditionalFile = null;

                            this.CurrentAdditionalFileInfo = null;
                            return theLoadStatistics;
                        }

                        this.DataContext.Edited = false;

                        ParserGlobals.Instance.FileLog.LogInfo("File open success!", this.CurrentMainFile);

                        // The loaded DA sets the state: DA83 permits price editing, DA80, DA81 and
                        // DA86 open read-only, and anything else is recorded as x82.
                        if (this._myGAEB.IsDA83() == true)
                        {
                            ParserGlobals.Instance.CurrentState = State.EditingPrices;
                            ParserGlobals.Instance.MainFileType = InfoClass.FileLoadedType.x83;
                        }
                        else if (this._myGAEB.IsDA80() == true)
                        {
                            ParserGlobals.Instance.CurrentState = State.ReadOnlyFileOpen;
                            ParserGlobals.Instance.MainFileType = InfoClass.FileLoadedType.x80;
                        }
                        else if (this._myGAEB.IsDA81() == true)
                        {
                            ParserGlobals.Instance.CurrentState = State.ReadOnlyFileOpen;
                            ParserGlobals.Instance.MainFileType = InfoClass.FileLoadedType.x81;
                        }
                        else if (this._myGAEB.IsDA86() == true)
                        {
                            ParserGlobals.Instance.CurrentState = State.ReadOnlyFileOpen;
                            ParserGlobals.Instance.MainFileType = InfoClass.FileLoadedType.x86;
                        }
                        else
                        {
                            ParserGlobals.Instance.CurrentState = State.ReadOnlyFileOpen;
                            ParserGlobals.Instance.MainFileType = InfoClass.FileLoadedType.x82;
                        }

                        // The additional type is x84 only in the compound case, since only that
                        // branch sets CurrentAdditionalFile again after the clearing above.
                        UpdateDataContext(theLoadStatistics,
                            this.CurrentMainFile,
                            InfoClass.FileLoadedType.x83,
                            this.CurrentAdditionalFile != null ? InfoClass.FileLoadedType.x84 : InfoClass.FileLoadedType.none,
                            InfoClass.GAEBType.GAEBXML,
                            null);

                        ParserGlobals.Instance.FileLog.LogInfo("UpdateDataContext success!", this.CurrentMainFile);

                    }
                    else
                    {
                        string noThrownErrorMessage =
                                  "Fehler beim erneuten Öffnen der Datei \"" + this.CurrentMainFile + "\"[nl]" +
                                  "Keine GAEB Daten gelesen.";

                        theLoadStatistics.AddFatalError("Ladefehler", null);
                        theLoadStatistics.AddFatalError(noThrownErrorMessage, null);

                        __Msg theErrorMessage = new __Msg(
                            "E1182", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", noThrownErrorMessage, null);

                        theLoadStatistics.MessagesAward.AddError(theErrorMessage);
                    }
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                // Access errors get their own code E1183, apart from all other exceptions, which
                // get E1184; both still return the statistics normally.
                string uao_ErrorMessage =
                    "Fehler beim erneuten Öffnen der Datei \"" + this.CurrentMainFile + "\"[nl]" +
                    StringHelper.Message(ex, 3);

                theLoadStatistics.AddFatalError("Ladefehler", null);
                theLoadStatistics.AddFatalError(uao_ErrorMessage, null);

                __Msg theErrorMessage = new __Msg(
                    "E1183", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", uao_ErrorMessage, null);

                theLoadStatistics.MessagesAward.AddError(theErrorMessage);
            }
            catch (Exception ex)
            {
                string e_ErrorMessage =
                    "Fehler beim erneuten Öffnen der Datei \"" + this.CurrentMainFile + "\"[nl]" +
                    StringHelper.Message(ex, 3);

                theLoadStatistics.AddFatalError("Ladefehler", null);
                theLoadStatistics.AddFatalError(e_ErrorMessage, null);

                __Msg theErrorMessage = new __Msg(
                    "E1184", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", e_ErrorMessage, null);


                theLoadStatistics.MessagesAward.AddError(theErrorMessage);
            }

            // The caller decides from the fatal errors in the statistics whether the reload
            // worked; no other result is returned.
            return theLoadStatistics;
        }

        /// <summary>
        /// Opens filePath as a new main document and accepts only a GAEB XML tree marked DA86 for
        /// which ContainsX86BillMarker reports false. On any rejection _myGAEB and the file
        /// references stay as they were. On success quantities become editable (EditingQuantities)
        /// rather than prices.
        /// </summary>
        public LoadStatistics.LoadStatistics OpenDA86File(string filePath)
        {
            LoadStatistics.LoadStatistics theLoadStatistics = new LoadStatistics.LoadStatistics();

            // Only the bad-file report is updated before the checks; CurrentMainFile changes only
            // after the file has been accepted.
            this._badFileInformation.FileName = filePath;
            this._badFileInformation.GaebVersion = "unbekanntes Format";
            try
            {
                ParserGlobals.Instance.FileLog.LogInfo("OpenDA86File Open file", filePath);
                Exception theException;
                string filetype = FileType(filePath, out theException);

                if (theException != null)
                {
                    string errmsg =
                        "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]" +
                        StringHelper.Message(theException, 3);

                    theLoadStatistics.AddFatalError("Ladefehler", null);
                    theLoadStatistics.AddFatalError(errmsg, null);

                    __Msg theErrorMessage = new __Msg(
                        "E1056", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", errmsg, null);

                    theLoadStatistics.MessagesAward.AddError(theErrorMessage);
                }
                else if (filetype == GAEB_XML_Handler.FILETYPE_UNKNOWN)
                {
                    string errmsg =
                        "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]" +
                        "Der Dateityp wird nicht unterstützt.";

                    theLoadStatistics.AddFatalError("Ladefehler", null);
                    theLoadStatistics.AddFatalError(errmsg, null);

                    __Msg theErrorMessage = new __Msg(
                        "E1057", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", errmsg, null);

                    theLoadStatistics.MessagesAward.AddError(theErrorMessage);
                }
                else if (filetype == GAEB_XML_Handler.FILETYPE_GAEB90)
                {
                    // GAEB 90 is rejected on this path with E1058, whereas ReloadCurrentMainFile
                    // can parse it.
                    string errmsg =
                        "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]" +
                        "GAEB 90 Dateien können an diese Stelle nicht verarbeitet werden.";

                    theLoadStatistics.AddFatalError("Ladefehler", null);
                    theLoadStatistics.AddFatalError(errmsg, null);

                    __Msg theErrorMessage = new __Msg(
                        "E1058", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", errmsg, null);

                    theLoadStatistics.MessagesAward.AddError(theErrorMessage);
                }
                else if (filetype == GAEB_XML_Handler.FILETYPE_GAEB2000)
                {
                    string errmsg =
                        "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]" +
                        "Der Dateityp GAEB 2000 wird nicht unterstützt.";

                    theLoadStatistics.AddFatalError("Ladefehler", null);
                    theLoadStatistics.AddFatalError(errmsg, null);

                    __Msg theErrorMessage = new __Msg(
                        "E1059", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", errmsg, null);

                    theLoadStatistics.MessagesAward.AddError(theErrorMessage);

                    this._badFileInformation.GaebVersion = GAEB_XML_Handler.FILETYPE_GAEB2000;
                }
                else if (filetype == GAEB_XML_Handler.FILETYPE_OTHERXML || filetype == GAEB_XML_Handler.FILETYPE_SAPXML)
                {
                    // SAP XML is grouped with other foreign XML here and gets the same E1060
                    // message.
                    string errmsg =
                        "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]" +
                        "Es ist keine GAEB XML Datei.";

                    theLoadStatistics.AddFatalError("Ladefehler", null);
                    theLoadStatistics.AddFatalError(errmsg, null);

                    __Msg theErrorMessage = new __Msg(
                        "E1060", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", errmsg, null);

                    theLoadStatistics.MessagesAward.AddError(theErrorMessage);
                }
                else if (filetype == GAEB_XML_Handler.FILETYPE_GAEBCSV)
                {
                    string errmsg =
                        "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]" +
                        "Bitte laden Sie diese Datei als Angebot dazu.";

                    theLoadStatistics.AddFatalError("Ladefehler", null);
                    theLoadStatistics.AddFatalError(errmsg, null);

                    __Msg theErrorMessage = new __Msg(
                        "E1061", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", errmsg, null);

                    theLoadStatistics.MessagesAward.AddError(theErrorMessage);
                }
                else
                {
                    // The file is loaded into a local, so the open document is replaced only once
                    // the checks below accept it.
                    GaebXmlData.tgGAEB loadedGAEB;
                    GaebXmlData.tgGAEB.LoadFromFile(filePath, out loadedGAEB, out theException, theLoadStatistics);
                    if (theException != null)
                    {
                        string errmsg =
                            "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]" +
                            StringHelper.Message(theException, 3);

                        theLoadStatistics.AddFatalError("Ladefehler", null);
                        theLoadStatistics.AddFatalError(errmsg, null);

                        __Msg theErrorMessage = new __Msg(
                            "E1062", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", errmsg, null);

                        theLoadStatistics.MessagesAward.AddError(theErrorMessage);
                    }
                    else if (loadedGAEB != null)
                    {
                        // There are two gates: the tree must be DA86, else E1064, and
                        // ContainsX86BillMarker must be false, else E1063, whose message says the
                        // file cannot be processed at this point.
                        if (loadedGAEB.IsDA86() == true)
                        {
                            if (!loadedGAEB.ContainsX86BillMarker())
                            {
                                // Accepted: the local tree becomes the document, the main file is
                                // switched to filePath, and any previous additional bid reference
                                // is dropped.
                                this._myGAEB = loadedGAEB;
                                this.CurrentMainFile = filePath;
                                this.CurrentMainFileInfo = new FileInfo(filePath);
                                this.CurrentAdditionalFile = null;
                                this.CurrentAdditionalFileInfo = null;

                                // Marked as needing a save, as after a plain X83 reload.
                                this.SaveAsNeeded = true;

                                // BackupQty runs before any edits, while the tree is still exactly
                                // as read from disk.
                                this._myGAEB.BackupQty();

                                this.DataContext.Edited = false;

                                ParserGlobals.Instance.FileLog.LogInfo("File open success!", filePath);

                                 ParserGlobals.Instance.CurrentState = State.EditingQuantities;
                                 ParserGlobals.Instance.MainFileType = InfoClass.FileLoadedType.x86;

                                // The loaded file is registered with x86 as main type and no
                                // additional file.
                                UpdateDataContext(theLoadStatistics,
                                    filePath,
                                    InfoClass.FileLoadedType.x86,
                                    InfoClass.FileLoadedType.none, // File::X84 or none
                                    InfoClass.GAEBType.GAEBXML,
                                    null);

                                ParserGlobals.Instance.FileLog.LogInfo("UpdateDataContext success!", filePath);
                            }
                            else
                            {
                                string errmsg =
                                    "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]" +
                                    "Die Datei ist nicht Abrechnung gekennzeichnet.[nl]" +
                                    "Sie kann an dieser Stelle nicht verarbeitet werden.";

                                theLoadStatistics.AddFatalError("Ladefehler", null);
                                theLoadStatistics.AddFatalError(errmsg, null);

                                __Msg theErrorMessage = new __Msg(
                                    "E1063", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", errmsg, null);

                                theLoadStatistics.MessagesAward.AddError(theErrorMessage);
                            }
                        }
                        else
                        {
                            string errmsg =
                                "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]" +
                                "Die Datei ist nicht als Auftrag gekennzeichnet.";

                            theLoadStatistics.AddFatalError("Ladefehler", null);
                            theLoadStatistics.AddFatalError(errmsg, null);

                            __Msg theErrorMessage = new __Msg(
                                "E1064", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", errmsg, null);

                            theLoadStatistics.MessagesAward.AddError(theErrorMessage);
                        }
                    }
                    else
                    {
                        // LoadFromFile returned neither a tree nor an exception.
                        string errmsg =
                            "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]" +
                            "Keine GAEB Daten gelesen.";

                        theLoadStatistics.AddFatalError("Ladefehler", null);
                        theLoadStatistics.AddFatalError(errmsg, null);

                        __Msg theErrorMessage = new __Msg(
                            "E1065", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", errmsg, null);

                        theLoadStatistics.MessagesAward.AddError(theErrorMessage);
                    }
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                string errmsg =
                    "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]" +
                    StringHelper.Message(ex, 3);

                theLoadStatistics.AddFatalError("Ladefehler", null);
                theLoadStatistics.AddFatalError(errmsg, null);

                __Msg theErrorMessage = new __Msg(
                    "E1066", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", errmsg, null);

                theLoadStatistics.MessagesAward.AddError(theErrorMessage);
            }
            catch (Exception ex)
            {
                string errmsg =
                    "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]" +
                    StringHelper.Message(ex, 3);

                theLoadStatistics.AddFatalError("Ladefehler", null);
                theLoadStatistics.AddFatalError(errmsg, null);

                __Msg theErrorMessage = new __Msg(
                    "E1067", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", errmsg, null);

                theLoadStatistics.MessagesAward.AddError(theErrorMessage);
            }

            return theLoadStatistics;
        }

        /// <summary>
        /// Merges GAEB 90 bid data into the current _myGAEB and refreshes the view with a d84
        /// additional file. Null or empty import data is a fatal import error. Non-empty data that
        /// makes ApplyDA90Import record fatal errors skips the view refresh and the edited flag.
        /// _myGAEB must already hold a document, since it is used without a null check.
        /// </summary>
        public LoadStatistics.LoadStatistics ApplyGaeb90Import(DA90ImportData da90ImportData, string lastFileLoaded)
        {
            LoadStatistics.LoadStatistics theLoadStatistics = new LoadStatistics.LoadStatistics();

            // A null or empty name falls back to the main file; for example an empty string makes
            // the view and any error report use CurrentMainFile.
            if (lastFileLoaded == null || lastFileLoaded.Length == 0)
            {
                lastFileLoaded = CurrentMainFile;
            }

            if (da90ImportData != null && da90ImportData.Count > 0)
            {
                this._myGAEB.ApplyDA90Import(da90ImportData, theLoadStatistics);

                // Only a merge without fatal errors updates the view and marks the project as
                // edited.
                if (!theLoadStatistics.HasFatalErrors())
                {
                    UpdateDataContext(theLoadStatistics,
                        lastFileLoaded,
                        this._myGAEB.MainFileType,
                        InfoClass.FileLoadedType.d84,
                        this._myGAEB.GaebFormatType, null);

                    this.DataContext.Edited = true;
                }
            }
            else
            {
                string errorMessageContainer =
                    "Schwerer Fehler beim dazu Laden des Angebotes: " +
                    "Keine Daten vorhanden.";

                // The OnTop variants insert above what is already there, so the pair is added in
                // reverse, detail first and then Importfehler, which leaves the heading on top.
                // The message goes to the quote list, not the award list used by the loaders.
                theLoadStatistics.AddFatalErrorOnTop(errorMessageContainer);
                theLoadStatistics.AddFatalErrorOnTop("Importfehler");

                __Msg theErrorMessage = new __Msg("E1068", "GAEB_XML_Handler", "GAEB_XML_Handler", "ApplyGaeb90Import()", "Error", "Importfehler", errorMessageContainer, null);

                theLoadStatistics.MessagesQuote.AddErrorOnTop(theErrorMessage);

                // The quote's file name keeps only the name part; for example a full path ending
                // in angebot.d84 is reported as angebot.d84.
                FileInfo theAdditionalFileInfo = new FileInfo(lastFileLoaded);

                theLoadStatistics.GaebData.FileInformationQuote.FileName = theAdditionalFileInfo != null ? theAdditionalFileInfo.Name : lastFileLoaded;

            }

            return theLoadStatistics;
        }

        /// <summary>
        /// Writes the current document as X83 to filePath, converting it first when it is not DA83,
        /// and on success makes filePath the main file. Returns false on failure; the exception
        /// from SaveToFile is kept in _saveException and logged.
        /// </summary>
        public bool SaveX83ToFile(string filePath)
        {
            bool doResult = false;

            try
            {
                ParserGlobals.Instance.FileLog.LogInfo("SaveX83ToFile", filePath);

                // These two calls bracket the write: the first runs before SaveToFile and the
                // second right after it, before the save result is checked.
                this._myGAEB.SaveLotNoCTRTotalsPredQty();

                if(this._myGAEB.IsDA83()==false)
                {
                    // After conversion GAEBInfo is replaced by GetOwnInfo for the previous
                    // version; when that lookup yields null, for example because there is no
                    // GAEBInfo, Item31 is used.
                    this._myGAEB.MakeDA83();
                    this._myGAEB.GAEBInfo = tgGAEBInfo.GetOwnInfo(this._myGAEB.GAEBInfo?.Version ?? tgGAEBInfoVersion.Item31);
                }

                this._myGAEB.SaveToFile(filePath, false, out _saveException);

                this._myGAEB.ReSaveLotNoCTRTotalsPredQty();

                if (this._saveException != null)
                {
                    ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "SaveX83ToFile", _saveException);
                    doResult = false;
                }
                else
                {
                    doResult = true;

                    ParserGlobals.Instance.FileLog.LogInfo("File save success!", filePath);

                    // Success makes the saved path the main file and drops the bid reference.
                    // SaveAsNeeded is set; among these methods only a successful X84 or D84 save,
                    // or a compound reload, clears it.
                    this.CurrentMainFile = filePath;
                    this.CurrentMainFileInfo = new FileInfo(filePath);

                    this.CurrentAdditionalFile = null;
                    this.CurrentAdditionalFileInfo = null;

                    this.SaveDA84FileAsCompound = true;
                    this.SaveAsNeeded = true;
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Access errors are logged without details and return the current doResult.
                ParserGlobals.Instance.FileLog.Log(LogLevel.Error, "Saving file", "Unable to access.");
                return doResult;
            }
            catch (Exception ex)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "Saving file", ex);
            }

            return doResult;
        }

        /// <summary>
        /// Derives a bid tree from the current document with GetX84 and writes it to filePath. With
        /// bSaveCompoundfile the current document rides along as GAEBBackup, which is what
        /// ReloadCurrentMainFile restores from a compound file; without it the X84 stands alone.
        /// The LoadStatistics given to GetX84 stay local and are not reported.
        /// </summary>
        public bool SaveX84ToFile(string filePath, bool bSaveCompoundfile, bool bWriteFile = true)
        {
            bool doResult = false;

            try
            {
                ParserGlobals.Instance.FileLog.LogInfo("SaveX84ToFile", filePath);

                LoadStatistics.LoadStatistics theLoadStatistics = new LoadStatistics.LoadStatistics();

                GaebXmlData.tgGAEB x84 = this._myGAEB.GetX84(false, theLoadStatistics);

                if (bSaveCompoundfile == true)
                {
                    x84.GAEBBackup = (GaebXmlData.tgGAEB_x83_backup)this._myGAEB;
                }
                else
                {
                    x84.GAEBBackup = null;
                }

                // due to clean up of DA84 file in xNode classes i have to clean outside of Write (as it seems to be more safe)
                x84.CleanX84BeforeSave();

                // With bWriteFile false the tree is still built and cleaned but not written, and
                // the outcome below is then decided by whatever _saveException already holds.
                if (bWriteFile == true)
                {
                    x84.SaveToFile(filePath, true, out this._saveException);
                }

                // Failure drops the additional file reference and keeps SaveAsNeeded set; success
                // records filePath as the additional file and clears both Edited and SaveAsNeeded.
                // The compound choice is stored in either case.
                if (this._saveException != null)
                {
                    ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "SaveX84ToFile", this._saveException);

                    this.CurrentAdditionalFile = null;
                    this.CurrentAdditionalFileInfo = null;

                    this.SaveDA84FileAsCompound = bSaveCompoundfile;
                    this.SaveAsNeeded = true;

                    doResult = false;   // Project not saved
                }
                else
                {
                    this.CurrentAdditionalFile = filePath;
                    this.CurrentAdditionalFileInfo = new FileInfo(filePath);

                    this.SaveDA84FileAsCompound = bSaveCompoundfile;
                    this.DataContext.Edited = false;
                    this.SaveAsNeeded = false;

                    doResult = true;

                    ParserGlobals.Instance.FileLog.LogInfo("File save success!", filePath);
                }
            }
            catch (UnauthorizedAccessException)
            {
                ParserGlobals.Instance.FileLog.Log(LogLevel.Error, "Saving file", "Unable to access.");
                return doResult;
            }
            catch (Exception ex)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "Saving file", ex);
            }
            return doResult;
        }

        /// <summary>
        /// Writes the bid as a GAEB 90 D84 file; as SaveX84ToFile, only a successful save records
        /// the file and clears the edited flag.
        /// </summary>
        public bool SaveD84ToFile(string filePath)
        {
            bool doResult = false;

            try
            {
                ParserGlobals.Instance.FileLog.LogInfo("SaveD84ToFile", filePath);

                LoadStatistics.LoadStatistics theLoadStatistics;
                // GetD84Export builds the GAEB 90 export tree from _vatRateCenter and from whether
                // the top level consists of lots, and returns its own statistics.
                GAEB90ExportRootNode root = this._myGAEB.GetD84Export(_vatRateCenter, InfoClassObject.TopLevelAreLots, out theLoadStatistics);

                // Fatal conversion errors are only logged: no file is written, the file references
                // stay untouched and false is returned.
                if (theLoadStatistics.HasFatalErrors())
                {
                    ParserGlobals.Instance.FileLog.Log(LogLevel.Error, "SaveD84ToFile", "Schwerer Fehler beim Konvertieren des Angebotes.");
                }
                else if (root.SaveToD84File(filePath, out this._saveException))
                {
                    // Success mirrors SaveX84ToFile but leaves SaveDA84FileAsCompound unchanged.
                    this.CurrentAdditionalFile = filePath;
                    this.CurrentAdditionalFileInfo = new FileInfo(filePath);
                    this.DataContext.Edited = false;
                    this.SaveAsNeeded = false;

                    doResult = true;

                    ParserGlobals.Instance.FileLog.LogInfo("File save success!", filePath);
                }
                else
                {
                    // A failed write leaves CurrentAdditionalFile, Edited and SaveAsNeeded as they
                    // were, whereas SaveX84ToFile clears the additional file on failure.
                    ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "SaveD84ToFile", this._saveException);
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Unlike the other two savers this catch does not return early, but the result is
                // the same: doResult as it stood when the exception occurred.
                ParserGlobals.Instance.FileLog.Log(LogLevel.Error, "Saving file", "Unable to access.");
            }
            catch (Exception ex)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "Saving file", ex);
            }
            return doResult;
        }

        #endregion __LoadSaveMethodes
    }
}
