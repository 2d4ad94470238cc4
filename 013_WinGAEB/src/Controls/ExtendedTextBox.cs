/*
 * A TextBox that names itself with a running counter and selects all its text when it gets
 * keyboard focus or is double-clicked. A click on a box that does not yet have focus only gives it
 * focus. A static semaphore is shared by the click handler and DelayedFocus, so a pending delayed
 * focus can hold off click handling for up to a second. When the box loses focus, its text is
 * reset from the EditableMarkupElement in DataContext. PrintView only mirrors its dependency
 * property into a field and raises PropertyChanged.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using FenveLin;
using FenveLin.Tools;
using System.Threading;
using System.Globalization;

namespace WinGAEB.Controls
{
    public class ExtendedTextBox : TextBox, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by all ExtendedTextBox instances and by both SelectivelyIgnoreMouseButton and
        /// DelayedFocus.
        /// </summary>
        private static Semaphore focusLock = new Semaphore(1, 1);

        private string _id;
        private static int _counter = 0;
        private int _printView;
        public static readonly DependencyProperty PrintViewProperty = DependencyProperty.Register("PrintView", typeof(int), typeof(ExtendedTextBox), new PropertyMetadata(new PropertyChangedCallback(ExtendedTextBox.ChangePrintView)));
        private bool _catchesEnter;

        public event PropertyChangedEventHandler PropertyChanged;

        public string ID { get { return _id; } set { _id = value; } }
        public bool CatchesEnter { get { return _catchesEnter; } set { _catchesEnter = value; } }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public ExtendedTextBox()
        {
            // Format pattern for the name: with the counter at 0 the first box gets "_etb0" and
            // the next "_etb1". The same string becomes both ID and Name.
            _id = "_etb{0:D}";
            _printView = 0;
            _catchesEnter = false;
            this.Name = _id = string.Format(CultureInfo.InvariantCulture, _id, _counter++);
            // Registered with handledEventsToo set to true, so these handlers run even when
            // another handler has already marked the event handled.
            this.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SelectivelyIgnoreMouseButton), true);
            this.AddHandler(GotKeyboardFocusEvent, new RoutedEventHandler(SelectAllText), true);
            this.AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(SelectAllText), true);
        }

        #region PrintView
        public int PrintView
        {
            get { return this._printView; }
            set
            {
                if (this._printView != value)
                {
                    this._printView = value;
                    this.NotifyPropertyChanged("PrintView");
                }
            }
        }


        #endregion PrintView

        private static void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            // Walks up the visual tree to the nearest TextBox, which may be any TextBox, not only
            // an ExtendedTextBox. If the original source is not a UIElement, the walk starts at
            // null and the click is left alone.
            DependencyObject originalSource = e.OriginalSource as UIElement;
            while (originalSource != null && !(originalSource is TextBox))
                originalSource = VisualTreeHelper.GetParent(originalSource);

            if (originalSource != null)
            {
                var textbox = (TextBox)originalSource;
                // Waits up to one second for the shared slot; on timeout the click passes through
                // unchanged.
                if (focusLock.WaitOne(1000))
                {
                    try
                    {
                        if (!textbox.IsKeyboardFocusWithin)
                        {
                            // If the text box is not yet focussed, give it the focus and
                            // stop further processing of this click event.
                            textbox.Focus();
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

        private static void SelectAllText(object sender, RoutedEventArgs e)
        {
            // When OriginalSource is not a TextBox, nothing is selected.
            TextBox textBox = e.OriginalSource as TextBox;
            if (textBox != null)
                textBox.SelectAll();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void DelayedFocus()
        {
            // Same non-blocking pattern as in BindableRun but with this class's slot: a call made
            // while another request is pending is dropped. The slot is freed after the
            // idle-priority Focus runs, or in the catch if scheduling throws.
            if (focusLock.WaitOne(0))
            {
                try
                {
                    BringIntoView();
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new System.Action(delegate
                    {
                        try
                        {
                            Focus();
                            WinGAEBGlobals.Instance.FileLog.TraceMessage(LogLevel.WhereAmI, "ExtendedTextBox::DelayedFocus", string.Format(CultureInfo.CurrentCulture, "Focus: {0}", ID));
                        }
                        catch (Exception exp)
                        {
                            WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.FATAL, "ExtendedTextBox::DelayedFocus", exp);
                        }
                        finally
                        {
                            focusLock.Release();
                        }
                    }));
                }
                catch
                {
                    focusLock.Release();
                }
            }
        }

        private void NotifyPropertyChanged(String info)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Only mirrors the new value into the field; unlike BindableRun, the text is not changed.
        /// </summary>
        public static void ChangePrintView(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            try
            {
                ExtendedTextBox b = property as ExtendedTextBox;
                b.PrintView = (int)args.NewValue;
            }
            catch (Exception exp)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.FATAL, "ExtendedTextBox::ChangePrintView", exp);
            }
        }

        protected override void OnLostFocus(System.Windows.RoutedEventArgs e)
        {
            base.OnLostFocus(e);

            this.GetValue(Validation.ErrorsProperty);
            // Reloads Text from the DataContext's Content after the base handling; the DataContext
            // must be an EditableMarkupElement or the cast throws.
            this.Text = ((EditableMarkupElement)this.DataContext).Content;
        }

        /// <summary>
        /// Returns the nearest ExtendedTextBox at or above dp in the visual tree. It returns null
        /// when dp is null, when none is found, or when GetParent throws, as it does for elements
        /// that are not visuals.
        /// </summary>
        public static ExtendedTextBox GetBoxFromTextBoxView(DependencyObject dp)
        {
            ExtendedTextBox box = null;
            DependencyObject dpo = dp;
            try
            {
                while (dpo != null)
                {
                    if (dpo is ExtendedTextBox)
                    {
                        box = dpo as ExtendedTextBox;
                        break;
                    }
                    dpo = VisualTreeHelper.GetParent(dpo);
                }
            }
            catch (Exception)
            {
            }
            return box;
        }
    }
}
