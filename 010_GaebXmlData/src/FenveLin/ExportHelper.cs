/*
 * Holds the state shared by all sections while one GAEB 90 or D84 export is written. It keeps the
 * running line counter and the item count, plus settings that nodes read when they format their
 * lines: the OZ mask, the phase code, the lot flag and the price options. Pass one instance
 * through the whole save, so that line numbers keep rising across section boundaries and the
 * closing line sees the final item count.
 */
using FenveLin.Import;

namespace FenveLin
{
    /// <summary>
    /// A helper class to save data that is common for all sections of the
    /// newly create GAEB90 file.
    /// <para>The <see cref="_lineNumber"/> increases after each line produced.</para>
    /// </summary>
    public class ExportHelper
    {
        private OzMask _ozMask;
        private double _vat;
        private int _lineNumber = 1;
        private int _itemCount = 0;
        private bool _haveLots = false;
        private string _dp;
        private bool _bidUpDown = false;
        private bool _writePriceSplit = false;
        /// <summary>
        /// Zero-padded to five digits, so 42 items give "00042"; counts above 99999 are not cut and
        /// yield more digits.
        /// </summary>
        public string ItemCount
        {
            get
            {
                return string.Format("{0:D5}", this._itemCount);
            }
        }
        /// <summary>
        /// The counter only rises here, so the total read by the closing line reflects every call
        /// made before that line is saved.
        /// </summary>
        public void IncreaseItemCount()
        {
            this._itemCount++;
        }
        public OzMask OzMask
        {
            get
            {
                return _ozMask;
            }
            set
            {
                _ozMask = value;
            }
        }
        public double Vat
        {
            get
            {
                return _vat;
            }
            set
            {
                _vat = value;
            }
        }
        public int LineNumber
        {
            set
            {
                _lineNumber = value;
            }
        }
        public bool HaveLots
        {
            get
            {
                return _haveLots;
            }
            set
            {
                _haveLots = value;
            }
        }
        public string DP
        {
            get
            {
                return _dp;
            }
            set
            {
                _dp = value;
            }
        }
        public bool BidUpDown
        {
            get
            {
                return _bidUpDown;
            }
            set
            {
                _bidUpDown = value;
            }
        }
        public bool WritePriceSplitInItems
        {
            get
            {
                return _writePriceSplit;
            }
            set
            {
                _writePriceSplit = value;
            }
        }

        /// <summary>
        /// Get the current number for the <see cref="GAEB90ExportLine"/> and increase the counter on the next call
        /// </summary>
        /// <returns></returns>
        public string GetAndIncreaseLineNumber()
        {
            // The post-increment returns the current value before raising it. With the counter at
            // 7 the result is "000007" and the next call gives "000008"; the public constructor
            // starts the count at 1.
            return string.Format("{0:D6}", _lineNumber++);
        }

        public ExportHelper(OzMask ozMask, string phase)
        {
            _ozMask = ozMask;
            _lineNumber = 1;
            _itemCount = 0;
            _vat = 0;
            _haveLots = false;
            _dp = phase;
            _bidUpDown = false;
            _writePriceSplit = false;
        }
        private ExportHelper(ExportHelper src)
        {
            _ozMask = src.OzMask;
            _lineNumber = 1;
            _vat = src._vat;
            _haveLots = src.HaveLots;
            _dp = src._dp;
            _bidUpDown = src._bidUpDown;
            _writePriceSplit = src._writePriceSplit;
        }
    }
}
