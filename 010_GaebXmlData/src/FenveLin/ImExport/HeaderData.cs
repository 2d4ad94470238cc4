/*
 * Builds the text lines at the top of an export: a line of column titles and "KD" rows for the
 * award and offer metadata. Each offer value is paired with a fixed path and name, and the offer's
 * HeaderLines turns each triple into a row through ExcelExportHeaderData.Row.
 * ExcelExportHeaderData holds the award and offer details plus the unit-price component count and
 * labels. Its FirstHeaderLine picks the column titles from the ExportType flags, and its
 * HeaderLines joins the award rows and then the offer rows under the same flags. The caller passes
 * the separator, and every field uses it.
 */
using System;
using System.Collections.Generic;

namespace FenveLin.ImExport
{
    public class ExcelExportHeaderDataDetailsOffer
    {
        /// <summary>
        /// Each value is a public property followed by two private constants, the path and the name
        /// written beside it in its row. The constants are read only by HeaderLines.
        /// </summary>
        public string GAEBInfoVersion { get; set; }
        private const string GAEBInfoVersionPath = "/GAEB/GAEBInfo";
        private const string GAEBInfoVersionName = "Version";
        public string GAEBInfoVersDate { get; set; }
        private const string GAEBInfoVersDatePath = "/GAEB/GAEBInfo";
        private const string GAEBInfoVersDateName = "VersDate";
        public string GAEBInfoDate { get; set; }
        private const string GAEBInfoDatePath = "/GAEB/GAEBInfo";
        private const string GAEBInfoDateName = "Date";
        public string GAEBInfoTime { get; set; }
        private const string GAEBInfoTimePath = "/GAEB/GAEBInfo";
        private const string GAEBInfoTimeName = "Time";
        public string GAEBInfoProgSystem { get; set; }
        private const string GAEBInfoProgSystemPath = "/GAEB/GAEBInfo";
        private const string GAEBInfoProgSystemName = "ProgSystem";

        public string GAEBInfoProgName { get; set; }
        private const string GAEBInfoProgNamePath = "/GAEB/GAEBInfo";
        private const string GAEBInfoProgNameName = "ProgName";

        public string AwardInfoCur { get; set; }
        private const string AwardInfoCurPath = "/GAEB/Award/AwardInfo";
        private const string AwardInfoCurName = "Cur";

        public string AwardInfoBidDate { get; set; }
        private const string AwardInfoBidDatePath = "/GAEB/Award/AwardInfo";
        private const string AwardInfoBidDateName = "BidDate";

        public string AwardDp { get; set; }
        private const string AwardDpPath = "/GAEB/Award";
        private const string AwardDpName = "DP";

        public string CTRAddressName1 { get; set; }
        private const string CTRAddressName1Path = "/GAEB/Award/CTR/Address";
        private const string CTRAddressName1Name = "Name1";

        public string CTRAddressStreet { get; set; }
        private const string CTRAddressStreetPath = "/GAEB/Award/CTR/Address";
        private const string CTRAddressStreetName = "Street";

        public string CTRAddressPcode { get; set; }
        private const string CTRAddressPcodePath = "/GAEB/Award/CTR/Address";
        private const string CTRAddressPcodeName = "PCode";

        public string CTRAddressCity { get; set; }
        private const string CTRAddressCityPath = "/GAEB/Award/CTR/Address";
        private const string CTRAddressCityName = "City";

        public string OWNAwardNo { get; set; }
        private const string OWNAwardNoPath = "/GAEB/Award/OWN";
        private const string OWNAwardNoName = "AwardNo";

        // Positions total
        public int PositionsTotal { get; set; }
        /// <summary>
        /// This value is an int, unlike the string fields, so its row always ends in a number, "0"
        /// if it was never set.
        /// </summary>
        private const string PositionsTotalPath = "/GAEB/wingaeb:";
        private const string PositionsTotalName = "PositionsTotal";

        public ExcelExportHeaderDataDetailsOffer()
        {
        }

