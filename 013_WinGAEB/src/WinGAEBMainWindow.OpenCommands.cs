/*
 * Opens documents in the main window. The open commands show a file dialog, close any open
 * document first, and pass the chosen path to OpenFile. The three-argument OpenFile hands .mmc
 * files to the shell, takes a per-path lock so one path is not opened twice, and then calls the
 * four-argument overload. That overload loads the file through _myDataHandler and, depending on
 * what was loaded, pairs it with an offer, quantity or order file that is found next to it or
 * picked by the user. Results collect in the _loadStatistics field, which each path of that
 * overload returns; ShowFatalErrors and the static ShowErrorsAndWarnings turn a statistics object
 * into a dialog.
 */
using GaebXmlData;
using PrintDll;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Serialization;

namespace WinGAEB
{
    public partial class WinGAEBMainWindow : RibbonWindow, INotifyPropertyChanged
    {

        #region Private Methods
        /// <summary>
        /// Builds a dialog title and body from the fatal errors alone. The first entry becomes the
        /// title, the second replaces the default body, and each later entry is appended on a new
        /// line. For entries A, B and C the title is A and the body is "B\r\nC". With a single
        /// entry the body keeps the default text, and with no entries the title stays empty. The
        /// body is written to the file log at Info level before anything is shown.
        /// </summary>
        internal void ShowFatalErrors(FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            // first marks the title slot and fatalErrorFound marks the body slot; each flag is
            // cleared once its slot is filled, so a single pass over the list fills all three
            // roles in order.
            bool first = true;
            bool fatalErrorFound = false;
            string title = "";
            string text = "unbekannter Fehler";
            foreach (FenveLin.LoadStatistics.StringWithMetadata s in loadStatistics.FatalErrors)
            {

                string currentStr = s.Value;
                if (first)
                {
                    first = false;
                    fatalErrorFound = true;
                    title = currentStr;
                    continue;
                }
                if (fatalErrorFound)
                {
                    fatalErrorFound = false;
                    text = currentStr;

                    continue;
                }
                text += "\r\n" + currentStr;
            }

            WinGAEBGlobals.Instance.FileLog.Log(FenveLin.Tools.LogLevel.Info, "ShowErrors", text);

            // A body containing "https:" goes to one of the dedicated error windows, which receive
            // the whole statistics object rather than the assembled text. Every other body gets a
            // plain message box in which "[nl]" markers become line breaks.
            if (!string.IsNullOrWhiteSpace(text) && text.Contains(@"https:"))
            {
                // DialogWanted chooses between the two windows; only the Smaller variant gets the
                // fixed title set here.
                if (loadStatistics.DialogWanted == FenveLin.LoadStatistics.LoadStatistics.DialogWantedEnum.Smaller)
                {
                    // Owner ties the modal window to this main window, so it stays in front of it
                    // while ShowDialog blocks.
                    SmallerErrorWindow grossInfo = new SmallerErrorWindow(loadStatistics, "Fehler")
                    {
                        Title = "Plus-Lizenz erforderlich",
                        Owner = this
                    };
                    grossInfo.ShowDialog();
                }
                else
                {
                    SmallErrorWindow grossInfo = new SmallErrorWindow(loadStatistics, "Fehler", null)
                    {
                        Owner = this
                    };
                    grossInfo.ShowDialog();
                }
            }
            else
                MessageBox.Show(text.Replace("[nl]", "\r\n"), title);
        }

        /// <summary>
        /// Static variant that merges fatal errors, errors and warnings into one message box. The
        /// title and body scheme of ShowFatalErrors runs across all three lists with shared flags.
        /// The title therefore comes from the first fatal error, or else from the first error, and
        /// if both lists are empty the title is "Warnung" and the first warning starts the body.
        /// Null input does nothing. Otherwise a box is always shown, with an empty title and the
        /// default body when all three lists are empty.
        /// </summary>
        public static void ShowErrorsAndWarnings(FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            if (loadStatistics != null)
            {
                bool first = true;
                bool fatalErrorFound = false;
                string title = "";
                string text = "Unbekannter Fehler";
                foreach (var fe in loadStatistics.FatalErrors)
                {
                    string currentStr = fe.Value;
                    if (first)
                    {
                        first = false;
                        fatalErrorFound = true;
                        title = currentStr;
                        continue;
                    }
                    if (fatalErrorFound)
                    {
                        fatalErrorFound = false;
                        text = currentStr;
                        continue;
                    }
                    text += "\r\n" + currentStr;
                }
                // Errors continue with the same flags. After two or more fatal errors they are
                // simply appended; after exactly one, the first error replaces the default body;
                // after none, the first error becomes the title.
                foreach (string currentStr in loadStatistics.Errors)
                {
                    if (first)
                    {
                        first = false;
                        fatalErrorFound = true;
                        title = currentStr;
                        continue;
                    }
                    if (fatalErrorFound)
                    {
                        fatalErrorFound = false;
                        text = currentStr;
                        continue;
                    }
                    text += "\r\n" + currentStr;
                }
                // Warnings never take the open body slot. With one fatal error T and one warning
                // W, the title is T and the body is "Unbekannter Fehler\r\nW".
                foreach (string s in loadStatistics.Warnings)
                {

                    string currentStr = s;
                    if (first)
                    {
                        first = false;
                        // Setting fatalErrorFound and clearing it again leaves the flag false, so
                        // every later warning is appended to the first one.
                        fatalErrorFound = true;
                        title = "Warnung";
                        fatalErrorFound = false;
                        text = currentStr;
                        continue;
                    }
                    text += "\r\n" + currentStr;
                }

                // Unlike ShowFatalErrors, the box has no owner window and "[nl]" markers are not
                // replaced.
                WinGAEBGlobals.Instance.FileLog.Log(FenveLin.Tools.LogLevel.Info, "ShowErrors", text);
                MessageBox.Show(text, title);
            }
        }

