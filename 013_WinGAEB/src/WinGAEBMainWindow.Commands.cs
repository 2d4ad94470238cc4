/*
 * Runs the main window's ribbon commands as pairs of handlers: an execute handler that does the
 * work and a CanExecute handler that enables or disables it. The position-detail commands change
 * the MarkupElementType and EditableMarkupElementType flags, either through
 * TogglePositionDetailVisibility or directly in _currentVisibilityCache, and then call
 * UpdateVisibilitiesFromCache. Their CanExecute checks share state: whether _myDataHandler has an
 * open file, EndCompilationBtn, ParserGlobals.Instance.LoadingEditableDA86 and copy-protection
 * flags. Other handlers open the license, about and settings dialogs and write license strings
 * into application settings. The billing handlers start editable DA86 mode, and the zero,
 * allowance and save commands are enabled only while that mode is active.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using FenveLin;
using FenveLin.Import;
using FenveLin.LoadStatistics;
using FenveLin.Tools;
using WinGAEB.CopyProtection;
using System.Reflection;
using Microsoft.Win32;
using WinGAEB.Settings;
using WinGAEB.Tools;
using FenveLin.CopyProtection;
using WinGAEB.Invoice;

namespace WinGAEB
{
    public partial class WinGAEBMainWindow : RibbonWindow, INotifyPropertyChanged
    {
        #region command handlers
        #region PricePartsCommand
        /// <summary>
        /// Toggles the price-parts (UPCompX) flag, then calls UpdateVisibilitiesFromCache, the same
        /// refresh step the show-all and hide-all handlers use after changing the cache; the toggle
        /// must come first so the refresh runs on the changed flags.
        /// </summary>
        private void PricePartsCommandHandler(object sender, RoutedEventArgs e)
        {
            TogglePositionDetailVisibility(MarkupElementType.UPCompX);
            UpdateVisibilitiesFromCache();
        }

        /// <summary>
        /// Enabled only while a file is open and EndCompilationBtn is not checked. The `== true`
        /// test treats a null (indeterminate) IsChecked as unchecked. Any exception, including one
        /// from a null button or data handler, disables the command instead of escaping the routed
        /// CanExecute query.
        /// </summary>
        private void PricePartsCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (_myDataHandler != null && _myDataHandler.IsFileOpen)
                {
                    if (EndCompilationBtn.IsChecked == true)
                    {
                        e.CanExecute = false;
                    }
                    else
                    {
                        e.CanExecute = true;
                    }
                }
                else
                {
                    e.CanExecute = false;
                }
            }
            catch
            {
                e.CanExecute = false;
            }
        }
        #endregion

        #region PosTypeCommand
        /// <summary>
        /// Toggles the item-type flag and refreshes visibility in the same order as the other
        /// detail toggles.
        /// </summary>
        private void PosTypeCommandHandler(object sender, RoutedEventArgs e)
        {
            TogglePositionDetailVisibility(MarkupElementType.ItemType);
            UpdateVisibilitiesFromCache();
        }

        /// <summary>
        /// Unlike the neighbouring detail commands, this one ignores EndCompilationBtn, so the
        /// item-type detail can still be toggled while that button is checked.
        /// </summary>
        private void PosTypeCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (_myDataHandler != null && _myDataHandler.IsFileOpen)
                {
                    e.CanExecute = true;
                }
                else
                {
                    e.CanExecute = false;
                }
            }
            catch
            {
                e.CanExecute = false;
            }
        }
        #endregion

        #region SubSetCommand
        /// <summary>
        /// Toggles the quantity-split (QtySplit) flag and refreshes visibility.
        /// </summary>
        private void SubSetCommandHandler(object sender, RoutedEventArgs e)
        {
            TogglePositionDetailVisibility(MarkupElementType.QtySplit);
            UpdateVisibilitiesFromCache();
        }

        /// <summary>
        /// Uses the same gate as the price-parts command: an open file and EndCompilationBtn not
        /// checked.
        /// </summary>
        private void SubSetCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (_myDataHandler != null && _myDataHandler.IsFileOpen)
                {

                    if (EndCompilationBtn.IsChecked == true)
                    {
                        e.CanExecute = false;
                    }
                    else
                    {
                        e.CanExecute = true;
                    }
                }
                else
                {
                    e.CanExecute = false;
                }
            }
            catch
            {
                e.CanExecute = false;
            }
        }
        #endregion

        #region TextCatNumberCommand
        /// <summary>
        /// Toggles the catalogue-number (CtlgNo) flag and refreshes visibility.
        /// </summary>
        private void TextCatNumberCommandHandler(object sender, RoutedEventArgs e)
        {
            TogglePositionDetailVisibility(MarkupElementType.CtlgNo);
            UpdateVisibilitiesFromCache();
        }

        /// <summary>
        /// Uses the same gate as the price-parts command: an open file and EndCompilationBtn not
        /// checked.
        /// </summary>
        private void TextCatNumberCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (_myDataHandler != null && _myDataHandler.IsFileOpen)
                {
                    if (EndCompilationBtn.IsChecked == true)
                    {
                        e.CanExecute = false;
                    }
                    else
                    {
                        e.CanExecute = true;
                    }
                }
                else
                {
                    e.CanExecute = false;
                }
            }
            catch
            {
                e.CanExecute = false;
            }
        }
        #endregion
        #region BidderCommentCommand
        /// <summary>
        /// The confirmation path runs only when the document has ShowBidcomm false and the button
        /// has just been checked. Unchecking, or a document that allows bidder comments, goes
        /// straight to the else branch without asking.
        /// </summary>
        private void BidderCommentCommandHandler(object sender, RoutedEventArgs e)
        {
            if (_myDataHandler.MyGAEB.ShowBidcomm == false && BidderCommentBtn.IsChecked == true)
            {
                // Because `||` short-circuits, the yes/no question is shown only when
                // LoadingEditableDA86 is false; in editable DA86 mode, consent is assumed without
                // a prompt.
                bool saveBidCom = ParserGlobals.Instance.LoadingEditableDA86 ||
                                  MessageBox.Show("Für diese Leistungsverzeichnis ist kein Bieterkommentar erwünscht. Die Eingabefunktion \"Bieterkommentar\" dennoch öffnen?", "Frage", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
                if (saveBidCom)
                {
                    // _saveBidCom records the user's answer (true here, false on refusal) for
                    // other code in the window to read.
                    _saveBidCom = true;
                    // In position-list view the BD flag is toggled together with
                    // EmptyBidderComment; in any other view only the empty-comment flag changes.
                    if (PosListBtn.IsChecked == true)
                    {
                        TogglePositionDetailVisibility(EditableMarkupElementType.EmptyBidderComment);
                        TogglePositionDetailVisibility(EditableMarkupElementType.BD);
                    }
                    else
                    {
                        TogglePositionDetailVisibility(EditableMarkupElementType.EmptyBidderComment);
                    }
                }
                else
                {
                    _saveBidCom = false;
                    // On refusal no flag is toggled, so the button is unchecked again to match
                    // what is displayed. The refresh below still runs.
                    BidderCommentBtn.IsChecked = false;
                }
            }
            else
            {
                // Same toggling as the consent path, but without a prompt; it is used when hiding
                // the comment or when the document allows bidder comments.
                if (PosListBtn.IsChecked == true)
                {
                    TogglePositionDetailVisibility(EditableMarkupElementType.EmptyBidderComment);
                    TogglePositionDetailVisibility(EditableMarkupElementType.BD);
                }
                else
                {
                    TogglePositionDetailVisibility(EditableMarkupElementType.EmptyBidderComment);
                }
            }
            // Runs after every branch, including the refusal branch where nothing was toggled.
            UpdateVisibilitiesFromCache();
        }

        /// <summary>
        /// Besides an open file and EndCompilationBtn not checked, the license must grant
        /// BidderCommentAllowed. Without it the command stays disabled even in the normal editing
        /// state.
        /// </summary>
        private void BidderCommentCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (_myDataHandler != null && _myDataHandler.IsFileOpen)
                {
                    if (EndCompilationBtn.IsChecked == true)
                    {
                        e.CanExecute = false;
                    }
                    else
                    {
                        e.CanExecute = WinGAEBGlobals.Instance.GlobalCopyProtection.BidderCommentAllowed;
                    }
                }
                else
                {
                    e.CanExecute = false;
                }
            }
            catch
            {
                e.CanExecute = false;
            }
        }
        #endregion

        #region DiscountDataCommand
        /// <summary>
        /// Toggles the editable empty-discount flag and refreshes visibility.
        /// </summary>
        private void DiscountCommandHandler(object sender, RoutedEventArgs e)
        {
            TogglePositionDetailVisibility(EditableMarkupElementType.EmptyDiscount);
            UpdateVisibilitiesFromCache();
        }

        /// <summary>
        /// Uses a different gate from the other detail commands: EndCompilationBtn is not
        /// consulted. The command is disabled while an editable DA86 file is loaded or while the
        /// parser sub-state is LoadBiddersComment.
        /// </summary>
        private void DiscountCommandCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (_myDataHandler != null && _myDataHandler.IsFileOpen)
                {
                    if (ParserGlobals.Instance.LoadingEditableDA86 ||
                        ParserGlobals.Instance.CurrentSubState == SubState.LoadBiddersComment)
                    {
                        e.CanExecute = false;
                    }
                    else
                    {
                        e.CanExecute = true;
                    }
                }
                else
                {
                    e.CanExecute = false;
                }
            }
            catch
            {
                e.CanExecute = false;
            }
        }
        #endregion
        #region VatInputVisibilityCommand
        /// <summary>
        /// Toggles the VatControl flag and refreshes visibility.
        /// </summary>
        private void VatInputVisibilityCommandHandler(object sender, RoutedEventArgs e)
        {
            TogglePositionDetailVisibility(MarkupElementType.VatControl);
            UpdateVisibilitiesFromCache();
        }

        /// <summary>
        /// Applies only to documents whose format type is Dimap. The MyGAEB null check must come
        /// before the format test to avoid a null dereference. The command is also disabled during
        /// end compilation or in editable DA86 mode.
        /// </summary>
        private void VatInputVisibilityCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (_myDataHandler != null && _myDataHandler.IsFileOpen && _myDataHandler.MyGAEB != null && 
                    _myDataHandler.MyGAEB.GaebFormatType == InfoClass.GAEBType.Dimap)
                {
                    if (EndCompilationBtn.IsChecked == true || ParserGlobals.Instance.LoadingEditableDA86)
                    {
                        e.CanExecute = false;
                    }
                    else
                    {
                        e.CanExecute = true;
                    }
                }
                else
                {
                    e.CanExecute = false;
                }
            }
            catch
            {
                e.CanExecute = false;
            }
        }
        #endregion

        #region ShowAllPosDetailsCommand
        /// <summary>
        /// Works on local copies of the two cached flag sets because AddFlag and RemoveFlag take
        /// them by ref, and C# cannot pass a property by ref. Both copies are written back to the
        /// cache before the refresh at the end.
        /// </summary>
        private void ShowAllPosDetailsCommandHandler(object sender, RoutedEventArgs e)
        {
            MarkupElementType markupElementType = _currentVisibilityCache.MarkupElementType;
            EditableMarkupElementType editableBaseMarkupElementType = _currentVisibilityCache.EditableMarkupElementType;

            // Positionsinformationen
            MarkupElement.AddFlag(MarkupElementType.PIs, ref markupElementType);
            // NP and RT live in the editable flag set, so they go into the second local rather
            // than the markup one.
            MarkupElement.AddFlag(EditableMarkupElementType.NP, ref editableBaseMarkupElementType);
            MarkupElement.AddFlag(EditableMarkupElementType.RT, ref editableBaseMarkupElementType);

            // Gruppe Ausschreibungstext ist immer sichtbar
            MarkupElement.RemoveFlag(MarkupElementType.OutlineText, ref markupElementType);

            // OutlineText acts as the inverse of the detail flags: it is removed when all details
            // are shown and added back by HideAllPosDetailsCommandHandler.
            MarkupElement.AddFlag(MarkupElementType.UPCompX, ref markupElementType);
            MarkupElement.AddFlag(MarkupElementType.ItemType, ref markupElementType);
            MarkupElement.AddFlag(MarkupElementType.CtlgNo, ref markupElementType);
            MarkupElement.AddFlag(MarkupElementType.CompleteText, ref markupElementType);
            MarkupElement.AddFlag(EditableMarkupElementType.EmptyDiscount, ref editableBaseMarkupElementType);

            // Mengenermittlung
            if (VatBtn.IsEnabled)
            {
                MarkupElement.AddFlag(MarkupElementType.VatControl, ref markupElementType);
            }

            MarkupElement.AddFlag(MarkupElementType.QtySplit, ref markupElementType);

            // The bidder-comment flag is added only when the license permits it, which matches
            // BidderCommentCanExecuteHandler.
            if (WinGAEBGlobals.Instance.GlobalCopyProtection.BidderCommentAllowed)
            {
                MarkupElement.AddFlag(EditableMarkupElementType.EmptyBidderComment, ref editableBaseMarkupElementType);
            }

            // Writing back both sets replaces the cached state in one step before the single
            // refresh call.
            _currentVisibilityCache.MarkupElementType = markupElementType;
            _currentVisibilityCache.EditableMarkupElementType = editableBaseMarkupElementType;
            UpdateVisibilitiesFromCache();
        }

        private void ShowAllPosDetailsCommandCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (_myDataHandler != null && _myDataHandler.IsFileOpen)
                {
                    if (EndCompilationBtn.IsChecked == true)
                    {
                        e.CanExecute = false;
                    }
                    else
                    {
                        e.CanExecute = true;
                    }
                }
                else
                {
                    e.CanExecute = false;
                }
            }
            catch
            {
                e.CanExecute = false;
            }
        }
        #endregion

        #region HideAllPosDetailsCommand
        /// <summary>
        /// Mirrors the show-all handler on local copies of the cached flags, removing the detail
        /// flags and restoring OutlineText.
        /// </summary>
        private void HideAllPosDetailsCommandHandler(object sender, RoutedEventArgs e)
        {
            MarkupElementType markupElementType = _currentVisibilityCache.MarkupElementType;
            EditableMarkupElementType editableBaseMarkupElementType = _currentVisibilityCache.EditableMarkupElementType;

            MarkupElement.RemoveFlag(MarkupElementType.PIs, ref markupElementType);
            // NP and RT are kept while BidderDataIndexBtn is checked. Because the test is `==
            // false`, a null IsChecked also keeps them.
            if (BidderDataIndexBtn.IsChecked == false)
            {
                MarkupElement.RemoveFlag(EditableMarkupElementType.NP, ref editableBaseMarkupElementType);
                MarkupElement.RemoveFlag(EditableMarkupElementType.RT, ref editableBaseMarkupElementType);
            }

            // Gruppe Ausschreibungstext ist immer sichtbar
            MarkupElement.AddFlag(MarkupElementType.OutlineText, ref markupElementType);

            MarkupElement.RemoveFlag(MarkupElementType.UPCompX, ref markupElementType);
            MarkupElement.RemoveFlag(MarkupElementType.ItemType, ref markupElementType);
            MarkupElement.RemoveFlag(MarkupElementType.CtlgNo, ref markupElementType);
            MarkupElement.RemoveFlag(MarkupElementType.CompleteText, ref markupElementType);
            MarkupElement.RemoveFlag(EditableMarkupElementType.EmptyDiscount, ref editableBaseMarkupElementType);

            // Mengenermittlung
            MarkupElement.RemoveFlag(MarkupElementType.VatControl, ref markupElementType);

            MarkupElement.RemoveFlag(MarkupElementType.QtySplit, ref markupElementType);

            // Without the bidder-comment license the EmptyBidderComment flag is left untouched,
            // whatever its current value.
            if (WinGAEBGlobals.Instance.GlobalCopyProtection.BidderCommentAllowed)
            {
                MarkupElement.RemoveFlag(EditableMarkupElementType.EmptyBidderComment, ref editableBaseMarkupElementType);
            }

            _currentVisibilityCache.MarkupElementType = markupElementType;
            _currentVisibilityCache.EditableMarkupElementType = editableBaseMarkupElementType;
            UpdateVisibilitiesFromCache();
        }

        /// <summary>
        /// Uses the same gate as the show-all command: an open file and EndCompilationBtn not
        /// checked.
        /// </summary>
        private void HideAllPosDetailsCommandCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (_myDataHandler != null && _myDataHandler.IsFileOpen)
                {
                    if (EndCompilationBtn.IsChecked == true)
                    {
                        e.CanExecute = false;
                    }
                    else
                    {
                        e.CanExecute = true;
                    }
                }
                else
                {
                    e.CanExecute = false;
                }
            }
            catch
            {
                e.CanExecute = false;
            }

        }
        #endregion

        #region RegisterCommand
        /// <summary>
        /// On OK, the dialog's key list replaces both the license manager's list and the license
        /// strings in settings. CTR addresses already stored for a key are carried over to the
        /// rebuilt entry. On cancel, any message from the dialog is passed to the manager's server
        /// lookup. In both cases the view is refreshed afterwards.
        /// </summary>
        public void RegisterCommandHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog receives the collection returned by
                // LicenseKey.CopyObservableCollection and the manager itself; the manager's list
                // is rebuilt only after OK.
                CopyProtectionWindow myCopyProtectionWindow = new CopyProtectionWindow
                {
                    Owner = this,
                    LicenseKeys = LicenseKey.CopyObservableCollection(_licenseManager.Licenses),
                    MyLicenseManager = _licenseManager
                };

                if (myCopyProtectionWindow.ShowDialog() == true)
                {
                    // If no row is selected, SelectedItem is null, ActiveLicenseKey becomes null,
                    // and the settings update further down is skipped.
                    _licenseManager.ActiveLicenseKey = (LicenseKey)myCopyProtectionWindow.LicenseKeysList.SelectedItem;

                    // Save current CTR
                    Dictionary<string, LicenseString> activeLicenceFlags = new Dictionary<string, LicenseString>();
                    // The existing license strings are snapshotted by key before the settings list
                    // is cleared two steps later; without the snapshot their CTR addresses would
                    // be lost. A duplicate key makes Dictionary.Add throw, and the outer catch
                    // logs the error.
                    foreach (LicenseString licenseString in WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.LicenseKeys)
                    {
                        activeLicenceFlags.Add(licenseString.LicenseKey, new LicenseString(licenseString));
                    }

                    // Both lists are emptied and then refilled from the dialog's keys, so keys
                    // removed in the dialog disappear from the manager and from settings.
                    WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.LicenseKeys
                                  .Clear();
                    _licenseManager.Licenses.Clear();
                    foreach (LicenseKey key in myCopyProtectionWindow.LicenseKeys)
                    {
                        _licenseManager.Licenses.Add(key);
                        // Keys flagged CommandLineKey are added to the manager but never written
                        // to settings.
                        if (key.CommandLineKey == false)
                        {
                            LicenseString licenseString = new LicenseString
                            {
                                LicenseKey = key.ToString()
                            };
                            if (activeLicenceFlags.ContainsKey(licenseString.LicenseKey))
                            {
                                // A stored CTR is carried into a new CTRAddress built from the old
                                // one; a key with no stored CTR keeps the CTR left unset by the
                                // LicenseString initializer.
                                if (activeLicenceFlags[licenseString.LicenseKey].CTR != null)
                                {
                                    licenseString.CTR =
                                        new CTRAddress(activeLicenceFlags[licenseString.LicenseKey].CTR);
                                }

                                // The `?.` yields null when no key is active, so the comparison
                                // fails and the application-wide CTR is left unchanged.
                                if (licenseString.LicenseKey == _licenseManager.ActiveLicenseKey?.Key &&
                                    activeLicenceFlags[licenseString.LicenseKey].CTR != null)
                                {
                                    WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.CTR = 
                                        new CTRAddress(activeLicenceFlags[licenseString.LicenseKey].CTR);
                                    // The parser globals receive the CTR just assigned to the
                                    // application settings, cast to CTRAddressData.
                                    ParserGlobals.Instance.WinGAEBApplicationSettings.CTR =
                                        (CTRAddressData)WinGAEBGlobals.Instance.SettingsManager
                                                      .WinGAEBApplicationSettings.CTR;
                                }
                            }

                            WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings
                                .AddLicenseString(licenseString);
                        }
                    }

                    // Viewer-only mode is cleared, the active key is stored and settings are saved
                    // only in this branch. With no active key, the rebuilt license list is not
                    // saved by this handler.
                    if (_licenseManager.ActiveLicenseKey != null)
                    {
                        WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.IsViewerOnly = false;
                        WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.ActiveLicenseKey =
                            new LicenseString();
                        WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.ActiveLicenseKey.LicenseKey =
                            _licenseManager.ActiveLicenseKey.Key;
                        WinGAEBGlobals.Instance.SettingsManager.SaveApplicationSettings();
                        WinGAEBGlobals.Instance.GlobalCopyProtection.CurrentKey =
                            (LicenseKey)_licenseManager.ActiveLicenseKey;
                        ActiveLicenseTB.Text = _licenseManager.ActiveLicenseKey.AGANIdentifier;
                    }

                    // Update license fields on Startview
#pragma warning disable WPF1011
                    StartPage_LicenseType.Text = WinGAEBGlobals.Instance.GlobalCopyProtection.CurrentKey.LicenseName;
                    // Both start-page fields read GlobalCopyProtection.CurrentKey, which changes
                    // only in the branch above. Without an active key they keep showing the
                    // previous key.
                    StartPage_LicenseOwner.Text = WinGAEBGlobals.Instance.GlobalCopyProtection.CurrentKey.AGANIdentifier;
#pragma warning restore WPF1011
                }
                else
                {
                    // Reached on cancel. If the dialog left a message, the manager looks for a
                    // license on the server using it, and shows any message it then holds.
                    if (myCopyProtectionWindow.MyMessage != null)
                    {
                        _licenseManager.LookForLicenseOnServer(myCopyProtectionWindow.MyMessage);

                        if (_licenseManager.HasMessage())
                        {
                            _licenseManager.ShowMessage(this, true);
                        }
                    }
                }

                // Runs on both OK and cancel. With no file open, the no-license start view is
                // chosen only when there is no active key string and the settings are viewer-only.
                // With a file open, focus returns to the list view.
                if (ParserGlobals.Instance.CurrentState == State.NoFileOpen)
                {
                    if (string.IsNullOrWhiteSpace(WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.ActiveLicenseKey?.LicenseKey) &&
                        WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.IsViewerOnly)
                    {
                        SetView(Views.StartViewNoLicense);
                    }
                    else
                    {
                        SetView(Views.StartView);
                    }
                }
                else
                {
                    LVView.FocusElement();
                }
            }
            catch (Exception exception)
            {
                // Failures are logged, not shown to the user.
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "WinGAEBMainWindow::RegisterCommandHandler", exception);
            }
        }

        /// <summary>
        /// Registration is always available so that a license can be entered in any state.
        /// </summary>
        private void RegisterCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion
        #region AboutCommand
        /// <summary>
        /// The version comes from the executing assembly, and the build date is formatted as a
        /// short date in the current culture. Focus returns to the list view after the modal window
        /// closes.
        /// </summary>
        private void AboutCommandHandler(object sender, RoutedEventArgs e)
        {
            About aboutWindow = new About
            {
                Owner = this,
                Version = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                BuildDate = WinGAEBGlobalsData.GetAssemblyBuildDate().ToShortDateString()
            };

            aboutWindow.ShowDialog();
            LVView.FocusElement();
        }
        #endregion
        #region SettingsCommand
        /// <summary>
        /// The dialog's result is ignored. The VAT update, the cache invalidation and the focus
        /// reset run however the dialog closed, so any settings it changed take effect in the list
        /// view.
        /// </summary>
        private void SettingsCommandHandler(object sender, RoutedEventArgs e)
        {
            WinGAEB.Settings.SettingsWindow settingsWindow = new WinGAEB.Settings.SettingsWindow
            {
                Owner = this,
                DataContext = WinGAEBGlobals.Instance.SettingsManager
            };
            settingsWindow.ShowDialog();

            UpdateVATs();

            LVView.InvalidateCache();

            LVView.FocusElement();
        }
        #endregion

        #region RecentDocument
        /// <summary>
        /// Assumes sender is a TextBlock whose DataContext is a RecentDocument. Either cast throws
        /// InvalidCastException otherwise, and this handler does not catch it.
        /// </summary>
        private void RecentDocumentHandler(object sender, RoutedEventArgs e)
        {
            TextBlock recentDocument = (TextBlock)sender;
            OpenFile(((RecentDocument)recentDocument.DataContext).DocumentPath, null, false);
        }
        #endregion

        /// <summary>
        /// Does nothing when no file is open.
        /// </summary>
        private void GotoPreviousContentBlockCommandHandler(object sender, RoutedEventArgs e)
        {
            if (_myDataHandler != null && _myDataHandler.IsFileOpen)
            {
                LVView.GotoPreviousSelectableBlock(false);
            }
        }
#region EditBillCommand

        /// <summary>
        /// First rejects any document that is not DA86. The `?.` with `!= true` also rejects a null
        /// MyGAEB, so the later code can dereference it.
        /// </summary>
        private void EditBillCommandHandler(object sender, RoutedEventArgs e)
        {
            if (_myDataHandler.MyGAEB?.IsDA86() != true)
            {
                string message = "Die Erfassung von Abrechnungsmengen ist nur auf der Basis einer GAEB XML Auftragsdatei (Dateiendung .x86) möglich.";
                message += "\r\n";
                message += "\r\nWenn Sie keine solche Datei erhalten haben, wenden Sie sich bitte an Ihren Auftraggeber.";
                message += "\r\n";
                message += "\r\nFalls Sie die entsprechende Angebotsaufforderung und Angebot (x83 + x84) vorliegen haben,";
                message += "\r\nkönnen Sie daraus mit der Funktion „Konvertieren / In Auftrag (x86) wandeln“ mit wingaeb eine x86 erzeugen.";
                MessageBox.Show(this, message, "Abrechnung nur mit x86 Auftrag möglich", MessageBoxButton.OK, MessageBoxImage.Stop);
                return;
            }

            // A document that already carries the X86 bill marker is refused, so a saved bill is
            // never opened again for bill editing.
            if (_myDataHandler?.CurrentMainFile != null)
            {
                if (_myDataHandler.MyGAEB != null)
                {
                    if (_myDataHandler.MyGAEB.ContainsX86BillMarker())
                    {
                        string message = "Dies ist ein wingaeb xml Abrechnungs-LV und kann nicht weiter bearbeitet werden.";
                        message += "\r\nZur Bearbeitung öffnen Sie bitte das ursprüngliche Auftrags-LV (X86),";
                        message += "\r\nggf. zusammen mit der dazugehörigen Aufmaßdatei (.x31)";
                        MessageBox.Show(this, message, "Bearbeiten nicht möglich", MessageBoxButton.OK, MessageBoxImage.Stop);
                        return;
                    }
                }
                
                // Set to true only in the branch where the new-period question is asked. It
                // suppresses the zero-quantities question at the end.
                bool invoiceDatesPlausible = false;

                // Three outcomes follow. Null ends without the invoice dialog. True opens the
                // invoice dialog directly with a null period answer. False asks about a new
                // billing period and opens the invoice dialog only on Yes, passing that Yes along.
                bool? errorOccured = OpenDA86FileForEditing(_myDataHandler.CurrentMainFile);

                MessageBoxResult? newPeriodResult = null;
                bool continueEditingQuestion = false;
                if (!errorOccured.HasValue)
                {
                    continueEditingQuestion = false;
                }
                else if (errorOccured.Value)
                {
                    continueEditingQuestion = true;
                }
                else
                {
                    invoiceDatesPlausible = true;
                    string message = "Möchten Sie auf Basis der erfassten Daten einen neuen Abrechnungszeitraum beginnen?";
                    newPeriodResult = MessageBox.Show(this, message, "Ladevorgang", MessageBoxButton.YesNo);
                    continueEditingQuestion = newPeriodResult == MessageBoxResult.Yes;
                }

                if(continueEditingQuestion)
                {
                    if (ShowInvoiceDialog(false, newPeriodResult) == true)
                    {
                        // A fresh LoadStatistics is used for this reload, separate from the
                        // _loadStatistics field used when saving.
                        LoadStatistics loadStatistics = new LoadStatistics();
                        // After the invoice dialog is confirmed, the data context is rebuilt from
                        // the same main file as an x31 load, and the UI is refreshed while
                        // keeping the files open.
                        _myDataHandler.UpdateDataContext(loadStatistics, _myDataHandler.CurrentMainFile, _myDataHandler.MyGAEB.MainFileType, InfoClass.FileLoadedType.x31, _myDataHandler.MyGAEB.GaebFormatType, null);
                        SetUIAfterOpen(true, null, false, true);
                    }
                }

                try
                {
                    // Asked only when the new-period question was not shown
                    // (OpenDA86FileForEditing returned null or true) and VatRateCenter exists. Yes
                    // zeroes the quantities; No keeps them as starting values for the billed
                    // amounts.
                    if (!invoiceDatesPlausible && _myDataHandler.DataContext?.VatRateCenter != null &&
                        MessageBox.Show(this, "Sollen die beauftragten Mengen zurückgesetzt werden? Wenn Sie auf <Nein> klicken, bleiben diese als Vorbelegung für die Abrechnungsmengen erhalten. Sie können die Mengen auch später jederzeit über <Mengen \"nullen\"> zurücksetzen", "Frage", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        _myDataHandler.DataContext.VatRateCenter.ZeroQuantities();
                    }
                }
                catch (Exception g)
                {
                    WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "MainWindow::ZeroBillCommandHandler", g);
                }
            }
        }

        /// <summary>
        /// Enabled only for a loaded document not already in editable DA86 mode; then the
        /// QtyCapture license flag decides. EditBill and ZeroBill are never enabled at the same
        /// time.
        /// </summary>
        private void EditBillCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_myDataHandler?.MyGAEB != null && !ParserGlobals.Instance.LoadingEditableDA86)
            {
                e.CanExecute = WinGAEBGlobals.Instance.GlobalCopyProtection.QtyCapture;
            }
            else
            {
                e.CanExecute = false;
            }
        }
#endregion
#region ZeroBillCommand
        /// <summary>
        /// Nothing happens without a VatRateCenter or without a Yes. After zeroing, the
        /// invoice-data dialog opens in EditInvoice mode on the current document, and its result is
        /// ignored.
        /// </summary>
        private void ZeroBillCommandHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_myDataHandler.DataContext?.VatRateCenter != null && 
                    MessageBox.Show(this, "Sollen alle Mengen und ggf. erfasste Messtexte jetzt gelöscht werden?", "Frage", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    _myDataHandler.DataContext.VatRateCenter.ZeroQuantities();

                    InvoiceData invoiceDataDialog = new InvoiceData
                    {
                        Owner = this,
                        Icon = Icon,
                        InvoiceDialogType = DialogTypeEnum.EditInvoice,
                        MyData = _myDataHandler.MyGAEB
                    };
                    invoiceDataDialog.ShowDialog();
                }
            }
            catch (Exception exception)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "MainWindow::ZeroBillCommandHandler", exception);
            }
        }

        /// <summary>
        /// Requires a DA86 document in editable DA86 mode, the opposite of the EditBill gate.
        /// </summary>
        private void ZeroBillCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_myDataHandler?.MyGAEB?.IsDA86() == true && 
                ParserGlobals.Instance.LoadingEditableDA86)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }
#endregion

#region LoadAllowanceCommand
        /// <summary>
        /// Reuses the additional-offer loader, so allowance loading behaves exactly as that
        /// command.
        /// </summary>
        private void LoadAllowanceCommandHandler(object sender, RoutedEventArgs e)
        {
            LoadAdditionalOfferCommandHandler(sender, e);
        }

        /// <summary>
        /// Uses the same gate as ZeroBill: a DA86 document in editable DA86 mode.
        /// </summary>
        private void LoadAllowanceCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_myDataHandler?.MyGAEB != null)
            {
                if (_myDataHandler.MyGAEB.IsDA86() == true && ParserGlobals.Instance.LoadingEditableDA86)
                {
                    e.CanExecute = true;
                    return;
                }
            }

            e.CanExecute = false;
        }
#endregion

#region SaveAllowanceCommand
        /// <summary>
        /// Reuses the general save handler.
        /// </summary>
        private void SaveAllowanceCommandHandler(object sender, RoutedEventArgs e)
        {
            SaveCommandHandler(sender, e);
        }

        /// <summary>
        /// Uses the same gate as LoadAllowance: a DA86 document in editable DA86 mode.
        /// </summary>
        private void SaveAllowanceCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_myDataHandler?.MyGAEB != null)
            {
                if (_myDataHandler.MyGAEB.IsDA86() == true && ParserGlobals.Instance.LoadingEditableDA86)
                {
                    e.CanExecute = true;
                    return;
                }
            }
            
            e.CanExecute = false;
        }
#endregion
#region SaveX86BillCommand
        /// <summary>
        /// savedFileName is set only after a successful save. It is checked after the main try
        /// block, so the offer to open the file runs only on success and has its own error
        /// handling.
        /// </summary>
        private void SaveX86BillCommandHandler(object sender, RoutedEventArgs e)
        {
            string savedFileName = null;
            try
            {
                System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog
                {
                    ValidateNames = false                    // very importand because otherwise it will not support long paths
                };

                // The using block disposes the Windows Forms dialog; both names refer to the same
                // instance.
                using (System.Windows.Forms.SaveFileDialog openFileDialog = saveFileDialog)
                {
                    // For a non-DA86 document no dialog is shown, but the title refresh and focus
                    // reset below still run.
                    if (_myDataHandler.MyGAEB?.IsDA86() == true)
                    {
                        // GAEB 90 documents are rejected before the dialog with a message.
                        if (_myDataHandler.MyGAEB.GaebFormatType == InfoClass.GAEBType.GAEB90)
                        {
                            string caption = "Abrechnung speichern";
                            string text = "Abrechnung für GAEB 90 Dateien ist nicht implementiert";
                            System.Windows.MessageBox.Show(this, text, caption);
                            return;
                        }

                        openFileDialog.Filter = "X86 GAEB XML Abrechnungs-LV (*.x86)|*.x86";
                        openFileDialog.InitialDirectory = _myDataHandler.CurrentMainFileInfo.DirectoryName;
                        // Strips the extension to get the base name and builds the suffix from "
                        // AR" plus the original extension. For "Projekt.x86" this gives "Projekt"
                        // and " AR.x86".
                        string fileNameBase = _myDataHandler.CurrentMainFileInfo.Name.Substring(0, _myDataHandler.CurrentMainFileInfo.Name.Length - _myDataHandler.CurrentMainFileInfo.Extension.Length);
                        string fileExtentionDA8X = " AR" + _myDataHandler.CurrentMainFileInfo.Extension;
                        string fileName;
                        // Maps the invoice type to a name segment. A type matching none of the six
                        // listed values leaves the segment empty.
                        if (_myDataHandler.MyGAEB.InvoiceHeader.InvoiceTypeSpecified)
                        {
                            string invoiceTypeFileNameSegment = "";
                            if (_myDataHandler.MyGAEB.InvoiceHeader.InvoiceType == tgInvoiceHeaderInvoiceType.deduction)
                            {
                                invoiceTypeFileNameSegment = "Abschlag";
                            }
                            else
                            {
                                if (_myDataHandler.MyGAEB.InvoiceHeader.InvoiceType == tgInvoiceHeaderInvoiceType.finalaccount)
                                {
                                    invoiceTypeFileNameSegment = "Schluss";
                                }
                                else
                                {
                                    if (_myDataHandler.MyGAEB.InvoiceHeader.InvoiceType == tgInvoiceHeaderInvoiceType.partfinalaccount)
                                    {
                                        invoiceTypeFileNameSegment = "Teilschluss";
                                    }
                                    else
                                    {
                                        if (_myDataHandler.MyGAEB.InvoiceHeader.InvoiceType == tgInvoiceHeaderInvoiceType.advancepayment)
                                        {
                                            invoiceTypeFileNameSegment = "Vorauszahlung";
                                        }
                                        else
                                        {
                                            if (_myDataHandler.MyGAEB.InvoiceHeader.InvoiceType == tgInvoiceHeaderInvoiceType.singleinvoice)
                                            {
                                                invoiceTypeFileNameSegment = "Einzelrechnung";
                                            }
                                            else if (_myDataHandler.MyGAEB.InvoiceHeader.InvoiceType == tgInvoiceHeaderInvoiceType.reviewedinvoice)
                                            {
                                                invoiceTypeFileNameSegment = "Prüfrechnung";
                                            }
                                        }
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(_myDataHandler.MyGAEB.InvoiceHeader.SequentialNo))
                            {
                                // A one-character sequential number gets a leading zero: "3"
                                // becomes "03". Longer numbers are kept as they are, and empty
                                // ones are excluded by the check above. Deduction with "3" yields
                                // "Projekt Abschlag 03 AR.x86".
                                string sequentialNoFileNameSegment = _myDataHandler.MyGAEB.InvoiceHeader.SequentialNo.Length < 2 ? 
                                    ("0" + _myDataHandler.MyGAEB.InvoiceHeader.SequentialNo).Substring(0, 2) :
                                        _myDataHandler.MyGAEB.InvoiceHeader.SequentialNo;
                                fileName = fileNameBase + " " + invoiceTypeFileNameSegment + " " + sequentialNoFileNameSegment + fileExtentionDA8X;
                            }
                            else
                            {
                                fileName = fileNameBase + " " + invoiceTypeFileNameSegment + fileExtentionDA8X;
                            }
                        }
                        else
                        {
                            // Without an invoice type, the deduction segment is used as the
                            // default, for example "Projekt Abschlag 12 AR.x86" for sequential
                            // number "12".
                            if (!string.IsNullOrEmpty(_myDataHandler.MyGAEB.InvoiceHeader.SequentialNo))
                            {
                                string sequentialNoFileNameSegment = _myDataHandler.MyGAEB.InvoiceHeader.SequentialNo.Length < 2 ? ("0" + _myDataHandler.MyGAEB.InvoiceHeader.SequentialNo).Substring(0, 2) : _myDataHandler.MyGAEB.InvoiceHeader.SequentialNo;
                                fileName = fileNameBase + " " + "Abschlag" + " " + sequentialNoFileNameSegment + fileExtentionDA8X;
                            }
                            else
                            {
                                fileName = fileNameBase + " " + "Abschlag" + fileExtentionDA8X;
                            }
                        }

                        openFileDialog.FileName = fileName;
                        // Only OK continues; cancelling leaves savedFileName null.
                        if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // Checks the GAEB 90 format again before saving.
                            if (_myDataHandler.MyGAEB.GaebFormatType == InfoClass.GAEBType.GAEB90)
                            {
                                System.Windows.MessageBox.Show(this, "Aufmaß für GAEB 90 Dateien ist nicht implementiert", "Aufmaß speichern");
                                return;
                            }

                            // Saves with the shared _loadStatistics. Only a true result marks the
                            // event handled and records the chosen path for the open prompt below.
                            if (_myDataHandler.SaveX86ToFile(openFileDialog.GetFileName_WindowsForms(),
                                                             _loadStatistics, false) == true)
                            {
                                e.Handled = true;
                                savedFileName = openFileDialog.GetFileName_WindowsForms();
                            }
                        }
                    }
                }

                // Runs whether the save happened, was cancelled or was skipped for a non-DA86
                // document.
                SetApplicationTitle();

                LVView.FocusElement();
            }
            catch (Exception exception)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "MainWindow::SaveX86BillCommandHandler",
                    exception);
            }

            // Offers to open the saved bill in another instance. The path is wrapped in quotes,
            // which matters because every generated name contains spaces from the " AR" suffix.
            if (!string.IsNullOrEmpty(savedFileName))
            {
                try
                {
                    string message = string.Format(CultureInfo.CurrentCulture,
                                                    "Soll das Abrechnungs-LV \"{0}\" geöffnet werden?", savedFileName);

                    if (MessageBox.Show(this, message, "Abrechnung speichern", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        StartAnotherInstance("\"" + savedFileName + "\"", false);
                    }
                }
                catch (Exception exception)
                {
                    WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "SaveX86BillCommandHandler", exception);
                }
            }
        }
#endregion
#endregion command handlers
    }
}
