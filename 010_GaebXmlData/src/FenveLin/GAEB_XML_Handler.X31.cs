/*
 * Merges an additional quantity document into the bill of quantities already held in _myGAEB,
 * reading it either from a file path or from an XML string. Both entry points take the same path:
 * they report a fatal error when no _myGAEB is loaded, parse into a tgGAEBQD, compare its
 * structure with _myGAEB and warn on each kind of mismatch, then call Merge. After that they fold
 * the merge statistics into the returned LoadStatistics, warn when no positions or only one were
 * read or taken over, and finally switch the shared ParserGlobals state to EditingQuantities and
 * refresh the data context. The file variant keeps the parsed document in a local variable and
 * records the path, while the string variant stores it in the field _myGAEBx31 and records the
 * marker "string" instead of a path. Failures during parsing, merging and refreshing are caught
 * and reported through the returned statistics object, so callers must inspect it for errors.
 */
using BimBase;
using GaebXmlData;
using GaebXmlX31Data;
using System;
using System.IO;
using System.Xml.Serialization;

namespace FenveLin
{
    public partial class GAEB_XML_Handler : System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// Handler for x31 file (additional quantities).
        /// </summary>
        /// <remarks>
        /// You might want to save an assigned changed file before opening a new one.
        /// </remarks>
        /// <param name="filePath">Full file path of the x31 file.</param>
        /// <returns>An statistics object that contained the success status 
        /// and all important informations/error messages.</returns>
        public FenveLin.LoadStatistics.LoadStatistics OpenX31File(string filePath)
        {
            // Created fresh on each call, so messages from earlier imports never appear in it; it
            // is the return value on every path, including the early exit below.
            FenveLin.LoadStatistics.LoadStatistics loadStats = new FenveLin.LoadStatistics.LoadStatistics();

            // Quantities can only be merged into an open bill of quantities: without _myGAEB there
            // is nothing to call SameStructure or Merge on, so the method reports and returns
            // before touching the file or any handler state.
            if (_myGAEB == null)
            {
                // Each error is reported in three ways: a generic fatal-error title, the detailed
                // text, and a coded tMessage added to MessagesQuote. Warnings below follow the
                // same pattern with one AddWarning call, and each case carries its own code.
                string MessageStr = "Fehler beim dazu Laden des Aufmaßes: Kein Leistungsverzeichnis offen";
                loadStats.AddFatalError("Ladefehler", null);
                loadStats.AddFatalError(MessageStr, null);
                FenveLin.LoadStatistics.tMessage myMessage;
                myMessage = new FenveLin.LoadStatistics.tMessage("E1032", "GAEB_XML_Handler", "GAEB_XML_Handler",
                    "OpenX31File()", "Error",
                    "Ladefehler", MessageStr, null);
                loadStats.MessagesQuote.AddError(myMessage);

                // Early return: none of the additional-file properties or global state have been
                // changed at this point.
                return loadStats;
            }

            // Everything from logging through UpdateDataContext runs inside this try, so an
            // exception at any step ends up as E1036 or E1037 in the statistics. Properties
            // already assigned before the throw keep their new values.
            try
            {
                ParserGlobals.Instance.FileLog.LogInfo("Open x31 file", filePath);

                tgGAEBQD myGaebX31;
                Exception err;

                // LoadFromFile reports through err and also receives loadStats, so entries from
                // reading the file can already be present before any check here. Three outcomes
                // are handled below: err set, a document returned, or neither.
                tgGAEBQD.LoadFromFile(filePath, out myGaebX31, out err, loadStats);

                // A reported error takes precedence: even if myGaebX31 was also returned, nothing
                // is compared or merged and no handler state changes.
                if (err != null)
                {
                    // The detail text combines the quoted path with the exception text from
                    // StringHelper.Message; the [nl] marker separates the two parts.
                    string MessageStr = "Fehler beim dazu Laden des Aufmaßes \"" + filePath + "\"[nl]" +
                        GaebXmlData.StringHelper.Message(err, 3);
                    loadStats.AddFatalError("Ladefehler", null);
                    loadStats.AddFatalError(MessageStr, null);
                    FenveLin.LoadStatistics.tMessage myMessage;
                    myMessage = new FenveLin.LoadStatistics.tMessage("E1033", "GAEB_XML_Handler", "GAEB_XML_Handler",
                        "OpenX31File()", "Error",
                        "Ladefehler", MessageStr, null);
                    loadStats.MessagesQuote.AddError(myMessage);
                }
                else if (myGaebX31 != null)
                {
                    // The additional file is recorded and Edited reset before any comparison or
                    // merge. Both CurrentAdditionalFile and LastLoadedAdditionalFile take the path
                    // here, whereas the string variant sets LastLoadedAdditionalFile to null.
                    CurrentAdditionalFile = filePath;
                    LastLoadedAdditionalFile = filePath;
                    CurrentAdditionalFileInfo = new FileInfo(filePath);
                    this.DataContext.Edited = false;

                    ParserGlobals.Instance.FileLog.LogInfo("Open x31 file success!", filePath);

                    // BuildOZ runs on the parsed document before it is compared and merged; its
                    // result is held until after the merge, where only its Left part is tested for
                    // zero or one.
                    DoubleInt OZ_cnt = myGaebX31.BuildOZ();
                    // SameStructure compares the structure of the open bill with the quantity
                    // document. Each mismatch kind adds a warning but never stops the import; any
                    // return value not listed in this chain adds no message and the merge goes
                    // ahead.
                    tgGAEB.SameStructureReturn sameStructure = _myGAEB.SameStructure(myGaebX31);
                    if (sameStructure == tgGAEB.SameStructureReturn.different)
                    {
                        // The structures differ outright; the user is asked to check the imported
                        // result, but the data is still merged.
                        string warningStr = "Die Strukturinformationen von Auftrag (x86) und Aufmaß (x31)" +
                            " stimmen nicht überein.[nl]Bitte überprüfen Sie aufmerksam das Ergebnis des Importes.";
                        loadStats.AddWarning(warningStr);
                        FenveLin.LoadStatistics.tMessage myMessage;
                        myMessage = new FenveLin.LoadStatistics.tMessage("W2150",
                            "GAEB_XML_Handler", "GAEB_XML_Handler",
                            "OpenX31File()", "Warning",
                            "Struktur abweichend", warningStr, null);
                        loadStats.MessagesQuote.AddWarning(myMessage);
                    }
                    else if (sameStructure == tgGAEB.SameStructureReturn.unknown)
                    {
                        // unknown means the two structures could not be compared at all; the
                        // import still continues, only with a different code and title than the
                        // mismatch case.
                        string warningStr = "Die Strukturinformationen von Auftrag (x86) und Aufmaß (x31)" +
                            " sind nicht vergleichbar.[nl]Bitte überprüfen Sie aufmerksam das Ergebnis des Importes.";
                        loadStats.AddWarning(warningStr);
                        FenveLin.LoadStatistics.tMessage myMessage;
                        myMessage = new FenveLin.LoadStatistics.tMessage("W2015",
                            "GAEB_XML_Handler", "GAEB_XML_Handler",
                            "OpenX31File()", "Warning",
                            "OZ Masken Problem", warningStr, null);
                        loadStats.MessagesQuote.AddWarning(myMessage);
                    }
                    else if (sameStructure == tgGAEB.SameStructureReturn.sameExeptLot)
                    {
                        // The quantity document lacks the lot marker while the rest matches; the
                        // data is still assigned.
                        string warningStr = "Die Aufmaßdatei enthält kein Loskennzeichen." +
                            "[nl]Es wurde dennoch versucht, die Daten zuzuordnen.";
                        loadStats.AddWarning(warningStr);
                        FenveLin.LoadStatistics.tMessage myMessage;
                        myMessage = new FenveLin.LoadStatistics.tMessage("W2016",
                            "GAEB_XML_Handler", "GAEB_XML_Handler",
                            "OpenX31File()", "Warning",
                            "OZ Masken Problem", warningStr, null);
                        loadStats.MessagesQuote.AddWarning(myMessage);
                    }
                    else if (sameStructure == tgGAEB.SameStructureReturn.sameExeptIndexLhs)
                    {
                        // Lhs and Rhs tell which side carries indices: here the quantity document
                        // has indices that the bill lacks, and the next case is the reverse.
                        string warningStr = "Die Aufmaßdatei enthält im Gegensatz zum Leistungsverzeichnis Indizes." +
                            "[nl]Es wurde dennoch versucht, die Daten zuzuordnen.";
                        loadStats.AddWarning(warningStr);
                        FenveLin.LoadStatistics.tMessage myMessage;
                        myMessage = new FenveLin.LoadStatistics.tMessage("W2017",
                            "GAEB_XML_Handler", "GAEB_XML_Handler",
                            "OpenX31File()", "Warning",
                            "OZ Masken Problem", warningStr, null);
                        loadStats.MessagesQuote.AddWarning(myMessage);
                    }
                    else if (sameStructure == tgGAEB.SameStructureReturn.sameExeptIndexRhs)
                    {
                        // The quantity document has no indices while the bill has them; assignment
                        // is still attempted.
                        string warningStr = "Die Aufmaßdatei enthält im Gegensatz zum Leistungsverzeichnis keine Indizes." +
                            "[nl]Es wurde dennoch versucht, die Daten zuzuordnen.";
                        loadStats.AddWarning(warningStr);
                        FenveLin.LoadStatistics.tMessage myMessage;
                        myMessage = new FenveLin.LoadStatistics.tMessage("W2017",
                            "GAEB_XML_Handler", "GAEB_XML_Handler",
                            "OpenX31File()", "Warning",
                            "OZ Masken Problem", warningStr, null);
                        loadStats.MessagesQuote.AddWarning(myMessage);
                    }

                    // Merge gets its own InfoClass with a fresh LoadStatistics instead of
                    // loadStats, so its messages are collected separately and copied in by
                    // AddAllStats right after the call.
                    InfoClass myInfo = new InfoClass(new FenveLin.LoadStatistics.LoadStatistics(), null,
                        _myGAEB.MainFileType, InfoClass.FileLoadedType.x84, InfoClass.GAEBType.none);
                    // Merge is called on _myGAEB with the parsed document; this method restores
                    // nothing if a later step throws.
                    _myGAEB.Merge(myGaebX31, myInfo);
                    // Folding the merge statistics in must happen before the position checks,
                    // because Positions_loaded is read from loadStats further down.
                    loadStats.AddAllStats(myInfo.LoadStats);

                    // These flags keep the second check from repeating a warning the first already
                    // gave. For example, a file with no positions yields OZ_cnt.Left == 0, W2018
                    // is added, and the later Positions_loaded == 0 case then skips W2020.
                    bool addedEmptyWarning = false, addedLittleWarning = false;

                    // A null result from BuildOZ counts as zero positions read; the null test
                    // comes first so that OZ_cnt.Left is never read on null.
                    if (OZ_cnt == null || OZ_cnt.Left == 0)
                    {
                        string warningStr = "Es wurden keine Positionsdaten gefunden!";
                        loadStats.AddWarning(warningStr);
                        FenveLin.LoadStatistics.tMessage myMessage;
                        myMessage = new FenveLin.LoadStatistics.tMessage("W2018",
                            "GAEB_XML_Handler", "GAEB_XML_Handler",
                            "OpenX31File()", "Warning",
                            "Keine Positionen", warningStr, null);
                        loadStats.MessagesQuote.AddWarning(myMessage);
                        addedEmptyWarning = true;
                    }
                    else if (OZ_cnt.Left == 1)
                    {
                        // Exactly one position read gives a milder warning and sets the flag that
                        // suppresses W2021 below.
                        string warningStr = "Es wurden nur eine einzige Position gefunden!";
                        loadStats.AddWarning(warningStr);
                        FenveLin.LoadStatistics.tMessage myMessage;
                        myMessage = new FenveLin.LoadStatistics.tMessage("W0019",
                            "GAEB_XML_Handler", "GAEB_XML_Handler",
                            "OpenX31File()", "Warning",
                            "Wenig Positionen", warningStr, null);
                        loadStats.MessagesQuote.AddWarning(myMessage);
                        addedLittleWarning = true;
                    }
                    else
                    {
                        // in Info aufnehmen, dass viele Positionen gefunden sind
                        loadStats.AddInfo("Eingelesene Daten", String.Format(
                            "Es wurden Daten zu {0} Positionen eingelesen.",
                            OZ_cnt));
                    }

                    // This second check uses the positions counted in the statistics after the
                    // merge, which can differ from what was read. With OZ_cnt.Left 5 but
                    // Positions_loaded 0, addedEmptyWarning is false and W2020 is added. With
                    // OZ_cnt.Left 0 and Positions_loaded 1, W2021 is still added, since only
                    // addedLittleWarning suppresses it.
                    if (loadStats.Positions_loaded == 0)
                    {
                        if (!addedEmptyWarning)
                        {
                            string warningStr = "Es wurden keine Positionsdaten übernommen!";
                            loadStats.AddWarning(warningStr);
                            FenveLin.LoadStatistics.tMessage myMessage;
                            myMessage = new FenveLin.LoadStatistics.tMessage("W2020",
                                "GAEB_XML_Handler", "GAEB_XML_Handler",
                                "OpenX31File()", "Warning",
                                "Keine Positionen", warningStr, null);
                            loadStats.MessagesQuote.AddWarning(myMessage);
                        }
                    }
                    else if (loadStats.Positions_loaded == 1)
                    {
                        if (!addedLittleWarning)
                        {
                            string warningStr = "Es wurden nur Daten einer einzigen Position übernommen!";
                            loadStats.AddWarning(warningStr);
                            FenveLin.LoadStatistics.tMessage myMessage;
                            myMessage = new FenveLin.LoadStatistics.tMessage("W2021",
                                "GAEB_XML_Handler", "GAEB_XML_Handler",
                                "OpenX31File()", "Warning",
                                "Wenig Positionen", warningStr, null);
                            loadStats.MessagesQuote.AddWarning(myMessage);
                        }
                    }
                    else
                    {
                        // in Info aufnehmen, dass viele Positionen gefunden sind
                        loadStats.AddInfo("Zugeordnete Daten", String.Format(
                            "Es wurden Daten in {0} Positionen übernommen.",
                            loadStats.Positions_loaded));
                    }

                    // Reached only after a parse and merge without exception, even if warnings
                    // were added. The shared ParserGlobals singleton is switched to quantity
                    // editing and given the bill's main file type.
                    ParserGlobals.Instance.CurrentState = State.EditingQuantities;
                    ParserGlobals.Instance.MainFileType = _myGAEB.MainFileType;
                    // UpdateDataContext receives the statistics collected so far, the path and the
                    // type x31, together with the bill's main file type and format type.
                    UpdateDataContext(loadStats, filePath, _myGAEB.MainFileType,
                        InfoClass.FileLoadedType.x31, _myGAEB.GaebFormatType, null);
                }
                else
                {
                    // Neither an error nor a document came back from LoadFromFile; this is
                    // reported under its own fatal code, E1035.
                    string MessageStr = "Fehler beim dazu Laden des Aufmaßes \"" + filePath + "\"[nl]" +
                        "Keine GAEB Daten gelesen.";
                    loadStats.AddFatalError("Ladefehler", null);
                    loadStats.AddFatalError(MessageStr, null);
                    FenveLin.LoadStatistics.tMessage myMessage;
                    myMessage = new FenveLin.LoadStatistics.tMessage("E1035", "GAEB_XML_Handler", "GAEB_XML_Handler",
                        "OpenX31File()", "Error",
                        "Ladefehler", MessageStr, null);
                    loadStats.MessagesQuote.AddError(myMessage);
                }

            }
            catch (System.UnauthorizedAccessException e)
            {
                // UnauthorizedAccessException is caught separately under code E1036, so access
                // problems can be told apart from other failures (E1037). C# requires this catch
                // to come before the general Exception catch.
                string MessageStr = "Fehler beim dazu Laden des Aufmaßes \"" + filePath + "\"" +
                    GaebXmlData.StringHelper.Message(e, 3);
                loadStats.AddFatalError("Ladefehler", null);
                loadStats.AddFatalError(MessageStr, null);
                FenveLin.LoadStatistics.tMessage myMessage;
                myMessage = new FenveLin.LoadStatistics.tMessage("E1036", "GAEB_XML_Handler", "GAEB_XML_Handler",
                    "OpenX31File()", "Error",
                    "Ladefehler", MessageStr, null);
                loadStats.MessagesQuote.AddError(myMessage);
            }
            catch (Exception e)
            {
                // Any other exception lands here, whether from parsing, comparing, merging or
                // refreshing the view.
                string MessageStr = "Fehler beim dazu Laden des Aufmaßes \"" + filePath + "\"" +
                    GaebXmlData.StringHelper.Message(e, 3);
                loadStats.AddFatalError("Ladefehler", null);
                loadStats.AddFatalError(MessageStr, null);
                FenveLin.LoadStatistics.tMessage myMessage;
                myMessage = new FenveLin.LoadStatistics.tMessage("E1037", "GAEB_XML_Handler", "GAEB_XML_Handler",
                    "OpenX31File()", "Error",
                    "Ladefehler", MessageStr, null);
                loadStats.MessagesQuote.AddError(myMessage);
            }

            // Single normal exit after the precondition check: callers judge success from the
            // errors and warnings in the statistics.
            return loadStats;
        }


