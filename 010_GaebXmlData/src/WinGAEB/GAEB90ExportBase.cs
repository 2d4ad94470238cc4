/*
 * Builds an in-memory tree of export nodes, each of which writes its own fixed-width GAEB 90
 * records to a StreamWriter. Nodes are linked with AddChild, which also sets the parent
 * back-reference, and each parent decides when its children write relative to its own lines. All
 * nodes share one ExportHelper, whose counter numbers every record in the order it is written, so
 * the traversal order fixes the numbering.
 */
using System;
using System.Collections.Generic;
using System.IO;

using WinGAEB.Import;
using WinGAEB.LoadStatistics;

namespace WinGAEB
{
    /// <summary>
    /// auxiliary tree command node
    /// </summary>
    public abstract class GAEB90ExportNode
    {
        public const decimal reservedQtyForBlanks = -11111111;

        private TNode _type;
        private GAEB90ExportNode _parent;
        /// <summary>
        /// Stays null until the first AddChild, so readers of Children must expect null as well as
        /// an empty list.
        /// </summary>
        protected List<GAEB90ExportNode> _children;

        public abstract bool SaveToGAEB90File(StreamWriter streamWriter, ExportHelper exportHelper, LoadStatistics.LoadStatistics loadStatistics);
        public abstract bool SaveToD84File(StreamWriter streamWriter, ExportHelper exportHelper);
             
        #region properties

        public TNode Type
        {
            get { return _type; }
            protected set { _type = value; }
        }

        public GAEB90ExportNode Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        public System.Collections.Generic.List<GAEB90ExportNode> Children
        {
            get { return _children; }
        }

        #endregion properties

        #region methods
        /// <summary>
        /// Null children are ignored, and the list is created on the first real child. Duplicates
        /// are not checked, so adding the same node twice makes it write twice.
        /// </summary>
        public virtual void AddChild(GAEB90ExportNode child)
        {
            if (child != null)
            {
                child._parent = this;
                if (_children == null) _children = new System.Collections.Generic.List<GAEB90ExportNode>();
                _children.Add(child);
            }
        }
        #endregion methods

        protected GAEB90ExportNode(TNode nodeType)
        {
            _type = nodeType;
            _parent = null;
            _children = null;
        }  
    }

    /*************** Teilleistung Vertragsregel *************************************************************************/
    
    public class GAEB90ExportVertragRegelNode : GAEB90ExportNode
    {
        private GAEB90ExportLineT9 _lineT9;

        #region constructor

        public GAEB90ExportVertragRegelNode()
            : base(TNode.VertraglRegel)
        {
            _lineT9 = new GAEB90ExportLineT9();
        }

        #endregion constructor

        public override bool SaveToGAEB90File(StreamWriter streamWriter, ExportHelper exportHelper, LoadStatistics.LoadStatistics loadStatistics)
        {
            bool result = true;
            // A node without children writes nothing, not even its closing T9 record, and reports
            // success.
            if (_children != null && _children.Count > 0)
            {
                foreach (GAEB90ExportNode child in _children)
                {
                    // The non-short-circuit & keeps calling every child even after one has failed;
                    // the combined result is false if any child returned false.
                    result = result & child.SaveToGAEB90File(streamWriter, exportHelper, loadStatistics);
                }
                // The T9 record is numbered only after all children have written, so it follows
                // their lines in the file.
                string lineNumber = exportHelper.GetAndIncreaseLineNumber();
                string line = _lineT9.ToString(lineNumber);
                streamWriter.WriteLine(line);
            }
            return result;
        }

        /// <summary>
        /// This node type produces no D84 output and always reports false.
        /// </summary>
        public override bool SaveToD84File(StreamWriter streamWriter, ExportHelper exportHelper)
        {
            bool result = false;
            return result;
        }
    }

    /*************** Vertragsregel Page *********************************************************************************/
    
    public class GAEB90ExportVertragRegelPageNode : GAEB90ExportNode
    {
        private GAEB90ExportLineT0 _lineT0;
        private List<GAEB90ExportLineT1> _linesT1;

        public GAEB90ExportVertragRegelPageNode()
            : base(TNode.VertraglRegelPage)
        {
            _lineT0 = new GAEB90ExportLineT0();
            _linesT1 = new List<GAEB90ExportLineT1>();
        }

        /// <summary>
        /// Each text becomes one T1 record whose text is exactly 72 characters: longer text is cut
        /// at 72, and shorter text is padded with spaces, so "abc" gets 69 trailing spaces. Null or
        /// empty text adds no line.
        /// </summary>
        public void AddTextLine(string text)
        {            
            GAEB90ExportLineT1 line = new GAEB90ExportLineT1();
            if (line != null && text != null && text.Length > 0)
            {
                if (text.Length == 72) 
                {
                    line.Text = text;
                } else if (text.Length > 72) 
                {
                    line.Text = text.Substring(0, 72);
                } else 
                {
                    line.Text = text + new string(' ', 72).Substring(0, 72 - text.Length);
                }
                _linesT1.Add(line);
            }
        }

        public override bool SaveToGAEB90File(StreamWriter streamWriter, ExportHelper exportHelper, LoadStatistics.LoadStatistics loadStatistics)
        {
            bool result = true;
            // The T0 header is always written and numbered first, even when no text lines were
            // added; each T1 line then takes the following number.
            string lineNumber = exportHelper.GetAndIncreaseLineNumber();
            string line = _lineT0.ToString(lineNumber);
            streamWriter.WriteLine(line);
            if (_linesT1 != null && _linesT1.Count > 0)
            {
                foreach (GAEB90ExportLineT1 singleLine in _linesT1)
                {
                    lineNumber = exportHelper.GetAndIncreaseLineNumber();
                    line = singleLine.ToString(lineNumber);
                    streamWriter.WriteLine(line);
                }
            }
            return result;
        }

        /// <summary>
        /// Writes no D84 data and always reports false.
        /// </summary>
        public override bool SaveToD84File(StreamWriter streamWriter, ExportHelper exportHelper)
        {
            bool result = false;
            return result;
        }
    }
}
