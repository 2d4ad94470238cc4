/*
 * Runs the main window's ribbon commands: saving a reduced XML copy, opening the PDF help and
 * readme files, searching, print preview, full print and quick print, loading an additional offer
 * or quantity file, and Excel export. Each command has a CanExecute handler, and most of them only
 * enable the command when _myDataHandler has a file open. The execute handlers check license flags
 * on WinGAEBGlobals.Instance.GlobalCopyProtection and, when a flag is missing, show a license
 * dialog through ShowNeedsLicenseWindow. The print paths share _dllPrinter, _allPages,
 * _currentVisibilityCache and _lastPrintQueue: PrintPrepare must run before the XPS document is
 * read, and PrintDone is called afterwards. Most handlers end by giving keyboard focus back to
 * LVView.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using System.ComponentModel;
using System.Reflection;
using System.IO;
using System.Windows.Documents;
using System.Collections.Generic;

using GaebXmlData;
using FenveLin;
using FenveLin.Tools;
using static FenveLin.InfoClass;
using FenveLin.LoadStatistics;
using DalreRel;
using FenveLin.Import;

using System.Globalization;
using PrintDll;
using System.Windows.Threading;
namespace WinGAEB
{
    /// <summary>
    /// Interaction logic for WinGAEBMainWindow.xaml
    /// </summary>
    public partial class WinGAEBMainWindow : RibbonWindow, INotifyPropertyChanged
    {
        #region SaveCommandHandler
        /// <summary>
        /// Saves a reduced XML copy of the open award. The file filter is chosen from the award's
        /// DP value and the suggested name is derived from the current main file. The save goes
        /// through SaveReducedXMLToFile, and afterwards the user can open the result in another
        /// instance.
        /// </summary>
        private void SaveAsReducedXMLCommandHandler(object sender, RoutedEventArgs e)
        {
            // The body of this if is the whole try/catch statement, so the else below belongs to
            // this if. When the Convert flag is off, nothing is saved and only the license dialog
            // appears.
            if(WinGAEBGlobals.Instance.GlobalCopyProtection.Convert)
            try
            {
                // Stays null unless SaveReducedXMLToFile reports success. It is read after the
                // dialog has been disposed to decide whether to offer opening the file.
                string fileNewlySavedTo = null;
                using (var sd = new System.Windows.Forms.SaveFileDialog())
                {
                    sd.ValidateNames = false;

                    // With no Award, no dialog is shown and fileNewlySavedTo stays null, so only
                    // the focus reset further down happens.
                    if (_myDataHandler.MyGAEB.Award != null)
                    {
                        // Default filter, kept for any DP value the switch does not list.
                        var filter = "GAEB X83 Angebotsaufforderung (*.x83)|*.x83|Alle Dateien|*.*";
                        switch (_myDataHandler.MyGAEB.Award.DP)
                        {
                            case tgAwardDP.Item80:
                                filter = "GAEB X81 LV Katalog (*.x80)|*.x80|Alle Dateien|*.*";
                                break;
                            case tgAwardDP.Item81:
                                filter = "GAEB X81 Leistungsbeschreibung (*.x81)|*.x81|Alle Dateien|*.*";
                                break;
                            case tgAwardDP.Item82:
                                filter = "GAEB X82 Kostenansatz (*.x82)|*.x82|Alle Dateien|*.*";
                                break;
                            case tgAwardDP.Item83:
                            // Item83 and Item83Z share the X83 filter, just as the four Item86
                            // variants below share the X86 filter.
                            case tgAwardDP.Item83Z:
                                filter = "GAEB X83 Angebotsaufforderung (*.x83)|*.x83|Alle Dateien|*.*";
                                break;
                            case tgAwardDP.Item85:
                                filter = "GAEB X85 Nebenangebot (*.x85)|*.x85|Alle Dateien|*.*";
                                break;
                            case tgAwardDP.Item86:
                            case tgAwardDP.Item86Z:
                            case tgAwardDP.Item86ZE:
                            case tgAwardDP.Item86ZR:
                                filter = "GAEB X86 Auftrag (*.x86)|*.x86|Alle Dateien|*.*";
                                break;
                        }

                        sd.Filter = filter;
                        
                        // The dialog starts in the folder of the currently open main file.
                        sd.InitialDirectory = _myDataHandler.CurrentMainFileInfo.DirectoryName;
                        // Strips the extension from the current file name and appends ".reduced".
                        // For example, Name "Projekt.x83" with Extension ".x83" gives 11 - 4 = 7
                        // characters, "Projekt", and the suggested name becomes "Projekt.reduced".
                        sd.FileName = _myDataHandler.CurrentMainFileInfo.Name.Substring(0, _myDataHandler.CurrentMainFileInfo.Name.Length - _myDataHandler.CurrentMainFileInfo.Extension.Length) + ".reduced";

                        if (sd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // Replaces the window-level _loadStatistics with a fresh instance,
                            // which collects the messages of this save only.
                            _loadStatistics = new LoadStatistics();
                            // The event is marked handled and the path remembered only when the
                            // save returns true. A failed save leaves fileNewlySavedTo null, so no
                            // follow-up question is asked.
                            if (_myDataHandler.SaveReducedXMLToFile(sd.GetFileName_WindowsForms(), _loadStatistics, false))
                            {
                                e.Handled = true;
                                fileNewlySavedTo = sd.GetFileName_WindowsForms();
                            }

                        }

                    }
                }
                // Ask if we should open the newly saved file
                if (!string.IsNullOrEmpty(fileNewlySavedTo))
                {
                    // This inner try keeps a failure in the question or in starting another
                    // instance separate from the save. The failure is logged, and the focus reset
                    // below still runs.
                    try
                    {
                        if (MessageBox.Show(this, "Soll die erzeugte Datei geöffnet werden?", "Reduzierte XML speichern", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            // The path is wrapped in quotes so that a path containing spaces
                            // reaches the new instance as a single argument.
                            StartAnotherInstance("\"" + fileNewlySavedTo + "\"", false);
                        }
                    }
                    catch(Exception ex)
                    {
                        WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "SaveAsReducedXMLCommandHandler", ex);
                    }
                }


                // Runs only on the success path. If the outer catch fires, focus is not moved back
                // to the list view.
                LVView.FocusElement();
            }

            catch (Exception Ex)
            {
                // Catches anything thrown by the dialog or the save and logs it under the method
                // name. The user is not told.
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "MainWindow::SaveAsReducedXMLCommandHandler", Ex);
            }
            else
            {
                // The first address becomes the visible link text. The second one, chosen by
                // license type, is the target the link actually opens (see
                // ShowNeedsLicenseWindow).
                var url = "https://vendor.example/produkt/tool/";
                var pluslizenzurl = FenveLin.ParserGlobals.Instance.GlobalCopyProtection.IsViewerOrPortalLicense ? "https://vendor.example/produkt/tool/?ref=no_license" : "https://vendor.example/produkt/tool/?ref=no_plus";
                ShowNeedsLicenseWindow("Plus Lizenz erforderlich", "Für diese Funktion benötigen Sie eine \"Plus\"-Lizenz.\nFür weitere Informationen besuchen Sie unsere Website:", url, pluslizenzurl);
            }
        }

        /// <summary>
        /// Shows a modal CustMsgbox owned by this window, with a message, a hyperlink and a single
        /// OK button. It returns once the user closes the box.
        /// </summary>
        void ShowNeedsLicenseWindow(string title, string message, string specificLink , string alternativeLinkToVisit)
        {
            var dlg = new CustMsgbox() { Owner = this, Height = 200, Width = 460 };
            dlg.MessageboxText = message;

            // With a blank specificLink, as the print handlers pass, the hyperlink keeps its
            // default target and text but is still made visible below.
            if (!string.IsNullOrWhiteSpace(specificLink))
            {
                // The link opens alternativeLinkToVisit when one is given and otherwise
                // specificLink. The displayed text is always specificLink.
                dlg.HyperlinkInTextBlock.NavigateUri = new Uri(String.IsNullOrWhiteSpace(alternativeLinkToVisit) ? specificLink : alternativeLinkToVisit);
                // The text is replaced only when the hyperlink's first inline is a Run. Otherwise
                // its existing text stays.
                var ri = dlg.HyperlinkInTextBlock.Inlines.FirstInline as Run;
                if (ri != null) ri.Text = specificLink;
            }

            dlg.MessageboxTitle = title;
            // Only the second button is shown, labelled OK. The first one is hidden and has empty
            // text.
            dlg.btn1Text = "";
            dlg.btn2Text = "OK";
            dlg.HyperlinkVisible = true;
            dlg.btn1Visible = false;
            dlg.btn2Visible = true;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Static entry point for code that has no window reference. It uses the last
        /// WinGAEBMainWindow in Application.Current.Windows as the owner and shows nothing when no
        /// such window exists.
        /// </summary>
        public static void StaticShowNeedsLicenseWindow(string title, string specificMessage, string specificLink, string alternativeLinkToVisit)
        {
            Window parent = null;
            foreach (Window window in Application.Current.Windows)
            {
                if (window is WinGAEBMainWindow)
                {
                    parent = window;// Will be the last WinGAEBMainWindow;
                }
            }
            WinGAEBMainWindow parentMW = parent as WinGAEBMainWindow;
            if (parentMW != null) { parentMW.ShowNeedsLicenseWindow(title, specificMessage, specificLink, alternativeLinkToVisit); }
        }
        
        /// <summary>
        /// Shows the message only if at least one WinGAEBMainWindow is open. The window found is
        /// used just for that check, because the MessageBox is shown without an owner.
        /// </summary>
        public static void StaticShowMessageWindow(string message)
        {
            Window parent = null;
            foreach (Window window in Application.Current.Windows)
            {
                if (window is WinGAEBMainWindow)
                {
                    parent = window;// Will be the last WinGAEBMainWindow;
                }
            }
            if (parent is WinGAEBMainWindow) { 
                MessageBox.Show(message, "Information", MessageBoxButton.OK, MessageBoxImage.Information); }
        }

        /// <summary>
        /// Enables the reduced save only when a file is open and the GAEB data is of type DA80, 81,
        /// 82, 83, 85 or 86. DA84 offers are not in the list, so the command stays disabled for
        /// them.
        /// </summary>
        private void SaveAsReducedXMLCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_myDataHandler != null
                    && _myDataHandler.IsFileOpen
                    && _myDataHandler.MyGAEB != null
                    && (_myDataHandler.MyGAEB.IsDA80()==true
                        || _myDataHandler.MyGAEB.IsDA81()==true
                        || _myDataHandler.MyGAEB.IsDA82()==true
                        || _myDataHandler.MyGAEB.IsDA83()==true
                        || _myDataHandler.MyGAEB.IsDA85()==true
                        || _myDataHandler.MyGAEB.IsDA86()==true)
                    )
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        #endregion SaveCommandHandler

        #region HelpCommandHandler
        /// <summary>
        /// Opens the help PDF stored next to the executing assembly through Process.Start, which
        /// hands the file to the program registered for PDFs.
        /// </summary>
        private void HelpCommandHandler(object sender, RoutedEventArgs e)
        {
            // The path is built by plain string concatenation, with a backslash between the
            // assembly folder and the file name.
            string helppath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\wingaebxml.pdf";
            try
            {
                if (!File.Exists(helppath))
                {
                    MessageBox.Show(this, "Die wingaeb xml-Hilfe konnte nicht gefunden werden.", "Hilfe nicht gefunden", MessageBoxButton.OK, MessageBoxImage.Stop);
                }
                else
                {
                    // A Win32Exception from here is taken to mean that no program is available to
                    // open PDFs, and the catch shows the matching hint. Other exception types are
                    // not caught.
                    Process.Start(helppath);
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                MessageBox.Show(this, "Der Acrobat Reader konnte nicht gefunden werden. Installieren Sie bitte den Acrobat Reader, um die Hilfe zu öffnen. Den Acrobat Reader können Sie unter www.acrobat.com herunter laden.", "Acrobat Reader nicht installiert", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
            // Runs after the missing-file message, the successful start and the Win32Exception
            // alike.
            LVView.FocusElement();
        }

        /// <summary>
        /// Same pattern as HelpCommandHandler, but for the separate help file on quantity capture.
        /// </summary>
        private void HelpQtyCommandHandler(object sender, RoutedEventArgs e)
        {
            string helppath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\wingaebxml_Abrechnung.pdf";
            try
            {
                if (!File.Exists(helppath))
                {
                    MessageBox.Show(this, "Die wingaeb xml-Hilfe zur Mengenerfassung konnte nicht gefunden werden.", "Hilfe nicht gefunden", MessageBoxButton.OK, MessageBoxImage.Stop);
                }
                else
                {
                    Process.Start(helppath);
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                MessageBox.Show(this, "Der Acrobat Reader konnte nicht gefunden werden. Installieren Sie bitte den Acrobat Reader, um die Hilfe zu öffnen. Den Acrobat Reader können Sie unter www.acrobat.com herunter laden.", "Acrobat Reader nicht installiert", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        LVView.FocusElement();
        }

        /// <summary>
        /// Help stays enabled even when no file is open.
        /// </summary>
        private void HelpCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion HelpCommandHandler

        #region FindHandler
        /// <summary>
        /// Opens a new non-modal FindWindow owned by this window. The instance is stored in
        /// _FindWindow so that FindCanExecuteHandler can disable the command while it is visible.
        /// </summary>
        private void FindCommandHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                _FindWindow = new FindWindow();
                _FindWindow.Owner = this;
                _FindWindow.Show();
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // Focus goes back to the list view only on a Win32Exception. On success, focus
                // stays with the find window.
                LVView.FocusElement();
            }
        }

        private void FindCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled when a file is open and either no find window was created yet or the last
            // one is no longer visible.
            e.CanExecute = _myDataHandler != null && _myDataHandler.IsFileOpen && (_FindWindow == null || !_FindWindow.IsVisible);
        }

        /// <summary>
        /// Public so other windows can jump to a result. A null or empty key is ignored; otherwise
        /// the position is selected through SelectPosWithOz and the list view gets focus.
        /// </summary>
        public void ShowHit(string ozOrGaebId)
        {
            if (!string.IsNullOrEmpty(ozOrGaebId))
            {
                SelectPosWithOz(ozOrGaebId);
                LVView.FocusElement();
            }
        }

        /// <summary>
        /// Returns an empty list instead of null when the search string is empty or there is no
        /// DataContext, so callers can always iterate the result. _myDataHandler itself is not
        /// checked for null here.
        /// </summary>
        public List<DataClass> Find(string searchString, bool caseSensitive)
        {
            if (!string.IsNullOrEmpty(searchString) && _myDataHandler.DataContext != null)
            {
                return _myDataHandler.DataContext.Find(searchString, caseSensitive);
            }
            return new List<DataClass>();
        }

        #endregion FindHandler

        #region NewsCommandHandler
        /// <summary>
        /// Opens Readme.pdf from the assembly folder, with the same missing-file and Win32Exception
        /// handling as the help commands.
        /// </summary>
        private void NewsCommandHandler(object sender, RoutedEventArgs e)
        {
            string helppath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Readme.pdf";
            try
            {
                if (!File.Exists(helppath))
                {
                    MessageBox.Show(this, "Die wingaeb xml-Versionshinweise konnten nicht gefunden werden.", "Readme nicht gefunden", MessageBoxButton.OK, MessageBoxImage.Stop);
                }
                else
                {
                    Process.Start(helppath);
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                MessageBox.Show(this, "Der Acrobat Reader konnte nicht gefunden werden. Installieren Sie bitte den Acrobat Reader, um das Readme zu öffnen. Den Acrobat Reader können Sie unter www.acrobat.com herunter laden.", "Acrobat Reader nicht installiert", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        LVView.FocusElement();
        }
        #endregion NewsCommandHandler

        #region PrintCommandHandler
        /// <summary>
        /// First shows the print settings dialog. Depending on the choices, it then shows a
        /// preview, prints all pages to the PDF printer queue, or uses the system print dialog with
        /// an optional page range.
        /// </summary>
        private void PrintCommandHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                // The settings dialog is built from the stored printer settings, so its options
                // start from the saved values.
                var pdsettings = new WinGAEB.Settings.PrintSettings(WinGAEBGlobals.Instance.SettingsManager.WinGAEBPrinterSettings);

                pdsettings.Owner = this;
                if (pdsettings.ShowDialog() == true)
                {
                    try
                    {

                        if (pdsettings.ShowPreview)
                        {
                            // The preview always prepares every page. PrintPrepare must run before
                            // XpsDocument is read, because it builds the document that the preview
                            // shows.
                            _dllPrinter.PrintPrepare(_allPages, _currentVisibilityCache);// _allPages is global and initialized in the ctor before InitializeComponent();
                            _printPreviewWindow = new LVPrintPreview();
                            _printPreviewWindow.Owner = this;

                            _printPreviewWindow.Document = _dllPrinter.LvPrinter.XpsDocument.GetFixedDocumentSequence();
                            // PrintDone is wired to the preview's Closed event and is also called
                            // in the finally block below, so on this path it runs twice.
                            _printPreviewWindow.Closed += new EventHandler(PrintDone);
                            _printPreviewWindow.ShowDialog();
                        }
                        else
                        {
                            System.Windows.Controls.PrintDialog pd = new System.Windows.Controls.PrintDialog();
                            
                            if(pdsettings.PrintPdf)
                            {
                                // The PDF path shows no print dialog, so no page range is offered
                                // and every page is printed.
                                pd.UserPageRangeEnabled = false;
                                System.Printing.PrintQueue pq = null;
                                bool doexit = false;
                                // The queue is looked up by name on the local print server. The
                                // server object is disposed right after the lookup, and the queue
                                // reference is kept.
                                using (System.Printing.LocalPrintServer localPrintServer = new System.Printing.LocalPrintServer())
                                {
                                    try
                                    {
                                        pq = localPrintServer.GetPrintQueue("Microsoft Print to PDF");
                                    }
                                    catch (Exception)
                                    {
                                        // Any failure in the lookup is caught here. The flag then
                                        // shows the missing-printer message and prevents printing.
                                        doexit = true;
                                    }
                                }
                                if (doexit)
                                {
                                    MessageBox.Show(this, "Der Drucker \"Microsoft Print To PDF\" konnte nicht gefunden werden. Dieser ist erst ab Windows 10 verfügbar.", "Fehler", MessageBoxButton.OK, MessageBoxImage.Stop);
                                }
                                else if (WinGAEBGlobals.Instance.GlobalCopyProtection.HasPrintLicense)
                                {
                                    // The print license is checked only after the queue was found.
                                    // Without the license, the generic license dialog is shown
                                    // instead.
                                    pd.PrintQueue = pq;
                                    _dllPrinter.PrintPrepare(_allPages, _currentVisibilityCache);// _allPages is global and initialized in the ctor before InitializeComponent();
                                    pd.PrintDocument(_dllPrinter.LvPrinter.XpsDocument.GetFixedDocumentSequence().DocumentPaginator, _dllPrinter.LvPrinter.LVInformation.DocumentName);
                                }
                                else
                                {
                                    StaticShowNeedsLicenseWindow("Lizenz erforderlich", "Für diese Funktion benötigen Sie eine Lizenz.\nFür weitere Informationen besuchen Sie unsere Website:", null, null);
                                }
                            }
                            else
                            {
                                // The user may choose a page range here, and PrintPrepare then
                                // receives pd.PageRange instead of _allPages.
                                pd.UserPageRangeEnabled = true;
                                if (pd.ShowDialog() == true)
                                {
                                    if (WinGAEBGlobals.Instance.GlobalCopyProtection.HasPrintLicense) 
                                    {
                                        _dllPrinter.PrintPrepare(pd.PageRange, _currentVisibilityCache);
                                        pd.PrintDocument(_dllPrinter.LvPrinter.XpsDocument.GetFixedDocumentSequence().DocumentPaginator, _dllPrinter.LvPrinter.LVInformation.DocumentName);
                                        // Remembers the queue the user picked so that
                                        // QuickPrintCommandHandler prints to it next time.
                                        _lastPrintQueue = pd.PrintQueue;
                                    }
                                    else
                                    {
                                        //Do not print, just is a courtesy message
                                        StaticShowNeedsLicenseWindow("Lizenz erforderlich", "Für diese Funktion benötigen Sie eine Lizenz.\nFür weitere Informationen besuchen Sie unsere Website:", null, null);
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                        // Rethrows after the finally block has run, so the outer catch logs the
                        // error.
                        throw;
                    }
                    finally
                    {
                        // Runs on every path after the settings dialog is confirmed, including a
                        // missing license, a failed PDF queue lookup and a cancelled system
                        // dialog.
                        PrintDone(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs errors from the settings dialog or from printing. The user sees no message.
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error,"MainWindow::PrintCommandHandler", ex); 
            }
            LVView.FocusElement();
        }

        private void PrintCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Printing needs an open file, but no license check happens here. The license is
            // checked only when something is actually printed.
            if (_myDataHandler != null && _myDataHandler.IsFileOpen)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }
        #endregion PrintCommandHandler


        private void MyCloseCommandHandler(object sender, RoutedEventArgs e)
        {
            // The close command is handed unchanged to CloseCommandHandler.
            CloseCommandHandler(sender, e);
        }

        private void MyShutdownCommandHandler(object sender, RoutedEventArgs e)
        {
            // CloseCommandHandler decides whether the close succeeds. The application shuts down
            // with exit code 0 only when it marked the event handled, so a declined close keeps
            // everything running.
            CloseCommandHandler(sender, e);
            if (e.Handled == true)
                Application.Current.Shutdown(0);
        }



        #region LoadAdditionalOfferHandler
        /// <summary>
        /// Loads a second file into the open GAEB data. With an editable DA86 it loads quantity
        /// capture files (x31, x86, CSV). Otherwise it loads offer files (x84, d84, CSV) and can
        /// reload the main file first. Both paths end by refreshing the UI through SetUIAfterOpen,
        /// and they may build the validation report.
        /// </summary>
        private void LoadAdditionalOfferCommandHandler(object sender, RoutedEventArgs e)
        {
            if (!_myDataHandler.IsFileOpen)
                return;
            if (_myDataHandler.MyGAEB == null)
                return;

            // Stays null until a load or reload returns statistics. The checks below depend on
            // that null.
            LoadStatistics locStatistic = null;
            bool doImport = false;
            using (var od = new System.Windows.Forms.OpenFileDialog())
            {
                od.ValidateNames = false;
                if (ParserGlobals.Instance.LoadingEditableDA86)
                {
                    // In the quantity branch the import is on by default. Only the warning about
                    // existing quantities can turn it off.
                    doImport = true;

                    od.Filter = "GAEB XML Mengenermittlung (*.x31)|*.x31|GAEB XML Auftrag (*.x86)|*.x86|CSV Dateien (*.txt/*.csv)|*.txt;*.csv|Alle Dateien|*.*";
                    // FilterIndex is one-based, so 1 preselects the x31 entry.
                    od.FilterIndex = 1;
                    od.InitialDirectory = _myDataHandler.CurrentMainFileInfo.DirectoryName;

                    if (od.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // When quantities already exist, the user must confirm that they will all
                        // be cleared and replaced by those in the chosen file.
                        if (_myDataHandler.MyGAEB != null && _myDataHandler.MyGAEB.ContainsQuantities())
                        {
                            string message = "Ladevorgang";
                            string messageBoxText = "Hinweis: Vor dem Laden einer Aufmaßdatei werden alle Mengen gelöscht und durch die Mengen aus der Aufmaßdatei ersetzt.";
                            messageBoxText += "\r\nMöchten Sie die Datei trotzdem laden?";

                            if (MessageBox.Show(this, messageBoxText, message, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                doImport = true;
                            }
                            else
                            {
                                doImport = false;
                            }
                        }
                        if (doImport == true)
                        {
                            // Existing quantities are zeroed before the new file is loaded.
                            // locStatistic is still null at this point.
                            if (_myDataHandler.MyGAEB != null)
                                _myDataHandler.MyGAEB.ZeroQty(locStatistic);

                            // The load returns statistics. The D84WriteAllowed flag is passed on
                            // to the data handler.
                            locStatistic = _myDataHandler.LoadAdditionalOffer(od.GetFileName_WindowsForms(), WinGAEBGlobals.Instance.GlobalCopyProtection.D84WriteAllowed);
                            // Without fatal errors, the UI is refreshed with the statistics and
                            // the validation report is built. With fatal errors, they are shown
                            // and the UI is refreshed without statistics.
                            if (!locStatistic.HasFatalErrors())
                            {
                                SetUIAfterOpen(true, locStatistic, false, true);
                                BuildAndShowValidationProtokoll(true);
                            }
                            else
                            {
                                ShowFatalErrors(locStatistic);
                                SetUIAfterOpen(true, null, false, true);
                            }

                            // This question is asked after every import in this branch, even one
                            // that ended with fatal errors.
                            var question = "Möchten Sie auf Basis der erfassten Daten einen neuen Abrechnungszeitraum beginnen?";
                            MessageBoxResult qtyImportResult = MessageBox.Show(this, question, "Ladevorgang", MessageBoxButton.YesNo);
                            if (qtyImportResult == MessageBoxResult.Yes)
                            {
                                // Only a confirmed invoice dialog rebuilds the data context,
                                // marking x31 as the loaded type. The LoadStatistics created for
                                // that rebuild is not shown afterwards.
                                if (ShowInvoiceDialog(false, qtyImportResult) == true)
                                {
                                    var loadStatistics = new LoadStatistics();
                                    _myDataHandler.UpdateDataContext(loadStatistics, _myDataHandler.CurrentMainFile, _myDataHandler.MyGAEB.MainFileType, FileLoadedType.x31, _myDataHandler.MyGAEB.GaebFormatType, null);
                                    SetUIAfterOpen(true, null, false, true);

                                }
                            }
                        }
                    }
                }
                else
                {
                    //
                    //  Load D84 / X84 files
                    //

                    //is the active .x86 file changed manually
                    bool fileChanged = false;
                    // Set when the user refuses the reset. Later it forces a save before any
                    // validation report.
                    bool resetContent = false;
                    if (_myDataHandler.MyGAEB != null)
                    {
                        // The question is asked only when the data was edited or an additional
                        // file is already loaded. Otherwise fileChanged and resetContent both stay
                        // false. DataContext is not checked for null here.
                        if (_myDataHandler.DataContext.Edited || !string.IsNullOrEmpty(_myDataHandler.CurrentAdditionalFile))
                        {
                            MessageBoxResult changedFilesResult = MessageBox.Show(this, "Sollen vor dem Laden alle Angebotsdaten zurückgesetzt werden (DA83 wird neu geladen) ?", "Frage", MessageBoxButton.YesNo);
                            switch (changedFilesResult)
                            {
                                case MessageBoxResult.Yes:
                                    // Yes reloads the main file before the offer is loaded. No,
                                    // Cancel or closing the box keep the current data and set
                                    // resetContent.
                                    fileChanged = true;
                                    break;
                                case MessageBoxResult.No:
                                case MessageBoxResult.Cancel:
                                default:
                                    fileChanged = false;
                                    resetContent = true;
                                    break;
                            }
                        }
                    }

                    //if we allow the D84 writing
                    if (WinGAEBGlobals.Instance.GlobalCopyProtection.D84WriteAllowed)
                    {
                        //Filter GAEB-Format
                        od.Filter = "GAEB X84-Dokumente (*.x84)|*.x84|CSV Dateien (*.txt/*.csv)|*.txt;*.csv|GAEB 90 Dateien (*.d84)|*.d84|Alle Dateien|*.*";
                        // With write permission the list is x84, CSV, d84 and all files, so for
                        // GAEB90 data index 3 preselects d84.
                        od.FilterIndex = 1;
                        if (_myDataHandler.MyGAEB != null)
                            if (_myDataHandler.MyGAEB.GaebFormatType == GAEBType.GAEB90)
                                od.FilterIndex = 3;
                    }
                    else
                    {//no X84 writing, excluded from the "other" filterlist
                        od.Filter = "GAEB X84-Dokumente (*.x84)|*.x84|GAEB 90 Dateien (*.d84)|*.d84|Alle Dateien|*.*";
                        // Without CSV in the list, d84 moves up to index 2, which is preselected
                        // for GAEB90 data.
                        od.FilterIndex = 1;
                        if (_myDataHandler.MyGAEB != null)
                            if (_myDataHandler.MyGAEB.GaebFormatType == GAEBType.GAEB90)
                                od.FilterIndex = 2;
                    }
                    // The dialog starts in the folder of the current main file.
                    od.InitialDirectory = _myDataHandler.CurrentMainFileInfo.DirectoryName;

                    if (od.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // The reload happens only when the user answered Yes to the reset
                        // question.
                        if (fileChanged == true)
                            locStatistic = _myDataHandler.ReloadCurrentMainFile();

                            // This check does not depend on the if above. Since locStatistic is
                            // null when no reload happened, it only acts on the result of a
                            // reload.
                            if (locStatistic != null && locStatistic.HasFatalErrors())
                        {
                            ShowFatalErrors(locStatistic);
                            SetUIAfterOpen(true, null, false, true);

                            return;
                        }

                        // Overwrites the reload statistics with those of the offer load. Fatal
                        // errors end the method after the UI is refreshed.
                        locStatistic = _myDataHandler.LoadAdditionalOffer(od.GetFileName_WindowsForms(), WinGAEBGlobals.Instance.GlobalCopyProtection.D84WriteAllowed);

                        if (locStatistic.HasFatalErrors())
                        {
                            ShowFatalErrors(locStatistic);
                            SetUIAfterOpen(true, null, false, true);

                            return;
                        }

                        if (!string.IsNullOrWhiteSpace(od.GetFileName_WindowsForms()))
                        {
                            // Matches by upper-cased file ending. For example, "angebot.csv"
                            // becomes "ANGEBOT.CSV" and matches. The dot is not part of the check.
                            if (od.GetFileName_WindowsForms().ToUpperInvariant().EndsWith("TXT") ||
                                od.GetFileName_WindowsForms().ToUpperInvariant().EndsWith("CSV"))
                            {
                                // After a CSV or text import, the UI is refreshed without
                                // statistics and the user is asked to save as DA84 instead of
                                // getting a validation report.
                                SetUIAfterOpen(false, null, false, true);
                                // The box offers only OK, so the OK case runs. It turns off the
                                // protocol question in the save-as handler before calling it.
                                switch (MessageBox.Show(this, "Sie haben Angebotsdaten aus einer csv/txt-Datei geladen. \r\nBitte speichern Sie das Angebot im Format GAEB DA84(x84 / d84)", "Hinweis", MessageBoxButton.OK))
                                {
                                    case MessageBoxResult.Cancel:
                                        return;
                                    case MessageBoxResult.No:
                                        return;
                                    case MessageBoxResult.OK:
                                        //Ask for saving x84 / d84 ...
                                        SaveAsCommandHandlerAsksForProtocoll = false;
                                        SaveAsCommandHandler(sender, e);
                                        return;

                                }
                                return;
                            }
                        }
                        // When the reset was refused, the offer must be saved before a validation
                        // report can be made. Yes opens the save-as dialog, and No skips both.
                        if (resetContent)//result of the startof this method
                        {
                            //gaeb is not changed but content was resettet -> let the user save the data
                            SetUIAfterOpen(false, null, false, true);
                            switch (MessageBox.Show(this, "Damit ein Validierungsprotokoll erstellt werden kann, muss das Angebot zunächst gespeichert werden.", "Frage", MessageBoxButton.YesNo))
                            {
                                case MessageBoxResult.Cancel:
                                case MessageBoxResult.No:
                                    return;
                                case MessageBoxResult.Yes:
                                    SaveAsCommandHandler(sender, e);
                                    return;
                            }
                            return;
                        }
                        else
                        {
                            //gaeb is changed and content is congruent
                            SetUIAfterOpen(false, locStatistic, false, true);
                            // The validation report is built directly only when the main file was
                            // reloaded or no reset question was needed.
                            BuildAndShowValidationProtokoll(true);
                        }
                    }
                }
            }
        }

        private void LoadAdditionalOfferCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_myDataHandler != null && _myDataHandler.IsFileOpen == true)
            {
                // Enabled when a file is open and either the external D84 write flag is set or an
                // editable DA86 is loaded. The execute handler uses the separate D84WriteAllowed
                // flag only for the filter list.
                if (WinGAEBGlobals.Instance.GlobalCopyProtection.D84WriteAllowedExternal || ParserGlobals.Instance.LoadingEditableDA86)
                {
                    e.CanExecute = true;
                }
                else
                {
                    e.CanExecute = false;
                }
            }
            else
            {
                e.CanExecute = false;
            }
        }
        #endregion Load AdditionalOfferHandler

        #region PageView
        /// <summary>
        /// Shows the print preview of all pages without a settings dialog and without a license
        /// check. PrintDone runs when the preview closes.
        /// </summary>
        private void PageViewCommandHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                _dllPrinter.PrintPrepare(_allPages, _currentVisibilityCache);// _allPages is global and initialized in the ctor before InitializeComponent();
                _printPreviewWindow = new LVPrintPreview();
                _printPreviewWindow.Owner = this;

                _printPreviewWindow.Document = _dllPrinter.LvPrinter.XpsDocument.GetFixedDocumentSequence();
                _printPreviewWindow.Closed += new EventHandler(PrintDone);
                _printPreviewWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error,"MainWindow::PageViewCommandHandler", ex);
            }
            LVView.FocusElement();
        }

        private void PageViewCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_myDataHandler != null && _myDataHandler.IsFileOpen)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        #endregion PageView

        #region QuickPrint
        /// <summary>
        /// Prints all pages immediately without any dialog, using the last queue chosen in
        /// PrintCommandHandler or, if none was chosen yet, the default queue of the local print
        /// server.
        /// </summary>
        private void QuickPrintCommandHandler(object sender, RoutedEventArgs e)
        {
            if (WinGAEBGlobals.Instance.GlobalCopyProtection.HasPrintLicense == true)
            {
                try
                {
                    _dllPrinter.PrintPrepare(_allPages, _currentVisibilityCache);// _allPages is global and initialized in the ctor before InitializeComponent();
                    System.Windows.Controls.PrintDialog pd = new System.Windows.Controls.PrintDialog();

                    if (_lastPrintQueue == null)
                        _lastPrintQueue = System.Printing.LocalPrintServer.GetDefaultPrintQueue();


                    // No dialog is shown, so the page range setting has no effect and the whole
                    // prepared document is printed.
                    pd.UserPageRangeEnabled = true;
                    pd.PrintQueue = _lastPrintQueue;
                    pd.PrintDocument(_dllPrinter.LvPrinter.XpsDocument.GetFixedDocumentSequence().DocumentPaginator, _dllPrinter.LvPrinter.LVInformation.DocumentName);
                }
                catch (Exception ex)
                {
                    WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error,"MainWindow::QuickPrintCommandHandler", ex);
                }
                finally
                {
                    // Runs after both success and a logged failure, mirroring PrintCommandHandler.
                    PrintDone(null, null);
                }
                LVView.FocusElement();
            }
            else
            {
                // The license dialog appears only when there is a sender. A call with a null
                // sender and no license does nothing.
                if (sender != null)
                {
                    StaticShowNeedsLicenseWindow("Lizenz erforderlich", "Für diese Funktion benötigen Sie eine Lizenz.\nFür weitere Informationen besuchen Sie unsere Website:", null, null);
                }
            }
        }

        private void QuickPrintCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_myDataHandler != null && _myDataHandler.IsFileOpen)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }
        #endregion QuickPrint

        /// <summary>
        /// Opens the Excel export window for the open file when the ExcelImportExport license flag
        /// is set. Otherwise it shows the Plus license dialog. When the window closes, the result
        /// is shown as errors or as a success message.
        /// </summary>
        private void ConvertToExcelCommandHandler(object sender, RoutedEventArgs e)
        {
            if (WinGAEBGlobals.Instance.GlobalCopyProtection.ExcelImportExport)
            {
                if(_myDataHandler != null && _myDataHandler.IsFileOpen)
                {
                    // Default to ExportType.IncludePlanedQty and ExportType.IncludeCurrentQty

                    ExcelExportWindow exportWindow = new ExcelExportWindow();
                    exportWindow.Owner = this;
                    exportWindow.GAEBHandler = _myDataHandler;
                    // The window is bound to the application settings object, so the option flags
                    // changed below show up in its controls and stay in the stored settings.
                    exportWindow.DataContext = WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings;

                    // Current and planned quantities are always added to the export options before
                    // the window opens, whatever the user chose last time.
                    WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.ExcelExportOptionsEnum |= ((ExportType.IncludeCurrentQty | ExportType.IncludePlanedQty ));
                    // Bill quantities need the quantity capture license and award data (editable
                    // DA86 or an X86 order); otherwise they are switched off and the
                    // checkbox is locked.
                    if (WinGAEBGlobals.Instance.GlobalCopyProtection.QtyCapture)
                    {
                        // Bill quantities need both the capture license and either an editable
                        // DA86 or an x86 main file. In every other case the flag is cleared and
                        // its checkbox locked. MyGAEB is not checked for null here.
                        if (ParserGlobals.Instance.LoadingEditableDA86 ||
                            _myDataHandler.MyGAEB.MainFileType == FileLoadedType.x86)
                        {
                            //Export bill qty
                            WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.ExcelExportOptionsEnum |= ExportType.IncludeBillQty;
                            exportWindow.ExcelExportCtrl.BillQtyChkBox.IsEnabled = true;
                        }
                        else
                        {
                            //NO export bill qty
                            WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.ExcelExportOptionsEnum &= ~ExportType.IncludeBillQty;
                            exportWindow.ExcelExportCtrl.BillQtyChkBox.IsEnabled = false;
                        }
                    }
                    else
                    {
                        //NO export bill qty
                        WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.ExcelExportOptionsEnum &= ~ExportType.IncludeBillQty;
                        exportWindow.ExcelExportCtrl.BillQtyChkBox.IsEnabled = false;
                    }
                    
                    exportWindow.ShowDialog();

                    // ResultStatistics is null when the window produced no result, and then no
                    // message is shown.
                    LoadStatistics statistics = exportWindow.ResultStatistics;
                    if (statistics != null)
                    {// returns null if errors in setting file names
                        if (statistics.HasFatalErrors())
                        {
                            ShowFatalErrors(statistics);
                        }
                        else
                        {
                            // Success names the written file, formatted with the current culture.
                            MessageBox.Show(this, String.Format(CultureInfo.CurrentCulture, "Datei {0} erfolgreich geschrieben.", exportWindow.ExportFileName), "Excel Export");
                        }
                    }
                }
            }
            else
            {
                // Same license dialog as in the reduced XML save: the first address is shown as
                // text, and the one chosen by license type is the link target.
                var url = "https://vendor.example/produkt/tool/";
                var pluslizenzurl = FenveLin.ParserGlobals.Instance.GlobalCopyProtection.IsViewerOrPortalLicense ? "https://vendor.example/produkt/tool/?ref=no_license" : "https://vendor.example/produkt/tool/?ref=no_plus";
                ShowNeedsLicenseWindow("Plus Lizenz erforderlich", "Für diese Funktion benötigen Sie eine \"Plus\"-Lizenz.\nFür weitere Informationen besuchen Sie unsere Website:", url, pluslizenzurl);
            }
        }

        private void ConvertToExcelCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled whenever a file is open. The license check happens only when the command
            // runs.
            if(_myDataHandler != null && _myDataHandler.IsFileOpen)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }
    }
}
