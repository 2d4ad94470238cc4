using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using FenveLin;
using FenveLin.Settings;
using System.Runtime.Serialization;

namespace WinGAEB.Settings
{
	/// <summary>
	/// Manages the loading and saving of the settings <see cref="FenveLin.Settings.ApplicationSettings"/> and 
	/// <see cref="FenveLin.Settings.PrinterSettings"/>
	/// </summary>
	public class SettingsManager
	{
		#region Constants

		/// <summary>
		/// Der Dateiname der Einstellungsdatei
		/// </summary>
		private const string SettingsFileName = "wingaebSettings.xml";

        /// <summary>
        /// Der Dateiname der zusätzlichen Lizenzdatei
        /// </summary>
        private const string AdditionalLicensesFileName = "wingaebLizenz.xml";

		/// <summary>
		/// Der Dateiname der Drucker-Einstellungsdatei
		/// </summary>
		private const string PrintSettingsFileName = "wingaebPrintSettingsV12.xml";

		#endregion Constants

		/// <summary>
		/// Der Pfad zu wingaeb.exe, endet mit "\"
		/// </summary>
		public static readonly string ExePath;

		/// <summary>
		/// Der Pfad zum Programmverzeichnis unter ProgramData, endet mit "\"
		/// </summary>
		public static readonly string ProgramFilesPath;

        /// <summary>
        /// Der Pfad zur zusätzlichen Lizenzdatei neben wingaeb.exe
        /// </summary>
        public static readonly string AdditionalLicensesPath;
 
        /// <summary>
		/// Der Pfad zu den App Data von wingaebXML
		/// </summary>
		public static readonly string WingaebDataRootPath;

		/// <summary>
		/// Der originale Pfad zu den App Data von wingaebXML, bis zur WinGAEB-Version 4.0.0.53 relevant.
		/// </summary>
		public static readonly string OldWingaebDataRootPath;


        /// <summary>
        /// Der Pfad zu den Musterdateien im persönlichen Verzeichnis
        /// </summary>
        public static readonly string PersonalSamplesPath;

        
        /// <summary>
        /// Der Pfad zu den Musterdateien neben wingaeb.exe
        /// </summary>
        public static readonly string PrecheckSamplesPath;

        /// <summary>
        /// Der Pfad zu den Musterdateien unter ProgramData
        /// </summary>
        public static readonly string DefaultSamplesPath;

		/// <summary>
		/// Die im Musterdatei-Verzeichnis zu vermutenden Dateien
		/// </summary>
		public static readonly string[] Samples;


        /// <summary>
        /// Der Pfad zur Einstellungsdatei in der kopierbaren Datei im Windows-Programmverzeichnis
        /// </summary>
        public static readonly string DefaultSettingsPath;

		/// <summary>
		/// Der Pfad zur Einstellungsdatei
		/// </summary>
		public static readonly string SettingsPath;

        /// <summary>
        /// Der Originale Pfad zur Einstellungsdatei
        /// In der Version 4.0.0.54 wird der Pfad in den Pfad für die 5.0 geändert.
        /// </summary>
        public static readonly string OldSettingsPath;

		/// <summary>
		/// Der Pfad zur Drucker-Einstellungsdatei
		/// </summary>
		public static readonly string PrintSettingsPath;

		/// <summary>
		/// Die geladenen aktuellen Einstellungen
		/// </summary>
		private ApplicationSettings _winGAEBSettings;

		/// <summary>
		/// Die geladenen aktuellen Druckereinstellungen
		/// </summary>
		private PrinterSettingsV12 _winGAEBPrinterSettings;

		/// <summary>
		/// Die zukünftige MessageBox-Nachricht, falls keine Einstellungen geladen werden können
		/// </summary>
		public string MessageBoxMessage { get; set; }

		/// <summary>
		/// Die zukünftige MessageBox-Überschrift, falls keine Einstellungen geladen werden können
		/// </summary>
		public string MessageBoxCaption { get; set; }

        /// <summary>
        /// Default constructor for SettingsManager class
        /// </summary>
        public SettingsManager()
        {
            // Both objects are created once and never replaced. The handlers below write each
            // change to disk, so every change triggers a save.
            _winGAEBSettings = new ApplicationSettings();
            _winGAEBPrinterSettings = new PrinterSettingsV12();

            _winGAEBSettings.ApplicationSettingsChanged += SaveApplicationSettings;
            _winGAEBPrinterSettings.SettingsChanged += SavePrintSettings;

            MessageBoxMessage = null;
            MessageBoxCaption = null;
        }

