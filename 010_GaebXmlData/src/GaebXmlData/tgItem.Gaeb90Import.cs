/*
 * Builds one GAEB XML item (`tgItem`) from a parsed GAEB90 position node and its child lines, and
 * offers helpers that render or check that item afterwards. The constructor reads the item's
 * header line of line type 21 for the ordinal number, item kind, reference mark, quantity, unit
 * and flags. It reads line types 22, 23 and 28 among the children for quantities, prices and
 * referenced ordinal numbers. It hands the whole node to `tgDescription` and `tgSubDescr` for the
 * texts. It shares state with the shared `GAEBBuildInfo`: it writes the ordinal mask's last
 * printed value and resets and draws the alternative and sub-description serial counters.
 * `PrecisionWarning` is called later with the load statistics, to round over-precise unit prices
 * and queue one warning.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using FenveLin;
using FenveLin.DataObjects;
using FenveLin.Import;
using FenveLin.LoadStatistics;
using FenveLin.Tools;

namespace GaebXmlData
{
    public partial class tgItem : IXml2Tree, ILineImporter, IAddFormulaRow
    {
        // WinGAEB-tg - constructor
        public tgItem(GAEBBuildInfo buildInfo, GAEB90Node node, LoadStatistics loadStatistics)
            : this()
        {
            // A node without children yields an item with only `HasBeenTouched` set, because
            // everything else hangs off the children.
            if (node.Children != null && node.Children.Count > 0)
            {
                // Only the first child is checked, and all fields below are filled only when it is
                // a type 21 line; any other first line leaves the item empty apart from
                // `HasBeenTouched`.
                GAEB90Node childNode = node.Children[0];

                // Metadaten der Ausgangsposition wegschreiben
                if (childNode.LineType == "21")
                {
                    // The raw ordinal number is kept in `_gaeb90RawOz`; the masked form goes into
                    // `_oz` and the shared build info, so later lines see this item's number as
                    // the last printed one.
                    _gaeb90RawOz = childNode.OZ();
                    if (_gaeb90RawOz != null && _gaeb90RawOz.Length > 0)
                    {
                        string sOz = buildInfo.OzMask.PrettyPrint(_gaeb90RawOz, loadStatistics);
                        buildInfo.OzMask.LastPrettyPrinted = sOz;

                        _oz = sOz;
                        // With an indexed mask and an ordinal that carries an index, the last part
                        // is the index and the part before it is the item number; otherwise the
                        // last part is the item number and the index is cleared.
                        if (buildInfo.OzMask.HasIndex && buildInfo.OzMask.PrettyOzHasIndex(sOz) == true)
                        {
                            rNoPartField = OzMask.PenultimatePart(sOz);
                            rNoIndexField = OzMask.LastPart(sOz);
                        }
                        else
                        {
                            rNoPartField = OzMask.LastPart(sOz);
                            rNoIndexField = null;
                        }
                    }

                    // The unique ID is built from `_oz` even when no ordinal was read, in which
                    // case `_oz` keeps the value set by `this()`.
                    idField = tgGAEB.BuildAwardUniqueID(_oz);

					// Jetzt Itemart auswerten
					switch (childNode.ItemKind1() + childNode.ItemKind2())
					{
						// The two item-kind letters are concatenated, so each case matches one
						// letter pair, for example "A" plus "E" gives "AE".
						case "NE":   // Basis-Eigenschaft: Ausgangs-Pos. ist standard-EP (GAEB Vorgabe)
							provisFieldSpecified = true;
							Provis = tgProvis.WithoutTotal;
							break;
						case "NM":   // Basis-Eigenschaft: Ausgangs-Pos ist standard-GP (entspricht GAEB Vorgabe, aber Abweichung)
							provisFieldSpecified = true;
							Provis = tgProvis.WithTotal; 
							break;
						case "AN":   // Alternative bei Einheitspreis
							{
								// The first three characters of ZZ become the alternative group
								// and the rest the serial; for example "0051" gives group "005"
								// and serial "1".
								String sGrpNo_Ser = childNode.ZZ();
								string grpNo_String = null;
								string serNo_String = null;
								if (sGrpNo_Ser != null)
								{
									grpNo_String = sGrpNo_Ser.Substring(0, 3);
									serNo_String = sGrpNo_Ser.Substring(3);
								}
								aLNGroupNoField = grpNo_String;
								aLNSerNoField = serNo_String;
							}
							break;
						case "GN":   // Alternative bei Gesamtbetrag
							{
								// For total-amount alternatives only the group comes from ZZ,
								// while the serial is drawn from the shared build info counter.
								String sGrpNo_Ser = childNode.ZZ();
								string grpNo_String = null;
								if (sGrpNo_Ser != null)
								{
									grpNo_String = sGrpNo_Ser.Substring(0, 3);
									string serNo_String = sGrpNo_Ser.Substring(3);
								}
								aLNGroupNoField = grpNo_String;
								aLNSerNoField = buildInfo.ResetAndGetAltSerNo();
							}
							break;
						case "AE":   // Alternative bei Einheitspreis und Ausgangs-Position im GAEB-Sinn ein EP (GAEB Vorgabe)
							{
								String sGrpNo_Ser = childNode.ZZ();
								string grpNo_String = null;
								string serNo_String = null;
								if (sGrpNo_Ser != null)
								{
									grpNo_String = sGrpNo_Ser.Substring(0, 3);
									serNo_String = sGrpNo_Ser.Substring(3);
								}
								aLNGroupNoField = grpNo_String;
								aLNSerNoField = serNo_String;
								provisFieldSpecified = true;
								Provis = tgProvis.WithoutTotal;
							}
							break;
						case "GM":   // Alternative bei Gesamtbetrag und Ausgangs-Position im GAEB-Sinn ein GP (GAEB Vorgabe)
							{
								String sGrpNo_Ser = childNode.ZZ();
								string grpNo_String = null;
								if (sGrpNo_Ser != null)
								{
									grpNo_String = sGrpNo_Ser.Substring(0, 3);
									string serNo_String = sGrpNo_Ser.Substring(3);
								}
								aLNGroupNoField = grpNo_String;
								aLNSerNoField = buildInfo.ResetAndGetAltSerNo();
								provisFieldSpecified = true;
								Provis = tgProvis.WithTotal;
							}
							break;
						// Here only the hourly-wage flag is set and `Provis` stays unspecified,
						// unlike the SE case.
						case "SN":   // Stundenlohnposition, Ausgangs-Position im GAEB-Sinn ein EP (GAEB Vorgabe)
							hourItField = tgYesNo.Yes;
							hourItFieldSpecified = true;
							break;
						case "SE":   // Stundenlohnposition und Ausgangs-Position im GAEB-Sinn ein EP (Abweichung)
							provisFieldSpecified = true;
							Provis = tgProvis.WithoutTotal;
							hourItField = tgYesNo.Yes;
							hourItFieldSpecified = true;
							break;
						case "NN":   // Informationsposition
						default:
							break;
					}

					// Einbindung einer Ausschreibung (OZB, TZB)
					switch (childNode.ReferenceMark())
					{
						case "B":    // BM  Langtext-Referenz auf BM bzw. OZB (para. 9.3.2.3, aber Abweichung)
							this.refDescrFieldSpecified = true;
							this.refDescrField = tgItemRefDescr.Ref;
							break;
						case "W":    // WANR   IDRef (no examples, AVA Software can export like this)
							{
								// `List.Find` returns the first child of line type 28, or null,
								// whose ordinal then becomes the repeat reference; with no such
								// line an empty reference number is stored.
								GAEB90Node noteNode = node.Children.Find(
									delegate (GAEB90Node searchNode)
									{
										return searchNode.LineType == "28";
									}
								);
								string prettyOz = "";
								if (noteNode != null)
								{
									string sOz = noteNode.OZ();
									prettyOz = buildInfo.OzMask.PrettyPrint(sOz, null);
								}
								Item = new tgRefItem(prettyOz, true);
								this.itemElementNameField = ItemChoiceType.RefRNo;
								this.refDescrFieldSpecified = true;
								this.refDescrField = tgItemRefDescr.Rep;
							}
							break;
						case "A":    // Position, die mit der angegebenen LV-Position (3DummyContent) ident ist.
							{
								// The type 28 line's performance description number, or an empty
								// string, is stored as a `RefPerfNo` reference, and `refDescr` is
								// left unset in this case.
								GAEB90Node noteNode = node.Children.Find(
									delegate (GAEB90Node searchNode)
									{
										return searchNode.LineType == "28";
									}
								);
								string perfDes = "";
								if (noteNode != null)
								{
									perfDes = noteNode.PerfDescrNo();
								}

								Item = new tgRefItem(perfDes, true);
								this.itemElementNameField = ItemChoiceType.RefPerfNo;
							}
							break;
						default:
                            {
                                // Without a reference mark, a type 28 line still turns the item
                                // into a repeat reference, but only when both its raw and its
                                // masked ordinal are non-blank.
                                GAEB90Node noteNode = node.Children.Find(
                                    delegate (GAEB90Node searchNode)
                                    {
                                        return searchNode.LineType == "28";
                                    }
                                );
                                if (noteNode != null)
                                {
                                    string sOz = noteNode.OZ();
                                    if (String.IsNullOrWhiteSpace(sOz) == false)
                                    {
                                        String prettyOz = buildInfo.OzMask.PrettyPrint(sOz, null);
                                        if (String.IsNullOrWhiteSpace(prettyOz) == false)
                                        {
                                            Item = new tgRefItem(prettyOz, true);
                                            this.itemElementNameField = ItemChoiceType.RefRNo;
                                            this.refDescrFieldSpecified = true;
                                            this.refDescrField = tgItemRefDescr.Rep;
                                        }
                                    }
                                }
                            }
							break;
					}

					if (childNode.ItemState() == "R")   // in Abrechnung nicht berücksichtigt
					{
						NotApplSpecified = true;
						NotAppl = tgYesNo.Yes;
					}
					// When the quantity is marked this way, the quantity is first taken from the
					// item's type 22 line, or its type 23 line if there is none.
					if (childNode.Freiemenge() == "X") // Positions(einzel-)preise auf Menge laut 3Fak-Spez (0 bei nicht vorhanden) eingeben, 
					{                                 // XML-Element QtyTBD unterstoetzt das nicht, aber Gesamtmenge laut 3Fak muss in positionsgerechter Mengeneinheit vorliegen.
						qtyTBDField = tgYes.Yes;
						qtyTBDFieldSpecified = true;

                        // note: a converted GAEB90Node might contain 23 line instead of 22 line.
                        GAEB90Node workNodeMengeline = node.Children.Find(
                            delegate (GAEB90Node searchNode)
                            {
                                return searchNode.LineType == "22";
                            }
                        );
                        if (workNodeMengeline == null)
                        {
                            workNodeMengeline = node.Children.Find(
                                delegate (GAEB90Node searchNode)
                                {
                                    return searchNode.LineType == "23";
                                }
                            );
                        }
                        if (workNodeMengeline != null)
						{
							string sMenge = workNodeMengeline.Quantity();
                            string sVZ = workNodeMengeline.QuantitySign();
                            // Only an 11-character field is parsed, and it must still be 11
                            // characters after trimming; a field padded with leading blanks gets
                            // shorter and is skipped, so blank or short values leave the quantity
                            // unset.
                            if (sMenge != null && sMenge.Length == 11)
							{
								// remove leading blanks and '-'
								sMenge = sMenge.TrimStart();
								// `Trim` removes '-' from both ends; the sign comes separately
								// from `QuantitySign` and is prefixed after formatting.
								sMenge = sMenge.Trim(new char[] { '-' });
								if (sMenge.Length == 11)  // not blank
								{
									try
									{
                                        CultureInfo ukCulture = CultureInfo.CreateSpecificCulture("en-US");
                                        // The mask uses three decimal places and the en-US
                                        // separator, so the `decimal.Parse` below, with the same
                                        // culture, reads the formatted string consistently.
                                        FixedPointMask mask = new FixedPointMask(3, System.Convert.ToChar(ukCulture.NumberFormat.NumberDecimalSeparator));
										sMenge = mask.PrettyPrint(sMenge);
                                        if (!string.IsNullOrEmpty(sVZ) && sVZ == "-")
                                        {
                                            sMenge = "-" + sMenge;
                                        }
                                        qtyField = decimal.Parse(sMenge, NumberStyles.Currency, ukCulture);
										qtyFieldSpecified = true;
                                    }
									catch (Exception exp)
									{
										// A parse failure resets the quantity to zero, marks it
										// unspecified and logs the exception instead of aborting
										// the import.
										qtyField = 0;
										qtyFieldSpecified = false;
										ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgItem::tgItem()", exp);
									}
								}
							}
						}
					}

					if (childNode.PriceSplit())  // 1=Preisaufgliederung (7. Stelle in Kennzeichen-Kombi), Felder UP und UPCompN1-6 auswerten, mindestens UP angegeben
					{
						// Both branches mark the unit price breakdown as specified, so the
						// exported item always states Yes or No explicitly.
						uPBkdnFieldSpecified = true;
						uPBkdnField = tgYesNo.Yes;
					}
					else // ist gauichwertig mit detailliertem 
					{
						uPBkdnFieldSpecified = true;
						uPBkdnField = tgYesNo.No;
					}

					// This header-line quantity is parsed after the QtyTBD block, so when both
					// parse successfully this value overwrites the one from the 22 or 23 line.
					string sQty = childNode.Quantity();
					string sQU = childNode.QuantityUnit();
                    string sVZ_Qty = childNode.QuantitySign();
                    if (sQty != null && sQty.Length == 11)
					{
						// The lump-sum flag is only evaluated when the quantity field has the full
						// 11 characters; the unit "psch" is compared case-insensitively.
						if (sQU != null && sQU.ToLower() == "psch")
						{
							lumpSumItemField = tgYesNo.Yes;
							lumpSumItemFieldSpecified = true;
						}
						// remove leading blanks and '-'
						sQty = sQty.TrimStart();
                        sQty = sQty.Trim(new char[] { '-' });
                        if (sQty.Length == 11)  // not blank
						{
							try
							{
                                CultureInfo ukCulture = CultureInfo.CreateSpecificCulture("en-US");
                                FixedPointMask mask = new FixedPointMask(3, System.Convert.ToChar(ukCulture.NumberFormat.NumberDecimalSeparator));
                                sQty = mask.PrettyPrint(sQty);
                                if (!string.IsNullOrEmpty(sVZ_Qty) && sVZ_Qty == "-")
                                {
                                    sQty = "-" + sQty;
                                }
                                qtyField = decimal.Parse(sQty, NumberStyles.Currency, ukCulture);
								qtyFieldSpecified = true;
							}
							catch (Exception exp)
							{
								qtyField = 0;
								qtyFieldSpecified = false;
								ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgItem::tgItem()", exp);
							}
						}
					}
					// The unit is trimmed before storing; null or empty units are stored
					// unchanged.
					if(sQU != null && sQU.Length > 0)
                    {
                        sQU = sQU.Trim();
                    }
					quField = sQU;
					if (childNode.MarkupMark() == "E")  // Eventualposition Kennzeichen in Ordnungszahl
					{
						markupItField = tgYesNo.Yes;
						markupItFieldSpecified = true;
					}

					// Any child beyond the header line means long text is present, and
					// `tgDescription` receives the whole node, not just the later children.
					if (node.Children.Count > 1)  // Leistungsbeschreibung im Langtext angegeben
					{
						descriptionField = new tgDescription(node, loadStatistics);
					}
					else
					{
						descriptionField = null;
					}

					// The node is converted through the cast; a non-null result becomes the only
					// bidder comment.
					tgMLText mlComment = (tgMLText)node;   // der Item-Node hat selbst auch einen Kommentarfall
					if(mlComment != null)
					{
						BidComm = new tgMLText[] { mlComment };
					}


					// Summenpositionstext auswerten
					if (childNode.ItemType() == "L")
					{
						sumDescrField = tgYes.Yes;
						sumDescrFieldSpecified = true;		// bereits von Vaterelement eingerichtete Info

						// The sub-description serial is reset before the loop, so numbering
						// restarts for each summary item; every child of type `Unterknoten`
						// becomes one `tgSubDescr`, in child order.
						buildInfo.ResetSubDescrSerNo();
						List<tgSubDescr> SubDescrList = new List<tgSubDescr>();

						foreach (GAEB90Node child in node.Children)
						{
							if (child.Type == TNode.Unterknoten)
							{
								tgSubDescr subDescr = new tgSubDescr(buildInfo, child, loadStatistics);
								SubDescrList.Add(subDescr);
							}
						}
						subDescrField = SubDescrList.ToArray();
					}

					// add item alternative information - needed by StruktParser group importer
					if (aLNGroupNoField != null && aLNGroupNoField.Length > 0 && aLNSerNoField != null && aLNSerNoField.Length > 0)
					{
                        // Both group and serial must be non-empty; serial "0" marks the base
                        // position, and any other serial marks an alternative.
                        if (aLNSerNoField == "0")
                        {
                            _bBasePosition = true;
                            _bAlternPosition = false;
                        }
                        else
                        {
                            _bBasePosition = false;
                            _bAlternPosition = true;
                        }
                    }

					// EP- EP-Anteil- GB-Informationen auswerten
					GAEB90Node priceNode = node.Children.Find(
						delegate (GAEB90Node searchNode)
						{
							return searchNode.LineType == "23";
						}
					);
					if (priceNode != null)
					{
						string pUP = priceNode.UnitPrice();
						// For lump-sum items the total price replaces the unit price, except for
						// provisional items without total and for alternatives, which keep the
						// unit price.
						if (lumpSumItemFieldSpecified && lumpSumItemField == tgYesNo.Yes && 
							! ((provisFieldSpecified == true && Provis == tgProvis.WithoutTotal) || _bAlternPosition))
						{
							pUP = priceNode.SumPrice();
						}
						// Prices of two characters or fewer are ignored; longer ones are formatted
						// with two implied decimals before `SetUP`.
						if (pUP != null && pUP.Length > 2)
						{
							FixedPointMask mask = new FixedPointMask(2);
							string pFormattedUP = mask.PrettyPrint(pUP);

							string pEpAbs = priceNode.UnitPricePerMill();
							// Only a single non-blank per-mill character is appended, adding a
							// third decimal digit to the two-decimal price.
							if (pEpAbs != null && pEpAbs.Trim().Length == 1)
							{
								// It is delivered without decimal separator
								pFormattedUP += pEpAbs;
							}
							SetUP(pFormattedUP);
						}
					}
                    else
					{
						// note: a converted GAEB90Node might contain 22 line instead of 23 line.
						GAEB90Node priceNodeConverted = node.Children.Find(
							delegate (GAEB90Node searchNode)
							{
								return searchNode.LineType == "22";
							}
						);
						if (priceNodeConverted != null)
						{
							string pUP = priceNodeConverted.UnitPrice();
							if (lumpSumItemFieldSpecified && lumpSumItemField == tgYesNo.Yes && 
								!((provisFieldSpecified == true && Provis == tgProvis.WithoutTotal) || _bAlternPosition))
							{
								pUP = priceNodeConverted.SumPrice();
							}
							if (pUP != null && pUP.Length > 2)
							{
								FixedPointMask mask = new FixedPointMask(2);
								string pFormattedUP = mask.PrettyPrint(pUP);

								string pEpAbs = priceNodeConverted.UnitPricePerMill();
								// Here the per-mill value is appended whenever it is non-null,
								// without the single-character check used for the type 23 line.
								if (pEpAbs != null)
								{
									// It is delivered without decimal separator
									pFormattedUP += pEpAbs;
								}
								SetUP(pFormattedUP);
							}
						}
					}
				}
			}
			// Set on every path, including nodes without children or without a type 21 header
			// line.
			HasBeenTouched = true;
        }

		/// <summary>
		/// `XmlIgnore` keeps this read-only count out of the serialized GAEB XML.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
        public int Preisanteile
        {
            get
            {
                return _nPreisanteile;
            }
        }

        /// <summary>
        /// Exposes `_formulaEditor`; `XmlIgnore` keeps it out of serialization.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public FormulaEditor FormulaEditor
        {
            get
            {
                return this._formulaEditor;
            }
        }

        public MarkupElement QtySplitTable(InfoClass parentInfo)
        {
            // Returns null when there are no quantity splits, so callers must treat null as no
            // table.
            MarkupElement retval = null;
            if (QtySplit != null && QtySplit.Length > 0)
            {
                // The table starts with one header row: a "Mengensplitt" cell followed by two
                // empty cells, laid out with `columnWidths`.
                retval = TableElementBuilder.Table(TableElementBuilder.TableWidthRow(columnWidths),
                                                   TableElementBuilder.Row(new MarkupElement[] { TableElementBuilder.Cell("Mengensplitt"), TableElementBuilder.Cell(""), TableElementBuilder.Cell("") })
                                                  );
                retval.MarkupType = MarkupElementType.QtySplit;

                foreach (tgQtySplit actQtySplit in this.QtySplit)
                {
                    // Each split renders its own row using this item's quantity unit, and the row
                    // is tagged `QtySplit` like the table.
                    MarkupElement qtySplitRow = actQtySplit.QtySplitRow(_sQtyUnit, parentInfo);
                    qtySplitRow.MarkupType = MarkupElementType.QtySplit;
                    retval.Children.Add(qtySplitRow);
                }
            }
            return retval;
        }

        public string BimLinksFromQtySplit(InfoClass parentInfo)
        {
            // Stays null when no split yields a non-blank link string.
            string retval = null;
            bool firstLink = true;
            if (this.QtySplit != null)
            {
                foreach (tgQtySplit actQtySplit in this.QtySplit)
                {
                    string actRow = actQtySplit.GetAllBimLinks(parentInfo);
                    if (!String.IsNullOrWhiteSpace(actRow))
                    {
                        if (firstLink)
                        {
                            firstLink = false;
                            retval = actRow;
                        }
                        else
                        {
                            // Later non-blank link strings are joined with tabs, so three splits
                            // with links give "a\tb\tc", while blank ones are skipped without
                            // adding an empty field.
                            retval += "\t" + actRow;
                        }
                    }
                }
            }
            return retval;
        }

        public string BimLinksFromQtyDeterm(InfoClass parentInfo)
        {
            // Null when there is no quantity determination.
            string retval = this.QtyDeterm?.GetAllBimLinks(parentInfo);
            return retval;
        }

        public void PrecisionWarning(InfoClass parentInfo)
        {
            // One flag collects all seven checks, so at most one warning is queued per call
            // however many prices were rounded.
            bool displayWarning = false;
            if (this.UPSpecified)
            {
                // Any specified value with more than three decimals, as judged by
                // `DecimalHelper.Precision`, is rounded in place; unspecified prices are never
                // checked.
                if (DecimalHelper.Precision(this.UP) > 3)
                {
                    // `AwayFromZero` rounds midpoints up in magnitude, so 1.2345 becomes 1.235,
                    // where the default banker's rounding would give 1.234.
                    this.UP = decimal.Round(this.UP, 3, MidpointRounding.AwayFromZero);
                    displayWarning = true;
                }
            }
            if (this.UPComp1Specified)
            {
                if (DecimalHelper.Precision(this.UPComp1) > 3)
                {
                    this.UPComp1 = decimal.Round(this.UPComp1, 3, MidpointRounding.AwayFromZero);
                    displayWarning = true;
                }
            }
            if (this.UPComp2Specified)
            {
                if (DecimalHelper.Precision(this.UPComp2) > 3)
                {
                    this.UPComp2 = decimal.Round(this.UPComp2, 3, MidpointRounding.AwayFromZero);
                    displayWarning = true;
                }
            }
            if (this.UPComp3Specified)
            {
                if (DecimalHelper.Precision(this.UPComp3) > 3)
                {
                    this.UPComp3 = decimal.Round(this.UPComp3, 3, MidpointRounding.AwayFromZero);
                    displayWarning = true;
                }
            }
            if (this.UPComp4Specified)
            {
                if (DecimalHelper.Precision(this.UPComp4) > 3)
                {
                    this.UPComp4 = decimal.Round(this.UPComp4, 3, MidpointRounding.AwayFromZero);
                    displayWarning = true;
                }
            }
            if (this.UPComp5Specified)
            {
                if (DecimalHelper.Precision(this.UPComp5) > 3)
                {
                    this.UPComp5 = decimal.Round(this.UPComp5, 3, MidpointRounding.AwayFromZero);
                    displayWarning = true;
                }
            }
            if (this.UPComp6Specified)
            {
                if (DecimalHelper.Precision(this.UPComp6) > 3)
                {
                    this.UPComp6 = decimal.Round(this.UPComp6, 3, MidpointRounding.AwayFromZero);
                    displayWarning = true;
                }
            }

            if (displayWarning == true)
            {
                // The message source carries the masked ordinal number, so the warning can be
                // traced to this item.
                tMessageSource src = new tMessageSource(_oz, (string)null);
                string msg = "Der Einheitspreis bzw. Einheitspreisanteil hat mehr Nachkommastellen als zulässig und wird auf drei gerundet";
                tMessage newMessage = new tMessage("W2236", "DataClass", "WinGAEB.DataClass", "CountPositions()", "Warning", "Zu viele Nachkommastellen", msg, src);
                // The warning is added to `MessagesQuote` of the load statistics passed in, which
                // must be non-null when any value was rounded.
                parentInfo.LoadStats.MessagesQuote.AddWarning(newMessage);
            }
        }
    }
}
