/*
 * Lays out a list of serialized markup elements onto fixed pages, keeps the pages in a chosen
 * range, and writes the result into an in-memory XPS package that can be printed or saved to a
 * file. CreateLVDocument drives the work: it calls VisualsOnPage once per page, and each call
 * fills a three-row grid (header, body, footer) until the next item no longer fits. Once the kept
 * page count is known, SetHeaderFooterOnPage fills each kept page's header and footer rows. Page
 * size and padding are static fields, so every instance shares them. Close must run before another
 * build, because the package is registered in PackageStore under one fixed URI.
 */
namespace WinGAEB.Print
{
   using System;
   using System.Linq;
   using System.IO;
   using System.IO.Packaging;
   using System.Printing;
   using System.Windows;
   using System.Windows.Controls;
   using System.Windows.Documents;
   using System.Windows.Media;
   using System.Windows.Xps.Packaging;

   using WinGAEB.LVView;
   using WinGAEB.DataObjects;
   using FenveLin;

   /// <summary>
   /// Print a GAEB document
   /// </summary>
   public class LVPrinter : IDisposable
   {
      /// <summary>
      /// Values are in WPF device-independent units. Because the field is static, setting PageSize
      /// on one printer changes it for every instance.
      /// </summary>
      private static Size _pageSize = new Size(793.92, 1122.24);
      /// <summary>
      /// Left, top, right and bottom padding, also static and shared. The usable area is the page
      /// size minus these values.
      /// </summary>
      private static Thickness _pagePadding = new Thickness(74.88, 56.64, 56.64, 56.64);

      private MarkupElementSerializer _serializedMarkups;
      private MarkupElement _currentMarkup;

      /// <summary>
      /// One fixed pack URI for every instance. PackageStore holds only one package per URI, so
      /// only one in-memory document can be registered at a time.
      /// </summary>
      private Uri _packageDocumentUri = new Uri("pack://document.xps");
      private MemoryStream _memoryStream;
      private Package _XpsMemoryPackage;
      private XpsDocument _memoryXpsDoc;
      private FixedDocument _lvDocument;
      /// <summary>
      /// The instance is passed into each header and footer data context.
      /// </summary>
      private LVInformation _lvInformation = new LVInformation();
      private PrintQueue _lastPrintQueue;
      private string _printDate = "";
      private DataTemplate _headerTemplate;
      private DataTemplate _footerTemplate;
      private int _pageCount;
      /// <summary>
      /// Derived by MeasurePageWidthWithPadding and never read back from the page itself.
      /// </summary>
      private Size _pageSizeWithPadding;

      /// <summary>
      /// The body row gets whatever height is left after these two rows.
      /// </summary>
      private const double _headerHeight = 70;
      private const double _footerHeight = 24;

      /// <summary>Nofity paginationprogress</summary>
      public event PaginationProgress PaginationProgress;

      /// <summary>
      /// Ctor
      /// </summary>
      public LVPrinter()
      {
      }

      /// <summary>Access to the XpsDocument to wrap print jobs</summary>
      public XpsDocument XpsDocument
      {
         get { return _memoryXpsDoc; }
      }
      /// <summary>Gets a reference to the FixedFocument</summary>
      public FixedDocument LVDocument
      {
         get { return _lvDocument; }
      }
      /// <summary>Gets the last print queue the LV was printed on</summary>
      public PrintQueue LastPrintQueue
      {
         get { return this._lastPrintQueue; }
         set { this._lastPrintQueue = value; }
      }
      /// <summary>Get/Set additional information</summary>
      public LVInformation LVInformation
      {
         get { return this._lvInformation; }
         set { this._lvInformation = value; }
      }

      /// <summary>Gets the page size</summary>
      public Size PageSize
      {
         get { return _pageSize; }
         set { _pageSize = value; }
      }

      /// <summary>Gets the page size with padding</summary>
      public Size PageSizeWithPadding
      {
         get { return this._pageSizeWithPadding; }
         set { this._pageSizeWithPadding = value; }
      }

      /// <summary>Gets the page padding</summary>
      public Thickness PagePadding
      {
         get { return _pagePadding; }
         set { _pagePadding = value; }
      }

      /// <summary>
      /// Gets the page count
      /// </summary>
      public int PageCount
      {
         get { return this._pageCount; }
      }

      /// <summary>Gets the header template</summary>
      public DataTemplate HeaderTemplate
      {
         get { return this._headerTemplate; }
         set { this._headerTemplate = value; }
      }