		/// <summary>
		/// Static Constructor, <see cref="Path"/> für weitere Infos
		/// </summary>
		static SettingsManager()
		{
			// Every path here ends with a separator, so file names can be appended directly. For
			// example, ExePath plus wingaebSettings.xml gives the template path.
			ExePath = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + Path.DirectorySeparatorChar;

			// The shared directory is built from the %programdata% environment variable and is
			// common to all users.
			string programFilesPath = Environment.GetEnvironmentVariable("programdata") + Path.DirectorySeparatorChar +
				@"wingaeb" + Path.DirectorySeparatorChar + "wingaeb xml" + Path.DirectorySeparatorChar;

			ProgramFilesPath = programFilesPath;

            AdditionalLicensesPath = ExePath + AdditionalLicensesFileName;

            // The per-user settings live under the roaming AppData folder. OldWingaebDataRootPath
            // keeps the earlier folder name under AppData.
            WingaebDataRootPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\wingaeb\wingaeb xml" + Path.DirectorySeparatorChar;
			OldWingaebDataRootPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\SchnittstelleBAU\wingaeb xml" + Path.DirectorySeparatorChar;
            PersonalSamplesPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\wingaeb\Musterdateien" + Path.DirectorySeparatorChar;
            PrecheckSamplesPath = ExePath + @"Musterdateien" + Path.DirectorySeparatorChar;
            DefaultSamplesPath = ProgramFilesPath + @"Musterdateien" + Path.DirectorySeparatorChar;
			Samples = new[]
			          	{
			          		"Anlage.pdf",
			          		"Skizze.TIF",
			          		"Anlage.doc",
			          		"Muster Kostenansatz.d82",
			          		"Muster Anfrage.d83",
			          		"Muster Anfrage.d84",
			          		"Muster Kostenansatz.x82",
			          		"Muster Anfrage.x83",
			          		"Muster Anfrage.x84",
			          		"Muster Auftrag.d86",
			          		"Muster Auftrag.x86",
			          		"Muster Leistungsbeschreibung.d81",
			          		"Muster Leistungsbeschreibung.x81",
			          		"Muster Nebenangebot.d85",
			          		"Muster Nebenangebot.x85",
                            "Muster BIM-LV-Container.mmc"
			          	};

            // The template lies beside the exe. The file that is actually loaded and saved is
            // SettingsPath under AppData.
            DefaultSettingsPath = ExePath + SettingsFileName;
			SettingsPath = WingaebDataRootPath + SettingsFileName;
            OldSettingsPath = OldWingaebDataRootPath + SettingsFileName;
            PrintSettingsPath = WingaebDataRootPath + PrintSettingsFileName;
        }

#region Properties

        /// <summary>
        /// Receives the <see cref="ApplicationSettings"/>
        /// </summary>
		public ApplicationSettings WinGAEBApplicationSettings
        {
			get { return _winGAEBSettings; }
        }

		/// <summary>
		/// Receives the <see cref="PrinterSettings"/>
		/// </summary>
		public PrinterSettingsV12 WinGAEBPrinterSettings
		{
			get { return _winGAEBPrinterSettings; }
			set
			{
				// Do not call the event here and do not change the member!
				_winGAEBPrinterSettings.Apply( value, true, true);
		    }
		}

		/// <summary>
		/// True wenn sowohl eine MessageBoxMessage als auch eine MessageBoxCaption vorhanden sind.
		/// </summary>
		public bool HasErrorMessage
		{
			get { return MessageBoxMessage != null && MessageBoxCaption != null; }
		}

        #endregion Properties

		/// <summary>
		/// Zeigt die Meldung, dass keine Einstellungsdatei geladen werden konnte und somit Standard angezeigt werden
		/// </summary>
		public void ShowMessageBox()
		{
			// A message is shown only when both text and caption were set by a failed load.
			if (HasErrorMessage)
			{
				MessageBox.Show(MessageBoxMessage, MessageBoxCaption);
			}
		}

