/*
 * Holds a numbering mask in three forms: a nine-character raw mask, a compact form with no dots,
 * and a dotted form with one part per level. The mask is built either from a raw string
 * (FromGaeb90RawString) or from an array of tgBoQBkdn entries. PrettyPrint and UglyPrint then use
 * the dotted form to convert numbers between the dotted style and a fixed nine-character,
 * space-padded style, and they add warnings to a LoadStatistics when a number does not fit.
 * SameStructure compares the level layout of two masks.
 */
using System;
using GaebXmlData;
using FenveLin.LoadStatistics;
using FenveLin.Tools;

namespace FenveLin.Import
{
	public class OzMask
	{
		/// <summary>
		/// Result of CheckGaebXMLBoQBkdn. It is judged mainly by the length of the compact mask.
		/// </summary>
		public enum CompatibilityError
		{
			None, 
			TooShort, 
			TooLong, 
			TooLongIndexOnly, 
			NotReadable
		}

		private string _asGaeb90OzMask;

		private string _asString;

		private string _asStringWithDots;

		/// <summary>
		/// Number of separators between levels, so Levels is this plus one. It is -1 on a new mask,
		/// which gives 0 levels until a level is added.
		/// </summary>
		private int _dotCount;

		/// <summary>
		/// Read only by the PrettyPrint and UglyPrint fallbacks, which produce "1" or "01" only
		/// while this value is empty.
		/// </summary>
		private string _lastPrettyPrinted;

		private string _lotNo;

		private bool _haveLots;

		public string AsStringWithDots => _asStringWithDots;

		public string AsStringWithDotsAndLot
		{
			get
			{
				if (_haveLots)
				{
					return "LL." + _asStringWithDots;
				}
				return _asStringWithDots;
			}
		}

		public string AsGaeb90OzMask => _asGaeb90OzMask;

		/// <summary>
		/// Returns null for an empty mask. A plain Split keeps empty entries, so a dotted form that
		/// ends in a dot yields a trailing empty part.
		/// </summary>
		public string[] AsStringArray()
		{
			string[] result = null;
			if (!string.IsNullOrEmpty(_asStringWithDots))
			{
				result = _asStringWithDots.Split('.');
			}
			return result;
		}

		public int Levels => _dotCount + 1;

		public bool HasIndex
		{
			get
			{
				bool result = false;
				if (_asStringWithDots != null && _asStringWithDots.EndsWith("I", StringComparison.CurrentCultureIgnoreCase))
				{
					result = true;
				}
				return result;
			}
		}

		public bool HaveLots
		{
			get
			{
				return _haveLots;
			}
			set
			{
				_haveLots = value;
			}
		}

		public OzMask()
		{
			_asString = "";
			_asStringWithDots = "";
			_dotCount = -1;
			_lastPrettyPrinted = null;
			_lotNo = null;
			_haveLots = false;
		}

		public OzMask(OzMask src)
		{
			_asGaeb90OzMask = src._asGaeb90OzMask;
			_asString = src._asString;
			_asStringWithDots = src._asStringWithDots;
			_dotCount = src._dotCount;
			_lastPrettyPrinted = src._lastPrettyPrinted;
			_lotNo = src._lotNo;
			_haveLots = src._haveLots;
		}

		public void FromGaeb90RawString(string src)
		{
			_asGaeb90OzMask = src;
			_asString = "";
			string text = src;
			foreach (char c in text)
			{
				if (_dotCount == -1 && (c == '1' || c == '2' || c == '3' || c == '4' || c == 'I' || c == 'P'))
				{
					_dotCount++;
				}
				switch (c)
				{
				case ' ':
				case '0':
					continue;
				case '1':
				case '2':
				case '3':
				case '4':
				case 'I':
				case 'P':
					break;
				default:
					continue;
				}
				switch (c)
				{
				case '1':
					_asString += c;
					_asStringWithDots += c;
					break;
				case '2':
					if (_asStringWithDots.EndsWith("1"))
					{
						_asStringWithDots += ".";
						_dotCount++;
					}
					_asString += c;
					_asStringWithDots += c;
					break;
				case '3':
					if (_asStringWithDots.EndsWith("2") || _asStringWithDots.EndsWith("1"))
					{
						_asStringWithDots += ".";
						_dotCount++;
					}
					_asString += c;
					_asStringWithDots += c;
					break;
				case '4':
					if (_asStringWithDots.EndsWith("3") || _asStringWithDots.EndsWith("2") || _asStringWithDots.EndsWith("1"))
					{
						_asStringWithDots += ".";
						_dotCount++;
					}
					_asString += c;
					_asStringWithDots += c;
					break;
				case 'P':
					if (_asStringWithDots.EndsWith("4") || _asStringWithDots.EndsWith("3") || _asStringWithDots.EndsWith("2") || _asStringWithDots.EndsWith("1"))
					{
						_asStringWithDots += ".";
						_dotCount++;
					}
					_asString += c;
					_asStringWithDots += c;
					break;
				case 'I':
					// The test reads the compact form because the dotted form may not yet end in P
					// at this point.
					if (_asString.EndsWith("P"))
					{
						_asStringWithDots += ".";
						_dotCount++;
					}
					_asString += c;
					_asStringWithDots += c;
					break;
				}
			}
		}

