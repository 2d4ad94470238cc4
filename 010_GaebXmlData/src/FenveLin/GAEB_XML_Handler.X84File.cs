/*
 * Loads a GAEB XML offer (x84) and merges it into the request already held in _myGAEB, reporting
 * every outcome through a LoadStatistics object instead of throwing. It first requires an open
 * request and counts the positions in the file in a separate pass. It then loads the file with
 * tgGAEB.LoadFromFile and rejects load errors, empty results and files marked as DA83. For an
 * accepted file it sets the additional-file fields, compares position counts and OZ structures,
 * and works out a licence level; a No licence or a different structure clears those fields and
 * stops before merging. Otherwise it merges, reports counts, switches the global state to editing
 * prices and, when the fixed x84 name argument is set, saves at once.
 */
using System;

namespace FenveLin
{
public partial class GAEB_XML_Handler
{
/// <summary>
/// Lädt das angegebene GAEB XML Angebot.
/// </summary>
/// <param name="filePath"></param>
/// <returns>Der Ladeauslauf zum Anzeigen der Ergebnisse.</returns>
public FenveLin.LoadStatistics.LoadStatistics OpenX84File(string filePath)
{
// The result collects fatal errors, errors, warnings, info lines and the quote messages; every
// path, including the caught exceptions, returns it rather than throwing.
FenveLin.LoadStatistics.LoadStatistics result = new FenveLin.LoadStatistics.LoadStatistics();
// Without an open request there is nothing to merge into, so the method returns before touching
// the file; the short "Ladefehler" entry comes first and the longer text follows as a second fatal
// error, a pattern repeated in the other failure branches.
if (_myGAEB == null)
{
result.AddFatalError("Ladefehler");
string txt0 = "Fehler beim dazu Laden des Angebotes: Kein Leistungsverzeichnis offen";
var m0 = new FenveLin.LoadStatistics.tMessage("E1024", "GAEB_XML_Handler", nameof(GAEB_XML_Handler), "OpenX84File()",
"Error", "Ladefehler", txt0);
result.AddFatalError(txt0);
result.MessagesQuote.AddError(m0);
return result;
}

try
{
// zählen wie viele Positionen in Datei sind,
// dann weiss man, ob später alle Positionen eingelesen werden
ParserGlobals.Instance.FileLog.LogInfo("Open x84 file", filePath);
// The pre-count is compared later with the number of positions BuildOZ actually numbers, so a
// shortfall can be reported as incomplete reading.
int anzahlPositionenInFile = CountItemsFromFile(filePath, result, true);
GaebXmlData.tgGAEB gaeb;
Exception ex;
// LoadFromFile reports failure through ex rather than by throwing; gaeb can also come back null
// without an exception, which the last else branch handles.
GaebXmlData.tgGAEB.LoadFromFile(filePath, out gaeb, out ex, result);
if (ex != null)
{
ParserGlobals.Instance.FileLog.LogException(Tools.LogLevel.Error, "Open x84 file", ex);
result.AddFatalError("Ladefehler");
string txt1 = "Fehler beim dazu Laden des Angebotes \"" + filePath + "\"" + ParserGlobals.CRLF
+ GaebXmlData.StringHelper.Message(ex, 3);
result.AddFatalError(txt1);
var m0 = new FenveLin.LoadStatistics.tMessage("E1025", "GAEB_XML_Handler", nameof(GAEB_XML_Handler), "OpenX84File()",
"Error", "Exception",
txt1);
result.MessagesQuote.AddError(m0);
System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
// Only the file name, not the full path, is stored as the quote file name.
result.GaebData.FileInformationQuote.FileName = (fi == null) ? filePath : fi.Name;
}
else if (gaeb != null)
{
// IsDA83 returns a nullable bool and null counts as not DA83, so only an explicit true sends the
// file to the DA83 rejection branch.
if ((gaeb.IsDA83() ?? false) == false)
{
// These fields are set before any check; the No licence and different-structure branches reset all
// three path fields to null, so only a merged offer keeps them.
CurrentAdditionalFile = filePath;
LastLoadedAdditionalFile = filePath;
CurrentAdditionalFileInfo = new System.IO.FileInfo(filePath);
AdditionalFileContainsMelreLinTag = gaeb.ContainsWinGaebTag();

// vorbelegen mit eingeschlossen
SaveDA84FileAsCompound = true;
// When the loaded data carries a backup, no Save As is demanded; otherwise SaveAsNeeded makes the
// user choose a target.
if (gaeb.GAEBBackup != null)
{
SaveAsNeeded = false;
}
else
{
SaveAsNeeded = true;
}

ParserGlobals.Instance.FileLog.LogInfo("Open x84 file success!", filePath);
// setze OZs aller eingelesden Datenelementze von Angebot passend zur gelesenen Struktur,
// sowohl x84 als auch aus A-Teil übernommene Werte des x83 und Vorgabeangebot!
int anzahlPositionenInFileTatsächlichGelesen = gaeb.BuildOZ(result);
result.Statistics.SetCounterQuote(LoadStatistics.CounterTypeEnum.PositionsTotal, anzahlPositionenInFileTatsächlichGelesen);
result.Statistics.SetCounterQuote(LoadStatistics.CounterTypeEnum.PositionsInFile, anzahlPositionenInFile);
if (anzahlPositionenInFileTatsächlichGelesen != anzahlPositionenInFile)
{
// das ist für die beiden Strukturen völlig unerheblich aber für den Benutzer ggf. wichtig
string txt0 = string.Format(global::System.Globalization.CultureInfo.CurrentCulture,
"Die Anzahl eingelesener Positionen (" + "{0}" + ") stimmt nicht mit der vorgelesenen Anzahl (" + "{1}" + ") überein." + ParserGlobals.CRLF + "Bitte überprüfen Sie das Ergebnis des Importes.",
anzahlPositionenInFileTatsächlichGelesen,
anzahlPositionenInFile);
result.AddError(txt0);
// E1203 das ist für den Benutzer wichtig !!! Sollte der auch sehen
var m0 = new FenveLin.LoadStatistics.tMessage("E1203", "GAEB_XML_Handler", nameof(GAEB_XML_Handler), "OpenX84File()",
"Error", "Einlesen unvollständig", txt0);
result.MessagesQuote.AddError(m0);
}
// Compares with the request's position count; for example 118 offer positions against 120 request
// positions gives E1214. Neither count check stops the load, they only add errors.
if (anzahlPositionenInFileTatsächlichGelesen != this._myGAEB.MyInternalInfo.PositionCount)
{
string txt0 = string.Format(global::System.Globalization.CultureInfo.CurrentCulture,
"Die Anzahl an Positionen des Angebots (" + "{0}"
+ ") entspricht nicht der Anzahl der Anfrage (" + "{1}"
+ "). Bitte prüfen Sie, ob das Angebot wirklich" + " zur Anfrage passt.",
anzahlPositionenInFileTatsächlichGelesen,
this._myGAEB.MyInternalInfo.PositionCount);
result.AddError(txt0);
var m0 = new FenveLin.LoadStatistics.tMessage("E1214", "GAEB_XML_Handler", nameof(GAEB_XML_Handler), "OpenX84File()",
"Error", "Anzahl Positionen des Angebots entspricht nicht der Anzahl der Anfrage.", txt0);
result.MessagesQuote.AddError(m0);
}
// The comparison result drives the branches below: different rejects the offer, while unknown and
// the sameExept values only warn and go on to merge.
GaebXmlData.tgGAEB.SameStructureReturn ok = this._myGAEB.SameStructure(gaeb);
string ozType0 = FILETYPE_UNKNOWN;
string ozType1 = FILETYPE_UNKNOWN;
// The OZ structure strings are read only when the structure is comparable and the request's path
// down to BoQBkdn exists; otherwise both stay FILETYPE_UNKNOWN in the messages.
if ((ok != GaebXmlData.tgGAEB.SameStructureReturn.unknown) &&
(this._myGAEB.Award != null) && (this._myGAEB.Award.BoQ != null) &&
(this._myGAEB.Award.BoQ != null) && (this._myGAEB.Award.BoQ.BoQInfo != null) &&
(this._myGAEB.Award.BoQ.BoQInfo.BoQBkdn != null))
{
ozType0 = this._myGAEB.Award.BoQ.BoQInfo.OwnGaeb90StyleOz;
ozType1 = this._myGAEB.Award.BoQ.BoQInfo.CmpGaeb90StyleOz;
}

// The start value is always overwritten by one of the branches below.
THaveX84License haveLicense = THaveX84License.No;
// The licence level applies only to offers made by other programs. It is Yes when the file carries
// the MelreLin tag or when third-party DA84 files are allowed. Otherwise a portal or basis licence
// gives read-only access, and anything else gives No.
if (AdditionalFileContainsMelreLinTag == false && ParserGlobals.Instance.GlobalCopyProtection.ThirdPartyDA84 == false)
{
if (ParserGlobals.Instance.GlobalCopyProtection.IsPortalLicense)
{
haveLicense = THaveX84License.ReadOnlyPortal;
}
else if (ParserGlobals.Instance.GlobalCopyProtection.IsBietertoolBasisLicense)
{
haveLicense = THaveX84License.ReadOnlyBasis;
}
else
{
haveLicense = THaveX84License.No;
}
}
else
{
haveLicense = THaveX84License.Yes;
}

// With no licence the offer is not merged; only its version, program system and program name are
// copied into the request's info for the summary, and the additional-file fields are cleared.
if (haveLicense == THaveX84License.No)
{
string txt0 = "Fehler beim Öffnen der Datei" + ParserGlobals.CRLF
+ "\"" + filePath + "\"" + ParserGlobals.CRLF
+ "Sie benötigen eine melrelinxml Bietertool Plus oder" + " Pro Lizenz, um Angebote dazuzuladen, " + ParserGlobals.CRLF
+ "die mit anderen Programmen erstellt wurden."
+ ParserGlobals.CRLF + "Für weitere Informationen besuchen Sie unsere Website unter:";
string url = @"https://vendor.example/produkt/bietertool/";
result.AddFatalError("Plus-Lizenz erforderlich");
result.AddFatalError(txt0);
result.AddFatalError(url);
var m0 = new FenveLin.LoadStatistics.tMessage("E1026", "GAEB_XML_Handler", nameof(GAEB_XML_Handler), "OpenX84File()",
"Error",
"Ladefehler", txt0 + ParserGlobals.CRLF + url);

result.MessagesQuote.AddError(m0);
// Requests the small dialog variant for showing this result.
result.DialogWanted = LoadStatistics.LoadStatistics.DialogWantedEnum.Small;

if ((gaeb.GAEBInfo != null) && (_myGAEB.GAEBInfo != null))
{
// save versions for summary
_myGAEB.GAEBInfo.VersionAdditionalFile = gaeb.GAEBInfo.Version;
_myGAEB.GAEBInfo.ProgSystemAdditionalFile = gaeb.GAEBInfo.ProgSystem;
_myGAEB.GAEBInfo.ProgNameAdditionalFile = gaeb.GAEBInfo.ProgName;
}
CurrentAdditionalFile = null;
LastLoadedAdditionalFile = null;
CurrentAdditionalFileInfo = null;
}
else
{
// Read-only licences do not stop the load: the message is listed, the global state is set to
// ReadOnlyFileOpen, and the code goes on to the structure check and the merge.
if (haveLicense == THaveX84License.ReadOnlyPortal || haveLicense == THaveX84License.ReadOnlyBasis)
{
// The wording differs only by licence level, portal versus basis.
string note1 = haveLicense == THaveX84License.ReadOnlyPortal ? "einer eingeschränkten Lizenz" : "einem Bietertool Basis";
string txt0 = @"Sie können das Angebot """ + System.IO.Path.GetFileName(filePath) + @""" nur anzeigen, aber nicht ändern." + ParserGlobals.CRLF;
txt0 += @"Mit " + note1 + @" können x84 Angebote, die nicht mit melrelinxml erstellt wurden, nur angezeigt aber nicht bearbeitet werden. ";
txt0 += @"Mit einer melrelinxml Bietertool Plus oder Pro Lizenz können mit anderen Programmen erstellte x84 Angebote auch nachbearbeitet und gespeichert werden. " + ParserGlobals.CRLF;
txt0 += @"Für weitere Informationen besuchen Sie unsere Website unter:";
string url = @"https://vendor.example/produkt/bietertool/";
string urlRef = haveLicense == THaveX84License.ReadOnlyPortal ? "https://vendor.example/produkt/bietertool/?ref=open_x84_portal" : "https://vendor.example/produkt/bietertool/?ref=open_x84_without_plus";
result.AddFatalError(txt0);
// The second argument passes a variant of the address that differs by licence level.
result.AddFatalError(url, urlRef);
var m0 = new FenveLin.LoadStatistics.tMessage("E1026", "GAEB_XML_Handler", nameof(GAEB_XML_Handler), "OpenX84File()",
"Error",
"Ladefehler", txt0 + ParserGlobals.CRLF + url);

result.MessagesQuote.AddError(m0);
result.DialogWanted = LoadStatistics.LoadStatistics.DialogWantedEnum.Smaller;
ParserGlobals.Instance.CurrentState = State.ReadOnlyFileOpen;
}

// A different OZ structure is handled like the No licence case: no merge, versions kept for the
// summary, additional-file fields cleared. The message is typed Warning but is added as an error
// and as fatal errors.
if (ok == GaebXmlData.tgGAEB.SameStructureReturn.different)
{
string txt0 = "Die OZ-Struktur des Angebots passt nicht zum Leistungsverzeichnis." + ParserGlobals.CRLF +
"OZ Struktur Anfrage (DA83): " + ozType0 + ParserGlobals.CRLF +
"OZ Struktur Angebot (DA84): " + ozType1;
result.AddFatalError("Ladefehler");
result.AddFatalError(txt0);
var m0 = new FenveLin.LoadStatistics.tMessage("E1021", "GAEB_XML_Handler", nameof(GAEB_XML_Handler), "OpenX84File()",
"Warning",
"Struktur abweichend",
txt0);
result.MessagesQuote.AddError(m0);

// Dialog Zusammenfassung:
if ((gaeb.GAEBInfo != null) && (_myGAEB.GAEBInfo != null))
{
// save versions for summary
_myGAEB.GAEBInfo.VersionAdditionalFile = gaeb.GAEBInfo.Version;
_myGAEB.GAEBInfo.ProgSystemAdditionalFile = gaeb.GAEBInfo.ProgSystem;
_myGAEB.GAEBInfo.ProgNameAdditionalFile = gaeb.GAEBInfo.ProgName;
}
CurrentAdditionalFile = null;
LastLoadedAdditionalFile = null;
CurrentAdditionalFileInfo = null;
}
else
{
// Unknown means the structures could not be compared; the merge still runs, so the user is asked
// to check the import.
if (ok == GaebXmlData.tgGAEB.SameStructureReturn.unknown)
{
string txt0 = "Die Strukturinformationen von Ausschreibung (x83) und Angebot (x84) sind nicht vergleichbar." + ParserGlobals.CRLF +
"Bitte überprüfen Sie aufmerksam das Ergebnis des Importes.";
result.AddWarning(txt0);
var m0 = new FenveLin.LoadStatistics.tMessage("W2008", "GAEB_XML_Handler", nameof(GAEB_XML_Handler), "OpenX84File()",
"Warning", "OZ Strukturproblem", txt0);
result.MessagesQuote.AddWarning(m0);
}
else if (ok == GaebXmlData.tgGAEB.SameStructureReturn.sameExeptLot)
{
string fileType = "Anfragedatei";
// The text names the file that lacks the lot marker: if the request's OZ structure string starts
// with "L", the request has lots and the offer is the file without them.
if (ozType0.StartsWith("L")) { fileType = "Angebotsdatei"; }
string txt0 = "Die " + fileType + " enthält kein Loskennzeichen." + ParserGlobals.CRLF +
"Es wurde dennoch versucht, die Preise zuzuordnen." + ParserGlobals.CRLF +
"OZ Struktur Anfrage: " + ozType0 +
", OZ Struktur Angebot: " + ozType1;
result.AddWarning(txt0);
var m0 = new FenveLin.LoadStatistics.tMessage("W2009", "GAEB_XML_Handler", nameof(GAEB_XML_Handler), "OpenX84File()",
"Warning", "OZ Strukturproblem", txt0);
result.MessagesQuote.AddWarning(m0);
}
else if (ok == GaebXmlData.tgGAEB.SameStructureReturn.sameExeptIndexLhs)
{
string txt0 = "Das Angebot enthält im Gegensatz zur Ausschreibung" + " " + "Indizes." + ParserGlobals.CRLF +
"Es wurde dennoch versucht, die Daten zuzuordnen." + ParserGlobals.CRLF +
"Die Strukturen lauten: " + ozType0 + " und " + ozType1;
result.AddWarning(txt0);
var m0 = new FenveLin.LoadStatistics.tMessage("W2010", "GAEB_XML_Handler", nameof(GAEB_XML_Handler), "OpenX84File()",
"Warning", "OZ Strukturproblem", txt0);
result.MessagesQuote.AddWarning(m0);
}
else if (ok == GaebXmlData.tgGAEB.SameStructureReturn.sameExeptIndexRhs)
{
// kein Index und nicht unbedingt in der Lotebene
string txt0 = "Das Angebot enthält im Gegensatz zur Ausschreibung" + " " + "keine Indizes." + ParserGlobals.CRLF +
"Es wurde dennoch versucht, die Daten zuzuordnen." + ParserGlobals.CRLF +
"Die Strukturen lauten: " + ozType0 + " und " + ozType1;
result.AddWarning(txt0);
var m0 = new FenveLin.LoadStatistics.tMessage("W2010", "GAEB_XML_Handler", nameof(GAEB_XML_Handler), "OpenX84File()",
"Warning", "OZ Strukturproblem", txt0);
result.MessagesQuote.AddWarning(m0);
}
else if (ok == GaebXmlData.tgGAEB.SameStructureReturn.sameExeptLotLevel)
{
string txt0 = "Die Angebotsdatei enthält keine Losebene." + ParserGlobals.CRLF +
"Es wurde dennoch versucht, die Preise zuzuordnen." + ParserGlobals.CRLF +
"Die Strukturen lauten: " + ozType0 + " und " + ozType1;
result.AddWarning(txt0);
var m0 = new FenveLin.LoadStatistics.tMessage("W2194", "GAEB_XML_Handler", nameof(GAEB_XML_Handler), "OpenX84File()",
"Warning", "OZ Strukturproblem", txt0);
result.MessagesQuote.AddWarning(m0);

gaeb.AddLotLevel(_myGAEB.GetOzOfFirstLot());
gaeb.BuildOZ(result);
}
// The whole content is newly merged, so it is not marked as edited; a rejected offer leaves unsaved
// edits flagged.
DataContext.Edited = false; // gesamte Datei neu
// A fresh LoadStatistics inside InfoClass collects the merge statistics, which AddAllStats then
// adds to the result.
InfoClass oz = new InfoClass(new LoadStatistics.LoadStatistics(), null, _myGAEB.MainFileType, InfoClass.FileLoadedType.x84, InfoClass.GAEBType.none);
_myGAEB.Merge(gaeb, oz);
result.AddAllStats(oz.LoadStats);

// The two flags keep the assigned-positions messages below from repeating a warning already given
// for the read count: 0 read suppresses W2013, 1 read suppresses W2014.
bool warningEmptyX84 = false;
bool warningPositionCount = false;
// Hinweismeldungen aufgrund der Anzahl eingelesener Positionen
if (anzahlPositionenInFileTatsächlichGelesen == 0)
{
string txt0 = "Es wurden keine Positionsdaten gefunden!";
result.AddWarning(txt0);
var m0 = new FenveLin.LoadStatistics.tMessage("W2011", "GAEB_XML_Handler", nameof(GAEB_XML_Handler), "OpenX84File()",
"Warning", "Keine Positionen", txt0);
result.MessagesQuote.AddWarning(m0);
warningEmptyX84 = true;
}
else if (anzahlPositionenInFileTatsächlichGelesen == 1)
{
string txt0 = "Es wurde nur eine einzige Position gefunden!";
result.AddWarning(txt0);
var m0 = new FenveLin.LoadStatistics.tMessage("W2012", "GAEB_XML_Handler", nameof(GAEB_XML_Handler), "OpenX84File()",
"Warning", "Wenig Positionen", txt0);
result.MessagesQuote.AddWarning(m0);
warningPositionCount = true;
}
else
{
// Two or more positions read gives only an info line, not a warning.
result.AddInfo("Eingelesene Daten",
string.Format("Es wurden Daten zu " + "{0}" + " Positionen eingelesen.", anzahlPositionenInFileTatsächlichGelesen));
}
// Hinweismeldungen aufgrund der Anzahl zugeordneter Positionen
if (result.Positions_loaded == 0)
{
if (!warningEmptyX84)
{
string txt0 = "Es wurden keine Positionsdaten übernommen!";
result.AddWarning(txt0);
var m0 = new FenveLin.LoadStatistics.tMessage("W2013", "GAEB_XML_Handler", nameof(GAEB_XML_Handler), "OpenX84File()",
"Warning", "Keine Positionen", txt0);
result.MessagesQuote.AddWarning(m0);
}
}
else if (result.Positions_loaded == 1)
{
if (!warningPositionCount)
{
string txt0 = "Es wurden nur Daten einer einzigen Position übernommen!";
result.AddWarning(txt0);
var m0 = new FenveLin.LoadStatistics.tMessage("W2014", "GAEB_XML_Handler", nameof(GAEB_XML_Handler), "OpenX84File()",
"Warning", "Wenig Positionen", txt0);
result.MessagesQuote.AddWarning(m0);
}
}
else
{
result.AddInfo(
"Zugeordnete Daten",
string.Format("Es wurden Daten in " + "{0}" + " Positionen übernommen.",
result.Positions_loaded));
}
// State and main file type are set before UpdateDataContext so that it sees the merged request.
ParserGlobals.Instance.CurrentState = State.EditingPrices;
ParserGlobals.Instance.MainFileType = _myGAEB.MainFileType;
UpdateDataContext(result, filePath, _myGAEB.MainFileType, InfoClass.FileLoadedType.x84, _myGAEB.GaebFormatType);

// bei festem Namen für die x84 Datei sofort in die Zieldatei speichern
if (ParserGlobals.Instance.AppArgs.HasFlag(ApplicationArguments.FixedX84Name))
{
// With the FixedX84Name argument the merged data is saved straight to AdditionalFileToOpen; an
// empty target skips saving, and SaveAsNeeded is cleared because the target is already known.
string targetfile = ParserGlobals.Instance.AdditionalFileToOpen;
if (!string.IsNullOrEmpty(targetfile))
{
SaveAsNeeded = false;
// GAEB90 format data goes through SaveD84ToFile, every other format through SaveX84ToFile.
if (MyGAEB.GaebFormatType == InfoClass.GAEBType.GAEB90)
{
SaveD84ToFile(targetfile);
}
else
{
this.SaveX84ToFile(targetfile, false, false);
}
}
}
}
}
}
else
{
// The file was loaded but is explicitly marked as DA83, a request rather than an offer, so it is
// rejected with E1028.
string txt1 = "Fehler beim dazu Laden des Angebotes \"" + filePath + "\"" + ParserGlobals.CRLF
+ "Die Datei ist als DA 83 gekennzeichnet.";
result.AddFatalError("Ladefehler");
result.AddFatalError(txt1);
var m0 = new FenveLin.LoadStatistics.tMessage("E1028", "GAEB_XML_Handler", nameof(GAEB_XML_Handler), "OpenX84File()",
"Error", "Ladefehler",
txt1);
result.MessagesQuote.AddError(m0);
System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
result.GaebData.FileInformationQuote.FileName = (fi == null) ? filePath : fi.Name;
}
}
else
{
// No exception and no data: the file produced nothing to merge, reported as E1029.
string txt1 = "Fehler beim dazu Laden des Angebotes \"" + filePath + "\"" + ParserGlobals.CRLF
+ "Keine GAEB Daten gelesen.";
result.AddFatalError("Ladefehler");
result.AddFatalError(txt1);
var m0 = new FenveLin.LoadStatistics.tMessage("E1029", "GAEB_XML_Handler", nameof(GAEB_XML_Handler), "OpenX84File()",
"Error", "Ladefehler", txt1);
result.MessagesQuote.AddError(m0);
System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
result.GaebData.FileInformationQuote.FileName = (fi == null) ? filePath : fi.Name;
}
}
catch (UnauthorizedAccessException exceptotion)
{
// A missing access right gets its own code E1030; every other exception lands in the general
// handler below with E1031, using the same message formatting.
string txt1 = "Fehler beim dazu Laden des Angebotes \"" + filePath + "\"" + ParserGlobals.CRLF
+ GaebXmlData.StringHelper.Message(exceptotion, 3);
result.AddFatalError("Ladefehler");
result.AddFatalError(txt1);

var m0 = new FenveLin.LoadStatistics.tMessage("E1030", "GAEB_XML_Handler", nameof(GAEB_XML_Handler), "OpenX84File()",
"Error", "Ladefehler",
txt1);
result.MessagesQuote.AddError(m0);
System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
result.GaebData.FileInformationQuote.FileName = (fi == null) ? filePath : fi.Name;
}
catch (Exception exceptotion)
{
string txt1 = "Fehler beim dazu Laden des Angebotes \"" + filePath + "\"" + ParserGlobals.CRLF
+ GaebXmlData.StringHelper.Message(exceptotion, 3);
result.AddFatalError("Ladefehler");
result.AddFatalError(txt1);
var m0 = new FenveLin.LoadStatistics.tMessage("E1031", "GAEB_XML_Handler", nameof(GAEB_XML_Handler), "OpenX84File()",
"Error", "Ladefehler",
txt1);
result.MessagesQuote.AddError(m0);
System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
result.GaebData.FileInformationQuote.FileName = (fi == null) ? filePath : fi.Name;
}

// The result is returned on every path, whether merged, rejected or failed, and carries the
// messages for display.
return result;
}
}
}
