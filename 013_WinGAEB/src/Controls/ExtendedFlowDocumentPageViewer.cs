/*
 * Extends the flow-document scroll viewer by reaching into its control template. It trims the find
 * bar's options menu, hides a grid beside the find bar, exposes the inner ScrollViewer, and
 * carries a PrintView number with change notification. Template parts are looked up in the visual
 * tree on first use and cached in fields. A lookup only succeeds after the template has been
 * applied, and a failed lookup is tried again on the next access. The template walks run inside
 * try/catch, so an unexpected template shape does not throw to the caller.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using WinGAEB.Tools;
using FenveLin.Tools;
using WinGAEB.LVView;
using FenveLin;
using WinGAEBGlobals = WinGAEB.WinGAEBGlobals;

namespace WinGAEB.Controls
{
    public class ExtendedFlowDocumentPageViewer : FlowDocumentScrollViewer, INotifyPropertyChanged
    {
        private ScrollViewer _scrollViewer = null;
        private Border _findToolBarHost = null;
        public DependencyObject _focusAfterPageChange = null;
        private int _printView = 0;

        public event PropertyChangedEventHandler PropertyChanged;


        public ExtendedFlowDocumentPageViewer()
            : base()
        {

        }

        /// <summary>
        /// After the base command has shown the find bar, this follows a fixed template path to the
        /// options submenu: the toolbar, then its first item's panel, then that panel's fourth
        /// child menu, then that menu's first item. It removes entries from last to first so that
        /// lower indexes stay valid, and keeps the whole-word and match-case items. The loop also
        /// stops once only two entries remain. Any cast or index failure on the path is swallowed
        /// by the empty catch.
        /// </summary>
        protected override void OnFindCommand()
        {
            base.OnFindCommand();
            try
            {
                if (this.FindToolBarHost.Child != null)
                {
                    Menu menu = (Menu)((Panel)((Decorator)((ToolBar)this.FindToolBarHost.Child).Items[0]).Child).Children[3];
                    MenuItem menuItem = menu.Items[0] as MenuItem;

                    for(int i = menuItem.Items.Count-1; i >= 0 && menuItem.Items.Count>2; i--)
                    {
                        MenuItem remove = menuItem.Items[i] as MenuItem;
                        if(remove.Name != "OptionsWholeWordMenuItem" &&
                           remove.Name != "OptionsCaseMenuItem")
                        {
                            menuItem.Items.RemoveAt(i);
                        }
                    }
                }
            }
            catch (Exception e)
            { }
        }

        /// <summary>
        /// Starts from the Grid that holds the find toolbar host and hides the first Grid the
        /// investigator collects from it. Hidden keeps the element's layout space, unlike
        /// Collapsed.
        /// </summary>
        public void HideZoom()
        {
            try
            {
                if(this.FindToolBarHost != null)
                {
                    DependencyObjectInvestigator doi = new DependencyObjectInvestigator();

                    Grid g = this.FindToolBarHost.Parent as Grid;

                    doi.Investigate(g, typeof(Grid));
                    if (doi.CollectedObjects.Count > 0)
                    {
                        (doi.CollectedObjects[0] as UIElement).Visibility = Visibility.Hidden;
                    }
                }
            }
            catch(Exception ex)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "ExtendedFlowDocumentPageViewer::HideZoom", ex);
            }
        }

        /// <summary>
        /// Expects a template made of a root child, then a Decorator inside it, whose Child is the
        /// ScrollViewer. Returns null while that tree is not built yet, and a null result is looked
        /// up again on the next call.
        /// </summary>
        public ScrollViewer ScrollViewer
        {
            get
            {
                if (this._scrollViewer == null)
                {
                    if (VisualTreeHelper.GetChildrenCount(this) == 0)
                    {
                        return null;
                    }
                    DependencyObject depChild = VisualTreeHelper.GetChild(this, 0);
                    if (depChild == null)
                    {
                        return null;
                    }
                    Decorator border = VisualTreeHelper.GetChild(depChild, 0) as Decorator;
                    if (border == null)
                    {
                        return null;
                    }
                    this._scrollViewer = border.Child as ScrollViewer;
                }
                return this._scrollViewer;
            }
        }

        /// <summary>
        /// Collects every Border in the visual tree and caches the one named PART_FindToolBarHost.
        /// If none is found it returns null and searches again next time.
        /// </summary>
        private Border FindToolBarHost
        {
            get
            {
                if (this._findToolBarHost == null)
                {
                    DependencyObjectInvestigator doi = new DependencyObjectInvestigator();
                    doi.Investigate(this, typeof(Border));
                    foreach (DependencyObject dop in doi.CollectedObjects)
                    {
                        if ((dop as Border).Name == "PART_FindToolBarHost")
                        {
                            this._findToolBarHost = (dop as Border);
                            break;
                        }
                    }
                }
                return _findToolBarHost;
            }
        }

        /// <summary>
        /// PropertyChanged is raised only when the value differs, so setting the same number twice
        /// notifies once.
        /// </summary>
        public int PrintView
        {
            set
            {
                if (_printView != value)
                {
                    _printView = value;
                    NotifyPropertyChanged("PrintView");
                }
            }
            get { return _printView; }
        }
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
