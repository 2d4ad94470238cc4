/*
 * Supports the main window: it keeps the ribbon toggle buttons, the listing view and the four
 * content panels in step with the active visibility cache, and it handles keys, drag-over,
 * resizing, recent documents, clipboard copy, license reading and ribbon restyling. The shared
 * state is _currentVisibilityCache, one entry of _visibilityCaches. SetCurrentVisibilityCache
 * switches to an entry and pushes its flags to the data context. It then marks the serializer's
 * visible-items result dirty and calls SetPositionDetailButtons, which reads the flags back into
 * the toggles and picks the LVView or NoPositions panel. Files opened from a temp folder pass
 * through RemoveFromTemp, which can copy them into the personal data folder without overwriting a
 * different file there.
 */
namespace WinGAEB {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Controls.Ribbon;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Navigation;
    using System.Windows.Threading;
    using System.Windows.Xps;
    using System.Windows.Xps.Packaging;
    using System.IO;
    using System.IO.Packaging;
    using System.Text.RegularExpressions;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.Xml;
    
    using FenveLin;
    using FenveLin.Tools;
    using BimBase;
    using PrintDll;
    using WinGAEB.Tools;
    using WinGAEB.Settings;
    using WinGAEB.Controls;
    using WinGAEB.LVView;

    public partial class WinGAEBMainWindow : RibbonWindow, INotifyPropertyChanged {

        /// <summary>
        /// Toggles the visibility.
        /// </summary>
        /// <param name="elementType">Schaltet das entsprechende ElementType in EditableMarkupElementType ein oder aus.</param>
        public void TogglePositionDetailVisibility(EditableMarkupElementType elementType) {
       // Only the cache's editable flags change here; nothing is pushed to the data context or the
       // view, so a later SetCurrentVisibilityCache or UpdateVisibilitiesFromCache call is needed
       // to show the result.
       EditableMarkupElementType inverseEditableMarkupElementType = _currentVisibilityCache.EditableMarkupElementType;
            if ((inverseEditableMarkupElementType & elementType) != 0) {
                // The flag is known to be set on this branch, so subtracting it clears it for a
                // single-bit value; for example, with flags 2 and 4 set, toggling 2 leaves only 4.
                inverseEditableMarkupElementType -= elementType;
            }
            else {
                inverseEditableMarkupElementType |= elementType;
            }
            _currentVisibilityCache.EditableMarkupElementType = inverseEditableMarkupElementType;
        }

