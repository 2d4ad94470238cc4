/*
 * Reads GAEB content supplied as a string instead of a file, works out its format, parses it into
 * the handler's shared _myGAEB tree (or _myGAEBx31 as a fallback), and then sets the current-file
 * properties, the application state and the data context. It can also export the loaded tree back
 * to GAEB 90 text and convert text to and from hex. C_ReadGaebXmlString first calls FileType_S to
 * classify the input. It then runs the GAEB 90 parser and builds an object tree, or deserializes
 * GAEB XML, or records a fatal load error for a format it refuses. Every outcome is written into a
 * fresh _loadStatistics that the caller reads afterwards. GetAsGAEB90String needs _myGAEB to be
 * loaded first, because it exports from that tree through a temporary file.
 */
namespace WinGAEB
{
	using System;
	using System.Xml.XPath;
	using System.Xml.Serialization;
using System.ComponentModel;
	using System.Windows;
	using System.Text;
	using WinGAEB.Tools;
	using WinGAEB.LoadStatistics;
	using GaebXmlData;
	using Tool.Controls.DS_GridView;

    public partial class GAEB_XML_Handler : INotifyPropertyChanged
    {
        #region public interface stuff

        /// <summary>
        /// Funktion liest einen XML-String ein, der aus einer GAEB Datei
        /// stammt.
        /// </summary>

