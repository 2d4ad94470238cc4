/*
 * Holds the mutable state that one export run shares across every node it writes: the OZ mask,
 * VAT, lot and bid flags, the phase string and two running counters. Line numbers come from
 * GetAndIncreaseLineNumber, so each record a node writes takes the next number in write order. The
 * item counter is advanced separately through IncreaseItemCount and read back as a padded string.
 */
using System;

using WinGAEB.Import;

using WinGAEB.LoadStatistics;

namespace WinGAEB
{
    // helper class, containing useful export data like buffered values, export runtime config, etc.
    public class ExportHelper
    {
       #region properties
        private OzMask _ozMask;
        public OzMask OzMask
        {
            set { _ozMask = value; }
            get { return _ozMask; }
        }

        private double _vat;
        public double Vat
        {
            get { return _vat; }
            set { _vat = value; } 
        }

        private int _lineNumber;
        public int LineNumber
        {
            // Write-only; lets a caller restart numbering. For example, setting 1 makes the next
            // GetAndIncreaseLineNumber return "000001".
            set {_lineNumber = value;}
        }

        private int _itemCount;
        /// <summary>
        /// Exposes the count as five zero-padded digits, so 42 becomes "00042"; counts above 99999
        /// simply get longer.
        /// </summary>
        public string ItemCount
        {
            get { return String.Format("{0:D5}", _itemCount); }
        }
        public void IncreaseItemCount()
        {
            _itemCount++;
        }

        private bool _haveLots;
        public bool HaveLots
        {
            get { return _haveLots; }
            set { _haveLots = value; }
        }

        private string _dp;
        public string DP
        {
            get { return _dp; }
            set { _dp = value; }
        }

        private bool _bidUpDown;
        public bool BidUpDown
        {
            get { return _bidUpDown; }
            set { _bidUpDown = value; }
        }

        private bool _writePriceSplit;
        public bool WritePriceSplitInItems
        {
            get { return _writePriceSplit; }
            set { _writePriceSplit = value; }
        }

        #endregion properties

        #region methods

        /// <summary>
        /// Returns the current number as six zero-padded digits, then advances it. With the counter
        /// at 1 the call yields "000001" and leaves the counter at 2.
        /// </summary>
        public String GetAndIncreaseLineNumber()
        {
            return String.Format("{0:D6}", _lineNumber++);
        }

        #endregion methods

        // constructor
        public ExportHelper(OzMask ozMask, string phase)
        {
            _ozMask     = ozMask;
            _lineNumber = 1;
            _itemCount = 0;
            _vat        = default(double);
            _haveLots   = false;
            _dp         = phase;
            _bidUpDown  = false;
            _writePriceSplit = false;
        }

        // copy constructor
        private ExportHelper(ExportHelper src)
        {
            _ozMask     = src.OzMask;
            // Settings are taken over from the source, but numbering restarts at 1 and the item
            // count keeps its field default of 0, so the copy starts counting on its own.
            _lineNumber = 1;
            _vat        = src._vat;
            _haveLots   = src.HaveLots;
            _dp         = src._dp;
            _bidUpDown  = src._bidUpDown;
            _writePriceSplit = src._writePriceSplit;
        }
    }
}
