/*
 * Declares the callback that reports pagination progress as the current page, the items processed
 * so far and the overall item count.
 */
using System.Windows;
using System.Windows.Controls;
using System.Drawing.Printing;
using System.Windows.Xps.Serialization;
using System.IO.Packaging;
using System.Windows.Xps.Packaging;
using System.Printing;
using System.Windows.Xps;

namespace WinGAEB.Print
{
    public delegate void PaginationProgress(int currentPage, int currentItemsProcessed, int overallItems);
}
