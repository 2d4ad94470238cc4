using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FenveLin.ImExport;

namespace FenveLin
{
    /// <summary>
    /// What an Excel export takes: the chosen columns and texts, and whether the offer data of a
    /// loaded additional file goes with it.
    /// </summary>
    public class ExportOrder
    {
        public ExportType DetailsToExport { get; set; }
        public bool OfferRelevantData { get; set; }

        public ExportOrder(ExportType detailsToExport)
        {
            DetailsToExport = detailsToExport;
            OfferRelevantData = false;
        }
    }

    /// <summary>
    /// One row of the Excel export; every value is kept as the text written to its cell. OZ holds
    /// the hierarchy ("OZ 01.0010", "LT", "HT", ...), Descr the row type.
    /// </summary>
    public class ExcelExportLine
    {
        public string OZ { get; set; }
        public string Descr { get; set; }
        public string OldDescr { get; set; }
        public string GroupNo { get; set; }
        public string MlvNo { get; set; }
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
        public string DiscountRelative { get; set; }
        public string DiscountAbsolute { get; set; }
        public string SumPriceDiscounted { get; set; }

        /// <summary>
        /// Price part 1 to 6; any other number gives null.
        /// </summary>
        public string PricePart(int number)
        {
            switch (number)
            {
                case 1: return PricePart1;
                case 2: return PricePart2;
                case 3: return PricePart3;
                case 4: return PricePart4;
                case 5: return PricePart5;
                case 6: return PricePart6;
                default: return null;
            }
        }

        /// <summary>
        /// The columns in the order of ExcelExportHeaderData.FirstHeaderLine, so the text file
        /// reads back through the Excel import.
        /// </summary>
        public string ToString(ExportType toExport, int noUPComps, char separator)
        {
            StringBuilder str = new StringBuilder(OZ ?? "");
            if ((toExport & ExportType.Beschreibung) == ExportType.Beschreibung)
                str.Append(separator).Append(Descr).Append(separator).Append(GroupNo);
            if ((toExport & ExportType.Zeitansatz) == ExportType.Zeitansatz)
                str.Append(separator).Append(MlvNo);
            if ((toExport & ExportType.Text) == ExportType.Text || (toExport & ExportType.Langtext) == ExportType.Langtext)
                str.Append(separator).Append(Text);
            if ((toExport & ExportType.Menge) == ExportType.Menge)
                str.Append(separator).Append(Quantity);
            if ((toExport & ExportType.Abrechnungsmenge) == ExportType.Abrechnungsmenge)
                str.Append(separator).Append(BillQty);
            if ((toExport & ExportType.Einheit) == ExportType.Einheit)
                str.Append(separator).Append(Unit);
            if ((toExport & ExportType.Einheitspreis) == ExportType.Einheitspreis)
                str.Append(separator).Append(UnitPrice);
            if ((toExport & ExportType.EinheitspreisAnteil) == ExportType.EinheitspreisAnteil)
            {
                for (int i = 1; i <= noUPComps; i++)
                {
                    str.Append(separator).Append(PricePart(i));
                }
            }
            if ((toExport & ExportType.Gesamtpreis) == ExportType.Gesamtpreis)
                str.Append(separator).Append(SumPrice);
            // "Nachlass gesamt" stays empty; the sheet computes it.
            if ((toExport & ExportType.Nachlass) == ExportType.Nachlass)
                str.Append(separator).Append(DiscountRelative).Append(separator).Append(DiscountAbsolute)
                    .Append(separator).Append(separator).Append(SumPriceDiscounted);
            return str.ToString();
        }
    }

    /// <summary>
    /// The rows of one Excel export in sheet order, with the header data of the tender and offer.
    /// </summary>
    public class ExcelExportData : List<ExcelExportLine>
    {
        public ExcelExportHeaderData HeaderData { get; set; }

        public ExcelExportData()
        {
            HeaderData = new ExcelExportHeaderData();
        }

        /// <summary>
        /// Sets the position totals of both header blocks to the number of item and markup item
        /// rows, the rows that carry OldDescr.
        /// </summary>
        public void FillCounters()
        {
            int positions = this.Count(line => line.OldDescr != null);
            HeaderData.HeaderDataDetailsAward.PositionsTotal = positions;
            HeaderData.HeaderDataDetailsOffer.PositionsTotal = positions;
        }

        /// <summary>
        /// Gives every row of type oldDescr the type newDescr, e.g. the long text rows of a
        /// sub-description. Returns this list, so the call can be chained.
        /// </summary>
        public ExcelExportData ReplaceDescription(string oldDescr, string newDescr)
        {
            foreach (ExcelExportLine line in this)
            {
                if (line.Descr == oldDescr)
                {
                    line.Descr = newDescr;
                }
            }
            return this;
        }

        /// <summary>
        /// Writes the tab-separated text file: the column titles, the header rows, then one line
        /// per row, in code page 1252 as the Excel import reads it. Returns false and hands back
        /// the exception instead of throwing.
        /// </summary>
        public bool SaveToFile(string filePath, ExportType toExport, out Exception exception)
        {
            bool result = false;
            exception = null;
            const char separator = '\t';
            Encoding encoding = Encoding.ASCII;
            try
            {
                encoding = Encoding.GetEncoding(1252);
            }
            catch
            {
                encoding = Encoding.ASCII;
            }
            try
            {
                int noUPComps = HeaderData.NoUPComps > 0 ? HeaderData.LblUPComps.Count : 0;
                using (StreamWriter writer = new StreamWriter(filePath, false, encoding))
                {
                    writer.WriteLine(HeaderData.FirstHeaderLine(toExport, separator));
                    foreach (string headerLine in HeaderData.HeaderLines(toExport, separator))
                    {
                        writer.WriteLine(headerLine);
                    }
                    foreach (ExcelExportLine line in this)
                    {
                        writer.WriteLine(line.ToString(toExport, noUPComps, separator));
                    }
                }
                result = true;
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            return result;
        }
    }
}
