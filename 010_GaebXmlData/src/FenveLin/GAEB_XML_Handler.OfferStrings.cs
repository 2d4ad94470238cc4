/*
 * Merges a bidder's offer, given as one whole string, into the bill of quantities already held in
 * _myGAEB. The offer is either fixed-format D84 text, read through DA90ImportData, or X84 XML,
 * read through tgGAEB deserialization and Merge. Both loaders build a fresh LoadStatistics, record
 * every problem in it and in its MessagesQuote list, and return it instead of throwing. On success
 * they switch the shared ParserGlobals state to price editing, call UpdateDataContext and adjust
 * CurrentAdditionalFile, SaveAsNeeded and DataContext.Edited. CountItemsFromString pre-counts item
 * elements in raw XML for the X84 plausibility checks, and the GetLicenseFromVendorBlock overloads
 * read a license key from a vendor-namespaced element.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace FenveLin
{
    public partial class GAEB_XML_Handler : INotifyPropertyChanged
    {
        #region OpenD84String

        /// <summary>
        /// Loads a D84 offer string and applies it to the open bill, reporting problems in the
        /// returned statistics instead of throwing. When the result holds fatal errors, the editing
        /// state was not switched. extensionWithDot doubles as a name: a non-blank value without a
        /// leading dot, such as "bid.D84", is kept as CurrentAdditionalFile, while ".D84", null or
        /// blank falls back to "string.D84".
        /// </summary>
        private LoadStatistics.LoadStatistics OpenD84String(string fileContent, string extensionWithDot)
        {
            LoadStatistics.LoadStatistics loadStatistics = new LoadStatistics.LoadStatistics();

            // True only for a non-blank value that does not start with "."; for example
            // "offer.d84" gives true, while ".d84" or "" gives false. The flag is only consulted
            // when the bill is GAEB90.
            bool tookAsAdditionalFile = !String.IsNullOrWhiteSpace(extensionWithDot) && !(extensionWithDot.StartsWith("."));

            // Without an open bill there is nothing to attach offer prices to, so the method stops
            // with fatal error E1016 before reading any content.
            if (null == this._myGAEB)
            {
                loadStatistics.AddFatalError("Ladefehler"); // Title
                String msg = "Fehler beim dazu Laden des Angebotes: Kein Leistungsverzeichnis offen";
                loadStatistics.AddFatalError(msg);
                LoadStatistics.tMessage msgMsg = new LoadStatistics.tMessage(
                    "E1016", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenD84String()",
                        "Error", "Ladefehler", msg);
                loadStatistics.MessagesQuote.AddError(msgMsg);
                return loadStatistics; // no award data in GAEB
            }
            try
            {
                ParserGlobals.Instance.FileLog.LogInfo("OpenD84String ", "Start");
                // The importer parses the D84 text into its own structures and OZ mask; nothing
                // touches _myGAEB until ApplyDA90Import below.
                FenveLin.Import.DA90ImportData da90ImportData = new FenveLin.Import.DA90ImportData();

                using (StringReader fileStream = new StringReader(fileContent))
                {
                    // A false return means the text could not be read as D84; the else branch then
                    // adds fatal error E1017 and changes no state.
                    if (da90ImportData.ReadD84FromStream(fileStream, loadStatistics))
                        {

                            // The count needs a second StringReader because ReadD84FromStream has
                            // already consumed the first one. CountLinesStream receives the record
                            // marker "23". Its result becomes the PositionsInFile counter and the
                            // figure later compared with the bill's position count.
                            int personOutputContentLinesCount = 0;
                            using (StringReader fileStreamCount = new StringReader(fileContent))
                            {
                                personOutputContentLinesCount = Import.DA90ImportData.CountLinesStream(fileStreamCount, "23");
                            }

                            loadStatistics.Statistics.SetCounterQuote(LoadStatistics.CounterTypeEnum.PositionsInFile, personOutputContentLinesCount);

                            // The offer's OZ mask comes from the parsed D84 data, the request's
                            // from the BoQ breakdown of the open bill. Only the result "different"
                            // produces W2181; every other comparison result passes without a
                            // message. A null anywhere in the Award.BoQ.BoQInfo chain raises an
                            // exception that the catch below turns into fatal error E1018.
                            Import.OzMask lbOzMask = da90ImportData.OzMask;
                            // As for the file, a structure difference does not stop the import; it
                            // is reported as a warning.
                            Import.OzMask awardOzMask = Import.OzMask.FromGaebXMLBoQBkdn(this._myGAEB.Award.BoQ.BoQInfo.BoQBkdn);
                            if (Import.OzMask.SameStructure(awardOzMask, lbOzMask) == GaebXmlData.tgGAEB.SameStructureReturn.different) // Struktur vergleichen
                            {
                                String msg = "Die OZ-Struktur des Angebots passt nicht zum Leistungsverzeichnis.[nl]OZ Struktur Anfrage: " + awardOzMask.AsStringWithDotsAndLot
                                    + "[nl]OZ Struktur Angebot: " + lbOzMask.AsStringWithDotsAndLot + "[nl]Es wurde dennoch versucht, Angebotsdaten zuzuordnen.";
                                loadStatistics.AddWarning(msg);
                                loadStatistics.MessagesQuote.AddWarning(new LoadStatistics.tMessage(
                                    "W2181", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenD84String()", "Warning", "Struktur abweichend", msg));
                            }

                            // ApplyDA90Import writes the imported data into the bill and reports
                            // into the same loadStatistics. A fatal error it records skips the
                            // state change and the count check that follow.
                            _myGAEB.ApplyDA90Import(da90ImportData, loadStatistics);

                            // Only a load without fatal errors switches the global state and
                            // updates the data context; warnings and plain errors do not block it.
                            if (!loadStatistics.HasFatalErrors())
                            {
                                ParserGlobals.Instance.CurrentState = State.EditingPrices;
                                ParserGlobals.Instance.MainFileType = this._myGAEB.MainFileType;

                                this.UpdateDataContext(
                                    loadStatistics,
                                    "string",
                                    this._myGAEB.MainFileType,
                                    InfoClass.FileLoadedType.d84,
                                    this._myGAEB.GaebFormatType);

                                // A count mismatch is recorded as non-fatal error E1214 after the
                                // state switch, so the offer stays applied. For example, 118
                                // counted lines against 120 request positions yields "(118)" and
                                // "(120)" in the message.
                                if (personOutputContentLinesCount != this._myGAEB.MyInternalInfo.PositionCount)
                                {
                                    String msg = String.Format(
                                        CultureInfo.CurrentCulture,
                                        "Die Anzahl an Positionen des Angebots ({0}) entspricht nicht der Anzahl der Anfrage ({1}). Bitte prüfen Sie, ob das Angebot wirklich zur Anfrage passt.",
                                        personOutputContentLinesCount,
                                        this._myGAEB.MyInternalInfo.PositionCount);
                                    loadStatistics.AddError(msg);
                                    LoadStatistics.tMessage msgMsgError = new LoadStatistics.tMessage(
                                        "E1214", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX84File()",
                                        "Error", "Anzahl Positionen des Angebots entspricht nicht der Anzahl der Anfrage.", msg);
                                    loadStatistics.MessagesQuote.AddError(msgMsgError);
                                }

                                // For a GAEB90 bill, the loaded D84 is remembered as the current
                                // additional file, and the bill is marked unedited with no Save As
                                // required. For any other format, the imported prices count as an
                                // unsaved edit of the bill.
                                if (this.MyGAEB.GaebFormatType == InfoClass.GAEBType.GAEB90)
                                {
                                    this.DataContext.Edited = false;
                                    this.CurrentAdditionalFile = (tookAsAdditionalFile) ? extensionWithDot : "string.D84";
                                    this.CurrentAdditionalFileInfo = null;
                                    this.SaveAsNeeded = false;
                                }
                                else
                                {
                                    this.DataContext.Edited = true;
                                }

                            }
                        }
                        else
                        {
                            // Reached when ReadD84FromStream returns false. Nothing was applied to
                            // _myGAEB and the global state is left unchanged.
                            loadStatistics.AddFatalErrorOnTop("Ladefehler");
                            String msg = "Schwerer Fehler beim dazu Laden des Angebotes.";
                            loadStatistics.AddFatalErrorOnTop(msg);
                            LoadStatistics.tMessage msgMsgError = new LoadStatistics.tMessage(
                                "E1017", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenD84String()",
                                "Error", "Ladefehler", msg);
                            loadStatistics.MessagesQuote.AddErrorOnTop(msgMsgError);
                        }
                    }
            }
            catch (Exception ex)
            {
                // Any exception from reading, comparing or applying becomes fatal error E1018,
                // carrying the message text built by StringHelper.Message. The method still
                // returns normally with the statistics.
                loadStatistics.AddFatalErrorOnTop("Ladefehler");
                String msg = String.Format("Schwerer Fehler beim dazu Laden des Angebotes: {0}",
                    GaebXmlData.StringHelper.Message(ex, 3));
                loadStatistics.AddFatalErrorOnTop(msg);
                LoadStatistics.tMessage msgMsgError = new LoadStatistics.tMessage(
                    "E1018", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenD84String()",
                        "Error", "Ladefehler", msg);
                loadStatistics.MessagesQuote.AddErrorOnTop(msgMsgError);
            }
            return loadStatistics;

        }
        #endregion OpenD84String

        #region OpenX84String

        /// <summary>
        /// Loads an X84 offer string, checks it against the open bill and merges it unless the OZ
        /// structures differ. It returns statistics in every case. A structure mismatch is a fatal
        /// error that leaves the bill unmerged and skips the state change, while milder mismatches
        /// only warn. extensionWithDot is handled as in the D84 loader, with "string.X84" as the
        /// fallback name.
        /// </summary>
        private LoadStatistics.LoadStatistics OpenX84String(string fileContent, string extensionWithDot)
        {
            LoadStatistics.LoadStatistics loadStatistics = new LoadStatistics.LoadStatistics();

            bool tookAsAdditionalFile = !String.IsNullOrWhiteSpace(extensionWithDot) && !(extensionWithDot.StartsWith("."));

            // Same guard as in the D84 path, reported here as E1019.
            if (null == this._myGAEB)
            {
                loadStatistics.AddFatalError("Ladefehler");  // Title
                String msg = "Fehler beim dazu Laden des Angebotes: Kein Leistungsverzeichnis offen";
                loadStatistics.AddFatalError(msg);
                LoadStatistics.tMessage msgMsg = new LoadStatistics.tMessage(
                    "E1019", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX84String()",
                        "Error", "Ladefehler", msg);
                loadStatistics.MessagesQuote.AddError(msgMsg);
                return loadStatistics; // no award data in GAEB
            }

            try
            {

                ParserGlobals.Instance.FileLog.LogInfo("Open x84 string", "string");

                // Counts Item and MarkupItem elements in the raw XML before deserialization, as an
                // independent check of what BuildOZ finds later. Passing true routes any "&nbsp;"
                // finding to the quote messages. A failed count returns -1, which differs from any
                // non-negative newPositions and so triggers E1203.
                int itemsNumber = this.CountItemsFromString(fileContent, loadStatistics, true);

                // read completely
                GaebXmlData.tgGAEB geb84;
                Exception exc;
                // Deserialize reports failure through exc instead of throwing. So exc is checked
                // first and a null geb84 second, and each case ends the load with its own fatal
                // error.
                GaebXmlData.tgGAEB.Deserialize(fileContent, out geb84, out exc, loadStatistics); // hier kann (noch) ein Fehler abgefangen werden
                if (null != exc) // first step deserialize
                {
                    ParserGlobals.Instance.FileLog.LogException(Tools.LogLevel.Error, "Open x84 string", exc);
                    loadStatistics.AddFatalError("Ladefehler");
                    String errTxt = "Fehler beim dazu Laden des Angebotes als string" + GaebXmlData.StringHelper.Message(exc, 3);
                    loadStatistics.AddFatalError(errTxt);
                    LoadStatistics.tMessage msgErr = new LoadStatistics.tMessage(
                        "E1020", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX84String()",
                            "Error", "Ladefehler", errTxt);
                    loadStatistics.MessagesQuote.AddError(msgErr);
                    return loadStatistics;
                }

                if (null == geb84)
                {
                    loadStatistics.AddFatalError("Ladefehler");
                    String msg = "Fehler beim dazu Laden des Angebotes.[nl]Keine GAEB Daten gelesen.";
                    loadStatistics.AddFatalError(msg);
                    LoadStatistics.tMessage msgMsg = new LoadStatistics.tMessage(
                        "E1023", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX84String()",
                            "Error", "Ladefehler", msg);
                    loadStatistics.MessagesQuote.AddError(msgMsg);
                    return loadStatistics;
                }

                // An offer file flagged as DA83 is refused with E1022 before any handler state is
                // touched.
                if (geb84.IsDA83() == true)
                {
                    loadStatistics.AddFatalError("Ladefehler");
                    String msg = "Fehler beim dazu Laden des Angebotes.[nl]Die Datei ist als DA 83 gekennzeichnet.";
                    loadStatistics.AddFatalError(msg);
                    LoadStatistics.tMessage msgMsg = new LoadStatistics.tMessage(
                        "E1022", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX84String()",
                            "Error", "Ladefehler", msg);
                    loadStatistics.MessagesQuote.AddError(msgMsg);
                    return loadStatistics;
                }

                // These properties are set before the structure check. The "different" branch
                // below clears CurrentAdditionalFile again, so a rejected offer does not stay
                // registered.
                this.CurrentAdditionalFile = (tookAsAdditionalFile) ? extensionWithDot : "string.X84";
                this.SaveDA84FileAsCompound = false;

                // Whether the deserialized offer carries a GAEBBackup decides SaveAsNeeded: if one
                // is present, no Save As is demanded; if none is present, it is.
                if (geb84.GAEBBackup != null)
                {
                    this.SaveAsNeeded = false;
                }
                else
                {
                    this.SaveAsNeeded = true;
                }

                ParserGlobals.Instance.FileLog.LogInfo("Open x84 string success!", "string");
                // BuildOZ has to run before SameStructure, since the comparison relies on the
                // position hierarchy it builds. Its return value is the number of positions found.
                int newPositions = geb84.BuildOZ(loadStatistics); // second step, builds position-hirarchie need for check structure
                loadStatistics.Statistics.SetCounterQuote(LoadStatistics.CounterTypeEnum.PositionsTotal, newPositions);

                loadStatistics.Statistics.SetCounterQuote(LoadStatistics.CounterTypeEnum.PositionsInFile, itemsNumber);

                int positionsAward = _myGAEB.MyInternalInfo.PositionCount;

                // Two independent count checks follow, and neither is fatal: positions counted in
                // the file against positions built (E1203), and positions built against the
                // request (E1214). For example, 120 items in the file, 118 built and 120 request
                // positions raise both errors.
                if (newPositions != itemsNumber)
                {
                    String msg = String.Format("Die Anzahl eingelesener Positionen ({0}) stimmt nicht mit der vorgelesenen Anzahl ({1}) überein.[nl]Bitte überprüfen Sie das Ergebnis des Importes.", newPositions, itemsNumber);
                    loadStatistics.AddError(msg);
                    LoadStatistics.tMessage msgMsg = new LoadStatistics.tMessage(
                        "E1203",
                        "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX84File()", "Error", "Einlesen unvollständig", msg);
                    loadStatistics.MessagesQuote.AddError(msgMsg);
                }

                if (newPositions != positionsAward)
                {
                    String msg = String.Format(
                        CultureInfo.CurrentCulture,
                        "Die Anzahl an Positionen des Angebots ({0}) entspricht nicht der Anzahl der Anfrage ({1}). Bitte prüfen Sie, ob das Angebot wirklich zur Anfrage passt.",
                        newPositions,
                        positionsAward);
                    loadStatistics.AddError(msg);
                    LoadStatistics.tMessage msgMsg = new LoadStatistics.tMessage(
                        "E1214",
                        "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX84File()", "Error",
                        "Anzahl Positionen des Angebots entspricht nicht der Anzahl der Anfrage.",
                        msg);
                    loadStatistics.MessagesQuote.AddError(msgMsg);
                }

                GaebXmlData.tgGAEB.SameStructureReturn ret = this._myGAEB.SameStructure(geb84);

                // FILETYPE_UNKNOWN stays in place when the structures match or when the open
                // bill's BoQ chain has a null link. Both style strings are read from the open
                // bill's BoQInfo, not from geb84.
                string ownOzStyle = FILETYPE_UNKNOWN;
                string cmpOzStyle = FILETYPE_UNKNOWN;
                if (ret != GaebXmlData.tgGAEB.SameStructureReturn.same)
                {
                    if ((null != this._myGAEB.Award) && (null != this._myGAEB.Award.BoQ) && (null != this._myGAEB.Award.BoQ.BoQInfo)
                        && null != this._myGAEB.Award.BoQ.BoQInfo.BoQBkdn
                        )
                    {
                        ownOzStyle = this._myGAEB.Award.BoQ.BoQInfo.OwnGaeb90StyleOz;
                        cmpOzStyle = this._myGAEB.Award.BoQ.BoQInfo.CmpGaeb90StyleOz;
                    }
                }

                // A differing OZ structure is fatal. The offer's GAEB version and program data are
                // still stored on the open bill, CurrentAdditionalFile is cleared, and
                // extensionWithDot is kept only as LastLoadedAdditionalFile. Merge,
                // UpdateDataContext and the state change are all skipped.
                if (ret == GaebXmlData.tgGAEB.SameStructureReturn.different)
                {
                    String instText = "Die OZ-Struktur des Angebots passt nicht zum Leistungsverzeichnis.[nl]OZ Struktur Anfrage (DA83): " + ownOzStyle + "[nl]OZ Struktur Angebot (DA84): " + cmpOzStyle;
                    loadStatistics.AddFatalError("Ladefehler");
                    loadStatistics.AddFatalError(instText);
                    LoadStatistics.tMessage msgMsg = new LoadStatistics.tMessage(
                        " E1021",
                        "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX84String()", "Warning", "Fehler Struktur", instText);
                    loadStatistics.MessagesQuote.AddError(msgMsg);

                    if ((null != geb84.GAEBInfo) && (null != this._myGAEB.GAEBInfo))
                    {
                        this.MyGAEB.GAEBInfo.VersionAdditionalFile = geb84.GAEBInfo.Version;
                        this.MyGAEB.GAEBInfo.ProgSystemAdditionalFile = geb84.GAEBInfo.ProgSystem;
                        this.MyGAEB.GAEBInfo.ProgNameAdditionalFile = geb84.GAEBInfo.ProgName;
                    }
                    this.CurrentAdditionalFile = null;
                    this.LastLoadedAdditionalFile = extensionWithDot;

                    this.CurrentAdditionalFileInfo = null;
                }
                else
                {
                    // Every result other than "different" falls through to the merge. The unknown,
                    // missing-lot-marker and index cases only add warnings that ask the user to
                    // check the assignment.
                    if (ret == GaebXmlData.tgGAEB.SameStructureReturn.unknown)
                    {
                        loadStatistics.AddWarning("Fehler Struktur");
                        String instText = "Die Strukturinformationen von Ausschreibung (x83) und Angebot (x84) sind nicht vergleichbar.[nl]Bitte überprüfen Sie aufmerksam das Ergebnis des Importes.";
                        loadStatistics.AddWarning(instText);
                        LoadStatistics.tMessage msgMsg = new LoadStatistics.tMessage(
                            "W2001",
                            "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX84String()", "Warning", "Fehler Struktur", instText);
                        loadStatistics.MessagesQuote.AddWarning(msgMsg);
                    }
                    else if (ret == GaebXmlData.tgGAEB.SameStructureReturn.sameExeptLot)
                    {
                        loadStatistics.AddWarning("Fehler Struktur Loskennzeichen");
                        String instText =
                            "Die Angebotsdatei enthält kein Loskennzeichen.[nl]Es wurde dennoch versucht, die Preise zuzuordnen.[nl]Die Strukturen lauten: " + ownOzStyle + " und " + cmpOzStyle;
                        loadStatistics.AddWarning(instText);
                        LoadStatistics.tMessage msgMsg = new LoadStatistics.tMessage(
                            "W2002",
                            "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX84String()", "Warning", "Fehler Struktur", instText);
                        loadStatistics.MessagesQuote.AddWarning(msgMsg);
                    }
                    else if (ret == GaebXmlData.tgGAEB.SameStructureReturn.sameExeptIndexLhs)
                    {
                        loadStatistics.AddWarning("Fehler Struktur Indizes");
                        String instText =
                            "Das Angebot enthält im Gegensatz zum Leistungsverzeichnis Indizes.[nl]Es wurde dennoch versucht, die Daten zuzuordnen.[nl]Die Strukturen lauten: " + ownOzStyle + " und " + cmpOzStyle;
                        loadStatistics.AddWarning(instText);
                        LoadStatistics.tMessage msgMsg = new LoadStatistics.tMessage(
                            "W2003",
                            "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX84String()", "Warning", "Fehler Struktur", instText);
                        loadStatistics.MessagesQuote.AddWarning(msgMsg);
                    }
                    else if (ret == GaebXmlData.tgGAEB.SameStructureReturn.sameExeptIndexRhs)
                    {
                        // Both index cases share code W2003; only the text tells which side has
                        // the indices.
                        loadStatistics.AddWarning("Fehler Struktur Indizes");
                        String instText =
                            "Das Angebot enthält im Gegensatz zum Leistungsverzeichnis keine Indizes.[nl]Es wurde dennoch versucht, die Daten zuzuordnen.[nl]Die Strukturen lauten: " + ownOzStyle + " und " + cmpOzStyle;
                        loadStatistics.AddWarning(instText);
                        LoadStatistics.tMessage msgMsg = new LoadStatistics.tMessage(
                            "W2003",
                            "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX84String()", "Warning", "Fehler Struktur", instText);
                        loadStatistics.MessagesQuote.AddWarning(msgMsg);
                    }
                    else if (ret == GaebXmlData.tgGAEB.SameStructureReturn.sameExeptLotLevel)
                    {
                        String instText =
                            "Die Angebotsdatei enthält keine Losebene.[nl]Es wurde dennoch versucht, die Preise zuzuordnen.[nl]Die Strukturen lauten: " + ownOzStyle + " und " + cmpOzStyle;
                        loadStatistics.AddWarning(instText);
                        LoadStatistics.tMessage msgMsg = new LoadStatistics.tMessage(
                            "W2193",
                            "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX84File()", "Warning", "OZ Strukturproblem", instText);
                        loadStatistics.MessagesQuote.AddWarning(msgMsg);
                        // When the offer lacks the lot level, one is inserted using the OZ of the
                        // bill's first lot, and BuildOZ is rerun so the OZ keys line up for Merge.
                        // The rerun's count is discarded, so newPositions still holds the earlier
                        // figure used in the messages below.
                        geb84.AddLotLevel(this._myGAEB.GetOzOfFirstLot());
                        geb84.BuildOZ(loadStatistics);
                    }

                    // Only a bid that is merged marks the bill unedited; a rejected one leaves
                    // unsaved edits flagged.
                    DataContext.Edited = false;

                    // Merge reports into a separate InfoClass with its own LoadStatistics. Its
                    // contents are then folded into the returned statistics by AddAllStats.
                    InfoClass fileinfo = new InfoClass(new LoadStatistics.LoadStatistics(),
                        null, _myGAEB.MainFileType, InfoClass.FileLoadedType.x84, InfoClass.GAEBType.none);

                    this._myGAEB.Merge(geb84, fileinfo);

                    loadStatistics.AddAllStats(fileinfo.LoadStats);

                    // These flags keep the "taken over" warnings from repeating the "found"
                    // warnings. With 0 positions found, W2004 is issued and W2006 is suppressed;
                    // with 5 found but 0 taken over, only W2006 appears.
                    bool noPositionsWarned = false;
                    bool onePositionWarned = false;

                    if (newPositions == 0)
                    {
                        String instText = "Es wurden keine Positionsdaten gefunden!";
                        loadStatistics.AddWarning(instText);
                        LoadStatistics.tMessage msgMsg = new LoadStatistics.tMessage(
                            "W2004",
                            "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX84String()", "Warning", "Keine Positionen", instText);
                        loadStatistics.MessagesQuote.AddWarning(msgMsg);
                        noPositionsWarned = true;
                    }
                    else if (newPositions == 1)
                    {
                        String instText = "Es wurde nur eine einzige Position gefunden!";
                        loadStatistics.AddWarning(instText);
                        LoadStatistics.tMessage msgMsg = new LoadStatistics.tMessage(
                            "W2005",
                            "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX84String()", "Warning", "Eine Position", instText);
                        loadStatistics.MessagesQuote.AddWarning(msgMsg);
                        onePositionWarned = true;
                    }
                    else
                    {
                        loadStatistics.AddInfo("Eingelesene Daten", String.Format("Es wurden Daten zu {0} Positionen eingelesen.", newPositions));
                    }

                    // Positions_loaded is read after AddAllStats, so it reflects what the merge
                    // reported rather than what the file contained.
                    if (loadStatistics.Positions_loaded == 0)
                    {
                        if (!noPositionsWarned)
                        {
                            String instText = "Es wurden keine Positionsdaten übernommen!";
                            loadStatistics.AddWarning(instText);
                            LoadStatistics.tMessage msgMsg = new LoadStatistics.tMessage(
                                "W2006",
                                "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX84String()", "Warning", "Keine Positionen", instText);
                            loadStatistics.MessagesQuote.AddWarning(msgMsg);
                        }
                    }
                    else if (loadStatistics.Positions_loaded == 1)
                    {
                        if (!onePositionWarned)
                        {
                            String instText = "Es wurden nur Daten einer einzigen Position übernommen!";
                            loadStatistics.AddWarning(instText);
                            LoadStatistics.tMessage msgMsg = new LoadStatistics.tMessage(
                                "W2007",
                                "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX84String()", "Warning", "Eine Position", instText);
                            loadStatistics.MessagesQuote.AddWarning(msgMsg);
                        }
                    }
                    else
                    {
                        loadStatistics.AddInfo("Zugeordnete Daten", String.Format("Es wurden Daten in {0} Positionen übernommen.", loadStatistics.Positions_loaded));
                    }

                    // Reached only after a merge. The global state moves to price editing, and
                    // UpdateDataContext publishes the statistics as an x84 load.
                    ParserGlobals.Instance.CurrentState = State.EditingPrices;
                    ParserGlobals.Instance.MainFileType = this._myGAEB.MainFileType;

                    this.UpdateDataContext(
                        loadStatistics,
                        "string",
                        this._myGAEB.MainFileType,
                        InfoClass.FileLoadedType.x84,
                        this._myGAEB.GaebFormatType);

                }
            }
            catch (Exception ex)
            {
                // An exception anywhere after the guard, Merge included, becomes fatal error
                // E1165. The statistics collected up to that point are still returned.
                ParserGlobals.Instance.FileLog.LogException(Tools.LogLevel.Error, "Open x84 file", ex);
                loadStatistics.AddFatalError("Ladefehler");
                String msg = "Fehler beim dazu Laden des Angebotes.[nl]" + GaebXmlData.StringHelper.Message(ex, 3);
                loadStatistics.AddFatalError(msg);
                LoadStatistics.tMessage msgMsg = new LoadStatistics.tMessage(
                    "E1165", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenX84String()", "Error", "Exception", msg);
                loadStatistics.MessagesQuote.AddError(msgMsg);
            }
            return loadStatistics;
        }

        #endregion OpenX84String



        #region CountItems

        /// <summary>
        /// Counts the number of Items (x83 or x84) in an XML File
        /// </summary>
        [SuppressMessage("Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "catch on purpose")]
        public int CountItemsFromFile(string filePath, LoadStatistics.LoadStatistics loadStatistics, bool readAdditionalFile)
        {
            // -1 is the failure value, returned when reading or counting fails. It means the count
            // is unknown, not that there are zero items.
            int retCount = -1;
            try
            {
                string fileContent = null;
                // The whole file is read into memory as text before counting; File.OpenText
                // decodes as UTF-8 unless a byte order mark says otherwise.
                using (System.IO.StreamReader strem = System.IO.File.OpenText(filePath))
                {
                    fileContent = strem.ReadToEnd();
                }

                // CountItemsFromString catches its own exceptions, so the catch here mainly sees
                // failures to open or read the file, such as a missing path.
                retCount = this.CountItemsFromString(fileContent, loadStatistics, readAdditionalFile);
            }
            catch (Exception ex)
            {
                // A null loadStatistics is accepted here, and the failure then only shows as the
                // -1 result. The warning always goes to MessagesAward, whatever readAdditionalFile
                // says.
                if (loadStatistics != null)
                {
                    String instText = String.Format("Fehler beim Vorlesen der Positionsanzahl\"[nl]{0}", GaebXmlData.StringHelper.Message(ex, 3));
                    loadStatistics.AddWarning(instText);
                    LoadStatistics.tMessage msgMsg = new LoadStatistics.tMessage(
                        "W2234",
                        "GAEB_XML_Handler", "GAEB_XML_Handler", "CountItems()", "Warning", "Ladefehler", instText);
                    loadStatistics.MessagesAward.AddWarning(msgMsg);
                }
            }

            return retCount;
        }

        /// <summary>
        /// Counts the number of Items (x83 or x84) in an XML string
        /// </summary>
        [SuppressMessage("Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "catch on purpose")]
        public int CountItemsFromString(string inputString, LoadStatistics.LoadStatistics loadStatistics, bool readAdditionalFile)
        {
            // -1 again marks a failure, for example a null input or XML that XElement.Parse
            // rejects.
            int retCount = -1;
            try
            {

                int sb4Length = inputString.Length;

                // The "&nbsp;" entity is replaced before parsing because XElement.Parse rejects an
                // undeclared HTML entity. The replacement is six characters down to one, so a
                // shorter string afterwards means at least one occurrence was found.
                inputString = inputString.Replace("&nbsp;", " ");

                // The length drop is the only signal that a replacement happened. For example, one
                // "&nbsp;" in a 1000-character string leaves 995 characters.
                if (inputString.Length < sb4Length)
                {
                    String file = readAdditionalFile ? "Angebotsdatei" : "Angebotsaufforderung";
                    String instText = String.Format("Die {0} enthält ungültige Formatierungszeichen \"&nbsp;\". Dies kann in der Weiterverarbeitung in manchen Programmen zu Problemen führen", file);
                    loadStatistics.AddWarning("Ungültiges Formatierungszeichen");
                    loadStatistics.AddWarning(instText);
                    LoadStatistics.tMessage msgMsg = new LoadStatistics.tMessage(
                        "E1215", "tgGAEB", "tgGAEB", "Deserialize", "Error", "Ungültiges Formatierungszeichen", instText);
                    // The "&nbsp;" finding is filed under quote messages for an offer and under
                    // award messages for a request. The parse-failure warning below, by contrast,
                    // always goes to MessagesAward.
                    if (readAdditionalFile)
                    {
                        loadStatistics.MessagesQuote.AddError(msgMsg);
                    }
                    else
                    {
                        loadStatistics.MessagesAward.AddError(msgMsg);
                    }
                }

                // Counts every descendant of the root whose local name is Item or MarkupItem, in
                // any namespace except one whose URI contains the vendor marker string. The root
                // element itself is never counted. For example, a document with three Item and one
                // MarkupItem elements in the GAEB namespace, plus one Item in the vendor
                // namespace, yields 4.
                retCount = XElement.Parse(inputString).Descendants()
                    .Where(
                    e => (string.IsNullOrEmpty(e.Name.NamespaceName) || !e.Name.NamespaceName.Contains("wingaeb")) &&
                        (
                            e.Name.LocalName == "Item"
                            || e.Name.LocalName == "MarkupItem"
                        )
                    ).Count();
            }
            catch (Exception ex)
            {
                // A null loadStatistics is accepted; the failure then only shows as the -1 result.
                if (loadStatistics != null)
                {
                    String instText = String.Format("Fehler beim Vorlesen der Positionsanzahl\"[nl]{0}", GaebXmlData.StringHelper.Message(ex, 3));
                    loadStatistics.AddWarning(instText);
                    LoadStatistics.tMessage msgMsg = new LoadStatistics.tMessage(
                        "W2234",
                        "GAEB_XML_Handler", "GAEB_XML_Handler", "CountItems()", "Warning", "Ladefehler", instText);
                    loadStatistics.MessagesAward.AddWarning(msgMsg);
                }
            }

            return retCount;
        }
        #endregion CountItems

        /// <summary>
        /// Returns the text of the first LicenseKey element in the vendor namespace of the XML
        /// file. It returns null when there is no such element or the file cannot be loaded or
        /// parsed; all exceptions are swallowed without a message.
        /// </summary>
        [SuppressMessage("Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "catch on purpose")]
        public string GetLicenseFromVendorBlock(string filePath)
        {
            string licenseKey = null;
            try
            {
                // Descendants is evaluated lazily, so Count and First each walk the loaded tree.
                // Value concatenates all text contained in the element.
                var vendorBlock = XElement.Load(filePath).Descendants()
                    .Where(e => !string.IsNullOrEmpty(e.Name.NamespaceName) && e.Name.NamespaceName.Contains("wingaeb") && e.Name.LocalName == "LicenseKey");
                if (vendorBlock.Count() != 0)
                {
                    licenseKey = vendorBlock.First().Value;
                }
            }
            catch (Exception)
            {
            }

            return licenseKey;
        }

        /// <summary>
        /// Performs the same lookup on a stream, reading from the stream's current position. The
        /// stream is not disposed here, so the caller keeps ownership of it.
        /// </summary>
        [SuppressMessage("Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "catch on purpose")]
        public string GetLicenseFromVendorBlock(Stream x83Stream)
        {
            string licenseKey = null;
            try
            {
                var vendorBlock = XElement.Load(x83Stream).Descendants()
                    .Where(e => !string.IsNullOrEmpty(e.Name.NamespaceName) && e.Name.NamespaceName.Contains("wingaeb") && e.Name.LocalName == "LicenseKey");
                if (vendorBlock.Count() != 0)
                {
                    licenseKey = vendorBlock.First().Value;
                }
            }
            catch (Exception)
            {
            }

            return licenseKey;
        }

    }
}
