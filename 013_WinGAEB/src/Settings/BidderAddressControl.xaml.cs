using System.Windows.Controls;

namespace WinGAEB.Settings
{
    /// <summary>
    /// Interaction logic for BidderAddressControl.xaml
    /// </summary>
    public partial class BidderAddressControl : UserControl
    {
        /// <summary>
        /// The fields are declared in the XAML. This class adds no behaviour.
        /// </summary>
        public BidderAddressControl()
        {
            InitializeComponent();
        }
    }
}
