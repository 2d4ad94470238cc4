/*
 * Turns one GAEB XML item (a position of a bill of quantities) into a display tree node and
 * appends it under the given parent node. UpdateTree first builds and checks the position's
 * ordinal number (OZ) from the parent's OZ part and this item's RNoPart/RNoIndex. It then sets
 * position-kind flags and builds a stack of markup tables: price row, short-text lines, discount,
 * VAT, specials, price split, quantity split, references, long text and bidder comments.
 * Throughout, it reads and writes shared state on the InfoClass passed in: known OZs, ID↔OZ maps
 * for references, base-position groups and collected price lists. That state only works if
 * positions are converted in document order. Any exception inside the main block becomes a load
 * warning, and the node is still appended at the end.
 */
using System;
using System.Xml.Serialization;

#pragma warning disable 1591

namespace GaebXmlData
{
    using System.Collections.Generic;
    using System.Linq;
    using FenveLin;
    using FenveLin.DataObjects;
    using LoadStatistics = FenveLin.LoadStatistics;
    using Tools = FenveLin.Tools;

    public partial class tgItem : IXml2Tree
    {



        /// <summary>
        /// Builds a new position node for this item and adds it under treeNode. parentInfo supplies
        /// the current outline context (OzPart, NormalizedOzPart, OzMask, category flags) and
        /// collects messages and lookup tables; its OZ and ID are overwritten with this position's
        /// values. Fields of this item such as _oz, _normalizedOz and the _b… flags are also set
        /// here, so later code that reads them depends on this call having run.
        /// </summary>
        public void UpdateTree(DataClass treeNode, InfoClass parentInfo)
        {
            // The node takes its VAT rate context from the parent so the VAT row built later can
            // use it.
            DataClass myTreeNode = new DataClass(parentInfo.VatRateCenter);            // to create a Position

            // _positionType starts as the default kind; later steps overwrite it in this order:
            // lead description, base/alternative, on-demand, and reference (the last only if the
            // default is still in place).
            myTreeNode.Type = NodeType.Position;
            _positionType = "Normalbeschreibung";
            // Positions inside an up/down BoQ category carry nothing editable; all others start
            // out as having an empty price to fill in. Later steps may add bidder-complement or
            // comment bits to this value.
            if (parentInfo.PartOfUpDownBoqCtgy)
            {
                myTreeNode.ContainedEditType = ContainsEditableMarkupElementType.ContainsNoEditableMarkup;
            }
            else
            {
                myTreeNode.ContainedEditType = ContainsEditableMarkupElementType.ContainsEmptyPrice;
            }

            // Everything up to the SubDescr loop runs inside this try, so a failure anywhere
            // leaves a partly built node that is still added to the tree below.
            try
            {
                // determine kind of position type

                int ozLevel = -1;

                // REAL OZ
                if (string.IsNullOrEmpty(parentInfo.OzPart))
                {
                    // Top level (no parent OZ part): the OZ is just this item's RNoPart, and the
                    // normalized OZ is RNoPart with spaces and leading zeros removed, e.g. " 0010
                    // " gives "10".
                    _oz = RNoPart;
                    if (RNoPart != null)
                    {
                        // If trimming leaves nothing (RNoPart such as "000"), the normalized OZ
                        // becomes "0", but only when the previous _normalizedOz contained a zero;
                        // otherwise it stays empty.
                        var oldOz = _normalizedOz ?? "";
                        _normalizedOz = RNoPart.Trim().TrimStart('0', ' ');
                        if (oldOz.Contains("0") && string.IsNullOrEmpty(_normalizedOz))
                        {
                            _normalizedOz = "0";
                        }
                    }
                    else
                    {
                        // No RNoPart means there is no normalized OZ; the blank number is reported
                        // as an error further down.
                        _normalizedOz = null;
                    }
                }
                else
                {
                    // Nested case: a non-empty _oz here is a value set before this call, and it is
                    // compared against the current outline level before being replaced.
                    string badOzForMask = null;
                    if (!string.IsNullOrEmpty(_oz))
                    { // not the first level?
                        // A prefix mismatch gives a plain warning now; the structured message is
                        // added after _oz is rebuilt, so its source carries the new OZ.
                        if (!_oz.StartsWith(parentInfo.OzPart))
                        {
                            badOzForMask = string.Format("OZ '{0}' entspricht nicht der aktuellen Gliederungsstufe '{1}'", _oz, parentInfo.OzPart);
                            parentInfo.LoadStats.AddWarning(badOzForMask);
                        }
                        // The dot count of the old OZ is kept as its level, e.g. "01.02.0030"
                        // gives 2; the level check after the index is appended compares against
                        // it.
                        ozLevel = StringHelper.CountOccurencesOfChar(_oz, '.');
                    }

                    // The OZ is parent part, dot, RNoPart, e.g. "01.02" and "0030" give
                    // "01.02.0030"; a null RNoPart leaves it ending in a dot.
                    _oz = parentInfo.OzPart + "." + RNoPart;
                    if (null != badOzForMask)
                    {
                        var src = new LoadStatistics.tMessageSource(_oz, null);
                        LoadStatistics.tMessage msg = new LoadStatistics.tMessage("W2191"
                                                                                , "GAEB_DA_XML.Convert"
                                                                                , "GaebXmlData.tgItem", "UpdateTree()"
                                                                                , "Error", "OZ passt nicht zur Struktur"
                                                                                , badOzForMask, src);
                        parentInfo.LoadStats.MessagesAward.AddWarning(msg);
                    }

                    if (RNoPart != null)
                    {
                        // The normalized OZ uses the parent's normalized part plus this item's
                        // trimmed number run through the zero-trimming helper, so it can differ
                        // from _oz in leading zeros.
                        _normalizedOz = parentInfo.NormalizedOzPart + "." + StringHelper.TrimStartZerosExceptTheLastOne(RNoPart.Trim());
                    }
                    else
                    {
                        // With no RNoPart, the normalized OZ ends in a bare dot, mirroring _oz.
                        _normalizedOz = parentInfo.NormalizedOzPart + ".";
                    }
                }

                // Publishing OZ and ID on parentInfo lets the calls below and later consumers see
                // which position is being processed.
                parentInfo.OZ = _oz;
                parentInfo.ID = ID;

                // src2 is the message source for every later message of this position; it holds
                // the OZ before any index is appended.
                LoadStatistics.tMessageSource src2 = new LoadStatistics.tMessageSource(_oz, null);
                // A blank number is an error; otherwise the key _oz + RNoIndex (joined without a
                // dot, e.g. "01.0010" + "A" = "01.0010A") must not already be in _allOzs. Only a
                // valid, new key is recorded, so a duplicate is reported on each repeat but stored
                // once.
                if (string.IsNullOrWhiteSpace(RNoPart))
                {
                    // Two plain errors are recorded (a short label and a sentence with the parent
                    // part and "?"), plus one structured award message.
                    parentInfo.LoadStats.AddError("Ordnungszahl");
                    var gErr = string.Format("Diese Position ({0}.?) hat keine gültige Ordnungszahl", parentInfo.OzPart);
                    parentInfo.LoadStats.AddError(gErr);
                    LoadStatistics.tMessageSource src3 = new LoadStatistics.tMessageSource(null, ID);
                    LoadStatistics.tMessage msg = new LoadStatistics.tMessage("E1202", "GAEB_DA_XML.Convert", "GaebXmlData.tgItem", "UpdateTree()", "Error"
                                                                            , "Ordnungszahl fehlt", gErr, src2);
                    parentInfo.LoadStats.MessagesAward.AddError(msg);
                }
                else if (parentInfo._allOzs.Contains(_oz + RNoIndex))
                {
                    var gErr = string.Format("Position mit Ordnungszahl '{0}' kommt im LV mehrfach vor", _oz + RNoIndex);
                    parentInfo.LoadStats.AddError(gErr);
                    LoadStatistics.tMessage msg = new LoadStatistics.tMessage("E1190", "GAEB_DA_XML.Convert", "GaebXmlData.tgItem", "UpdateTree()", "Error", "OZ doppelt", gErr, src2);
                    parentInfo.LoadStats.MessagesAward.AddError(msg);
                }
                else
                {
                    parentInfo._allOzs.Add(_oz + RNoIndex);
                }

                // The index is appended only after the duplicate check, so from here on _oz
                // includes it, e.g. "01.0010" becomes "01.0010.A".
                if (!string.IsNullOrEmpty(RNoIndex))
                {
                    _oz += "." + RNoIndex;
                    _normalizedOz += "." + StringHelper.TrimStartZerosExceptTheLastOne(RNoIndex.Trim());
                }
                // ozLevel is only positive in the nested case when the old OZ had at least one
                // dot. Example: old "01.0010" has level 1, new "01.02.0010" has 2, so the message
                // reports level 3 (count plus one) and the mask, or "?" when no mask exists.
                if (ozLevel > 0)
                {
                    var ozCurrentOzLevel = StringHelper.CountOccurencesOfChar(_oz, '.');
                    if (ozLevel != ozCurrentOzLevel)
                    {
                        var level = string.Format("Die Ordnungszahl passt nicht zur OZ Maske: die Position befindet sich in Ebene {0}, die OZ Maske ist: {1}",
                                                  ozCurrentOzLevel + 1, (parentInfo.OzMask == null) ? "?" : parentInfo.OzMask.AsGaeb90OzMask);
                        parentInfo.LoadStats.AddError(level);
                        LoadStatistics.tMessage msg = new LoadStatistics.tMessage("W2212", "GAEB_DA_XML.Convert",
                                                                                "GaebXmlData.tgItem", "UpdateTree", "Warnung",
                                                                                "OZ Masken Problem", level, src2);
                        parentInfo.LoadStats.MessagesAward.AddWarning(msg);
                    }
                }

                // The node's OZ is the full dotted number, while its Name starts with the item's
                // own number and index, e.g. "0010.A"; the first short-text line is appended to
                // Name below.
                myTreeNode.Oz = _oz;
                myTreeNode.Name = RNoPart + (RNoIndex != null ? "." + RNoIndex : "");

                // A position flagged as not applicable only produces an info message here;
                // _notApplSpecifiedAndYes later suppresses the missing-description warning, the
                // hourly-work row and quantity determinations, and adds a "Position entfällt" row.
                if (NotApplSpecified && (NotAppl == tgYesNo.Yes)) // Position entfällt
                {
                    _notApplSpecifiedAndYes = true;
                    var gStr = string.Format("Position {0} ist als entfällt gekennzeichnet", _oz);
                    parentInfo.LoadStats.AddWarning(gStr);
                    LoadStatistics.tMessage msg = new LoadStatistics.tMessage("I3036", "GAEB_DA_XML.Convert", "GaebXmlData.tgItem", "UpdateTree()",
                                                                            "Information", "Position entfällt ", gStr, src2);
                    parentInfo.LoadStats.MessagesAward.AddInfo(msg);
                }
                else
                {
                    _notApplSpecifiedAndYes = false;
                }

                {
                    // Description supplies the first part of the short text for the name; a
                    // position without one is warned about unless it is marked not applicable.
                    if (null != Description)
                    {
                        myTreeNode.Name += " " + Description.ShortTextFirstLinePart1(parentInfo.LoadStats, src2, true,
                                                                      parentInfo.ShortTextAward);
                    }
                    else if (!_notApplSpecifiedAndYes)
                    {
                        var gStr = string.Format("Position {0} hat keinen Beschreibungstext", _oz);
                        parentInfo.LoadStats.AddWarning(gStr);
                        LoadStatistics.tMessage msg = new LoadStatistics.tMessage("W2168", "GAEB_DA_XML.Convert", "GaebXmlData.tgItem", "UpdateTree()",
                                                                                "Warning", "Beschreibung fehlt", gStr, src2);
                        parentInfo.LoadStats.MessagesAward.AddWarning(msg);
                    }
                }
                // These per-node counters feed the totals: in an up/down category the position
                // counts as a position but has nothing to fill; otherwise it has one fillable and
                // one open item. The open count may be recomputed at the end.
                if (parentInfo.PartOfUpDownBoqCtgy)
                {
                    myTreeNode.OwnFillableItems = 0;
                    myTreeNode.OwnPositions = 1; // immer auch eine Position (weil in Summen gewertet wird)
                    myTreeNode.OwnOpenFillableItems = 0;
                }
                else
                {
                    myTreeNode.OwnFillableItems = 1; // ungleich 0
                    myTreeNode.OwnPositions = 1;
                    myTreeNode.OwnOpenFillableItems = 1;  // immer (weil in Summen gewertet wird)
                }
                // Units longer than four characters, e.g. "Stück" (5), are warned about only while
                // no offer file is loaded.
                _sQtyUnit = QU;
                if (!string.IsNullOrEmpty(_sQtyUnit) && (_sQtyUnit.Length > 4) && (parentInfo.OfferLoaded == InfoClass.FileLoadedType.none))
                {
                    var qerr = string.Format("Die Mengeneinheit \"{0}\" hat mehr als die in GAEB XML vorgesehenen 4 Zeichen.", _sQtyUnit);
                    parentInfo.LoadStats.AddWarning(qerr);
                    LoadStatistics.tMessage msg = new LoadStatistics.tMessage("W2235", "tgItem", "GaebXmlData.tgItem", "UpdateTree()", "Warning", "Mengeneinheit zu lang", qerr, src2);
                    parentInfo.LoadStats.MessagesAward.AddWarning(msg);
                }

                // An assignment group with serial "0" marks a base position, and its group number
                // is remembered in ALNSerNos. Any other serial marks an alternative, which is
                // reported if its group has not been seen before. So group "1" serial "0" must
                // come before group "1" serial "1" in processing order, or the alternative is
                // flagged.
                if (!string.IsNullOrEmpty(ALNGroupNo) && !string.IsNullOrEmpty(ALNSerNo))
                {
                    if (ALNSerNo == "0")
                    {
                        _bBasePosition = true;
                        _bAlternPosition = false;
                        myTreeNode.PosFlags |= DataClass.POS_FLAG_TYPE.BasePosition;
                        parentInfo.ALNSerNos.Add(ALNGroupNo);
                    }
                    else
                    {
                        _bBasePosition = false;
                        _bAlternPosition = true;

                        myTreeNode.PosFlags |= DataClass.POS_FLAG_TYPE.AlternPosition;
                        if (!parentInfo.ALNSerNos.Contains(ALNGroupNo))
                        {
                            var aerr = string.Format("Zu Alternativposition {0} mit Zuordnungszahl {1}.{2} " +
                                                     "wurde keine Grundposition gefunden", _oz, ALNGroupNo, ALNSerNo);
                            parentInfo.LoadStats.AddWarning(aerr);
                            LoadStatistics.tMessage msg = new LoadStatistics.tMessage("W2238", "tgItem", "GaebXmlData.tgItem", "UpdateTree()",
                                                                                    "Warning", "Grundposition fehlt", aerr, src2);
                            parentInfo.LoadStats.MessagesAward.AddWarning(msg);
                        }
                    }
                }
                // Provis WithTotal means on demand with price; any other Provis value means on
                // demand without price. Both flags are cleared when Provis is absent.
                if (ProvisSpecified)
                {
                    if (Provis == tgProvis.WithTotal)
                    {
                        _bOnDemandPositionWithPrice = true;
                        _bOnDemandPositionWithoutPrice = false;
                        myTreeNode.PosFlags |= DataClass.POS_FLAG_TYPE.OptionalwPrice;
                    }
                    else
                    {
                        _bOnDemandPositionWithPrice = false;
                        _bOnDemandPositionWithoutPrice = true;
                        myTreeNode.PosFlags |= DataClass.POS_FLAG_TYPE.OptionalwoPrice;
                    }
                }
                else
                {
                    _bOnDemandPositionWithPrice = false;
                    _bOnDemandPositionWithoutPrice = false;
                }



                // myMarkup is the position's markup root. Tables are appended to it in this order:
                // price table, short-text table, discount table, VAT table, specials, price split,
                // quantity split, reference row, long-text tables, and notes.
                MarkupElement myMarkup = new MarkupElement(ElementType.Root);
                myTreeNode.ElementType = DataElementType.Position;
                myTreeNode.Markup = myMarkup;       // set myTreeNode's  .Markup (the position markup)

                MarkupElement pTable = null;
                // Each table is created with a width row from TableElementBuilder; rows are added
                // later and only some tables are attached.
                MarkupElement vatTable = TableElementBuilder.Table(new MarkupElement[] {
                    TableElementBuilder.TableWidthRow(120, 0, 100)
                });
                MarkupElement pShortTextTable = TableElementBuilder.Table(new MarkupElement[] {
                    TableElementBuilder.TableWidthRow(120, 0, 100)
                });
                MarkupElement qsTable = null;

                // Loading an editable DA86 file gives the price table a different column layout;
                // the discount table has the same layout in both branches.
                if (ParserGlobals.Instance.LoadingEditableDA86)
                {
                    pTable = TableElementBuilder.Table(new MarkupElement[]
                    {
                        TableElementBuilder.TableWidthRow(120, 0, 80, 100, 30, 80, 80)
                    });
                    qsTable = TableElementBuilder.Table(new MarkupElement[]
                    {
                        TableElementBuilder.TableWidthRow(240, 0, 100, 100)
                    });
                }
                else
                {
                    pTable = TableElementBuilder.Table(new MarkupElement[]
                    {
                        TableElementBuilder.TableWidthRow(120, 0, 65, 30, 70, 100)
                    });
                    qsTable = TableElementBuilder.Table(new MarkupElement[]
                    {
                        TableElementBuilder.TableWidthRow(240, 0, 100, 100)
                    });
                }
                pTable.Style = "margin-top:5;";      //  margin-top:5; für die Abstände Position zu Position                         

                MarkupElement specialTable = TableElementBuilder.Table(new MarkupElement[]
                {
                    TableElementBuilder.TableWidthRow(200, 0, 100)
                });
                MarkupElement priceSplitTable = TableElementBuilder.Table(new MarkupElement[]
                {
                    TableElementBuilder.TableWidthRow(120, 0, 200, 100)
                });

                MarkupElement pNotesTable = TableElementBuilder.Table(new MarkupElement[]
                {
                    TableElementBuilder.TableWidthRow(120, 0, 100)
                });
                // This table receives only the repetition-description row for a RefRNo reference
                // below.
                MarkupElement BimQtySplitCommentRow = TableElementBuilder.Table(new MarkupElement[]{TableElementBuilder.TableWidthRow(0,100)});

                // bimLinkRow first takes the execution-description row and then the long-text
                // rows; during long-text wrapping it is replaced by a fresh table after each
                // flushed row.
                MarkupElement bimLinkRow = TableElementBuilder.Table(new MarkupElement[]
                {
                    TableElementBuilder.TableWidthRow(120, 0, 100)
                });
                MarkupElement qsCommentTable = TableElementBuilder.Table(new MarkupElement[]
                {
                    TableElementBuilder.TableWidthRow(120, 0, 100)
                });

                myMarkup.Children.Add(pTable);   // Shows short text, position name and current price

                string shortTextBold = "";
                string ctlgNo = null;
                string stlNumber = null;

                // For GAEB90 requests, a fixed-length font is added to the bold style and to the
                // style used for special rows; otherwise that part stays empty.
                var cssHashForFixedDefaultFont = "";
                if (parentInfo.GaebTypeOfRequest == InfoClass.GAEBType.GAEB90)
                {
                    cssHashForFixedDefaultFont = "font-family:" + MarkupElement.FIXED_LENGTH_FONT + ";";
                }
                string boldCss = "font-weight:bold;" + cssHashForFixedDefaultFont;

                // Short text, STL number and catalog number are all read from Description; without
                // one they stay empty or null, and the catalog row below is skipped.
                if (null != Description)
                {
                    shortTextBold = Description.ShortTextFirstLinePart1(parentInfo.LoadStats, src2, true,
                                                                        parentInfo.ShortTextAward);
                    stlNumber = Description.STLNumber(parentInfo, src2);
                    ctlgNo = Description.WICNo;
                    myTreeNode.WicNo = ctlgNo;

                }

                // Price parts are shown only if the parent splits prices and this item asks for a
                // breakdown (UPBkdn Yes); _nPreisanteile is then the parent's part count,
                // otherwise 0.
                bool bHavePriceSplit = parentInfo.PriceSplitInfo != null &&
                                       parentInfo.PriceSplitInfo.PriceIsSplit &&
                                       UPBkdnSpecified && UPBkdn == tgYesNo.Yes;
                @_nPreisanteile = bHavePriceSplit ? parentInfo.PriceSplitInfo.PricePartCount : 0;

                {
                    // Alternatives, on-demand positions without price, not-applicable positions
                    // and positions in an alternative category show their price in parentheses,
                    // e.g. 1234.5 as "(1,234.50)"; the separators follow the current culture. The
                    // three checks set the same format, so any one match is enough.
                    string priceFormatForPosPriceDisaplyForAlternativePositions = null;
                    bool bIsAlternativePriceStyle = false;
                    if (_bAlternPosition)
                    {
                        priceFormatForPosPriceDisaplyForAlternativePositions = "({0:#,##0.00})";
                        bIsAlternativePriceStyle = true;
                    }
                    if (_bOnDemandPositionWithoutPrice)
                    {
                        priceFormatForPosPriceDisaplyForAlternativePositions = "({0:#,##0.00})";
                        bIsAlternativePriceStyle = true;
                    }
                    if ((NotApplSpecified && NotAppl == tgYesNo.Yes) || parentInfo.PartOfAlternativeBoqCtgy)
                    {
                        priceFormatForPosPriceDisaplyForAlternativePositions = "({0:#,##0.00})";
                        bIsAlternativePriceStyle = true;
                    }
                    myTreeNode.OwnPrice = new PositionPrice(_nPreisanteile, bIsAlternativePriceStyle, priceFormatForPosPriceDisaplyForAlternativePositions);
                }

                PrecisionWarning(parentInfo);

                // A unit price from the file is stored on the node's price only when the XML
                // specified it.
                if (UPSpecified)
                {
                    myTreeNode.OwnPrice.UPFromFile = UP;
                }
                // The node keeps a back reference to this item.
                myTreeNode.MyItem = this;


                string combinedBoldCSS = boldCss + "minwidth:50;";
                var sPos = MarkupElement.Span(shortTextBold, combinedBoldCSS);

                MarkupElement pCell = new MarkupElement(ElementType.td);
                var pDiv = new MarkupElement(ElementType.div);
                pCell.Children.Add(pDiv);
                pDiv.Children.Add(sPos);
                // A second part of the first short-text line, if any, is added to the same div as
                // a separate bold span marked as multi-line outline text.
                if (null != Description)
                {
                    var shortTextBold2Txt = Description.ShortTextFirstLinePart2(parentInfo.LoadStats, src2, true);

                    if (!string.IsNullOrEmpty(shortTextBold2Txt))
                    {
                        var sBkPbSpan = MarkupElement.Span(shortTextBold2Txt, boldCss);
                        sBkPbSpan.MarkupType = MarkupElementType.OutlineTextMulti;
                        pDiv.Children.Add(sBkPbSpan);
                    }
                }

                // The same div object serves as ShortTextMarkup and as the content of the price
                // row's text cell.
                myTreeNode.ShortTextMarkup = pDiv;

                if (null != Description)
                {
                    // The plain short and long text strings are built against
                    // LoadStatistics.GetDummy() instead of parentInfo.LoadStats, so messages from
                    // this second read of the description are not recorded in the position's
                    // statistics.
                    myTreeNode.ShortTextString = StringHelper.StringListFusion(Description.ShortTextStrings(LoadStatistics.LoadStatistics.GetDummy(), src2));
                    myTreeNode.LongTextString = StringHelper.StringListFusion(Description.LongTextStrings(LoadStatistics.LoadStatistics.GetDummy(), src2, tgspan.SuppressStrikeThrough.Warn));
                }

                // Show a Overview Row with some content

                var shortTextRow = PriceRow(TableElementBuilder.Cell(_oz, null, boldCss), pCell, myTreeNode, parentInfo);
                // The price row holds the OZ cell in bold and the short-text cell, and PriceRow
                // adds the price parts for this node.
                pTable.Children.Add(shortTextRow);
                // The short-text table is attached only if at least one extra short-text line,
                // catalog line or BIM link row was added.
                bool gotOutlineTextRows = false;

                {
                    // Zeilen mit ausschließl. TextOnly (Kurztext over multiple lines)
                    if (null != Description)
                    {
                        // Each further short-text line becomes a three-cell row with the text in
                        // the middle and empty cells either side.
                        foreach (string shortTextLine in Description.ShortTextOtherLines(parentInfo.LoadStats, new LoadStatistics.tMessageSource(_oz, null), true))
                        {
                            MarkupElement otherShortTextLine = TableElementBuilder.Row(
                                TableElementBuilder.Cell(""),
                                TableElementBuilder.Cell(shortTextLine, "", boldCss),
                                TableElementBuilder.Cell("")
                            );
                            otherShortTextLine.MarkupType = MarkupElementType.OutlineTextMulti;

                            pShortTextTable.Children.Add(otherShortTextLine);
                            gotOutlineTextRows = true;
                        }
                    }
                }

                // The catalog line combines both numbers when present, e.g. "123" and "456" give
                // "MLV-Nr 123 / 456", while only an STL number gives "456". The node's WicNo was
                // set earlier without the prefix.
                if (!string.IsNullOrWhiteSpace(stlNumber) || !string.IsNullOrWhiteSpace(ctlgNo))
                {
                    string foo = "";
                    if (null != ctlgNo && ctlgNo.Length != 0)
                    {
                        ctlgNo = "MLV-Nr " + ctlgNo;
                        if (null != stlNumber && stlNumber.Length != 0)
                        {
                            foo = ctlgNo + " / " + stlNumber;
                        }
                        else
                        {
                            foo = ctlgNo;
                        }
                    }
                    else
                    {
                        foo = stlNumber;
                    }
                    var ctlgRow2 = TableElementBuilder.Row(
                        TableElementBuilder.CellWithMargin(""),
                        TableElementBuilder.Cell(foo, "margin-top:2;", boldCss),
                        TableElementBuilder.CellWithMargin("")
                    );
                    ctlgRow2.MarkupType = MarkupElementType.CtlgNo;
                    pShortTextTable.Children.Add(ctlgRow2);
                    gotOutlineTextRows = true;
                }

                // BIM links are collected only if the parent has catalog IDs. Links from the
                // quantity split and from quantity determination are joined with a tab, e.g. "a"
                // and "b" give "a\tb"; if one side is blank, the other is used alone.
                if (parentInfo.BimCatalogIds.Any())
                {
                    var links1 = BimLinksFromQtySplit(parentInfo);
                    var links2 = BimLinksFromQtyDeterm(parentInfo);
                    if (string.IsNullOrWhiteSpace(links1))
                    {
                        links1 = links2;
                    }
                    else if (!string.IsNullOrWhiteSpace(links2))
                    {
                        links1 = links1 + "\t" + links2;
                    }
                    if (!string.IsNullOrWhiteSpace(links1))
                    {
                        // The link element is hidden in print and carries the joined link string
                        // with the highlight-in-model action.
                        var navEle = new NavigationMarkupElement("im IFC-Modell anzeigen", links1,
                                                                 NavigationMarkupElement.BimLink_HighlightInModel)
                        {
                            HideInPrint = true
                        };
                        var bimLinksRow = TableElementBuilder.Row(
                            TableElementBuilder.CellWithMargin(""),
                            TableElementBuilder.Cell(navEle),
                            TableElementBuilder.CellWithMargin("")
                        );
                        bimLinksRow.MarkupType = MarkupElementType.CtlgNo;
                        pShortTextTable.Children.Add(bimLinksRow);
                        gotOutlineTextRows = true;

                        myTreeNode.HasBimLink = true;
                    }
                }
                if (gotOutlineTextRows)
                {
                    myMarkup.Children.Add(pShortTextTable);
                }

                // Second table: Specials
                bool gotSpecial = false;
                // Despite its name, this holds only the optional fixed-font part, so special rows
                // are not bold.
                var boldCssPlusCSSHash = cssHashForFixedDefaultFont;

                // Each position kind below adds its own row to the specials table and sets
                // gotSpecial, so several rows can appear together.
                if (KeyItSpecified && (KeyIt == tgYesNo.Yes))
                {
                    MarkupElement pType = TableElementBuilder.Cell("Schwerpunktposition", "margin-top:2;", boldCssPlusCSSHash);
                    MarkupElement kRow = TableElementBuilder.Row(
                        pType,
                        TableElementBuilder.CellWithMargin(""),
                        TableElementBuilder.CellWithMargin("")
                    );
                    kRow.MarkupType = MarkupElementType.ItemType;
                    specialTable.Children.Add(kRow);
                    gotSpecial = true;
                }

                // A change-order number marks the position as a change order and adds an info
                // message; the row shows the status in German when a status was given.
                if (!string.IsNullOrWhiteSpace(CONo))
                {
                    _positionSubType = "Nachtrag";
                    MarkupElement conCell = null;
                    var gErr = string.Format("Position {0} ist als Nachtrag gekennzeichnet", _oz);
                    parentInfo.LoadStats.AddWarning(gErr);
                    LoadStatistics.tMessage msg = new LoadStatistics.tMessage("I3034", "GAEB_DA_XML.Convert", "GaebXmlData.tgItem", "UpdateTree()",
                                                                            "Information", "Position als Nachtrag gekennzeichnet", gErr, src2);
                    parentInfo.LoadStats.MessagesAward.AddInfo(msg);

                    if (COStatusSpecified)
                    {
                        conCell = TableElementBuilder.Cell(string.Format("Nachtrag {0}, Status {1}", CONo, EnumConverter.GermanTranslation(COStatusEnum)),
                            "margin-top:2;", boldCssPlusCSSHash);
                    }
                    else
                    {
                        conCell = TableElementBuilder.Cell(string.Format("Nachtrag {0}", CONo), "margin-top:2;", boldCssPlusCSSHash);
                    }
                    var conRow = TableElementBuilder.Row(
                        conCell,
                        TableElementBuilder.CellWithMargin(""),
                        TableElementBuilder.CellWithMargin("")
                    );

                    conRow.MarkupType = MarkupElementType.ItemType;
                    specialTable.Children.Add(conRow);
                    gotSpecial = true;
                }

                // This sets _positionSubType and overrides the change-order subtype set above, and
                // marks the node NotApplicable.
                if (_notApplSpecifiedAndYes)
                {
                    _positionSubType = "Position entfällt";
                    var entfRow = TableElementBuilder.Row(
                        TableElementBuilder.Cell(_positionSubType, "margin-top:2;", boldCssPlusCSSHash),
                        TableElementBuilder.CellWithMargin(""),
                        TableElementBuilder.CellWithMargin("")
                    );
                    entfRow.MarkupType = MarkupElementType.ItemType;
                    specialTable.Children.Add(entfRow);
                    gotSpecial = true;
                    myTreeNode.NotApplicable = true;
                }

                // Hourly work is shown only for positions that are not flagged as not applicable;
                // it also overrides the subtype.
                if (HourItSpecified && (HourIt == tgYesNo.Yes) && !_notApplSpecifiedAndYes)
                {
                    _positionSubType = "Stundenlohnarbeiten";
                    MarkupElement stundenlohnCell = TableElementBuilder.Cell("Stundenlohnarbeiten", "margin-top:2;", boldCssPlusCSSHash);
                    MarkupElement stundenlohnRow = TableElementBuilder.Row(
                        stundenlohnCell,
                        TableElementBuilder.CellWithMargin(""),
                        TableElementBuilder.CellWithMargin("")
                    );
                    stundenlohnRow.MarkupType = MarkupElementType.ItemType;
                    specialTable.Children.Add(stundenlohnRow);
                    gotSpecial = true;
                }

                // Leitbeschreibung
                if (SubDescr != null && SubDescr.Length != 0)
                {
                    // A position with sub-descriptions becomes a lead description. A new group
                    // containing this node is created here and later handed to each
                    // sub-description's UpdateTree.
                    MarkupElement leitCell = TableElementBuilder.Cell("Leitbeschreibung", "margin-top:2;", boldCssPlusCSSHash);
                    MarkupElement leitRow = TableElementBuilder.Row(
                        leitCell,
                        TableElementBuilder.CellWithMargin(""),
                        TableElementBuilder.CellWithMargin("")
                    );
                    leitRow.MarkupType = MarkupElementType.ItemType;
                    specialTable.Children.Add(leitRow);
                    gotSpecial = true;

                    _myBidderComplementTypeGroup = new ContainsEditableMarkupElementGroup();
                    _myBidderComplementTypeGroup.Add(myTreeNode);
                    myTreeNode.PosFlags |= DataClass.POS_FLAG_TYPE.SumDescription;
                    _positionType = "Leitbeschreibung";
                }

                // Base or alternative overrides the position type set so far; _groupNo keeps group
                // and serial, e.g. "1.0".
                if (_bBasePosition || _bAlternPosition)
                {
                    _positionType = _bBasePosition ? "Grundposition" : "Alternativposition";
                    var cover = string.Format(" Zuordnungszahl: {0}.{1}", ALNGroupNo, ALNSerNo);
                    _groupNo = string.Format("{0}.{1}", ALNGroupNo, ALNSerNo);
                    MarkupElement alnCell = TableElementBuilder.Cell(_positionType + cover, "margin-top:2;", boldCssPlusCSSHash);
                    MarkupElement alnRow = TableElementBuilder.Row(
                        alnCell,
                        TableElementBuilder.CellWithMargin(""),
                        TableElementBuilder.CellWithMargin("")
                    );
                    alnRow.MarkupType = MarkupElementType.ItemType;
                    specialTable.Children.Add(alnRow);
                    gotSpecial = true;
                }

                // OnDemandPosition replaces the type again; the price flag chooses between "mit
                // GB" and "ohne GB".
                if (OnDemandPosition)
                {
                    _positionType = _bOnDemandPositionWithPrice ? "Bedarfsposition mit GB" : "Bedarfsposition ohne GB";
                    MarkupElement bbCell = TableElementBuilder.Cell(_positionType, "margin-top:2;", boldCssPlusCSSHash);
                    MarkupElement bbRow = TableElementBuilder.Row(
                        bbCell,
                        TableElementBuilder.CellWithMargin(""),
                        TableElementBuilder.CellWithMargin("")
                    );
                    bbRow.MarkupType = MarkupElementType.ItemType;
                    specialTable.Children.Add(bbRow);
                    gotSpecial = true;
                }

                // A reference description replaces the type only if it is still the default. It
                // registers ID→OZ in RefIDs, and OZ→ID in the inverse map if that OZ is new, so
                // later positions that refer to it can be resolved.
                if (refDescrFieldSpecified && (refDescrField == tgItemRefDescr.Ref))
                {
                    if (_positionType == "Normalbeschreibung")
                    {
                        _positionType = "Bezugsbeschreibung"; // GB
                    }
                    MarkupElement gBCell = TableElementBuilder.Cell("Bezugsbeschreibung", "margin-top:2;", boldCssPlusCSSHash);
                    MarkupElement gBRow = TableElementBuilder.Row(
                        gBCell,
                        TableElementBuilder.CellWithMargin(""),
                        TableElementBuilder.CellWithMargin("")
                    );
                    gBRow.MarkupType = MarkupElementType.ItemType;
                    specialTable.Children.Add(gBRow);
                    gotSpecial = true;
                    parentInfo.RefIDs.Add(ID, _oz);
                    if (!parentInfo.InverseRefIDsContainsKey(_oz))
                    {
                        parentInfo.InverseRefIDsAdd(_oz, ID);
                    }
                }

                // The price object is registered by ID, and the OZ by ID, for use by price
                // summaries.
                parentInfo.RefIDPositionPrices.Add(ID, myTreeNode.OwnPrice);
                parentInfo.RefIDPositionOZs.Add(ID, _oz);    // to get access to that from the PriceSummaryType

                // When the intercepted flag is set, a fresh list pair is started and the flag
                // cleared, so this position and the following ones collect into new lists instead
                // of the ones handed out before.
                if (parentInfo.AllPositionPricesIntercepted)
                {
                    parentInfo.AllBoQCtgyPositionPrices = new List<PositionPrice>();
                    parentInfo.AllBoQCtgyPositionOZs = new List<string>();
                    parentInfo.AllPositionPricesIntercepted = false;
                }
                if (parentInfo.MarkedPositionPricesIntercepted)
                {
                    parentInfo.MarkedPositionPrices = new List<PositionPrice>();
                    parentInfo.MarkedPositionOZs = new List<string>();
                    parentInfo.MarkedPositionPricesIntercepted = false;
                }
                // Every position is added to the category's list; only positions with MarkupIt Yes
                // are also added to the marked list.
                parentInfo.AllBoQCtgyPositionPrices.Add(myTreeNode.OwnPrice);
                parentInfo.AllBoQCtgyPositionOZs.Add(_oz);

                if (MarkupItSpecified && (MarkupIt == tgYesNo.Yes))
                {
                    parentInfo.MarkedPositionPrices.Add(myTreeNode.OwnPrice);
                    parentInfo.MarkedPositionOZs.Add(_oz);
                }

                {
                    // The discount table is attached only when DiscountRow returns a row; the VAT
                    // table is attached in every case.
                    MarkupElement dRow = DiscountRow(myTreeNode, parentInfo);
                    if (null != dRow)
                    {
                        qsTable.Children.Add(dRow);
                        myMarkup.Children.Add(qsTable);
                    }

                    vatTable.Children.Add(VatRow(myTreeNode, parentInfo));
                    myMarkup.Children.Add(vatTable);

                    if (gotSpecial)
                    {
                        myMarkup.Children.Add(specialTable);
                    }

                    // additional content from PreisanteileGrp,  UP X / PEH A= P
                    if (bHavePriceSplit)
                    {
                        // The price-split rows and the PSP flag are added only when a split was
                        // detected above.
                        priceSplitTable.Children.AddRange(PriceSplitRows(myTreeNode, parentInfo));
                        myMarkup.Children.Add(priceSplitTable);
                        myTreeNode.PosFlags |= DataClass.POS_FLAG_TYPE.PSP;
                    }

                    // A quantity split is wrapped in the middle cell of a three-cell row and flags
                    // the node with QSP.
                    var qsRow = QtySplitTable(parentInfo);
                    if (qsRow != null)
                    {
                        MarkupElement qTd = new MarkupElement(ElementType.td);
                        qTd.Children.Add(qsRow);
                        MarkupElement row = TableElementBuilder.Row(
                            TableElementBuilder.Cell(""),
                            qTd,
                            TableElementBuilder.Cell("")
                        );
                        row.MarkupType = MarkupElementType.QtySplit;
                        qsCommentTable.Children.Add(row);
                        myMarkup.Children.Add(qsCommentTable);
                        myTreeNode.PosFlags |= DataClass.POS_FLAG_TYPE.QSP;
                    }

                    // Item, if present, points either to a reference position (RefRNo) or to an
                    // execution description. The link is resolved through RefIDs and the inverse
                    // map, which only hold positions already processed.
                    if (null != Item)
                    {
                        if (itemElementNameField == ItemChoiceType.RefRNo)
                        { // Item ist REF-Position (ID-Refenz)
                            string refID = Item.IDRef;
                            string refOZ = "";
                            // When the reference is given as an OZ, its ID is looked up and
                            // written back to IDRef. An unknown OZ gives a warning added only
                            // once; an empty one shows a placeholder text.
                            if (Item.IDIsOZ)
                            {
                                refOZ = Item.RefOZ;
                                if (string.IsNullOrEmpty(refOZ))
                                {
                                    refOZ = "<Bezugsposition nicht angegeben>";
                                }
                                else if (parentInfo.InverseRefIDsTryGetValue(refOZ, out var refId2))
                                {
                                    Item.IDRef = refId2;
                                }
                                else
                                {
                                    parentInfo.LoadStats.AddWarningOnce(
                                        string.Format("Die ID der Bezugsposition {0} wurde nicht gefunden.", refOZ));
                                }
                            }
                            else if (string.IsNullOrEmpty(refID))
                            {
                                refOZ = "<Bezugsposition nicht angegeben>";
                            }
                            else if (!parentInfo.RefIDs.TryGetValue(refID, out refOZ))
                            {
                                refOZ = "<Bezugsposition nicht gefunden>";
                            }
                            else
                            {
                                Item.RefOZ = refOZ;
                            }
                            // The row reads, for example, "Wiederholungsbeschreibung zu 01.0010,
                            // jedoch" and is placed in its own two-cell table.
                            MarkupElement description = TableElementBuilder.Cell(
                                "Wiederholungsbeschreibung zu " + refOZ + ", jedoch", "margin-top:2;",
                                boldCssPlusCSSHash);
                            MarkupElement tRow1 = TableElementBuilder.Row(description,
                                TableElementBuilder.CellWithMargin("")
                            );
                            tRow1.MarkupType = MarkupElementType.ItemType;
                            BimQtySplitCommentRow.Children.Add(tRow1);
                            myMarkup.Children.Add(BimQtySplitCommentRow);
                        }
                        else
                        {
                            // BrdTxtRef Item ist Verweis auf eine Ausführungsbeschreibung
                            string execID = Item.IDRef;
                            string execOz = "";
                            // Execution descriptions follow the same lookup as references, but
                            // warnings are raised only when no offer file is loaded.
                            if (Item.IDIsOZ)
                            {
                                execOz = Item.RefOZ;
                                if (string.IsNullOrEmpty(execOz))
                                {
                                    execOz = "<Ausführungsbeschreibung nicht angegeben>";
                                    if (parentInfo.OfferLoaded == InfoClass.FileLoadedType.none)
                                    {
                                        var gErr = string.Format("Position {0}: Ausführungsbeschreibung wurde im Verweis nicht angegeben.", _oz);
                                        parentInfo.LoadStats.AddWarning(gErr);
                                        LoadStatistics.tMessage msg = new LoadStatistics.tMessage("W2170",
                                                                                                "GAEB_DA_XML.Convert",
                                                                                                "GaebXmlData.tgItem", "UpdateTree()", "Warning",
                                                                                                "Ausführungsbeschreibung nicht gefunden", gErr, src2);
                                        parentInfo.LoadStats.MessagesAward.AddWarning(msg);
                                    }
                                }
                                else if (parentInfo.InverseRefIDsTryGetValue(execOz, out var execId2))
                                {
                                    Item.IDRef = execId2;
                                }
                                else if (parentInfo.OfferLoaded == InfoClass.FileLoadedType.none)
                                {
                                    var gErr = string.Format("Position {0}:  Verweis auf Ausführungsbeschreibung {1} konnte nicht aufgelöst werden.", _oz, execOz);
                                    parentInfo.LoadStats.AddWarning(gErr);
                                    LoadStatistics.tMessage msg = new LoadStatistics.tMessage("W2171",
                                                                                            "GAEB_DA_XML.Convert", "GaebXmlData.tgItem", "UpdateTree()",
                                                                                            "Warning", "Ausführungsbeschreibung nicht gefunden", gErr, src2);
                                    parentInfo.LoadStats.MessagesAward.AddWarning(msg);
                                }
                                // In the OZ-based case this position is also registered in both ID
                                // maps, guarded against existing keys; the same registration is
                                // repeated after the row is built, where the guards make it a
                                // no-op.
                                if (!parentInfo.RefIDs.ContainsKey(ID))
                                {
                                    parentInfo.RefIDs.Add(ID, _oz);
                                }
                                if (!parentInfo.InverseRefIDsContainsKey(_oz))
                                {
                                    parentInfo.InverseRefIDsAdd(_oz, ID);
                                }
                            }
                            else if (string.IsNullOrEmpty(execID))
                            {
                                execOz = "<Ausführungsbeschreibung nicht angegeben>";
                                if (parentInfo.OfferLoaded == InfoClass.FileLoadedType.none)
                                {
                                    var gErr = string.Format("Position {0}: Ausführungsbeschreibung wurde im Verweis nicht angegeben.", _oz);
                                    parentInfo.LoadStats.AddWarning(gErr);
                                    LoadStatistics.tMessage msg = new LoadStatistics.tMessage("W2172",
                                                                                            "GAEB_DA_XML.Convert", "GaebXmlData.tgItem", "UpdateTree()",
                                                                                            "Warning", "Ausführungsbeschreibung nicht gefunden", gErr, src2);
                                    parentInfo.LoadStats.MessagesAward.AddWarning(msg);
                                }
                            }
                            else if (!parentInfo.RefIDs.TryGetValue(execID, out execOz))
                            {
                                execOz = "<Ausführungsbeschreibung nicht gefunden>";
                                if (parentInfo.OfferLoaded == InfoClass.FileLoadedType.none)
                                {
                                    var gErr = string.Format("Die Ausführungsbeschreibung zu Position {0} wurde nicht gefunden.", _oz);
                                    parentInfo.LoadStats.AddWarning(gErr);
                                    LoadStatistics.tMessage msg = new LoadStatistics.tMessage("W2173",
                                                                                            "GAEB_DA_XML.Convert", "GaebXmlData.tgItem", "UpdateTree()",
                                                                                            "Warning", "Ausführungsbeschreibung nicht gefunden", gErr, src2);
                                    parentInfo.LoadStats.MessagesAward.AddWarning(msg);
                                }
                            }
                            else
                            {
                                Item.RefOZ = execOz;
                            }
                            // The execution-description row goes into bimLinkRow, ahead of the
                            // long-text rows that follow in the same table.
                            MarkupElement beschreibung =
                                TableElementBuilder.Cell("Ausführung gemäß Ausführungsbeschreibung " + execOz,
                                                         "margin-top:2;",
                                                         boldCssPlusCSSHash);
                            MarkupElement tRow1 = TableElementBuilder.Row(
                                TableElementBuilder.CellWithMargin(""),
                                beschreibung,
                                TableElementBuilder.CellWithMargin("")
                            );
                            tRow1.MarkupType = MarkupElementType.ItemType;
                            bimLinkRow.Children.Add(tRow1);

                            if (!parentInfo.RefIDs.ContainsKey(ID))
                            {
                                parentInfo.RefIDs.Add(ID, _oz);
                            }
                            if (!parentInfo.InverseRefIDsContainsKey(_oz))
                            {
                                parentInfo.InverseRefIDsAdd(_oz, ID);
                            }
                        }
                    }
                    if (null != Description)
                    {
                        // Description.MarkupElements returns the long text as a flat list of
                        // markup elements; an empty list leaves bimLinkRow with at most the
                        // reference row.
                        List<MarkupElement> markuplist = Description.MarkupElements(parentInfo);

                        // Die Markups können in mehrere Zeilen umgebrochen werden

                        if (null != markuplist && markuplist.Count > 0)
                        {
                            {
                                MarkupElement longTextCell = new MarkupElement(ElementType.td);
                                longTextCell.Style = "margin-top:2;";

                                MarkupElement pBefore = TableElementBuilder.CellWithMargin("");
                                MarkupElement pAfter = TableElementBuilder.CellWithMargin("");
                                // A description wanting a merge adds an empty bidder complement. A
                                // node that had no editable markup gets that flag alone; otherwise
                                // the flag is ORed into the raw value, and the BTE flag is set.
                                if (Description.WantMerge(parentInfo))
                                {
                                    if (myTreeNode.ContainedEditType == ContainsEditableMarkupElementType.ContainsNoEditableMarkup)
                                    {
                                        myTreeNode.ContainedEditType = ContainsEditableMarkupElementType.ContainsEmptyBidderComplement;
                                    }
                                    else
                                    {
                                        myTreeNode.ContainedEditType = myTreeNode.ContainedEditTypeRaw |
                                                                           ContainsEditableMarkupElementType.ContainsEmptyBidderComplement;
                                    }
                                    myTreeNode.PosFlags |= DataClass.POS_FLAG_TYPE.BTE;
                                }

                                // LongTextMarkup receives the whole list, while the loop below
                                // distributes the same elements into table rows.
                                myTreeNode.LongTextMarkup = new MarkupElement(ElementType.Root);
                                myTreeNode.LongTextMarkup.Children.AddRange(markuplist);

                                // The loop fills one cell until a line break is needed, then
                                // flushes it as a row. A break happens when the editable type or
                                // markup type changes, at every pbr, or once more than 10 elements
                                // are in the cell and the next is a p or br.
                                int nMarkupInNesting = 0;
                                EditableMarkupElementType nestedEditableMarkupElements = ((markuplist.Count > 0) ? markuplist[0].EditableMarkupTypeRaw : EditableMarkupElementType.NotEditable);
                                MarkupElementType nestedMarkupType = ((markuplist.Count > 0) ? markuplist[0].MarkupType : MarkupElementType.None);
                                longTextCell.EditableMarkupType = nestedEditableMarkupElements;
                                longTextCell.MarkupType = nestedMarkupType;
                                foreach (MarkupElement markup in markuplist)
                                {
                                    nMarkupInNesting++;
                                    bool bendLine = false;
                                    bool bOnlyStartNewLine = false;
                                    bool bIsBrDiv = false;
                                    EditableMarkupElementType nextEditableMarkupElements = markup.EditableMarkupTypeRaw;
                                    MarkupElementType nextMarkupType = markup.MarkupType;
                                    // On a type change, the cell being closed is labelled with the
                                    // old types before they are replaced; the new cell then starts
                                    // with the new ones.
                                    if (nestedEditableMarkupElements != nextEditableMarkupElements || nestedMarkupType != nextMarkupType)
                                    {
                                        bendLine = true;
                                        longTextCell.EditableMarkupType = nestedEditableMarkupElements;
                                        longTextCell.MarkupType = nestedMarkupType;
                                        nestedEditableMarkupElements = nextEditableMarkupElements;
                                        nestedMarkupType = nextMarkupType;
                                    }
                                    // A pbr always starts a new row, is not put into a cell, and
                                    // is inserted directly into myMarkup after the flushed table.
                                    if (markup.Type == ElementType.pbr)
                                    {
                                        bendLine = true;
                                        bOnlyStartNewLine = true;
                                        bIsBrDiv = true;

                                    }
                                    else if (nMarkupInNesting > 10)
                                    {
                                        switch (markup.Type)
                                        {
                                            case ElementType.p:
                                                bendLine = true;
                                                break;
                                            case ElementType.br:
                                                bendLine = true;
                                                bOnlyStartNewLine = true;
                                                break;
                                        }
                                    }

                                    // Flushing adds the row to the current table, attaches that
                                    // table to myMarkup, then starts a fresh table and cell, with
                                    // plain side cells and the counter reset.
                                    if (bendLine)
                                    {
                                        MarkupElement row = TableElementBuilder.Row(
                                                pBefore,
                                                longTextCell,
                                                pAfter
                                        );
                                        row.EditableMarkupType = longTextCell.EditableMarkupTypeRaw;
                                        row.MarkupType = longTextCell.MarkupType;
                                        bimLinkRow.Children.Add(row);
                                        myMarkup.Children.Add(bimLinkRow);

                                        longTextCell = new MarkupElement(ElementType.td);
                                        longTextCell.EditableMarkupType = nestedEditableMarkupElements;
                                        longTextCell.MarkupType = nestedMarkupType;
                                        pBefore = TableElementBuilder.Cell("");
                                        pAfter = TableElementBuilder.Cell("");
                                        bimLinkRow = TableElementBuilder.Table(new MarkupElement[]{TableElementBuilder.TableWidthRow(120, 0, 100)});
                                        nMarkupInNesting = 0;
                                    }

                                    if (bIsBrDiv)
                                    {
                                        myMarkup.Children.Add(markup);  // div- br-Element einfügen
                                    }
                                    if (!bOnlyStartNewLine)
                                    {
                                        longTextCell.Children.Add(markup);
                                    }
                                }

                                // Whatever is left after the loop becomes the last row; its table
                                // is attached by the Add that follows the Description block.
                                MarkupElement remainingCellRow = TableElementBuilder.Row(
                                    pBefore,
                                    longTextCell,
                                    pAfter
                                );
                                remainingCellRow.EditableMarkupType = longTextCell.EditableMarkupTypeRaw;
                                remainingCellRow.MarkupType = longTextCell.MarkupType;

                                bimLinkRow.Children.Add(remainingCellRow);
                            }
                        }
                    }

                    // bimLinkRow is attached even without long text, so a position can end with an
                    // empty table or only the reference row.
                    myMarkup.Children.Add(bimLinkRow);


                    // When an editable DA86 file is being loaded, quantity determinations are
                    // shown only for positions that are not alternative, on-demand or not
                    // applicable. Otherwise bidder comment rows are used. Either kind of row marks
                    // the node as containing an empty bidder comment.
                    if (ParserGlobals.Instance.LoadingEditableDA86)
                    {
                        if (!(_bAlternPosition || _bOnDemandPositionWithPrice || _bOnDemandPositionWithoutPrice || _notApplSpecifiedAndYes))
                        {
                            var qDeterms = QDetermRow(myTreeNode, parentInfo);
                            if (null != qDeterms && qDeterms.Count > 0)
                            {
                                pNotesTable.Children.AddRange(qDeterms);
                                myTreeNode.ContainedEditTypeRaw |= ContainsEditableMarkupElementType.ContainsEmptyBidderComment;
                                myMarkup.Children.Add(pNotesTable);
                            }
                        }
                    }
                    else
                    {
                        var BidCommentsRows = BidCommRow(myTreeNode, parentInfo);
                        if (null != BidCommentsRows && BidCommentsRows.Count > 0)
                        {
                            pNotesTable.Children.AddRange(BidCommentsRows);   // append the row to the StatusTable;
                            myTreeNode.ContainedEditTypeRaw |= ContainsEditableMarkupElementType.ContainsEmptyBidderComment;
                            myMarkup.Children.Add(pNotesTable);
                        }
                    }

                    // rendering of subtext
                    if (SubDescr != null && SubDescr.Length != 0)
                    {
                        // Each sub-description is converted into this node with the shared group;
                        // a failure is only logged to the file log and does not stop the remaining
                        // ones.
                        foreach (tgSubDescr item in SubDescr)
                        {
                            try
                            {
                                item.UpdateTree(myTreeNode, parentInfo, _myBidderComplementTypeGroup);
                            }
                            catch (Exception ex)
                            {
                                ParserGlobals.Instance.FileLog.LogException(Tools.LogLevel.Error, "tgItem::UpdateTree()", ex);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // cannot convert this node
                string eStr = string.Format("Bei der Verarbeitung von Position {0} kam es zu einem Problem: {1}.", GetOz(),
                                            StringHelper.Message(e, 3));
                // The failure is reported with the OZ from GetOz() and the exception message, and
                // the method continues to add the node.
                parentInfo.LoadStats.AddWarning(eStr);
            }

            // The open count becomes 0 if the position's markup (or the footer markup when no
            // markup exists) is valid, otherwise 1. Alternatives, on-demand and not-applicable
            // positions in editable DA86 loading keep the value set earlier.
            if (!ParserGlobals.Instance.LoadingEditableDA86 ||
                !(_bAlternPosition || _bOnDemandPositionWithPrice || _bOnDemandPositionWithoutPrice || _notApplSpecifiedAndYes))
            {
                myTreeNode.OwnOpenFillableItems = ((myTreeNode.Markup ?? myTreeNode.FooterMarkup).ContentIsValid) ? 0 : 1;
            }

            // The node is appended to the parent after the try block, including after a caught
            // conversion failure.
            treeNode.AddChild(myTreeNode);
        }
    }
}
