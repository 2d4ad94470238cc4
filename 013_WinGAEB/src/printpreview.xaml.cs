/*
 * Shows a paginated document in a preview window whose viewer handles the standard Print command.
 * The constructor binds that command to PrintBtnClick on the viewer, and focus is moved to the
 * viewer so the command routes there. Printing needs the global print license; without it a
 * license notice is shown instead, and the window closes in both cases.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Microsoft.Win32;

namespace WinGAEB
{
    /// <summary>
    /// Interaction logic for PrintPreview.xaml
    /// </summary>
    public partial class LVPrintPreview : Window
    {

        public LVPrintPreview()
        {
            InitializeComponent();

            Activated += new EventHandler(OnActivatedWindow);

            // Binding on Viewer means the viewer's own print button and Ctrl+P reach PrintBtnClick
            // while focus is inside the viewer.
            CommandBinding binding = new CommandBinding(ApplicationCommands.Print,
                                                        new ExecutedRoutedEventHandler(PrintBtnClick),
                                                        new CanExecuteRoutedEventHandler(PrintCanExecuteHandler));
            Viewer.CommandBindings.Add(binding);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Without focus in the viewer, a Print gesture from the keyboard would not reach the
            // viewer's binding.
            FocusManager.SetFocusedElement(this, Viewer);
        }

        #region Properties
        /// <summary>
        /// Must be set before printing, since PrintBtnClick reads its DocumentPaginator.
        /// </summary>
        public IDocumentPaginatorSource Document
        {
            get { return (Viewer.Document); }
            set { Viewer.Document = value; }
        }
        #endregion

        private void OnActivatedWindow(object sender, EventArgs e)
        {
        }

        // Always OK to print (if your application needs to conditionally allow printing,
        // set e.CanExecute conditionally).
        private void PrintCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public void PrintBtnClick(Object sender, RoutedEventArgs e)
        {
            if ( WinGAEBGlobals.Instance.GlobalCopyProtection.HasPrintLicense )
            {
                // Configure the printer.
                PrintDialog p = new PrintDialog();
                // ShowDialog returns a nullable bool, so only an explicit true prints; cancelling
                // or closing the dialog skips printing.
                if (p.ShowDialog() == true)
                {
                    p.PrintDocument(this.Document.DocumentPaginator, "wingaeb xml Ausschreibung");
                }
            }
            else
                WinGAEBMainWindow.StaticShowNeedsLicenseWindow("Lizenz erforderlich",
                                        "Für diese Funktion benötigen Sie eine Lizenz.\n" +
                                        "Für weitere Informationen besuchen Sie unsere Website:", null, null);

            // Runs after printing, after a cancelled print dialog and after the license notice.
            Close();
        }


        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }
    }
}
