namespace WinGAEB
{
    using BimBase;
    using LinkModel;
    using mshtml;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.IO;
    using System.Drawing.Printing;
    using System.Linq;
    using System.Printing;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Threading;
    using System.Windows.Ink;
    using System.Xml.XPath;
    using WinGAEB.CopyProtection;
    using WinGAEB.Controls;
    using DalreRel;
    using WinGAEB.LVView;
    using PrintDll;
    using FenveLin;
    using FenveLin.CopyProtection;
    using FenveLin.Tools;
    using FenveLin.LoadStatistics;
    using WinGAEB.Tools;
    using System.Windows.Controls.Ribbon;
    using System.Windows.Controls.Ribbon.Primitives;

    public partial class WinGAEBMainWindow : RibbonWindow, INotifyPropertyChanged
    {
        private GAEB_XML_Handler _myDataHandler;
        private FileOpenMutex _myFileOpenMutex;
        private LoadStatistics _loadStatistics;
        private MarkupElementSerializer _markupSerializer;
        private const string _AppName = "wingaebxml 6";
        private DllPrinter _dllPrinter;
        private PrintQueue _lastPrintQueue;
        private LVPrintPreview _printPreviewWindow;
        private SingleVisibilityCache _currentVisibilityCache;

        private Rect _restoreBounds;
        private WindowState _oldState;
        private bool _bRestoreBoundsChanged;

        private WinGAEB.CopyProtection.LicenseManager _licenseManager;
        private ValidationWindow _validationWindow;
        protected IHTMLDocument2 _validationWindowDocument;
        public HTMLDocumentEvents2_Event _validationWindowDocumentEvent;
        public HTMLDocumentEvents2_onclickEventHandler _validationWindowDocumentClickEventHandler;
        // the event interface is embedded, so the click is joined to the document's connection point as compiled
        // code does for embedded interop events
        private static readonly System.Runtime.InteropServices.ComAwareEventInfo ValidationWindowDocumentClick =
            new System.Runtime.InteropServices.ComAwareEventInfo(typeof(HTMLDocumentEvents2_Event), "onclick");
        private bool _validationWithAdditionalFile;
        private FindWindow _FindWindow;
        private Coupons _coupons;
        private int _currentProgress;
        private LinkFileEntities _links;

        public event PropertyChangedEventHandler PropertyChanged;

