using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using FenveLin.CopyProtection;
using GaebXmlData;
using WinGAEB.Settings;

namespace WinGAEB.CopyProtection
{
    /// <summary>
    /// Holds the known licence keys and the active one. A key becomes active only when it passes
    /// its checksum, its time limit and the version check; without such a key there is no active
    /// key and the application is the viewer.
    /// </summary>
    public class LicenseManager : INotifyPropertyChanged
    {
        private LicenseKey _activeLicenseKey;
        private readonly List<string> _messages = new List<string>();
        private bool _newKeyRegistered;

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<LicenseKey> Licenses { get; } = new ObservableCollection<LicenseKey>();

        /// <summary>
        /// A key that does not pass the check is not taken; the active key is then null.
        /// </summary>
        public LicenseKey ActiveLicenseKey
        {
            get { return _activeLicenseKey; }
            set
            {
                _activeLicenseKey = CheckKey(value) == null ? value : null;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ActiveLicenseKey"));
            }
        }

        /// <summary>
        /// Reads the stored keys. A key given with -k counts for this session only and comes
        /// before the stored active key.
        /// </summary>
        public void LoadLicenses(string commandLineLicense)
        {
            ApplicationSettings settings = WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings;

            Licenses.Clear();
            foreach (LicenseString licenseString in settings.LicenseKeys)
            {
                AddToLicenses(new LicenseKey(licenseString));
            }

            LicenseKey activeKey = null;
            if (!string.IsNullOrWhiteSpace(commandLineLicense))
            {
                activeKey = TakeKey(new LicenseKey(commandLineLicense.TrimEnd('\r', '\n')) { CommandLineKey = true });
            }
            if (activeKey == null && !string.IsNullOrWhiteSpace(settings.ActiveLicenseKey?.LicenseKey))
            {
                activeKey = TakeKey(new LicenseKey(settings.ActiveLicenseKey));
            }

            ActiveLicenseKey = activeKey;
            if (ActiveLicenseKey != null)
            {
                WinGAEBGlobals.Instance.GlobalCopyProtection.CurrentKey = ActiveLicenseKey;
            }
        }

        public bool HasMessage()
        {
            return _messages.Count > 0 || _newKeyRegistered;
        }

        /// <summary>
        /// Shows the collected messages once. With offerLicenseView a newly registered key is
        /// reported in the box that can open the licence dialog.
        /// </summary>
        public void ShowMessage(WinGAEBMainWindow owner, bool offerLicenseView)
        {
            if (_messages.Count > 0)
            {
                MessageBox.Show(owner, string.Join(Environment.NewLine, _messages), "Lizenz");
                _messages.Clear();
            }

            if (_newKeyRegistered)
            {
                _newKeyRegistered = false;
                if (offerLicenseView)
                {
                    new MessageBoxCustomButtons(owner).ShowDialog();
                }
                else
                {
                    MessageBox.Show(owner, "Ihr Programm wurde mit einem neuen Lizenzschlüssel registriert", "Lizenz");
                }
            }
        }

        /// <summary>
        /// Takes the key from the vendor block of the opened file. It replaces no own key other
        /// than a portal licence. Without an owner (no UI) it counts for this session only,
        /// otherwise it is registered in the settings.
        /// </summary>
        public bool ReadLicenseFromVendorBlock(WinGAEBMainWindow owner, tgGAEB gaeb, FenveLin.LoadStatistics.LoadStatistics statsToAddErrors)
        {
            string licenseText = gaeb?.VendorBlock?.LicenseKey;
            if (string.IsNullOrWhiteSpace(licenseText))
            {
                return false;
            }

            LicenseKey key = new LicenseKey(licenseText.Trim());
            string refusal = CheckKey(key);
            if (refusal != null)
            {
                if (statsToAddErrors != null)
                {
                    statsToAddErrors.AddError(refusal);
                }
                else
                {
                    _messages.Add(refusal);
                }
                return false;
            }

            if (ActiveLicenseKey == null || ActiveLicenseKey.IsPortalLicense)
            {
                RegisterKey(key, owner != null);
            }
            return true;
        }

        /// <summary>
        /// Asks the licence server for the current licence of the given one. Only a key that
        /// passes the check is registered.
        /// </summary>
        public void LookForLicenseOnServer(string message)
        {
            string answer = Task.Run(() => LicenseServerRequester.GetLicenseAsync(message)).Result;
            if (string.IsNullOrWhiteSpace(answer))
            {
                _messages.Add("Auf dem Lizenzserver wurde keine Lizenz gefunden.");
                return;
            }

            LicenseKey key = new LicenseKey(answer.Trim());
            string refusal = CheckKey(key);
            if (refusal == null)
            {
                RegisterKey(key, true);
            }
            else
            {
                _messages.Add(key.ValidLicense ? refusal : "Vom Lizenzserver konnte keine gültige Lizenz geladen werden.");
            }
        }

        /// <summary>
        /// Null when the key may be used, otherwise the reason why not. A portal licence runs at
        /// most MaxPortalKeyRuntimeDays; one that reaches further is refused.
        /// </summary>
        public static string CheckKey(LicenseKey key)
        {
            if (key == null)
            {
                return "Kein Lizenzschlüssel.";
            }
            if (!key.ValidLicense)
            {
                return string.Format(CultureInfo.CurrentCulture, "Der Lizenzschlüssel \"{0}\" ist ungültig.", key.LoadedKey);
            }
            if (!key.TimeLimitCheck())
            {
                return string.Format(CultureInfo.CurrentCulture, "Der Lizenzschlüssel \"{0}\" ist am {1:d} abgelaufen.", key.LoadedKey, key.TimeLimit);
            }
            if (!key.VersionCheck())
            {
                return string.Format(CultureInfo.CurrentCulture, "Der Lizenzschlüssel \"{0}\" gilt nicht für diese Version.", key.LoadedKey);
            }
            if (key.IsPortalLicense && key.HasTimeLimit
                && (key.TimeLimit - DateTime.Now).TotalDays > CopyProtectionConstants.MaxPortalKeyRuntimeDays)
            {
                return string.Format(CultureInfo.CurrentCulture, "Der Lizenzschlüssel \"{0}\" ist ungültig.", key.LoadedKey);
            }
            return null;
        }

        private LicenseKey TakeKey(LicenseKey key)
        {
            string refusal = CheckKey(key);
            if (refusal != null)
            {
                _messages.Add(refusal);
                return null;
            }
            return AddToLicenses(key);
        }

        private LicenseKey AddToLicenses(LicenseKey key)
        {
            foreach (LicenseKey known in Licenses)
            {
                if (known == key)
                {
                    return known;
                }
            }
            Licenses.Add(key);
            return key;
        }

        private void RegisterKey(LicenseKey key, bool persist)
        {
            ActiveLicenseKey = AddToLicenses(key);
            WinGAEBGlobals.Instance.GlobalCopyProtection.CurrentKey = ActiveLicenseKey;

            if (persist)
            {
                ApplicationSettings settings = WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings;
                _newKeyRegistered = settings.AddLicenseString(new LicenseString { LicenseKey = key.Key });
                settings.ActiveLicenseKey = new LicenseString { LicenseKey = key.Key };
                settings.IsViewerOnly = false;
                WinGAEBGlobals.Instance.SettingsManager.SaveApplicationSettings();
            }
        }
    }
}
