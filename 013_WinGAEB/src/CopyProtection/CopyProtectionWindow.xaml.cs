using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using FenveLin.CopyProtection;

namespace WinGAEB.CopyProtection
{
    /// <summary>
    /// Lists the licence keys and takes new ones. OK is possible only with a selected key that
    /// passes the check; that key becomes the active one.
    /// </summary>
    public partial class CopyProtectionWindow : Window
    {
        public ObservableCollection<LicenseKey> LicenseKeys { get; set; }

        public LicenseManager MyLicenseManager { get; set; }

        /// <summary>
        /// The licence to ask the licence server with; set only when the dialog is left for that.
        /// </summary>
        public string MyMessage { get; private set; }

        public CopyProtectionWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LicenseKeysList.ItemsSource = LicenseKeys;
            if (MyLicenseManager?.ActiveLicenseKey != null)
            {
                LicenseKeysList.SelectedItem = MyLicenseManager.ActiveLicenseKey;
            }
        }

        private void LicenseKeysList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OkBtn.IsEnabled = LicenseManager.CheckKey(LicenseKeysList.SelectedItem as LicenseKey) == null;
        }

        /// <summary>
        /// A key that does not pass the check is refused with its reason.
        /// </summary>
        private void AddClick(object sender, RoutedEventArgs e)
        {
            LicenseKey key = new LicenseKey(NewKeyTB.Text.Trim());
            string refusal = LicenseManager.CheckKey(key);
            if (refusal != null)
            {
                MessageBox.Show(this, refusal, "Lizenz");
                return;
            }

            if (!LicenseKeys.Contains(key))
            {
                LicenseKeys.Add(key);
            }
            LicenseKeysList.SelectedItem = key;
            NewKeyTB.Text = "";
        }

        /// <summary>
        /// Sends the entered key, else the selected one, to the licence server after the dialog
        /// has closed.
        /// </summary>
        private void ServerClick(object sender, RoutedEventArgs e)
        {
            string ownLicense = NewKeyTB.Text.Trim();
            if (string.IsNullOrEmpty(ownLicense))
            {
                ownLicense = (LicenseKeysList.SelectedItem as LicenseKey)?.Key;
            }
            if (!string.IsNullOrEmpty(ownLicense))
            {
                MyMessage = ownLicense;
                DialogResult = false;
            }
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
