using System.Windows.Controls;

namespace WinGAEB.Print
{
    /// <summary>
    /// Interaction logic for PrintSettingsControl.xaml
    /// </summary>
    public partial class PrintSettingsControl : UserControl
    {
        /// <summary>
        /// The hosts set a PrinterSettingsV12 as DataContext; the controls bind to it.
        /// </summary>
        public PrintSettingsControl()
        {
            InitializeComponent();
        }
    }
}