        /// <summary>
        /// Handles the general open command. An open document is closed before the new path goes to
        /// OpenFile, and the chosen filter index is kept in the settings for the next dialog. Any
        /// exception is logged at Info level and not rethrown.
        /// </summary>
        private void OpenCommandHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                // ValidateNames is off, and the path is read through
                // OpenFileDialogLongPathExtension rather than FileName. The "Alle unterstützten
                // Formate" pattern also accepts .x80 and .xml, which its label does not list.
                // FilterIndex is 1-based and is restored from the settings, so reordering these
                // entries would make the stored index pick a different filter.
                using (var dialog = new System.Windows.Forms.OpenFileDialog
                {
                    ValidateNames = false,
                    Filter = "GAEB Leistungsbeschreibung (*.x81;*.d81;*.mmc)|*.x81;*.d81;*.mmc|" +
                                   "GAEB Kostenansatz (*.x82;*.d82;*.mmc)|*.x82;*.d82;*.mmc|" +
                                   "GAEB Angebotsaufforderung (*.x83;*.d83;*.mmc)|*.x83;*.d83;*.mmc|" +
                                   "GAEB Angebot (*.x84;*.d84)|*.x84;*.d84|" +
                                   "GAEB Nebenangebot (*.x85;*.d85)|*.x85;*.d85|" +
                                   "GAEB Auftrag (*.x86;*.d86;*.mmc)|*.x86;*.d86;*.mmc|" +
                                   "GAEB Mengenermittlung (*.x31)|*.x31|" +
                                   "BIM-LV-Container (*.mmc)|*.mmc|" +
                                    "Alle unterstützten Formate (*.x81;*.x82;*.x83;*.x84;*.x85;*.x86;*.d81;*.d82;*.d83;*.d84;*.d85;*.d86;*.x31;*.mmc)|*.x80;*.x81;*.x82;*.x83;*.x84;*.x85;*.x86;*.d81;*.d82;*.d83;*.d84;*.d85;*.d86;*.x31;*.xml;*.mmc|" +
                                    "Alle Dateien (*.*)|*.*",
                    FilterIndex = WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.LastFileOpenFilterUsed,
                })

