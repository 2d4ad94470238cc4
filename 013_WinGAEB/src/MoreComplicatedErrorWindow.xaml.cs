using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace WinGAEB
{
    /// <summary>
    /// Interaction logic for SmallErrorWindow.xaml
    /// </summary>
    public partial class SmallErrorWindow : Window
    {
        private FenveLin.LoadStatistics.LoadStatistics _loadStatistics;

        /// <summary>
        /// An indeterminate (null) state reads as unchecked.
        /// </summary>
        public bool CheckBoxIsChecked
        {
            get
            {
                return MultiUseCheckBox.IsChecked ?? false;
            }
            set
            {
                MultiUseCheckBox.IsChecked=value;
            }
        }

        /// <summary>
        /// loadStatistics must be non-null, since Window_Loaded calls it. A null or empty title
        /// keeps the title from the XAML.
        /// </summary>
        public SmallErrorWindow(FenveLin.LoadStatistics.LoadStatistics loadStatistics, string title, string checkBoxText = null)
        {
            InitializeComponent();
            _loadStatistics = loadStatistics;
            CheckBoxIsChecked=false;
            if(!String.IsNullOrEmpty(title))
            {
                this.Title = title;
            }
            if(!String.IsNullOrEmpty(checkBoxText))
            {
                MultiUseCheckBox.Visibility=Visibility.Visible;
                MultiUseCheckBox.Content=checkBoxText;
            }
            else
            {
                // Hidden rather than Collapsed keeps the checkbox's space in the layout.
                MultiUseCheckBox.Visibility=Visibility.Hidden;
                MultiUseCheckBox.Content=null;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_loadStatistics.HasFatalErrors())
            {
                foreach (FenveLin.LoadStatistics.StringWithMetadata strWithM in _loadStatistics.FatalErrors)
                {
                    String str = strWithM.Value;
                    // Null or empty entries are skipped, so they add no blank rows.
                    if (!String.IsNullOrEmpty(str))
                    {
                        if (str.StartsWith("https://"))
                        {
                            ListBoxItem item = new ListBoxItem();
                            item.Content = new ErrorWindowLink(String.Format(CultureInfo.CurrentCulture, "{0}", str), String.IsNullOrWhiteSpace(strWithM.Metadata) ? str : strWithM.Metadata);
                            Messages.Items.Add(item);
                        }
                        else if (str.StartsWith("mailto:"))
                        {
                            ListBoxItem item = new ListBoxItem();
                            item.Content = new ErrorWindowLink(String.Format(CultureInfo.CurrentCulture, "{0}", str), str);
                            Messages.Items.Add(item);
                        }
                        else
                        {
                            ListBoxItem item = new ListBoxItem();
                            // For example, "Zeile 1[nl]Zeile 2" shows as two lines within one list
                            // item.
                            item.Content = String.Format(CultureInfo.CurrentCulture, "{0}", str.Replace("[nl]", "\r\n"));
                            Messages.Items.Add(item);
                        }
                    }
                }
            }
        }
        private void CloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
