/*
 * Opens, closes and saves GAEB documents for the main window, and reads link files.
 * OpenDA86FileForEditing checks the file, closes any open document through CloseCommandHandler and
 * loads it through _myDataHandler. It can then offer a matching X31 accounting file, and finishes
 * in SetUIAfterOpen, which reads the license, resets the visibility caches, rebuilds the list view
 * and binds the status labels. CloseCommandHandler and SaveCommandHandler pass their result
 * through RoutedEventArgs.Handled: true means the step went ahead, and false keeps the document
 * open. _loadStatistics, _saveBidCom, _markupSerializer and _currentVisibilityCache are shared
 * across these methods. ReadLinkFile adds GAEB ids to a global collection, and the bidder-name
 * helpers enforce a 40-character limit.
 */
namespace WinGAEB
{
    using BimBase;
    using PrintDll;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls.Ribbon;
    using System.Windows.Input;
    using FenveLin;
    using FenveLin.LoadStatistics;

    /// <summary>
    /// Interaction logic for WinGAEBMainWindow.xaml
    /// </summary>
    public partial class WinGAEBMainWindow : RibbonWindow, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Liest aus einem link bzw. ifc-link file alle vorhandenen Zuordnungen
        /// </summary>
        /// <param name="filePath">
        /// der Pfad zur Datei
        /// </param>
        public int ReadLinkFile(string filePath, string? gaebLinkTag, string? ifcLinkTag)
        {
#pragma warning disable S3358
            // A null or empty path skips all work. The method returns 0 on every path, so callers
            // learn of problems only through the message boxes shown here.
            if (!string.IsNullOrEmpty(filePath))
            {
                try
                {
                    // The existence check comes before any handler is built, so a missing file
                    // only produces an error box owned by this window.
                    if (!File.Exists(filePath))
                    {
                        _ = MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, "Die Datei {0} konnte nicht gefunden werden.", filePath), "Datei nicht gefunden", MessageBoxButton.OK, MessageBoxImage.Error);
                        return 0;
                    }

                    // Both tags may be null and are handed to the handler unchanged before it
                    // reads the file.
                    LinkFileHandler linkFileHandler = new()
                    {
                        LinkFileName = filePath,
                        GaebLinkTag = gaebLinkTag,
                        IfcLinkTag = ifcLinkTag
                    };
                    // The return value of the read is discarded. Success is judged only by whether
                    // errorMessage carries a non-empty Message.
                    _ = linkFileHandler.ReadLinkFile(out ErrorMessage? errorMessage);

                    // A null errorMessage, or one with an empty Message, counts as success and
                    // reading goes on.
                    if (!string.IsNullOrEmpty(errorMessage?.Message))
                    {
                        _ = MessageBox.Show(errorMessage.Message, errorMessage.Caption, MessageBoxButton.OK, MessageBoxImage.Error);
                        return 0;
                    }

                    // Only the GAEB ids, the keys of the link dictionary, are used. The lists of
                    // linked ids stored under each key are not read here.
                    Dictionary<string, List<string>>.KeyCollection keys = linkFileHandler.Links.GetAllGaebIds();

                    if (keys.Count > 0)
                    {
                        foreach (string key in keys)
                        {
                            // Ids are appended to the global collection, which is not cleared
                            // here, so ids from link files read earlier stay in it.
                            WinGAEBGlobals.Instance.BimLinksFromLinkFile.Add(key);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception raised while reading is shown in a message box and swallowed,
                    // and the method still returns 0.
                    _ = MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, "Ausnahmefehler beim Öffnen der Link Datei {0} Fehlerbeschreibung: {1}", filePath, ex.Message), "BIM Link Date Problem", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            return 0;
#pragma warning restore S3358
        }

        /// <summary>
        /// Does nothing unless both the data handler and the statistics exist. Enrichment runs
        /// before sorting, so the messages it adds are sorted with the rest.
        /// </summary>
        private void EnrichLoadStatisticsWithData(LoadStatistics? loadStatistics)
        {
            if (_myDataHandler != null && loadStatistics != null)
            {
                loadStatistics.EnrichLoadStatisticsWithData(_myDataHandler.MyGAEB, _myDataHandler);

                loadStatistics.SortMessages();
            }
        }

        /// <summary>
        /// Returns true when only the main file was loaded and false when an additional accounting
        /// or offer file was loaded with it. It returns null when nothing was loaded, and also when
        /// the additional file had fatal errors, even though the main file is then shown.
        /// </summary>
        private bool? OpenDA86FileForEditing(string filePath)
        {
            bool? returnCode = null;

            try
            {
                // For a missing file, the recent-document manager drops the entries it treats as
                // unknown and the recent list is redrawn before returning null.
                if (!File.Exists(filePath))
                {
                    _ = MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, "Die Datei '{0}' konnte nicht gefunden werden.", filePath), "Fehler beim Öffnen der Datei", MessageBoxButton.OK, MessageBoxImage.Error);
                    WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.RecentDocumentManager.DelUnknownsDocuments();
                    UpdateRecentDocumentList();
                    return returnCode;
                }

                // FileType reports failure through the out exception rather than throwing, so ex
                // is checked before the returned type string is trusted.
                string result = GAEB_XML_Handler.FileType(filePath, out Exception? ex);
                if (ex != null)
                {
                    WinGAEBGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "Opening file", ex);
                    _ = MessageBox.Show(this, GaebXmlData.StringHelper.Message(ex, 3), "Fehler beim Öffnen der Datei \"" + filePath + "\"", MessageBoxButton.OK, MessageBoxImage.Error);
                    return returnCode;
                }

