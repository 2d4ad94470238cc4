/*
 * Runs the window's "save as" commands, each as an execute handler paired with a can-execute
 * handler that enables it only while a file is open and the loaded GAEB document type and license
 * flags allow it. The general handler gates on license flags first. It then writes a DA86 document
 * as an X31 quantity file, with a name built from the invoice header, or writes a bid as D84 or
 * X84 after checks on the bidder name. The X83, X86 and GAEB 90 handlers share one path: a save
 * dialog preset to the current main file's folder and base name, a write delegated to
 * _myDataHandler, and, on success, an offer to open the new file in another instance. Exceptions
 * are logged to the file log instead of being rethrown.
 */
using GaebXmlData;
using FenveLin;
using FenveLin.Import;
using FenveLin.LoadStatistics;
using FenveLin.Tools;

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;

namespace WinGAEB
{
    /// <summary>
    /// Eventhandlingteil von WinGAEBMainWindow mit der Definition der Callbacks für Menüs, Ibbons etc.
    /// </summary>
    public partial class WinGAEBMainWindow : RibbonWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Chooses one of three paths. A document without the additional-file tag and without
        /// third-party DA84 permission gets a license window. Write permission or an editable DA86
        /// load leads to the save dialogs. Anything else gets the viewer-mode license window.
        /// </summary>
        private void SaveAsCommandHandler(object sender, RoutedEventArgs e)
        {
            // Any exception in the handler is logged by the catch below and not rethrown, so a
            // failed save just ends the command. The early returns inside also skip the flag reset
            // at the end.
            try
            {

                
                // This test comes before the write-permission test, so it refuses saving even when
                // D84WriteAllowed is true. It reads the flags from ParserGlobals, while the next
                // branch reads them from WinGAEBGlobals.
                if (_myDataHandler.AdditionalFileContainsMelreLinTag == false &&
                    ParserGlobals.Instance.GlobalCopyProtection.ThirdPartyDA84==false)
                {
                    string text =
                       "Zum Nachbearbeiten und Speichern von Angeboten, die nicht mit evsalio erstellt wurden, benötigen Sie eine Bietertool Plus oder Pro Lizenz.\nFür weitere Informationen besuchen Sie unsere Website:";
                    string url = "https://shop.example/produkt/bietertool/";
                    // The two URLs handed to the license window differ only in whether the license
                    // is a portal license.
                    string plus_cp_req_url = ParserGlobals.Instance.GlobalCopyProtection.IsPortalLicense ? "https://shop.example/produkt/bietertool/?ref=open_x84_portal" : "https://shop.example/produkt/bietertool/?ref=open_x84_without_plus";
                    StaticShowNeedsLicenseWindow("Plus-Lizenz erforderlich", text, url,plus_cp_req_url);
                    // Marking the routed command as handled stops it from being processed further,
                    // even though nothing was written.
                    e.Handled = true;
                }
                else if (WinGAEBGlobals.Instance.GlobalCopyProtection.D84WriteAllowed || ParserGlobals.Instance.LoadingEditableDA86)
                {
                    // A WinForms dialog is used inside the WPF window. The using block disposes it
                    // on every path, including the early returns for GAEB 90.
                    using (System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog())
                    {
                        // With ValidateNames off, the dialog does not check the entered text as a
                        // valid file name. The name is only used once the dialog returns OK.
                        dlg.ValidateNames = false;
                        // The null-conditional with "== true" makes a missing document count as
                        // "not DA86" instead of throwing here.
                        if (_myDataHandler.MyGAEB?.IsDA86() == true)
                        {
                            // A DA86 document in GAEB 90 format is turned away before the dialog
                            // opens, because only the X31 writer is offered on this path.
                            if (_myDataHandler.MyGAEB.GaebFormatType == InfoClass.GAEBType.GAEB90)
                            {
                                string caption = "Aufmaß speichern";
                                string message = "Aufmaß für GAEB 90 Dateien ist nicht implementiert";

                                // Displays the MessageBox.
                                System.Windows.MessageBox.Show(this, message,caption);

                                return;
                            }
                            // Only the X31 filter is offered, so FilterIndex needs no handling on
                            // this path.
                            dlg.Filter = "X31 GAEB XML - Mengenermittlung (*.x31)|*.x31";
                            dlg.InitialDirectory = _myDataHandler.CurrentMainFileInfo.DirectoryName;
                            // The base name is the file name minus its extension, e.g. "Bau.x86"
                            // gives "Bau". The suggested invoice names below build on it.
                            var fileName = _myDataHandler.CurrentMainFileInfo.Name.Substring(0, _myDataHandler.CurrentMainFileInfo.Name.Length - _myDataHandler.CurrentMainFileInfo.Extension.Length);
                            string invoiceFileName = null;
                            // A base name ending in ".AR" loses its last six characters, e.g.
                            // "Bau123.AR" (9 characters) becomes "Bau".
                            if (fileName.EndsWith(".AR"))
                                fileName = $"{fileName.Substring(0, (fileName.Length - 6))}";
                            // invoiceType and sequentialNo are collected here but copied to the
                            // data handler only after a successful write. A cancelled or failed
                            // save leaves the stored values as they were.
                            tgInvoiceHeaderInvoiceType? invoiceType = null;
                            string sequentialNo = null;

                            // Without an invoice header, invoiceFileName stays null and the dialog
                            // gets no name suggestion.
                            if (_myDataHandler.MyGAEB!=null && _myDataHandler.MyGAEB.InvoiceHeader != null)
                            {
                                if (_myDataHandler.MyGAEB.InvoiceHeader.InvoiceTypeSpecified)
                                {
                                    // An invoice type not matched below leaves this text empty.
                                    // The suggestion then has two spaces between base name and
                                    // number, e.g. "Bau  03.x31".
                                    var typeSearchText = "";
                                    invoiceType = _myDataHandler.MyGAEB.InvoiceHeader.InvoiceType;
                                    if (_myDataHandler.MyGAEB.InvoiceHeader.InvoiceType == tgInvoiceHeaderInvoiceType.deduction)
                                    {
                                        typeSearchText = "Abschlag";
                                    }
                                    else if (_myDataHandler.MyGAEB.InvoiceHeader.InvoiceType == tgInvoiceHeaderInvoiceType.finalaccount)
                                    {
                                        typeSearchText = "Schluss";
                                    }
                                    else if (_myDataHandler.MyGAEB.InvoiceHeader.InvoiceType == tgInvoiceHeaderInvoiceType.partfinalaccount)
                                    {
                                        typeSearchText = "Teilschluss";
                                    }
                                    else if (_myDataHandler.MyGAEB.InvoiceHeader.InvoiceType == tgInvoiceHeaderInvoiceType.advancepayment)
                                    {
                                        typeSearchText = "Vorauszahlung";
                                    }
                                    else if (_myDataHandler.MyGAEB.InvoiceHeader.InvoiceType == tgInvoiceHeaderInvoiceType.singleinvoice)
                                    {
                                        typeSearchText = "Einzelrechnung";
                                    }
                                    else if (_myDataHandler.MyGAEB.InvoiceHeader.InvoiceType == tgInvoiceHeaderInvoiceType.reviewedinvoice)
                                    {
                                        typeSearchText = "Prüfrechnung";
                                    }
                                    // A sequence number is appended only when one is present.
                                    // Otherwise the name ends with the type word.
                                    if (!string.IsNullOrEmpty(_myDataHandler.MyGAEB.InvoiceHeader.SequentialNo))
                                    {
                                        sequentialNo = _myDataHandler.MyGAEB.InvoiceHeader.SequentialNo;
                                        // A one-character sequence number gets a leading zero, so
                                        // the names sort in order. For example, "3" becomes "03"
                                        // and "12" stays "12". A final account with number "3" for
                                        // base "Bau" suggests "Bau Schluss 03.x31".
                                        var seqno = _myDataHandler.MyGAEB.InvoiceHeader.SequentialNo.Length < 2 ?
                                        "0" + _myDataHandler.MyGAEB.InvoiceHeader.SequentialNo :
                                        _myDataHandler.MyGAEB.InvoiceHeader.SequentialNo;
                                        invoiceFileName = $"{fileName} {typeSearchText} {seqno}.x31";
                                    }
                                    else
                                    {
                                        invoiceFileName = $"{fileName} {typeSearchText}.x31";
                                    }
                                    
                                }
                                else if (!string.IsNullOrEmpty(_myDataHandler.MyGAEB.InvoiceHeader.SequentialNo))
                                {
                                    var seqno = _myDataHandler.MyGAEB.InvoiceHeader.SequentialNo.Length < 2 ?
                                        "0" + _myDataHandler.MyGAEB.InvoiceHeader.SequentialNo :
                                        _myDataHandler.MyGAEB.InvoiceHeader.SequentialNo;
                                    invoiceFileName = $"{fileName} Abschlag  {seqno}.x31";
                                }
                                else
                                {
                                    // With neither type nor number, the suggestion is the base
                                    // name followed by " Abschlag .x31".
                                    invoiceFileName = $"{fileName} Abschlag .x31";

                                }
                            }
                            dlg.FileName = invoiceFileName;
                            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                if (_myDataHandler.MyGAEB.GaebFormatType == InfoClass.GAEBType.GAEB90)
                                {
                                    string caption = "Aufmaß speichern";
                                    string message = "Aufmaß für GAEB 90 Dateien ist nicht implementiert";

                                    // Displays the MessageBox.
                                    System.Windows.MessageBox.Show(this, message, caption);

                                    return;
                                }
                                string serr = null;
                                // SaveX31ToFile reports problems through serr. The message is
                                // shown whenever serr is set, independent of the return value, so
                                // text is displayed even if the write reported success.
                                if(_myDataHandler.SaveX31ToFile(dlg.GetFileName_WindowsForms(),out serr))
                                {
                                    e.Handled = true;
                                    // Only a successful write records the invoice type and
                                    // sequence number on the data handler.
                                    _myDataHandler.InvoiceType = invoiceType;
                                    _myDataHandler.SequentialNo = sequentialNo;
                                }
                                if (serr!=null)
                                {

                                    string caption = "Aufmaß speichern";
                                    string message = serr;

                                    // Displays the MessageBox.
                                    System.Windows.MessageBox.Show(this, message, caption);
                                }
                            }
                        }
                        else
                        {
                            // Filter setzen
                            if (_myDataHandler.MyGAEB.GaebFormatType == InfoClass.GAEBType.GAEB90)
                            {
                                // A GAEB 90 bid can only be written as D84. The GAEB 90 branch at
                                // 262 writes it regardless of the filter index.
                                dlg.Filter = "D84 GAEB 90 Angebot (*.d84)|*.d84";
                                dlg.FilterIndex = 1;
                            }
                            else
                            {
                                // Entry 1 writes the bid together with its bill of quantities
                                // (LV). Entry 2 writes the bid without it and also accepts .xml.
                                var filterX84 = $"X84 GAEB XML Angebot inkl. LV (*.x84)|*.x84|X84 GAEB XML Angebot ohne LV (*.x84)|*.x84;*.xml";
                                // SaveDA84FileAsCompound mirrors the application setting on every
                                // call, so the preselected filter below always follows the
                                // setting.
                                if (WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.X84ContainsLV)
                                {
                                    _myDataHandler.SaveDA84FileAsCompound = true;
                                }
                                else
                                {
                                    _myDataHandler.SaveDA84FileAsCompound = false;
                                }

                                // Only with Convert permission is a third, "reduced" entry
                                // appended. The write step recognises it as FilterIndex 3.
                                if (WinGAEBGlobals.Instance.GlobalCopyProtection.Convert)
                                {
                                    filterX84 += "|X84 GAEB XML reduziertes Angebot (*.reduced.x84)|*.reduced.x84;*.x84";
                                    // SupportMultiDottedExtensions lets the dialog treat
                                    // ".reduced.x84" as one extension instead of just ".x84".
                                    dlg.SupportMultiDottedExtensions = true;
                                }

                                dlg.Filter = filterX84;
                                // FilterIndex is 1-based: 1 preselects the X84 with LV, 2 the X84
                                // without it. The user's final choice is read back at 267 and 279.
                                dlg.FilterIndex = _myDataHandler.SaveDA84FileAsCompound ? 1 : 2;
                            }

                            
                            
                            // The name suggestion starts from the main file's base name. It is
                            // replaced by the additional file's base name when an additional file
                            // is loaded.
                            dlg.InitialDirectory = _myDataHandler.CurrentMainFileInfo.DirectoryName;
                            dlg.FileName = _myDataHandler.CurrentMainFileInfo.Name.Substring(0, _myDataHandler.CurrentMainFileInfo.Name.Length - _myDataHandler.CurrentMainFileInfo.Extension.Length);
                            if(_myDataHandler.CurrentAdditionalFileInfo!=null && !string.IsNullOrEmpty(_myDataHandler.CurrentMainFileInfo.Name))
                                dlg.FileName = _myDataHandler.CurrentAdditionalFileInfo.Name.Substring(0, _myDataHandler.CurrentAdditionalFileInfo.Name.Length - _myDataHandler.CurrentAdditionalFileInfo.Extension.Length);

                            // für OZ und AN-Nr Länge sind vorgegeben und es steht nichts sinnvolles an der Stelle
                            bool needsRename = false;
                            // Only when both fixed flags are set must the suggested name end in
                            // eight digits.
                            if (WinGAEBGlobals.Instance.GlobalCopyProtection.FixedAN && WinGAEBGlobals.Instance.GlobalCopyProtection.FixedAG)
                            {
                                // The length is that of the name returned by
                                // GetFileName_WindowsForms. A name of eight characters or fewer
                                // always needs renaming.
                                var AngebotsNummerLen = dlg.GetFileName_WindowsForms().Length;
                                if (AngebotsNummerLen > 8)
                                {
                                    // For example, "Angebot12345678" ends in eight digits and is
                                    // kept, while "Angebot_A" is renamed.
                                    if (dlg.GetFileName_WindowsForms().Substring(AngebotsNummerLen - 8, 8).ContainsOnlyDigits())
                                        needsRename = false;
                                    else
                                        needsRename = true;
                                }
                                else
                                    needsRename = true;
                            }

                            if (needsRename)
                            {
                                // The current date is appended as yyyyMMdd, which is eight digits.
                                // A renamed name therefore passes the test above.
                                dlg.FileName = $"{dlg.GetFileName_WindowsForms()}_{DateTime.Now:yyyyMMdd}";
                            }
                            // Prüfen, ob der Firmenname lang als 40 Zeichen ist. Wenn dem so ist, muss er ergänzt werden.

                            BidComSaveCheck();

                            // Both checks run up front. An empty name takes precedence, and the
                            // length check only counts when a name is present.
                            bool bidderNameEmptyCheck = BidderNameEmptyCheck();
                            bool bidderNameLengthCheck = BidderNameLengthCheck();

                            bool doASave=false;
                            if (bidderNameEmptyCheck)
                            {
                                // Answering Yes cancels this save and jumps to the first open
                                // position through the same handler the command uses. The user
                                // must start "save as" again afterwards.
                                if (System.Windows.MessageBox.Show("Der Bietername wurde nicht ausgefüllt. Möchten Sie ihn jetzt eingeben?", "Frage",
                                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                {
                                    doASave = false;
                                    var myeventarg = new RoutedEventArgs();
                                    FirstOpenPosCommandHandler(this, myeventarg);
                                }
                                else
                                {
                                    // Answering No saves the bid with an empty bidder name.
                                    doASave = true;
                                }
                            }
                            else
                            {
                                doASave = true;
                                // The length warning applies only to XML files, whose limit the
                                // message states as 40 characters. A GAEB 90 bid with a long name
                                // is saved without asking.
                                if (bidderNameLengthCheck)
                                {
                                    if (_myDataHandler.MyGAEB.GaebFormatType != InfoClass.GAEBType.GAEB90)
                                        if (System.Windows.MessageBox.Show(
                                                "Ihr Firmenname ist länger als die von GAEB XML vorgesehenen 40 Zeichen. Dies kann in seltenen Fällen zu Problemen bei der Verarbeitung Ihres Angebots führen.\rSoll der Firmenname gekürzt und der zu lange Teil in ein zweites Feld umgebrochen werden?",
                                                "Frage",
                                                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                        {
                                            // BidderNameSplit changes the open document. The save
                                            // is then cancelled so the user can check the split
                                            // before saving again.
                                            BidderNameSplit();
                                            doASave = false;

                                            System.Windows.MessageBox.Show(
                                                "Bitte kontrollieren Sie das Ergebnis und führen danach \"Speichern\" neu aus.",
                                                "Hinweis",
                                                MessageBoxButton.OK, MessageBoxImage.Information);

                                            // Im Baum der erste Position auswählen (12.09.18)
                                            var item = _markupSerializer.GetFirstPosition(bOpen: false, bPositionOnly: true);
                                            // Selecting the first position puts the tree back on a
                                            // position after the split.
                                            LVView.SelectItem(item, null);
                                        }
                                }
                            }                            

                            // The && short-circuits, so the dialog opens only when doASave is
                            // true. Otherwise e.Handled stays false and the completeness prompt
                            // below is skipped.
                            if (doASave && dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                // Angebot sichern
                                var filename = dlg.GetFileName_WindowsForms();
                                if (!string.IsNullOrEmpty(filename))
                                {
                                    // The document format, not the chosen filter, decides the
                                    // writer: a GAEB 90 document is always written as D84.
                                    if (_myDataHandler.MyGAEB.GaebFormatType == InfoClass.GAEBType.GAEB90)
                                    {
                                        if (_myDataHandler.SaveD84ToFile(filename))
                                            e.Handled = true;
                                    }
                                    else if (dlg.FilterIndex == 3)//reduziertes Saveas
                                    {
                                        // The reduced writer gets a fresh LoadStatistics, so the
                                        // window's _loadStatistics is not touched by this save.
                                        var stats = new LoadStatistics();
                                        if (_myDataHandler.SaveReducedX84ToFile(filename, stats))
                                        {
                                            e.Handled = true;
                                        }

                                    }
                                    else
                                    {
                                        // Angebot im X84 Format mit LV speichern
                                        var asCompound = dlg.FilterIndex == 1 ? true : false;
                                        if (_myDataHandler.SaveX84ToFile(filename, asCompound, true))
                                        {
                                            e.Handled = true;
                                        }
                                    }
                                }
                            }

                            // Nachfragen, ob das Angebot auf Plausibilität gecheckt werden soll
                            if (e.Handled && SaveAsCommandHandlerAsksForProtocoll)
                            {
                                // Nachfragen, ob das Angebot auf Vollständigkeit geprüft werden soll
                                if (System.Windows.MessageBox.Show("Soll das Angebot auf Vollständigkeit geprüft werden?", "Frage",
                                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                {
                                    // The validation protocol includes the additional file.
                                    BuildAndShowValidationProtokoll(withAdditionalFile: true);
                                }
                            }
                        }
                    }
                    // The title and focus are refreshed after every outcome in the writable
                    // branch, including cancel and declined questions.
                    SetApplicationTitle();
                    LVView.FocusElement();
                }
                else
                {
                    // This branch is reached when neither write permission nor an editable DA86
                    // load applies.
                    StaticShowNeedsLicenseWindow("Lizenz erforderlich", "Im Viewer-Modus können Sie keine Angebote speichern.\nFür weitere Informationen besuchen Sie unsere Website:",  "https://shop.example/produkt/bietertool/", "https://shop.example/produkt/bietertool/?ref=no_license");
                    e.Handled = true;
                }
                // The flag is set back to true whenever the handler reaches this point. It does
                // not run after the GAEB 90 early returns or an exception.
                SaveAsCommandHandlerAsksForProtocoll = true;
            }
            catch (Exception ex)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "MainWindow::SaveAsCommandHandler", ex);
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this reads (external write permission and not
        /// read-only) or editable DA86. An editable DA86 enables the command even in read-only
        /// mode. The execute handler tests other flags, so an enabled command can still end in a
        /// license window.
        /// </summary>
        private void SaveAsCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_myDataHandler!=null && _myDataHandler.IsFileOpen)
            {
                e.CanExecute = WinGAEBGlobals.Instance.GlobalCopyProtection.D84WriteAllowedExternal &&
                               !WinGAEBGlobals.Instance.AppArgs.HasFlag(ApplicationArguments.ReadOnly) ||
                               ParserGlobals.Instance.LoadingEditableDA86;

            }
            else 
                e.CanExecute = false;
        }

        /// <summary>
        /// X83 export requires a Plus license and a loaded document. Otherwise the license window
        /// is shown instead of a dialog.
        /// </summary>
        private void SaveAsX83CommandHandler(object sender, RoutedEventArgs e)
        {
            if (WinGAEBGlobals.Instance.GlobalCopyProtection.IsPlusLicense && _myDataHandler.MyGAEB!=null)
            {
                try
                {
                    // This holds the written path only after a successful write. It decides
                    // whether opening the file is offered.
                    string lastCreatedProfeAPfile = null;
                    using (System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog())
                    {
                        dlg.ValidateNames = false;
                        dlg.Filter = "GAEB X83 Angebotsaufforderung (*.x83)|*.x83|Alle Dateien|*.*";
                        dlg.InitialDirectory = _myDataHandler.CurrentMainFileInfo.DirectoryName;
                        dlg.FileName = _myDataHandler.CurrentMainFileInfo.Name.Substring(0, _myDataHandler.CurrentMainFileInfo.Name.Length - _myDataHandler.CurrentMainFileInfo.Extension.Length);
                        if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // The question comes after a file is chosen. Yes calls ZeroPrices on
                            // the open document itself, with the window's statistics, before the
                            // write.
                            if (System.Windows.MessageBox.Show(this, "Sollen vor dem Speichern alle Preise und sonstigen Eingaben gelöscht werden?", "Datei als GAEB X83 speichern", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                _myDataHandler.MyGAEB.ZeroPrices(_loadStatistics);
                            }
                            if (_myDataHandler.SaveX83ToFile(dlg.GetFileName_WindowsForms()))
                            {
                                e.Handled = true;
                                lastCreatedProfeAPfile = dlg.GetFileName_WindowsForms();
                                // After a successful write, the statistics are replaced by a new
                                // empty instance, so later saves do not reuse the values gathered
                                // during this export.
                                _loadStatistics = new LoadStatistics();
                            }
                        }
                    }

                    // Opening is offered only when a file was actually written. The path is
                    // wrapped in quotes so a path with spaces reaches the new instance as one
                    // argument.
                    if (!string.IsNullOrEmpty(lastCreatedProfeAPfile))
                    {
                        // This separate try keeps a failure to start the other instance from
                        // reaching the outer handler. It is logged on its own.
                        try
                        {
                            if (System.Windows.MessageBox.Show(this, "Soll die erzeugte Datei geöffnet werden?", "Datei als GAEB X83 speichern", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                var args = $"\"{lastCreatedProfeAPfile}\"";
                                StartAnotherInstance(args, false);
                            }
                        }
                        catch (Exception ex)
                        {
                            WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "SaveAsReducedXMLCommandHandler", ex);
                        }

                    }
                    LVView.FocusElement();
                }
                catch (Exception ex)
                {
                    WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "MainWindow::SaveAsX83CommandHandler", ex);
                }
            }
            else // no plus license
            {
                var url = "https://shop.example/produkt/bietertool/";
                var plus_cp_req_url = ParserGlobals.Instance.GlobalCopyProtection.IsViewerOrPortalLicense ? "https://shop.example/produkt/bietertool/?ref=no_license" : "https://shop.example/produkt/bietertool/?ref=no_plus";
                ShowNeedsLicenseWindow("Plus Lizenz erforderlich", "Für diese Funktion benötigen Sie eine \"Plus\"-Lizenz.\nFür weitere Informationen besuchen Sie unsere Website:", url, plus_cp_req_url);
            }

        }

        /// <summary>
        /// XML documents of the phases tested by IsDA8_01256_ depend on the raw write permission.
        /// Every other document, including other XML phases, is enabled only when it is GAEB 90.
        /// The Plus license is checked only when the command runs.
        /// </summary>
        private void SaveAsX83CanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_myDataHandler!=null && _myDataHandler.IsFileOpen && _myDataHandler.MyGAEB != null)
            {
                if (_myDataHandler.MyGAEB.IsDA8_01256_() == true && _myDataHandler.MyGAEB.GaebFormatType == InfoClass.GAEBType.GAEBXML)
                    e.CanExecute = WinGAEBGlobals.Instance.GlobalCopyProtection.D84WriteAllowedRaw;
                else
                    e.CanExecute = _myDataHandler.MyGAEB.GaebFormatType == InfoClass.GAEBType.GAEB90; // for 90
            }
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// No license check happens here. The command is reachable only through its can-execute
        /// handler, which requires Plus, a DA83 document and an additional file.
        /// </summary>
        private void SaveAsX86CommandHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                string lastCreatedProfeAPfile = null;

                using (System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog())
                {
                    dlg.ValidateNames = false;
                    dlg.Filter = "GAEB X86 Auftrag (*.x86)|*.x86|Alle Dateien|*.*";
                    dlg.InitialDirectory = _myDataHandler.CurrentMainFileInfo.DirectoryName;
                    dlg.FileName = _myDataHandler.CurrentMainFileInfo.Name.Substring(0, _myDataHandler.CurrentMainFileInfo.Name.Length - _myDataHandler.CurrentMainFileInfo.Extension.Length);
                    if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // The X86 is always written as a compound file. The window's statistics
                        // are passed in and, unlike after the X83 export, are not replaced
                        // afterwards.
                        if (_myDataHandler.SaveX86ToFile(dlg.GetFileName_WindowsForms(), _loadStatistics, asCompound: true))
                        {
                            e.Handled = true;
                            lastCreatedProfeAPfile = dlg.GetFileName_WindowsForms();
                        }
                    }
                }

                // Die Datei wurde erstellt, auf Wunsch übergeben
                if (!string.IsNullOrEmpty(lastCreatedProfeAPfile))
                {
                    // A failure to launch the other instance is logged here and does not mark the
                    // save as failed.
                    try
                    {
                        if (System.Windows.MessageBox.Show(this, "Soll die erzeugte Datei geöffnet werden?", "Datei als GAEB X86 speichern", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            var args = $"\"{lastCreatedProfeAPfile}\"";
                            StartAnotherInstance(args, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "SaveAsReducedXMLCommandHandler", ex);
                    }

                }

                LVView.FocusElement();
            }
            catch (Exception ex)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "MainWindow::SaveAsX86CommandHandler", ex);
            }
        }

        private void SaveAsX86CanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_myDataHandler!=null && _myDataHandler.IsFileOpen && _myDataHandler.MyGAEB != null)
            {
                // A DA83 document alone is not enough: an additional file must be loaded too, and
                // then the Plus flag decides.
                if (_myDataHandler.MyGAEB.IsDA83() == true && !String.IsNullOrEmpty(_myDataHandler.CurrentAdditionalFile))
                    e.CanExecute = WinGAEBGlobals.Instance.GlobalCopyProtection.Plus;
                else
                    e.CanExecute = false;
            }
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// GAEB 90 export is gated on the Convert permission. The refusal message still names the
        /// Plus license.
        /// </summary>
        private void SaveAsGAEB90CommandHandler(object sender, RoutedEventArgs e)
        {
            if (WinGAEBGlobals.Instance.GlobalCopyProtection.Convert)
            {
                try
                {
                    // OZ Maske überprüfen
                    OzMask.CompatibilityError comp = _myDataHandler.CheckGaebXMLBoQBkdn();
                    if (comp != OzMask.CompatibilityError.None)
                    {
                        if (comp == OzMask.CompatibilityError.TooLong)
                        {
                            System.Windows.MessageBox.Show("Die OZ-Maske ist für die Kovertierungt nach GAEB 90 zu lang. Eine Konvertierung ist nicht möglich",
                            "Fehler beim Konvertieren",
                            MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                        else if (comp == OzMask.CompatibilityError.TooLongIndexOnly)
                        {
                            System.Windows.MessageBox.Show("Die OZ-Maske ist für die Kovertierungt nach GAEB 90 zu lang. Eine Konvertierung kann dazu führen, dass die Datei mit anderer GAEB-fähiger Software nicht verarbeitet werden kann. Der Index wird abgeschnitten.",
                            "Problem beim Konvertieren",
                            MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("Beim Überprüfen der OZ-Maske ist ein unbekanntes Problem aufgetreten. Eine Konvertierung ist nicht möglich",
                            "Fehler beim Konvertieren",
                            MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                    }

                    using (System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog())
                    {
                        dlg.ValidateNames = false;

                        string createdGAEB90File = null;
                        
                        // Without an Award element no dialog is shown, and the handler only
                        // returns focus to the tree.
                        if(_myDataHandler.MyGAEB.Award!=null)
                        {
                            // The D83 filter is the starting value, so phases not listed in the
                            // switch fall back to D83 through the default case.
                            string filter = "GAEB D83 Angebotsaufforderung (*.d83)|*.d83|Alle Dateien|*.*";
                            switch (_myDataHandler.MyGAEB.Award.DP)
                            {
                                case tgAwardDP.Item81:
                                    filter = "GAEB D81 Leistungsbeschreibung (*.d81)|*.d81|Alle Dateien|*.*";
                                    break;
                                case tgAwardDP.Item82:
                                    filter = "GAEB D82 Kostenansatz (*.d82)|*.d82|Alle Dateien|*.*";
                                    break;
                                case tgAwardDP.Item83:
                                // The Z variants share their base phase's extension, e.g. Item83Z
                                // is offered as .d83.
                                case tgAwardDP.Item83Z:
                                    filter = "GAEB D83 Angebotsaufforderung (*.d83)|*.d83|Alle Dateien|*.*";
                                    break;
                                case tgAwardDP.Item85:
                                    filter = "GAEB D85 Nebenangebot (*.d85)|*.d85|Alle Dateien|*.*";
                                    break;
                                case tgAwardDP.Item86:
                                case tgAwardDP.Item86ZE:
                                case tgAwardDP.Item86ZR:
                                case tgAwardDP.Item86Z:
                                    filter = "GAEB D86 Auftrag (*.d86)|*.d86|Alle Dateien|*.*";
                                    break;
                                default:
                                    break;
                            }

                            dlg.Filter = filter;
                            dlg.InitialDirectory = _myDataHandler.CurrentMainFileInfo.DirectoryName;
                            dlg.FileName = _myDataHandler.CurrentMainFileInfo.Name.Substring(0, _myDataHandler.CurrentMainFileInfo.Name.Length - _myDataHandler.CurrentMainFileInfo.Extension.Length);
                            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                // The window is passed to the writer as a second argument, next to
                                // the chosen path.
                                if (_myDataHandler.SaveToGAEB90File(dlg.GetFileName_WindowsForms(), this))
                                {
                                    e.Handled = true;
                                    createdGAEB90File = dlg.GetFileName_WindowsForms();
                                    _loadStatistics = new LoadStatistics(); // ansonsten sind die Statistiken nach dem Speichern falsch. 
                                }
                            }
                        }
                        
                        // Opening is offered only after a successful conversion, with the path
                        // quoted as in the other exports.
                        if (!string.IsNullOrEmpty(createdGAEB90File))
                        {
                            try
                            {
                                if (System.Windows.MessageBox.Show(this, "Soll die erzeugte Datei geöffnet werden?", "Datei als GAEB 90 speichern", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                {
                                    var args = $"\"{createdGAEB90File}\"";
                                    StartAnotherInstance(args, false);
                                }
                            }
                            catch (Exception ex)
                            {
                                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "SaveAsReducedXMLCommandHandler", ex);
                            }

                        }
                    }



                    LVView.FocusElement();
                }
                catch (Exception ex)
                {
                    WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "MainWindow::SaveAsX83CommandHandler", ex);
                }
            }
            else // no plus license
            {
                var url = "https://shop.example/produkt/bietertool/";
                var plus_cp_req_url = ParserGlobals.Instance.GlobalCopyProtection.IsViewerOrPortalLicense ? "https://shop.example/produkt/bietertool/?ref=no_license" : "https://shop.example/produkt/bietertool/?ref=no_plus";
                ShowNeedsLicenseWindow("Plus Lizenz erforderlich", "Für diese Funktion benötigen Sie eine \"Plus\"-Lizenz.\nFür weitere Informationen besuchen Sie unsere Website:", url, plus_cp_req_url);
            }
        }

        private void SaveAsGAEB90CanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_myDataHandler!=null && _myDataHandler.IsFileOpen && _myDataHandler.MyGAEB != null)
            {
                // Exports are allowed for phases 81, 82, 83 and 85, and for 86. Phase 83Z is
                // excluded, as are 86ZE and 86ZR. With "== true" a null result counts as no match,
                // and with "!= true" a null result does not exclude.
                e.CanExecute = _myDataHandler.MyGAEB.IsDA81() == true
                               || _myDataHandler.MyGAEB.IsDA82() == true
                               || (_myDataHandler.MyGAEB.IsDA83() == true && _myDataHandler.MyGAEB.IsDA83Z() != true)
                               || _myDataHandler.MyGAEB.IsDA85() == true
                               || (_myDataHandler.MyGAEB.IsDA86() == true
                                   && _myDataHandler.MyGAEB.IsDA86ZE() != true
                                   && _myDataHandler.MyGAEB.IsDA86ZR() != true)
                               ;
                // The &= then disables the command for any document that is already in GAEB 90
                // format, whatever its phase.
                e.CanExecute &= _myDataHandler.MyGAEB.GaebFormatType != InfoClass.GAEBType.GAEB90;

            }
            else
                e.CanExecute = false;
        }

    }

}
