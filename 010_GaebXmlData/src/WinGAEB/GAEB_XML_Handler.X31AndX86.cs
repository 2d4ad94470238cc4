/*
 * Merges a second GAEB document into the bill of quantities that is already open in _myGAEB.
 * OpenX31String parses X31 quantity data from a string, and OpenAdditionalX86File reads another
 * X86 file from disk. Both refuse to run without an open document. Otherwise each parses its
 * input, builds the OZ numbering, compares the OZ structure with the open document and warns on a
 * mismatch, merges the data, then reports how many positions were found and how many were taken
 * over. Both finish by switching the global state to EditingQuantities and calling
 * UpdateDataContext. Load and merge errors are caught and returned as entries in the
 * LoadStatistics, not thrown.
 */
using System;
using System.Collections.Generic;

using GaebXmlData;
using GaebXmlX31Data;
using GaebXmlX94Data;
using WinGAEB.LoadStatistics;

namespace WinGAEB
{
    using ClassInterfaceAttribute = System.Runtime.InteropServices.ClassInterfaceAttribute;
    using ClassInterfaceType = System.Runtime.InteropServices.ClassInterfaceType;
    using ComVisibleAttribute = System.Runtime.InteropServices.ComVisibleAttribute;
    using Guid = System.Runtime.InteropServices.GuidAttribute;

    using InfoArrayType = List<string>;

    public partial class GAEB_XML_Handler : System.ComponentModel.INotifyPropertyChanged
    {
        // Methods