		/// <summary>
		/// Each BoQLevel appends its level digit (1, 2, ...) repeated Length times and then a dot.
		/// Item appends Length 'P' characters, Index appends a dot followed by 'I' characters, and
		/// Lot only sets _haveLots. For example, levels of length 2 and 2 plus an item of length 4
		/// give "11.22.PPPP", with Levels 3 and a raw mask of "1122PPPP0". A Length that cannot be
		/// parsed is logged and treated as 1.
		/// </summary>
		public static OzMask FromGaebXMLBoQBkdn(tgBoQBkdn[] src)
		{
			OzMask ozMask = new OzMask();
			ozMask._dotCount = 0;
			int num = 1;
			foreach (tgBoQBkdn tgBoQBkdn in src)
			{
				int result = 1;
				try
				{
					result = int.Parse(tgBoQBkdn.Length);
				}
				catch (Exception ex)
				{
					ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "OzMask::FromGaebXMLBoQBkdn()", ex);
				}
				switch (tgBoQBkdn.Type)
				{
				case tgBoQBkdnType.Lot:
					ozMask._haveLots = true;
					break;
				case tgBoQBkdnType.BoQLevel:
					for (int j = 0; j < result; j++)
					{
						ozMask._asString += num;
						ozMask._asStringWithDots += num;
					}
					ozMask._asStringWithDots += ".";
					ozMask._dotCount++;
					num++;
					break;
				case tgBoQBkdnType.Item:
					for (int k = 0; k < result; k++)
					{
						ozMask._asString += "P";
						ozMask._asStringWithDots += "P";
					}
					break;
				case tgBoQBkdnType.Index:
					ozMask._asStringWithDots += ".";
					ozMask._dotCount++;
					for (int i = 0; i < result; i++)
					{
						ozMask._asString += "I";
						ozMask._asStringWithDots += "I";
					}
					break;
				}
			}
			// The raw mask is always exactly nine characters: it is padded with '0' or cut to that
			// length.
			if (ozMask._asString.Length < 9)
			{
				ozMask._asGaeb90OzMask = ozMask._asString + "000000000";
				ozMask._asGaeb90OzMask = ozMask._asGaeb90OzMask.Substring(0, 9);
			}
			else
			{
				ozMask._asGaeb90OzMask = ozMask._asString.Substring(0, 9);
			}
			return ozMask;
		}