        public static void AllowUIToUpdate()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new ExitFrameHandler(delegate(DispatcherFrame frm) { frm.Continue = false; }), frame);
            Dispatcher.PushFrame(frame);
        }

        private readonly PageRange _allPages = new PageRange(1, 0);
        private VisibilityCache _visibilityCaches = new VisibilityCache();
        private bool _saveBidCom = true;
        private bool SaveAsCommandHandlerAsksForProtocoll = true;

        public WinGAEBMainWindow()
        {
            this._myFileOpenMutex = new FileOpenMutex();
            this._myDataHandler = new GAEB_XML_Handler(this._myFileOpenMutex);
            this._dllPrinter = new DllPrinter(this._myDataHandler, false);

            // read global settings
            WinGAEBGlobals.Instance.SettingsManager.LoadSettings();

            // read license keys and select the active one
            this._licenseManager = new WinGAEB.CopyProtection.LicenseManager();
            this._licenseManager.LoadLicenses(((App)App.Current).CommandLineLicense);

            InitializeComponent();

            // the handler replaces its DataContext with a new root on every load; the tree follows it
            this.LeftTree.SetBinding(FrameworkElement.DataContextProperty, new System.Windows.Data.Binding("DataContext") { Source = this._myDataHandler });
            this.LeftTree.OnSelectItem += new WinGAEB.Controls.ExtendedTreeView.OnSelectItemType(this.OnTreeViewSelectItem);
            this.LVView.SelectedItemChanged += new OnSelectedItemChanged(this.NewBindingUpToHere);

            var _uiItemBuilder = new UILVItemBuilder(this.LVView);
            LVItemBuilderManager.CreateItemBuilder("UIItemBuilder", _uiItemBuilder);

            // register print item builder
            var _printItemBuilder = new LVItemBuilder();
            LVItemBuilderManager.CreateItemBuilder("PrintItemBuilder", _printItemBuilder);

            if (!WinGAEBGlobals.Instance.AppArgs.HasFlag(FenveLin.ApplicationArguments.PrintDocument)
                && !WinGAEBGlobals.Instance.AppArgs.HasFlag(ApplicationArguments.UseWinGAEBVergabe) 
                && !WinGAEBGlobals.Instance.AppArgs.HasFlag(ApplicationArguments.UseWinGAEBVergabe3))
            {
                this.Closing += (sender, e) =>
                {
                    RoutedEventArgs args = new RoutedEventArgs(WinGAEBMainWindow.NullEvent);
                    CloseCommandHandler(sender, args);

                    if (!args.Handled)
                    {
                        e.Cancel = true;
                    }
                };
            }

            this._currentVisibilityCache = this._visibilityCaches[SingleVisibilityCache.CacheTypeEnum.All];
            if (SystemParameters.WorkArea.Width > 1280)
            {
                this.WindowState = WindowState.Normal;
                this.Height = (SystemParameters.WorkArea.Height <= 960) ? SystemParameters.WorkArea.Height : 960;
                this.Width = 1280;
            }

            // reinit search window: prevent reuse of content if program is restarted as otherwise, e.g. ids with different length
            // may produce unexpected results
            this._FindWindow = null; // very important so that ids are reset if we open another file
            this._coupons = null;
        }

        public void LeftWindowDock()
        {
            if (this.WindowState != WindowState.Normal)
            {
                this.WindowState = WindowState.Normal;
            }
            this.Height = SystemParameters.WorkArea.Height;
            this.Width = SystemParameters.WorkArea.Width / 2;
            this.Top = 0;
            this.Left = 0;

        }

        private void LongTextContextMenuClosed(object sender, RoutedEventArgs e)
        {
            if (this.LongTextContextMenu.Items.Count > 1)
            {
                this.LongTextContextMenu.Items.RemoveAt(1);
            }
        }

        public void RightWindowDock()
        {
            if (this.WindowState != WindowState.Normal)
            {
                this.WindowState = WindowState.Normal;
            }
            this.Height = SystemParameters.WorkArea.Height;
            this.Width = SystemParameters.WorkArea.Width / 2;
            this.Top = 0;
            this.Left = SystemParameters.WorkArea.Width - Width;

        }

        public bool RefreshProtocol(object sender, RoutedEventArgs e)
        {
            bool retVal = false;

            try
            {
                // CAUTION: A call of SaveCommandHandler does not mean that the document has been saved or that this method is called within
                // the save command handler. The values for whether a Dialog was canceled can be found in args: when calling this method from
                // within the save command handler, args is actually the result of the handler. If it is called by the validate command handler,
                // args does contain some random/not initialized values.
                if (this._myDataHandler.DataContext.Edited)
                {
                    SaveCommandHandler(this, e);
                    retVal = e.Handled;
                }
                else
                {
                    retVal = true;
                }

                if (retVal)
                {
                    BuildValidationProtokoll();
                }
            }
            catch (Exception )
            {
                // ok
            }

            return retVal;
        }

        public void OnValidationWindowClosed()
        {
            this.TempTopmost();
            if (((int)WinGAEBGlobals.Instance.AppArgs & (int)ApplicationArguments.DockWindow) != 0)
            {
                this.LeftWindowDock();
            }
        }

        private void TempTopmost()
        {
            // Make the MainWindow TOPMOST after closing a validation window to make it visible and not hidden by the now minimized MainWindow.
            this.Topmost = true;

            // However this will just cause the window to pop up in front of the currently focused application.
            // To cancel this topmost behaviour, dispatch the call to dispatcher
            this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => { this.Topmost = false; }));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            bool quiet = false;
            bool closeApplicationImmediately = false; // Ausstieg über Args

            if (((int)WinGAEBGlobals.Instance.AppArgs & (int)ApplicationArguments.PrintDocument) != 0)
            {
                quiet = true;
            }

            // show warning if reading/saving settings failed
            if (WinGAEBGlobals.Instance.SettingsManager.HasErrorMessage)
            {
                WinGAEBGlobals.Instance.SettingsManager.ShowMessageBox();
            }

            // TryLicenseMessage
            if(this._licenseManager.HasMessage())
            {
                this._licenseManager.ShowMessage(this, false);
            }

            // Set QuickAccessToolbar is on Top, if WinGEAB Settings request toolbar on top
            // setting value is 0 -> ShowQuickAccessToolBarOnTop = true
            if (WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.RibbonToolbarPosition == 0)
                ribbonBar.ShowQuickAccessToolBarOnTop = true;
            else
                ribbonBar.ShowQuickAccessToolBarOnTop = false;

            ReplaceRibbonApplicationMenuButtonContent(MainMenu);

            // write license to main window title; also write "only viewer"
            if(WinGAEBGlobals.Instance.GlobalCopyProtection.CurrentKey != null)
            {
                this.ActiveLicenseTB.Text = WinGAEBGlobals.Instance.GlobalCopyProtection.CurrentKey.AGANIdentifier;
                this.ActiveLicenseTB.TextBoxWidth= 250;
            }
            else
            {
                this.ActiveLicenseTB.Text = "wingaeb xml viewer";
                this.ActiveLicenseTB.TextBoxWidth = 250;
            }

            // read file to open
            string fileName = ((App)App.Current).FileToOpen;
            string additionalfileName = WinGAEBGlobals.Instance.AdditionalFileToOpen;

            bool onlyViewer = WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.IsViewerOnly;
            if (!string.IsNullOrEmpty(fileName) && ReadLicenseFromFile(fileName) != null)
            {
                onlyViewer = true;
            }

            LicenseSelctorWindowResults selectionResult = LicenseSelctorWindowResults.NoResult;
            while (_licenseManager.ActiveLicenseKey == null && !onlyViewer)
            {
                LicenseSelectorWindow selectLicWindow = new LicenseSelectorWindow();
                selectLicWindow.Owner = this;
                selectLicWindow.ShowDialog();

                // read and evaluate result of license selection window
                selectionResult = selectLicWindow.SelectorResult;
                switch (selectionResult)
                {
                    case LicenseSelctorWindowResults.Viewer:
                        // user wants to work without license
                        WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.IsViewerOnly = true;
                        WinGAEBGlobals.Instance.SettingsManager.SaveApplicationSettings();

                        // yet no license available
                        onlyViewer = true;
                        break;
                    case LicenseSelctorWindowResults.EnterLicense:
                        this.RegisterCommandHandler(this, null);
                        break;
                }

                // check if close application
                if (selectionResult == LicenseSelctorWindowResults.Quit)
                {
                    closeApplicationImmediately = true;
                    Application.Current.Shutdown();
                    break;
                }
            }
