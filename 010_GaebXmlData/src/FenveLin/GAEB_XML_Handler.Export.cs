using System;
using System.Diagnostics;
using System.IO;
using FenveLin.ImExport;
using FenveLin.Tools;

namespace FenveLin
{
    public partial class GAEB_XML_Handler
    {
        #region Export

        /// <summary>
        /// Converts the working tree to GAEB 90 and writes it to fileName. It returns true only
        /// when the conversion had no fatal error and the write reported no exception; failures
        /// are logged, as in the other Save methods. owner is the window the save was started
        /// from.
        /// </summary>
        public bool SaveToGAEB90File(string fileName, object owner)
        {
            bool doResult = false;

            try
            {
                ParserGlobals.Instance.FileLog.LogInfo("SaveToGAEB90File", fileName);

                LoadStatistics.LoadStatistics loadStatistics;
                GAEB90ExportRootNode root = _myGAEB.GetGAEB90Export(_vatRateCenter, InfoClassObject.TopLevelAreLots, out loadStatistics);

                if (loadStatistics.HasFatalErrors())
                {
                    ParserGlobals.Instance.FileLog.Log(LogLevel.Error, "SaveToGAEB90File", "Schwerer Fehler beim Konvertieren der Ausschreibung.");
                }
                else if (root.SaveToGAEB90File(fileName, out _saveException, loadStatistics))
                {
                    doResult = true;
                    ParserGlobals.Instance.FileLog.LogInfo("File save success!", fileName);
                }
                else
                {
                    ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "SaveToGAEB90File", _saveException);
                }
            }
            catch (UnauthorizedAccessException)
            {
                ParserGlobals.Instance.FileLog.Log(LogLevel.Error, "Saving file", "Unable to access.");
                return doResult;
            }
            catch (Exception ex)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "Saving file", ex);
            }

            return doResult;
        }

        /// <summary>
        /// Builds the .xlsx workbook of the loaded tender. Returns null on failure; the reason is
        /// then in loadStatistics, which is null only if no tender is loaded.
        /// </summary>
        public Stream XlsxExcelExportString(ExportType toExport, out LoadStatistics.LoadStatistics loadStatistics)
        {
            Stream result = null;
            loadStatistics = null;

            try
            {
                ExportOrder order = new ExportOrder(toExport);
                // With an additional file loaded, the offer data is exported too.
                if (!String.IsNullOrEmpty(_currentAdditionalFile))
                {
                    order.OfferRelevantData = true;
                }
                ExcelExportData exportData = _myGAEB.GetExcelExport(order, out loadStatistics);

                Exception exception;
                result = new XlsxExcelExporter().Export(exportData, toExport, out exception);
                if (exception != null)
                {
                    result = null;
                    ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "XlsxExcelExportString", exception);
                    loadStatistics.AddFatalError("ExcelExport");
                    loadStatistics.AddFatalError(exception.Message);
                }
            }
            catch (Exception ex)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "XlsxExcelExportString", ex);
                if (loadStatistics != null)
                {
                    loadStatistics.AddFatalError("ExcelExport");
                    loadStatistics.AddFatalError(ex.Message);
                }
            }

            return result;
        }

        /// <summary>
        /// Writes the Excel export to filePath: an .xlsx workbook when isXlsm is set, else the
        /// tab-separated text file of ExcelExport. A workbook name that does not end in ".xlsx"
        /// gets that extension. openFile starts Excel with the workbook.
        /// </summary>
        public bool ExcelCsvExport(string filePath, ExportType toExport, bool isXlsm, bool openFile, out LoadStatistics.LoadStatistics statistics)
        {
            bool bRet = false;
            statistics = new LoadStatistics.LoadStatistics();

            if (_myGAEB == null)
            {
                statistics.AddFatalError("ExcelExport");
                statistics.AddFatalError("No Data to export");
                return bRet;
            }

            try
            {
                if (isXlsm)
                {
                    if (!string.Equals(Path.GetExtension(filePath), ".xlsx", StringComparison.OrdinalIgnoreCase))
                    {
                        filePath = Path.ChangeExtension(filePath, ".xlsx");
                    }
                    using (Stream workbook = XlsxExcelExportString(toExport, out statistics))
                    {
                        if (workbook != null)
                        {
                            using (FileStream file = File.Create(filePath))
                            {
                                workbook.CopyTo(file);
                            }
                            bRet = true;
                        }
                    }
                    if (bRet && openFile)
                    {
                        // The path is quoted so that folders with spaces reach Excel as one argument.
                        Process.Start("excel.exe", "\"" + filePath + "\"");
                    }
                }
                else
                {
                    bRet = ExcelExport(filePath, toExport, false, false, out statistics);
                }
            }
            catch (Exception e)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "ExcelCsvExport", e);
                if (statistics == null)
                {
                    statistics = new LoadStatistics.LoadStatistics();
                }
                statistics.AddFatalError("ExcelExport");
                statistics.AddFatalError(e.Message);
                bRet = false;
            }

            return bRet;
        }

        #endregion Export
    }
}
