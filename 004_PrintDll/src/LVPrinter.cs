/*
 * Paginates a list of markup elements onto A4 pages of a FixedDocument and wraps the result in an
 * in-memory XPS document. CreateLVDocument calls VisualsOnPage once per page, and _currentMarkup
 * serves as the cursor between calls. Pages inside the requested range are kept, and
 * SetHeaderFooterOnPage adds headers and footers once the total is known. The package is
 * registered in PackageStore and unregistered by Close. SaveLVDocument writes the same
 * FixedDocument to a file and then calls Close.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Xps.Packaging;
using FenveLin;
using WinGAEB.Print;

namespace PrintDll
{
    public class LVPrinter : IDisposable
    {
        /// <summary>
        /// _currentMarkup is the pagination cursor: the first markup still to be placed, or null
        /// once all have been placed.
        /// </summary>
        private MarkupElementSerializer _serializedMarkups;
        private MarkupElement _currentMarkup;

        /// <summary>
        /// The stream, package and XPS document are created together at the end of CreateLVDocument
        /// and released by Close.
        /// </summary>
        private MemoryStream _memoryStream;
        private Package _XpsMemoryPackage;
        private XpsDocument _memoryXpsDoc;
        private FixedDocument _lvDocument;

        private DataTemplate _headerTemplate;
        private DataTemplate _footerTemplate;

        /// <summary>
        /// This is the printable area inside the padding. MeasurePageWidthWithPadding overwrites
        /// whatever the setter stored.
        /// </summary>
        private Size _pageSizeWithPadding;
        /// <summary>
        /// These are fixed heights for the header and footer rows; the content row gets what
        /// remains.
        /// </summary>
        private const double _headerHeight = 70d;
        private const double _footerHeight = 24d;

        private int _pageCount;

        public event PaginationProgress PaginationProgress;

        /// <summary>
        /// The in-memory package is registered in PackageStore under this key. Registering a second
        /// package under the same URI fails, so Close must run before another CreateLVDocument.
        /// </summary>
        private Uri _packageDocumentUri = new Uri("pack://document.xps");
        private LVInformation _lvInformation = new LVInformation();
        private string _printDate = "";

        // A4 page size and page padding in device independent units
        private static Size _pageSize = new Size(793.92, 1122.24);
        private static Thickness _pagePadding = new Thickness(74.88, 56.64, 56.64, 56.64);

        public LVPrinter()
        {
        }

        public XpsDocument XpsDocument
        {
            get { return _memoryXpsDoc; }
        }

        public FixedDocument LVDocument
        {
            get { return _lvDocument; }
        }

        public LVInformation LVInformation
        {
            get { return _lvInformation; }
            set { _lvInformation = value; }
        }

        public Size PageSizeWithPadding
        {
            get { return _pageSizeWithPadding; }
            set { _pageSizeWithPadding = value; }
        }

        public int PageCount
        {
            get { return _pageCount; }
        }

        public DataTemplate HeaderTemplate
        {
            get { return _headerTemplate; }
            set { _headerTemplate = value; }
        }

        public DataTemplate FooterTemplate
        {
            get { return _footerTemplate; }
            set { _footerTemplate = value; }
        }

        public void MeasurePageWidthWithPadding()
        {
            // With the A4 values: width 793.92 - 74.88 - 56.64 = 662.4, and height 1122.24 - 56.64
            // - 56.64 = 1008.96.
            _pageSizeWithPadding = new Size(_pageSize.Width - _pagePadding.Left - _pagePadding.Right,
                _pageSize.Height - _pagePadding.Top - _pagePadding.Bottom);
        }

        /// <summary>
        /// Lays out every page, including those outside pageRange, so the split of markups into
        /// pages does not depend on the range. A null or empty markup list throws
        /// ArgumentException.
        /// </summary>
        public void CreateLVDocument(MarkupElementSerializer serializedMarkups, PageRange pageRange)
        {
            if (serializedMarkups == null || serializedMarkups.Count == 0)
                throw new ArgumentException("Markup list is empty.");

            _serializedMarkups = serializedMarkups;
            _currentMarkup = _serializedMarkups[0];
            // The date is taken once so that every page shows the same one.
            _printDate = DateTime.Now.ToShortDateString();
            _pageCount = 0;

            bool isLastPage = false;
            _lvDocument = new FixedDocument();
            MeasurePageWidthWithPadding();

            while (!isLastPage)
            {
                FixedPage fixedPage = new FixedPage();
                PageContent pageContent = new PageContent();
                fixedPage.Width = _pageSize.Width;
                fixedPage.Height = _pageSize.Height;

                // VisualsOnPage fills the page and also moves _currentMarkup to the first markup
                // of the next page.
                isLastPage = VisualsOnPage(fixedPage);

                // Measuring and arranging force layout of the page within the printable area
                // before it is stored.
                fixedPage.Measure(_pageSizeWithPadding);
                fixedPage.Arrange(new Rect(new Point(_pagePadding.Left, _pagePadding.Top), _pageSizeWithPadding));
                fixedPage.UpdateLayout();

                // A PageTo smaller than PageFrom means: print up to the end
                if (_pageCount + 1 >= pageRange.PageFrom)
                {
                    // Example: PageFrom 3 with PageTo 5 keeps pages 3 to 5. PageFrom 2 with PageTo
                    // 0 keeps page 2 through the last page.
                    if (_pageCount + 1 <= pageRange.PageTo || pageRange.PageTo < pageRange.PageFrom)
                    {
                        ((IAddChild)pageContent).AddChild(fixedPage);
                        _lvDocument.Pages.Add(pageContent);
                    }
                }

                // _pageCount counts every laid-out page, including those the range skipped.
                _pageCount++;
                PaginationProgress?.Invoke(_pageCount, _serializedMarkups.IndexOf(_currentMarkup) + 1, serializedMarkups.Count);
            }

            // Headers and footers are added only now, because the total is the number of kept
            // pages. With PageFrom 3 and PageTo 5, the kept pages read 1 to 3 of 3.
            for (int i = 0; i < _lvDocument.Pages.Count; i++)
            {
                HeaderFooterDataContext headerFooterDataContext
                    = new HeaderFooterDataContext(LVInformation, i + 1, _lvDocument.Pages.Count, _printDate);
                SetHeaderFooterOnPage(_lvDocument.Pages[i].Child, headerFooterDataContext);
                _lvDocument.Pages[i].Child.UpdateLayout();
            }

            // The package must be registered in PackageStore before the XpsDocument opens it by
            // its pack URI.
            _memoryStream = new MemoryStream();
            _XpsMemoryPackage = Package.Open(_memoryStream, FileMode.Create, FileAccess.ReadWrite);
            PackageStore.AddPackage(_packageDocumentUri, _XpsMemoryPackage);
            _memoryXpsDoc = new XpsDocument(_XpsMemoryPackage, CompressionOption.NotCompressed, _packageDocumentUri.AbsoluteUri);
            XpsDocument.CreateXpsDocumentWriter(_memoryXpsDoc).Write(_lvDocument);
        }

        /// <summary>
        /// Unregisters the package and drops the references; the FixedDocument itself stays
        /// available for SaveLVDocument.
        /// </summary>
        public void Close()
        {
            if (_memoryStream != null)
            {
                _memoryStream.Close();
                _memoryStream = null;
            }

            if (_XpsMemoryPackage != null)
            {
                PackageStore.RemovePackage(_packageDocumentUri);
                _XpsMemoryPackage = null;
            }

            if (_memoryXpsDoc != null)
            {
                _memoryXpsDoc = null;
            }
        }

        /// <summary>
        /// Fills the page with item panels, starting at the current markup.
        /// Returns true if the last markup has been placed.
        /// </summary>
        private bool VisualsOnPage(FixedPage currentPage)
        {
            bool isLastPage = false;
            bool pageBreak = false;
            int index = _serializedMarkups.IndexOf(_currentMarkup);
            double usedHeight = 0d;
            // With the A4 values, contentHeight is 1008.96 - 70 - 24 = 914.96.
            double contentHeight = _pageSizeWithPadding.Height - _headerHeight - _footerHeight;

            // Rows: header, content, footer
            Grid pageGrid = new Grid();
            pageGrid.RowDefinitions.Add(new RowDefinition());
            pageGrid.RowDefinitions.Add(new RowDefinition());
            pageGrid.RowDefinitions.Add(new RowDefinition());
            pageGrid.RowDefinitions[0].Height = new GridLength(_headerHeight);
            pageGrid.RowDefinitions[1].Height = new GridLength(contentHeight);
            pageGrid.RowDefinitions[2].Height = new GridLength(_footerHeight);
            currentPage.Children.Add(pageGrid);
            FixedPage.SetTop(pageGrid, 0d);

            // contentPanel stacks the item panels in the middle row, between the header and footer
            // rows.
            StackPanel contentPanel = new StackPanel();
            contentPanel.Measure(new Size(_pageSizeWithPadding.Width, contentHeight));
            contentPanel.Arrange(new Rect(new Point(), new Size(_pageSizeWithPadding.Width, contentHeight)));
            pageGrid.Children.Add(contentPanel);
            Grid.SetRow(contentPanel, 1);

            // Items are added only when they fit, so usedHeight never exceeds contentHeight. The
            // loop ends either through a break or by running out of markups.
            while (index < _serializedMarkups.Count && usedHeight <= contentHeight)
            {
                _currentMarkup = _serializedMarkups[index];
                LVItemPanel itemPanel = new LVItemPanel();

                try
                {
                    // Setting DataContext makes LVItemPanel build its visuals with the current
                    // item builder, and a PageBreakException raised there lands in this catch. A
                    // break counts only past contentHeight / 40, which is about 22.87 with the A4
                    // values.
                    itemPanel.DataContext = _currentMarkup;
                }
                catch (PageBreakException)
                {
                    // A page break at the very top of the page is ignored
                    if (usedHeight > contentHeight / 40d)
                        pageBreak = true;
                }

                // The item is measured with unlimited height to get its full natural height.
                itemPanel.Measure(new Size(_pageSizeWithPadding.Width, double.PositiveInfinity));
                double itemHeight = itemPanel.DesiredSize.Height;
                double remainingHeight = contentHeight - usedHeight;

                // Items higher than a page are scaled down
                if (itemHeight > contentHeight)
                {
                    // The item is scaled to 10 units below the content height. An item 1829.92
                    // high gets scale 904.96 / 1829.92 ≈ 0.495 and then counts as 904.96 high.
                    double scale = (contentHeight - 10d) / itemHeight;
                    ScaleTransform scaleTransform = new ScaleTransform() { ScaleX = scale, ScaleY = scale };
                    // The transform is frozen when possible so it is not tracked for changes.
                    if (scaleTransform.CanFreeze)
                        scaleTransform.Freeze();
                    itemPanel.RenderTransform = scaleTransform;
                    itemHeight *= scale;
                }

                if (itemHeight > remainingHeight)
                {
                    // An item that fits on an empty page but not in the rest of this one ends the
                    // page without advancing index, so it opens the next page.
                    if (itemHeight <= contentHeight)
                        break;
                    index++;
                }
                else
                {
                    // When pageBreak is set, the page ends right after the item that raised it.
                    contentPanel.Children.Add(itemPanel);
                    usedHeight += itemHeight;
                    index++;
                    if (pageBreak)
                        break;
                }
            }

            // Running out of markups marks the last page and clears the cursor.
            if (index >= _serializedMarkups.Count)
            {
                _currentMarkup = null;
                isLastPage = true;
            }

            // After a page break, the loop may have left _currentMarkup on the item just placed.
            // Resetting it to serializedMarkups[index] points it at the first unplaced item.
            if (pageBreak && !isLastPage)
                _currentMarkup = _serializedMarkups[index];

            return isLastPage;
        }

        /// <summary>
        /// Expects the page's first child to be the grid built by VisualsOnPage. The header goes in
        /// row 0 and the footer in row 2, and both share one data context holding LVInformation,
        /// page number, page total and print date.
        /// </summary>
        public void SetHeaderFooterOnPage(FixedPage page, HeaderFooterDataContext headerFooterDataContext)
        {
            Grid pageGrid = page?.Children[0] as Grid;

            ContentControl header = new ContentControl();
            // MaxHeight keeps a template taller than its row from growing past it; the footer does
            // the same with its own height.
            header.MaxHeight = _headerHeight;
            header.ContentTemplate = HeaderTemplate;
            header.Content = headerFooterDataContext;
            header.Measure(new Size(_pageSizeWithPadding.Width, _headerHeight));
            header.Arrange(new Rect(new Point(), new Size(_pageSizeWithPadding.Width, _headerHeight)));
            pageGrid.Children.Add(header);
            Grid.SetRow(header, 0);

            ContentControl footer = new ContentControl();
            footer.MaxHeight = _footerHeight;
            footer.ContentTemplate = FooterTemplate;
            footer.Content = headerFooterDataContext;
            footer.Measure(new Size(_pageSizeWithPadding.Width, _footerHeight));
            footer.Arrange(new Rect(new Point(), new Size(_pageSizeWithPadding.Width, _footerHeight)));
            pageGrid.Children.Add(footer);
            Grid.SetRow(footer, 2);
        }

        /// <summary>
        /// A null or empty path falls back to a fixed default file. An existing file is deleted
        /// first so the document is written fresh. Close runs afterwards, so the in-memory package
        /// is released too.
        /// </summary>
        public void SaveLVDocument(string path)
        {
            if (string.IsNullOrEmpty(path))
                path = "C:\\Temp\\printtest.xps";

            if (File.Exists(path))
                File.Delete(path);

            XpsDocument xpsDocument = new XpsDocument(path, FileAccess.ReadWrite);
            XpsDocument.CreateXpsDocumentWriter(xpsDocument).Write(_lvDocument);
            xpsDocument.Close();
            Close();
        }

        public void Dispose()
        {
        }
    }
}
