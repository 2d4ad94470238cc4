/*
 * Extension and static helpers that join, wrap and pad lists of text fragments, compare and
 * increment digit strings, merge style strings, turn enum, currency and Roman-numeral values into
 * display text, and format exception and error messages. The members share no state except
 * ParserGlobals.Instance.FileLog, which AddStyleString and ShowError write warnings to, and a
 * caller-supplied LoadStatistics that the wrapping methods report truncated words to. In every
 * list method a "<br>" entry is a break marker: StringListFusion can drop it, and the
 * line-wrapping methods treat it as a forced line end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;

using Newtonsoft.Json;
using FenveLin;
using FenveLin.LoadStatistics;
using FenveLin.Tools;

namespace GaebXmlData
{
	public static class StringHelper
	{
		public static string Reverse(this string s)
		{
			char[] charArray = s.ToCharArray();
			Array.Reverse(charArray);
			return new string(charArray);
		}

		/// <summary>
		/// Keeps "&lt;br&gt;" entries and joins with the spacing rule rather than with line breaks.
		/// </summary>
		public static string StringListFusion(this List<string> inStrings)
		{
			return inStrings.StringListFusion(false, false);
		}

		/// <summary>
		/// Appends non-empty entries in order and inserts one space only when the text so far does
		/// not end in a space or '&gt;' and the next entry does not start with a space or '&lt;',
		/// so markup tags sit directly against the text around them; ["a","&lt;br&gt;","b"] gives
		/// "a&lt;br&gt;b" and ["a","b"] gives "a b". With addBreaks, entries are joined by "\r\n"
		/// and the spacing rule is ignored.
		/// </summary>
		public static string StringListFusion(this List<string> inStrings, bool omitBreaks, bool addBreaks)
		{
			string retSt = "";
			bool needIntermediateSpace = false;
			bool needFinalSpace = false;
			// Suppresses the "\r\n" before the first appended entry only; skipped null, empty or
			// dropped "<br>" entries do not clear it.
			bool omitBreak = true;

			if (inStrings != null && inStrings.Count > 0) {
				foreach (string inString in inStrings) {
					if (!string.IsNullOrEmpty(inString)) {
						if ((inString == "<br>") && omitBreaks) {
							continue;
						}
						bool prevNeedsFinalSpace = retSt.Length > 0 && !retSt.EndsWith(" ") && !retSt.EndsWith(">");
						needFinalSpace = !inString.StartsWith(" ") && !inString.StartsWith("<");
						needIntermediateSpace = prevNeedsFinalSpace && needFinalSpace;
						if (addBreaks) {
							retSt += (omitBreak ? "" : "\r\n") + inString;
						}
						else
							retSt += (needIntermediateSpace ? " " : "") + inString;

						omitBreak = false;
					}
				}
			}

			return retSt;
		}

		/// <summary>
		/// Wraps fragments into lines of at most lineLength: a fragment that fits in the current
		/// line is appended without a separator, otherwise it is split into words that are appended
		/// with single spaces. With lineLength 10, ["hello world foo"] yields "hello" (adding
		/// "world" would need 5+5+1=11) and then "world foo" (5+3+1=9). Null or empty input, or
		/// lineLength of zero or less, gives an empty list.
		/// </summary>
		public static List<string> StringListConversion(this List<string> inStrings, int lineLength, LoadStatistics loadStatistics)
		{
			List<string> resultList = new List<string>();

			if (inStrings != null && inStrings.Count > 0 && lineLength > 0) {
				string works = null;
				foreach (string inString in inStrings) {
					if (!string.IsNullOrEmpty(inString)) {
						if (inString == "<br>") {
							if (!string.IsNullOrEmpty(works)) {
								resultList.Add(works);
								works = null;
							}
							continue;
						}
						if (works == null)
							works = "";
						if (works.Length + inString.Length <= lineLength) {
							works += inString;
							continue;
						}

						char[] delimiters = { '\r', '\n', '\t', ' ' };
						string[] words = inString.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
						foreach (string w in words) {
							string wordWorkingCopy = w;
							// Cuts an over-long word to lineLength characters so that no output
							// line exceeds the limit, and records the stored part as a warning
							// when statistics are supplied.
							if (wordWorkingCopy.Length > lineLength) {
								wordWorkingCopy = wordWorkingCopy.Substring(0, lineLength);
								if (loadStatistics != null) {
									string message = "Beim Wandeln von Text wurde ein Wort abgeschnitten weil es länger als eine Zeile war." +
										"\r\tGespeichert wird: " + wordWorkingCopy;
									loadStatistics.AddWarning(message);
								}
							}
							// The +1 reserves room for the joining space even when the current
							// line is empty.
							if (works.Length + wordWorkingCopy.Length + 1 > lineLength) {
								resultList.Add(works);
								works = wordWorkingCopy;
							}
							else {
								if (string.IsNullOrEmpty(works))
									works = wordWorkingCopy;
								else
									works = works + " " + wordWorkingCopy;
							}
						}
					}
				}
				// Flushes the last partial line, which has no "<br>" after it.
				if (!string.IsNullOrEmpty(works)) {
					resultList.Add(works);
				}
			}

			return resultList;
		}

		/// <summary>
		/// Runs the same wrapping as StringListConversion, but lazily through yield: nothing runs,
		/// including warnings, until the result is enumerated, and each new enumeration repeats the
		/// work and adds the warnings again.
		/// </summary>
		public static IEnumerable<string> GetStringListConversion(this List<string> inStrings, int lineLength, LoadStatistics loadStatistics)
		{
			if (inStrings != null && inStrings.Count > 0 && lineLength > 0) {
				string works = null;
				foreach (string inString in inStrings) {
					if (!string.IsNullOrEmpty(inString)) {
						if (inString == "<br>") {
							if (!string.IsNullOrEmpty(works)) {
								yield return works;
								works = null;
							}
							continue;
						}
						if (works == null)
							works = "";
						if (works.Length + inString.Length <= lineLength) {
							works += inString;
							continue;
						}

						char[] delimiters = {'\r', '\n', '\t', ' '};
						string[] words = inString.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
						foreach (string w in words) {
							string wordWorkingCopy = w;
							if (wordWorkingCopy.Length > lineLength) {
								wordWorkingCopy = wordWorkingCopy.Substring(0, lineLength);
								if (loadStatistics != null) {
									string message = "Beim Wandeln von Text wurde ein Wort abgeschnitten weil es länger als eine Zeile war." +
									                 "\r\tGespeichert wird: " + wordWorkingCopy;
									loadStatistics.AddWarning(message);
								}
							}

							if (works.Length + wordWorkingCopy.Length + 1 > lineLength) {
								yield return works;
								works = wordWorkingCopy;
							} else {
								if (string.IsNullOrEmpty(works))
									works = wordWorkingCopy;
								else
									works = works + " " + wordWorkingCopy;
							}
						}
					}
				}
				if (!string.IsNullOrEmpty(works)) {
					yield return works;
				}
			}
		}

		/// <summary>
		/// Returns a new list where every entry after the first is prefixed with one space; lists
		/// of zero or one entries are copied unchanged, and null gives an empty list.
		/// </summary>
		public static List<string> AddBlanks(this List<string> inStrings)
		{
			List<string> resultList = new List<string>();
			bool omitBlank = true;
			if (inStrings != null) {
				if (inStrings.Count > 1) {
					foreach (string inString in inStrings) {
						if (omitBlank) {
							omitBlank = false;
							resultList.Add(inString);
						}
						else
							resultList.Add(" " + inString);
					}
				}
				else
					resultList.AddRange(inStrings);
			}
			return resultList;
		}

		public static int CountOccurencesOfChar(this string instance, char c)
		{
			int result = 0;
			foreach (char l in instance) {
				if (c == l)
					result++;
			}
			return result;
		}

		/// <summary>
		/// The pattern also matches the empty string, so "" returns true here while
		/// ContainsOnlyDigits returns false for it.
		/// </summary>
		public static bool IsNumeric(this string strToCheck)
		{
			System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^[0-9]*$");
			return regex.IsMatch(strToCheck);
		}

		/// <summary>
		/// Adds only the text-align declarations from toAdd, and only when mythis does not already
		/// declare that key; every other property in toAdd is ignored. For "color:red" plus
		/// "text-align:center;color:blue" the result is "color:red;text-align:center". When mythis
		/// is empty, toAdd is returned whole, including any other properties.
		/// </summary>
		public static string AddStyleString(this string mythis, string toAdd)
		{
			string result = mythis;
			if (!string.IsNullOrEmpty(toAdd) && toAdd.Contains("text-align") && !string.IsNullOrEmpty(toAdd)) {
				if (string.IsNullOrEmpty(mythis)) {
					result = toAdd;
					return result;
				}
				List<string> myStyles = mythis.Split(';').ToList<string>();
				List<string> mySearchKeys = new List<string>();
				foreach (string styl in myStyles) {
					if (styl == "")
						continue;
					string[] parts = styl.Split(':');
					// A declaration without exactly one colon, such as a value that itself
					// contains ':', is logged and left out of the key comparison.
					if (parts.Length != 2) {
						ParserGlobals.Instance.FileLog.Log(LogLevel.Warning, "AddStyleString", "Style pair is incomplete: " + parts[0]);
						continue;
					}
					// Keys are lower-cased but not trimmed, so " text-align" and "text-align"
					// count as different keys.
					mySearchKeys.Add(parts[0].ToLower());
				}

				string[] allstyles = toAdd.Split(';');

				foreach (string st in allstyles) {
					if (st == "")
						continue;
					string[] parts = st.Split(':');
					if (parts.Length != 2) {
						ParserGlobals.Instance.FileLog.Log(LogLevel.Warning, "AddStyleString", "Style pair is incomplete: " + parts[0]);
						continue;
					}
					string sKey = parts[0].ToLower();
					if (sKey.Contains("text-align")) {
						string found = mySearchKeys.Find(searchNode => searchNode == sKey);
						if (found == null) {
							if (!result.EndsWith(";"))
								result += ";";
							result += st;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Maps "EUR" and "USD" to their symbols, ignoring case; any other value, including null,
		/// is returned unchanged.
		/// </summary>
		public static string CurrencySign(this string instance)
		{
			if (instance != null) {
				switch (instance.ToUpper()) {
					case "EUR":
						return instance = "€";
					case "USD":
						return instance = "$";
				}
			}
			return instance;
		}

		/// <summary>
		/// Only the first member is examined, because the outer loop breaks after one pass; the
		/// result is that member's XmlEnumAttribute name, or null when the member has no such
		/// attribute or the array is empty.
		/// </summary>
		public static string GetXMLString(MemberInfo[] mis)
		{
			string xmlString = null;

			foreach (MemberInfo member in mis) {
				object[] attributes = member.GetCustomAttributes(false);
				// Look for an XmlEnumAttribute
				foreach (object thisAttrib in attributes) {
					if (thisAttrib is XmlEnumAttribute) {
						xmlString = ((XmlEnumAttribute)thisAttrib).Name;
						break;
					}
				}
				break;
			}

			return xmlString;
		}

		/// <summary>
		/// Joins the message of the exception and its inner exceptions with "\r\n", up to maxDepth
		/// messages; the default of 3 gives the outer message and at most two inner ones, and null
		/// gives "".
		/// </summary>
		public static string Message(Exception e, int maxDepth = 3)
		{
			string result = "";
			if (e != null) {
				result = e.Message ?? "";
				if (e.InnerException != null && maxDepth > 1) {
					result += "\r\n" + Message(e.InnerException, maxDepth - 1);
				}
			}
			return result;
		}

		public static void ShowError(Exception e, ErrorLevel level, ErrorAudience audience)
		{
			ShowError(e.Message, level, audience);
		}

		/// <summary>
		/// External audiences get every level logged under a German label; internal ones are logged
		/// only for levels that sort after Warning in the enum's numeric order, with any level
		/// other than Error labelled as severe. Every entry goes to the file log at
		/// LogLevel.Warning.
		/// </summary>
		public static void ShowError(string s, ErrorLevel level = ErrorLevel.Error, ErrorAudience audience = ErrorAudience.Internal)
		{
			if (audience == ErrorAudience.External) {
				string errName = "";
				switch (level) {
					case ErrorLevel.Warning:
						errName = "Warnung";
						break;
					case ErrorLevel.Error:
						errName = "Fehler";
						break;
					case ErrorLevel.FatalError:
						errName = "Schwerer Fehler";
						break;
					case ErrorLevel.None:
					default:
						errName = "Unbekannter Fehler";
						break;
				}
				ParserGlobals.Instance.FileLog.Log(LogLevel.Warning, errName, s);
			} else {
				if (level > ErrorLevel.Warning) {
					string errName = level == ErrorLevel.Error ? "Interner Fehler" : "Schwerer interner Fehler";
					ParserGlobals.Instance.FileLog.Log(LogLevel.Warning, errName, s);
				}
			}
		}

		/// <summary>
		/// "007" becomes "7" and "000" becomes "0"; strings with no '0' at all, as well as null and
		/// empty strings, are returned unchanged.
		/// </summary>
		public static string TrimStartZerosExceptTheLastOne(this string instance)
		{
			string result = instance;
			if (!string.IsNullOrEmpty(instance) && instance.Contains("0")) {
				result = instance.TrimStart('0');
				if (string.IsNullOrEmpty(result))
					result = "0";
			}
			return result;
		}

		/// <summary>
		/// Adds one to the trailing decimal digits and carries through nines recursively: "199"
		/// gives "19".Increase() + "0" = "200", and "9" gives "10". A carry into a non-digit leaves
		/// that character as it is, so "A9" becomes "A0", and a string ending in a non-digit comes
		/// back unchanged.
		/// </summary>
		public static string Increase(this string instance)
		{
			string result = instance;
			if (!string.IsNullOrEmpty(instance)) {
				switch (instance[instance.Length - 1]) {
					case '0': result = instance.Substring(0, instance.Length - 1) + '1'; break;
					case '1': result = instance.Substring(0, instance.Length - 1) + '2'; break;
					case '2': result = instance.Substring(0, instance.Length - 1) + '3'; break;
					case '3': result = instance.Substring(0, instance.Length - 1) + '4'; break;
					case '4': result = instance.Substring(0, instance.Length - 1) + '5'; break;
					case '5': result = instance.Substring(0, instance.Length - 1) + '6'; break;
					case '6': result = instance.Substring(0, instance.Length - 1) + '7'; break;
					case '7': result = instance.Substring(0, instance.Length - 1) + '8'; break;
					case '8': result = instance.Substring(0, instance.Length - 1) + '9'; break;
					case '9': result = (instance.Length == 1 ? "1" : instance.Substring(0, instance.Length - 1).Increase()) + '0'; break;
				}
			}
			return result;
		}

		/// <summary>
		/// Accepts only the ASCII digits '0' to '9'; null and empty strings give false.
		/// </summary>
		public static bool ContainsOnlyDigits(this string str)
		{
			bool result = false;
			if (!string.IsNullOrEmpty(str)) {
				result = true;
				foreach (char c in str) {
					if (c < '0' || c > '9') {
						result = false;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns true when both are null, or when both or neither parse as int; it returns null
		/// when the parse results differ but one value starts with "L" and the other with "1". So
		/// "12" and "3" give true, "L1" and "12" give null, and "12" and "A" give false. A number
		/// outside the int range parses as non-numeric.
		/// </summary>
		public static bool? SameType(this string lhs, string rhs)
		{
			bool? result = false;

			if (lhs == null) {
				if (rhs == null) {
					result = true;
				} else {
					result = false;
				}
			} else if (rhs == null) {
				result = false;
			} else {
				int workingInt;
				if (int.TryParse(lhs, out workingInt) == int.TryParse(rhs, out workingInt))
					result = true;
				else if (lhs.StartsWith("L") && rhs.StartsWith("1"))
					result = null;
				else if (lhs.StartsWith("1") && rhs.StartsWith("L"))
					result = null;
				else
					result = false;
			}

			return result;
		}

		/// <summary>
		/// Uses the same rules as SameType, but each true or null result also requires equal
		/// lengths, so "12" and "3" give false here.
		/// </summary>
		public static bool? SameTypeAndLength(this string lhs, string rhs)
		{
			bool? result = false;

			if (lhs == null) {
				if (rhs == null) {
					result = true;
				} else {
					result = false;
				}
			} else if (rhs == null) {
				result = false;
			} else {
				int workingInt;
				if (int.TryParse(lhs, out workingInt) == int.TryParse(rhs, out workingInt) && lhs.Length == rhs.Length)
					result = true;
				else if (lhs.StartsWith("L") && rhs.StartsWith("1") && lhs.Length == rhs.Length)
					result = null;
				else if (lhs.StartsWith("1") && rhs.StartsWith("L") && lhs.Length == rhs.Length)
					result = null;
				else
					result = false;
			}

			return result;
		}
		/// <summary>
		/// Returns a German label for each listed value and null for any other value.
		/// </summary>
		public static string AsLongString(this tgAwardDP dp)
		{
			string result = null;

			switch (dp)
			{
				case tgAwardDP.Item80:
					result = "LV Katalog";
					break;
				case tgAwardDP.Item81:
					result = "Leistungsbeschreibung";
					break;
				case tgAwardDP.Item82:
					result = "Kostenansatz";
					break;
				case tgAwardDP.Item83:
					result = "Angebotsaufforderung";
					break;
				case tgAwardDP.Item83Z:
					result = "Angebotsaufforderung (Zeitvertragsarbeiten)";
					break;
				case tgAwardDP.Item84:
					result = "Angebot";
					break;
				case tgAwardDP.Item85:
					result = "Nebenangebot";
					break;
				case tgAwardDP.Item86:
					result = "Auftrag";
					break;
				case tgAwardDP.Item86Z:
					result = "Auftrag (Zeitvertragsarbeiten)";
					break;
				case tgAwardDP.Item86ZE:
					result = "Einzelauftrag (Zeitvertragsarbeiten)";
					break;
				case tgAwardDP.Item86ZR:
					result = "Rahmenauftrag (Zeitvertragsarbeiten)";
					break;

				default:
					break;
			}

			return result;
		}

		/// <summary>
		/// Subtracts the 13 values greedily from largest to smallest, appending the matching
		/// numeral each time: 1994 gives M, CM, XC, IV, which is "MCMXCIV". Zero returns "N", and
		/// values outside 0 to 3999 throw.
		/// </summary>
		public static string NumberToRoman(this int number, int upper)
		{
			if ((number < 0) || (number > 3999))
				throw new ArgumentException("Value must be in the range 0 - 3,999.");

			if (number == 0)
				return "N";

			// Turns upper into a row index, so any nonzero value selects uppercase numerals.
			upper = upper != 0 ? 1 : 0;

			int[] values = new int[] { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
			string[,] numerals = new string[,] {
				{ "m", "cm", "d", "cd", "c", "xc", "l", "xl", "x", "ix", "v", "iv", "i" },
				{ "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" }
			};
			System.Text.StringBuilder result = new System.Text.StringBuilder();

			for (int i = 0; i < 13; i++) {
				while (number >= values[i]) {
					number -= values[i];
					result.Append(numerals[upper, i]);
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// Splits once into two parts at the last space at or before index maxLength+1, dropping
		/// that space: "hello world" with maxLength 8 gives ["hello","world"]. With no such space
		/// it cuts hard at maxLength. The second part can still be longer than maxLength. Null,
		/// empty or short enough input comes back as a one-element array.
		/// </summary>
		public static string[] BreakAt(this string complete, int maxLength)
		{
			string[] res = null;

			if (!string.IsNullOrEmpty(complete) && complete.Length > maxLength) {
				res = new string[2];
				// The start index is clamped to Length-1 because LastIndexOf needs it inside the
				// string, for example when complete is exactly maxLength+1 long.
				int pos = complete.LastIndexOf(' ', Math.Min(maxLength + 1, complete.Length - 1));
				if (pos == -1) {
					res[0] = complete.Substring(0, maxLength);
					res[1] = complete.Substring(maxLength);
				} else {
					res[0] = complete.Substring(0, pos);
					res[1] = complete.Substring(pos + 1);
				}
			} else {
				res = new string[1];
				res[0] = complete;
			}
			return res;
		}
	}
}
