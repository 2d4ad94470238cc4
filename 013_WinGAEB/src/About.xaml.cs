using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Input;

namespace WinGAEB
{
  /// <summary>
  /// Interaction logic for About.xaml
  /// </summary>
  public partial class About : Window
  {
    private string _version = "";
    private string _buildDate = "";

    public About()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Version and BuildDate have to be set before the window is shown, because the label text is
    /// built only once, when the window loads.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // A left click anywhere in the window closes it.
      MouseLeftButtonUp += delegate (object mbsender, MouseButtonEventArgs mbe)
      {
        this.Close();
      };

      KeyUp += new KeyEventHandler(CloseOnEscape);

      // set initial value for label VersionLabel, since it cannot be set by databindings
      VersionLabel.Content = string.Format(System.Globalization.CultureInfo.CurrentCulture
        , "{0} ({1})", _version, _buildDate);
    }

    public string Version
    {
      get { return _version; }
      set { _version = value; }
    }
    public string BuildDate
    {
      get { return _buildDate; }
      set { _buildDate = value; }
    }

    /// <summary>
    /// Opens the default browser pointing to the 'link' that was clicked on.
    /// </summary>
    private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
    {
      // The shell opens the URI with the system's default handler, so the web link and the mailto
      // link each go to their own registered program.
      Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
      // Marking the event handled stops any further navigation handling for the link.
      e.Handled = true;
    }

    private void CloseOnEscape(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
      {
        Close();
      }
    }
  }
}
