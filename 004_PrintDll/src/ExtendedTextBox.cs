using System;
using System.Windows.Controls;
using System.Windows;
using System.Threading;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FenveLin;

namespace PrintDll
{
    /// <summary>
    /// Provide a validated textbox for WinGAEB print view.
    /// </summary>
    public class ExtendedTextBox : TextBox, INotifyPropertyChanged
    {
        /// <summary>
        /// Text box id.
        /// </summary>
        private string _id;

        /// <summary>
        /// Print view filter.
        /// </summary>
        private int _printView;

        /// <summary>
        /// Flag whether the box catches the enter key.
        /// </summary>
        private bool _catchesEnter;

        /// <summary>
        /// Handle focus.
        /// </summary>
        protected static Semaphore focusLock = new Semaphore(1, 1);

        /// <summary>
        /// Create a unique ID.
        /// </summary>
        private static int _counter = 0;

        /// <summary>
        /// Mehtods to be called, if an object property is changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Define a text box id.
        /// </summary>
        public string ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// Flag whether the box catches the enter key.
        /// </summary>
        public bool CatchesEnter
        {
            get
            {
                return _catchesEnter;
            }
            set
            {
                _catchesEnter = value;
            }
        }

        /// <summary>
        /// Create a new box.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public ExtendedTextBox() : base()
        {
            _id = "_etb{0:D}";
            _printView = 0;
            _catchesEnter = false;

            // _id first holds the format pattern and is then replaced by the formatted result, so
            // both Name and ID become "_etb" plus the counter value. For example, the fourth box
            // created gets "_etb3".
            Name = _id = string.Format(System.Globalization.CultureInfo.InvariantCulture, _id, _counter++);

            // Passing true registers the handler for events the TextBox has already marked
            // handled. The base TextBox handles mouse-down itself, so without this these handlers
            // would not run.
            AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SelectivelyIgnoreMouseButton), true);
            AddHandler(GotKeyboardFocusEvent, new RoutedEventHandler(SelectAllText), true);
            AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(SelectAllText), true);
        }

        /// <summary>
        /// Define print view filter.
        /// </summary>
        public int PrintView
        {
            get
            {
                return _printView;
            }
            set
            {
                // Raises PropertyChanged only on a real change, so setting the same value again
                // notifies no one.
                if (_printView != value)
                {
                    _printView = value;
                    NotifyPropertyChanged("PrintView");
                }
            }
        }

        /// <summary>
        /// Looks for a mouse event on a textbox class. Called, if the mouse button is clicked, before a click event is raised.
        /// </summary>
        /// <param name="sender">The object that sends the event handler.</param>
        /// <param name="e">The object that contains the event parameters.</param>
        private static void SelectivelyIgnoreMouseButton(Object sender, MouseButtonEventArgs e)
        {
            DependencyObject parent = e.OriginalSource as UIElement;
            // OriginalSource can be an element inside the template, so the walk goes up the visual
            // tree to the owning TextBox.
            while (parent != null && !(parent is TextBox))
                parent = VisualTreeHelper.GetParent(parent);

            if (parent != null)
            {
                var textBox = (TextBox)parent;
                // Waits at most one second for the shared lock. If it times out, the click gets
                // default TextBox handling and no forced focus.
                if (focusLock.WaitOne(1000))
                {
                    try
                    {
                        // Only the click that brings focus into the box is intercepted. Later
                        // clicks in a focused box position the caret normally.
                        if (!textBox.IsKeyboardFocusWithin)
                        {
                            textBox.Focus();
                            // Marking the click handled stops the TextBox from placing the caret
                            // at the click point. The select-all done on focus therefore stays in
                            // place.
                            e.Handled = true;
                        }
                    }
                    finally
                    {
                        focusLock.Release();
                    }
                }
            }
        }

        /// <summary>
        /// Event handler. Select all text in the text box.
        /// </summary>
        /// <param name="sender">The object that sends the event handler.</param>
        /// <param name="e">The object that contains the event parameters.</param>
        private static void SelectAllText(object sender, RoutedEventArgs e)
        {
            // Only acts when the TextBox itself is the original source. Events raised by its inner
            // parts leave the selection unchanged.
            var textBox = e.OriginalSource as TextBox;
            if (textBox != null)
                textBox.SelectAll();
        }

        /// <summary>
        /// Invokes any delegates added to the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="info">field name, or properties name</param>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Change <see cref="PrintView"/>.
        /// </summary>
        /// <param name="property">Dependency property.</param>
        /// <param name="args">Contains various arguments for the <see cref="ChangePrintView(DependencyObject, DependencyPropertyChangedEventArgs)"/> delegate.</param>
        public static void ChangePrintView(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            try
            {
                ExtendedTextBox t = (ExtendedTextBox)property;
                // The dependency property's new value is copied into the plain property, so
                // listeners on PropertyChanged see the change.
                t.PrintView = (int)args.NewValue;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Called when a control loses keyboard focus.
        /// </summary>
        /// <param name="e">The event data for a routed event.</param>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // Update validation binding value in case it changed but didn't validate at that point.
            GetValue(Validation.ErrorsProperty);
            // Requires DataContext to be an EditableMarkupElement, otherwise the cast throws. Any
            // edit not yet written back to Content is replaced by Content.
            Text = ((EditableMarkupElement)DataContext).Content;
        }

        /// <summary>
        /// Find the <see cref="ExtendedTextBox"/> that contains the given element.
        /// </summary>
        /// <param name="dp">The dependency property.</param>
        /// <returns>The containing box, or null if none is found.</returns>
        public static ExtendedTextBox GetBoxFromTextBoxView(DependencyObject dp)
        {
            ExtendedTextBox extendedTextBox = null;
            DependencyObject child = dp;
            try
            {
                // dp itself counts as a match. A null dp returns null.
                while (child != null)
                {
                    if (child is ExtendedTextBox)
                    {
                        extendedTextBox = child as ExtendedTextBox;
                        break;
                    }
                    child = VisualTreeHelper.GetParent(child);
                }
            }
            catch (Exception) { }

            return extendedTextBox;
        }

        /// <summary>
        /// Identifier for the <see cref="PrintView"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PrintViewProperty =
            DependencyProperty.Register("PrintView", typeof(int), typeof(ExtendedTextBox), new PropertyMetadata(new PropertyChangedCallback(ChangePrintView)));
    }
}