                // Only the type strings "unknown" and "GAEB90" are rejected here. Any other type
                // string goes on to loading.
                if (result == "unknown")
                {
                    WinGAEBGlobals.Instance.FileLog.Log(FenveLin.Tools.LogLevel.Error, "Opening file", "unknown");
                    _ = MessageBox.Show(this, "Der Dateityp wird nicht unterstützt.", "Fehler beim Öffnen der Datei \"" + filePath + "\"", MessageBoxButton.OK, MessageBoxImage.Error);
                    return returnCode;
                }

                else if (result == "GAEB90")
                {
                    WinGAEBGlobals.Instance.FileLog.Log(FenveLin.Tools.LogLevel.Error, "Opening file", "Aufmaß für GAEB 90 Dateien ist nicht implementiert");
                    _ = MessageBox.Show(this, "Aufmaß für GAEB 90 Dateien ist nicht implementiert", "Fehler bei Öffnen der Datei zum Erfassen von Mengen", MessageBoxButton.OK, MessageBoxImage.Error);
                    return returnCode;
                }

                // An open document is closed first through the normal close path, so the user
                // still gets the chance to save unsaved edits. If the user cancels that save
                // prompt, or the save fails, the document stays open and nothing is loaded.
                if (_myDataHandler.IsFileOpen)
                {
                    // A new args object starts with Handled false. CloseCommandHandler sets it to
                    // true only when the document was really closed, which is what the check below
                    // relies on.
                    RoutedEventArgs routedEventArgsAlt = new(WinGAEBMainWindow.NullEvent);
                    this.CloseCommandHandler(null, routedEventArgsAlt);
                    if (!routedEventArgsAlt.Handled)
                        return returnCode;
                }

                // The load result replaces _loadStatistics. Later warnings and the statistics of
                // an additional file are added to this same object.
                this._loadStatistics = _myDataHandler.OpenDA86File(filePath);

                // Bidder comments are kept only if the license allows them and the document's
                // ShowBidcomm is true, and a null ShowBidcomm counts as false. Without a loaded
                // GAEB object the license value alone decides.
                this._saveBidCom = WinGAEBGlobals.Instance.GlobalCopyProtection.BidderCommentAllowed;
                if (this._saveBidCom && _myDataHandler.MyGAEB != null)
                {
                    this._saveBidCom = _myDataHandler.MyGAEB.ShowBidcomm ?? false;
                }

