using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using FenveLin.LoadStatistics;
using GaebXmlData;

namespace FenveLin.Import
{
    /// <summary>
    /// Container class for the records read from a .D84 file
    /// </summary>
    /// <remarks>
    /// Does neither contain T0 nor 00 records unless there is no other data read from the file
    /// </remarks>
    public class DA90ImportData : System.Collections.Generic.List<DA90ImportLine>
    {
        /// <summary>
        /// vat of the bidder
        /// </summary>
        private string _vat;

        /// <summary>
        /// low vat of the bidder
        /// </summary>
        private string _lowVat;

        /// <summary>
        /// number of days for the cash discount
        /// </summary>
        private string _cashDiscDays;

        /// <summary>
        /// percentage of the cash discount
        /// </summary>
        private string _cashDiscPercent;

        /// <summary>
        /// Multiline address in CR-delimited string
        /// </summary>
        private string _bidderAddress;

        // D.21 GAEB 7.93
        // AG-Daten, zwingend: freier Tex, freier Text, Auftraggeber, Strasse, PLZ,Ort,
        //      freier Text,telefon,etnsprechpartnder,Bwerbername/datum
        // AN neben 14 Mussdaten folgende 13 Kanndaten:
        private string _discAbs;
        private string _discRel;
        private string _lumpSum;
        private string _totalNet;				// Netto gesamt
        private string _totalGross;				// Brutto gesamt

        // LV-date
        private string _lvDate;

        private string _waeku;
        private string _waebez;
        private OzMask _ozMask;

        #region Properties

        public string Vat
        {
            get { return _vat; }
            set { _vat = value;}
        }

        public string LowVat
        {
            get { return _lowVat; }
            set { _lowVat = value; }
        }

        public string CashDiscDays
        {
            get { return _cashDiscDays; }
            set { _cashDiscDays = value;}
        }

        public string CashDiscPercent
        {
            get { return _cashDiscPercent; }
            set { _cashDiscPercent = value;}
        }

        public string BidderAddress
        {
            get { return _bidderAddress; }
            set { _bidderAddress = value; }
        }

        public string DiscAbs
        {
            get { return _discAbs; }
            set { _discAbs = value;}
        }

        public string DiscRel
        {
            get { return _discRel; }
            set { _discRel = value;}
        }

        public string LumpSum
        {
            get { return _lumpSum; }
            set { _lumpSum = value;}
        }

        public string TotalNet
        {
            get { return _totalNet; }
            set { _totalNet = value;}
        }

        public string TotalGross
        {
            get { return _totalGross; }
            set { _totalGross = value;}
        }


        public string LvDate
        {
            get { return _lvDate; }
            set { _lvDate = value; }
        }

        public string Waeku
        {
            get { return _waeku; }
            set { _waeku = value;}
        }

        public string Waebez
        {
            get { return _waebez; }
            set { _waebez = value;}
        }

        public OzMask OzMask
        {
            get { return _ozMask; }
            set { _ozMask = value;}
        }

        #endregion

        public DA90ImportData()
        {
            this._vat = null;
            this._lowVat = null;
            this._cashDiscDays = null;
            this._cashDiscPercent = null;
            this._bidderAddress = null;

            this._discAbs = null;     
            this._discRel= null;       
            this._lumpSum= null;    
            this._lvDate = null;

            this._waeku = null;
            this._waebez = null;
            this._ozMask = null;
        }

