/*
 * Runs an Excel or tab-separated text export of the loaded GAEB data. The user picks options,
 * which are bound to the application settings, and then a target file; the export itself goes
 * through the GAEB handler. When the window closes, the caller can read the chosen file name and
 * any result statistics. When the DataContext is set, the current export option is remembered so
 * Cancel can put it back, and the same settings object is passed to the embedded options control.
 * GAEBHandler and the DataContext must both be set before Export is pressed, because its handler
 * uses both.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using FenveLin;
using FenveLin.LoadStatistics;

namespace WinGAEB {

/// <summary>
/// Interaction logic for ExcelExportWindow.xaml
/// </summary>
public partial class ExcelExportWindow : System.Windows.Window {
  public ExcelExportWindow() {
    InitializeComponent();
    DataContextChanged += OnDataContextChanged;
  }

  private string _exportFileName = "";

  public void OnDataContextChanged(Object sender, DependencyPropertyChangedEventArgs e) {
    WinGAEB.Settings.ApplicationSettings settings = (WinGAEB.Settings.ApplicationSettings)DataContext;
    // The value is saved each time the DataContext changes. CancelBtn_Click writes it back, which
    // undoes option changes made through the control.
    _exportType = settings.ExcelExportOptionsEnum;
    // The options control binds to this same settings object, so ticking its checkboxes changes
    // the settings directly.
    ExcelExportCtrl.DataContext = DataContext;
  }

  GAEB_XML_Handler _handler = null;
  public GAEB_XML_Handler GAEBHandler {
    // Read by ExportBtn_Click for the suggested file name, the starting folder and the export call
    // itself.
    set { _handler = value; }
  }

  LoadStatistics _detailResult = null;
  /// <summary>
  /// Stays null until Export is confirmed in the save dialog. After a failed export it holds at
  /// least one fatal error.
  /// </summary>
  public LoadStatistics ResultStatistics {
    get { return _detailResult; }
  }

  public string ExportFileName {
    get { return _exportFileName; }
  }

  private ExportType _exportType = ExportType.EXPORT_ALL;

  private void CancelBtn_Click(object sender, RoutedEventArgs e) {
    WinGAEB.Settings.ApplicationSettings settings = (WinGAEB.Settings.ApplicationSettings)DataContext;
    settings.ExcelExportOptionsEnum = _exportType;
    Close();
  }

  private void ExportBtn_Click(object sender, RoutedEventArgs e) {
    System.Windows.Forms.SaveFileDialog sfDialog = new System.Windows.Forms.SaveFileDialog();
    sfDialog.ValidateNames = false;

    using (sfDialog) {
      sfDialog.Filter = "Textdatei tabulatorgetrennt (*.txt)|*.txt|Excel Arbeitsmappe (*.xlsm)|*.xlsm";
      // FilterIndex counts from 1, so 2 preselects the .xlsm filter. It is read again after the
      // dialog to choose the format.
      sfDialog.FilterIndex = 2;
      sfDialog.FileName = _handler.MatchingXLSName();

      if (_handler.CurrentMainFileInfo != null) {
        sfDialog.InitialDirectory = _handler.CurrentMainFileInfo.DirectoryName;
      }

      if (sfDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
        ExportType exportType = (this.DataContext as WinGAEB.Settings.ApplicationSettings).ExcelExportOptionsEnum;
        // The TEXTDATA flag is always added to whatever options the user selected.
        exportType |= FenveLin.ExportType.TEXTDATA;

        _exportFileName = sfDialog.FileName;

        WinGAEBGlobalsData globals = WinGAEBGlobals.Instance;
        // Settings are saved before exporting, so the chosen options are kept even if the export
        // fails.
        globals.SettingsManager.SaveApplicationSettings();

        bool isXlsm = sfDialog.FilterIndex == 2;
        bool openFile = false;

        if (isXlsm) {
          if (MessageBox.Show("Soll die exportierte Datei mit Excel geöffnet werden?", "Excel Export", MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
            openFile = true;
          }
        }

        // On failure, statistics returned by the handler get a fatal error placed first. If the
        // handler returned none, a new object is created holding two fatal errors.
        if (!_handler.ExcelCsvExport(_exportFileName, exportType, isXlsm, openFile, out _detailResult)) {
          if (_detailResult != null) {
            _detailResult.AddFatalErrorOnTop("Excel Export fehlgeschlagen");
          } else {
            _detailResult = new LoadStatistics();
            _detailResult.AddFatalError("Excel Export fehlgeschlagen", null);
            _detailResult.AddFatalError("Keine Daten exportiert", null);
          }
        }
      }
    }

    // The window closes on every path, including when the save dialog is cancelled. In that case
    // ExportFileName keeps its earlier value, which starts empty.
    Close();
  }

  private void ResetBtn_Click(object sender, RoutedEventArgs e) {
    ExcelExportCtrl.UPChkBox.IsChecked = true;
    ExcelExportCtrl.UPSharesChkBox.IsChecked = false;
    ExcelExportCtrl.MlvNoBox.IsChecked = false;
    ExcelExportCtrl.UnitChkBox.IsChecked = true;
    ExcelExportCtrl.SumPriceChkBox.IsChecked = true;
    ExcelExportCtrl.LongTextChkBox.IsChecked = false;
    ExcelExportCtrl.PreAddTextChkBox.IsChecked = false;
    ExcelExportCtrl.PostAddTextChkBox.IsChecked = false;
    ExcelExportCtrl.ShortTextChkBox.IsChecked = true;
    ExcelExportCtrl.NachlassChkBox.IsChecked = false;
    // The bill-quantity box is only ticked when editable DA86 loading is active and copy
    // protection allows quantity capture.
    ExcelExportCtrl.BillQtyChkBox.IsChecked = (ParserGlobals.Instance.LoadingEditableDA86) && WinGAEBGlobals.Instance.GlobalCopyProtection.QtyCapture;
  }
}
}
