/*
 * Models a tree of markup nodes (span, table, row, cell, list, image and editable fields) that is
 * rendered to HTML, shown or hidden by type masks, and checked for filled or valid input. Each
 * node owns a ChildrenList that sets the child's Parent as it is added and raises the node's
 * page-break count and its image and list flags. Visibility, validity, fill state and page breaks
 * are computed by recursive walks down the tree. Edits, data-parent lookups and content blocks are
 * resolved by walking up the Parent chain instead. Nodes are XML-serializable; parent links,
 * visibility and callbacks are excluded from serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace FenveLin
{
    /// <summary>
    /// The XmlInclude list lets XmlSerializer write and read these derived types wherever a
    /// MarkupElement is expected, such as inside Children.
    /// </summary>
    [XmlInclude(typeof(EditableMarkupElement))]
    [XmlInclude(typeof(BidirectionalMarkupElement))]
    [XmlInclude(typeof(ImageMarkupElement))]
    [XmlInclude(typeof(ButtonMarkupElement))]
    [XmlInclude(typeof(CheckboxMarkupElement))]
    [XmlInclude(typeof(NavigationMarkupElement))]
    [XmlType(Namespace = "http://www.markup.example/toBeReleased")]
    public class MarkupElement : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public const string DEFAULT_NUMBER_FORMAT_STRING = "{0:0,0.0}";

        /// <summary>
        /// Up to three optional decimals with grouping, so 1234.5 formats as "1,234.5" and 2.125 as
        /// "2.125" (separators follow the current culture); the EXCEL variant below drops the group
        /// separator.
        /// </summary>
        public const string QTY_NUMBER_FORMAT_STRING = "{0:#,##0.0##}";
        public const string QTY_NUMBER_FORMAT_STRING_EXCEL = "{0:###0.0##}";

        public const string CURRENCY_FORMAT_STRING_2 = "{0:#,##0.00}";
        /// <summary>
        /// Three sections: positives get a plus sign, negatives a minus and zero no sign, so 1234.5
        /// gives "+1,234.50" and 0 gives "0.00".
        /// </summary>
        public const string CURRENCY_FORMAT_STRING_2_PLUS = "{0:+#,##0.00;-#,##0.00;#,##0.00}";
        public const string CURRENCY_FORMAT_STRING_3 = "{0:#,##0.00#}";
        public const string CURRENCY_FORMAT_STRING_EXCEL = "{0:###0.00#}";
        /// <summary>
        /// Wraps the two-decimal amount in parentheses, so 12.3 gives "(12.30)".
        /// </summary>
        public const string CURRENCY_IN_BRACKETS = "({0:#,##0.00})";

        public const string PERCENT_FORMAT_STRING = "{0:#,##0.0}";
        public const string PERCENT_FORMAT_STRING_PLUS = "{0:#,+##0.0#;-#,##0.0#;#,##0.0#}";

        public const string INTEGER_FORMAT_STRING = "{0:0}";

        public const string VAT_INFO_STRING = "{0:0.0}% MwSt.  ";
        /// <summary>
        /// Style fragments in the same semicolon-separated form that Style holds and that
        /// StripStyle can later remove.
        /// </summary>
        public const string MARGIN_LEFT_SMALL = "margin-left:50;";
        public const string MARGIN_LEFT = "margin-left:100;";
        public const string MARGIN_TOP = "margin-top:5;";
        public const string MARGIN_TOP_SMALL = "margin-top:2;";

        public const string VAT_RATE_STANDARD = "Normaler Mehrwertsteuersatz";
        public const string VAT_RATE_LOW = "Reduzierter Mehrwertsteuersatz";
        public const string VAT_RATE_ZERO = "Keine Mehrwertsteuer";

        public const int SHORT_TEXT_LIMIT = 55;
        public const int STLB_BAU_TEXT_LIMIT = 40;

        public const int LEFT_COLUMN_WIDTH = 120;
        public const int RIGHT_COLUMN_WIDTH = 100;

        private MarkupElement _parent;
        private DataClass _dataParent;
        private ContentBlock _myContentBlock;
        private int _pageBreakCount = 0;
        private ChildrenList _children;
        private MarkupElementType _markupType;
        private EditableMarkupElementType _editableMarkupType;
        /// <summary>
        /// Public object slot with no logic here; nothing in this class reads or writes it.
        /// </summary>
        public object _restoreBrush;
        /// <summary>
        /// Shared across all instances and read only through GetAndIncrementCounter, so every
        /// constructed element gets a distinct ID number.
        /// </summary>
        private static int _counter = 0;
        public static string FIXED_LENGTH_FONT { get; set; }

        public int _columnCount = 0;

        /// <summary>
        /// Optional veto used by SetVisibility: when set and the type masks admit the element, its
        /// result decides the final visibility.
        /// </summary>
        [XmlIgnore]
        public GetVisibleType GetGroupVisibility = null;

        private bool _containsImage = false;

        private bool _containsList = false;

        public delegate void FunctionToCallOnEditType(string newValueAsString);

        [XmlIgnore]
        public FunctionToCallOnEditType FunctionToCallOnEdit = null;

        /// <summary>
        /// Holds a format template until the constructor replaces it, so the fifth element created
        /// gets the ID "_markup4"; XmlSerializer assigns the ID attribute after construction, so a
        /// deserialized ID replaces the generated one.
        /// </summary>
        private string _id = "_markup{0:D}";
        private string _uiID = "";

        [XmlAttribute]
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string UIID
        {
            get { return _uiID; }
            set { _uiID = value; }
        }

        /// <summary>
        /// Synchronized on a static method locks on the type, so concurrent constructors cannot
        /// receive the same number; it returns the value before the increment, so the first call
        /// yields 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static int GetAndIncrementCounter()
        {
            ++_counter;

            return _counter - 1;
        }

        /// <summary>
        /// Supplies the default monospace font name; the setter is public, so callers may change it
        /// for all elements.
        /// </summary>
        static MarkupElement()
        {
            FIXED_LENGTH_FONT = "Courier New";
        }

        /// <summary>
        /// Every other constructor chains here, so each element starts as an empty span with its
        /// own ChildrenList owned by this instance and a unique ID.
        /// </summary>
        public MarkupElement()
        {
            _containsImage = false;
            _containsList = false;
            _type = ElementType.span;

            _children = new ChildrenList(this);

            _id = String.Format(_id, GetAndIncrementCounter());
        }

        public MarkupElement(ElementType type) : this()
        {
            _type = type;
        }

        public MarkupElement(ElementType type, string content) : this(type)
        {
            _content = content;
        }

        public static MarkupElement Span(string content)
        {
            return new MarkupElement(ElementType.span, content);
        }

        public static MarkupElement Span(string content, string style)
        {
            // A null or whitespace style leaves Style at its default empty string rather than
            // storing the blank value.
            MarkupElement me = new MarkupElement(ElementType.span, content);
            if (!String.IsNullOrWhiteSpace(style))
            {
                me.Style = style;
            }

            return me;
        }

        /// <summary>
        /// ORs in the bits only when some of them are missing; for example, adding 0b0100 to 0b0011
        /// gives 0b0111.
        /// </summary>
        public static void AddFlag(MarkupElementType flagToAdd, ref MarkupElementType flagToAddTo)
        {
            if ((flagToAdd & flagToAddTo) != flagToAdd)
            {
                flagToAddTo |= flagToAdd;
            }
        }

        /// <summary>
        /// Subtraction equals clearing the bits because it runs only when every bit of flagToRemove
        /// is already set; for example, 0b0111 minus 0b0100 gives 0b0011, while removing 0b1000
        /// from 0b0011 changes nothing.
        /// </summary>
        public static void RemoveFlag(MarkupElementType flagToRemove, ref MarkupElementType flagToRemoveFrom)
        {
            if ((flagToRemove & flagToRemoveFrom) == flagToRemove)
            {
                flagToRemoveFrom = (MarkupElementType)((int)flagToRemoveFrom - (int)flagToRemove);
            }
        }

        /// <summary>
        /// Same add rule as the MarkupElementType overload, applied to editable types.
        /// </summary>
        public static void AddFlag(EditableMarkupElementType flagToAdd, ref EditableMarkupElementType flagToAddTo)
        {
            if ((flagToAdd & flagToAddTo) != flagToAdd)
            {
                flagToAddTo |= flagToAdd;
            }
        }

        /// <summary>
        /// Same guarded subtraction as the MarkupElementType overload; if a bit is missing, the
        /// value is left as is.
        /// </summary>
        public static void RemoveFlag(EditableMarkupElementType flagToRemove, ref EditableMarkupElementType flagToRemoveFrom)
        {
            if ((flagToRemove & flagToRemoveFrom) == flagToRemove)
            {
                flagToRemoveFrom = (EditableMarkupElementType)((int)flagToRemoveFrom - (int)flagToRemove);
            }
        }

        /// <summary>
        /// Same add rule, applied to DataElementType.
        /// </summary>
        public static void AddFlag(DataElementType flagToAdd, ref DataElementType flagToAddTo)
        {
            if ((flagToAdd & flagToAddTo) != flagToAdd)
            {
                flagToAddTo |= flagToAdd;
            }
        }

        /// <summary>
        /// Same guarded subtraction, applied to DataElementType.
        /// </summary>
        public static void RemoveFlag(DataElementType flagToRemove, ref DataElementType flagToRemoveFrom)
        {
            if ((flagToRemove & flagToRemoveFrom) == flagToRemove)
            {
                flagToRemoveFrom = (DataElementType)((int)flagToRemoveFrom - (int)flagToRemove);
            }
        }

        protected string _content = "";
        /// <summary>
        /// Virtual so that derived elements can supply their own text; the getter never returns
        /// null, so renderers and ToString can use it directly.
        /// </summary>
        public virtual string Content
        {
            get
            {
                return _content != null ? _content : "";
            }
            set
            {
                _content = value;
            }
        }

        private string _style = "";
        public string Style
        {
            get
            {
                return _style;
            }
            set
            {
                _style = value;
            }
        }

        private ElementType _type = ElementType.span;
        public ElementType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }


        [XmlIgnore]
        public MarkupElementType MarkupType
        {
            get
            {
                return _markupType;
            }
            set
            {
                _markupType = value;
            }
        }

        [XmlIgnore]
        public EditableMarkupElementType EditableMarkupType
        {
            // The stored type is never rewritten here; each read derives the Filled variant from
            // the current content. Comments and discounts switch on ContentIsFilled, complements
            // and prices on ContentIsValid.
            get
            {
                EditableMarkupElementType editType = _editableMarkupType;

                // only some editable types need the empty-to-filled toggle: comments (bidder complement and total comment),
                // discounts and prices

                switch (editType)
                {
                    case EditableMarkupElementType.EmptyBidderComment:
                        if (ContentIsFilled)
                        {
                            editType = EditableMarkupElementType.FilledBidderComment;
                        }
                        break;
                    case EditableMarkupElementType.EmptyBidderComplement:
                        if (ContentIsValid)
                        {
                            editType = EditableMarkupElementType.FilledBidderComplement;
                        }
                        break;
                    case EditableMarkupElementType.EmptyDiscount:
                        if (ContentIsFilled)
                        {
                            editType = EditableMarkupElementType.FilledDiscount;
                        }
                        break;
                    case EditableMarkupElementType.EmptyPrice:
                        if (ContentIsValid)
                        {
                            editType = EditableMarkupElementType.FilledPrice;
                        }
                        break;
                }

                return editType;
            }
            set
            {
                // The comparison is made against the raw stored value before any shifting, so
                // writing a shifted value always goes through; for example, 0x0300 is stored as 3.
                if (_editableMarkupType != value)
                {
                    // test for the highlight override flag in the upper bits
                    if ((int)value >= 256)
                    {
                        _editableMarkupType = (EditableMarkupElementType)((int)value >> 8);
                    }
                    else
                    {
                        _editableMarkupType = value;
                    }
                }
            }
        }

        /// <summary>
        /// Reads and writes the stored value directly, bypassing both the Empty-to-Filled mapping
        /// and the upper-bit shift of EditableMarkupType.
        /// </summary>
        [XmlIgnore]
        public EditableMarkupElementType EditableMarkupTypeRaw
        {
            get
            {
                return _editableMarkupType;
            }
            set
            {
                _editableMarkupType = value;
            }
        }

        private bool _visible = true;
        /// <summary>
        /// Visible raises PropertyChanged and is set only on the element a visibility pass actually
        /// decides; VisibleEx below is the silent copy that is also pushed down to descendants.
        /// </summary>
        [XmlIgnore]
        public bool Visible
        {
            get
            {
                return _visible;
            }

            set
            {
                if (_visible != value)
                {
                    _visible = value;
                    NotifyPropertyChanged("Visible");
                }
            }
        }

        private bool _visibleEx = true;
        [XmlIgnore]
        public bool VisibleEx
        {
            get
            {
                return _visibleEx;
            }

            set
            {
                _visibleEx = value;
            }
        }

        protected bool _ownContentIsValid = true;
        [XmlIgnore]
        public virtual bool OwnContentIsValid
        {
            get
            {
                return _ownContentIsValid;
            }

            set
            {

            }
        }

        [XmlIgnore]
        public virtual bool OwnContentIsValidEx
        {
            get
            {
                return _ownContentIsValid;
            }
        }

        [XmlIgnore]
        public virtual bool OwnContentIsFilledEx
        {
            get
            {
                return _ownContentIsValid;
            }
        }

        // these are the "validity rules" for the fields: 
        // the content needs to be there and is subject to some checking in some cases for its validity 

        // in this context, inversion is truth, eh: invalid = !valid
        [XmlIgnore]
        public bool ContentIsValid
        {
            // An element is valid only if it and every descendant are valid; the walk stops at the
            // first invalid child, and a leaf returns just its own flag.
            get
            {
                bool valid = OwnContentIsValidEx;

                // if not valid, we need not investigate any children
                if (valid && _children.Count > 0)
                {
                    foreach (var child in _children)
                    {
                        if (!child.ContentIsValid)
                        {
                            valid = false;
                            break;
                        }
                    }
                }

                return valid;
            }
        }

        /// <summary>
        /// Tri-state search: null means no element in this subtree carries all the requested
        /// editable-type bits; otherwise, the first match depth-first reports its flag. The match
        /// is tested on the raw stored type, and a matching non-editable container reports for its
        /// first editable descendant, or null if it has none.
        /// </summary>
        public bool? ElementIsFilled(EditableMarkupElementType elementToFind)
        {
            bool? valid = null;

            if ((_editableMarkupType & elementToFind) == elementToFind)
            {
                if (this is EditableMarkupElement)
                {
                    valid = _ownContentIsValid ? true : (bool?)false;
                }
                else
                {
                    MarkupElement mee = EditableChild();

                    if (mee != null)
                    {
                        valid = mee._ownContentIsValid ? true : (bool?)false;
                    }
                }
            }
            else if (_children.Count > 0)
            {
                bool? valid1 = null;

                foreach (var child in _children)
                {
                    valid1 = child.ElementIsFilled(elementToFind);
                    if (valid1 != null)
                    {
                        valid = valid1;
                        break;
                    }
                }
            }

            return valid;
        }

        public ChildrenList Children
        {
            get
            {
                return _children;
            }
            set
            {
                _children = value;
            }
        }

        /// <summary>
        /// Preorder depth-first search that returns this element if it is editable, otherwise the
        /// first editable descendant, or null.
        /// </summary>
        public MarkupElement EditableChild()
        {
            MarkupElement mee = null;

            if (this is EditableMarkupElement)
            {
                mee = this;
            }
            else
            {
                if (Children != null && Children.Count > 0)
                {
                    foreach (var child in Children)
                    {
                        mee = child.EditableChild();

                        if (mee != null)
                            break;
                    }
                }
            }

            return mee;
        }

        [XmlIgnore]
        public bool EditableAndVisible
        {
            // True when any element in the subtree, this one included, is editable and has
            // VisibleEx set; the search stops at the first hit.
            get
            {
                bool rslt = (this is EditableMarkupElement) && VisibleEx;

                if (!rslt && _children.Count > 0)
                {
                    foreach (var child in _children)
                    {
                        if (child.EditableAndVisible)
                        {
                            rslt = true;
                            break;
                        }
                    }
                }

                return rslt;
            }
        }

        [XmlIgnore]
        public bool ContentIsFilled
        {
            // Same all-descendants rule as ContentIsValid, but built on OwnContentIsFilledEx.
            get
            {
                bool valid = OwnContentIsFilledEx;

                // if not valid, we need not investigate any children
                if (valid && _children.Count > 0)
                {
                    foreach (var child in _children)
                    {
                        if (!child.ContentIsFilled)
                        {
                            valid = false;
                            break;
                        }
                    }
                }

                return valid;
            }
        }

        ///////////////////////////////////////////////////
        // on property change
        protected void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// An element is shown when its MarkupType bits are a subset of markupTypes and its derived
        /// EditableMarkupType is a subset of editableMarkupTypes; for example, MarkupType 0b0010
        /// against the mask 0b0110 is shown. Untyped, non-editable elements only pass the call to
        /// their children, unless the group veto hides them.
        /// </summary>
        public void SetVisibility(MarkupElementType markupTypes, EditableMarkupElementType editableMarkupTypes)
        {
            bool markupVisible = ((MarkupType & markupTypes) == MarkupType &&
                (EditableMarkupType & editableMarkupTypes) == EditableMarkupType);

            // Such structural wrappers leave their own Visible unchanged and let each child decide
            // for itself.
            bool passedThroughSilently = (MarkupType == 0 &&
                EditableMarkupType == EditableMarkupElementType.NotEditable);

            if (markupVisible && GetGroupVisibility != null)
            {
                markupVisible = GetGroupVisibility.Invoke();

                // A vetoed wrapper must fall into the else branch so that it and its whole subtree
                // are explicitly hidden, rather than being passed through.
                if (!markupVisible)
                    passedThroughSilently = false;
            }

            if (passedThroughSilently)
            {
                foreach (var child in Children)
                {
                    child.SetVisibility(markupTypes, editableMarkupTypes);
                }
            }
            else
            {
                // we are set accordingliy
                Visible = markupVisible;
                VisibleEx = markupVisible;

                // we push our visibility to the children first
                foreach (var child in Children)
                {
                    // Pushing VisibleEx down first makes a hidden element hide its entire subtree;
                    // the re-evaluation below only runs for visible elements, so children can
                    // never re-show themselves under a hidden parent.
                    child.SetVisibilityEx(markupVisible);
                }

                // and then let them test themselves
                if (markupVisible)
                {
                    foreach (var child in Children)
                    {
                        child.SetVisibility(markupTypes, editableMarkupTypes);
                    }
                }
            }
        }

        /// <summary>
        /// Forces a fixed state without any mask test: this element gets both flags, descendants
        /// only get VisibleEx, so PropertyChanged is raised by this element alone.
        /// </summary>
        public void SetVisibility(bool visible)
        {
            Visible = visible;
            VisibleEx = visible;
            foreach (MarkupElement me in Children)
            {
                me.SetVisibilityEx(visible);
            }
        }

        private void SetVisibilityEx(bool visible)
        {
            VisibleEx = visible;
            foreach (MarkupElement me in Children)
            {
                me.SetVisibilityEx(visible);
            }
        }
        
        // check, if there are page breaks in the element
        public bool ContainsPageBreak()
        {
            // The search follows table structure: a table only looks at its rows, and a row only
            // at its cells. A cell checks its own count from added pbr children and the counts of
            // any cell children. Every other type recurses into all children.
            bool existsHere = false;

            if (_type == ElementType.table)
            {
                if (Children != null && Children.Count > 0)
                {
                    foreach (var child in Children)
                    {
                        if (child._type == ElementType.tr)
                        {
                            if (child.ContainsPageBreak())
                            {
                                existsHere = true;
                                break;
                            }
                        }
                    }
                }
            }
            else if (_type == ElementType.tr)
            {
                if (Children != null && Children.Count > 0)
                {
                    foreach (var child in Children)
                    {
                        if (child._type == ElementType.td)
                        {
                            if (child.ContainsPageBreak())
                            {
                                existsHere = true;
                                break;
                            }
                        }
                    }
                }
            }
            else if (_type == ElementType.td)
            {
                existsHere = PageBreakCount > 0;
                if (!existsHere && Children != null && Children.Count > 0)
                {
                    foreach (var child in Children)
                    {
                        if (child._type == ElementType.td)
                        {
                            if (child.PageBreakCount > 0)
                            {
                                existsHere = true;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                if (Children != null && Children.Count > 0)
                {
                    foreach (var child in Children)
                    {
                        if (child.ContainsPageBreak())
                        {
                            existsHere = true;
                            break;
                        }
                    }
                }
            }

            return existsHere;
        }

        /// <summary>
        /// A true value propagates up the parent chain, while false stays local; the chain stops at
        /// the first ancestor that is already true, because the setter only acts on a change.
        /// </summary>
        public bool ContainsImage
        {
            get
            {
                return _containsImage;
            }
            set
            {
                if (value != _containsImage)
                {
                    _containsImage = value;

                    // set recursively up the parent chain if it is positive (set to true)
                    if (_parent != null & value)
                    {
                        _parent.ContainsImage = value;
                    }
                }
            }
        }

        /// <summary>
        /// Same upward-only propagation as ContainsImage, driven by ol and ul children.
        /// </summary>
        public bool ContainsList
        {
            get
            {
                return _containsList;
            }
            set
            {
                if (value != _containsList)
                {
                    _containsList = value;

                    // set recursively up the parent chain if it is positive (set to true)
                    if (_parent != null & value)
                    {
                        _parent.ContainsList = value;
                    }
                }
            }
        }

        [XmlIgnore]
        public MarkupElement Parent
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

        [XmlIgnore]
        public DataClass DataParent
        {
            get
            {
                return _dataParent;
            }
            set
            {
                _dataParent = value;
            }
        }

        /// <summary>
        /// The DataParent of this element or of its nearest ancestor that has one; see
        /// WalkToValidDataParent.
        /// </summary>
        [XmlIgnore]
        public DataClass ValidDataParent
        {
            get
            {
                return WalkToValidDataParent();
            }
        }

        [XmlIgnore]
        public string ValidDataParentID
        {
            get
            {
                // Returns an empty string rather than null when no ancestor has a DataParent.
                string id = "";
                DataClass dc = ValidDataParent;
                if (dc != null)
                {
                    id = dc.ID;
                }

                return id;
            }
        }

        /// <summary>
        /// Relays only the content block's Highlighted change, so bindings on this element refresh
        /// when its own block's highlight toggles.
        /// </summary>
        public void OnContentBlockPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Highlighted")
            {
                NotifyPropertyChanged("Highlighted");
            }
        }

        [XmlIgnore]
        public ContentBlock MyContentBlock
        {
            get
            {
                return _myContentBlock;
            }
            set
            {
                // Unsubscribes from the previous block before subscribing to the new one, so each
                // element listens to at most one block and a replaced block no longer raises
                // events here.
                if (_myContentBlock != value)
                {
                    if (_myContentBlock != null)
                    {
                        _myContentBlock.PropertyChanged -= OnContentBlockPropertyChanged;
                    }

                    _myContentBlock = value;

                    if (_myContentBlock != null)
                    {
                        _myContentBlock.PropertyChanged += OnContentBlockPropertyChanged;
                    }
                }
            }
        }

        [XmlIgnore]
        public bool Highlighted
        {
            // Reads only this element's own block, not one inherited from a parent;
            // GetMyContentBlock is the variant that walks up.
            get
            {
                bool highlighted = false;

                if (_myContentBlock != null)
                {
                    highlighted = _myContentBlock.Highlighted;
                }

                return highlighted;
            }
        }
        
        [XmlIgnore]
        public int PageBreakCount
        {
            get
            {
                return _pageBreakCount;
            }
            set
            {
                _pageBreakCount = value;
            }
        }

        /// <summary>
        /// Returns this element's DataParent if set, otherwise the result from the nearest ancestor
        /// that has one, or null at the root.
        /// </summary>
        public DataClass WalkToValidDataParent()
        {
            DataClass dc = null;

            if (_dataParent == null)
            {
                if (Parent != null)
                {
                    dc = Parent.WalkToValidDataParent();
                }
            }
            else
            {
                dc = _dataParent;
            }

            return dc;
        }

        [XmlIgnore]
        public MarkupElement RootMarkup
        {
            // Walks up to the first element, self included, whose Type has the underlying value 0;
            // the result is null if no ancestor qualifies.
            get
            {
                MarkupElement rslt = null;

                if (Type == 0)
                {
                    return this;
                }
                else
                {
                    if (Parent != null)
                    {
                        rslt = Parent.RootMarkup;
                    }
                }

                return rslt;
            }
        }


        /// <summary>
        /// The nearest content block found by walking up from this element, or null if no element
        /// on the chain has one.
        /// </summary>
        public ContentBlock GetMyContentBlock()
        {
            ContentBlock cb = null;

            if (_myContentBlock == null)
            {
                if (Parent != null)
                {
                    cb = Parent.GetMyContentBlock();
                }
            }
            else
            {
                cb = _myContentBlock;
            }

            return cb;
        }

        public void OnEdited(string item)
        {
            // The notice bubbles up to the root before any DataParent is consulted, so only the
            // root's DataParent handles it; the DataParents of intermediate elements are skipped.
            if (Parent != null)
            {
                Parent.OnEdited(item);
            }
            else if (DataParent != null)
            {
                DataParent.OnEdited(item);
            }
            else
            {
                GaebXmlData.StringHelper.ShowError("Markup Element without parents", 
                    GaebXmlData.ErrorLevel.Error, GaebXmlData.ErrorAudience.External);
            }
        }

        /// <summary>
        /// Renders the subtree recursively; twr elements yield null. A container emits its open
        /// tag, its children and its close tag; with breaksOnly, tags are left out and only a break
        /// is added for types the converter emulates by a break. Leaves become an image tag, an
        /// input tag keyed by ID, or a complete tag around the HTML-encoded Content.
        /// </summary>
        public string HTMLMarkup(bool breaksOnly)
        {
            string result = null;

            if (Type != ElementType.twr)
            {
                if (_children != null && _children.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    string currStyle = Style;

                    if (!breaksOnly)
                    {
                        sb.Append(EnumHTMLConverter.HtmlOpenTag(Type, currStyle));
                    }
                    foreach (var child in _children)
                    {
                        // A child that returns null appends nothing, since StringBuilder.Append
                        // ignores a null string.
                        sb.Append(child.HTMLMarkup(breaksOnly));
                    }
                    if (breaksOnly)
                    {
                        if (EnumHTMLConverter.EmulatedByBreak(Type))
                        {
                            sb.Append(BreakMarkup);
                        }
                    }
                    else
                    {
                        sb.Append(EnumHTMLConverter.HtmlCloseTag(Type));
                    }
                    result = sb.ToString();
                }
                else if (Type == ElementType.Image)
                {
                    ImageMarkupElement ime = this as ImageMarkupElement;
                    if (ime != null)
                    {
                        string fileName = ime.ImageFileName;
                        // The file name fills both the source and the alternative-text arguments
                        // of the image tag.
                        result = EnumHTMLConverter.HtmlImageTag(Type, fileName, fileName, null);
                    }
                }
                else if (Type == ElementType.span && this is EditableMarkupElement)
                {
                    EditableMarkupElement eme = this as EditableMarkupElement;
                    if (eme != null)
                    {
                        result = EnumHTMLConverter.HtmlInputTag(Type, eme.ID);
                    }
                }
                else
                {
                    result = EnumHTMLConverter.CompleteHtmlTag(Type, Style, System.Net.WebUtility.HtmlEncode(Content), breaksOnly);
                }
            }

            return result;
        }
        
        public static string BreakMarkup {
            get { return EnumHTMLConverter.BreakMarkup; }
        }

        /// <summary>
        /// Removes every semicolon-separated entry that contains the given text from this element
        /// and all descendants, and returns true if any element lost an entry. For example,
        /// "margin-left:100;margin-top:5;" with "margin-top" becomes "margin-left:100;". Matching
        /// is by substring, so "margin-top" also removes "margin-top:2".
        /// </summary>
        public bool StripStyle(string styleToRemove)
        {
            bool result = false;

            if (styleToRemove != null && styleToRemove.Length > 0)
            {
                if (Style != null && Style.Length > 0)
                {
                    if (Style.Contains(styleToRemove))
                    {
                        string[] strArr = Style.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        string newStyle = "";
                        foreach (var styleEntry in strArr)
                        {
                            if (styleEntry.Contains(styleToRemove))
                            {
                                result = true;
                            }
                            else
                            {
                                // Rebuilt entries each get a trailing semicolon, so the result
                                // keeps the same form as the constants above.
                                newStyle = newStyle + styleEntry + ";";
                            }
                        }
                        Style = newStyle;
                    }
                }

                // Children are processed even when this element's own style had nothing to remove.
                if (Children.Count > 0)
                {
                    foreach (var child in Children)
                    {
                        result |= child.StripStyle(styleToRemove);
                    }
                }
            }

            return result;
        }

        // by default shows the full thing as a content string
        public override string ToString()
        {
            // Content takes precedence over children; without either, the result falls back to
            // object.ToString, which returns the type name.
            string rslt = "";

            if (!String.IsNullOrEmpty(Content))
            {
                rslt = Content;
            }
            else if (Children != null && Children.Count > 0)
            {
                StringBuilder sb = new StringBuilder();

                foreach (var child in Children)
                {
                    child.ToString(sb);
                }

                rslt = sb.ToString();
            }
            else
            {
                rslt = base.ToString();
            }

            return rslt;
        }

        /// <summary>
        /// Appends leaf contents in depth-first order with no separators, so a row of cells "A" and
        /// "B" yields "AB".
        /// </summary>
        public void ToString(StringBuilder sb)
        {
            if (!String.IsNullOrEmpty(Content))
            {
                sb.Append(Content);
            }
            else if (Children != null && Children.Count > 0)
            {
                foreach (var child in Children)
                {
                    child.ToString(sb);
                }
            }
        }

        /// <summary>
        /// Keeps each node's parent links and aggregate flags current as children are added. These
        /// methods hide List members rather than override them, so the bookkeeping runs only when
        /// the call is made through a ChildrenList-typed reference.
        /// </summary>
        public class ChildrenList : List<MarkupElement>
        {
            private MarkupElement _owner;

            public MarkupElement Owner
            {
                get { return _owner; }
                set { _owner = value; }
            }

            public ChildrenList(MarkupElement owner)
            {
                Owner = owner;
            }

            public new void Add(MarkupElement item)
            {
                // Null items are ignored. Parent and the owner's page-break count, image flag and
                // list flag are updated before the item is stored, then Children is raised on the
                // owner.
                if (item != null)
                {
                    item.Parent = Owner;
                    if (item._type == ElementType.pbr)
                    {

                        Owner._pageBreakCount++;
                    }

                    if (item._type == ElementType.Image || item.ContainsImage)
                    {
                        Owner.ContainsImage = true;
                    }

                    if (item._type == ElementType.ol || item._type == ElementType.ul || item.ContainsList)
                    {
                        Owner.ContainsList = true;
                    }

                    base.Add(item);

                    _owner.NotifyPropertyChanged("Children");
                }
            }

            /// <summary>
            /// Each item goes through Add, so nulls in the collection are skipped and every element
            /// gets the same bookkeeping.
            /// </summary>
            public new void AddRange(List<MarkupElement> collection)
            {
                if (collection != null)
                {
                    foreach (var item in collection)
                    {
                        Add(item);
                    }
                }
            }

            /// <summary>
            /// Applies the same parent and aggregate updates as Add, then places the item at the
            /// given index.
            /// </summary>
            public new void Insert(int index, MarkupElement item)
            {
                item.Parent = Owner;
                if (item._type == ElementType.pbr)
                {
                    Owner._pageBreakCount++;
                }

                if (item._type == ElementType.Image || item.ContainsImage)
                {
                    Owner.ContainsImage = true;
                }

                if (item._type == ElementType.ol || item._type == ElementType.ul || item.ContainsList)
                {
                    Owner.ContainsList = true;
                }

                base.Insert(index, item);
            }
        }

        /// <summary>
        /// Signature for the GetGroupVisibility veto consulted by SetVisibility.
        /// </summary>
        public delegate bool GetVisibleType();

        

    }
}