        /// <summary>
        /// Returns fifteen rows in a fixed order, each made of "KD", path, name and value joined by
        /// the given separator. Null values produce an empty last field.
        /// </summary>
        public List<string> HeaderLines(char separator)
        {
            List<string> headerLines = new List<string>();
            string headerLine;

            headerLine =
                ExcelExportHeaderData.Row(separator, GAEBInfoVersionPath, GAEBInfoVersionName, GAEBInfoVersion);
            headerLines.Add(headerLine);

            headerLine =
                ExcelExportHeaderData.Row(separator, GAEBInfoVersDatePath, GAEBInfoVersDateName, GAEBInfoVersDate);
            headerLines.Add(headerLine);

            headerLine =
                ExcelExportHeaderData.Row(separator, GAEBInfoDatePath, GAEBInfoDateName, GAEBInfoDate);
            headerLines.Add(headerLine);

            headerLine =
                ExcelExportHeaderData.Row(separator, GAEBInfoTimePath, GAEBInfoTimeName, GAEBInfoTime);
            headerLines.Add(headerLine);

            headerLine =
                ExcelExportHeaderData.Row(separator, GAEBInfoProgSystemPath, GAEBInfoProgSystemName, GAEBInfoProgSystem);
            headerLines.Add(headerLine);

            headerLine =
                ExcelExportHeaderData.Row(separator, GAEBInfoProgNamePath, GAEBInfoProgNameName, GAEBInfoProgName);
            headerLines.Add(headerLine);

            headerLine =
                ExcelExportHeaderData.Row(separator, AwardInfoCurPath, AwardInfoCurName, AwardInfoCur);
            headerLines.Add(headerLine);

            headerLine =
                ExcelExportHeaderData.Row(separator, AwardInfoBidDatePath, AwardInfoBidDateName, AwardInfoBidDate);
            headerLines.Add(headerLine);

            headerLine =
                ExcelExportHeaderData.Row(separator, AwardDpPath, AwardDpName, AwardDp);
            headerLines.Add(headerLine);

            headerLine =
                ExcelExportHeaderData.Row(separator, CTRAddressName1Path, CTRAddressName1Name, CTRAddressName1);
            headerLines.Add(headerLine);

            headerLine =
                ExcelExportHeaderData.Row(separator, CTRAddressStreetPath, CTRAddressStreetName, CTRAddressStreet);
            headerLines.Add(headerLine);

            headerLine =
                ExcelExportHeaderData.Row(separator, CTRAddressPcodePath, CTRAddressPcodeName, CTRAddressPcode);
            headerLines.Add(headerLine);

            headerLine =
                ExcelExportHeaderData.Row(separator, CTRAddressCityPath, CTRAddressCityName, CTRAddressCity);
            headerLines.Add(headerLine);

            headerLine =
                ExcelExportHeaderData.Row(separator, OWNAwardNoPath, OWNAwardNoName, OWNAwardNo);
            headerLines.Add(headerLine);

            // The int is boxed to object for Row and written through ToString.
            headerLine =
                ExcelExportHeaderData.Row(separator, PositionsTotalPath, PositionsTotalName, PositionsTotal);
            headerLines.Add(headerLine);

            return headerLines;
        }
    }

    public class ExcelExportHeaderData
    {
        /// <summary>
        /// In FirstHeaderLine this count only decides whether unit-price component titles are
        /// written at all.
        /// </summary>
        public int NoUPComps { get; set; }
        public List<string> LblUPComps { get; set; }
        public ExcelExportHeaderDataDetailsAward HeaderDataDetailsAward { get; set; }
        public ExcelExportHeaderDataDetailsOffer HeaderDataDetailsOffer { get; set; }

        /// <summary>
        /// Creating the label list and both detail objects here lets FirstHeaderLine and
        /// HeaderLines run on a new instance without null checks.
        /// </summary>
        public ExcelExportHeaderData()
        {
            LblUPComps = new List<string>();

            HeaderDataDetailsAward = new ExcelExportHeaderDataDetailsAward();
            HeaderDataDetailsOffer = new ExcelExportHeaderDataDetailsOffer();
        }

