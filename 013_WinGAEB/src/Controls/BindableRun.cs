/*
 * A Run whose displayed Text follows the BoundText dependency property, except while PrintView is
 * 2. In that state it shows a fixed row of dots and keeps the real text aside in savedText. The
 * PrintView dependency property's callback copies the value into a plain field, then swaps in the
 * dots or restores the saved text. BoundText changes go through onBoundTextChanged, which checks
 * the same state. DelayedFocus scrolls the run into view and focuses it later at idle priority,
 * guarded by a semaphore that all instances share.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FenveLin.Tools;
using System.Threading;

namespace WinGAEB.Controls
{
    public class BindableRun : Run, INotifyPropertyChanged
    {
        /// <summary>
        /// Bindings set this through SetValue and skip the CLR setter below, so onBoundTextChanged
        /// is where Text is actually updated.
        /// </summary>
        public static readonly DependencyProperty BoundTextProperty = DependencyProperty.Register("BoundText", typeof(string), typeof(BindableRun), new PropertyMetadata(onBoundTextChanged));
        public static readonly DependencyProperty PrintViewProperty = DependencyProperty.Register("PrintView", typeof(int), typeof(BindableRun), new PropertyMetadata(new PropertyChangedCallback(BindableRun.ChangePrintView)));
        /// <summary>
        /// One slot shared by every BindableRun; a DelayedFocus call that finds it taken does
        /// nothing.
        /// </summary>
        private static Semaphore focusLock = new Semaphore(1, 1);

        /// <summary>
        /// Holds the real text while the dots are shown. Example: with PrintView 2, BoundText
        /// becoming "A" stores "A" here only; when PrintView returns to 0, RestoreText puts "A"
        /// into Text.
        /// </summary>
        private string savedText = "";
        private int _printView;

        public event PropertyChangedEventHandler PropertyChanged;

        public BindableRun()
        {
        }

        #region PrintView
        /// <summary>
        /// Setting this CLR property only updates the field and raises PropertyChanged; the dots
        /// are swapped in or out only by the PrintView dependency property's callback.
        /// </summary>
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

        private static void onBoundTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var node = (BindableRun)d;

            // The setter saves the old text, and this callback saves again after Text takes the
            // new value. While PrintView is 2 the dots stay and only the saved text takes the new value.
            if (node.PrintView == 2)
            {
                node.savedText = (string)e.NewValue;
                return;
            }
            node.Text = (string)e.NewValue;
            ((BindableRun)d).SaveText();
        }

        public string BoundText
        {
            get
            {
                return (string)GetValue(BoundTextProperty);
            }
            set
            {
                SaveText();
                SetValue(BoundTextProperty, value);
            }
        }

        private void SaveText()
        {
            if (this.PrintView != 2)
            {
                this.savedText = this.Text;
            }
        }

        private void RestoreText()
        {
            this.Text = this.savedText;
        }

        private void NotifyPropertyChanged(String info)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public static void ChangePrintView(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            try
            {
                BindableRun b = property as BindableRun;
                if (b != null)
                {
                    b.PrintView = (int)args.NewValue;
                    if (b.PrintView == 2)
                    {
                        b.Text = ".............................";
                    }
                    else
                    {
                        b.RestoreText();
                    }
                }
            }
            catch (Exception exp)
            {
                WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.FATAL, "BindableRun::ChangePrintView", exp);
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void DelayedFocus()
        {
            // WaitOne(0) does not block: if another focus request still holds the slot, this call
            // returns without focusing.
            if (focusLock.WaitOne(0))
            {
                try
                {
                    BringIntoView();
                    // The slot is released when the idle-priority callback finishes, or by the
                    // catch below if BringIntoView or scheduling throws.
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new System.Action(delegate
                    {
                        try
                        {
                            Focus();
                        }
                        catch (Exception exp)
                        {
                            WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.FATAL, "BindableRun::DelayedFocus", exp);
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
    }
}