        /// <summary>
        /// Versucht die Einstellungsdatei und Druckereinstellungsdatei zu laden.
        /// Misslingt dies werden Standardeinstellungen vorgenommen.
        /// </summary>
        /// <returns>True wenn eine Einstellungsdatei geladen wurde (nach Defekt, Standard was auch immer)</returns>
        public bool LoadSettings()
        {
            bool defectFile = false;
            // This is the first-run case: there is no per-user file yet. A settings file placed
            // next to the exe serves as the template.
            if (!File.Exists(SettingsPath))
            {
                if(File.Exists(DefaultSettingsPath))
                {
                    try
                    {
                        LoadApplicationSettings(DefaultSettingsPath);

                        // An empty currency list gets the default currencies, so the currency
                        // selection is never empty.
                        if (_winGAEBSettings.CurrenciesStrings.Count == 0)
                        {
                            foreach (var understandedCurrency in CurrencyStrings.DefaultCurrencies())
                            {
                                _winGAEBSettings.CurrenciesStrings.Add(new CurrencyStrings(understandedCurrency));
                            }
                        }

                        ApplicationSettings AdditionalLicences = LoadAdditionalLicenses();

                        if (AdditionalLicences != null)
                        {
                            _winGAEBSettings.AddLicenses(AdditionalLicences);
                        }
                        // Writing to SettingsPath means the next start takes the per-user branch
                        // below and no longer reads the template.
                        SaveApplicationSettings();
                    }
                    catch (Exception) // Einstellungsdatei defekt, backup anlegen
                    {
                        string defectFileName = DefaultSettingsPath + ".defect";
                        try
                        {
                            if (File.Exists(defectFileName))
                            {// existierende Datei löschen, bevor es verwendet wird.
                                // File.Move throws if the target already exists, so an older backup is
                                // removed first and only the latest broken file is kept.
                                File.Delete(defectFileName);
                            }
                            // Moving the file away, rather than copying it, keeps the recursive
                            // LoadSettings call below from reading it again. Without a per-user file,
                            // that call then falls through to built-in defaults.
                            File.Move(DefaultSettingsPath, defectFileName);
                            defectFile = true;
                        }
                        catch (Exception)
                        {
                            // The template cannot be moved aside, so the built-in defaults and the
                            // licenses beside the exe apply directly, as with no template.
                            SetDefaultSettingsWithAdditionalLicenses();
                        }
                        MessageBoxMessage = "Die Einstellungsdatei ist defekt und kann nicht geladen werden. Es werden die Standardeinstellungen verwendet.";
                        MessageBoxCaption = "Fehler";
                    }
                }
                else
                {
                    // With no template either, the built-in defaults apply. Licenses from the file
                    // beside the exe are still merged in.
                    SetDefaultSettingsWithAdditionalLicenses();
                }
            }
			
			// lade die Einstellungsdatei
			else
			{
                try
                {
                    LoadApplicationSettings(SettingsPath);

                    // The file is rewritten only when currencies were filled in or AddLicenses
                    // reports new keys. An unchanged file is left untouched.
                    bool neededNewSettings = false;
                    if (_winGAEBSettings.CurrenciesStrings.Count == 0)
                    {
                        foreach (var understandedCurrency in CurrencyStrings.DefaultCurrencies())
                        {
                            _winGAEBSettings.CurrenciesStrings.Add(new CurrencyStrings(understandedCurrency));
                        }
                        neededNewSettings = true;
                    }

                    ApplicationSettings AdditionalLicences = LoadAdditionalLicenses();
                    if (AdditionalLicences != null)
                    {
                        if(_winGAEBSettings.AddLicenses(AdditionalLicences))
                        {
                            neededNewSettings = true;
                        }
                    }
                    if (neededNewSettings)  // write the new settings
                    {
                        SaveApplicationSettings();
                    }
				}

                // Einstellungsdatei defekt, defekte Datei sichern
                catch (Exception) 
                {
                    string defectFileName = SettingsPath + ".defect";

                    if (File.Exists(defectFileName)) // existierende Datei löschen, bevor es verwendet wird.
                    { 
                        File.Delete(defectFileName);
                    }
                    // After this move SettingsPath is gone, so the recursive pass below takes the
                    // first-run branch.
                    File.Move(SettingsPath, defectFileName);
                    defectFile = true;
                    MessageBoxMessage = "Die Einstellungsdatei ist defekt und kann nicht geladen werden.\r\nEs werden die Standardeinstellungen verwendet." + string.Format(CultureInfo.CurrentCulture, "\r\nDie defekte Datei wurde gesichert unter: \r\n{0}", defectFileName);
                    MessageBoxCaption = "Fehler";                    
                }
			}
			
			// lädt die Druckereinstellungsdatei
            if (!File.Exists(PrintSettingsPath))
            {
                // With no printer file, the defaults are written at once, so later starts load
                // them from disk.
                SetWinGAEBPrinterSettingsDefault();
                SavePrintSettings();
            }
            else
            {
                try
                {
                    LoadPrinterSettings();
                }
                catch  // Druckereinstellungsdatei defekt, defekte Datei sichern
                {
                    string defectPrintPrefsFileName = PrintSettingsPath + ".defect";
                    if (File.Exists(defectPrintPrefsFileName))
                    { // existierende Datei löschen, bevor es verwendet wird.
                        File.Delete(defectPrintPrefsFileName);
                    }
                    // This is the same name as defectPrintPrefsFileName. After the move, the
                    // recursive pass writes fresh printer defaults.
                    File.Move(PrintSettingsPath, PrintSettingsPath + ".defect");
                    defectFile = true;
                    MessageBoxMessage = "Die Druckeinstellungsdatei ist defekt und kann nicht geladen werden. Es werden die Standardeinstellungen verwendet.";
                    MessageBoxCaption = "Fehler";
                }
            }

            // Bei einer defekten Datei soll erneut alles gelesen werden, da bei die defekte Datei kopiert wurde. So können die intakten Dateien
            // gelesen werden
            if (defectFile)
            {
                // Each broken file has already been moved to ".defect", so the second pass no
                // longer finds it and takes a default branch instead. That is why the recursion
                // ends. It also reloads the printer settings, and MessageBoxMessage keeps the text
                // of the last failure found.
                LoadSettings();
            }

            // The result is always true. Problems are reported only through MessageBoxMessage and
            // MessageBoxCaption.
            return true;
        }

		

