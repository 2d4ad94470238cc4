using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FenveLin;
using FenveLin.Tools;

namespace PrintDll
{
    /// <summary>
    /// Builds the visuals of one item (a MarkupElement) into its panel. This is the read-only form
    /// used for printing; the list view derives from it and overrides the Create methods for the
    /// editable form.
    /// </summary>
    public class LVItemBuilder
    {
        // Fields
        protected ResourceDictionary _resources = new ResourceDictionary();
        protected LVItemPanel _masterPanel;

        private string _name = "";
        private double _minWidth;
        private double _maxWidth;
        private double _currentMaxWidth;
        // Set when the item being built holds a page break
        private bool _pageBreak;
        // Lists higher than a part of this are given a scroll bar by the list view.
        private double _maxHeight = SystemParameters.PrimaryScreenHeight;

        // Width of the bullet column of a list
        private const double _bulletWidth = 20d;

        // The style names of the markup that are taken over, with their WPF property and values
        private static List<GAEBWPFStyleInfo> _styleInfos = CreateStyleInfos();

        public LVItemBuilder()
        {
        }

        #region Properties
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public double MinWidth
        {
            get { return _minWidth; }
            set { _minWidth = value; }
        }

        /// <summary>
        /// The width of an item panel; lists narrow it by their bullet column while they are built.
        /// </summary>
        public double MaxWidth
        {
            get { return _maxWidth; }
            set { _maxWidth = value; }
        }

        public double MaxHeight
        {
            get { return _maxHeight; }
            set { _maxHeight = value; }
        }

        /// <summary>
        /// The width of the panel that is being filled, as given to the last UpdateParentPanel.
        /// </summary>
        public double CurrentMaxWidth
        {
            get { return _currentMaxWidth; }
        }

        public ResourceDictionary Resources
        {
            get { return _resources; }
            set { _resources = value; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Builds the visuals of markupElement into parentPanel. A page break in the markup throws
        /// PageBreakException once the whole item is built, so the page breaks after the item.
        /// </summary>
        public void CreateElementPanel(MarkupElement markupElement, Panel parentPanel)
        {
            // The input fields of the item are registered with the item's panel.
            _masterPanel = parentPanel as LVItemPanel;
            _pageBreak = false;
            CreateElements(markupElement, parentPanel);

            if (_pageBreak)
            {
                throw new PageBreakException();
            }
        }

        /// <summary>
        /// Makes width the width that the following elements are built for, and returns the height
        /// the panel needs at that width.
        /// </summary>
        public double UpdateParentPanel(Panel parentPanel, double width)
        {
            _currentMaxWidth = width;
            parentPanel.Measure(new Size(width, double.PositiveInfinity));
            return parentPanel.DesiredSize.Height;
        }

        /// <summary>
        /// The width from the "width" entry of a style ("120", "120px" or "50%"), never more than
        /// maxWidth; without one, maxWidth.
        /// </summary>
        public static double MaxWidthFromStyle(string style, double maxWidth)
        {
            double width = maxWidth;
            KeyValuePair<string, string> pair;
            if (WinGAEBStyleBase.GetKeyValuePairFromStyleString(style, "width", out pair))
            {
                string value = pair.Value.Replace("px", string.Empty).Trim();
                double styleWidth;
                if (value.EndsWith("%") && double.TryParse(value.TrimEnd('%'), NumberStyles.Float, CultureInfo.InvariantCulture, out styleWidth))
                {
                    width = maxWidth * styleWidth / 100d;
                }
                else if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out styleWidth) && styleWidth > 0)
                {
                    width = styleWidth;
                }
            }

            return Math.Min(width, maxWidth);
        }

        /// <summary>
        /// The bullet of a list item for a css list style: "decimal" gives "3.", "none" nothing,
        /// "circle" and "square" their signs, anything else a disc.
        /// </summary>
        public static TextBlock BuildBullet(string bulletType, int number)
        {
            TextBlock bullet = new TextBlock();
            bullet.VerticalAlignment = VerticalAlignment.Top;

            switch (bulletType)
            {
                case "decimal":
                    bullet.Text = number.ToString(CultureInfo.CurrentCulture) + ".";
                    break;

                case "none":
                    bullet.Text = "";
                    break;

                case "circle":
                    bullet.Text = "\u25E6";
                    break;

                case "square":
                    bullet.Text = "\u25AA";
                    break;

                default:
                    bullet.Text = "\u2022";
                    break;
            }

            return bullet;
        }
        #endregion

