/*
 * Tests the xlsx export of GAEB_XML_Handler by reading the workbook back with ClosedXML: header
 * columns, the bill row, group and position rows, and each group's SUMIF formula over its own
 * rows. A last test checks how ExcelImportLine cleans an OZ.
 */
using System.Linq;
using ClosedXML.Excel;
using FenveLin;
using Xunit;
using static Gaeb.Tests.GaebFiles;

namespace Gaeb.Tests
{
    public class ExcelExportTests
    {
        [Fact]
        public void XlsxExport_HasHeaderGroupAndPositions()
        {
            var handler = Load("tender.x83");

            using (var stream = handler.XlsxExcelExportString(ExportType.everything, out var statistics))
            using (var workbook = new XLWorkbook(stream))
            {
                var sheet = workbook.Worksheets.First();
                var header = sheet.Row(1).CellsUsed().Select(c => c.GetString()).ToList();
                // Gives the 1-based column of a header name. A missing name gives IndexOf −1, so
                // the result is 0.
                int Col(string name) => header.IndexOf(name) + 1;
                // Intersect keeps the header's order, so this checks that all seven columns are
                // present and appear in this order.
                Assert.Equal(new[] { "TYP", "OZ", "Hierarchie", "Typ", "Menge", "Einheit", "Kurztext" }, header.Intersect(new[] { "TYP", "OZ", "Hierarchie", "Typ", "Menge", "Einheit", "Kurztext" }));

                var rows = sheet.RowsUsed().Skip(1).ToList();
                var bill = rows.Single(r => r.Cell(Col("Hierarchie")).GetString() == "LV");
                Assert.Equal("Angebotsaufforderung", bill.Cell(Col("Typ")).GetString());
                var group = rows.Single(r => r.Cell(Col("TYP")).GetString() == "H1");
                Assert.Equal("01", group.Cell(Col("OZ")).GetString());
                Assert.Equal("Erdarbeiten", group.Cell(Col("Kurztext")).GetString());

                var positions = rows.Where(r => r.Cell(Col("TYP")).GetString() == "PE").ToList();
                Assert.Equal(new[] { "01.0010", "01.0020" }, positions.Select(r => r.Cell(Col("OZ")).GetString()));
                Assert.Equal(new[] { "Oberboden abtragen", "Baugrube ausheben" }, positions.Select(r => r.Cell(Col("Kurztext")).GetString()));
                Assert.Equal(new[] { 125.0, 80.0 }, positions.Select(r => r.Cell(Col("Menge")).GetDouble()));
                Assert.All(positions, r => Assert.Equal("m3", r.Cell(Col("Einheit")).GetString()));
            }
        }

        [Fact]
        public void XlsxExport_SumsEachGroupOverItsOwnPositions()
        {
            var tender = Read("tender.x83");
            // start and end enclose the first category, including its closing tag.
            int start = tender.IndexOf("<BoQCtgy "), end = tender.IndexOf("</BoQCtgy>") + "</BoQCtgy>".Length;
            // The copy gets its own category id, number 02 and item ids I3 and I4, so that no id
            // clashes with the first group when it is inserted right after it.
            var secondGroup = tender.Substring(start, end - start)
                .Replace("ID=\"C1\" RNoPart=\"01\"", "ID=\"C2\" RNoPart=\"02\"").Replace("\"I1\"", "\"I3\"").Replace("\"I2\"", "\"I4\"");
            var handler = new GAEB_XML_Handler(null);
            handler.C_ReadGaebXmlString(tender.Insert(end, secondGroup), Path("tender.x83"));

            using (var stream = handler.XlsxExcelExportString(ExportType.everything, out var statistics))
            using (var workbook = new XLWorkbook(stream))
            {
                var sheet = workbook.Worksheets.First();
                var groups = sheet.RowsUsed().Where(r => r.Cell("A").GetString() == "H1").ToList();
                // With two groups, the group rows fall at 4 and 10. Each is followed by its five
                // rows, 5–9 and 11–15.
                Assert.Equal(new[] { 4, 10 }, groups.Select(r => r.RowNumber()));
                // the GP column sums the active positions of the group's own rows
                Assert.Equal(new[] { "SUMIF(C5:C9,\"ü\",I5:I9)", "SUMIF(C11:C15,\"ü\",I11:I15)" }, groups.Select(r => r.Cell("I").FormulaA1));
            }
        }

        [Fact]
        public void ExcelImportLine_KeepsTheInnerZerosOfTheFirstSegment()
        {
            // "OZ 100.1" keeps the zeros inside 100, while in "OZ 01.02" the leading zero of each
            // segment is dropped, giving "1.2".
            Assert.Equal("100.1", new ExcelImportLine { OZ = "OZ 100.1" }.CleanedOZ);
            Assert.Equal("1.2", new ExcelImportLine { OZ = "OZ 01.02" }.CleanedOZ);
        }
    }
}
