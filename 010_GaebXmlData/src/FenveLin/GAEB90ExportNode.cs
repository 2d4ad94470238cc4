/*
 * Base type of the export tree. Each node carries a fixed type, a parent link and a child list,
 * and subclasses write themselves through two abstract save methods, one for GAEB 90 and one for
 * D84 output. A parent can save its children inside its own save method, which then decides where
 * their lines fall relative to its own.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace FenveLin
{
    /// <summary>
    /// <para>
    /// Import/Export parsing classes
    /// </para>
    /// <para>
    /// GAEB definition xml elements are expected in GAEB_XML_Datatypes.cs
    /// </para>
    /// </summary>
    public abstract class GAEB90ExportNode
    {
        public TNode Type
        {
            get
            {
                return _type;
            }
            protected set
            {
                _type = value;
            }
        }
        private TNode _type;
        public GAEB90ExportNode Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                _parent = value;
            }
        }
        private GAEB90ExportNode _parent;
        /// <summary>
        /// Stays null until the first AddChild call, so any code reading Children must handle null.
        /// </summary>
        protected List<GAEB90ExportNode> _children;
        public List<GAEB90ExportNode> Children
        {
            get
            {
                return _children;
            }
        }
        /// <summary>
        /// A null child is ignored. Otherwise the child's parent is set to this node before the
        /// child is appended, so adding the same node twice lists it twice.
        /// </summary>
        public virtual void AddChild(GAEB90ExportNode child)
        {
            if (child != null)
            {
                child._parent = this;
                if (_children == null)
                {
                    _children = new List<GAEB90ExportNode>();
                }
                _children.Add(child);
            }
        }
        public static readonly decimal reservedQtyForBlanks = -11111111;
        protected GAEB90ExportNode(TNode nodeType)
        {
            _type = nodeType;
            _parent = null;
            _children = null;
        }
        /// <summary>
        /// Default no-op; subclasses that hold text override this method and the next one.
        /// </summary>
        public virtual void AddFullTextLine(string text)
        {
            // do not add anything if not overwrited
        }
        /// <param name="no"></param>
        /// <param name="text"></param>
        /// <param name="type"> . => complete : => FT, . => short, : => MT</param>
        public virtual void AddTextComplementLine(string no, string text, string type)
        {
            // do not add anything if not overwrited
        }
        public abstract bool SaveToGAEB90File(StreamWriter streamWriter, ExportHelper exportHelper, LoadStatistics.LoadStatistics loadStatistics);
        public abstract bool SaveToD84File(StreamWriter streamWriter, ExportHelper exportHelper);
    }
}