      /// <summary>Gets the footer template</summary>
      public DataTemplate FooterTemplate
      {
         get { return this._footerTemplate; }
         set { this._footerTemplate = value; }
      }

      /// <summary>
      /// Measure page width
      /// </summary>
      public void MeasurePageWidthWithPadding()
      {
         // With the default values, the width is 793.92 - 74.88 - 56.64 = 662.4 and the height is
         // 1122.24 - 56.64 - 56.64 = 1008.96.
         this._pageSizeWithPadding = new Size(_pageSize.Width - _pagePadding.Left - _pagePadding.Right,
                                              _pageSize.Height - _pagePadding.Top - _pagePadding.Bottom);
      }

      /// <summary>
      /// Prepare page
      /// </summary>
      /// <param name="serializedMarkups"></param>
      /// <param name="pageRange"></param>
      public void CreateLVDocument(MarkupElementSerializer serializedMarkups, PageRange pageRange)
      {
         // Throws ArgumentException for a null or empty list, because the code below reads index 0
         // at once.
         if(serializedMarkups == null || serializedMarkups.Count == 0) throw new ArgumentException("Markup list is empty.");

         this._serializedMarkups = serializedMarkups;
         this._currentMarkup = _serializedMarkups[0];
         // The date is captured once so that every page shows the same print date.
         this._printDate = DateTime.Now.ToShortDateString();
         this._pageCount = 0;

         bool allVisualsPlaced = false;
         _lvDocument = new FixedDocument();
         this.MeasurePageWidthWithPadding();

         // Each pass builds one page. VisualsOnPage advances _currentMarkup to the first item of
         // the next page and reports true once the list is exhausted.
         while(allVisualsPlaced == false)
         {
            FixedPage newPage = new FixedPage();
            PageContent newPageContent = new PageContent();
            newPage.Width = _pageSize.Width;
            newPage.Height = _pageSize.Height;

            allVisualsPlaced = VisualsOnPage(newPage);

            // It is good practice to lay out and size the page before it is serialized.
            newPage.Measure(_pageSizeWithPadding);
            // The page is arranged at the padding offset, using the usable size as the layout
            // area.
            newPage.Arrange(new Rect(new Point(_pagePadding.Left, _pagePadding.Top), _pageSizeWithPadding));
            newPage.UpdateLayout();

            // Pages are kept only if their 1-based number is in range. For example, PageFrom 3 and
            // PageTo 5 keeps pages 3 to 5. PageTo 0 with PageFrom 3 keeps page 3 and all later
            // pages, because PageTo < PageFrom is treated as having no upper bound.
            if(_pageCount + 1 >= pageRange.PageFrom)
            {
               if((_pageCount + 1 <= pageRange.PageTo) || (pageRange.PageTo < pageRange.PageFrom))
               {
                  // The PageContent (page sheet for the document) is bound to the actual FixedPage containing the rendered visuals
                  newPageContent.Child = newPage;
                  _lvDocument.Pages.Add(newPageContent);
               }
            }
            // Skipped pages are still counted, so page numbers stay aligned with the full
            // document.
            this._pageCount++;
            // Reports the pages built so far, the 1-based position of the next markup to place,
            // and the total number of markups.
            PaginationProgress?.Invoke(this._pageCount, this._serializedMarkups.IndexOf(this._currentMarkup) + 1, serializedMarkups.Count);
         }

         // Header and footer need the total page count so we have to process all
         // pages and then set the headers and footers
         for(int pageIndex = 0; pageIndex < _lvDocument.Pages.Count; pageIndex++)
         {
            // Page numbers and the total come from the kept pages only. A range that starts at
            // page 3 therefore prints that page as page 1.
            HeaderFooterDataContext data = new HeaderFooterDataContext(this.LVInformation, pageIndex + 1, _lvDocument.Pages.Count, _printDate);
            this.SetHeaderFooterOnPage(_lvDocument.Pages[pageIndex].Child, data);
            _lvDocument.Pages[pageIndex].Child.UpdateLayout();
         }

         _memoryStream = new MemoryStream();
         // The package is registered before the XpsDocument is created on top of it, because
         // XpsDocument needs the package URI to resolve the package.
         _XpsMemoryPackage = Package.Open(_memoryStream, FileMode.Create, FileAccess.ReadWrite);
         PackageStore.AddPackage(_packageDocumentUri, _XpsMemoryPackage);
         _memoryXpsDoc = new XpsDocument(_XpsMemoryPackage, CompressionOption.NotCompressed, _packageDocumentUri.AbsoluteUri);

         var xpsDocWriter = XpsDocument.CreateXpsDocumentWriter(_memoryXpsDoc);
         // The whole fixed document is written into the memory package, which the XpsDocument
         // property then exposes.
         xpsDocWriter.Write(_lvDocument);
      }