        /// <summary>
        /// D84 parser 
        /// </summary>
        /// <param name="fileName">name of the file to import</param>
        /// <param name="statistics">import statistics content is updated by the method based on the imported content</param>
        /// <returns>
        /// returns true if neither an exception occured nor fatal errors were detected during import
        /// </returns>
        /// <remarks>
        /// Import tries to run as long as possible ignore broken lines.
        /// 
        /// </remarks>
        public bool ReadD84FromFile(string fileName, out LoadStatistics.LoadStatistics statistics)
        {
			bool importResult = false;
			statistics = new LoadStatistics.LoadStatistics();

			Clear();

			try 
			{
				// D84-Datei im ASCII-Format einlesen und die Objekte aufbauen
				if (!File.Exists(fileName))
				{
					statistics.AddFatalError("Ladefehler");
					statistics.AddFatalError(string.Format("Konnte Datei {0} nicht finden", fileName));
					// For a relative path, the working directory is added to the message to help
					// find the lookup base.
					if (fileName.StartsWith("."))
					{
						statistics.AddFatalError(string.Format("Aktuelles Verzeichnis ist: {0}", Directory.GetCurrentDirectory()));
					}
					return false;
				}

                // set default encoding to 'ascii' because 'oem-850' encoding crashes in Windows 7
                Encoding defaultEncoding = Encoding.ASCII;
                try
                {
                    defaultEncoding = Encoding.GetEncoding("CP850");
                }
                catch
                {
                    defaultEncoding = Encoding.ASCII; // never fails!
                }

                using ( StreamReader sr = new StreamReader(fileName, defaultEncoding))
				{
					importResult = this.ReadD84FromStream(sr, statistics);
				}
                return importResult;
			}
			catch (Exception exception)
			{
				string message = string.Format("Import Fehler {0}", StringHelper.Message(exception, 3));
				statistics.AddFatalError("Ladefehler");
				statistics.AddFatalError(message);

                tMessage tempMessage = new tMessage("E1193", "Gaeb90Parser", "Gaeb90Parser", "ReadD84FromFile()", "Error", "Ladefehler", message, null);
                statistics.MessagesQuote.AddError(tempMessage);

				return false;
			}
		}

    /// <summary>
    /// counts the number of lines of a certain type in a file
    /// </summary>
    /// <param name="fileName">file to read</param>
    /// <param name="lineType">type of the line e.g. "21" or T0</param>
    /// <returns>number of lines of the given type</returns>
    public static int CountLinesFile(string fileName, string lineType)
    {
        // -1 means the file is missing or could not be read; 0 is a real count.
        int n = -1;

        try
        {
            // D84-Datei im ASCII-Format einlesen und die Objekte aufbauen
            if (!File.Exists(fileName))
            {                
                return n;
            }

            // set default encoding to 'ascii' because 'oem-850' encoding crashes in Windows 7
            Encoding defaultEncoding = Encoding.ASCII;
            try
            {
                defaultEncoding = Encoding.GetEncoding("CP850");
            }
            catch
            {
                defaultEncoding = Encoding.ASCII; // never fails!
            }

            using ( StreamReader sr = new StreamReader( fileName, defaultEncoding ))
            {
                
                string sLine = null;
                n = 0;

                while ((sLine = sr.ReadLine()) != null)
                {
                    // The line type is compared only at the start of each raw line; wrapped lines
                    // are not repaired here, unlike in the lexer.
                    if (sLine.StartsWith(lineType))
                    {
                        n++;
                    }
                }
            }
            return n;
        }
        catch (Exception
            )
        {
            return -1;
        }
    }

    /// <summary>
    /// counts the number of lines of a certainm type in a stream
    /// </summary>
    /// <param name="sr">stream</param>
    /// <param name="lineType">type of the line e.g. "21" or T0</param>
    /// <returns>number of lines of the given type</returns>
    public static int CountLinesStream(TextReader sr, string lineType)
    {
        // In contrast to CountLinesFile, an exception here returns the count reached so far, not
        // -1.
        int n = -1;

        try
        {
            String sLine;
            // Reads the stream to its end, so the same reader cannot be used afterwards without
            // repositioning it.
            n = 0;

            while ((sLine = sr.ReadLine()) != null)
            {
                if (sLine.StartsWith(lineType))
                {
                    n++;
                }
            }

            return n;
        }
        catch (Exception)
        {
            return n;
        }
    }

