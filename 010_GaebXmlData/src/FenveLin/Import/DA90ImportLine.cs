/*
 * Parses fixed-column text records, whose first two characters name the record type, into bid
 * position data. FromString sends each record to a type-specific handler that fills properties of
 * the current instance. The OzMask passed in holds state shared across records: type 10 stores the
 * lot number on it, and types 21 and 23 store the last formatted OZ. Later records read both
 * values back, so records must be fed in file order. The static predicates let a caller classify
 * lines, and the static header and footer helpers read single records into plain values.
 */
using System;
using System.Collections.Generic;
using FenveLin.LoadStatistics;
using FenveLin.Tools;

namespace FenveLin.Import
{
	/// <summary>
	/// One instance collects the data of one position from one or more records. Type 26 and 30
	/// handlers only add to an instance whose OZ was already set, so the same object is passed
	/// several lines in a row.
	/// </summary>
	public class DA90ImportLine
	{
		/// <summary>
		/// FromString returns Defect for null or short input and Unknown for types 00, 99 and
		/// unlisted types. Handlers return ImportedNG when their prefix or length check fails.
		/// NotOfInterest and NotImported are never produced by this class.
		/// </summary>
		public enum LineImportResult
		{
			Unknown = 0,
			Defect = 1,
			NotOfInterest = 2,
			ImportedOK = 3,
			ImportedNG = 4,
			NotImported = 5
		}

		/// <summary>
		/// Zero-based column offsets and widths within a record. Several members share values
		/// (OZ_First and BidCommId_First are both 2), and many handlers use literal offsets instead
		/// of these members.
		/// </summary>
		public enum ObjectIndices
		{
			Line_Type_First = 0,
			Line_Type_Length = 2,

			OZ_Mask_First = 62,
			OZ_Mask_Length = 9,

			OZ_First = 2,
			OZ_Length = 9,

			QTY_First = 23,
			QTY_Length = 11,
			QTY_Right_Digits = 3,

			QTYTBD_First = 37,
			QTYTBD_Length = 11,

			EP_First = 12,
			EP_Length = 10,
			EP_Right_Digits = 2,
			EP_Additional_Digit_First = 22,
			EP_Additional_Digit_Length = 1,

			EP_Part_1_First = 12,
			EP_Part_Length = 10,
			EP_Part_Right_Digits = 2,
			EP_Part_2_First = 22,
			EP_Part_3_First = 32,
			EP_Part_4_First = 42,

			VAT_First = 21,
			VAT_Length = 4,
			VAT_Right_Digits = 2,

			Text_First = 5,
			Text_Length = 55,

			BidCommId_First = 2,
			BidCommId_Length = 2,

			BidCommMark_First = 4,
			BidCommMark_Length = 1
		}

		/// <summary>
		/// UnitPrice and IsLineType23 are not assigned here and keep their defaults of null and
		/// false.
		/// </summary>
		public DA90ImportLine()
		{
			this.LineNo = null;
			this.OZ = null;
			this.Ub = null;
			this.Ausnr = null;
			this.LeadingOz = null;
			this.LotNo = null;
			this.Quantity = null;
			this.PricePart1 = null;
			this.PricePart2 = null;
			this.PricePart3 = null;
			this.PricePart4 = null;
			this.Time = null;
			this.SumPrice = null;
			this.BidderComplement = null;
			this.BidderComment = null;
			this.IsAdded = false;
			this.DiscAbs = null;
			this.DiscRel = null;
			this.Addition = null;
			this.Vat = null;
		}

		/// <summary>
		/// Set only when the record is exactly 80 characters long, from columns 74 to 79.
		/// </summary>
		public string LineNo { get; set; }

		public string OZ { get; set; }

		/// <summary>
		/// Set only for a 26B pseudo position, to the last OZ formatted before the bidder text.
		/// </summary>
		public string LeadingOz { get; set; }
		public string Ub { get; set; }
		public string Ausnr { get; set; }
		public string LotNo { get; set; }

