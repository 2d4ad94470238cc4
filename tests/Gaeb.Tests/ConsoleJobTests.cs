using System.IO;
using FenveLin;
using FenveLin.LoadStatistics;
using Xunit;

namespace Gaeb.Tests
{
    /// <summary>
    /// The console's jobs, through the 010 calls that its Program makes (its start needs WPF).
    /// </summary>
    public class ConsoleJobTests
    {
        [Fact]
        public void HtmlProtocolListsTheMessages()
        {
            var dir = Path.Combine(Path.GetTempPath(), "ConsoleJobTests");
            Directory.CreateDirectory(dir);
            var xmlFile = Path.Combine(dir, "prot.xml");
            var htmlFile = Path.Combine(dir, "prot" + tGaebLoadStatistics.HtmlExtension);

            // -x -v: the reduce warns at each provisional position, SaveLoadStatistics writes the protocol
            var handler = new GAEB_XML_Handler(null);
            handler.C_GaebXmlToReducedXml(GaebFiles.Read("tender.x83").Replace("<QU>m3</QU>", "<QU>m3</QU><Provis>WithTotal</Provis>"), ".x83");
            var protocol = handler.NewLoadStatisticsFromGaebXmlToReducedXml();
            // with the Plus feature a position is written as OZ2, the link of the validation window
            File.WriteAllText(xmlFile, protocol.Replace("<OZ>01.0020</OZ>", "<OZ2>01.0020</OZ2>"));

            // as SaveHtmlProtocol (-h) does
            Assert.True(tGaebLoadStatistics.WriteHtmlFile(xmlFile, htmlFile));

            var html = File.ReadAllText(htmlFile);
            Assert.Matches(@"<tr>\s*<td>Warning</td>\s*<td>W2242</td>\s*<td>01.0010</td>", html);
            Assert.Matches(@"<td>W2242</td>\s*<td><a href=""#"">01.0020</a></td>", html);
        }
    }
}
