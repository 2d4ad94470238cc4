/*
 * Tests the console's jobs on GAEB_XML_Handler with the files of GaebFiles: loading a tender alone
 * or with an offer, the two load statistics formats, the reduced XML merges (83 with 84, 86 with
 * 31, 86 with 86), error paths, and refusal of additional files. Reduced output is checked through
 * Ns and Items, since its elements are in the GAEB namespace. Tests that change
 * ParserGlobals.Instance.CurrentState restore it in finally, as that state is shared by every
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using FenveLin;
using Xunit;
using static Gaeb.Tests.GaebFiles;

namespace Gaeb.Tests
{
    /// <summary>
    /// The console's jobs, called on FenveLin.GAEB_XML_Handler the way WinGAEBConsole's Program
    /// calls them (behind its licence check).
    /// </summary>
    public class GaebHandlerTests
    {
        /// <summary>
        /// The reduced XML puts its elements in the root's namespace, so element names must be
        /// qualified with it or Descendants finds nothing.
        /// </summary>
        static XNamespace Ns(XDocument doc) => doc.Root.Name.Namespace;

        static XElement[] Items(XDocument doc) => doc.Descendants(Ns(doc) + "Item").ToArray();

        [Fact]
        public void ReadOneFile_BuildsTreeOfGroupAndPositions()
        {
            var handler = Load("tender.x83");

            // Tree nodes are named by the last OZ part and short text, while Oz holds the full
            // number, as the asserts below show.
            var group = Node(Node(handler.DataContext, "Leistungsverzeichnis"), "01 Erdarbeiten");
            Assert.Equal(NodeType.Node, group.Type);
            Assert.Equal(new[] { "0010 Oberboden abtragen", "0020 Baugrube ausheben" }, group.Children.Select(c => c.Name));
            var position = group.Children[0];
            Assert.Equal(NodeType.Position, position.Type);
            Assert.Equal("01.0010", position.Oz);
            Assert.Equal("Oberboden abtragen", position.ShortTextString);
            Assert.Contains("Dicke bis 30 cm.", position.LongTextString);
            Assert.Equal(125.000M, position.OwnPrice.Quantity);
            Assert.Equal("m3", position.OwnPrice.QuantityUnit);
            // Positions counts the two items of group 01; the group itself is not counted.
            Assert.Equal(2, handler.DataContext.Positions);
            Assert.False(handler.GetLoadStatistics().HasFatalErrors());
        }

        [Fact]
        public void ReadTwoFiles_TakesOfferPricesIntoTender()
        {
            var handler = Load("tender.x83", "offer.x84");

            var group = Node(Node(handler.DataContext, "Leistungsverzeichnis"), "01 Erdarbeiten");
            // With the offer loaded, 125 m3 at 12.50 give 1562.50 and 80 at 20.00 give 1600.00, so
            // the group's tree price is 3162.50.
            Assert.Equal(new[] { 12.50M, 20.00M }, group.Children.Select(c => c.OwnPrice.SinglePrice));
            Assert.Equal(3162.50M, group.SumPrices.TreePriceFullAsDecimal);
            // the offer matches the tender in its positions
            Assert.Empty(XDocument.Parse(handler.NewLoadStatisticsFromGaebXmlToReducedXml()).Descendants("Errors").Elements());
        }

        [Fact]
        public void LoadStatistics_DescribeTenderAndOffer()
        {
            var handler = Load("tender.x83", "offer.x84");

            // The new protocol format has GaebData with separate award and quote file information;
            // TotalsRead holds the offer's total.
            var protocol = XDocument.Parse(handler.NewLoadStatisticsFromGaebXmlToReducedXml()).Root.Element("GaebData");
            Assert.Equal("83", protocol.Element("FileInformationAward").Element("DataExchangePhase").Value);
            Assert.Equal("Rohbau", protocol.Element("FileInformationAward").Element("BoQName").Value);
            Assert.Equal("offer.x84", protocol.Element("FileInformationQuote").Element("FileName").Value);
            Assert.Equal("3162.50", protocol.Element("TotalsRead").Element("Total").Value);

            // The old format keeps a LoadStatistics root whose Info holds key and value pairs of
            // both loads.
            var old = XDocument.Parse(handler.LoadStatisticsFromGaebXmlToReducedXml()).Root;
            Assert.Equal("LoadStatistics", old.Name.LocalName);
            Assert.Empty(old.Element("Errors").Elements());
            // the tender's messages and the offer's
            var info = old.Element("Info").Elements().Select(i => i.Element("Key").Value + ": " + i.Element("Value").Value).ToList();
            // The character count is the length of the string Read returned, so it counts
            // characters, not bytes.
            Assert.Contains($"Eingelesene Daten XML String: Es wurden {Read("tender.x83").Length} Zeichen eingelesen.", info);
            Assert.Contains("Zugeordnete Daten: Es wurden Daten in 2 Positionen übernommen.", info);
        }

        [Fact]
        public void OpenDA83File_ReportsE1203OnlyWhenItemsWereNotRead()
        {
            // the desktop application's open, XML and GAEB 90
            foreach (var file in new[] { "tender.x83", "tender.d83" })
            {
                var handler = new GAEB_XML_Handler(null);
                handler.OpenDA83File(Path(file));
                // A correctly read file, XML or GAEB 90, must leave no errors after the desktop
                // open.
                Assert.Empty(XDocument.Parse(handler.NewLoadStatisticsFromGaebXmlToReducedXml()).Descendants("Errors").Elements());
            }

            // the second item's record is broken: it is not read
            var broken = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "broken.d83");
            // Written with CP850 so the broken file is decoded like the original tender.d83.
            System.IO.File.WriteAllText(broken, Read("tender.d83").Replace("25Baugrube ausheben", "26   Baugrube"), System.Text.Encoding.GetEncoding("CP850"));
            var brokenHandler = new GAEB_XML_Handler(null);
            brokenHandler.OpenDA83File(broken);
            Assert.Contains(XDocument.Parse(brokenHandler.NewLoadStatisticsFromGaebXmlToReducedXml()).Descendants("ErrorNumber"), e => e.Value == "E1203");
        }

        [Fact]
        public void GaebXmlToReducedXml_KeepsPositionsAndMakesProvisionalItemsWithoutTotal()
        {
            var handler = new GAEB_XML_Handler(null);
            // Each QU is followed by a Provis element, so both items become provisional with
            // total.
            var tender = Read("tender.x83").Replace("<QU>m3</QU>", "<QU>m3</QU><Provis>WithTotal</Provis>");

            var reduced = XDocument.Parse(handler.C_GaebXmlToReducedXml(tender, ".x83"));

            Assert.Equal("http://www.gaeb.de/GAEB_DA_XML/200407", Ns(reduced).NamespaceName);
            Assert.Equal("wingaeb xml reduced", reduced.Descendants(Ns(reduced) + "ProgSystem").Single().Value);
            Assert.Equal(new[] { "0010", "0020" }, Items(reduced).Select(i => (string)i.Attribute("RNoPart")));
            Assert.Equal(new[] { "125.000", "80.000" }, Items(reduced).Select(i => i.Element(Ns(reduced) + "Qty").Value));
            // The reduce turns every provisional item into WithoutTotal and warns once per item,
            // giving two W2242 warnings.
            Assert.All(Items(reduced), i => Assert.Equal("WithoutTotal", i.Element(Ns(reduced) + "Provis").Value));
            Assert.Equal(2, XDocument.Parse(handler.GetLoadStatisticsAsString()).Descendants("ErrorNumber").Count(e => e.Value == "W2242"));
        }

        [Fact]
        public void GaebXml83And84ToReducedX84_CarriesOfferPricesAndTotalsOfTheTree()
        {
            // an offer without totals: the group's and the BoQ's are built from the tree
            var offer = Read("offer.x84").Replace("<Totals><Total>3162.50</Total></Totals>", "");
            var reduced = XDocument.Parse(new GAEB_XML_Handler(null).C_GaebXml83And84ToReducedX84(Read("tender.x83"), offer));

            Assert.Equal("84", reduced.Descendants(Ns(reduced) + "DP").Single().Value);
            Assert.Equal(new[] { "12.50", "20.00" }, Items(reduced).Select(i => i.Element(Ns(reduced) + "UP").Value));
            Assert.Equal(new[] { "1562.50", "1600.00" }, Items(reduced).Select(i => i.Element(Ns(reduced) + "IT").Value));
            Assert.Equal("3162.50", reduced.Descendants(Ns(reduced) + "BoQCtgy").Single().Element(Ns(reduced) + "Totals").Element(Ns(reduced) + "Total").Value);
            Assert.Equal("3162.50", reduced.Descendants(Ns(reduced) + "BoQInfo").Single().Element(Ns(reduced) + "Totals").Element(Ns(reduced) + "Total").Value);
            // an offer carries no texts
            Assert.Empty(reduced.Descendants(Ns(reduced) + "Description"));
        }

        [Fact]
        public void GaebXml86And31ToReducedX31_CarriesMeasuredQuantities()
        {
            var reduced = XDocument.Parse(new GAEB_XML_Handler(null).C_GaebXml86And31ToReducedX31(Read("order.x86"), Read("quantities.x31")));

            Assert.Equal("31", reduced.Descendants(Ns(reduced) + "DP").Single().Value);
            // the measurement's items have IDs of their own: they are matched by OZ and keep the order's
            Assert.Equal(new[] { "I1", "I2" }, Items(reduced).Select(i => (string)i.Attribute("ID")));
            Assert.Equal(new[] { "130.000", "75.500" },
                Items(reduced).Select(i => i.Element(Ns(reduced) + "QtyDeterm").Element(Ns(reduced) + "Qty").Value));
        }

        [Fact]
        public void GaebXml86And86ToReducedX86_KeepsIdsOfOldOrderAndNewQuantities()
        {
            var handler = new GAEB_XML_Handler(null);

            var merged = XDocument.Parse(handler.C_GaebXml86And86ToReducedX86(Read("order.x86"), Read("order2.x86")));

            // positions of the old order keep its IDs, a position only in the new one is marked new
            Assert.Equal(new[] { "I1", "I2", "NEU00001" }, Items(merged).Select(i => (string)i.Attribute("ID")));
            Assert.Equal(new[] { "125.000", "90.000", "10.000" }, Items(merged).Select(i => i.Element(Ns(merged) + "Qty").Value));
            // Each IT is quantity times unit price: 125 × 12.50 = 1562.50, 90 × 20.00 = 1800.00,
            // and 10 × 30.00 = 300.00 for the new position.
            Assert.Equal(new[] { "1562.50", "1800.00", "300.00" }, Items(merged).Select(i => i.Element(Ns(merged) + "IT").Value));
        }

        [Fact]
        public void ErrorPaths_GiveTheTypesTheConsoleMapsToItsCodes()
        {
            // code 2: the file is missing
            Assert.Equal("unknown", GAEB_XML_Handler.FileType(Path("missing.x83"), out Exception missing));
            // A missing file gives the type unknown and hands back the FileNotFoundException
            // instead of throwing it.
            Assert.IsType<System.IO.FileNotFoundException>(missing);

            // code 2: not GAEB, nothing is read
            Assert.Equal("OTHERXML", GAEB_XML_Handler.FileType(Path("notgaeb.xml"), out Exception ex));
            Assert.Null(ex);
            var handler = new GAEB_XML_Handler(null);
            // A non-GAEB XML reads as GAEBType.none and leaves fatal errors in the statistics.
            Assert.Equal(InfoClass.GAEBType.none, handler.C_ReadGaebXmlString(Read("notgaeb.xml"), ".xml"));
            Assert.True(handler.GetLoadStatistics().HasFatalErrors());

            // code 7: GAEB 2000
            Assert.Equal("GAEB2000", GAEB_XML_Handler.FileType(Path("old2000.p83"), out ex));
            Assert.Null(ex);

            // a second file that is not a usable offer is refused with fatal errors
            handler = Load("tender.x83");
            Assert.True(handler.C_LoadAdditionalOffer(Read("old2000.p83"), Path("old2000.p83")).HasFatalErrors());
            Assert.True(handler.C_LoadAdditionalOffer(Read("notgaeb.xml"), Path("notgaeb.xml")).HasFatalErrors());
        }

        [Fact]
        public void ReadTwoFiles_LumpSumOfZeroEmptiesTheGroup()
        {
            var offer = Read("offer.x84");
            var handler = Load("tender.x83");
            // A lump sum of zero is inserted into the offer's last Totals element; this load
            // passes no path.
            handler.C_LoadAdditionalOffer(offer.Insert(offer.LastIndexOf("</Totals>"), "<TotalLSUM>0</TotalLSUM>"));

            var group = Node(Node(handler.DataContext, "Leistungsverzeichnis"), "01 Erdarbeiten");
            Assert.Equal(3162.50M, group.SumPrices.TreePriceFullAsDecimal);
            // The full tree price keeps the item sums of 3162.50, while the discounted net sum
            // follows the lump sum to zero.
            Assert.Equal(0M, group.SumPrices.TreePriceDiscounted.NetSum);
        }

        [Fact]
        public void ReadTwoFiles_OfferWithoutLotLevelGoesIntoTheFirstLot()
        {
            // Adding a Lot level of length 1 before BoQLevel makes OZ numbers one part longer.
            var tender = Read("tender.x83").Replace("<BoQBkdn><Type>BoQLevel", "<BoQBkdn><Type>Lot</Type><Length>1</Length><Num>Yes</Num></BoQBkdn><BoQBkdn><Type>BoQLevel");
            int start = tender.IndexOf("<BoQCtgy"), end = tender.IndexOf("</BoQCtgy>") + "</BoQCtgy>".Length;
            string group = tender.Substring(start, end - start);
            string Lot(string no, string content) =>
                $"<BoQCtgy ID=\"L{no}\" RNoPart=\"{no}\"><LblTx><p><span>Los {no}</span></p></LblTx><BoQBody>{content}</BoQBody></BoQCtgy>";
            var handler = new GAEB_XML_Handler(null);
            // The group is wrapped in lot 1 and again in lot 2, whose IDs get a Z prefix so they
            // stay unique in the file.
            handler.C_ReadGaebXmlString(tender.Substring(0, start) + Lot("1", group) + Lot("2", group.Replace("ID=\"", "ID=\"Z")) + tender.Substring(end), ".x83");

            Assert.False(handler.C_LoadAdditionalOffer(Read("offer.x84")).HasFatalErrors());
            var lots = Node(handler.DataContext, "Leistungsverzeichnis").Children.Where(c => !string.IsNullOrEmpty(c.Oz)).ToArray();
            Assert.Equal(new[] { 12.50M, 20.00M }, lots[0].Children.Single().Children.Select(c => c.OwnPrice.SinglePrice));
            // The offer has no lot level, so its prices go into lot 1 only and lot 2 stays at
            // zero.
            Assert.Equal(new[] { 0M, 0M }, lots[1].Children.Single().Children.Select(c => c.OwnPrice.SinglePrice));
        }

        [Fact]
        public void LoadAdditionalFile_RefusedForAnotherStructure_LeavesUnsavedEditsFlagged()
        {
            // OtherStructure inserts a second BoQLevel of length 2 before Item, so the OZ mask
            // differs from the loaded file's.
            static string OtherStructure(string gaeb) =>
                gaeb.Replace("<BoQBkdn><Type>Item", "<BoQBkdn><Type>BoQLevel</Type><Length>2</Length><Num>Yes</Num></BoQBkdn><BoQBkdn><Type>Item");

            // an offer for the tender
            var handler = Load("tender.x83");
            handler.DataContext.Edited = true;
            Assert.True(handler.C_LoadAdditionalOffer(OtherStructure(Read("offer.x84"))).HasFatalErrors());
            // A refused file must not clear Edited, so unsaved edits stay flagged.
            Assert.True(handler.DataContext.Edited);

            // a change order for the order taken for quantities
            handler = Load("order.x86");
            handler.DataContext.Edited = true;
            // A change order is loaded as an additional file only in the EditingQuantities state;
            // finally resets it to ReadOnlyFileOpen so later tests are unaffected.
            ParserGlobals.Instance.CurrentState = State.EditingQuantities;
            try
            {
                Assert.True(handler.C_LoadAdditionalOffer(OtherStructure(Read("order2.x86"))).HasFatalErrors());
            }
            finally
            {
                ParserGlobals.Instance.CurrentState = State.ReadOnlyFileOpen;
            }
            Assert.True(handler.DataContext.Edited);
            Assert.Null(handler.CurrentAdditionalFile);
        }

        [Fact]
        public void LoadAdditionalD84_OfAnotherStructure_IsWarnedOf()
        {
            var handler = Load("tender.x83");
            // The two replacements turn the tender's GAEB 90 records into an 84 file of another
            // structure, which is loaded with warning W2181 instead of being refused.
            var offer = Read("tender.d83").Replace("00        83", "00        84").Replace("11PPPP000", "1122PPPP0");

            var statistics = handler.C_LoadAdditionalOffer(offer);

            Assert.False(statistics.HasFatalErrors());
            Assert.Contains(statistics.MessagesQuote.Warnings, w => w.ErrorNumber == "W2181");
        }

        [Fact]
        public void GaebXml83And84ToReducedX84_KeepsHourlyWageGroups()
        {
            var reduced = XDocument.Parse(new GAEB_XML_Handler(null).C_GaebXml83And84ToReducedX84(Read("tender.x83").Replace("</Itemlist>", "<MastAgrItems /></Itemlist>"), Read("offer.x84")));

            Assert.Single(reduced.Descendants(Ns(reduced) + "MastAgrItems"));
        }

        [Fact]
        public void SaveX84ToFile_ShowsTheSavedOfferAsCreated()
        {
            // Spans and Nodes walk the markup and node trees depth first, so Created finds the one
            // span containing " erstellt " anywhere in the document.
            IEnumerable<MarkupElement> Spans(MarkupElement m) => new[] { m }.Concat(m.Children.SelectMany(Spans));
            IEnumerable<DataClass> Nodes(DataClass d) => new[] { d }.Concat(d.Children.SelectMany(Nodes));
            string Created(GAEB_XML_Handler h) =>
                Nodes(h.DataContext).Where(d => d.Markup != null).SelectMany(d => Spans(d.Markup)).Single(m => m.Content.Contains(" erstellt ")).Content;
            var handler = Load("tender.x83");
            var file = System.IO.Path.GetTempFileName();

            Assert.True(handler.SaveX84ToFile(file, false));
            Assert.StartsWith("X84 Angebotsabgabe erstellt am", Created(handler));
            System.IO.File.Delete(file);
        }

        [Fact]
        public void BidderComplementIds_AreAllListed()
        {
            // Paragraph builds a tgp holding one bidder text complement per given MarkLbl, in
            // order.
            GaebXmlData.tgp Paragraph(params string[] ids) => new GaebXmlData.tgp
            {
                Items = ids.Select(id => (object)new GaebXmlData.tgTextComplement { Kind = GaebXmlData.tgTextComplementKind.Bidder, MarkLbl = id }).ToArray()
            };
            // bidder complements are merged while prices are edited
            var state = ParserGlobals.Instance.CurrentState;
            ParserGlobals.Instance.CurrentState = State.EditingPrices;
            try
            {
                Assert.Equal(new[] { "1", "2" }, Paragraph("1", "2").IdsOfBidderComplements());
                // IDs are collected across all paragraphs of the text in order, giving 1, 2, 3.
                Assert.Equal(new[] { "1", "2", "3" }, new GaebXmlData.tgFText { Items = new object[] { Paragraph("1", "2"), Paragraph("3") } }.IdsOfBidderComplements());
            }
            finally
            {
                ParserGlobals.Instance.CurrentState = state;
            }
        }

        [Fact]
        public void HexOfAString_ReadsBackWithOrWithoutThePreamble()
        {
            var utf8 = System.Text.Encoding.UTF8;
            Assert.Equal("Äb", GAEB_XML_Handler.ConvertHexToString(GAEB_XML_Handler.ConvertStringToHex("Äb", utf8), utf8));
            // EFBBBF is the UTF-8 byte order mark; ConvertHexToString must skip it and give the
            // same text as without it.
            Assert.Equal("Äb", GAEB_XML_Handler.ConvertHexToString("EFBBBF" + GAEB_XML_Handler.ConvertStringToHex("Äb", utf8), utf8));
        }
    }
}