		/// <summary>
		/// Returns OZ with trailing and leading dots and spaces removed as well as all spaces and intermediate redundant
		/// zeroes in the number strings (2.010.04 => 2.1.4).
		/// </summary>
		public string CleanedOZ
		{
			get
			{
				string retString = this.OZ;
				if ((retString != null) && (retString.Length > 0))
				{
					// Leading zeros are stripped next, but one zero is put back when that leaves
					// nothing or a leading dot: "00.5" becomes ".5" and then "0.5", and "000"
					// becomes "0".
					retString = retString.TrimStart('.', ' ');
					if (retString.StartsWith("0"))
					{
						retString = retString.TrimStart('0');
						if (retString.StartsWith(".") || string.IsNullOrEmpty(retString))
						{
							retString = "0" + retString;
						}
					}
					retString = retString.TrimEnd('.', ' ');
					// Internal spaces are removed one at a time until none remain.
					int spacePos = retString.IndexOf(' ');
					while (spacePos > -1)
					{
						retString = retString.Remove(spacePos, 1);
						spacePos = retString.IndexOf(' ');
					}

					// Each dot is visited in turn, and zeros directly after it are removed until
					// the next character is not a zero. Trace: "3.007.0" becomes "3.07.0", then
					// "3.7.0", and the final "0" is kept because it is the last character. "1.0.2"
					// is left unchanged because the zero is followed by a dot.
					int dotPos = retString.IndexOf('.');
					while (dotPos > -1 && dotPos < retString.Length - 1)
					{
						int zeroPos = retString.IndexOf('0', dotPos);
						// The check against the last index keeps a lone trailing zero segment.
						while ((zeroPos == dotPos + 1) && (zeroPos < retString.Length - 1))
						{
							int nextDotPos = retString.IndexOf('.', zeroPos);
							bool isLastChar = (zeroPos == retString.Length - 1);
							if (nextDotPos == zeroPos + 1 || isLastChar)
							{
								break;
							}
							retString = retString.Remove(zeroPos, 1);
							zeroPos = retString.IndexOf('0', dotPos);
						}
						if (dotPos < retString.Length - 1)
						{
							dotPos = retString.IndexOf('.', dotPos + 1);
						}
						else
						{
							dotPos = -1;
						}
					}
				}
				return retString;
			}
		}

		/// <summary>
		/// Prefixes that build pseudo OZ values for records without a real OZ: 26B uses the first
		/// one followed by the comment ID, and 41 uses the second one followed by Ausnr.
		/// </summary>
		public const string BIDDER_COMPLEMENT_PREFIX = "ErsatzOZ:MarkLblNo";

		public const string PERFNO_PREFIX = "ErsatzOZ:PerfNo";

		/// <summary>
		/// Returns the text after either prefix, for example "0012" from PERFNO_PREFIX + "0012".
		/// Returns null for an ordinary OZ or an empty OZ.
		/// </summary>
		public string OzSubstituteID
		{
			get
			{
				string retVal = null;
				if (!string.IsNullOrEmpty(this.OZ))
				{
					if (this.OZ.StartsWith(BIDDER_COMPLEMENT_PREFIX))
					{
						retVal = this.OZ.Substring(BIDDER_COMPLEMENT_PREFIX.Length);
					}
					else if (this.OZ.StartsWith(PERFNO_PREFIX))
					{
						retVal = this.OZ.Substring(PERFNO_PREFIX.Length);
					}
				}
				return retVal;
			}
		}

		public string Quantity { get; set; }
		public string UnitPrice { get; set; }
		public string PricePart1 { get; set; }
		public string PricePart2 { get; set; }
		public string PricePart3 { get; set; }
		public string PricePart4 { get; set; }
		public string Time { get; set; }
		public string SumPrice { get; set; }

		/// <summary>
		/// Filled by 26B records and keyed by the two-character ID taken from columns 2 and 3.
		/// </summary>
		public BidderComplement BidderComplement { get; set; }

		// Es kann mehrere Kommentarzeilen geben:
		public List <string> BidderComment { get; set; }
		public bool IsAdded { get; set; }
		public string DiscAbs { get; set; }
		public string DiscRel { get; set; }
		public string Addition { get; set; }
		public string Vat { get; set; }

		/// <summary>
		/// Set to true only by the type 23 handler, after its minimum length check passes.
		/// </summary>
		public bool IsLineType23 { get; set; }

		/// <summary>
		/// The statistics argument is not read here. Lines shorter than 8 characters are rejected
		/// before the type is read.
		/// </summary>
		public DA90ImportLine.LineImportResult FromString(string lineToAnalyze, LoadStatistics.LoadStatistics statistics,
			OzMask ozMask)
		{
			DA90ImportLine.LineImportResult retVal = DA90ImportLine.LineImportResult.Unknown;
			if (lineToAnalyze == null || lineToAnalyze.Length < 8)
			{
				retVal = DA90ImportLine.LineImportResult.Defect;
			}
			else
			{
				string lineType = lineToAnalyze.Substring(0, 2);
				// Only full 80-character records carry a line number in their last six columns.
				if (lineToAnalyze.Length == 80)
				{
					this.LineNo = lineToAnalyze.Substring(74, 6);
				}
				switch (lineType)
				{
					// Header and footer records are handled by the static Analyze methods, so here
					// they leave the result at Unknown.
					case "00":
					case "99":
						break;
					case "10":
						retVal = this.LineType10FromString(lineToAnalyze, ozMask);
						break;
					case "20":
						retVal = this.LineType20FromString(lineToAnalyze, ozMask);
						break;
					case "21":
						retVal = this.LineType21FromString(lineToAnalyze, ozMask);
						break;
					case "23":
						retVal = this.LineType23FromString(lineToAnalyze, ozMask);
						break;
					case "24":
						retVal = this.LineType24FromString(lineToAnalyze, ozMask);
						break;
					case "26":
						retVal = this.LineType26FromString(lineToAnalyze, ozMask);
						break;
					case "30":
						retVal = this.LineType30FromString(lineToAnalyze);
						break;
					case "32":
						retVal = this.LineType32FromString(lineToAnalyze, ozMask);
						break;
					case "33":
						retVal = this.LineType33FromString(lineToAnalyze, ozMask);
						break;
					case "41":
						retVal = this.LineType41FromString(lineToAnalyze, ozMask);
						break;
				}
			}
			return retVal;
		}