    /// <summary>
    /// reads an import file fromf the given stream
    /// </summary>
    /// <param name="sr">input file as stream</param>
    /// <param name="statistics">parser statistics</param>
    /// <returns>true if file read without errors</returns>
    public bool ReadD84FromStream(TextReader sr, LoadStatistics.LoadStatistics statistics)
		{
            bool importResult = false;

		   	if (sr == null)
		   	{
                string message = "ReadD84FromStream stream reader is null";
				statistics.AddFatalError("Ladefehler");
				statistics.AddFatalError(message);

				tMessage tempMessage = new tMessage("E1194", "Gaeb90Parser", "Gaeb90Parser", "ReadD84FromStrream()", "Error", "Ladefehler", message, null);
                statistics.MessagesQuote.AddError(tempMessage);

				return false;
		   	}
		   	
			try
			{
				// lineNo counts physical lines from the start of the stream, header and T lines
				// included, so it can be used in messages.
				int lineNo = 1;
				int dataLineCntTotal = 0;
				int dataPosLineCnt = 0; // lines belonging to item(s)
				int lineErrors = 0;	

				// get 0 KopfSatz
				string line = sr.ReadLine();
				while (line.StartsWith("T"))
				{
					line = sr.ReadLine();
					lineNo++;
				}
				// The mask taken from the 00 header is needed to parse every following data line;
				// if it is invalid, no data lines are read.
				_ozMask = DA90ImportLine.AnalyzeHeaderLine(line);

				if (!_ozMask.Valid)
				{
					string message = "Parsen des Linientyps \"00\" fehlgeschlagen";
					statistics.AddFatalError("Ladefehler");
					statistics.AddFatalError(message);

					tMessage tempMessage = new tMessage("E1195", "Gaeb90Parser", "Gaeb90Parser", "ReadD84FromStrream()", "Error", "Ladefehler", message, null);
                    statistics.MessagesQuote.AddError(tempMessage);

					importResult = false;
				}
				else
				{
					DA90ImportLine importLine = null;

					// read all other lines
					while ((line = sr.ReadLine()) != null)
					{
						lineNo++; 

						if (DA90ImportLine.LineIsOfInterest(line))
						{
							// have we reached a new position? if yes create new ImportData
							if (DA90ImportLine.BreaksOldObject(line))
							{
								importLine = new DA90ImportLine();
							}
							else if (DA90ImportLine.NeedsNewObject(line) || (importLine == null))
							{
								// foreign data which should belong to the old position?
								importLine = new DA90ImportLine();
							}

							DA90ImportLine.LineImportResult importStatus = DA90ImportLine.LineImportResult.ImportedNG;

							try
							{
								// An exception on one line is recorded as fatal but does not stop
								// the loop, so the rest of the file is still read.
								importStatus = importLine.FromString(line, statistics, _ozMask);
							}
							catch (Exception exception
							)
							{
								// did we have any critical issue before? if no then set basic failure message
								if (!statistics.HasFatalErrors())
								{
									statistics.AddFatalError("Ladefehler");
								}
								                                
								string message = string.Format("Import Fehler in Zeile {0} Details: {1}", lineNo, StringHelper.Message(exception, 3));
								
								statistics.AddFatalError(message);
                                tMessage tempMessage = new tMessage("E1196", "Gaeb90Parser", "Gaeb90Parser", "ReadD84FromStrream()", "Error", "Ladefehler", message, null);
                                statistics.MessagesQuote.AddError(tempMessage);

								importStatus = DA90ImportLine.LineImportResult.ImportedNG;
							}
							
							if (importStatus == DA90ImportLine.LineImportResult.ImportedOK)
							{
								// Several lines can fill the same object, so it is added to the
								// list only once, on its first successful line.
								if (!importLine.IsAdded)
								{
									Add(importLine);
									importLine.IsAdded = true;
								}

								// The result becomes true once any line is imported, even if fatal
								// errors were recorded for other lines.
								importResult = true;
								dataLineCntTotal++; 

								if (DA90ImportLine.LineIsType23(line))
								{
									dataPosLineCnt++;
								}
							}
							else if (importStatus != DA90ImportLine.LineImportResult.NotImported)
							{
								
								// The record type in the warning is the first two characters;
								// lines of interest are assumed to be at least two characters
								// long.
								string delementid = line.Substring(0, 2);
								string message = string.Format("Beim Einlesen wurde Zeile {0} (ZA{1}) nicht eingelesen", lineNo, delementid);
								statistics.AddWarning(message);

								tMessageSource source = new tMessageSource();
								source.LineNo = lineNo.ToString();

								tMessage tempMessage = new tMessage("W2187", "Gaeb90Parser", "Gaeb90Parser", "ReadD84FromStrream()", "Warning", "Zeile nicht eingelesen", message, source );
								statistics.MessagesQuote.AddWarning(tempMessage);

								lineErrors++;
							}
						} 
						else if (DA90ImportLine.LineIsFooter(line))
						{
							// The footer totals overwrite earlier values, so if there are several
							// footer lines, the last one wins.
							DA90ImportLine.Footer tempFooter = DA90ImportLine.AnalyzeFooterLine(line);

							this.Vat = tempFooter._vat;
							this.CashDiscDays = tempFooter._cashDiscDays;
							this.CashDiscPercent = tempFooter._cashDiscPercent;
							this.DiscAbs = tempFooter._discAbs;
							this.DiscRel = tempFooter._discRel;
							this.LumpSum = tempFooter._lumpSum;
							this.TotalNet = tempFooter._totalNet;
							this.TotalGross = tempFooter._totalGross;
						}
						else if (DA90ImportLine.LineIsType04(line))
						{
							this.BidderAddress = DA90ImportLine.AnalyzeLine04(line, statistics);
						}
						else if (DA90ImportLine.LineIsType01(line))
						{
							this.LvDate = DA90ImportLine.AnalyzeLine01(line);
						}
                        else if (DA90ImportLine.LineIsType08(line))
                        {
                            this.Waeku = DA90ImportLine.AnalyzeLine08short(line);
                            this.Waebez = DA90ImportLine.AnalyzeLine08long(line);
                        }

					} // while line read

					// lineNo stays 1 only if the header was the first line and nothing followed
					// it.
					if (lineNo == 1)
					{
						string message = "Es wurden nur die Kopfzeile eingelesen.";

						statistics.AddWarning(message);

						tMessage tempMessage = new tMessage("W2188", "Gaeb90Parser", "Gaeb90Parser", "ReadD84FromStrream()", "Warning", "Nur eine Zeile gelesen", message, null);
						statistics.MessagesQuote.AddWarning(tempMessage);
					}
					else if (lineNo > 1)
					{
						string message = string.Format("Es wurden {0} Zeilen eingelesen.", lineNo);

						statistics.AddInfo("Eingelesene Zeilen", message);

						tMessage tempMessage = new tMessage("I3020", "Gaeb90Parser", "Gaeb90Parser", "ReadD84FromStrream()", "Info", "Eingelesene Zeilen", message, null);
						statistics.MessagesQuote.AddInfo(tempMessage);
					}

					// A file with no data lines is a fatal error even when the header was valid.
					if (dataLineCntTotal == 0)
					{
						// add a comprehensible summary to msg
						if (!statistics.HasFatalErrors())
						{
							statistics.AddFatalError("Ladefehler");
						}
						string message = "Es wurden keine Zeilen mit Positionsdaten eingelesen.";

						statistics.AddFatalError( message);

						tMessage tempMessage = new tMessage("E1191", "Gaeb90Parser", "Gaeb90Parser", "ReadD84FromStrream()", "Error", "Ladefehler", message, null);
						statistics.MessagesQuote.AddError(tempMessage);
					}
					else if (dataLineCntTotal == 1)
					{
						string message = "Es wurden nur eine Zeile mit Positionsdaten eingelesen.";

						statistics.AddWarning(message);

						tMessage tempMessage = new tMessage("W2189", "Gaeb90Parser", "Gaeb90Parser", "ReadD84FromStrream()", "Warning", "Nur eine Zeile eingelesen", message, null);
						statistics.MessagesQuote.AddWarning(tempMessage);
					}
					else if (dataLineCntTotal > 1)
					{
						// comprehensible summary of lines
						if (dataPosLineCnt == 0)
						{
							statistics.AddInfo("Eingelesene Zeilen", string.Format("Davon enthielten {0} Daten (Allerdings keine Daten zu Leistungspositionen).", dataLineCntTotal));
						}
						else if (dataPosLineCnt == 1)
						{
							statistics.AddInfo("Eingelesene Zeilen", string.Format("Davon enthielten {0} Daten zu einer Leistungsposition.", dataLineCntTotal));
						}
						else if (dataPosLineCnt > 1)
						{
							statistics.AddInfo("Eingelesene Zeilen", string.Format("Davon enthielten {0} Daten zu {1} Leistungspositionen.", dataLineCntTotal, dataPosLineCnt));
						}
					}

					if (lineErrors == 1)
					{
						statistics.AddWarning("Beim Einlesen hatte eine Textzeile Probleme");
					}
					else if (lineErrors > 1)
					{
						statistics.AddWarning(string.Format("Beim Einlesen hatten {0} Textzeilen Probleme", lineErrors));
					}
				}
				
				return importResult;
			}
			catch (Exception exception)
			{
				statistics.AddFatalError("Ladefehler");
				string message = string.Format("Import Fehler {0}", StringHelper.Message(exception, 3));
				statistics.AddFatalError(message);

				tMessage tempMessage = new tMessage("E1192", "Gaeb90Parser", "Gaeb90Parser", "ReadD84FromStrream()", "Error", "Exception", message, null);
                statistics.MessagesQuote.AddError(tempMessage);

				return false;
			}
		} 

