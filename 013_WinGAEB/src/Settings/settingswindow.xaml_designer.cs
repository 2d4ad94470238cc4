/*
 * Lets the user edit working copies of a SettingsManager's printer and application settings
 * instead of the live objects. When a SettingsManager is set as DataContext, OnDataContextChanged
 * copies its settings into the two private fields and binds the controls and tabs to them.
 * Save_Click applies the copies back and closes, while the abort button just closes, so the edits
 * are dropped. When the window loads, the bidder address controls are set from the global copy
 * protection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WinGAEB.Settings;
using FenveLin.Settings;
using WinGAEB.Print;
using FenveLin.CopyProtection;
using FenveLin;

namespace WinGAEB.Settings
{
    /// <summary>
    /// Aggregates CopyProtection and ApplicationSettings
    /// </summary>
    public class DataContextHelper
    {
        public CopyProtectionCheck CopyProtection { get; set; }
        public ApplicationSettings AppSettings { get; set; }
    }

    /// <summary>
    /// Das Settings Fenster
    /// </summary>
    public partial class SettingsWindow : Window
    {
		/// <summary>
		/// These are working copies; the SettingsManager changes only when Save_Click applies them
		/// back.
		/// </summary>
		private PrinterSettingsV12 _printerSettings = new PrinterSettingsV12();
		private ApplicationSettings _applicationSettings = new ApplicationSettings();

		public SettingsWindow()
        {
			InitializeComponent();
			// Subscribed right after InitializeComponent, so any later DataContext assignment
			// refills the working copies from the manager.
			DataContextChanged += OnDataContextChanged;
        }

        private void Window_Loaded(object sender, EventArgs e)
        {
            Initialize();
        }

        private void Initialize()
        {
            // With FixedAG the AN checkbox is checked; otherwise the key's identifier is written
            // into Name1 and the checkbox is cleared.
            if (WinGAEBGlobals.Instance.GlobalCopyProtection.FixedAG)
            {
                BidderAddressControl.CheckboxAN.IsChecked = true;
            }
            else
            {
                BidderAddressControl.Name1.Text = WinGAEBGlobals.Instance.GlobalCopyProtection.CurrentKey.AGANIdentifier;
                BidderAddressControl.CheckboxAN.IsChecked = false;
            }
        }

		public void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
            // Reset toggles every time the dialog is opened
			_printerSettings.Apply((DataContext as SettingsManager).WinGAEBPrinterSettings, false, false);
			_applicationSettings.Apply((DataContext as SettingsManager).WinGAEBApplicationSettings, false, ApplicationSettings.SettingsSetDirection.AppToDialog);

            // Clears the X93_Nebenangebot flag in the working copy on every refill, so a save
            // writes it back only if a control sets it again.
            _applicationSettings.ExcelExportOptionsEnum &= ~ExportType.X93_Nebenangebot;

            ExcelExportCtrl.BillQtyChkBox.IsEnabled = false;

            PrintSettingsCtrl.DataContext = _printerSettings;
			ExcelExportCtrl.DataContext = _applicationSettings;
            BidderAddressControl.DataContext = _applicationSettings;
			VatTB.DataContext = _applicationSettings;
            ReducedVatTB.DataContext = _applicationSettings;
            CurrencyBox.DataContext = _applicationSettings;

            // Add CopyProtection info
            DataContextHelper copyProtection = new DataContextHelper();
            // The tabs bind through this wrapper, so their bindings reach both the global copy
            // protection and the same working application settings as the other controls.
            copyProtection.CopyProtection = WinGAEBGlobals.Instance.GlobalCopyProtection;
            copyProtection.AppSettings = _applicationSettings;

            GeneralTab.DataContext = copyProtection;
            ExcelTab.DataContext = copyProtection;
            BidderAddressTab.DataContext = copyProtection;
		}

		/// <summary>
		/// Accepts the settings and closes the window
		/// </summary>
		private void Save_Click(object sender, RoutedEventArgs e)
		{
			((SettingsManager)DataContext).WinGAEBPrinterSettings.Apply(_printerSettings, true, true);
			((SettingsManager)DataContext).WinGAEBApplicationSettings.Apply(_applicationSettings, true, ApplicationSettings.SettingsSetDirection.DialogToApp);
			Close();
		}

		/// <summary>
		/// Closes the window without accepting the settings
		/// </summary>
		private void AbortBtn_Click(object sender, RoutedEventArgs e)
		{
			// Nothing is applied, so the manager keeps its settings.
			Close();
		}
	}
}
