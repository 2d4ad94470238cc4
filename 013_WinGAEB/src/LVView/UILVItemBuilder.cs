using System;
using System.Collections.Generic;
using System.Globalization;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using PrintDll;
using WinGAEB.Converter;
using WinGAEB.Controls;
using WinGAEB.ValidationRules;
using FenveLin;
using FenveLin.Tools;

namespace WinGAEB.LVView
{
    /// <summary>
    /// Represents a LVItemBuilder which handles the creation of the wpf style ListView custom controls
    /// </summary>
    public class UILVItemBuilder : LVItemBuilder
    {
        // Fields
        private LVViewer _theLVViewer;

        /// <summary>
        /// Temporary backup of a link url
        /// </summary>
        private string ClipboardBackup { get; set; }

        /// <summary>
        /// The dynamically created context menu item to copy an link url to the clipboard
        /// </summary>
        private MenuItem MyLinkContextMenuItem { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UILVItemBuilder"/> class.
        /// </summary>
        /// <param name="viewer"></param>
        public UILVItemBuilder(LVViewer viewer)
        {
            _theLVViewer = viewer;
            // Resources is null when there is no viewer.
            _resources = _theLVViewer?.Resources;
            ClipboardBackup = null;
            MyLinkContextMenuItem = null;
        }

        /// <summary>
        /// Read-only access to a LVViewer
        /// </summary>
        public LVViewer TheLVViewer => _theLVViewer;

        /// <summary>
        /// Creates an Run with its event handler for opening a link (URL)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LinkEventHandler(object sender, RoutedEventArgs e)
        {
            // A link whose DataContext is no NavigationMarkupElement is ignored; open errors are
            // logged and shown instead of being thrown.
            if (((Run)sender).DataContext is NavigationMarkupElement summaryElement)
            {
                try
                {
                    summaryElement.LinkEventHandler(sender, e);
                }
                catch (Exception ex)
                {
                    WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "Error opening link", ex);
                    MessageBox.Show(string.Format(CultureInfo.CurrentCulture, "Der Link '{0}' kann nicht geöffnet werden.", summaryElement.Content), "Fehler", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Creates the dynamically context menu item and add it to the ContextMenu of LVViewer at runtime
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LinkRightClickEventHandler(object sender, RoutedEventArgs e)
        {
            if ((sender as Run)?.DataContext is NavigationMarkupElement summaryElement)
            {
                // The path is kept for the copy menu item, which reads it later when it is
                // clicked.
                ClipboardBackup = summaryElement.Path;
            }

            //// Add a context menu item for this LVViewer
            if (MyLinkContextMenuItem == null)
            {
                MyLinkContextMenuItem = new MenuItem();
                MyLinkContextMenuItem.Header = "Link kopieren";
                MyLinkContextMenuItem.Click += ContextMenuClickEventHandler;
            }

            // It is added only when the viewer menu holds exactly one item, so it is never added
            // twice; a menu with any other number of items gets no copy entry.
            if (TheLVViewer.ContextMenu.Items.Count == 1)
            {
                TheLVViewer.ContextMenu.Items.Add(MyLinkContextMenuItem);
            }
        }

        /// <summary>
        /// Copy link url to the clipboard
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenuClickEventHandler(object sender, RoutedEventArgs e)
        {
            // Copies the path of the most recently right-clicked link.
            Clipboard.SetText(ClipboardBackup);
        }

        /// <summary>
        /// Create the list view elements
        /// </summary>
        /// <param name="markupElement">The markup element to get the data from</param>
        /// <param name="parentPanel">The parent panel to add the child elements to</param>
        protected override void CreateElements(MarkupElement markupElement, Panel parentPanel)
        {
            // defines the container for the items of the given markupElement
            TextBlock markupElementListItemsContainer = null;

            // don't do anything when there is no data
            if (parentPanel == null || markupElement == null || !markupElement.VisibleEx)
            {
                return;
            }

            foreach (MarkupElement element in markupElement.Children)
            {
                if (element == null || !element.VisibleEx)
                {
                    continue;
                }

                MarkupElement realElement = element;

                // A status element with children is shown through its first child; the remaining
                // status children are not rendered.
                if (element.Type == ElementType.Status && element?.Children.Count > 0)
                {
                    // use the status children
                    realElement = element.Children[0];
                }

                // create the childrens container if needed
                if (markupElementListItemsContainer == null)
                {
                    // Only inline-type elements need the TextBlock container, and it is created
                    // lazily so that consecutive inline elements share one wrapped text block.
                    if (realElement.Type == ElementType.br
                        || realElement.Type == ElementType.span
                        || realElement.Type == ElementType.button
                        || realElement.Type == ElementType.checkbox
                        || realElement.Type == ElementType.Image
                        || realElement.Type == ElementType.link)
                    {
                        markupElementListItemsContainer = new TextBlock();
                        markupElementListItemsContainer.TextWrapping = TextWrapping.Wrap;
                        markupElementListItemsContainer.VerticalAlignment = System.Windows.VerticalAlignment.Center;

                        // define the width of the container for the elements for the text container
                        markupElementListItemsContainer.MinWidth = CurrentMaxWidth;
                        markupElementListItemsContainer.MaxWidth = CurrentMaxWidth;

                        // define standard margin thickness for text containing parent
                        markupElementListItemsContainer.Margin = new Thickness(0, 0, 0, 0);
                        parentPanel.Children.Add(markupElementListItemsContainer);
                    }
                }

                switch (realElement.Type)
                {
                    // A line break, span, image, button, link or checkbox always goes through the
                    // container check above first, so the container is not null in these cases.
                    case ElementType.br:
                        markupElementListItemsContainer.Inlines.Add(new LineBreak());
                        break;

                    case ElementType.pbr:
                        // A page break without a viewer throws, which gives a caller that builds
                        // without a viewer a signal to break the page; inside a viewer it is
                        // ignored.
                        if (TheLVViewer == null)
                        {
                            throw new PageBreakException();
                        }

                        break;

                    case ElementType.div:
                    case ElementType.p:
                        {
                            UIElement divAsGrid = CreateDiv(realElement);

                            if (divAsGrid != null)
                            {
                                // Cleared so inline elements after a div open a new text container
                                // below the div instead of joining the earlier one.
                                markupElementListItemsContainer = null;

                                // add the div to the listview
                                parentPanel.Children.Add(divAsGrid);
                                UpdateParentPanel(parentPanel, parentPanel.MaxWidth);
                            }
                        }

                        break;

                    case ElementType.table:
                        UIElement applicationTable = CreateTable(realElement);
                        if (applicationTable != null)
                        {
                            ((Grid)applicationTable).DataContext = realElement;
                            parentPanel.Children.Add(applicationTable);
                        }

                        UpdateParentPanel(parentPanel, parentPanel.MaxWidth);
                        break;

                    case ElementType.span:
                        {
                            Inline markupElementAsInline = null;
                            Inline spanAsSpan = CreateSpan(realElement);

                            if (spanAsSpan == null)
                            {
                                // continue skips to the next child, just as break would, because
                                // nothing follows the switch inside the loop.
                                continue;
                            }

                            markupElementListItemsContainer.Inlines.Add(spanAsSpan);

                            // A currency or percentage element gets a suffix run right after its
                            // value; any other type gets nothing here.
                            markupElementAsInline = CreateBoxSuffix(realElement as BidirectionalMarkupElement);
                            if (markupElementAsInline != null)
                            {
                                markupElementListItemsContainer.Inlines.Add(markupElementAsInline);
                            }

                            if (TheLVViewer != null && realElement.GetType() == typeof(EditableMarkupElement))
                            {
                                InlineUIContainer container = spanAsSpan as InlineUIContainer;
                                if (container == null)
                                {
                                    continue;
                                }

                                FrameworkElement fe = container.Child as FrameworkElement;
                                // In a viewer, an editable box is never wider at minimum than the
                                // current column width, so a fixed style width cannot push past
                                // the container.
                                if (fe != null && fe.MinWidth > CurrentMaxWidth)
                                {
                                    fe.MinWidth = CurrentMaxWidth;
                                }
                            }
                        }

                        break;

                    case ElementType.Image:
                        // Create an Image-Element
                        System.Windows.UIElement imageUIElement = CreateImage(realElement);
                        if (imageUIElement == null)
                        {
                            continue;
                        }

                        markupElementListItemsContainer.Inlines.Add(imageUIElement);
                        break;

                    case ElementType.ul:
                    case ElementType.ol:
                        // MaxWidth is changed for list building and restored at the end of this
                        // case; CreateList and BuildAndFillOneGrid both reduce it while they run.
                        double oldMaxWidth = MaxWidth;

                        // set the max width to the parent panel since a list does not have a set width in its style
                        MaxWidth = parentPanel.MaxWidth;

                        // 'kindof' hack to not get lists to grow in size with more elements
                        if (markupElementListItemsContainer != null)
                        {
                            UIElement listAsGrid = CreateList(realElement);
                            if (listAsGrid != null)
                            {
                                if (markupElementListItemsContainer != null)
                                {
                                    // The text container is taken out of the parent panel before
                                    // it is inserted into the grid, because a WPF element can have
                                    // only one logical parent.
                                    parentPanel.Children.Remove(markupElementListItemsContainer);

                                    (listAsGrid as Grid).Children.Insert(0, markupElementListItemsContainer);
                                    Grid.SetRow(markupElementListItemsContainer, 0);
                                    Grid.SetColumn(markupElementListItemsContainer, 0);
                                    Grid.SetColumnSpan(markupElementListItemsContainer, 2);
                                    // Cleared so the following inline elements start a new
                                    // container instead of appending to the text now inside the
                                    // list grid.
                                    markupElementListItemsContainer = null;
                                }

                                (listAsGrid as Grid).DataContext = realElement;
                                parentPanel.Children.Add(listAsGrid);
                            }
                        }
                        else
                        {
                            List<UIElement> gridList = CreateLists(realElement);
                            if (gridList != null && gridList.Count > 0)
                            {
                                foreach (Grid theGrid in gridList)
                                {
                                    theGrid.DataContext = realElement;
                                    parentPanel.Children.Add(theGrid);
                                }
                            }
                        }

                        // update the height of the parent panel and check for a scrollbar every time a grid gets added
                        if (UpdateParentPanel(parentPanel, MaxWidth) > (MaxHeight / 1.4) && _theLVViewer != null)
                        {
                            // The children are copied first because they cannot be re-parented
                            // while still attached to parentPanel, and the collection cannot be
                            // changed while it is enumerated.
                            List<UIElement> oldChildren = new List<UIElement>();
                            double newHeight = MaxHeight / 1.4;
                            foreach (UIElement child in parentPanel.Children)
                            {
                                oldChildren.Add(child);
                            }

                            parentPanel.Children.Clear();
                            ScrollViewer listScrollViewer = new ScrollViewer()
                            {
                                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                                MinHeight = newHeight / 2,
                                MaxHeight = newHeight
                            };
                            StackPanel listStackPanel = new StackPanel()
                            {
                                HorizontalAlignment = HorizontalAlignment.Left,
                                VerticalAlignment = VerticalAlignment.Top
                            };
                            foreach (UIElement oldChild in oldChildren)
                            {
                                listStackPanel.Children.Add(oldChild);
                            }

                            parentPanel.Children.Add(listScrollViewer);
                            listScrollViewer.Content = listStackPanel;
                        }

                        // reset the old MaxWidth to prevent loosing this information
                        MaxWidth = oldMaxWidth;
                        break;

                    case ElementType.button:
                        // While the document is still loading, buttons and checkboxes are shown as
                        // plain spans; live controls are only created afterwards.
                        if (ParserGlobals.Instance.CurrentState == State.Loading)
                        {
                            // Special handling when loading
                            Inline spannedButton = CreateSpan(realElement);

                            if (spannedButton == null)
                            {
                                continue;
                            }

                            markupElementListItemsContainer.Inlines.Add(spannedButton);
                        }
                        else
                        {
                            UIElement btn = CreateButton(realElement);

                            if (btn == null)
                            {
                                continue;
                            }

                            markupElementListItemsContainer.Inlines.Add(btn);
                        }

                        break;

                    case ElementType.link:
                        Inline linkAsRun = CreateLink(realElement);

                        if (linkAsRun == null)
                        {
                            continue;
                        }

                        markupElementListItemsContainer.Inlines.Add(linkAsRun);
                        break;

                    case ElementType.checkbox:
                        if (ParserGlobals.Instance.CurrentState == State.Loading)
                        {
                            Inline spannedCheckbox = CreateSpan(realElement);
                            if (spannedCheckbox == null)
                            {
                                continue;
                            }

                            markupElementListItemsContainer.Inlines.Add(spannedCheckbox);
                        }
                        else
                        {
                            UIElement chBx = CreateCheckbox(realElement);
                            if (chBx == null)
                            {
                                continue;
                            }

                            markupElementListItemsContainer.Inlines.Add(chBx);
                        }

                        break;
                }
            }

            if (markupElementListItemsContainer != null)
            {
                // Measures the last text container against the available width so that the
                // parent's size is known before the next layout pass.
                markupElementListItemsContainer.Measure(new Size(CurrentMaxWidth, double.MaxValue));
            }
        }

        /// <summary>
        /// Create a wpf style table
        /// </summary>
        /// <param name="inputTable">The outer table markup element</param>
        /// <returns>The wpf style table with all its content</returns>
        protected override UIElement CreateTable(MarkupElement inputTable)
        {
            if (inputTable == null || !inputTable.VisibleEx)
            {
                return null;
            }

            // Without a first row the columns cannot be counted, so an empty table gives no grid.
            if (inputTable.Children.Count < 1)
            {
                return null;
            }

            // grids automaticly put every child in the 0 0 cell
            LVGrid returnGrid = new LVGrid();
            List<GridLength> tableColumns = new List<GridLength>();
            double sumGridsWidths = 0;
            int columnsWithNoWidth = 0;

            // set the content of the main grid for the table
            returnGrid.MaxWidth = CurrentMaxWidth;
            returnGrid.MinWidth = CurrentMaxWidth;
            returnGrid.Margin = WinGAEBStyle.MarginThickness(inputTable.Style);
            returnGrid.DataContext = inputTable;
            returnGrid.VerticalAlignment = VerticalAlignment.Center;

            // count all columns and add them to the list with its width in it
            foreach (MarkupElement tableChildren in inputTable.Children[0].Children)
            {
                GridLength columnWidth = new GridLength(0, GridUnitType.Auto);
                KeyValuePair<string, string> pair;

                if (FenveLin.WinGAEBStyleBase.GetKeyValuePairFromStyleString(tableChildren.Style, "width", out pair))
                {
                    // Auto is the fallback when the width value is empty or not a number; an Auto
                    // GridLength has Value 1, which still adds to sumGridsWidths.
                    columnWidth = new GridLength(0, GridUnitType.Auto);
                    string valueAsString;
                    double valueAsNumber = 0;

                    if (!string.IsNullOrWhiteSpace(pair.Value))
                    {
                        // Strips "*" and "px" so values such as "120px" or "30*" read as plain
                        // numbers; a star value therefore becomes a pixel width.
                        if (!string.IsNullOrWhiteSpace(valueAsString = pair.Value.Replace("*", string.Empty).Replace("px", string.Empty).Trim()))
                        {
                            // Parses with the current culture, so the decimal separator depends on
                            // the system settings.
                            if (double.TryParse(valueAsString, out valueAsNumber))
                            {
                                columnWidth = new GridLength(valueAsNumber, GridUnitType.Pixel);
                            }
                            else
                            {
                                columnWidth = new GridLength(0, GridUnitType.Auto);
                            }
                        }
                    }
                }
                else
                {
                    // Only columns without any width entry count here; a column whose width value
                    // could not be parsed still falls back to Auto but is not counted.
                    columnsWithNoWidth++;
                }

                tableColumns.Add(columnWidth);
                sumGridsWidths += columnWidth.Value;
            }

            // now set the column width according to the max width of the parent panel
            foreach (GridLength length in tableColumns)
            {
                ColumnDefinition gridColum = new ColumnDefinition();
                GridLength colLength;
                // Widths below 5 (Auto has Value 1) share what is left of the panel width equally:
                // with a width of 600, fixed columns of 200 and 1 and two unset columns, each gets
                // (600 - 201) / 2 = 199.5 pixels.
                if (length.Value < 5)
                {
                    // Math.Max avoids dividing by zero when every column has a width but some are
                    // still below 5.
                    double sharedWidth = (CurrentMaxWidth - sumGridsWidths) / Math.Max(columnsWithNoWidth, 1);
                    colLength = sharedWidth >= 0 ? new GridLength(sharedWidth, GridUnitType.Pixel) : gridColum.Width;
                }
                else
                {
                    colLength = length;
                }

                try
                {
                    // A negative result, when the fixed widths go beyond the panel, leaves the
                    // column at its default star width.
                    gridColum.Width = colLength;
                }
                catch (Exception)
                {
                }

                returnGrid.ColumnDefinitions.Add(gridColum);
            }

            // go through all rows
            int rowcount = 0;
            foreach (MarkupElement rows in inputTable.Children)
            {
                int columncount = 0;
                // Only visible TR children become rows; rowcount counts just these, so hidden rows
                // leave no gaps in the grid.
                if (rows.Type == ElementType.tr && rows.VisibleEx)
                {
                    // add the next row
                    RowDefinition rd = new RowDefinition();
                    returnGrid.RowDefinitions.Add(rd);

                    // in every row, go through all cells
                    foreach (MarkupElement cells in rows.Children)
                    {
                        int colspan = 1;
                        StackPanel cellItemsParentPanel = new StackPanel();
                        cellItemsParentPanel.Orientation = Orientation.Vertical;
                        cellItemsParentPanel.VerticalAlignment = VerticalAlignment.Top;

                        // set the parent panels style from the cell markup element data
                        Style pStyle;
                        try
                        {
#pragma warning disable VSTHRD010 // Aufruf von Member vom JoinableTaskFactory-Member hier nicht möglich
                            pStyle = new Style(typeof(StackPanel));
#pragma warning restore VSTHRD010 // Aufruf von Member vom JoinableTaskFactory-Member hier nicht möglich
                            WinGAEBStyle.Instance.CreateDefaultStyle(ref pStyle);
                            WinGAEBStyle.Instance.ApplyWinGAEBStyle(cells.Style, ref pStyle);
                            cellItemsParentPanel.Style = pStyle;
                        }
                        catch (Exception ex)
                        {
                            WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, nameof(CreateTable), ex);
                        }

                        // compute the width for the current cell
                        // set the width of the inner panel to its parents width
                        double width = returnGrid.ColumnDefinitions[Math.Min(columncount, returnGrid.ColumnDefinitions.Count - 1)].Width.Value;
                        KeyValuePair<string, string> pair;

                        // figure out the number of cells this cell needs to span
                        if (FenveLin.WinGAEBStyleBase.GetKeyValuePairFromStyleString(cells.Style, "colspan", out pair) && int.TryParse(pair.Value, out colspan))
                        {
                            // recalculate the width of the cell
                            width = 0;
                            for (int colForWidth = columncount; colForWidth < columncount + colspan; colForWidth++)
                            {
                                if (colForWidth < returnGrid.ColumnDefinitions.Count)
                                {
                                    width += returnGrid.ColumnDefinitions[colForWidth].Width.Value;
                                }
                            }

                            // to prevent the widt from being > 100% (because of last index nr is out of bounds)
                            if (width > returnGrid.MaxWidth)
                            {
                                width = returnGrid.MaxWidth;
                            }
                        }

                        // reset the parent panels width to take all the space it has left to work with in the cell
                        cellItemsParentPanel.MaxWidth = width;
                        cellItemsParentPanel.MinWidth = width;

                        Border border = new Border();
                        border.Child = cellItemsParentPanel;
                        border.BorderThickness = WinGAEBStyle.BorderThickness(cells.Style);
                        border.BorderBrush = Brushes.Black;

                        returnGrid.Children.Add(border);
                        Grid.SetRow(border, rowcount);
                        Grid.SetColumn(border, columncount);
                        if (colspan > 1)
                        {
                            Grid.SetColumnSpan(border, colspan);

                            // have to "raise" the column count by the colspan since more than 1 column is occupied by the cell
                            columncount += colspan - 1;
                        }

                        // update and pass in the width of that panel
                        UpdateParentPanel(cellItemsParentPanel, width);
                        // Building the cell content recurses into CreateElements with the cell
                        // panel, which already has its width, so nested content fits the cell.
                        CreateElements(cells, cellItemsParentPanel);

                        // update and pass in the width of that grid
                        UpdateParentPanel(returnGrid, returnGrid.MaxWidth);

                        // next column
                        columncount++;
                    }

                    rowcount++;
                }
            }

            return returnGrid;
        }

        /// <summary>
        /// Create a wpf panel for a wingaeb <div> tag
        /// </summary>
        /// <param name="divElement">The element to create the panel from</param>
        /// <returns>The wpf grid</returns>
        protected override UIElement CreateDiv(MarkupElement divElement)
        {
            LVGrid returnGrid = null;

            try
            {
                if (divElement == null || !divElement.VisibleEx)
                {
                    return null;
                }

                // get the panel width from the style block of the <div>
                double panelWidth = LVItemBuilder.MaxWidthFromStyle(divElement.Style, CurrentMaxWidth);

                // set the parent panels width and its style
                returnGrid = new LVGrid();
                returnGrid.VerticalAlignment = VerticalAlignment.Center;
                returnGrid.MaxWidth = panelWidth;
                returnGrid.MinWidth = panelWidth;
                Style pStyle = new Style(typeof(Grid));

                // set all style
                WinGAEBStyle.Instance.CreateDefaultStyle(ref pStyle);
                WinGAEBStyle.Instance.ApplyWinGAEBStyle(divElement.Style, ref pStyle);

                // try to create an debug easy to read error log
                try
                {
                    returnGrid.Style = pStyle;
                }
                catch (Exception ex)
                {
                    WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, nameof(CreateDiv), ex);
                }

                // update the panels width
                UpdateParentPanel(returnGrid, panelWidth);

                // create the element into the panel
                CreateElements(divElement, returnGrid);
            }
            catch (Exception ex)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, nameof(CreateDiv), ex);
            }

            // After a failure part way through, a grid that is partly built may still be returned
            // and added.
            return returnGrid;
        }

