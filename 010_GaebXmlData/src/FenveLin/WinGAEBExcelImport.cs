/*
 * Reads a delimited text export of a bill of quantities into ExcelImportLine, Kopfdaten and
 * Bieterangabe objects. ReadFromFile passes the first line to AnalyzeHeaderLine, which picks the
 * separator and builds an ImportType flag set of the columns present. That separator and flag set
 * then drive every later FromString call on the data lines. Each data line is routed by its
 * two-letter prefix, and BA lines attach to the most recent import line. Problems go into a
 * LoadStatistics object, and each FromString returns false when a line has too few columns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ClosedXML.Excel;
using System.IO;
using System.Xml.Serialization;
using System.Security.Cryptography;
using FenveLin;
using FenveLin.LoadStatistics;

namespace FenveLin
{
    /// <summary>
    /// One parsed row of the export. Every value stays the raw string from the file, with no
    /// numeric conversion.
    /// </summary>
    public class ExcelImportLine
    {
        public string OZ { get; set; }
        /// <summary>
        /// Normalises a position number for comparison. It strips an "OZ " prefix, trims dots and
        /// spaces at both ends, deletes inner spaces and removes leading zeros from each
        /// dot-separated segment. Example: "OZ 01.002.0010." becomes "01.002.0010", then
        /// "1.002.0010", then "1.2.0010", and finally "1.2.10".
        /// </summary>
        public string CleanedOZ
        {
            get
            {
                string retVal = OZ; 
                if (OZ.StartsWith("OZ "))
                {
                    retVal = OZ.Substring(3);
                }
                if (retVal != null && retVal.Length > 0)
                {
                    // remove leading, trailing dots and spaces
                    retVal = retVal.TrimStart(new char[] {'.', ' '});
                    retVal = retVal.TrimEnd(new char[] { '.', ' ' });

                    // remove all spaces in the string
                    int pos = retVal.IndexOf(' ');
                    while (pos > -1)
                    {
                        retVal = retVal.Remove(pos, 1);
                        pos = retVal.IndexOf(' ');
                    }
                    // remove all leading zeroes after a dot
                    int searchPos = 0;
                    // searchPos starts at index 0 and then jumps to each dot in turn. The inner
                    // loop removes a zero found at index 0, or directly after the current dot,
                    // unless that zero is the last character or is followed by a dot. This keeps
                    // at least one digit per segment, so "1.0.5" and "1.0" stay unchanged.
                    while (searchPos > -1 && searchPos < retVal.Length)
                    {
                        int next0pos = retVal.IndexOf( '0', searchPos);
                        while (((searchPos > 0 && next0pos == searchPos+1) || (next0pos == 0 && searchPos == 0))&& next0pos < retVal.Length - 1 && retVal[next0pos + 1] != '.')
                        {
                            retVal = retVal.Remove(next0pos, 1);
                            next0pos = retVal.IndexOf('0', searchPos);
                        }
                        // When searchPos reaches the last character, or IndexOf finds no further
                        // dot and returns -1, the outer loop ends.
                        if (searchPos < retVal.Length - 1)
                        {
                            searchPos = retVal.IndexOf( '.', searchPos + 1);
                        }
                        else
                        {
                            searchPos = -1;
                        }
                    }
                }
                return retVal;
            }
        }
        public string GroupNo { get; set; }
        public string Descr { get; set; }
        public string Kurztext { get; set; }
        public string Text { get; set; }
        public string Quantity { get; set; }
        public string BillQty { get; set; }
        public string Unit { get; set; }
        public string UnitPrice { get; set; }
        public string PricePart1 { get; set; }
        public string PricePart2 { get; set; }
        public string PricePart3 { get; set; }
        public string PricePart4 { get; set; }
        public string PricePart5 { get; set; }
        public string PricePart6 { get; set; }
        public string Time { get; set; }
        public string SumPrice { get; set; }

        public string MlvNo { get; set; }
        public string DiscountPercent { get; set; }    
        public string DiscountAbsolute { get; set; }
        /// <summary>
        /// Filled by ReadFromFile from the BA lines that follow this row. It stays null until the
        /// first such line arrives.
        /// </summary>
        public List<Bieterangabe> ComplementLines { get; set; }

        /// <summary>
        /// Reads columns by position in a fixed order, regardless of the order of the header
        /// columns. The order is OZ, Typ, Zuordnungszahl, MlvNr, Kurztext, Menge, Abrechnungsmenge,
        /// Einheit, EP, EP parts 1 to 6, GP and Nachlass, and a column is consumed only if its flag
        /// is set. Example: with the flags OZ, Kurztext, Menge and Einheit, "OZ 1.1;Wand;10;m2"
        /// gives OZ "OZ 1.1", Text "Wand", Quantity "10" and Unit "m2".
        /// </summary>
        public bool FromString(ImportType toImport, char separator, string lineToAnalyze, LoadStatistics.LoadStatistics statistics)
        {
            bool retVal = true;
            string[] splittedLine = lineToAnalyze.Split( separator);
            int length = splittedLine.Length;
            int pos = 0;
            // The first column is always taken as OZ, whether or not the OZ flag is set. A line
            // with a single column is rejected before any field is filled.
            if( length < 2)
            {
                statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                retVal = false;
            }
            else
            {
                OZ = splittedLine[pos++];
            }
            // Each flagged column follows the same pattern: take the value and advance pos, or
            // warn and set retVal false. After the first shortfall, retVal is false and every
            // later block is skipped, so fields after it keep their previous values.
            if( retVal && (toImport & ImportType.Typ) == ImportType.Typ)
            {
                if (pos < length)
                {
                    Descr = splittedLine[pos++];
                }
                else
                {
                    statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                    retVal = false;
                }
            }
            if (retVal && (toImport & ImportType.Zuordnungszahl) == ImportType.Zuordnungszahl) 
            {
                if (pos < length)
                {
                    GroupNo = splittedLine[pos++];
                }
                else
                {
                    statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                    retVal = false;
                }
            }
            if (retVal && (toImport & ImportType.MlvNr) == ImportType.MlvNr)
            {
                if (pos < length)
                {
                    MlvNo = splittedLine[pos++];
                }
                else
                {
                    statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                    retVal = false;
                }
            }
            // The column flagged as Kurztext is stored in the Text property; the Kurztext property
            // is not filled here.
            if (retVal &&  (toImport & ImportType.Kurztext) == ImportType.Kurztext)
            {
                if (pos < length)
                {
                    Text = splittedLine[pos++];
                }
                else
                {
                    statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                    retVal = false;
                }
            }
            if (retVal &&  (toImport & ImportType.Menge) == ImportType.Menge)
            {
                if (pos < length)
                {
                    Quantity = splittedLine[pos++];
                }
                else
                {
                    statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                    retVal = false;
                }
            }
            if (retVal && (toImport & ImportType.Abrechnungsmenge) == ImportType.Abrechnungsmenge)
            {
                if (pos < length)
                {
                    Quantity = splittedLine[pos++];
                }
                else
                {
                    statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                    retVal = false;
                }
            }
            if (retVal &&  (toImport & ImportType.Einheit) == ImportType.Einheit)
            {
                if (pos < length)
                {
                    Unit = splittedLine[pos++];
                }
                else
                {
                    statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                    retVal = false;
                }
            }
            if (retVal &&  (toImport & ImportType.Einheitspreis) == ImportType.Einheitspreis)
            {
                if (pos < length)
                {
                    UnitPrice = splittedLine[pos++];
                }
                else
                {
                    statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                    retVal = false;
                }
            }
            if (retVal && (toImport & ImportType.EinheitspreisAnteil1) == ImportType.EinheitspreisAnteil1)
            {
                if (pos < length)
                {
                    PricePart1 = splittedLine[pos++];
                }
                else
                {
                    statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                    retVal = false;
                }
            }
            if (retVal && (toImport & ImportType.EinheitspreisAnteil2) == ImportType.EinheitspreisAnteil2)
            {
                if (pos < length)
                {
                    PricePart2 = splittedLine[pos++];
                }
                else
                {
                    statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                    retVal = false;
                }
            }
            if (retVal && (toImport & ImportType.EinheitspreisAnteil3) == ImportType.EinheitspreisAnteil3)
            {
                if (pos < length)
                {
                    PricePart3 = splittedLine[pos++];
                }
                else
                {
                    statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                    retVal = false;
                }
            }
            if (retVal && (toImport & ImportType.EinheitspreisAnteil4) == ImportType.EinheitspreisAnteil4)
            {
                if (pos < length)
                {
                    PricePart4 = splittedLine[pos++];
                }
                else
                {
                    statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                    retVal = false;
                }
            }
            if (retVal && (toImport & ImportType.EinheitspreisAnteil5) == ImportType.EinheitspreisAnteil5)
            {
                if (pos < length)
                {
                    PricePart5 = splittedLine[pos++];
                }
                else
                {
                    statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                    retVal = false;
                }
            }
            if (retVal && (toImport & ImportType.EinheitspreisAnteil6) == ImportType.EinheitspreisAnteil6)
            {
                if (pos < length)
                {
                    PricePart6 = splittedLine[pos++];
                }
                else
                {
                    statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                    retVal = false;
                }
            }
            if (retVal && (toImport & ImportType.Gesamtpreis) == ImportType.Gesamtpreis)
            {
                if (pos < length)
                {
                    SumPrice = splittedLine[pos++];
                }
                else
                {
                    statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                    retVal = false;
                }
            } 
		    // The discount needs two remaining columns, percent and then absolute. With fewer,
		    // both are skipped, no warning is written and the line still counts as parsed.
		    if( retVal && (toImport & ImportType.Nachlass) == ImportType.Nachlass && (pos+1) < length)
            {
                DiscountPercent = splittedLine[pos++];
                DiscountAbsolute = splittedLine[pos++];
            }
            return retVal;
        }
        /// <summary>
        /// Returns null on success and a German error message otherwise. On success, separator and
        /// fields describe the columns. On an early failure, fields stays None and separator keeps
        /// its ';' preset.
        /// </summary>
        public static string AnalyzeHeaderLine(string headerLine, out char separator, out ImportType fields)
        {
            string returnValue = null;
            fields = ImportType.None;
            separator = ';';
            string identifier = "Hierarchie";
            if (!headerLine.StartsWith(identifier))
            {
                returnValue = "Die Datei enthält keine \"Hierarchie\" und kann daher nicht importiert werden.";
                return returnValue;
            }
            // es muss ein Trennzeichen verwendet werden
            string separatorString = headerLine.Substring(identifier.Length, 1);
            // The separator is the single character right after "Hierarchie"; for example,
            // "Hierarchie;Kurztext;Menge" gives ';'.
            separator = separatorString[0];
            switch( separator)
            {
                case '\t':
                case ':':
                case ';':
                    returnValue = null;
                    break;
                case ' ':
                default:
                    returnValue = string.Format("Die Datei enthält ein ungültiges Trennzeichen: \"{0}\" und kann daher nicht importiert werden.", separator);
                    break;
            }
            if(returnValue == null)
            {
                // Each header cell is classified by its first space-separated word, so "EP (EUR)"
                // counts as "EP". Several spellings map to the same flag, for example "Typ" and
                // "Beschreibung", or "Kurztext" and "Text".
                string[] parts = headerLine.Split(separator);
                int length = parts.Length;
                int epAnteilCounter = 1;
                for (int i=0; i < length; ++i)
                {
                    string head = parts[i]; 
                    switch( head.Split( ' ')[0])
                    {
                        // Empty cells, such as those left by a trailing separator, are ignored
                        // instead of being reported as invalid.
                        case "":
                            break;
                        case "Hierarchie":
                            fields |= ImportType.OZ;
                            break;
                        case "Typ":
                            fields |= ImportType.Typ;
                            break;
                        case "Beschreibung":
                            fields |= ImportType.Typ;
                            break;
                        case "Zuordnungszahl":
                            fields |= ImportType.Zuordnungszahl;
                            break;
                        case "Kurztext":
                            fields |= ImportType.Kurztext;
                            break;
                        case "Text":
                            fields |= ImportType.Kurztext;
                            break;
                        case "Menge":
                            fields |= ImportType.Menge;
                            break;
                        case "Abrechnungsmenge":
                            fields |= ImportType.Abrechnungsmenge;
                            break;
                        case "Einheit":
                            fields |= ImportType.Einheit;
                            break;
                        case "EP":
                            fields |= ImportType.Einheitspreis;
                            break;
                        // Numbered price parts are accepted with either listed spelling. EPANTEIL
                        // takes a trailing colon and EPANTEL has none.
                        case "EPANTEIL1:":
                        case "EPANTEL1":
                            fields |= ImportType.EinheitspreisAnteil1;
                            break;
                        case "EPANTEIL2:":
                        case "EPANTEL2":
                            fields |= ImportType.EinheitspreisAnteil2;
                            break;
                        case "EPANTEIL3:":
                        case "EPANTEL3":
                            fields |= ImportType.EinheitspreisAnteil3;
                            break;
                        case "EPANTEIL4:":
                        case "EPANTEL4":
                            fields |= ImportType.EinheitspreisAnteil4;
                            break;
                        case "EPANTEIL5:":
                        case "EPANTEL5":
                            fields |= ImportType.EinheitspreisAnteil5;
                            break;
                        case "EPANTEIL6:":
                        case "EPANTEL6":
                            fields |= ImportType.EinheitspreisAnteil6;
                            break;
                        case "EPANTEIL:":
                            {
                                // Unnumbered "EPANTEIL:" headings are numbered by how often they
                                // occur: the first sets part 1, the second part 2, and from the
                                // seventh on they are ignored. This counter is separate from the
                                // numbered headings, so "EPANTEIL1:" followed by "EPANTEIL:" sets
                                // part 1 twice.
                                switch( epAnteilCounter++)
                                {
                                    case 1:
                                        fields |= ImportType.EinheitspreisAnteil1;
                                        break;
                                    case 2:
                                        fields |= ImportType.EinheitspreisAnteil2;
                                        break;
                                    case 3:
                                        fields |= ImportType.EinheitspreisAnteil3;
                                        break;
                                    case 4:
                                        fields |= ImportType.EinheitspreisAnteil4;
                                        break;
                                    case 5:
                                        fields |= ImportType.EinheitspreisAnteil5;
                                        break;
                                    case 6:
                                        fields |= ImportType.EinheitspreisAnteil6;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            break;
                        case "GP":
                            fields |= ImportType.Gesamtpreis;
                            break;
                        case "MLV-Nr":
                            fields |= ImportType.MlvNr;
                            break;
                        case "Nachlass":
                        case "GB":
                        case "Nachlass(EUR)":
                        case "Nachlass gesamt":
                            fields |= ImportType.Nachlass;
                            break;
                        default:
                            // An unknown word records an error, but the loop keeps going and keeps
                            // adding flags. If several words are unknown, the message for the last
                            // one is returned.
                            returnValue = string.Format("Der Dateiheader enthält ein ungültiges Wort: \"{0}\" und kann daher nicht importiert werden.", head);
                            break;
                    }
                }
            }
            return returnValue;
        }
    }
    /// <summary>
    /// One KD header-data line. After the marker column, the next three columns are Path, Detail
    /// and Content, so a line needs at least four columns to succeed.
    /// </summary>
    public class Kopfdaten
    {
        public string Path { get; set; }
        public string Detail { get; set; }
        public string Content { get; set; }

        public bool FromString(char separator, string lineToAnalyze, LoadStatistics.LoadStatistics statistics )
        {
            bool retVal = true;
            string[] splittedLine = lineToAnalyze.Split( separator);
            int length = splittedLine.Length;
            int pos = 0;
            if( length < 2)
            {
                statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                retVal = false;
            }
            else
            {
                // Skips the first column, which holds the KD marker.
                ++pos;
            }
            if(retVal)
            {
                if (pos < length)
                {
                    Path = splittedLine[pos++];
                }
                else
                {
                    statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                    retVal = false;
                }
            }
            if (retVal)
            {
                if (pos < length)
                {
                    Detail = splittedLine[pos++];
                }
                else
                {
                    statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                    retVal = false;
                }
            }
            if (retVal)
            {
                if (pos < length)
                {
                    Content = splittedLine[pos++];
                }
                else
                {
                    statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                    retVal = false;
                }
            }
            return retVal;
        }
    }
    /// <summary>
    /// One bidder-entry (BA) line. It uses the same column layout as ExcelImportLine but keeps only
    /// one value.
    /// </summary>
    public class Bieterangabe
    {
        public string Identifier { get; set; }
        public string Content { get; set; }
        public bool Taken { get; set; }

        /// <summary>
        /// Walks past the marker column and then past the Typ, Zuordnungszahl, MlvNr and Kurztext
        /// columns that the flags include. It then takes the column at the Menge position as
        /// Content. Identifier and Taken are not set here.
        /// </summary>
        public bool FromString(ImportType toImport, char separator, string lineToAnalyze, LoadStatistics.LoadStatistics statistics)
        {
            bool retVal = true;
            string[] splittedLine = lineToAnalyze.Split(separator);
            int length = splittedLine.Length;
            int pos = 0;
            if (length < 2)
            {
                statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                retVal = false;
            }
            else
            {
                ++pos;
            }
            if (retVal && (toImport & ImportType.Typ) == ImportType.Typ)
            {
                if (pos < length)
                {
                    ++pos;
                }
                else
                {
                    statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                    retVal = false;
                }
            }
            if (retVal && (toImport & ImportType.Zuordnungszahl) == ImportType.Zuordnungszahl)
            {
                if (pos < length)
                {
                    ++pos;
                }
                else
                {
                    statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                    retVal = false;
                }
            }
            if (retVal && (toImport & ImportType.MlvNr) == ImportType.MlvNr)
            {
                if (pos < length)
                {
                    ++pos;
                }
                else
                {
                    statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                    retVal = false;
                }
            }
            if (retVal && (toImport & ImportType.Kurztext) == ImportType.Kurztext)
            {
                if (pos < length)
                {
                    ++pos;
                }
                else
                {
                    statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                    retVal = false;
                }
            }
            if (retVal && (toImport & ImportType.Menge) == ImportType.Menge)
            {
                if (pos < length)
                {
                    // pos is not advanced because this is the last column read. Without the Menge
                    // flag, the method returns true and leaves Content null.
                    Content = splittedLine[pos];
                }
                else
                {
                    statistics.AddWarning("ExcelImportLine.ExcelImportLine() Zeile enthält zu wenig Daten");
                    retVal = false;
                }
            }
            return retVal;
        }
    }
    /// <summary>
    /// Holds the result of one file import: the row list and the KD header-data list.
    /// </summary>
    public class ExcelImportData
    {
        public List<ExcelImportLine> ImportLines { get; set; }
        public List<Kopfdaten> HeaderLines { get; set; }

        public ExcelImportData()
        {
            ImportLines = new List<ExcelImportLine>();
            HeaderLines = new List<Kopfdaten>();
        }

        /// <summary>
        /// Returns true once at least one OZ line parses, or an HT or LV line is met. An LV line
        /// counts even if its own parse fails. Messages go into a fresh LoadStatistics that the
        /// caller receives even on failure.
        /// </summary>
        public bool ReadFromFile(string fileName, out LoadStatistics.LoadStatistics statistics)
        {
            bool retVal = false;
            statistics = new LoadStatistics.LoadStatistics();
            ImportType fields = ImportType.None;
            char separator = 'p';
            string currentOZ = null;

            // Only ImportLines is reset here, so HeaderLines keeps entries from earlier calls on
            // the same object.
            ImportLines.Clear();
            try
            {
                if (!File.Exists(fileName))
                {
                    // Writes a generic "Ladefehler" entry before the specific message, but only as
                    // the first fatal error. The same pattern is used for the header error and in
                    // the catch block.
                    if (!statistics.HasFatalErrors())
                    {
                        statistics.AddFatalError("Ladefehler", null);
                    }
                    statistics.AddFatalError(String.Format("Konnte Datei {0} nicht finden", fileName), null);
                    return false;
                }
                // Prefers code page 1252. If that encoding is unavailable, GetEncoding throws and
                // the file is read as ASCII.
                Encoding enc = Encoding.ASCII;
                try
                {
                    enc = Encoding.GetEncoding(1252);
                }
                catch
                {
                    enc = Encoding.ASCII;
                }
                using (StreamReader loefReader = new StreamReader(fileName, enc))
                {
                    // analyzedLines starts at 1 so that the header line is counted. textLines
                    // counts lines that failed to parse, and infoLines counts lines with no known
                    // prefix.
                    int analyzedLines = 1;
                    int infoLines = 0;
                    int textLines = 0;
                    string line = loefReader.ReadLine();
                    // The first line must be the header; its separator and flags apply to every
                    // later line.
                    string errorMsg = ExcelImportLine.AnalyzeHeaderLine(line, out separator, out fields);
                    if(errorMsg != null)
                    {
                        if (!statistics.HasFatalErrors())
                        {
                            statistics.AddFatalError("Ladefehler", null);
                        }
                        statistics.AddFatalError(errorMsg, null);
                        retVal = false;
                    }
                    else
                    {
                        ExcelImportLine currentImportLine = null;
                        while (errorMsg == null && (line = loefReader.ReadLine()) != null)
                        {
                            ++analyzedLines;
                            // An OZ line starts a new current row. Only rows that parse are added
                            // to ImportLines, and their cleaned number is remembered for later HT
                            // lines.
                            if( line.StartsWith("OZ"))
                            {
                                currentImportLine = null;
                                currentImportLine = new ExcelImportLine();
                                if( currentImportLine.FromString(fields, separator, line, statistics))
                                {
                                    ImportLines.Add(currentImportLine);
                                    currentOZ = currentImportLine.CleanedOZ;
                                    retVal = true;
                                }
                                else
                                {
                                    ++textLines;
                                }
                            }
                            else if (line.StartsWith("HT"))
                            {
                                // An HT line is not parsed. It adds a row marked "HT" whose Text
                                // carries the cleaned OZ of the last row that parsed successfully,
                                // or null if there is none yet.
                                currentImportLine = null;
                                currentImportLine = new ExcelImportLine();
                                currentImportLine.OZ = "HT";
                                currentImportLine.Text = currentOZ;
                                ImportLines.Add(currentImportLine);
                                retVal = true;
                            }
                            else if (line.StartsWith("KD"))
                            {
                                Kopfdaten header = new Kopfdaten();
                                if (header.FromString(separator, line, statistics))
                                {
                                    HeaderLines.Add(header);
                                }
                                else
                                {
                                    ++textLines;
                                }
                            }
                            else if (line.StartsWith("BA"))
                            {
                                // A BA entry attaches to the current row and creates the list on
                                // first use. It is dropped without counting when no row precedes
                                // it.
                                Bieterangabe angabe = new Bieterangabe();
                                if (angabe.FromString(fields, separator, line, statistics))
                                {
                                    if (currentImportLine != null)
                                    {
                                        if (currentImportLine.ComplementLines == null)
                                        {
                                            currentImportLine.ComplementLines = new List<Bieterangabe>();
                                        }
                                        currentImportLine.ComplementLines.Add(angabe);
                                    }
                                }
                                else
                                {
                                    ++textLines;
                                }
                            }
                            else if (line.StartsWith("LV"))
                            {
                                // An LV line is parsed like a position. On success it is
                                // relabelled "LV" and added, and the current row is then replaced
                                // by a new empty ExcelImportLine.
                                currentImportLine = null;
                                currentImportLine = new ExcelImportLine();
                                if (currentImportLine.FromString(fields, separator, line, statistics))
                                {
                                    currentImportLine.OZ = "LV";
                                    ImportLines.Add(currentImportLine);
                                    currentImportLine = new ExcelImportLine();
                                }
                                retVal = true;
                            }
                            else
                            {
                                ++infoLines;
                            }

                        }
                        // Example: a header, five OZ lines and two lines with no known prefix,
                        // with no failures, report 8 lines read and 8 - 2 - 1 = 5 positions. HT,
                        // KD, BA and LV lines are also counted as positions.
                        if( textLines > 0)
                        {
                            statistics.AddInfo("Eingelesene Zeilen", String.Format("Es wurden {0} Zeilen eingelesen.", analyzedLines - textLines));
                            statistics.AddInfo("Eingelesene Zeilen", String.Format("Davon enthielten {0} Leistungspositionen.", analyzedLines - textLines - infoLines - 1));
                            statistics.AddWarning(String.Format("Beim Einlesen hatten {0} Textzeilen Probleme", textLines));
                        }
                        else
                        {
                            statistics.AddInfo("Eingelesene Zeilen", String.Format("Es wurden {0} Zeilen eingelesen.", analyzedLines));
                            statistics.AddInfo("Eingelesene Zeilen", String.Format("Davon enthielten {0} Leistungspositionen.", analyzedLines - infoLines - 1));
                        }
                    }
                }
                return retVal;
            }
            catch (Exception ex)
            {
                // Any exception from reading or parsing, including a null header line, ends the
                // import with false. The exception text is added as a fatal error.
                if (!statistics.HasFatalErrors())
                {
                    statistics.AddFatalError("Ladefehler", null);
                }
                statistics.AddFatalError(String.Format("Import Fehler {0}", GaebXmlData.StringHelper.Message(ex, 3)), null);
                return false;
            }
        }
    }
}