        /// <summary>Open the contents of a Addition AufmaßDatei in X31 format.</summary>
        public WinGAEB.LoadStatistics.LoadStatistics OpenX31String(string fileContent)
        {
            // retVal is the single result object: fatal errors, warnings, info lines and merge
            // statistics all go into it, and every path returns it.
            WinGAEB.LoadStatistics.LoadStatistics retVal = new WinGAEB.LoadStatistics.LoadStatistics();
            // Merging needs a target document, so without one the method returns at once with two
            // fatal entries and message E1166, and _myGAEBx31 is left unchanged.
            if (_myGAEB == null)
            {
                string msg = "Fehler beim dazu Laden des Aufmaßes: Kein Leistungsverzeichnis offen";
                retVal.AddFatalError("Ladefehler");
                retVal.AddFatalError(msg);
                tMessage fehler = new tMessage("E1166", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX31String()", "Error", "Ladefehler", msg, (tMessageSource)null);
                retVal.MessagesQuote.AddError(fehler);
                return retVal;
            }
            // Deserialize reports a parse failure through this out parameter instead of throwing,
            // so it is checked before the parsed object.
            Exception t;
            try
            {
                // Clearing the field first means a failed parse cannot leave an earlier X31
                // document in place, which the null check below would then merge.
                _myGAEBx31 = null;
                // retVal is passed in so that messages raised while parsing end up in the same
                // statistics the caller receives.
                GaebXmlX31Data.tgGAEBQD.Deserialize(fileContent, out _myGAEBx31, out t, retVal);
                if (t != null)
                {
                    string meldung = @"Fehler beim dazu Laden des Aufmaßes." + "[nl]" + GaebXmlData.StringHelper.Message(t, 3);
                    retVal.AddFatalError("Ladefehler");
                    retVal.AddFatalError(meldung);
                    tMessage fehler = new tMessage("E1167", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX31File()", "Error", "Ladefehler", meldung, (tMessageSource)null);
                    retVal.MessagesQuote.AddError(fehler);
                }
                else if (_myGAEBx31 != null)
                {
                    // The literal "string" records that the source is in-memory content with no
                    // path, so no last-loaded file or FileInfo is kept, and the edited flag is
                    // reset for the new merge.
                    CurrentAdditionalFile = "string";
                    LastLoadedAdditionalFile = null;
                    CurrentAdditionalFileInfo = null;
                    DataContext.Edited = false;

                    // Only the Left part of the returned DoubleInt is checked below, where it
                    // serves as the count of positions found in the X31 data.
                    DoubleInt positionsCount = _myGAEBx31.BuildOZ();

                    // The structure comparison only decides which warning is added; the merge
                    // below runs whatever the result is, and a result not listed here adds no
                    // warning.
                    tgGAEB.SameStructureReturn possStr = _myGAEB.SameStructure(_myGAEBx31);

                    if (possStr == tgGAEB.SameStructureReturn.different)
                    {
                        string warnMsg = @"Die Strukturinformationen von Auftrag (x86) und Aufmaß (x31) stimmen nicht überein." + "[nl]" + @"Bitte überprüfen Sie aufmerksam das Ergebnis des Importes.";
                        retVal.AddWarning(warnMsg);
                        tMessage warn = new tMessage("W2151", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX31File()", "Warning", "OZ Masken Problem", warnMsg, (tMessageSource)null);
                        retVal.MessagesQuote.AddWarning(warn);
                    }
                    else if (possStr == tgGAEB.SameStructureReturn.unknown)
                    {
                        string warnMsg = @"Die Strukturinformationen von Auftrag (x86) und Aufmaß (x31) sind nicht vergleichbar." + "[nl]" + @"Bitte überprüfen Sie aufmerksam das Ergebnis des Importes.";
                        retVal.AddWarning(warnMsg);
                        tMessage warn = new tMessage("W2152", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX31File()", "Warning", "OZ Masken Problem", warnMsg, (tMessageSource)null);
                        retVal.MessagesQuote.AddWarning(warn);
                    }
                    else if (possStr == tgGAEB.SameStructureReturn.sameExeptLot)
                    {
                        string warnMsg = @"Die Aufmaßdatei enthält kein Loskennzeichen." + "[nl]" + @"Es wurde dennoch versucht, die Daten zuzuordnen.";
                        retVal.AddWarning(warnMsg);
                        tMessage warn = new tMessage("W2153", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX31File()", "Warning", "OZ Masken Problem", warnMsg, (tMessageSource)null);
                        retVal.MessagesQuote.AddWarning(warn);
                    }
                    else if (possStr == tgGAEB.SameStructureReturn.sameExeptIndexLhs)
                    {
                        string warnMsg = @"Die Aufmaßdatei enthält im Gegensatz zum Leistungsverzeichnis Indizes." + "[nl]" + @"Es wurde dennoch versucht, die Daten zuzuordnen.";
                        retVal.AddWarning(warnMsg);
                        tMessage warn = new tMessage("W2154", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX31File()", "Warning", "OZ Masken Problem", warnMsg, (tMessageSource)null);
                        retVal.MessagesQuote.AddWarning(warn);
                    }
                    else if (possStr == tgGAEB.SameStructureReturn.sameExeptIndexRhs)
                    {
                        string warnMsg = @"Die Aufmaßdatei enthält im Gegensatz zum Leistungsverzeichnis keine Indizes." + "[nl]" + @"Es wurde dennoch versucht, die Daten zuzuordnen.";
                        retVal.AddWarning(warnMsg);
                        tMessage warn = new tMessage("W2154", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX31File()", "Warning", "OZ Masken Problem", warnMsg, (tMessageSource)null);
                        retVal.MessagesQuote.AddWarning(warn);
                    }

                    // The merge writes its statistics into a fresh LoadStatistics wrapped in an
                    // InfoClass, with no VAT rate center and file type x84. They are then copied
                    // into retVal, so Positions_loaded is read only after the merge has reported.
                    WinGAEB.LoadStatistics.LoadStatistics localStat = new WinGAEB.LoadStatistics.LoadStatistics();
                    InfoClass iClassX31 = new InfoClass(localStat, (VatRateCenter)null, _myGAEB.MainFileType, InfoClass.FileLoadedType.x84, InfoClass.GAEBType.none);
                    _myGAEB.Merge(_myGAEBx31, iClassX31);
                    retVal.AddAllStats(iClassX31.LoadStats);

                    // Counts are graded by positions found: 0 gives W2155, 1 gives W2156, and any
                    // other count, for example 12, gives only an info line.
                    if (positionsCount.Left == 0)
                    {
                        string warnMsg = "Es wurden keine Positionsdaten gefunden!";
                        retVal.AddWarning(warnMsg);
                        tMessage warn = new tMessage("W2155", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX31File()", "Warning", "Keine Positionen", warnMsg, (tMessageSource)null);
                        retVal.MessagesQuote.AddWarning(warn);
                    }
                    else if (positionsCount.Left == 1)
                    {
                        string warnMsg = "Es wurden nur eine einzige Position gefunden!";
                        retVal.AddWarning(warnMsg);
                        tMessage warn = new tMessage("W2156", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX31File()", "Warning", "Wenig Positionen", warnMsg, (tMessageSource)null);
                        retVal.MessagesQuote.AddWarning(warn);
                    }
                    else
                    {
                        retVal.AddInfo("Eingelesene Daten", String.Format("Es wurden Daten zu {0} Positionen eingelesen.", positionsCount));
                    }

                    // This second check counts what the merge actually took over, independently of
                    // what was found. For example, 12 found and 0 taken over gives the info line
                    // above and then warning W2157.
                    if (retVal.Positions_loaded == 0)
                    {
                        string warnMsg = "Es wurden keine Positionsdaten übernommen!";
                        retVal.AddWarning(warnMsg);
                        tMessage warn = new tMessage("W2157", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX31File()", "Warning", "Keine Positionen", warnMsg, (tMessageSource)null);
                        retVal.MessagesQuote.AddWarning(warn);
                    }
                    else if (retVal.Positions_loaded == 1)
                    {
                        string warnMsg = "Es wurden nur Daten einer einzigen Position übernommen!";
                        retVal.AddWarning(warnMsg);
                        tMessage warn = new tMessage("W2158", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX31File()", "Warning", "Wenig Positionen", warnMsg, (tMessageSource)null);
                        retVal.MessagesQuote.AddWarning(warn);
                    }
                    else
                    {
                        retVal.AddInfo("Zugeordnete Daten", String.Format("Es wurden Daten in {0} Positionen übernommen.", retVal.Positions_loaded));
                    }

                    // The state is set before UpdateDataContext so the refreshed context already
                    // sees quantity editing as active.
                    WinGAEBGlobals.CurrentState = State.EditingQuantities;

                    // The source name passed on is the same "string" marker set above, and the
                    // load type is xam, not the x84 used for the merge.
                    UpdateDataContext(retVal, "string", _myGAEB.MainFileType, InfoClass.FileLoadedType.xam, _myGAEB.GaebFormatType, null);
                }
                else
                {
                    // No exception was reported, yet no document came back. This counts as a fatal
                    // load error (E1168), and nothing is merged.
                    string meldung = @"Fehler beim dazu Laden des Aufmaßes." + "[nl]" + @"Keine GAEB Daten gelesen.";
                    retVal.AddFatalError("Ladefehler");
                    retVal.AddFatalError(meldung);
                    tMessage fehler = new tMessage("E1168", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX31File()", "Error", "Ladefehler", meldung, (tMessageSource)null);
                    retVal.MessagesQuote.AddError(fehler);
                }
            }
            catch (Exception ex)
            {
                string meldung = @"Fehler beim dazu Laden des Aufmaßes." + "[nl]" + GaebXmlData.StringHelper.Message(ex, 3);
                retVal.AddFatalError("Ladefehler");
                retVal.AddFatalError(meldung);
                tMessage fehler = new tMessage("E1169", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX31File()", "Error", "Ladefehler", meldung, (tMessageSource)null);
                retVal.MessagesQuote.AddError(fehler);
            }

            return retVal;
        }

        #region OpenAdditionalX86File
        /// <summary>
        /// Loads a further X86 file from filePath and merges its quantities into the open document
        /// via MergeQuantities, reporting the result in the same way as OpenX31String.
        /// </summary>
        public WinGAEB.LoadStatistics.LoadStatistics OpenAdditionalX86File(string filePath)
        {
            WinGAEB.LoadStatistics.LoadStatistics retVal = new WinGAEB.LoadStatistics.LoadStatistics();
            // Same guard as the X31 path: without an open document the method returns a fatal
            // error (E1038) and the file is not opened.
            if (_myGAEB == null)
            {
                string msg = @"Fehler beim dazu Laden der Abrechnung: Kein Leistungsverzeichnis offen";
                retVal.AddFatalError("Ladefehler");
                retVal.AddFatalError(msg);
                tMessage fehler = new tMessage("E1038", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenAdditionalX86File()", "Error", "Ladefehler", msg, (tMessageSource)null);
                retVal.MessagesQuote.AddError(fehler);
                return retVal;
            }
            Exception t;
            // The loaded document is a local variable, so unlike the X31 document it is not kept
            // in a field after the method returns.
            tgGAEB _myGAEBx83;
            int positionsCount;


            try
            {
                // The path is logged before loading, so attempts that fail are logged as well.
                WinGAEBGlobals.FileLog.LogInfo("OpenAdditionalX86File", filePath);

                // LoadFromFile reports failure through t and writes its own messages into retVal.
                tgGAEB.LoadFromFile(
                    filePath,
                    out _myGAEBx83,
                    out t,
                    retVal);
                if (t != null)
                {
                    string meldung = @"Fehler beim dazu Laden der Abrechnung """ + filePath + @"""" + "[nl]" + GaebXmlData.StringHelper.Message(t, 3);
                    retVal.AddFatalError("Ladefehler");
                    retVal.AddFatalError(meldung);
                    tMessage fehler = new tMessage("E1039", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenAdditionalX86File()", "Error", "Ladefehler", meldung, (tMessageSource)null);
                    retVal.MessagesQuote.AddError(fehler);
                }
                else if (_myGAEBx83 != null)
                {
                    // For a real file, the path is stored both as current and as last loaded, and
                    // a FileInfo is created for it. The edited flag is reset for the merged
                    // result.
                    CurrentAdditionalFile = filePath;
                    LastLoadedAdditionalFile = filePath;
                    CurrentAdditionalFileInfo = new System.IO.FileInfo(filePath);
                    DataContext.Edited = false;

                    WinGAEBGlobals.FileLog.LogInfo("Open x86 file success!", filePath);

                    // This overload of BuildOZ takes retVal and returns a plain int, which is used
                    // directly as the count of positions found.
                    positionsCount = _myGAEBx83.BuildOZ(retVal);

                    tgGAEB.SameStructureReturn possStr = _myGAEB.SameStructure(_myGAEBx83);
                    // Both strings fall back to FILETYPE_UNKNOWN. They are replaced only when the
                    // result is not sameExeptLot and the whole chain Award, BoQ, BoQInfo and
                    // BoQBkdn exists. The styles come from the open document, not the loaded file.
                    string ownerOz = FILETYPE_UNKNOWN;
                    string payOz = FILETYPE_UNKNOWN;
                    if (possStr != tgGAEB.SameStructureReturn.sameExeptLot &&
                        _myGAEB.Award != null && _myGAEB.Award.BoQ != null && _myGAEB.Award.BoQ != null &&
                        _myGAEB.Award.BoQ.BoQInfo != null && _myGAEB.Award.BoQ.BoQInfo.BoQBkdn != null)
                    {
                        ownerOz = _myGAEB.Award.BoQ.BoQInfo.OwnGaeb90StyleOz;
                        payOz = _myGAEB.Award.BoQ.BoQInfo.CmpGaeb90StyleOz;
                    }

                    // Unlike the X31 path, these messages include the two OZ style strings so the
                    // user can compare the structures.
                    if (possStr == tgGAEB.SameStructureReturn.different)
                    {
                        string warnMsg = @"Die OZ-Struktur des Angebots passt nicht zum Leistungsverzeichnis." + "[nl]" + @"OZ Struktur Anfrage (DA83): " + ownerOz + "[nl]" + @"OZ Struktur Angebot (DA84): " + payOz + "[nl]" + @"Es wurde dennoch versucht, Angebotsdaten zuzuordnen.";
                        retVal.AddWarning(warnMsg);
                        tMessage warn = new tMessage("W2159", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenAdditionalX86File()", "Warning", "OZ Masken Problem", warnMsg, (tMessageSource)null);
                        retVal.MessagesQuote.AddWarning(warn);
                    }
                    else if (possStr == tgGAEB.SameStructureReturn.unknown)
                    {
                        string warnMsg = "Die Strukturinformationen von Auftrag (x86) und Abrechnung (x86) sind nicht vergleichbar." + "[nl]" + "Bitte überprüfen Sie aufmerksam das Ergebnis des Importes.";
                        retVal.AddWarning(warnMsg);
                        tMessage warn = new tMessage("W2022", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenAdditionalX86File()", "Warning", "OZ Masken Problem", warnMsg, (tMessageSource)null);
                        retVal.MessagesQuote.AddWarning(warn);
                    }
                    else if (possStr == tgGAEB.SameStructureReturn.sameExeptLot)
                    {
                        string warnMsg = "Die Abrechnungsdatei enthält kein Loskennzeichen." + "[nl]" + "Es wurde dennoch versucht, die Preise zuzuordnen." + "[nl]" + "Die Strukturen lauten: " + ownerOz + " und " + payOz;
                        retVal.AddWarning(warnMsg);
                        tMessage warn = new tMessage("W2023", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenAdditionalX86File()", "Warning", "OZ Masken Problem", warnMsg, (tMessageSource)null);
                        retVal.MessagesQuote.AddWarning(warn);
                    }
                    else if (possStr == tgGAEB.SameStructureReturn.sameExeptIndexLhs)
                    {
                        string warnMsg = "Die Abrechnungsdatei enthält im Gegensatz zum Leistungsverzeichnis Indizes." + "[nl]" + "Es wurde dennoch versucht, die Daten zuzuordnen." + "[nl]" + "Die Strukturen lauten: " + ownerOz + " und " + payOz;
                        retVal.AddWarning(warnMsg);
                        tMessage warn = new tMessage("W2024", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenAdditionalX86File()", "Warning", "OZ Masken Problem", warnMsg, (tMessageSource)null);
                        retVal.MessagesQuote.AddWarning(warn);
                    }
                    else if (possStr == tgGAEB.SameStructureReturn.sameExeptIndexRhs)
                    {
                        string warnMsg = "Die Abrechnungsdatei enthält im Gegensatz zum Leistungsverzeichnis keine Indizes." + "[nl]" + "Es wurde dennoch versucht, die Daten zuzuordnen." + "[nl]" + "Die Strukturen lauten: " + ownerOz + " und " + payOz;
                        retVal.AddWarning(warnMsg);
                        tMessage warn = new tMessage("W2024", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenAdditionalX86File()", "Warning", "OZ Masken Problem", warnMsg, (tMessageSource)null);
                        retVal.MessagesQuote.AddWarning(warn);
                    }

                    // MergeQuantities returns its own statistics, which are added straight into
                    // retVal without an InfoClass wrapper. The Positions_loaded checks below
                    // therefore come after the merge.
                    retVal.AddAllStats(_myGAEB.MergeQuantities(_myGAEBx83));

                    // Same grading as the X31 path, with its own codes: 0 found gives W2025, 1
                    // gives W2026, and more gives an info line.
                    if (positionsCount == 0)
                    {
                        string warnMsg = "Es wurden keine Positionsdaten gefunden!";
                        retVal.AddWarning(warnMsg);
                        tMessage warn = new tMessage("W2025", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenAdditionalX86File()", "Warning", "Keine Positionen", warnMsg, (tMessageSource)null);
                        retVal.MessagesQuote.AddWarning(warn);
                    }
                    else if (positionsCount == 1)
                    {
                        string warnMsg = "Es wurden nur eine einzige Position gefunden!";
                        retVal.AddWarning(warnMsg);
                        tMessage warn = new tMessage("W2026", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenAdditionalX86File()", "Warning", "Wenig Positionen", warnMsg, (tMessageSource)null);
                        retVal.MessagesQuote.AddWarning(warn);
                    }
                    else
                    {
                        retVal.AddInfo("Eingelesene Daten", String.Format("Es wurden Daten zu {0} Positionen eingelesen.", positionsCount));
                    }

                    // The count of positions taken over is graded separately from the count found:
                    // 0 gives W2027, 1 gives W2028, and more gives an info line.
                    if (retVal.Positions_loaded == 0)
                    {
                        string warnMsg = "Es wurden keine Positionsdaten übernommen!";
                        retVal.AddWarning(warnMsg);
                        tMessage warn = new tMessage("W2027", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenAdditionalX86File()", "Warning", "Keine Positionen", warnMsg, (tMessageSource)null);
                        retVal.MessagesQuote.AddWarning(warn);
                    }
                    else if (retVal.Positions_loaded == 1)
                    {
                        string warnMsg = "Es wurden nur Daten einer einzigen Position übernommen!";
                        retVal.AddWarning(warnMsg);
                        tMessage warn = new tMessage("W2028", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenAdditionalX86File()", "Warning", "Wenig Positionen", warnMsg, (tMessageSource)null);
                        retVal.MessagesQuote.AddWarning(warn);
                    }
                    else
                    {
                        retVal.AddInfo("Zugeordnete Daten", String.Format("Es wurden Daten in {0} Positionen übernommen.", retVal.Positions_loaded));
                    }

                    // The state is switched before the data context is refreshed, as in the X31
                    // path.
                    WinGAEBGlobals.CurrentState = State.EditingQuantities;

                    // Unlike the X31 path, the real file path is passed on as the source name.
                    UpdateDataContext(retVal, filePath, _myGAEB.MainFileType, InfoClass.FileLoadedType.xam, _myGAEB.GaebFormatType, null);
                }
                else
                {
                    // Loading returned neither an exception nor a document, so this is reported as
                    // fatal error E1041.
                    string meldung = @"Fehler beim dazu Laden des Aufmaßes """ + filePath + "\"" + "[nl]" + @"Keine GAEB Daten gelesen.";
                    retVal.AddFatalError("Ladefehler");
                    retVal.AddFatalError(meldung);
                    tMessage fehler = new tMessage("E1041", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenAdditionalX86File()", "Error", "Ladefehler", meldung, (tMessageSource)null);
                    retVal.MessagesQuote.AddError(fehler);
                }
            }
            catch (System.UnauthorizedAccessException ex)
            {
                string meldung = "Fehler beim dazu Laden des Aufmaßes " + "\"" + filePath + "\"" + "[nl]" + GaebXmlData.StringHelper.Message(ex, 3);
                retVal.AddFatalError("Ladefehler");
                retVal.AddFatalError(meldung);
                tMessage fehler = new tMessage("E1042", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenAdditionalX86File()", "Error", "Ladefehler", meldung, (tMessageSource)null);
                retVal.MessagesQuote.AddError(fehler);
            }
            catch (Exception ex)
            {
                string meldung = "Fehler beim dazu Laden des Aufmaßes " + "\"" + filePath + "\"" + "[nl]" + GaebXmlData.StringHelper.Message(ex, 3);
                retVal.AddFatalError("Ladefehler");
                retVal.AddFatalError(meldung);
                tMessage fehler = new tMessage("E1043", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenAdditionalX86File()", "Error", "Ladefehler", meldung, (tMessageSource)null);
                retVal.MessagesQuote.AddError(fehler);
            }

            return retVal;
        }


        /// <summary>
        /// Marks every item of the given document as untouched, so that PostprocessX86File can
        /// later report the items still in that state.
        /// </summary>
        private void PreprocessX86File(tgGAEB awardToProcess)
        {
            awardToProcess.MarkItemsAsUntouched();
        }

        /// <summary>
        /// Adds a warning to the given statistics for items still marked untouched. It only reports
        /// meaningfully after PreprocessX86File has run on the same document.
        /// </summary>
        private void PostprocessX86File(tgGAEB awardToProcess, WinGAEB.LoadStatistics.LoadStatistics loadStatistics)
        {
            awardToProcess.UntouchedItemsWarning(loadStatistics);
        }
        #endregion
    }
}
