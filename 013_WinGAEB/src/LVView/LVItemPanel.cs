/*
 * A vertical StackPanel that renders one MarkupElement. When its DataContext is set, it takes the
 * current LVItemBuilder, fixes its width to the builder's MaxWidth and lets the builder create its
 * child elements. When the builder has a viewer, the panel forwards mouse-downs to it and
 * registers focusable children under the element's ValidDataParentID. OnUnloaded undoes the mouse
 * hook and the registration.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using FenveLin;
using FenveLin.Tools;

namespace WinGAEB.LVView
{
    public class LVItemPanel : StackPanel
    {
        public LVItemPanel()
            : base()
        {
            DataContextChanged += OnDataContextChanged;
            Orientation = System.Windows.Controls.Orientation.Vertical;
            Margin = new Thickness(0, 0, 0, 0);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            try
            {
                // A null DataContext builds nothing. Only an InvalidCastException from a value
                // that is not a MarkupElement is caught and logged; other exceptions propagate.
                if (args.NewValue != null)
                {
                    WinGAEBGlobals.Instance.FileLog.LogInfo("LVItemPanel", string.Format(CultureInfo.CurrentCulture, "Adding panel: {0} ({1})", ((MarkupElement)args.NewValue).ValidDataParentID, ((MarkupElement)args.NewValue).ValidDataParent.Name));
                    LVItemBuilder itemBuilder = LVItemBuilderManager.CurrentItemBuilder;
                    // MinWidth and MaxWidth both take the builder's MaxWidth, so the panel has a
                    // fixed width.
                    MaxWidth = itemBuilder.MaxWidth;
                    MinWidth = itemBuilder.MaxWidth;
                    CreateUIElements((MarkupElement)args.NewValue, itemBuilder);
                    if (itemBuilder.TheLVViewer != null)
                    {
                        PreviewMouseDown += itemBuilder.TheLVViewer.OnSubItemMouseDown;
                        Style = itemBuilder.Resources["ItemPanel"] as Style;
                    }
                }
            }
            catch (InvalidCastException exp)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.FATAL, "DataContextChanged", exp);
            }
        }

        private void CreateUIElements(MarkupElement markupElement, LVItemBuilder itemBuilder)
        {
            // MaxWidth has already been set by the caller when it is passed here.
            itemBuilder.UpdateParentPanel(this, MaxWidth);
            itemBuilder.CreateElementPanel(markupElement, this);
        }

        public void OnUnloaded(object sender, RoutedEventArgs e)
        {
            LVItemBuilder itemBuilder = LVItemBuilderManager.CurrentItemBuilder;
            if (itemBuilder.TheLVViewer != null)
            {
                PreviewMouseDown -= itemBuilder.TheLVViewer.OnSubItemMouseDown;
                Style = null;

                itemBuilder.TheLVViewer.DeleteJumpableItem(((MarkupElement)DataContext).ValidDataParentID, (MarkupElement)DataContext);
                DataContextChanged -= OnDataContextChanged;
            }
            // Detached on both paths; removing it a second time after the viewer branch has no
            // effect.
            DataContextChanged -= OnDataContextChanged;
        }

        public void AddJumpableItem(DependencyObject dp, GaebInputFieldType inputFieldType)
        {
            LVItemBuilder itemBuilder = LVItemBuilderManager.CurrentItemBuilder;
            if (itemBuilder.TheLVViewer != null)
            {
                // Registers dp with the viewer. If the viewer's currently focused element belongs
                // to the same data parent as this panel, FocusElement is called again.
                itemBuilder.TheLVViewer.AddJumpableItem(((MarkupElement)DataContext).ValidDataParentID, dp, inputFieldType);

                if (itemBuilder.TheLVViewer.CurrentFocused != null)
                {
                    try
                    {
                        // The focused object is tried as a FrameworkElement first; a
                        // FrameworkContentElement, such as a BindableRun, fails that cast and is
                        // handled in the catch.
                        if (((MarkupElement)DataContext).ValidDataParentID == ((MarkupElement)((FrameworkElement)itemBuilder.TheLVViewer.CurrentFocused.DependencyObject).DataContext).ValidDataParentID)
                        {
                            itemBuilder.TheLVViewer.FocusElement();
                        }
                    }
                    catch (InvalidCastException)
                    {
                        if (((MarkupElement)DataContext).ValidDataParentID == ((MarkupElement)((FrameworkContentElement)itemBuilder.TheLVViewer.CurrentFocused.DependencyObject).DataContext).ValidDataParentID)
                        {
                            itemBuilder.TheLVViewer.FocusElement();
                        }
                    }
                }
            }
        }
    }
}