        /// <summary>
        /// "Hierarchie" always comes first, and the other titles follow in a fixed order. Each is
        /// added only when every bit of its flag is set in toExport. For example, Menge | Einheit
        /// with ';' gives "Hierarchie;Menge;Einheit".
        /// </summary>
        public string FirstHeaderLine(ExportType toExport, System.Char separator)
        {
            string str = "Hierarchie";
            if ((toExport & ExportType.Beschreibung) == ExportType.Beschreibung)
                str += separator + "Typ" + separator + "Zuordnungszahl";
            if ((toExport & ExportType.Zeitansatz) == ExportType.Zeitansatz)
                str += separator + "MLV-Nr";
            // Text and Langtext share one "Kurztext" column, added once if either flag is set.
            if ((toExport & ExportType.Text) == ExportType.Text || (toExport & ExportType.Langtext) == ExportType.Langtext)
                str += separator + "Kurztext";
            if ((toExport & ExportType.Menge) == ExportType.Menge)
                str += separator + "Menge";
            if ((toExport & ExportType.Abrechnungsmenge) == ExportType.Abrechnungsmenge)
                str += separator + "Abrechnungsmenge";
            if ((toExport & ExportType.Einheit) == ExportType.Einheit)
                str += separator + "Einheit";
            if ((toExport & ExportType.Einheitspreis) == ExportType.Einheitspreis)
                str += separator + "EP (EUR)";
            // NoUPComps only gates this block. The number of titles written equals the number of
            // entries in LblUPComps.
            if (((toExport & ExportType.EinheitspreisAnteil) == ExportType.EinheitspreisAnteil) && (NoUPComps > 0))
            {
                int _count = 1;
                foreach (string lblUPComp in LblUPComps)
                {
                    // Only one branch of the conditional runs, so _count rises by exactly one per
                    // label. Labels "Lohn" and "" give "EPANTEIL1: Lohn" and "EPANTEIL2".
                    string str2 = !String.IsNullOrEmpty(lblUPComp) ? ("EPANTEIL" + _count++.ToString() + ": " + lblUPComp) : ("EPANTEIL" + _count++.ToString());
                    str = str + separator + str2;
                }
            }
            if ((toExport & ExportType.Gesamtpreis) == ExportType.Gesamtpreis)
                str += separator + "GP (EUR)";
            // The discount flag adds four columns at once, always at the end of the line.
            if ((toExport & ExportType.Nachlass) == ExportType.Nachlass)
                str += separator + "Nachlass (%)" + separator + "Nachlass (EUR)" + separator + "Nachlass gesamt" + separator + "GB (EUR)";

            return str;
        }

        /// <summary>
        /// One header row of the award or the offer: "KD", path, name and value joined by the
        /// separator. A null value leaves the last field empty.
        /// </summary>
        internal static string Row(char separator, string path, string name, object value)
        {
            // With ';', path "/GAEB/Award/AwardInfo", name "Cur" and value "EUR" give
            // "KD;/GAEB/Award/AwardInfo;Cur;EUR".
            return "KD" + separator + path + separator + name + separator + value;
        }

        /// <summary>
        /// Award rows come first, then offer rows. Each block is added when toExport shares any bit
        /// with its flag, a looser test than the full match in FirstHeaderLine. With neither flag
        /// set, the list is empty.
        /// </summary>
        public List<string> HeaderLines(ExportType toExport, char separator)
        {
            var headerLines = new List<string>();

            if ((toExport & ExportType.KopfdatenAusschreibung) != 0)
            {
                headerLines.AddRange(HeaderDataDetailsAward.HeaderLines(separator));
            }

            if ((toExport & ExportType.KopfdatenAngebot) != 0)
            {
                headerLines.AddRange(HeaderDataDetailsOffer.HeaderLines(separator));
            }

            return headerLines;
        }
    }
}
