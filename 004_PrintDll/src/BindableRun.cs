/*
 * Extends a WPF Run so its text can be data-bound and masked for printing. Bound values reach
 * onBoundTextChanged, which writes Text and keeps a saved copy. A change of the PrintView
 * dependency property reaches ChangePrintView, which copies the value into a plain field, raises
 * PropertyChanged, and then either shows a row of dots (value 2) or puts the saved copy back. The
 * saved copy is the state both paths share.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using FenveLin;

namespace PrintDll
{
    public class BindableRun : Run, INotifyPropertyChanged
    {
        /// <summary>
        /// Runs on every change of BoundText, including binding updates that skip the CLR setter.
        /// The value becomes Text and is saved; while prices are hidden it is only saved and the dots stay.
        /// </summary>
        static private void onBoundTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (((BindableRun) d).PrintView == 2)
            {
                ((BindableRun) d).savedText = (string) e.NewValue;
                return;
            }
            ((Run) d).Text = (string) e.NewValue;
            ((BindableRun) d).SaveText();
        }
        public static readonly DependencyProperty BoundTextProperty =
            DependencyProperty.Register("BoundText", typeof(string), typeof(BindableRun), 
                new PropertyMetadata(new PropertyChangedCallback(onBoundTextChanged)));
        public string BoundText 
        { 
            get { return (string)GetValue(BoundTextProperty); }
            // Saves the current Text before the new value lands; the callback then saves again
            // once Text has been replaced.
            set { SaveText();  SetValue(BoundTextProperty, value); }
        }
        int _printView;
        /// <summary>
        /// Last unmasked text; it starts empty, so leaving value 2 before any text arrives clears
        /// the run.
        /// </summary>
        string savedText;
        public BindableRun()
        {
            _printView = 0;
            savedText = "";
        }

        public static readonly DependencyProperty PrintViewProperty =
        DependencyProperty.Register("PrintView", typeof(int), typeof(BindableRun),
            new PropertyMetadata(new PropertyChangedCallback(ChangePrintView)));
        public int PrintView
        {
            // Reads the field, not the dependency property; the field follows the property only
            // through ChangePrintView.
            get { return _printView;}
            set
            {
                if (_printView != value)
                {
                    _printView = value;
                    NotifyPropertyChanged("PrintView");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
      
        private void SaveText()
        {
            // Skipped while masked so the dots never overwrite the saved text.
            if (PrintView != 2)
                savedText = Text;
        }
        private void RestoreText()
        {
            Text = savedText;
        }
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        static public void ChangePrintView(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            try
            {
                BindableRun run = property as BindableRun;
                if (run != null)
                {
                    // Syncs the field first, since SaveText and onBoundTextChanged read PrintView
                    // through it.
                    run.PrintView = (int)args.NewValue;
                    // Only 2 masks; any other value, such as 0 or 1, brings back the saved text.
                    if (run.PrintView == 2)
                        run.Text = ".............................";
                    else
                        run.RestoreText();
                }
            }
            catch (Exception e)
            {
                // Failures are logged instead of being thrown out of the property-change callback.
                ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "BindableRun::ChangePrintView", e);
            }
        }



    }
}