        /// <summary>
        /// Sets the built-in defaults, merges the licenses from the file beside the exe and saves
        /// the result as the per-user settings file.
        /// </summary>
        private void SetDefaultSettingsWithAdditionalLicenses()
        {
            SetWinGAEBApplicationSettingsDefault();

            ApplicationSettings AdditionalLicences = LoadAdditionalLicenses();

            if (AdditionalLicences != null)
            {
                _winGAEBSettings.AddLicenses(AdditionalLicences);
            }
            SaveApplicationSettings();
        }

        /// <summary>
        /// Versucht die Lizenzdatei zu lesen.
        /// </summary>
        /// <returns></returns>
		public static ApplicationSettings LoadAdditionalLicenses()
		{
			ApplicationSettings settings = null;
			if (File.Exists(AdditionalLicensesPath))
			{
				try
				{
					settings = LoadSettingsFile(AdditionalLicensesPath);
					// A license file that has no keys, or an empty key list, is treated exactly as
					// if the file were missing.
					if (settings?.LicenseKeys == null || settings.LicenseKeysCount == 0)
					{
						settings = null;
					}
				}
				catch (Exception x)
				{
					// This only reports the problem. settings stays null, so loading goes on
					// without extra licenses.
					MessageBox.Show(string.Format(CultureInfo.CurrentCulture, "Problem beim Laden der Lizenzdatei \"{0}\":\r\n{1}",
						AdditionalLicensesPath, GaebXmlData.StringHelper.Message(x, 3)), "Fehler");
				}
			}
			return settings;
		}

        /// <summary>
		/// Versucht die Einstellungsdatei zu laden und somit xml-Applicationsettings zu setzen
		/// </summary>
		/// <param name="settingsPath">Der Pfad zur nachzuladenden Datei</param>
		private void LoadApplicationSettings(string settingsPath)
        {
            ApplicationSettings loadedSettings = null;

            loadedSettings = LoadSettingsFile(settingsPath);

            // A value of 0 counts as never set and is replaced by 3, the GAEB file entry, which is
            // the third filter entry.
            if (loadedSettings != null && loadedSettings.LastFileOpenFilterUsed == 0)
            {
                loadedSettings.LastFileOpenFilterUsed = 3; // Die Gaeb-Datei, 3ter Eintrag
            }
            _winGAEBSettings.Apply(loadedSettings, false, ApplicationSettings.SettingsSetDirection.FileToApp);
        }

		private static ApplicationSettings LoadSettingsFile(string settingsPath)
		{
			ApplicationSettings loadedSettings = null;
			try
			{
				XmlTextReader reader = new XmlTextReader(settingsPath);
                // DTDs are ignored, so a DOCTYPE in the file is neither processed nor fatal.
                reader.DtdProcessing = DtdProcessing.Ignore;

                using (reader)
				{
					// The XmlSerializer uses the data-contract namespace as its default namespace.
					// SaveApplicationSettings must use the same string, otherwise files written by
					// one could not be read by the other.
					const string n = "http://schemas.datacontract.org/2004/07/WinGAEB.Settings";
					XmlSerializer serializer = new XmlSerializer(typeof(ApplicationSettings), n);
					loadedSettings = serializer.Deserialize(reader) as ApplicationSettings;
				}
			}
			catch (Exception e)
			{
				// Errors are reported here and turned into a null result, so callers never see the
				// exception. LoadAdditionalLicenses reads null as "no licenses".
				MessageBox.Show(GaebXmlData.StringHelper.Message(e, 3), "Fehler beim Öffnen der Datei \"" + settingsPath + "\"",
								MessageBoxButton.OK, MessageBoxImage.Hand);
				return null;
			}
			return loadedSettings;
		}

