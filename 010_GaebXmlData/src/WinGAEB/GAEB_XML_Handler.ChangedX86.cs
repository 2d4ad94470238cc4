/*
 * Merges a change order, passed as a GAEB XML string of data type 86, into the award currently
 * open in the handler. The string is deserialized, its ordinal numbers are built, and its OZ
 * structure is compared with the open document. Any hard mismatch ends the call with a fatal error
 * before the merge steps run. Otherwise the open document is pre-processed, merged with the new
 * data and post-processed, and the merge statistics are folded into the result. Every outcome,
 * including exceptions, is reported through the returned LoadStatistics rather than thrown.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GaebXmlData;

namespace WinGAEB
{
    #region GAEB_XML_Handler class

    public partial class GAEB_XML_Handler : INotifyPropertyChanged
    {
        #region implemented methods for x86

        /// <summary>
        /// Sequential layout keeps the three fields in declaration order in unmanaged memory, which
        /// matters only when the struct is marshaled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MatchReturn
        {
            public bool _match;
            public string _extension;
            public string _type;
        }

        /// <summary>
        /// importieren der aufbereitenden String Daten aus einem X31 ändern Auftrag in das aktuelle LV
        /// </summary>
        /// <param name="content">der Dateiinhalt des X31 Änderungsauftrages als X86 Version</param>
        /// <returns>der Datenimport erhält einen Ergebnisreport mit einer bool Aussage, ob LVData verändert wurde</returns>
        public LoadStatistics.LoadStatistics OpenChangedX86String(string content)
        {
            // Collects every error, warning and info line of this call. It is returned on all
            // paths, so callers inspect it instead of catching exceptions.
            LoadStatistics.LoadStatistics loadStats = new LoadStatistics.LoadStatistics();

            // Without an open document there is nothing to merge into, so the call stops with
            // E1038 before the content is parsed.
            if (_myGAEB == null)
            {
                string msg1 = "Fehler beim dazu Laden des Originalauftrages: Kein Leistungsverzeichnis offen";
                loadStats.AddFatalError("Ladefehler");
                loadStats.AddFatalError(msg1);
                loadStats.MessagesQuote.AddError(new LoadStatistics.tMessage("E1038", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()", "Error", "Ladefehler", msg1, null));
                return loadStats;
            }

            try
            {
                // neu einlesen
                tgGAEB xmlBlatt;
                System.Exception ex;

                // Deserialize reports a parse failure through ex instead of throwing. That case
                // ends with E1039 and adds the start of the content for diagnosis.
                tgGAEB.Deserialize(content, out xmlBlatt, out ex, loadStats);
                if (ex != null)
                {
                    string msg2 = "Fehler beim dazu Laden des Originalauftrages [nl]" + StringHelper.Message(ex, 3);
                    loadStats.AddFatalError("Ladefehler");
                    loadStats.AddFatalError(msg2);
                    // Math.Min keeps Substring in range for short content: 40 characters give the
                    // whole string, while 500 give the first 100.
                    loadStats.AddFatalError(content.Substring(0, Math.Min(100, content.Length)));
                    loadStats.MessagesQuote.AddError(new LoadStatistics.tMessage("E1039", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()", "Error", "Ladefehler", msg2, null));
                    return loadStats;
                }

                if (xmlBlatt != null)
                {
                    // lvNewNum is later reported as the count of positions read from the change
                    // order, which is kept apart from the count the merge actually takes over.
                    int lvNewNum = xmlBlatt.BuildOZ(loadStats);     // check ob doppelte ordnungszahlen vorhanden sind und bereitet sie auf

                    // Vergleich der OZ Struktur Masken
                    tgGAEB.SameStructureReturn sameStructure = _myGAEB.SameStructure(xmlBlatt);
                    
                    // Both masks start as FILETYPE_UNKNOWN and are replaced only when the open
                    // document's BoQInfo chain is complete, so the messages below always have text
                    // to show.
                    string sgOZMask = FILETYPE_UNKNOWN;
                    string originalOZMask = FILETYPE_UNKNOWN;
                    // Both documents must carry data type 86, and the checks below reject the
                    // merge if either does not.
                    bool isX86Orig = _myGAEB.Award.DP == tgAwardDP.Item86;
                    bool isX86Change = xmlBlatt.Award.DP == tgAwardDP.Item86;

                    if (
                           sameStructure != tgGAEB.SameStructureReturn.error
                        && _myGAEB.Award != null
                        && _myGAEB.Award.BoQ != null
                        && _myGAEB.Award.BoQ != null
                        && _myGAEB.Award.BoQ.BoQInfo != null
                        && _myGAEB.Award.BoQ.BoQInfo.BoQBkdn != null
                       )
                    {
                        sgOZMask = _myGAEB.Award.BoQ.BoQInfo.OwnGaeb90StyleOz;
                        originalOZMask = _myGAEB.Award.BoQ.BoQInfo.CmpGaeb90StyleOz;
                    }

                    // The checks run in a fixed order: the open document's data type, then the
                    // change order's data type, then the structure result. The first failure
                    // returns with its own code (E1207 to E1211), before the file fields,
                    // preprocessing and merge below.
                    if (!isX86Orig)
                    {
                        string msg3 = "Die als Änderungsauftrag übergebene GAEB-XML Struktur hat nicht die Datenart 86 (Auftrag).[nl]Es wurden keine Auftragsdaten aktualisiert.";
                        loadStats.AddFatalError(msg3);
                        loadStats.MessagesQuote.AddError(new LoadStatistics.tMessage("E1207", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()", "Error", "DP Problem", msg3, null));
                        return loadStats;
                    }
                    else if (!isX86Change)
                    {
                        string msg3 = "Die als Originalauftrag übergebene GAEB-XML Struktur hat nicht die Datenart 86 (Auftrag).[nl]Es wurden keine Auftragsdaten aktualisiert.";
                        loadStats.AddFatalError(msg3);
                        loadStats.MessagesQuote.AddError(new LoadStatistics.tMessage("E1208", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()", "Error", "DP Problem", msg3, null));
                        return loadStats;
                    }
                    else if (sameStructure == tgGAEB.SameStructureReturn.different)
                    {
                        string msg3 = "Die OZ-Struktur des Änderungsauftrages passt nicht zum Originalauftrag.[nl]OZ Struktur Originalauftrag (DA86): " + originalOZMask + "[nl]OZ Struktur Änderungsauftrag (DA86): " + sgOZMask + "[nl]Es wurden keine Auftragsdaten aktualisiert.";
                        loadStats.AddFatalError(msg3);
                        loadStats.MessagesQuote.AddError(new LoadStatistics.tMessage("E1209", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()", "Error", "OZ Masken Problem", msg3, null));
                        return loadStats;
                    }
                    else if (sameStructure == tgGAEB.SameStructureReturn.sameExeptLot)
                    {
                        // E1210 and E1211 carry the same text but separate codes, so the two lot
                        // cases stay distinguishable.
                        string msg3 = "Die Auftragsdatei enthält kein Loskennzeichen.[nl]Es wurden keine Auftragsdaten aktualisiert.[nl]Die Strukturen lauten: " + sgOZMask + " und " + originalOZMask;
                        loadStats.AddFatalError(msg3);
                        loadStats.MessagesQuote.AddError(new LoadStatistics.tMessage("E1210", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()", "Error", "OZ Masken Problem", msg3, null));
                        return loadStats;
                    }
                    else if (sameStructure == tgGAEB.SameStructureReturn.sameExeptLotLevel)
                    {
                        string msg3 = "Die Auftragsdatei enthält kein Loskennzeichen.[nl]Es wurden keine Auftragsdaten aktualisiert.[nl]Die Strukturen lauten: " + sgOZMask + " und " + originalOZMask;
                        loadStats.AddFatalError(msg3);
                        loadStats.MessagesQuote.AddError(new LoadStatistics.tMessage("E1211", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()", "Error", "OZ Masken Problem", msg3, null));
                        return loadStats;
                    }
                    else
                    {
                        // The remaining structure results all continue to the merge. A result of
                        // unknown, or either of the two index mismatches, adds a warning first
                        // (W2022 or W2024); any other result merges without a message.
                        if (sameStructure == tgGAEB.SameStructureReturn.unknown)
                        {
                            string msg3 = "Die Strukturinformationen von Originalauftrag (x86) und Änderunsauftrag (x86) sind nicht vergleichbar.[nl]Bitte überprüfen Sie aufmerksam das Ergebnis des Importes.";
                            loadStats.AddWarning(msg3);
                            loadStats.MessagesQuote.AddWarning(new LoadStatistics.tMessage("W2022", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()", "Warning", "OZ Masken Problem", msg3, null));
                        }
                        else if (sameStructure == tgGAEB.SameStructureReturn.sameExeptIndexLhs)
                        {
                            string msg3 = "Der Änderungsauftrag enthält im Gegensatz zum Originalauftrag Indizes.[nl]Es wurde dennoch versucht, die Daten zuzuordnen.[nl]Die Strukturen lauten: " + sgOZMask + " und " + originalOZMask;
                            loadStats.AddWarning(msg3);
                            loadStats.MessagesQuote.AddWarning(new LoadStatistics.tMessage("W2024", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()", "Warning", "OZ Masken Problem", msg3, null));
                        }
                        else if (sameStructure == tgGAEB.SameStructureReturn.sameExeptIndexRhs)
                        {
                            string msg3 = "Die Änderungsauftrag enthält im Gegensatz zum Originalauftrag keine Indizes.[nl]Es wurde dennoch versucht, die Daten zuzuordnen.[nl]Die Strukturen lauten: " + sgOZMask + " und " + originalOZMask;
                            loadStats.AddWarning(msg3);
                            loadStats.MessagesQuote.AddWarning(new LoadStatistics.tMessage("W2024", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()", "Warning", "OZ Masken Problem", msg3, null));
                        }

                        // The source is a string rather than a file, so a fixed name stands in
                        // and the file info is cleared. These fields and the Edited flag are set
                        // only after the checks above passed, so an aborted merge leaves them.
                        this.CurrentAdditionalFile = "String.x86";
                        this.LastLoadedAdditionalFile = "String.x86";
                        this.CurrentAdditionalFileInfo = null;
                        this.DataContext.Edited = false;

                        // The pre step runs on the open document before MergeOrders. The post step
                        // runs afterwards and receives the merge statistics.
                        this.PreprocessX86File(_myGAEB);      // set not available TDOC_INFO to new

                        // jetzt mergen, dabei die Datensätze anpassen
                        LoadStatistics.LoadStatistics localHs = _myGAEB.MergeOrders(xmlBlatt);
                        // Post-processing gets localHs before it is folded into loadStats, so
                        // anything it reports is carried over by AddAllStats.
                        this.PostprocessX86File(_myGAEB, localHs); // remove leftover TDOC_INFO tag = new; remove pdf reference

                        // From here on, loadStats.Positions_loaded reflects the merge, and the
                        // position checks below rely on that.
                        loadStats.AddAllStats(localHs);
                        
                        // Reading zero or one position gives a warning (W2025 or W2026). Two or
                        // more only add an info line with the count, so 37 gives "Daten zu 37
                        // Positionen".
                        if (lvNewNum == 0)
                        {
                            string msg4 = "Es wurden keine Positionsdaten gefunden!";
                            loadStats.AddWarning(msg4);
                            loadStats.MessagesQuote.AddWarning(new LoadStatistics.tMessage("W2025", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()", "Warning", "Keine Positionen", msg4, null));
                        }
                        else if (lvNewNum == 1)
                        {
                            string msg4 = "Es wurden nur eine einzige Position gefunden!";
                            loadStats.AddWarning(msg4);
                            loadStats.MessagesQuote.AddWarning(new LoadStatistics.tMessage("W2026", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()", "Warning", "Wenig Positionen", msg4, null));
                        }
                        else
                        {
                            loadStats.AddInfo("Eingelesene Daten", string.Format("Es wurden Daten zu {0} Positionen eingelesen.", lvNewNum));
                        }

                        // The same split applies to positions taken over by the merge: 0 gives
                        // W2027, 1 gives W2028, and more give an info line.
                        if (loadStats.Positions_loaded == 0)
                        {
                            string msg5 = "Es wurden keine Positionsdaten übernommen!";
                            loadStats.AddWarning(msg5);
                            loadStats.MessagesQuote.AddWarning(new LoadStatistics.tMessage("W2027", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()", "Warning", "Keine Positionen", msg5, null));
                        }
                        else if (loadStats.Positions_loaded == 1)
                        {
                            string msg5 = "Es wurden nur Daten einer einzigen Position übernommen!";
                            loadStats.AddWarning(msg5);
                            loadStats.MessagesQuote.AddWarning(new LoadStatistics.tMessage("W2028", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()", "Warning", "Wenig Positionen", msg5, null));
                        }
                        else
                        {
                            loadStats.AddInfo("Zugeordnete Daten", string.Format("Es wurden Daten in {0} Positionen übernommen.", loadStats.Positions_loaded));
                        }
                    }

                    // State and data context are updated only when a parse result exists and none
                    // of the fatal checks returned early.
                    WinGAEBGlobals.CurrentState = State.EditingQuantities;

                    // Registers the result under the fixed name String.x86 with the xam load type,
                    // keeping the open document's main file type and GAEB format.
                    UpdateDataContext(loadStats, "String.x86", _myGAEB.MainFileType, InfoClass.FileLoadedType.xam, _myGAEB.GaebFormatType, null);
                }
                else
                {
                    // A null result without an exception means nothing was read, which is reported
                    // as E1041.
                    string msg6 = "Fehler beim dazu Laden des Änderungsauftrages [nl]Keine GAEB Daten gelesen.";
                    loadStats.AddFatalError("Ladefehler");
                    loadStats.AddFatalError(msg6);
                    loadStats.AddFatalError(content.Substring(0, Math.Min(100, content.Length)));
                    loadStats.MessagesQuote.AddError(new LoadStatistics.tMessage("E1041", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()", "Error", "Ladefehler", msg6, null));
                }
            }
            catch (System.UnauthorizedAccessException ex)
            {
                // UnauthorizedAccessException gets its own code, E1042. It has to be caught before
                // the general handler, which would otherwise absorb it.
                string msg7 = "Fehler beim dazu Laden des Änderungsauftrages [nl]" + StringHelper.Message(ex, 3);
                loadStats.AddFatalError("Ladefehler");
                loadStats.AddFatalError(msg7);
                loadStats.AddFatalError(content.Substring(0, Math.Min(100, content.Length)));
                loadStats.MessagesQuote.AddError(new LoadStatistics.tMessage("E1042", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()", "Error", "Ladefehler", msg7, null));
            }
            catch (System.Exception ex)
            {
                // Any other exception from parsing, merging or post-processing ends as E1043,
                // together with the start of the content.
                string msg7 = "Fehler beim dazu Laden des Änderungsauftrages [nl]" + StringHelper.Message(ex, 3);
                loadStats.AddFatalError("Ladefehler");
                loadStats.AddFatalError(msg7);
                loadStats.AddFatalError(content.Substring(0, Math.Min(100, content.Length)));
                loadStats.MessagesQuote.AddError(new LoadStatistics.tMessage("E1043", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()", "Error", "Ladefehler", msg7, null));
            }
            return loadStats;
        }
        #endregion loading & parsing
    }

    #endregion GAEB_XML_Handler class
}