		/// <summary>
		/// This and the following single-type predicates test only the first two characters. A null
		/// line makes StartsWith throw.
		/// </summary>
		public static bool LineIsType01(string line)
		{
			bool isType01 = false;
			if (line.StartsWith("01"))
			{
				isType01 = true;
			}
			return isType01;
		}
		public static bool LineIsType04(string line)
		{
			bool isType04 = false;
			if (line.StartsWith("04"))
			{
				isType04 = true;
			}
			return isType04;
		}
		public static bool LineIsType08(string line)
		{
			bool isType08 = false;
			if (line.StartsWith("08"))
			{
				isType08 = true;
			}
			return isType08;
		}

		/// <summary>
		/// Accepts the same types that FromString dispatches, except 00 and 99. Type 26 counts only
		/// when column 4 is B or M, and the length guard prevents an index error on short lines.
		/// </summary>
		public static bool LineIsOfInterest(string line)
		{
			bool lineIsValid = false;
			bool isBMark = line.Length > 4 && (line[4] == 'B' || line[4] == 'M');
			if (line.StartsWith("10") ||
			    line.StartsWith("20") ||
			    line.StartsWith("21") ||
			    line.StartsWith("23") ||
			    line.StartsWith("24") ||
			    ((line.StartsWith("26")) && (isBMark)) ||
			    line.StartsWith("30") ||
			    line.StartsWith("32") || 
			    line.StartsWith("33") ||
			    line.StartsWith("41")
				)
			{
				lineIsValid = true;
			}
            return lineIsValid;
		}

		public static bool LineIsType23(string line)
		{
			bool lineIsValid = false;
			if (line.StartsWith("23"))
			{
				lineIsValid = true;
			}
			return lineIsValid;
		}

		public static bool LineIsFooter(string line)
		{
			bool isFooter = false;
			if (line.StartsWith("99"))
			{
				isFooter = true;
			}
			return isFooter;
		}

		/// <summary>
		/// Types 10, 26 and 30 are absent from this list. Type 26 and 30 handlers add to an
		/// instance whose OZ is already set.
		/// </summary>
		public static bool NeedsNewObject(string line)
		{
			bool addNewObj = false;
			if (line.StartsWith("20") ||
			    line.StartsWith("21") ||
			    line.StartsWith("23") ||
				line.StartsWith("24") ||
				line.StartsWith("32") ||
				line.StartsWith("33") ||
				line.StartsWith("41"))
				{
					addNewObj = true;
				}

			return addNewObj;
		}

		/// <summary>
		/// A type 10 record, which carries a lot number, is the only type that returns true here.
		/// </summary>
		public static bool BreaksOldObject(string line)
		{
			bool breakObj = false;
			if (line.StartsWith("10"))
			{
				breakObj = true;
			}
			return breakObj;
		}

		/// <summary>
		/// Columns 2 and 3 hold the lot number. It is stored on ozMask so that every later handler
		/// can copy it into LotNo until the next type 10 record.
		/// </summary>
		public DA90ImportLine.LineImportResult LineType10FromString(string lineToParse, OzMask ozMask)
		{
			DA90ImportLine.LineImportResult retVal = DA90ImportLine.LineImportResult.ImportedNG;
			if ((lineToParse.StartsWith("10")) && (lineToParse.Length >= 4))
			{
				string lotno = lineToParse.Substring(
					(int)DA90ImportLine.ObjectIndices.Line_Type_Length,
					2);
				ozMask.LotNo = lotno.Trim();
				this.LotNo = ozMask.LotNo;
				retVal = DA90ImportLine.LineImportResult.ImportedOK;
			}
			return retVal;
		}

		/// <summary>
		/// Only checks the prefix and minimum length. No field is read from this record.
		/// </summary>
		public DA90ImportLine.LineImportResult LineType20FromString(string lineToParse, OzMask ozMask)
		{
			DA90ImportLine.LineImportResult retVal = DA90ImportLine.LineImportResult.ImportedNG;
			if ((lineToParse.StartsWith("20")) && (lineToParse.Length >= 22))
			{
				retVal = DA90ImportLine.LineImportResult.ImportedOK;
			}
			return retVal;
		}