        /// <summary>
        /// Mirrors each flag of the current cache into its ribbon toggle, reading from three
        /// separate flag sets: markup, editable markup and data element flags.
        /// </summary>
        public void SetPositionDetailButtons() {
            if ((_currentVisibilityCache.MarkupElementType & MarkupElementType.CompleteText) != 0) {
                LongTextBtn.IsChecked = true;
            }
            else {
                LongTextBtn.IsChecked = false;
            }
            if ((_currentVisibilityCache.MarkupElementType & MarkupElementType.OutlineTextMulti) != 0) {
                ShortTextMultiBtn.IsChecked = true;
            }
            else {
                ShortTextMultiBtn.IsChecked = false;
            }

            if ((_currentVisibilityCache.MarkupElementType & MarkupElementType.UPCompX) != 0) {
                PricePartsBtn.IsChecked = true;
            }
            else {
                PricePartsBtn.IsChecked = false;
            }

            if ((_currentVisibilityCache.MarkupElementType & MarkupElementType.ItemType) != 0) {
                PosTypeBtn.IsChecked = true;
            }
            else {
                PosTypeBtn.IsChecked = false;
            }
            if ((_currentVisibilityCache.MarkupElementType & MarkupElementType.QtySplit) != 0) {
                SubSetBtn.IsChecked = true;
            }
            else {
                SubSetBtn.IsChecked = false;
            }
            if ((_currentVisibilityCache.MarkupElementType & MarkupElementType.CtlgNo) != 0) {
                TextCatNumberBtn.IsChecked = true;
            }
            else {
                TextCatNumberBtn.IsChecked = false;
            }
            if ((_currentVisibilityCache.EditableMarkupElementType & EditableMarkupElementType.EmptyBidderComment) != 0) {
                BidderCommentBtn.IsChecked = true;
            }
            else {
                BidderCommentBtn.IsChecked = false;
            }
            if ((_currentVisibilityCache.EditableMarkupElementType & EditableMarkupElementType.EmptyDiscount) != 0) {
                DiscountBtn.IsChecked = true;
            }
            else {
                DiscountBtn.IsChecked = false;
            }
            if ((_currentVisibilityCache.MarkupElementType & MarkupElementType.VatControl) != 0) {
                VatBtn.IsChecked = true;
            }
            else {
                VatBtn.IsChecked = false;
            }
            if ((_currentVisibilityCache.DataElementType & DataElementType.HeaderInfo) != 0) {
                KopfdatenBtn.IsChecked = true;
            }
            else {
                KopfdatenBtn.IsChecked = false;
            }
            if ((_currentVisibilityCache.DataElementType & DataElementType.Preface) != 0) {
                VortexteBtn.IsChecked = true;
            }
            else {
                VortexteBtn.IsChecked = false;
            }
            if ((_currentVisibilityCache.DataElementType & DataElementType.Trailer) != 0) {
                NachtexteBtn.IsChecked = true;
            }
            else {
                NachtexteBtn.IsChecked = false;
            }
            // HasVisibleItems is consulted after the toggles are set; callers that changed
            // visibility set HasVisibleItemsDirtyFlag first so this reflects the new filter, and
            // an empty result swaps the listing for the no-positions panel.
            if (!_markupSerializer.HasVisibleItems()) {
                SetView(Views.NoPositions);
            } else {
                SetView(Views.LVView);
            }
        }

   /// <summary>
   /// Rebuilds the recent-document gallery from the settings list each time; clearing the items
   /// first keeps repeated calls from adding duplicates.
   /// </summary>
   public void UpdateRecentDocumentList() {
            RibbonGallery recentDocumentsGallery = MainMenu.AuxiliaryPaneContent as RibbonGallery;
            if (recentDocumentsGallery == null) {
                // The first call attaches the gallery to the menu's auxiliary pane.
                recentDocumentsGallery = new RibbonGallery();
                MainMenu.AuxiliaryPaneContent = recentDocumentsGallery;
            }
            recentDocumentsGallery.Items.Clear();
            foreach (RecentDocument recentDoc in WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.RecentDocumentManager.RecentDocuments) {
                // Each entry is built in its own try block, so one entry that fails is logged and
                // skipped while the rest are still added.
                try {
                    TextBlock tb = new TextBlock();
                    // Long paths are shortened to at most 40 characters for display; the full path
                    // stays reachable through the entry stored as DataContext.
                    tb.Text = WinGAEBTools.GetShortPathString(recentDoc.DocumentPath, 40);
                    tb.Foreground = (Brush)new BrushConverter().ConvertFrom("#404040");
                    tb.Background = (Brush)Brushes.White;
                    // The same LastAccess value feeds both placeholders: the date as
                    // day.month.year and the time in the current culture's long time pattern.
                    tb.ToolTip = string.Format(CultureInfo.CurrentCulture, "Das Dokument wurde bisher {0} mal geöffnet. Letzter Zugriff: {1:dd.MM.yyyy} um {1:T}",
                                                               recentDoc.AccessCount, recentDoc.LastAccess);
                    // The clicked entry is carried on the TextBlock itself, so the MouseUp handler
                    // receives it through the sender.
                    tb.DataContext = recentDoc;
                    tb.MouseUp+=RecentDocumentHandler;
                    // Hover highlighting is done per item with these two handlers, switching
                    // between light gray and the white set above.
                    tb.MouseEnter += delegate(object sender, MouseEventArgs e) {
                        (sender as TextBlock).Background = Brushes.LightGray;
                    };
                    tb.MouseLeave += delegate(object sender, MouseEventArgs e) {
                        (sender as TextBlock).Background = Brushes.White;
                    };
                    recentDocumentsGallery.Items.Add(tb);
                } catch (Exception ex) {
                    WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "Error adding recent Document", ex);
                }
            
            }
        }