        #region Element creation
        /// <summary>
        /// Creates the visuals of the children of markupElement in parentPanel. Inline elements
        /// that follow each other share one wrapped text block; block elements stand below it.
        /// </summary>
        protected virtual void CreateElements(MarkupElement markupElement, Panel parentPanel)
        {
            // defines the container for the inline items of the given markupElement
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

                // create the inline container if needed
                if (markupElementListItemsContainer == null
                    && (element.Type == ElementType.br
                        || element.Type == ElementType.span
                        || element.Type == ElementType.button
                        || element.Type == ElementType.checkbox
                        || element.Type == ElementType.Image
                        || element.Type == ElementType.link))
                {
                    markupElementListItemsContainer = new TextBlock();
                    markupElementListItemsContainer.TextWrapping = TextWrapping.Wrap;
                    markupElementListItemsContainer.MinWidth = CurrentMaxWidth;
                    markupElementListItemsContainer.MaxWidth = CurrentMaxWidth;
                    parentPanel.Children.Add(markupElementListItemsContainer);
                }

                switch (element.Type)
                {
                    case ElementType.br:
                        markupElementListItemsContainer.Inlines.Add(new LineBreak());
                        break;

                    // buttons and checkboxes are printed as their text
                    case ElementType.span:
                    case ElementType.button:
                    case ElementType.checkbox:
                        Inline spanAsInline = CreateSpan(element);
                        if (spanAsInline != null)
                        {
                            markupElementListItemsContainer.Inlines.Add(spanAsInline);

                            Inline suffix = CreateBoxSuffix(element as BidirectionalMarkupElement);
                            if (suffix != null)
                            {
                                markupElementListItemsContainer.Inlines.Add(suffix);
                            }
                        }

                        break;

                    case ElementType.Image:
                        UIElement imageUIElement = CreateImage(element);
                        if (imageUIElement != null)
                        {
                            markupElementListItemsContainer.Inlines.Add(imageUIElement);
                        }

                        break;

                    case ElementType.link:
                        Inline linkAsRun = CreateLink(element);
                        if (linkAsRun != null)
                        {
                            markupElementListItemsContainer.Inlines.Add(linkAsRun);
                        }

                        break;

                    case ElementType.pbr:
                        _pageBreak = true;
                        break;

                    case ElementType.Root:
                    case ElementType.div:
                    case ElementType.p:
                    case ElementType.li:
                        UIElement divAsPanel = CreateDiv(element);
                        if (divAsPanel != null)
                        {
                            // inline elements after the div open a new container below it
                            markupElementListItemsContainer = null;
                            parentPanel.Children.Add(divAsPanel);
                            UpdateParentPanel(parentPanel, parentPanel.MaxWidth);
                        }

                        break;

                    case ElementType.table:
                        UIElement table = CreateTable(element);
                        if (table != null)
                        {
                            markupElementListItemsContainer = null;
                            parentPanel.Children.Add(table);
                            UpdateParentPanel(parentPanel, parentPanel.MaxWidth);
                        }

                        break;

                    case ElementType.ol:
                    case ElementType.ul:
                        // a list has no width in its style, it takes the width of its panel
                        double oldMaxWidth = MaxWidth;
                        MaxWidth = parentPanel.MaxWidth;

                        foreach (UIElement listGrid in CreateLists(element))
                        {
                            parentPanel.Children.Add(listGrid);
                        }

                        markupElementListItemsContainer = null;
                        MaxWidth = oldMaxWidth;
                        UpdateParentPanel(parentPanel, parentPanel.MaxWidth);
                        break;
                }
            }
        }

