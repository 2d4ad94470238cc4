/*
 * Works out a GAEB file's format from its first characters, and processes loaded GAEB data in
 * several ways: a check that the file extension fits the loaded exchange phase, a text export for
 * Excel, a HeaderData summary, GAEB 90 parsing, and string-to-string conversions. The FileType
 * overloads form a chain: path, then stream, then string, then the private test. Each step narrows
 * the input and turns exceptions into FILETYPE_UNKNOWN plus the out exception. The C_ methods
 * first read a main GAEB XML string with C_ReadGaebXmlString and stop if it reports none. They
 * then load a second string through C_LoadAdditionalOffer and serialize a reduced result from
 * _myGAEB. They share _myGAEB, _loadStatistics, the ParserGlobals.Instance singleton and the
 * static tgGAEB._counter, so they change state that outlives one call.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using System.Linq;
using System.Diagnostics;
using GaebXmlData;
using FenveLin.Import;
using FenveLin.ImExport;

namespace FenveLin
{
    public partial class GAEB_XML_Handler {

        #region Properties + Funktionen

        /// <summary>
        /// Versucht den Dateityp anhand der ersten Zeilen zu bestimmen.
        /// </summary>
        /// <param name="sFirstLine">die Überschrift der Datei</param>
        /// <param name="sFileString">die ersten Zeilen der Datei</param>
        /// <returns>ein benannter Dateityp</returns>
        public static string FileType(string filePath, out Exception exception) {
            // Cleared before the try, so a null exception after the call means the type was worked
            // out without an exception.
            exception = null;
            try {
                // Opened read-only and disposed when the stream overload returns; that overload
                // catches its own read errors, so this catch mostly sees open failures such as a
                // missing file or denied access.
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read)) {
                    return FileType(fs, out exception);
                }
            } catch (Exception e) {
                exception = e;
                return FILETYPE_UNKNOWN;
            }
        }

        /// <summary>
        /// Reads the first FILETYPE_SEARCH_CHARS characters; the stream is left open.
        /// </summary>
        public static string FileType(Stream stream, out Exception exception) {
            exception = null;
            try {
                // detectEncodingFromByteOrderMarks is true, so a byte order mark picks the
                // decoding; leaveOpen is true, so disposing the reader does not close the caller's
                // stream, whose position has still moved forward.
                using (StreamReader sr = new StreamReader(stream, System.Text.Encoding.UTF8, true, 1024, true)) {
                    char[] buffer = new char[FILETYPE_SEARCH_CHARS];
                    // ReadBlock keeps reading until the buffer is full or the stream ends, so
                    // count is below FILETYPE_SEARCH_CHARS only for short input; an empty stream
                    // gives count 0 and an empty string, which ends as FILETYPE_UNKNOWN.
                    int count = sr.ReadBlock(buffer, 0, buffer.Length);
                    return FileType_S(new string(buffer, 0, count), out exception);
                }
            } catch (Exception e) {
                exception = e;
                return FILETYPE_UNKNOWN;
            }
        }

        /// <summary>
        /// Entry point for content already in memory; a null fileContent throws on Length, which
        /// the catch turns into FILETYPE_UNKNOWN with the exception set.
        /// </summary>
        public static string FileType_S(string fileContent, out Exception exception) {
            exception = null;
            try {
                // Cut to the same prefix length the stream overload reads, so strings and files
                // are judged alike; markers past this limit are never seen.
                string start = fileContent.Length > FILETYPE_SEARCH_CHARS ? fileContent.Substring(0, FILETYPE_SEARCH_CHARS) : fileContent;
                // A U+FEFF left at the front of decoded text would make the StartsWith tests below
                // fail, so it is removed first.
                start = start.TrimStart('\uFEFF');
                // Split always returns at least one element, so [0] is safe; it holds the text
                // before the first CR or LF, or the whole prefix when there is no line break.
                string firstLine = start.Split(new char[] { '\r', '\n' })[0];
                return FileType(firstLine, start);
            } catch (Exception e) {
                exception = e;
                return FILETYPE_UNKNOWN;
            }
        }

        /// <summary>
        /// The branches are tried in order and the first match wins: GAEB 90 markers on the first
        /// line, the GAEB 2000 header, an XML declaration, then a CSV header; anything else stays
        /// FILETYPE_UNKNOWN.
        /// </summary>
        private static string FileType(string sFirstLine, string sFileString) {
            string ret = FILETYPE_UNKNOWN;
            if (sFileString.Length < 10) {
                ret = FILETYPE_UNKNOWN;
            }
            // Only the first line is tested, for a start of "00" followed by spaces and "8", or
            // "T0".
            if (sFirstLine.StartsWith("00        8") || sFirstLine.StartsWith("T0")) {
                ret = FILETYPE_GAEB90;
            } else if (sFileString.StartsWith("#begin[GAEB]")) {
                ret = FILETYPE_GAEB2000;
            } else if (sFirstLine.Contains("<?xml version=\"1.0\"")) {
                // Default for XML in which neither a GAEB nor a CONTRACT tag shows up in the
                // prefix.
                ret = FILETYPE_OTHERXML;
                // A plain substring test, so any tag starting with "<GAEB" counts, e.g.
                // "<GAEBInfo".
                if (sFileString.Contains("<GAEB")){
                    if (sFileString.Contains("<QtyDeterm") || sFileString.Contains("xmlns=\"http://www.gaeb.de/GAEB_DA_XML/DA31")){
                        ret = FILETYPE_GAEBXML_X31;
                    } else {
                        ret = FILETYPE_GAEBXML;
                    }
                }else if (sFileString.Contains("<CONTRACT")) {
                    ret = FILETYPE_SAPXML;
                }
            } else if (sFileString.StartsWith("Hierarchie")) {
                // CSV is recognized only when the text begins with "Hierarchie".
                ret = FILETYPE_GAEBCSV;
            }
            return ret;
        }
		
        /// <summary>
        /// Reports whether the file extension fits the exchange phase of the loaded _myGAEB; with
        /// no loaded data, or no phase test answering true, the result is a match.
        /// </summary>
        public MatchReturn CurrentFileTypeMatchesExtension(string filePath) {
            // MatchReturn is a value type, so all its fields are assigned before the local is
            // used; the start is match true with empty extension and type.
            MatchReturn ret;
            ret._match = true;
            ret._extension = "";
            ret._type = "";

            // Upper-casing makes ".x83" and ".X83" compare equal; a path without extension gives
            // "", which fails every list below.
            string extension = Path.GetExtension(filePath).ToUpper();
            if (_myGAEB != null) {
                // The first phase test that answers true decides; the Z variants (83Z, 84Z, 86ZE,
                // 86ZR) are tested ahead of their base phase.
                if (_myGAEB.IsDA81() == true ) {
                    if (extension == ".X81" || extension == ".D81") {
                        ret._match = true;
                    } else {
                        ret._match = false;
                        // On a mismatch the extension is returned without its dot, e.g. DA 86
                        // loaded and "lv.x83" gives _match false, _extension "X83", _type "DA 86".
                        ret._extension = extension.TrimStart(new char[] {'.' });
                        ret._type = "DA 81";
                    }
                } else if (_myGAEB.IsDA82() == true ) {
                    if (extension == ".X82" || extension == ".D82") {
                        ret._match = true;
                    } else {
                        ret._match = false;
                        ret._extension = extension.TrimStart(new char[] {'.' });
                        ret._type = "DA 82";
                    }
                } else if (_myGAEB.IsDA83Z() == true ) {
                    if (extension == ".X83Z") {
                        ret._match = true;
                    } else {
                        ret._match = false;
                        ret._extension = extension.TrimStart(new char[] {'.' });
                        ret._type = "DA 83Z";
                    }
                } else if (_myGAEB.IsDA83()  == true ) {
                    // Besides .X83 and .D83, DA 83 data also accepts .X84.
                    if (extension == ".X83" || extension == ".X84" || extension == ".D83") {
                        ret._match = true;
                    } else {
                        ret._match = false;
                        ret._extension = extension.TrimStart(new char[] {'.' }) ;
                        ret._type = "DA 83";
                    }
                } else if (_myGAEB.IsDA84Z() == true ) {
                    if (extension == ".X84Z") {
                        ret._match = true;
                    } else {
                        ret._match = false;
                        ret._extension = extension.TrimStart(new char[] {'.' });
                        ret._type = "DA 84Z";
                    }
                } else if (_myGAEB.IsDA84()  == true ) {
                    if (extension == ".X84" || extension == ".D84") {
                        ret._match = true;
                    } else {
                        ret._match = false;
                        ret._extension = extension.TrimStart(new char[] {'.' });
                        ret._type = "DA 84";
                    }
                } else if (_myGAEB.IsDA85()   == true ) {
                    if (extension == ".X85" || extension == ".D85") {
                        ret._match = true;
                    } else {
                        ret._match = false;
                        ret._extension = extension.TrimStart(new char[] {'.' });
                        ret._type = "DA 85";
                    }
                } else if (_myGAEB.IsDA86ZE() == true ) {
                    if (extension == ".X86ZE") {
                        ret._match = true;
                    } else {
                        ret._match = false;
                        ret._extension = extension.TrimStart(new char[] {'.' });
                        ret._type = "DA 86ZE";
                    }
                } else if (_myGAEB.IsDA86ZR() == true ) {
                    if (extension == ".X86ZR") {
                        ret._match = true;
                    } else {
                        ret._match = false;
                        ret._extension = extension.TrimStart(new char[] { '.' });
                        ret._type = "DA 86ZR";
                    }
                } else if (_myGAEB.IsDA86() == true ) {
                    if (extension == ".X86" || extension == ".D86") {
                        ret._match = true;
                    } else {
                        ret._match = false;
                        ret._extension = extension.TrimStart(new char[] { '.' });
                        ret._type = "DA 86";
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Writes the loaded data as a text export, optionally copies an .xls template next to it
        /// and starts Excel; statistics collects fatal errors and the return is false on any
        /// failure.
        /// </summary>
        public bool ExcelExport(string filePath, ExportType toExport, bool additionalXls, bool startExcel, out LoadStatistics.LoadStatistics statistics) {
          bool bRet = false;

          statistics = new LoadStatistics.LoadStatistics( );

          string extension = Path.GetExtension(filePath);
          // The comparison is case-sensitive: only ".txt", ".TXT" and ".csv" are kept, so e.g.
          // "lv.xlsx" or "lv.CSV" becomes "lv.txt" in the same folder.
          if (extension != ".txt" && extension != ".TXT" && extension != ".csv") {
            filePath = Path.GetDirectoryName(filePath) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(filePath) + ".txt";
          }

          if (_myGAEB != null) {
            // Aufmaß berücksichtigen bei allen Exporten
            ExportOrder order = new ExportOrder(toExport);
            // When an additional file has been loaded, the export also carries offer data.
            if(!String.IsNullOrEmpty(_currentAdditionalFile)) {
              order.OfferRelevantData = true;
            }
            // The out argument replaces the statistics object created above, so the errors added
            // below go into the one GetExcelExport returns.
            ExcelExportData exportData = _myGAEB.GetExcelExport(order, out statistics);
            Exception ex = null;
            exportData.FillCounters();
            bRet = exportData.SaveToFile(filePath, toExport, out ex);
            // An exception reported by SaveToFile overrides whatever bool it returned.
            if (ex != null) {
              bRet = false;
              statistics.AddFatalError("ExcelExport");
              statistics.AddFatalError(ex.Message);
            }
          } else {
            statistics.AddFatalError("ExcelExport");
            statistics.AddFatalError("No Data to export");
          }

          // The template step runs only after the text file was written.
          if (bRet == true) {
            if (additionalXls == true) {
              // The template "Export.def" is looked up beside the executable and copied under the
              // export's name with .xls, e.g. "C:\out\lv.txt" gives "C:\out\lv.xls"; an existing
              // .xls is overwritten.
              string filePathXls = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + Path.DirectorySeparatorChar + "Export.def";
              string exportFile = Path.GetDirectoryName(filePath) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(filePath) + ".xls";
              if (File.Exists(filePathXls)) {
                try {
                  File.Copy(filePathXls, exportFile, true);
                  if (startExcel == true) {
                    // The path is quoted so spaces survive; if Excel cannot be started the catch
                    // marks the export as failed, although the copy already exists.
                    Process.Start("excel.exe", "\"" + exportFile + "\"");
                  }
                } catch(Exception e) {
                  statistics.AddFatalError("ExcelExport");
                  statistics.AddFatalError(e.Message);
                  bRet = false;
                }
              } else {
                // A missing template makes the result false even though the text export succeeded.
                statistics.AddFatalError("ExcelExport");
                statistics.AddFatalError(filePathXls + " existiert nicht");
                bRet = false;
              }
            }
          }

          return bRet;
        }

        // zur Übergabe an Unterprogramm: Abschluss
        public HeaderData GetHeaderData() {
          // Stays null unless MyGAEB, its Award and AwardInfo all exist, so callers must handle a
          // null result.
          HeaderData headerDataObject = null;
          if(MyGAEB != null && MyGAEB.Award != null && MyGAEB.Award.AwardInfo != null) {
            headerDataObject = new HeaderData();
            // Leistungsverzeichnis
            if (MyGAEB.PrjInfo != null && MyGAEB.PrjInfo.NamePrj != null && MyGAEB.PrjInfo.NamePrj.Length > 0) {
              headerDataObject.NameLv = MyGAEB.PrjInfo.NamePrj;
            } 
            if (MyGAEB.PrjInfo != null && MyGAEB.PrjInfo.LblPrj != null && MyGAEB.PrjInfo.LblPrj.Length > 0) {
              headerDataObject.LblPrj = MyGAEB.PrjInfo.LblPrj;
            }
            if (MyGAEB.PrjInfo != null && MyGAEB.PrjInfo.Descrip != null && MyGAEB.PrjInfo.Descrip.Items != null && MyGAEB.PrjInfo.Descrip.Items.Length > 0) {
              // The description items are turned into a string array with struck-through text
              // suppressed, passing the object from GetDummy rather than _loadStatistics.
              headerDataObject.Descrip = MyGAEB.PrjInfo.Descrip.Strings(LoadStatistics.LoadStatistics.GetDummy(), null, tgspan.SuppressStrikeThrough.Suppress).ToArray( );
            }

            // Auftraggeber
            if (MyGAEB.Award != null) {
              headerDataObject.OwnAddress = MyGAEB.AGAddress;
              headerDataObject.RequesterAddresses = MyGAEB.RequesterAddresses;
              headerDataObject.CTRAddress = MyGAEB.ANAddress;
              headerDataObject.CnstSiteAddresses = MyGAEB.CnstSiteAddresses;
              headerDataObject.NotifSiteAddresses = MyGAEB.NotifSiteAddresses;
            }

            // Rechnungsaussteller
            if (MyGAEB.Award != null && MyGAEB.Award.AwardInfo != null) {
              // The *Specified flags mark which optional values were actually set, so a consumer
              // can tell a missing value from a default one.
              if (String.IsNullOrEmpty(MyGAEB.Award.AwardInfo.Cat) == false) {
                headerDataObject.Cat = EnumConverter.ConvertFromAwardInfoCat(MyGAEB.Award.AwardInfo.Cat);
                headerDataObject.CatSpecified = true;
              }
              if (MyGAEB.Award.AwardInfo.SpecialTypeSpecified) {
                headerDataObject.SpecialCat = EnumConverter.Convert(MyGAEB.Award.AwardInfo.SpecialType);
                headerDataObject.SpecialCatSpecified = true;
              }
              if (MyGAEB.Award.AwardInfo.Cur != null && MyGAEB.Award.AwardInfo.Cur.Length > 0) {
                headerDataObject.Currency = MyGAEB.Award.AwardInfo.Cur;
              }
              if (MyGAEB.Award.AwardInfo.CurLbl != null && MyGAEB.Award.AwardInfo.CurLbl.Length > 0) {
                headerDataObject.CurrencyLong = MyGAEB.Award.AwardInfo.CurLbl;
              }
            }

            if(this.VatRateCenter != null) {
              // A null rate becomes 0, any other value is cast to double; with no VatRateCenter
              // both rates keep their defaults.
              headerDataObject.LowVatRate = VatRateCenter.LowVatRate == null ? 0 : (double)VatRateCenter.LowVatRate;
              headerDataObject.HighVatRate = VatRateCenter.HighVatRate == null ? 0 : (double)VatRateCenter.HighVatRate;
            }

            // Zeiten
            if (MyGAEB.GAEBInfo != null && MyGAEB.GAEBInfo.DateSpecified) {
              headerDataObject.BidDate = MyGAEB.GAEBInfo.DateAsDateTime;
              headerDataObject.BidDateSpecified = true;
            }
            if (MyGAEB.Award != null && MyGAEB.Award.AwardInfo != null) {
              if (MyGAEB.Award.AwardInfo.OpenDateSpecified) {
                headerDataObject.OpenDate = MyGAEB.Award.AwardInfo.OpenDateField;
                headerDataObject.OpenDateSpecified = true;

                // The opening time is copied only inside the opening-date branch, so a time
                // without a date is dropped.
                if (MyGAEB.Award.AwardInfo.OpenTimeSpecified) {
                  headerDataObject.OpenTime = MyGAEB.Award.AwardInfo.OpenTimeField;
                  headerDataObject.OpenTimeSpecified = true;
                }
              }

              if (MyGAEB.Award.AwardInfo.EvalEndSpecified) {
                headerDataObject.EvalEnd = MyGAEB.Award.AwardInfo.EvalEndField;
                headerDataObject.EvalEndSpecified = true;
              }
              if (MyGAEB.Award.AwardInfo.SubmLoc != null && MyGAEB.Award.AwardInfo.SubmLoc.Length > 0) {
                headerDataObject.SubmLoc = MyGAEB.Award.AwardInfo.SubmLoc;
              }

              if (MyGAEB.Award.AwardInfo.CnstStartSpecified) {
                headerDataObject.CnstStart = MyGAEB.Award.AwardInfo.CnstStartField;
                headerDataObject.CnstStartSpecified = true;
              }

              if (MyGAEB.Award.AwardInfo.CnstEndSpecified) {
                headerDataObject.CnstEnd = MyGAEB.Award.AwardInfo.CnstEndField;
                headerDataObject.CnstEndSpecified = true;
              }

              if (MyGAEB.Award.AwardInfo.CnstEndSpecified) {
                headerDataObject.CnstEnd = MyGAEB.Award.AwardInfo.CnstEndField;
                headerDataObject.CnstEndSpecified = true;
              }
            }


            if (MyGAEB.PrjInfo != null) {
              if(MyGAEB.PrjInfo.BidCommPermSpecified) {
                // Three states: Yes gives true, any other specified value gives false, unspecified
                // gives null; without PrjInfo the default stays.
                if(MyGAEB.PrjInfo.BidCommPerm == tgYesNo.Yes) {
                  headerDataObject.BidCommPerm = true;
                } else {
                  headerDataObject.BidCommPerm = false;
                }
              } else {
                headerDataObject.BidCommPerm = null;
              }
            }

            // Lot flag and price split info come from InfoClassObject, which has to be set when
            // this runs.
            if (InfoClassObject.TopLevelAreLots == true) {
              headerDataObject.TopLevelAreLots = true;
            } else { 
              headerDataObject.TopLevelAreLots = false;
            }
            headerDataObject.PriceSplitInfo = InfoClassObject.PriceSplitInfo;
          }
          return headerDataObject;
        }

        #region Neue Aufruf-Methoden (für von außen Laden)

        #region Lader für gaeb90-Dateien

        // Neue Lademethode
        public bool LoadGAEB90LV(string fileName, out Gaeb90Parser obj, out Exception exception, LoadStatistics.LoadStatistics loadStatistics) {
            // Reads a GAEB 90 file with a Gaeb90Lexer/Gaeb90Parser pair and returns the Parse
            // result; any exception gives false with exception set.
            bool ret = false;
            exception = null;
            obj = null;
            try {
                using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
                    var enc = System.Text.Encoding.ASCII;
                    try {
                        // If the code page lookup throws, ASCII is used, which turns bytes above
                        // 127 into '?'.
                        enc = System.Text.Encoding.GetEncoding("CP850");
                    } catch {
                        enc = System.Text.Encoding.ASCII;
                    }
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(fs, enc)) {
                        Gaeb90Lexer lexer = new Gaeb90Lexer(sr);
                        // obj is assigned before Parse, so the caller gets the parser back even
                        // when Parse returns false or throws.
                        obj = new Gaeb90Parser(lexer, loadStatistics);
                        ret = obj.Parse();
                        sr.Close();
                    }
                    fs.Close();
                }
            } catch (Exception e) {
                exception = e;
                return false;
            }
            return ret;
        }

        // Neue Lademethode
        public bool LoadGAEB90LV_S(string fileContent, out Gaeb90Parser obj, out Exception exception, LoadStatistics.LoadStatistics loadStatistics) {
            bool ret = false;
            exception = null;
            obj = null;
            try {
                // The content is already decoded text, so no code page step is needed here.
                using ( System.IO.StringReader sr = new System.IO.StringReader(fileContent) ) {
                    Gaeb90Lexer lexer = new Gaeb90Lexer(sr);
                    obj = new Gaeb90Parser(lexer, loadStatistics);
                    ret = obj.Parse();
                    sr.Close();
                }
            } catch (Exception e) {
                exception = e;
                return false;
            }
            return ret;
        }

        #endregion

        #region c-Methoden (für die Labor-Aufstellung)
        /// <summary>
        /// Liest eine GAEB-XML-Datei im String und gibt sie reduziert als XML-String zurück.
        /// Die Kinder der Hierarchieknoten werden komplett entfernt.
        /// Die Leistungspositionen werden entfernt.
        /// Es ist egal, ob die Datei eine X83 oder eine X86 ist.
        /// </summary>
        public string  C_GaebXmlToReducedXml(string input, string extensionWithDot) {
            // The static counter on tgGAEB is shared by every instance, so each conversion resets
            // it to 1 before reading.
            GaebXmlData.tgGAEB._counter = 1;
            string ret = null;
            try {
                // none means the input could not be read as GAEB XML; then nothing is serialized
                // and null is returned.
                InfoClass.GAEBType gaebType = C_ReadGaebXmlString(input, extensionWithDot);
                if(gaebType != InfoClass.GAEBType.none) {
                    // The global parser state is set before the reduction, and it stays set after
                    // this method returns.
                    ParserGlobals.Instance.CurrentState = State.ReadOnlyFileOpen;
                    InfoClass infoClass = new InfoClass(_loadStatistics, new VatRateCenter(), _myGAEB.MainFileType, InfoClass.FileLoadedType.none, gaebType);
                    GaebXmlData.tgGAEB reducedGAEB = _myGAEB.GetReducedXML(_loadStatistics, infoClass);
                    reducedGAEB.GAEBBackup = null;
                    // Always written with the 200407 namespace, whatever namespace the input had.
                    ret = reducedGAEB.Serialize("http://www.gaeb.de/GAEB_DA_XML/200407");
                }

            }catch(Exception ex) {
                _loadStatistics.AddFatalError("Ladefehler");
                string msg = "Fehler beim Laden der Ausschreibung als string\"[nl]" +  ex.Message ;
                _loadStatistics.AddFatalError(msg);
                LoadStatistics.tMessage meldung = new LoadStatistics.tMessage("E1080", "GAEB_XML_Handler",
                 "GAEB_XML_Handler", "C_GaebXmlToReducedXml()", "Error", "Ladefehler", msg);
                _loadStatistics.MessagesAward.AddError(meldung);
            }
            return ret;
        }

        /// <summary>
        /// Liest eine GAEB-Datei im GAEB-XML-Format vom Typ X86 und eine vom Typ X31 und gibt das Ergebnis formatiert als String zurück
        /// </summary>
        public string C_GaebXml86And31ToReducedX31(string input86, string input31) {
            // Order matters: the X86 string becomes the main data, its quantities are zeroed, and
            // only then is the X31 string loaded on top of it as additional content.
            string ret = null;
            try {
                InfoClass.GAEBType gaebTypeX86 = C_ReadGaebXmlString(input86, ".x86");
                if (gaebTypeX86 != InfoClass.GAEBType.none) {
                    ParserGlobals.Instance.CurrentState = State.EditingQuantities;
                    _myGAEB.ZeroQty(_loadStatistics);
                    LoadStatistics.LoadStatistics loadStatisticsNEU = C_LoadAdditionalOffer(input31);
                    // Both branches merge the additional statistics; a fatal error only skips the
                    // export, so ret stays null.
                    if (loadStatisticsNEU.HasFatalErrors()) {
                        _loadStatistics.AddAllStats(loadStatisticsNEU);
                    } else {
                        _loadStatistics.AddAllStats(loadStatisticsNEU);

                        InfoClass infoClass = new InfoClass(_loadStatistics, new VatRateCenter(), _myGAEB.MainFileType, InfoClass.FileLoadedType.none, gaebTypeX86);

                        string path = null;
                        // GetX31 gets true and a null path by reference; the X31 object it returns
                        // is what gets serialized.
                        GaebXmlX31Data.tgGAEBQD gaebX31 = _myGAEB.GetX31(true, ref path);

                        ret = gaebX31.Serialize();
                    }
                  
                }
            }catch(Exception ex) {
                _loadStatistics.AddFatalError("Ladefehler");
                _loadStatistics.AddFatalError("Fehler beim Laden von Auftrag und Aufmaß string");
                _loadStatistics.AddFatalError(ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// Liest 2 Dateien vom Format X86. Die erste (Änderung) wird mit der zweiten (Änderungsvorschlag) gemerged und die Mergings ausgewertet.
        /// Je nach Dateityp und Merge-Ergebnis werden die folgenden Aktionen ausgeführt.
        /// Neu; GLN, Gaeb-ID und ProjectNo: neue Ausgabedatei vom Typ X83
        /// Neu; GLN, Gaeb-ID, aber ProjectNo ist anders: neu ausschreiben, da Kolludieren der GAEB-IDs
        /// Änderung vom Versender: neuer DA86 mit changed , zusätzlichen Positionen dann als changed = "add" , und gelöschten Positionen dann als changed = "delete"
        /// Änderung vom Empfänger: neuer DA86 wo alles mögliche gemerged wird wie bereits umgesetzt (wird noch aus der alten XML-Struktur weitergeführt, Feldnamen o.ä. möglicherweise verändert)
        /// Merging von 2 Angeboten von Bietern: auch ein neuer DA86 wie oben
        /// </summary>
        /// <param name="input86Old">Der alter GAEB-Inhalt</param>
        /// <param name="input86New">Der neue GAEB-Inhalt</param>
        /// <returns>der neue GAEB-Inhalt</returns>
        public string C_GaebXml86And86ToReducedX86(string input86Old, string input86New) {
            string ret = null;
            GaebXmlData.tgGAEB._counter = 1;
            // MergeOrders is added to the global arguments and not removed in this method, so it
            // stays set for later calls.
            ParserGlobals.Instance.AppArgs |= ApplicationArguments.MergeOrders;
            try {
                // The new content is read as the main data and the old content is loaded on top of
                // it, the reverse of the parameter order.
                InfoClass.GAEBType gaebTypeX86New = C_ReadGaebXmlString(input86New, ".x86");
                if (gaebTypeX86New != InfoClass.GAEBType.none) {
                    ParserGlobals.Instance.CurrentState = State.EditingQuantities;
                    LoadStatistics.LoadStatistics loadStatisticsX86Old = C_LoadAdditionalOffer(input86Old);
                    if (loadStatisticsX86Old.HasFatalErrors()) {
                        _loadStatistics.AddAllStats(loadStatisticsX86Old);
                    } else {
                        _loadStatistics.AddAllStats(loadStatisticsX86Old);

                        InfoClass infoClass = new InfoClass(_loadStatistics, new VatRateCenter(), _myGAEB.MainFileType, InfoClass.FileLoadedType.none, gaebTypeX86New);
                        // Unlike C_GaebXmlToReducedXml, IDs are kept through the reduction.
                        infoClass.ConserveIDs = true;
                        GaebXmlData.tgGAEB reducedGAEB = _myGAEB.GetReducedXML(_loadStatistics, infoClass); 
                        ret = reducedGAEB.Serialize("http://www.gaeb.de/GAEB_DA_XML/200407");
                    }

                }
            }catch(Exception ex) {
                _loadStatistics.AddFatalError("Ladefehler");
                _loadStatistics.AddFatalError("Fehler beim Laden von Auftrag und Aufmaß als string");
                _loadStatistics.AddFatalError(ex.Message);
            }
            return ret; 
        }

        /// <summary>
        /// Liest eine Ausschreibung vom Format X83 und ein Angebot vom Format X84 und gibt das Angebot als X84-String zurück.
        /// </summary>
        /// <param name="input83">Die Ausschreibung als GAEB-Inhalt</param>
        /// <param name="input84">Das Angebot als GAEB-Inhalt</param>
        /// <returns>der neue GAEB-Inhalt</returns>
        public string C_GaebXml83And84ToReducedX84(string input83, string input84) {
            string ret = null;
            try {
                // The tender (X83) becomes the main data and the offer (X84) is loaded on top of
                // it; GetX84 then builds the offer from the combined data.
                InfoClass.GAEBType gaebTypeX83 = C_ReadGaebXmlString(input83, ".x83");
                if (gaebTypeX83 != InfoClass.GAEBType.none) {
                    LoadStatistics.LoadStatistics loadStatisticsX84 = C_LoadAdditionalOffer(input84);
                    if (loadStatisticsX84.HasFatalErrors()) {
                        _loadStatistics.AddAllStats(loadStatisticsX84);
                    } else {
                        _loadStatistics.AddAllStats(loadStatisticsX84);
                        InfoClass infoClass = new InfoClass(_loadStatistics, new VatRateCenter(), _myGAEB.MainFileType, InfoClass.FileLoadedType.none, gaebTypeX83);
                        GaebXmlData.tgGAEB reducedGAEB = _myGAEB.GetX84(true, _loadStatistics);
                        reducedGAEB.GAEBBackup = null;
                        ret = reducedGAEB.Serialize("http://www.gaeb.de/GAEB_DA_XML/200407");
                    }

                }
            }catch(Exception ex) {
                // Exceptions leave ret null and are recorded as fatal errors plus message E1082 in
                // MessagesAward.
                _loadStatistics.AddFatalError("Ladefehler");
                string msg = "Fehler beim Laden von Ausschreibung und Angebot als string\"[nl]" +  ex.Message ;
                _loadStatistics.AddFatalError(msg);
                LoadStatistics.tMessage meldung = new LoadStatistics.tMessage("E1082", "GAEB_XML_Handler",
                 "GAEB_XML_Handler", "C_GaebXml83And84ToReducedX84()", "Error", "Ladefehler", msg);
                _loadStatistics.MessagesAward.AddError(meldung);
            }
            return ret; 
        }

        /// <summary>
        /// Records how many characters were read, both as general info and as message I3024 in
        /// MessagesQuote; a null statistics object is skipped.
        /// </summary>
        private static void AddCharCountToLoadStatistics(LoadStatistics.LoadStatistics loadStatistics, int charCount) {
          if(loadStatistics != null) {
            string msg = String.Format("Es wurden {0} Zeichen eingelesen.", charCount);
            loadStatistics.AddInfo("Eingelesene Daten zusätzlicher XML String", msg);
            LoadStatistics.tMessage meldung = new LoadStatistics.tMessage("I3024", "GAEB_XML_Handler",
             "GAEB_XML_Handler", "C_LoadAdditionalOffer()", "info", "Eingelesene Zeichen", msg);
            loadStatistics.MessagesQuote.AddInfo(meldung);
          }
        }

        /// <summary>
        /// Einlesen des String als Aufmaß-Datei und Rückgabe der eingelesen Datei.
        /// </summary>
        /// <param name="fileContent"></param>
        /// <returns>die eingelesene Aufmaß-Datei als Objekt</returns>
        public LoadStatistics.LoadStatistics C_LoadAdditionalOffer(string fileContent, string fileName = null) {
            // Works out the type of the string and hands it to the matching loader, returning that
            // loader's statistics; a null fileContent throws here, outside any try.
            LoadStatistics.LoadStatistics ret = new LoadStatistics.LoadStatistics();
            // hier Zeichenanzahl vom "fileContent" übergeben
            AddCharCountToLoadStatistics(ret, fileContent.Length);

            Exception ex = null;
            string fileType = FileType_S(fileContent, out ex);

            // Every rejection below adds the "Ladefehler" fatal error, a detail text and one coded
            // message (E1083 to E1089) to MessagesQuote.
            if(ex != null) {
                ret.AddFatalError("Ladefehler");
                string mes = "Fehler beim Lesen der GAEB-Struktur als String\"[nl]" +  ex.Message ;
                ret.AddFatalError(mes);
                LoadStatistics.tMessage meldung = new LoadStatistics.tMessage("E1083", "GAEB_XML_Handler",
                 "GAEB_XML_Handler", "C_LoadAdditionalOffer()", "Error", "Ladefehler", mes);
                ret.MessagesQuote.AddError(meldung);
            }else if(fileType == FILETYPE_UNKNOWN) {
                ret.AddFatalError("Ladefehler");
                string msg = "Fehler beim Lesen der GAEB-Struktur als String\"[nl]" + "Der Dateityp wird nicht unterstützt.";
                ret.AddFatalError(msg);
                LoadStatistics.tMessage meldung = new LoadStatistics.tMessage("E1084", "GAEB_XML_Handler", "GAEB_XML_Handler", "C_LoadAdditionalOffer()", "Error", "Ladefehler", msg);
                ret.MessagesQuote.AddError(meldung);
            }else if (fileType == FILETYPE_GAEB90) {
                // GAEB 90 is refused while an editable DA86 is being loaded; otherwise it is read
                // via OpenD84String only when main data exists, and with no main data ret keeps
                // just the count and no error.
                if (ParserGlobals.Instance.LoadingEditableDA86) {
                    ret.AddFatalError("Ladefehler");
                    string msg = "Fehler beim Lesen der GAEB-Struktur als String\"[nl]" + "GAEB 90 Dateien werden an dieser Stelle nicht unterstützt.";
                    ret.AddFatalError(msg);
                    LoadStatistics.tMessage meldung = new LoadStatistics.tMessage("E1085", "GAEB_XML_Handler", "GAEB_XML_Handler", "C_LoadAdditionalOffer()", 
                        "Error", "Ladefehler", msg);
                    ret.MessagesQuote.AddError(meldung);
                } else if (_myGAEB != null) {
                    ret = OpenD84String(fileContent, fileName);
                    AddCharCountToLoadStatistics(ret, fileContent.Length);
                }
            }else if (fileType == FILETYPE_GAEB2000) {
                ret.AddFatalError("Ladefehler");
                string msg = "Fehler beim Lesen der GAEB-Struktur als String\"[nl]" + "Der Dateityp GAEB 2000 wird nicht unterstützt.";
                ret.AddFatalError(msg);
                LoadStatistics.tMessage meldung = new LoadStatistics.tMessage("E1086", "GAEB_XML_Handler", "GAEB_XML_Handler", "C_LoadAdditionalOffer()", "Error", 
                    "Ladefehler", msg);
                ret.MessagesQuote.AddError(meldung);
                // For GAEB 2000 the file name, or "from String" when none is given, and the
                // version are also kept in _badFileInformation.
                _badFileInformation.FileName = fileName ?? "from String";
                _badFileInformation.GaebVersion = FILETYPE_GAEB2000;
            }else if (fileType == FILETYPE_OTHERXML || fileType == FILETYPE_SAPXML) {
                ret.AddFatalError("Ladefehler");
                string msg = "Fehler beim Lesen der GAEB-Struktur als String\"[nl]" + "Es ist keine GAEB XML Datei.";
                ret.AddFatalError(msg);
                LoadStatistics.tMessage meldung = new LoadStatistics.tMessage("E1087", "GAEB_XML_Handler", "GAEB_XML_Handler", "C_LoadAdditionalOffer()", "Error", "Ladefehler", msg);
                ret.MessagesQuote.AddError(meldung);
            }else if (fileType == FILETYPE_GAEBCSV) {
                // CSV is refused in both modes; the branches differ only in message code, E1088 or
                // E1089.
                if (ParserGlobals.Instance.LoadingEditableDA86) {
                    ret.AddFatalError("Ladefehler");
                    string msg = "Fehler beim Lesen der GAEB-Struktur als String\"[nl]" + "CSV / TXT Dateien werden an dieser Stelle nicht unterstützt.";
                    ret.AddFatalError(msg);
                    LoadStatistics.tMessage meldung = new LoadStatistics.tMessage("E1088", "GAEB_XML_Handler", "GAEB_XML_Handler", "C_LoadAdditionalOffer()", "Error", "Ladefehler", msg);
                    ret.MessagesQuote.AddError(meldung);
                } else {
                    ret.AddFatalError("Ladefehler");
                    string msg = "Fehler beim Lesen der GAEB-Struktur als String\"[nl]" + "CSV / TXT Dateien werden an dieser Stelle nicht unterstützt.";
                    ret.AddFatalError(msg);
                    LoadStatistics.tMessage meldung = new LoadStatistics.tMessage("E1089", "GAEB_XML_Handler", "GAEB_XML_Handler", "C_LoadAdditionalOffer()", "Error", "Ladefehler", msg);
                    ret.MessagesQuote.AddError(meldung);
                }
            }else if (ParserGlobals.Instance.LoadingEditableDA86) {
                if (fileType == FILETYPE_GAEBXML) {
                    ret = OpenChangedX86String(fileContent);
                    AddCharCountToLoadStatistics(ret, fileContent.Length);
                } else {
                    // FILETYPE_GAEBXML_X31
                    ret = OpenX31String(fileContent);
                    AddCharCountToLoadStatistics(ret, fileContent.Length);
                }
            } else {
                ret = OpenX84String(fileContent, fileName);
                AddCharCountToLoadStatistics(ret, fileContent.Length);
            }
            // Content read from a string carries no file name unless the caller passes one, so the
            // empty string is stored then.
            if(ret != null) {
                // Content read from a string has no file name unless the caller gives one.
                ret.Last_file_loaded = fileName ?? "";
            }
            return ret;
        }

        #endregion


        #endregion


        #endregion Properties

    } // GAEB_XML_Handler

} // FenveLin
