/*
 * Merges a changed order of data phase 86, given as an XML string, into the order that is already
 * open. The string is deserialized, its OZ numbers are built, and its structure is compared with
 * the open order. The merge runs, through pre-process, merge and post-process steps, only when
 * both sides are phase 86 and the structures are compatible. Outcomes are reported through the
 * returned LoadStatistics instead of exceptions: fatal errors for rejections, warnings for
 * tolerated differences or few items, info otherwise. After a merge the parser state and the data
 * context are updated; a rejected string leaves them unchanged.
 */
using System;

using FenveLin.Import;

namespace FenveLin
{
    public partial class GAEB_XML_Handler : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// this is the return structure for the XA/XP level
        /// </summary>
        public struct MatchReturn
        {
            public bool _match;
            public string _extension;
            public string _type;
        };
        public enum THaveX84License
        {
            No,
            Yes,
            ReadOnlyPortal,
            ReadOnlyBasis
        };

        /// <summary>
        /// Call only after an order has been loaded into _myGAEB; without one the method returns at
        /// once with fatal error E1038. Exceptions raised while loading, checking or merging are
        /// caught below and turned into E1042 or E1043, so the caller must inspect the returned
        /// statistics rather than catch anything.
        /// </summary>
        public FenveLin.LoadStatistics.LoadStatistics OpenChangedX86String(string content)
        {
            FenveLin.LoadStatistics.LoadStatistics loadStats = new FenveLin.LoadStatistics.LoadStatistics();

            // Sanity check
            if (_myGAEB == null)
            {
                string einzelMessage = "Fehler beim dazu Laden des Originalauftrages: Kein Leistungsverzeichnis offen";
                loadStats.AddFatalError("Ladefehler");
                loadStats.AddFatalError(einzelMessage);
                // Each error is recorded twice: as short fatal entries, and as a coded tMessage in
                // MessagesQuote. Every later branch repeats this pattern.
                FenveLin.LoadStatistics.tMessage errorMsg = new FenveLin.LoadStatistics.tMessage("E1038"
                                                                                                            , "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()"
                                                                                                            , "Error", "Ladefehler", einzelMessage);
                loadStats.MessagesQuote.AddError(errorMsg);
                return loadStats;
            }


            try
            {
                // Prepare data from string
                GaebXmlData.tgGAEB x86;
                System.Exception readException;
                // A parse failure comes back through readException rather than as a throw, so it
                // is checked before x86 is used.
                GaebXmlData.tgGAEB.Deserialize(content, out x86, out readException, loadStats);

                if (readException != null)
                {
                    string einzelMessage = "Fehler beim dazu Laden des Originalauftrages [nl]" + GaebXmlData.StringHelper.Message(readException, 3);
                    // Just a single error
                    loadStats.AddFatalError("Ladefehler");
                    loadStats.AddFatalError(einzelMessage);
                    // Additional information
                    loadStats.AddFatalError(content.Substring(0, Math.Min(100, content.Length)));
                    FenveLin.LoadStatistics.tMessage errorMsg = new FenveLin.LoadStatistics.tMessage("E1039"
                                                                                            , "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()"
                                                                                            , "Error", "Ladefehler", einzelMessage);
                    loadStats.MessagesQuote.AddError(errorMsg);
                }
                else if (x86 != null)
                {
                    // Builds the OZ numbers of the new data; the count it returns is used only for
                    // the item-count messages after the merge.
                    int stringLines = x86.BuildOZ(loadStats);

                    // Check compatibility
                    GaebXmlData.tgGAEB.SameStructureReturn sameStructureReturn = _myGAEB.SameStructure(x86);
                    // These stay at FILETYPE_UNKNOWN when the structures match or the BoQInfo
                    // chain is incomplete. They only feed the message texts.
                    string ownStructure = FILETYPE_UNKNOWN;
                    string cmpStructure = FILETYPE_UNKNOWN;
                    // ownIsX86 describes the open order and cmpIsX86 the deserialized string; both
                    // are compared with phase 86.
                    bool ownIsX86 = (_myGAEB.Award.DP == GaebXmlData.tgAwardDP.Item86);
                    bool cmpIsX86 = (x86.Award.DP == GaebXmlData.tgAwardDP.Item86);
                    if (sameStructureReturn != GaebXmlData.tgGAEB.SameStructureReturn.same
                        && _myGAEB.Award != null
                        && _myGAEB.Award.BoQ != null
                        && _myGAEB.Award.BoQ != null
                        && _myGAEB.Award.BoQ.BoQInfo != null
                        && _myGAEB.Award.BoQ.BoQInfo.BoQBkdn != null)
                    {
                        ownStructure = _myGAEB.Award.BoQ.BoQInfo.OwnGaeb90StyleOz;
                        cmpStructure = _myGAEB.Award.BoQ.BoQInfo.CmpGaeb90StyleOz;
                    }

                    // The checks form one else-if chain, so a call raises at most one of these
                    // errors. A wrong data phase on either side takes precedence over a structure
                    // mismatch, and "different" or either lot variant rejects the string.
                    // "unknown", "same" and the index variants fall through to the merge.
                    if (!ownIsX86)
                    {
                        string einzelMessage = "Die als Änderungsauftrag übergebene GAEB-XML Struktur hat nicht die Datenart 86 (Auftrag)."
                                    + "[nl]" + "Es wurden keine Auftragsdaten aktualisiert.";
                        loadStats.AddFatalError(einzelMessage);
                        FenveLin.LoadStatistics.tMessage errorMsg = new FenveLin.LoadStatistics.tMessage("E1207"
                                                                                            , "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()"
                                                                                            , "Error", "Datenart Änderungsauftrag", einzelMessage);
                        loadStats.MessagesQuote.AddError(errorMsg);
                    }
                    else if (!cmpIsX86)
                    {
                        string einzelMessage = "Die als Originalauftrag übergebene GAEB-XML Struktur hat nicht die Datenart 86 (Auftrag)."
                                    + "[nl]" + "Es wurden keine Auftragsdaten aktualisiert.";
                        loadStats.AddFatalError(einzelMessage);
                        FenveLin.LoadStatistics.tMessage errorMsg = new FenveLin.LoadStatistics.tMessage("E1208"
                                                                                            , "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()"
                                                                                            , "Error", "Datenart Originalauftrag", einzelMessage);
                        loadStats.MessagesQuote.AddError(errorMsg);
                    }
                    else if (sameStructureReturn == GaebXmlData.tgGAEB.SameStructureReturn.different)
                    {
                        // A structure mismatch is fatal; the message lists both mask strings so
                        // the user can compare them.
                        string einzelMessage = "Die OZ-Struktur des Änderungsauftrages passt nicht zum Originalauftrag."
                                                     + "[nl]" + "OZ Struktur Originalauftrag (DA86): " + cmpStructure
                                                     + "[nl]" + "OZ Struktur Änderungsauftrag (DA86): " + ownStructure
                                                     + "[nl]" + "Es wurden keine Auftragsdaten aktualisiert.";
                        loadStats.AddFatalError(einzelMessage);
                        FenveLin.LoadStatistics.tMessage errorMsg = new FenveLin.LoadStatistics.tMessage("E1209"
                                                                                            , "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()"
                                                                                            , "Error", "OZ Masken Problem", einzelMessage);
                        loadStats.MessagesQuote.AddError(errorMsg);
                    }
                    else if (sameStructureReturn == GaebXmlData.tgGAEB.SameStructureReturn.sameExeptLot)
                    {
                        // Both lot variants abort with the same text but with distinct codes,
                        // E1210 and E1211.
                        string einzelMessage = "Die Auftragsdatei enthält kein Loskennzeichen."
                                                     + "[nl]" + "Es wurden keine Auftragsdaten aktualisiert."
                                                     + "[nl]" + "Die Strukturen lauten: " + ownStructure + " und " + cmpStructure;
                        loadStats.AddFatalError(einzelMessage);
                        FenveLin.LoadStatistics.tMessage errorMsg = new FenveLin.LoadStatistics.tMessage("E1210"
                                                                                            , "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()"
                                                                                            , "Error", "OZ Masken Problem", einzelMessage);
                        loadStats.MessagesQuote.AddError(errorMsg);
                    }
                    else if (sameStructureReturn == GaebXmlData.tgGAEB.SameStructureReturn.sameExeptLotLevel)
                    {
                        string einzelMessage = "Die Auftragsdatei enthält kein Loskennzeichen."
                                                     + "[nl]" + "Es wurden keine Auftragsdaten aktualisiert."
                                                     + "[nl]" + "Die Strukturen lauten: " + ownStructure + " und " + cmpStructure;
                        loadStats.AddFatalError(einzelMessage);
                        FenveLin.LoadStatistics.tMessage errorMsg = new FenveLin.LoadStatistics.tMessage("E1211"
                                                                                            , "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()"
                                                                                            , "Error", "OZ Masken Problem", einzelMessage);
                        loadStats.MessagesQuote.AddError(errorMsg);
                    }
                    else
                    {
                        // The warnings here do not stop the merge: the data is still mapped, and
                        // the user is asked to check the result.
                        if (sameStructureReturn == GaebXmlData.tgGAEB.SameStructureReturn.unknown)
                        {
                            string einzelMessage = "Die Strukturinformationen von Originalauftrag (x86) und Änderunsauftrag (x86) sind nicht vergleichbar."
                                                + "[nl]" + "Bitte überprüfen Sie aufmerksam das Ergebnis des Importes.";
                            loadStats.AddWarning(einzelMessage);
                            FenveLin.LoadStatistics.tMessage warnMsg = new FenveLin.LoadStatistics.tMessage("W2022"
                                                                                           , "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()"
                                                                                           , "Warning", "OZ Masken Problem", einzelMessage);
                            loadStats.MessagesQuote.AddWarning(warnMsg);
                        }
                        else if (sameStructureReturn == GaebXmlData.tgGAEB.SameStructureReturn.sameExeptIndexLhs)
                        {
                            string einzelMessage = "Der Änderungsauftrag enthält im Gegensatz zum Originalauftrag Indizes."
                                                     + "[nl]" + "Es wurde dennoch versucht, die Daten zuzuordnen."
                                                     + "[nl]" + "Die Strukturen lauten: " + ownStructure + " und " + cmpStructure;
                            loadStats.AddWarning(einzelMessage);
                            FenveLin.LoadStatistics.tMessage warnMsg = new FenveLin.LoadStatistics.tMessage("W2024"
                                                                                           , "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()"
                                                                                           , "Warning", "OZ Masken Problem", einzelMessage);
                            loadStats.MessagesQuote.AddWarning(warnMsg);
                        }
                        else if (sameStructureReturn == GaebXmlData.tgGAEB.SameStructureReturn.sameExeptIndexRhs)
                        {
                            string einzelMessage = "Die Änderungsauftrag enthält im Gegensatz zum Originalauftrag keine Indizes."
                                                     + "[nl]" + "Es wurde dennoch versucht, die Daten zuzuordnen."
                                                     + "[nl]" + "Die Strukturen lauten: " + ownStructure + " und " + cmpStructure;
                            loadStats.AddWarning(einzelMessage);
                            // Both index cases share the code W2024 and differ only in their text.
                            FenveLin.LoadStatistics.tMessage warnMsg = new FenveLin.LoadStatistics.tMessage("W2024"
                                                                                           , "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()"
                                                                                           , "Warning", "OZ Masken Problem", einzelMessage);
                            loadStats.MessagesQuote.AddWarning(warnMsg);
                        }

                        // The merged data did not come from a file, so a fixed pseudo name is
                        // stored and the file info is cleared. This and the Edited reset happen
                        // only when the checks above passed, and before the merge, so edits made
                        // by the merge come after the reset.
                        CurrentAdditionalFile = "String.x86";
                        LastLoadedAdditionalFile = "String.x86";
                        CurrentAdditionalFileInfo = null;
                        DataContext.Edited = false;

                        // The three calls run in this order on the open order: PreprocessX86File
                        // prepares _myGAEB, MergeOrders merges x86 into it and returns separate
                        // statistics, and PostprocessX86File receives those statistics.
                        PreprocessX86File(_myGAEB);
                        FenveLin.LoadStatistics.LoadStatistics mergeStatistics = _myGAEB.MergeOrders(x86);
                        PostprocessX86File(_myGAEB, mergeStatistics);

                        // The merge statistics are added to loadStats, so the caller sees the
                        // merge results together with the checks above.
                        loadStats.AddAllStats(mergeStatistics);

                        // These flags prevent a second, overlapping warning. With 0 items read and
                        // 0 taken over, only W2025 is raised and W2027 is skipped; with 1 and 1,
                        // only W2026 is raised.
                        bool emptyMessageGiven = false;
                        bool oneMessageGiven = false;

                        // Check number of items read
                        if (stringLines == 0)
                        {
                            // First reports how many items the string held: 0 and 1 give warnings,
                            // larger counts an info entry, so 57 items yield "Es wurden Daten zu
                            // 57 Positionen eingelesen."
                            string einzelMessage = "Es wurden keine Positionsdaten gefunden!";
                            loadStats.AddWarning(einzelMessage);
                            FenveLin.LoadStatistics.tMessage warnMsg = new FenveLin.LoadStatistics.tMessage("W2025"
                                                                                    , "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()"
                                                                                    , "Warning", "Keine Positionen", einzelMessage);
                            loadStats.MessagesQuote.AddWarning(warnMsg);
                            emptyMessageGiven = true;
                        }
                        else if (stringLines == 1)
                        {
                            string einzelMessage = "Es wurden nur eine einzige Position gefunden!";
                            loadStats.AddWarning(einzelMessage);
                            FenveLin.LoadStatistics.tMessage warnMsg = new FenveLin.LoadStatistics.tMessage("W2026"
                                                                                    , "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()"
                                                                                    , "Warning", "Wenig Positionen", einzelMessage);
                            loadStats.MessagesQuote.AddWarning(warnMsg);
                            oneMessageGiven = true;
                        }
                        else
                        {
                            loadStats.AddInfo("Eingelesene Daten", string.Format("Es wurden Daten zu {0} Positionen eingelesen.", stringLines));
                        }

                        // Then reports how many items were taken into the order, skipping a
                        // warning that would repeat the one above; counts above 1 produce an info
                        // entry.
                        if (loadStats.Positions_loaded == 0)
                        {
                            if (!emptyMessageGiven)
                            {
                                string einzelMessage = "Es wurden keine Positionsdaten übernommen!";
                                loadStats.AddWarning(einzelMessage);
                                FenveLin.LoadStatistics.tMessage warnMsg = new FenveLin.LoadStatistics.tMessage("W2027"
                                                                                            , "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()"
                                                                                            , "Warning", "Keine Positionen", einzelMessage);
                                loadStats.MessagesQuote.AddWarning(warnMsg);
                            }
                        }
                        else if (loadStats.Positions_loaded == 1)
                        {
                            if (!oneMessageGiven)
                            {
                                string einzelMessage = "Es wurden nur Daten einer einzigen Position übernommen!";
                                loadStats.AddWarning(einzelMessage);
                                FenveLin.LoadStatistics.tMessage warnMsg = new FenveLin.LoadStatistics.tMessage("W2028"
                                                                                            , "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()"
                                                                                            , "Warning", "Wenig Positionen", einzelMessage);
                                loadStats.MessagesQuote.AddWarning(warnMsg);
                            }
                        }
                        else
                        {
                            loadStats.AddInfo("Zugeordnete Daten", string.Format("Es wurden Daten in {0} Positionen übernommen.", loadStats.Positions_loaded));
                        }

                        // State and data context are updated only after a merge; a rejected x86
                        // leaves the open order's tree and its Edited flag as they were.
                        ParserGlobals.Instance.CurrentState = State.EditingQuantities;
                        ParserGlobals.Instance.MainFileType = _myGAEB.MainFileType;
                        // The data context is labelled with the pseudo name and the x31 load type,
                        // together with the open order's main file type and format type.
                        UpdateDataContext(loadStats, "String.x86", _myGAEB.MainFileType, InfoClass.FileLoadedType.x31, _myGAEB.GaebFormatType);
                    }
                }
                else // (x86 == null) => should not happen
                {
                    // Reached when Deserialize neither reported an error nor produced data. It is
                    // treated like a load failure, with code E1041 and the first 100 input
                    // characters logged.
                    string einzelMessage = "Fehler beim dazu Laden des Änderungsauftrages [nl]Keine GAEB Daten gelesen.";
                    loadStats.AddFatalError("Ladefehler");
                    loadStats.AddFatalError(einzelMessage);
                    // Additional information
                    loadStats.AddFatalError(content.Substring(0, Math.Min(100, content.Length)));
                    FenveLin.LoadStatistics.tMessage errorMsg = new FenveLin.LoadStatistics.tMessage("E1041"
                                                                                            , "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()"
                                                                                            , "Error", "Ladefehler", einzelMessage);
                    loadStats.MessagesQuote.AddError(errorMsg);
                }
            }
            catch (System.UnauthorizedAccessException e1)
            {
                // Access errors get their own code, E1042. This catch must come before the general
                // one, since C# rejects a general catch placed ahead of a more specific one.
                string einzelMessage = "Fehler beim dazu Laden des Änderungsauftrages [nl]" + GaebXmlData.StringHelper.Message(e1, 3);
                loadStats.AddFatalError("Ladefehler");
                loadStats.AddFatalError(einzelMessage);
                // Additional information
                loadStats.AddFatalError(content.Substring(0, Math.Min(100, content.Length)));
                FenveLin.LoadStatistics.tMessage errorMsg = new FenveLin.LoadStatistics.tMessage("E1042"
                                                                                        , "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()"
                                                                                        , "Error", "Ladefehler", einzelMessage);
                loadStats.MessagesQuote.AddError(errorMsg);
            }
            catch (Exception e1)
            {
                // Any other exception from parsing, checking or merging ends here as E1043, with
                // the first 100 input characters logged.
                string einzelMessage = "Fehler beim dazu Laden des Änderungsauftrages [nl]" + GaebXmlData.StringHelper.Message(e1, 3);
                loadStats.AddFatalError("Ladefehler");
                loadStats.AddFatalError(einzelMessage);
                // Additional information
                loadStats.AddFatalError(content.Substring(0, Math.Min(100, content.Length)));
                FenveLin.LoadStatistics.tMessage errorMsg = new FenveLin.LoadStatistics.tMessage("E1043"
                                                                                        , "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenChangedX86String()"
                                                                                        , "Error", "Ladefehler", einzelMessage);
                loadStats.MessagesQuote.AddError(errorMsg);
            }

            // The same object is returned on every path; callers read its error lists to learn
            // whether the merge took place.
            return loadStats;
        }
    }
}
