using System;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Xps.Packaging;
using System.Windows.Controls;
using System.Windows.Xps.Serialization;
using FenveLin;

namespace PrintDll
{
    /// <summary>
    /// A LVItemPanel contains the visuals for one item. Its DataContext is a MarkupElement;
    /// the visuals are created by the current LVItemBuilder whenever the DataContext changes.
    /// </summary>
    public class LVItemPanel : StackPanel
    {
        // Constructors
        public LVItemPanel()
        {
            // Visuals are built on each DataContext change, not in the constructor.
            DataContextChanged += new DependencyPropertyChangedEventHandler(OnDataContextChanged);
            Orientation = Orientation.Vertical;
            Margin = new Thickness(0d, 0d, 0d, 0d);
        }

        // The argument "args.NewValue" is not always a MarkupElement at the time the
        // DataContextChanged event is raised. The resulting InvalidCastException is ignored.
        protected void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            try
            {
                if (args.NewValue != null)
                {
                    LVItemBuilder itemBuilder = LVItemBuilderManager.CurrentItemBuilder;
                    // Min and max width are both the builder's MaxWidth, so every item panel has
                    // exactly that width.
                    MaxWidth = itemBuilder.MaxWidth;
                    MinWidth = itemBuilder.MaxWidth;
                    // A PageBreakException raised by the builder is not caught here and reaches
                    // the code that set the DataContext.
                    CreateUIElements((MarkupElement)args.NewValue, itemBuilder);
                }
            }
            catch (InvalidCastException)
            {
                ;
            }
        }

        protected virtual void CreateUIElements(MarkupElement markupElement, LVItemBuilder itemBuilder)
        {
            // The panel is prepared before the element visuals are added to it.
            itemBuilder.UpdateParentPanel(this, MaxWidth);
            itemBuilder.CreateElementPanel(markupElement, this);
        }

        /// <summary>
        /// Unsubscribes the DataContextChanged handler to avoid a memory leak.
        /// </summary>
        public virtual void OnUnloaded(Object sender, RoutedEventArgs e)
        {
            // Removing a newly created delegate works because delegates compare equal by target
            // and method.
            DataContextChanged -= new DependencyPropertyChangedEventHandler(OnDataContextChanged);
        }
        
        public virtual void AddJumpableItem(DependencyObject dp, GaebInputFieldType inputFieldType)
        {
            
        }
    }
}