      /// <summary>
      /// Close document and release resources used by this class.
      /// Note: This method only closes and releases the memory document, but not the LVDocument.
      /// </summary>
      public void Close()
      {
         // Each resource is released only if it exists, so calling Close twice, or before any
         // build, does nothing.
         if(_memoryStream != null)
         {
            _memoryStream.Close();
            _memoryStream = null;
         }

         if(_XpsMemoryPackage != null)
         {
            // Unregistering frees the fixed URI so that the next CreateLVDocument can add its
            // package again.
            PackageStore.RemovePackage(_packageDocumentUri);
            _XpsMemoryPackage = null;
         }

         if(_memoryXpsDoc != null)
         {
            _memoryXpsDoc = null;
         }
      }

      /// <summary>
      /// Create visual elements from the list and put them on one or more pages
      /// </summary>
      /// <param name="currentPage"></param>
      private bool VisualsOnPage(FixedPage currentPage)
      {
         bool allVisualsPlaced = false;
         bool waitForPageBreak = false;
         // The page starts with whatever item the previous page left in _currentMarkup.
         int _currentMarkupIndex = _serializedMarkups.IndexOf(_currentMarkup);

         double currentHeight = 0;
         // The body height is the usable height minus the header and footer rows. With the
         // defaults this is 1008.96 - 70 - 24 = 914.96.
         double remainingSpace = _pageSizeWithPadding.Height - _headerHeight - _footerHeight;

         HeaderFooterDataContext data = new HeaderFooterDataContext(this.LVInformation, _pageCount + 1, 0, _printDate);

         Grid pageGrid = new Grid();

         pageGrid.RowDefinitions.Add(new RowDefinition());
         pageGrid.RowDefinitions.Add(new RowDefinition());
         pageGrid.RowDefinitions.Add(new RowDefinition());

         pageGrid.RowDefinitions[0].Height = new GridLength(_headerHeight);
         pageGrid.RowDefinitions[1].Height = new GridLength(remainingSpace);
         pageGrid.RowDefinitions[2].Height = new GridLength(_footerHeight);
         // SetHeaderFooterOnPage later reads this grid back as the page's first child, so it must
         // stay the first child added.
         currentPage.Children.Add(pageGrid);
         FixedPage.SetTop(pageGrid, 0);

         StackPanel pageStackPanel = new StackPanel();
         pageStackPanel.Measure(new Size(_pageSizeWithPadding.Width, remainingSpace));
         pageStackPanel.Arrange(new Rect(new Point(), new Size(_pageSizeWithPadding.Width, remainingSpace)));
         pageGrid.Children.Add(pageStackPanel);
         Grid.SetRow(pageStackPanel, 1);

         // _currentMarkup is updated at every step, so a break leaves it pointing at the item that
         // did not fit.
         while(_currentMarkupIndex < _serializedMarkups.Count && currentHeight <= remainingSpace)
         {
            _currentMarkup = _serializedMarkups[_currentMarkupIndex];

            LVItemPanel itemPanel = new LVItemPanel();
            try
            {
               // Binding an item can raise PageBreakException to ask for a new page after this
               // item.
               itemPanel.DataContext = _currentMarkup;
            }
            catch(PageBreakException)
            {
                // The request is honoured only when more than 1/40 of the body is already used
                // (about 22.9 units with the defaults). This keeps a break at the very top of a
                // page from producing a page that holds a single item.
                if(currentHeight > remainingSpace / 40)
                {
                   waitForPageBreak = true;
                }
            }
            // The item is measured with unlimited height so that its full natural height is known.
            itemPanel.Measure(new Size(_pageSizeWithPadding.Width, double.PositiveInfinity));
            double currentItemHeight = itemPanel.DesiredSize.Height;
            double remainingSpaceOnPage = remainingSpace - currentHeight;

            if(currentItemHeight > remainingSpace)   // scale far to big elements
            {
               // The item is shrunk so it fits an empty page with 10 units to spare. For example,
               // a height of 1829.92 gives scale 904.96 / 1829.92 ≈ 0.4945, so the item becomes
               // 904.96 tall.
               double scale = (remainingSpace - 10) / currentItemHeight;
               ScaleTransform scaleTransform = new ScaleTransform()
                  {
                  ScaleX = scale,
                  ScaleY = scale
                  };
               itemPanel.RenderTransform = scaleTransform;
               currentItemHeight *= scale;
            }

            if(currentItemHeight > remainingSpaceOnPage)
            {
               // The item would fit on an empty page, so stop here. The next call starts with this
               // same item.
               if(currentItemHeight <= remainingSpace)
               {
                  break;   // remaining space not sufficient for item but enough for empty page
               }
               _currentMarkupIndex++; //skip element (other cause to large result endless loop)
            }
            else
            {
               pageStackPanel.Children.Add(itemPanel);
               currentHeight += currentItemHeight;
               _currentMarkupIndex++;
               // The item that asked for the break is placed on this page, and then the page ends.
               if(waitForPageBreak)
               {
                  break;
               }
            }
         }

         // Once the index passes the end, _currentMarkup is cleared and the caller stops
         // paginating.
         if(_currentMarkupIndex >= _serializedMarkups.Count)
         {
            this._currentMarkup = null;
            allVisualsPlaced = true;
         }
         if(waitForPageBreak && !allVisualsPlaced)
         {
            // After a requested break, _currentMarkup still points at the item just placed, so it
            // is moved on to the next one.
            this._currentMarkup = _serializedMarkups[_currentMarkupIndex];
         }

         return allVisualsPlaced;
      }

