/*
 * Shows a list of MarkupElement blocks, each drawn by a UILVItemPanel scaled by the zoom factor,
 * and moves the keyboard focus through the input controls inside those blocks. Controls are
 * registered with AddJumpableItem and removed with DeleteJumpableItem. They are kept in two
 * dictionaries keyed by the ValidDataParentID of their block: one holds the fields that Tab and
 * Return step through, the other the fields that are only editable. Each change to a non-null
 * selection highlights the block, raises SelectedItemChanged and scrolls to it. Then, at
 * SystemIdle priority, it picks a field to focus, either from the requested control or from
 * LastTabDirection. Code that moves the selection itself first sets LastTabDirection and clears
 * _currentFocused and _lastRequested, so that the deferred step decides where focus lands.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media;
using PrintDll;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using WinGAEB.Controls;
using FenveLin;
using FenveLin.Tools;

namespace WinGAEB.LVView
{
    public class LVViewer : ListBox
    {
        /// <summary>
        /// Used here only for its LastTabDirection, which the deferred focus step in
        /// OnSelectionChanged reads, and for AddableType, which decides which list AddJumpableItem
        /// puts a control in.
        /// </summary>
        GaebInputTypePriorityList _masterPriorityList = new GaebInputTypePriorityList();

        /// <summary>
        /// The registered control that FocusElement focuses. Its index in the jumpable list of the
        /// selected block is where Tab and Return continue from.
        /// </summary>
        InternalObjectHelper _currentFocused = null;
        /// <summary>
        /// The ExtendedTextBox handed to SelectItem. It is resolved to its helper once the
        /// selection has settled, and then cleared.
        /// </summary>
        DependencyObject _lastRequested = null;
        /// <summary>
        /// Keyed by ValidDataParentID. Each list holds the controls of that block that Tab and
        /// Return visit, in the order the priority list keeps them.
        /// </summary>
        Dictionary<string, GaebInputTypePriorityList> _currentJumpableElements = new Dictionary<string, GaebInputTypePriorityList>();
        /// <summary>
        /// Same key as the jumpable dictionary. These controls are only found by
        /// GetHelperByDependencyObject, so a click into one can become the current field, but Tab
        /// never lands on one.
        /// </summary>
        Dictionary<string, GaebInputTypePriorityList> _currentNotJumpableElements = new Dictionary<string, GaebInputTypePriorityList>();

        /// <summary>
        /// Read once by CreateResources into the ScaleTransform of the ItemPanel style. A later
        /// change through Zoom only affects MaxContentWidth.
        /// </summary>
        double _zoom = 1.2;


        public LVViewer()
        {
            // Virtualization recycles item containers, so this handler gives the contained
            // UILVItemPanel a chance to run its unload logic before reuse.
            System.Windows.Controls.VirtualizingStackPanel.AddCleanUpVirtualizedItemHandler
               (this, new CleanUpVirtualizedItemEventHandler(CleanupVirtualizedItem));
            // Sets the ItemTemplate as well as the styles, so it has to run before any items are
            // generated.
            CreateResources();
        }

        /// <summary>
        /// The styles UILVItemBuilder takes from Resources, and the item template: each item is
        /// one UILVItemPanel, shown at Zoom.
        /// </summary>
        void CreateResources()
        {
            // Style for the item panels. The transparent background makes the whole panel area
            // take mouse input, and the LayoutTransform scales it by the zoom from construction.
            Style itemPanelStyle = new Style(typeof(StackPanel));
            itemPanelStyle.Setters.Add(new Setter(Panel.BackgroundProperty, Brushes.Transparent));
            itemPanelStyle.Setters.Add(new Setter(FrameworkElement.LayoutTransformProperty, new ScaleTransform(_zoom, _zoom)));
            Resources.Add("ItemPanel", itemPanelStyle);

            Style textEditBoxStyle = new Style(typeof(TextBox));
            textEditBoxStyle.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(1d, 0d, 1d, 0d)));
            textEditBoxStyle.Setters.Add(new Setter(FrameworkElement.MinWidthProperty, 40d));
            textEditBoxStyle.Setters.Add(new Setter(TextBox.TextWrappingProperty, TextWrapping.Wrap));
            Resources.Add("TextEditBox", textEditBoxStyle);

            // Based on the text box style, so it keeps the 1/0/1/0 margin and wrapping, but raises
            // MinWidth from 40 to 80 and right-aligns numbers.
            Style numberEditBoxStyle = new Style(typeof(TextBox), textEditBoxStyle);
            numberEditBoxStyle.Setters.Add(new Setter(FrameworkElement.MinWidthProperty, 80d));
            numberEditBoxStyle.Setters.Add(new Setter(TextBox.TextAlignmentProperty, TextAlignment.Right));
            Resources.Add("NumberEditBox", numberEditBoxStyle);

            Style multiLineTextEditBoxStyle = new Style(typeof(TextBox), textEditBoxStyle);
            multiLineTextEditBoxStyle.Setters.Add(new Setter(TextBoxBase.AcceptsReturnProperty, true));
            multiLineTextEditBoxStyle.Setters.Add(new Setter(FrameworkElement.MinHeightProperty, 40d));
            Resources.Add("MultiLineTextEditBox", multiLineTextEditBoxStyle);

            // Chain of BasedOn styles: formula boxes inherit multi-line behaviour (Return
            // accepted, MinHeight 40), which in turn inherits the plain text box setters, and only
            // add the fixed-width font.
            Style formulaTextEditBoxStyle = new Style(typeof(TextBox), multiLineTextEditBoxStyle);
            formulaTextEditBoxStyle.Setters.Add(new Setter(Control.FontFamilyProperty, new FontFamily(MarkupElement.FIXED_LENGTH_FONT)));
            Resources.Add("FormulaTextEditBox", formulaTextEditBoxStyle);

            Style formulaCommentTextEditBoxStyle = new Style(typeof(TextBox), textEditBoxStyle);
            formulaCommentTextEditBoxStyle.Setters.Add(new Setter(Control.FontStyleProperty, FontStyles.Italic));
            Resources.Add("FormulaCommentTextEditBox", formulaCommentTextEditBoxStyle);

            Style linkRunStyle = new Style(typeof(Run));
            linkRunStyle.Setters.Add(new Setter(TextElement.ForegroundProperty, Brushes.Blue));
            linkRunStyle.Setters.Add(new Setter(Inline.TextDecorationsProperty, TextDecorations.Underline));
            linkRunStyle.Setters.Add(new Setter(FrameworkContentElement.CursorProperty, Cursors.Hand));
            Resources.Add("LinkRun", linkRunStyle);

            // Every item is rendered by one UILVItemPanel, whose DataContext becomes the
            // MarkupElement.
            DataTemplate itemTemplate = new DataTemplate();
            itemTemplate.VisualTree = new FrameworkElementFactory(typeof(UILVItemPanel));
            ItemTemplate = itemTemplate;
        }

        void CleanupVirtualizedItem(object sender, CleanUpVirtualizedItemEventArgs e)
        {
            // Walks three first-child levels down from the recycled container to reach the item
            // panel. If the element found there is not a UILVItemPanel, the cast gives null and
            // nothing is done.
            UILVItemPanel uih = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(e.UIElement, 0), 0), 0) as UILVItemPanel;

            if (uih != null)
            {
                uih.OnUnloaded(e.UIElement, e);
            }
        }

        public double MaxContentWidth
        {
            get
            {
                // Available content width in unscaled units. For example, ActualWidth 630 with
                // Zoom 1.2 gives (630 - 30) / 1.2 = 500.
                return ((this.ActualWidth - 30.0d) / this.Zoom);
            }
        }

        public double Zoom
        {
            get
            {
                return _zoom;
            }
            set
            {
                _zoom = value;
            }
        }

        public InternalObjectHelper CurrentFocused
        {
            get
            {
                return _currentFocused;
            }

        }

        public GaebInputTypePriorityList.TabDirection LastTabDirection
        {
            get
            {
                // Stored in the master priority list so that every part of this class reads and
                // writes one shared direction.
                return this._masterPriorityList.LastTabDirection;
            }
            set
            {
                this._masterPriorityList.LastTabDirection = value;
            }
        }

        private ScrollViewer _scrollViewer;
        private ScrollViewer ScrollViewer
        {
            get
            {
                // Looked up lazily on first use and then cached, because the ScrollViewer only
                // exists once the template has been applied.
                if (null == _scrollViewer)
                {

                    _scrollViewer = WinGAEBGlobalsData.FindVisualChild<ScrollViewer>(this);
                }
                return _scrollViewer;
            }
        }


        private bool _autoFocus = true;
        /// <summary>
        /// When false, the deferred focus step first puts keyboard focus on the ListBoxItem
        /// container before choosing a field.
        /// </summary>
        public bool AutoFocus
        {
            get
            {
                return _autoFocus;
            }
            set
            {
                _autoFocus = value;
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // Nothing happens for a cleared selection or while no ItemsSource is bound.
            if ((this.ItemsSource != null) && (this.SelectedItem != null))
            {
                MarkupElement me = (MarkupElement)this.SelectedItem;
                // IsElementInHighlightedBlock reads this flag to check that a candidate field
                // belongs to the selected block.
                me.MyContentBlock.Highlighted = true;

                if (SelectedItemChanged != null)
                {
                    SelectedItemChanged(this, me.ValidDataParent);
                }

                ScrollIntoView(me);

                // Deferred to SystemIdle so it runs after the layout triggered by the new
                // selection, when the container of the selected item and the controls inside it
                // can exist. Any exception in this step is swallowed.
                this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle,
                    new Action(delegate()
                    {
                        try
                        {

                            if (!AutoFocus)
                            {
                                FocusSelectedItem();
                            }

							// A text box asked for by SelectItem wins over the tab direction
							// whenever it is found in one of the two dictionaries.
							if (_lastRequested != null)
							{
								_currentFocused = GetHelperByDependencyObject(_lastRequested);
							}

							if (_currentFocused == null)
							{
								if (this.SelectedItem == null)
								{
									return;
								}

								string foundString = ((MarkupElement)this.SelectedItem).ValidDataParentID;
								// A block without any registered control gets focus on its list
								// container instead of a field.
								if (!_currentJumpableElements.ContainsKey(foundString) && !_currentNotJumpableElements.ContainsKey(foundString))
								{
									FocusSelectedItem();
									return;
								}


								// Other leaves focus where the click put it. Up takes the last
								// jumpable field. None and Down take the first one. FirstEditable
								// takes the first text box whose content is not yet filled.
								// FirstEditableNotOpen takes the first text box, whether filled or
								// not.
								switch (_masterPriorityList.LastTabDirection)
								{
									case GaebInputTypePriorityList.TabDirection.Other:
										break;
									case GaebInputTypePriorityList.TabDirection.Up:
										FocusLastElement();
										break;
									case GaebInputTypePriorityList.TabDirection.None:
									case GaebInputTypePriorityList.TabDirection.Down:
										FocusFirstElement(false, true);
										break;
									case GaebInputTypePriorityList.TabDirection.FirstEditable:
										FocusFirstElement(true, true);
										break;
									case GaebInputTypePriorityList.TabDirection.FirstEditableNotOpen:
										FocusFirstElement(true, false);
										break;
								}
							}

							// Cleared so that a later selection change cannot bring back a stale
							// request.
							_lastRequested = null;
						}
						catch (Exception) { }
					}));
            }
        }


        /// <summary>
        /// Called with this viewer and the ValidDataParent of the newly selected element.
        /// </summary>
        public OnSelectedItemChanged SelectedItemChanged;
        /// <summary>
        /// Only ExtendedTextBox requests are remembered; any other object leaves _lastRequested
        /// null. A null element is ignored.
        /// </summary>
        public void SelectItem(MarkupElement element, DependencyObject currentFocused)
        {
            if (element != null)
            {
                _lastRequested = currentFocused as ExtendedTextBox;

                // Changing SelectedItem raises OnSelectionChanged, whose deferred step resolves
                // _lastRequested. Reselecting the same item raises nothing, so the helper is
                // resolved right away in the else branch.
                if (this.SelectedItem != element)
                {
					_currentFocused = null;
                    this.SelectedItem = element;
				}
				else
				{
					_currentFocused = GetHelperByDependencyObject(_lastRequested);
				}
            }
        }

        /// <summary>
        /// Drops all registrations, then rebinds the same ItemsSource so the containers are
        /// generated again.
        /// </summary>
        public void InvalidateCache()
        {
            _currentJumpableElements.Clear();
            _currentNotJumpableElements.Clear();

            IEnumerable source = this.ItemsSource;
			object selectedItem = this.SelectedItem;

            this.ItemsSource = null;
            this.ItemsSource = source;
            // Rebinding clears the selection, so the item captured before the rebind is selected
            // again.
            this.SelectedItem = selectedItem;
        }



        /// <summary>
        /// Searches all jumpable lists first, then the not-jumpable ones, and returns the first
        /// helper that wraps dp, or null when none does.
        /// </summary>
        private InternalObjectHelper GetHelperByDependencyObject(DependencyObject dp)
        {
            InternalObjectHelper foundHelper = null;

            foreach (KeyValuePair<string, GaebInputTypePriorityList> item in _currentJumpableElements)
            {
                foundHelper = item.Value.GetHelperByDependencyObject(dp);
                if (foundHelper != null)
                {
                    break;
                }
            }

			if (foundHelper == null)
			{
				foreach (KeyValuePair<string, GaebInputTypePriorityList> item in _currentNotJumpableElements)
				{
					foundHelper = item.Value.GetHelperByDependencyObject(dp);
					if (foundHelper != null)
					{
						break;
					}
				}
			}

            return foundHelper;
        }

        public static bool IsElementMultiLineBox(ExtendedTextBox etb)
        {
            bool isMultiLineBox = false;
            if (etb != null)
            {
                // Both conditions must hold. Such boxes keep Return, Up and Down for their own
                // editing, so OnPreviewKeyDown leaves those keys to them.
                if (etb.MaxLines > 1 && etb.CatchesEnter) isMultiLineBox = true;
            }
            return isMultiLineBox;
        }

        public void HighlightFirstBlock()
        {
            // Expects ItemsSource to be a MarkupElementSerializer; selects the first item whose
            // first child is visible.
            foreach (MarkupElement me in (MarkupElementSerializer)this.ItemsSource)
            {
                if (me.Children[0].VisibleEx)
                {
                    SelectItem(me, null);
                    this.FocusElement();
                    break;
                }
            }
        }

		public void HighlightLastBlock()
		{
			// This direction only remains when no visible block is found; otherwise it is
			// overwritten with Up below.
			LastTabDirection = GaebInputTypePriorityList.TabDirection.FirstEditableNotOpen;

			MarkupElementSerializer items = (MarkupElementSerializer)ItemsSource;
			for (int i = items.Count - 1; i >= 0; i--)
			{
				if (items[i].Children[0].VisibleEx)
				{
					// Up makes the deferred focus step land on the last jumpable field of that
					// block.
					_masterPriorityList.LastTabDirection = GaebInputTypePriorityList.TabDirection.Up;
					_lastRequested = null;
					_currentFocused = null;
					this.SelectedIndex = i;
					break;
				}
			}

			this.FocusElement();
		}

        public void FocusElement()
        {
            if (_currentFocused != null)
            {
                // Text boxes get a delayed focus, inlines are focused directly, and with no
                // current field the selected container is focused instead.
                ExtendedTextBoxDF tb = _currentFocused.DependencyObject as ExtendedTextBoxDF;
                if (tb != null)
                {
                    tb.DelayedFocus();
                }

                Inline ilne = _currentFocused.DependencyObject as Inline;
                if (ilne!=null)
                {
                    try
                    {
                        ilne.Focus();
                    }
                    catch (Exception)
                    {
                    }
                    
                }
            }
            else
            {
                FocusSelectedItem();
            }

        }

        public void FocusSelectedItem()
        {
            if (this.SelectedItem != null)
            {
                // The container is null while the item is virtualized away, and in that case
                // nothing is focused.
                ListBoxItem currentContainer = this.ItemContainerGenerator.ContainerFromItem(this.SelectedItem) as ListBoxItem;
                if (currentContainer != null)
                {
                    try
                    {
                        currentContainer.Focus();
                    }
                    catch (Exception)
                    {
                        
                    }
                }

            }
        }

        /// <summary>
        /// Focusses the first element or the first open element in the dictionary list. Normally used when tabbing down.
        /// </summary>
        private void FocusFirstElement(bool editableElement, bool openElement)
        {
            // Without any registration, or without a selected block that has jumpable fields,
            // focus is left unchanged.
            if (_currentJumpableElements.Count > 0 && this.SelectedItem != null)
            {
                string foundString = ((MarkupElement)this.SelectedItem).ValidDataParentID;
                if (!this._currentJumpableElements.ContainsKey(foundString))
                {
                    return;
                }
                // Plain mode takes entry 0, but only when it lies in the highlighted block;
                // otherwise _currentFocused stays null and FocusElement falls back to the
                // container.
                if (!editableElement)
                {
                    _currentFocused = null;
                    InternalObjectHelper current = this._currentJumpableElements[foundString][0];
                    if (IsElementInHighlightedBlock(current.DependencyObject))
                    {
                        _currentFocused = current;
                    }
                }
                else
                {
                    _currentFocused = null;

                    // Editable mode takes the first text box in the highlighted block. With
                    // openElement set, boxes whose bound content is already filled are skipped.
                    // Example: fields A (filled), B, C gives B. If nothing matches, entry 0 is
                    // used.
                    foreach (InternalObjectHelper helper in this._currentJumpableElements[foundString])
                    {
                        ExtendedTextBox et = helper.DependencyObject as ExtendedTextBox;
                        if (et != null && IsElementInHighlightedBlock(helper.DependencyObject))
                        {
                            if (openElement)
                            {
                                if (et.DataContext as MarkupElement != null)
                                {
                                    if (((MarkupElement)et.DataContext).ContentIsFilled == true)
                                    {
                                        continue;
                                    }
                                }
                            }

                            _currentFocused = helper;
                            break;
                        }


                    }

                    if (_currentFocused == null)
                    {
                        _currentFocused = this._currentJumpableElements[foundString][0];
                    }
                }

                FocusElement();
            }
        }

        private void FocusFirstPosition()
        {
            // GetFirstPosition may return null. In that case the first item with a visible first
            // child is selected instead.
            MarkupElementSerializer mes = this.ItemsSource as MarkupElementSerializer;
            MarkupElement first = mes.GetFirstPosition(false,true);

            this.SelectItem(first, null);
            if (first == null && mes.Count > 0)
            {
                foreach (MarkupElement me in mes)
                {
                    if (me.Children[0].VisibleEx)
                    {
                        this.SelectItem(me, null);
                        break;
                    }
                }
            }
            this.FocusElement();
           
        }

        /// <summary>
        /// Focusses the last element in the dictionary list. Normally used when tabbing up.
        /// </summary>
        private void FocusLastElement()
        {
            if (_currentJumpableElements.Count > 0 && this.SelectedItem != null)
            {
                string foundString = ((MarkupElement)this.SelectedItem).ValidDataParentID;
                if (!this._currentJumpableElements.ContainsKey(foundString))
                {
                    return;
                }


                // The last entry of the list for the selected block.
                _currentFocused = this._currentJumpableElements[foundString][this._currentJumpableElements[foundString].Count - 1];

                FocusElement();
            }
        }

        /// <summary>
        /// Focuses next jumpable element but an element that has a different parent. Or the next position.
        /// </summary>
        private void FocusNextElement()
        {
            if (this.SelectedItem != null)
            {
                string foundString = ((MarkupElement)this.SelectedItem).ValidDataParentID;
                // If the selected block has no registrations, the id produced by
                // StringHelper.Increase is tried next. If that id is unknown too, the key press
                // has no effect.
                if (!this._currentJumpableElements.ContainsKey(foundString) && !_currentNotJumpableElements.ContainsKey(foundString))
                {
                    foundString = GaebXmlData.StringHelper.Increase(foundString);
                    if (!this._currentJumpableElements.ContainsKey(foundString) && !_currentNotJumpableElements.ContainsKey(foundString))
                    {
                        return;
                    }
                }

				int index = -1;
                try
                {
                    // When the key exists only in the not-jumpable dictionary, this indexer
                    // throws, and the catch sends focus on to the next block.
                    index = this._currentJumpableElements[foundString].IndexOf(_currentFocused);
                }
                catch
                {
                    //hier kann es sein, dass eine Zelle mir "Zahl"-Typ im Datafile noch leer war (und somit für die Navigierung noch nicht relevant), 
                    //nun aber ein Eintrag gemacht wurde, und sie somit in der Navigierung plötzlich dazu gehört
                    index = -1;
                }

                if (index != -1)
                {
                    // Example: with three fields and the current one at index 1, focus goes to
                    // index 2. At index 2 the end of the list is reached, so the next block is
                    // selected instead.
                    if (index + 1 <= this._currentJumpableElements[foundString].Count - 1)
                    {
                        _currentFocused = this._currentJumpableElements[foundString][index + 1];
                        FocusElement();
                    }
                    else
                    {
                        GotoNextSelectableBlock(false);
                    }
                }
                else
                {
                    GotoNextSelectableBlock(false);
                }
            }
        }

        /// <summary>
        /// Focuses previous jumpable element or the previous selectable block.
        /// </summary>
        private void FocusPreviousElement()
        {
            if (this.SelectedItem != null)
            {
                string foundString = ((MarkupElement)this.SelectedItem).ValidDataParentID;
                // Unlike FocusNextElement, no neighbouring id is tried here.
                if (!this._currentJumpableElements.ContainsKey(foundString) && !_currentNotJumpableElements.ContainsKey(foundString))
                {
                    return;
                }

 				int index = -1;
                try
                {
                    index = this._currentJumpableElements[foundString].IndexOf(_currentFocused);
                }
                catch
                {
                    //hier kann es sein, dass eine Zelle mir "Zahl"-Typ im Datafile noch leer war (und somit für die Navigierung noch nicht relevant), 
                    //nun aber ein Eintrag gemacht wurde, und sie somit in der Navigierung plötzlich dazu gehört
                    index = -1;
                }
					
                if (index != -1)
                {
                    // Example: at index 0 there is no earlier field, so the previous block is
                    // selected. Its deferred step then focuses its last field because the
                    // direction becomes Up.
                    if (index - 1 >= 0)
                    {
                        _currentFocused = this._currentJumpableElements[foundString][index - 1];
                        FocusElement();
                    }
                    else
                    {
                        GotoPreviousSelectableBlock(false);
                    }
                }
                else
                {
                    GotoPreviousSelectableBlock(false);
                }
            }
        }

        /// <summary>
        /// Noch im Highlighted Block?
        /// </summary>
        /// <param name="dp"></param>
        /// <returns></returns>
        private static bool IsElementInHighlightedBlock(DependencyObject dp)
        {
            MarkupElement me;

            // Only ExtendedTextBox and BindableRun carry a usable DataContext here; any other
            // object counts as outside.
            ExtendedTextBox ext = dp as ExtendedTextBox;
            BindableRun run = dp as BindableRun;

            if (ext != null) me = ext.DataContext as MarkupElement;
            else if (run != null) me = run.DataContext as MarkupElement;
            else return false;

            // The test uses the block of the root markup, so fields of nested elements count as
            // inside their top-level block.
            return (me?.RootMarkup?.MyContentBlock?.Highlighted ?? false);
        }

        public void GotoNextSelectableBlock(bool onlyPositions)
        {
            MarkupElementSerializer items = (MarkupElementSerializer)ItemsSource;
            string foundId = ((MarkupElement)SelectedItem).ValidDataParentID;
            // Scans forward and skips items that share the current ValidDataParentID. With
            // onlyPositions set, a block needs OwnFillableItems above zero; otherwise the item
            // must be EditableAndVisible. If nothing matches, the selection stays as it is.
            for (int i = SelectedIndex + 1; i < items.Count; i++)
            {
                MarkupElement me = items[i];
                if (foundId != me.ValidDataParentID)
                {
                    if (onlyPositions)
                    {
                        if (me.ValidDataParent.OwnFillableItems > 0)
                        {
                            // Direction and the cleared state are set before SelectedIndex
                            // changes, because that change triggers OnSelectionChanged, which
                            // reads them.
                            _masterPriorityList.LastTabDirection = GaebInputTypePriorityList.TabDirection.Down;
                            _lastRequested = null;
                            _currentFocused = null;
                            SelectedIndex = i;
                            break;
                        }
                    }
                    else if (me.EditableAndVisible)
                    {
                        _masterPriorityList.LastTabDirection = GaebInputTypePriorityList.TabDirection.Down;
                        _lastRequested = null;
                        _currentFocused = null;
                        SelectedIndex = i;
                        break;
                    }
                }
            }
        }


        public void GotoPreviousSelectableBlock(bool onlyPositions)
        {
            MarkupElementSerializer items = (MarkupElementSerializer)ItemsSource;
            string foundId = ((MarkupElement)SelectedItem).ValidDataParentID;
            // Mirror of GotoNextSelectableBlock, scanning backwards. Up makes the deferred step
            // focus the last field of the block it finds.
            for (int i = SelectedIndex - 1; i >= 0; i--)
            {
                MarkupElement me = items[i];
                if (foundId != me.ValidDataParentID)
                {
                    if (onlyPositions)
                    {
                        if (me.ValidDataParent.OwnFillableItems > 0)
                        {
                            _masterPriorityList.LastTabDirection = GaebInputTypePriorityList.TabDirection.Up;
                            _lastRequested = null;
                            _currentFocused = null;
                            SelectedIndex = i;
                            break;
                        }
                    }
                    else if (me.EditableAndVisible)
                    {
                        _masterPriorityList.LastTabDirection = GaebInputTypePriorityList.TabDirection.Up;
                        _lastRequested = null;
                        _currentFocused = null;
                        SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        public void AddJumpableItem(string parentDataClassID, DependencyObject dp, GaebInputFieldType inputFieldType)
        {
            if (dp == null)
            {
                throw new ArgumentNullException("dp");
            }

            if (parentDataClassID == null)
            {
                throw new ArgumentNullException("parentDataClassID");
            }

            MarkupElement me = GetMarkupFromDataContext(dp);


			WinGAEBGlobals.Instance.FileLog.LogInfo("AddJumpableItem", String.Format(CultureInfo.CurrentCulture, "Try to add '{0}' ({1})", parentDataClassID, me.ValidDataParent.Name));
			// Field types accepted by AddableType go to the jumpable list. Editable but
			// non-jumpable types go to the other list. Any other type is stored nowhere but is
			// still logged as added below.
			if (_masterPriorityList.AddableType(inputFieldType))
			{
				// The list for an id is created on first registration. Later controls of the same
				// block are added to that list.
				if (!_currentJumpableElements.ContainsKey(parentDataClassID))
				{
					_currentJumpableElements.Add(parentDataClassID, new GaebInputTypePriorityList());
				}

				_currentJumpableElements[parentDataClassID].Add(inputFieldType, dp);
			}
			else if (GaebInputTypePriorityList.IsEditableButNotJumpable(inputFieldType))
			{
				if (!_currentNotJumpableElements.ContainsKey(parentDataClassID))
				{
					_currentNotJumpableElements.Add(parentDataClassID, new GaebInputTypePriorityList());
				}

				_currentNotJumpableElements[parentDataClassID].Add(inputFieldType, dp);
			}

			WinGAEBGlobals.Instance.FileLog.LogInfo("AddJumpableItem", String.Format(CultureInfo.CurrentCulture, "Adding '{0}' ({1}) => {2}", parentDataClassID, me.ValidDataParent.Name, inputFieldType.ToString()));
		}

		/// <summary>
		/// Removes every control in the list for parentDataClassID whose root markup has the same
		/// UIID as dataContext. The not-jumpable list is only searched when the id has no jumpable
		/// list. A null or empty id, or a null context, does nothing.
		/// </summary>
		public void DeleteJumpableItem(string parentDataClassID, MarkupElement dataContext)
		{
			if (!string.IsNullOrEmpty(parentDataClassID) && dataContext != null)
			{
				if (_currentJumpableElements.ContainsKey(parentDataClassID))
				{
					List<InternalObjectHelper> itemsToRemove = new List<InternalObjectHelper>();
					foreach (InternalObjectHelper iObj in _currentJumpableElements[parentDataClassID])
					{
						if (GetMarkupFromDataContext(iObj.DependencyObject).RootMarkup.UIID == dataContext.UIID)
						{
							itemsToRemove.Add(iObj);
						}
					}

					// Removal runs in a second pass because the list cannot be changed while it is
					// being enumerated.
					foreach (InternalObjectHelper iObj in itemsToRemove)
					{
						_currentJumpableElements[parentDataClassID].Remove(iObj);
					}

					// An emptied list is removed together with its key. As a result, ContainsKey
					// checks elsewhere mean the block has at least one registered control.
					if (_currentJumpableElements[parentDataClassID].Count == 0)
					{
						WinGAEBGlobals.Instance.FileLog.LogInfo("RemovingJumpableItem", parentDataClassID);
						_currentJumpableElements.Remove(parentDataClassID);
					}

				}
				else if (_currentNotJumpableElements.ContainsKey(parentDataClassID))
				{
					List<InternalObjectHelper> itemsToRemove = new List<InternalObjectHelper>();
					foreach (InternalObjectHelper iObj in _currentNotJumpableElements[parentDataClassID])
					{
						if (GetMarkupFromDataContext(iObj.DependencyObject).RootMarkup.UIID == dataContext.UIID)
						{
							itemsToRemove.Add(iObj);
						}
					}

					foreach (InternalObjectHelper iObj in itemsToRemove)
					{
						_currentNotJumpableElements[parentDataClassID].Remove(iObj);
					}

					if (_currentNotJumpableElements[parentDataClassID].Count == 0)
					{
						WinGAEBGlobals.Instance.FileLog.LogInfo("RemovingNotJumpableItem", parentDataClassID);
						_currentNotJumpableElements.Remove(parentDataClassID);
					}
				}
			}
		}

        public void TextBoxFocus(object sender, RoutedEventArgs e)
        {
            ExtendedTextBox extTb = sender as ExtendedTextBox;
            if (extTb != null)
            {
                // Selects the top-level block of the focused box and passes the box along, so the
                // deferred focus step keeps it focused instead of jumping by direction.
                SelectItem(GetMarkupFromDataContext(extTb)?.RootMarkup, extTb);
            }
        }

        /// <summary>
        /// Reads DataContext from either a FrameworkElement or a FrameworkContentElement such as a
        /// Run. Anything else, or a context that is not a MarkupElement, gives null.
        /// </summary>
        public static MarkupElement GetMarkupFromDataContext(DependencyObject dp)
        {
            MarkupElement me = null;

            FrameworkElement fe = dp as FrameworkElement;
            if (fe == null)
            {
                FrameworkContentElement fce = dp as FrameworkContentElement;
                if (fce != null)
                {
                    me = fce.DataContext as MarkupElement;
                }
            }
            else
            {
                me = fe.DataContext as MarkupElement;
            }
            return me;
        }

		public void OnSubItemMouseDown(object sender, MouseEventArgs e)
		{
			if (sender != null && e != null)
			{
				ExtendedTextBox etb = ExtendedTextBox.GetBoxFromTextBoxView(e.OriginalSource as DependencyObject);
				Button b = e.Source as Button;
				Run run = e.Source as Run;
				UILVItemPanel ui = sender as UILVItemPanel;

				// Only clicks into a block other than the selected one change anything.
				if (ui != null && SelectedItem != ui.DataContext)
				{
					// Clicks on multi-line or Enter-catching boxes, buttons, or navigation runs
					// get direction Other. That way the deferred step does not move focus, and the
					// event is left unhandled so the control receives the click.
					bool isButton = (IsElementMultiLineBox(etb) || (etb != null && etb.CatchesEnter) || b != null || (run != null && run.DataContext is NavigationMarkupElement));

					if (isButton)
					{
						_masterPriorityList.LastTabDirection = GaebInputTypePriorityList.TabDirection.Other;
					}
					else
					{
						// Any other click selects the block and marks the event handled, and the
						// deferred step then focuses the first text box whose content is not yet
						// filled.
						_masterPriorityList.LastTabDirection = GaebInputTypePriorityList.TabDirection.FirstEditable;
					}

					_lastRequested = null;
					_currentFocused = null;
					this.SelectedItem = ui.DataContext;

					if (!isButton)
					{
						e.Handled = true;
					}
				}
			}
		}

		public void OnSubItemPreviewKeyUp(object sender, KeyEventArgs e)
		{
			// Key-up events from item panels are routed through the same key handling as key-down.
			OnPreviewKeyDown(e);
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			if (e != null)
			{
				try
				{
					ExtendedTextBox etb = e.OriginalSource as ExtendedTextBox;
					ScrollViewer sv = this.ScrollViewer;
                    switch (e.Key)
					{
						case Key.Return:
							// A multi-line box keeps Return for line breaks, and the event is left
							// unhandled.
							if (IsElementMultiLineBox(etb))
							{
								return;
							}
							else
							{
								// Shift+Return and Shift+Tab step back through the fields, and the
								// plain keys step forward. Both end the key press by marking it
								// handled.
								if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
								{
									this.FocusPreviousElement();
								}
								else
								{
									this.FocusNextElement();
								}
								e.Handled = true;
							}
							break;
						case Key.Tab:
							if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
							{
								this.FocusPreviousElement();
							}
							else
							{
								this.FocusNextElement();
							}
							e.Handled = true;
							break;
						case Key.Down:
							if (!IsElementMultiLineBox(etb))
							{
								MarkupElementSerializer items = (MarkupElementSerializer)ItemsSource;
								string foundId = ((MarkupElement)SelectedItem).ValidDataParentID;
								int i;
								// Looks for the next item with a visible first child. If it
								// belongs to another block, the direction is set to Down so its
								// first field gets focus. If it belongs to the same block, the
								// view also scrolls one line. In both cases that item is then
								// selected.
								for (i = this.SelectedIndex + 1; i < items.Count; i++)
								{
                                    MarkupElement me = items[i];
                                    
                                    if (me.Children[0].VisibleEx)
                                    {
                                        if (foundId != me.ValidDataParentID)
                                        {
                                            _masterPriorityList.LastTabDirection = GaebInputTypePriorityList.TabDirection.Down;
                                            _currentFocused = null;
                                            _lastRequested = null;
                                        }
                                        else
                                        {
                                            e.Handled = true;
                                            sv?.LineDown();
                                        }
                                        break;
                                    }
								}

                                // If no visible item follows, i equals items.Count and the
                                // selection stays.
                                if (i < items.Count) this.SelectedIndex = i;

                                e.Handled = true;
							}
							break;
						case Key.Up:
							if (!IsElementMultiLineBox(etb))
							{
								MarkupElementSerializer items = (MarkupElementSerializer)ItemsSource;
								string foundId = ((MarkupElement)SelectedItem).ValidDataParentID;
								// Starts at the current index, which always shares the current id
								// and is therefore skipped. It selects the nearest earlier visible
								// item of another block, and its last field then gets focus.
								for (int i = this.SelectedIndex; i >= 0; i--)
								{
                                    MarkupElement me = items[i];
                                    if (foundId != me.ValidDataParentID && me.Children[0].VisibleEx)
                                    {
                                        _masterPriorityList.LastTabDirection = GaebInputTypePriorityList.TabDirection.Up;
                                        _currentFocused = null;
                                        _lastRequested = null;
                                        this.SelectedIndex = i;
                                        break;
                                    }
								}

                                e.Handled = true;
                            }
							break;
						case Key.Next:
							// Page keys only scroll the view; they change neither the selection
							// nor the focused field.
							if (sv != null)
							{
								ScrollViewer.PageDown();
								e.Handled = true;
							}
							break;
						case Key.Prior:
							if (sv != null)
							{
								ScrollViewer.PageUp();
								e.Handled = true;
							}
							break;
						case Key.Home:
							// Shift+Home selects the first visible item whose ValidDataParent has
							// a non-null Oz. Plain Home keeps the ListBox behaviour.
							if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
							{
								if (((MarkupElementSerializer)ItemsSource).Count > 0)
								{
									foreach (MarkupElement me in (MarkupElementSerializer)ItemsSource)
									{
										if (me.Children[0].VisibleEx && me.ValidDataParent.Oz != null)
										{
											SelectItem(me, null);
											break;
										}
									}
								}
								e.Handled = true;
							}
							else
							{
								base.OnPreviewKeyDown(e);
							}
							break;
						default:
							base.OnPreviewKeyDown(e);
							break;
					}
				}
				catch (Exception exc)
				{
					// Navigation errors are only logged as warnings, so a failing key press never
					// escapes into the UI.
					WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Warning, "OnPreviewKeyDown", exc);
				}
			}
		}
	}
}