#if !DEBUG
            // show nag screen
            if (_licenseManager.ActiveLicenseKey != null && _licenseManager.ActiveLicenseKey.IsPortalLicense && !_licenseManager.ActiveLicenseKey.IsFeatureLicensed(FeatureCode.WorkWithoutLicense))
            {
                Coupon coupon = null;
                _coupons = new Coupons();
                try
                {
                    if (_coupons.ReadCoupons())
                    {
                        coupon = _coupons.GetCurrent();
                    }
                }
                catch
                {
                   ; // ignore errors
                }

                Nag nagScreen = new Nag();
                nagScreen.Owner = this;
                nagScreen.LicenseeName = this._licenseManager.ActiveLicenseKey.AGANIdentifier;
                nagScreen.CouponCode = coupon?.Code;
                nagScreen.CouponPercentage = coupon?.Percentage;
                nagScreen.ShowDialog();
            }
#endif

            // select start view window here!
            if (string.IsNullOrWhiteSpace(WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.ActiveLicenseKey?.LicenseKey)
                && WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.IsViewerOnly)
            {
                this.SetView(Tools.Views.StartViewNoLicense);
            }
            else
            {
                this.SetView(Tools.Views.StartView);
            }


            // for user convenience: suggest program selection for registry APPLICATIONS
            if (!closeApplicationImmediately)
            {
                List<string> strings = WinGAEB.Tools.Elevator.ReadRegistryStrings();
                if (strings != null && strings.Count > 0 && !quiet && WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.DefaultGAEBProgramCheck)
                {
                    Standardprogramm standardPrograms = new Standardprogramm();
                    standardPrograms.Owner = this;
                    standardPrograms.ShowDialog();


                    WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.DefaultGAEBProgramCheck = standardPrograms.CheckBoxAskAgain.IsChecked ?? false;
                    if (standardPrograms.bYes)
                    {
                        if (!WinGAEB.Tools.Elevator.IsElevated)
                        {
                            string str = "Bitte beantworten Sie die folgende Frage nach Rechten mit \"Ja\"";
                            string caption = "Registrierung";
                            System.Windows.MessageBox.Show(this, str, caption, MessageBoxButton.OK);
                        }
                        WinGAEB.Tools.Elevator.WriteRegistryStrings(strings);
                    }
                }

                // check for update only every day
                bool daily = !WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.LastCheckForUpdatesSpecified || WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.LastCheckForUpdates < System.DateTime.Today;
                if (WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.CheckForUpdates && daily)
                {
                    WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.LastCheckForUpdatesSpecified = true;
                    WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.LastCheckForUpdates = System.DateTime.Today;
                    string newExecutable = UpdateAvailable();
                    if (!string.IsNullOrWhiteSpace(newExecutable))
                    {
                        OpenUpdateDialog(newExecutable);
                    }
                }
            }

            SetApplicationTitle();

            this.StartPage.HideZoom();

            // Start-File has be opened externally
            if (!string.IsNullOrWhiteSpace(fileName) && !closeApplicationImmediately)
            {
                fileName = RemoveFromTemp(fileName);
                if (String.IsNullOrWhiteSpace(additionalfileName))
                {
                    OpenFile(fileName, null, true); // operation is silent
                }
                else
                {
                    OpenFile(fileName, additionalfileName, true); // operation is silent
                }

                // That's it, open and print
                if (this._myDataHandler.IsFileOpen && quiet)
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new System.Action(() =>
                    {
                        QuickPrintCommandHandler(null, null);
                        Application.Current.Shutdown(0);
                    }));
                }
            }

            // build binding for license label for trial information
            Binding mybinding = new Binding("ActiveLicenseKey.AGANIdentifier");
            mybinding.Source = this._licenseManager;
            mybinding.Mode = BindingMode.OneWay;
            this.ActiveLicenseTB.SetBinding(TextBlock.TextProperty, mybinding);

            // horizontal scrolling
            // after the window is shown make sure that the requested width is available
            ScrollBar hScrollBar = this.LeftTree.HorizontalScrollBar;
            ScrollViewer scrollViewer = this.LeftTree.ScrollViewer;
            hScrollBar.Scroll += this.LeftTree.OnScrollManualScroll;
            hScrollBar.MouseDown += this.LeftTree.OnScrollManualScroll;
            scrollViewer.ScrollChanged += this.LeftTree.OnScrollViewerScroll;

            // changed label in the ribbonbar
            SaveBillAsX86Btn.Label = "Abrechnungs LV" + Environment.NewLine + "(X86) erstellen";
            SaveBillAsX86Btn.Height *= 1.5;

            // MainWindow is Hidden behind other Windows when starting from outside WinGAEB. Activate MainWindow ;)
            // Handle Topmost-Hack: looks like: After Deactivation of Topmost, WinGEAB is never set to fron again)
            Topmost = false;
            Focus();
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
            AddCommandBindings();

            SetApplicationTitle();
            WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.RecentDocumentManager.DelUnknownsDocuments(); // fehlende Dokumente löschen
            UpdateRecentDocumentList();

            this.UpdateVATs();

            MainMenu.MouseLeave += delegate (Object lfsender, MouseEventArgs lfe) {
                this.LVView.Focus();    // set focus correcty otherwise one is not able to swith between list view and tree view when pressing ctrl + tab
            };

            // Link in UI updaten
            string version = "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString(); ;

            // use getter to get version string from assembly
            this.StartPage_VersionText.Text = version;
            this.StartPageNoLicense_VersionText.Text = version;

            this.StartPage_LicenseType.Text = WinGAEBGlobals.Instance.GlobalCopyProtection.CurrentKey.LicenseName;
            this.StartPage_LicenseOwner.Text = WinGAEBGlobals.Instance.GlobalCopyProtection.CurrentKey.AGANIdentifier;
        }
        protected override void OnStateChanged(EventArgs e)
        {
            bool unmin = false;
            bool min = false;
            if (this.WindowState == WindowState.Minimized)
            {
                if (_oldState == WindowState.Normal)
                    min = true;
            }
            else if (this.WindowState == WindowState.Normal && _oldState == WindowState.Minimized)
                unmin = true;
            _oldState = this.WindowState;

            if (min && _restoreBounds != this.RestoreBounds)
            {
                _restoreBounds = this.RestoreBounds;
                _bRestoreBoundsChanged = true;
            }


            base.OnStateChanged(e);
            this.OnResized();
            if (unmin && _restoreBounds.Width != 0.0 && _bRestoreBoundsChanged)
            {
                _bRestoreBoundsChanged = false;

                this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new System.Action(() =>
                {
                    this.Left = _restoreBounds.Left + 7;
                    _restoreBounds.X = _restoreBounds.X + 7;
                    this.Top = _restoreBounds.Top + 30;
                    _restoreBounds.Y = _restoreBounds.Y + 30;
                }));
            }
        }

        public GAEB_XML_Handler XMLHandler
        {
            get { return this._myDataHandler; }
        }

        public WinGAEB.LVView.LVViewer LVViewer
        {
            get { return this.LVView; }
            set { this.LVView = value; }
        }

        private void SetApplicationTitle()
        {
            string appName = _AppName;

            bool isOnlyViewerLicense = false;
            if (WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.LicenseKeysCount == 0
                && WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.IsViewerOnly)
            {
                appName += " (Viewer)";
                isOnlyViewerLicense = true;
            }

            if (this._myDataHandler != null && this._myDataHandler.CurrentMainFileInfo != null)
            {
                string title = appName + " - Angebotsaufforderung: " + this._myDataHandler.CurrentMainFileInfo.Name;
                if (this._myDataHandler.CurrentAdditionalFileInfo != null)
                {
                    title += " - Angebot: " + this._myDataHandler.CurrentAdditionalFileInfo.Name;
                }
                // check if window is readonly and alter title accordingly
                if (this._myDataHandler.MyGAEB != null)
                {
                    if (this._myDataHandler.MyGAEB.IsDA8_01256_() == true)
                    {
                        if (this._myDataHandler.MyGAEB.IsDA80() == true)
                        {
                            title = appName + " - LV Katalog: " + this._myDataHandler.CurrentMainFileInfo.Name;
                        }
                        else if (this._myDataHandler.MyGAEB.IsDA81() == true)
                        {
                            title = appName + " - Leistungsbeschreibung: " + this._myDataHandler.CurrentMainFileInfo.Name;
                        }
                        else if (this._myDataHandler.MyGAEB.IsDA82() == true)
                        {
                            title = appName + " - Kostenansatz: " + this._myDataHandler.CurrentMainFileInfo.Name;
                        }
                        else if (this._myDataHandler.MyGAEB.IsDA85() == true)
                        {
                            title = appName + " - Nebenangebot: " + this._myDataHandler.CurrentMainFileInfo.Name;
                        }
                        else if (this._myDataHandler.MyGAEB.IsDA86() == true)
                        {
                            if (this._myDataHandler.MyGAEB.ContainsX86BillMarker())
                            {
                                title = appName + " - Abrechnung: " + this._myDataHandler.CurrentMainFileInfo.Name;
                            }
                            else
                            {
                                title = appName + " - Auftrag: " + this._myDataHandler.CurrentMainFileInfo.Name;
                                if (this._myDataHandler.CurrentAdditionalFileInfo != null)
                                {
                                    title += " - Aufmaß: " + this._myDataHandler.CurrentAdditionalFileInfo.Name;
                                }
                            }
                        }

                        if (!isOnlyViewerLicense)
                        {
                            if (ParserGlobals.Instance.LoadingEditableDA86 == false)
                            {
                                title += " (schreibgeschützt)";
                            }
                        }
                    }
                }
                this.Title = title;
            }
            else
            {
                this.Title = appName;
            }
        }


        public void OnTreeViewSelectItem(object sender, MarkupElement markup)
        {
            if (markup != null)
            {
                MarkupElement m = this._markupSerializer.FindByID(markup.ID);
                this.LVView.SelectItem(m, null);
            }
        }

        public void NewBindingUpToHere(object sender, DataClass dataClass)
        {
            NewBindingUpToHere(dataClass);
        }

        void NewBindingUpToHere(DataClass dataClass)
        {
            try
            {
                // build binding for sum is delivered separately
                Binding mybinding = new Binding("UpToHereString");
                mybinding.Mode = BindingMode.OneWay;
                mybinding.Source = dataClass;
                this.SumPricesToHereLabel.SetBinding(TextBlock.TextProperty, mybinding);
            }
            catch (Exception ex)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "MainWindow::NewBindUpToHere", ex);
            }
        }

        private void FlowDocPreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return || e.Key == Key.Tab)
                {
                    e.Handled = true;
                }

                else if (e.Key == Key.Prior)
                {
                    e.Handled = true;
                }

                else if (e.Key == Key.Next)
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "MainWindow::FlowDocPreviewKeyDown", ex);
            }
        }

        #region show/hide position details

        public void SetPositionDetailVisibility()
        {
            if (OpenEntriesBtn.IsChecked == true)
            {
                _currentVisibilityCache.ContainsEditableMarkupElementType = ContainsEditableMarkupElementType.OpenEntries;
            }

            if (BidderDataIndexBtn.IsChecked == true)
            {
                if ((_currentVisibilityCache.EditableMarkupElementType & EditableMarkupElementType.EditableMarkupElementType_LT) == 0)
                {
                    _currentVisibilityCache.EditableMarkupElementType |= EditableMarkupElementType.EditableMarkupElementType_LT;
                }
                if ((_currentVisibilityCache.EditableMarkupElementType & EditableMarkupElementType.EditableMarkupElementType_BW) == 0)
                {
                    _currentVisibilityCache.EditableMarkupElementType |= EditableMarkupElementType.EditableMarkupElementType_BW;
                }
                if ((_currentVisibilityCache.EditableMarkupElementType & EditableMarkupElementType.EditableMarkupElementType_AO) == 0)
                {
                    _currentVisibilityCache.EditableMarkupElementType |= EditableMarkupElementType.EditableMarkupElementType_AO;
                }
            }

            if (FilledEntriesBtn.IsChecked == true)
            {
                _currentVisibilityCache.ContainsEditableMarkupElementType = ContainsEditableMarkupElementType.FilledEntries;
            }
        }
        public void TogglePositionDetailVisibility(MarkupElementType elementType)
        {
            MarkupElementType newVisibility = _currentVisibilityCache.MarkupElementType;

            // add or remove detail to visibility flags
            if ((newVisibility & elementType) != 0)
            {
                newVisibility -= elementType;
            }
            else
            {
                newVisibility |= elementType;
            }

            // update visibility flags
            _currentVisibilityCache.MarkupElementType = newVisibility;
        }
        #endregion

    }
}
