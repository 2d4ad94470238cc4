/*
 * Runs quote and award validation, the invoice dialog, the update check and the code-built window
 * layout for the main ribbon window. A validate command sets _validationWithAdditionalFile through
 * BuildAndShowValidationProtokoll, and BuildValidationProtokoll then starts a second copy of the
 * running executable through StartAnotherInstance and waits for it to write an HTML report into
 * the temp folder. ShowValidationProtokoll opens that report in a new ValidationWindow, where
 * WebBrowserNavigated hooks document clicks so ClickEventHandler can select the clicked position.
 * ShowInvoiceDialog picks the invoice dialog mode, and UpdateAvailable, OldUpdateAvailable and
 * OpenUpdateDialog compare versions and report them. The control fields are null until
 * InitializeComponent has built and assigned them.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.Ribbon;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using WinGAEB.Controls;
using WinGAEB.Invoice;
using WinGAEB.LVView;
using FenveLin;
using FenveLin.Import;
using static FenveLin.InfoClass;
using FenveLin.LoadStatistics;
using FenveLin.Settings;
using FenveLin.Tools;
using mshtml;
namespace WinGAEB
{
    public partial class WinGAEBMainWindow : RibbonWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// One instance shared by every window of this type, created when the class is first used.
        /// </summary>
        private static WinGAEBStyle _styleHelper = new WinGAEBStyle();

        /// <summary>
        /// Being static readonly, the registration runs once for the type, with bubbling routing
        /// and this window type as owner.
        /// </summary>
        public static readonly RoutedEvent NullEvent =
        EventManager.RegisterRoutedEvent("NullEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WinGAEBMainWindow));

        private delegate void ExitFrameHandler(DispatcherFrame frame);

        /// <summary>
        /// Set to this window in InitializeComponent, and every control field below is filled there
        /// too, so handlers that touch them need InitializeComponent to have run first.
        /// </summary>
        internal WinGAEBMainWindow MyMainWindow;
        internal DockPanel MainDockPanel;
        internal Ribbon ribbonBar;
        internal RibbonQuickAccessToolBar qaToolBar;
        internal RibbonButton qaToolBarHelp;
        internal RibbonGroup DocumentRibbonGroup;
        internal RibbonButton OpenLVBtn;
        internal RibbonButton LoadAdditionalBtn;
        internal RibbonButton SaveOfferRibbonBtn;
        internal RibbonGroup MMCRibbonGroup;
        internal RibbonButton OpenMmcBtn;
        internal RibbonGroup BillRibbonGroup;
        internal RibbonButton EditBillBtn;
        internal RibbonButton ZeroBillBtn;
        internal RibbonButton SaveBillAsX86Btn;
        internal RibbonGroup ValidateRibbonGroup;
        internal RibbonButton ValidateAwardBtn;
        internal RibbonButton ValidateQuoteBtn;
        internal RibbonTab RibbonNavigate;
        internal RibbonButton ExpandAllBtn;
        internal RibbonButton CollapseAllBtn;
        internal RibbonButton CollapseLeafsBtn;
        internal RibbonToggleButton HideTreeBtn;
        internal RibbonButton HeaderDataBtn;
        internal RibbonButton FirstPosBtn;
        internal RibbonButton LastPosBtn;
        internal RibbonButton FirstOpenPosBtn;
        internal RibbonButton NextOpenPosBtn;
        internal RibbonButton PreviousOpenPosBtn;
        internal RibbonToggleButton ShowAllBtn;
        internal RibbonToggleButton PosListBtn;
        internal RibbonToggleButton EndCompilationBtn;
        internal RibbonToggleButton ShowBidUpDownBtn;
        internal RibbonToggleButton LongTextBtn;
        internal RibbonToggleButton ShortTextMultiBtn;
        internal RibbonToggleButton PricePartsBtn;
        internal RibbonToggleButton PosTypeBtn;
        internal RibbonToggleButton SubSetBtn;
        internal RibbonToggleButton TextCatNumberBtn;
        internal RibbonToggleButton DiscountBtn;
        internal RibbonToggleButton VatBtn;
        internal RibbonToggleButton BidderCommentBtn;
        internal RibbonButton ShowAllPositionsDetails;
        internal RibbonButton HideAllPositionsDetails;
        internal RibbonToggleButton KopfdatenBtn;
        internal RibbonToggleButton VortexteBtn;
        internal RibbonToggleButton NachtexteBtn;
        internal RibbonButton FindBtn;
        internal RibbonToggleButton OpenEntriesBtn;
        internal RibbonToggleButton FilledEntriesBtn;
        internal RibbonToggleButton BidderDataIndexBtn;
        internal RibbonButton HelpBtn;
        internal RibbonButton WinGEABInfoBtn;
        internal RibbonButton WinGEABNewsBtn;
        internal RibbonTextBox ActiveLicenseTB;
        internal RibbonButton RegisterBtn;
        internal Hyperlink SupportLink;
        internal RibbonButton CheckForUpdateBtn;
        internal RibbonApplicationMenu MainMenu;
        internal RibbonApplicationMenuItem SaveOfferBtn;
        internal RibbonApplicationMenuItem SaveOfferBtnAs;
        internal RibbonApplicationMenuItem LoadAdditionalOfferBtn;
        internal RibbonApplicationMenuItem CloseDocumentBtn;
        internal RibbonApplicationMenuItem ConvertToGAEB90Btn;
        internal RibbonApplicationMenuItem ConvertToExcelBtn;
        internal RibbonApplicationMenuItem ConvertToX83Btn;
        internal RibbonApplicationMenuItem ConvertToX86Btn;
        internal RibbonApplicationMenuItem ConvertToReducedXMLBtn;
        internal RibbonApplicationMenuItem SendOfferBtn;
        internal RibbonApplicationMenuItem QuickPrint;
        internal RibbonApplicationMenuItem PageView;
        /// <summary>
        /// Two columns and two rows: row 0 holds the tree, the list view and the overlapping start
        /// pages, and row 1 has auto height and holds the status bar across both columns.
        /// </summary>
        internal Grid MainGrid;
        internal ColumnDefinition ColLeft;
        internal ColumnDefinition ColRight;
        internal RowDefinition RowUp;
        internal RowDefinition RowDown;
        /// <summary>
        /// Placed in row 0, column 0, and the list view goes into column 1 of the same row.
        /// </summary>
        internal ExtendedTreeView LeftTree;
        internal LVViewer LVView;
        internal ContextMenu LongTextContextMenu;
        /// <summary>
        /// Spans both columns of row 0 and covers the tree and list view while it is visible.
        /// </summary>
        internal ExtendedFlowDocumentPageViewer StartPage;
        internal FlowDocument fd;
        internal TextBlock StartPage_VersionText;
        internal Run StartPage_LicenseType;
        internal Run StartPage_LicenseOwner;
        internal ExtendedFlowDocumentPageViewer StartPageNoLicense;
        internal TextBlock StartPageNoLicense_VersionText;
        internal ExtendedFlowDocumentPageViewer NoPositionsToView;
        /// <summary>
        /// Spans both columns in row 1, whose height follows the status bar's content.
        /// </summary>
        internal StatusBar statusBar;
        internal TextBlock OEMCompany;
        internal TextBlock AllPositionsLabel;
        internal TextBlock OpenPositionsLabel;
        internal TextBlock SumPricesToHereLabel;
        internal TextBlock SumPricesLabel;

        #region Icommand-handlers
        /// <summary>
        /// The X86 bill can be saved only for a DA86 document that was loaded as editable.
        /// </summary>
        private void SaveX86BillCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Without a data handler or a loaded document the command is disabled, not left at its
            // default.
            if (_myDataHandler != null && _myDataHandler.MyGAEB != null)
            {
                // Both conditions must hold: a DA86 document that was not loaded as editable, or
                // the editable flag set with another document type, disables the command.
                if (_myDataHandler.MyGAEB.IsDA86() == true && ParserGlobals.Instance.LoadingEditableDA86)
                    e.CanExecute = true;
                else
                    e.CanExecute = false;
            }
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// Marks the event handled only when it came from an ExtendedTextBoxDF, then passes the raw
        /// text to the element's edit callback.
        /// </summary>
        public void CalculateFormulaCommandHandler(object sender, RoutedEventArgs e)
        {
            // A null argument leaves the event unhandled, so nothing is calculated.
            if (e != null)
            {
                // The as cast gives null for any other source, and the event then keeps routing to
                // other handlers.
                ExtendedTextBoxDF etextBoxDF = e.OriginalSource as ExtendedTextBoxDF;
                if (etextBoxDF != null)
                {
                    // Handled is set before the DataContext check, so the event stops here even
                    // when no element can take the text.
                    e.Handled = true;
                    string text = etextBoxDF.Text;
                    // When the DataContext is not a BidirectionalMarkupElement the text is dropped
                    // without a message.
                    BidirectionalMarkupElement bielm = etextBoxDF.DataContext as BidirectionalMarkupElement;
                    if (bielm != null)
                        bielm.FunctionToCallOnEdit(text);
                }
            }
        }

        /// <summary>
        /// Formula input is allowed under the same rule as saving the X86 bill: a DA86 document
        /// loaded as editable.
        /// </summary>
        public void CalculateFormulaCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // With a null argument CanExecute is not written at all.
            if (e != null)
            {
                if (_myDataHandler != null && _myDataHandler.MyGAEB != null)
                {
                    if (_myDataHandler.MyGAEB.IsDA86() == true && ParserGlobals.Instance.LoadingEditableDA86)
                        e.CanExecute = true;
                    else
                        e.CanExecute = false;
                }
                else
                    e.CanExecute = false;
            }
        }

        /// <summary>
        /// Passes false, so the child process gets no -a argument and only the main file is
        /// checked, without saving unsaved edits first.
        /// </summary>
        public void ValidateAwardCommandHandler(object sender, RoutedEventArgs e)
        {
            // With no document loaded the command does nothing and shows no message.
            if (_myDataHandler != null && _myDataHandler.MyGAEB != null)
                BuildAndShowValidationProtokoll(false);
        }
        /// <summary>
        /// Stores the flag in a field because BuildValidationProtokoll takes no parameter and reads
        /// _validationWithAdditionalFile to choose the input name and whether to pass -a.
        /// </summary>
        public void BuildAndShowValidationProtokoll(bool withAdditionalFile)
        {
            // The field keeps the last value after the call, so any later call of
            // BuildValidationProtokoll reuses it until it is set again.
            _validationWithAdditionalFile = withAdditionalFile;
            // A null or empty result means the failure was already reported or logged, so no
            // window opens.
            string htmlFile = BuildValidationProtokoll();
            if (!string.IsNullOrEmpty(htmlFile))
                ShowValidationProtokoll(htmlFile);
        }

        /// <summary>
        /// Validation runs in a second process of this executable, started with -h -v and waited
        /// for, which writes the report next to a path in the temp folder. Returns the HTML path,
        /// or null when there is no document, the report was not produced, or an exception was
        /// logged.
        /// </summary>
        public string BuildValidationProtokoll()
        {
            // No document means an immediate null result with no message.
            if (_myDataHandler != null && _myDataHandler.MyGAEB != null)
            {
                try
                {
                    // The main file is always the first, quoted argument of the child process,
                    // whichever file names the report.
                    string mainFile = _myDataHandler.CurrentMainFile;
                    // The fallback variant is used only for the -a argument, while the report name
                    // comes from CurrentAdditionalFileInfo.
                    string addFile = _myDataHandler.CurrentAdditionalFileWithFallback;

                    string xmlInputFile = null;
                    string xmlProtokoll = null;
                    string htmlProtokoll = null;

                    // The report name comes from the additional file when one is loaded, otherwise
                    // from the main file, so validating with and without the additional file can
                    // write to the same temp name.
                    if (_validationWithAdditionalFile)
                        xmlInputFile = Path.Combine(WinGAEBGlobals.Instance.WingaebTempPath, _myDataHandler.CurrentAdditionalFileInfo != null ? _myDataHandler.CurrentAdditionalFileInfo.Name : _myDataHandler.CurrentMainFileInfo.Name);
                    else
                        xmlInputFile = Path.Combine(WinGAEBGlobals.Instance.WingaebTempPath, _myDataHandler.CurrentMainFileInfo.Name);

                    // Example: a main file Offer.x86 gives TEMP\Offer.x86.xml as the -v target and
                    // TEMP\Offer.x86.html as the file looked for afterwards.
                    xmlProtokoll = xmlInputFile + ".xml";
                    htmlProtokoll = xmlInputFile + ".html";
                    // An old report is deleted first so that the File.Exists check after the child
                    // process exits only succeeds for a report this run produced. A failed delete
                    // is ignored, and the stale file would then be shown.
                    if (File.Exists(htmlProtokoll))
                    {
                        try
                        {
                            File.Delete(htmlProtokoll);
                        }
                        catch (Exception) { }
                    }
                    // Both start empty, so the format below inserts nothing for an option that is
                    // not set.
                    string sLic = string.Empty;
                    string sAdd = string.Empty;
                    // The command-line license is passed on only when the app was started with the
                    // Admin flag, so the child instance runs under the same license.
                    if ((WinGAEBGlobals.Instance.AppArgs & ApplicationArguments.License) == ApplicationArguments.License)
                        sLic = string.Format(CultureInfo.InvariantCulture, " -k \"{0}\"", (System.Windows.Application.Current as App).CommandLineLicense);
                    // Only the quote check sets this flag, so only it passes the additional file.
                    if (_validationWithAdditionalFile)
                        sAdd = string.Format(CultureInfo.InvariantCulture, " -a \"{0}\"", addFile);
                    // Arguments end up as "main" -h -v "main.xml" -a "add" -k "lic", with -a and
                    // -k present only when set. wait is true, so the UI thread blocks until
                    // validation finishes.
                    StartAnotherInstance(string.Format(CultureInfo.InvariantCulture, "\"{0}\" -h -v \"{1}\"{2}{3}", mainFile, xmlProtokoll, sAdd, sLic), true);
                    // Success is judged only by the HTML file existing; the child's exit code is
                    // not read.
                    if (File.Exists(htmlProtokoll))
                        return htmlProtokoll;
                    else
                        MessageBox.Show(string.Format(CultureInfo.CurrentCulture, "Die Datei '{0}' konnte nicht gefunden werden.", htmlProtokoll), "Fehler beim Erstellen des Protokolls",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                }
                catch (Exception exc)
                {
                    // Failures from both validation paths are logged under this one name.
                    WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "ValidateAwardCommandHandler", exc);
                }
            }
            // Also reached after the missing-file message, so callers see null in every failure
            // case.
            return null;
        }
        /// <summary>
        /// Each call replaces the validation window. A visible one is closed and a new one is
        /// created, so only one report window is open at a time and the Navigated handler is
        /// attached to the new browser.
        /// </summary>
        public void ShowValidationProtokoll(string sHtmlFileName)
        {
            // Exceptions from creating or navigating the window are logged and never reach the
            // command handler.
            try
            {
                // A missing file gives a message box and leaves any earlier window as it is.
                if (File.Exists(sHtmlFileName))
                {
                    // The first call creates the window; later calls go through the replace branch
                    // below.
                    if (_validationWindow == null)
                    {
                        _validationWindow = new ValidationWindow();
                    }
                    else
                    {
                        // A hidden earlier window is not closed, only dropped from the field
                        // before the new one is created.
                        if (_validationWindow.Visibility == Visibility.Visible)
                            _validationWindow.Close();
                        _validationWindow = null;
                        _validationWindow = new ValidationWindow();
                    }
                    // The handler is attached to the new window's browser, so each browser gets it
                    // exactly once.
                    _validationWindow.WebBrowser.Navigated += new NavigatedEventHandler(WebBrowserNavigated);

                    // Stored on the window together with the navigation target.
                    _validationWindow.HtmlFileName = sHtmlFileName;
                    // Navigation uses "file:" plus the raw path, so the path is put into a file
                    // URI as it stands.
                    _validationWindow.WebBrowser.Navigate(new Uri("file:" + sHtmlFileName));
                    // Setting Owner keeps the report window above the main window and closes it
                    // together with the main window.
                    _validationWindow.Icon = this.Icon;
                    _validationWindow.Owner = this;
                    // Show is modeless, so the user can switch back to the main window while the
                    // report stays open.
                    _validationWindow.Show();
                }
                else
                    MessageBox.Show(string.Format(CultureInfo.CurrentCulture, "Die Datei '{0}' konnte nicht gefunden werden.", sHtmlFileName), "Fehler beim Anzeigen des Protokolls",
                        MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception exc)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "ShowValidationProtokoll", exc);
            }
        }

        /// <summary>
        /// Once the protocol is loaded, clicks in its document go to ClickEventHandler, so a click
        /// on a message's position jumps to it in the list view.
        /// </summary>
        private void WebBrowserNavigated(object sender, NavigationEventArgs e)
        {
            try
            {
                // The null-conditional returns null when no window exists, and a document that is
                // not an IHTMLDocument2 also yields null, which skips hooking.
                _validationWindowDocument = _validationWindow?.WebBrowser.Document as IHTMLDocument2;
                if (_validationWindowDocument != null)
                {
                    // The delegate is kept in a field next to the document it is attached to.
                    _validationWindowDocumentClickEventHandler = new HTMLDocumentEvents2_onclickEventHandler(ClickEventHandler);
                    ValidationWindowDocumentClick.AddEventHandler(_validationWindowDocument, _validationWindowDocumentClickEventHandler);
                }
            }
            catch (Exception exc)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "WebBrowserNavigated", exc);
            }
        }

        /// <summary>
        /// Called for every click in the report document, not only for clicks on links.
        /// </summary>
        private bool ClickEventHandler(IHTMLEventObj e)
        {
            if (e != null)
            {
                // Only anchor elements react; the uppercase tag name is compared exactly.
                IHTMLElement el = e.srcElement;
                if (el != null && el.tagName == "A")
                {
                    if ((!string.IsNullOrEmpty(el.innerText)) && el.innerText.Contains(@"www.product-site.example"))
                    {
                        try
                        {
                            // Process.Start with a URL-shaped target hands it to the shell, which
                            // picks the registered browser.
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://" + el.innerText));
                        }
                        catch (Exception exc)
                        {
                            // The log entry uses the hyperlink handler's name, not this method's.
                            WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "Hyperlink_RequestNavigate", exc);
                        }
                    }
                    else
                    {
                        // Any other anchor's visible text is taken as a position key and passed
                        // unchanged to SelectPosWithOz.
                        string path = el.innerText;
                        SelectPosWithOz(path);
                        // Called after the selection, so the report window moves only once the
                        // list view has been updated.
                        _validationWindow.LeftWindowDock();
                    }
                }
            }
            // False is returned for every click; for an MSHTML onclick handler this cancels the
            // document's default action, such as following the link.
            return false;
        }

        /// <summary>
        /// The award check also needs the Plus license feature.
        /// </summary>
        public void ValidateAwardCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // A null argument leaves CanExecute unchanged.
            if (e != null)
            {
                // With a document loaded, the license's Plus feature alone decides.
                if (_myDataHandler != null && _myDataHandler.MyGAEB != null)
                    e.CanExecute = WinGAEBGlobals.Instance.GlobalCopyProtection.Plus;
                else
                    e.CanExecute = false;
            }
        }

        /// <summary>
        /// For DA83 or DA86 only. Unsaved edits are saved first, and validation runs only when the
        /// save set e.Handled, so the child process validates what is on disk. A cancelled save
        /// therefore skips validation.
        /// </summary>
        public void ValidateQuoteCommandHandler(object sender, RoutedEventArgs e)
        {
            // Other document types are ignored without a message.
            if (_myDataHandler != null && _myDataHandler.MyGAEB != null)
            {
                if (_myDataHandler.MyGAEB.IsDA83() == true || _myDataHandler.MyGAEB.IsDA86() == true)
                {
                    bool performValidation = false;
                    // With a null argument the save step is skipped and the else branch validates
                    // at once, even with unsaved edits.
                    if (_myDataHandler.DataContext.Edited && e != null)
                    {
                        SaveCommandHandler(sender, e);
                        // The result depends on SaveCommandHandler setting Handled only when the
                        // save succeeded.
                        performValidation = e.Handled;
                    }
                    else
                        performValidation = true;

                    // Passing true makes BuildValidationProtokoll add -a with the additional file.
                    if (performValidation)
                        BuildAndShowValidationProtokoll(true);
                }
            }
        }

        /// <summary>
        /// Enabled only when an additional file is loaded, because the quote check always runs with
        /// -a and the additional file.
        /// </summary>
        public void ValidateQuoteCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // A null argument leaves CanExecute unchanged.
            if (e != null)
            {
                if (_myDataHandler != null && _myDataHandler.MyGAEB != null)
                {
                    // Requires DA83 or DA86, a non-empty additional file name and the Plus
                    // license; failing any of the first two disables the command whatever the
                    // license.
                    if ((_myDataHandler.MyGAEB.IsDA83() == true || _myDataHandler.MyGAEB.IsDA86() == true) && (!string.IsNullOrEmpty(_myDataHandler.CurrentAdditionalFile)))
                        e.CanExecute = WinGAEBGlobals.Instance.GlobalCopyProtection.Plus;
                    else
                        e.CanExecute = false;
                }
                else
                    e.CanExecute = false;
            }
        }


        //****************************************** Invoice ****************************************************+
        public void ShowInvoiceDialogCommandHandler(object sender, RoutedEventArgs e)
        {
            // Passes false, so with an additional file loaded the user is asked whether to start a
            // new billing period.
            if (_myDataHandler != null && _myDataHandler.MyGAEB != null && _myDataHandler.MyGAEB.IsDA86() == true)
                ShowInvoiceDialog(false, null);

        }
        public void ShowInvoiceDialogCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e != null)
            {
                // Enabled only for DA86 documents, and then only with the Plus license feature.
                if (_myDataHandler != null && _myDataHandler.MyGAEB != null && _myDataHandler.MyGAEB.IsDA86() == true)
                    e.CanExecute = WinGAEBGlobals.Instance.GlobalCopyProtection.Plus;
                else
                    e.CanExecute = false;
            }
        }
        //****************************************** Invoice Ende  ****************************************************+

        //********************* AdditionalFunctions

        public static void StartAnotherInstance(string args, bool wait = false)
        {

            // The entry assembly's location is the running executable, so the child is another
            // copy of this program; args are passed as given, so callers must quote paths
            // themselves.
            ProcessStartInfo psi = new ProcessStartInfo(System.Reflection.Assembly.GetEntryAssembly().Location, args);
            System.Diagnostics.Process fileopener = new System.Diagnostics.Process();
            fileopener.StartInfo = psi;
            // Without wait the method returns right after the start and the child runs on its own.
            fileopener.Start();
            if (wait) fileopener.WaitForExit();
            // Close frees this Process object's resources; the child process keeps running.
            fileopener.Close();
        }

        /// <summary>
        /// Returns the dialog result, or null when no dialog was shown. With no additional file the
        /// dialog starts a new invoice. With one, answer (asked for when null) picks between
        /// starting another billing period and not showing the dialog at all. The button path
        /// always edits.
        /// </summary>
        public bool? ShowInvoiceDialog(bool startedByButton, MessageBoxResult? answer)
        {
            // Stays null unless a dialog is shown, so a No answer and a non-DA86 document both
            // return null.
            bool? res = null;
            bool showInvoiceDialog = false;
            if (_myDataHandler != null && _myDataHandler.MyGAEB != null && _myDataHandler.MyGAEB.IsDA86() == true)
            {
                // The dialog object is created and configured before it is known whether it will
                // be shown.
                InvoiceData id = new InvoiceData();
                id.Owner = this;
                id.Icon = this.Icon;
                if (startedByButton)
                {
                    id.InvoiceDialogType = DialogTypeEnum.EditInvoice;
                    showInvoiceDialog = true;
                }
                else
                {
                    if (string.IsNullOrEmpty(_myDataHandler.CurrentAdditionalFile))
                    {
                        id.InvoiceDialogType = DialogTypeEnum.NewInvoice;
                        showInvoiceDialog = true;
                    }
                    else
                    {
                        // A caller-supplied answer skips the question; for example, passing Yes
                        // goes straight to a new billing period dialog.
                        if (answer == null)
                            answer = MessageBox.Show(this, "Möchten Sie auf Basis der erfassten Daten einen neuen Abrechnungszeitraum beginnen?",
                                                                                                                                  "Rechnugsdialog",
                                                                                                                                  MessageBoxButton.YesNo);
                        if (answer == MessageBoxResult.Yes)
                        {
                            id.InvoiceDialogType = DialogTypeEnum.AnotherInvoice;
                            showInvoiceDialog = true;
                        }
                        else
                        {
                            // On No the mode is set to edit, but showInvoiceDialog stays false, so
                            // no dialog appears and null is returned.
                            id.InvoiceDialogType = DialogTypeEnum.EditInvoice;
                            showInvoiceDialog = false;
                        }
                    }
                }
                if (showInvoiceDialog)
                {
                    id.MyData = _myDataHandler.MyGAEB;
                    // ShowDialog blocks until the dialog closes and gives true, false or null.
                    res = id.ShowDialog();
                    // When there is no invoice header, both values stay null and are compared as
                    // null below.
                    tgInvoiceHeaderInvoiceType? docInvoiceType = null;
                    string docSequentialNo = null;
                    if (_myDataHandler.MyGAEB != null && _myDataHandler.MyGAEB.InvoiceHeader != null)
                    {
                        docInvoiceType = _myDataHandler.MyGAEB.InvoiceHeader.InvoiceType;
                        docSequentialNo = _myDataHandler.MyGAEB.InvoiceHeader.SequentialNo;
                    }
                    // Save is required when the dialog changed the document's invoice type or
                    // sequence number compared with what the data handler holds.
                    if (_myDataHandler.InvoiceType != docInvoiceType || _myDataHandler.SequentialNo != docSequentialNo)
                        _myDataHandler.SaveAsNeeded = true;
                }
            }
            else
            {
                // Reached with no data handler, no document or a document that is not DA86.
                System.Windows.MessageBox.Show("Keine Rechnungsdaten zum Editieren vorhanden",
                                    "Interner Fehler");
            }
            // Callers such as StaticShowInvoiceDialog reload the document only for true.
            return res;
        }

        /// <summary>
        /// Finds the main window through the application's window list (the last match wins). After
        /// a confirmed dialog it reloads the data context as an x31 load and refreshes the
        /// UI.
        /// </summary>
        public static void StaticShowInvoiceDialog()
        {
            // Static, so callers without a window reference can open the dialog; if more than one
            // main window exists, the last one in the collection is used.
            Window thisWindow = null;
            foreach (Window w in System.Windows.Application.Current.Windows)
            {
                if (w is WinGAEBMainWindow)
                    thisWindow = w;
            }
            WinGAEBMainWindow mainWindow = thisWindow as WinGAEBMainWindow;
            if (mainWindow != null)
            {
                // True for startedByButton means the dialog opens in edit mode without asking a
                // question.
                bool? res = mainWindow.ShowInvoiceDialog(true, null);
                if (res == true)
                {
                    LoadStatistics ls = new LoadStatistics();
                    // A fresh LoadStatistics collects messages from the reload; the file, file
                    // type and format type are taken from the current document.
                    mainWindow._myDataHandler.UpdateDataContext(ls, mainWindow._myDataHandler.CurrentMainFile, mainWindow._myDataHandler.MyGAEB.MainFileType, FileLoadedType.x31, mainWindow._myDataHandler.MyGAEB.GaebFormatType, null);
                    // Refreshes the window after the reload so the changed invoice data is shown.
                    mainWindow.SetUIAfterOpen(true, null, false, true);
                }
            }
        }
        #endregion

        /// <summary>
        /// The first request only reports the version, license feature bits as 8 hex digits, and
        /// culture. Its response and any error are ignored. The result always comes from
        /// OldUpdateAvailable.
        /// </summary>
        public static string UpdateAvailable()
        {
            // The version is sent as text, such as 4.2.0.0.
            String currVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // The feature bits are cast to int and sent as eight uppercase hex digits, so 26
            // becomes 0000001A.
            int feature = (int)WinGAEBGlobals.Instance.GlobalCopyProtection.CurrentKey.Features;
            // The culture is sent by name, such as de-DE.
            string culture = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
            string checkUrl = string.Format(CultureInfo.InvariantCulture, "http://www.product-site.example/currentVersion.php?P1={0}&P2={1:X8}&P3={2}",
                                                        currVersion, feature, culture);
            try
            {
                // The client is disposed once the request is done, whether it succeeded or not.
                using (WebClient webClient = new WebClient())
                {
                    // The reply text is not read.
                    webClient.DownloadString(checkUrl);
                }
            }
            catch (Exception)
            {
            }
            // The version check itself always comes from the second request, even when the first
            // one failed.
            return OldUpdateAvailable();
        }

        /// <summary>
        /// Returns the remote version string when it is newer than this assembly's version,
        /// otherwise null. Network errors and unparsable text also give null, because the catch
        /// covers the Version constructor.
        /// </summary>
        public static string OldUpdateAvailable()
        {
            // Stays null unless a strictly newer version is found.
            String update = null;

            string url = "http://www.product-site.example/uploads/Download/Aktuelle_Version/CurrentVersion.txt";
            // Parsed again from its string form to get a Version to compare with.
            System.Version currVersion = new System.Version(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    string availableVersion = webClient.DownloadString(url);
                    // The dot check drops empty or plain-text replies before they reach new
                    // Version, which needs at least major.minor.
                    if (!string.IsNullOrEmpty(availableVersion) && availableVersion.Contains("."))
                    {
                        System.Version newVersion = new System.Version(availableVersion);
                        if (currVersion.CompareTo(newVersion) < 0)
                            update = availableVersion;
                    }
                }
            }
            catch (Exception) { }

            return update;
        }

        /// <summary>
        /// Shows the found version and the download hint in a modal window that also controls the
        /// startup update check.
        /// </summary>
        private void OpenUpdateDialog(string availableVersion)
        {
            // Used only as a list of messages to show; each line is added as a fatal error so the
            // error window lists it.
            LoadStatistics ls = new LoadStatistics();
            string msg = string.Format(CultureInfo.CurrentCulture, "Es ist eine aktuellere Version von wingaeb xml verfügbar ({0})[nl]Um diese herunterzuladen besuchen Sie bitte die die folgende Seite:", availableVersion);
            ls.AddFatalError(msg, null);
            // The download page is added as its own message line.
            ls.AddFatalError("https://www.product-site.example/download", null);
            // Compares only the first character of each version string, so a jump from 9.x to 10.x
            // counts as a change, but 10.x to 11.x does not.
            if (System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()[0] != availableVersion[0])
                ls.AddFatalError("Eventuell benötigen Sie für diese Version einen neuen Lizenzschlüssel", null);
            // Added last, so it appears after the optional license hint.
            ls.AddFatalError("Unter \"Versionsneuerungen\" finden Sie dort auch Informationen über die Änderungen [nl]im Vergleich zu Ihrer derzeitigen Version.", null);

            // The third argument labels the window's checkbox.
            SmallErrorWindow sew = new SmallErrorWindow(ls, "Update verfügbar", "Beim Programmstart nach Updates suchen");
            // The checkbox starts from the stored setting, so it shows the current choice.
            sew.CheckBoxIsChecked = WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.CheckForUpdates;
            sew.Owner = this;
            // Modal: the setting below is written only after the window closes.
            sew.ShowDialog();
            // The checkbox state is written back whether or not it changed, so turning it off here
            // stops the check at startup.
            WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.CheckForUpdates = sew.CheckBoxIsChecked;
        }

        #region Layout
        /// <summary>
        /// Builds in code the tree that XAML would otherwise declare. Ribbon tabs are added in
        /// order: document, navigate, view, help. StartPage, StartPageNoLicense and
        /// NoPositionsToView all span both columns of row 0 and overlap, so which of them shows
        /// depends on visibility being set elsewhere.
        /// </summary>
        public void InitializeComponent()
        {
            BeginInit();

            MyMainWindow = this;
            MyMainWindow.AllowDrop = true;
            MyMainWindow.Loaded += Window_Loaded;
            MyMainWindow.Initialized += Window_Initialized;
            MyMainWindow.Closed += Window_Closed;
            MyMainWindow.PreviewDragEnter += OnDragOver;
            MyMainWindow.PreviewDragOver += OnDragOver;
            MyMainWindow.DragEnter += MyDragEnter;
            MyMainWindow.Drop += MyDrop;

            MainDockPanel = new DockPanel();
            MyMainWindow.Content = MainDockPanel;

            ribbonBar = new Ribbon();
            DockPanel.SetDock(ribbonBar, Dock.Top);
            MainDockPanel.Children.Add(ribbonBar);

            qaToolBarHelp = new RibbonButton { Command = ApplicationCommands.Help };
            qaToolBar = AddItems(new RibbonQuickAccessToolBar(), qaToolBarHelp);
            ribbonBar.QuickAccessToolBar = qaToolBar;

            // document tab
            OpenLVBtn = new RibbonButton { Command = ApplicationCommands.Open };
            LoadAdditionalBtn = new RibbonButton { Command = WinGAEBCustomCommands.LoadAdditionalOffer };
            SaveOfferRibbonBtn = new RibbonButton { Command = ApplicationCommands.Save };
            DocumentRibbonGroup = AddItems(new RibbonGroup(), OpenLVBtn, LoadAdditionalBtn, SaveOfferRibbonBtn);

            OpenMmcBtn = new RibbonButton { Command = WinGAEBCustomCommands.OpenMmcFileCmd };
            MMCRibbonGroup = AddItems(new RibbonGroup(), OpenMmcBtn);

            EditBillBtn = new RibbonButton { Command = WinGAEBCustomCommands.EditBill };
            ZeroBillBtn = new RibbonButton { Command = WinGAEBCustomCommands.ZeroBill };
            SaveBillAsX86Btn = new RibbonButton { Command = WinGAEBCustomCommands.SaveBill };
            BillRibbonGroup = AddItems(new RibbonGroup(), EditBillBtn, ZeroBillBtn, SaveBillAsX86Btn);

            ValidateAwardBtn = new RibbonButton();
            ValidateQuoteBtn = new RibbonButton();
            ValidateRibbonGroup = AddItems(new RibbonGroup(), ValidateAwardBtn, ValidateQuoteBtn);

            ribbonBar.Items.Add(AddItems(new RibbonTab(), DocumentRibbonGroup, MMCRibbonGroup, BillRibbonGroup, ValidateRibbonGroup));

            // navigation tab
            ExpandAllBtn = new RibbonButton();
            CollapseAllBtn = new RibbonButton();
            CollapseLeafsBtn = new RibbonButton();
            HideTreeBtn = new RibbonToggleButton();
            HeaderDataBtn = new RibbonButton();
            FirstPosBtn = new RibbonButton();
            LastPosBtn = new RibbonButton();
            FirstOpenPosBtn = new RibbonButton();
            NextOpenPosBtn = new RibbonButton();
            PreviousOpenPosBtn = new RibbonButton();
            RibbonNavigate = AddItems(new RibbonTab(),
                AddItems(new RibbonGroup(), ExpandAllBtn, CollapseAllBtn, CollapseLeafsBtn, HideTreeBtn),
                AddItems(new RibbonGroup(), HeaderDataBtn, FirstPosBtn, LastPosBtn, FirstOpenPosBtn, NextOpenPosBtn, PreviousOpenPosBtn));
            ribbonBar.Items.Add(RibbonNavigate);

            // view tab
            ShowAllBtn = new RibbonToggleButton();
            PosListBtn = new RibbonToggleButton();
            EndCompilationBtn = new RibbonToggleButton();
            ShowBidUpDownBtn = new RibbonToggleButton();
            LongTextBtn = new RibbonToggleButton();
            ShortTextMultiBtn = new RibbonToggleButton();
            PricePartsBtn = new RibbonToggleButton();
            PosTypeBtn = new RibbonToggleButton();
            SubSetBtn = new RibbonToggleButton();
            TextCatNumberBtn = new RibbonToggleButton();
            DiscountBtn = new RibbonToggleButton();
            VatBtn = new RibbonToggleButton();
            BidderCommentBtn = new RibbonToggleButton();
            ShowAllPositionsDetails = new RibbonButton();
            HideAllPositionsDetails = new RibbonButton();
            KopfdatenBtn = new RibbonToggleButton();
            VortexteBtn = new RibbonToggleButton();
            NachtexteBtn = new RibbonToggleButton();
            FindBtn = new RibbonButton { Command = ApplicationCommands.Find };
            OpenEntriesBtn = new RibbonToggleButton();
            FilledEntriesBtn = new RibbonToggleButton();
            BidderDataIndexBtn = new RibbonToggleButton();
            ribbonBar.Items.Add(AddItems(new RibbonTab(),
                AddItems(new RibbonGroup(), ShowAllBtn, PosListBtn, EndCompilationBtn, ShowBidUpDownBtn),
                AddItems(new RibbonGroup(), LongTextBtn, ShortTextMultiBtn, PricePartsBtn, PosTypeBtn, SubSetBtn, TextCatNumberBtn, DiscountBtn, VatBtn, BidderCommentBtn),
                AddItems(new RibbonGroup(), ShowAllPositionsDetails, HideAllPositionsDetails),
                AddItems(new RibbonGroup(), KopfdatenBtn, VortexteBtn, NachtexteBtn),
                AddItems(new RibbonGroup(), FindBtn, OpenEntriesBtn, FilledEntriesBtn, BidderDataIndexBtn)));

            // help tab
            HelpBtn = new RibbonButton { Command = ApplicationCommands.Help };
            WinGEABInfoBtn = new RibbonButton();
            WinGEABNewsBtn = new RibbonButton();
            ActiveLicenseTB = new RibbonTextBox();
            RegisterBtn = new RibbonButton();
            SupportLink = new Hyperlink(new Run("www.product-site.example"));
            SupportLink.NavigateUri = new Uri("https://www.product-site.example/");
            SupportLink.RequestNavigate += Hyperlink_RequestNavigate;
            CheckForUpdateBtn = new RibbonButton();
            CheckForUpdateBtn.Click += CheckForUpdateBtn_Click;
            ribbonBar.Items.Add(AddItems(new RibbonTab(),
                AddItems(new RibbonGroup(), HelpBtn, WinGEABInfoBtn, WinGEABNewsBtn),
                AddItems(new RibbonGroup(), ActiveLicenseTB, RegisterBtn, new TextBlock(SupportLink), CheckForUpdateBtn)));

            // application menu
            SaveOfferBtn = new RibbonApplicationMenuItem { Command = ApplicationCommands.Save };
            SaveOfferBtnAs = new RibbonApplicationMenuItem { Command = ApplicationCommands.SaveAs };
            LoadAdditionalOfferBtn = new RibbonApplicationMenuItem { Command = WinGAEBCustomCommands.LoadAdditionalOffer };
            CloseDocumentBtn = new RibbonApplicationMenuItem { Command = WinGAEBCustomCommands.MyClose };
            ConvertToGAEB90Btn = new RibbonApplicationMenuItem();
            ConvertToExcelBtn = new RibbonApplicationMenuItem();
            ConvertToX83Btn = new RibbonApplicationMenuItem();
            ConvertToX86Btn = new RibbonApplicationMenuItem();
            ConvertToReducedXMLBtn = new RibbonApplicationMenuItem();
            SendOfferBtn = new RibbonApplicationMenuItem();
            QuickPrint = new RibbonApplicationMenuItem();
            PageView = new RibbonApplicationMenuItem();
            MainMenu = AddItems(new RibbonApplicationMenu(), SaveOfferBtn, SaveOfferBtnAs, LoadAdditionalOfferBtn, CloseDocumentBtn,
                ConvertToGAEB90Btn, ConvertToExcelBtn, ConvertToX83Btn, ConvertToX86Btn, ConvertToReducedXMLBtn,
                SendOfferBtn, QuickPrint, PageView);
            ribbonBar.ApplicationMenu = MainMenu;

            // main area
            ColLeft = new ColumnDefinition();
            ColRight = new ColumnDefinition();
            RowUp = new RowDefinition();
            RowDown = new RowDefinition();
            RowDown.Height = GridLength.Auto;
            MainGrid = new Grid();
            MainGrid.ColumnDefinitions.Add(ColLeft);
            MainGrid.ColumnDefinitions.Add(ColRight);
            MainGrid.RowDefinitions.Add(RowUp);
            MainGrid.RowDefinitions.Add(RowDown);
            MainDockPanel.Children.Add(MainGrid);

            LeftTree = new ExtendedTreeView();
            LeftTree.PreviewMouseLeftButtonDown += TreeView_PreviewMouseLeftButtonDown;
            AddToMainGrid(LeftTree, 0, 0, 1);

            LVView = new LVViewer();
            AddToMainGrid(LVView, 0, 1, 1);

            LongTextContextMenu = new ContextMenu();
            LongTextContextMenu.Closed += LongTextContextMenuClosed;
            MenuItem copyLongTextItem = new MenuItem();
            copyLongTextItem.Click += CopyLongText;
            LongTextContextMenu.Items.Add(copyLongTextItem);

            // start page
            StartPage_VersionText = new TextBlock();
            StartPage_LicenseType = new Run();
            StartPage_LicenseOwner = new Run();
            Paragraph licenseParagraph = new Paragraph();
            licenseParagraph.Inlines.Add(StartPage_LicenseType);
            licenseParagraph.Inlines.Add(new LineBreak());
            licenseParagraph.Inlines.Add(StartPage_LicenseOwner);
            fd = new FlowDocument();
            fd.Blocks.Add(new BlockUIContainer(StartPage_VersionText));
            fd.Blocks.Add(licenseParagraph);
            StartPage = new ExtendedFlowDocumentPageViewer();
            StartPage.Document = fd;
            AddToMainGrid(StartPage, 0, 0, 2);

            // start page without license
            StartPageNoLicense_VersionText = new TextBlock();
            Hyperlink noLicenseLink = new Hyperlink(new Run("www.product-site.example"));
            noLicenseLink.NavigateUri = new Uri("https://www.product-site.example/");
            noLicenseLink.RequestNavigate += Hyperlink_RequestNavigate;
            FlowDocument noLicenseDocument = new FlowDocument();
            noLicenseDocument.Blocks.Add(new BlockUIContainer(StartPageNoLicense_VersionText));
            noLicenseDocument.Blocks.Add(new Paragraph(noLicenseLink));
            StartPageNoLicense = new ExtendedFlowDocumentPageViewer();
            StartPageNoLicense.Document = noLicenseDocument;
            AddToMainGrid(StartPageNoLicense, 0, 0, 2);

            NoPositionsToView = new ExtendedFlowDocumentPageViewer();
            AddToMainGrid(NoPositionsToView, 0, 0, 2);

            // status bar
            OEMCompany = new TextBlock();
            AllPositionsLabel = new TextBlock();
            OpenPositionsLabel = new TextBlock();
            SumPricesToHereLabel = new TextBlock();
            SumPricesLabel = new TextBlock();
            statusBar = AddItems(new StatusBar(), OEMCompany, AllPositionsLabel, OpenPositionsLabel, SumPricesToHereLabel, SumPricesLabel);
            AddToMainGrid(statusBar, 1, 0, 2);

            EndInit();
        }

        /// <summary>
        /// Adds the items in order and returns the same control, so group and tab construction can
        /// be nested in one expression.
        /// </summary>
        private static T AddItems<T>(T control, params object[] items) where T : ItemsControl
        {
            // Items are added in argument order, which sets their order on screen.
            foreach (object item in items)
                control.Items.Add(item);
            // Returns its argument, so AddItems calls can be nested.
            return control;
        }

        /// <summary>
        /// Sets row, column and span before adding the element; for example, the list view goes
        /// into row 0, column 1, span 1, and the start pages into row 0, column 0, span 2, covering
        /// both columns.
        /// </summary>
        private void AddToMainGrid(UIElement element, int row, int column, int columnSpan)
        {
            Grid.SetRow(element, row);
            Grid.SetColumn(element, column);
            Grid.SetColumnSpan(element, columnSpan);
            // Later children are drawn above earlier ones, so the start pages, added after the
            // tree and list view, are on top of them.
            MainGrid.Children.Add(element);
        }
        #endregion
    }
}
