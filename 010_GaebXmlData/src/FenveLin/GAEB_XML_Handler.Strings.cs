/*
 * Loads GAEB content held in a string into the handler, exports the loaded tree as a GAEB 90
 * string, and converts strings to and from hex. C_ReadGaebXmlString starts new load statistics and
 * classifies the content with FileType_S. It then either parses GAEB 90 through LoadGAEB90LV_S and
 * tgGAEB.BuildObjectTree, or deserializes GAEB XML, trying the X31 schema if that fails. Each
 * failure is written to _loadStatistics as fatal errors plus a tMessage. A successful load sets
 * the Current* names, the save flags and the ParserGlobals state and main file type, then calls
 * UpdateDataContext. GetAsGAEB90String reads _myGAEB; the hex helpers stand alone.
 */
using BimBase;
using Newtonsoft.Json.Linq;

using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

using GaebXmlData;

using GaebXmlX31Data;

using FenveLin.LoadStatistics;
using FenveLin.Tools;
using FenveLin.Import;

namespace FenveLin
{
	public partial class GAEB_XML_Handler : System.ComponentModel.INotifyPropertyChanged

	{
		#region ReadFromString

		/// <summary>
		/// Returns GAEB90 or GAEBXML only when a load reaches UpdateDataContext; an X31 load, a
		/// GAEB 90 DP 84 load or any failure returns none. The stored name is extensionWithDot
		/// itself when it is non-blank and does not start with "." (e.g. "x83" gives "x83"),
		/// otherwise "string" plus it (".x83" gives "string.x83", null gives "string").
		/// </summary>
		public InfoClass.GAEBType C_ReadGaebXmlString(string input, string extensionWithDot)
		{
			InfoClass.GAEBType loadType = InfoClass.GAEBType.none;

			bool dotgiven = !string.IsNullOrWhiteSpace(extensionWithDot) && !extensionWithDot.StartsWith(".");
			// Replaced on each call, so statistics from an earlier load are dropped; callers read
			// the outcome of this load from _loadStatistics.
			_loadStatistics = new LoadStatistics.LoadStatistics();
			System.Exception resultException = null;
			try
			{
				ParserGlobals.Instance.FileLog.LogInfo("C_ReadGaebXmlString", "Start");

				string filetype;
				int insize = input.Length;
				string answer = string.Format("Es wurden {0} Zeichen eingelesen.", insize);
				_loadStatistics.AddInfo("Eingelesene Daten XML String", answer);
				tMessage cc = new tMessage("I3025", "GAEB_XML_Handler", "GAEB_XML_Handler", "C_ReadGaebXmlString()", "info", "Eingelesene Zeichen", answer);
				_loadStatistics.MessagesAward.AddInfo(cc);

				// Classifies the raw content; if classification itself throws, resultException is
				// set and the returned type is not used.
				filetype = FileType_S(input, out resultException);
				if (resultException != null)
				{
					ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "Reading string", resultException);
					_loadStatistics.AddFatalError("Ladefehler", null);
					string dscr = "Fehler beim Lesen des Inhaltes"
						+ "[nl]" + GaebXmlData.StringHelper.Message(resultException, 3);
					_loadStatistics.AddFatalError(dscr, null);
					tMessage zw = new tMessage("E1091", "GAEB_XML_Handler", "GAEB_XML_Handler", "C_ReadGaebXmlString()", "Error", "Ladefehler", dscr);
					_loadStatistics.MessagesAward.AddError(zw);
				}
				else if (filetype == FILETYPE_UNKNOWN)
				{
					ParserGlobals.Instance.FileLog.Log(FenveLin.Tools.LogLevel.Error, "Reading string", FILETYPE_UNKNOWN);
					_loadStatistics.AddFatalError("Ladefehler", null);
					string dscr = "Fehler beim Lesen des Inhaltes"
						+ "[nl]" + "Der Dateityp wird nicht unterstützt.";
					_loadStatistics.AddFatalError(dscr, null);
					tMessage zw = new tMessage("E1092", "GAEB_XML_Handler", "GAEB_XML_Handler", "C_ReadGaebXmlString()", "Error", "Ladefehler", dscr);
					_loadStatistics.MessagesAward.AddError(zw);
				}
				else if (filetype == FILETYPE_GAEB90)
				{
					Gaeb90Parser gaeb90p;
					LoadGAEB90LV_S(input, out gaeb90p, out resultException, _loadStatistics);
					if (resultException != null)
					{
						ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "Opening file", resultException);
						_loadStatistics.AddFatalError("Ladefehler", null);
						string dscr = "Fehler beim Lesen des Inhaltes"
							+ "[nl]" + GaebXmlData.StringHelper.Message(resultException, 3);
						_loadStatistics.AddFatalError(dscr, null);
						tMessage zw = new tMessage("E1093", "GAEB_XML_Handler", "GAEB_XML_Handler", "C_ReadGaebXmlString()", "Error", "Ladefehler", dscr);
						_loadStatistics.MessagesAward.AddError(zw);
					}
					else if (gaeb90p != null)
					{
						if (gaeb90p.Baum != null)
						{
							// Set before the tree is built because the DP checks below may move
							// the name to the additional slot or clear it.
							CurrentMainFile = dotgiven ? extensionWithDot : "string" + extensionWithDot;
							CurrentMainFileInfo = null;
							CurrentAdditionalFile = null;
							CurrentAdditionalFileInfo = null;

							GaebXmlData.GAEBBuildInfo gbi;

							// Holds the gaeb tree object.
							_myGAEB = GaebXmlData.tgGAEB.BuildObjectTree(gaeb90p.Baum, _loadStatistics, out gbi);
							// A DP 84 tree is stored only as the additional file with the main
							// slot cleared; the method returns none and skips UpdateDataContext.
							if (gaeb90p.Baum.DP() == "84")
							{
								CurrentMainFile = null;
								CurrentMainFileInfo = null;
								CurrentAdditionalFile = dotgiven ? extensionWithDot : "string" + extensionWithDot;
								CurrentAdditionalFileInfo = null;
							}
							else if (_myGAEB?.Award?.BoQ?.BoQBody?.Items == null)
							{
								CurrentMainFile = null;
								CurrentMainFileInfo = null;
								CurrentAdditionalFile = null;
								CurrentAdditionalFileInfo = null;
							}
							else
							{
								ParserGlobals.Instance.FileLog.LogInfo("Read string", "success!");
								// DP 83 opens for price editing; 81 and 86 open read-only with
								// their own types, and any other DP falls back to d82.
								if (gaeb90p.Baum.DP() == "83")
								{
									ParserGlobals.Instance.CurrentState = State.EditingPrices;
									ParserGlobals.Instance.MainFileType = InfoClass.FileLoadedType.d83;
								}
								else
								{
									if (gaeb90p.Baum.DP() == "81")
									{
										ParserGlobals.Instance.CurrentState = State.ReadOnlyFileOpen;
										ParserGlobals.Instance.MainFileType = InfoClass.FileLoadedType.d81;
									}
									else if (gaeb90p.Baum.DP() == "86")
									{
										ParserGlobals.Instance.CurrentState = State.ReadOnlyFileOpen;
										ParserGlobals.Instance.MainFileType = InfoClass.FileLoadedType.d86;
									}
									else
									{
										ParserGlobals.Instance.CurrentState = State.ReadOnlyFileOpen;
										ParserGlobals.Instance.MainFileType = InfoClass.FileLoadedType.d82;
									}
								}
								// Loads the raw string and flat string item lists.
								UpdateDataContext(_loadStatistics,
									CurrentMainFile, InfoClass.FileLoadedType.d83, InfoClass.FileLoadedType.none,
									InfoClass.GAEBType.GAEB90,
									gbi.OzMask);
								ParserGlobals.Instance.FileLog.LogInfo("UpdateDataContext success!", CurrentMainFile);

								loadType = InfoClass.GAEBType.GAEB90;
							}
						}
						else
						{
							ParserGlobals.Instance.FileLog.Log(FenveLin.Tools.LogLevel.Error, "Reading string", "No Gaeb90 parser tree object built");
							_loadStatistics.AddFatalError("Ladefehler", null);
							string dscr = "Fehler beim Lesen des Inhaltes"
								+ "[nl]" + "Keine Exception, aber auch kein GAEB 90 Baum Objekt.";
							_loadStatistics.AddFatalError(dscr, null);
							tMessage zw = new tMessage("E1094", "GAEB_XML_Handler", "GAEB_XML_Handler", "C_ReadGaebXmlString()", "Error", "Ladefehler", dscr);
							_loadStatistics.MessagesAward.AddError(zw);
						}
					}
					else
					{
						ParserGlobals.Instance.FileLog.Log(FenveLin.Tools.LogLevel.Error, "Read string", "No Gaeb90 parser object built");
						_loadStatistics.AddFatalError("Ladefehler", null);
						string dscr = "Fehler beim Lesen des Inhaltes"
							+ "[nl]" + "Keine exception, aber auch kein Parser Objekt";
						_loadStatistics.AddFatalError(dscr, null);
						tMessage zw = new tMessage("E1095", "GAEB_XML_Handler", "GAEB_XML_Handler", "C_ReadGaebXmlString()", "Error", "Ladefehler", dscr);
						_loadStatistics.MessagesAward.AddError(zw);
					}
				}
				else if (filetype == FILETYPE_GAEB2000)
				{
					ParserGlobals.Instance.FileLog.Log(FenveLin.Tools.LogLevel.Error, "Read string", FILETYPE_GAEB2000);
					_loadStatistics.AddFatalError("Ladefehler", null);
					string dscr = "Fehler beim Lesen des Inhaltes"
						+ "[nl]" + "Der Dateityp GAEB 2000 wird nicht unterstützt.";
					_loadStatistics.AddFatalError(dscr, null);
					tMessage zw = new tMessage("E1096", "GAEB_XML_Handler", "GAEB_XML_Handler", "C_ReadGaebXmlString()", "Error", "Ladefehler", dscr);
					_loadStatistics.MessagesAward.AddError(zw);
				}
				else if (filetype == FILETYPE_OTHERXML)
				{
					ParserGlobals.Instance.FileLog.Log(FenveLin.Tools.LogLevel.Error, "Read string", FILETYPE_OTHERXML);
					_loadStatistics.AddFatalError("Ladefehler", null);
					string dscr = "Fehler beim Lesen des Inhaltes"
						+ "[nl]" + "Es ist kein GAEB XML Inhalt.";
					_loadStatistics.AddFatalError(dscr, null);
					tMessage zw = new tMessage("E1097", "GAEB_XML_Handler", "GAEB_XML_Handler", "C_ReadGaebXmlString()", "Error", "Ladefehler", dscr);
					_loadStatistics.MessagesAward.AddError(zw);
				}
				else if (filetype == FILETYPE_GAEBCSV)
				{
					ParserGlobals.Instance.FileLog.Log(FenveLin.Tools.LogLevel.Error, "Read string", FILETYPE_GAEBCSV);
					_loadStatistics.AddFatalError("Ladefehler", null);
					string dscr = "Fehler beim Lesen des Inhaltes"
						+ "[nl]" + "Bitte laden Sie diese Datei als Angebot dazu.";
					_loadStatistics.AddFatalError(dscr, null);
					tMessage zw = new tMessage("E1098", "GAEB_XML_Handler", "GAEB_XML_Handler", "C_ReadGaebXmlString()", "Error", "Ladefehler", dscr);
					_loadStatistics.MessagesAward.AddError(zw);
				}
				else
				{
					// On a deserialization exception _myGAEB is not used; the same input is tried
					// against the X31 schema instead.
					GaebXmlData.tgGAEB.Deserialize(input, out _myGAEB, out resultException, _loadStatistics);
					if (resultException != null)
					{
						// Separate statistics keep messages from a failed X31 attempt out of
						// _loadStatistics; they are merged only when X31 succeeds.
						LoadStatistics.LoadStatistics my1 = new LoadStatistics.LoadStatistics();
						Exception myexel;
						GaebXmlX31Data.tgGAEBQD.Deserialize(input, out _myGAEBx31, out myexel, my1);

						// X31 content is kept only as the additional file; loadType stays none and
						// UpdateDataContext is not called.
						if (myexel == null)
						{
							// All went well with X31
							CurrentMainFile = null;
							CurrentMainFileInfo = null;
							CurrentAdditionalFile = dotgiven ? extensionWithDot : "string" + extensionWithDot;
							CurrentAdditionalFileInfo = null;
							// also set storage
							SaveAsNeeded = true;
							_loadStatistics.AddAllStats(my1);
						}
						else
						{
							// Reports the first GAEB XML exception rather than the X31 one, plus
							// the first characters of the input.
							ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "Read string", resultException);
							_loadStatistics.AddFatalError("Ladefehler", null);
							string dscr = "Fehler beim Lesen des Inhaltes"
								+ "[nl]" + GaebXmlData.StringHelper.Message(resultException, 3);
							_loadStatistics.AddFatalError(dscr, null);
							// Math.Min keeps Substring in range: a 40-character input gives all 40
							// characters, a longer one its first 100.
							string str2 = input.Substring(0, Math.Min(100, input.Length));
							_loadStatistics.AddFatalError(str2, null);
							tMessage zw = new tMessage("E1099", "GAEB_XML_Handler", "GAEB_XML_Handler", "C_ReadGaebXmlString()", "Error", "Ladefehler", dscr);
							_loadStatistics.MessagesAward.AddError(zw);
						}
					}
					else if (_myGAEB != null)
					{
						CurrentMainFile = dotgiven ? extensionWithDot : "string" + extensionWithDot;
						CurrentMainFileInfo = null;
						CurrentAdditionalFile = null;
						CurrentAdditionalFileInfo = null;

						SaveDA84FileAsCompound = true;
						SaveAsNeeded = true;

						// When the deserialized object carries a backup, the backup becomes the
						// main tree and the deserialized object becomes the bid merged into it.
						if (_myGAEB.GAEBBackup != null)
						{
							GaebXmlData.tgGAEB newgab = _myGAEB;
							_myGAEB = null;
							_myGAEB = (GaebXmlData.tgGAEB)newgab.GAEBBackup;
							GaebXmlData.tgGAEB xgab = newgab;
							// The link is cleared so the merged tree no longer references the bid
							// as its own backup.
							newgab.GAEBBackup = null;

							// Both trees get their OZ built with throwaway statistics before the
							// merge, which uses an InfoClass whose second file type is x84.
							_myGAEB.BuildOZ(LoadStatistics.LoadStatistics.GetDummy());
							xgab.BuildOZ(LoadStatistics.LoadStatistics.GetDummy());
							InfoClass dest4 = new InfoClass(new LoadStatistics.LoadStatistics(), (VatRateCenter)null, _myGAEB.MainFileType, InfoClass.FileLoadedType.x84, InfoClass.GAEBType.none);
							_myGAEB.Merge(xgab, dest4);
							_loadStatistics.AddAllStats(dest4.LoadStats);
							// DIESE Änderung NICHT abspeichern:
							CurrentAdditionalFile = "string.x84";
							CurrentAdditionalFileInfo = null;
							// Aber 83 abspeichern:
							SaveDA84FileAsCompound = true;
							SaveAsNeeded = false;
						}
						else if (_myGAEB.IsDA84() == true)
						{
							CurrentMainFile = null;
							CurrentMainFileInfo = null;
							CurrentAdditionalFile = dotgiven ? extensionWithDot : "string" + extensionWithDot;
							CurrentAdditionalFileInfo = null;

							SaveAsNeeded = true;
						}

						ParserGlobals.Instance.FileLog.LogInfo("Read string", "success!");
						// Tested in this order: 83 gives price editing; 86, 81 and 80 open
						// read-only with their types; anything else opens read-only as x82.
						if (_myGAEB.IsDA83() == true)
						{
							ParserGlobals.Instance.CurrentState = State.EditingPrices;
							ParserGlobals.Instance.MainFileType = InfoClass.FileLoadedType.x83;
						}
						else
						{

							if (_myGAEB.IsDA86() == true)
							{
								ParserGlobals.Instance.CurrentState = State.ReadOnlyFileOpen;
								ParserGlobals.Instance.MainFileType = InfoClass.FileLoadedType.x86;
							}
							else if (_myGAEB.IsDA81() == true)
							{
								ParserGlobals.Instance.CurrentState = State.ReadOnlyFileOpen;
								ParserGlobals.Instance.MainFileType = InfoClass.FileLoadedType.x81;
							}
							else if (_myGAEB.IsDA80() == true)
							{
								ParserGlobals.Instance.CurrentState = State.ReadOnlyFileOpen;
								ParserGlobals.Instance.MainFileType = InfoClass.FileLoadedType.x80;
							}
							else
							{
								ParserGlobals.Instance.CurrentState = State.ReadOnlyFileOpen;
								ParserGlobals.Instance.MainFileType = InfoClass.FileLoadedType.x82;
							}
						}

						// Loads the raw string and flat string item lists.
						int myosz = CountItemsFromString(input, _loadStatistics, false);
						_loadStatistics.Statistics.SetCounterAward(CounterTypeEnum.PositionsInFile, myosz);
						// The name is recomputed here instead of taken from CurrentMainFile, so it
						// is passed even when the DA84 branch cleared the main slot; the second
						// type is x84 only when an additional file name is set.
						UpdateDataContext(_loadStatistics, dotgiven ? extensionWithDot : "string" + extensionWithDot,
							InfoClass.FileLoadedType.x83,
							CurrentAdditionalFile != null ? InfoClass.FileLoadedType.x84 : InfoClass.FileLoadedType.none,
							InfoClass.GAEBType.GAEBXML, null);
						ParserGlobals.Instance.FileLog.LogInfo("UpdateDataContext success!", "string");

						loadType = InfoClass.GAEBType.GAEBXML;
					}
					else
					{
						// Reached when deserialization reports no exception but still leaves
						// _myGAEB null.
						_loadStatistics.AddFatalError("Ladefehler", null);
						string dscr = "Fehler beim Lesen des Inhaltes"
							+ "[nl]" + "Keine GAEB Daten gelesen.";
						_loadStatistics.AddFatalError(dscr, null);
						tMessage zw = new tMessage("E1100", "GAEB_XML_Handler", "GAEB_XML_Handler", "C_ReadGaebXmlString()", "Error", "Ladefehler", dscr);
						_loadStatistics.MessagesAward.AddError(zw);
					}
				}
			}
			catch (UnauthorizedAccessException ex)
			{
				_loadStatistics.AddFatalError("Ladefehler", null);
				string dscr = "Fehler beim Lesen des Inhaltes"
					+ "[nl]" + GaebXmlData.StringHelper.Message(ex, 3);
				_loadStatistics.AddFatalError(dscr, null);
				string str = input.Substring(0, Math.Min(100, input.Length));
				_loadStatistics.AddFatalError(str, null);
				tMessage zw = new tMessage("E1101", "GAEB_XML_Handler", "GAEB_XML_Handler", "C_ReadGaebXmlString()", "Error", "Ladefehler", dscr);
				_loadStatistics.MessagesAward.AddError(zw);
			}
			catch (Exception ex)
			{
				_loadStatistics.AddFatalError("Ladefehler", null);
				string dscr = "Fehler beim Lesen des Inhaltes"
					+ "[nl]" + GaebXmlData.StringHelper.Message(ex, 3);
				_loadStatistics.AddFatalError(dscr, null);
				string str = input.Substring(0, Math.Min(100, input.Length));
				_loadStatistics.AddFatalError(str, null);
				tMessage zw = new tMessage("E1102", "GAEB_XML_Handler", "GAEB_XML_Handler", "C_ReadGaebXmlString()", "Error", "Ladefehler", dscr);
				_loadStatistics.MessagesAward.AddError(zw);
			}
			return loadType;
		}
		#endregion
		#region SaveToString

		/// <summary>
		/// Requires a loaded _myGAEB. If the export throws, the exception is logged and recorded as
		/// a fatal error in loadStatistics.
		/// </summary>
		public string GetAsGAEB90String(out LoadStatistics.LoadStatistics loadStatistics)
		{
			string result = null;

			loadStatistics = null;
			try
			{
				ParserGlobals.Instance.FileLog.LogInfo("GetAsGAEB90String", "Start");

				loadStatistics = null;
				Exception resultException = null;
				// Builds the GAEB 90 export tree from the loaded data using the VAT rate center
				// and the lot setting; this also creates the statistics returned to the caller.
				GAEB90ExportRootNode root = _myGAEB.GetGAEB90Export
					(_vatRateCenter
					, InfoClassObject.TopLevelAreLots
					, out loadStatistics);
				// the export tree writes its records to a file, which is read back as the result
				string tempFile = System.IO.Path.GetTempFileName();
				// Short-circuit: the tree is written only when the export produced no fatal error,
				// so on fatal errors the result stays null.
				if (!loadStatistics.HasFatalErrors() && root.SaveToGAEB90File(tempFile, out resultException, loadStatistics))
				{
					// The file is read back in code page 850, the encoding the result string is
					// decoded with.
					result = System.IO.File.ReadAllText(tempFile, Encoding.GetEncoding("CP850"));
				}
				// Deleted whether or not the save succeeded, as long as no exception was thrown
				// before this line.
				System.IO.File.Delete(tempFile);
				// Fatal export errors take precedence over a save exception; the ...OnTop calls
				// place these messages ahead of those already recorded.
				if (loadStatistics.HasFatalErrors())
				{
					loadStatistics.AddFatalErrorOnTop("Konvertierung");
					string dscr = "Schwerer Fehler beim Konvertieren der Ausschreibung.";
					loadStatistics.AddFatalErrorOnTop(dscr);
					tMessage zw = new tMessage("E1109", "GAEB_XML_Handler", "GAEB_XML_Handler", "GetAsGAEB90String()", "Error", "Konvertierung", dscr);
					loadStatistics.MessagesAward.AddErrorOnTop(zw);
				}
				else if (resultException != null)
				{
					ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "SaveToGAEB90File", resultException);
					loadStatistics.AddFatalErrorOnTop("Konvertierung");
					string dscr = "Schwerer Fehler beim Konvertieren der Ausschreibung."
						+ "[nl]" + GaebXmlData.StringHelper.Message(resultException, 3);
					loadStatistics.AddFatalErrorOnTop(dscr);
					tMessage zw = new tMessage("E1110", "GAEB_XML_Handler", "GAEB_XML_Handler", "GetAsGAEB90String()", "Error", "Konvertierung", dscr);
					loadStatistics.MessagesAward.AddErrorOnTop(zw);
				}
				else
				{
					ParserGlobals.Instance.FileLog.LogInfo("GetAsGAEB90String", "success!");
				}
			}
			catch (Exception ex)
			{
				ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "GAEB_XML_Handler::GetAsGAEB90String()", ex);
				result = null;
				// Still null when GetGAEB90Export itself threw, so fresh statistics are created to
				// carry the error.
				if (loadStatistics == null)
				{
					loadStatistics = new LoadStatistics.LoadStatistics();
				}
				loadStatistics.AddFatalErrorOnTop("Konvertierung");
				loadStatistics.AddFatalErrorOnTop("Schwerer Fehler beim Konvertieren der Ausschreibung."
					+ "[nl]" + GaebXmlData.StringHelper.Message(ex, 3));
			}
			return result;
		}
		#endregion
		#region VERSCHIEDENE STRING TOOLS

		/// <summary>
		/// Writes each byte as two uppercase hex digits with no separator; e.g. "Ab" in UTF-8 gives
		/// "4162". GetBytes emits no preamble, so none appears in the output.
		/// </summary>
		public static string ConvertStringToHex(string input, Encoding encoding)
		{
			byte[] stringBytes = encoding.GetBytes(input);
			// Two hex characters per byte, so this capacity is the exact final length.
			StringBuilder sbBytes = new StringBuilder(stringBytes.Length * 2);
			foreach (byte b in stringBytes)
			{
				sbBytes.AppendFormat("{0:X2}", b);
			}
			return sbBytes.ToString();
		}
		/// <summary>
		/// A leading hex of the encoding's preamble is skipped unread. With Encoding.UTF8 (a 3-byte
		/// preamble), "EFBBBF4162" and "4162" both give "Ab".
		/// </summary>
		public static string ConvertHexToString(string hexInput, Encoding encoding)
		{
			int numberChars = hexInput.Length;
			byte[] preamble = encoding.GetPreamble();
			int preambleByte = 0;
			// BitConverter.ToString gives dash-separated pairs (UTF-8: "EF-BB-BF"); removing the
			// dashes allows a case-insensitive prefix match against the input.
			if (preamble != null && preamble.Length > 0 && hexInput.StartsWith(BitConverter.ToString(preamble).Replace("-", ""), StringComparison.OrdinalIgnoreCase))
			{
				// Counted in hex characters, not bytes: the 3-byte UTF-8 preamble skips 6
				// characters.
				preambleByte = preamble.Length * 2;
			}
			// The byte count excludes the skipped preamble; "EFBBBF4162" has 10 characters, minus
			// 6, giving 2 bytes.
			byte[] bytes = new byte[(numberChars - preambleByte) / 2];
			for (int i = preambleByte; i < numberChars; i += 2)
			{
				// Shifting by the preamble length maps hex position i to byte index 0, 1, ...; for
				// "EFBBBF4162", i = 6 and 8 fill bytes 0 and 1.
				bytes[(i - preambleByte) / 2] = System.Convert.ToByte(hexInput.Substring(i, 2), 16);
			}
			return encoding.GetString(bytes);
		}
		#endregion
	} // class
}
