/*
 * Merges an offer (x84) given as XML text into the bill of quantities already open in _myGAEB, and
 * reports the outcome through a LoadStatistics object rather than by throwing from inside the try
 * block. OpenX84String deserializes the text and rejects input when no data was read or when it is
 * marked DA83. It then compares the OZ structures: a mismatch cancels the load, while near matches
 * add a warning and continue to the merge. After merging, it reports how many positions were read
 * and taken over, then refreshes the data context. Two helpers read a file path with XElement: one
 * counts Item and MarkupItem elements, and the other fetches a LicenseKey from a "wingaeb"
 * namespace.
 */
using GaebXmlData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WinGAEB.LoadStatistics;
using System.ComponentModel;
using WinGAEB;
using WinGAEB.Server;
using WinGAEB.Tools;
using System.Xml.Linq;




namespace WinGAEB
{
    public partial class GAEB_XML_Handler : INotifyPropertyChanged
    {
        #region open-GAEB - A83, x84
        /// <summary>
        /// Opens an X84 (AVA file and only) formated string. Sets the member variables accordingly
        /// </summary>
        /// <param name="fileContent">file content as string</param>
        /// <returns>A LoadStatistics object containing information about the loading procedure</returns>
        public LoadStatistics.LoadStatistics OpenX84String(string fileContent)
        {
            // Callers read fatal errors, warnings and infos from this object. Each failure path
            // below adds two fatal-error texts plus a coded tMessage to MessagesQuote, and then
            // falls through to the single return.
            LoadStatistics.LoadStatistics stats = new LoadStatistics.LoadStatistics();
            // An offer can only be merged into an open bill. Without one, E1019 is recorded and no
            // member state is changed.
            if (_myGAEB == null)
            {
                stats.AddFatalError("Ladefehler");

                string txtMsg = "Fehler beim dazu Laden des Angebotes: Kein Leistungsverzeichnis offen";
                stats.AddFatalError(txtMsg);
                tMessage tmsg = new tMessage("E1019", TypeName, TypeName, "OpenX84String()", MessageClass.Error.ToString(),
                    "Ladefehler", txtMsg, null);
                stats.MessagesQuote.AddError(tmsg);
                return stats;
            }
            // Both are out parameters of Deserialize. A parse failure arrives in ex instead of as
            // a thrown exception, and addfile may still be null with ex unset.
            tgGAEB addfile;
            Exception ex;

            try
            {
                WinGAEBGlobals.FileLog.LogInfo(
                "Open x84 string",
                "string");

                // The shared stats object is passed in, so anything Deserialize records lands in
                // the same result the caller receives.
                tgGAEB.Deserialize(fileContent, out addfile, out ex, stats);

                // An exception from deserialization takes priority: E1020 is recorded and addfile
                // is ignored even if it was set.
                if (ex != null)
                {
                    WinGAEBGlobals.FileLog.LogException(
                    WinGAEB.Tools.LogLevel.Error,
                    "Open x84 string",
                    ex );

                    stats.AddFatalError("Ladefehler");
                    string txtMsg = "Fehler beim dazu Laden des Angebotes als string" + StringHelper.Message(ex);
                    stats.AddFatalError(txtMsg);
                    tMessage tmsg = new tMessage("E1020", TypeName, TypeName, "OpenX84String()", MessageClass.Error.ToString(),
                        "Ladefehler", txtMsg, null);
                    stats.MessagesQuote.AddError(tmsg);
                }

                else if (addfile != null)
                {
                    // Every result other than true proceeds as an offer. A file flagged as DA83
                    // goes to the else branch and is rejected with E1022.
                    if (addfile.IsDA83() != true)
                    {
                        // Additional file and save settings of the new loaded A84OrAva
                        CurrentAdditionalFile = "string";
                        // These save settings are set before the structure check, so they stay
                        // changed even when a different structure later cancels the load.
                        SaveDA84FileAsCompound = false;
                        // A save is requested only when the loaded offer carries no GAEBBackup.
                        if (addfile.GAEBBackup != null)
                        {
                            SaveAsNeeded = false;
                        }
                        else
                        {
                            SaveAsNeeded = true;
                        }

                        WinGAEBGlobals.FileLog.LogInfo(
                        "Open x84 string success!",
                        "string");

                        // The return value is kept and later read as the number of positions found
                        // in the offer, for example 0, 1 or 37. The later BuildOZ call in the
                        // lot-level branch does not update it.
                        int checkPosition = addfile.BuildOZ(stats);

                        // only check Same Structure == True
                        tgGAEB.SameStructureReturn sameStructureCheck = _myGAEB.SameStructure(addfile);

                        // check OZ-Structure for beter exception text
                        string ownOevStruc = FILETYPE_UNKNOWN;
                        // Both stay FILETYPE_UNKNOWN in the messages unless the structures differ
                        // and the whole Award.BoQ.BoQInfo.BoQBkdn chain of the open bill is
                        // non-null.
                        string cmpOevStruc = FILETYPE_UNKNOWN;
                        if (sameStructureCheck != tgGAEB.SameStructureReturn.same && _myGAEB.Award != null
                            && _myGAEB.Award.BoQ != null && _myGAEB.Award.BoQ != null
                            && _myGAEB.Award.BoQ.BoQInfo != null && _myGAEB.Award.BoQ.BoQInfo.BoQBkdn != null)
                        {
                            // Both strings are read from the open bill's BoQInfo after
                            // SameStructure ran, not from addfile.
                            ownOevStruc = _myGAEB.Award.BoQ.BoQInfo.OwnGaeb90StyleOz;
                            cmpOevStruc = _myGAEB.Award.BoQ.BoQInfo.CmpGaeb90StyleOz;
                        }

                        // GAEB Award exception
                        if (sameStructureCheck == tgGAEB.SameStructureReturn.different)
                        {
                            // Only a clearly different structure is fatal. In that case no merge
                            // happens and UpdateDataContext is never called.
                            string txtMsg = "Die OZ-Struktur des Angebots passt nicht zum Leistungsverzeichnis." +
                                        "[nl]OZ Struktur Anfrage (DA83): " + ownOevStruc +
                                        "[nl]OZ Struktur Angebot (DA84): " + cmpOevStruc;
                            stats.AddFatalError("Ladefehler");
                            stats.AddFatalError(txtMsg);
                            tMessage tmsg = new tMessage(" E1021", TypeName, TypeName, "OpenX84String()", MessageClass.Warning.ToString(),
                                "Fehler Struktur", txtMsg, null);
                            stats.MessagesQuote.AddError(tmsg);
                            // The rejected offer's version, program system and program name are
                            // stored on the open bill, but only when both GAEBInfo objects exist.
                            if (addfile.GAEBInfo != null && _myGAEB.GAEBInfo != null)
                            {
                                _myGAEB.GAEBInfo.VersionAdditionalFile = addfile.GAEBInfo.Version;
                                _myGAEB.GAEBInfo.ProgSystemAdditionalFile = addfile.GAEBInfo.ProgSystem;
                                _myGAEB.GAEBInfo.ProgNameAdditionalFile = addfile.GAEBInfo.ProgName;
                            }

                            // Second part (Open AddFile) is canceled because of the different structure.
                            CurrentAdditionalFile = null;
                            // This resets the additional-file fields set above, so a rejected
                            // offer does not remain registered as the current additional file.
                            LastLoadedAdditionalFile = null;
                            CurrentAdditionalFileInfo = null;
                        }
                        // GAEB Award structure compatible or not comparable
                        else
                        {
                            // Every case in this chain only adds a warning; the merge below runs
                            // for unknown, same and every "sameExept" result alike.
                            if (sameStructureCheck == tgGAEB.SameStructureReturn.unknown)
                            {
                                stats.AddWarning("Fehler Struktur");
                                string txtMsg = "Die Strukturinformationen von Ausschreibung (x83) und Angebot (x84) sind nicht vergleichbar." +
                                            "[nl]Bitte überprüfen Sie aufmerksam das Ergebnis des Importes.";
                                stats.AddWarning(txtMsg);
                                tMessage tmsg = new tMessage("W2001", TypeName, TypeName, "OpenX84String()", MessageClass.Warning.ToString(),
                                    "Fehler Struktur", txtMsg, null);
                                stats.MessagesQuote.AddWarning(tmsg);
                            }
                            else if (sameStructureCheck == tgGAEB.SameStructureReturn.sameExeptLot)
                            {
                                // The offer lacks a lot marker, yet prices are still assigned.
                                // Both structure strings are shown, or FILETYPE_UNKNOWN when they
                                // were not available.
                                stats.AddWarning("Fehler Struktur Loskennzeichen");
                                string txtMsg = "Die Angebotsdatei enthält kein Loskennzeichen." +
                                            "[nl]Es wurde dennoch versucht, die Preise zuzuordnen." +
                                            "[nl]Die Strukturen lauten: " + ownOevStruc + " und " + cmpOevStruc;
                                stats.AddWarning(txtMsg);
                                tMessage tmsg = new tMessage("W2002", TypeName, TypeName, "OpenX84String()", MessageClass.Warning.ToString(),
                                    "Fehler Struktur", txtMsg, null);
                                stats.MessagesQuote.AddWarning(tmsg);
                            }
                            else if (sameStructureCheck == tgGAEB.SameStructureReturn.sameExeptIndexLhs)
                            {
                                // textmessage
                                stats.AddWarning("Fehler Struktur Indizes");
                                // The left-hand variant means the offer has indices the bill
                                // lacks; the right-hand variant below is the reverse. Both use
                                // code W2003.
                                string txtMsg = "Das Angebot enthält im Gegensatz zum Leistungsverzeichnis Indizes." +
                                            "[nl]Es wurde dennoch versucht, die Daten zuzuordnen." +
                                            "[nl]Die Strukturen lauten: " + ownOevStruc + " und " + cmpOevStruc;
                                stats.AddWarning(txtMsg);
                                tMessage tmsg = new tMessage("W2003", TypeName, TypeName, "OpenX84String()", MessageClass.Warning.ToString(),
                                    "Fehler Struktur", txtMsg, null);
                                stats.MessagesQuote.AddWarning(tmsg);
                            }
                            else if (sameStructureCheck == tgGAEB.SameStructureReturn.sameExeptIndexRhs)
                            {
                                // textmessage
                                stats.AddWarning("Fehler Struktur Indizes");
                                string txtMsg = "Das Angebot enthält im Gegensatz zum Leistungsverzeichnis keine Indizes." +
                                            "[nl]Es wurde dennoch versucht, die Daten zuzuordnen." +
                                            "[nl]Die Strukturen lauten: " + ownOevStruc + " und " + cmpOevStruc;
                                stats.AddWarning(txtMsg);
                                tMessage tmsg = new tMessage("W2003", TypeName, TypeName, "OpenX84String()", MessageClass.Warning.ToString(),
                                    "Fehler Struktur", txtMsg, null);
                                stats.MessagesQuote.AddWarning(tmsg);
                            }
                            else if (sameStructureCheck == tgGAEB.SameStructureReturn.sameExeptLotLevel)
                            {
                                // textmessage
                                string txtMsg = "Die Angebotsdatei enthält keine Losebene." +
                                           "[nl]Es wurde dennoch versucht, die Preise zuzuordnen." +
                                           "[nl]Die Strukturen lauten: " + ownOevStruc + " und " + cmpOevStruc;
                                // Only this near match changes the offer before merging: a lot
                                // level is inserted using the OZ of the bill's first lot.
                                stats.AddWarning(txtMsg);
                                tMessage tmsg = new tMessage("W2193", TypeName, TypeName, "OpenX84File()", MessageClass.Warning.ToString(),
                                    "OZ Strukturproblem", txtMsg, null);
                                stats.MessagesQuote.AddWarning(tmsg);

                                // general fix for losLevel
                                addfile.AddLotLevel(_myGAEB.GetOzOfFirstLot());
                                // Numbering is rebuilt so the offer's OZ includes the inserted lot
                                // level before Merge matches positions. The count returned here is
                                // discarded.
                                addfile.BuildOZ(stats);
                            }

                            // Only an offer that is taken over marks the bill unedited; a refused one
                            // leaves unsaved edits flagged.
                            DataContext.Edited = false;

                            // import
                            // replaces all prices in A83 (incl. LP fix)
                            LoadStatistics.LoadStatistics iStats = new LoadStatistics.LoadStatistics();
                            // Merge writes its statistics into this separate object via info. They
                            // are folded into stats right after, before Positions_loaded is
                            // checked below.
                            InfoClass info = new InfoClass(iStats, null, _myGAEB.MainFileType, InfoClass.FileLoadedType.x84,
                                InfoClass.GAEBType.none);
                            // The open bill in _myGAEB is updated in place with the offer's data;
                            // addfile itself is not stored.
                            _myGAEB.Merge(addfile, info);

                            // info text for calculation message
                            stats.AddAllStats(info.LoadStats);


                            // evaluate import check position
                            if (checkPosition == 0)
                            {
                                // checkPosition 0 gives W2004 and 1 gives W2005. Any other value,
                                // for example 37, only adds the info "Es wurden Daten zu 37
                                // Positionen eingelesen."
                                string txtMsg = "Es wurden keine Positionsdaten gefunden!";
                                stats.AddWarning(txtMsg);
                                tMessage tmsg = new tMessage("W2004", TypeName, TypeName, "OpenX84String()", MessageClass.Warning.ToString(),
                                    "Keine Positionen", txtMsg, null);
                                stats.MessagesQuote.AddWarning(tmsg);
                            }
                            else if (checkPosition == 1)
                            {
                                string txtMsg = "Es wurde nur eine einzige Position gefunden!";
                                stats.AddWarning(txtMsg);
                                tMessage tmsg = new tMessage("W2005", TypeName, TypeName, "OpenX84String()", MessageClass.Warning.ToString(),
                                    "Eine Position", txtMsg, null);
                                stats.MessagesQuote.AddWarning(tmsg);
                            }
                            else
                            {
                                stats.AddInfo("Eingelesene Daten", string.Format("Es wurden Daten zu {0} Positionen eingelesen.", checkPosition));
                            }

                            // This counts positions actually taken over by the merge, not
                            // positions read. For example, checkPosition 40 with Positions_loaded
                            // 0 yields the info for 40 read positions plus warning W2006.
                            if (stats.Positions_loaded == 0)
                            {
                                string txtMsg = "Es wurden keine Positionsdaten übernommen!";
                                stats.AddWarning(txtMsg);
                                tMessage tmsg = new tMessage("W2006", TypeName, TypeName, "OpenX84String()", MessageClass.Warning.ToString(),
                                    "Keine Positionen", txtMsg, null);
                                stats.MessagesQuote.AddWarning(tmsg);
                            }
                            else if (stats.Positions_loaded == 1)
                            {
                                string txtMsg = "Es wurden nur Daten einer einzigen Position übernommen!";
                                stats.AddWarning(txtMsg);
                                tMessage tmsg = new tMessage("W2007", TypeName, TypeName, "OpenX84String()", MessageClass.Warning.ToString(),
                                    "Eine Position", txtMsg, null);
                                stats.MessagesQuote.AddWarning(tmsg);
                            }
                            else
                            {
                                stats.AddInfo("Zugeordnete Daten", string.Format("Es wurden Daten in {0} Positionen übernommen.", stats.Positions_loaded));
                            }
                            // Update   
                            WinGAEBGlobals.CurrentState = State.EditingPrices;
                            // The application state switches to price editing before the data
                            // context is refreshed with "string" as the source name and x84 as the
                            // loaded type.
                            UpdateDataContext(stats, "string", _myGAEB.MainFileType, InfoClass.FileLoadedType.x84, _myGAEB.GaebFormatType, null);
                        }
                    }
                    else // addFile = A83
                    {
                        // A DA83-flagged file is a tender request, not an offer, so it is refused
                        // without touching the open bill.
                        stats.AddFatalError("Ladefehler");
                        string txtMsg = "Fehler beim dazu Laden des Angebotes." +
                                        "[nl]Die Datei ist als DA 83 gekennzeichnet.";
                        stats.AddFatalError(txtMsg);
                        tMessage tmsg = new tMessage("E1022", TypeName, TypeName, "OpenX84String()", MessageClass.Error.ToString(),
                            "Ladefehler", txtMsg, null);
                        stats.MessagesQuote.AddError(tmsg);
                    }
                }
                else // addfile == null
                {
                    // Reached when Deserialize neither reported an exception nor produced data.
                    stats.AddFatalError("Ladefehler");
                    string txtMsg = "Fehler beim dazu Laden des Angebotes." +
                                    "[nl]Keine GAEB Daten gelesen.";
                    stats.AddFatalError(txtMsg);
                    tMessage tmsg = new tMessage("E1023", TypeName, TypeName, "OpenX84String()", MessageClass.Error.ToString(),
                        "Ladefehler", txtMsg, null);
                    stats.MessagesQuote.AddError(tmsg);
                }
            }
            catch (Exception e)
            {
                // Exceptions thrown anywhere after the open-bill check, including inside Merge or
                // UpdateDataContext, end here as E1165. Changes already applied to the open bill
                // remain.
                WinGAEBGlobals.FileLog.LogException(
                WinGAEB.Tools.LogLevel.Error,
                "Open x84 file",
                e);

                stats.AddFatalError("Ladefehler");
                string txtMsg = "Fehler beim dazu Laden des Angebotes." +
                                "[nl]" + StringHelper.Message(e);
                stats.AddFatalError(txtMsg);
                tMessage tmsg = new tMessage("E1165", TypeName, TypeName, "OpenX84String()", MessageClass.Error.ToString(),
                    "Exception", txtMsg, null);
                stats.MessagesQuote.AddError(tmsg);
            }
            // The same object is returned on every path; success shows only as the absence of
            // fatal errors.
            return stats;
        }