        /// <summary>
        /// Creates a grid for a table. The first child gives the columns (widths in pixels or
        /// "n*" shares; columns without a width share what is left), the visible rows become the
        /// rows, and cells can span columns with "span:n".
        /// </summary>
        protected virtual UIElement CreateTable(MarkupElement inputTable)
        {
            if (inputTable == null || !inputTable.VisibleEx || inputTable.Children.Count < 1)
            {
                return null;
            }

            LVGrid returnGrid = new LVGrid();
            Thickness margin = ThicknessFromStyle(inputTable.Style, "margin");
            double tableWidth = Math.Max(0d, CurrentMaxWidth - margin.Left - margin.Right);
            returnGrid.Margin = margin;
            returnGrid.MaxWidth = tableWidth;
            returnGrid.MinWidth = tableWidth;
            returnGrid.DataContext = inputTable;

            // fixed widths and shares of the columns
            List<double> fixedWidths = new List<double>();
            List<double> shares = new List<double>();
            double sumFixedWidths = 0d;
            double sumShares = 0d;
            foreach (MarkupElement column in inputTable.Children[0].Children)
            {
                double fixedWidth = 0d;
                double share = 1d;
                KeyValuePair<string, string> pair;
                if (WinGAEBStyleBase.GetKeyValuePairFromStyleString(column.Style, "width", out pair))
                {
                    string value = pair.Value.Replace("px", string.Empty).Trim();
                    if (!value.EndsWith("*") && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out fixedWidth) && fixedWidth > 0)
                    {
                        share = 0d;
                    }
                    else if (!double.TryParse(value.TrimEnd('*'), NumberStyles.Float, CultureInfo.InvariantCulture, out share) || share <= 0)
                    {
                        share = 1d;
                    }
                }

                fixedWidths.Add(share > 0 ? 0d : fixedWidth);
                shares.Add(share);
                sumFixedWidths += share > 0 ? 0d : fixedWidth;
                sumShares += share;
            }

