using System.Windows.Controls;

namespace WinGAEB.Settings
{
    /// <summary>
    /// Interaction logic for ExcelExportControl.xaml
    /// </summary>
    public partial class ExcelExportControl : UserControl
    {
        /// <summary>
        /// The checkboxes are declared in the XAML. This class adds no behaviour.
        /// </summary>
        public ExcelExportControl()
        {
            InitializeComponent();
        }
    }
}