        #region Edit/Input methods
        /// <summary>
        /// create an inline ui object ( eg an textbox ) from an inputfield tag
        /// </summary>
        /// <param name="spanElement">The element with the data to create the control from
        /// there's a bunch check to do from which tag the element originated
        /// </param>
        /// <returns>
        /// The newly created inline depending on the tag
        /// </returns>
        protected override Inline CreateSpan(MarkupElement spanElement)
        {
            Inline returnedSpan = null;
            if (spanElement == null)
            {
                return null;
            }

            if (!spanElement.VisibleEx)
            {
                return null;
            }

            // check for an editable element
            if (spanElement.GetType() == typeof(EditableMarkupElement))
            {
                try
                {
                    returnedSpan = CreateExtendedTextBox((EditableMarkupElement)spanElement);
                }
                catch (Exception ex)
                {
                    WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, nameof(CreateSpan), ex);
                }
            }
            else if (spanElement.GetType() == typeof(BidirectionalMarkupElement))
            {
                try
                {
                    returnedSpan = CreateBidirectionalTextBox((BidirectionalMarkupElement)spanElement);
                }
                catch (Exception ex)
                {
                    WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, nameof(CreateSpan), ex);
                }
            }
            else
            {
                // check for an standard span, and it does not have an width in its style block and it doesn't contain a list
                if ((spanElement.Style != null && spanElement.Style.Contains("width")) || spanElement.ContainsList)
                {
                    // create an textblock 'cos we want it to be breakable
                    try
                    {
                        TextBlock newSpan = new TextBlock() { DataContext = spanElement };
#pragma warning disable VSTHRD010 // Aufruf von Member vom JoinableTaskFactory-Member hier nicht möglich
                        Style spanStyle = new Style(typeof(TextBlock));
#pragma warning restore VSTHRD010 // Aufruf von Member vom JoinableTaskFactory-Member hier nicht möglich
                        WinGAEBStyle.Instance.CreateDefaultStyle(ref spanStyle);
                        WinGAEBStyle.Instance.ApplyWinGAEBStyle(spanElement.Style, ref spanStyle);
                        newSpan.Style = spanStyle;
                        newSpan.Text = spanElement.Content;
                        newSpan.Cursor = System.Windows.Input.Cursors.IBeam;

                        // make a new inlineuicontainer from the textblock
                        returnedSpan = new InlineUIContainer(newSpan);
                    }
                    catch (Exception ex)
                    {
                        WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, nameof(CreateSpan), ex);
                    }
                }
                else
                {
                    // check for an standard span without specific width, go simple and use run objects
                    try
                    {
#pragma warning disable VSTHRD010 // Aufruf von Member vom JoinableTaskFactory-Member hier nicht möglich
                        Run newSpan = new Run();
#pragma warning restore VSTHRD010 // Aufruf von Member vom JoinableTaskFactory-Member hier nicht möglich
                        newSpan.DataContext = spanElement;
                        Style spanStyle = new Style(typeof(Run));

                        // create a default style for the run
                        WinGAEBStyle.Instance.CreateDefaultStyle(ref spanStyle);

                        // try to create an debug easy to read error log
                        try
                        {
                            WinGAEBStyle.Instance.ApplyWinGAEBStyle(spanElement.Style, ref spanStyle);
                            newSpan.Style = spanStyle;
                        }
                        catch (Exception ex)
                        {
                            WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, nameof(CreateSpan), ex);
                        }

                        newSpan.Text = spanElement.Content;
                        newSpan.Cursor = System.Windows.Input.Cursors.IBeam;

                        returnedSpan = newSpan;
                    }
                    catch (Exception ex)
                    {
                        WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, nameof(CreateSpan), ex);
                    }
                }
            }

            return returnedSpan;
        }

        /// <summary>
        /// Creates an ExtendedTextBox for the LVViewer
        /// </summary>
        /// <param name="markupElement">The <see cref="EditableMarkupElement"/> for data context</param>
        /// <returns>The instance of the ExtendedTextBox textbox or null</returns>
        protected override Inline CreateExtendedTextBox(EditableMarkupElement markupElement)
        {
            if (markupElement == null)
            {
                return null;
            }

            // create the textbox and set its databinding
            ExtendedTextBoxDF newTextbox = new ExtendedTextBoxDF();
            newTextbox.VerticalAlignment = VerticalAlignment.Center;

            Binding textboxDataBinding = new Binding("Content");
            textboxDataBinding.Mode = BindingMode.TwoWay;
            textboxDataBinding.Source = markupElement;
            newTextbox.DataContext = markupElement;
            newTextbox.Name = markupElement.ID;

            // set its style and validation rules
            KeyValuePair<string, string> pair;
            switch (markupElement.EditType)
            {
                case EditableElementType.eNumber:
                    switch (markupElement.NumberFormat)
                    {
                        case NumberFormatType.LongCurrency:
                        case NumberFormatType.eCurrency:
                            textboxDataBinding.ValidationRules.Add(new CurrencyValidationRule());
                            // The key handler is added only for currency and long percentage
                            // boxes; the other number formats get validation only.
                            newTextbox.KeyDown += NumberBoxKeyDown;
                            break;

                        case NumberFormatType.ePercentage:
                            textboxDataBinding.ValidationRules.Add(new PercentageValidationRule());
                            break;

                        case NumberFormatType.eSignedPercentage:
                            PercentageValidationRule percentageValidationRule = new PercentageValidationRule();
                            // The long percentage accepts negative values as well, from -Max to
                            // Max.
                            percentageValidationRule.Min = percentageValidationRule.Max * -1;
                            textboxDataBinding.ValidationRules.Add(percentageValidationRule);

                            newTextbox.KeyDown += NumberBoxKeyDown;

                            break;

                        case NumberFormatType.eUInteger:
                            textboxDataBinding.ValidationRules.Add(new IntegerValidationRule());
                            break;

                        // Number formats with no case get no validation rule but still take the
                        // number edit style.
                        default: // do nothing for format "Zahl" @ DA83
                            break;
                    }

                    newTextbox.Style = Resources["NumberEditBox"] as Style;
                    break;

                case EditableElementType.eMultiline:
                    newTextbox.Style = Resources["MultiLineTextEditBox"] as Style;
                    newTextbox.CatchesEnter = true;
                    break;

                case EditableElementType.eFormula:
                    newTextbox.Style = Resources["FormulaTextEditBox"] as Style;
                    newTextbox.CatchesEnter = true;
                    textboxDataBinding.Converter = new StringEmptyConverter();
                    // The converter parameter is the placeholder text the converter uses for an
                    // empty formula value.
                    textboxDataBinding.ConverterParameter = "Formelzeile:";
                    break;

                case EditableElementType.eFormulaComment:
                    newTextbox.Style = Resources["FormulaCommentTextEditBox"] as Style;
                    break;

                case EditableElementType.eText:
                    newTextbox.Style = Resources["TextEditBox"] as Style;
                    break;

                case EditableElementType.eDate:
                    if (markupElement.NumberFormat == NumberFormatType.eDate)
                    {
                        textboxDataBinding.ValidationRules.Add(new DateValidationRule());
                    }

                    textboxDataBinding.Converter = new StringEmptyConverter();
                    // The placeholder shows the expected day.month.year input format.
                    textboxDataBinding.ConverterParameter = "TT.MM.JJJJ";
                    newTextbox.Style = Resources["TextEditBox"] as Style;
                    break;
            }

            // add the data binding to the box
            if (textboxDataBinding != null)
            {
                newTextbox.SetBinding(TextBox.TextProperty, textboxDataBinding);
            }

            // when TheLVViewer != null the textbox gets added to the jumpable textboxes list of this viewer
            if (TheLVViewer != null)
            {
                // Multiline boxes are always jumpable under a fixed field type; other boxes are
                // added only outside editable DA86 loading or when the element allows it.
                if (markupElement.EditType != EditableElementType.eMultiline)
                {
                    if (!ParserGlobals.Instance.LoadingEditableDA86 || markupElement.EditableIfX86)
                    {
                        newTextbox.GotFocus += TheLVViewer.TextBoxFocus;
                        _masterPanel.AddJumpableItem(newTextbox, markupElement.InputFieldType);
                    }
                }
                else
                {
                    newTextbox.GotFocus += TheLVViewer.TextBoxFocus;
                    _masterPanel.AddJumpableItem(newTextbox, GaebInputFieldType.BidderComment);
                }
            }

            // set the width given by the attribute
            if (FenveLin.WinGAEBStyleBase.GetKeyValuePairFromStyleString(markupElement.Style, "width", out pair)
                && double.TryParse(pair.Value.Replace("*", string.Empty).Replace("px", string.Empty).Trim(), out double textboxWidth))
            {
                newTextbox.MinWidth = textboxWidth;
                newTextbox.MaxWidth = textboxWidth;
            }

            if (markupElement.ToolTipText != null)
            {
                ToolTip tTip = new ToolTip();
                tTip.DataContext = markupElement;
                tTip.SetBinding(ToolTip.ContentProperty, "ToolTipText");
                ToolTipService.SetToolTip(newTextbox, tTip);
            }

            if (markupElement.ButtonText != null && markupElement.ButtonCommand != null)
            {
                MenuItem newMenuItem = new MenuItem();
                newMenuItem.Header = markupElement.ButtonText;
                // Only the calculate formula command is wired up; any other command name leaves
                // the menu item with no command.
                newMenuItem.Command = markupElement.ButtonCommand == "WinGAEBCustomCommands.CalculateFormula" ? WinGAEBCustomCommands.CalculateFormula : null;
                if (newTextbox.ContextMenu != null)
                {
                    newTextbox.ContextMenu.Items.Add(newMenuItem);
                }
                else
                {
                    ContextMenu newContextMenu = new ContextMenu();
                    newContextMenu.Items.Add(newMenuItem);
                    newTextbox.ContextMenu = newContextMenu;
                }
            }

            // apply styles from this textbox
            try
            {
                // A bad MaxLines or MaxLength number or an unknown enum name ends the block and is
                // logged, so style entries after the failing one are not applied.
                if (WinGAEBStyle.GetKeyValuePairFromStyleStringEx(markupElement.Style, "MaxLines", ref pair))
                {
                    newTextbox.MaxLines = int.Parse(pair.Value, CultureInfo.InvariantCulture);
                }

                if (WinGAEBStyle.GetKeyValuePairFromStyleStringEx(markupElement.Style, "MaxLength", ref pair))
                {
                    newTextbox.MaxLength = int.Parse(pair.Value, CultureInfo.InvariantCulture);
                }

                if (WinGAEBStyle.GetKeyValuePairFromStyleStringEx(markupElement.Style, "TextWrapping", ref pair))
                {
                    newTextbox.TextWrapping = (TextWrapping)Enum.Parse(typeof(TextWrapping), pair.Value);
                }

                if (WinGAEBStyle.GetKeyValuePairFromStyleStringEx(markupElement.Style, "VerticalScrollBarVisibility", ref pair))
                {
                    newTextbox.VerticalScrollBarVisibility = (ScrollBarVisibility)Enum.Parse(typeof(ScrollBarVisibility), pair.Value);
                }
            }
            catch (Exception ex)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "CreateExtendedTextBox apply address styles: ", ex);
            }

            // create binding for input with discount(%) on position-level
            if (markupElement.ValidDataParent.IsPosition && markupElement.InputFieldType == GaebInputFieldType.DiscountPercent)
            {
                Binding rabattPosTextBoxBinding = new Binding("DiscountOnPositionLevelAllowed");
                rabattPosTextBoxBinding.Mode = BindingMode.OneWay;
                rabattPosTextBoxBinding.Source = WinGAEBGlobals.Instance.GlobalCopyProtection;
                newTextbox.SetBinding(UIElement.IsEnabledProperty, rabattPosTextBoxBinding);
            }

            return new InlineUIContainer(newTextbox);
        }

        /// <summary>
        /// Creates the readonly textbox
        /// </summary>
        /// <param name="markupElement">The <see cref="BidirectionalMarkupElement"/> for data context</param>
        /// <returns>The instance of the ExtendedTextBox textbox or null</returns>
        private static Inline CreateBidirectionalTextBox(BidirectionalMarkupElement markupElement)
        {
            BindableRun newBoundRun;

            // if we want to preserve width and linebreak at all it needs to be reachable via a wpf control, run didn't warp
            if (markupElement?.Style?.StartsWith("width") == true)
            {
                TextBlock resBindTextBlock = new TextBlock() { DataContext = markupElement };
#pragma warning disable VSTHRD010 // Aufruf von Member vom JoinableTaskFactory-Member hier nicht möglich
                Style style = new Style(typeof(TextBlock));
#pragma warning restore VSTHRD010 // Aufruf von Member vom JoinableTaskFactory-Member hier nicht möglich
                WinGAEBStyle.Instance.CreateDefaultStyle(ref style);
                WinGAEBStyle.Instance.ApplyWinGAEBStyle(markupElement.Style, ref style);
                resBindTextBlock.Style = style;

                resBindTextBlock.Text = markupElement.Content;
                resBindTextBlock.Cursor = System.Windows.Input.Cursors.IBeam;

                // make a new inlineuicontainer from the textblock
                return new InlineUIContainer(resBindTextBlock);
            }

            // edit menu 11.4 5.4 sum etc
            newBoundRun = new BindableRun();
            newBoundRun.DataContext = markupElement;
            newBoundRun.Name = markupElement.ID;
#pragma warning disable VSTHRD010 // Aufruf von Member vom JoinableTaskFactory-Member hier nicht möglich
            Style styleB = new Style(typeof(BindableRun));
#pragma warning restore VSTHRD010 // Aufruf von Member vom JoinableTaskFactory-Member hier nicht möglich
            WinGAEBStyle.Instance.CreateDefaultStyle(ref styleB);
            WinGAEBStyle.Instance.ApplyWinGAEBStyle(markupElement.Style, ref styleB);
            newBoundRun.Style = styleB;

            Binding runDataBinding = new Binding("Content");
            runDataBinding.Mode = BindingMode.TwoWay;
            runDataBinding.Source = markupElement;
            if (runDataBinding != null)
            {
                newBoundRun.SetBinding(BindableRun.BoundTextProperty, runDataBinding);
            }

            // add tooltip to bindable run aka data element
            if (markupElement.ToolTipText != null)
            {
                ToolTip tTipB = new ToolTip();
                tTipB.DataContext = markupElement;
                tTipB.SetBinding(ToolTip.ContentProperty, "ToolTipText");
                ToolTipService.SetToolTip(newBoundRun, tTipB);
            }

            // exception copy string in tool, the only run element that can actively born focus != InputField
            if (markupElement.NumberFormat == NumberFormatType.eCurrency)
            {
                newBoundRun.Focusable = true;
            }

            return newBoundRun;
        }

        /// <summary>
        /// Create an bidirectional textblock for a suffix
        /// </summary>
        /// <param name="markupElement">The markup element with the needed data.</param>
        /// <returns>The textblock of type Inline</returns>
        private static Inline CreateBoxSuffix(BidirectionalMarkupElement markupElement)
        {
            if (markupElement == null)
            {
                return null;
            }

            Inline newTextBox;
            switch (markupElement.NumberFormat)
            {
                case NumberFormatType.eCurrency:

                    // create an textbox (textblock for breakline support)
                    BindableRun runSuffix = new BindableRun();
                    runSuffix.DataContext = markupElement;
                    runSuffix.Name = markupElement.ID;
#pragma warning disable VSTHRD010 // Aufruf von Member vom JoinableTaskFactory-Member hier nicht möglich
                    Style style = new Style(typeof(BindableRun));
#pragma warning restore VSTHRD010 // Aufruf von Member vom JoinableTaskFactory-Member hier nicht möglich
                    WinGAEBStyle.Instance.CreateDefaultStyle(ref style);
                    WinGAEBStyle.Instance.ApplyWinGAEBStyle(markupElement.Style, ref style);
                    runSuffix.Style = style;

                    // A currency suffix is bound to CurrencyShortest instead of the content, so it
                    // shows the currency next to the value.
                    Binding runDataBinding = new Binding("CurrencyShortest");
                    runDataBinding.Mode = BindingMode.TwoWay;
                    runDataBinding.Source = markupElement;
                    if (runDataBinding != null)
                    {
                        runSuffix.SetBinding(BindableRun.BoundTextProperty, runDataBinding);
                    }

                    // exception copy string in tool, the only run element that can actively born focus != InputField
                    runSuffix.Focusable = true;

                    newTextBox = runSuffix;
                    break;

                // Long currency gets no suffix.
                case NumberFormatType.LongCurrency:
                    newTextBox = null;
                    break;

                case NumberFormatType.ePercentage:
                case NumberFormatType.eSignedPercentage:
                    Run newRun = new Run();
#pragma warning disable VSTHRD010 // Aufruf von Member vom JoinableTaskFactory-Member hier nicht möglich
                    Style styleR = new Style(typeof(Run));
#pragma warning restore VSTHRD010 // Aufruf von Member vom JoinableTaskFactory-Member hier nicht möglich
                    WinGAEBStyle.Instance.CreateDefaultStyle(ref styleR);
                    WinGAEBStyle.Instance.ApplyWinGAEBStyle(markupElement.Style, ref styleR);
                    newRun.Style = styleR;
                    // Percent formats get a fixed " %" suffix with the element's own style.
                    newRun.Text = " %";
                    newTextBox = newRun;
                    break;

                default:
                    newTextBox = null;
                    break;
            }

            return newTextBox;
        }
        #endregion

        #region Button/Checkbox methods
        /// <summary>
        /// Creates the clickable controls
        /// </summary>
        /// <param name="buttonElement">
        /// The <see cref="MarkupElement"/> to read the data from
        /// </param>
        /// <returns>The actinally created <see cref="UIElement"/></returns>
        private UIElement CreateButton(MarkupElement buttonElement)
        {
            // Buttons and checkboxes are only created inside a viewer; with no viewer, or an
            // element of another type, null is returned and CreateElements skips it.
            if (!buttonElement.VisibleEx || TheLVViewer == null)
            {
                return null;
            }

            ButtonMarkupElement button = buttonElement as ButtonMarkupElement;
            Button result = null;
            if (button != null)
            {
                result = new Button()
                {
                    DataContext = buttonElement,
                    Background = SystemColors.ControlBrush,
                    Content = button.Content
                };
                result.Click += button.ButtonEventHandler;
            }

            return result;
        }

        /// <summary>
        /// Creates the clickable controls
        /// </summary>
        /// <param name="markupElement">
        /// The <see cref="MarkupElement"/> to read the data from
        /// </param>
        /// <returns>The actinally created <see cref="UIElement"/></returns>
        private UIElement CreateCheckbox(MarkupElement markupElement)
        {
            if (!markupElement.VisibleEx || TheLVViewer == null)
            {
                return null;
            }

            CheckBox result = null;

            CheckboxMarkupElement chkBoxElement = markupElement as CheckboxMarkupElement;
            if (chkBoxElement != null)
            {
                result = new CheckBox()
                {
                    DataContext = markupElement,
                    Background = SystemColors.ControlBrush,
                    Content = chkBoxElement.Content,
                    IsChecked = chkBoxElement.IsInitiallyChecked
                };
                result.Checked += chkBoxElement.CheckedEventHandler;
                result.Unchecked += chkBoxElement.UncheckedEventHandler;
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Create a wpf object of type Run for a link element
        /// </summary>
        /// <param name="linkElement">The markup element containing the item needed for the link object</param>
        /// <returns>A wpf object of type <see cref="UIElement"/></returns>
        protected override Inline CreateLink(MarkupElement linkElement)
        {
            if (linkElement == null || !linkElement.VisibleEx)
            {
                return null;
            }

            // create the link
#pragma warning disable VSTHRD010 // Aufruf von Member vom JoinableTaskFactory-Member hier nicht möglich
            Run theLink = new Run() { DataContext = linkElement };
#pragma warning restore VSTHRD010 // Aufruf von Member vom JoinableTaskFactory-Member hier nicht möglich
            theLink.MouseLeftButtonDown += LinkEventHandler;
            theLink.MouseRightButtonDown += LinkRightClickEventHandler;
            theLink.Text = linkElement.Content;

            // apply stlye
            theLink.Style = Resources["LinkRun"] as Style;

            return theLink;
        }

        /// <summary>
        /// Create a wpf style grid for the <ul> and <ol> lists
        /// </summary>
        /// <param name="listElement">The markup element containing the items</param>
        /// <returns>A filled <see cref="Grid"/></returns>
        protected override UIElement CreateList(MarkupElement listElement)
        {
            if (listElement == null)
            {
                return null;
            }

            Grid listGrid = new Grid()
            {
                VerticalAlignment = VerticalAlignment.Top
            };

            double bulletY = 20;

            // create the column definition for the bullet column
            GridLength firstColWidth = new GridLength(bulletY, GridUnitType.Pixel);
            // The bullet column width is taken out of MaxWidth for the nested content and given
            // back at the end of the method, so it must stay balanced with the addition below.
            MaxWidth -= bulletY;

            // create the second column
            GridLength secondColWidth = new GridLength(MaxWidth, GridUnitType.Pixel);
            ColumnDefinition bulletPointColumn = new ColumnDefinition();
            ColumnDefinition listContentColumn = new ColumnDefinition();
            bulletPointColumn.Width = firstColWidth;
            listContentColumn.Width = secondColWidth;

            listGrid.ColumnDefinitions.Add(bulletPointColumn);
            listGrid.ColumnDefinitions.Add(listContentColumn);

            // figure out which bullet type should be used
            string bulletType = "disc";
            if (listElement.Type == ElementType.ol)
            {
                bulletType = "decimal";
            }

            // check the style for an alternative list style
            KeyValuePair<string, string> pair;
            if (FenveLin.WinGAEBStyleBase.GetKeyValuePairFromStyleString(listElement.Style, "list-style", out pair))
            {
                bulletType = pair.Value;
            }

            // add a row definition to the grid for each list item
            for (int rowAdds = -1; rowAdds < listElement.Children.Count; rowAdds++)
            {
                RowDefinition newRowDefinition = new RowDefinition();
                listGrid.RowDefinitions.Add(newRowDefinition);
            }

            // Items start in row 1, since row 0 is kept for the text that came before the list.
            int rowToFill = 1;
            int numbersCounter = 1;

            // check if we have an ordered list to get the start integer
            if (listElement.Type == ElementType.ol)
            {
                ListMarkupElement theList = listElement as ListMarkupElement;
                if (theList != null && !string.IsNullOrWhiteSpace(theList.StartValue) && int.TryParse(theList.StartValue, out int theStart))
                {
                    numbersCounter = theStart;
                }
            }

            // fill the list of bullets and items
            foreach (MarkupElement listItem in listElement.Children)
            {
                // add the bullet
                TextBlock bullet = LVItemBuilder.BuildBullet(bulletType, numbersCounter);

                listGrid.Children.Add(bullet);
                Grid.SetRow(bullet, rowToFill);
                Grid.SetColumn(bullet, 0);

                // add the list item content to its own stackpanel within the second grid column
                StackPanel markupElementListItemsContainer = new StackPanel();
                markupElementListItemsContainer.MaxWidth = MaxWidth;
                markupElementListItemsContainer.Orientation = Orientation.Horizontal;
                markupElementListItemsContainer.VerticalAlignment = VerticalAlignment.Top;
                markupElementListItemsContainer.HorizontalAlignment = HorizontalAlignment.Left;
                listGrid.Children.Add(markupElementListItemsContainer);
                Grid.SetRow(markupElementListItemsContainer, rowToFill);
                Grid.SetColumn(markupElementListItemsContainer, 1);

                UpdateParentPanel(listGrid, MaxWidth);
                CreateElements(listItem, markupElementListItemsContainer);

                UpdateParentPanel(markupElementListItemsContainer, MaxWidth);

                rowToFill++;
                numbersCounter++;
            }

            // Gives the bullet width back to MaxWidth, undoing the subtraction above; an exception
            // thrown between the two would leave MaxWidth narrowed.
            MaxWidth += bulletY;
            return listGrid;
        }

        /// <summary>
        /// Create a list of Grids for the <ul> and <ol> lists container
        /// </summary>
        /// <param name="listElement">
        /// The main list <see cref="MarkupElement"/> containing the items
        /// </param>
        /// <returns>
        /// A list of four <see cref="Grid"/>, static ammount to prevent loading slow down & a list too big
        /// </returns>
        protected override List<UIElement> CreateLists(MarkupElement listElement)
        {
            List<UIElement> returnList = new List<UIElement>();

            // nothing to do
            if (listElement?.Children == null || listElement.Children.Count <= 0)
            {
                return returnList;
            }

            // the start counter for the ordered lists
            int listNumbers = 1;

            // create four grids of listitems
            int childCount = listElement.Children.Count;
            int gridCount = Math.Min(4, childCount);

            // the index of the grid we are filling currently
            int idxOfGrid = 0;

            // the amount of children each list should have, has after 4 lists to have all of them inserted
            int itemsPerGrid = listElement.Children.Count / gridCount;
            // The remainder left after the even split, e.g. 10 - 2 * 4 = 2 items, which go into a
            // fifth grid; childCount is at least 1 here, so gridCount is never zero.
            int itemsLeft = childCount - (itemsPerGrid * gridCount);

            // check for a ordered type list and get the start integer
            if (listElement.Type == ElementType.ol)
            {
                ListMarkupElement theList = listElement as ListMarkupElement;
                if (theList != null && !string.IsNullOrWhiteSpace(theList.StartValue) && int.TryParse(theList.StartValue, out int listStart))
                {
                    listNumbers = listStart;
                }
            }

            // fill each grid
            while (idxOfGrid < gridCount)
            {
                // listNumbers is passed by ref so ordered numbering carries on across the grids
                // instead of restarting at each one.
                returnList.Add(BuildAndFillOneGrid(listElement, ref listNumbers, idxOfGrid * itemsPerGrid, itemsPerGrid));

                // raise counter to fill next grid
                idxOfGrid++;
            }

            // anything to left in case we did not have 4 children to table up
            if (itemsLeft > 0)
            {
                // After the loop idxOfGrid equals gridCount, so the leftover grid starts right
                // after the last evenly filled item, e.g. at index 4 * 2 = 8 for 10 children.
                returnList.Add(BuildAndFillOneGrid(listElement, ref listNumbers, idxOfGrid * itemsPerGrid, itemsLeft));
            }

            return returnList;
        }

        /// <summary>
        /// Create one grid for filling a list
        /// </summary>
        /// <param name="listElement">The actual list <see cref="MarkupElement"/></param>
        /// <param name="rowIdxForNumbering">Startvalue reference in case it is a ordered list</param>
        /// <param name="startIndex">The start index from the children of the list to start with</param>
        /// <param name="rowCount">How many children to fill in</param>
        /// <returns>A filled <see cref="Grid"/></returns>
        protected override UIElement BuildAndFillOneGrid(MarkupElement listElement, ref int rowIdxForNumbering, int startIndex, int rowCount)
        {
            Grid listGrid = new Grid()
            {
                VerticalAlignment = VerticalAlignment.Top
            };

            // create the column definition for the bullet column
            GridLength firstColWidth = new GridLength(20, GridUnitType.Pixel);
            // The 20 pixel bullet column is taken out of the shared MaxWidth while this grid is
            // built, and nested CreateElements calls see the reduced width; this method never adds
            // it back, so each grid built in a row narrows MaxWidth by another 20 until the caller
            // restores it.
            MaxWidth -= 20;

            // create the second column
            GridLength secondColWidth = new GridLength(MaxWidth, GridUnitType.Pixel);
            ColumnDefinition bulletPointColumn = new ColumnDefinition() { Width = firstColWidth };
            listGrid.ColumnDefinitions.Add(bulletPointColumn);

            ColumnDefinition listContentColumn = new ColumnDefinition() { Width = secondColWidth };
            listGrid.ColumnDefinitions.Add(listContentColumn);

            // figure out which bullet type should be used
            string bulletType = "disc";

            if (listElement != null && listElement.Type == ElementType.ol)
            {
                bulletType = "decimal";
            }

            // check the style for an alternative list style
            KeyValuePair<string, string> pair;
            // A list-style entry in the style overrides the disc or decimal default, whatever the
            // list type.
            if (FenveLin.WinGAEBStyleBase.GetKeyValuePairFromStyleString(listElement.Style, "list-style", out pair))
            {
                bulletType = pair.Value;
            }

            // add a row definition to the grid for each list item
            for (int rowAdds = 0; rowAdds < rowCount; rowAdds++)
            {
                RowDefinition newRowDefinition = new RowDefinition();
                listGrid.RowDefinitions.Add(newRowDefinition);
            }

            for (int fillRow = 0; fillRow < rowCount; fillRow++)
            {
                // startIndex plus rowCount must stay within the children; CreateLists keeps to
                // that by construction.
                MarkupElement listItem = listElement.Children[startIndex + fillRow];

                // add the bullet
                TextBlock bullet = LVItemBuilder.BuildBullet(bulletType, rowIdxForNumbering);

                listGrid.Children.Add(bullet);
                Grid.SetRow(bullet, fillRow);
                Grid.SetColumn(bullet, 0);

                // add the list item content to its own stackpanel within the second grid column
                StackPanel markupElementListItemsContainer = new StackPanel();
                markupElementListItemsContainer.MaxWidth = MaxWidth;
                markupElementListItemsContainer.Orientation = Orientation.Horizontal;
                markupElementListItemsContainer.VerticalAlignment = VerticalAlignment.Top;
                markupElementListItemsContainer.HorizontalAlignment = HorizontalAlignment.Left;
                listGrid.Children.Add(markupElementListItemsContainer);
                Grid.SetRow(markupElementListItemsContainer, fillRow);
                Grid.SetColumn(markupElementListItemsContainer, 1);

                UpdateParentPanel(listGrid, MaxWidth);
                CreateElements(listItem, markupElementListItemsContainer);

                UpdateParentPanel(markupElementListItemsContainer, MaxWidth);

                // Advanced per item, not per grid, so the next grid goes on with the following
                // number.
                rowIdxForNumbering++; // raise counter for next ordered number
            }

            return listGrid;
        }
    }
}