        #endregion
        #region custom helpers
        /// <summary>
        /// The whole file is loaded and every descendant below the root is checked. Item and
        /// MarkupItem elements count unless their namespace contains "wingaeb", so 3 Item plus 2
        /// MarkupItem in the GAEB namespace give 5.
        /// </summary>
        public int CountItems(string filePath, LoadStatistics.LoadStatistics loadStatistics = null)
        {
            // -1 is returned when loading or querying fails, which separates a read failure from a
            // valid file with 0 items.
            int count = -1;
            try
            {
                XElement root = XElement.Load(filePath);
                count = root
                    .Descendants()
                    .Where(e => (string.IsNullOrEmpty(e.Name.NamespaceName) || !e.Name.NamespaceName.Contains("wingaeb")) &&
                        (e.Name.LocalName == "Item" || e.Name.LocalName == "MarkupItem"))
                    .Count();
            }
            catch (Exception e)
            {
                // Without a statistics object, a failure is visible only through the -1 result.
                // With one, W2234 goes to MessagesAward rather than MessagesQuote.
                if (loadStatistics != null)
                {
                    string txtMsg = "Fehler beim Vorlesen der Positionsanzahl\"[nl]" + StringHelper.Message(e);
                    loadStatistics.AddWarning(txtMsg);
                    tMessage tmsg = new tMessage("W2234", TypeName, TypeName, "CountItems()", MessageClass.Warning.ToString(),
                        "Ladefehler", txtMsg, null);
                    loadStatistics.MessagesAward.AddWarning(tmsg);
                }
            }
            return count;
        }

        /// <summary>
        /// Returns the value of the first LicenseKey element whose namespace contains "wingaeb". It
        /// returns null when no such element exists or when loading throws, since the exception is
        /// swallowed.
        /// </summary>
        public string GetLicenseFromVendorBlock(string filePath)
        {
            string result = null;
            try
            {
                XElement root = XElement.Load(filePath);
                IEnumerable<XElement> children = root
                    .Descendants()
                    .Where(e => !string.IsNullOrEmpty(e.Name.NamespaceName) &&
                        e.Name.NamespaceName.Contains("wingaeb") &&
                        e.Name.LocalName == "LicenseKey");
                // The query is deferred, so Count and First each enumerate the descendants of the
                // loaded tree.
                if (children.Count() != 0)
                {
                    // Value is the element's concatenated text content, including text of any
                    // child elements.
                    result = children.First().Value;
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
        #endregion
    }
}