		/// <summary>
		/// Replaces the vat levels of the lines by the vat values of the bidder
		/// (zero level by "0", low level by the low vat, standard level by the vat)
		/// </summary>
        /// <returns>number of replaced levels</returns>
        /// <remarks>
        /// The low Vat has to be set before invoking the method
        /// </remarks>
        public int ReplaceVatLevels()
        {
            int replaced = 0;
            // Nothing is replaced unless both the standard and the low rate are set; lines then
            // keep their level codes.
            if (!string.IsNullOrEmpty(this.Vat) && !string.IsNullOrEmpty(this.LowVat))
            {
                foreach (DA90ImportLine tempImportLine in this)
                {
                    if (!string.IsNullOrEmpty(tempImportLine.Vat))
                    {
                        VatLevel tempLevel = VatLevel.None;
                        try
                        {
                            // The line's Vat holds a level name or number that Enum.Parse turns
                            // into a level. Text that cannot be parsed is logged and clears the
                            // field.
                            tempLevel = (VatLevel)Enum.Parse(typeof(VatLevel), tempImportLine.Vat);
                        }
                        catch (Exception exception)
                        {
                            tempLevel = VatLevel.None;
                            ParserGlobals.Instance.FileLog.LogException(Tools.LogLevel.Error, "DA90ImportData::ReplaceVatLevels()", exception);
                        }

                        switch (tempLevel)
                        {
                            // Unknown or None levels clear the rate and are not counted as
                            // replaced.
                            case VatLevel.None:
                            default:
                                tempImportLine.Vat = null;
                                break;

                            case VatLevel.Zero:
                                tempImportLine.Vat = "0";
                                ++replaced;
                                break;

                            case VatLevel.Low:
                                tempImportLine.Vat = this.LowVat;
                                ++replaced;
                                break;

                            case VatLevel.Standard:
                                tempImportLine.Vat = this.Vat;
                                ++replaced;
                                break;
                        }
                    }
                }
            }

            return replaced;
        }
    }
}
