/*
 * Keeps, for each display mode, which element kinds are visible, as bit masks of DataElementType,
 * MarkupElementType, EditableMarkupElementType and ContainsEditableMarkupElementType.
 * VisibilityCache is a dictionary with one preset SingleVisibilityCache for every CacheTypeEnum
 * value except Unknown. Each subclass writes its initial masks in its constructor and then calls
 * ApplyDefaults, which copies them into the current masks. Callers may change the current masks
 * and later call ApplyDefaults to restore the mode's defaults. IsFilterActive reads a filter state
 * from the current ContainsEditableMarkupElementType.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenveLin
{
	public class VisibilityCache : Dictionary<SingleVisibilityCache.CacheTypeEnum, SingleVisibilityCache>
	{
		/// <summary>
		/// Registers nine entries, one for each CacheTypeEnum value other than Unknown, so a lookup
		/// by any other value succeeds. Reading Unknown through the indexer throws
		/// KeyNotFoundException. Each entry is a separate instance, so changing one mode's masks
		/// leaves the other modes alone.
		/// </summary>
		public VisibilityCache()
		{
			Add(SingleVisibilityCache.CacheTypeEnum.All, new AllVisibilityCache());
			Add(SingleVisibilityCache.CacheTypeEnum.AllElementsNoDetails, new AllElementsNoDetailsVisibilityCache());
			Add(SingleVisibilityCache.CacheTypeEnum.AllElementsNoDetailsPlus, new AllElementsNoDetailsPlusVisibilityCache());
			Add(SingleVisibilityCache.CacheTypeEnum.Grouping, new GroupingVisibilityCache());
			Add(SingleVisibilityCache.CacheTypeEnum.PositionList, new PositionListVisibilityCache());
			Add(SingleVisibilityCache.CacheTypeEnum.PositionListPlus, new PositionListPlusVisibilityCache());
			Add(SingleVisibilityCache.CacheTypeEnum.EndCompilation, new EndCompilationVisibilityCache());
			Add(SingleVisibilityCache.CacheTypeEnum.BidUpDown, new BidUpDownVisibilityCache());
			Add(SingleVisibilityCache.CacheTypeEnum.Temporary, new TemporaryVisibilityCache());
		}
	}

	/// <summary>
	/// Each mode's masks are held twice: initial values fixed by the subclass constructor, and
	/// current values that callers may overwrite through the properties.
	/// </summary>
	public abstract class SingleVisibilityCache
	{
		public enum CacheTypeEnum
		{
			Unknown,
			All,
			AllElementsNoDetails,
			AllElementsNoDetailsPlus,
			Grouping,
			PositionList,
			PositionListPlus,
			EndCompilation,
			BidUpDown,
			Temporary
		}

		/// <summary>
		/// The values are distinct single bits, but _filterTrigger has keys only for the three
		/// single flags, so None or a combined value has no trigger of its own.
		/// </summary>
		[Flags]
		public enum Filter
		{
			None = 0,
			OpenEntries = 1,
			BidderDataIndex = 2,
			FilledEntries = 4
		}

		public SingleVisibilityCache(CacheTypeEnum cacheType)
		{
			_cacheType = cacheType;

			// Ties each single filter flag to one ContainsEditableMarkupElementType value, which
			// IsFilterActive compares against.
			_filterTrigger.Add(Filter.OpenEntries, ContainsEditableMarkupElementType.OpenEntries);
			_filterTrigger.Add(Filter.BidderDataIndex, ContainsEditableMarkupElementType.BidderDataIndex);
			_filterTrigger.Add(Filter.FilledEntries, ContainsEditableMarkupElementType.FilledEntries);
		}

		/// <summary>
		/// Overwrites all four current masks with the initial ones and discards any change made
		/// through the properties.
		/// </summary>
		public void ApplyDefaults()
		{
			this.DataElementType = _initialDataElementType;
			this.MarkupElementType = _initialMarkupElementType;
			this.EditableMarkupElementType = _initialEditableMarkupElementType;
			this.ContainsEditableMarkupElementType = _initialContainsEditableMarkupElementType;
		}

		private CacheTypeEnum _cacheType;
		public CacheTypeEnum CacheType => _cacheType;

		private Dictionary<Filter, ContainsEditableMarkupElementType> _filterTrigger = new Dictionary<Filter, ContainsEditableMarkupElementType>();

		/// <summary>
		/// A filter is active only when the current ContainsEditableMarkupElementType equals its
		/// trigger as a whole. A value that merely contains the trigger's bits alongside others
		/// does not match. For a filter without an entry, TryGetValue sets trigger to the default
		/// value of ContainsEditableMarkupElementType, and the comparison is made against that
		/// value.
		/// </summary>
		public bool IsFilterActive(Filter filter)
		{
			ContainsEditableMarkupElementType trigger = ContainsEditableMarkupElementType.Unknown;
			_filterTrigger.TryGetValue(filter, out trigger);
			return ContainsEditableMarkupElementType == trigger;
		}

		protected DataElementType _initialDataElementType;
		protected MarkupElementType _initialMarkupElementType;
		protected EditableMarkupElementType _initialEditableMarkupElementType;
		protected ContainsEditableMarkupElementType _initialContainsEditableMarkupElementType;

		protected bool _initialOpenItemsFilter;
		protected bool _initialBidderTextsFilter;

		protected DataElementType _dataElementType;
		protected MarkupElementType _markupElementType;
		protected EditableMarkupElementType _editableMarkupElementType;
		protected ContainsEditableMarkupElementType _containsEditableMarkupElementType;

		/// <summary>
		/// These read-only views let callers compare the current masks with the mode's defaults
		/// without resetting them.
		/// </summary>
		public DataElementType InitialDataElementType => _initialDataElementType;
		public MarkupElementType InitialMarkupElementType => _initialMarkupElementType;
		public EditableMarkupElementType InitialEditableMarkupElementType => _initialEditableMarkupElementType;
		public ContainsEditableMarkupElementType InitialContainsEditableMarkupElementType => _initialContainsEditableMarkupElementType;

		/// <summary>
		/// The four current masks have plain setters with no checks, so any combination can be
		/// stored, and ApplyDefaults reverts it.
		/// </summary>
		public DataElementType DataElementType
		{
			get
			{
				return _dataElementType;
			}

			set
			{
				_dataElementType = value;
			}
		}

		public MarkupElementType MarkupElementType
		{
			get
			{
				return _markupElementType;
			}

			set
			{
				_markupElementType = value;
			}
		}

		public EditableMarkupElementType EditableMarkupElementType
		{
			get
			{
				return _editableMarkupElementType;
			}

			set
			{
				_editableMarkupElementType = value;
			}
		}

		public ContainsEditableMarkupElementType ContainsEditableMarkupElementType
		{
			get
			{
				return _containsEditableMarkupElementType;
			}

			set
			{
				_containsEditableMarkupElementType = value;
			}
		}
	}

	public class TemporaryVisibilityCache : SingleVisibilityCache
	{
		/// <summary>
		/// Starts empty, with no data or markup kinds, NotEditable and Unknown, so nothing is
		/// visible until a caller sets its current masks.
		/// </summary>
		public TemporaryVisibilityCache() : base(CacheTypeEnum.Temporary)
		{
			_initialDataElementType = DataElementType.None;
			_initialMarkupElementType = MarkupElementType.None;
			_initialEditableMarkupElementType = EditableMarkupElementType.NotEditable;
			_initialContainsEditableMarkupElementType = ContainsEditableMarkupElementType.Unknown;

			// ApplyDefaults runs last because the base constructor ran before these fields were
			// set. Calling it earlier would copy the fields' default values.
			ApplyDefaults();
		}
	}

	public class AllVisibilityCache : SingleVisibilityCache
	{
		public AllVisibilityCache() : base(CacheTypeEnum.All)
		{
			// The only cache whose data kinds include Preface, alongside HeaderInfo, Trailer and
			// all the structure and position kinds.
			_initialDataElementType =
				DataElementType.Position | DataElementType.Structure | DataElementType.TopStructure | DataElementType.HeaderInfo |
				DataElementType.Preface | DataElementType.Trailer | DataElementType.StructureRemark | DataElementType.LotGrp;
			// Full-text markup kinds, shared only with BidUpDown. Most other caches show just
			// OutlineText and TotalsSum.
			_initialMarkupElementType =
				MarkupElementType.CompleteText | MarkupElementType.UPCompX | MarkupElementType.ItemType | MarkupElementType.CtlgNo |
				MarkupElementType.OutlineTextMulti | MarkupElementType.TotalsSum | MarkupElementType.CompleteTextUnswitched;
			// The same six editable kinds as AllElementsNoDetails, Grouping and BidUpDown: filled
			// bidder comments, filled discounts, and prices and bidder complements whether empty
			// or filled. Empty comments and empty discounts are not included.
			_initialEditableMarkupElementType =
				EditableMarkupElementType.FilledBidderComment | EditableMarkupElementType.FilledDiscount | EditableMarkupElementType.EmptyPrice |
				EditableMarkupElementType.FilledPrice | EditableMarkupElementType.EmptyBidderComplement | EditableMarkupElementType.FilledBidderComplement;
			// The same eight flags are used by every cache here except BidUpDown and Temporary.
			_initialContainsEditableMarkupElementType =
				ContainsEditableMarkupElementType.ContainsEmptyBidderComment | ContainsEditableMarkupElementType.ContainsFilledBidderComment |
				ContainsEditableMarkupElementType.ContainsEmptyPrice | ContainsEditableMarkupElementType.ContainsFilledPrice |
				ContainsEditableMarkupElementType.ContainsEmptyBidderComplement | ContainsEditableMarkupElementType.ContainsFilledBidderComplement |
				ContainsEditableMarkupElementType.ContainsNoEditableMarkup | ContainsEditableMarkupElementType.ContainsNoEditableMarkupIsHeader;

			ApplyDefaults();
		}
	}

	public class AllElementsNoDetailsVisibilityCache : SingleVisibilityCache
	{
		public AllElementsNoDetailsVisibilityCache() : base(CacheTypeEnum.AllElementsNoDetails)
		{
			// The All data set without HeaderInfo, Preface and Trailer, with only outline text and
			// totals as markup.
			_initialDataElementType =
				DataElementType.Position | DataElementType.Structure | DataElementType.TopStructure | DataElementType.StructureRemark |
				DataElementType.LotGrp;
			_initialMarkupElementType = MarkupElementType.OutlineText | MarkupElementType.TotalsSum;
			_initialEditableMarkupElementType =
				EditableMarkupElementType.FilledBidderComment | EditableMarkupElementType.FilledDiscount | EditableMarkupElementType.EmptyPrice |
				EditableMarkupElementType.FilledPrice | EditableMarkupElementType.EmptyBidderComplement | EditableMarkupElementType.FilledBidderComplement;
			_initialContainsEditableMarkupElementType =
				ContainsEditableMarkupElementType.ContainsEmptyBidderComment | ContainsEditableMarkupElementType.ContainsFilledBidderComment |
				ContainsEditableMarkupElementType.ContainsEmptyPrice | ContainsEditableMarkupElementType.ContainsFilledPrice |
				ContainsEditableMarkupElementType.ContainsEmptyBidderComplement | ContainsEditableMarkupElementType.ContainsFilledBidderComplement |
				ContainsEditableMarkupElementType.ContainsNoEditableMarkup | ContainsEditableMarkupElementType.ContainsNoEditableMarkupIsHeader;

			ApplyDefaults();
		}
	}

	public class AllElementsNoDetailsPlusVisibilityCache : SingleVisibilityCache
	{
		public AllElementsNoDetailsPlusVisibilityCache() : base(CacheTypeEnum.AllElementsNoDetailsPlus)
		{
			// Differs from AllElementsNoDetails only by adding HeaderInfo.
			_initialDataElementType =
				DataElementType.Position | DataElementType.Structure | DataElementType.TopStructure | DataElementType.HeaderInfo |
				DataElementType.StructureRemark | DataElementType.LotGrp;
			_initialMarkupElementType = MarkupElementType.OutlineText | MarkupElementType.TotalsSum;
			// Unlike the non-Plus variant, empty bidder comments are editable and bidder
			// complements are left out.
			_initialEditableMarkupElementType =
				EditableMarkupElementType.EmptyBidderComment | EditableMarkupElementType.FilledBidderComment | EditableMarkupElementType.FilledDiscount |
				EditableMarkupElementType.EmptyPrice | EditableMarkupElementType.FilledPrice;
			_initialContainsEditableMarkupElementType =
				ContainsEditableMarkupElementType.ContainsEmptyBidderComment | ContainsEditableMarkupElementType.ContainsFilledBidderComment |
				ContainsEditableMarkupElementType.ContainsEmptyPrice | ContainsEditableMarkupElementType.ContainsFilledPrice |
				ContainsEditableMarkupElementType.ContainsEmptyBidderComplement | ContainsEditableMarkupElementType.ContainsFilledBidderComplement |
				ContainsEditableMarkupElementType.ContainsNoEditableMarkup | ContainsEditableMarkupElementType.ContainsNoEditableMarkupIsHeader;

			ApplyDefaults();
		}
	}

	public class GroupingVisibilityCache : SingleVisibilityCache
	{
		public GroupingVisibilityCache() : base(CacheTypeEnum.Grouping)
		{
			// Only the two structure kinds and no Position, so only structure-level elements pass.
			_initialDataElementType = DataElementType.Structure | DataElementType.TopStructure;
			_initialMarkupElementType = MarkupElementType.OutlineText | MarkupElementType.TotalsSum;
			_initialEditableMarkupElementType =
				EditableMarkupElementType.FilledBidderComment | EditableMarkupElementType.FilledDiscount | EditableMarkupElementType.EmptyPrice |
				EditableMarkupElementType.FilledPrice | EditableMarkupElementType.EmptyBidderComplement | EditableMarkupElementType.FilledBidderComplement;
			_initialContainsEditableMarkupElementType =
				ContainsEditableMarkupElementType.ContainsEmptyBidderComment | ContainsEditableMarkupElementType.ContainsFilledBidderComment |
				ContainsEditableMarkupElementType.ContainsEmptyPrice | ContainsEditableMarkupElementType.ContainsFilledPrice |
				ContainsEditableMarkupElementType.ContainsEmptyBidderComplement | ContainsEditableMarkupElementType.ContainsFilledBidderComplement |
				ContainsEditableMarkupElementType.ContainsNoEditableMarkup | ContainsEditableMarkupElementType.ContainsNoEditableMarkupIsHeader;

			ApplyDefaults();
		}
	}

	public class PositionListVisibilityCache : SingleVisibilityCache
	{
		public PositionListVisibilityCache() : base(CacheTypeEnum.PositionList)
		{
			// Positions only, with empty and filled prices as the only editable kinds.
			_initialDataElementType = DataElementType.Position;
			_initialMarkupElementType = MarkupElementType.OutlineText | MarkupElementType.TotalsSum;
			_initialEditableMarkupElementType = EditableMarkupElementType.EmptyPrice | EditableMarkupElementType.FilledPrice;
			_initialContainsEditableMarkupElementType =
				ContainsEditableMarkupElementType.ContainsEmptyBidderComment | ContainsEditableMarkupElementType.ContainsFilledBidderComment |
				ContainsEditableMarkupElementType.ContainsEmptyPrice | ContainsEditableMarkupElementType.ContainsFilledPrice |
				ContainsEditableMarkupElementType.ContainsEmptyBidderComplement | ContainsEditableMarkupElementType.ContainsFilledBidderComplement |
				ContainsEditableMarkupElementType.ContainsNoEditableMarkup | ContainsEditableMarkupElementType.ContainsNoEditableMarkupIsHeader;

			ApplyDefaults();
		}
	}

	public class PositionListPlusVisibilityCache : SingleVisibilityCache
	{
		public PositionListPlusVisibilityCache() : base(CacheTypeEnum.PositionListPlus)
		{
			_initialDataElementType = DataElementType.Position;
			_initialMarkupElementType = MarkupElementType.OutlineText | MarkupElementType.TotalsSum;
			// Adds empty and filled bidder comments to the prices that PositionList allows.
			_initialEditableMarkupElementType =
				EditableMarkupElementType.EmptyBidderComment | EditableMarkupElementType.FilledBidderComment | EditableMarkupElementType.EmptyPrice |
				EditableMarkupElementType.FilledPrice;
			_initialContainsEditableMarkupElementType =
				ContainsEditableMarkupElementType.ContainsEmptyBidderComment | ContainsEditableMarkupElementType.ContainsFilledBidderComment |
				ContainsEditableMarkupElementType.ContainsEmptyPrice | ContainsEditableMarkupElementType.ContainsFilledPrice |
				ContainsEditableMarkupElementType.ContainsEmptyBidderComplement | ContainsEditableMarkupElementType.ContainsFilledBidderComplement |
				ContainsEditableMarkupElementType.ContainsNoEditableMarkup | ContainsEditableMarkupElementType.ContainsNoEditableMarkupIsHeader;

			ApplyDefaults();
		}
	}

	public class EndCompilationVisibilityCache : SingleVisibilityCache
	{
		public EndCompilationVisibilityCache() : base(CacheTypeEnum.EndCompilation)
		{
			// Structure levels plus Trailer, without positions.
			_initialDataElementType = DataElementType.Structure | DataElementType.TopStructure | DataElementType.Trailer;
			// Includes both CompleteText and OutlineText, whereas All pairs CompleteText with
			// OutlineTextMulti.
			_initialMarkupElementType =
				MarkupElementType.CompleteText | MarkupElementType.OutlineText | MarkupElementType.ItemType | MarkupElementType.TotalsSum |
				MarkupElementType.CompleteTextUnswitched;
			// The only cache whose editable kinds include EmptyDiscount.
			_initialEditableMarkupElementType =
				EditableMarkupElementType.FilledBidderComment | EditableMarkupElementType.EmptyDiscount | EditableMarkupElementType.FilledDiscount |
				EditableMarkupElementType.EmptyPrice | EditableMarkupElementType.FilledPrice | EditableMarkupElementType.EmptyBidderComplement |
				EditableMarkupElementType.FilledBidderComplement;
			_initialContainsEditableMarkupElementType =
				ContainsEditableMarkupElementType.ContainsEmptyBidderComment | ContainsEditableMarkupElementType.ContainsFilledBidderComment |
				ContainsEditableMarkupElementType.ContainsEmptyPrice | ContainsEditableMarkupElementType.ContainsFilledPrice |
				ContainsEditableMarkupElementType.ContainsEmptyBidderComplement | ContainsEditableMarkupElementType.ContainsFilledBidderComplement |
				ContainsEditableMarkupElementType.ContainsNoEditableMarkup | ContainsEditableMarkupElementType.ContainsNoEditableMarkupIsHeader;

			ApplyDefaults();
		}
	}



	public class BidUpDownVisibilityCache : SingleVisibilityCache
	{
		public BidUpDownVisibilityCache() : base(CacheTypeEnum.BidUpDown)
		{
			// The same data kinds as AllElementsNoDetailsPlus, with the same markup and editable
			// kinds as All.
			_initialDataElementType =
				DataElementType.Position | DataElementType.Structure | DataElementType.TopStructure | DataElementType.HeaderInfo | DataElementType.StructureRemark |
				DataElementType.LotGrp;
			_initialMarkupElementType =
				MarkupElementType.CompleteText | MarkupElementType.UPCompX | MarkupElementType.ItemType | MarkupElementType.CtlgNo |
				MarkupElementType.OutlineTextMulti | MarkupElementType.TotalsSum | MarkupElementType.CompleteTextUnswitched;
			_initialEditableMarkupElementType =
				EditableMarkupElementType.FilledBidderComment | EditableMarkupElementType.FilledDiscount | EditableMarkupElementType.EmptyPrice |
				EditableMarkupElementType.FilledPrice | EditableMarkupElementType.EmptyBidderComplement | EditableMarkupElementType.FilledBidderComplement;
			// Narrower than every other non-empty cache: five flags, without either bidder-comment
			// flag or ContainsNoEditableMarkup, but keeping ContainsNoEditableMarkupIsHeader.
			_initialContainsEditableMarkupElementType =
				ContainsEditableMarkupElementType.ContainsEmptyPrice | ContainsEditableMarkupElementType.ContainsFilledPrice | ContainsEditableMarkupElementType.ContainsEmptyBidderComplement |
				ContainsEditableMarkupElementType.ContainsFilledBidderComplement | ContainsEditableMarkupElementType.ContainsNoEditableMarkupIsHeader;

			ApplyDefaults();
		}
	}
}