    /// <summary>
    /// Runs when printing finishes and restores the on-screen state: the UI item builder is made
    /// current again before the printer is closed and the visibilities are reapplied from the
    /// cache.
    /// </summary>
    private void PrintDone(object sender, EventArgs e) {
            // set back to WinGAEB-View-Item-Builder
            LVItemBuilderManager.SetCurrentItemBuilder("UIItemBuilder");
            _dllPrinter.LvPrinter.Close();
            
            UpdateVisibilitiesFromCache();
        }

        /// <summary>
        /// Each case shows exactly one of the four panels and hides the other three; a value not
        /// matched by any case leaves all visibilities as they were.
        /// </summary>
        public void SetView(Views view) {
            switch (view) {
                case Views.StartView:
                    LVView.Visibility = Visibility.Hidden;
                    NoPositionsToView.Visibility = Visibility.Hidden;
                    StartPage.Visibility = Visibility.Visible;
                    StartPageNoLicense.Visibility = Visibility.Hidden;
                    break;
                case Views.StartViewNoLicense:
                    LVView.Visibility = Visibility.Hidden;
                    NoPositionsToView.Visibility = Visibility.Hidden;
                    StartPage.Visibility = Visibility.Hidden;
                    StartPageNoLicense.Visibility = Visibility.Visible;
                    break;
                case Views.LVView:
                    LVView.Visibility = Visibility.Visible;
                    NoPositionsToView.Visibility = Visibility.Hidden;
                    StartPage.Visibility = Visibility.Hidden;
                    StartPageNoLicense.Visibility = Visibility.Hidden;
                    break;
                case Views.NoPositions:
                    LVView.Visibility = Visibility.Hidden;
                    NoPositionsToView.Visibility = Visibility.Visible;
                    StartPage.Visibility = Visibility.Hidden;
                    StartPageNoLicense.Visibility = Visibility.Hidden;
                    break;
            }
        }
        protected override void OnKeyUp(KeyEventArgs e) {
            base.OnKeyUp(e);
            // A null argument is ignored so the key checks below never dereference it.
            if (e == null) {
                // do nothing
            } else if (e.Key == Key.F6 && _markupSerializer?.Count > 0) {
                // F6 scrolls the tree to the parent of the item ten positions from the end of the
                // serializer, or of its first item when it holds fewer.
                LeftTree.ScrollIntoView(_markupSerializer[Math.Max(0, _markupSerializer.Count-10)].ValidDataParent);
				
            } else if (e.Key == Key.F3) {
                // F3 is forwarded to the find window only while it is open and visible; otherwise
                // the key does nothing here.
                if (_FindWindow != null && _FindWindow.IsVisible) {
                    _FindWindow.HandleKey(null, e);
                }
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e) {
            base.OnPreviewKeyDown(e);
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
          try
           {
            // The URI is passed to the shell, which opens it with the system's default handler;
            // the event is marked handled only when starting the process succeeds, and failures
            // are logged.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
          }
          catch (Exception ex) {
            WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "Hyperlink_RequestNavigate", ex);
          }
        }

        /// <summary>
        /// The default high and reduced VAT rates are overwritten only when the settings mark them
        /// as specified; otherwise VatRateCenter keeps whatever rates it already holds.
        /// </summary>
        private void UpdateVATs() {
            if (WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.VATSpecified) {
                VatRateCenter.HighDefaultVatRate = WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.VAT;
            }
            if (WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.ReducedVATSpecified) {
                VatRateCenter.LowDefaultVatRate = WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.ReducedVAT;
            }
        }

