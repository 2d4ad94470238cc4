/*
 * Renders the fatal errors of a LoadStatistics object like SmallErrorWindow, but as inline
 * elements appended to one Messages text element rather than as list items. https links get a line
 * break placed before them. mailto links and plain text are appended directly, so consecutive text
 * entries run together unless they contain "[nl]", which becomes CR-LF.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace WinGAEB
{
    /// <summary>
    /// Interaction logic for SmallerErrorWindow.xaml
    /// </summary>
    public partial class SmallerErrorWindow : Window
    {
        private FenveLin.LoadStatistics.LoadStatistics _loadStatistics;
        /// <summary>
        /// loadStatistics must be non-null, since Window_Loaded calls it. An empty title keeps the
        /// XAML title.
        /// </summary>
        public SmallerErrorWindow(FenveLin.LoadStatistics.LoadStatistics loadStatistics, string title)
        {
            InitializeComponent();
            _loadStatistics = loadStatistics;
            if(!String.IsNullOrEmpty(title))
            {
                this.Title = title;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_loadStatistics.HasFatalErrors())
            {
                foreach (FenveLin.LoadStatistics.StringWithMetadata strWithM in _loadStatistics.FatalErrors)
                {
                    String str = strWithM.Value;
                    if (!String.IsNullOrEmpty(str))
                    {
                        if (str.StartsWith("https://"))
                        {
                            ErrorWindowLink el = new ErrorWindowLink(String.Format(CultureInfo.CurrentCulture, "{0}", str), String.IsNullOrWhiteSpace(strWithM.Metadata) ? str : strWithM.Metadata);
                            // The break comes before each https link only, which puts the link on
                            // a new line after the preceding text.
                            LineBreak liBreak = new LineBreak();
                            Messages.Inlines.Add(liBreak);
                            Messages.Inlines.Add(el);
                        }
                        else if (str.StartsWith("mailto:"))
                        {
                            ErrorWindowLink el = new ErrorWindowLink(String.Format(CultureInfo.CurrentCulture, "{0}", str), str);
                            Messages.Inlines.Add(el);
                        }
                        else
                        {
                            // "[nl]" markers become CR-LF inside the run, which is the only way
                            // text entries get line breaks.
                            Run run = new Run(String.Format(CultureInfo.CurrentCulture, "{0}", str.Replace("[nl]", "\r\n")));
                            Messages.Inlines.Add(run);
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