      /// <summary>
      /// Puts the header and the footer on a page
      /// </summary>
      /// <param name="page"></param>
      /// <param name="headerFooterDataContext"></param>
      public void SetHeaderFooterOnPage(FixedPage page, HeaderFooterDataContext headerFooterDataContext)
      {
         // Expects a page built by VisualsOnPage, whose first child is the three-row grid.
         Grid pageGrid = page?.Children[0] as Grid;

         ContentControl headerContentControl = new ContentControl();
         headerContentControl.MaxHeight = _headerHeight;
         headerContentControl.ContentTemplate = HeaderTemplate;
         // The same data context, with page number, total pages and print date, feeds both
         // templates.
         headerContentControl.Content = headerFooterDataContext;
         headerContentControl.Measure(new Size(_pageSizeWithPadding.Width, _headerHeight));
         headerContentControl.Arrange(new Rect(new Point(), new Size(_pageSizeWithPadding.Width, _footerHeight)));
         pageGrid.Children.Add(headerContentControl);
         Grid.SetRow(headerContentControl, 0);


         ContentControl footerContentControl = new ContentControl();
         footerContentControl.MaxHeight = _footerHeight;
         footerContentControl.ContentTemplate = FooterTemplate;
         footerContentControl.Content = headerFooterDataContext;
         footerContentControl.Measure(new Size(_pageSizeWithPadding.Width, _footerHeight));
         footerContentControl.Arrange(new Rect(new Point(), new Size(_pageSizeWithPadding.Width, _headerHeight)));
         pageGrid.Children.Add(footerContentControl);
         // Row 2 is the footer row, 24 units high, sized to match _footerHeight.
         Grid.SetRow(footerContentControl, 2);
      }

      /// <summary>
      /// Save FixedDocument to file as non compact .xps format
      /// </summary>
      /// <param name="path"></param>
      public void SaveLVDocument(string path)
      {
         // Any existing file is deleted first, so the new XPS file is always created from scratch.
         if(File.Exists(path))
         {
            File.Delete(path);
         }
         var xpsDoc = new XpsDocument(path, FileAccess.ReadWrite);
         var xpsDocWriter = XpsDocument.CreateXpsDocumentWriter(xpsDoc);
         // Writes the fixed document built by CreateLVDocument, so that method must have run
         // first.
         xpsDocWriter.Write(_lvDocument);
         xpsDoc.Close();
         // After saving, the in-memory package is released as well, which frees the fixed package
         // URI.
         Close();
      }

      /// <summary>
      /// Releases the last print queue.
      /// </summary>
      public void Dispose()
      {
         // Only the print queue is released here. The in-memory package is released by Close.
         _lastPrintQueue?.Dispose();
      }
   }
}