                // With fatal load errors only ShowFatalErrors runs. The UI is not rebuilt and the
                // result stays null.
                if (!this._loadStatistics.HasFatalErrors())
                {
                    // A mismatch between the exchange phase in the content and the file extension
                    // is only a warning, and the file is handled by its content type.
                    GAEB_XML_Handler.MatchReturn loadedFileAndExtensions = _myDataHandler.CurrentFileTypeMatchesExtension(filePath);

                    if (!loadedFileAndExtensions._match)
                    {
                        this._loadStatistics.AddWarning(string.Format(CultureInfo.CurrentCulture, "Datenaustauschphase laut Dateiinhalt <{0}> stimmt nicht mit der Dateiendung <{1}> überein. \r\tDatei wird als <{0}> behandelt.", loadedFileAndExtensions._type, loadedFileAndExtensions._extension));
                    }

                    // Additional files are offered only when a main file is loaded, no additional
                    // file is attached yet and MatchingDA31Exist reports a match for this path.
                    if (_myDataHandler.CurrentMainFile != null && _myDataHandler.CurrentAdditionalFile == null && GAEB_XML_Handler.MatchingDA31Exist(filePath) == true)
                    {
                        string titel = "Ladevorgang";
                        bool isMatchingX31Exist = GAEB_XML_Handler.MatchingDA31Exist(filePath);
                        string defaultFileNameForLoadAdditional = null;
                        if (isMatchingX31Exist)
                        {
                            string warningText = "Es wurden passende Abrechnungsdateien gefunden, möchten Sie eine dazuladen?";
                            if (_myDataHandler.MyGAEB != null)
                            {
                                // If the document already holds quantities, the prompt warns that
                                // they will be deleted and replaced by the quantities from the
                                // accounting file.
                                if (_myDataHandler.MyGAEB.ContainsQuantities())
                                    warningText += "\r\n\r\nHinweis: Vor dem Laden einer Aufmaßdatei werden alle Mengen gelöscht und durch die Mengen aus der Aufmaßdatei ersetzt.\r\n\r\nMöchten Sie die Datei trotzdem laden ?";
                            }

                            if (MessageBox.Show(this, warningText, titel, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                // The chosen name is read through OpenFileDialogLongPathExtension
                                // instead of the dialog's FileName property.
                                using (System.Windows.Forms.OpenFileDialog ofD = new()
                                {
                                    ValidateNames = false
                                })
                                {
                                    string mainFileNameOnly = Path.GetFileNameWithoutExtension(filePath);
                                    // Example: for a main file Bau.x86 the filter becomes
                                    // "Bau*.x31", so only X31 files whose names start with the
                                    // main file's name are listed, starting in the main file's
                                    // directory.
                                    ofD.Filter = "Passende Abrechnungsdateien (" + mainFileNameOnly + "*.x31)|" + mainFileNameOnly + "*.x31";
                                    ofD.FilterIndex = 1;
                                    ofD.InitialDirectory = _myDataHandler.CurrentMainFileInfo.DirectoryName;
                                    if (ofD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                    {
                                        defaultFileNameForLoadAdditional = OpenFileDialogLongPathExtension.GetFileName_WindowsForms(ofD);
                                    }
                                }
                            }
                        }

                        // The name stays null when the user answers No or cancels the dialog, and
                        // the else branch then treats the main file alone as loaded.
                        if (defaultFileNameForLoadAdditional != null)
                        {
                            LoadStatistics? addOfferLoadStatitics = null;
                            // ADH documents take the file as an additional offer. Other types
                            // first have all their quantities zeroed, with issues recorded in
                            // _loadStatistics, and then read the X31 quantities.
                            if (_myDataHandler.MyGAEB.GaebFormatType == FenveLin.InfoClass.GAEBType.ADH)
                            {
                                addOfferLoadStatitics = _myDataHandler.LoadAdditionalOffer(defaultFileNameForLoadAdditional, true);
                            }
                            else
                            {
                                _myDataHandler.MyGAEB?.ZeroQty(_loadStatistics);
                                addOfferLoadStatitics = _myDataHandler.OpenX31File(defaultFileNameForLoadAdditional);
                            }


                            // On fatal errors in the additional file, the main file stays loaded
                            // and the UI is set up, but its statistics are not merged, the
                            // navigate tab is not selected and the result stays null.
                            if (addOfferLoadStatitics.HasFatalErrors())
                            {
                                this.ShowFatalErrors(addOfferLoadStatitics);
                                this.SetUIAfterOpen(true, moreActualStats: null, showLoadStatisticsWindow: false, readLicense: true);
                            }
                            else
                            {
                                // The additional statistics are merged into the main ones before
                                // the UI is set up and the validation protocol is built. Setting
                                // the result to false marks the two-file load.
                                this._loadStatistics.AddRange(addOfferLoadStatitics);
                                this.SetUIAfterOpen(true, moreActualStats: null, showLoadStatisticsWindow: false, readLicense: true);
                                RibbonNavigate.IsSelected = true; // hier dahin, damit die Daten in der Darstellung eingelesen werden können
                                returnCode = false;
                                this.BuildAndShowValidationProtokoll(true);
                            }
                        }

                        else
                        {
                            // No additional file was chosen, so the main file alone is shown and
                            // the result is true.
                            SetUIAfterOpen(true, moreActualStats: null, showLoadStatisticsWindow: false, readLicense: true);
                            RibbonNavigate.IsSelected = true; // hier dahin, damit die Daten in der Darstellung eingelesen werden können
                            returnCode = true;
                        }
                    }
                    else
                    {
                        // No matching accounting file applies, so the main file alone is shown and
                        // the result is true.
                        SetUIAfterOpen(true, moreActualStats: null, showLoadStatisticsWindow: false, readLicense: true);
                        RibbonNavigate.IsSelected = true; // hier dahin, damit die Daten in der Darstellung eingelesen werden können
                        returnCode = true;
                    }
                }
                else
                {
                    ShowFatalErrors(_loadStatistics);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, with no message box. The result keeps whatever value
                // it had when the exception was thrown.
                WinGAEBGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "OpenFile", ex);
            }

            return returnCode;
        }

        public bool ReadLicenseFromVendorBlock(bool withUI, LoadStatistics? statsToAddErrors = null)
        {
            // With withUI false the license manager gets no owner window. License errors may be
            // added to statsToAddErrors when it is given.
            bool license = this._licenseManager.ReadLicenseFromVendorBlock(withUI ? this : null, _myDataHandler?.MyGAEB, statsToAddErrors);

            // A pending license message is shown with this window as owner even when withUI is
            // false.
            if (this._licenseManager.HasMessage())
            {
                this._licenseManager.ShowMessage(this, true);
            }

            return license;
        }

