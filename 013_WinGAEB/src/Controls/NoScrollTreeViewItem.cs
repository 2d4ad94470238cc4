/*
 * A tree item that does not take keyboard focus, reports left clicks as markup through a callback,
 * and brings itself into view when its node becomes highlighted. It subscribes to the root
 * DataClass's PropertyChanged when initialized. It creates child containers of its own type that
 * share the tree reference and the callback.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using FenveLin;

namespace WinGAEB.Controls
{
    public class NoScrollTreeViewItem : TreeViewItem
    {
        ExtendedTreeView.OnSelectItemType onSelectItem;
        ExtendedTreeView _treeView = null;

        public NoScrollTreeViewItem(ExtendedTreeView treeView) : base()
        {
            this._treeView = treeView;
            this.RequestBringIntoView += new RequestBringIntoViewEventHandler(
                (object sender, RequestBringIntoViewEventArgs e) =>
                {
                    return;
                });
            this.Loaded += new RoutedEventHandler(
                (object sender, RoutedEventArgs e) =>
                {
                    // An unfocusable item does not take keyboard focus when clicked. The click
                    // handler is attached once the item is loaded.
                    this.Focusable = false;
                    this.MouseLeftButtonUp += new MouseButtonEventHandler(OnMouseLeftButtonUp);
                });
        }
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // DataContext must already be a DataClass here, or the cast throws.
            DataClass dataClass = (DataClass)DataContext;
            dataClass.GetRoot().PropertyChanged += new PropertyChangedEventHandler(BringItemIntoView);
        }
        public ExtendedTreeView TreeView { get { return _treeView; } }
        public ExtendedTreeView.OnSelectItemType OnSelectItem { get { return onSelectItem; } set { onSelectItem = value; } }
        
        private bool IsDataContextHighlighted(DataClass dataClass)
        {
            bool result = false;
            if(dataClass != null)
            {
                result = dataClass.TopContentBlock != null && dataClass.TopContentBlock.Highlighted;
            }
            return result;
        }

        /// <summary>
        /// Every item receives the root's notification and checks only its own node, bringing
        /// itself into view when its top content block is highlighted.
        /// </summary>
        private void BringItemIntoView(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentlyHighlighted")
            {
                DataClass element = this.DataContext as DataClass;
                if (element != null)
                {
                    DataClass currentHighlighted = element.GetRoot().CurrentlyHighlighted;
                    if (element.TopContentBlock != null && element.TopContentBlock.Highlighted == true)
                    {
                        this.BringIntoView();
                    }
                }
            }
        }
        /// <summary>
        /// Sends the node's own Markup if it has one, otherwise whatever GetValidMarkupInChildren
        /// returns. Nothing is sent when both are null.
        /// </summary>
        public void OnMouseLeftButtonUp(object mbsender, MouseButtonEventArgs mbe)
        {
            try
            {
                DataClass ltmclicked = this.DataContext as DataClass;
                if (OnSelectItem != null)
                {
                    MarkupElement markup = null;
                    
                    if(ltmclicked.Markup != null)
                    {
                        markup = ltmclicked.Markup;
                    }
                    else
                    {
                        markup = ltmclicked.GetValidMarkupInChildren();
                    }
                    if(markup != null)
                    {
                        OnSelectItem(this, markup);
                    }
                }
                // Marking the click handled stops it from bubbling to ancestor items, which would
                // otherwise report their own markup too.
                mbe.Handled = true;
            }
            catch (Exception e)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "NoScrollTreeViewItem::OnMouseLeftButtonUp", e);
            }
        }
        /// <summary>
        /// Child containers get the same tree and the callback as it is at creation time, so every
        /// level reports clicks the same way.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            NoScrollTreeViewItem tvItem = new NoScrollTreeViewItem(this._treeView);
            tvItem.OnSelectItem += this.OnSelectItem;
            return tvItem;
        }
    }
}