		/// <summary>
		/// OZ is read from columns 2 to 10 and formatted by the mask. It is saved as
		/// LastPrettyPrinted so that following 24 and 26B records can reuse it. Quantity is read
		/// from columns 23 to 33 with three implied decimals. The 34-character minimum is exactly
		/// 23 + 11.
		/// </summary>
		public DA90ImportLine.LineImportResult LineType21FromString(string lineToParse, OzMask ozMask)
		{
			DA90ImportLine.LineImportResult retVal = DA90ImportLine.LineImportResult.ImportedNG;
			if ((lineToParse.StartsWith("21")) && (lineToParse.Length >= 34))
			{
				string oz = lineToParse.Substring(
					2,
					9);
				this.OZ = ozMask.PrettyPrint(oz, null);
				ozMask.LastPrettyPrinted = this.OZ;
				this.LotNo = ozMask.LotNo;
				FixedPointMask qtyMask = new FixedPointMask(3);
				string qty = lineToParse.Substring(
					23,
					(int)DA90ImportLine.ObjectIndices.QTY_Length);
				this.Quantity = qtyMask.PrettyPrint(qty);
				retVal = DA90ImportLine.LineImportResult.ImportedOK;
			}
			return retVal;
		}

		/// <summary>
		/// Takes its OZ from the last 21 or 23 record through ozMask, and that OZ is null if none
		/// came before. Ub is read from columns 2 and 3. Quantity is read from columns 5 to 15. A
		/// failure while formatting the quantity is logged, and the record still counts as
		/// ImportedOK.
		/// </summary>
		public DA90ImportLine.LineImportResult LineType24FromString(string lineToParse, OzMask ozMask)
		{
			DA90ImportLine.LineImportResult retVal = DA90ImportLine.LineImportResult.ImportedNG;
			if ((lineToParse.StartsWith("24")) && (lineToParse.Length >= 22))
			{
				this.Ub = lineToParse.Substring(
					2,
					2);
				this.OZ = ozMask.LastPrettyPrinted;
				this.LotNo = ozMask.LotNo;
				try
				{
					FixedPointMask qtyMask = new FixedPointMask(3);
					string qty = lineToParse.Substring(
						5,
						(int)DA90ImportLine.ObjectIndices.QTY_Length);
					this.Quantity = qtyMask.PrettyPrint(qty);
				}
				catch (Exception excep)
				{
					ParserGlobals.Instance.FileLog.LogException(Tools.LogLevel.Error,$"DA90ImportLine::LineType24FromString()", excep);
				}
				retVal = DA90ImportLine.LineImportResult.ImportedOK;
			}
			return retVal;
		}

