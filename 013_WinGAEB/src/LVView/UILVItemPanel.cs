/*
 * Builds and tears down the UI of one list view item panel bound to a MarkupElement. When the data
 * context changes, the panel takes its width, style and mouse handler from the current
 * UILVItemBuilder and its viewer, then has the builder create its child elements. Input fields of
 * the panel are registered with the viewer as jumpable items under the valid data parent ID of the
 * panel's markup element. On unload, the handler and style are detached and those items are
 * removed under the same ID.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PrintDll;
using DalreRel;
using FenveLin;
using FenveLin.Tools;

namespace WinGAEB.LVView
{
    /// <summary>
    /// Panel to show one listview item (PosNr, Lbl, ...)
    /// </summary>
    public class UILVItemPanel : LVItemPanel
    {
        public UILVItemPanel() : base()
        {
            // Swaps the base class handler for the derived one, so a data context change runs only
            // the logic below. Removing a handler that was never added has no effect.
            this.DataContextChanged -= base.OnDataContextChanged;
            this.DataContextChanged += OnDataContextChangedDerived;
        }

        private void OnDataContextChangedDerived(object sender, DependencyPropertyChangedEventArgs args)
        {
            try
            {
                // A null new context leaves the panel unchanged. A context that is not a
                // MarkupElement makes the casts throw InvalidCastException, which is logged as
                // critical instead of being passed on.
                if(args.NewValue != null)
                {
                    // if this is a prototype, then we might failat this point....
                    WinGAEBGlobals.Instance.FileLog.LogInfo("UILVItemPanel", String.Format(System.Globalization.CultureInfo.CurrentCulture, "Adding panel: {0} ({1})", ((MarkupElement)args.NewValue).ValidDataParentID, ((MarkupElement)args.NewValue).ValidDataParent.Name));

                    UILVItemBuilder itemBuilder = LVItemBuilderManager.CurrentItemBuilder as UILVItemBuilder;

                    if(itemBuilder != null)
                    {
                        // MinWidth and MaxWidth both take the builder's MaxWidth, which gives the
                        // panel one fixed width. CreateUIElements then passes that width to
                        // UpdateParentPanel.
                        this.MaxWidth = itemBuilder.MaxWidth;
                        this.MinWidth = itemBuilder.MaxWidth;
                    }
                    CreateUIElements((MarkupElement)args.NewValue, itemBuilder);
                    if(itemBuilder != null)
                    {
                        UILVItemBuilder uii = itemBuilder as UILVItemBuilder;
                        if(uii.TheLVViewer != null)
                        {
                            // The handler and style are attached only when a viewer exists.
                            // OnUnloaded detaches the same handler and resets the style.
                            this.PreviewMouseDown += uii.TheLVViewer.OnSubItemMouseDown;
                            this.Style = uii.Resources["ItemPanel"] as Style;
                        }
                    }
                }
            }
            catch(InvalidCastException ex)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Critical, "DataContextChanged", ex);
            }
        }

        /// <summary>
        /// Without a builder nothing is created. The parent panel is updated with the width before
        /// the element panel is filled from the markup element.
        /// </summary>
        protected override void CreateUIElements(MarkupElement markupElement, LVItemBuilder itemBuilder)
        {
            if(itemBuilder != null)
            {
                itemBuilder.UpdateParentPanel(this, MaxWidth);
                itemBuilder.CreateElementPanel(markupElement, this);
            }
        }

        public override void OnUnloaded(object sender, RoutedEventArgs e)
        {
            UILVItemBuilder itemBuilder = LVItemBuilderManager.CurrentItemBuilder as UILVItemBuilder;
            if(itemBuilder != null)
            {
                if(itemBuilder.TheLVViewer != null)
                {
                    this.PreviewMouseDown -= itemBuilder.TheLVViewer.OnSubItemMouseDown;
                    this.Style = null;
                    // Items are removed under the valid data parent ID, the same key that
                    // AddJumpableItem registers them under.
                    itemBuilder.TheLVViewer.DeleteJumpableItem(((MarkupElement)this.DataContext).ValidDataParentID, (MarkupElement)this.DataContext);
                    this.DataContextChanged -= base.OnDataContextChanged;
                }
            }
            this.DataContextChanged -= base.OnDataContextChanged;
        }

        public override void AddJumpableItem(DependencyObject dp, GaebInputFieldType inputFieldType)
        {
            UILVItemBuilder itemBuilder = LVItemBuilderManager.CurrentItemBuilder as UILVItemBuilder;
            if(itemBuilder != null)
            {
                if(itemBuilder.TheLVViewer != null)
                {
                    // The field is registered with the viewer under this panel's valid data parent
                    // ID, together with its input type.
                    itemBuilder.TheLVViewer.AddJumpableItem(((MarkupElement)this.DataContext).ValidDataParentID, dp, inputFieldType);
                    // set focus to this item if this child is currently focused...
                    if(itemBuilder.TheLVViewer.CurrentFocused != null)
                    {

                        // The focused object is first cast to FrameworkElement. If it is a
                        // FrameworkContentElement, that cast throws and the catch repeats the
                        // check with that type. FocusElement is called only when the focused
                        // element has the same valid data parent ID as this panel.
                        try
                        {
                            // if a framelement is focused
                            if(((MarkupElement)this.DataContext).ValidDataParentID
                                == ((MarkupElement)((FrameworkElement)itemBuilder.TheLVViewer.CurrentFocused.DependencyObject).DataContext).ValidDataParentID)
                            {
                                itemBuilder.TheLVViewer.FocusElement();
                            }
                        }
                        catch(InvalidCastException)
                        {
                            // or if a contentelement is focussed
                            if(((MarkupElement)this.DataContext).ValidDataParentID
                                == ((MarkupElement)((FrameworkContentElement)itemBuilder.TheLVViewer.CurrentFocused.DependencyObject).DataContext).ValidDataParentID)
                            {
                                itemBuilder.TheLVViewer.FocusElement();
                            }
                        }
                    }
                }
            }
        }

    }
}
