/*
 * A TreeView over a DataClass hierarchy whose templates are built in code. Its item containers are
 * NoScrollTreeViewItem instances that carry the OnSelectItem callback. It can open the way to a
 * node by walking the node's level path through the virtualizing panels. It keeps the horizontal
 * offset pinned unless the user drags the horizontal scrollbar. The inner ScrollViewer and the
 * scrollbars are found in the visual tree on first use and cached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using WinGAEB.Styles;
using WinGAEB.Tools;
using FenveLin;
using FenveLin.Tools;
using DataClass = FenveLin.DataClass;

namespace WinGAEB.Controls
{
    public class ExtendedTreeView : TreeView
    {
        /// <summary>
        /// Callback that receives the clicked item's markup. Each container copies the delegate
        /// when it is created, so the callback must be set before containers are generated.
        /// </summary>
        public delegate void OnSelectItemType(object sender, MarkupElement markup);
        public OnSelectItemType OnSelectItem;
        private ScrollViewer _scrollViewer = null;
        private ScrollBar _verticalScrollBar = null;
        private ScrollBar _horizontalScrollBar = null;
        /// <summary>
        /// Horizontal offset to restore. It is updated by scrolls made while the horizontal
        /// scrollbar holds mouse capture, and by the manual-scroll handler and
        /// SaveCurrentHScrollPosition.
        /// </summary>
        double _currentHScrollPosSaved = 0.0;

        public ExtendedTreeView()
            : base()
        {
            CreateResources();
        }

        /// <summary>
        /// The tree's view: the items are the Children of the root in DataContext, each node shows
        /// its OZ and name with its Children below, and its container follows IsExpanded (two-way)
        /// and Visible.
        /// </summary>
        void CreateResources()
        {
            SetBinding(ItemsSourceProperty, new Binding("Children"));

            // The template applies to items of type DataClass, and the same Children binding makes
            // it recurse through every level.
            HierarchicalDataTemplate itemTemplate = new HierarchicalDataTemplate(typeof(DataClass));
            itemTemplate.ItemsSource = new Binding("Children");
            FrameworkElementFactory header = new FrameworkElementFactory(typeof(StackPanel));
            header.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            FrameworkElementFactory oz = new FrameworkElementFactory(typeof(TextBlock));
            oz.SetBinding(TextBlock.TextProperty, new Binding("Oz"));
            oz.SetValue(FrameworkElement.MarginProperty, new Thickness(0d, 0d, 4d, 0d));
            header.AppendChild(oz);
            FrameworkElementFactory name = new FrameworkElementFactory(typeof(TextBlock));
            name.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            header.AppendChild(name);
            itemTemplate.VisualTree = header;
            ItemTemplate = itemTemplate;

            Style itemContainerStyle = new Style(typeof(TreeViewItem));
            itemContainerStyle.Setters.Add(new Setter(TreeViewItem.IsExpandedProperty, new Binding("IsExpanded") { Mode = BindingMode.TwoWay }));
            // BooleanToVisibilityConverter maps false to Collapsed, so nodes with Visible false
            // take no space.
            itemContainerStyle.Setters.Add(new Setter(UIElement.VisibilityProperty, new Binding("Visible") { Converter = new BooleanToVisibilityConverter() }));
            ItemContainerStyle = itemContainerStyle;
        }
        

        public const int Threshold = 1000;
        /// <summary>
        /// True only when DataContext is set and its FillableItems is above 1000; exactly 1000
        /// gives false. DataContext must be a DataClass or the cast throws.
        /// </summary>
        public bool ThresholdExceeded
        {
            get
            {
                bool result = false;
                if (this.DataContext != null)
                {
                    result = ((DataClass)this.DataContext).FillableItems > Threshold;
                }
                return result;
            }
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
        }

        /// <summary>
        /// PropertyChanged handler for the root. When CurrentlyHighlighted changes, it scrolls to
        /// the parent of the highlighted node if that parent's top content block is highlighted.
        /// </summary>
        private void BringItemIntoView(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentlyHighlighted")
            {
                DataClass element = this.DataContext as DataClass; 
                if (element != null)
                {
                    DataClass currentHighlighted = element.GetRoot().CurrentlyHighlighted;
                    DataClass dataClass = currentHighlighted.DataParent;
                    if (dataClass.TopContentBlock != null && dataClass.TopContentBlock.Highlighted == true)
                    {
                        ScrollIntoView(dataClass);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the node's LevelPath, split on dots, one level at a time. At each level the
        /// current ItemsControl's virtualizing panel generates that child index, and the walk then
        /// descends into the generated container. For a path "0.2.5", the loop starts at the second
        /// segment: the tree brings its child 2 into view, then that container's child 5.
        /// </summary>
        public void ScrollIntoView(DataClass dataClass)
        {
            try
            {
                string path = dataClass.LevelPath();
                string[] ids = path.Split('.');
                ItemsControl currentParent = this;
                // ItemsHost and BringIndexIntoView are non-public members reached by reflection.
                // If a lookup returns null, the following call throws and the catch below logs it.
                VirtualizingStackPanel spanel = currentParent.GetType().GetProperty("ItemsHost", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this, null) as VirtualizingStackPanel;
                for (int i = 1; i < ids.Length; i++)
                {
                    int id;
                    bool wasFrozen = false;
                    // Segments that are not numbers are skipped without descending.
                    if (!int.TryParse(ids[i], out id))
                    {
                        continue;
                    }
                    object[] parameters = new object[] { id };
                    spanel = currentParent.GetType().GetProperty("ItemsHost", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(currentParent, null) as VirtualizingStackPanel;
                    // An out-of-range index or a panel that is not virtualizing leaves
                    // currentParent unchanged, and the walk moves on to the next segment.
                    if (spanel != null && //virtualizing panel not null
                        id >= 0 && id < currentParent.Items.Count) //valid item index
                    {
                        ItemsControl parentContainer = null;
                        if (parentContainer == null)
                        {
                            wasFrozen = true;
                            object datacontext = spanel.DataContext;
                            // BringIndexIntoView generates the container; the Send-priority Invoke
                            // then reads it from the generator. If no container exists, the
                            // walk stops below.
                            spanel.GetType().GetMethod("BringIndexIntoView", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(spanel, parameters);
                            this.Dispatcher.Invoke(DispatcherPriority.Send, new DispatcherOperationCallback(delegate { parentContainer = (ItemsControl)currentParent.ItemContainerGenerator.ContainerFromIndex(id); return null; }), null);
                        }
                        currentParent = parentContainer;
                        if (!wasFrozen) continue;
                        // Stops when no container was generated, since there is no deeper level to
                        // walk.
                        if (currentParent == null) break;
                    }
                }
            }
            catch (Exception e)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "ScrollIntoView", e);
            }
        }

        /// <summary>
        /// Assumes the template root's first child is the ScrollViewer. VisualTreeHelper.GetChild
        /// throws if the template has no children yet, and a null result is not cached.
        /// </summary>
        public ScrollViewer ScrollViewer
        {
            get
            {
                if (this._scrollViewer == null)
                {
                    DependencyObject depChild = VisualTreeHelper.GetChild(this, 0);
                    if (depChild != null)
                    {
                        this._scrollViewer = VisualTreeHelper.GetChild(depChild, 0) as ScrollViewer;
                    }
                }
                return this._scrollViewer;
            }
        }
        public ScrollBar VerticalScrollBar
        {
            get
            {
                if (this._verticalScrollBar == null)
                {
                    this._verticalScrollBar = GetScrollBar(Orientation.Vertical);
                }
                return this._verticalScrollBar;
            }
        }
        public ScrollBar HorizontalScrollBar
        {
            get
            {
                if (_horizontalScrollBar == null)
                {
                    _horizontalScrollBar = GetScrollBar(Orientation.Horizontal);
                }
                return _horizontalScrollBar;
            }
        }

        /// <summary>
        /// Scrolls that do not come from the captured horizontal scrollbar, such as vertical
        /// scrolling, are pulled back to the saved horizontal offset. Dragging the horizontal
        /// scrollbar updates the saved offset instead.
        /// </summary>
        public void OnScrollViewerScroll(object sender, RoutedEventArgs e)
        {
            if (HorizontalScrollBar.IsMouseCaptureWithin==false)
            {
                ScrollViewer.ScrollToHorizontalOffset(_currentHScrollPosSaved);
            }
            else
            {
                // update current postion
                _currentHScrollPosSaved = ScrollViewer.HorizontalOffset;
            }

        }
        public void OnScrollManualScroll(object sender, RoutedEventArgs e)
        {
            _currentHScrollPosSaved = ScrollViewer.HorizontalOffset;
        }
        /// <summary>
        /// Returns the first collected ScrollBar with the requested orientation, or null if there
        /// is none. The property getters cache only non-null results.
        /// </summary>
        private ScrollBar GetScrollBar(Orientation orientation)
        {
            ScrollBar scrollbar = null;
            DependencyObjectInvestigator doi = new DependencyObjectInvestigator();
            doi.Investigate(this, typeof(ScrollBar));
            if (doi.CollectedObjects.Count > 0)
            {
                foreach (ScrollBar sb in doi.CollectedObjects)
                {
                    if (sb.Orientation == orientation)
                    {
                        scrollbar = sb;
                        break;
                    }
                }
            }
            return scrollbar;
        }

        /// <summary>
        /// Reads the scrollbar's Value. RestoreCurrentHScrollPosition writes it back through the
        /// cached field, so HorizontalScrollBar must have been read at least once before restoring.
        /// </summary>
        public void SaveCurrentHScrollPosition()
        {
            _currentHScrollPosSaved = HorizontalScrollBar.Value;
        }
        public void RestoreCurrentHScrollPosition()
        {
            _horizontalScrollBar.Value = _currentHScrollPosSaved;
        }
        /// <summary>
        /// Each top-level container gets this tree and the OnSelectItem delegate as it is at this
        /// moment; containers then create their own children the same way.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            NoScrollTreeViewItem tvItem = new NoScrollTreeViewItem(this);
            tvItem.OnSelectItem += this.OnSelectItem;
            return tvItem;
        }

    }
}