        /// <summary>
        /// The license is read first, and only after that is the external write flag derived from
        /// the GlobalCopyProtection values. The list view, the visibility caches, the button texts
        /// and the status bindings are then rebuilt for the newly loaded document.
        /// </summary>
        private void SetUIAfterOpen(bool bSetVisibilities, LoadStatistics? moreActualStats, bool showLoadStatisticsWindow, bool readLicense = true)
        {
            if (readLicense)
            {
                this.ReadLicenseFromVendorBlock(true);
            }

            // With the License argument, or a loaded DA8_01256 document, external writing needs
            // both Excel import/export and an editable DA86 load. In every other case it is
            // allowed.
            if (WinGAEBGlobals.Instance.AppArgs.HasFlag(ApplicationArguments.License) || (_myDataHandler.CurrentMainFile != null && (this._myDataHandler.MyGAEB?.IsDA8_01256_() ?? false)))
            {
                WinGAEBGlobals.Instance.GlobalCopyProtection.D84WriteAllowedExternal = WinGAEBGlobals.Instance.GlobalCopyProtection.ExcelImportExport && FenveLin.ParserGlobals.Instance.LoadingEditableDA86;
            }
            else
            {
                WinGAEBGlobals.Instance.GlobalCopyProtection.D84WriteAllowedExternal = true;
            }

            this.SetApplicationTitle();
            this.UpdateRecentDocumentList();

            // Progress is reset and every visibility cache goes back to its defaults before one of
            // them is chosen below.
            this._currentProgress = 0;
            foreach (SingleVisibilityCache cache in this._visibilityCaches.Values)
            {
                cache.ApplyDefaults();
            }

            // The filter toggles are unchecked and the main menu is closed so that nothing from
            // the previous document stays selected.
            this.OpenEntriesBtn.IsChecked = false;
            this.BidderDataIndexBtn.IsChecked = false;
            this.FilledEntriesBtn.IsChecked = false;
            this.MainMenu.IsDropDownOpen = false;

            if (showLoadStatisticsWindow)
            {
                ErrorWindow? errorWindow = null;
                // moreActualStats takes priority over _loadStatistics. A window is built only for
                // info or warnings, and the NoBALErrorWindow argument suppresses it.
                if (moreActualStats != null)
                {
                    if (!WinGAEBGlobals.Instance.AppArgs.HasFlag(ApplicationArguments.NoBALErrorWindow) && (moreActualStats.HasInfo() || moreActualStats.HasWarnings()))
                    {
                        // The file name shown falls back from Last_file_loaded to the additional
                        // file and then to the main file.
                        errorWindow = new ErrorWindow(moreActualStats, moreActualStats.Last_file_loaded ?? this._myDataHandler.CurrentAdditionalFile ?? this._myDataHandler.CurrentMainFile);
                    }
                }
                else if (this._loadStatistics != null && !WinGAEBGlobals.Instance.AppArgs.HasFlag(ApplicationArguments.NoBALErrorWindow))
                {
                    if (this._loadStatistics.HasInfo() || this._loadStatistics.HasWarnings())
                    {
                        errorWindow = new ErrorWindow(this._loadStatistics, this._myDataHandler.CurrentMainFile);
                    }
                }

                if (errorWindow != null)
                {
                    // The window is modal, owned by this window and topmost, so setup goes on only
                    // after the user closes it.
                    errorWindow.Owner = this;
                    errorWindow.Topmost = true;
                    _ = errorWindow.ShowDialog();
                }
            }

            this.SetView(Tools.Views.LVView);
            this.LVView.Focus();
            // A new serializer is built on the current DataContext. It becomes the ItemsSource
            // further down, after the item builder is configured.
            this._markupSerializer = new MarkupElementSerializer(this._myDataHandler.DataContext);
            _ = this._myDataHandler.DataContext.ExpandAll();
            // With bSetVisibilities false, the current cache type is simply applied again and no
            // buttons are changed.
            if (bSetVisibilities)
            {
                // Award documents use the bid up/down cache with the Bill flag removed.
                if (FenveLin.ParserGlobals.Instance.CurrentSubState == SubState.AwardDocument)
                {
                    this.ShowAllBtn.IsChecked = false;
                    this.PosListBtn.IsChecked = false;
                    this.EndCompilationBtn.IsChecked = false;
                    this.ShowBidUpDownBtn.IsChecked = true;
                    this.SetCurrentVisibilityCache(SingleVisibilityCache.CacheTypeEnum.BidUpDown, false);
                    // The flag is tested before subtracting because subtracting a bit that is not
                    // set would change the other bits of the flag value.
                    if ((this._currentVisibilityCache.EditableMarkupElementType & EditableMarkupElementType.Bill) == EditableMarkupElementType.Bill)
                    {
                        this._currentVisibilityCache.EditableMarkupElementType -= (int)EditableMarkupElementType.Bill;
                    }

                    // The toggle buttons are set again after the update, so they end up in this
                    // state whatever the update changed.
                    this.UpdateVisibilitiesFromCache();
                    this.ShowAllBtn.IsChecked = false;
                    this.PosListBtn.IsChecked = false;
                    this.EndCompilationBtn.IsChecked = false;
                    this.ShowBidUpDownBtn.IsChecked = true;
                }
                else
                {
                    this.ShowAllBtn.IsChecked = true;
                    this.PosListBtn.IsChecked = false;
                    this.EndCompilationBtn.IsChecked = false;
                    this.ShowBidUpDownBtn.IsChecked = false;
                    // Cache choice: an editable DA86 load uses AllElementsNoDetailsPlus, a
                    // document with an X86 bill marker uses AllElementsNoDetails, and everything
                    // else uses All without the Bill flag.
                    if (FenveLin.ParserGlobals.Instance.LoadingEditableDA86)
                    {
                        this.SetCurrentVisibilityCache(SingleVisibilityCache.CacheTypeEnum.AllElementsNoDetailsPlus, false);
                    }
                    else if (this._myDataHandler.MyGAEB != null && this._myDataHandler.MyGAEB.ContainsX86BillMarker())
                    {
                        this.SetCurrentVisibilityCache(SingleVisibilityCache.CacheTypeEnum.AllElementsNoDetails, false);
                    }
                    else
                    {
                        this.SetCurrentVisibilityCache(SingleVisibilityCache.CacheTypeEnum.All, false);
                        if ((this._currentVisibilityCache.EditableMarkupElementType & EditableMarkupElementType.Bill) == EditableMarkupElementType.Bill)
                        {
                            this._currentVisibilityCache.EditableMarkupElementType -= (int)EditableMarkupElementType.Bill;
                        }
                    }

                    this.UpdateVisibilitiesFromCache();
                    this.ShowAllBtn.IsChecked = true;
                    this.PosListBtn.IsChecked = false;
                    this.EndCompilationBtn.IsChecked = false;
                    this.ShowBidUpDownBtn.IsChecked = false;
                }
            }
            else
            {
                this.SetCurrentVisibilityCache(this._currentVisibilityCache.CacheType, false);
            }

            this.SetPositionDetailButtons();

            // The item builder is sized to the list view's maximum content width and current
            // height before the serializer becomes the ItemsSource.
            LVItemBuilderManager.SetCurrentItemBuilder("UIItemBuilder");
            var test = LVItemBuilderManager.GetItemBuilder("UIItemBuilder");
            if (test != null)
            {
                test.MaxWidth = this.LVView.MaxContentWidth;
                test.MaxHeight = this.LVView.ActualHeight;
            }

            this.LVView.ItemsSource = this._markupSerializer;

            // The first block is highlighted only when the data context has at least one child.
            if (this._myDataHandler.DataContext != null && this._myDataHandler.DataContext.Children.Count > 0)
            {
                this.LVView.HighlightFirstBlock();
            }

            // A loaded DA86 main file relabels the save, send and load buttons for accounting
            // (X31), and all other documents get the offer wording. An editable DA86 load also
            // changes the bidder comment tooltip to "Messtext".
            if (this._myDataHandler.CurrentMainFile != null && (this._myDataHandler.MyGAEB?.IsDA86() ?? false))
            {
                this.SaveOfferBtn.Header = "Abrechnung (X31) speichern";
                this.SaveOfferBtn.ToolTip = "Die erfassten Mengen als separate Datei (X31) speichern";
                this.SaveOfferRibbonBtn.Label = "Abrechnung (X31) speichern";
                this.SaveOfferRibbonBtn.ToolTip = "Die erfassten Mengen als separate Datei (X31) speichern";
                this.SaveOfferBtnAs.Header = "Abrechnung (X31) speichern unter";
                this.SaveOfferBtnAs.ToolTip = "Die erfassten Abrechnungsmengen unter anderem Namen speichern";
                this.LoadAdditionalOfferBtn.Header = "Abrechnungsmengen dazuladen";
                this.LoadAdditionalOfferBtn.ToolTip = "Abrechnungsmengen (X31 oder X86) zum geöffneten Auftrags-LV (X86) dazuladen";
                this.LoadAdditionalBtn.Label = "Abrechnung dazuladen";
                this.LoadAdditionalBtn.ToolTip = "Abrechnungsmengen (X31 oder X86) zum geöffneten Auftrags-LV (X86) dazuladen";
                this.ValidateQuoteBtn.Label = "Abrechnung prüfen";
                this.ValidateQuoteBtn.ToolTip = "Zeigt eine protokollarische Zusammenfassung der geladenen Abrechnung.";
                if (FenveLin.ParserGlobals.Instance.LoadingEditableDA86)
                {
                    this.BidderCommentBtn.ToolTip = "Messtext";
                    this.SendOfferBtn.Header = "Abrechnung (X31) per Email versenden";
                    this.SendOfferBtn.ToolTip = "Das erstellte Abrechnungs-LV (X86) als Anlage an eine E-Mail anhängen";
                }
                else
                {
                    this.BidderCommentBtn.ToolTip = "Bieterkommentar";
                    this.SendOfferBtn.Header = "Abrechnungs-LV (X86) per Email versenden";
                    this.SendOfferBtn.ToolTip = "Das erstellte Abrechnungs-LV (X86) als Anlage an eine E-Mail anhängen";
                }
            }
            else
            {
                this.SaveOfferBtn.Header = "Angebot speichern";
                this.SaveOfferBtn.ToolTip = "Das erstellte Angebot speichern";
                this.SaveOfferRibbonBtn.Label = "Angebot speichern";
                this.SaveOfferRibbonBtn.ToolTip = "Das erstellte Angebot speichern";
                this.SaveOfferBtnAs.Header = "Angebot speichern unter";
                this.SaveOfferBtnAs.ToolTip = "Das erstellte Angebot unter anderem Namen speichern";
                this.SendOfferBtn.Header = "Angebot per Email versenden";
                this.SendOfferBtn.ToolTip = "Das erstellte Angebot als Anlage an eine E-Mail anhängen";
                this.LoadAdditionalOfferBtn.Header = "Angebot dazuladen";
                this.LoadAdditionalOfferBtn.ToolTip = "Angebotsdaten (DA84 oder csv) zur geöffneten Angebotsaufforderung (DA83) dazuladen";
                this.LoadAdditionalBtn.Label = "Angebot dazuladen";
                this.LoadAdditionalBtn.ToolTip = "Angebotsdaten (DA84 oder csv) zur geöffneten Angebotsaufforderung (DA83) dazuladen";
                this.BidderCommentBtn.ToolTip = "Bieterkommentar";
                this.ValidateQuoteBtn.Label = "Angebot prüfen";
                this.ValidateQuoteBtn.ToolTip = "Zeigt eine protokollarische Zusammenfassung des geladenen Angebotes.";
            }

            // The four status labels are bound by property name to the DataContext. Setting Text
            // directly, as CloseCommandHandler does, replaces a one-way binding, so the bindings
            // are created anew on every open.
            System.Windows.Data.Binding positionLabelText = new("Positions")
            {
                Source = _myDataHandler.DataContext
            };
            _ = this.AllPositionsLabel.SetBinding(System.Windows.Controls.TextBlock.TextProperty, positionLabelText);

            System.Windows.Data.Binding openPositionsText = new("OpenFillableItems")
            {
                Source = _myDataHandler.DataContext
            };
            _ = this.OpenPositionsLabel.SetBinding(System.Windows.Controls.TextBlock.TextProperty, openPositionsText);

            System.Windows.Data.Binding sumPricesToHereText = new("UpToHereString")
            {
                Source = _myDataHandler.DataContext
            };
            _ = this.SumPricesToHereLabel.SetBinding(System.Windows.Controls.TextBlock.TextProperty, sumPricesToHereText);

            System.Windows.Data.Binding sumPricesText = new("SumPriceTreePriceNetAsString")
            {
                Source = _myDataHandler.DataContext
            };
            _ = this.SumPricesLabel.SetBinding(System.Windows.Controls.TextBlock.TextProperty, sumPricesText);

            // Leaves are collapsed last, after the ExpandAll call above, so only the inner tree
            // levels stay expanded.
            this._myDataHandler.DataContext.CollapseLeafs();
        }