        /// <summary>
        /// Handler for x31 file in a string (additional quantities).
        /// </summary>
        /// <remarks>
        /// You might want to save an assigned changed file before opening a new one.
        /// </remarks>
        /// <param name="fileContent">x31 XML.</param>
        /// <returns>An statistics object that contained the success status 
        /// and all important informations/error messages.</returns>
        public FenveLin.LoadStatistics.LoadStatistics OpenX31String(string fileContent)
        {
            // Follows OpenX31File step by step, with these differences: the input is XML text, the
            // parsed document is kept in the field _myGAEBx31, no file log entries are written,
            // and there is only one catch.
            FenveLin.LoadStatistics.LoadStatistics loadStats = new FenveLin.LoadStatistics.LoadStatistics();

            // Same precondition as the file variant: without an open bill nothing is parsed and
            // _myGAEBx31 is left unchanged.
            if (_myGAEB == null)
            {
                string MessageStr = "Fehler beim dazu Laden des Aufmaßes: Kein Leistungsverzeichnis offen";
                loadStats.AddFatalError("Ladefehler", null);
                loadStats.AddFatalError(MessageStr, null);
                FenveLin.LoadStatistics.tMessage myMessage;
                myMessage = new FenveLin.LoadStatistics.tMessage("E1166", "GAEB_XML_Handler", "GAEB_XML_Handler",
                    "OpenX31String()", "Error",
                    "Ladefehler", MessageStr, null);
                loadStats.MessagesQuote.AddError(myMessage);

                return loadStats;
            }

            try
            {
                // Clearing the field first means that if Deserialize throws before assigning its
                // out argument, _myGAEBx31 does not keep the document from an earlier call.
                _myGAEBx31 = null;
                Exception err;

                // Deserialize parses fileContent and, like LoadFromFile, also receives loadStats.
                // Its result goes straight into the field, so it outlives this call.
                tgGAEBQD.Deserialize(fileContent, out _myGAEBx31, out err, loadStats);

                // As in the file variant, a reported error wins over a returned document and skips
                // the merge; _myGAEBx31 keeps whatever Deserialize assigned.
                if (err != null)
                {
                    string MessageStr = "Fehler beim dazu Laden des Aufmaßes.[nl]" +
                        GaebXmlData.StringHelper.Message(err, 3);
                    loadStats.AddFatalError("Ladefehler", null);
                    loadStats.AddFatalError(MessageStr, null);
                    FenveLin.LoadStatistics.tMessage myMessage;
                    myMessage = new FenveLin.LoadStatistics.tMessage("E1167", "GAEB_XML_Handler", "GAEB_XML_Handler",
                        "OpenX31File()", "Error",
                        "Ladefehler", MessageStr, null);
                    loadStats.MessagesQuote.AddError(myMessage);
                }
                else if (_myGAEBx31 != null)
                {
                    // There is no path, so CurrentAdditionalFile gets the marker "string" and both
                    // LastLoadedAdditionalFile and CurrentAdditionalFileInfo are cleared.
                    CurrentAdditionalFile = "string";
                    LastLoadedAdditionalFile = null;
                    CurrentAdditionalFileInfo = null;
                    this.DataContext.Edited = false;

                    // Same count and structure comparison as in OpenX31File, applied to the field;
                    // the warning chain below differs from the file variant only in its message
                    // codes.
                    DoubleInt OZ_cnt = _myGAEBx31.BuildOZ();
                    tgGAEB.SameStructureReturn sameStructure = _myGAEB.SameStructure(_myGAEBx31);
                    if (sameStructure == tgGAEB.SameStructureReturn.different)
                    {
                        string warningStr = "Die Strukturinformationen von Auftrag (x86) und Aufmaß (x31)" +
                            " stimmen nicht überein.[nl]Bitte überprüfen Sie aufmerksam das Ergebnis des Importes.";
                        loadStats.AddWarning(warningStr);
                        FenveLin.LoadStatistics.tMessage myMessage;
                        myMessage = new FenveLin.LoadStatistics.tMessage("W2151",
                            "GAEB_XML_Handler", "GAEB_XML_Handler",
                            "OpenX31File()", "Warning",
                            "OZ Masken Problem", warningStr, null);
                        loadStats.MessagesQuote.AddWarning(myMessage);
                    }
                    else if (sameStructure == tgGAEB.SameStructureReturn.unknown)
                    {
                        string warningStr = "Die Strukturinformationen von Auftrag (x86) und Aufmaß (x31)" +
                            " sind nicht vergleichbar.[nl]Bitte überprüfen Sie aufmerksam das Ergebnis des Importes.";
                        loadStats.AddWarning(warningStr);
                        FenveLin.LoadStatistics.tMessage myMessage;
                        myMessage = new FenveLin.LoadStatistics.tMessage("W2152",
                            "GAEB_XML_Handler", "GAEB_XML_Handler",
                            "OpenX31File()", "Warning",
                            "OZ Masken Problem", warningStr, null);
                        loadStats.MessagesQuote.AddWarning(myMessage);
                    }
                    else if (sameStructure == tgGAEB.SameStructureReturn.sameExeptLot)
                    {
                        string warningStr = "Die Aufmaßdatei enthält kein Loskennzeichen." +
                            "[nl]Es wurde dennoch versucht, die Daten zuzuordnen.";
                        loadStats.AddWarning(warningStr);
                        FenveLin.LoadStatistics.tMessage myMessage;
                        myMessage = new FenveLin.LoadStatistics.tMessage("W2153",
                            "GAEB_XML_Handler", "GAEB_XML_Handler",
                            "OpenX31File()", "Warning",
                            "OZ Masken Problem", warningStr, null);
                        loadStats.MessagesQuote.AddWarning(myMessage);
                    }
                    else if (sameStructure == tgGAEB.SameStructureReturn.sameExeptIndexLhs)
                    {
                        string warningStr = "Die Aufmaßdatei enthält im Gegensatz zum Leistungsverzeichnis Indizes." +
                            "[nl]Es wurde dennoch versucht, die Daten zuzuordnen.";
                        loadStats.AddWarning(warningStr);
                        FenveLin.LoadStatistics.tMessage myMessage;
                        myMessage = new FenveLin.LoadStatistics.tMessage("W2154",
                            "GAEB_XML_Handler", "GAEB_XML_Handler",
                            "OpenX31File()", "Warning",
                            "OZ Masken Problem", warningStr, null);
                        loadStats.MessagesQuote.AddWarning(myMessage);
                    }
                    else if (sameStructure == tgGAEB.SameStructureReturn.sameExeptIndexRhs)
                    {
                        string warningStr = "Die Aufmaßdatei enthält im Gegensatz zum Leistungsverzeichnis keine Indizes." +
                            "[nl]Es wurde dennoch versucht, die Daten zuzuordnen.";
                        loadStats.AddWarning(warningStr);
                        FenveLin.LoadStatistics.tMessage myMessage;
                        myMessage = new FenveLin.LoadStatistics.tMessage("W2154",
                            "GAEB_XML_Handler", "GAEB_XML_Handler",
                            "OpenX31File()", "Warning",
                            "OZ Masken Problem", warningStr, null);
                        loadStats.MessagesQuote.AddWarning(myMessage);
                    }

                    // Merge again reports into a separate InfoClass, whose statistics are copied
                    // into loadStats right after, before the position checks read them.
                    InfoClass myInfo = new InfoClass(new FenveLin.LoadStatistics.LoadStatistics(), null,
                        _myGAEB.MainFileType, InfoClass.FileLoadedType.x84, InfoClass.GAEBType.none);
                    _myGAEB.Merge(_myGAEBx31, myInfo);
                    loadStats.AddAllStats(myInfo.LoadStats);

                    // Same suppression logic as the file variant: a warning about zero positions
                    // or one position read blocks the matching warning about positions taken over.
                    bool addedEmptyWarning = false, addedLittleWarning = false;

                    if (OZ_cnt == null || OZ_cnt.Left == 0)
                    {
                        string warningStr = "Es wurden keine Positionsdaten gefunden!";
                        loadStats.AddWarning(warningStr);
                        FenveLin.LoadStatistics.tMessage myMessage;
                        myMessage = new FenveLin.LoadStatistics.tMessage("W2155",
                            "GAEB_XML_Handler", "GAEB_XML_Handler",
                            "OpenX31File()", "Warning",
                            "Keine Positionen", warningStr, null);
                        loadStats.MessagesQuote.AddWarning(myMessage);
                        addedEmptyWarning = true;
                    }
                    else if (OZ_cnt.Left == 1)
                    {
                        string warningStr = "Es wurden nur eine einzige Position gefunden!";
                        loadStats.AddWarning(warningStr);
                        FenveLin.LoadStatistics.tMessage myMessage;
                        myMessage = new FenveLin.LoadStatistics.tMessage("W2156",
                            "GAEB_XML_Handler", "GAEB_XML_Handler",
                            "OpenX31File()", "Warning",
                            "Wenig Positionen", warningStr, null);
                        loadStats.MessagesQuote.AddWarning(myMessage);
                        addedLittleWarning = true;
                    }
                    else
                    {
                        // in Info aufnehmen, dass viele Positionen gefunden sind
                        loadStats.AddInfo("Eingelesene Daten", String.Format(
                            "Es wurden Daten zu {0} Positionen eingelesen.",
                            OZ_cnt));
                    }

                    // Positions_loaded here includes the merge statistics just added. For example,
                    // 3 positions read but 0 taken over skips the first two branches above and
                    // adds W2157 here.
                    if (loadStats.Positions_loaded == 0)
                    {
                        if (!addedEmptyWarning)
                        {
                            string warningStr = "Es wurden keine Positionsdaten übernommen!";
                            loadStats.AddWarning(warningStr);
                            FenveLin.LoadStatistics.tMessage myMessage;
                            myMessage = new FenveLin.LoadStatistics.tMessage("W2157",
                                "GAEB_XML_Handler", "GAEB_XML_Handler",
                                "OpenX31File()", "Warning",
                                "Keine Positionen", warningStr, null);
                            loadStats.MessagesQuote.AddWarning(myMessage);
                        }
                    }
                    else if (loadStats.Positions_loaded == 1)
                    {
                        if (!addedLittleWarning)
                        {
                            string warningStr = "Es wurden nur Daten einer einzigen Position übernommen!";
                            loadStats.AddWarning(warningStr);
                            FenveLin.LoadStatistics.tMessage myMessage;
                            myMessage = new FenveLin.LoadStatistics.tMessage("W2158",
                                "GAEB_XML_Handler", "GAEB_XML_Handler",
                                "OpenX31File()", "Warning",
                                "Wenig Positionen", warningStr, null);
                            loadStats.MessagesQuote.AddWarning(myMessage);
                        }
                    }
                    else
                    {
                        // in Info aufnehmen, dass viele Positionen gefunden sind
                        loadStats.AddInfo("Zugeordnete Daten", String.Format(
                            "Es wurden Daten in {0} Positionen übernommen.",
                            loadStats.Positions_loaded));
                    }

                    // Global state switches only on this path; the error branches of this method
                    // do not touch ParserGlobals.
                    ParserGlobals.Instance.CurrentState = State.EditingQuantities;
                    ParserGlobals.Instance.MainFileType = _myGAEB.MainFileType;
                    // The same "string" marker used for CurrentAdditionalFile is passed where the
                    // file variant passes the path.
                    UpdateDataContext(loadStats, "string", _myGAEB.MainFileType,
                        InfoClass.FileLoadedType.x31, _myGAEB.GaebFormatType, null);
                }
                else
                {
                    // No error and no document came back: reported as E1168, and _myGAEBx31 stays
                    // null from the reset above.
                    string MessageStr = "Fehler beim dazu Laden des Aufmaßes.[nl]" +
                        "Keine GAEB Daten gelesen.";
                    loadStats.AddFatalError("Ladefehler", null);
                    loadStats.AddFatalError(MessageStr, null);
                    FenveLin.LoadStatistics.tMessage myMessage;
                    myMessage = new FenveLin.LoadStatistics.tMessage("E1168", "GAEB_XML_Handler", "GAEB_XML_Handler",
                        "OpenX31File()", "Error",
                        "Ladefehler", MessageStr, null);
                    loadStats.MessagesQuote.AddError(myMessage);
                }

            }
            catch (Exception e)
            {
                // Only one catch here: every exception, from Deserialize through
                // UpdateDataContext, becomes E1169 with the exception text after the [nl] marker.
                string MessageStr = "Fehler beim dazu Laden des Aufmaßes.[nl]" +
                    GaebXmlData.StringHelper.Message(e, 3);
                loadStats.AddFatalError("Ladefehler", null);
                loadStats.AddFatalError(MessageStr, null);
                FenveLin.LoadStatistics.tMessage myMessage;
                myMessage = new FenveLin.LoadStatistics.tMessage("E1169", "GAEB_XML_Handler", "GAEB_XML_Handler",
                    "OpenX31File()", "Error",
                    "Ladefehler", MessageStr, null);
                loadStats.MessagesQuote.AddError(myMessage);
            }

            // Returned on every path after the precondition check, whether or not the merge ran.
            return loadStats;
        }
    }
}