        public void OnResized() {
            // SystemIdle priority defers the work until the dispatcher is idle, so MaxContentWidth
            // is read after layout has settled; each resize queues its own call.
            this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(() => {
                // The UI builder's width limit follows the view's content width, and the cache is
                // invalidated so items are rebuilt at that width.
                LVItemBuilderManager.GetItemBuilder("UIItemBuilder").MaxWidth = LVView.MaxContentWidth;
                LVView.InvalidateCache();
            }));
        }
        public int PositionLoadCount {
            get {
                return _currentProgress;
            }
            set {
                // PropertyChanged is raised only when the count really changes, so equal
                // assignments cause no binding updates.
                if (_currentProgress != value) {
                    _currentProgress = value;
                    NotifyPropertyChanged("PositionLoadCount");
                }

            }
        }

        public void UpdateVisibilitiesFromCache() {
            // Reapplying the current cache type with bOnlyApplyCache false pushes the flags to the
            // data context again and refreshes buttons and view.
            SetCurrentVisibilityCache(_currentVisibilityCache.CacheType, false);
            SetPositionDetailButtons();

            LVView.InvalidateCache();
            LVView.FocusElement();
        }


        /// <summary>
        /// Setzt Filter in den Data-, Markup- und lokalen Visibilities für aktuelle Positionen
        /// </summary>
        /// <param name="cacheType"></param>
        /// <param name="bOnlyApplyCache">true, wird bei SetVisibilityCache benötigt</param>
        public void SetCurrentVisibilityCache(SingleVisibilityCache.CacheTypeEnum cacheType, bool bOnlyApplyCache) {
            // ContainsEditable resetten
            if (_currentVisibilityCache.CacheType != cacheType) {
                // This runs before the switch below, so the reset is applied to the cache being
                // left, restoring its initial ContainsEditable flags when the cache type changes.
                _currentVisibilityCache.ContainsEditableMarkupElementType = _currentVisibilityCache.InitialContainsEditableMarkupElementType;
            }

            // Grouping turns virtualization off on the listing view; every other cache type turns
            // it on.
            if (cacheType == SingleVisibilityCache.CacheTypeEnum.Grouping)
                VirtualizingPanel.SetIsVirtualizing(LVView, false);
            else {
                VirtualizingPanel.SetIsVirtualizing(LVView, true);
            }
            // Wechsel auf andere Anzeige
            _currentVisibilityCache = _visibilityCaches[cacheType];
            // These filter buttons are read from the cache that is active after the switch.
            OpenEntriesBtn.IsChecked = _currentVisibilityCache.IsFilterActive(SingleVisibilityCache.Filter.OpenEntries);
            BidderDataIndexBtn.IsChecked = _currentVisibilityCache.IsFilterActive(SingleVisibilityCache.Filter.BidderDataIndex);
            FilledEntriesBtn.IsChecked = _currentVisibilityCache.IsFilterActive(SingleVisibilityCache.Filter.FilledEntries);

            // In grouping mode the discount field is hidden unless the parser state is NACHTRAG,
            // and the change is written into the cache so it persists there.
            if (cacheType == SingleVisibilityCache.CacheTypeEnum.Grouping) {
                // Damit die Kopfpositionen nicht aus Versehen geändert werden.
                if (ParserGlobals.Instance.CurrentState != State.NACHTRAG) { 
                    if ((_currentVisibilityCache.EditableMarkupElementType & EditableMarkupElementType.EmptyDiscount) != 0) {
                        _currentVisibilityCache.EditableMarkupElementType &= ~EditableMarkupElementType.EmptyDiscount;
                    }
                }
            }

            // Koppelt jede _currentCache von DLL mit  FenveLin über DataContext
            SetPositionDetailVisibility();
            // With bOnlyApplyCache true only the local switch, the filter buttons and the detail
            // visibility are applied; the data context, the dirty flag, the buttons and the view
            // are left untouched.
            if (!bOnlyApplyCache) {
                _myDataHandler.DataContext.SetVisibility(_currentVisibilityCache.DataElementType,
                                                         _currentVisibilityCache.MarkupElementType,
                                                         _currentVisibilityCache.EditableMarkupElementType,
                                                         _currentVisibilityCache.ContainsEditableMarkupElementType);

                // Cache fof positions must be invalidated
                _markupSerializer.HasVisibleItemsDirtyFlag = true;

                // This runs after the dirty flag is set, so HasVisibleItems inside it recomputes
                // for the new filter before the view is chosen.
                SetPositionDetailButtons();
                LVView.InvalidateCache();
                LVView.FocusElement();
            }
        }

        private void NotifyPropertyChanged(String info) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }


        /// <summary>
        /// verhindert, dass per Copy&Paste eine Datei durch Überschreiben der Datei im Temporären Ordner, in der AusfOrdnerProgrammData oder einer gleich oder ähnlich
        /// benannten Datei in gleicher Ordnerhierarchie die aktuell zu öffnende Datei im temporären Ordner überschrieben wird. Dadurch kann eine Datei verloren werden.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string RemoveFromTemp(string fileName) {
            // The requested name is returned unchanged unless the file lies in a temp folder and
            // the user agrees to a copy or substitute; any copy failure also falls back to it.
            string fileNameReturn = fileName;
            // Fileinfos zu der ausgewählten Datei
            string workingDirectory = WinGAEBGlobals.Instance.WingaebPersonalDataPath;

            // Fileinfos zu der Datei im Arbeitsverzeichnis
            FileInfo file2Info = new FileInfo(fileName);
            // The bare file name is appended straight to the data path, so the candidate lies
            // inside that folder only when the path ends with a separator.
            string file2Name = workingDirectory + file2Info.Name;

            // Three cases follow when the file is in a temp folder: no file of that name in the
            // working folder, an identical one, or a different one.
            if (IsInTemp(fileName)) {
                // File nicht vorhanden
                if (!File.Exists(file2Name)) {
                    // No same-named file exists, so after confirmation the file is copied under
                    // its own name, creating the folder when needed.
                    string caption = "Ladevorgang";
                    string messageBoxText = string.Format(CultureInfo.CurrentCulture, "Die zu öffnende Datei liegt in einem temporären Verzeichnis.\r\nMöchten Sie die Datei \"{0}\" in Ihr Arbeitsverzeichnis \"{1}\" kopieren und dort öffnen?", fileName, workingDirectory);
                    if (MessageBox.Show(this, messageBoxText,
                        caption,
                        MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
                        try {
                            if (!Directory.Exists(workingDirectory)) {
                                Directory.CreateDirectory(workingDirectory);
                            }
                            fileNameReturn = file2Name;
                            // Overwrite is false, so a file appearing at the target in the
                            // meantime makes the copy throw, and the catch below returns the
                            // original name.
                            File.Copy(fileName, fileNameReturn, false);
                        } catch (Exception ex) {
                            WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "MainWindow::RemoveFromTemp", ex);
                            fileNameReturn = fileName;
                        }
                    }
                }

                    // Prüfen, ob es sich um eine identische Datei handelt
                else {
                    // Unterscheidung nach Dateigröße
                    bool sameFileExists = false;
                    // A read failure during comparison counts as different files, which leads to
                    // the renamed-copy branch.
                    try {
                        sameFileExists = FileCompare(file2Name, fileName);
                    } catch (Exception ex) {
                        WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "MainWindow::RemoveFromTemp", ex);
                        sameFileExists = false;
                    }

                    // For an identical file nothing is copied; on confirmation the existing
                    // working-folder file is opened instead.
                    if (sameFileExists) {
                        string caption = "Ladevorgang";

                        string messageBoxText = string.Format(CultureInfo.CurrentCulture, "Die zu öffnende Datei liegt in einem temporären Verzeichnis.\r\nMöchten ersatzweise die identische Datei \"{0}\" öffnen?", file2Name);
                        if (MessageBox.Show(this, messageBoxText,
                            caption,
                            MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
                            try {
                                fileNameReturn = file2Name;
                            } catch (Exception ex) {
                                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "MainWindow::RemoveFromTemp", ex);
                                fileNameReturn = fileName;
                            }
                        }
                    }
                        // Unterschiedliche Dateien
                    else {
                        string caption = "Ladevorgang";
                        string messageBoxText = string.Format(CultureInfo.CurrentCulture, "Die zu öffnende Datei liegt in einem temporären Verzeichnis.\r\nIn Ihrem Arbeitsverzeichnis liegt eine andere Datei mit dem gleichen Namen.\r\nMöchten Sie die Datei \"{0}\" mit einer Namensergänzung \r\nin Ihr Arbeitsverzeichnis \"{1}\" kopieren?"
                         , fileName, workingDirectory);

                        // A different file holds the name, so on confirmation the copy gets a
                        // numeric suffix that is not yet taken.
                        if (MessageBox.Show(this, messageBoxText,
                            caption,
                            MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
                            try {
                                // The suffix is raised until no file has that name; for example,
                                // Plan.X83 becomes Plan_01.X83, then Plan_02.X83.
                                while (File.Exists(file2Name)) {
                                    file2Name = ExpandAppendix(file2Name);
                                }
                                fileNameReturn = file2Name;

                                File.Copy(fileName, fileNameReturn, false);
                            } catch (Exception ex) {
                                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "MainWindow::RemoveFromTemp", ex);
                                fileNameReturn = fileName;
                            }
                        }

                    }
                }
            }
            return fileNameReturn;
        }

        /// <summary>
        /// True only for an existing file whose path starts with the temp or internet temp path,
        /// compared case-insensitively; a missing file always yields false.
        /// </summary>
        private static bool IsInTemp(string fileName) {
            bool returnValue = false;

            if (!File.Exists(fileName)) {
                // do nothing
                } else if( fileName.ToUpperInvariant(). 
                   StartsWith(WinGAEBGlobals.Instance.TempPath, 
                   StringComparison.InvariantCultureIgnoreCase) || fileName.ToUpperInvariant().
                   StartsWith(WinGAEBGlobals.Instance.InternetTempPath, 
                   StringComparison.InvariantCultureIgnoreCase)) {
                    returnValue = true;
                }
            return returnValue;
        }

        /// <summary>
        /// Identical name strings count as equal without opening either file; otherwise both files
        /// are opened read-only and compared byte by byte.
        /// </summary>
        private static bool FileCompare(string file1, string file2) {
            // if file names are identical
            if (file1 == file2) {
                return true;
            }
            int file1byte, file2byte;
            using (FileStream fs1 = new FileStream(file1, FileMode.Open, FileAccess.Read)) {
                using (FileStream fs2 = new FileStream(file2, FileMode.Open, FileAccess.Read)) {
                    // Unequal lengths end the comparison at once; with equal lengths both streams
                    // reach end of file together.
                    if (fs1.Length != fs2.Length) {
                        return false;
                    }
                    // Reading stops at the first differing byte or when both streams return -1 at
                    // the end.
                    do {
                        // Streams solange lesen bis EOF
                        file1byte = fs1.ReadByte();
                        file2byte = fs2.ReadByte();
                    } while ((file1byte == file2byte) && (file1byte != -1));
                }
            }

			// The last bytes read are equal only if the loop ran to the end, so the files match; a
			// mismatch leaves two different values.
			return ((file1byte - file2byte) == 0);
        }

        /// <summary>
        /// Treats the last four characters as the extension, such as .X83, and adds or raises a
        /// two-digit counter before it; LV.X83 becomes LV_01.X83, and LV_01.X83 becomes LV_02.X83.
        /// </summary>
        private static string ExpandAppendix(string oldNameWithExtension) {
            // split args
            string newNameWithoutExtension = oldNameWithExtension.Substring(0, oldNameWithExtension.Length - 4);
            string extension = oldNameWithExtension.Substring(oldNameWithExtension.Length - 4, 4);
            string returnName = null;

            if (HasAppendix(newNameWithoutExtension)) {
                returnName = IncreaseAppendix(newNameWithoutExtension);
            } else {
                returnName = newNameWithoutExtension + "_01";
            }
            return returnName + extension;

        }

        /// <summary>
        /// True when the name ends with an underscore followed by two characters that parse as an
        /// integer, for example Plan_07; names of three or fewer characters never match.
        /// </summary>
        private static bool HasAppendix(string fileName) {
            bool returnValue = false;
            int counter;
            if (fileName.Length > 3) {
                if ((fileName.LastIndexOf('_') == fileName.Length - 3) && Int32.TryParse(fileName.Substring(fileName.Length - 2, 2), out counter)) {
                    returnValue = true;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Raises the two-digit counter at the end of the name, so Plan_07 becomes Plan_08; when
        /// the last two characters are not a number, the last three are replaced with _01.
        /// </summary>
        private static string IncreaseAppendix(string fileName) {
            int counter = 0;
            string returnValue = fileName;

            if (fileName.Length > 2) {
                // D2 pads to at least two digits, so a counter of 99 becomes 100 and the name
                // grows by one character; HasAppendix then no longer matches it, and the next
                // expansion adds _01.
                if (Int32.TryParse(fileName.Substring(fileName.Length - 2, 2), out counter)) {
                    // vorhandener Zähler
                    returnValue = fileName.Substring(0, fileName.Length - 2) + String.Format(CultureInfo.InvariantCulture, "{0:D2}", counter + 1);
                } else {
                    // Zahl anhängen
                    returnValue = fileName.Substring(0, fileName.Length - 3) + String.Format(CultureInfo.InvariantCulture, "_{0:D2}", counter + 1);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Copies the long text of the highlighted position's parent to the clipboard after turning
        /// GAEB markup into plain text.
        /// </summary>
        private void CopyLongText(object sender, RoutedEventArgs e) {
            try {
                // GAEB-Sonderbefehle formatieren
                string copyText = _myDataHandler.DataContext.CurrentlyHighlighted.DataParent.LongTextString;
                if (copyText != null) {
                    // For example, A<br>B<bc lbl=3>x</bc> becomes A, a line break, then B x with
                    // spaces where the tags stood.
                    copyText = copyText.Replace("<br>", "\r\n");
                    // Matches an opening bc tag whose lbl attribute is a number; the tag is
                    // replaced with a single space.
                    string pattern = "(\\<bc\\slbl\\=\\d+\\>)";
                    copyText = System.Text.RegularExpressions.Regex.Replace(copyText, pattern, " ");
                    copyText = copyText.Replace("</bc>", " ");
                    Clipboard.SetText(copyText);
                }
                // The event is marked handled even when there is no long text to copy; a missing
                // highlighted item or a clipboard failure throws and is logged instead.
                e.Handled = true;
            }
            catch (Exception ex) {
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "CopyLongText", ex);
            }
        }

        public void OnDragOver(object sender, DragEventArgs e) {
            bool doNothing = false;
            if (e == null) {
                // do nothing
            } else {
                // Only file drops are considered; any other data, or no matching file, gets
                // DragDropEffects.None.
                if (e.Data is DataObject && ((DataObject)(e.Data)).ContainsFileDropList()) {
                    foreach (string item in ((DataObject)(e.Data)).GetFileDropList()) {
                        // Any character, then D or X, then 8, then a digit is rewritten to .X83
                        // before the end is checked, so names like PLAN.D86 or PLAN.X84 are
                        // accepted, and the first match allows copying.
                        if (Regex.Replace(item.ToUpperInvariant(), @"(.)([DX])(8)(\d)", ".X83").EndsWith(".X83")) {
                            e.Effects = DragDropEffects.Copy;
                            doNothing = true;
                            break;
                        }
                    }
                }
                if (!doNothing) {
                    e.Effects = DragDropEffects.None;
                }
                e.Handled = true;
            }
        }

        private static void ValidationCallBack(object sender, System.Xml.Schema.ValidationEventArgs e) {
        }

        /// <summary>
        /// Returns null when the file is missing, unreadable, not well-formed or has no matching
        /// element near its start.
        /// </summary>
        public static string ReadLicenseFromFile(string fileName) {
            string licenseKey = null;
            try {
                if (File.Exists(fileName)) {
                    using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read)) {
                        // DTD processing is prohibited, so a document with a DTD throws and ends
                        // in the catch below, returning null.
                        XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit };
                        settings.ValidationEventHandler += ValidationCallBack;
                        using (XmlReader reader = XmlReader.Create(fs, settings)) {
                            int readCount = 0;
                            // Read runs before the counter check, so at most 20 nodes are
                            // examined; a LicenseKey element further down is not found.
                            while (reader.Read() && readCount++ < 20) {
                                // The name is compared with its prefix as written, so the element
                                // must use the wingaeb prefix to be recognised.
                                if (reader.IsStartElement() && reader.Name == "wingaeb:LicenseKey") {
                                    licenseKey = reader.ReadString();
                                    break;
                                }
                            }
                        }
                    }
                }
            } catch (Exception) {
                // Lizenzdatei nicht lesbar
            }
            return licenseKey;
        }

        private void TreeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
          // Double clicks in the tree are swallowed and focus moves to the listing view.
          if (e.ClickCount > 1)
          {
            e.Handled = true;
            LVView.Focus();
          }
        }

        private void CheckForUpdateBtn_Click(object sender, RoutedEventArgs e) {
            // A non-empty result opens the update dialog with that information; null or empty
            // shows a message that the current version is in use.
            string webMetaInfo = UpdateAvailable();
            if (!string.IsNullOrEmpty(webMetaInfo)) {
                OpenUpdateDialog(webMetaInfo);
            }
            else {
                MessageBox.Show("Sie verwenden die aktuelle wingaeb Version.", "Update");
            }
        }

        /// <summary>
        /// Replaces the content of the RibbonApplicationMenu button.
        /// This is a workaround for a bug in Microsoft.Windows.Controls.Ribbon.dll, which
        /// uses SystemColors.ControlBrush for a gradient, resulting in the button being difficult
        /// to read when the application is running on "Windows 7 Standard style". When changing 
        /// the button content to a TextBlock, we revert to the default style. This method is 
        /// meant to be run after the constructor of the RibbonApplicationMenu.
        /// </summary>
        private void ReplaceRibbonApplicationMenuButtonContent(RibbonApplicationMenu menu) {
            // Walks the menu's applied template by fixed child positions: the toggle button at
            // index 0 and the popup at index 2 of the first grid, so it needs the template to be
            // applied and the casts fail if that layout differs.
            Grid parentGrid = (Grid)VisualTreeHelper.GetChild(menu, 0);
            RibbonToggleButton toggleButton = (RibbonToggleButton)parentGrid.Children[0];
            ReplaceRibbonToggleButtonContent(toggleButton, menu.Label);

            // Popup: These are accessed when the button is pressed down and hasn't yet been 
            // separated from the actual control so we need to temporarily store every part.
            Popup popup = (Popup)parentGrid.Children[2];
            // Declared as null first so the lambda can refer to itself and remove its own
            // subscription.
            EventHandler popupOpenedHandler = null;
            popupOpenedHandler = (a, d) => {
                // The popup's toggle button exists only once the popup has opened, so it is looked
                // up there by fixed positions.
                toggleButton = (RibbonToggleButton)((Canvas)((Grid)((Decorator)popup.Child).Child).Children[1]).Children[0];
                ReplaceRibbonToggleButtonContent(toggleButton, menu.Label);
                // Unsubscribing after the first opening means the replacement is done only once.
                popup.Opened -= popupOpenedHandler;
            };
            popup.Opened += popupOpenedHandler;
        }

        /// <summary>
        /// Expects the button's first visual child to be a grid holding a border at index 1 and a
        /// stack panel at index 2; the border is dimmed to half opacity and the panel's content is
        /// replaced with a single white text.
        /// </summary>
        private static void ReplaceRibbonToggleButtonContent(RibbonToggleButton toggleButton, string text) {
            // Grayscale the Border behind the images
            Grid button = (Grid)VisualTreeHelper.GetChild(toggleButton, 0);
            Border border = (Border)button.Children[1];
            border.Opacity = 0.5;

            UIElementCollection elements = ((StackPanel)button.Children[2]).Children;
            // All existing elements in the panel are removed before the text is added, so the menu
            // label is the only content left.
            elements.RemoveRange(0, elements.Count);
            TextBlock tb = new TextBlock(new Run(text));
            tb.Foreground = Brushes.White;
            elements.Add(tb);
        }

        /// <summary>
        /// Shuts down the mutex used around file opening when the window closes.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e) {
            _myFileOpenMutex.Shutdown();
        }

        /// <summary>
        /// Each panel size change schedules the deferred width update and cache invalidation.
        /// </summary>
        private void PanelSizeChanged(object sender, SizeChangedEventArgs e) {
            OnResized();
        }
    }
}
