/*
 * Tests GAEB 90 support in GAEB_XML_Handler: reading .d83 records into the same tree as the XML
 * tender, reporting a broken record, exporting a tender as GAEB 90 and reading it back, and
 * keeping the width of totals lines. Files come from GaebFiles, whose Read decodes GAEB 90 as
 * CP850 and whose Bill flattens the tree into comparable rows.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using FenveLin;
using Xunit;
using static Gaeb.Tests.GaebFiles;

namespace Gaeb.Tests
{
    /// <summary>
    /// GAEB 90 import and export through FenveLin.GAEB_XML_Handler.
    /// </summary>
    public class Gaeb90Tests
    {
        [Fact]
        public void Gaeb90File_LoadsIntoSameTreeAsGaebXml()
        {
            Assert.Equal("GAEB90", GAEB_XML_Handler.FileType(Path("tender.d83"), out _));
            var gaeb90 = Load("tender.d83");

            Assert.Equal(InfoClass.GAEBType.GAEB90, gaeb90.MyGAEB.GaebFormatType);
            // Bill compares name, OZ, texts and markup per row, so the GAEB 90 tree must match the
            // XML one exactly; the three rows are group 01 and its two positions.
            Assert.Equal(Bill(Load("tender.x83")), Bill(gaeb90));
            Assert.Equal(3, Bill(gaeb90).Length);
        }

        [Fact]
        public void Gaeb90MalformedRecord_IsReportedInLoadStatistics()
        {
            // the second item lacks its short text record
            var content = Read("tender.d83").Replace("25Baugrube ausheben", "26   Baugrube");
            var handler = new GAEB_XML_Handler(null);

            handler.C_ReadGaebXmlString(content, ".d83");

            var errors = XDocument.Parse(handler.GetLoadStatisticsAsString()).Descendants("MessagesAward").Descendants("ErrorNumber");
            Assert.Contains(errors, e => e.Value == "E1216");
        }

        [Fact]
        public void Gaeb90Export_ReadsBackToSamePositionsTextsAndQuantities()
        {
            var tender = Load("tender.x83");
            var file = System.IO.Path.GetTempFileName();

            var records = tender.GetAsGAEB90String(out var statistics);
            Assert.False(statistics.HasFatalErrors());
            Assert.True(tender.SaveToGAEB90File(file, null));
            // The saved file must hold exactly the string GetAsGAEB90String returned, decoded with
            // CP850 as Read does for GAEB 90.
            Assert.Equal(records, File.ReadAllText(file, Encoding.GetEncoding("CP850")));

            var readBack = new GAEB_XML_Handler(null);
            // Reading the records back must detect GAEB 90 again and give the XML tender's Bill,
            // so positions, texts and quantities survive the round trip.
            Assert.Equal(InfoClass.GAEBType.GAEB90, readBack.C_ReadGaebXmlString(records, ".d83"));
            Assert.Equal(Bill(tender), Bill(readBack));
            File.Delete(file);
        }

        [Fact]
        public void TotalsLines_KeepTheirWidthWhenASumIsCleared()
        {
            var mask = FenveLin.Import.OzMask.FromGaebXMLBoQBkdn(Load("tender.x83").MyGAEB.Award.BoQ.BoQInfo.BoQBkdn);
            string Totals(GAEB90ExportLVGruppeNode node, string sum, string gross, bool d84)
            {
                node.AddChild(new GAEB90ExportLVGruppeNode());
                node.SumPrice = sum;
                if (node is GAEB90ExportLosNode lot)
                    lot.SumPriceGross = gross;
                var text = new MemoryStream();
                // The using block disposes the writer before ToArray, so its buffered text is
                // flushed into the stream first.
                using (var writer = new StreamWriter(text))
                {
                    if (d84)
                        node.SaveToD84File(writer, new ExportHelper(mask, "84"));
                    else
                        node.SaveToGAEB90File(writer, new ExportHelper(mask, "86"), new FenveLin.LoadStatistics.LoadStatistics());
                }
                return Encoding.UTF8.GetString(text.ToArray()).Split('\n').Last(l => l.StartsWith(node is GAEB90ExportLosNode ? "33" : "32"));
            }

            // a sum or gross sum too long for its field is cleared
            foreach (var d84 in new[] { true, false })
            {
                // 000000012345 has 12 digits and fits, so equal line lengths show that a cleared,
                // too long field keeps its full width in both D84 and GAEB 90.
                Assert.Equal(Totals(new GAEB90ExportLosNode(), "000000012345", "000000012345", d84).Length, Totals(new GAEB90ExportLosNode(), null, "1234567890123", d84).Length);
                Assert.Equal(Totals(new GAEB90ExportLVGruppeNode(), "000000012345", null, d84).Length, Totals(new GAEB90ExportLVGruppeNode(), "00000000123456", null, d84).Length);
            }
        }
    }
}
