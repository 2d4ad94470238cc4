using System.IO;
using FenveLin;
using FenveLin.CopyProtection;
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

            // as ReadOneFile and SaveLoadStatistics (-v) do
            var handler = new GAEB_XML_Handler(null);
            handler.C_ReadGaebXmlString("Dies ist keine GAEB-Datei.", "lv.x83");
            ((tGaebLoadStatistics)handler.GetLoadStatistics()).GaebData.FileInformationAward.FileName = "lv.x83";
            File.WriteAllText(xmlFile, handler.NewLoadStatisticsFromGaebXmlToReducedXml());

            // as SaveHtmlProtocol (-h) does
            Assert.True(tGaebLoadStatistics.WriteHtmlFile(xmlFile, htmlFile));

            var html = File.ReadAllText(htmlFile);
            Assert.Contains("lv.x83", html);
            Assert.Contains("E1092", html);
            Assert.Contains("Ladefehler", html);
        }

        [Fact]
        public void LicenseStringsAreRejected()
        {
            // LoadLicenseString takes a key only when LicenseKey finds it valid
            Assert.False(new LicenseKey("", true).ValidLicense);
            Assert.False(new LicenseKey("kein Schlüssel", true).ValidLicense);

            // well-formed, with the command-line feature, but the checksum does not match
            var wrongChecksum = new LicenseKey("0000d000-01-0000Muster", true);
            Assert.Equal("Muster", wrongChecksum.AGANIdentifier);
            Assert.False(wrongChecksum.ValidLicense);
        }
    }
}
