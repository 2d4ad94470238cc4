/*
 * Shows a licensee name and, when a coupon code is set, a special-offer panel with the code and
 * its percentage. Links open in the shell and the coupon can be copied to the clipboard.
 */
using System.Windows;
using System.Windows.Navigation;
using System.Diagnostics;
using System;
using System.Windows.Controls;

namespace WinGAEB
{
    public partial class Nag : Window
    {
        /// <summary>
        /// Window_Loaded reads these once, so they must be set before the window loads.
        /// </summary>
        public string LicenseeName { get; set; }
        public string CouponCode { get; set; }
        public string CouponPercentage { get; set; }
        public Nag()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LicenseeRun.Text = LicenseeName;
            // A null, empty or whitespace coupon hides the offer panel and its button, and
            // shortens the canvas to 370.
            if (string.IsNullOrWhiteSpace(CouponCode))
            {
                SpecialOfferPanel.Visibility = Visibility.Collapsed;
                SpecialOfferButton.Visibility = Visibility.Collapsed;
                OutermostCanvas.Height = 370;    
            }
            else
            {
                SpecialOfferPanel.Visibility = Visibility.Visible;
                SpecialOfferRun.Text = CouponCode;
                PercentageRun.Text = CouponPercentage;
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute hands the address to the system's default handler, and Handled stops
            // the window from navigating itself.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }

        private void Copy_Button_Click(object sender, RoutedEventArgs e)
        {
            // This copies the same code that is shown in SpecialOfferRun.
            Clipboard.SetText(CouponCode);
        }

        private void Continue_Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
