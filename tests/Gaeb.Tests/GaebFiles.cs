using System;
using System.IO;
using System.Linq;
using System.Text;
using FenveLin;
using FenveLin.LoadStatistics;
using Xunit;

namespace Gaeb.Tests
{
    /// <summary>
    /// The test files and the console's way of reading and loading them (WinGAEBConsole Program).
    /// </summary>
    static class GaebFiles
    {
        public static string Path(string name) =>
            System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);

        public static string Read(string name)
        {
            var fileType = GAEB_XML_Handler.FileType(Path(name), out Exception ex);
            Assert.Null(ex);
            return fileType == "GAEB90"
                ? File.ReadAllText(Path(name), Encoding.GetEncoding("CP850"))
                : File.ReadAllText(Path(name));
        }

        /// <summary>ReadOneFile, or ReadTwoFiles when an additional offer is given.</summary>
        public static GAEB_XML_Handler Load(string main, string additional = null)
        {
            var handler = new GAEB_XML_Handler(null);
            Assert.NotEqual(InfoClass.GAEBType.none, handler.C_ReadGaebXmlString(Read(main), Path(main)));
            if (additional != null)
            {
                ((tGaebLoadStatistics)handler.GetLoadStatistics()).ClearQuoteStats();
                handler.GetLoadStatistics().AddAllStats(handler.C_LoadAdditionalOffer(Read(additional), Path(additional)));
            }
            return handler;
        }

        public static DataClass Node(DataClass root, string name) =>
            root.Children.Single(c => c.Name == name);

        /// <summary>Group and position nodes of the bill: name, OZ, texts and the row as displayed.</summary>
        public static string[] Bill(GAEB_XML_Handler handler) =>
            Node(handler.DataContext, "Leistungsverzeichnis").Children.Where(c => !string.IsNullOrEmpty(c.Oz))
                .SelectMany(g => new[] { g }.Concat(g.Children))
                .Select(n => string.Join(" | ", n.Name, n.Oz, n.ShortTextString, n.LongTextString, n.Markup.ToString()))
                .ToArray();
    }
}
