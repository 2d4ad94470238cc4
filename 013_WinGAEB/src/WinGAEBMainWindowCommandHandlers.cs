/*
 * Holds the main window's routed-command handlers. Each CanExecute handler decides whether a
 * command is available from the data handler's open file, the kind of document loaded and which
 * view-mode toggle button is checked. Each Executed handler does the action: mailing the offer,
 * moving through positions, changing the tree pane, switching the view mode or flipping visibility
 * flags. The mode handlers check exactly one of the four mode buttons and call
 * SetCurrentVisibilityCache only when the cache type actually changes. The detail and filter
 * handlers change flag bits on _currentVisibilityCache first and then call
 * UpdateVisibilitiesFromCache, so the cache must be edited before that call. The navigation
 * handlers search _markupSerializer and pass the element they find to LVView.SelectItem.
 */
using GaebXmlData;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using FenveLin;
using FenveLin.Tools;
using System.Windows.Controls;
using WinGAEB.Tools;

namespace WinGAEB
{
    public partial class WinGAEBMainWindow
    {
        /// <summary>
        /// The result is false when there is no data handler or no open file. A DA86 document is
        /// sendable only if it carries the x86 bill marker or LoadingEditableDA86 is set. Any other
        /// open file, including one whose MyGAEB is null, needs the copy-protection write
        /// permission and must not have the HideWriteFunctions argument. Example: a DA86 with no
        /// marker that is not editable stays disabled even when D84WriteAllowed is true.
        /// </summary>
        private void SendOfferCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            if( _myDataHandler != null )
            {
                if( _myDataHandler.IsFileOpen )
                {
                    if( _myDataHandler.MyGAEB != null )
                    {
                        // The explicit == true comparison also fits a nullable return, where null
                        // would fall through to the general rule below.
                        if( _myDataHandler.MyGAEB.IsDA86() == true )
                        {
                            //only x86 files are editable and can be sent back
                            if( _myDataHandler.MyGAEB.ContainsX86BillMarker() == true
                                || ParserGlobals.Instance.LoadingEditableDA86 == true )
                            {
                                e.CanExecute = true;
                            }
                            else
                            {
                                e.CanExecute = false;
                            }

                            // Returning here keeps the DA86 decision separate from the
                            // copy-protection flag and the HideWriteFunctions argument checked
                            // below.
                            return;
                        }
                    }

                    // Both conditions must hold. With write permission granted but
                    // HideWriteFunctions passed on the command line, the command is still
                    // disabled.
                    e.CanExecute = WinGAEBGlobals.Instance.GlobalCopyProtection.D84WriteAllowed
                        && !WinGAEBGlobals.Instance.AppArgs.HasFlag( ApplicationArguments.HideWriteFunctions );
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
        /// <summary>
        /// Picks which file to attach along one of three paths. An editable DA86 is saved first and
        /// its additional file is mailed. A non-editable DA86 mails the main file without saving.
        /// Every other document is saved and its additional file is mailed, optionally addressed
        /// from the award's mail address. Every failure is caught and shown in one error box.
        /// </summary>
        private void SendOfferCommandHandler( object sender, RoutedEventArgs e )
        {
            // filename stays null until a mail popup has been opened. An exception raised earlier
            // therefore shows nothing between the quotes of the error caption, because
            // concatenating null yields an empty string.
            string filename = null;
            try
            {
                if( _myDataHandler != null )
                {
                    if( _myDataHandler.IsFileOpen )
                    {
                        //check whether the file is in DA86 format
                        if( _myDataHandler.MyGAEB != null )
                        {
                            if( _myDataHandler.MyGAEB.IsDA86() == true )
                            {
                                //if due to modifications the DA86 is still editable, then do not
                                //provide the user with the option to send the original file, as it
                                //does no longer match with the current offer state.
                                //Rather do a save first, and send the file thereafter.
                                if( ParserGlobals.Instance.LoadingEditableDA86 == true )
                                {
                                    // The same event args are passed on, and e.Handled after this
                                    // call decides whether the mail is prepared. If it is not set,
                                    // no mail is opened, but focus still moves to the list below.
                                    SaveCommandHandler( sender, e );

                                    if( e.Handled == true )
                                    {
                                        // The additional file is attached, and its file name is
                                        // passed as the first argument of SendMailPopup with an
                                        // empty second argument. No recipient is added on this
                                        // path.
                                        MAPIWrapper mapi = new MAPIWrapper();
                                        mapi.AddAttachment( _myDataHandler.CurrentAdditionalFile );
                                        mapi.SendMailPopup( _myDataHandler.CurrentAdditionalFileInfo.Name, String.Empty );
                                        filename = _myDataHandler.CurrentAdditionalFileInfo.Name;
                                    }
                                }
                                else
                                {
                                    //send the original veröffentlichungsdatei, as the modified is DX83 and not DA86
                                    MAPIWrapper mapi = new MAPIWrapper();
                                    // This path skips saving and attaches CurrentMainFile instead
                                    // of the additional file. No recipient is set here either,
                                    // even when the award setting is on.
                                    mapi.AddAttachment( _myDataHandler.CurrentMainFile );
                                    mapi.SendMailPopup( _myDataHandler.CurrentMainFileInfo.Name, String.Empty );
                                    filename = _myDataHandler.CurrentMainFileInfo.Name;
                                }

                                // Both DA86 branches focus the list and return, so the general
                                // save-and-send path below only runs for documents that are not
                                // DA86 or whose MyGAEB is null.
                                this.LVView.FocusElement();
                                return;
                            }
                        }

                        // This is the general path for documents that are not DA86. Again,
                        // e.Handled after the save decides whether a mail is prepared.
                        SaveCommandHandler( sender, e );

                        if( e.Handled == true )
                        {
                            MAPIWrapper mapi = new MAPIWrapper();
                            mapi.AddAttachment( _myDataHandler.CurrentAdditionalFile );

                            // A recipient is taken from the loaded document only when the
                            // application setting asks for it. Otherwise the popup opens with no
                            // To address.
                            if( WinGAEBGlobals.Instance.SettingsManager.WinGAEBApplicationSettings.UseMailAddressFromAward == true )
                            {
                                // The null-conditional access turns a missing MyGAEB into a null
                                // address instead of an exception.
                                string mailto = _myDataHandler.MyGAEB?.MailToAddress;

                                // Both a null and an empty address skip AddRecipientTo, so the
                                // popup then opens without a recipient.
                                if( mailto != null && mailto.Length > 0 )
                                {
                                    mapi.AddRecipientTo( mailto );
                                }
                            }

                            mapi.SendMailPopup( _myDataHandler.CurrentAdditionalFileInfo.Name, String.Empty );
                            filename = _myDataHandler.CurrentAdditionalFileInfo.Name;
                        }

                        // Focus goes back to the list whether or not the save marked the event
                        // handled.
                        this.LVView.FocusElement();
                    }
                }
            }
            catch( Exception exc )
            {
                // Any exception from saving, attaching, the popup or reading the file info ends up
                // here. It is shown as a modal error box owned by this window, with filename in
                // the caption.
                MessageBox.Show( this, StringHelper.Message( exc ), "Fehler beim Mailen der Datei \"" + filename + "\"", MessageBoxButton.OK, MessageBoxImage.Error );
            }
        }       

        #region HEADER DATEN

        /// <summary>
        /// Header data is shown by highlighting the first block of the list.
        /// HeaderDataCanExecuteHandler keeps this command out of the position-list and
        /// end-compilation modes.
        /// </summary>
        private void HeaderDataCommandHandler( object sender, RoutedEventArgs e )
        {
            //select the first block
            this.LVView.HighlightFirstBlock();
        }
        /// <summary>
        /// Unlike most CanExecute handlers here, this one has no try/catch. It returns true only
        /// with an open file while neither PosListBtn nor EndCompilationBtn is checked.
        /// </summary>
        private void HeaderDataCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            if( _myDataHandler != null )
            {
                if( _myDataHandler.IsFileOpen )
                {
                    // IsChecked is a nullable bool, so comparing with true treats an indeterminate
                    // (null) button as unchecked.
                    if( PosListBtn.IsChecked == true
                        || EndCompilationBtn.IsChecked == true )
                    {
                        e.CanExecute = false;
                        return;
                    }

                    e.CanExecute = true;
                    return;
                }
            }

            e.CanExecute = false;
        }

        #endregion

        #region Nächste Position

        /// <summary>
        /// Next position is available whenever a file is open and the end-compilation view is not
        /// active. Any exception while reading the state disables the command rather than
        /// propagating.
        /// </summary>
        private void NextPosCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            try
            {
                if( _myDataHandler != null )
                {
                    if( _myDataHandler.IsFileOpen == true )
                    {
                        if( EndCompilationBtn.IsChecked == true )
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

        #region Vorherige Position

        /// <summary>
        /// Uses the same availability rule as NextPosCanExecuteHandler: open file and not in end
        /// compilation, with false on any exception.
        /// </summary>
        private void PreviousPosCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            try
            {
                if( _myDataHandler != null )
                {
                    if( _myDataHandler.IsFileOpen == true )
                    {
                        if( EndCompilationBtn.IsChecked == true )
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

        #region Erste Position

        /// <summary>
        /// Walks _markupSerializer in enumeration order and selects the first element whose first
        /// child is VisibleEx and whose ValidDataParent has a non-null Oz. If none qualifies, the
        /// selection is left unchanged. This handler has no try/catch and expects every element to
        /// have at least one child and a ValidDataParent.
        /// </summary>
        private void FirstPosCommandHandler( object sender, RoutedEventArgs e )
        {
            // The Count check only short-circuits the empty case; the loop would find nothing
            // anyway.
            if( _markupSerializer.Count > 0 )
            {
                foreach( MarkupElement elem in _markupSerializer )
                {
                    if( elem.Children[0].VisibleEx == true )//displayable element --> typ <-> data element
                    {
                        // Visible elements whose ValidDataParent has no Oz are passed over, so the
                        // selection lands on the first visible element that has one.
                        if( elem.ValidDataParent.Oz != null )
                        {
                            this.LVView.SelectItem( elem, null );
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same rule as the other position-navigation commands: enabled with an open file
        /// outside end compilation, and false on any exception.
        /// </summary>
        private void FirstPosCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            try
            {
                if( _myDataHandler != null )
                {
                    if( _myDataHandler.IsFileOpen == true )
                    {
                        if( EndCompilationBtn.IsChecked == true )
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

        /// <summary>
        /// Selects the first visible element whose ValidDataParent Oz or GaebId equals the
        /// argument, in serializer order. String == is ordinal and case-sensitive, so "a" does not
        /// match "A". Because each side is null-checked first, a null argument matches nothing and
        /// the selection is left unchanged.
        /// </summary>
        private void SelectPosWithOz( string ozOrGaebId ) //including the GaebId for DA31
        {
            if( _markupSerializer.Count > 0 )
            {
                foreach( MarkupElement elem in _markupSerializer )
                {
                    if( elem.Children[0].VisibleEx == true )//displayable element --> typ <-> data element
                    {
                        // An element is chosen when either identifier matches. If one element
                        // matches by GaebId before another matches by Oz, the earlier element
                        // wins.
                        if( ( elem.ValidDataParent.Oz != null && elem.ValidDataParent.Oz == ozOrGaebId )
                            || ( ( elem.ValidDataParent.GaebId != null && elem.ValidDataParent.GaebId == ozOrGaebId ) ) )//DA31
                        {
                            this.LVView.SelectItem( elem, null );
                            return;
                        }
                    }
                }
            }
        }

        #region Letzte Position

        /// <summary>
        /// In the all-elements or end-compilation view this jumps to the last block instead of a
        /// position. In any other mode the element returned by GetLastPosition(false) is passed
        /// straight to SelectItem.
        /// </summary>
        private void LastPosCommandHandler( object sender, RoutedEventArgs e )
        {
            // Either checked button is enough to take the block path; the position search below is
            // then skipped entirely.
            if( ShowAllBtn.IsChecked == true
                || EndCompilationBtn.IsChecked == true )
            {
                this.LVView.HighlightLastBlock();
                return;
            }

            MarkupElement elem = _markupSerializer.GetLastPosition(false);
            this.LVView.SelectItem( elem, null );
        }
        /// <summary>
        /// Availability matches the other navigation commands: open file, not in end compilation,
        /// and false on any exception.
        /// </summary>
        private void LastPosCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            try
            {
                if( _myDataHandler != null )
                {
                    if( _myDataHandler.IsFileOpen == true )
                    {
                        if( EndCompilationBtn.IsChecked == true )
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


        #region Erste offene Position

        /// <summary>
        /// Asks the serializer for the first position with the flags true and false and selects it.
        /// Unlike the next and previous variants, it does not call FocusElement afterwards.
        /// </summary>
        private void FirstOpenPosCommandHandler( object sender, RoutedEventArgs e )
        {
            MarkupElement elem = _markupSerializer.GetFirstPosition( true, false );
            this.LVView.SelectItem( elem, null );

        }
        /// <summary>
        /// Besides an open file outside end compilation, the command needs at least one open
        /// fillable item. With OpenFillableItems at 0 it is disabled, so the Executed handler only
        /// runs when there is something to find.
        /// </summary>
        private void FirstOpenPosCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            try
            {
                if( _myDataHandler != null )
                {
                    if( _myDataHandler.IsFileOpen == true )
                    {
                        if( EndCompilationBtn.IsChecked == true )
                        {
                            e.CanExecute = false;
                        }
                        else
                        {
                            e.CanExecute = _myDataHandler.OpenFillableItems > 0;
                        }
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
            catch
            {
                e.CanExecute = false; // unknown error(s) while accessing element.
            }
        }

        #endregion

        #region Nächste offene Position

        /// <summary>
        /// The search starts from the list's current SelectedItem, cast to MarkupElement. A null
        /// selection is passed on as null, while a selected object of another type makes the cast
        /// throw, and there is no try/catch here. The result is selected and focus returns to the
        /// list.
        /// </summary>
        private void NextOpenPosCommandHandler( object sender, RoutedEventArgs e )
        {
            MarkupElement elem = _markupSerializer.GetNextPosition( (MarkupElement)this.LVView.SelectedItem, true, false );
            this.LVView.SelectItem( elem, null );
            this.LVView.FocusElement();
        }
        /// <summary>
        /// Uses the same rule as the first-open-position command: open file, not in end compilation
        /// and OpenFillableItems greater than 0.
        /// </summary>
        private void NextOpenPosCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            try
            {
                if( _myDataHandler != null )
                {
                    if( _myDataHandler.IsFileOpen == true )
                    {
                        if( EndCompilationBtn.IsChecked == true )
                        {
                            e.CanExecute = false;
                        }
                        else
                        {
                            e.CanExecute = _myDataHandler.OpenFillableItems > 0;
                        }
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
            catch
            {
                e.CanExecute = false; // unknown error(s) while accessing element.
            }
        }

        #endregion

        #region Vorherige offene Position

        /// <summary>
        /// Mirrors NextOpenPosCommandHandler, using GetPreviousPosition from the current selection
        /// with the same flags, then selecting and focusing the result.
        /// </summary>
        private void PreviousOpenPosCommandHandler( object sender, RoutedEventArgs e )
        {
            MarkupElement elem = _markupSerializer.GetPreviousPosition( (MarkupElement)this.LVView.SelectedItem, true, false );
            this.LVView.SelectItem( elem, null );
            this.LVView.FocusElement();

        }
        /// <summary>
        /// Uses the same availability as the other open-position commands, including the
        /// requirement that OpenFillableItems be above 0.
        /// </summary>
        private void PreviousOpenPosCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            try
            {
                if( _myDataHandler != null )
                {
                    if( _myDataHandler.IsFileOpen == true )
                    {
                        if( EndCompilationBtn.IsChecked == true )
                        {
                            e.CanExecute = false;
                        }
                        else
                        {
                            e.CanExecute = _myDataHandler.OpenFillableItems > 0;
                        }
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
            catch
            {
                e.CanExecute = false;
            }
        }

        #endregion

        #region Treeview Command Handlers

        /// <summary>
        /// If the tree pane is hidden it is shown first, then the data context expands every node
        /// and focus returns to the list. _myDataHandler is dereferenced without a null check; the
        /// matching CanExecute handler only enables the command when it is non-null and a file is
        /// open.
        /// </summary>
        private void ExpandAllCommandHandler( object sender, RoutedEventArgs e )
        {
            if( HideTreeBtn.IsChecked == true )
            {
                // IsChecked is cleared before the direct call because HideTreeCommandHandler
                // branches on it. Calling it while the button is still checked would collapse the
                // column instead of restoring it.
                HideTreeBtn.IsChecked = false;
                HideTreeCommandHandler( sender, e );
            }

            _myDataHandler.DataContext.ExpandAll();
            this.LVView.FocusElement();
        }
        /// <summary>
        /// Any open file enables this command, whatever the view mode.
        /// </summary>
        private void ExpandAllCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            try
            {
                if( _myDataHandler != null )
                {
                    if( _myDataHandler.IsFileOpen == true )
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
            catch
            {
                e.CanExecute = false;
            }
        }
        /// <summary>
        /// Reads the current IsChecked state rather than toggling it. Checked collapses the left
        /// column to zero width and sets the label that offers showing the tree. Unchecked restores
        /// a fixed 300-unit column and sets the label that offers hiding it. Either way the
        /// window's resize logic runs afterwards.
        /// </summary>
        private void HideTreeCommandHandler( object sender, RoutedEventArgs e )
        {
            if( HideTreeBtn.IsChecked == true )
            {
                // MinWidth is lowered before Width. A zero width would otherwise be held at the
                // previous 300-unit minimum and the pane would not disappear.
                ColLeft.MinWidth = 0.0;
                ColLeft.Width = new GridLength( 0.0 );
                HideTreeBtn.Label = "Baum einblenden";
            }
            else
            {
                // Restoring uses a fixed 300 for both the minimum and the width, so any earlier
                // width of the column is replaced.
                ColLeft.MinWidth = 300.0;
                ColLeft.Width = new GridLength( 300.0 );
                HideTreeBtn.Label = "Baum wegblenden";
            }
            // OnResized runs after the column change in both branches.
            this.OnResized();
        }
        /// <summary>
        /// Any open file enables this command; exceptions disable it.
        /// </summary>
        private void HideTreeCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            try
            {
                if( _myDataHandler != null )
                {
                    if( _myDataHandler.IsFileOpen == true )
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
            catch
            {
                e.CanExecute = false;
            }
        }
        /// <summary>
        /// Like ExpandAllCommandHandler: it shows a hidden tree first, with the button cleared
        /// before the direct call, then collapses every node and refocuses the list.
        /// </summary>
        private void CollapseAllCommandHandler( object sender, RoutedEventArgs e )
        {
            if( HideTreeBtn.IsChecked == true )
            {
                HideTreeBtn.IsChecked = false;
                HideTreeCommandHandler( sender, e );
            }

            _myDataHandler.DataContext.CollapseAll();
            this.LVView.FocusElement();
        }
        /// <summary>
        /// Any open file enables this command.
        /// </summary>
        private void CollapseAllCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            try
            {
                if( _myDataHandler != null )
                {
                    if( _myDataHandler.IsFileOpen == true )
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
            catch
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Follows the same show-tree-first order as expand and collapse, then calls CollapseLeafs
        /// on the data context and refocuses the list.
        /// </summary>
        private void CollapseLeafsCommandHandler( object sender, RoutedEventArgs e )
        {
            if( HideTreeBtn.IsChecked == true )
            {
                HideTreeBtn.IsChecked = false;
                HideTreeCommandHandler( sender, e );
            }

            _myDataHandler.DataContext.CollapseLeafs();
            this.LVView.FocusElement();

        }
        /// <summary>
        /// Any open file enables this command; exceptions disable it.
        /// </summary>
        private void CollapseLeafsCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            try
            {
                if( _myDataHandler != null )
                {
                    if( _myDataHandler.IsFileOpen == true )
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
            catch
            {
                e.CanExecute = false;
            }
        }

        #endregion

        #region Mode Handlers

        /// <summary>
        /// Checks only ShowAllBtn among the four mode buttons, turns on auto focus and picks a
        /// cache type. An editable DA86 gets AllElementsNoDetailsPlus, a document with the x86 bill
        /// marker gets AllElementsNoDetails, and anything else gets All. The cache is only replaced
        /// when its type differs, so repeating the command in the same mode leaves the current
        /// cache untouched. Exceptions are logged, not shown.
        /// </summary>
        private void ShowAllCommandHandler( object sender, RoutedEventArgs e )
        {
            try
            {
                PosListBtn.IsChecked = false;
                ShowAllBtn.IsChecked = true;
                EndCompilationBtn.IsChecked = false;
                ShowBidUpDownBtn.IsChecked = false;
                this.LVView.AutoFocus = true;

                // The editable flag is tested first, so a document that is editable and also has
                // the bill marker gets the Plus variant.
                if( ParserGlobals.Instance.LoadingEditableDA86 == true )
                {
                    if( _currentVisibilityCache.CacheType != SingleVisibilityCache.CacheTypeEnum.AllElementsNoDetailsPlus )
                    {
                        SetCurrentVisibilityCache( SingleVisibilityCache.CacheTypeEnum.AllElementsNoDetailsPlus, false );
                    }
                }
                else
                {
                    // A null MyGAEB skips the bill-marker test and falls through to the All cache
                    // type.
                    if( _myDataHandler.MyGAEB != null && _myDataHandler.MyGAEB.ContainsX86BillMarker() )
                    {
                        if( _currentVisibilityCache.CacheType != SingleVisibilityCache.CacheTypeEnum.AllElementsNoDetails )
                        {
                            SetCurrentVisibilityCache( SingleVisibilityCache.CacheTypeEnum.AllElementsNoDetails, false );
                        }
                    }
                    else
                    {
                        if( _currentVisibilityCache.CacheType != SingleVisibilityCache.CacheTypeEnum.All )
                        {
                            SetCurrentVisibilityCache( SingleVisibilityCache.CacheTypeEnum.All, false );
                        }
                    }
                }
            }
            catch( Exception exc )
            {
                WinGAEBGlobals.Instance.FileLog.LogException( LogLevel.Error, "ShowAllCommandHandler", exc );
            }
        }
        /// <summary>
        /// Any open file enables switching to the all-elements view.
        /// </summary>
        private void ShowAllCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            try
            {
                if( _myDataHandler != null )
                {
                    if( _myDataHandler.IsFileOpen == true )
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
            catch
            {
                e.CanExecute = false;
            }
        }
        /// <summary>
        /// Checks only EndCompilationBtn among the mode buttons. When the cache is not already of
        /// type EndCompilation, it turns off list virtualization and switches the cache. Unlike
        /// ShowAll it does not change AutoFocus.
        /// </summary>
        private void ShowEndCompilationCommandHandler( object sender, RoutedEventArgs e )
        {
            try
            {
                ShowAllBtn.IsChecked = false;
                PosListBtn.IsChecked = false;
                EndCompilationBtn.IsChecked = true;
                ShowBidUpDownBtn.IsChecked = false;

                if( _currentVisibilityCache.CacheType != SingleVisibilityCache.CacheTypeEnum.EndCompilation )
                {
                    // Virtualization is turned off before the new cache is applied, so the list is
                    // already non-virtualizing when the end-compilation visibility takes effect.
                    // If the cache type is already EndCompilation, neither step runs.
                    LVView.SetValue( VirtualizingStackPanel.IsVirtualizingProperty, false );
                    SetCurrentVisibilityCache( SingleVisibilityCache.CacheTypeEnum.EndCompilation, false );
                }
            }
            catch( Exception exc )
            {
                WinGAEBGlobals.Instance.FileLog.LogException( LogLevel.Error, "ShowGroupingOnlyCommandHandler", exc );
            }
        }
        /// <summary>
        /// Any open file enables the end-compilation view.
        /// </summary>
        private void ShowEndCompilationCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            try
            {
                if( _myDataHandler != null )
                {
                    if( _myDataHandler.IsFileOpen == true )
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
            catch
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Checks only ShowBidUpDownBtn and switches to the BidUpDown cache type, but only if it is
        /// not already active. Failures are logged under this handler's name.
        /// </summary>
        private void ShowBidUpDownCommandHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowAllBtn.IsChecked = false;
                PosListBtn.IsChecked = false;
                EndCompilationBtn.IsChecked = false;
                ShowBidUpDownBtn.IsChecked = true;

                if (_currentVisibilityCache.CacheType != SingleVisibilityCache.CacheTypeEnum.BidUpDown)
                {
                    SetCurrentVisibilityCache(SingleVisibilityCache.CacheTypeEnum.BidUpDown, false);
                }
            }
            catch (Exception exc)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "ShowBidUpDownCommandHandler", exc);
            }
        }
        /// <summary>
        /// The open-file test runs first. With a file open, any sub-state other than MastAgree
        /// keeps this view disabled.
        /// </summary>
        private void ShowBidUpDownCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (_myDataHandler != null)
                {
                    if (_myDataHandler.IsFileOpen == true)
                    {
                        // The bid up/down view is only offered for a framework agreement with
                        // up/down bidding (MastAgree sub-state).
                        if (ParserGlobals.Instance.CurrentSubState == SubState.MastAgree)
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

        #region PositionDetails Handlers

        /// <summary>
        /// Flips the HeaderInfo bit in the cache's DataElementType: cleared if set, set if clear,
        /// with the other bits left alone. For example, HeaderInfo|Preface becomes Preface, and a
        /// second call restores HeaderInfo|Preface. UpdateVisibilitiesFromCache then applies the
        /// changed flags.
        /// </summary>
        private void KopfdatenCommandHandler( object sender, RoutedEventArgs e )
        {
            try
            {
                //update visibilities
                if( ( _currentVisibilityCache.DataElementType & DataElementType.HeaderInfo ) == DataElementType.HeaderInfo )
                {
                    _currentVisibilityCache.DataElementType &= ~DataElementType.HeaderInfo;
                }
                else
                {
                    _currentVisibilityCache.DataElementType |= DataElementType.HeaderInfo;
                }

                UpdateVisibilitiesFromCache();

            }
            catch( Exception exc )
            {
                WinGAEBGlobals.Instance.FileLog.LogException( LogLevel.Error, "KopfdatenCommandHandler", exc );
            }
        }
        /// <summary>
        /// Header info can be toggled in the all-elements, end-compilation and bid-up/down views,
        /// but not in the position list.
        /// </summary>
        private void KopfdatenCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            try
            {
                if( _myDataHandler != null )
                {
                    if( _myDataHandler.IsFileOpen == true )
                    {
                        e.CanExecute = ShowAllBtn.IsChecked == true
                            || EndCompilationBtn.IsChecked == true
                            || ShowBidUpDownBtn.IsChecked == true;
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
            catch
            {
                e.CanExecute = false;
            }
        }
        /// <summary>
        /// Flips the Preface bit of DataElementType in the same way as the header toggle and then
        /// applies the cache. Other flags are preserved.
        /// </summary>
        private void VortexteCommandHandler( object sender, RoutedEventArgs e )
        {
            try
            {
                //update visibilities
                if( ( _currentVisibilityCache.DataElementType & DataElementType.Preface ) == DataElementType.Preface )
                {
                    _currentVisibilityCache.DataElementType &= ~DataElementType.Preface;
                }
                else
                {
                    _currentVisibilityCache.DataElementType |= DataElementType.Preface;
                }

                UpdateVisibilitiesFromCache();

            }
            catch( Exception exc )
            {
                WinGAEBGlobals.Instance.FileLog.LogException( LogLevel.Error, "VortexteCommandHandler", exc );
            }
        }
        /// <summary>
        /// Unlike the header toggle, this one is limited to the all-elements and end-compilation
        /// views; the bid-up/down view is not included.
        /// </summary>
        private void VortexteCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            try
            {
                if( _myDataHandler != null )
                {
                    if( _myDataHandler.IsFileOpen == true )
                    {
                        e.CanExecute = ShowAllBtn.IsChecked == true
                            || EndCompilationBtn.IsChecked == true;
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
            catch
            {
                e.CanExecute = false;
            }
        }
        /// <summary>
        /// Flips the Trailer bit of DataElementType, leaving the other bits as they are, then
        /// reapplies visibilities from the cache.
        /// </summary>
        private void NachtexteCommandHandler( object sender, RoutedEventArgs e )
        {
            try
            {
                //update visibilities
                if( ( _currentVisibilityCache.DataElementType & DataElementType.Trailer ) == DataElementType.Trailer )
                {
                    _currentVisibilityCache.DataElementType &= ~DataElementType.Trailer;
                }
                else
                {
                    _currentVisibilityCache.DataElementType |= DataElementType.Trailer;
                }

                UpdateVisibilitiesFromCache();

            }
            catch( Exception exc )
            {
                WinGAEBGlobals.Instance.FileLog.LogException( LogLevel.Error, "NachtexteCommandHandler", exc );
            }
        }
        /// <summary>
        /// Available under the same two modes as the preface toggle: all elements or end
        /// compilation, with an open file.
        /// </summary>
        private void NachtexteCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            try
            {
                if( _myDataHandler != null )
                {
                    if( _myDataHandler.IsFileOpen == true )
                    {
                        e.CanExecute = ShowAllBtn.IsChecked == true
                            || EndCompilationBtn.IsChecked == true;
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
            catch
            {
                e.CanExecute = false;
            }
        }

        #endregion

        #region

        /// <summary>
        /// Checks only PosListBtn and switches to PositionListPlus for an editable DA86, or
        /// PositionList otherwise. In both cases the switch only happens when the cache type
        /// differs. A null _myDataHandler also leads to PositionList.
        /// </summary>
        private void PosListCommandHandler( object sender, RoutedEventArgs e )
        {
            try
            {

                ShowAllBtn.IsChecked = false;
                PosListBtn.IsChecked = true;
                EndCompilationBtn.IsChecked = false;
                ShowBidUpDownBtn.IsChecked = false;

                if( _myDataHandler != null && ParserGlobals.Instance.LoadingEditableDA86 == true )
                {
                    //only x86 files are editable and can be sent back
                    if( _currentVisibilityCache.CacheType != SingleVisibilityCache.CacheTypeEnum.PositionListPlus )
                    {
                        SetCurrentVisibilityCache( SingleVisibilityCache.CacheTypeEnum.PositionListPlus, false );
                    }
                }
                else
                {
                    if( _currentVisibilityCache.CacheType != SingleVisibilityCache.CacheTypeEnum.PositionList )
                    {
                        SetCurrentVisibilityCache( SingleVisibilityCache.CacheTypeEnum.PositionList, false );
                    }
                }
            }
            catch( Exception exc )
            {
                WinGAEBGlobals.Instance.FileLog.LogException( LogLevel.Error, "PosListCommandHandler", exc );
            }
        }
        /// <summary>
        /// Any open file enables the position list.
        /// </summary>
        private void PosListCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            try
            {
                if( _myDataHandler != null )
                {
                    if( _myDataHandler.IsFileOpen == true )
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
            catch
            {
                e.CanExecute = false;
            }
        }

        #endregion

        #region

        /// <summary>
        /// Reads the button state after it changed. When unchecked, it restores the initial
        /// Contains flag set and sets MarkElem. When checked, it narrows the Contains set to empty
        /// price, empty bidder complement and header entries and clears MarkElem. It then turns on
        /// auto focus and applies the cache.
        /// </summary>
        private void OpenEntriesCommandHandler( object sender, RoutedEventArgs e )
        {
            try
            {
                if( OpenEntriesBtn.IsChecked == false )
                {
                    _currentVisibilityCache.ContainsEditableMarkupElementType = _currentVisibilityCache.InitialContainsEditableMarkupElementType;
                    _currentVisibilityCache.MarkupElementType |= MarkupElementType.MarkElem; //behold the visibility of the parents
                }
                else
                {
                    // The whole Contains set is replaced rather than extended, so any flags
                    // outside these three are dropped until the button is unchecked and the
                    // initial set is restored.
                    _currentVisibilityCache.ContainsEditableMarkupElementType = ( ContainsEditableMarkupElementType.ContainsEmptyPrice
                        | ContainsEditableMarkupElementType.ContainsEmptyBidderComplement
                        | ContainsEditableMarkupElementType.ContainsNoEditableMarkupIsHeader );
                    _currentVisibilityCache.MarkupElementType &= ~MarkupElementType.MarkElem; //behold the visibility of the parents
                }

                this.LVView.AutoFocus = true;
                UpdateVisibilitiesFromCache();

            }
            catch( Exception exc )
            {
                WinGAEBGlobals.Instance.FileLog.LogException( LogLevel.Error, "OpenEntriesCommandHandler", exc );
            }
        }
        /// <summary>
        /// Enabled only for an open file that is DA83 or an editable DA86, and only outside the
        /// end-compilation cache. A null MyGAEB makes the null-conditional yield null, which does
        /// not equal true.
        /// </summary>
        private void OpenEntriesCommandCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            try
            {
                if( _myDataHandler != null )
                {
                    if( _myDataHandler.IsFileOpen == true
                            && ( _myDataHandler.MyGAEB?.IsDA83() == true || ParserGlobals.Instance.LoadingEditableDA86 == true ) )
                    {
                        e.CanExecute = _currentVisibilityCache.CacheType != SingleVisibilityCache.CacheTypeEnum.EndCompilation;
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
            catch
            {
                e.CanExecute = false;
            }
        }

        #endregion

        /// <summary>
        /// When checked, it limits the Contains set to filled price, filled bidder complement and
        /// header entries and sets MarkElem. When unchecked, it restores the initial Contains set.
        /// After applying the cache it logs the four resulting flag sets.
        /// </summary>
        private void FilledEntriesCommandHandler( object sender, RoutedEventArgs e )
        {
            try
            {
                const bool testing = true;

                if( FilledEntriesBtn.IsChecked == false )
                {
                    _currentVisibilityCache.ContainsEditableMarkupElementType = _currentVisibilityCache.InitialContainsEditableMarkupElementType;
                }
                else
                {
                    // As with open entries, this assignment replaces all Contains flags instead of
                    // adding to them.
                    _currentVisibilityCache.ContainsEditableMarkupElementType = ( ContainsEditableMarkupElementType.ContainsFilledPrice
                        | ContainsEditableMarkupElementType.ContainsFilledBidderComplement
                        | ContainsEditableMarkupElementType.ContainsNoEditableMarkupIsHeader );
                    _currentVisibilityCache.MarkupElementType |= MarkupElementType.MarkElem; //behold the visibility of the parents
                }

                this.LVView.AutoFocus = true;

                if( testing == true )
                {
                    UpdateVisibilitiesFromCache();
                    // The four flag values are formatted with the current culture into a
                    // Blather-level log line after the visibilities have been applied, so the log
                    // shows the state that was actually used.
                    String info = String.Format( CultureInfo.CurrentCulture, "_myDataHandler.DataContext.SetVisibility( {0}, {1}, {2}, {3})", _currentVisibilityCache.DataElementType, _currentVisibilityCache.MarkupElementType, _currentVisibilityCache.EditableMarkupElementType, _currentVisibilityCache.ContainsEditableMarkupElementType );
                    WinGAEBGlobals.Instance.FileLog.Log( LogLevel.Blather, "FilledEntriesCommandHandler", info );
                }
            }
            catch( Exception exc )
            {
                WinGAEBGlobals.Instance.FileLog.LogException( LogLevel.Error, "FilledEntriesCommandHandler", exc );
            }
        }
        /// <summary>
        /// Uses the same availability as the open-entries filter: open DA83 or editable DA86, and
        /// not in end compilation.
        /// </summary>
        private void FilledEntriesCommandCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            try
            {
                if( _myDataHandler != null )
                {
                    if( _myDataHandler.IsFileOpen == true
                            && ( _myDataHandler.MyGAEB?.IsDA83() == true || ParserGlobals.Instance.LoadingEditableDA86 == true ) )
                    {
                        e.CanExecute = _currentVisibilityCache.CacheType != SingleVisibilityCache.CacheTypeEnum.EndCompilation;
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
            catch
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// When checked, it limits the Contains set to bidder complements, empty or filled, header
        /// entries and filled bidder comments, and clears MarkElem. When unchecked, it restores the
        /// initial set and sets MarkElem. After applying the cache it refreshes the position-detail
        /// buttons, invalidates the list's cache and highlights the first block, in that order.
        /// </summary>
        private void BidderDataIndexCommandHandler( object sender, RoutedEventArgs e )
        {
            try
            {
                
                if( BidderDataIndexBtn.IsChecked == false )
                {
                    _currentVisibilityCache.ContainsEditableMarkupElementType = _currentVisibilityCache.InitialContainsEditableMarkupElementType;
                    _currentVisibilityCache.MarkupElementType |= MarkupElementType.MarkElem; //behold the visibility of the parents
                }
                else
                {
                    _currentVisibilityCache.ContainsEditableMarkupElementType = (ContainsEditableMarkupElementType.ContainsEmptyBidderComplement
                        | ContainsEditableMarkupElementType.ContainsFilledBidderComplement
                        | ContainsEditableMarkupElementType.ContainsNoEditableMarkupIsHeader
                        | ContainsEditableMarkupElementType.ContainsFilledBidderComment );
                    _currentVisibilityCache.MarkupElementType &= ~MarkupElementType.MarkElem; //behold the visibility of the parents
                }

                this.LVView.AutoFocus = true;
                const bool testing = true;

                if( testing == true )
                {
                    UpdateVisibilitiesFromCache();
                    
                    // The detail buttons are refreshed after the visibilities change and before
                    // the list cache is invalidated. Highlighting the first block comes last, so
                    // it works on the rebuilt list.
                    SetPositionDetailButtons();
                    this.LVView.InvalidateCache();
                    this.LVView.HighlightFirstBlock();
                }
            }
            catch( Exception exc )
            {
                WinGAEBGlobals.Instance.FileLog.LogException( LogLevel.Error, "BidderDataIndexCommandHandler", exc );
            }
        }
        /// <summary>
        /// Stricter than the other filters: besides an open DA83 or editable DA86, the cache type
        /// must be exactly All. The no-details, position-list and bid-up/down variants disable it.
        /// </summary>
        private void BidderDataIndexCommandCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            try
            {
                if( _myDataHandler != null )
                {
                    if( _myDataHandler.IsFileOpen == true
                            && ( _myDataHandler.MyGAEB?.IsDA83() == true || ParserGlobals.Instance.LoadingEditableDA86 == true ) )
                    {
                        e.CanExecute = _currentVisibilityCache.CacheType == SingleVisibilityCache.CacheTypeEnum.All;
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
            catch
            {
                e.CanExecute = false;
            }
        }

        #region  Positions Details

        /// <summary>
        /// When the bidder-data index is off, it passes the two editable text flags and the
        /// OutlineText and CompleteText flags to TogglePositionDetailVisibility. When the index is
        /// on, only the OutlineText and CompleteText flags are passed. Visibilities are reapplied
        /// from the cache in both cases.
        /// </summary>
        private void LongTextCommandHandler( object sender, RoutedEventArgs e )
        {
            if( BidderDataIndexBtn.IsChecked == false )
            {
                TogglePositionDetailVisibility( EditableMarkupElementType.ShortTextMulti );
                TogglePositionDetailVisibility( EditableMarkupElementType.LongTextMulti );
                TogglePositionDetailVisibility( MarkupElementType.OutlineText );
                TogglePositionDetailVisibility( MarkupElementType.CompleteText );
                // Afterwards, a set OutlineText bit forces both ShortTextMulti and LongTextMulti
                // on in EditableMarkupElementType. For example, a value holding only LongTextMulti
                // gains ShortTextMulti, and one holding neither gains both.
                if ((_currentVisibilityCache.MarkupElementType & MarkupElementType.OutlineText) == MarkupElementType.OutlineText)
                {
                    if ((_currentVisibilityCache.EditableMarkupElementType & EditableMarkupElementType.ShortTextMulti) == 0)
                    {
                        _currentVisibilityCache.EditableMarkupElementType |= EditableMarkupElementType.ShortTextMulti;
                    }
                    if ((_currentVisibilityCache.EditableMarkupElementType & EditableMarkupElementType.LongTextMulti) == 0)
                    {
                        _currentVisibilityCache.EditableMarkupElementType |= EditableMarkupElementType.LongTextMulti;
                    }
                }
            }
            else
            {
                TogglePositionDetailVisibility( MarkupElementType.OutlineText );
                TogglePositionDetailVisibility( MarkupElementType.CompleteText );
            }

            // This runs after either branch, so the flag changes above are always pushed to the
            // display in one update.
            UpdateVisibilitiesFromCache();
        }
        /// <summary>
        /// Any open file enables the long-text command, whatever the view mode.
        /// </summary>
        private void LongTextCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            try
            {
                if( _myDataHandler != null )
                {
                    if( _myDataHandler.IsFileOpen == true )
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
            catch
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Passes the OutlineTextMulti markup flag to TogglePositionDetailVisibility, then
        /// reapplies the cache so the change becomes visible.
        /// </summary>
        private void ShortTextMultiCommandHandler( object sender, RoutedEventArgs e )
        {
            TogglePositionDetailVisibility( MarkupElementType.OutlineTextMulti );
            UpdateVisibilitiesFromCache();
        }
        /// <summary>
        /// Any open file enables this command; exceptions disable it.
        /// </summary>
        private void ShortTextMultiCanExecuteHandler( object sender, CanExecuteRoutedEventArgs e )
        {
            try
            {
                if( _myDataHandler != null )
                {
                    if( _myDataHandler.IsFileOpen == true )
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
            catch
            {
                e.CanExecute = false;
            }
        }

        #endregion
    }
}