		/// <summary>
		/// Reads OZ from columns 2 to 10, the same way as type 21, and updates LastPrettyPrinted.
		/// Unit price is read from columns 12 to 21 with two decimals. Optional trailing fields are
		/// read only when the line is long enough for them: the sum price from 36 characters, the
		/// quantity from 48, and the time value from 61.
		/// </summary>
		public DA90ImportLine.LineImportResult LineType23FromString(string lineToParse, OzMask ozMask)
		{
			DA90ImportLine.LineImportResult retVal = DA90ImportLine.LineImportResult.ImportedNG;
			if ((lineToParse.StartsWith("23")) && (lineToParse.Length >= 23))
			{
				string oz = lineToParse.Substring(
					2,
					9);
				this.OZ = ozMask.PrettyPrint(oz, null);
				ozMask.LastPrettyPrinted = this.OZ;
				this.LotNo = ozMask.LotNo;
				FixedPointMask mask = new FixedPointMask((int)DA90ImportLine.ObjectIndices.EP_Part_Right_Digits);
				string price = lineToParse.Substring(
					12,
					(int)DA90ImportLine.ObjectIndices.EP_Length);
				this.UnitPrice = mask.PrettyPrint(price);
				string additionalDigit = lineToParse.Substring(22, 1);
				// Only the digits 1 to 9 in column 22 are appended to the formatted price. A zero
				// or a blank there adds nothing.
				if ((additionalDigit[0] > '0') && (additionalDigit[0] <= '9'))
				{
					this.UnitPrice += additionalDigit;
				}
				// Wenn in 11 ein Minus steht, handelt es sich um einen Rabatt:
				string isDiscount = lineToParse.Substring(11, 1); // Pos 12
				// A minus in column 11 marks a discount and is prefixed to the formatted unit
				// price.
				if (isDiscount == "-")
				{
					this.UnitPrice = isDiscount + this.UnitPrice;
				}
				// Sum price is read from columns 24 to 35, and column 23 carries its sign.
				if (lineToParse.Length >= 36)
				{
					price = lineToParse.Substring(24, 12);
					this.SumPrice = mask.PrettyPrint(price);
					// Wenn in 23 ein Minus steht, handelt es sich um einen Rabatt:
					isDiscount = lineToParse.Substring(23, 1); // Pos 24
					if (isDiscount == "-")
					{
						this.SumPrice = isDiscount + this.SumPrice;
					}
				}

				retVal = DA90ImportLine.LineImportResult.ImportedOK;
				this.IsLineType23 = true;
				if (lineToParse.Length >= 48)
				{
					FixedPointMask qtyMask = new FixedPointMask(3);
					string qty = lineToParse.Substring(
						37,
						(int)DA90ImportLine.ObjectIndices.QTY_Length);
					// A blank quantity field leaves any Quantity already set untouched.
					if (qty.Trim().Length > 0)
					{
						this.Quantity = qtyMask.PrettyPrint(qty);
					}
				}
				//	ggf. Zeitgewicht:
				if (lineToParse.Length >= 61)
				{
					// The value in columns 56 to 60 goes into Addition. It uses the two-decimal
					// price mask, and column 55 carries its sign.
					string time = lineToParse.Substring(
						56,
						5);
					if (time.Trim().Length > 0)
					{
						this.Addition = mask.PrettyPrint(time);
						string isNegative = lineToParse.Substring(55, 1); // Pos 56
						if (isNegative == "-")
						{
							this.Addition = isNegative + this.Addition;
						}
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Requires 60 characters because the text field spans columns 5 to 59. Column 4 chooses
		/// between a B record (bidder complement text keyed by ID) and an M record (free comment
		/// line).
		/// </summary>
		public DA90ImportLine.LineImportResult LineType26FromString(string lineToParse, OzMask ozMask)
		{
			DA90ImportLine.LineImportResult retVal = DA90ImportLine.LineImportResult.ImportedNG;
			if ((lineToParse.StartsWith("26")) && (lineToParse.Length >= 60))
			{
				// Direkte Bieterbemerkung: 26B
				//   Es kann 9x26B geben
				if (lineToParse[(int)DA90ImportLine.ObjectIndices.BidCommMark_First] == 'B')
				{
					// Direkte Bieterbemerkung (Line 26B)
					string n = lineToParse.Substring(
						(int)DA90ImportLine.ObjectIndices.BidCommId_First,
						(int)DA90ImportLine.ObjectIndices.BidCommId_Length);
					// Without a preceding position, a pseudo OZ is built from the prefix and the
					// ID, and the previous real OZ is kept as LeadingOz.
					if (string.IsNullOrEmpty(this.OZ))
					{
						// Pseudo-Position für die direkte Bieterbemerkung
						this.OZ = BIDDER_COMPLEMENT_PREFIX + n;
						this.LeadingOz = ozMask.LastPrettyPrinted;
					}
					if ((this.OZ != null) && (this.OZ.Length > 0))
					{
						// t muss dann die Zusatzbemerkung sein:
						string t = lineToParse.Substring(
							(int)DA90ImportLine.ObjectIndices.Text_First,
							(int)DA90ImportLine.ObjectIndices.Text_Length);
						bool isExistent = false;
						bool isTrueDummy = false;
						bool isGapDummy = false;

						SingleBidderComplement sbc = null;

						// Wenn bereits ein BidderComplement gefunden wurde, nur die einer vorhandenen
						//	 ID zugeordneten Texte übernehmen.
						if (BidderComplement != null)
						{
							sbc = BidderComplement.FindById(n);
							if (sbc != null)
							{
								// Wenn sbc gefunden, kann es nur übernommen werden:
								isExistent = true;
								isTrueDummy = sbc.Dummy;
							}
						}

						// The 55-character text is split on apostrophes. With one piece, the whole
						// text continues an existing ID, while a new ID gets a placeholder " "
						// marked as a gap dummy. With two pieces, an existing non-dummy entry
						// takes the part before the apostrophe, and any other entry takes the part
						// after it. With three pieces, the middle part is used: "'Marke X'   "
						// gives "Marke X". With more than three pieces, p stays empty and the
						// result is ImportedNG.
						string[] bcArr = t.Split('\'');
						string p = "";
						switch (bcArr.Length)
						{
							case 1:
								if (isExistent)
								{
									p = bcArr[0];
								}
								else
								{
									isGapDummy = true;
									p = " ";
								}
								break;
							case 2:
								if (isExistent && (!isTrueDummy))
								{
									p = bcArr[0];
								}
								else
								{
									p = bcArr[1];
								}
								break;
							case 3:
								p = bcArr[1];
								break;
						}

						if (p.Length > 0)
						{
							// The first entry of the first record creates the collection. Later
							// new IDs are added as separate entries.
							if (BidderComplement == null)
							{
								BidderComplement = new BidderComplement();
								SingleBidderComplement sbc2 = new SingleBidderComplement();
								sbc2.ID = n;
								sbc2.Text = p;
								if (isGapDummy)
								{
									sbc2.Dummy = true;
								}
								BidderComplement.Add(sbc2);
							}
							else
							{
								if (!isExistent)
								{
									SingleBidderComplement sbc2 = new SingleBidderComplement();
									sbc2.ID = n;
									sbc2.Text = p;
									if (isGapDummy)
									{
										sbc2.Dummy = true;
									}
									BidderComplement.Add(sbc2);
								}
								else
								{
									//	Nichtexistenten Text nicht ans leere p hängen:
									if (!isGapDummy)
									{
										// A dummy entry has its placeholder replaced by the real
										// text and stops being a dummy. A real entry gets the new
										// text appended after MultilineSeparator.
										if (isTrueDummy)
										{
											sbc.Text = p;
											sbc.Dummy = false;
										}
										else
										{
											sbc.Text += SingleBidderComplement.MultilineSeparator + p;
										}
									} // wenn !isGapDummy
								} // wenn sbc existent
							}
							retVal = DA90ImportLine.LineImportResult.ImportedOK;
						}
					}
				}
				else if (lineToParse[(int)DA90ImportLine.ObjectIndices.BidCommMark_First] == 'M')
				{
					// Direkte Bieterbemerkung (Line 26M) ohne Doppelhochkomma
					if ((this.OZ != null) && (this.OZ.Length > 0))
					{
						// t muss dann die Bemerkung sein:
						string t = lineToParse.Substring(
							(int)DA90ImportLine.ObjectIndices.Text_First,
							(int)DA90ImportLine.ObjectIndices.Text_Length);
						// mglw. vorhandene nachfolgende Leerzeichen entfernen
						if (!string.IsNullOrEmpty(t))
						{
							t = t.TrimEnd();
						}
						if (!string.IsNullOrEmpty(t))
						{
							if (BidderComment == null)
							{
								BidderComment = new List<string>();
							}
							retVal = DA90ImportLine.LineImportResult.ImportedOK;
							BidderComment.Add(t);
						}
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Splits a unit price into four parts, each 10 columns wide with two decimals, starting at
		/// columns 12, 22, 32 and 42. The 52-character minimum is 42 + 10. A non-empty OZ set by an
		/// earlier record of this instance is required.
		/// </summary>
		public DA90ImportLine.LineImportResult LineType30FromString(string lineToParse)
		{
			DA90ImportLine.LineImportResult retVal = DA90ImportLine.LineImportResult.ImportedNG;
			if ((lineToParse.StartsWith("30")) &&
				(lineToParse.Length >= 52) &&
				(this.OZ != null) &&
				(this.OZ.Length > 0))
			{
				FixedPointMask mask = new FixedPointMask((int)DA90ImportLine.ObjectIndices.EP_Part_Right_Digits);
				string price = lineToParse.Substring(
					(int)DA90ImportLine.ObjectIndices.EP_Part_1_First,
					(int)DA90ImportLine.ObjectIndices.EP_Part_Length);
				this.PricePart1 = mask.PrettyPrint(price);
				price = lineToParse.Substring(
					(int)DA90ImportLine.ObjectIndices.EP_Part_2_First,
					(int)DA90ImportLine.ObjectIndices.EP_Part_Length);
				this.PricePart2 = mask.PrettyPrint(price);
				price = lineToParse.Substring(
					(int)DA90ImportLine.ObjectIndices.EP_Part_3_First,
					(int)DA90ImportLine.ObjectIndices.EP_Part_Length);
				this.PricePart3 = mask.PrettyPrint(price);
				price = lineToParse.Substring(
					(int)DA90ImportLine.ObjectIndices.EP_Part_4_First,
					(int)DA90ImportLine.ObjectIndices.EP_Part_Length);
				this.PricePart4 = mask.PrettyPrint(price);
				retVal = DA90ImportLine.LineImportResult.ImportedOK;
			}
			return retVal;
		}

		/// <summary>
		/// The length check above 44 covers the absolute discount field ending at column 43. This
		/// handler, unlike 21 and 23, does not update LastPrettyPrinted. The relative discount in
		/// columns 24 to 30 is kept as raw trimmed text.
		/// </summary>
		public DA90ImportLine.LineImportResult LineType32FromString(string lineToParse, OzMask ozMask)
		{
			DA90ImportLine.LineImportResult retVal = DA90ImportLine.LineImportResult.ImportedNG;
			if (lineToParse.Length > 44 && lineToParse.StartsWith("32"))
			{
				retVal = DA90ImportLine.LineImportResult.ImportedOK;
				string oz = lineToParse.Substring(
					2,
					9);
				this.OZ = ozMask.PrettyPrint(oz, null);
				this.LotNo = ozMask.LotNo;
				string rabattRelativ = lineToParse.Substring(24, 7).Trim();
				if (!string.IsNullOrWhiteSpace(rabattRelativ))
				{
					this.DiscRel = rabattRelativ;
				}
				string roh, vorz, rabatt;
				roh = lineToParse.Substring(32, 12);
				vorz = lineToParse.Substring(31, 1);
				// The absolute discount is set only when the field in columns 32 to 43 contains a
				// digit other than zero. The sign is inverted: a "-" in column 31 stores the value
				// unsigned, and otherwise a "-" is prefixed. Trace: a blank sign with
				// "000000012500" gives "-000000012500", because zeros are not trimmed from rabatt.
				rabatt = roh.Trim('-', ' ');
				string rabatt0 = roh.Trim('-', '0', ' ');
				string vorzString = vorz.Trim();
				if (!string.IsNullOrEmpty(rabatt0))
				{
					if (vorzString != null && vorzString == @"-")
					{
						this.DiscAbs = rabatt;
					}
					else
					{
						this.DiscAbs = "-" + rabatt;
					}
				}
			}
			return retVal;
		}
		/// <summary>
		/// OZ is cleared, so this record's discounts are not tied to a position. The relative
		/// discount comes from columns 16 to 22. The absolute discount comes from columns 40 to 51,
		/// with its sign in column 39 inverted in the same way as for type 32.
		/// </summary>
		public DA90ImportLine.LineImportResult LineType33FromString(string lineToParse, OzMask ozMask)
		{
			DA90ImportLine.LineImportResult retVal = DA90ImportLine.LineImportResult.ImportedNG;
			if (lineToParse.Length > 51 && lineToParse.StartsWith("33"))
			{
				retVal = DA90ImportLine.LineImportResult.ImportedOK;
				string ub = lineToParse.Substring(
					2,
					2);
				this.OZ = null;
				this.LotNo = ozMask.LotNo;
				string rabattRelativ = lineToParse.Substring(16, 7).Trim();
				if ((rabattRelativ != null) && (rabattRelativ.Length > 0))
				{
					this.DiscRel = rabattRelativ;
				}
				string roh, vorz, rabatt;
				roh = lineToParse.Substring(40, 12);
				vorz = lineToParse.Substring(39, 1);
				rabatt = roh.Trim('-', ' ');
				string rabatt0 = roh.Trim('-', '0', ' ');
				if (!string.IsNullOrEmpty(rabatt0))
				{
					string vorzString = vorz.Trim();
					if (vorzString != null && vorzString == @"-")
					{
						this.DiscAbs = rabatt;
					}
					else
					{
						this.DiscAbs = "-" + rabatt;
					}
				}
			}
			return retVal;
		}
		/// <summary>
		/// Ausnr comes from columns 2 to 5 and becomes a pseudo OZ, for example PERFNO_PREFIX +
		/// "0012".
		/// </summary>
		public DA90ImportLine.LineImportResult LineType41FromString(string lineToParse, OzMask ozMask)
		{
			DA90ImportLine.LineImportResult retVal = DA90ImportLine.LineImportResult.ImportedNG;
			if ((lineToParse.StartsWith("41")) && (lineToParse.Length >= 6))
			{
				this.Ausnr = lineToParse.Substring(
					2,
					4);
				this.OZ = PERFNO_PREFIX + this.Ausnr;
				this.LotNo = ozMask.LotNo;
				retVal = DA90ImportLine.LineImportResult.ImportedOK;
			}
			return retVal;
		}

		#region Header-Analyse

		/// <summary>
		/// Reads the OZ mask definition from columns 62 to 70. The line must be at least 71
		/// characters long, or Substring throws.
		/// </summary>
		public static OzMask AnalyzeHeaderLine(string headerLine)
		{
			string gaebMask = headerLine.Substring(
				(int)ObjectIndices.OZ_Mask_First,
				(int)ObjectIndices.OZ_Mask_Length);
			OzMask rv = new OzMask();
			rv.FromGaeb90RawString(gaebMask);
			return rv;
		}

		/// <summary>
		/// Returns Line04 Bietername
		/// </summary>
		/// <param name="line04"></param>
		/// <returns></returns>
		public static string AnalyzeLine04(string line04, LoadStatistics.LoadStatistics loadStatistics)
		{
			// The name field spans columns 2 to 61, so the line needs at least 62 characters. A
			// blank field returns an empty string.
			string retVal = line04.Substring(2, 60);
			if (!string.IsNullOrEmpty(retVal))
			{
				retVal = retVal.Trim();
			}
			// Bei Fehlen des Biternamens Warnung 2161 im D83/D90-Import ausgeben
			if (string.IsNullOrEmpty(retVal))
			{
				try
				{
					// When the record is long enough, the text warning is recorded twice: here and
					// again after the structured message is built. If the line number in columns
					// 74 to 79 cannot be read, the exception is logged and only this first warning
					// remains.
					loadStatistics.AddWarning("Bietername nicht angegeben");
					string message = "Bietername nicht angegeben.";
					string lineno = line04.Substring(74, 6);
					tMessage warning = new tMessage(
						"W2161",
						"GAEB_DA_XML.Convert",
						"GaebXmlData.tgCTR",
						"Merge(tgCTR x84)",
						"Warning",
						"Bietername nicht ausgefüllt",
						message,
						new tMessageSource
						{
							LineNo = lineno
						});
					loadStatistics.AddWarning(message);
					loadStatistics.MessagesQuote.AddWarning(warning);
				}
				catch (Exception excep)
				{
					ParserGlobals.Instance.FileLog.LogException(Tools.LogLevel.Error, $"DA90ImportLine::AnalyzeLine04", excep);
				}
 
			}
			return retVal;
		}

		/// <summary>
		/// Returns Line01 Vergabenummer
		/// </summary>
		/// <param name="line01"></param>
		/// <returns></returns>
		public static string AnalyzeLine01(string line01)
		{
			//	In Vergabehandbuch 30 Zeichen zugelasssen, in ATV 16, in Beispiel-Leistungsverzeichnissen aus Vergabe-Handbuch 24 rechtsbündig belegt
			string retVal = line01.Substring(42, 8);
			if ((retVal != null) && (retVal.Length > 1))
			{
				//	Trim wegen gedruckter Beispiele, in denen das rechtsbündig geschah.
				retVal = retVal.Trim();
			}
			return retVal;
		}

		/// <summary>
		/// Returns the trimmed columns 2 to 7, and the line needs at least 8 characters.
		/// </summary>
		public static string AnalyzeLine08short(string line08)
		{
			string retVal = line08.Substring(2, 6);
			if ((retVal != null) && (retVal.Length > 1))
			{
				retVal = retVal.Trim();
			}
			return retVal;
		}

		/// <summary>
		/// Returns the trimmed columns 8 to 57, and the line needs at least 58 characters.
		/// </summary>
		public static string AnalyzeLine08long(string line08)
		{
			string retVal = line08.Substring(8, 50);
			if ((retVal != null) && (retVal.Length > 1))
			{
				retVal = retVal.Trim();
			}
			return retVal;
		}
		#endregion

		#region Footer-Analyse

		/// <summary>
		/// A line that is not type 99 or is shorter than 69 characters yields a Footer whose fields
		/// are all null. Blank columns also leave their field null.
		/// </summary>
		public static DA90ImportLine.Footer AnalyzeFooterLine(string footerLine)
		{
			DA90ImportLine.Footer rv=new DA90ImportLine.Footer();
			if ((footerLine.StartsWith("99")) &&
				(footerLine.Length >= 69))
			{
				// VAT in columns 21 to 24 and the cash discount percent in columns 63 to 66 are
				// formatted with two decimals. The cash discount days in columns 67 and 68 are
				// kept as raw text.
				FixedPointMask percMask = new FixedPointMask(2);
				string mwst;
				mwst = footerLine.Substring(21, 4);
				rv._vat=percMask.PrettyPrint(mwst);
				string nachlassProzent;
				nachlassProzent = footerLine.Substring(63, 4);
				if (!string.IsNullOrEmpty(nachlassProzent.Trim()))
				{
					rv._cashDiscPercent=percMask.PrettyPrint(nachlassProzent);
				}
				string nachlassTage;
				nachlassTage = footerLine.Substring(67, 2).Trim();
				if (!string.IsNullOrEmpty(nachlassTage))
				{
					rv._cashDiscDays=nachlassTage;
				}
				string rabattRelativ;
				rabattRelativ = footerLine.Substring(14, 7).Trim();
				if (!string.IsNullOrEmpty(rabattRelativ))
				{
					rv._discRel=rabattRelativ;
				}
				string discAbs;
				discAbs = footerLine.Substring(38, 12);
				string vz;
				vz = footerLine.Substring(37, 1);
				// The absolute discount in columns 38 to 49 uses the same inverted sign from
				// column 37 as types 32 and 33. An all-zero field is not skipped here, so
				// "000000000000" with a blank sign gives "-000000000000".
				string absoluterRabatt = discAbs.Trim();
				string vzString = vz.Trim();
				if (!string.IsNullOrEmpty(absoluterRabatt))
				{
					if (vzString != null && vzString == @"-")
					{
						rv._discAbs=absoluterRabatt;
					}
					else
					{
						rv._discAbs="-" + absoluterRabatt;
					}
				}

				string pethrough;
				pethrough = footerLine.Substring(51, 12);
				vz = footerLine.Substring(50, 1);
				string pauschalsumme = pethrough.Trim();
				vzString = vz.Trim();
				// The lump sum in columns 51 to 62 keeps the sign from column 50 as written: "-"
				// is prefixed only when that column holds one.
				if (!string.IsNullOrEmpty(pauschalsumme))
				{
					if (vzString != null && vzString == @"-")
					{
						rv._lumpSum="-" + pauschalsumme;
					}
					else
					{
						rv._lumpSum=pauschalsumme;
					}
				}
				// The net total in columns 2 to 13 and the gross total in columns 25 to 36 are
				// kept as trimmed raw text, without the fixed-point mask.
				string totalNet = footerLine.Substring(2, 12).Trim();
				if (!string.IsNullOrEmpty(totalNet))
				{
					rv._totalNet=totalNet;
				}
				string totalGross = footerLine.Substring(25, 12).Trim();
				if (!string.IsNullOrEmpty(totalGross))
				{
					rv._totalGross=totalGross;
				}
			}
			return rv;
		}

		/// <summary>
		/// Footer data in one struct
		/// </summary>
		public struct Footer
		{
			public string _vat;
			public string _cashDiscDays;
			public string _cashDiscPercent;
			public string _discAbs;
			public string _discRel;
			public string _lumpSum;
			public string _totalNet;
			public string _totalGross;
		}

		#endregion

	}
}