        /// <param name="input">The XML input string.</param>
        public InfoClass.GAEBType C_ReadGaebXmlString(string input, string extensionWithDot)
        {
            // Stays none unless a GAEB 90 or GAEB XML tree is loaded and the data context is
            // updated; every error branch, the GAEB 90 "84" branch and the x31 fallback branch
            // return none.
            InfoClass.GAEBType returnGAEBType = InfoClass.GAEBType.none;

            // A new instance is made on every call, so messages from an earlier load never mix
            // with this one; every branch below reports into it.
            _loadStatistics = new LoadStatistics.LoadStatistics();

            // Shared out-parameter for FileType_S, LoadGAEB90LV_S and tgGAEB.Deserialize; each
            // call overwrites it, so it is checked right after each call.
            Exception e = null;

            try
            {
                WinGAEBGlobals.FileLog.LogInfo("C_ReadGaebXmlString", "Start");

                // The character count goes into both the summary info and the award message list,
                // so the user sees how much data arrived even when loading fails.
                int inLen = input.Length;

                string info = String.Format("Es wurden {0} Zeichen eingelesen.", inLen);
                _loadStatistics.AddInfo("Eingelesene Daten XML String", info);

                LoadStatistics.tMessage newLoadingMessage =
                    new LoadStatistics.tMessage(
                        "I3025",
                        "GAEB_XML_Handler",
                        "GAEB_XML_Handler",
                        "C_ReadGaebXmlString()",
                        "info",
                        "Eingelesene Zeichen", info,
                        null);

                _loadStatistics.MessagesAward.AddInfo(newLoadingMessage);

                // The exception check comes first, so an exception reported through e wins over
                // whatever file type is returned.
                string fileType = FileType_S(input, out e);

                if (e != null)
                {
                    WinGAEBGlobals.FileLog.LogException(LogLevel.Error,
                        "Reading string", e);

                    // this should be a fatal error

                    _loadStatistics.AddFatalError("Ladefehler");

                    // The [nl] marker joins the headline and the exception detail, the same way as
                    // in every other message text here.
                    string info3 = "Fehler beim Lesen des Inhaltes\"[nl]"
                        + StringHelper.Message(e, 3);

                    _loadStatistics.AddFatalError(info3);

                    LoadStatistics.tMessage newLoadingMessage3 =
                        new LoadStatistics.tMessage(
                            "E1091",
                            "GAEB_XML_Handler",
                            "GAEB_XML_Handler",
                            "C_ReadGaebXmlString()",
                            "Error",
                            "Ladefehler", info3,
                            null);

                    _loadStatistics.MessagesAward.AddError(newLoadingMessage3);
                }
                else if (fileType == FILETYPE_UNKNOWN)
                {
                    WinGAEBGlobals.FileLog.Log(LogLevel.Error,
                        "Reading string", FILETYPE_UNKNOWN);

                    _loadStatistics.AddFatalError("Ladefehler");

                    string info4 = "Fehler beim Lesen des Inhaltes\"[nl]"
                        + "Der Dateityp wird nicht unterstützt.";

                    _loadStatistics.AddFatalError(info4);

                    LoadStatistics.tMessage newLoadingMessage4 =
                        new LoadStatistics.tMessage(
                            "E1092",
                            "GAEB_XML_Handler",
                            "GAEB_XML_Handler",
                            "C_ReadGaebXmlString()",
                            "Error",
                            "Ladefehler", info4,
                            null);

                    _loadStatistics.MessagesAward.AddError(newLoadingMessage4);
                }
                else if (fileType == FILETYPE_GAEB90)
                {
                    Gaeb90Parser p90;

                    // LoadGAEB90LV_S parses the GAEB 90 text and reports into the same
                    // _loadStatistics. Together, e and p90 pick one of four outcomes: an
                    // exception, a parser with a tree, a parser without a tree, or no parser at
                    // all.
                    LoadGAEB90LV_S(input, out p90, out e, _loadStatistics);

                    if (e != null)
                    {
                        WinGAEBGlobals.FileLog.LogException(LogLevel.Error,
                            "Opening file", e);

                        // this should be a fatal error
                        _loadStatistics.AddFatalError("Ladefehler");

                        string infoA = "Fehler beim Lesen des Inhaltes\"[nl]"
                            + StringHelper.Message(e, 3);

                        _loadStatistics.AddFatalError(infoA);

                        LoadStatistics.tMessage newLoadingMessageA =
                            new LoadStatistics.tMessage(
                                "E1093",
                                "GAEB_XML_Handler",
                                "GAEB_XML_Handler",
                                "C_ReadGaebXmlString()",
                                "Error",
                                "Ladefehler", infoA,
                                null);

                        _loadStatistics.MessagesAward.AddError(newLoadingMessageA);
                    }
                    else if (p90 != null)
                    {
                        if (p90.Baum != null)
                        {
                            // Set before BuildObjectTree so that the success branch passes a
                            // non-null CurrentMainFile to UpdateDataContext; for example, ".d83"
                            // gives "string.d83". The branches below reset it when the tree does
                            // not become the main file.
                            CurrentMainFile = "string" + extensionWithDot;
                            CurrentMainFileInfo = null;
                            CurrentAdditionalFile = null;
                            CurrentAdditionalFileInfo = null;

                            GaebXmlData.GAEBBuildInfo buildInfo;

                            // BuildObjectTree turns the GAEB 90 parse tree into the shared tgGAEB
                            // model and returns buildInfo, whose OzMask is handed on to
                            // UpdateDataContext.
                            _myGAEB = GaebXmlData.tgGAEB.BuildObjectTree(p90.Baum, 
                                _loadStatistics, out buildInfo);

                            // When the parse tree reports "84", the content is filed as the
                            // additional file, and no state change or data context update follows.
                            // The method then returns none even though _myGAEB has been assigned.
                            if (p90.Baum.DP() == "84")
                            {
                                CurrentMainFile = null;
                                CurrentMainFileInfo = null;
                                CurrentAdditionalFile = "string" + extensionWithDot;
                                CurrentAdditionalFileInfo = null;
                            }
                            else if (_myGAEB == null)
                            {
                                // A failed build clears all four file properties, so nothing is
                                // marked as loaded.
                                CurrentMainFile = null;
                                CurrentMainFileInfo = null;
                                CurrentAdditionalFile = null;
                                CurrentAdditionalFileInfo = null;
                            }
                            else
                            {
                                WinGAEBGlobals.FileLog.LogInfo(
                                    "Read string", "success!");

                                // Only "83" allows price editing; any other value opens the
                                // content read-only.
                                if (p90.Baum.DP() == "83")
                                {
                                    WinGAEBGlobals.CurrentState =
                                        State.EditingPrices;

                                }
                                else
                                {
                                    WinGAEBGlobals.CurrentState =
                                        State.ReadOnlyFileOpen;

                                }

                                // The main loaded type is always passed as d83 here, whatever
                                // value the tree reports, with no additional file, GAEB90 as the
                                // format and the OZ mask from the build.
                                UpdateDataContext(
                                    _loadStatistics,
                                    CurrentMainFile,
                                    InfoClass.FileLoadedType.d83,
                                    InfoClass.FileLoadedType.none,
                                    InfoClass.GAEBType.GAEB90,
                                    buildInfo.OzMask);

                                WinGAEBGlobals.FileLog.LogInfo(
                                    "UpdateDataContext success!",
                                    CurrentMainFile);

                                returnGAEBType = InfoClass.GAEBType.GAEB90;
                            }
                        }
                        else
                        {
                            // A parser object without a tree counts as a fatal load error with its
                            // own code, E1094.
                            WinGAEBGlobals.FileLog.Log(LogLevel.Error,
                                "Reading string", "No Gaeb90 parser tree object built");

                            _loadStatistics.AddFatalError("Ladefehler");

                            string infoB = "Fehler beim Lesen des Inhaltes\"[nl]"
                                + "Keine Exception, aber auch kein GAEB 90 Baum Objekt.";

                            _loadStatistics.AddFatalError(infoB);

                            LoadStatistics.tMessage newLoadingMessageB =
                                new LoadStatistics.tMessage(
                                    "E1094",
                                    "GAEB_XML_Handler",
                                    "GAEB_XML_Handler",
                                    "C_ReadGaebXmlString()",
                                    "Error",
                                    "Ladefehler", infoB,
                                    null);

                            _loadStatistics.MessagesAward.AddError(newLoadingMessageB);
                        }
                    }
                    else
                    {
                        // Neither an exception nor a parser object: also fatal, under code E1095.
                        WinGAEBGlobals.FileLog.Log(LogLevel.Error,
                            "Read string", "No Gaeb90 parser object built");

                        _loadStatistics.AddFatalError("Ladefehler");

                        string infoC = "Fehler beim Lesen des Inhaltes" +
                            "[nl]Keine exception, aber auch kein Parser Objekt";

                        _loadStatistics.AddFatalError(infoC);

                        LoadStatistics.tMessage newLoadingMessageC =
                            new LoadStatistics.tMessage(
                                "E1095",
                                "GAEB_XML_Handler",
                                "GAEB_XML_Handler",
                                "C_ReadGaebXmlString()",
                                "Error",
                                "Ladefehler", infoC,
                                null);

                        _loadStatistics.MessagesAward.AddError(newLoadingMessageC);
                    }
                }
                else if (fileType == FILETYPE_GAEB2000)
                {
                    WinGAEBGlobals.FileLog.Log(LogLevel.Error,
                        "Read string", FILETYPE_GAEB2000);

                    _loadStatistics.AddFatalError("Ladefehler");

                    string infoD = "Fehler beim Lesen des Inhaltes" +
                        "[nl]Der Dateityp GAEB 2000 wird nicht unterstützt.";

                    _loadStatistics.AddFatalError(infoD);

                    LoadStatistics.tMessage newLoadingMessageD =
                        new LoadStatistics.tMessage(
                            "E1096",
                            "GAEB_XML_Handler",
                            "GAEB_XML_Handler",
                            "C_ReadGaebXmlString()",
                            "Error",
                            "Ladefehler", infoD,
                            null);

                    _loadStatistics.MessagesAward.AddError(newLoadingMessageD);
                }
                else if (fileType == FILETYPE_OTHERXML)
                {
                    WinGAEBGlobals.FileLog.Log(LogLevel.Error,
                        "Read string", FILETYPE_OTHERXML);

                    _loadStatistics.AddFatalError("Ladefehler");

                    string infoE = "Fehler beim Lesen des Inhaltes" +
                        "[nl]Es ist kein GAEB XML Inhalt.";

                    _loadStatistics.AddFatalError(infoE);

                    LoadStatistics.tMessage newLoadingMessageE =
                        new LoadStatistics.tMessage(
                            "E1097",
                            "GAEB_XML_Handler",
                            "GAEB_XML_Handler",
                            "C_ReadGaebXmlString()",
                            "Error",
                            "Ladefehler", infoE,
                            null);

                    _loadStatistics.MessagesAward.AddError(newLoadingMessageE);
                }
                else if (fileType == FILETYPE_GAEBCSV)
                {
                    WinGAEBGlobals.FileLog.Log(LogLevel.Error,
                        "Read string", FILETYPE_GAEBCSV);

                    _loadStatistics.AddFatalError("Ladefehler");

                    string infoF = "Fehler beim Lesen des Inhaltes" +
                        "[nl]Bitte laden Sie diese Datei als Angebot dazu.";

                    _loadStatistics.AddFatalError(infoF);

                    LoadStatistics.tMessage newLoadingMessageF =
                        new LoadStatistics.tMessage(
                            "E1098",
                            "GAEB_XML_Handler",
                            "GAEB_XML_Handler",
                            "C_ReadGaebXmlString()",
                            "Error",
                            "Ladefehler", infoF,
                            null);

                    _loadStatistics.MessagesAward.AddError(newLoadingMessageF);
                }
                else
                {
                    // Any file type not handled above is treated as GAEB XML and deserialized
                    // straight into _myGAEB, again reporting into _loadStatistics.
                    GaebXmlData.tgGAEB.Deserialize(input,
                        out _myGAEB, out e, _loadStatistics);

                    if (e != null)
                    {
                        // The fallback attempt gets its own statistics, so a failed second try
                        // adds nothing to the user's report; its messages are merged only when it
                        // succeeds.
                        LoadStatistics.LoadStatistics stats30 =
                            new LoadStatistics.LoadStatistics();

                        Exception e30 = null;

                        // A second attempt with the tgGAEBQD model from GaebXmlX31Data, which
                        // fills _myGAEBx31 instead of _myGAEB.
                        GaebXmlX31Data.tgGAEBQD.Deserialize(input,
                            out _myGAEBx31, out e30, stats30);

                        if (e30 == null)
                        {
                            // When the fallback succeeds, the content is marked as the additional
                            // file and SaveAsNeeded is set. No state change or data context update
                            // happens, and the method returns none.
                            CurrentMainFile = null;
                            CurrentMainFileInfo = null;
                            CurrentAdditionalFile = "string" + extensionWithDot;
                            CurrentAdditionalFileInfo = null;
                            SaveAsNeeded = true;

                            _loadStatistics.AddAllStats(stats30);
                        }
                        else
                        {
                            WinGAEBGlobals.FileLog.LogException(LogLevel.Error,
                                "Read string", e);

                            // this should be a fatal error
                            _loadStatistics.AddFatalError("Ladefehler");

                            string info2 = "Fehler beim Lesen des Inhaltes"
                                + "[nl]" + StringHelper.Message(e, 3);

                            _loadStatistics.AddFatalError(info2);

                            // Adds up to the first 100 characters, so the user can see how the
                            // content began; Math.Min keeps Substring in range, so a 40-character
                            // input yields all 40.
                            string info3xml1000 = input.Substring(0,
                                Math.Min(100, input.Length));

                            _loadStatistics.AddFatalError(info3xml1000);

                            LoadStatistics.tMessage newLoadingMessage2 =
                                new LoadStatistics.tMessage(
                                    "E1099",
                                    "GAEB_XML_Handler",
                                    "GAEB_XML_Handler",
                                    "C_ReadGaebXmlString()",
                                    "Error",
                                    "Ladefehler", info2,
                                    null);

                            _loadStatistics.MessagesAward.AddError(newLoadingMessage2);
                        }
                    }
                    else if (_myGAEB != null) // everything ok
                    {
                        // Successful XML load: the content becomes the main file, and both save
                        // flags are set before the merge check below may change them.
                        CurrentMainFile = "string" + extensionWithDot;
                        CurrentMainFileInfo = null;
                        CurrentAdditionalFile = null;
                        CurrentAdditionalFileInfo = null;
                        SaveDA84FileAsCompound = true;
                        SaveAsNeeded = true;

                        // A non-null GAEBBackup means the deserializer returned a combined result.
                        // The returned object is treated as the 84 part, and its backup becomes
                        // the main tree.
                        if (_myGAEB.GAEBBackup != null)
                        {
                            // There is an da84 extra loaded
                            tgGAEB newLV = _myGAEB;
                            _myGAEB = null;
                            _myGAEB = (tgGAEB)newLV.GAEBBackup;
                            tgGAEB da84 = newLV;
                            // Clearing the link leaves da84 without a reference to the main tree
                            // after the swap.
                            newLV.GAEBBackup = null;
                            // Both trees get their OZ built before merging, with a dummy
                            // statistics object instead of _loadStatistics.
                            _myGAEB.BuildOZ(LoadStatistics.LoadStatistics.GetDummy());
                            da84.BuildOZ(LoadStatistics.LoadStatistics.GetDummy());

                            LoadStatistics.LoadStatistics mergeStats =
                                new LoadStatistics.LoadStatistics();

                            // Merge reports through mergeInfo, with x84 as the loaded type of the
                            // part being merged; its statistics are copied into _loadStatistics on
                            // the next lines.
                            InfoClass mergeInfo = new InfoClass(mergeStats, null,
                                _myGAEB.MainFileType,
                                 InfoClass.FileLoadedType.x84,
                                 InfoClass.GAEBType.none);

                            _myGAEB.Merge(da84, mergeInfo);
                            _loadStatistics.AddAllStats(mergeInfo.LoadStats);
                            // The fixed name "string.x84" marks the merged part, which also makes
                            // UpdateDataContext below pass x84 as the additional type. Unlike the
                            // single-tree path, SaveAsNeeded ends up false.
                            CurrentAdditionalFile = "string.x84";
                            CurrentAdditionalFileInfo = null;
                            SaveDA84FileAsCompound = true;
                            SaveAsNeeded = false;
                        }
                        else
                        {
                            // A lone 84 tree is moved into the additional slot. Unlike the GAEB 90
                            // path, it still goes on to the state change and data context update
                            // below.
                            if (_myGAEB.IsDA84() == true)
                            {
                                // Some bad error occured
                                CurrentMainFile = null;
                                CurrentMainFileInfo = null;
                                CurrentAdditionalFile = "string" + extensionWithDot;
                                CurrentAdditionalFileInfo = null;
                                SaveAsNeeded = true;
                            }
                        }

                        WinGAEBGlobals.FileLog.LogInfo(
                            "Read string", "success!");

                        // The state follows the main tree: 83 edits prices, 86 edits quantities,
                        // and anything else is read-only. After a merge this checks the former
                        // backup tree, not the 84 part.
                        if (_myGAEB.IsDA83() == true)
                        {
                            WinGAEBGlobals.CurrentState =
                                State.EditingPrices;

                        }
                        else if (_myGAEB.IsDA86() == true)
                        {
                            WinGAEBGlobals.CurrentState =
                                State.EditingQuantities;

                        }
                        else
                        {
                            WinGAEBGlobals.CurrentState =
                                State.ReadOnlyFileOpen;

                        }

                        // The main type is always x83 here. The additional type is x84 whenever
                        // CurrentAdditionalFile is set, which covers both the merge case and the
                        // lone-84 case.
                        UpdateDataContext(_loadStatistics,
                            "string" + extensionWithDot,
                            InfoClass.FileLoadedType.x83,
                            (CurrentAdditionalFile != null) ? InfoClass.FileLoadedType.x84 : InfoClass.FileLoadedType.none,
                            InfoClass.GAEBType.GAEBXML);

                        WinGAEBGlobals.FileLog.LogInfo(
                            "UpdateDataContext success!", "string");

                        returnGAEBType = InfoClass.GAEBType.GAEBXML;
                    }
                    else
                    {
                        // Deserialization gave neither an exception nor a tree, so this is
                        // reported as fatal with no GAEB data read.
                        _loadStatistics.AddFatalError("Ladefehler");

                        string info3 = "Fehler beim Lesen des Inhaltes" +
                            "[nl]Keine GAEB Daten gelesen.";

                        _loadStatistics.AddFatalError(info3);

                        LoadStatistics.tMessage newLoadingMessage3 =
                            new LoadStatistics.tMessage(
                                "E1100",
                                "GAEB_XML_Handler",
                                "GAEB_XML_Handler",
                                "C_ReadGaebXmlString()",
                                "Error",
                                "Ladefehler", info3,
                                null);

                        _loadStatistics.MessagesAward.AddError(newLoadingMessage3);
                    }
                }
            }
            catch (UnauthorizedAccessException uae)
            {
                // UnauthorizedAccessException gets its own code, E1101, but otherwise the same
                // report as any other exception. Anything assigned to _myGAEB or the file
                // properties before the exception stays as it was.
                _loadStatistics.AddFatalError("Ladefehler");

                string warning = "Fehler beim Lesen des Inhaltes"
                    + "[nl]" + StringHelper.Message(uae, 3);

                _loadStatistics.AddFatalError(warning);

                string info3xml1000 = input.Substring(0,
                    Math.Min(100, input.Length));

                _loadStatistics.AddFatalError(info3xml1000);

                LoadStatistics.tMessage newLoadingMessage4 =
                    new LoadStatistics.tMessage(
                        "E1101",
                        "GAEB_XML_Handler",
                        "GAEB_XML_Handler",
                        "C_ReadGaebXmlString()",
                        "Error",
                        "Ladefehler", warning,
                        null);

                _loadStatistics.MessagesAward.AddError(newLoadingMessage4);
            }
            catch (Exception ex)
            {
                // Any other exception from the steps above ends here under code E1102; unlike the
                // inner error branches, neither catch writes to FileLog.
                _loadStatistics.AddFatalError("Ladefehler");

                string info2 = "Fehler beim Lesen des Inhaltes"
                    + "[nl]" + StringHelper.Message(ex, 3);

                _loadStatistics.AddFatalError(info2);

                string info3xml1000 = input.Substring(0,
                    Math.Min(100, input.Length));

                _loadStatistics.AddFatalError(info3xml1000);

                LoadStatistics.tMessage newLoadingMessage2 =
                    new LoadStatistics.tMessage(
                        "E1102",
                        "GAEB_XML_Handler",
                        "GAEB_XML_Handler",
                        "C_ReadGaebXmlString()",
                        "Error",
                        "Ladefehler", info2,
                        null);

                _loadStatistics.MessagesAward.AddError(newLoadingMessage2);
            }

            return returnGAEBType;
        }

