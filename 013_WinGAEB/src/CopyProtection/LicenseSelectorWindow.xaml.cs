using System.Windows;

namespace WinGAEB.CopyProtection
{
    /// <summary>
    /// Asks at the start how to go on without an active key. Closed without a choice, the result
    /// stays NoResult.
    /// </summary>
    public partial class LicenseSelectorWindow : Window
    {
        public LicenseSelctorWindowResults SelectorResult { get; private set; }

        public LicenseSelectorWindow()
        {
            InitializeComponent();
        }

        private void ViewerClick(object sender, RoutedEventArgs e)
        {
            SelectorResult = LicenseSelctorWindowResults.Viewer;
            Close();
        }

        private void EnterLicenseClick(object sender, RoutedEventArgs e)
        {
            SelectorResult = LicenseSelctorWindowResults.EnterLicense;
            Close();
        }

        private void QuitClick(object sender, RoutedEventArgs e)
        {
            SelectorResult = LicenseSelctorWindowResults.Quit;
            Close();
        }
    }
}
