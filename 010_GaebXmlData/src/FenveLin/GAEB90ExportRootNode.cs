/*
 * Writes a tree of child nodes to a GAEB90 or D84 file from a root node whose one ExportHelper is
 * shared by every child. The constructor fills the helper with the OZ mask, the phase, the high
 * VAT rate and whether top-level children are lots. Each file-name overload opens the file, resets
 * the line number to 1 and passes the writer and helper to the children in order, so line numbers
 * run on from one child to the next. Errors come back through the out exception with a false
 * result.
 */
using System;
using System.CodeDom;
using System.IO;
using System.Linq;
using System.Text;
using FenveLin.Import;
using FenveLin.LoadStatistics;

namespace FenveLin {
  /// <summary>
  /// Remembers some global data for GAEB90Export
  /// </summary>
  public class GAEB90ExportRootNode : GAEB90ExportNode {
    private ExportHelper _exportHelper;
    public ExportHelper ExportHelper { get { return _exportHelper; } }

    /// <summary>
    /// Constructor
    /// </summary>
    public GAEB90ExportRootNode(OzMask ozMask, VatRateCenter vatRateCenter, bool topLevelAreLots, string phase)
      : base(TNode.Root) {
      _exportHelper = new ExportHelper(ozMask, phase);
      // A null high rate becomes 0.
      _exportHelper.Vat = (double)(vatRateCenter.HighVatRate ?? 0);
      _exportHelper.HaveLots = topLevelAreLots;
    }

    public bool SaveToGAEB90File(string fileName, out Exception exception, LoadStatistics.LoadStatistics loadStatistics) {
      bool result = false;
      exception = null;
      Stream dataStream = null;
      StreamWriter streamWriter = null;
      try {
        dataStream = File.Create(fileName);
        Encoding encoding = Encoding.ASCII;
        try {
          // If this lookup throws, the catch keeps ASCII.
          encoding = Encoding.GetEncoding("CP850"); // DOS-Latin, Codepage 850 from Microsoft
        }
        catch {
          encoding = Encoding.ASCII;
        }
        streamWriter = new StreamWriter(dataStream, encoding);
        // Reset on every save, so saving the same root twice numbers from 1 both times.
        _exportHelper.LineNumber = 1;
        foreach (GAEB90ExportNode child in _children) {
          child.SaveToGAEB90File(streamWriter, _exportHelper, loadStatistics);
        }
        result = true;
      }
      catch (Exception ex) {
        exception = ex;
      }
      finally {
        // Closing the writer flushes buffered lines and closes the wrapped file stream. After a
        // failure, the partly written file stays on disk.
        if (streamWriter != null) streamWriter.Close();
      }
      return result;
    }

    public bool SaveToD84File(string fileName, out Exception exception) {
      bool result = false;
      exception = null;
      Stream dataStream = null;
      StreamWriter streamWriter = null;
      try {
        dataStream = File.Create(fileName);
        Encoding encoding = Encoding.ASCII;
        try {
          encoding = Encoding.GetEncoding("CP850"); // DOS-Latin, Codepage 850 from Microsoft
        }
        catch {
          encoding = Encoding.ASCII;
        }
        streamWriter = new StreamWriter(dataStream, encoding);
        _exportHelper.LineNumber = 1;
        foreach (GAEB90ExportNode child in _children) {
          child.SaveToD84File(streamWriter, _exportHelper);
        }
        result = true;
      }
      catch (Exception ex) {
        exception = ex;
      }
      finally {
        if (streamWriter != null) streamWriter.Close();
      }
      return result;
    }

    /// <summary>
    /// The root has no lines of its own, so this overload writes nothing and returns false.
    /// </summary>
    public override bool SaveToGAEB90File(StreamWriter streamWriter, ExportHelper exportHelper, LoadStatistics.LoadStatistics loadStatistics) {
      return false;
    }


    public override bool SaveToD84File(StreamWriter streamWriter, ExportHelper exportHelper) {
      return false;
    }
  }
}