        /// <summary>
        /// Exports the loaded _myGAEB as GAEB 90 text. GetGAEB90Export builds a GAEB 90 root from
        /// the VAT rate center and the TopLevelAreLots flag, SaveToGAEB90File writes it to a temp
        /// file, and the file is read back as CP850. Returns null when the export has fatal errors,
        /// when the save fails or when anything throws; loadStatistics then holds the reasons, with
        /// the new entries placed on top.
        /// </summary>
        public string GetAsGAEB90String(out LoadStatistics.LoadStatistics loadStatistics)
        {
            string input = null;
            loadStatistics = null;

            try
            {
                WinGAEBGlobals.FileLog.LogInfo("GetAsGAEB90String", "Start");

                loadStatistics = null;
                Exception e = null;

                // _myGAEB must already be loaded; if it is null, this throws and the catch below
                // supplies the statistics.
                var root = _myGAEB.GetGAEB90Export(
                    _vatRateCenter, InfoClassObject.TopLevelAreLots, 
                    out loadStatistics);
                string tempFile = System.IO.Path.GetTempFileName();
                // The && short-circuits: with fatal export errors no file is written and input
                // stays null. SaveToGAEB90File reports failure both through its return value and
                // through e.
                if (!loadStatistics.HasFatalErrors() && root.SaveToGAEB90File(tempFile, out e, loadStatistics))
                {
                    // The text is read back with the CP850 code page.
                    input = System.IO.File.ReadAllText(tempFile, Encoding.GetEncoding("CP850"));
                }
                System.IO.File.Delete(tempFile);

                // This assumes GetGAEB90Export always supplies a statistics object. If the export
                // throws, the catch below logs and records a fatal error in loadStatistics.
                if (loadStatistics.HasFatalErrors())
                {
                    // The OnTop variants place these entries ahead of the messages the export has
                    // already recorded.
                    loadStatistics.AddFatalErrorOnTop("Konvertierung");

                    string info3 = "Schwerer Fehler beim Konvertieren der Ausschreibung.";

                    loadStatistics.AddFatalErrorOnTop(info3);

                    LoadStatistics.tMessage newLoadingMessage3 =
                        new LoadStatistics.tMessage(
                            "E1109",
                            "GAEB_XML_Handler",
                            "GAEB_XML_Handler",
                            "GetAsGAEB90String()",
                            "Error",
                            "Konvertierung", info3,
                            null);

                    loadStatistics.MessagesAward.AddErrorOnTop(newLoadingMessage3);
                }
                else if (e != null)
                {
                    // Reached only when the export had no fatal errors, so a non-null e here comes
                    // from SaveToGAEB90File.
                    WinGAEBGlobals.FileLog.LogException(LogLevel.Error,
                        "SaveToGAEB90File", e);

                    // this could be a fatal error
                    loadStatistics.AddFatalErrorOnTop("Konvertierung");

                    string info1 = "Schwerer Fehler beim Konvertieren der Ausschreibung."
                        + "[nl]" + StringHelper.Message(e, 3);

                    loadStatistics.AddFatalErrorOnTop(info1);

                    LoadStatistics.tMessage newLoadingMessage1 =
                        new LoadStatistics.tMessage(
                            "E1110",
                            "GAEB_XML_Handler",
                            "GAEB_XML_Handler",
                            "GetAsGAEB90String()",
                            "Error",
                            "Konvertierung", info1,
                            null);

                    loadStatistics.MessagesAward.AddErrorOnTop(newLoadingMessage1);
                }
                else
                {
                    WinGAEBGlobals.FileLog.LogInfo("GetAsGAEB90String", "success!");
                }
            }
            catch (Exception ex)
            {
                WinGAEBGlobals.FileLog.LogException(LogLevel.Error,
                    "GAEB_XML_Handler::GetAsGAEB90String()", ex);

                // Clears any text read before the exception, so a failed call always returns null.
                input = null;
                // The export can throw before it assigns the out parameter, so a new statistics
                // object is created to carry the error.
                if (loadStatistics == null)
                {
                    loadStatistics = new LoadStatistics.LoadStatistics();
                }
                loadStatistics.AddFatalErrorOnTop("Konvertierung");
                loadStatistics.AddFatalErrorOnTop("Schwerer Fehler beim Konvertieren der Ausschreibung."
                    + "[nl]" + StringHelper.Message(ex, 3));
            }

            return input;
        }

