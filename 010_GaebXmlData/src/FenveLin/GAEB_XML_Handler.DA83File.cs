/*
 * Opens a GAEB file, detects its format through FileType and hands it to the GAEB 90, GAEB XML 3.1
 * or GAEB XML 2.x loader, while turning unsupported formats into load errors. All results come
 * back in one LoadStatistics object. Failures add fatal errors plus a coded tMessage instead of
 * propagating exceptions. On success the method sets the handler's shared state: the main or
 * additional file tracking properties, the loaded tree in _myGAEB or _myGAEBx31, the save flags
 * and ParserGlobals.Instance.CurrentState. When the file ends up tracked as the main file,
 * UpdateDataContext runs, and a separate position count of the raw file is checked against the
 * processed total.
 */
using GaebXmlData;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using FenveLin.LoadStatistics;
using FenveLin.Import;

namespace FenveLin
{
    public partial class GAEB_XML_Handler : System.ComponentModel.INotifyPropertyChanged
    {
        #region IDispatch-Methods
        #region open/save/close/new

        /// <summary>
        /// Methode zum Öffnen des LeistungsverzeichnisEs (nach j. Auswahl in Datei-Open-Dialog).
        /// </summary>
        /// <param name="filePath"> Pfad und Name der zu öffnenden Datei </param>
        /// <remarks> Klasse InfoClass wird aufgerufen </remarks>
        public LoadStatistics.LoadStatistics OpenDA83File(string filePath)
        {
            // erg collects every error, warning and counter of this call and is the only return
            // value, so callers must judge success from its contents.
            LoadStatistics.LoadStatistics erg = new LoadStatistics.LoadStatistics();
            // parEx is reused: FileType first fills it, and then the GAEB 90 or XML 2.x loader
            // overwrites it, so each check reads the error of the step just before it.
            Exception parEx = null;
            string parMsg;
            LoadStatistics.tMessage parStat;

            try
            {
                ParserGlobals.Instance.FileLog.LogInfo("Open file", filePath);
                // The file name and the default version text are recorded before detection; in
                // this method only the GAEB 2000 and other-XML branches overwrite the version.
                this._badFileInformation.FileName = filePath;
                this._badFileInformation.GaebVersion = "unbekanntes Format";
                // FileType reports problems through parEx rather than throwing, so the error check
                // must come before the string comparisons. Any type string not matched below falls
                // through to the GAEB XML 2.x loader in the final else.
                string fileType = FileType(filePath, out parEx);

                if (parEx != null) // Fehler beim Ermitteln des Dateityps
                {
                    parMsg = "Fehler beim Öffnen der Datei \"" + filePath + "\"" + Environment.NewLine
                                + StringHelper.Message(parEx, 3);

                    // Each fatal branch follows this pattern: a generic "Ladefehler" entry, then
                    // the detailed text, then a tMessage whose distinct code (here E1044)
                    // identifies which step failed.
                    erg.AddFatalError("Ladefehler");
                    erg.AddFatalError(parMsg);
                    parStat = new tMessage("E1044", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA83File()",
                                                                            "Error", "Ladefehler", parMsg);
                    erg.MessagesAward.AddError(parStat);
                }
                else if (fileType == "unknown") // Unbekannter Dateityp
                {
                    parMsg = "Fehler beim Öffnen der Datei \"" + filePath + "\"" + Environment.NewLine
                            + "Der Dateityp wird nicht unterstützt.";
                    erg.AddFatalError("Ladefehler");
                    erg.AddFatalError(parMsg);
                    parStat = new tMessage("E1045", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA83File()",
                                                                            "Error", "Ladefehler", parMsg);
                    erg.MessagesAward.AddError(parStat);
                }
                else if (fileType == FILETYPE_GAEB90) // Import Gaeb 90 D83
                {
                    Gaeb90Parser parDA;
                    // LoadGAEB90LV writes its own messages into erg. The outcomes are then checked
                    // in order: exception, parser with tree, parser without tree, no parser at
                    // all.
                    this.LoadGAEB90LV(filePath, out parDA, out parEx, erg);
                    if (parEx != null) // Fehler beim Laden der Datei GAEB 90 D83
                    {
                        parMsg = "Fehler beim Öffnen der Datei \"" + filePath + "\"" + Environment.NewLine
                                    + StringHelper.Message(parEx, 3);

                        erg.AddFatalError("Ladefehler");
                        erg.AddFatalError(parMsg);
                        parStat = new tMessage("E1046", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA83File()",
                                                                            "Error", "Ladefehler", parMsg);
                        erg.MessagesAward.AddError(parStat);
                    }
                    else if (parDA != null) // irgendwas wurde in Parser geladen
                    {
                        if (parDA.Baum != null) // und ein GAEB 90 Baum daraus erstellt.
                        {
                            // The file is first tracked as the main file. The DP() checks below
                            // may move it to the additional slot or clear it.
                            CurrentMainFile = filePath;
                            CurrentMainFileInfo = new FileInfo(filePath);
                            CurrentAdditionalFile = null;
                            LastLoadedAdditionalFile = null;
                            CurrentAdditionalFileInfo = null;

                            GaebXmlData.GAEBBuildInfo GaebBuildInfo;
                            // BuildObjectTree converts the GAEB 90 tree into the tgGAEB model and
                            // also reports into erg. GaebBuildInfo supplies the OzMask passed to
                            // UpdateDataContext. LastExtension is only set when a tree came back.
                            _myGAEB = GaebXmlData.tgGAEB.BuildObjectTree(parDA.Baum,erg,out GaebBuildInfo);
                            if (_myGAEB != null) _myGAEB.LastExtension = Path.GetExtension(filePath);

                            //what file was loaded?
                            if (parDA.Baum.DP() == "84") // DA84 file loaded
                            {
                                // nothing loaded now...
                                CurrentMainFile = null;
                                CurrentMainFileInfo = null;

                                // The "84" check runs before the null check, so this path is taken
                                // even if BuildObjectTree returned null. Because CurrentMainFile
                                // is cleared, neither UpdateDataContext nor a state change happens
                                // for this file.
                                CurrentAdditionalFile = filePath;
                                LastLoadedAdditionalFile = filePath;
                                CurrentAdditionalFileInfo = new FileInfo(filePath);
                            }
                            else if (_myGAEB == null)
                            {
                                //Problem!
                                CurrentMainFile = null;
                                // Any message for a null tree comes only from what BuildObjectTree
                                // wrote into erg.
                                CurrentMainFileInfo = null;
                                CurrentAdditionalFile = null;
                                LastLoadedAdditionalFile = null;
                                CurrentAdditionalFileInfo = null;
                            }
                            else // d83 file loaded
                            {
                                // A fresh load clears the edited flag. Only a DP() value of "83"
                                // enables price editing; any other value opens the file read-only.
                                DataContext.Edited = false;
                                ParserGlobals.Instance.FileLog.LogInfo("File open success!", filePath);
                                if (parDA.Baum.DP() == "83") // all prices were in LV so we are ready to edit prices...
                                {
                                    ParserGlobals.Instance.CurrentState = State.EditingPrices;
                                }
                                else
                                {
                                    ParserGlobals.Instance.CurrentState = State.ReadOnlyFileOpen;
                                }

                                // The file is registered as the d83 main file with no additional
                                // file, and the mask from the build step is passed on.
                                UpdateDataContext(erg, filePath, 
                                    InfoClass.FileLoadedType.d83, InfoClass.FileLoadedType.none, 
                                    InfoClass.GAEBType.GAEB90, GaebBuildInfo.OzMask);
                                
                                // This is an independent count over the raw file, stored as
                                // PositionsInFile and compared with the PositionsTotal counter
                                // filled during processing. For example, 120 counted against 118
                                // processed adds error E1203, which is not fatal. Because the
                                // comparison is int? against int, an unset PositionsTotal (null)
                                // also triggers the error.
                                int GotItems = Import.DA90ImportData.CountLinesFile(filePath, "21");
                                erg.Statistics.SetCounterAward(CounterTypeEnum.PositionsInFile, GotItems);

                                int? nErgItemsCount = erg.Statistics.GetCounterAward(CounterTypeEnum.PositionsTotal);
                                if (nErgItemsCount != GotItems)
                                {
                                    string parFmtMsg = string.Format("Die Anzahl der verarbeiteten ({0}) stimmt nicht mit der vorgelesenen Anzahl ({1}) überein."+Environment.NewLine+"Bitte überprüfen Sie das Ergebnis des Importes.", nErgItemsCount, GotItems);
                                    erg.AddError(parFmtMsg);
                                    parStat = new tMessage("E1203", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA83File()",
                                                                            "Error", "Item Count", parFmtMsg);
                                    erg.MessagesAward.AddError(parStat);
                                }

                                ParserGlobals.Instance.FileLog.LogInfo("UpdateDataContext success!", filePath);
                            }
                        }
                        else
                        {
                            // The parser exists but produced no tree, so nothing is tracked and
                            // the load counts as failed.
                            parMsg = "Fehler beim Öffnen der Datei \"" + filePath + "\""
                                +Environment.NewLine+"Keine Exception, aber auch kein GAEB 90 Baum Objekt";
                            erg.AddFatalError("Ladefehler");
                            erg.AddFatalError(parMsg);
                            parStat = new tMessage("E1047", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA83File()",
                                                                            "Error", "Ladefehler", parMsg);
                            erg.MessagesAward.AddError(parStat);
                        }
                    }
                    else
                    {
                        // Neither an exception nor a parser came back from LoadGAEB90LV.
                        parMsg = "Fehler beim Öffnen der Datei \"" + filePath + "\""
                            + Environment.NewLine + "Keine exception, aber auch kein Parser Objekt.";
                        erg.AddFatalError("Ladefehler");
                        erg.AddFatalError(parMsg);
                        parStat = new tMessage("E1048", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA83File()",
                                                                            "Error", "Ladefehler", parMsg);
                        erg.MessagesAward.AddError(parStat);
                    }


                }
                else if (fileType == FILETYPE_GAEB2000) // Import Gaeb 2000 D83
                {
                    // GAEB 2000 is recognised but rejected. Its version is still recorded in
                    // _badFileInformation so the type is known.
                    parMsg = "Fehler beim Öffnen der Datei \"" + filePath + "\"" + Environment.NewLine
                                                                    + "Der Dateityp GAEB 2000 wird nicht unterstützt.";
                    erg.AddFatalError("Ladefehler");
                    erg.AddFatalError(parMsg);
                    parStat = new tMessage("E1049", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA83File()", 
                                                                                "Error", "Ladefehler", parMsg);
                    erg.MessagesAward.AddError(parStat);
                    this._badFileInformation.GaebVersion = GAEB_XML_Handler.FILETYPE_GAEB2000;
                }
                else if (fileType == FILETYPE_OTHERXML) // andere xml Datei
                {
                    // The file is XML but not GAEB, and this is recorded as an unknown XML format.
                    parMsg = "Fehler beim Öffnen der Datei \"" + filePath + "\"" + Environment.NewLine
                                                                + "Es ist keine GAEB XML Datei.";
                    erg.AddFatalError("Ladefehler");
                    erg.AddFatalError(parMsg);
                    parStat = new tMessage("E1050", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA83File()", 
                                                                                    "Error", "Ladefehler", parMsg);
                    erg.MessagesAward.AddError(parStat);
                    _badFileInformation.GaebVersion = "unbekanntes XML Format";
                }
                else if (fileType == FILETYPE_GAEBCSV)
                {
                    // CSV files cannot be opened this way. The message tells the user to add the
                    // file as an offer instead.
                    parMsg = "Fehler beim Öffnen der Datei \"" + filePath + "\"" + Environment.NewLine
                                                                + "Bitte laden Sie diese Datei als Angebot dazu.";
                    erg.AddFatalError("Ladefehler");
                    erg.AddFatalError(parMsg);
                    parStat = new tMessage("E1051", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA83File()",
                                                                            "Error", "Ladefehler", parMsg);
                    erg.MessagesAward.AddError(parStat);
                }
                else if (fileType == FILETYPE_GAEBXML_X31) // Import Gaeb XML 3.1 D83
                {
                    // The XML 3.1 loader writes into its own loadStat, which is merged into erg
                    // only on success. On failure only the exception text reaches erg.
                    LoadStatistics.LoadStatistics loadStat = new LoadStatistics.LoadStatistics();
                    Exception tmpEx = null;
                    GaebXmlX31Data.tgGAEBQD.LoadFromFile(filePath, out this._myGAEBx31, out tmpEx, loadStat);
                    if (tmpEx == null)//load was successful
                    {
                        // The 3.1 tree goes to _myGAEBx31, not _myGAEB. The file is tracked as an
                        // additional file only, so UpdateDataContext and the state change are
                        // skipped.
                        CurrentMainFile = null;
                        CurrentMainFileInfo = null;
                        CurrentAdditionalFile = filePath;
                        LastLoadedAdditionalFile = filePath;
                        CurrentAdditionalFileInfo = new FileInfo(filePath);
                        this.SaveAsNeeded = true;
                        erg.AddAllStats(loadStat);
                    }
                    else
                    {
                        parMsg = "Fehler beim Öffnen der Datei \"" + filePath + "\"" + Environment.NewLine
                            + StringHelper.Message(tmpEx, 3);

                        erg.AddFatalError("Ladefehler");
                        erg.AddFatalError(parMsg);
                        parStat = new tMessage("E1052", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA83File()",
                                                                        "Error", "Ladefehler", parMsg);
                        erg.MessagesAward.AddError(parStat);
                    }
                }
                else // Import Gaeb XML 2.x D83
                {
                    // The XML 2.x loader fills _myGAEB and writes its messages directly into erg.
                    GaebXmlData.tgGAEB.LoadFromFile(filePath,
                                                        out this._myGAEB, out parEx, erg);

                    if (parEx != null) // Fehler beim Laden der X84 Datei (GAEB XML 2.x)
                    {
                        parMsg = "Fehler beim Öffnen der Datei \"" + filePath + "\"" + Environment.NewLine
                            + StringHelper.Message(parEx, 3);
                            

                        erg.AddFatalError("Ladefehler");
                        erg.AddFatalError(parMsg);
                        parStat = new tMessage("E1186", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA83File()",
                                                                        "error", "Ladefehler", parMsg);
                        erg.MessagesAward.AddError(parStat);
                    }
                    else if (_myGAEB != null)
                    {
                        // By default the file becomes the main file with compound saving enabled.
                        // The backup and DA84 checks below can change this.
                        CurrentMainFile = filePath;
                        CurrentMainFileInfo = new FileInfo(filePath);
                        CurrentAdditionalFile = null;
                        LastLoadedAdditionalFile = null;
                        CurrentAdditionalFileInfo = null;
                        this.SaveDA84FileAsCompound = true;
                        this.SaveAsNeeded = true;

                        // This count is taken before any tree swap. Only the backup branch uses
                        // it, as the quote-side PositionsInFile counter.
                        int nCountItems = this.CountItemsFromFile(filePath, null, true);
                        
                        // A backup tree travels with the loaded data. Which path runs depends on
                        // whether the backup has an Award with a BoQ.
                        if (_myGAEB.GAEBBackup != null)
                        {
                            // delete x83 data from _myGAEB
                            if(_myGAEB.GAEBBackup.Award != null &&_myGAEB.GAEBBackup.Award.BoQ != null)
                            { 
                            // The roles swap here: the backup becomes _myGAEB and the loaded tree
                            // is kept as gaebWith83. Clearing tmp.GAEBBackup afterwards means the
                            // source of the merge no longer references its target.
                            GaebXmlData.tgGAEB tmp = _myGAEB;
                            _myGAEB = null;
                            _myGAEB = (GaebXmlData.tgGAEB) tmp.GAEBBackup;
                            GaebXmlData.tgGAEB gaebWith83 = tmp;// just for readability
                            tmp.GAEBBackup = null;

                            // SameStructure runs first and the tender's OZ are built next. The
                            // dummy statistics object keeps these calls' messages out of erg.
                            _myGAEB.SameStructure(gaebWith83);
                            _myGAEB.BuildOZ(LoadStatistics.LoadStatistics.GetDummy());

                            //Read counter info for price file before merge
                            int counter = gaebWith83.BuildOZ(LoadStatistics.LoadStatistics.GetDummy());
                            // BuildOZ on the price tree returns its position count, which becomes
                            // the quote PositionsTotal, next to the raw count from the file.
                            erg.Statistics.SetCounterQuote(CounterTypeEnum.PositionsTotal, counter);
                            erg.Statistics.SetCounterQuote(CounterTypeEnum.PositionsInFile, nCountItems);

                            // Merge messages go into a separate priceStats through InfoClass,
                            // typed with the tender's main file type and x84. They are copied into
                            // erg after the merge.
                            LoadStatistics.LoadStatistics priceStats = new LoadStatistics.LoadStatistics();
                            InfoClass info = new InfoClass(priceStats, null, 
                                _myGAEB.MainFileType,InfoClass.FileLoadedType.x84, InfoClass.GAEBType.none);

                            // merge prices
                            _myGAEB.Merge(gaebWith83, info);
                            erg.AddAllStats(info.LoadStats);
                            // CurrentMainFile still holds filePath from above, so the file is now
                            // both main and additional. As a result, the later block runs and
                            // passes x84 as the additional type.
                            CurrentAdditionalFile = filePath;
                            LastLoadedAdditionalFile = filePath;
                            CurrentAdditionalFileInfo = new FileInfo(filePath);
                            this.SaveDA84FileAsCompound = true;
                            this.SaveAsNeeded = false;
                            }
                            else
                            {
                                // Without a tendered BoQ in the backup, the file is treated as
                                // price-only. The backup is dropped, and only warning W2029 is
                                // added, not a fatal error.
                                CurrentMainFile = null;
                                CurrentMainFileInfo = null;

                                CurrentAdditionalFile = filePath;
                                LastLoadedAdditionalFile = filePath;
                                CurrentAdditionalFileInfo = new FileInfo(filePath);
                                this.SaveAsNeeded = true;

                                _myGAEB.GAEBBackup = null;
                                parMsg = "Fehler beim Lesen zusätzlicher Informationen der Datei \"" + filePath + "\"" 
                                    + Environment.NewLine + "Die ausgewählte Datei wurde mit einer älteren Version erstellt und kann ohne dazugehöriges Leistungsverszeichnis nicht angezeigt werden.";
                                erg.AddWarning(parMsg);
                                parStat = new tMessage("W2029", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA83File()",
                                                                    "Warning", "Versionsproblem", parMsg);
                                erg.MessagesAward.AddWarning(parStat);
                            }

                        }
                        else
                        {
                            // IsDA84 returns a nullable bool, and null counts as false, which
                            // leaves the file as the main file.
                            if (_myGAEB.IsDA84() ?? false)//only price information in file
                            {
                                CurrentMainFile = null;
                                CurrentMainFileInfo = null;

                                CurrentAdditionalFile = filePath;
                                LastLoadedAdditionalFile = filePath;
                                CurrentAdditionalFileInfo = new FileInfo(filePath);
                                this.SaveAsNeeded = true;
                            }
                            //else, just normal OK
                        }

                        // after a combined load _myGAEB is the tender taken from the backup, filled from this file
                        _myGAEB.LastExtension = Path.GetExtension(filePath);
                        // Only loads that leave CurrentMainFile set reach UpdateDataContext.
                        // Price-only files stop after LastExtension is set.
                        if (CurrentMainFile != null)
                        {
                            DataContext.Edited = false;
                            ParserGlobals.Instance.FileLog.LogInfo("File open success!", filePath);

                            // Price editing requires IsDA83 to be true; false or null opens the
                            // file read-only.
                            if (_myGAEB.IsDA83() ?? false)
                            {
                                ParserGlobals.Instance.CurrentState = State.EditingPrices;
                            }
                            else
                            {
                                ParserGlobals.Instance.CurrentState = State.ReadOnlyFileOpen;
                            }

                            // The additional type is x84 only in the merged case, where
                            // CurrentAdditionalFile was set to this file.
                            UpdateDataContext(erg, filePath, 
                                InfoClass.FileLoadedType.x83, 
                                this.CurrentAdditionalFile == null ? 
                                         InfoClass.FileLoadedType.none 
                                       : InfoClass.FileLoadedType.x84, 
                                InfoClass.GAEBType.GAEBXML,
                                null);
                            
                            // This count passes erg, unlike the earlier call. Because of the
                            // GotItems > 0 guard, a count of 0 skips the comparison here, which
                            // the GAEB 90 branch does not do.
                            int GotItems = this.CountItemsFromFile(filePath, erg, false);
                            erg.Statistics.SetCounterAward(CounterTypeEnum.PositionsInFile, GotItems);


                            int? nErgItemsCount = erg.Statistics.GetCounterAward(CounterTypeEnum.PositionsTotal);
                            if ((GotItems > 0) && (nErgItemsCount != GotItems))
                            {
                                string parFmtMsg = string.Format("Die Anzahl eingelesener Positionen ({0}) stimmt nicht mit der vorgelesenen Anzahl ({1}) überein."+Environment.NewLine+"Bitte überprüfen Sie das Ergebnis des Importes.", nErgItemsCount, GotItems);
                                erg.AddError(parFmtMsg);
                                parStat = new tMessage("E1203", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA83File()",
                                                                        "Error", "Item Count", parFmtMsg);
                                erg.MessagesAward.AddError(parStat);
                            }

                            ParserGlobals.Instance.FileLog.LogInfo("UpdateDataContext success!", filePath);
                        }
                    }
                    else
                    {                        
                        // The loader returned neither an exception nor a tree.
                        parMsg = "Fehler beim Öffnen der Datei \"" + filePath + "\"" + Environment.NewLine
                           + "Keine GAEB Daten gelesen.";

                        erg.AddFatalError("Ladefehler");
                        erg.AddFatalError(parMsg);
                        parStat = new tMessage("E1053", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA83File()",
                                                                        "Error", "Ladefehler", parMsg);
                        erg.MessagesAward.AddError(parStat);
                    }
                }
            } //try
            catch (UnauthorizedAccessException ex)
            {
                // Access errors get their own code, E1054, separate from E1055 for all other
                // exceptions. C# requires this more specific catch to come before the general one.
                parMsg = "Fehler beim Öffnen der Datei \"" + filePath + "\"" + Environment.NewLine
                        + StringHelper.Message(ex, 3);
                erg.AddFatalError("Ladefehler");
                erg.AddFatalError(parMsg);
                parStat = new tMessage("E1054", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA83File()",
                                                                "Error", "Ladefehler", parMsg);
                erg.MessagesAward.AddError(parStat);
            }
            catch (Exception ex)
            {
                parMsg = "Fehler beim Öffnen der Datei \"" + filePath + "\"" + Environment.NewLine
                        + StringHelper.Message(ex, 3);
                erg.AddFatalError("Ladefehler");
                erg.AddFatalError(parMsg);
                parStat = new tMessage("E1055", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA83File()",
                                                                "Error", "Ladefehler", parMsg);
                erg.MessagesAward.AddError(parStat);
            }
            // erg is returned on every path, whether the load succeeded, produced warnings or
            // failed.
            return erg;

        }
        #endregion open/save/close/new
        #endregion IDispatch-Methods  
    }

}
