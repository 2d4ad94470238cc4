using System;
using System.IO;
using System.Text;
using FenveLin;
using Xunit;
using Xunit.Abstractions;

namespace Gaeb.Tests
{
    public class Explore
    {
        readonly ITestOutputHelper _o;
        public Explore(ITestOutputHelper o) { _o = o; }
        static string D(string n) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", n);

        void Dump(DataClass n, string ind)
        {
            _o.WriteLine(ind + n.Name + " | oz=" + n.Oz + " | price=" + (n.OwnPrice == null ? "" : n.OwnPrice.SinglePrice + "/" + n.OwnPrice.Quantity + "/" + n.OwnPrice.SumPrice) + " | sum=" + n.SumPriceTreePriceNetAsString + " | markup=" + n.Markup);
            foreach (var c in n.Children) Dump(c, ind + "  ");
        }

        [Fact]
        public void X()
        {
            var h = new GAEB_XML_Handler(null);
            string Rd(string f) => File.ReadAllText(D(f));
            string r;
            r = h.C_GaebXmlToReducedXml(Rd("tender.x83").Replace("<QU>m3</QU>", "<QU>m3</QU><Provis>WithTotal</Provis>"), ".x83");
            _o.WriteLine(h.GetLoadStatisticsAsString());
            _o.WriteLine("=== reduced x83\n" + r);
            h = new GAEB_XML_Handler(null);
            r = h.C_GaebXml83And84ToReducedX84(Rd("tender.x83"), Rd("offer.x84"));
            _o.WriteLine("=== reduced x84\n" + r);
            _o.WriteLine(h.GetLoadStatisticsAsString());
            h = new GAEB_XML_Handler(null);
            r = h.C_GaebXml86And31ToReducedX31(Rd("order.x86"), Rd("quantities.x31"));
            _o.WriteLine("=== reduced x31\n" + r);
            _o.WriteLine(h.GetLoadStatisticsAsString());
            h = new GAEB_XML_Handler(null);
            r = h.C_GaebXml86And86ToReducedX86(Rd("order.x86"), Rd("order2.x86"));
            _o.WriteLine("=== reduced x86\n" + r);
            _o.WriteLine(h.GetLoadStatisticsAsString());
            h = new GAEB_XML_Handler(null);
            _o.WriteLine("=== two " + h.C_ReadGaebXmlString(Rd("tender.x83"), D("tender.x83")));
            var st = h.C_LoadAdditionalOffer(Rd("offer.x84"), D("offer.x84"));
            _o.WriteLine("=== add stats fatal " + st.HasFatalErrors());
            Dump(h.DataContext, "");
            _o.WriteLine("=== new stats\n" + h.NewLoadStatisticsFromGaebXmlToReducedXml());
            _o.WriteLine("=== old stats\n" + h.LoadStatisticsFromGaebXmlToReducedXml());
            _o.WriteLine("=== g90\n" + h.GetAsGAEB90String(out var ls));
            var ok = h.SaveToGAEB90File("/tmp/tst/out.d83", null);
            _o.WriteLine("=== g90 file " + ok + "\n" + (File.Exists("/tmp/tst/out.d83") ? File.ReadAllText("/tmp/tst/out.d83") : ""));
            var g90 = h.GetAsGAEB90String(out var ls2);
            var h2 = new GAEB_XML_Handler(null);
            _o.WriteLine("=== g90 back " + h2.C_ReadGaebXmlString(g90, ".d83"));
            _o.WriteLine(h2.GetLoadStatisticsAsString());
            var bad = File.ReadAllText(D("tender.d83")).Replace("21010020   NN         +00000080000m3", "21010020   NN         +0000008x000m3");
            _o.WriteLine("=== bad " + h2.C_ReadGaebXmlString(bad, ".d83"));
            _o.WriteLine(h2.GetLoadStatisticsAsString());
            var xs = h.XlsxExcelExportString(ExportType.everything, out var xst);
            _o.WriteLine("=== xlsx " + (xs == null ? "null" : xs.Length.ToString()));
            if (xs != null) using (var wb = new ClosedXML.Excel.XLWorkbook(xs)) foreach (var ws in wb.Worksheets) { _o.WriteLine("sheet " + ws.Name); foreach (var row in ws.RowsUsed()) { var sb = new StringBuilder(); foreach (var c in row.CellsUsed()) sb.Append(c.Address + "=" + c.GetFormattedString() + " | "); _o.WriteLine(sb.ToString()); } }
            foreach (var f in new[] { "notgaeb.xml", "old2000.p83", "missing.x83", "offer.x84", "quantities.x31", "tender.d83" })
                _o.WriteLine(f + " => " + GAEB_XML_Handler.FileType(D(f), out var e) + " " + (e == null ? "" : e.GetType().Name));
            h = new GAEB_XML_Handler(null);
            _o.WriteLine("notgaeb read => " + h.C_ReadGaebXmlString(Rd("notgaeb.xml"), ".xml"));
        }
    }
}