        /// <summary>
        /// Called when DragEnter occurs.
        /// </summary>
        /// <param name="sender">The instance the method is called on</param>
        /// <param name="e">The drag event args.</param>
        public void MyDragEnter(object sender, DragEventArgs e)
        {
            // Check if the Dataformat of the data can be accepted
            // (we only accept file drops from Explorer, etc.)
            
            if (e != null)
            {
                // Only file drops get the copy cursor, and every other data format is refused.
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    e.Effects = DragDropEffects.Copy; // Yes -> use the copy cursor
                }
                else
                {
                    e.Effects = DragDropEffects.None; // No -> use the 'denied' cursor
                }
            }
        }

        /// <summary>
        /// Called when DragDrop occurs.
        /// </summary>
        /// <param name="sender">The instance the method is called on</param>
        /// <param name="e">Event arguments</param>
        public void MyDrop(object sender, DragEventArgs e)
        {
            // Check if the DataObject in the drag event args contains the
            // FileDrop format (it should, since we told Windows we
            // only accept this format, but you can never be too
            // careful when dealing with drag and drop).
            if (e is not null && e.Data is DataObject o && o.ContainsFileDropList())
            {
                // The FileDrop format contains an array of filenames of the files being dropped, so we simply iterate over that.
                foreach (string filePath in o.GetFileDropList())
                {
                    // Only the first dropped file is opened, and any other dropped files are
                    // ignored.
                    this.OpenFile(filePath, null, true);

                    // Break out of the foreach. We don't really need it any further.
                    break;
                }
            }
        }

        /// <summary>
        /// Asks whether to save only when a loaded document has edits and the additional file is
        /// not known to lack the MelreLin tag. Cancel keeps the document open, and so does a save
        /// that did not mark e as handled. e must be non-null when the user chooses Yes.
        /// </summary>
        private void CloseCommandHandler(object? sender, RoutedEventArgs? e)
        {
            bool close = true;
            // Without a loaded document or without edits, no question is asked and the close goes
            // ahead.
            if (_myDataHandler.MyGAEB != null && this._myDataHandler.DataContext.Edited)
            {
                // The tag flag is a nullable bool. Both null and true lead to the save prompt,
                // while false skips it and closes without saving the edits.
                if (this._myDataHandler.AdditionalFileContainsMelreLinTag != false)
                {
                    MessageBoxResult messageBoxResult = MessageBox.Show(this, "Soll das Dokument gespeichert werden?", "Frage", MessageBoxButton.YesNoCancel);
                    if (messageBoxResult != MessageBoxResult.Cancel)
                    {
                        if (messageBoxResult == MessageBoxResult.Yes)
                        {
                            // SaveCommandHandler sets Handled to true after a successful save and
                            // also when it refuses to save. If Handled is still false afterwards,
                            // the close is abandoned.
                            this.SaveCommandHandler(sender, e);
                            if (!e.Handled)
                            {
                                close = false;
                            }
                        }
                    }
                    else
                    {
                        close = false;
                    }
                }
            }

            if (close)
            {
                // Closing empties the list view and drops the serializer. The labels are then
                // overwritten with zero, which also removes their bindings.
                _myDataHandler.Close();
                this.LVView.ItemsSource = null;
                this._markupSerializer = null;

                this.SetApplicationTitle();
                // Example: under a German culture, "{0:C}" with 0 gives "0,00 €" and "{0:F2}" with
                // 0.0 gives "0,00".
                this.AllPositionsLabel.Text = string.Format(CultureInfo.CurrentCulture, "{0:C}", 0);
                this.OpenPositionsLabel.Text = string.Format(CultureInfo.CurrentCulture, "{0:C}", 0);
                this.SumPricesToHereLabel.Text = string.Format(CultureInfo.CurrentCulture, "{0:F2}", 0.0d);
                this.SumPricesLabel.Text = string.Format(CultureInfo.CurrentCulture, "{0:F2}", 0.0d);
                this._currentProgress = 0;

                // The no-license start view is used only when no license key is stored and the
                // application is in viewer-only mode.
                if (string.IsNullOrWhiteSpace(WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.ActiveLicenseKey?.LicenseKey) &&
                    WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.IsViewerOnly)
                {
                    this.SetView(Tools.Views.StartViewNoLicense);
                }
                else
                {
                    this.SetView(Tools.Views.StartView);
                }

                this._loadStatistics = null;
                this.SetCurrentVisibilityCache(SingleVisibilityCache.CacheTypeEnum.All, true);

                // Handled true tells the caller, such as OpenDA86FileForEditing, that the document
                // is really closed.
                if (e != null)
                    e.Handled = true;

                // The ribbon toolbar position is stored as 0 for on top and 1 otherwise. Settings
                // are written to disk only when the stored value changed.
                bool changed = false;

                if (this.ribbonBar.ShowQuickAccessToolBarOnTop)
                {
                    if (WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.RibbonToolbarPosition != 0)
                    {
                        changed = true;
                        WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.RibbonToolbarPosition = 0;
                    }
                }
                else if (WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.RibbonToolbarPosition != 1)
                {
                    changed = true;
                    WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.RibbonToolbarPosition = 1;
                }

                if (changed)
                {
                    WinGAEBGlobals.Instance.SettingsManager.SaveApplicationSettings();
                }

                // The validation window's click handler is removed before the fields holding it
                // are cleared, so the old document no longer receives clicks.
                if (this._validationWindowDocument != null && this._validationWindowDocumentClickEventHandler != null)
                {
                    ValidationWindowDocumentClick.RemoveEventHandler(this._validationWindowDocument, this._validationWindowDocumentClickEventHandler);
                }
                this._validationWindowDocument = null;
                this._validationWindowDocumentEvent = null;
                this._validationWindowDocumentClickEventHandler = null;
            }
            else
            {
                // Handled false tells the caller that the document stayed open.
                if (e != null)
                    e.Handled = false;
            }
        }
     
        /// <summary>
        /// Returns _saveBidCom unchanged unless it is true and the license allows bidder comments.
        /// In that case, if the document's ShowBidcomm is false, the user is asked, and No gives
        /// false. A null ShowBidcomm asks nothing.
        /// </summary>
        private bool BidComSaveCheck()
        {
            bool save = this._saveBidCom;

            if (save && WinGAEBGlobals.Instance.GlobalCopyProtection.BidderCommentAllowed)
            {
                bool? showBidCom = this._myDataHandler.MyGAEB?.ShowBidcomm;
                if (showBidCom == false)
                {
                    if (MessageBox.Show(this, "Für diese Leistungsverzeichnis ist kein Bieterkommentar erwünscht. Sollen die Bieterkommentare dennoch in die Angebotsdatei geschrieben werden?", "Frage", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        save = false;
                    }
                }
            }

            return save;
        }

        private bool BidderNameEmptyCheck()
        {
            bool isEmpty;
            // With both FixedAN and FixedAG set, the name never counts as empty. Otherwise a null
            // or empty ANName, or a missing GAEB object, counts as empty.
            if (WinGAEBGlobals.Instance.GlobalCopyProtection.FixedAN && WinGAEBGlobals.Instance.GlobalCopyProtection.FixedAG)
            {
                isEmpty = false;
            }
            else
            {
                isEmpty = string.IsNullOrEmpty(this._myDataHandler?.MyGAEB?.ANName);
            }

            return isEmpty;
        }

        private bool BidderNameLengthCheck()
        {
            // The limit is 40 characters: a 41-character name gives true, and a null or empty name
            // gives false.
            bool longerThanAllowed = false;

            if (!string.IsNullOrEmpty(this._myDataHandler?.MyGAEB?.ANName))
            {
                longerThanAllowed = this._myDataHandler.MyGAEB.ANName.Length > 40;
            }

            return longerThanAllowed;
        }

        private void BidderNameSplit()
        {
            if (!string.IsNullOrEmpty(this._myDataHandler?.MyGAEB?.ANName))
            {
                // The name is broken at 40 characters. Only the first two pieces are kept, in
                // ANName and Name2, so any further pieces are not stored, and a single piece
                // leaves the name unchanged.
                string[] longBidderName = GaebXmlData.StringHelper.BreakAt(this._myDataHandler.MyGAEB.ANName, 40);

                if (longBidderName.Length > 1)
                {
                    this._myDataHandler.MyGAEB.ANName = longBidderName[0];
                    this._myDataHandler.MyGAEB.Name2 = longBidderName[1];
                }
            }
        }

        /// <summary>
        /// Editing an additional file without the MelreLin tag needs the third-party right. Saving
        /// needs write permission or an editable DA86 load. On any refusal, e.Handled is set to
        /// true so a pending close goes ahead.
        /// </summary>
        private void SaveCommandHandler(object sender, RoutedEventArgs e)
        {
            // Only an explicit false for the tag flag, combined with a missing ThirdPartyDA84
            // right, blocks editing. A null flag passes this check.
            if (this._myDataHandler.AdditionalFileContainsMelreLinTag == false && !FenveLin.ParserGlobals.Instance.GlobalCopyProtection.ThirdPartyDA84)
            {
                string message = $"Zum Nachbearbeiten und Speichern von Angeboten, die nicht mit talvofenml erstellt wurden, benötigen Sie eine Bietertool Plus oder Pro Lizenz.\nFür weitere Informationen besuchen Sie unsere Website:";
                string orientationLink = @"https://vendor.example/produkt/bietertool/";
                string buyingLink = FenveLin.ParserGlobals.Instance.GlobalCopyProtection.IsPortalLicense
                    ? "https://vendor.example/produkt/bietertool/?ref=open_x84_portal"
                    : "https://vendor.example/produkt/bietertool/?ref=open_x84_without_plus";
                StaticShowNeedsLicenseWindow("Plus-Lizenz erforderlich", message, orientationLink, buyingLink);

                // Handled is set to true even though nothing was saved, so a close that called
                // this goes ahead.
                e.Handled = true;
                return;
            }

            // Saving needs D84WriteAllowed or an editable DA86 load. SaveCanExecuteHandler checks
            // D84WriteAllowedExternal instead.
            if (WinGAEBGlobals.Instance.GlobalCopyProtection.D84WriteAllowed || FenveLin.ParserGlobals.Instance.LoadingEditableDA86)
            {
                // When Save As is needed and auto-save after close is not prohibited, the
                // decision, including Handled, passes to SaveAsCommandHandler.
                if (this._myDataHandler.SaveAsNeeded == true && !WinGAEBGlobals.Instance.AppArgs.HasFlag(ApplicationArguments.AutoSaveAfterCloseProhibited))
                {
                    this.SaveAsCommandHandler(sender, e);
                }
                else
                {
                    if (!FenveLin.ParserGlobals.Instance.LoadingEditableDA86)
                    {
                        this.BidComSaveCheck();
                    }

                    // Handled becomes true only when Save returns true. A failed save leaves
                    // Handled as it came in, so a close in progress stays abandoned.
                    if (this._myDataHandler.Save(saveAsCompoundXml: this._myDataHandler.SaveDA84FileAsCompound, out string statusMessage))
                    {
                        e.Handled = true;
                    }

                    // The status message is shown whether the save succeeded or not.
                    if (statusMessage != null)
                    {
                        string titel = "Aufmaß speichern";
                        string message = statusMessage;
                        _ = MessageBox.Show(this, message, titel);
                    }
                }
                // The title is refreshed and focus goes back to the list view in both branches.
                this.SetApplicationTitle();
                this.LVView.FocusElement();
            }
            else
            {
                // Viewer mode refuses saving, and Handled is set to true so that a pending close
                // still goes ahead.
                StaticShowNeedsLicenseWindow("Lizenz erforderlich", "Im Viewer-Modus können Sie keine Angebote speichern.\nFür weitere Informationen besuchen Sie unsere Website:", "https://vendor.example/produkt/bietertool/", "https://vendor.example/produkt/bietertool/?ref=no_license");
                e.Handled = true;
            }
        }

        private void SaveCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Save is enabled only with an open file and either external write permission or an
            // editable DA86 load. Without an open file it is always disabled.
            if (_myDataHandler != null && this._myDataHandler.IsFileOpen)
            {
                e.CanExecute = WinGAEBGlobals.Instance.GlobalCopyProtection.D84WriteAllowedExternal || FenveLin.ParserGlobals.Instance.LoadingEditableDA86;
            }
            else
            {
                e.CanExecute = false;
            }
        }
    }
}
