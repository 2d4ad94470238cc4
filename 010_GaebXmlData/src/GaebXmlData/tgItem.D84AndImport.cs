/*
 * Exports one item to the legacy GAEB 90 fixed-width format and imports price, quantity and
 * comment lines back from legacy and spreadsheet sources, matching lines to the item by its
 * position number. GetD84Export range-checks each amount, reports values that do not fit as quote
 * warnings and writes a placeholder for them. ImportExcelLine and ImportDA90Line parse trimmed
 * text through the item's setters and report what they took. BuildOZ must run before any matching,
 * since HasOz and both importers compare against the _oz and _normalizedOz it stores. GetX31
 * builds the quantity-takeoff export and also changes QDetermItem by adding or removing quantity
 * lines.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using FenveLin;
using FenveLin.LoadStatistics;
using FenveLin.Import;
using System.Collections.Generic;

namespace GaebXmlData
{
	public partial class tgItem: IXml2Tree, ILineImporter, IAddFormulaRow {
		/// <summary>
		/// Adds one node to parent, fills it from this item, then lets sub-descriptions that carry
		/// bidder complements add their own nodes after it. Amounts that do not fit become warnings
		/// plus placeholder output, and any exception is reported as fatal error E1116 instead of
		/// being thrown.
		/// </summary>
		public void GetD84Export(GAEB90ExportLVGruppeNode parent, LoadStatistics loadStatistics)
		{
			tMessageSource source = new tMessageSource(GetOz(), null);
			try
			{
				GAEB90ExportNormalbeschreibungNode child = new GAEB90ExportNormalbeschreibungNode();
				// The node joins the parent before its fields are set, so if an exception occurs
				// later the parent keeps a partly filled node.
				parent.AddChild(child);
				child.OZ = _gaeb90RawOz;
				// A quantity is written only when the item says its quantity is not to be
				// determined by the bidder and a quantity is present; otherwise DefinedQuantity
				// keeps whatever the node already holds.
				if (QtyTBDSpecified && tgYes.No == QtyTBD && QtySpecified)
				{
					// Eight integer digits and three decimals are allowed; 100000000 or -100000000
					// trips the warning.
					if (Qty > 99999999.999m || Qty < (-99999999.999m))
					{
						loadStatistics.AddWarning("Stückzahl zu groß");
						string warning = string.Format("Die Stückzahl der Position{0} von {1} ist zu groß für das GAEB 90 Dateiformat.", _gaeb90RawOz, Qty);
						loadStatistics.AddWarning(warning);
						tMessage message = new tMessage("W2071", "GAEB_DA_XML.Convert", typeof(GaebXmlData.tgItem).FullName, "GetD84Export()", "Warning", "Stückzahl zu groß", warning, source);
						loadStatistics.MessagesQuote.AddWarning(message);
						// The same marker value is used below for a price that cannot be written.
						child.DefinedQuantity = -11111111m;
					}
					else
					{
						child.DefinedQuantity = Qty;
					}
				}
				bool lumpSum = lumpSumItemFieldSpecified && lumpSumItemField == tgYesNo.Yes;
				bool withoutTotal = provisFieldSpecified && Provis == tgProvis.WithoutTotal;
				bool alternPosition = _bAlternPosition;
				// The price is range-checked even when UPSpecified is false, so the overflow
				// warning takes precedence over every other price rule.
				if (UP > 99999999.99m || UP < (-99999999.99m))
				{
					loadStatistics.AddWarning("Preis zu groß");
					string warning = string.Format("Der Preis der Position{0} von {1} ist zu groß für das GAEB 90 Dateiformat.", _gaeb90RawOz, UP);
					loadStatistics.AddWarning(warning);
					tMessage message = new tMessage("W2072", "GAEB_DA_XML.Convert", typeof(GaebXmlData.tgItem).FullName, "GetD84Export()", "Warning", "Preis zu groß", warning, source);
					loadStatistics.MessagesQuote.AddWarning(message);
					child.UnitPrice = -11111111m;
				}
				else
				{
					// A lump-sum item with quantity 0 or 1 gets the marker value instead of its
					// price, unless it is marked as without total or as an alternative. For
					// example lump sum, Qty 1, normal item: the marker is written even when UP is
					// 500.
					if (lumpSum && (Qty == 0.0m || Qty == 1.0m) && !withoutTotal && !alternPosition)
					{
						child.UnitPrice = -11111111m;
					}
					else if (UPSpecified)
					{
						child.UnitPrice = UP;
					}
					else
					{
						child.UnitPrice = -11111111m;
					}
				}
				// _nPreisanteile decides how many price parts the format carries; parts beyond it
				// are never written.
				if (_nPreisanteile >= 1)
				{
					if (UPComp1 > 99999999.99m)
					{
						loadStatistics.AddWarning("Preisanteil zu groß");
						string warning = string.Format("Der erste Preisanteil der Position {0} von {1} ist zu groß für das GAEB 90 Dateiformat.", _gaeb90RawOz, UPComp1);
						loadStatistics.AddWarning(warning);
						tMessage message = new tMessage("W2073", "GAEB_DA_XML.Convert", typeof(GaebXmlData.tgItem).FullName, "GetD84Export()", "Warning", "Preisanteil zu groß", warning, source);
						loadStatistics.MessagesQuote.AddWarning(message);
						// Ten spaces fill the same width as a ten-digit part and stand for a part
						// that is not given.
						child.PricePart1 = "          ";
					}
					else if (UPComp1 < 0.0m)
					{
						loadStatistics.AddWarning("Preisanteil negativ");
						string warning = string.Format("Der erste Preisanteil der Position {0} von {1} ist negativ.[nl]Das GAEB 90 Dateiformat verbietet dies.[nl]Der Preisanteil wird als \"nicht angegeben\" gespeichert.", _gaeb90RawOz, UPComp1);
						loadStatistics.AddWarning(warning);
						tMessage message = new tMessage("W2074", "GAEB_DA_XML.Convert", typeof(GaebXmlData.tgItem).FullName, "GetD84Export()", "Warning", "Preisanteil negativ", warning, source);
						loadStatistics.MessagesQuote.AddWarning(message);
						child.PricePart1 = "          ";
					}
					else
					{
						// Cents as a whole number, truncated by the cast: 12.345 becomes 1234.5,
						// then 1234, written as "0000001234". The upper bound 99999999.99 gives
						// 9999999999, the widest ten-digit value.
						long l = (long)(UPComp1 * 100m);
						// The range checks above run on the value even when it is not specified;
						// only here does the flag decide between digits and blanks.
						if (UPComp1Specified)
						{
							child.PricePart1 = string.Format("{0:D10}", l);
						}
						else
						{
							child.PricePart1 = "          ";
						}
					}
				}
				// The second part follows the same rules as the first: warning and blanks when too
				// large or negative, otherwise ten digits in cents.
				if (_nPreisanteile >= 2)
				{
					if (UPComp2 > 99999999.99m)
					{
						loadStatistics.AddWarning("Preisanteil zu groß");
						string warning = string.Format("Der zweite Preisanteil der Position {0} von {1} ist zu groß für das GAEB 90 Dateiformat.", _gaeb90RawOz, UPComp2);
						loadStatistics.AddWarning(warning);
						tMessage message = new tMessage("W2075", "GAEB_DA_XML.Convert", typeof(GaebXmlData.tgItem).FullName, "GetD84Export()", "Warning", "Preisanteil zu groß", warning, source);
						loadStatistics.MessagesQuote.AddWarning(message);
						child.PricePart2 = "          ";
					}
					else if (UPComp2 < 0.0m)
					{
						loadStatistics.AddWarning("Preisanteil negativ");
						string warning = string.Format("Der zweite Preisanteil der Position {0} von {1} ist negativ.[nl]Das GAEB 90 Dateiformat verbietet dies.[nl]Der Preisanteil wird als \"nicht angegeben\" gespeichert.", _gaeb90RawOz, UPComp2);
						loadStatistics.AddWarning(warning);
						tMessage message = new tMessage("W2076", "GAEB_DA_XML.Convert", typeof(GaebXmlData.tgItem).FullName, "GetD84Export()", "Warning", "Preisanteil negativ", warning, source);
						loadStatistics.MessagesQuote.AddWarning(message);
						child.PricePart2 = "          ";
					}
					else
					{
						long l = (long)(UPComp2 * 100m);
						if (UPComp2Specified)
						{
							child.PricePart2 = string.Format("{0:D10}", l);
						}
						else
						{
							child.PricePart2 = "          ";
						}
					}
				}
				// The third part uses the same checks and the same ten-character layout.
				if (_nPreisanteile >= 3)
				{
					if (UPComp3 > 99999999.99m)
					{
						loadStatistics.AddWarning("Preisanteil zu groß");
						string warning = string.Format("Der dritte Preisanteil der Position {0} von {1} ist zu groß für das GAEB 90 Dateiformat.", _gaeb90RawOz, UPComp3);
						loadStatistics.AddWarning(warning);
						tMessage message = new tMessage("W2077", "GAEB_DA_XML.Convert", typeof(GaebXmlData.tgItem).FullName, "GetD84Export()", "Warning", "Preisanteil zu groß", warning, source);
						loadStatistics.MessagesQuote.AddWarning(message);
						child.PricePart3 = "          ";
					}
					else if (UPComp3 < 0.0m)
					{
						loadStatistics.AddWarning("Preisanteil negativ");
						string warning = string.Format("Der dritte Preisanteil der Position {0} von {1} ist negativ.[nl]Das GAEB 90 Dateiformat verbietet dies.[nl]Der Preisanteil wird als \"nicht angegeben\" gespeichert.", _gaeb90RawOz, UPComp3);
						loadStatistics.AddWarning(warning);
						tMessage message = new tMessage("W2078", "GAEB_DA_XML.Convert", typeof(GaebXmlData.tgItem).FullName, "GetD84Export()", "Warning", "Preisanteil negativ", warning, source);
						loadStatistics.MessagesQuote.AddWarning(message);
						child.PricePart3 = "          ";
					}
					else
					{
						long l = (long)(UPComp3 * 100m);
						if (UPComp3Specified)
						{
							child.PricePart3 = string.Format("{0:D10}", l);
						}
						else
						{
							child.PricePart3 = "          ";
						}
					}
				}
				// The fourth part uses the same bounds, with its own message codes W2079 and
				// W2080.
				if (_nPreisanteile >= 4)
				{
					if (UPComp4 > 99999999.99m)
					{
						loadStatistics.AddWarning("Preisanteil zu groß");
						string warning = string.Format("Der vierte Preisanteil der Position {0} von {1} ist zu groß für das GAEB 90 Dateiformat.", _gaeb90RawOz, UPComp4);
						loadStatistics.AddWarning(warning);
						tMessage message = new tMessage("W2079", "GAEB_DA_XML.Convert", typeof(GaebXmlData.tgItem).FullName, "GetD84Export()", "Warning", "Preisanteil zu groß", warning, source);
						loadStatistics.MessagesQuote.AddWarning(message);
					}
					else if (UPComp4 < 0.0m)
					{
						loadStatistics.AddWarning("Preisanteil negativ");
						string warning = string.Format("Der vierte Preisanteil der Position {0} von {1} ist negativ.[nl]Das GAEB 90 Dateiformat verbietet dies.[nl]Der Preisanteil wird als \"nicht angegeben\" gespeichert.", _gaeb90RawOz, UPComp4);
						loadStatistics.AddWarning(warning);
						tMessage message = new tMessage("W2080", "GAEB_DA_XML.Convert", typeof(GaebXmlData.tgItem).FullName, "GetD84Export()", "Warning", "Preisanteil negativ", warning, source);
						loadStatistics.MessagesQuote.AddWarning(message);
						child.PricePart4 = "          ";
					}
					else
					{
						// Same cents conversion as for the other parts, e.g. 0.5 becomes 50,
						// written "0000000050".
						long l = (long)(UPComp4 * 100m);
						if (UPComp4Specified)
						{
							child.PricePart4 = string.Format("{0:D10}", l);
						}
						else
						{
							child.PricePart4 = "          ";
						}
					}
				}
				// The total is stored in cents as twelve digits. For example, 9999999999.99
				// becomes 999999999999, the largest value that fits. A minus goes into the separate
				// sign column, so a negative total has the same bound.
				if (IT > 9999999999.99m || IT < (-9999999999.99m))
				{
					loadStatistics.AddWarning("Gesamtpreis zu groß negativ");
					string warning = string.Format("Der Gesamtpreis der Position {0} von {1} ist zu groß für das GAEB 90 Dateiformat.", _gaeb90RawOz, IT);
					loadStatistics.AddWarning(warning);
					tMessage message = new tMessage("W2081", "GAEB_DA_XML.Convert", typeof(GaebXmlData.tgItem).FullName, "GetD84Export()", "Warning", "Gesamtpreis zu groß", warning, source);
					loadStatistics.MessagesQuote.AddWarning(message);
					// Twelve spaces mark the total as not given, matching the twelve-digit width.
					child.SumPrice = "            ";
				}
				else
				{
					// The cast truncates, so 12.345 becomes 1234 cents.
					long l = (long)(IT * 100m);
					if (ITSpecified)
					{
						child.SumPrice = string.Format("{0:D12}", l);
					}
					else
					{
						child.SumPrice = "            ";
					}
				}
				// Bidder complements are copied in the order Description returns them, each
				// keeping its own id.
				if (null != Description)
				{
					if (Description.HasBidderComplement())
					{
						List<TextComplementLine> complementLines = Description.BidderComplements(loadStatistics, source);
						if ((null != complementLines) && (0 < complementLines.Count))
						{
							foreach (TextComplementLine newLine in complementLines)
							{
								child.AddBidderComplementLine(newLine.Id, newLine.Content);
							}
						}
					}
				}
				if (BidCommSpecified && (null != BidComm))
				{
					// Comment text is wrapped to 55 characters per line; empty lines are dropped
					// here, not in BidderCommentAsStrings.
					foreach (string line in BidderCommentAsStrings(55, loadStatistics, source))
					{
						if (false == string.IsNullOrEmpty(line))
						{
							child.AddBidderCommentLine(line);
						}
					}
				}
				if ((null !=  subDescrField) && (0 < subDescrField.Length))
				{
					foreach (tgSubDescr subDescr in subDescrField)
					{
						if ((null != subDescr) && (subDescr.HasBidderComplement()))
						{
							// The sub-description gets the same parent, so its nodes are siblings
							// that follow this item's node; the item's raw number is passed so
							// they can refer to it.
							subDescr.GetD84Export(parent, loadStatistics, this._oz);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// A short entry and a detailed entry are both recorded, the detailed one with the
				// position number and up to three levels of exception message.
				loadStatistics.AddFatalError("Exception", null);
				string fatalError = @"Fehler beim Speichern der Position""" + _gaeb90RawOz + @"""[nl]" + StringHelper.Message(ex, 3);
				loadStatistics.AddFatalError(fatalError, null);
				tMessage message = new tMessage("E1116", "GAEB_DA_XML.Convert", typeof(GaebXmlData.tgItem).FullName, "GetD84Export()", "Error", "Exception", fatalError, source);
				loadStatistics.MessagesQuote.AddError(message);
			}
		}

		/// <summary>
		/// Collects the export lines of every multilingual comment text in order, each wrapped to
		/// lineLength. Returns an empty list when BidComm is null, never null.
		/// </summary>
		public List<string> BidderCommentAsStrings(int lineLength, LoadStatistics loadStatistics, tMessageSource messageSource)
		{
			List<string> commentLines = new List<string>();
			if (null != BidComm)
			{
				foreach (tgMLText item in BidComm)
				{
					commentLines.AddRange(item.GetGAEB90ExportTextLines(lineLength, loadStatistics, messageSource));
				}
			}
			return commentLines;
		}

		/// <summary>
		/// First tries an exact match against the normalized number, then compares loose forms.
		/// Both sides have leading zeros and spaces removed and one zero dropped after each dot,
		/// the parameter also has double dots collapsed. For example _oz "01.02" becomes "1.02"
		/// then "1.2", which equals a parameter "1.2".
		/// </summary>
		public bool HasOz(string oz)
		{
			bool result = (_normalizedOz == oz);
			if (false == result)
			{
				// Replace makes a single pass, so "1.0020" becomes "1.020" and not "1.20".
				string temp = this._oz.TrimStart('0', ' ').Replace(".0", ".").Replace(". ", ".");
				string paraTrimmed = oz.TrimStart('0', ' ').Replace(".0", ".").Replace(". ", ".").Replace("..", ".");
				result = (temp == paraTrimmed);
			}
			return result;
		}

		public string GetOz()
		{
			return _oz;
		}

		public string GetNormalizedOz()
		{
			return _normalizedOz;
		}

		/// <summary>
		/// Applies one spreadsheet row when its cleaned number equals the normalized number
		/// exactly, and returns the flags of everything taken, or None when the row does not match.
		/// </summary>
		public ImportedDetail ImportExcelLine(FenveLin.ExcelImportLine line, bool DA86OpenForEditing)
		{
			ImportedDetail imported = ImportedDetail.None;
			if (_normalizedOz == line.CleanedOZ)
			{
				// A quantity is accepted if the item expects the bidder to fill it in, or whenever
				// the file is open for editing.
				if (((this.QtyTBDSpecified && (this.QtyTBD == tgYes.Yes)) || DA86OpenForEditing) && (null != line.Quantity) && (line.Quantity.Length > 0))
				{
					// Quotes, spaces and minus signs are stripped from both ends, so "-12,5" is
					// passed to SetQty as "12,5".
					string quantityTrimmed = line.Quantity.Trim(new char[] { '"', '-', ' ' });
					if (0 < quantityTrimmed.Length)
					{
						SetQty(quantityTrimmed);
						imported |= ImportedDetail.Quantity;
					}
				}
				// In editing mode only the quantity and complement text are imported; all price
				// fields and the discount are skipped.
				if ((false == DA86OpenForEditing) && (false == string.IsNullOrWhiteSpace(line.UnitPrice)))
				{
					string priceTrimmed = line.UnitPrice.Trim(new char[] { '"', '-', ' ' });
					if (0 < priceTrimmed.Length)
					{
                        // The price text is passed through PrettyPrint before it is parsed.
                        priceTrimmed = PrettyPrint(priceTrimmed);
                        // A non-zero result flags a price; a zero that leaves UP specified flags
                        // an explicit zero; otherwise the price is flagged as empty.
                        if (0.0m != SetUPWithReturn(priceTrimmed))
                        {
                            imported |= ImportedDetail.PriceNotNull;
                        }
                        else if (UPSpecified)
                        {
                            imported |= ImportedDetail.PriceNull;
                        }
                        else
                        {
                            imported |= ImportedDetail.PriceEmpty;
                        }
                    }
				}
				// Each of the six price parts is handled the same way and all of them set the same
				// PricePart flag, so the result does not tell which parts were present.
				if ((false == DA86OpenForEditing) && (false == string.IsNullOrWhiteSpace(line.PricePart1)))
				{
					string pricePartTrimmed = line.PricePart1.Trim(new char[] { '"', '-', ' ' });
					if (0 < pricePartTrimmed.Length)
					{
						SetUPComp1(pricePartTrimmed);
						imported |= ImportedDetail.PricePart;
					}
				}
				if ((false == DA86OpenForEditing) && (false == string.IsNullOrWhiteSpace(line.PricePart2)))
				{
					string pricePartTrimmed = line.PricePart2.Trim(new char[] { '"', '-', ' ' });
					if (0 < pricePartTrimmed.Length)
					{
						SetUPComp2(pricePartTrimmed);
						imported |= ImportedDetail.PricePart;
					}
				}
				if ((false == DA86OpenForEditing) && (false == string.IsNullOrWhiteSpace(line.PricePart3)))
				{
					string pricePartTrimmed = line.PricePart3.Trim(new char[] { '"', '-', ' ' });
					if (0 < pricePartTrimmed.Length)
					{
						SetUPComp3(pricePartTrimmed);
						imported |= ImportedDetail.PricePart;
					}
				}
				if ((false == DA86OpenForEditing) && (false == string.IsNullOrWhiteSpace(line.PricePart4)))
				{
					string pricePartTrimmed = line.PricePart4.Trim(new char[] { '"', '-', ' ' });
					if (0 < pricePartTrimmed.Length)
					{
						SetUPComp4(pricePartTrimmed);
						imported |= ImportedDetail.PricePart;
					}
				}
				if ((false == DA86OpenForEditing) && (false == string.IsNullOrWhiteSpace(line.PricePart5)))
				{
					string pricePartTrimmed = line.PricePart5.Trim(new char[] { '"', '-', ' ' });
					if (0 < pricePartTrimmed.Length)
					{
						SetUPComp5(pricePartTrimmed);
						imported |= ImportedDetail.PricePart;
					}
				}
				if ((false == DA86OpenForEditing) && (false == string.IsNullOrWhiteSpace(line.PricePart6)))
				{
					string pricePartTrimmed = line.PricePart6.Trim(new char[] { '"', '-', ' ' });
					if (0 < pricePartTrimmed.Length)
					{
						SetUPComp6(pricePartTrimmed);
						imported |= ImportedDetail.PricePart;
					}
				}
				// Only quotes and spaces are trimmed here, so a sign is kept; a value of exactly
				// "0" is not applied and does not set the Discount flag.
				if ((false == DA86OpenForEditing) && (false == string.IsNullOrEmpty(line.DiscountPercent)))
				{
					string percent = line.DiscountPercent.Trim(new char[] { '"', ' ' });
					if (0 < percent.Length)
					{
						if ("0" != percent)
						{
							SetDiscount(percent);
							imported |= ImportedDetail.Discount;
						}
					}
				}
				// Complement text is merged in every mode, including editing mode, when the
				// description accepts a merge.
				if ((null != Description) && (Description.WantMerge(null)) && (null != line.ComplementLines))
				{
					Description.Merge(line.ComplementLines);
				}
				// Every sub-description receives the same complement lines; each decides which of
				// them it uses.
				if ((null != line.ComplementLines) && (null != SubDescr))
				{
					foreach (tgSubDescr subDescr in SubDescr)
					{
						subDescr.Merge(line.ComplementLines);
					}
				}
			}
			return imported;
		}
		
		/// <summary>
		/// Applies one legacy price line to this item. The match is by number, or by a normalized
		/// number whose trailing segments equal the line's number, for lines in a contingency import. Returns true
		/// if a quantity or price was taken, and updates the quote counters.
		/// </summary>
		public bool ImportDA90Line(DA90ImportLine line, LoadStatistics loadStatistics)
		{
			bool imported = false;
			bool standardLeistungBeschreibung = false;
			// The second test lets a shorter line number match the tail of the normalized number,
			// e.g. _normalizedOz "1.2.3" matches a line numbered "2.3".
			if (HasOz(line.CleanedOZ) || _normalizedOz.EndsWith("." + line.CleanedOZ))
			{
				// Normale Positionsbeschreibung oder Position in Bedarfsposimport
				if (null == line.Ub)
				{
					standardLeistungBeschreibung = true;
					if (QtyTBDSpecified && (tgYes.No == QtyTBD) && (null != line.Quantity) && (line.Quantity.Length > 0))
					{
						// Trimming with the minus sign only tests whether anything besides quotes,
						// spaces and signs is present; the value actually set is retrimmed without
						// removing the minus, so a negative quantity keeps its sign.
						string qt = line.Quantity.Trim(new char[] { '"', '-', ' ' });
						if (0 < qt.Length)
						{
							qt = line.Quantity.Trim(new char[] { '"', ' ' });
							SetQty(qt);
							imported = true;
							// The quantity counters are raised here, separately from the price
							// counters raised at the end.
							if (0.0m != Qty)
							{
								loadStatistics.Statistics.IncreaseCounterQuote(CounterTypeEnum.PositionsQTBDNotNull);
							}
							else
							{
								loadStatistics.Statistics.IncreaseCounterQuote(CounterTypeEnum.PositionsQTBDNull);
							}
						}
					}
					if ((null != line.UnitPrice) && (line.UnitPrice.Length > 0))
					{
						string up = line.UnitPrice.Trim(new char[] { '"', '-', ' ' });
						if (0 < up.Length)
						{
							up = line.UnitPrice.Trim(new char[] { '"', ' ' });
							SetUP(up);
							imported = true;
						}
					}

					// For a non-lump-sum item with quantity 1 the total price is also taken as the
					// unit price, since both are the same amount.
					if ((lumpSumItemFieldSpecified) && (tgYesNo.No == lumpSumItemField) && (1.0m == Qty))
					{
						if ((null != line.SumPrice) && (line.SumPrice.Length > 0))
						{
							string up = line.SumPrice.Trim(new char[] { '"', '-', ' ' });
							if (0 < up.Length)
							{
								up = line.SumPrice.Trim(new char[] { '"', ' ' });
								SetUP(up);
								SetIT(up);
								imported = true;
							}
						}
					}
					else
					{
						// In every other case the total only sets IT and leaves UP as imported
						// from the unit price column.
						if ((null != line.SumPrice) && (line.SumPrice.Length > 0))
						{
							string up = line.SumPrice.Trim(new char[] { '"', '-', ' ' });
							if (0 < up.Length)
							{
								up = line.SumPrice.Trim(new char[] { '"', ' ' });
								SetIT(up);
								imported = true;
							}
						}
					}
					if ((null != line.PricePart1) && (line.PricePart1.Length > 0))
					{
						string nGE = line.PricePart1.Trim(new char[] { '"', '-', ' ' });
						if (0 < nGE.Length)
						{
							nGE = line.PricePart1.Trim(new char[] { '"', ' ' });
							// Only the first price part marks the line as imported; parts two to
							// four are applied without changing the result.
							SetUPComp1(nGE);
							imported = true;
						}
					}
					if ((null != line.PricePart2) && (line.PricePart2.Length > 0))
					{
						string uO = line.PricePart2.Trim(new char[] { '"', '-', ' ' });
						if (0 < uO.Length)
						{
							uO = line.PricePart2.Trim(new char[] { '"', ' ' });
							SetUPComp2(uO);
						}
					}
					if ((null != line.PricePart3) && (line.PricePart3.Length > 0))
					{
						string kA = line.PricePart3.Trim(new char[] { '"', '-', ' ' });
						if (0 < kA.Length)
						{
							kA = line.PricePart3.Trim(new char[] { '"', ' ' });
							SetUPComp3(kA);
						}
					}
					if ((null != line.PricePart4) && (line.PricePart4.Length > 0))
					{
						string gekA = line.PricePart4.Trim(new char[] { '"', '-', ' ' });
						if (0 < gekA.Length)
						{
							gekA = line.PricePart4.Trim(new char[] { '"', ' ' });
							SetUPComp4(gekA);
						}
					}

					// Bieterkommentar oder Anrechnung
					if ((null != line.BidderComplement) && (0 < line.BidderComplement.Count) && (null != descriptionField) && (descriptionField.HasBidderComplement()))
					{
						descriptionField.ImportDA90Line(line, loadStatistics);
					}
					
					if ((null != line.BidderComment) && (0 < line.BidderComment.Count))
					{
						// The comment lines are fused into one text, which replaces any existing
						// bidder comment with a single entry.
						tgMLText bidComm = new tgMLText(StringHelper.StringListFusion(line.BidderComment, true, true));
						if (null != bidComm)
						{
							bidCommField = new tgMLText[1];
							bidCommField[0] = new tgMLText(bidComm);
							bidCommFieldSpecified = true;
						}
					}
				}
				// Text zu Teilleistung, Unterleistungsblock
				else if ((null != line.BidderComplement) && (0 < line.BidderComplement.Count) &&
					(null != subDescrField) && (0 < subDescrField.Length))
				{
					// Each sub-description with bidder complements gets the line in turn; c counts
					// how many accepted it.
					int c = 0;
					if (c < line.BidderComplement.Count)
					{
						foreach (tgSubDescr subDescr in subDescrField)
						{
							if ((null != subDescr) && (subDescr.HasBidderComplement()))
							{
								c += ((subDescr.ImportDA90Line(line, loadStatistics)) ? 1 : 0);
							}
						}
					}
				}
			}
			// Every taken line raises the total counter and one price counter, chosen by whether
			// UP ended up zero. A matched item line that took nothing still raises the total
			// counter; sub-description lines raise none.
			if (imported)
			{
				if (0.0m != UP)
				{
					loadStatistics.Statistics.IncreaseCounterQuote(CounterTypeEnum.PositionPricesNotNull);
				}
				else
				{
					loadStatistics.Statistics.IncreaseCounterQuote(CounterTypeEnum.PositionPricesNull);
				}
				loadStatistics.Statistics.IncreaseCounterQuote(CounterTypeEnum.PositionsTotal);
			}
			else if (standardLeistungBeschreibung)
			{
				loadStatistics.Statistics.IncreaseCounterQuote(CounterTypeEnum.PositionsTotal);
			}
			return imported;
		}

		/// <summary>
		/// Appends this item's number to the parent's raw and normalized prefixes and stores both,
		/// joining segments with dots. For example ozPart "01" and RNoPart "0020" give _oz
		/// "01.0020"; an empty prefix yields just "0020". Returns 1 in every path.
		/// </summary>
		public int BuildOZ(string ozPart, string normalizedOzPart)
		{
			int anzRubriken = 1;
			if (null != RNoPart)
			{
				if ("" == ozPart)
				{
					this._oz = ozPart = RNoPart;
					// The normalized form trims spaces and passes each segment through
					// StringHelper.TrimStartZerosExceptTheLastOne; the raw form keeps the text
					// unchanged.
					this._normalizedOz = normalizedOzPart = StringHelper.TrimStartZerosExceptTheLastOne(RNoPart.Trim());
				}
				else
				{
					this._oz = ozPart = ozPart + @"." + RNoPart;
					this._normalizedOz = normalizedOzPart = normalizedOzPart + @"." + StringHelper.TrimStartZerosExceptTheLastOne(RNoPart.Trim());
				}
				// An index becomes a further dot-separated segment in both forms.
				if ((null != RNoIndex) && (RNoIndex.Length > 0))
				{
					this._oz = ozPart = ozPart + @"." + RNoIndex;
					this._normalizedOz = normalizedOzPart = normalizedOzPart + @"." + StringHelper.TrimStartZerosExceptTheLastOne(RNoIndex.Trim());
				}
			}
			else
			{
				// With no number of its own the item ends in a dot, so it cannot equal a numbered
				// sibling.
				this._oz = ozPart + @".";
				this._normalizedOz = normalizedOzPart + @".";
			}
			return anzRubriken;
		}
		/// <summary>
		/// Builds the quantity-takeoff item, or returns null when there is neither a non-zero
		/// quantity nor any non-empty takeoff row. As a side effect it adds a quantity line when
		/// rows are missing, or removes all quantity lines when there is no quantity, possibly
		/// setting warning.
		/// </summary>
		public GaebXmlX31Data.tgItemQD GetX31(ref string warning)
		{
			GaebXmlX31Data.tgItemQD result = new GaebXmlX31Data.tgItemQD();
			bool nonEmpty = false;
			// The shared static counter is raised once per call, whether or not a result is
			// returned.
			GAEB90ExportLineDA11._blattnummerCounter++;
			if ((true == QtySpecified) && (0m != Qty))
			{
				if (null == result.QtyDeterm)
				{
					result.QtyDeterm = new tgQDeterm();
				}
				result.QtyDeterm.QtySpecified = true;
				result.QtyDeterm.Qty = Qty;
				nonEmpty = true;
				// The automatic quantity line is added before the copy loop below, so a line added
				// here is considered by that loop.
				if (false == HasLinesExceptComments())
				{
					// auto add qty line
					AddQtyLine(ParserGlobals.Instance.WinGAEBApplicationSettings.CopyCtlgAssign);
				}
			}
			else
			{
				if (null != result.QtyDeterm)
				{
					result.QtyDeterm.QtySpecified = false;
				}
				// Without a non-zero quantity all takeoff rows are discarded, so the loop below
				// finds nothing and the result depends only on the flag above.
				RemoveAllQtyLines(ref warning);
			}
			result.ID = ID;
			result.RNoPart = RNoPart;
			result.RNoIndex = RNoIndex;
			if (null != QDetermItem)
			{
				List<GaebXmlX31Data.tgQDetermItem> qDetermList = new List<GaebXmlX31Data.tgQDetermItem>();
				foreach (tgQDeterm qDeterm in QDetermItem)
				{
					if ((null != qDeterm) && (null != qDeterm.QDetermItem))
					{
						foreach (GaebXmlX31Data.tgQDetermItem xqDetermItem in qDeterm.QDetermItem)
						{
							if ((null != xqDetermItem) && (null != xqDetermItem.QTakeoff) && (false == xqDetermItem.IsEmpty()))
							{
								// Each row is copied as a new item from its row text and catalog
								// assignment, so the result does not share row objects with this
								// item.
								qDetermList.Add(new GaebXmlX31Data.tgQDetermItem(xqDetermItem.QTakeoff.Row, xqDetermItem.CtlgAssign));
							}
						}
					}
				}
				if (0 < qDetermList.Count)
				{
					if (null == result.QtyDeterm)
					{
						result.QtyDeterm = new tgQDeterm();
					}
					result.QtyDeterm.QDetermItem = qDetermList.ToArray();
					nonEmpty = true;
				}
			}
			if (false == nonEmpty)
			{
				result = null;
			}
			return result;
		}
		/// <summary>
		/// Returns true as soon as any non-empty takeoff row is found that is not a comment line; a
		/// comment-only set gives false, so GetX31 still adds a quantity line.
		/// </summary>
		public bool HasLinesExceptComments()
		{
			bool result = false;
			if (null != QDetermItem)
			{
				foreach (tgQDeterm qDeterm in QDetermItem)
				{
					if ((null != qDeterm) && (null != qDeterm.QDetermItem))
					{
						foreach (GaebXmlX31Data.tgQDetermItem xqDetermItem in qDeterm.QDetermItem)
						{
							if ((null != xqDetermItem) && (null != xqDetermItem.QTakeoff) &&
									(false == xqDetermItem.IsEmpty()) &&
									(true == new GaebXmlX31Data.tgQDetermItem(xqDetermItem.QTakeoff.Row).IsNoCommentLine()))
							{
								result = true;
								break;
							}
						}
						if (true == result)
						{
							break;
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Like HasLinesExceptComments but counts comment rows too; the inner loop does not stop
		/// early, the outer one stops after the first group with a hit.
		/// </summary>
		public bool HasNonEmptyLines()
		{
			bool result = false;
			if (null != QDetermItem)
			{
				foreach (tgQDeterm qDeterm in QDetermItem)
				{
					if ((null != qDeterm) && (null != qDeterm.QDetermItem))
					{
						foreach (GaebXmlX31Data.tgQDetermItem xqDetermItem in qDeterm.QDetermItem)
						{
							if ((null != xqDetermItem) && (null != xqDetermItem.QTakeoff) &&
									(false == xqDetermItem.IsEmpty()))
							{
								result = true;
							}
						}
						if (true == result)
						{
							break;
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Adds one row carrying the current Qty. When catalog items are requested but the item has
		/// none, the catalog assignment of a single quantity split is used instead.
		/// </summary>
		public void AddQtyLine(bool addCatalogItems)
		{
			tgCtlgAssign[] catalogItems = null;
			if (addCatalogItems)
			{
				catalogItems = this.CtlgAssign;
				if ((null == catalogItems) || (0 == catalogItems.Length))
				{
					// import in DA80, QtySplit contains only one entry -> use it
					if ((null != QtySplit) && (1 == QtySplit.Length))
					{
						catalogItems = QtySplit[0].CtlgAssign;
					}
				}
			}
			// With no groups, a new single-group array is created; otherwise the row goes into the
			// first group only.
			if ((null == QDetermItem) || (0 == QDetermItem.Count()))
			{
				QDetermItem = new tgQDeterm[] { tgQDeterm.BuildQtyLine(Qty, catalogItems) };
			}
			else
			{
				QDetermItem[0].AddQtyLine(Qty, catalogItems);
			}
		}
		/// <summary>
		/// Drops every takeoff group. The warning is set only when at least one non-empty row is
		/// lost; otherwise the caller's text is left as it was.
		/// </summary>
		public void RemoveAllQtyLines(ref string warning)
		{
			if ((null != QDetermItem) && (0 < QDetermItem.Length))
			{
				if (true == HasNonEmptyLines())
				{
					warning = @"Es existieren Positionen mit Abrechnungskommentar (""Messtext""), aber ohne Menge. Diese gehen beim Speichern verloren, da nur Positionen mit erfasster Menge gespeichert werden.";
				}
				QDetermItem = null;
			}
		}
	}
}
