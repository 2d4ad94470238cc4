using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace FenveLin
{
    /// <summary>
    /// One node of the data-context tree that the GAEB element classes build (IXml2Tree.UpdateTree):
    /// the root, the info and trailer pages, lots and groups, positions and their sub-descriptions.
    /// A node carries its markup (header and footer block of the list view), texts, its price and
    /// sums, the count of fillable and open items and what editable markup it contains; the tree
    /// view binds to it, the list view reads its markup, the statistics and the printer its data.
    /// </summary>
    public class DataClass : INotifyPropertyChanged
    {
        /// <summary>
        /// Kinds of special positions; the flags combine.
        /// </summary>
        [Flags]
        public enum POS_FLAG_TYPE
        {
            None = 0x00,
            MarkupPosition = 1 << 0x00,
            OptionalwPrice = 1 << 0x01,
            OptionalwoPrice = 1 << 0x02,
            /// <summary>
            /// Lead description of a position with sub-descriptions.
            /// </summary>
            SumDescription = 1 << 0x03,
            SubDescription = 1 << 0x04,
            BTE = 1 << 0x05,
            QTD = 1 << 0x06,
            QSP = 1 << 0x07,
            PSP = 1 << 0x08,
            BasePosition = 1 << 0x09,
            AlternPosition = 1 << 0x0A
        }

        /// <summary>
        /// How TableElementBuilder.SplitTables splits tables of a node's markup.
        /// </summary>
        [Flags]
        public enum SplitParam
        {
            none = 0,
            typeSplit = 1 << 0,
            sizeSplit = 1 << 1
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private static int _counter = 0;

        private readonly VatRateCenter _vatRateCenter;
        private DataClass _dataParent;
        private ObservableCollection<DataClass> _children;
        private string _id;
        private string _name;
        private bool _visible = true;
        private bool _isExpanded = true;
        private bool _edited;
        private MarkupElement _markup;
        private MarkupElement _footerMarkup;
        private ContentBlock _topContentBlock;
        private ContentBlock _footerContentBlock;
        private ContentBlock _currentlyHighlighted;
        private ContainsEditableMarkupElementType _containedEditType = ContainsEditableMarkupElementType.ContainsNoEditableMarkup;
        private int _ownOpenFillableItems;

        /// <summary>
        /// Nodes of the list view blocks (ContentBlock) carry no prices.
        /// </summary>
        protected DataClass()
        {
            _id = string.Format(CultureInfo.InvariantCulture, "_data{0:D}", Interlocked.Increment(ref _counter));
            _children = new ObservableCollection<DataClass>();
            Type = NodeType.Default;
            ElementType = DataElementType.None;
            PosFlags = POS_FLAG_TYPE.None;
        }

        public DataClass(VatRateCenter vatRateCenter)
            : this()
        {
            _vatRateCenter = vatRateCenter;
            SumPrices = new AccumulatedPrices(vatRateCenter);
            _topContentBlock = new ContentBlock(this);
            _footerContentBlock = new ContentBlock(this);
        }

        protected void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #region tree
        public string ID
        {
            get { return _id; }
        }

        public ObservableCollection<DataClass> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// The parent node; for a ContentBlock the node it belongs to.
        /// </summary>
        public DataClass DataParent
        {
            get { return _dataParent; }
            protected set { _dataParent = value; }
        }

        public void AddChild(DataClass child)
        {
            Link(child);
            _children.Add(child);
        }

        /// <summary>
        /// Inserts in front of the last child (e.g. a page break in front of the chapter just added).
        /// </summary>
        public void AddChildBeforeLast(DataClass child)
        {
            Link(child);
            _children.Insert(Math.Max(0, _children.Count - 1), child);
        }

        private void Link(DataClass child)
        {
            child._dataParent = this;
            if (child.SumPrices != null)
            {
                child.SumPrices.AttachTo(SumPrices);
            }
        }

        public DataClass GetLastChild()
        {
            return _children.Count > 0 ? _children[_children.Count - 1] : null;
        }

        public DataClass GetRoot()
        {
            DataClass root = this;
            while (root._dataParent != null)
            {
                root = root._dataParent;
            }
            return root;
        }

        /// <summary>
        /// Depth in the tree; the root is 0, its children 1.
        /// </summary>
        public int Level
        {
            get { return _dataParent == null ? 0 : _dataParent.Level + 1; }
        }

        /// <summary>
        /// The child indexes from the root, e.g. "0.3.1" for the second child of the fourth child.
        /// </summary>
        public string LevelPath()
        {
            if (_dataParent == null)
            {
                return "0";
            }
            return _dataParent.LevelPath() + "." + _dataParent._children.IndexOf(this).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The markup of the first node below this one that has any.
        /// </summary>
        public MarkupElement GetValidMarkupInChildren()
        {
            foreach (DataClass child in _children)
            {
                MarkupElement markup = child.Markup ?? child.GetValidMarkupInChildren();
                if (markup != null)
                {
                    return markup;
                }
            }
            return null;
        }

        /// <summary>
        /// All nodes below this one whose name, OZ or texts contain the search string, in tree order.
        /// </summary>
        public List<DataClass> Find(string searchString, bool caseSensitive)
        {
            List<DataClass> found = new List<DataClass>();
            if (!string.IsNullOrEmpty(searchString))
            {
                Find(searchString, caseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase, found);
            }
            return found;
        }

        private void Find(string searchString, StringComparison comparison, List<DataClass> found)
        {
            foreach (DataClass child in _children)
            {
                if (Contains(child.Name, searchString, comparison) || Contains(child.Oz, searchString, comparison)
                    || Contains(child.ShortTextString, searchString, comparison) || Contains(child.LongTextString, searchString, comparison))
                {
                    found.Add(child);
                }
                child.Find(searchString, comparison, found);
            }
        }

        private static bool Contains(string text, string searchString, StringComparison comparison)
        {
            return text != null && text.IndexOf(searchString, comparison) >= 0;
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    NotifyPropertyChanged("IsExpanded");
                }
            }
        }

        /// <summary>
        /// Expands every node below; returns how many there are.
        /// </summary>
        public int ExpandAll()
        {
            int count = 0;
            foreach (DataClass child in _children)
            {
                child.IsExpanded = true;
                count += 1 + child.ExpandAll();
            }
            return count;
        }

        public void CollapseAll()
        {
            foreach (DataClass child in _children)
            {
                child.IsExpanded = false;
                child.CollapseAll();
            }
        }

        /// <summary>
        /// Collapses the nodes whose children are all leaves (the lowest groups), so the structure
        /// stays open and the positions fold away.
        /// </summary>
        public void CollapseLeafs()
        {
            foreach (DataClass child in _children)
            {
                if (child._children.Count > 0)
                {
                    bool onlyLeafs = true;
                    foreach (DataClass grandChild in child._children)
                    {
                        if (grandChild._children.Count > 0)
                        {
                            onlyLeafs = false;
                            break;
                        }
                    }
                    if (onlyLeafs)
                    {
                        child.IsExpanded = false;
                    }
                    else
                    {
                        child.CollapseLeafs();
                    }
                }
            }
        }
        #endregion tree

        #region node data
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        public NodeType Type { get; set; }

        public DataElementType ElementType { get; set; }

        public POS_FLAG_TYPE PosFlags { get; set; }

        public bool IsPosition
        {
            get { return Type == NodeType.Position; }
        }

        public bool IsPositionOrOtherEditable
        {
            get { return Type == NodeType.Position || Type == NodeType.OtherEditable; }
        }

        public string Oz { get; set; }
        public string GaebId { get; set; }
        public GenericOz GenericOz { get; set; }
        public string StlNumber { get; set; }
        public string WicNo { get; set; }
        public string ShortTextString { get; set; }
        public string LongTextString { get; set; }
        public MarkupElement ShortTextMarkup { get; set; }
        public MarkupElement LongTextMarkup { get; set; }
        public bool HasBimLink { get; set; }
        public bool NotApplicable { get; set; }
        public bool SuppressContainerProperty { get; set; }

        public GaebXmlData.tgItem MyItem { get; set; }
        public GaebXmlData.tgMarkupItem MyMarkupItem { get; set; }
        public GaebXmlData.tgPerfDescr MyPerfDescr { get; set; }
        public GaebXmlData.tgRemark MyRemark { get; set; }

        public VatRateCenter VatRateCenter
        {
            get { return _vatRateCenter; }
        }

        /// <summary>
        /// Header block of the node in the list view; the markup elements know the node through it.
        /// </summary>
        public MarkupElement Markup
        {
            get { return _markup; }
            set
            {
                _markup = value;
                if (_markup != null)
                {
                    _markup.DataParent = this;
                    _markup.MyContentBlock = _topContentBlock;
                }
            }
        }

        /// <summary>
        /// Block shown after the node's children (e.g. the totals of a group).
        /// </summary>
        public MarkupElement FooterMarkup
        {
            get { return _footerMarkup; }
            set
            {
                _footerMarkup = value;
                if (_footerMarkup != null)
                {
                    _footerMarkup.DataParent = this;
                    _footerMarkup.MyContentBlock = _footerContentBlock;
                }
            }
        }

        public ContentBlock TopContentBlock
        {
            get { return _topContentBlock; }
        }

        /// <summary>
        /// On the root: the block highlighted last (its DataParent is the node shown).
        /// </summary>
        public ContentBlock CurrentlyHighlighted
        {
            get { return _currentlyHighlighted; }
            set
            {
                if (_currentlyHighlighted != value)
                {
                    _currentlyHighlighted = value;
                    NotifyPropertyChanged("CurrentlyHighlighted");
                }
            }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible != value)
                {
                    _visible = value;
                    NotifyPropertyChanged("Visible");
                }
            }
        }

        /// <summary>
        /// A node is shown when its element type lies within dataTypes and it contains one of the
        /// containsTypes; its markup then follows markupTypes and editableTypes. Children decide for
        /// themselves, so a hidden group does not hide its positions.
        /// </summary>
        public void SetVisibility(DataElementType dataTypes, MarkupElementType markupTypes,
            EditableMarkupElementType editableTypes, ContainsEditableMarkupElementType containsTypes)
        {
            bool visible = (ElementType & dataTypes) == ElementType && (ContainedEditType & containsTypes) != 0;
            Visible = visible;
            foreach (MarkupElement markup in new MarkupElement[] { _markup, _footerMarkup })
            {
                if (markup != null)
                {
                    if (visible)
                    {
                        markup.SetVisibility(markupTypes, editableTypes);
                    }
                    else
                    {
                        markup.SetVisibility(false);
                    }
                }
            }
            foreach (DataClass child in _children)
            {
                child.SetVisibility(dataTypes, markupTypes, editableTypes, containsTypes);
            }
        }

        /// <summary>
        /// Set by the handler after loading and saving, and by every edit in the tree (on the root).
        /// </summary>
        public bool Edited
        {
            get { return _edited; }
            set
            {
                if (_edited != value)
                {
                    _edited = value;
                    NotifyPropertyChanged("Edited");
                }
            }
        }

        /// <summary>
        /// Called by the markup when one of its fields was edited: the node counts its open items
        /// again and the tree is marked edited.
        /// </summary>
        public void OnEdited(string item)
        {
            if (OwnFillableItems > 0)
            {
                MarkupElement markup = _markup ?? _footerMarkup;
                if (markup != null)
                {
                    OwnOpenFillableItems = markup.ContentIsValid ? 0 : 1;
                }
            }
            NotifyPropertyChanged("ContainedEditType");
            GetRoot().Edited = true;
        }
        #endregion node data

        #region editable content
        /// <summary>
        /// What editable markup the node holds, as set by the tree builder; the empty states turn
        /// into filled ones in ContainedEditType.
        /// </summary>
        public ContainsEditableMarkupElementType ContainedEditTypeRaw
        {
            get { return _containedEditType; }
            set { _containedEditType = value; }
        }

        /// <summary>
        /// The editable markup the node holds now: an empty price counts as filled once the node has
        /// no open item, empty bidder complements and comments once their fields are filled. A node
        /// in a group of sub-descriptions also shows the group's bidder complement state.
        /// </summary>
        public ContainsEditableMarkupElementType ContainedEditType
        {
            get
            {
                ContainsEditableMarkupElementType result = _containedEditType;
                if ((result & ContainsEditableMarkupElementType.ContainsEmptyPrice) != 0
                    && OwnFillableItems > 0 && OwnOpenFillableItems == 0)
                {
                    result = (result & ~ContainsEditableMarkupElementType.ContainsEmptyPrice) | ContainsEditableMarkupElementType.ContainsFilledPrice;
                }
                MarkupElement markup = _markup ?? _footerMarkup;
                if (markup != null)
                {
                    result = Filled(result, markup, ContainsEditableMarkupElementType.ContainsEmptyBidderComplement,
                        ContainsEditableMarkupElementType.ContainsFilledBidderComplement, EditableMarkupElementType.EmptyBidderComplement);
                    result = Filled(result, markup, ContainsEditableMarkupElementType.ContainsEmptyBidderComment,
                        ContainsEditableMarkupElementType.ContainsFilledBidderComment, EditableMarkupElementType.EmptyBidderComment);
                }
                if (GetGroupType != null)
                {
                    ContainsEditableMarkupElementType groupType = GetGroupType();
                    if (groupType != ContainsEditableMarkupElementType.ContainsNoEditableMarkup && groupType != ContainsEditableMarkupElementType.Unknown)
                    {
                        result = result == ContainsEditableMarkupElementType.ContainsNoEditableMarkup ? groupType : result | groupType;
                    }
                }
                return result;
            }
            set
            {
                if (_containedEditType != value)
                {
                    _containedEditType = value;
                    NotifyPropertyChanged("ContainedEditType");
                }
            }
        }

        private static ContainsEditableMarkupElementType Filled(ContainsEditableMarkupElementType type, MarkupElement markup,
            ContainsEditableMarkupElementType empty, ContainsEditableMarkupElementType filled, EditableMarkupElementType field)
        {
            if ((type & empty) != 0 && markup.ElementIsFilled(field) == true)
            {
                type = (type & ~empty) | filled;
            }
            return type;
        }

        /// <summary>
        /// Set by a ContainsEditableMarkupElementGroup: the bidder complement state of the group.
        /// </summary>
        public ContainsEditableMarkupElementGroup.GetterType GetGroupType = null;

        public ContainsEditableMarkupElementType GetContainedEditTypeBidderComplement()
        {
            ContainsEditableMarkupElementType complement = ContainedEditType &
                (ContainsEditableMarkupElementType.ContainsEmptyBidderComplement | ContainsEditableMarkupElementType.ContainsFilledBidderComplement);
            return complement != ContainsEditableMarkupElementType.Unknown ? complement : ContainsEditableMarkupElementType.ContainsNoEditableMarkup;
        }

        public int OwnFillableItems { get; set; }

        public int OwnPositions { get; set; }

        public int OwnOpenFillableItems
        {
            get { return _ownOpenFillableItems; }
            set
            {
                if (_ownOpenFillableItems != value)
                {
                    _ownOpenFillableItems = value;
                    for (DataClass node = this; node != null; node = node._dataParent)
                    {
                        node.NotifyPropertyChanged("OpenFillableItems");
                    }
                }
            }
        }

        /// <summary>
        /// Fillable items of the node and all nodes below it.
        /// </summary>
        public int FillableItems
        {
            get { return OwnFillableItems + _children.Sum(child => child.FillableItems); }
        }

        public int OpenFillableItems
        {
            get { return _ownOpenFillableItems + _children.Sum(child => child.OpenFillableItems); }
        }

        public int Positions
        {
            get { return OwnPositions + _children.Sum(child => child.Positions); }
        }

        /// <summary>
        /// Counts for the loader window what lies below this node: positions and structure nodes
        /// (loadedPosStructureCount), positions with a quantity and all positions. With setCounters
        /// the totals go into the award counters of the statistics.
        /// </summary>
        public void CountPositions(ref int loadedPosStructureCount, ref int positionsWithQu, ref int allPositions,
            LoadStatistics.tGaebLoadStatistics statistics, HeaderData headerData, bool setCounters)
        {
            foreach (DataClass child in _children)
            {
                if (child.OwnPositions > 0)
                {
                    allPositions += child.OwnPositions;
                    loadedPosStructureCount++;
                    if (child.OwnPrice != null && child.OwnPrice.Quantity != 0.0M)
                    {
                        positionsWithQu++;
                    }
                }
                else if (child.Type == NodeType.Node)
                {
                    loadedPosStructureCount++;
                }
                child.CountPositions(ref loadedPosStructureCount, ref positionsWithQu, ref allPositions, statistics, headerData, false);
            }

            if (setCounters && statistics != null && statistics.Statistics != null)
            {
                statistics.Statistics.SetCounterAward(LoadStatistics.CounterTypeEnum.PositionsTotal, allPositions);
                statistics.Statistics.SetCounterAward(LoadStatistics.CounterTypeEnum.PositionsWithoutQty, allPositions - positionsWithQu);
            }
        }
        #endregion editable content

        #region prices
        public PositionPrice OwnPrice { get; set; }

        public AccumulatedPrices SumPrices { get; private set; }

        public MarkupPositionPrices MarkupPrices { get; set; }

        /// <summary>
        /// The result of the node and its children, after discounts (the total on the root).
        /// </summary>
        public string SumPriceTreePriceNetAsString
        {
            get
            {
                decimal sum = SumPrices != null ? SumPrices.TreePriceDiscounted.NetSum : 0.0M;
                return string.Format(CultureInfo.CurrentCulture, MarkupElement.CURRENCY_FORMAT_STRING_2, sum);
            }
        }

        /// <summary>
        /// The own prices of all nodes from the start of the tree up to and including this node.
        /// </summary>
        public string UpToHereString
        {
            get
            {
                decimal sum = 0.0M;
                SumUpTo(GetRoot(), ref sum);
                return string.Format(CultureInfo.CurrentCulture, MarkupElement.CURRENCY_FORMAT_STRING_2, sum);
            }
        }

        private bool SumUpTo(DataClass node, ref decimal sum)
        {
            if (node.SumPrices != null)
            {
                sum += node.SumPrices.OwnPrice.NetSum;
            }
            if (node == this)
            {
                sum += node.SumPrices != null ? node.SumPrices.TreePriceFullAsDecimal - node.SumPrices.OwnPrice.NetSum : 0.0M;
                return true;
            }
            foreach (DataClass child in node._children)
            {
                if (SumUpTo(child, ref sum))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The result of the node changed (AccumulatedPrices.CallOnChangeResult / CallOnChangeDiscount);
        /// the sums themselves pass it up, here the bound totals are refreshed.
        /// </summary>
        public void PositionPriceChanged(DoubleDecimal oldVal, DoubleDecimal newVal)
        {
            DataClass root = GetRoot();
            root.NotifyPropertyChanged("SumPriceTreePriceNetAsString");
            NotifyPropertyChanged("UpToHereString");
            if (root.CurrentlyHighlighted != null && root.CurrentlyHighlighted.DataParent != null)
            {
                root.CurrentlyHighlighted.DataParent.NotifyPropertyChanged("UpToHereString");
            }
        }

        public void SetLowVatDownTheTree(VatRateCenter vatRateCenter)
        {
            SetVatDownTheTree(vatRateCenter != null && vatRateCenter.LowVatRate == 0.0 ? VatLevel.Zero : VatLevel.Low);
        }

        public void SetHighVatDownTheTree(VatRateCenter vatRateCenter)
        {
            SetVatDownTheTree(vatRateCenter != null && vatRateCenter.HighVatRate == 0.0 ? VatLevel.Zero : VatLevel.Standard);
        }

        private void SetVatDownTheTree(VatLevel level)
        {
            if (OwnPrice != null)
            {
                OwnPrice.VAT = level;
            }
            foreach (DataClass child in _children)
            {
                child.SetVatDownTheTree(level);
            }
        }

        /// <summary>
        /// Shows the VAT rate of the position (tgItem.VatRow).
        /// </summary>
        public BidirectionalMarkupElement VatRateDisplay { get; set; }

        /// <summary>
        /// The "ändern" button of the VAT row: switches the position between the reduced and the
        /// standard rate, in the tree and in the GAEB item.
        /// </summary>
        public void VatButtonPressed()
        {
            bool toLow = OwnPrice == null || OwnPrice.VAT != VatLevel.Low;
            double? rate = null;
            if (_vatRateCenter != null)
            {
                rate = toLow ? _vatRateCenter.LowVatRate : _vatRateCenter.HighVatRate;
            }
            if (toLow)
            {
                SetLowVatDownTheTree(_vatRateCenter);
            }
            else
            {
                SetHighVatDownTheTree(_vatRateCenter);
            }
            if (MyItem != null)
            {
                MyItem.VATSpecified = toLow && rate.HasValue;
                if (MyItem.VATSpecified)
                {
                    MyItem.VAT = (decimal)rate.Value;
                }
            }
            if (VatRateDisplay != null)
            {
                VatRateDisplay.SetContent(rate.HasValue && VatRateDisplay.NumberFormatString != null
                    ? string.Format(CultureInfo.CurrentCulture, VatRateDisplay.NumberFormatString, rate.Value) : "n.a.");
            }
            GetRoot().Edited = true;
        }
        #endregion prices
    }
}