            double restWidth = Math.Max(0d, tableWidth - sumFixedWidths);
            for (int col = 0; col < fixedWidths.Count; col++)
            {
                double width = shares[col] > 0 ? restWidth * shares[col] / sumShares : fixedWidths[col];
                returnGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(width, GridUnitType.Pixel) });
            }

            // go through all visible rows
            int rowcount = 0;
            foreach (MarkupElement row in inputTable.Children)
            {
                if (row.Type != ElementType.tr || !row.VisibleEx)
                {
                    continue;
                }

                returnGrid.RowDefinitions.Add(new RowDefinition());

                int columncount = 0;
                foreach (MarkupElement cell in row.Children)
                {
                    // cells beyond the columns of the first row have no place
                    if (columncount >= returnGrid.ColumnDefinitions.Count)
                    {
                        break;
                    }

                    int colspan = 1;
                    KeyValuePair<string, string> pair;
                    if (!WinGAEBStyleBase.GetKeyValuePairFromStyleString(cell.Style, "colspan", out pair) || !int.TryParse(pair.Value, out colspan) || colspan < 1)
                    {
                        colspan = 1;
                    }

                    colspan = Math.Min(colspan, returnGrid.ColumnDefinitions.Count - columncount);
                    double width = 0d;
                    for (int colForWidth = columncount; colForWidth < columncount + colspan; colForWidth++)
                    {
                        width += returnGrid.ColumnDefinitions[colForWidth].Width.Value;
                    }

                    Border border = new Border();
                    border.BorderThickness = ThicknessFromStyle(cell.Style, "border");
                    border.BorderBrush = Brushes.Black;

                    StackPanel cellItemsParentPanel = new StackPanel();
                    cellItemsParentPanel.Orientation = Orientation.Vertical;
                    cellItemsParentPanel.VerticalAlignment = VerticalAlignment.Top;
                    cellItemsParentPanel.Margin = ThicknessFromStyle(cell.Style, "margin");
                    width = Math.Max(0d, width - cellItemsParentPanel.Margin.Left - cellItemsParentPanel.Margin.Right
                        - border.BorderThickness.Left - border.BorderThickness.Right);
                    cellItemsParentPanel.MaxWidth = width;
                    cellItemsParentPanel.MinWidth = width;
                    ApplyStyle(cellItemsParentPanel, cell.Style);
                    border.Child = cellItemsParentPanel;

                    returnGrid.Children.Add(border);
                    Grid.SetRow(border, rowcount);
                    Grid.SetColumn(border, columncount);
                    Grid.SetColumnSpan(border, colspan);

                    UpdateParentPanel(cellItemsParentPanel, width);
                    CreateElements(cell, cellItemsParentPanel);

                    columncount += colspan;
                }

                rowcount++;
            }

            UpdateParentPanel(returnGrid, tableWidth);
            return returnGrid;
        }

        /// <summary>
        /// Creates a panel for a div or paragraph, as wide as its style says, and its children in it.
        /// </summary>
        protected virtual UIElement CreateDiv(MarkupElement divElement)
        {
            if (divElement == null || !divElement.VisibleEx)
            {
                return null;
            }

            StackPanel returnPanel = new StackPanel();
            returnPanel.Orientation = Orientation.Vertical;
            returnPanel.Margin = ThicknessFromStyle(divElement.Style, "margin");
            double panelWidth = Math.Max(0d, MaxWidthFromStyle(divElement.Style, CurrentMaxWidth) - returnPanel.Margin.Left - returnPanel.Margin.Right);
            returnPanel.MaxWidth = panelWidth;
            returnPanel.MinWidth = panelWidth;
            ApplyStyle(returnPanel, divElement.Style);

            UpdateParentPanel(returnPanel, panelWidth);
            CreateElements(divElement, returnPanel);
            return returnPanel;
        }

        /// <summary>
        /// Creates the text of a span; an input field becomes a read-only text box, and a span with
        /// a width becomes a wrapping text block of that width.
        /// </summary>
        protected virtual Inline CreateSpan(MarkupElement spanElement)
        {
            if (spanElement == null || !spanElement.VisibleEx)
            {
                return null;
            }

            if (spanElement is EditableMarkupElement)
            {
                return CreateExtendedTextBox((EditableMarkupElement)spanElement);
            }

            KeyValuePair<string, string> pair;
            if (WinGAEBStyleBase.GetKeyValuePairFromStyleString(spanElement.Style, "width", out pair))
            {
                TextBlock newTextBlock = new TextBlock() { DataContext = spanElement };
                newTextBlock.Text = spanElement.Content;
                newTextBlock.TextWrapping = TextWrapping.Wrap;
                newTextBlock.Width = MaxWidthFromStyle(spanElement.Style, CurrentMaxWidth);
                ApplyStyle(newTextBlock, spanElement.Style);
                return new InlineUIContainer(newTextBlock);
            }

            Run newSpan = new Run(spanElement.Content) { DataContext = spanElement };
            ApplyStyle(newSpan, spanElement.Style);
            return newSpan;
        }

        /// <summary>
        /// Creates a read-only ExtendedTextBox with the content of an input field, in the print
        /// style of its kind.
        /// </summary>
        protected virtual Inline CreateExtendedTextBox(EditableMarkupElement markupElement)
        {
            if (markupElement == null)
            {
                return null;
            }

            ExtendedTextBox newTextbox = new ExtendedTextBox();
            newTextbox.DataContext = markupElement;
            newTextbox.VerticalAlignment = VerticalAlignment.Center;
            newTextbox.IsReadOnly = true;
            newTextbox.Text = markupElement.Content;

            switch (markupElement.EditType)
            {
                case EditableElementType.eNumber:
                    newTextbox.Style = Resources["NumberEditBox"] as Style;
                    break;

                case EditableElementType.eMultiline:
                    newTextbox.Style = Resources["MultiLineTextEditBox"] as Style;
                    break;

                default:
                    newTextbox.Style = Resources["TextEditBox"] as Style;
                    break;
            }

            // set the width given by the style
            KeyValuePair<string, string> pair;
            if (WinGAEBStyleBase.GetKeyValuePairFromStyleString(markupElement.Style, "width", out pair))
            {
                double textboxWidth = MaxWidthFromStyle(markupElement.Style, CurrentMaxWidth);
                newTextbox.MinWidth = textboxWidth;
                newTextbox.MaxWidth = textboxWidth;
            }

            return new InlineUIContainer(newTextbox);
        }

        /// <summary>
        /// Creates a run with the text of a link; links hidden in print give null.
        /// </summary>
        protected virtual Inline CreateLink(MarkupElement linkElement)
        {
            if (linkElement == null || !linkElement.VisibleEx || (linkElement as NavigationMarkupElement)?.HideInPrint == true)
            {
                return null;
            }

            Run theLink = new Run(linkElement.Content) { DataContext = linkElement };
            theLink.Style = Resources["LinkRun"] as Style;
            return theLink;
        }

        /// <summary>
        /// Creates one grid with all items of an ol or ul list, numbered from its start value.
        /// </summary>
        protected virtual UIElement CreateList(MarkupElement listElement)
        {
            if (listElement == null)
            {
                return null;
            }

            int numbersCounter = 1;
            ListMarkupElement theList = listElement as ListMarkupElement;
            int theStart;
            if (theList != null && int.TryParse(theList.StartValue, out theStart))
            {
                numbersCounter = theStart;
            }

            return BuildAndFillOneGrid(listElement, ref numbersCounter, 0, listElement.Children.Count);
        }

        /// <summary>
        /// Creates the grids of a list; a printed list is one grid.
        /// </summary>
        protected virtual List<UIElement> CreateLists(MarkupElement listElement)
        {
            List<UIElement> returnList = new List<UIElement>();
            UIElement listGrid = CreateList(listElement);
            if (listGrid != null)
            {
                returnList.Add(listGrid);
            }

            return returnList;
        }

        /// <summary>
        /// Creates a grid of rowCount list items from startIndex on: the bullet in the first
        /// column, the item in the second. rowIdxForNumbering goes on with each item.
        /// </summary>
        protected virtual UIElement BuildAndFillOneGrid(MarkupElement listElement, ref int rowIdxForNumbering, int startIndex, int rowCount)
        {
            Grid listGrid = new Grid();
            listGrid.VerticalAlignment = VerticalAlignment.Top;

            // the bullet column is taken from the width of the items while they are built
            MaxWidth -= _bulletWidth;
            listGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(_bulletWidth, GridUnitType.Pixel) });
            listGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(Math.Max(0d, MaxWidth), GridUnitType.Pixel) });

            // figure out which bullet type should be used
            string bulletType = listElement.Type == ElementType.ol ? "decimal" : "disc";
            KeyValuePair<string, string> pair;
            if (WinGAEBStyleBase.GetKeyValuePairFromStyleString(listElement.Style, "list-style", out pair))
            {
                bulletType = pair.Value;
            }

            for (int fillRow = 0; fillRow < rowCount; fillRow++)
            {
                listGrid.RowDefinitions.Add(new RowDefinition());

                TextBlock bullet = BuildBullet(bulletType, rowIdxForNumbering);
                listGrid.Children.Add(bullet);
                Grid.SetRow(bullet, fillRow);
                Grid.SetColumn(bullet, 0);

                StackPanel listItemPanel = new StackPanel();
                listItemPanel.Orientation = Orientation.Vertical;
                listItemPanel.MaxWidth = Math.Max(0d, MaxWidth);
                listGrid.Children.Add(listItemPanel);
                Grid.SetRow(listItemPanel, fillRow);
                Grid.SetColumn(listItemPanel, 1);

                UpdateParentPanel(listItemPanel, listItemPanel.MaxWidth);
                CreateElements(listElement.Children[startIndex + fillRow], listItemPanel);

                rowIdxForNumbering++;
            }

            MaxWidth += _bulletWidth;
            return listGrid;
        }

        /// <summary>
        /// Creates an image from the Base64 content of an image element, at most as wide as its
        /// style or the panel. An image that cannot be read is left out and logged.
        /// </summary>
        protected UIElement CreateImage(MarkupElement imageElement)
        {
            if (imageElement == null || !imageElement.VisibleEx || string.IsNullOrEmpty(imageElement.Content))
            {
                return null;
            }

            try
            {
                BitmapImage bitmap = new BitmapImage();
                using (MemoryStream imageStream = new MemoryStream(Convert.FromBase64String(imageElement.Content)))
                {
                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.StreamSource = imageStream;
                    bitmap.EndInit();
                }

                bitmap.Freeze();

                Image image = new Image() { DataContext = imageElement };
                image.Source = bitmap;
                image.Stretch = Stretch.Uniform;
                image.StretchDirection = StretchDirection.DownOnly;
                image.MaxWidth = MaxWidthFromStyle(imageElement.Style, CurrentMaxWidth);
                return image;
            }
            catch (Exception ex)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "LVItemBuilder::CreateImage", ex);
                return null;
            }
        }

        /// <summary>
        /// The decimal key of the number pad types the decimal separator of the current culture.
        /// </summary>
        protected void NumberBoxKeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null && e.Key == Key.Decimal)
            {
                string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                int caret = textBox.SelectionStart;
                textBox.SelectedText = separator;
                textBox.Select(caret + separator.Length, 0);
                e.Handled = true;
            }
        }

        /// <summary>
        /// The currency after an amount, or " %" after a percentage; null for other values.
        /// </summary>
        private static Inline CreateBoxSuffix(BidirectionalMarkupElement markupElement)
        {
            Run suffix = null;
            if (markupElement != null)
            {
                switch (markupElement.NumberFormat)
                {
                    case NumberFormatType.eCurrency:
                        if (!string.IsNullOrEmpty(markupElement.CurrencyShortest))
                        {
                            suffix = new Run(" " + markupElement.CurrencyShortest);
                        }

                        break;

                    case NumberFormatType.ePercentage:
                    case NumberFormatType.eSignedPercentage:
                        suffix = new Run(" %");
                        break;
                }

                if (suffix != null)
                {
                    ApplyStyle(suffix, markupElement.Style);
                }
            }

            return suffix;
        }
        #endregion

        #region Style
        private static List<GAEBWPFStyleInfo> CreateStyleInfos()
        {
            List<GAEBWPFStyleInfo> styleInfos = new List<GAEBWPFStyleInfo>();

            GAEBWPFStyleInfo fontWeight = new GAEBWPFStyleInfo() { StyleName = "font-weight", WPFDependencyProperty = TextBlock.FontWeightProperty };
            fontWeight.AddStyleValue("bold", FontWeights.Bold);
            fontWeight.AddStyleValue("normal", FontWeights.Normal);
            styleInfos.Add(fontWeight);

            GAEBWPFStyleInfo fontStyle = new GAEBWPFStyleInfo() { StyleName = "font-style", WPFDependencyProperty = TextBlock.FontStyleProperty };
            fontStyle.AddStyleValue("italic", FontStyles.Italic);
            fontStyle.AddStyleValue("normal", FontStyles.Normal);
            styleInfos.Add(fontStyle);

            GAEBWPFStyleInfo fontSize = new GAEBWPFStyleInfo() { StyleName = "font-size", WPFDependencyProperty = TextBlock.FontSizeProperty };
            fontSize.AddStyleValue("small", 10d);
            fontSize.AddStyleValue("large", 16d);
            styleInfos.Add(fontSize);

            // any family name is taken, with Arial as fallback
            styleInfos.Add(new GAEBWPFStyleInfo() { StyleName = "font-family", WPFDependencyProperty = TextBlock.FontFamilyProperty });

            GAEBWPFStyleInfo textDecoration = new GAEBWPFStyleInfo() { StyleName = "text-decoration", WPFDependencyProperty = TextBlock.TextDecorationsProperty };
            textDecoration.AddStyleValue("underline", TextDecorations.Underline);
            styleInfos.Add(textDecoration);

            // "align" and "text-align" both mean the text alignment, which the texts of a cell inherit
            foreach (string alignName in new string[] { "align", "text-align" })
            {
                GAEBWPFStyleInfo align = new GAEBWPFStyleInfo() { StyleName = alignName, WPFDependencyProperty = TextBlock.TextAlignmentProperty };
                align.AddStyleValue("left", TextAlignment.Left);
                align.AddStyleValue("right", TextAlignment.Right);
                align.AddStyleValue("center", TextAlignment.Center);
                styleInfos.Add(align);
            }

            return styleInfos;
        }

        /// <summary>
        /// Sets the WPF values of the known style names of a markup style on an element.
        /// </summary>
        private static void ApplyStyle(DependencyObject target, string style)
        {
            foreach (GAEBWPFStyleInfo styleInfo in _styleInfos)
            {
                KeyValuePair<string, string> pair;
                if (WinGAEBStyleBase.GetKeyValuePairFromStyleString(style, styleInfo.StyleName, out pair))
                {
                    object wpfValue = styleInfo.GetWPFValue(pair.Value);
                    if (wpfValue != null)
                    {
                        target.SetValue(styleInfo.WPFDependencyProperty, wpfValue);
                    }
                }
            }
        }

        /// <summary>
        /// The thickness from the "-left", "-top", "-right" and "-bottom" entries of a style, e.g.
        /// "margin-top:5;" or "border-bottom:0,5;".
        /// </summary>
        private static Thickness ThicknessFromStyle(string style, string name)
        {
            return new Thickness(StyleLength(style, name + "-left"), StyleLength(style, name + "-top"),
                StyleLength(style, name + "-right"), StyleLength(style, name + "-bottom"));
        }

        private static double StyleLength(string style, string key)
        {
            double length = 0d;
            KeyValuePair<string, string> pair;
            if (WinGAEBStyleBase.GetKeyValuePairFromStyleString(style, key, out pair)
                && !double.TryParse(pair.Value.Replace("px", string.Empty).Replace(',', '.').Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out length))
            {
                length = 0d;
            }

            return length;
        }
        #endregion
    }
}
