/*
 * Shows an HTML validation protocol in an embedded WebBrowser control and offers copy, print,
 * mail, side-by-side and refresh actions on it. The constructor sizes the window from the screen's
 * work area before the XAML content is built. Copy and print run MSHTML commands on the loaded
 * document, and copy, print and send log any exception instead of letting it escape. Side-by-side,
 * refresh and the close notification reach the owner only when it is a WinGAEBMainWindow.
 * HtmlFileName has to be set before sending.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using mshtml;

using FenveLin.Tools;

using WinGAEB.Tools;

namespace WinGAEB
{
    /// <summary>
    /// This window is used to display an html formatted validation protocol.
    /// </summary>
    public partial class ValidationWindow : Window
    {
        /// <summary>
        /// Contains the name of the validation protocol HTML file.
        /// </summary>
        public string HtmlFileName { get; set; }

        public const double smallerThanMainWindow = 20;

        public ValidationWindow()
        {
            // Wide work areas get a fixed width of 1240 and a height capped at 800, so a 1920x1040
            // area gives 1240x800. Narrower ones keep a 40-unit margin, so 1280x984 gives
            // 1240x944.
            if (SystemParameters.WorkArea.Width > 1280)
            {
                double workAreaHeight = SystemParameters.WorkArea.Height - 40;
                double workAreaWidth = 1240.0;

                WindowState = WindowState.Normal;
                Height = workAreaHeight <= 800
                    ? workAreaHeight      // Small monitors
                    : 800;                // bigger monitors

                Width = workAreaWidth;
            }
            else // small monitor
            {
                double workAreaHeight = SystemParameters.WorkArea.Height - 40;
                double workAreaWidth = SystemParameters.WorkArea.Width - 40;

                WindowState = WindowState.Normal;
                Height = workAreaHeight;
                Width = workAreaWidth;
            }

            InitializeComponent();

            // Hooks the window's own Closed event so the owner is told when the protocol window
            // goes away.
            Closed += WindowClosed;
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnCopyContentToClipboard(object sender, RoutedEventArgs e)
        {
            try
            {
                // If no document is loaded, doc is null and the calls below throw, which the catch
                // logs.
                DispHTMLDocument doc = (DispHTMLDocument)(WebBrowser.Document as HTMLDocument);

                // Selecting everything before Copy puts the whole protocol on the clipboard, and
                // Unselect then clears the highlight.
                doc.execCommand("SelectAll", false, null);
                doc.execCommand("Copy", false, null);
                doc.execCommand("Unselect", false, null);
            }
            catch (Exception ex)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "OnCopyContentToClipboard", ex);
            }
        }

        private void OnPrint(object sender, RoutedEventArgs e)
        {
            try
            {
                (WebBrowser.Document as IHTMLDocument2).execCommand("Print", false, null);
            }
            catch (Exception ex)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "OnPrint", ex);
            }
        }

        private void OnSend(object sender, RoutedEventArgs e)
        {
            try
            {
                MAPIWrapper mapi = new MAPIWrapper();

                mapi.AddAttachment(HtmlFileName);

                // The subject uses only the file name without its directory, and the body is left
                // empty.
                mapi.SendMailPopup("wingaeb Validierungsprotokoll: " + System.IO.Path.GetFileName(HtmlFileName), "");
            }
            catch (Exception ex)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "OnSend", ex);
            }
        }

        public void LeftWindowDock()
        {
            // Restores a maximized or minimized window first, so the size and position below take
            // effect.
            if (WindowState != WindowState.Normal)
                WindowState = WindowState.Normal;

            // the validation window is nearly as high as the screen
            Height = SystemParameters.WorkArea.Height;

            // the validation window is positioned top/left with width = half of the screen's width
            Width = SystemParameters.WorkArea.Width / 2.0;
            Top = 0.0;
            Left = 0.0;
        }

        private void OnSideBySide(object sender, RoutedEventArgs e)
        {
            // Takes the left half of the work area here and asks the owner to take the right half.
            LeftWindowDock();

            (Owner as WinGAEBMainWindow)?.RightWindowDock();
        }

        private void OnRefresh(object sender, RoutedEventArgs e)
        {
            if (Owner is WinGAEBMainWindow winGAEBMainWindow)
            {
                // refresh the display with new results
                Mouse.OverrideCursor = Cursors.Wait;

                // The browser reloads only when the owner reports success. Refresh(true) reloads
                // without using the cache, so the rewritten protocol file is shown.
                bool result = winGAEBMainWindow.RefreshProtocol(sender, e);

                if (result)
                {
                    WebBrowser.Refresh(true);
                }

                // Resets the wait cursor shown during the refresh.
                Mouse.OverrideCursor = null;
            }
        }

        public void WindowClosed(object sender, EventArgs e)
        {
            (Owner as WinGAEBMainWindow)?.OnValidationWindowClosed();
        }
    }
}