        #endregion public interface stuff

        #region tool functions

        /// <summary>
        /// Encodes the input with the given encoding and writes each byte as two uppercase hex
        /// digits; for example, "A" in ASCII gives "41". GetBytes emits no preamble, so the result
        /// starts with the first character's bytes.
        /// </summary>
        public static string ConvertStringToHex(
            string input, Encoding encoding)
        {
            byte[] stringBytes = encoding.GetBytes(input);
            // The capacity is exact, at two characters per byte.
            StringBuilder sbBytes = new StringBuilder(
                stringBytes.Length * 2);
            foreach (byte b in stringBytes)
            {
                sbBytes.AppendFormat("{0:X2}", b);
            }
            return sbBytes.ToString();
        }

        /// <summary>
        /// A leading hex of the encoding's preamble is skipped and not decoded. For UTF-8 with a
        /// BOM, the preamble is 3 bytes, so "EFBBBF" at the start is dropped.
        /// </summary>
        public static String ConvertHexToString(
            String hexInput, Encoding encoding)
        {
            // The full length counts hex digits, two per byte, including any preamble digits.
            Int32 length = hexInput.Length;

            byte[] preamble = encoding.GetPreamble();
            int iPreambleLength = 0;

            // BitConverter.ToString gives "EF-BB-BF", so the dashes are removed before comparing.
            // The comparison ignores case, so a lowercase "efbbbf" is skipped too. An encoding
            // with an empty preamble skips nothing.
            if (preamble != null && preamble.Length > 0 && hexInput.StartsWith(BitConverter.ToString(preamble).Replace("-", ""), StringComparison.OrdinalIgnoreCase))
            {
                // Counted in hex digits, two per preamble byte.
                iPreambleLength = preamble.Length * 2;
            }

            // One byte for each remaining digit pair. For example, with UTF-8 "EFBBBF4142" has
            // length 10 and a 6-digit preamble, which leaves 2 bytes.
            Byte[] bytes = new Byte[(length - iPreambleLength) / 2];

            // Walks the digits in pairs starting after the preamble, and parses each pair in base
            // 16 into slot (i - iPreambleLength) / 2. The input must have an even number of digits
            // after the preamble, since every step reads two characters.
            for (Int32 i = iPreambleLength; i < length; i += 2)
            {
                bytes[(i - iPreambleLength) / 2] =
                    Convert.ToByte(hexInput.Substring(i, 2), 16);
            }

            // The bytes are decoded with the same encoding; "4142" in UTF-8 gives "AB".
            return encoding.GetString(bytes);
        }


        #endregion tool functions
    }
}