                {
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // A fresh RoutedEventArgs serves as a result flag. The open goes ahead
                        // only if CloseCommandHandler set Handled on it; otherwise the current
                        // document stays and nothing is loaded.
                        if (_myDataHandler != null && _myDataHandler.IsFileOpen)
                        {
                            RoutedEventArgs dummy = new RoutedEventArgs(e.RoutedEvent);
                            CloseCommandHandler(null, dummy);
                            if (!dummy.Handled)
                                return;
                        }
                        // The filter index is stored only after a successful close, so a cancelled
                        // close keeps the previous setting.
                        WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.LastFileOpenFilterUsed = dialog.FilterIndex;
                        OpenFile(OpenFileDialogLongPathExtension.GetFileName_WindowsForms(dialog));
                    }
                }
            }
            catch (Exception ex)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Info, "OpenCommandHandler", ex);
            }

        }
        /// <summary>
        /// The open command is enabled only while the copy-protection flag D83OpenAllowed is set.
        /// </summary>
        private void OpenCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = WinGAEBGlobals.Instance.GlobalCopyProtection.D83OpenAllowed;
        }
        /// <summary>
        /// Same flow as OpenCommandHandler but limited to .mmc files, and the stored filter index
        /// is left unchanged. An open document is still closed first, even though OpenFile hands
        /// the .mmc path to an external program.
        /// </summary>
        private void OpenMmcCommandHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var dialog = new System.Windows.Forms.OpenFileDialog
                {
                    ValidateNames = false,
                    Filter = "BIM-LV-Container (*.mmc)|*.mmc",
                })

                {
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        if (_myDataHandler != null && _myDataHandler.IsFileOpen)
                        {
                            RoutedEventArgs dummy = new RoutedEventArgs(e.RoutedEvent);
                            CloseCommandHandler(null, dummy);
                            if (!dummy.Handled)
                                return;
                        }
                        OpenFile(OpenFileDialogLongPathExtension.GetFileName_WindowsForms(dialog));
                    }
                }
            }
            catch (Exception ex)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Info, "OpenMmcCommandHandler", ex);
            }

        }
        /// <summary>
        /// Uses the same D83OpenAllowed flag as the general open command.
        /// </summary>
        private void OpenMmcCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = WinGAEBGlobals.Instance.GlobalCopyProtection.D83OpenAllowed;
        }
        #endregion Private Methods

        #region Public Methods
        /// <summary>
        /// Entry point for a single path. It returns null for an empty path or an .mmc file, and a
        /// dummy statistics object when another owner holds the lock for the path. In every other
        /// case it returns the result of the four-argument overload, which it always calls with UI
        /// on and enrichment off.
        /// </summary>
        public FenveLin.LoadStatistics.LoadStatistics OpenFile(string filePath, string additionalFilePath = null, bool closeOnDoublette = false)
        {
            FenveLin.LoadStatistics.LoadStatistics statistics = null;
            if (string.IsNullOrEmpty(filePath) == false)
            {
                // Only the last three characters are compared, without regard to case, so any name
                // ending in "mmc", with or without a dot, goes to OpenMmcFile.
                if (filePath.EndsWith("mmc", StringComparison.CurrentCultureIgnoreCase))
                {// BimLink
                    OpenMmcFile(filePath);
                    return statistics;
                }
                // The lock for the new path is taken before the old document is closed.
                // CreateMutex is keyed by the path, and GetMutexOwnership reports whether this
                // process got the lock. If _openFileMutex is null, the ?. yields null, which is
                // not true, so the branch below runs and the path is reported as already open.
                _myDataHandler._openFileMutex?.CreateMutex(filePath);
                if (_myDataHandler._openFileMutex?.GetMutexOwnership() != true)
                {
                    // File is already open;
                    _myDataHandler._openFileMutex?.DeleteMutex();
                    // The path is shown in the message. The handle was deleted just before this,
                    // so the lock stays only with its other owner.
                    MessageBox.Show(String.Format(CultureInfo.CurrentCulture, "Die Datei {0} ist bereits geöffnet.", filePath));
                    // With closeOnDoublette, the application is shut down with exit code 0; the
                    // dummy statistics are still returned to the caller.
                    if (closeOnDoublette)
                        Application.Current.Shutdown(0);
                    statistics = FenveLin.LoadStatistics.LoadStatistics.GetDummy();
                    return statistics;
                }
                else
                {
                    // The BIM link file is read only when its file name and both tags are
                    // non-blank, and this happens before the document itself is loaded.
                    if (!string.IsNullOrWhiteSpace(WinGAEBGlobals.Instance.BimLinkFile.FileName) &&
                    !string.IsNullOrWhiteSpace(WinGAEBGlobals.Instance.BimLinkFile.OwnTag) &&
                     !string.IsNullOrWhiteSpace(WinGAEBGlobals.Instance.BimLinkFile.OtherTag))
                        ReadLinkFile(WinGAEBGlobals.Instance.BimLinkFile.FileName, WinGAEBGlobals.Instance.BimLinkFile.OwnTag, WinGAEBGlobals.Instance.BimLinkFile.OtherTag);
                }
                statistics = OpenFile(filePath, additionalFilePath, true, false);
            }

            return statistics;
        }

        /// <summary>
        /// Loads filePath through _myDataHandler and then picks a follow-up based on what the
        /// handler reports. It may merge the given additional file, offer a matching DA84, or, when
        /// the path was taken as an additional file (CurrentMainFile null, CurrentAdditionalFile
        /// set), find or ask for the document it belongs to. withUI false sends missing-file and
        /// additional-file results into _loadStatistics instead of showing them. The branch for
        /// additional files shows its boxes either way.
        /// </summary>
        public FenveLin.LoadStatistics.LoadStatistics OpenFile(string filePath, string additionalFilePath, bool withUI, bool enrichStatistics)
        {
            // lockUI is set under the Ext24Test argument. It suppresses the missing-file box and
            // the DA84 prompt even when withUI is true.
            bool lockUI = false;
            // The static counter on tgGAEB is shared state, and each load through this overload
            // starts it at 1.
            GaebXmlData.tgGAEB._counter = 1;
            if (((FenveLin.ApplicationArguments)WinGAEBGlobals.Instance.AppArgs).HasFlag(FenveLin.ApplicationArguments.Ext24Test))
            {
                lockUI = true;
            }
            try
            {
                // For a missing file, the error goes either to a message box or, without UI or
                // under Ext24Test, into _loadStatistics as a fatal error on top plus E1197 in
                // MessagesAward. On this path the field still holds the previous statistics, and
                // it is returned as it is.
                if (!File.Exists(filePath))
                {
                    string text = String.Format(CultureInfo.CurrentCulture, "Die Datei '{0}' konnte nicht gefunden werden.", filePath);
                    if (withUI && !lockUI)
                    {
                        MessageBox.Show(text, "Fehler beim Öffnen der Datei", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        _loadStatistics.AddFatalErrorOnTop(text);
                        FenveLin.LoadStatistics.tMessage message = new FenveLin.LoadStatistics.tMessage("E1197", "WinGAEB.WinGAEBMainWindow", "WinGAEBMainWindow", "OpenFile()", "Error", "Datei nicht gefunden",
                        text, null);
                        _loadStatistics.MessagesAward.AddError(message);
                    }
                    // The recent-document list is pruned through DelUnknownsDocuments and the
                    // window's list is rebuilt, so the missing path can drop out of it.
                    WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.RecentDocumentManager.DelUnknownsDocuments();
                    UpdateRecentDocumentList();

                    return _loadStatistics;
                }
                // As in the command handlers, a close that the user cancels, or whose save fails,
                // keeps the open document and loads nothing. The lock that the caller moved to the
                // new file goes back to the open document.
                if (_myDataHandler.IsFileOpen)
                {
                    // The args are built on NullEvent because no command invoked this path. As in
                    // the handlers, only Handled set by CloseCommandHandler lets the load
                    // continue.
                    RoutedEventArgs dummy = new RoutedEventArgs(WinGAEBMainWindow.NullEvent);
                    CloseCommandHandler(null, dummy);
                    if (!dummy.Handled)
                    {
                        // The lock goes to CurrentMainFile, or to CurrentAdditionalFile when no
                        // main file is open.
                        _myDataHandler._openFileMutex?.CreateMutex(_myDataHandler.CurrentMainFile ?? _myDataHandler.CurrentAdditionalFile);
                        _myDataHandler._openFileMutex?.GetMutexOwnership();
                        return _loadStatistics;
                    }
                }
                // The new statistics replace the field here, so every warning, error and merge
                // later in this method lands in this object.
                _loadStatistics = _myDataHandler.OpenDA83File(filePath);
                // Bidder comments are saved only when the license allows them and the loaded
                // document has ShowBidcomm true; a null ShowBidcomm counts as false.
                _saveBidCom = WinGAEBGlobals.Instance.GlobalCopyProtection.BidderCommentAllowed;
                if (_saveBidCom && _myDataHandler.MyGAEB != null)
                {
                    _saveBidCom = _myDataHandler.MyGAEB.ShowBidcomm.GetValueOrDefault();
                }
                // Nothing in this block runs after a fatal load error. With UI on, those errors
                // are shown by ShowFatalErrors at the end.
                if (!_loadStatistics.HasFatalErrors())
                {
                    // Both branches add the path, so it enters the recent list whenever MyGAEB is
                    // set, whatever the extension. When MyGAEB is null it is not added here.
                    if (_myDataHandler.MyGAEB != null && _myDataHandler.MyGAEB.LastExtension != null && _myDataHandler.MyGAEB.LastExtension.ToLower() == ".x84")
                    {
                        WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.RecentDocumentManager.AddDocument(filePath);
                    }
                    else if (_myDataHandler.MyGAEB != null)
                        WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.RecentDocumentManager.AddDocument(filePath);

                    if (_myDataHandler.MyGAEB != null)
                    {
                        // A mismatch between the exchange phase in the content and the file
                        // extension is only a warning, W2185, kept in two places. The file is
                        // handled by its content type, not by its extension.
                        var matchReturn = _myDataHandler.CurrentFileTypeMatchesExtension(filePath);
                        if (!matchReturn._match)
                        {
                            string text = String.Format(CultureInfo.CurrentCulture, "Datenaustauschphase laut Dateiinhalt <{0}> stimmt nicht mit der Dateiendung <{1}> überein. \r\tDatei wird als <{0}> behandelt.",
                                matchReturn._type, matchReturn._extension);
                            _loadStatistics.AddWarning(text);
                            FenveLin.LoadStatistics.tMessage message = new FenveLin.LoadStatistics.tMessage("W2185", "WinGAEB.WinGAEBMainWindow", "WinGAEBMainWindow", "OpenFile()", "Warning", "Dateiendung passt nicht zum Inhalt",
                            text, null);
                            _loadStatistics.MessagesAward.AddWarning(message);
                        }
                    }
                    // An explicit additionalFilePath takes precedence over any automatic pairing
                    // in the branches below.
                    if (!string.IsNullOrEmpty(additionalFilePath))
                    {
                        if (File.Exists(additionalFilePath))
                        {
                            FenveLin.LoadStatistics.LoadStatistics additionalStatistics = null;
                            // For a DA86 document, ZeroQty is called on it before the additional
                            // file is loaded into it.
                            if (_myDataHandler.MyGAEB != null)
                            {
                                if (_myDataHandler.MyGAEB.IsDA86() == true)
                                {
                                    _myDataHandler.MyGAEB.ZeroQty(_loadStatistics);
                                }
                            }
                            additionalStatistics = _myDataHandler.LoadAdditionalOffer(additionalFilePath, true);
                            // With UI, a fatal additional load is shown on its own and not merged.
                            // Otherwise its statistics are merged, SaveAsNeeded is set, and the
                            // Navigate tab and the validation report are shown. Without UI, quote
                            // statistics are cleared and the additional results are merged,
                            // whether or not they contain fatal errors.
                            if (withUI)
                            {
                                if (additionalStatistics.HasFatalErrors())
                                {
                                    ShowFatalErrors(additionalStatistics);
                                    SetUIAfterOpen(true, null, false, true);
                                }
                                else
                                {
                                    _myDataHandler.SaveAsNeeded = true;
                                    _loadStatistics.AddAllStats(additionalStatistics);
                                    SetUIAfterOpen(true, null, false, true);

                                    this.RibbonNavigate.IsSelected = true;
                                    BuildAndShowValidationProtokoll(true);
                                }
                            }
                            else
                            {
                                _loadStatistics.ClearQuoteStats();
                                _loadStatistics.AddAllStats(additionalStatistics);
                            }
                        }
                        else
                        {
                            // Under AutoCreateDA84, the missing additional path becomes an output
                            // target. After ReadLicenseFromVendorBlock the offer is written there:
                            // as D84 for a GAEB90 document, otherwise as X84, whose second
                            // argument is true only with a Plus license and X84ContainsLV set.
                            bool wasLicenseFromVendorBlock = false;
                            if (((FenveLin.ApplicationArguments)WinGAEBGlobals.Instance.AppArgs).HasFlag(FenveLin.ApplicationArguments.AutoCreateDA84))
                            {
                                wasLicenseFromVendorBlock = true;
                                ReadLicenseFromVendorBlock(true, null);
                                _myDataHandler.SaveAsNeeded = false;
                                if (_myDataHandler.MyGAEB.GaebFormatType == FenveLin.InfoClass.GAEBType.GAEB90)
                                    _myDataHandler.SaveD84ToFile(additionalFilePath);
                                else
                                {
                                    if (WinGAEBGlobals.Instance.GlobalCopyProtection.Plus)
                                        if (WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.X84ContainsLV)
                                            _myDataHandler.SaveX84ToFile(additionalFilePath, true, true);
                                        else
                                            _myDataHandler.SaveX84ToFile(additionalFilePath, false, true);
                                    else
                                        _myDataHandler.SaveX84ToFile(additionalFilePath, false, true);
                                }
                            }
                            // The last SetUIAfterOpen argument is false only when the auto-create
                            // branch ran; the validation report is built without an offer.
                            if (withUI)
                            {
                                SetUIAfterOpen(true, null, false, !wasLicenseFromVendorBlock);
                                this.RibbonNavigate.IsSelected = true;
                                BuildAndShowValidationProtokoll(false);
                            }
                            else
                            {
                                // Without UI, the missing-file error E1198 goes to the top of the
                                // fatal list and to MessagesQuote. This happens whether or not the
                                // branch above wrote the file.
                                string text = String.Format(CultureInfo.CurrentCulture, "Die Datei '{0}' konnte nicht gefunden werden.", additionalFilePath);
                                _loadStatistics.AddFatalErrorOnTop(text);
                                FenveLin.LoadStatistics.tMessage message = new FenveLin.LoadStatistics.tMessage("E1198", "WinGAEB.WinGAEBMainWindow", "WinGAEBMainWindow", "OpenFile()", "Error", "Datei nicht gefunden",
                                text, null);
                                _loadStatistics.MessagesQuote.AddError(message);
                            }
                        }
                    }
                    else if (_myDataHandler.CurrentMainFile != null && _myDataHandler.CurrentAdditionalFile == null && FenveLin.GAEB_XML_Handler.MatchingDA84Exists(filePath) && withUI && !lockUI)
                    {
                        // Reached when a main file was loaded alone and GAEB_XML_Handler reports a
                        // matching DA84 for filePath. The user is asked only with UI on and
                        // without Ext24Test.
                        string nameA84 = FenveLin.GAEB_XML_Handler.MatchingDA84Name(filePath);
                        string text = String.Format(CultureInfo.CurrentCulture, "Möchten Sie das Angebot \"{0}\" dazu laden?", nameA84);
                        if (MessageBox.Show(this, text, "Ladevorgang", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            FenveLin.LoadStatistics.LoadStatistics additionalStatistics = null;
                            // GAEB90 documents load the offer through LoadAdditionalOffer, others
                            // through OpenX84File. A successful result is merged with AddRange,
                            // not AddAllStats as in the explicit branch.
                            if (_myDataHandler.MyGAEB.GaebFormatType == FenveLin.InfoClass.GAEBType.GAEB90)
                            {
                                additionalStatistics = _myDataHandler.LoadAdditionalOffer(nameA84, true);
                            }
                            else
                            {
                                additionalStatistics = _myDataHandler.OpenX84File(nameA84);
                            }
                            if (additionalStatistics.HasFatalErrors())
                            {
                                ShowFatalErrors(additionalStatistics);
                                SetUIAfterOpen(true, null, false, true);
                            }
                            else
                            {
                                _loadStatistics.AddRange(additionalStatistics);
                                SetUIAfterOpen(true, null, false, true);
                                this.RibbonNavigate.IsSelected = true;
                                BuildAndShowValidationProtokoll(true);
                            }
                        }
                        else
                        {
                            // Declining still shows the document and the validation report,
                            // without offer data.
                            SetUIAfterOpen(true, null, false, true);
                            this.RibbonNavigate.IsSelected = true;
                            BuildAndShowValidationProtokoll(false);
                        }

                    }
                    else if (_myDataHandler.CurrentMainFile == null && _myDataHandler.CurrentAdditionalFile != null)
                    {
                        // Reached when the opened path was taken as an additional file with no
                        // main file. The unbraced if on this line owns the DA83 check and its
                        // else. The later else-if on MyGAEBx31 pairs with this MyGAEB check, not
                        // with the DA83 check.
                        if (_myDataHandler.MyGAEB != null)
                            // da83
                            if (FenveLin.GAEB_XML_Handler.MatchingDA83Exists(filePath))
                            {
                                // Es gibt ein passendes LV
                                string caption = "Ladevorgang";
                                // On yes, the matching DA83 is opened as the main file, replacing
                                // _loadStatistics, and the file chosen first is loaded onto it
                                // again as the offer.
                                string nameDA83 = FenveLin.GAEB_XML_Handler.MatchingDA83Name(filePath);
                                string text = String.Format(CultureInfo.CurrentCulture, "Möchten Sie das Leistungsverzeichnis \"{0}\"\r\nöffnen und die eben geöffnete Datei als Angebot dazu laden?", nameDA83);
                                if (MessageBox.Show(this, text, caption, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                {
                                    _loadStatistics = _myDataHandler.OpenDA83File(nameDA83);
                                    if (_loadStatistics.HasFatalErrors())
                                    {
                                        ShowFatalErrors(_loadStatistics);
                                        SetUIAfterOpen(true, null, true, true);
                                    }
                                    else
                                    {
                                        WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.RecentDocumentManager.AddDocument(nameDA83);
                                        // Only on this path is the offer's own statistics object
                                        // passed to SetUIAfterOpen, on success and on failure
                                        // alike.
                                        FenveLin.LoadStatistics.LoadStatistics lpnStatistics = _myDataHandler.LoadAdditionalOffer(filePath, true);
                                        if (lpnStatistics.HasFatalErrors())
                                        {
                                            ShowFatalErrors(lpnStatistics);
                                            SetUIAfterOpen(true, lpnStatistics, false, true);
                                        }
                                        else
                                        {
                                            SetUIAfterOpen(true, lpnStatistics, false, true);
                                            this.RibbonNavigate.IsSelected = true;
                                            BuildAndShowValidationProtokoll(true);
                                        }
                                    }
                                }
                                else
                                {
                                    // Declining closes the handler, so the offer is not left
                                    // loaded on its own.
                                    MessageBox.Show(this, "Die ausgewählte Datei ist als Angebot (DA84) gekennzeichnet und kann ohne dazugehöriges Leistungsverzeichnis nicht angezeigt werden",
                                        "Ladevorgang Abgebrochen", MessageBoxButton.OK);
                                    _myDataHandler.Close();
                                }
                            }
                            else
                            {
                                // Kein passendes LV
                                MessageBox.Show(this, "Die ausgewählte Datei ist als Angebot (DA84) gekennzeichnet und kann\r\nohne dazugehöriges Leistungsverzeichnis nicht angezeigt werden." +
                                    "\r\n\r\nSie können jetzt das dazugehörige LV (DA83) auswählen.", "Information", MessageBoxButton.OK);
                                // The start folder is read from CurrentAdditionalFileInfo before
                                // Close, so the dialog opens in the folder of the offer.
                                using (var dialog2 = new System.Windows.Forms.OpenFileDialog { ValidateNames = false })
                                {
                                    if (_myDataHandler.CurrentAdditionalFileInfo != null)
                                    {
                                        dialog2.InitialDirectory = _myDataHandler.CurrentAdditionalFileInfo.DirectoryName;
                                    }
                                    _myDataHandler.Close();

                                    dialog2.Filter = "GAEB Angebotsaufforderung (*.x83;*.d83)|*.x83;*.d83|Alle Dateien|*.*";
                                    dialog2.FilterIndex = 1;
                                    dialog2.Title = "Leistungsverzeichnis lokalisieren";
                                    // A cancelled dialog loads nothing and leaves the handler
                                    // closed; the statistics from the offer load are returned.
                                    if (dialog2.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                    {
                                        _loadStatistics = _myDataHandler.OpenDA83File(OpenFileDialogLongPathExtension.GetFileName_WindowsForms(dialog2));
                                        if (_loadStatistics.HasFatalErrors())
                                        {
                                            ShowFatalErrors(_loadStatistics);
                                            SetUIAfterOpen(true, null, false, true);
                                        }
                                        else
                                        {
                                            WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.RecentDocumentManager.AddDocument(OpenFileDialogLongPathExtension.GetFileName_WindowsForms(dialog2));
                                            // Here LoadAdditionalOffer gets false as its second
                                            // argument, unlike the automatic pairing above, which
                                            // passes true.
                                            FenveLin.LoadStatistics.LoadStatistics qtoStatistics = _myDataHandler.LoadAdditionalOffer(filePath, false);
                                            if (qtoStatistics.HasFatalErrors())
                                            {
                                                ShowFatalErrors(qtoStatistics);
                                                SetUIAfterOpen(true, null, false, true);
                                            }
                                            else
                                            {
                                                SetUIAfterOpen(true, null, false, true);
                                                this.RibbonNavigate.IsSelected = true;
                                                BuildAndShowValidationProtokoll(true);
                                            }
                                        }
                                    }
                                }
                            }
                        else if (_myDataHandler.MyGAEBx31 != null)
                        {
                            // x31
                            if (WinGAEBGlobals.Instance.GlobalCopyProtection.QtyCapture)
                            {
                                // Mengenabrechnung erlaubt
                                if (FenveLin.GAEB_XML_Handler.MatchingDA86Exists(filePath))
                                {
                                    // DA 86 vorhanden
                                    string caption = "Ladevorgang";
                                    string nameDA = FenveLin.GAEB_XML_Handler.MatchingDA86Name(filePath);
                                    string text = String.Format(CultureInfo.CurrentCulture, "Möchten Sie das Leistungsverzeichnis \"{0}\" öffnen " +
                                                        "\r\nund die eben geöffnete Datei als Abrechnung dazu laden?", nameDA);
                                    if (MessageBox.Show(this, text, caption, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                    {
                                        // LV zur Abrechnung wird geladen
                                        _loadStatistics = _myDataHandler.OpenDA86File(nameDA);
                                        // On yes, the matching DA86 becomes the main file and
                                        // ZeroQty runs on it before the x31 file is loaded onto it
                                        // with true as the second argument. On fatal errors the
                                        // x31 file is not loaded.
                                        if (_loadStatistics.HasFatalErrors())
                                        {
                                            ShowFatalErrors(_loadStatistics);
                                            SetUIAfterOpen(true, null, false, true);
                                        }
                                        else
                                        {
                                            WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.RecentDocumentManager.AddDocument(nameDA);
                                            if (_myDataHandler.MyGAEB != null)
                                            {
                                                _myDataHandler.MyGAEB.ZeroQty(_loadStatistics);
                                            }
                                            FenveLin.LoadStatistics.LoadStatistics x31Statistics = _myDataHandler.LoadAdditionalOffer(filePath, true);
                                            if (x31Statistics.HasFatalErrors())
                                            {
                                                ShowFatalErrors(x31Statistics);
                                                SetUIAfterOpen(true, null, false, true);
                                            }
                                            else
                                            {
                                                SetUIAfterOpen(true, null, false, true);
                                                this.RibbonNavigate.IsSelected = true;
                                                BuildAndShowValidationProtokoll(true);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Declining closes the handler, so the quantity file is
                                        // not left loaded on its own.
                                        MessageBox.Show(this, "Die ausgewählte Datei ist als Abrechnung gekennzeichnet und kann ohne dazugehöriges Leistungsverzeichnis nicht angezeigt werden",
                                            "Ladevorgang Abgebrochen", MessageBoxButton.OK);
                                        _myDataHandler.Close();
                                    }
                                }
                                else
                                {
                                    // keinen passenden Auftrag gefunden
                                    string startDirectory = null;
                                    // With no matching DA86, the user is told, the start folder is
                                    // taken from the quantity file, and the handler is closed
                                    // before the order file is requested.
                                    string caption = "Ladevorgang";
                                    string text = "Die ausgewählte Datei ist als Abrechnung gekennzeichnet und kann ohne dazugehöriges Leistungsverzeichnis nicht angezeigt werden.";
                                    text += "\r\n\r\nSie können jetzt den dazugehörigen Auftrag (DA 86) auswählen.";
                                    MessageBoxResult result = MessageBox.Show(this, text, caption, MessageBoxButton.OK);
                                    if (_myDataHandler.CurrentAdditionalFileInfo != null)
                                    {
                                        startDirectory = _myDataHandler.CurrentAdditionalFileInfo.DirectoryName;
                                    }
                                    _myDataHandler.Close();
                                    if (result == MessageBoxResult.OK)
                                    {
                                        using (var dialog = new System.Windows.Forms.OpenFileDialog { ValidateNames = false })
                                        {
                                            if (!string.IsNullOrEmpty(startDirectory))
                                            {
                                                dialog.InitialDirectory = startDirectory;
                                            }
                                            dialog.Filter = "X86 GAEB XML Auftrag (*.x86)|*.x86|Alle Dateien|*.*";

                                            dialog.FilterIndex = 1;
                                            dialog.Title = "Leistungsverzeichnis lokalisieren";
                                            // A cancelled dialog leaves the handler closed and
                                            // nothing loaded.
                                            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                            {
                                                _loadStatistics = _myDataHandler.OpenDA86File(OpenFileDialogLongPathExtension.GetFileName_WindowsForms(dialog));
                                                if (_loadStatistics.HasFatalErrors())
                                                {
                                                    ShowFatalErrors(_loadStatistics);
                                                    SetUIAfterOpen(true, null, false, true);
                                                }
                                                else if (_myDataHandler.MyGAEB != null)
                                                {
                                                    // The chosen file takes the quantities only if it is
                                                    // a DA86 without the X86 bill marker. Otherwise the
                                                    // order stays open, and a message explains why the
                                                    // x31 file is not loaded.
                                                    if (_myDataHandler.MyGAEB.IsDA86() == true)
                                                    {
                                                        if (!_myDataHandler.MyGAEB.ContainsX86BillMarker())
                                                        {
                                                            // ok
                                                            WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.RecentDocumentManager.AddDocument(OpenFileDialogLongPathExtension.GetFileName_WindowsForms(dialog));
                                                            _myDataHandler.MyGAEB.ZeroQty(_loadStatistics);
                                                            // As in the DA83 dialog path, LoadAdditionalOffer
                                                            // gets false here, and ZeroQty has already run on
                                                            // the order.
                                                            FenveLin.LoadStatistics.LoadStatistics x31Statistics = _myDataHandler.LoadAdditionalOffer(filePath, false);
                                                            if (x31Statistics.HasFatalErrors())
                                                            {
                                                                ShowFatalErrors(x31Statistics);
                                                                SetUIAfterOpen(true, null, false, true);
                                                            }
                                                            else
                                                            {
                                                                SetUIAfterOpen(true, x31Statistics, false, true);
                                                                this.RibbonNavigate.IsSelected = true;
                                                                BuildAndShowValidationProtokoll(true);
                                                            }
                                                            // The question about a new billing period comes
                                                            // whether or not the x31 load had fatal errors.
                                                            text = "Möchten Sie auf Basis der erfassten Daten einen neuen Abrechnungszeitraum beginnen?";
                                                            MessageBoxResult result2 = MessageBox.Show(this, text, "Ladevorgang", MessageBoxButton.YesNo);
                                                            if (result2 == MessageBoxResult.Yes)
                                                            {
                                                                // Zum Abrechnungszeitraun springen
                                                                if (ShowInvoiceDialog(false, result2) == true)
                                                                {
                                                                    // After ShowInvoiceDialog returns true, the data
                                                                    // context is rebuilt with dummy statistics and the
                                                                    // x31 loaded type, and the UI is set up a second
                                                                    // time.
                                                                    _myDataHandler.UpdateDataContext(FenveLin.LoadStatistics.LoadStatistics.GetDummy(), _myDataHandler.CurrentMainFile, _myDataHandler.MyGAEB.MainFileType,
                                                                          FenveLin.InfoClass.FileLoadedType.x31, _myDataHandler.MyGAEB.GaebFormatType, null);
                                                                    this.SetUIAfterOpen(true, null, false, true);
                                                                }
                                                            }

                                                        }
                                                        else
                                                        {
                                                            MessageBox.Show(this, "Die ausgewählte Datei ist als Abrechnung gekennzeichnet, das Aufmaß kann nicht dazu geladen werden.",
                                                                "Information", MessageBoxButton.OK);
                                                            SetUIAfterOpen(true, null, true, true);
                                                            this.RibbonNavigate.IsSelected = true;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        MessageBox.Show(this, "Die ausgewählte Datei ist nicht als Auftrag gekennzeichnet, das Aufmaß kann nicht dazu geladen werden.",
                                                           "Information", MessageBoxButton.OK);
                                                        SetUIAfterOpen(true, null, true, true);
                                                        this.RibbonNavigate.IsSelected = true;
                                                    }
                                                }
                                                else
                                                {
                                                    // A load without fatal errors but with MyGAEB null
                                                    // cannot be shown, so the handler is closed.
                                                    MessageBox.Show(this, "Die ausgewählte Datei kann nicht verarbeitet werden.\r\nIhr Inhalt konnte nicht gelesen werden.",
                                                        "Information", MessageBoxButton.OK);
                                                    _myDataHandler.Close();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Mengenabrechnung nicht erlaubt
                                MessageBox.Show(this, "Die ausgewählte Datei ist als Aufmaß gekennzeichnet. Sie verfügen nicht über die dafür erforderliche Mengenabrechnungs-Lizenz",
                                    "Information", MessageBoxButton.OK);
                                // Without the QtyCapture license, the quantity file is closed
                                // unused.
                                _myDataHandler.Close();
                            }
                        }
                        else
                        {
                            // Neither MyGAEB nor MyGAEBx31 is set, so the loaded type is unknown
                            // and the handler is closed.
                            MessageBox.Show(this, "Die ausgewählte Datei kann nicht angezeigt werden weil ihr Typ nicht bekannt ist.",
                                    "Information", MessageBoxButton.OK);
                            _myDataHandler.Close();
                        }
                    }
                    else if (withUI)
                    {
                        // Plain open of a main file with UI on. The flag named text tells
                        // BuildAndShowValidationProtokoll whether an additional file is loaded.
                        SetUIAfterOpen(true, null, false, true);
                        this.RibbonNavigate.IsSelected = true;
                        bool text = !String.IsNullOrEmpty(_myDataHandler.CurrentAdditionalFile);
                        BuildAndShowValidationProtokoll(text);
                    }
                }
                else if (withUI)
                {
                    // Without UI, fatal errors reach the caller only through the returned
                    // statistics.
                    ShowFatalErrors(_loadStatistics);
                }

            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed. The method then returns whatever
                // _loadStatistics holds at that point, which may be only partly filled.
                WinGAEBGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Info, "OpenFile", e);
            }

            // Enrichment has its own try block, so it still runs after a failed load.
            // EnrichLoadStatisticsWithData runs before FillStatisticCounters.
            try
            {
                if (enrichStatistics == true && _loadStatistics != null)
                {
                    EnrichLoadStatisticsWithData(_loadStatistics);
                    _loadStatistics.FillStatisticCounters();
                }
            }
            catch (Exception e)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Info, "OpenFile", e);
            }

            // The field itself is returned, so the caller and the window share one statistics
            // object, and later loads change what the caller sees.
            return _loadStatistics;
        }

        /// <summary>
        /// Hands an existing .mmc file to Process.Start, so whatever program is registered for it
        /// opens the file. Empty paths are ignored, and a missing file only gets a message.
        /// </summary>
        public void OpenMmcFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) == false)
            {
                try
                {
                    if (!File.Exists(filePath))
                    {
                        MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, "Die Datei {0} konnte nicht gefunden werden.", filePath), "Datei nicht gefunden",
                                                              MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        // The path is added to the recent list before the start, so it stays
                        // listed even when no viewer can open it.
                        WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.RecentDocumentManager.AddDocument(filePath);
                        Process.Start(filePath);
                    }
                }
                catch (Win32Exception)
                {

                    // Process.Start raises Win32Exception when no program can open the file; other
                    // exceptions are not caught here and reach the caller.
                    MessageBox.Show(this, "Installieren Sie bitte einen BIM Viewer, um MMC Dateien zu öffnen.", "BIM Viewer nicht installiert",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        #endregion Public Methods

    }
}