		/// <summary>
		/// Builds the compact form in the same way as FromGaebXMLBoQBkdn, but without lots.
		/// NotReadable remains only when the final length is between 1 and 9, because the length
		/// checks overwrite it. For example, "1122PPPPPI" has length 10 and ends in I, so it gives
		/// TooLongIndexOnly, while any other length above 9 gives TooLong.
		/// </summary>
		public static CompatibilityError CheckGaebXMLBoQBkdn(tgBoQBkdn[] src)
		{
			CompatibilityError result = CompatibilityError.None;
			OzMask ozMask = new OzMask();
			ozMask._dotCount = 0;
			int num = 1;
			foreach (tgBoQBkdn tgBoQBkdn in src)
			{
				int result2 = 1;
				try
				{
					result2 = int.Parse(tgBoQBkdn.Length);
				}
				catch (Exception ex)
				{
					result = CompatibilityError.NotReadable;
					ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "OzMask::CheckGaebXMLBoQBkdn()", ex);
				}
				switch (tgBoQBkdn.Type)
				{
				case tgBoQBkdnType.Lot:
					continue;
				default:
					continue;
				case tgBoQBkdnType.BoQLevel:
					for (int k = 0; k < result2; k++)
					{
						ozMask._asString += num;
						ozMask._asStringWithDots += num;
					}
					ozMask._asStringWithDots += ".";
					ozMask._dotCount++;
					num++;
					continue;
				case tgBoQBkdnType.Item:
					for (int j = 0; j < result2; j++)
					{
						ozMask._asString += "P";
						ozMask._asStringWithDots += "P";
					}
					continue;
				case tgBoQBkdnType.Index:
					break;
				}
				ozMask._asStringWithDots += ".";
				ozMask._dotCount++;
				for (int i = 0; i < result2; i++)
				{
					ozMask._asString += "I";
					ozMask._asStringWithDots += "I";
				}
			}
			int length = ozMask._asString.Length;
			if (length < 1)
			{
				result = CompatibilityError.TooShort;
			}
			else if (length > 9)
			{
				result = ((length != 10) ? CompatibilityError.TooLong : (ozMask._asString.EndsWith("I") ? CompatibilityError.TooLongIndexOnly : CompatibilityError.TooLong));
			}
			return result;
		}

		/// <summary>
		/// Walks the dotted mask and uses one raw character for each level character. Spaces and
		/// underscores in the raw number are dropped, and the loop ends when the raw number is used
		/// up. With mask "11.22.PPPP", "01020010" becomes "01.02.0010". The argument must not be
		/// null, because TrimEnd is called on it.
		/// </summary>
		public string PrettyPrint(string gaeb90RawOz, LoadStatistics.LoadStatistics loadStatistics = null)
		{
			string text = "";
			gaeb90RawOz = gaeb90RawOz.TrimEnd();
			bool flag = false;
			char c = '\0';
			if (gaeb90RawOz.Length > 0 && gaeb90RawOz.Length <= _asString.Length)
			{
				int num = 0;
				char c2 = '\0';
				string asStringWithDots = _asStringWithDots;
				foreach (char c3 in asStringWithDots)
				{
					if (num >= gaeb90RawOz.Length)
					{
						break;
					}
					char c4 = gaeb90RawOz[num];
					switch (c3)
					{
					case ' ':
						continue;
					default:
						continue;
					case '.':
						break;
					case '1':
					case '2':
					case '3':
					case '4':
					case 'I':
					case 'P':
						break;
					}
					switch (c3)
					{
					// A dot that arrives while the text already ends in a dot means a whole level
					// was blank. The second dot is skipped, and the level character is kept for
					// the warning. For example, "01  0010" gives "01.0010" and reports level 2.
					case '.':
						if (text.EndsWith("."))
						{
							flag = true;
							c = c2;
						}
						else
						{
							text += ".";
						}
						break;
					default:
						if (c4 == ' ' || c4 == '_')
						{
							c2 = c3;
						}
						else
						{
							text += c4;
							c2 = '\0';
						}
						num++;
						break;
					}
				}
			}
			else if (string.IsNullOrEmpty(_lastPrettyPrinted))
			{
				switch (PartLength(0))
				{
				case 1:
					text = "1";
					break;
				case 2:
					text = "01";
					break;
				}
			}
			if (flag && loadStatistics != null)
			{
				string text2 = string.Format("Die Ordnungszahl passt nicht zur OZ Maske: {0}. Die Ebene {1} der OZ Maske {2} wurde ausgelassen.", text, c, _asString);
				tMessageSource item = new tMessageSource(text, null);
				tMessage item2 = new tMessage("W2216", "WinGAEB.Import", "WinGAEB.Import.OzMask", "PrettyPrint", "Warnung", "OZ Masken Problem", text2, item);
				loadStatistics.MessagesAward.AddWarning(item2);
			}
			return text;
		}

		/// <summary>
		/// Right-aligns each dotted part within the width of its mask part, then pads or cuts the
		/// result to nine characters. With mask "11.22.PPPP", "1.2.10" becomes " 1 2  10 ". When
		/// the mask has lots, the first part of the number is skipped. If the number or the mask is
		/// empty, the result is nine spaces. loadStatistics must be non-null whenever a warning is
		/// raised.
		/// </summary>
		public string UglyPrint(string gaebXmlOz, LoadStatistics.LoadStatistics loadStatistics)
		{
			string text = "";
			if (!string.IsNullOrEmpty(gaebXmlOz) && !string.IsNullOrEmpty(_asStringWithDots))
			{
				string[] array = _asStringWithDots.Split(new char[1] { '.' }, StringSplitOptions.RemoveEmptyEntries);
				string[] array2 = gaebXmlOz.Split(new char[1] { '.' }, StringSplitOptions.RemoveEmptyEntries);
				// The number may have one more part than the mask only when lots are present.
				if (array2.Length != 0 && array2.Length <= array.Length + (_haveLots ? 1 : 0))
				{
					int num = 0;
					bool flag = true;
					bool haveLots = _haveLots;
					string[] array3 = array2;
					foreach (string s in array3)
					{
						if (flag)
						{
							flag = false;
							if (haveLots)
							{
								continue;
							}
						}
						int num2 = array[num].Length - s.Length;
						if (num2 > 0)
						{
							for (int j = 0; j < num2; j++)
							{
								text += " ";
							}
						}
						else if (num2 < 0)
						{
							loadStatistics.AddWarning("OZ Masken Problem");
							string text2 = $"Problem beim Umwandeln der OZ {gaebXmlOz}. Sie passt nicht zur OZ Maske {_asStringWithDots}.";
							loadStatistics.AddWarning(text2);
							tMessageSource item = new tMessageSource(gaebXmlOz, null);
							tMessage item2 = new tMessage("W2218", "WinGAEB.Import", "WinGAEB.Import.OzMask", "UglyPrint", "Warning", "OZ Masken Problem", text2, item);
							loadStatistics.MessagesAward.AddWarning(item2);
						}
						text += s;
						// Letters are reported only once per load, and only for parts whose mask
						// part does not start with 'I'.
						if (!s.IsNumeric() && array[num][0] != 'I')
						{
							loadStatistics.AddWarningOnce("Die Ordnungszahl der GAEB XML Datei enthält Buchstaben. Dies ist in GAEB 90 nicht erlaubt.\r\tEine Konvertierung kann dazu führen, dass die Datei mit anderer\r\tGAEB-fähiger Software nicht verarbeitet werden kann");
						}
						num++;
					}
				}
				else
				{
					switch (PartLength(0))
					{
					case 1:
						text = "1";
						break;
					case 2:
						text = "01";
						break;
					}
				}
			}
			text += "         ";
			return text.Substring(0, 9);
		}

		public string LastPrettyPrinted
		{
			get
			{
				return _lastPrettyPrinted;
			}
			set
			{
				_lastPrettyPrinted = value;
			}
		}

		public string LotNo
		{
			get
			{
				return _lotNo;
			}
			set
			{
				_lotNo = value;
				// Setting a lot number also switches on lot handling for UglyPrint and
				// AsStringWithDotsAndLot.
				_haveLots = true;
			}
		}

		/// <summary>
		/// True only when the mask has an index level and the number has as many dots as the mask.
		/// With mask "11.22.PPPP.I", "01.02.0010.1" is true and "01.02.0010" is false.
		/// </summary>
		public bool PrettyOzHasIndex(string prettyOz)
		{
			bool result = false;
			if (HasIndex && prettyOz.Length > 0 && prettyOz.Length <= _asStringWithDots.Length)
			{
				int num = prettyOz.CountOccurencesOfChar('.');
				result = _dotCount == num;
			}
			return result;
		}

		public bool Valid => _asString.Contains("P");

		/// <summary>
		/// Empty parts are dropped, so "01.02.0010" gives "0010".
		/// </summary>
		public static string LastPart(string prettyOz)
		{
			string result = null;
			if (prettyOz != null && prettyOz.Length > 0)
			{
				string[] array = prettyOz.Split(new char[1] { '.' }, StringSplitOptions.RemoveEmptyEntries);
				result = array[array.Length - 1];
			}
			return result;
		}

		/// <summary>
		/// Needs more than two characters and at least two non-empty parts. For example,
		/// "01.02.0010" gives "02".
		/// </summary>
		public static string PenultimatePart(string prettyOz)
		{
			string result = null;
			if (prettyOz != null && prettyOz.Length > 2)
			{
				string[] array = prettyOz.Split(new char[1] { '.' }, StringSplitOptions.RemoveEmptyEntries);
				if (array.Length > 1)
				{
					result = array[array.Length - 2];
				}
			}
			return result;
		}

		/// <summary>
		/// Returns 0 for a part number past the last level. For mask "11.22.PPPP", part 2 has
		/// length 4.
		/// </summary>
		public int PartLength(int partNoStartingwith0)
		{
			int result = 0;
			if (_asStringWithDots != null)
			{
				string[] array = _asStringWithDots.Split(new char[1] { '.' }, StringSplitOptions.RemoveEmptyEntries);
				result = ((array.Length <= partNoStartingwith0) ? 0 : array[partNoStartingwith0].Length);
			}
			return result;
		}

		/// <summary>
		/// Masks with unknown levels (0 or fewer) give unknown. For equal levels, each pair of
		/// parts is compared with StringHelper.SameType: true keeps or sets same, false gives
		/// different at once, and null downgrades same or unknown to sameExeptLot. When the level
		/// counts differ by one, only the shorter mask's parts are compared. If the longer mask's
		/// extra part starts with 'I', the result becomes sameExeptIndexLhs or sameExeptIndexRhs. A
		/// larger difference gives different.
		/// </summary>
		public static tgGAEB.SameStructureReturn SameStructure(OzMask lhs, OzMask rhs)
		{
			tgGAEB.SameStructureReturn result = tgGAEB.SameStructureReturn.unknown;
			if (lhs != null && rhs != null && lhs.Levels > 0 && rhs.Levels > 0)
			{
				if (lhs.Levels == rhs.Levels)
				{
					int num = 0;
					string[] array = rhs.AsStringArray();
					string[] array2 = lhs.AsStringArray();
					foreach (string s in array2)
					{
						bool? flag = StringHelper.SameType(s, array[num++]);
						if (flag == true)
						{
							if (result == tgGAEB.SameStructureReturn.unknown)
							{
								result = tgGAEB.SameStructureReturn.same;
							}
							continue;
						}
						if (flag != null)
						{
							result = tgGAEB.SameStructureReturn.different;
							break;
						}
						if (result == tgGAEB.SameStructureReturn.unknown || result == tgGAEB.SameStructureReturn.same)
						{
							result = tgGAEB.SameStructureReturn.sameExeptLot;
						}
					}
				}
				else if (lhs.Levels + 1 == rhs.Levels)
				{
					int num2 = 0;
					string[] array3 = lhs.AsStringArray();
					string[] array4 = rhs.AsStringArray();
					for (num2 = 0; num2 < array3.Length; num2++)
					{
						bool? flag2 = StringHelper.SameType(array3[num2], array4[num2]);
						if (flag2 == true)
						{
							if (result == tgGAEB.SameStructureReturn.unknown)
							{
								result = tgGAEB.SameStructureReturn.same;
							}
							continue;
						}
						if (flag2 != null)
						{
							result = tgGAEB.SameStructureReturn.different;
							break;
						}
						if (result == tgGAEB.SameStructureReturn.unknown || result == tgGAEB.SameStructureReturn.same)
						{
							result = tgGAEB.SameStructureReturn.sameExeptLot;
						}
					}
					// After the loop, num2 equals the length of the shorter array, so it indexes
					// the extra part of rhs.
					if (result != tgGAEB.SameStructureReturn.different && array4[num2].StartsWith("I"))
					{
						result = tgGAEB.SameStructureReturn.sameExeptIndexLhs;
					}
				}
				else if (lhs.Levels == rhs.Levels + 1)
				{
					int num3 = 0;
					string[] array5 = lhs.AsStringArray();
					string[] array6 = rhs.AsStringArray();
					for (num3 = 0; num3 < array6.Length; num3++)
					{
						bool? flag3 = StringHelper.SameType(array5[num3], array6[num3]);
						if (flag3 == true)
						{
							if (result == tgGAEB.SameStructureReturn.unknown)
							{
								result = tgGAEB.SameStructureReturn.same;
							}
							continue;
						}
						if (flag3 != null)
						{
							result = tgGAEB.SameStructureReturn.different;
							break;
						}
						if (result == tgGAEB.SameStructureReturn.unknown || result == tgGAEB.SameStructureReturn.same)
						{
							result = tgGAEB.SameStructureReturn.sameExeptLot;
						}
					}
					if (result != tgGAEB.SameStructureReturn.different && array5[num3].StartsWith("I"))
					{
						result = tgGAEB.SameStructureReturn.sameExeptIndexRhs;
					}
				}
				else
				{
					result = tgGAEB.SameStructureReturn.different;
				}
			}
			return result;
		}
	}
}
