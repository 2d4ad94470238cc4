/*
 * Tests BimFileHandler on zip containers that MakeContainer builds in a fresh temporary folder.
 * The handler is expected to read MultiModel.xml, pick the GAEB and IFC files from the application
 * models' data locations, and load the link model that it names. Links are looked up by GAEB id.
 */
using System.IO;
using System.IO.Compression;
using BimBase;
using Xunit;

namespace Gaeb.Tests
{
    public class BimBaseTests
    {
        /// <summary>
        /// Two application models, a bill of quantities at tender.x83 and a building model at
        /// house.ifc, plus a link model at links.xml.
        /// </summary>
        const string MultiModel =
            "<MultiModel uuid=\"1\"><ApplicationModels>" +
            "<ApplicationModel id=\"boq1\" modelType=\"Bill of Quantities\"><ModelData id=\"d1\"><DataRessource id=\"r1\" location=\"tender.x83\"/></ModelData></ApplicationModel>" +
            "<ApplicationModel id=\"bim1\" modelType=\"Building Model\"><ModelData id=\"d2\"><DataRessource id=\"r2\" location=\"house.ifc\"/></ModelData></ApplicationModel>" +
            "</ApplicationModels><LinkModels><LinkModel location=\"links.xml\"/></LinkModels></MultiModel>";

        /// <summary>
        /// pos-1 is linked to two building elements. pos-2 is linked only to an element in model
        /// "other", which no application model declares, and the test expects no list for it.
        /// </summary>
        const string Links =
            "<LinkModel>" +
            "<Link><Relatum id=\"pos-1\" m=\"boq1\"/><Relatum id=\"wall-A\" m=\"bim1\"/></Link>" +
            "<Link><Relatum id=\"pos-1\" m=\"boq1\"/><Relatum id=\"wall-B\" m=\"bim1\"/></Link>" +
            "<Link><Relatum id=\"pos-2\" m=\"boq1\"/><Relatum id=\"slab\" m=\"other\"/></Link>" +
            "</LinkModel>";

        /// <summary>
        /// Each call uses its own random folder, so containers from different tests cannot collide.
        /// Every entry is written as text under its given name.
        /// </summary>
        static string MakeContainer(params (string name, string content)[] entries)
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, "house.mmc");
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
                foreach (var (name, content) in entries)
                    using (var w = new StreamWriter(zip.CreateEntry(name).Open()))
                        w.Write(content);
            return path;
        }

        [Fact]
        public void OpenBimFile_SelectsFilesAndLooksUpLinks()
        {
            var path = MakeContainer(("MultiModel.xml", MultiModel), ("links.xml", Links),
                ("tender.x83", "<GAEB/>"), ("house.ifc", "ISO-10303-21;"));
            var handler = new BimFileHandler();

            Assert.True(handler.OpenBimFile(path, out _));
            Assert.Equal("tender.x83", handler.SelectedGaebFile.FileName);
            Assert.Equal("house.ifc", handler.SelectedIfcFile.FileName);
            Assert.Single(handler.ZipContainedGAEBFiles);
            var links = handler.HandlerForLinkFile.Links;
            Assert.Equal(new[] { "wall-A", "wall-B" }, links.GetListForGeabId("pos-1"));
            Assert.False(links.HasListForGeabId("pos-2"));
        }

        [Fact]
        public void OpenBimFile_SkipsAModelWithoutData()
        {
            // Inserts an empty building model bim0, with no ModelData, ahead of bim1. The IFC file
            // is still expected to come from bim1.
            var multiModel = MultiModel.Replace("<ApplicationModel id=\"bim1\"", "<ApplicationModel id=\"bim0\" modelType=\"Building Model\"/><ApplicationModel id=\"bim1\"");
            var path = MakeContainer(("MultiModel.xml", multiModel), ("links.xml", Links),
                ("tender.x83", "<GAEB/>"), ("house.ifc", "ISO-10303-21;"));
            var handler = new BimFileHandler();

            Assert.True(handler.OpenBimFile(path, out _));
            Assert.Equal("house.ifc", handler.SelectedIfcFile.FileName);
        }

        [Fact]
        public void OpenBimFile_WithoutMultiModel_ReportsIt()
        {
            var path = MakeContainer(("links.xml", Links), ("tender.x83", "<GAEB/>"));
            var handler = new BimFileHandler();

            // Without MultiModel.xml the open fails, and the error's message names the missing
            // file.
            Assert.False(handler.OpenBimFile(path, out var error));
            Assert.Contains("MultiModel.xml", error.Message);
        }
    }
}