		/// <summary>
		/// Versucht die Einstellungsdatei zu speichern
		/// </summary>
		public void SaveApplicationSettings()
		{
			try
			{
				// The writer overwrites SettingsPath completely on every save. Failures are only
				// shown and never rethrown.
				using (XmlTextWriter writer = new XmlTextWriter(SettingsPath, Encoding.UTF8))	// XmlTextWriter für Einrückung etc.
				{
					writer.Formatting = Formatting.Indented;
				
					const string n = "http://schemas.datacontract.org/2004/07/WinGAEB.Settings";
					XmlSerializer serializer = new XmlSerializer(typeof(ApplicationSettings), n);
					serializer.Serialize(writer, _winGAEBSettings);
					writer.Close();
				}
			} catch (Exception e)
			{
				MessageBox.Show(e.Message, "Fehler");
			}          
        }

		/// <summary>
		/// Versucht die Drucker-Einstellungsdatei zu laden
		/// </summary>
		public void LoadPrinterSettings()
		{
            // Unlike LoadSettingsFile, this method lets exceptions escape, and LoadSettings relies
            // on that to detect a broken file.
            XmlTextReader reader = new XmlTextReader(PrintSettingsPath);
            reader.DtdProcessing = DtdProcessing.Ignore;

            using (reader)
			{
                DataContractSerializer deserializer = new DataContractSerializer( typeof(PrinterSettingsV12));
                // With verifyObjectName true, the root element must match the PrinterSettingsV12
                // data contract, otherwise ReadObject throws and LoadSettings backs the file up.
                PrinterSettingsV12 ps = (PrinterSettingsV12)deserializer.ReadObject(reader, true);
                _winGAEBPrinterSettings.Apply(ps, false, true);
                reader.Close();
			}
		}

		/// <summary>
		/// Versucht die Drucker-Einstellungsdatei zu speichern
		/// </summary>
		public void SavePrintSettings()
		{
			try
			{
				using (XmlTextWriter writer = new XmlTextWriter(PrintSettingsPath, Encoding.UTF8))
				{
					writer.Formatting = Formatting.Indented;

					PrinterSettingsV12 ps = _winGAEBPrinterSettings;
					DataContractSerializer serializer = new DataContractSerializer(typeof(PrinterSettingsV12));
					serializer.WriteObject(writer, ps);												
					writer.Close();
				}
			} catch (Exception e)
			{
				MessageBox.Show(e.Message, "Fehler");
			}			
		}

		/// <summary>
		/// Setzt die <see cref="WinGAEBApplicationSettings"/> auf Standardwerte.
		/// </summary>
		public void SetWinGAEBApplicationSettingsDefault()
		{
			_winGAEBSettings.VAT = 19;
			_winGAEBSettings.X84ContainsLV = true;
			_winGAEBSettings.ExcelExportOptionsEnum = ExportType.Einheitspreis | ExportType.ErstMenge | ExportType.GesamtBetrag | ExportType.ZweitMenge
				| ExportType.X83_LB_Texte | ExportType.X84_LV; //318
			_winGAEBSettings.LastFileOpenFilterUsed = 3;

			// Currencies are appended and not cleared first, so calling this twice gives
			// duplicates.
			foreach (var understandedCurrency in CurrencyStrings.DefaultCurrencies())
			{
				_winGAEBSettings.CurrenciesStrings.Add(new CurrencyStrings(understandedCurrency));
			}
		}

		/// <summary>
		/// Setzt die <see cref="WinGAEBPrinterSettings"/> auf Standardwerte
		/// </summary>
		public void SetWinGAEBPrinterSettingsDefault()
		{
			_winGAEBPrinterSettings.LVPart = 1;
			_winGAEBPrinterSettings.BlanketPrint = false;
			_winGAEBPrinterSettings.PreliminaryRemarksBegin = true;	
			_winGAEBPrinterSettings.PreliminaryRemarksEnd = true;
			_winGAEBPrinterSettings.SignatureLineEnd = false;
		}

		/// <summary>
		/// Setzt die von der LV ausgegebene Währung im <see cref="Settings"/> des <see cref="SettingsManager"/>
		/// </summary>
		/// <param name="value">Die LVCurrency, die von der LV ausgegeben wird</param>
		public void SetCurrencyFromLV(CurrencyStrings value)
		{
			_winGAEBSettings.CurrencyStrings = value;
		}
	}
}
