/*
 * Shows a progress window while a GAEB file loads. On Loaded it counts the positions in the parent
 * window's XML handler data and sets the progress bar's maximum to that total. The bar and a label
 * are both bound to the parent's PositionLoadCount, so they follow the load as it runs. If the
 * load statistics contain any info, warning, error or fatal error, the window grows and lists the
 * counts and every message, colour-coded, with buttons to close it or copy the list. ParentWindow,
 * File and Statistics must be set before the window is shown, because Window_Loaded reads all
 * three.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using WinGAEB.Tools;
using FenveLin;
using FenveLin.LoadStatistics;

namespace WinGAEB {

/// <summary>
/// Interaction logic for LoaderWindow.xaml
/// </summary>
public partial class LoaderWindow : System.Windows.Window, INotifyPropertyChanged {
  public LoaderWindow() {
    InitializeComponent();
  }

  /// <summary>
  /// Filled by MakeDataClassFlat with every descendant of the handler's data, in pre-order. The
  /// root itself is not included.
  /// </summary>
  private List<FenveLin.DataClass> _flatMarkups = new List<FenveLin.DataClass>();

  WinGAEBMainWindow _ParentWindow = null;
  public WinGAEBMainWindow ParentWindow {
    set { _ParentWindow = value; }
    get { return _ParentWindow; }
  }

  string _FileToLoad = null;
  public string File {
    get { return _FileToLoad; }
    set { _FileToLoad = value; }
  }

  int _allPositions = 0;
  FenveLin.LoadStatistics.LoadStatistics _loadStatistics = null;
  public FenveLin.LoadStatistics.LoadStatistics Statistics {
    set { _loadStatistics = value; }
  }

  /// <summary>
  /// Each child is added before its own children. For example, a root with children A (which has
  /// child A1) and B gives the order A, A1, B.
  /// </summary>
  void MakeDataClassFlat(FenveLin.DataClass dataClass) {
    foreach (var child in dataClass.Children) {
      _flatMarkups.Add(child);
      MakeDataClassFlat(child);
    }
  }

  bool _showStats = false;

  void Window_Loaded(object sender, RoutedEventArgs e) {
    int positionsWithQu = 0;

    // Info, warnings, errors or fatal errors open the message list.
    _showStats = _loadStatistics != null && (_loadStatistics.HasInfo() || _loadStatistics.HasWarnings() || _loadStatistics.HasErrors() || _loadStatistics.HasFatalErrors());

    int loadedPosStructureCount = 0;
    // CountPositions fills the three counters through ref. _allPositions becomes both the total
    // label and the progress bar's maximum.
    FenveLin.HeaderData headerData = ParentWindow.XMLHandler.GetHeaderData();

    (ParentWindow.XMLHandler.DataContext).CountPositions(ref loadedPosStructureCount, ref positionsWithQu, ref _allPositions, (tGaebLoadStatistics)_loadStatistics, headerData, true);

    InfoText.Content = String.Format(System.Globalization.CultureInfo.CurrentCulture, "Lade Datei {0} ... Bitte haben sie einen Augenblick Geduld", WinGAEBTools.GetShortPathString(File, 40));

    AllPositionsText.Content = _allPositions.ToString(System.Globalization.CultureInfo.CurrentCulture);

    // A single one-way binding to the parent's PositionLoadCount drives both the label text and
    // the bar value, so they always show the same number.
    System.Windows.Data.Binding barBinding = new System.Windows.Data.Binding("PositionLoadCount");
    barBinding.Source = ParentWindow;
    barBinding.Mode = System.Windows.Data.BindingMode.OneWay;
    this.LoadedPositionsText.SetBinding(ContentControl.ContentProperty, barBinding);
    this.LoaderProgress.SetBinding(System.Windows.Controls.Primitives.RangeBase.ValueProperty, barBinding);

    this.LoaderProgress.Minimum = 0;
    // With zero positions the bar's range is 0 to 0.
    this.LoaderProgress.Maximum = _allPositions;

    MakeDataClassFlat(ParentWindow.XMLHandler.DataContext);

    if (_showStats) {
      Messages.Visibility = Visibility.Visible;
      CloseBtn.Visibility = Visibility.Visible;
      CopyToClipboardBtn.Visibility = Visibility.Visible;
      // Only when there are messages to show does the window display the list and buttons and grow
      // to a height of 360.
      this.Height = 360;

      Messages.Items.Add(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Die Datei \"{0}\" wurde geladen.", WinGAEBTools.GetShortPathString(File, 40)));
      // The "d" format prints the integer counts as plain decimals, for example "Fehler: 3".
      Messages.Items.Add(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Schwere Fehler: {0:d}", _loadStatistics.FatalErrors.Count));
      Messages.Items.Add(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Fehler: {0:d}", _loadStatistics.Errors.Count));
      Messages.Items.Add(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Warnungen: {0:d}", _loadStatistics.Warnings.Count));
      // Empty strings act as blank separator lines between the groups of messages.
      Messages.Items.Add("");

      if (_loadStatistics.HasFatalErrors()) {
        // Fatal errors are StringWithMetadata entries and only their Value is shown. Errors and
        // warnings are listed directly as strings.
        foreach (StringWithMetadata fatal in _loadStatistics.FatalErrors) {
          string err = fatal.Value;
          ListBoxItem item = new ListBoxItem();
          item.Content = String.Format(System.Globalization.CultureInfo.CurrentCulture, "Schwerer Fehler: {0}", err);
          item.Foreground = System.Windows.Media.Brushes.Red;
          Messages.Items.Add(item);
        }

        Messages.Items.Add("");
      }

      if (_loadStatistics.HasErrors()) {
        foreach (string err in _loadStatistics.Errors) {
          ListBoxItem item = new ListBoxItem();
          item.Content = String.Format(System.Globalization.CultureInfo.CurrentCulture, "Fehler: {0}", err);
          item.Foreground = System.Windows.Media.Brushes.Red;
          Messages.Items.Add(item);
        }

        Messages.Items.Add("");
      }

      if (_loadStatistics.HasWarnings()) {
        foreach (string warning in _loadStatistics.Warnings) {
          ListBoxItem item = new ListBoxItem();
          item.Content = String.Format(System.Globalization.CultureInfo.CurrentCulture, "Warnung: {0}", warning);
          item.Foreground = System.Windows.Media.Brushes.Orange;
          Messages.Items.Add(item);
        }

        Messages.Items.Add("");
      }

      // Info entries are added as uncoloured plain strings in the form "key: value".
      foreach (KeyValuePair<string, string> entry in _loadStatistics.Info) {
        Messages.Items.Add(String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}: {1}", entry.Key, entry.Value));
      }
    }
  }

  private void CloseClick(object sender, RoutedEventArgs e) {
    Close();
  }

  /// <summary>
  /// Builds one line per list entry, using the Content of a coloured ListBoxItem or the plain
  /// string itself. Each line ends with "\n", so separator entries become empty lines in the copied
  /// text.
  /// </summary>
  void OnCopyContentToClipboard(object sender, RoutedEventArgs e) {
    string content = String.Empty;
    foreach (object item in Messages.Items) {
      ListBoxItem listItem = item as ListBoxItem;
      object text = listItem != null ? listItem.Content : item;
      content += String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}\n", text);
    }

    Clipboard.SetText(content);
  }

  public event PropertyChangedEventHandler PropertyChanged;

  /// <summary>
  /// Raises PropertyChanged only when at least one handler is attached.
  /// </summary>
  private void NotifyPropertyChanged(String info) {
    if (PropertyChanged != null) {
      PropertyChanged(this, new PropertyChangedEventArgs(info));
    }
  }

}
}
