/*
 * Holds the application-wide user settings as an object that XmlSerializer reads and writes: VAT
 * rates, currency, license keys, recent documents, Excel export flags and the update, license and
 * default-program checks. Many values are paired with an XmlIgnore "Specified" flag that records
 * whether the value was really set, and the dialog-facing nullable properties map null to "not
 * specified". Apply copies another instance into this one value by value, tracks whether anything
 * differed, and raises ApplicationSettingsChanged once at the end through ConfigurationChanged
 * when asked. AddLicenses merges license keys, and by reflection the properties marked with
 * GetFromLicenseFileAttribute. The constructor wires the recent-document manager's change callback
 * to ConfigurationChanged, so list changes also reach the settings event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Serialization;
using FenveLin;
using FenveLin.CopyProtection;
using FenveLin.Settings;
using FenveLin.Tools;

namespace WinGAEB.Settings
{
    public class ApplicationSettings : DependencyObject
    {
        #region Inner Class Definition

        /// <summary>
        /// Of these values, Apply tests only DialogToApp, and only when deciding whether the active
        /// license entry receives the new CTR address.
        /// </summary>
        public enum SettingsSetDirection
        {
            /// <summary>
            /// nichts festgelegt
            /// </summary>
            NotDefined,
            /// <summary>
            /// Einstellung von der Datei wird in die Anwendung übertragen
            /// </summary>
            FileToApp,
            /// <summary>
            /// Einstellung wird von der Anwendung zum Dialog übertragen
            /// </summary>
            AppToDialog,
            /// <summary>
            /// Einstellung wird vom Dialog zur Anwendung übertragen
            /// </summary>
            DialogToApp
        }

        #endregion

        #region  Event ConfigurationChanged

        /// <summary>
        /// ConfigurationChanged invokes this handler; XmlIgnore keeps it out of the settings file.
        /// </summary>
        [XmlIgnore]
        public SettingsChanged ApplicationSettingsChanged { get; set; }
        public delegate void SettingsChanged();

        [XmlIgnore]
        public SettingsChanged SettingsChangedCurrency { get; set; }

        #endregion

        #region  Field Declaration

        /// <summary>
        /// Backing field for CheckForUpdates; Apply writes it directly, which skips the property
        /// setter's own change event.
        /// </summary>
        private bool _checkForUpdates;

        /// <summary>
        /// Holds a date only, because the property setter truncates to Date; DateTime.MinValue
        /// stands for no recorded check.
        /// </summary>
        private DateTime _lastCheckForUpdates;

        private bool _checkForLicenses;

        #endregion

        #region Constructor

        /// <summary>
        /// Baut das Object auf
        /// </summary>
        public ApplicationSettings()
        {
            #region Initialize Fields

            // VAT gets a number but stays unspecified, so VATSettingsDialog reports null until a
            // value is set explicitly; ReducedVAT behaves the same way.
            VAT = 19.0;
            VATSpecified = false;

            ReducedVAT = 7.0;
            ReducedVATSpecified = false;
            Currency = Currency.EUR;
            CurrencyStrings = new CurrencyStrings("EUR");
            CurrenciesStrings = new List<CurrencyStrings>();

            LicenseKeys = new List<LicenseString>();
            ActiveLicenseKey = new LicenseString();

            RecentDocumentManager = new WinGAEB.Settings.RecentDocumentManager();
            ShowShortTextInTree = true;
            RibbonToolbarPosition = 0;
            // These flags are the default Excel export options; the file holds them through
            // ExcelExportOptions as space-separated names.
            ExcelExportOptionsEnum = ExportType.NIETEXTCELLS | ExportType.X80CONTENT | ExportType.KOPFTEXT | ExportType.LANGTEXT | ExportType.NONNUMBERSTOLEFT | ExportType.SUBTOTALINKOPFTEXT | ExportType.TABLEINFO;
            IsViewerOnly = false;
            UseMailAddressFromAward = false;
            X84ContainsLV = true;
            LastFileOpenFilterUsed = 3;
            FernwartungErlaubt = true;
            _checkForUpdates = true;
            _lastCheckForUpdates = DateTime.MinValue;
            LastCheckForUpdatesSpecified = false;
            _checkForLicenses = true;
            _defaultGAEBProgramCheck = true;
            DefaultGAEBProgramCheckSpecified = false;

            CTR = new CTRAddress();

            #endregion Initialize Fields

            // This line must follow the creation of RecentDocumentManager, because its
            // AddDocument, DelUnknownsDocuments and Apply then raise ApplicationSettingsChanged
            // through this handler.
            this.RecentDocumentManager.SettingsChanged += ConfigurationChanged;
        }

        #endregion

        #region Properties

        public double VAT { get; set; }
        
        [XmlIgnore]
        public bool VATSpecified { get; set; }

        /// <summary>
        /// Nullable view for the settings dialog. A value sets VAT and marks it specified, and null
        /// resets VAT to 0 and clears the flag. Example: setting 16.0 gives VAT 16.0 and a getter
        /// result of 16.0; setting null gives VAT 0 and a getter result of null.
        /// </summary>
        [XmlIgnore]
        public double? VATSettingsDialog
        {
            get
            {
                if (VATSpecified)
                {
                    return VAT;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (value.HasValue)
                {
                    VAT = value.Value;
                    VATSpecified = true;
                }
                else
                {
                    VAT = 0;
                    VATSpecified = false;
                }
            }
        }

        public double ReducedVAT { get; set; }

        [XmlIgnore]
        public bool ReducedVATSpecified { get; set; }

        /// <summary>
        /// Same null/specified mapping as VATSettingsDialog, applied to ReducedVAT and
        /// ReducedVATSpecified.
        /// </summary>
        [XmlIgnore]
        public double? ReducedVATSettingsDialog
        {
            get
            {
                if (ReducedVATSpecified)
                {
                    return ReducedVAT;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (value.HasValue)
                {
                    ReducedVAT = value.Value;
                    ReducedVATSpecified = true;
                }
                else
                {
                    ReducedVAT = 0;
                    ReducedVATSpecified = false;
                }
            }
        }

        public Currency Currency { get; set; }

        public CurrencyStrings CurrencyStrings { get; set; }

        [XmlArray(ElementName = "CurrenciesStrings")]
        [XmlArrayItem(ElementName = "CurrencyStrings")]
        public List<CurrencyStrings> CurrenciesStrings { get; set; }

        [XmlArray(ElementName = "LicenseKeys")]
        [XmlArrayItem(ElementName = "LicenseString")]
        public List<LicenseString> LicenseKeys { get; set; }

        /// <summary>
        /// Read-only count for display; XmlIgnore keeps it out of the file.
        /// </summary>
        [XmlIgnore]
        public int LicenseKeysCount { get { return LicenseKeys.Count; } }

        public LicenseString ActiveLicenseKey { get; set; }

        public bool IsViewerOnly { get; set; }

        public RecentDocumentManager RecentDocumentManager { get; set; }

        public bool ShowShortTextInTree { get; set; }

        public int RibbonToolbarPosition { get; set; }

        /// <summary>
        /// Registered as a dependency property so WPF bindings get change notification; the file
        /// stores this value only through the ExcelExportOptions string.
        /// </summary>
        public static readonly DependencyProperty ExcelExportOptionsEnumProperty = DependencyProperty.Register("ExcelExportOptionsEnum", typeof(ExportType), typeof(ApplicationSettings), new FrameworkPropertyMetadata());

        [XmlIgnore]
        public ExportType ExcelExportOptionsEnum
        {
            get { return (ExportType)GetValue(ExcelExportOptionsEnumProperty); }
            set { SetValue(ExcelExportOptionsEnumProperty, value); }
        }

        /// <summary>
        /// String form of ExcelExportOptionsEnum that XmlSerializer actually writes and reads.
        /// </summary>
        public string ExcelExportOptions
        {
            // Example: KOPFTEXT together with LANGTEXT becomes "KOPFTEXT LANGTEXT".
            get { return ExcelExportOptionsEnum.AsXmlString(); }
            set
            {
                try
                {
                    // A null, empty or whitespace-only value leaves the current flags unchanged.
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        ExportType exTy = ExportType.NOOPTIONS;

                        // The value is split on single spaces, so a double space yields an empty
                        // name that Enum.Parse rejects.
                        foreach (string str in value.Split(' '))
                        {
                            // Each name is ORed into the result; an unknown name makes Enum.Parse
                            // throw, which goes to the catch block.
                            exTy = exTy | (ExportType)Enum.Parse(typeof(ExportType), str);
                        }

                        // The assignment happens only after every name has parsed, so a failing
                        // string is logged and leaves the previous flags in place.
                        ExcelExportOptionsEnum = exTy;
                    }
                }
                catch (Exception e)
                { ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "ExcelExportOptions", e); }
            }
        }

        public bool UseMailAddressFromAward { get; set; }

        /// <summary>
        /// Eintrag existiert nach Portierung des Dialogs nicht mehr!
        /// </summary>
        public bool NoUniformPriceConfirmation
        {
            get { return false; }
            set { }
        }
        /// <summary>
        /// Gibt an, ob XmlElement-Eintrag in Datei geschrieben werden soll.
        /// Vorhandene Einträge werden nicht gelesen.
        /// </summary>
        /// <returns>immer false</returns>
        public bool ShouldSerializeNoUniformPriceConfirmation()
        { return false; }

        public int LastFileOpenFilterUsed { get; set; }

        /// <summary>
        /// Gibt an, dass KviTsB auch D86 und D91 ausgefüllt werden soll
        /// </summary>
        public bool GAEB90InsistComplTSBField { get; set; }
        /// <summary>
        /// Gibt an, ob XmlElement-Eintrag in Datei geschrieben werden soll.
        /// Vorhandene Einträge werden nicht gelesen.
        /// </summary>
        /// <returns>immer false</returns>
        public bool ShouldSerializeGAEB90InsistComplTSBField()
        { return false; }

        /// <summary>
        /// AddLicenses copies this value from license-file settings only when
        /// FernwartungErlaubtSpecified is set there.
        /// </summary>
        [GetFromLicenseFileAttribute]
        public bool FernwartungErlaubt { get; set; }

        [XmlIgnore]
        public bool FernwartungErlaubtSpecified { get; set; }

        public bool X84ContainsLV { get; set; }

        public CTRAddress CTR { get; set; }

        public string WingaebVersion { get; set; }

        public string WingaebPath { get; set; }

        /// <summary>
        /// AddLicenses copies this value from license-file settings, and the copy goes through this
        /// setter.
        /// </summary>
        [GetFromLicenseFileAttribute]
        public bool CheckForUpdates
        {
            get { return _checkForUpdates; }
            // Only a real change marks the value specified and raises ConfigurationChanged;
            // assigning the current value does neither.
            set
            {
                if (value != _checkForUpdates)
                {
                    _checkForUpdates = value;
                    CheckForUpdatesSpecified = true;
                    ConfigurationChanged();
                }
            }
        }

        [XmlIgnore]
        public bool CheckForUpdatesSpecified { get; set; }

        public DateTime LastCheckForUpdates
        {
            get { return _lastCheckForUpdates; }
            // Only the date part is kept and compared, so a second assignment on the same day
            // raises nothing. This setter does not set LastCheckForUpdatesSpecified; only Apply
            // does.
            set
            {
                if (value.Date != _lastCheckForUpdates)
                {
                    _lastCheckForUpdates = value.Date;
                    ConfigurationChanged();
                }
            }
        }

        [XmlIgnore]
        public bool LastCheckForUpdatesSpecified { get; set; }

        [GetFromLicenseFileAttribute]
        public bool CheckForLicenses
        {
            get { return _checkForLicenses; }
            // Same change-only rule as CheckForUpdates: a real change sets the Specified flag and
            // raises the event.
            set
            {
                if (value != _checkForLicenses)
                {
                    _checkForLicenses = value;
                    CheckForLicensesSpecified = true;
                    ConfigurationChanged();
                }
            }
        }

        [XmlIgnore]
        public bool CheckForLicensesSpecified { get; set; }

        /// <summary>
        /// This private auto-property serves as the backing store; XmlSerializer ignores private
        /// members, so the file sees only DefaultGAEBProgramCheck.
        /// </summary>
        private bool _defaultGAEBProgramCheck { get; set; }

        public bool DefaultGAEBProgramCheck
        {
            get { return _defaultGAEBProgramCheck; }
            // A real change marks the value specified and raises ConfigurationChanged.
            set
            {
                if (value != _defaultGAEBProgramCheck)
                {
                    _defaultGAEBProgramCheck = value;
                    DefaultGAEBProgramCheckSpecified = true;
                    ConfigurationChanged();
                }
            }
        }

        [XmlIgnore]
        public bool DefaultGAEBProgramCheckSpecified { get; set; }

        /// <summary>
        /// CopyCtlgAssign has no change logic of its own; Apply sets CopyCtlgAssignSpecified and
        /// passes the value on to the parser settings.
        /// </summary>
        public bool CopyCtlgAssign { get; set; }

        [XmlIgnore]
        public bool CopyCtlgAssignSpecified { get; set; }

        #endregion

        #region Public Methods

        /// <summary> 
        /// Überträgt persönliche Einstellungen aus dem Objekt "newSettings" in die bestehende Struktur
        /// und setzt diese ggf. um. Die Übertragungsrichtung wird durch setDirection bestimmt.
        /// </summary>
        /// <param name="newSettings"> 
        /// Objekt, dass die neuen geforderten Einstellungen enthält
        /// </param>
        /// <param name="fireChangeEvent"> 
        /// Wird diese Variable auf true gesetzt, wird ein ConfigurationChanged-Event ausgelöst, sobald
        /// eine Änderung vorgenommen wird
        /// </param>
        /// <param name="setDirection"> 
        /// gibt die Übertragungsrichtung der Einstellungen an
        /// </param>
        /// <returns> Es werden keine Werte zurückgeliefert </returns>
        public void Apply(ApplicationSettings newSettings, bool fireChangeEvent, SettingsSetDirection setDirection)
        {
            // Variablen
            bool anythingChanged = false;
            // This flag is set only when CurrencyStrings changes, so the currency notification at
            // the end of Apply goes out only then.
            bool fireSettingsChangesCurrency = false;

            // Bei fehlenden Daten Programm beenden
            if (newSettings == null)
            {
                // A null source returns at once, with no change and no event.
                return;
            }

            // VAT has three cases. If both sides are specified, a differing number is copied. If
            // only the source is specified, the number is copied and marked specified. If the
            // source is unspecified, only this side's flag is cleared and its number stays.
            if (newSettings.VATSpecified)
            {
                if (this.VATSpecified)
                {
                    if (VAT != newSettings.VAT)
                    {
                        VAT = newSettings.VAT;
                        anythingChanged = true;
                    }
                }
                else
                {
                    VAT = newSettings.VAT;
                    VATSpecified = true;
                    anythingChanged = true;
                }
            }
            else
            {
                if (VATSpecified)
                {
                    VATSpecified = false;
                    anythingChanged = true;
                }
            }

            // Same three-case handling as VAT, applied to ReducedVAT.
            if (newSettings.ReducedVATSpecified)
            {
                if (this.ReducedVATSpecified)
                {
                    if (ReducedVAT != newSettings.ReducedVAT)
                    {
                        ReducedVAT = newSettings.ReducedVAT;
                        anythingChanged = true;
                    }
                }
                else
                {
                    ReducedVAT = newSettings.ReducedVAT;
                    ReducedVATSpecified = true;
                    anythingChanged = true;
                }
            }
            else
            {
                if (ReducedVATSpecified)
                {
                    ReducedVATSpecified = false;
                    anythingChanged = true;
                }
            }

            if (Currency != newSettings.Currency)
            {
                Currency = newSettings.Currency;
                anythingChanged = true;
            }

            // A change here also arms the CurrencyChanged call that is made after the change
            // event.
            if (CurrencyStrings != newSettings.CurrencyStrings)
            {
                CurrencyStrings = newSettings.CurrencyStrings;
                anythingChanged = true;
                fireSettingsChangesCurrency = true;
            }

            // There are four cases. If both lists exist, contents are replaced when they differ.
            // If only this list exists, it is emptied and counts as changed only when it had
            // items. If only the source list exists, a new list is filled from it. If neither
            // exists, an empty list is created so the property is never left null.
            if (CurrenciesStrings != null && newSettings.CurrenciesStrings != null)
            {
                // The items are compared in order, so any differing list is taken over.
                if (!this.CurrenciesStrings.SequenceEqual(newSettings.CurrenciesStrings))
                {
                    CurrenciesStrings.Clear();
                    foreach (CurrencyStrings cSt in newSettings.CurrenciesStrings)
                    {
                        CurrenciesStrings.Add(cSt);
                    }
                    anythingChanged = true;
                }
            }
            else if (CurrenciesStrings != null && newSettings.CurrenciesStrings == null)
            {
                anythingChanged = CurrenciesStrings.Count > 0;
                this.CurrenciesStrings.Clear();
            }
            else if (CurrenciesStrings == null && newSettings.CurrenciesStrings != null)
            {
                anythingChanged = newSettings.CurrenciesStrings.Count > 0;
                this.CurrenciesStrings = new List<CurrencyStrings>();
                foreach (CurrencyStrings cSt in newSettings.CurrenciesStrings)
                {
                    CurrenciesStrings.Add(cSt);
                }
            }
            else
            {
                this.CurrenciesStrings = new List<CurrencyStrings>();
            }

            if (ExcelExportOptionsEnum != newSettings.ExcelExportOptionsEnum)
            {
                ExcelExportOptionsEnum = newSettings.ExcelExportOptionsEnum;
                anythingChanged = true;
            }

            if (X84ContainsLV != newSettings.X84ContainsLV)
            {
                X84ContainsLV = newSettings.X84ContainsLV;
                anythingChanged = true;
            }

            bool licenseStringsChanged = false;
            // The CTR address is copied with the CTRAddress copy constructor and pushed into the
            // parser's global settings. The block must run before the license-key loop, which
            // reads licenseStringsChanged.
            if (newSettings.CTR != null && CTR != newSettings.CTR)
            {
                CTR = new CTRAddress(newSettings.CTR);
                ParserGlobals.Instance.WinGAEBApplicationSettings.CTR = (CTRAddressData)CTR;
                anythingChanged = true;
                licenseStringsChanged = true;
            }
            // The key list is rebuilt through AddLicenseString, so duplicates in the source are
            // dropped. For a DialogToApp transfer with a changed CTR, the entry whose key equals
            // the source's active key receives a copy of the new address.
            if (newSettings.LicenseKeys != null && LicenseKeys != newSettings.LicenseKeys)
            {
                this.LicenseKeys.Clear();
                foreach (LicenseString ls in newSettings.LicenseKeys)
                {
                    if (setDirection == SettingsSetDirection.DialogToApp && licenseStringsChanged &&
                        ls.LicenseKey == newSettings.ActiveLicenseKey.LicenseKey)
                    {
                        ls.CTR = new CTRAddress(this.CTR);
                    }
                    AddLicenseString(ls);
                }
                anythingChanged = true;
            }
            if (ActiveLicenseKey != newSettings.ActiveLicenseKey)
            {
                ActiveLicenseKey = newSettings.ActiveLicenseKey;
                anythingChanged = true;
            }

            // RecentDocumentManager.Apply gets fireChangeEvent as well, so it can raise its own
            // change event, which reaches ApplicationSettingsChanged through the constructor
            // subscription in addition to the final event below.
            if (newSettings.RecentDocumentManager != null && this.RecentDocumentManager.Apply(newSettings.RecentDocumentManager, fireChangeEvent))
            {
                anythingChanged = true;
            }


            if (ShowShortTextInTree != newSettings.ShowShortTextInTree)
            {
                ShowShortTextInTree = newSettings.ShowShortTextInTree;
                anythingChanged = true;
            }

            if (RibbonToolbarPosition != newSettings.RibbonToolbarPosition)
            {
                RibbonToolbarPosition = newSettings.RibbonToolbarPosition;
                anythingChanged = true;
            }

            if (IsViewerOnly != newSettings.IsViewerOnly)
            {
                IsViewerOnly = newSettings.IsViewerOnly;
                anythingChanged = true;
            }

            if (UseMailAddressFromAward != newSettings.UseMailAddressFromAward)
            {
                UseMailAddressFromAward = newSettings.UseMailAddressFromAward;
                anythingChanged = true;
            }

            if (LastFileOpenFilterUsed != newSettings.LastFileOpenFilterUsed)
            {
                LastFileOpenFilterUsed = newSettings.LastFileOpenFilterUsed;
                anythingChanged = true;
            }

            // A differing value is also marked specified, so it counts as explicitly set.
            if (FernwartungErlaubt != newSettings.FernwartungErlaubt)
            {
                FernwartungErlaubt = newSettings.FernwartungErlaubt;
                FernwartungErlaubtSpecified = true;
                anythingChanged = true;
            }

            if (CheckForUpdates != newSettings.CheckForUpdates)
            {
                // Writing the backing field bypasses the setter, so no event fires per value; the
                // single event at the end covers it.
                _checkForUpdates = newSettings.CheckForUpdates;
                CheckForUpdatesSpecified = true;
                anythingChanged = true;
            }

            // This block is taken only when the source flags its date as specified. It assigns the
            // field directly, so it skips the setter's date truncation and event.
            if (newSettings.LastCheckForUpdatesSpecified && LastCheckForUpdates != newSettings.LastCheckForUpdates)
            {
                LastCheckForUpdatesSpecified = true;
                _lastCheckForUpdates = newSettings.LastCheckForUpdates;
                anythingChanged = true;
            }

            // Like the update date, this value is taken only when the source marks it specified,
            // and the field is written directly.
            if (newSettings.DefaultGAEBProgramCheckSpecified && DefaultGAEBProgramCheck != newSettings.DefaultGAEBProgramCheck)
            {
                this.DefaultGAEBProgramCheckSpecified = true;
                this._defaultGAEBProgramCheck = newSettings.DefaultGAEBProgramCheck;
                anythingChanged = true;
            }

            if (CheckForLicenses != newSettings.CheckForLicenses)
            {
                _checkForLicenses = newSettings.CheckForLicenses;
                CheckForLicensesSpecified = true;
                anythingChanged = true;
            }

            // CopyCtlgAssign follows the VAT three-case pattern, except that an unspecified source
            // leaves this side untouched.
            if (newSettings.CopyCtlgAssignSpecified)
            {
                if (CopyCtlgAssignSpecified)
                {
                    if (CopyCtlgAssign != newSettings.CopyCtlgAssign)
                    {
                        CopyCtlgAssign = newSettings.CopyCtlgAssign;
                        anythingChanged = true;
                    }
                }
                else
                {
                    CopyCtlgAssignSpecified = true;
                    CopyCtlgAssign = newSettings.CopyCtlgAssign;
                    anythingChanged = true;
                }

                // The current value is mirrored into the parser settings whenever the source
                // specifies it, even when nothing changed.
                ParserGlobals.Instance.WinGAEBApplicationSettings.CopyCtlgAssign = this.CopyCtlgAssign;
            }

            // The version string is rebuilt from the executing assembly on every call and never
            // counts as a change.
            WingaebVersion = "wingaeb xml Version " + Assembly.GetExecutingAssembly().GetName().Version;

            // A differing executable path is stored and counts as a change.
            if (WingaebPath != WinGAEBGlobals.Instance.ExePath)
            {
                WingaebPath = WinGAEBGlobals.Instance.ExePath;
                anythingChanged = true;
            }

            // Both notifications need fireChangeEvent and a detected change. With fireChangeEvent
            // false, even a currency change is not announced to the settings manager.
            if (fireChangeEvent && anythingChanged)
            {
                ConfigurationChanged();
                if (fireSettingsChangesCurrency)
                {
                    ParserGlobals.Instance.SettingsManagerBase.CurrencyChanged(CurrencyStrings);
                }
            }

            return;
            // Ende Apply
        }

        /// <summary>
        /// Übernimmt nur "active Vertragsnummern" aus einem anderem ApplicationSettings-Objekt.
        /// Es werden nur Vertragsnummern aus der Liste der Vertragsnummern übernommen.
        /// </summary>
        /// <param name="newSettings"> 
        /// Objekt, dass die neuen geforderten Einstellungen enthält 
        /// </param>
        /// <returns> true, wenn der Inhalt von newSettings evtl. relevant ist </returns>
        public bool AddLicenses(ApplicationSettings newSettings)
        {
            // Variablen
            bool anythingChanged = false;

            // Bei vorhandenen Daten ggf. ändern
            if (newSettings != null)
            {
                // Keys are only added, never removed. A new key is flagged AddedFromLicenseFile on
                // the source's own LicenseString object before it is stored.
                if (newSettings.LicenseKeys != null && newSettings.LicenseKeys.Count > 0)
                {
                    foreach (LicenseString ls in newSettings.LicenseKeys)
                    {
                        if (!LicenseKeys.Contains(ls))
                        {
                            ls.AddedFromLicenseFile = true;
                            LicenseKeys.Add(ls);
                            anythingChanged = true;
                        }
                    }
                }

                // Each public property marked GetFromLicenseFileAttribute needs a public bool
                // "<Name>Specified" partner. A value is copied only when the source flags it, and
                // is then flagged here too. Example: with CheckForUpdatesSpecified true in the
                // source, the CheckForUpdates setter runs and may raise ConfigurationChanged.
                // These copies do not affect the return value, which reports only new keys.
                PropertyInfo[] propertInfos = typeof(ApplicationSettings).GetProperties();
                foreach (PropertyInfo PInf in propertInfos)
                {
                    if (PInf.GetCustomAttributes(typeof(GetFromLicenseFileAttribute), false).Length > 0)
                    {
                        PropertyInfo PInfSpec = typeof(ApplicationSettings).GetProperty(PInf.Name + "Specified");

                        if ((bool) PInfSpec.GetValue(newSettings))
                        {
                            PInf.SetValue(this, PInf.GetValue(newSettings));
                            PInfSpec.SetValue(this, true);
                        }
                    }
                }
            }

            return anythingChanged;
        }

        /// <summary>
        /// Fügt eine neuen Lizenzschlüssel zur Liste der bekannten Lizenzschlüssel
        /// hinzu, sofern ein die die Liste noch nicht enthalten ist.
        /// </summary>
        /// <param name="newLicenseString"> 
        /// hinzuzufügender Lizenzschlüssel
        /// </param>
        /// <returns> 
        /// true, wenn der Lizenzschlüssel tatsächlich hinzugefügt wurde
        /// </returns>
        public bool AddLicenseString(LicenseString newLicenseString)
        {
            // Variablen
            bool anythingChanged = false;

            // Hinzufügen der Vertragsnummer, falls sie nicht bekannt ist
            if (newLicenseString != null)
            {
                // A null key is ignored, and duplicates, as judged by List.Contains, are skipped;
                // no event is raised here.
                if (!LicenseKeys.Contains(newLicenseString))
                {
                    LicenseKeys.Add(newLicenseString);
                    anythingChanged = true;
                }
            }

            return anythingChanged;
            //End AddLicenseString
        }

        /// <summary>
        /// Defines, what happens if any property of this class was changed.
        /// </summary>
        public void ConfigurationChanged()
        {
            // Without a subscribed handler, a change is silently not reported.
            if (ApplicationSettingsChanged != null)
            {
                ApplicationSettingsChanged();
            }
        }
        #endregion
    }
}
