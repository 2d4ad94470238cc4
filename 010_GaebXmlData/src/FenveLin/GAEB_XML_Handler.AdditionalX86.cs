/*
 * Merges quantity data from an extra GAEB file into the GAEB document that is already open in
 * _myGAEB, and reports the outcome through a LoadStatistics object instead of by throwing. The
 * method first checks that a main document is open. It then parses the file into a temporary
 * tgGAEB and builds its OZ numbering. Next it compares the two structures and warns on any
 * mismatch, then merges the quantities. It warns when only zero or one position was read or taken
 * over. Finally it switches the global state to quantity editing and refreshes the data context.
 * Two private helpers wrap the marking of items as untouched and the later warning about items
 * left untouched.
 */
using GaebXmlData;
using System;
using System.IO;
using FenveLin.LoadStatistics;

namespace FenveLin
{
    /// <summary>
    /// Handles loading and processing of GAEB XML files
    /// </summary>
    public partial class GAEB_XML_Handler : System.ComponentModel.INotifyPropertyChanged
    {
        #region Publics

        /// <summary>
        /// Opens an additional x86 file and merges it with the existing GAEB data
        /// </summary>
        /// <param name="filePath">Path to the file to open</param>
        /// <returns>Load statistics</returns>
        public LoadStatistics.LoadStatistics OpenAdditionalX86File(string filePath)
        {
            // A fresh statistics object is made for each call; errors, warnings and info messages
            // all land here, so callers must inspect the returned object rather than expect
            // exceptions from the try block below.
            LoadStatistics.LoadStatistics newStats = new LoadStatistics.LoadStatistics();

            // Precondition: there must be a main document to merge into; without one the method
            // returns at once with E1038, and the file is never opened.
            if (_myGAEB == null)
            {
                string em = "Fehler beim dazu Laden der Abrechnung: Kein Leistungsverzeichnis offen";
                // Each error path adds two fatal entries, a short heading and then the detailed
                // text, plus a coded tMessage in MessagesQuote.
                newStats.AddFatalError("Ladefehler");
                newStats.AddFatalError(em);
                tMessage msg = new tMessage("E1038", nameof(GAEB_XML_Handler), nameof(GAEB_XML_Handler), "OpenAdditionalX86File()", nameof(tMessageType.Error), "Ladefehler", em);
                newStats.MessagesQuote.AddError(msg);
                return newStats;
            }

            // The try covers parsing, merging and the data-context update, so exceptions thrown in
            // any of them end as E1042 or E1043 entries.
            try
            {
                ParserGlobals.Instance.FileLog.LogInfo(nameof(OpenAdditionalX86File), filePath);
                tgGAEB tmpGAEB;
                Exception parseException;
                // LoadFromFile reports parse failures through the out exception instead of
                // throwing; it also receives newStats, so its entries share the same statistics
                // object.
                tgGAEB.LoadFromFile(filePath, out tmpGAEB, out parseException, newStats);
                // A parse exception returns before any handler state, such as the file properties
                // or the data context, is touched.
                if (parseException != null)
                {
                    string em = "Fehler beim dazu Laden der Abrechnung \"" + filePath + "\"[nl]" + StringHelper.Message(parseException, 3);
                    newStats.AddFatalError("Ladefehler");
                    newStats.AddFatalError(em);
                    tMessage msg = new tMessage("E1039", nameof(GAEB_XML_Handler), nameof(GAEB_XML_Handler), "OpenAdditionalX86File()", nameof(tMessageType.Error), "Ladefehler", em);
                    newStats.MessagesQuote.AddError(msg);
                    return newStats;
                }

                // A null result without an exception is treated as an error too, and falls through
                // to E1041 in the else branch.
                if (tmpGAEB != null)
                {
                    // The file properties are set before the merge, so they keep this path even if
                    // a later step throws into a catch.
                    CurrentAdditionalFile = filePath;
                    LastLoadedAdditionalFile = filePath;
                    CurrentAdditionalFileInfo = new FileInfo(filePath);
                    DataContext.Edited = false;
                    ParserGlobals.Instance.FileLog.LogInfo("Open x86 file success!", filePath);
                    // The returned count of data-relevant items drives the zero/one/many messages
                    // further down.
                    int dataRelevantItems = tmpGAEB.BuildOZ(newStats);

                    var sameStruct = _myGAEB.SameStructure(tmpGAEB);
                    // Both strings stay FILETYPE_UNKNOWN unless the comparison returned a
                    // non-default value and the main document's BoQBkdn chain exists; both are
                    // then read from the main document's BoQInfo, as its own and compared OZ
                    // styles.
                    string lhs = FILETYPE_UNKNOWN;
                    string rhs = FILETYPE_UNKNOWN;
                    if (sameStruct != default(tgGAEB.SameStructureReturn))
                    {
                        if (_myGAEB.Award != null && _myGAEB.Award.BoQ != null && _myGAEB.Award.BoQ != null && _myGAEB.Award.BoQ.BoQInfo != null &&
                            _myGAEB.Award.BoQ.BoQInfo.BoQBkdn != null)
                        {
                            lhs = _myGAEB.Award.BoQ.BoQInfo.OwnGaeb90StyleOz;
                            rhs = _myGAEB.Award.BoQ.BoQInfo.CmpGaeb90StyleOz;
                        }
                    }

                    // Each mismatch case only adds a warning, and the merge below still runs; the
                    // checks are separate ifs, but one enum value can match at most one of them.
                    if (sameStruct == tgGAEB.SameStructureReturn.different)
                    {
                        string warn = "Die OZ-Struktur des Angebots passt nicht zum Leistungsverzeichnis." + "[nl]" + "OZ Struktur Anfrage (DA83): " + lhs + "[nl]" +
                            "OZ Struktur Angebot (DA84): " + rhs + "[nl]" + "Es wurde dennoch versucht, Angebotsdaten zuzuordnen.";
                        newStats.AddWarning(warn);
                        tMessage msg = new tMessage("W2159", nameof(GAEB_XML_Handler), nameof(GAEB_XML_Handler), "OpenAdditionalX86File()", nameof(tMessageType.Warning), "Struktur abweichend", warn);
                        newStats.MessagesQuote.AddWarning(msg);
                    }

                    if (sameStruct == tgGAEB.SameStructureReturn.unknown)
                    {
                        string warn = "Die Strukturinformationen von Auftrag (x86) und Abrechnung (x86) sind nicht vergleichbar." + "[nl]" +
                            "Bitte überprüfen Sie aufmerksam das Ergebnis des Importes.";
                        newStats.AddWarning(warn);
                        tMessage msg = new tMessage("W2022", nameof(GAEB_XML_Handler), nameof(GAEB_XML_Handler), "OpenAdditionalX86File()", nameof(tMessageType.Warning), "OZ Masken Problem", warn);
                        newStats.MessagesQuote.AddWarning(msg);
                    }

                    if (sameStruct == tgGAEB.SameStructureReturn.sameExeptLot)
                    {
                        string warn = "Die Abrechnungsdatei enthält kein Loskennzeichen." + "[nl]" + "Es wurde dennoch versucht, die Preise zuzuordnen." + "[nl]" +
                            "Die Strukturen lauten: " + lhs + " und " + rhs;
                        newStats.AddWarning(warn);
                        tMessage msg = new tMessage("W2023", nameof(GAEB_XML_Handler), nameof(GAEB_XML_Handler), "OpenAdditionalX86File()", nameof(tMessageType.Warning), "OZ Masken Problem", warn);
                        newStats.MessagesQuote.AddWarning(msg);
                    }

                    // This case and the next share code W2024 and differ only in text: here the
                    // extra file has indexes and the main document does not, and the next case is
                    // the reverse.
                    if (sameStruct == tgGAEB.SameStructureReturn.sameExeptIndexLhs)
                    {
                        string warn = "Die Abrechnungsdatei enthält im Gegensatz zum Leistungsverzeichnis Indizes." + "[nl]" +
                            "Es wurde dennoch versucht, die Daten zuzuordnen." + "[nl]" + "Die Strukturen lauten: " + lhs + " und " + rhs;
                        newStats.AddWarning(warn);
                        tMessage msg = new tMessage("W2024", nameof(GAEB_XML_Handler), nameof(GAEB_XML_Handler), "OpenAdditionalX86File()", nameof(tMessageType.Warning), "OZ Masken Problem", warn);
                        newStats.MessagesQuote.AddWarning(msg);
                    }

                    if (sameStruct == tgGAEB.SameStructureReturn.sameExeptIndexRhs)
                    {
                        string warn = "Die Abrechnungsdatei enthält im Gegensatz zum Leistungsverzeichnis keine Indizes." + "[nl]" +
                            "Es wurde dennoch versucht, die Daten zuzuordnen." + "[nl]" + "Die Strukturen lauten: " + lhs + " und " + rhs;
                        newStats.AddWarning(warn);
                        tMessage msg = new tMessage("W2024", nameof(GAEB_XML_Handler), nameof(GAEB_XML_Handler), "OpenAdditionalX86File()", nameof(tMessageType.Warning), "OZ Masken Problem", warn);
                        newStats.MessagesQuote.AddWarning(msg);
                    }

                    // The merge's own statistics are folded into newStats; the Positions_loaded
                    // value tested below is read from newStats after this step.
                    newStats.AddAllStats(_myGAEB.MergeQuantities(tmpGAEB));

                    // These flags stop a second, overlapping warning. For example, 0 items read
                    // and 0 positions taken over gives only W2025, while 5 read and 0 taken over
                    // gives the "5 positions read" info plus W2027.
                    bool bNoPositionFoundWarning = false;
                    bool oneSinglePositionFoundWarning = false;
                    if (dataRelevantItems == 0)
                    {
                        string warn = "Es wurden keine Positionsdaten gefunden!";
                        newStats.AddWarning(warn);
                        tMessage msg = new tMessage("W2025", nameof(GAEB_XML_Handler), nameof(GAEB_XML_Handler), "OpenAdditionalX86File()", nameof(tMessageType.Warning), "Keine Positionen", warn);
                        newStats.MessagesQuote.AddWarning(msg);
                        bNoPositionFoundWarning = true;
                    }
                    else if (dataRelevantItems == 1)
                    {
                        string warn = "Es wurden nur eine einzige Position gefunden!";
                        newStats.AddWarning(warn);
                        tMessage msg = new tMessage("W2026", nameof(GAEB_XML_Handler), nameof(GAEB_XML_Handler), "OpenAdditionalX86File()", nameof(tMessageType.Warning), "Wenig Positionen", warn);
                        newStats.MessagesQuote.AddWarning(msg);
                        oneSinglePositionFoundWarning = true;
                    }
                    else
                    {
                        // Two or more items get an info entry only. The flags only suppress
                        // matching counts, so 0 read and 1 taken over still yields both W2025 and
                        // W2028.
                        newStats.AddInfo("Eingelesene Daten", $"Es wurden Daten zu {dataRelevantItems} Positionen eingelesen.");
                    }

                    // This tests how many positions actually received data, which can be lower
                    // than the number read, for example when items find no counterpart in the main
                    // document.
                    if (newStats.Positions_loaded == 0)
                    {
                        if (!bNoPositionFoundWarning)
                        {
                            string warn = "Es wurden keine Positionsdaten übernommen!";
                            newStats.AddWarning(warn);
                            tMessage msg = new tMessage("W2027", nameof(GAEB_XML_Handler), nameof(GAEB_XML_Handler), "OpenAdditionalX86File()", nameof(tMessageType.Warning), "Keine Positionen", warn);
                            newStats.MessagesQuote.AddWarning(msg);
                        }
                    }
                    else if (newStats.Positions_loaded == 1)
                    {
                        if (!oneSinglePositionFoundWarning)
                        {
                            string warn = "Es wurden nur Daten einer einzigen Position übernommen!";
                            newStats.AddWarning(warn);
                            tMessage msg = new tMessage("W2028", nameof(GAEB_XML_Handler), nameof(GAEB_XML_Handler), "OpenAdditionalX86File()", nameof(tMessageType.Warning), "Wenig Positionen", warn);
                            newStats.MessagesQuote.AddWarning(msg);
                        }
                    }
                    else
                    {
                        newStats.AddInfo("Zugeordnete Daten", $"Es wurden Daten in {newStats.Positions_loaded} Positionen übernommen.");
                    }

                    // The state changes to quantity editing only after a successful merge;
                    // MainFileType is copied from the main document, not from the extra file.
                    ParserGlobals.Instance.CurrentState = State.EditingQuantities;
                    ParserGlobals.Instance.MainFileType = _myGAEB.MainFileType;

                    // The data context is rebuilt with the extra file's path for its file names,
                    // while the file and format types come from the main document.
                    UpdateDataContext(track: newStats, calculateFileNamesFromPath: filePath, awardFileType: _myGAEB.MainFileType,
                        caller: InfoClass.FileLoadedType.x31, gaebFormatType: _myGAEB.GaebFormatType);
                }
                else
                {
                    string em = "Fehler beim dazu Laden des Aufmaßes \"" + filePath + "\"[nl]Keine GAEB Daten gelesen.";
                    newStats.AddFatalError("Ladefehler");
                    newStats.AddFatalError(em);
                    tMessage msg = new tMessage("E1041", nameof(GAEB_XML_Handler), nameof(GAEB_XML_Handler), "OpenAdditionalX86File()", nameof(tMessageType.Error), "Ladefehler", em);
                    newStats.MessagesQuote.AddError(msg);
                }
            }
            catch (UnauthorizedAccessException uex)
            {
                string em = "Fehler beim dazu Laden des Aufmaßes \"" + filePath + "\"[nl]" + StringHelper.Message(uex, 3);
                newStats.AddFatalError("Ladefehler");
                newStats.AddFatalError(em);
                tMessage msg = new tMessage("E1042", nameof(GAEB_XML_Handler), nameof(GAEB_XML_Handler), "OpenAdditionalX86File()", nameof(tMessageType.Error), "Ladefehler", em);
                newStats.MessagesQuote.AddError(msg);
            }
            catch (Exception ex)
            {
                // Any other exception becomes E1043; the state and data-context updates are
                // skipped if the failure came before them.
                string em = "Fehler beim dazu Laden des Aufmaßes \"" + filePath + "\"[nl]" + StringHelper.Message(ex, 3);
                newStats.AddFatalError("Ladefehler");
                newStats.AddFatalError(em);
                tMessage msg = new tMessage("E1043", nameof(GAEB_XML_Handler), nameof(GAEB_XML_Handler), "OpenAdditionalX86File()", nameof(tMessageType.Error), "Ladefehler", em);
                newStats.MessagesQuote.AddError(msg);
            }

            // Reached after success or after any caught error; the merge outcome is carried only
            // by the entries in newStats.
            return newStats;
        }

        /// <summary>
        /// Preprocesses the x86 file by marking items as untouched
        /// </summary>
        /// <param name="awardToProcess">Award to process</param>
        private void PreprocessX86File(tgGAEB awardToProcess)
        {
            // Calls MarkItemsAsUntouched on the passed award; this marking has to happen before
            // the processing whose result PostprocessX86File checks through UntouchedItemsWarning.
            awardToProcess.MarkItemsAsUntouched();
        }

        /// <summary>
        /// Postprocesses the x86 file by checking for untouched items
        /// </summary>
        /// <param name="awardToProcess">Award to process</param>
        /// <param name="loadStatistics">Load statistics</param>
        private void PostprocessX86File(tgGAEB awardToProcess, LoadStatistics.LoadStatistics loadStatistics)
        {
            // Call the existing warning method
            awardToProcess.UntouchedItemsWarning(loadStatistics);
        }

        #endregion Publics
    }
}
