/*
 * A dialog that edits a working copy of the caller's printer settings, bound as DataContext, so
 * edits reach the caller's object only when an action button writes the copy back. Print, preview
 * and PDF each write it back, set DialogResult true and close. ShowPreview and PrintPdf tell the
 * caller which of them was used; both are false for plain print. Cancel sets DialogResult false
 * and leaves the caller's settings untouched.
 */
using System.Printing;
using System.Windows;
using WinGAEB.Print;

namespace WinGAEB.Settings
{
    /// <summary>
    /// Interaktionslogik für PrintSettings.xaml
    /// </summary>
    public partial class PrintSettings : Window
    {
        #region Properties

        private bool _showPreview;
        private bool _printPdf;

        public bool ShowPreview
        {
            get
            { return _showPreview; }
        }
        public bool PrintPdf
        {
            get
            { return _printPdf; }
        }

        #endregion

        private PrinterSettingsV12 _savedSettings;
        private PrinterSettingsV12 _currentSettings;

        public PrintSettings(PrinterSettingsV12 printerSettings)
        {
            _showPreview = false;
            _printPdf = false;
            _currentSettings = new PrinterSettingsV12();
            _savedSettings = printerSettings;
            // The working copy is filled before binding, so the controls start from the caller's
            // current values.
            _currentSettings.Apply(_savedSettings, false, false);
            InitializeComponent();
            PrintSettingsCtrl.DataContext = _currentSettings;
        }

        private void PrintBtnClick(object sender, RoutedEventArgs e)
        {
            _savedSettings.Apply(_currentSettings, true, true);
            _showPreview = false;
            _printPdf = false;
            DialogResult = true;
            Close();
        }

        private void PreviewBtn_Click(object sender, RoutedEventArgs e)
        {
            _savedSettings.Apply(_currentSettings, true, true);
            _showPreview = true;
            _printPdf = false;
            DialogResult = true;
            Close();
        }

        private void PdfBtn_Click(object sender, RoutedEventArgs e)
        {
            _savedSettings.Apply(_currentSettings, true, true);
            _showPreview = false;
            _printPdf = true;
            DialogResult = true;
            Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
