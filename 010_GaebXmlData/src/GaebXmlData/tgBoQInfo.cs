/*
 * Holds the "BoQInfo" block of a GAEB XML bill of quantities (name, label, breakdown levels,
 * price-split labels, catalogs and totals) and moves it between several representations.
 * UpdateTree turns it into a header node with a markup table, and on the way fills shared state on
 * the parent InfoClass: catalog ids, price-split names, lot and short-text flags. A constructor
 * builds the block from GAEB 90 import data, taking breakdown lengths from the OZ mask and totals
 * from the closing "99" line. Separate and GetReducedXML derive stripped-down copies, while Merge,
 * SaveTotals and ReSaveTotals shift totals between Totals, TotalsFromLoaded8x and a private
 * backup. SameStructureTolerant and GAEB90StyleOzMask compare and summarize breakdown arrays,
 * tolerating a trailing Index level or a leading Lot level.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Linq;
using System.Globalization;

using FenveLin;
using FenveLin.ImExport;
using FenveLin.Import;
using FenveLin.DataObjects;
using FenveLin.Tools;
using FenveLin.LoadStatistics;


namespace GaebXmlData
{
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgBoQInfo : IXml2Tree
    {
        private string nameField;
        private string lblBoQField;
        private tgCPVCode[] cPVCodeField;
        private string cONoField;
        private tgCOStatus cOStatusField;
        /// <summary>
        /// Each "...FieldSpecified" flag backs an XmlSerializer "XxxSpecified" property, which
        /// decides whether the matching optional value is written at all; it must be kept in step
        /// with its value field.
        /// </summary>
        private bool cOStatusFieldSpecified;
        private DateTime dateField;
        private bool dateFieldSpecified;
        /// <summary>
        /// Only read for the OutTxt case in UpdateTree; GetReducedXML defaults it to AllTxt when it
        /// was never specified.
        /// </summary>
        private tgBoQInfoOutlCompl outlComplField;
        private bool outlComplFieldSpecified;
        private tgBoQBkdn[] boQBkdnField;
        private tgBoQInfoNoUPComps noUPCompsField;
        private bool noUPCompsFieldSpecified;
        private tgLblUpComp lblUPComp1Field;
        private tgLblUpComp lblUPComp2Field;
        private tgLblUpComp lblUPComp3Field;
        private tgLblUpComp lblUPComp4Field;
        private tgLblUpComp lblUPComp5Field;
        private tgLblUpComp lblUPComp6Field;
        private string lblTimeField;
        private tgCtlgAssign[] ctlgAssignField;
        private tgTotals totalsField;
        private tgCtlg[] ctlgField;
        /// <summary>
        /// Kept outside the X31 namespace types of this class; nothing in this class reads it
        /// beyond the property.
        /// </summary>
        private GaebXmlX31Data.tgQtyDetermInfo qtyDetermInfoField;

        /// <summary>
        /// Appends one header child under treeNode and fills its markup with a two-column table,
        /// plus a second pair of tables when breakdown levels exist. It also writes shared results
        /// into parentInfo (ShortTextAward, BimCatalogIds, CatalogIds, PriceSplitInfo,
        /// TopLevelAreLots, load warnings), so callers read those after this call. It may also set
        /// this.Name from the file name.
        /// </summary>
        public void UpdateTree(FenveLin.DataClass treeNode, FenveLin.InfoClass parentInfo)
        {
            // The new node is created with the parent's VAT rate center, so it carries the same
            // VAT setting as the rest of the tree.
            FenveLin.DataClass child = new FenveLin.DataClass(parentInfo.VatRateCenter);

            child.Name = "Informationen zum LV";
            // The child is attached before the try block, so the node stays in the tree even if
            // building its markup throws and is caught below.
            treeNode.AddChild(child);

            child.ContainedEditType = ContainsEditableMarkupElementType.ContainsNoEditableMarkupIsHeader;

            // An OutTxt outline completeness is reported only when it was really specified, since
            // the field defaults to AllTxt and would otherwise never match anyway.
            if (OutlComplSpecified && OutlComplRaw == tgBoQInfoOutlCompl.OutTxt)
            {
                parentInfo.ShortTextAward = true;
            }

            // Any exception while building markup is logged and swallowed; rows added before the
            // failure stay in the table, and later parentInfo updates are skipped.
            try
            {
                MarkupElement root = new MarkupElement(ElementType.Root);
                child.ElementType = DataElementType.HeaderInfo;
                child.Markup = root;

                MarkupElement table = TableElementBuilder.TwoColumnsTable();
                root.Children.Add(table);
                MarkupElement subHeading = TableElementBuilder.Row(
                            TableElementBuilder.Cell("Informationen zum LV:",
                                                    "margin-top:2;",
                                                    "font-size:large;font-weight:bold;"),
                            TableElementBuilder.CellWithMargin("")
                                               );
                table.Children.Add(subHeading);

                // Without a name, one is taken from the loaded file, unless no file is known or
                // the path starts with "string". The name is written back into this.Name, so later
                // serialization and export see it too.
                if (string.IsNullOrEmpty(this.Name) && !string.IsNullOrEmpty(parentInfo.File) && !parentInfo.File.StartsWith("string"))
                {
                    FileInfo fileInfo = new FileInfo(parentInfo.File);
                    var ext = fileInfo.Extension.Length;
                    // The extension is cut off and the rest is capped at 20 characters, e.g.
                    // "Projekt.x83" has length 11 and extension length 4, so Min(7, 20) = 7 gives
                    // "Projekt".
                    this.Name = fileInfo.Name.Substring(0, Math.Min(fileInfo.Name.Length - ext, 20));
                }

                if (!string.IsNullOrEmpty(this.Name))
                {
                    MarkupElement name = TableElementBuilder.Row(
                                TableElementBuilder.CellWithMargin("Name:"),
                                TableElementBuilder.CellWithMargin(this.Name)
                                                               );
                    table.Children.Add(name);
                }
                if (!string.IsNullOrEmpty(LblBoQ))
                {
                    MarkupElement caption = TableElementBuilder.Row(TableElementBuilder.CellWithMargin("Bezeichnung:"),
                                                                    TableElementBuilder.CellWithMargin(LblBoQ));
                    table.Children.Add(caption);
                }

                // Catalog rows use a singular label for one entry; for more entries the first row
                // carries the plural label and each further name sits in a row whose label cell is
                // a blank.
                if (Ctlg != null && Ctlg.Length > 0)
                {
                    if (Ctlg.Length == 1)
                    {
                        MarkupElement ctlg = TableElementBuilder.Row(TableElementBuilder.CellWithMargin("Katalogverweis:"),
                                                                        TableElementBuilder.CellWithMargin(Ctlg[0].CtlgName));
                        table.Children.Add(ctlg);
                    }
                    else
                    {
                        MarkupElement ctlg = TableElementBuilder.Row(TableElementBuilder.CellWithMargin("Katalogverweise:"),
                                                                        TableElementBuilder.CellWithMargin(Ctlg[0].CtlgName));
                        table.Children.Add(ctlg);

                        for (int i = 1; i < Ctlg.Length; i++)
                        {
                            // Follow-up rows use plain cells rather than margin cells, so they
                            // line up under the first catalog name without the extra top margin.
                            MarkupElement ctlg2 = TableElementBuilder.Row(TableElementBuilder.Cell(" "),
                                                                    TableElementBuilder.Cell(Ctlg[i].CtlgName));
                            table.Children.Add(ctlg2);
                        }
                    }

                    // Every catalog is registered with parentInfo whether or not it was displayed;
                    // duplicate ids are skipped, so the first name seen for an id wins.
                    foreach (tgCtlg c in Ctlg)
                    {
                        // A catalog counts as BIM when its id ends in "0_QtyLink" (any case) or
                        // its type is "BIM" in any case; such ids are also collected, without
                        // duplicates, in BimCatalogIds.
                        if (c.CtlgID.EndsWith("0_QtyLink", StringComparison.InvariantCultureIgnoreCase) ||
                            c.CtlgType.ToUpperInvariant() == "BIM")
                        {
                            if (!parentInfo.BimCatalogIds.Contains(c.CtlgID))
                            {
                                parentInfo.BimCatalogIds.Add(c.CtlgID);
                            }
                        }

                        if (!parentInfo.CatalogIds.ContainsKey(c.CtlgID))
                        {
                            parentInfo.CatalogIds.Add(c.CtlgID, c.CtlgName);
                        }
                    }
                }

                // A count of one price component is reported as warning W2217 in both the general
                // load warnings and the award message list, and no price-split rows are built for
                // it.
                if (NoUPCompsSpecified && NoUPComps == tgBoQInfoNoUPComps.Item1)
                {
                    string txt = "Anzahl der Einheitspreisanteile (NoUPComps): '1' ist kein gültiger Wert und wird igoriert.";
                    tMessage msg = new tMessage("W2217", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQInfo", "UpdateTree", "Warning",
                                        "Preissplit " + "Informationen", txt, null);
                    parentInfo.LoadStats.AddWarning(txt);
                    parentInfo.LoadStats.MessagesAward.AddWarning(msg);
                }
                // Item0 (no split) and Item1 (warned above) are excluded, so this block only runs
                // for two to six components; the default branch only guards against other enum
                // values and yields "0".
                if (NoUPCompsSpecified && NoUPComps != tgBoQInfoNoUPComps.Item0 && NoUPComps != tgBoQInfoNoUPComps.Item1)
                {
                    string str = "";
                    int nrOfParts = 0;

                    switch (NoUPComps)
                    {
                        case tgBoQInfoNoUPComps.Item2:
                            str = "2";
                            nrOfParts = 2;
                            break;
                        case tgBoQInfoNoUPComps.Item3:
                            str = "3";
                            nrOfParts = 3;
                            break;
                        case tgBoQInfoNoUPComps.Item4:
                            str = "4";
                            nrOfParts = 4;
                            break;
                        case tgBoQInfoNoUPComps.Item5:
                            str = "5";
                            nrOfParts = 5;
                            break;
                        case tgBoQInfoNoUPComps.Item6:
                            str = "6";
                            nrOfParts = 6;
                            break;
                        default:
                            str = "0";
                            nrOfParts = 0;
                            break;
                    }

                    MarkupElement e3 = TableElementBuilder.Row(TableElementBuilder.CellWithMargin("Anzahl der Einheitspreisanteile:"),
                                                               TableElementBuilder.CellWithMargin(str));
                    table.Children.Add(e3);
                    // PriceSplitInfo is replaced with a new object sized nrOfParts, so any earlier
                    // price split on parentInfo is discarded; e.g. Item3 gives three names filled
                    // from LblUPComp1 to LblUPComp3.
                    parentInfo.PriceSplitInfo = new PriceSplitNames(nrOfParts);

                    // The cascading ">=" checks fill rows and names in order up to nrOfParts; a
                    // missing label object yields a row with a null text and a null name rather
                    // than an exception.
                    if (nrOfParts >= 1)
                    {
                        MarkupElement e4 = TableElementBuilder.Row(TableElementBuilder.CellWithMargin("Bezeichnung des 1. EP-Anteils"),
                                                                   TableElementBuilder.CellWithMargin(LblUPComp1?.Value));

                        // Marking rows as UPCompX tags them as price-split label rows, separate
                        // from the plain info rows above.
                        e4.MarkupType = MarkupElementType.UPCompX;
                        table.Children.Add(e4);

                        parentInfo.PriceSplitInfo.Names[0] = LblUPComp1?.Value;
                    }
                    if (nrOfParts >= 2)
                    {
                        MarkupElement e5 = TableElementBuilder.Row(TableElementBuilder.CellWithMargin("Bezeichnung des 2. EP-Anteils"),
                                                                   TableElementBuilder.CellWithMargin(LblUPComp2?.Value));

                        e5.MarkupType = MarkupElementType.UPCompX;
                        table.Children.Add(e5);
                        parentInfo.PriceSplitInfo.Names[1] = LblUPComp2?.Value;
                    }
                    if (nrOfParts >= 3)
                    {
                        MarkupElement e6 = TableElementBuilder.Row(TableElementBuilder.CellWithMargin("Bezeichnung des 3. EP-Anteils"),
                                                                   TableElementBuilder.CellWithMargin(LblUPComp3?.Value));
                        e6.MarkupType = MarkupElementType.UPCompX;
                        table.Children.Add(e6);
                        parentInfo.PriceSplitInfo.Names[2] = LblUPComp3?.Value;
                    }
                    if (nrOfParts >= 4)
                    {
                        MarkupElement e7 = TableElementBuilder.Row(TableElementBuilder.CellWithMargin("Bezeichnung des 4. EP-Anteils"),
                                                                   TableElementBuilder.CellWithMargin(LblUPComp4?.Value));
                        e7.MarkupType = MarkupElementType.UPCompX;
                        table.Children.Add(e7);
                        parentInfo.PriceSplitInfo.Names[3] = LblUPComp4?.Value;
                    }
                    if (nrOfParts >= 5)
                    {
                        MarkupElement e8 = TableElementBuilder.Row(TableElementBuilder.CellWithMargin("Bezeichnung des 5. EP-Anteils"),
                                                                   TableElementBuilder.CellWithMargin(LblUPComp5?.Value));
                        e8.MarkupType = MarkupElementType.UPCompX;
                        table.Children.Add(e8);
                        parentInfo.PriceSplitInfo.Names[4] = LblUPComp5?.Value;
                    }
                    if (nrOfParts >= 6)
                    {
                        MarkupElement e9 = TableElementBuilder.Row(TableElementBuilder.CellWithMargin("Bezeichnung des 6. EP-Anteils"),
                                                                   TableElementBuilder.CellWithMargin(LblUPComp6?.Value));
                        e9.MarkupType = MarkupElementType.UPCompX;
                        table.Children.Add(e9);
                        parentInfo.PriceSplitInfo.Names[5] = LblUPComp6?.Value;
                    }

                    // The time unit label is shown and stored only when a split exists and the
                    // label is not blank.
                    if (nrOfParts >= 1 && !string.IsNullOrWhiteSpace(LblTime))
                    {
                        MarkupElement e10 = TableElementBuilder.Row(TableElementBuilder.CellWithMargin("Bezeichnung der Zeiteinheit"),
                                                                    TableElementBuilder.CellWithMargin(LblTime));
                        e10.MarkupType = MarkupElementType.UPCompX;
                        table.Children.Add(e10);
                        parentInfo.PriceSplitInfo.TimeLabel = LblTime;
                    }
                }

                // The breakdown goes into its own tables: a two-column table holding only the
                // section heading and a four-column table for the levels.
                if (BoQBkdn != null && BoQBkdn.Length > 0)
                {
                    MarkupElement e = TableElementBuilder.TwoColumnsTable();
                    root.Children.Add(e);

                    MarkupElement info = TableElementBuilder.FourColumnsTable();
                    root.Children.Add(info);

                    MarkupElement infoHeading = TableElementBuilder.Cell("Informationen zur Gliederung:",
                                                                    "margin-top:2;",
                                                                    "font-size:large;font-weight:bold;");
                    MarkupElement row = TableElementBuilder.Row(infoHeading, TableElementBuilder.CellWithMargin(""));
                    e.Children.Add(row);

                    // The static overload supplies the column heading cells before any level rows.
                    info.Children.AddRange(tgBoQBkdn.MarkupElements());

                    // Levels are numbered from 1 in array order, so the first BoQBkdn entry gets
                    // "1"; a Lot level also gets a number.
                    int levelCounter = 1;
                    foreach (tgBoQBkdn bd in BoQBkdn)
                    {
                        MarkupElement rowNumber = TableElementBuilder.Cell(string.Format("{0:D}", levelCounter), "margin-top:2;",
                                                                "margin-left:50;");

                        info.Children.AddRange(bd.MarkupElements(rowNumber));

                        // Any Lot entry, not only the first one, marks the parent's top level as
                        // lots.
                        if (bd.Type == tgBoQBkdnType.Lot)
                        {
                            parentInfo.TopLevelAreLots = true;
                        }

                        levelCounter++;
                    }
                }
            }
            catch (System.Exception x)
            {
                // The source name passed to the log identifies this method, so log entries can be
                // traced back here.
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgBoQInfo::UpdateTree()", x);
            }
        }

        /// <summary>
        /// Returns the totals markup for this block and delegates all formatting to tgTotals,
        /// choosing totalTop or total by the top flag.
        /// </summary>
        public List<MarkupElement> MarkupElements(DataClass treeItem, InfoClass parentInfo, tgGAEB gaeb, bool top)
        {
            // The first call takes a snapshot of the loaded totals into TotalsFromLoaded8x before
            // anything can change them; later calls keep the existing snapshot.
            if (TotalsFromLoaded8x == null && Totals != null)
            {
                TotalsFromLoaded8x = new tgTotals(Totals);
            }
            // An empty tgTotals is created when none exists, so Totals is never null after this
            // method and the delegation below always has an object to call.
            if (Totals == null)
            {
                Totals = new tgTotals();
            }

            return Totals.MarkupElements(treeItem, parentInfo, gaeb, top ? tgTotals.TotalType.totalTop : tgTotals.TotalType.total);
        }

        /// <summary>
        /// Takes only the totals from x84; every other field of this instance stays as it is.
        /// </summary>
        public void Merge(tgBoQInfo x84, LoadStatistics loadStatistics)
        {
            // The snapshot is cleared first, so when x84 has no totals the snapshot ends up null
            // while this.totalsField is left untouched.
            TotalsFromLoaded8x = null;

            if (x84.totalsField != null)
            {
                // Two separate tgTotals objects are built, so later edits to Totals and the
                // TotalsFromLoaded8x snapshot do not refer to the same instance.
                this.totalsField = new tgTotals(x84.totalsField);
                TotalsFromLoaded8x = new tgTotals(x84.totalsField);
            }
        }

        /// <summary>
        /// Builds a new tgBoQInfo holding the name, the breakdown and the totals; COStatus, date,
        /// outline completeness and price split are marked unspecified, so the serializer leaves
        /// them out.
        /// </summary>
        public tgBoQInfo Separate(bool reduced, LoadStatistics loadStatistics)
        {
            tgBoQInfo q83 = new tgBoQInfo();

            // Only a non-null name is copied, so a null name stays null on the copy as the default
            // constructor leaves it.
            if (this.Name != null)
            {
                q83.Name = this.Name;
            }

            q83.COStatusSpecified = false;
            q83.DateSpecified = false;
            q83.OutlComplSpecified = false;

            // The new array keeps the source length; null source entries are skipped and later
            // entries shift forward.
            if (BoQBkdn != null)
            {
                q83.BoQBkdn = new tgBoQBkdn[BoQBkdn.Length];

                int i = 0;
                foreach (tgBoQBkdn bkdn in this.BoQBkdn)
                {
                    if (bkdn != null)
                    {
                        // In reduced mode each level goes through GetReducedXML, which may add its
                        // own messages to loadStatistics; otherwise the tgBoQBkdn copy constructor
                        // is used.
                        if (reduced)
                        {
                            q83.boQBkdnField[i++] = bkdn.GetReducedXML(loadStatistics);
                        }
                        else
                        {
                            q83.boQBkdnField[i++] = new tgBoQBkdn(bkdn);
                        }
                    }
                }
            }

            q83.NoUPCompsSpecified = false;
            // In reduced mode a real price split (two to six components) is dropped, and warning
            // W2133 is reported in the general warnings and the quote message list when statistics
            // are available.
            if (reduced && NoUPCompsSpecified && NoUPComps != tgBoQInfoNoUPComps.Item0 && NoUPComps != tgBoQInfoNoUPComps.Item1)
            {
                if (loadStatistics != null)
                {
                    string txt = "Beim Reduzieren wurden Preissplit Informationen verworfen.";
                    tMessage msg = new tMessage("W2133", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQInfo", "Separate", "Warning",
                                            "Preissplit " + "Informationen", txt, null);
                    loadStatistics.AddWarning(txt);
                    loadStatistics.MessagesQuote.AddWarning(msg);
                }
            }

            // Totals are passed through tgTotals.Separate when present; otherwise the copy gets an
            // empty tgTotals, so its Totals is never null.
            if (this.Totals != null)
            {
                q83.Totals = Totals.Separate(loadStatistics);
            }
            else
            {
                q83.Totals = new tgTotals();
            }

            return q83;
        }

        /// <summary>
        /// Copies the header fields into the award header details of an Excel export and sets the
        /// price-split count and labels.
        /// </summary>
        public void GetExcelExportHeaderData(ExcelExportHeaderData export)
        {
            export.HeaderDataDetailsAward.BoQInfoName = this.Name;
            export.HeaderDataDetailsAward.BoQInfoLblBoQ = this.LblBoQ;

            // The breakdown is exported as a single mask string built by GAEB90StyleOzMask, not as
            // separate levels.
            export.HeaderDataDetailsAward.BoQInfoBoQBkdn = GAEB90StyleOzMask(this.BoQBkdn);
            // Date is the formatted string from the property getter, so an unspecified date still
            // shows as DateTime.MinValue in "yyyy-MM-dd" form.
            export.HeaderDataDetailsAward.BoQInfoDate = this.Date;
            // Labels are appended to export.LblUPComps, which is not cleared here, in component
            // order; missing label objects add null entries. Item0, Item1 and unspecified counts
            // all export 0 components.
            if (NoUPCompsSpecified)
            {
                switch (NoUPComps)
                {
                    case tgBoQInfoNoUPComps.Item2:
                        {
                            export.NoUPComps = 2;
                            export.LblUPComps.Add(this.LblUPComp1?.Value);
                            export.LblUPComps.Add(this.LblUPComp2?.Value);
                            break;
                        }
                    case tgBoQInfoNoUPComps.Item3:
                        {
                            export.NoUPComps = 3;
                            export.LblUPComps.Add(this.LblUPComp1?.Value);
                            export.LblUPComps.Add(this.LblUPComp2?.Value);
                            export.LblUPComps.Add(this.LblUPComp3?.Value);
                            break;
                        }
                    case tgBoQInfoNoUPComps.Item4:
                        {
                            export.NoUPComps = 4;
                            export.LblUPComps.Add(this.LblUPComp1?.Value);
                            export.LblUPComps.Add(this.LblUPComp2?.Value);
                            export.LblUPComps.Add(this.LblUPComp3?.Value);
                            export.LblUPComps.Add(this.LblUPComp4?.Value);
                            break;
                        }
                    case tgBoQInfoNoUPComps.Item5:
                        {
                            export.NoUPComps = 5;
                            export.LblUPComps.Add(this.LblUPComp1?.Value);
                            export.LblUPComps.Add(this.LblUPComp2?.Value);
                            export.LblUPComps.Add(this.LblUPComp3?.Value);
                            export.LblUPComps.Add(this.LblUPComp4?.Value);
                            export.LblUPComps.Add(this.LblUPComp5?.Value);
                            break;
                        }
                    case tgBoQInfoNoUPComps.Item6:
                        {
                            export.NoUPComps = 6;
                            export.LblUPComps.Add(this.LblUPComp1?.Value);
                            export.LblUPComps.Add(this.LblUPComp2?.Value);
                            export.LblUPComps.Add(this.LblUPComp3?.Value);
                            export.LblUPComps.Add(this.LblUPComp4?.Value);
                            export.LblUPComps.Add(this.LblUPComp5?.Value);
                            export.LblUPComps.Add(this.LblUPComp6?.Value);
                            break;
                        }
                    default:
                        {
                            export.NoUPComps = 0;
                            break;
                        }
                }
            }
            else
            {
                export.NoUPComps = 0;
            }
            // The numeric count is also stored as text, e.g. 3 becomes "3".
            export.HeaderDataDetailsAward.NoUPComps = string.Format("{0}", export.NoUPComps);
        }

        /// <summary>
        /// Compares the breakdown structure with cmp; the result stays unknown unless both
        /// breakdown arrays exist.
        /// </summary>
        public tgGAEB.SameStructureReturn SameStructure(tgBoQInfo cmp)
        {
            tgGAEB.SameStructureReturn sameStructure = tgGAEB.SameStructureReturn.unknown;

            if (this != null && cmp != null)
            {
                if (this.BoQBkdn != null && cmp.BoQBkdn != null)
                {
                    sameStructure = SameStructureTolerant(this.BoQBkdn, cmp.BoQBkdn);
                    // As a side effect, both OZ masks are stored in OwnGaeb90StyleOz and
                    // CmpGaeb90StyleOz, but only when both arrays exist; otherwise earlier values
                    // remain.
                    OwnGaeb90StyleOz = GAEB90StyleOzMask(this.BoQBkdn);
                    CmpGaeb90StyleOz = GAEB90StyleOzMask(cmp.BoQBkdn);
                }
            }
            return sameStructure;
        }

        /// <summary>
        /// Compares two breakdown arrays level by level and tolerates a trailing Index level on one
        /// side or an extra leading Lot level on own. It returns unknown when either array is null
        /// or empty.
        /// </summary>
        public static tgGAEB.SameStructureReturn SameStructureTolerant(tgBoQBkdn[] own, tgBoQBkdn[] cmp)
        {
            tgGAEB.SameStructureReturn sameStructure = tgGAEB.SameStructureReturn.unknown;

            if (own != null && cmp != null && own.Length > 0 && cmp.Length > 0)
            {
                // If only own ends with an Index level, a copy of own made by CopyArray is
                // compared recursively; a plain "same" result is then reported as
                // sameExeptIndexRhs, and any other result passes through unchanged.
                if (own[own.Length - 1].Type == tgBoQBkdnType.Index && cmp[cmp.Length - 1].Type != tgBoQBkdnType.Index)
                {
                    tgBoQBkdn[] ownCopy = tgBoQBkdn.CopyArray(own, false, true);

                    var ret = tgBoQInfo.SameStructureTolerant(ownCopy, cmp);
                    if (ret == tgGAEB.SameStructureReturn.same)
                    {
                        sameStructure = tgGAEB.SameStructureReturn.sameExeptIndexRhs;
                    }
                    else
                    {
                        sameStructure = ret;
                    }
                }
                else if (own[own.Length - 1].Type != tgBoQBkdnType.Index && cmp[cmp.Length - 1].Type == tgBoQBkdnType.Index)
                {
                    // The mirror case: only cmp ends with an Index level, a CopyArray copy of cmp
                    // is compared, and a "same" result becomes sameExeptIndexLhs.
                    tgBoQBkdn[] cmpCopy = tgBoQBkdn.CopyArray(cmp, false, true);

                    var ret = tgBoQInfo.SameStructureTolerant(own, cmpCopy);
                    if (ret == tgGAEB.SameStructureReturn.same)
                    {
                        sameStructure = tgGAEB.SameStructureReturn.sameExeptIndexLhs;
                    }
                    else
                    {
                        sameStructure = ret;
                    }
                }
                else if (own.Length == cmp.Length)
                {
                    // With equal lengths the start value is "same"; each level's SameType result
                    // replaces it when its enum value is larger. The order of the
                    // SameStructureReturn values therefore decides which difference wins.
                    int i = 0;
                    sameStructure = tgGAEB.SameStructureReturn.same;
                    foreach (tgBoQBkdn x in own)
                    {
                        var structureinfo = x.SameType(cmp[i++]);

                        if (structureinfo > sameStructure)
                        {
                            sameStructure = structureinfo;
                        }
                    }
                }
                else if (own.Length == (cmp.Length + 1))
                {
                    // When own has exactly one level more and starts with a Lot, the CopyArray
                    // copy of own is compared and "same" becomes sameExeptLotLevel; the reverse
                    // case (cmp longer by one) falls through to "different".
                    if (own[0].Type == tgBoQBkdnType.Lot)
                    {
                        tgBoQBkdn[] ownCopy = tgBoQBkdn.CopyArray(own, true, false);

                        var ret = tgBoQInfo.SameStructureTolerant(ownCopy, cmp);
                        if (ret == tgGAEB.SameStructureReturn.same)
                        {
                            sameStructure = tgGAEB.SameStructureReturn.sameExeptLotLevel;
                        }
                        else
                        {
                            sameStructure = ret;
                        }
                    }
                    else
                    {
                        // One extra level that is not a Lot counts as a real structural
                        // difference.
                        sameStructure = tgGAEB.SameStructureReturn.different;
                    }
                }
                else
                {
                    // Length differences of two or more levels, or cmp being longer without an
                    // Index match, are always "different".
                    sameStructure = tgGAEB.SameStructureReturn.different;
                }
            }
            return sameStructure;
        }

        /// <summary>
        /// Lots are detected only from the first breakdown level; a Lot at a later position does
        /// not count here.
        /// </summary>
        public bool HasLots()
        {
            bool hasLots = false;

            if (this.BoQBkdn != null && BoQBkdn.Length > 0)
            {
                if (BoQBkdn[0].Type == tgBoQBkdnType.Lot)
                {
                    hasLots = true;
                }
            }

            return hasLots;
        }

        /// <summary>
        /// Joins the short forms of all levels into one dotted mask string and returns "" for a
        /// null array.
        /// </summary>
        public static string GAEB90StyleOzMask(tgBoQBkdn[] myThis)
        {
            string oz = "";
            if (myThis != null)
            {
                // The position counts only non-Lot levels, so for [Lot, BoQLevel, Item]
                // ToShortString gets 1, 1 and 2.
                int position = 1;
                bool firstElement = true;
                foreach (tgBoQBkdn bkdn in myThis)
                {
                    string shortString = bkdn.ToShortString(position);
                    // Levels whose short form is empty add nothing, not even a separator.
                    if (!string.IsNullOrEmpty(shortString))
                    {
                        if (!firstElement)
                        {
                            oz += ".";
                        }
                        oz += shortString;
                    }

                    // The first array entry is never preceded by a dot; firstElement is cleared
                    // after it whether or not it produced text.
                    if (bkdn.Type != tgBoQBkdnType.Lot)
                    {
                        position++;
                    }
                    firstElement = false;
                }
            }
            return oz;
        }

        /// <summary>
        /// Returns the same price-split names that UpdateTree writes to PriceSplitInfo, but without
        /// building markup or changing any shared state.
        /// </summary>
        public PriceSplitNames GetPriceSplit()
        {
            PriceSplitNames priceSplitNames = null;
            // Returns null when no split is specified or the count is Item0 or Item1; callers must
            // handle null.
            if (this.NoUPCompsSpecified && this.NoUPComps != tgBoQInfoNoUPComps.Item0 && this.NoUPComps != tgBoQInfoNoUPComps.Item1)
            {
                int nrOfParts = 0;
                switch (NoUPComps)
                {
                    case tgBoQInfoNoUPComps.Item2:
                        {
                            nrOfParts = 2;
                            break;
                        }
                    case tgBoQInfoNoUPComps.Item3:
                        {
                            nrOfParts = 3;
                            break;
                        }
                    case tgBoQInfoNoUPComps.Item4:
                        {
                            nrOfParts = 4;
                            break;
                        }
                    case tgBoQInfoNoUPComps.Item5:
                        {
                            nrOfParts = 5;
                            break;
                        }
                    case tgBoQInfoNoUPComps.Item6:
                        {
                            nrOfParts = 6;
                            break;
                        }
                    default:
                        {
                            nrOfParts = 0;
                            break;
                        }
                }

                // For example Item4 yields a four-entry name list taken from LblUPComp1 to
                // LblUPComp4, with null for any missing label object. Unlike UpdateTree, LblTime
                // is not copied here.
                priceSplitNames = new PriceSplitNames(nrOfParts);
                if (nrOfParts >= 1)
                {
                    priceSplitNames.Names[0] = LblUPComp1?.Value;
                }
                if (nrOfParts >= 2)
                {
                    priceSplitNames.Names[1] = LblUPComp2?.Value;
                }
                if (nrOfParts >= 3)
                {
                    priceSplitNames.Names[2] = LblUPComp3?.Value;
                }
                if (nrOfParts >= 4)
                {
                    priceSplitNames.Names[3] = LblUPComp4?.Value;
                }
                if (nrOfParts >= 5)
                {
                    priceSplitNames.Names[4] = LblUPComp5?.Value;
                }
                if (nrOfParts >= 6)
                {
                    priceSplitNames.Names[5] = LblUPComp6?.Value;
                }
            }

            return priceSplitNames;
        }

        /// <summary>
        /// Builds a reduced copy holding name, label, outline completeness, breakdown, catalog
        /// assignments, catalogs and change-order data; totals and price split are left out, and
        /// CPV codes and LblTime are not copied.
        /// </summary>
        public tgBoQInfo GetReducedXML(LoadStatistics loadStatistics)
        {
            tgBoQInfo reducedBoQInfo = new tgBoQInfo();
            reducedBoQInfo.nameField = nameField;
            reducedBoQInfo.lblBoQField = lblBoQField;

            // Name and label fill each other: if both are empty, both become ""; if only the name
            // is empty it comes from the label; if only the label is empty it comes from the name.
            if (string.IsNullOrEmpty(reducedBoQInfo.Name))
            {
                if (string.IsNullOrEmpty(reducedBoQInfo.lblBoQField))
                {
                    reducedBoQInfo.nameField = "";
                    reducedBoQInfo.lblBoQField = "";
                }
                else
                {
                    // A label longer than 20 characters is cut to 18 characters plus "..", so the
                    // name stays at 20; e.g. a 25-character label gives its first 18 characters
                    // followed by "..".
                    if (reducedBoQInfo.lblBoQField.Length > 20)
                    {
                        reducedBoQInfo.nameField = reducedBoQInfo.lblBoQField.Substring(0, 18) + "..";
                    }
                    else
                    {
                        reducedBoQInfo.nameField = reducedBoQInfo.lblBoQField;
                    }
                }
            }
            else
            {
                if (string.IsNullOrEmpty(reducedBoQInfo.lblBoQField))
                {
                    reducedBoQInfo.lblBoQField = reducedBoQInfo.nameField;
                }
            }

            // An unspecified outline completeness is written explicitly as AllTxt with its flag
            // set, so the reduced XML always carries this element.
            if (this.OutlComplSpecified)
            {
                reducedBoQInfo.outlComplField = outlComplField;
                reducedBoQInfo.outlComplFieldSpecified = outlComplFieldSpecified;
            }
            else
            {
                reducedBoQInfo.outlComplField = tgBoQInfoOutlCompl.AllTxt;
                reducedBoQInfo.outlComplFieldSpecified = true;
            }

            // As in Separate, the arrays keep the source length and null entries are skipped, with
            // the following entries moving forward.
            if (BoQBkdn != null)
            {
                reducedBoQInfo.BoQBkdn = new tgBoQBkdn[BoQBkdn.Length];

                int i = 0;
                foreach (tgBoQBkdn bkdn in this.BoQBkdn)
                {
                    if (bkdn != null)
                    {
                        reducedBoQInfo.BoQBkdn[i++] = bkdn.GetReducedXML(loadStatistics);
                    }
                }
            }

            if (CtlgAssign != null)
            {
                reducedBoQInfo.CtlgAssign = new tgCtlgAssign[CtlgAssign.Length];

                int i = 0;

                foreach (tgCtlgAssign ctlgAssign in this.CtlgAssign)
                {
                    if (ctlgAssign != null)
                    {
                        // Catalog assignments are shared with the source, not copied, while
                        // catalogs below go through their own GetReducedXML.
                        reducedBoQInfo.CtlgAssign[i++] = ctlgAssign;
                    }
                }
            }

            if (Ctlg != null)
            {
                reducedBoQInfo.Ctlg = new tgCtlg[Ctlg.Length];

                int i = 0;

                foreach (tgCtlg ctlg in this.Ctlg)
                {
                    if (ctlg != null)
                    {
                        reducedBoQInfo.Ctlg[i++] = ctlg.GetReducedXML();
                    }
                }

            }

            // The change-order number is copied as is; its status is carried only when it was
            // specified.
            reducedBoQInfo.CONo = this.CONo;

            if (COStatusSpecified)
            {
                reducedBoQInfo.COStatus = COStatus;
                reducedBoQInfo.COStatusSpecified = true;
            }

            // do not copy totals
            return reducedBoQInfo;
        }

        /// <summary>
        /// Moves Totals into a private backup and sets Totals to null; ReSaveTotals restores it.
        /// The two calls must be paired, and a call while Totals is already null does nothing.
        /// </summary>
        public void SaveTotals()
        {
            if (Totals != null)
            {
                totalsBackup = Totals;
                Totals = null;
            }
        }

        /// <summary>
        /// Puts the backup back into Totals and clears it; any Totals assigned between the two
        /// calls is overwritten, and nothing happens if no backup exists.
        /// </summary>
        public void ReSaveTotals()
        {
            if (totalsBackup != null)
            {
                Totals = totalsBackup;
                totalsBackup = null;
            }
        }

        /// <summary>
        /// Holds the Totals detached by SaveTotals until ReSaveTotals restores them.
        /// </summary>
        private tgTotals totalsBackup;

        /// <summary>
        /// Filled only by SameStructure; not serialized.
        /// </summary>
        [XmlIgnore]
        public string OwnGaeb90StyleOz { get => _ownGaeb90StyleOz; set => _ownGaeb90StyleOz = value; }

        [XmlIgnore]
        public string CmpGaeb90StyleOz { get => _cmpGaeb90StyleOz; set => _cmpGaeb90StyleOz = value; }

        private string _ownGaeb90StyleOz;
        private string _cmpGaeb90StyleOz;

        /// <summary>
        /// Sets all optional values to defaults with their Specified flags false, so a fresh
        /// instance serializes without COStatus, Date, OutlCompl or NoUPComps.
        /// </summary>
        public tgBoQInfo()
        {
            this.nameField = null;
            this.lblBoQField = null;
            this.cPVCodeField = null;
            this.cONoField = null;
            this.cOStatusField = tgCOStatus.Approved;
            this.cOStatusFieldSpecified = false;
            this.dateField = DateTime.MinValue;
            this.dateFieldSpecified = false;
            this.outlComplField = tgBoQInfoOutlCompl.AllTxt;
            this.outlComplFieldSpecified = false;
            this.boQBkdnField = null;
            this.noUPCompsField = tgBoQInfoNoUPComps.Item0;
            this.noUPCompsFieldSpecified = false;
            this.lblUPComp1Field = null;
            this.lblUPComp2Field = null;
            this.lblUPComp3Field = null;
            this.lblUPComp4Field = null;
            this.lblUPComp5Field = null;
            this.lblUPComp6Field = null;
            this.lblTimeField = null;
            this.ctlgAssignField = null;
            this.totalsField = null;
            this.ctlgField = null;
            this._ownGaeb90StyleOz = null;
            this._cmpGaeb90StyleOz = null;
        }

        /// <summary>
        /// Builds the block from GAEB 90 import data: the label comes from the build info, the
        /// breakdown levels from the OZ mask and lot/index flags, price-split labels from the build
        /// info, and totals from the closing "99" line of the EndeLV node.
        /// </summary>
        public tgBoQInfo(GAEBBuildInfo buildInfo, GAEB90RootNode importData, LoadStatistics loadStatistics)
                : this()
        {
            this.nameField = null;
            this.lblBoQField = buildInfo.LvName;
            this.outlComplField = tgBoQInfoOutlCompl.AllTxt;
            this.outlComplFieldSpecified = true;
            int realLevels = buildInfo.Levels;                                  // could be 0 for project with lots, only
            int realLevelsWithLots = realLevels + (buildInfo.Lots ? 1 : 0);
            // Example: with 3 levels and lots, the array has 4 entries: Lot, BoQLevel, BoQLevel,
            // Item. With 0 levels and lots, the array has 1 entry, which holds only the Lot level.
            this.boQBkdnField = new tgBoQBkdn[realLevelsWithLots];

            // The Lot level always gets length "2" and sits at index 0, ahead of the OZ mask
            // parts.
            if (realLevelsWithLots >= 1 && buildInfo.Lots)                      // lots, with or without further levels
            {
                this.boQBkdnField[0] = new tgBoQBkdn();
                this.boQBkdnField[0].Length = "2";
                this.boQBkdnField[0].Type = tgBoQBkdnType.Lot;
            }
            // The middle levels map to mask parts shifted by one when lots exist; with lots and 3
            // levels, indexes 1 and 2 take PartLength(0) and PartLength(1), and index 3 below
            // takes PartLength(2).
            for (int i = (buildInfo.Lots ? 1 : 0); i < (realLevelsWithLots - 1); i++)
            {
                this.boQBkdnField[i] = new tgBoQBkdn();
                this.boQBkdnField[i].Length = string.Format("{0}", buildInfo.OzMask.PartLength(i - (buildInfo.Lots ? 1 : 0)));
                this.boQBkdnField[i].Type = tgBoQBkdnType.BoQLevel;
            }
            if (realLevels >= 1) // this is not the case for projects with lots, only
            {
                this.boQBkdnField[realLevelsWithLots - 1] = new tgBoQBkdn();
                this.boQBkdnField[realLevelsWithLots - 1].Length = string.Format("{0}", buildInfo.OzMask.PartLength(realLevels - 1));
                // With an index and more than one level, the last entry becomes Index and the one
                // before, already created as BoQLevel by the loop, is changed to Item; e.g. 3
                // levels, no lots, index gives [BoQLevel, Item, Index].
                if (buildInfo.Index && realLevels > 1)
                {
                    this.boQBkdnField[realLevelsWithLots - 1].Type = tgBoQBkdnType.Index;
                    this.boQBkdnField[realLevelsWithLots - 2].Type = tgBoQBkdnType.Item;
                }
                else
                {
                    this.boQBkdnField[realLevelsWithLots - 1].Type = tgBoQBkdnType.Item;
                }
            }

            // NoUPComps is always marked specified here, Item0 when there is no split, so the XML
            // always states the component count.
            this.noUPCompsField = tgBoQInfoNoUPComps.Item0;
            this.noUPCompsFieldSpecified = true;
            if (buildInfo.PriceSplit.PriceIsSplit)
            {
                // Only 2, 3 or 4 components are mapped; any other count, including 5 or 6, falls
                // to default and drops the split with all labels cleared.
                switch (buildInfo.PriceSplit.PricePartCount)
                {
                    case 2:
                        {
                            this.noUPCompsField = tgBoQInfoNoUPComps.Item2;
                            this.noUPCompsFieldSpecified = true;
                            this.LblUPComp1 = new tgLblUpComp();
                            // Values are trimmed, but the type is derived from the untrimmed name
                            // passed to TypeFromGaeb90.
                            this.LblUPComp1.Value = buildInfo.PriceSplit.Names[0]?.Trim();
                            this.LblUPComp1.Type = tgLblUpComp.TypeFromGaeb90(buildInfo.PriceSplit.Names[0]);

                            this.LblUPComp2 = new tgLblUpComp();
                            this.LblUPComp2.Value = buildInfo.PriceSplit.Names[1]?.Trim();
                            this.LblUPComp2.Type = tgLblUpComp.TypeFromGaeb90(buildInfo.PriceSplit.Names[1]);

                            this.LblUPComp3 = null;
                            this.LblUPComp4 = null;
                            this.LblUPComp5 = null;
                            this.LblUPComp6 = null;

                            break;
                        }
                    case 3:
                        {
                            this.noUPCompsField = tgBoQInfoNoUPComps.Item3;
                            this.noUPCompsFieldSpecified = true;
                            this.LblUPComp1 = new tgLblUpComp();
                            this.LblUPComp1.Value = buildInfo.PriceSplit.Names[0]?.Trim();
                            this.LblUPComp1.Type = tgLblUpComp.TypeFromGaeb90(buildInfo.PriceSplit.Names[0]);

                            this.LblUPComp2 = new tgLblUpComp();
                            this.LblUPComp2.Value = buildInfo.PriceSplit.Names[1]?.Trim();
                            this.LblUPComp2.Type = tgLblUpComp.TypeFromGaeb90(buildInfo.PriceSplit.Names[1]);
                            this.LblUPComp3 = new tgLblUpComp();
                            this.LblUPComp3.Value = buildInfo.PriceSplit.Names[2]?.Trim();
                            this.LblUPComp3.Type = tgLblUpComp.TypeFromGaeb90(buildInfo.PriceSplit.Names[2]);


                            this.LblUPComp4 = null;
                            this.LblUPComp5 = null;
                            this.LblUPComp6 = null;
                            break;
                        }
                    case 4:
                        {
                            this.noUPCompsField = tgBoQInfoNoUPComps.Item4;
                            this.noUPCompsFieldSpecified = true;
                            this.LblUPComp1 = new tgLblUpComp();
                            this.LblUPComp1.Value = buildInfo.PriceSplit.Names[0]?.Trim();
                            this.LblUPComp1.Type = tgLblUpComp.TypeFromGaeb90(buildInfo.PriceSplit.Names[0]);

                            this.LblUPComp2 = new tgLblUpComp();
                            this.LblUPComp2.Value = buildInfo.PriceSplit.Names[1]?.Trim();
                            this.LblUPComp2.Type = tgLblUpComp.TypeFromGaeb90(buildInfo.PriceSplit.Names[1]);

                            this.LblUPComp3 = new tgLblUpComp();
                            this.LblUPComp3.Value = buildInfo.PriceSplit.Names[2]?.Trim();
                            this.LblUPComp3.Type = tgLblUpComp.TypeFromGaeb90(buildInfo.PriceSplit.Names[2]);

                            this.LblUPComp4 = new tgLblUpComp();
                            this.LblUPComp4.Value = buildInfo.PriceSplit.Names[3]?.Trim();
                            this.LblUPComp4.Type = tgLblUpComp.TypeFromGaeb90(buildInfo.PriceSplit.Names[3]);


                            this.LblUPComp5 = null;
                            this.LblUPComp6 = null;

                            break;
                        }
                    default:
                        {
                            this.noUPCompsField = tgBoQInfoNoUPComps.Item0;
                            this.noUPCompsFieldSpecified = true;
                            this.LblUPComp1 = null;
                            this.LblUPComp2 = null;
                            this.LblUPComp3 = null;
                            this.LblUPComp4 = null;
                            this.LblUPComp5 = null;
                            this.LblUPComp6 = null;

                            break;
                        }
                }
            }
            else
            {
                this.noUPCompsField = tgBoQInfoNoUPComps.Item0;
                this.noUPCompsFieldSpecified = true;
                this.LblUPComp1 = null;
                this.LblUPComp2 = null;
                this.LblUPComp3 = null;
                this.LblUPComp4 = null;
                this.LblUPComp5 = null;
                this.LblUPComp6 = null;
            }

            // Every EndeLV child is scanned, so with several of them the last one decides, even
            // when it has no "99" line and closeBlock becomes null again.
            GAEB90Node closeBlock = null;
            foreach (GAEB90Node node in importData.Children)
            {
                switch (node.Type)
                {
                    case TNode.EndeLV:
                        {
                            // The "99" line type marks the closing record that carries sums, VAT
                            // and discount.
                            closeBlock = node.Children.Find(p => p.LineType == "99");
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
            if (closeBlock != null)
            {
                string sum = closeBlock.Sum();
                // Values consisting only of '-', '0' and ' ' count as empty, e.g. "000000" or "
                // -0" leave Totals untouched; Totals is created only when some value is present.
                if (sum != null && sum.Trim(new char[] { '-', '0', ' ' }).Length > 0)
                {
                    if (this.Totals == null)
                    {
                        this.Totals = new tgTotals();
                    }
                    try
                    {
                        // Sums are read with two fixed decimals; a parse failure sets Total to
                        // null instead of aborting construction.
                        this.Totals.Total = decimal.Parse(new FixedPointMask(2).PrettyPrint(sum));
                    }
                    catch (Exception)
                    {
                        this.Totals.Total = null;
                    }
                }

                string sumGross = closeBlock.GrosSum();
                if (sumGross != null && sumGross.Trim(new char[] { '-', '0', ' ' }).Length > 0)
                {
                    if (this.Totals == null)
                    {
                        this.Totals = new tgTotals();
                    }
                    try
                    {
                        // The Specified flag is set only after a successful parse, so a failure
                        // leaves the gross total out of the XML.
                        this.Totals.TotalGross = decimal.Parse(new FixedPointMask(2).PrettyPrint(sumGross));
                        this.Totals.TotalGrossSpecified = true;
                    }
                    catch (Exception)
                    {
                        this.Totals.TotalGrossSpecified = false;
                    }
                }

                string ust = closeBlock.Ust();
                if (ust != null && ust.Trim(new char[] { '-', '0', ' ' }).Length > 0)
                {
                    if (this.Totals == null)
                    {
                        this.Totals = new tgTotals();
                    }
                    try
                    {
                        this.Totals.VAT = decimal.Parse(new FixedPointMask(2).PrettyPrint(ust));
                        this.Totals.VATSpecified = true;
                    }
                    catch (Exception)
                    {
                        this.Totals.VATSpecified = false;
                    }
                }
                // An absolute discount takes precedence; the relative discount is read only when
                // no non-zero absolute value exists, and each branch clears the other discount's
                // Specified flag.
                if (closeBlock.DiscAbs() != null && closeBlock.DiscAbs().Trim(new char[] { '-', '0', ' ' }).Length > 0)
                {
                    if (this.Totals == null)
                    {
                        this.Totals = new tgTotals();
                    }
                    try
                    {
                        this.Totals.DiscountAmt = decimal.Parse(new FixedPointMask(2).PrettyPrint(closeBlock.DiscAbs()));
                        this.Totals.DiscountAmtSpecified = true;
                        this.Totals.DiscountPcnt = 0;
                        this.Totals.DiscountPcntSpecified = false;
                    }
                    catch (Exception x)
                    {
                        this.Totals.DiscountAmtSpecified = false;
                        ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgBoQCtgy::tgBoQCtgy()", x);
                    }
                }
                else
                    if (closeBlock.DiscRel() != null && closeBlock.DiscRel().Trim().Length > 0 && closeBlock.DiscRel() != "1000000")
                {
                    if (this.Totals == null)
                    {
                        this.Totals = new tgTotals();
                    }
                    try
                    {
                        // The relative discount is read with six decimals and turned into a
                        // percentage; e.g. a parsed value of 0.95 gives (1 - 0.95) * 100 = 5. The
                        // literal "1000000" is excluded above, so it never produces a discount.
                        decimal discRel = decimal.Parse(new FixedPointMask(6).PrettyPrint(closeBlock.DiscRel()));
                        this.Totals.DiscountPcnt = (1 - discRel) * 100;
                        this.Totals.DiscountPcntSpecified = true;
                        this.Totals.DiscountAmt = 0;
                        this.Totals.DiscountAmtSpecified = false;
                    }
                    catch (Exception x)
                    {
                        this.Totals.DiscountPcntSpecified = false;
                        ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgBoQCtgy::tgBoQCtgy()", x);
                    }
                }
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string LblBoQ
        {
            get
            {
                return this.lblBoQField;
            }
            set
            {
                this.lblBoQField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("CPVCode")]
        public tgCPVCode[] CPVCode
        {
            get
            {
                return this.cPVCodeField;
            }
            set
            {
                this.cPVCodeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string CONo
        {
            get
            {
                return this.cONoField;
            }
            set
            {
                this.cONoField = value;
            }
        }

        /// <remarks/>
        public string COStatus
        {
            get
            {
                return this.cOStatusField.AsXmlString();
            }
            set
            {
                // The getter writes AsXmlString, while the setter parses enum member names with
                // Enum.TryParse, which is case-sensitive. On failure the old status value stays
                // and only the Specified flag is cleared.
                tgCOStatus tmp = tgCOStatus.Recog;
                if (Enum.TryParse<tgCOStatus>(value, out tmp))
                {
                    this.cOStatusField = tmp;
                    this.COStatusSpecified = true;
                }
                else
                {
                    this.COStatusSpecified = false;
                }
            }
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public tgCOStatus COStatusEnum
        {
            // Reads and writes the enum directly without touching COStatusSpecified, so setting it
            // alone does not make the status appear in the XML.
            get
            {
                return this.cOStatusField;
            }
            set
            {
                this.cOStatusField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool COStatusSpecified
        {
            get
            {
                return this.cOStatusFieldSpecified;
            }
            set
            {
                this.cOStatusFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string Date
        {
            get
            {
                // The fixed en-US culture and "yyyy-MM-dd" keep the output independent of the
                // machine's culture; an unspecified date still formats as "0001-01-01".
                System.Globalization.CultureInfo ci = new CultureInfo("en-US");
                return this.dateField.ToString("yyyy-MM-dd", ci);
            }
            set
            {
                // Parsing uses DateTime.TryParse with the current culture; a failure resets the
                // date to MinValue and marks it unspecified.
                if (DateTime.TryParse(value, out this.dateField))
                {
                    this.dateFieldSpecified = true;
                }
                else
                {
                    this.dateField = DateTime.MinValue;
                    this.dateFieldSpecified = false;
                }
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool DateSpecified
        {
            get
            {
                return this.dateFieldSpecified;
            }
            set
            {
                this.dateFieldSpecified = value;
            }
        }

        /// <remarks/>
        public string OutlCompl
        {
            get
            {
                // The enum member name is written as is; the setter below parses the same names
                // and falls back to AllTxt with the flag cleared.
                return this.outlComplField.ToString();
            }
            set
            {
                if (Enum.TryParse<tgBoQInfoOutlCompl>(value, out this.outlComplField))
                {
                    this.outlComplFieldSpecified = true;
                }
                else
                {
                    this.outlComplField = tgBoQInfoOutlCompl.AllTxt;
                    this.outlComplFieldSpecified = false;
                }
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public tgBoQInfoOutlCompl OutlComplRaw
        {
            // Typed access used by UpdateTree; like COStatusEnum it leaves the Specified flag
            // alone.
            get
            {
                return this.outlComplField;
            }
            set
            {
                this.outlComplField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool OutlComplSpecified
        {
            get
            {
                return this.outlComplFieldSpecified;
            }
            set
            {
                this.outlComplFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("BoQBkdn")]
        public tgBoQBkdn[] BoQBkdn
        {
            get
            {
                return this.boQBkdnField;
            }
            set
            {
                this.boQBkdnField = value;
            }
        }

        /// <remarks/>
        public tgBoQInfoNoUPComps NoUPComps
        {
            get
            {
                return this.noUPCompsField;
            }
            set
            {
                this.noUPCompsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnore]
        public bool NoUPCompsSpecified
        {
            get
            {
                return this.noUPCompsFieldSpecified;
            }
            set
            {
                this.noUPCompsFieldSpecified = value;
            }
        }

        /// <remarks/>
        public tgLblUpComp LblUPComp1
        {
            get
            {
                return this.lblUPComp1Field;
            }
            set
            {
                this.lblUPComp1Field = value;
            }
        }

        /// <remarks/>
        public tgLblUpComp LblUPComp2
        {
            get
            {
                return this.lblUPComp2Field;
            }
            set
            {
                this.lblUPComp2Field = value;
            }
        }

        /// <remarks/>
        public tgLblUpComp LblUPComp3
        {
            get
            {
                return this.lblUPComp3Field;
            }
            set
            {
                this.lblUPComp3Field = value;
            }
        }

        /// <remarks/>
        public tgLblUpComp LblUPComp4
        {
            get
            {
                return this.lblUPComp4Field;
            }
            set
            {
                this.lblUPComp4Field = value;
            }
        }

        /// <remarks/>
        public tgLblUpComp LblUPComp5
        {
            get
            {
                return this.lblUPComp5Field;
            }
            set
            {
                this.lblUPComp5Field = value;
            }
        }

        /// <remarks/>
        public tgLblUpComp LblUPComp6
        {
            get
            {
                return this.lblUPComp6Field;
            }
            set
            {
                this.lblUPComp6Field = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string LblTime
        {
            get
            {
                return this.lblTimeField;
            }
            set
            {
                this.lblTimeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("CtlgAssign")]
        public tgCtlgAssign[] CtlgAssign
        {
            get
            {
                return this.ctlgAssignField;
            }
            set
            {
                this.ctlgAssignField = value;
            }
        }

        /// <remarks/>
        public tgTotals Totals
        {
            get
            {
                return this.totalsField;
            }
            set
            {
                this.totalsField = value;
            }
        }

        /// <summary>
        /// Snapshot of the totals as loaded or merged, filled by Merge and by the first
        /// MarkupElements call; it is never serialized.
        /// </summary>
        private tgTotals totalsFromLoaded84Field;

        [System.Xml.Serialization.XmlIgnore]
        public tgTotals TotalsFromLoaded8x
        {
            get
            {
                return this.totalsFromLoaded84Field;
            }
            set
            {
                this.totalsFromLoaded84Field = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Ctlg")]
        public tgCtlg[] Ctlg
        {
            get
            {
                return this.ctlgField;
            }
            set
            {
                this.ctlgField = value;
            }
        }

        public GaebXmlX31Data.tgQtyDetermInfo QtyDetermInfo
        {
            get
            {
                return this.qtyDetermInfoField;
            }
            set
            {
                this.qtyDetermInfoField = value;
            }
        }
    }
}
