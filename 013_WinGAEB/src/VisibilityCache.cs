namespace WinGAEB
{
   using System;
   using System.Collections.Generic;

   using WinGAEB;
   using FenveLin;

   /// <summary>
   /// Cache for every VisibilityType that contains caches for every visibility
   /// </summary>
   public class VisibilityCache : Dictionary<SingleVisibilityCache.CacheTypeEnum, SingleVisibilityCache>
   {
      /// <summary>
      /// Constructor
      /// </summary>
      public VisibilityCache()
      {
         // Every CacheTypeEnum value except Unknown gets exactly one entry here, so an indexer
         // lookup with Unknown throws KeyNotFoundException. A new enum value needs a matching Add
         // line and subclass.
         Add(SingleVisibilityCache.CacheTypeEnum.All,                        new AllVisibilityCache());
         Add(SingleVisibilityCache.CacheTypeEnum.AllElementsNoDetails,      new AllElementsNoDetailsVisibilityCache());
         Add(SingleVisibilityCache.CacheTypeEnum.AllElementsNoDetailsPlus,  new AllElementsNoDetailsPlusVisibilityCache());
         Add(SingleVisibilityCache.CacheTypeEnum.Grouping,                  new GroupingVisibilityCache());
         Add(SingleVisibilityCache.CacheTypeEnum.PositionList,              new PositionListVisibilityCache());
         Add(SingleVisibilityCache.CacheTypeEnum.PositionListPlus,          new PositionListPlusVisibilityCache());
         Add(SingleVisibilityCache.CacheTypeEnum.EndCompilation,            new EndCompilationVisibilityCache());
         Add(SingleVisibilityCache.CacheTypeEnum.BidUpDown,                 new BidUpDownVisibilityCache());
         Add(SingleVisibilityCache.CacheTypeEnum.Temporary,                 new TemporaryVisibilityCache());
      }
   }
   /// <summary>
   /// App support for handling visibility caches
   /// </summary>
   public abstract class SingleVisibilityCache
   {
      /// <summary>Types of visibility caches</summary>
      public enum CacheTypeEnum
      {
         /// <summary>
         /// Unknown is first and so is the default value of the enum. No cache is registered for
         /// it.
         /// </summary>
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
      /// <summary>Type of this VisibilityCache</summary>
      private SingleVisibilityCache.CacheTypeEnum _cacheType;

      /// <summary>Applications initial visibility values for DataElementType</summary>
      protected DataElementType _initialDataElementType;
      /// <summary>Applications initial visibility values for MarkupElementType</summary>
      protected MarkupElementType _initialMarkupElementType;
      /// <summary>Applications initial visibility values for EditableMarkupElementType</summary>
      protected EditableMarkupElementType _initialEditableMarkupElementType;
      /// <summary>Applications initial visibility values for ContainsEditableMarkupElementType</summary>
      protected ContainsEditableMarkupElementType _initialContainsEditableMarkupElementType;
      /// <summary>Filter: Show only positions containing an open text input (OpenEntries)</summary>
      protected bool _initialOpenItemsFilter;
      /// <summary>Filter: Show only pos with this BidderDataFieldType (BidderDataIndex)</summary>
      protected bool _initialBidderTextsFilter;
      /// <summary>App support for handling visibility caches</summary>
      protected DataElementType _dataElementType;
      /// <summary>App support for handling visibility caches</summary>
      protected MarkupElementType _markupElementType;
      /// <summary>App support for handling visibility caches</summary>
      protected EditableMarkupElementType _editableMarkupElementType;
      /// <summary>App support for handling visibility caches</summary>
      protected ContainsEditableMarkupElementType _containsEditableMarkupElementType;

      /// <summary>Filter that activates an application filter</summary>
      private Dictionary<Filter, ContainsEditableMarkupElementType> _filterTrigger = new Dictionary<Filter, ContainsEditableMarkupElementType>();

      /// <summary>Filter for Markups</summary>
      [Flags] public enum Filter
      {
         /// <summary>Nothing</summary>
         None = 0,
         /// <summary>To be filled Marukps</summary>
         OpenEntries = 0x01,
         /// <summary>Markup with BidderDataIndex container</summary>
         BidderDataIndex = 0x02,
         /// <summary>Markups with price</summary>
         FilledEntries = 0x04
      };

      /// <summary>Constructor</summary>
      /// <param name="cacheType"></param>
      public SingleVisibilityCache(CacheTypeEnum cacheType)
      {
         // The type is fixed at construction and has no setter, so a cache always reports the kind
         // it was registered under.
         _cacheType = cacheType;

         // Each filter maps to one complete ContainsEditableMarkupElementType value, not to a
         // single bit. A filter counts as active only when the current value equals this pattern
         // exactly.
         _filterTrigger.Add(Filter.OpenEntries, (ContainsEditableMarkupElementType)592);
         _filterTrigger.Add(Filter.BidderDataIndex, (ContainsEditableMarkupElementType)706);
         _filterTrigger.Add(Filter.FilledEntries, (ContainsEditableMarkupElementType)672);
      }

      /// <summary>Resets the application visibility values by the initial values</summary>
      public void ApplyDefaults()
      {
         // Only the four visibility values are reset. The _initial…Filter flags are never copied
         // or read here.
         this.DataElementType = this._initialDataElementType;
         this.MarkupElementType = this._initialMarkupElementType;
         this.EditableMarkupElementType = this._initialEditableMarkupElementType;
         this.ContainsEditableMarkupElementType = this._initialContainsEditableMarkupElementType;
      }

      /// <summary>Gets the type of this VisiblityCache</summary>
      public CacheTypeEnum CacheType
      {
         get { return this._cacheType; }
      }

      /// <summary>Determines the status of a filter</summary>
      /// <param name="filter"></param>
      /// <returns></returns>
      public bool IsFilterActive(Filter filter)
      {
         // An unknown or combined Filter, such as None or OpenEntries|FilledEntries, is not a key.
         // TryGetValue then leaves contains at 0, so the result is true only if the current value
         // is also 0.
         ContainsEditableMarkupElementType contains = 0;
         _filterTrigger.TryGetValue(filter, out contains);

         // This is an equality test. Changing any other bit of ContainsEditableMarkupElementType,
         // even one unrelated to the filter, makes the filter report inactive.
         return (this.ContainsEditableMarkupElementType == contains);
      }

      #region Initial Visibilities
      /// <summary>Gets the initial data element type values</summary>
      public DataElementType InitialDataElementType
      {
         get { return _initialDataElementType; }
      }

      /// <summary>Gets the initial markup element type values</summary>
      public MarkupElementType InitialMarkupElementType
      {
         get { return _initialMarkupElementType; }
      }

      /// <summary>Gets the initial editable markup element type values</summary>
      public EditableMarkupElementType InitialEditableMarkupElementType
      {
         get { return _initialEditableMarkupElementType; }
      }

      /// <summary>Gets the initial contains editable markup element type values</summary>
      public ContainsEditableMarkupElementType InitialContainsEditableMarkupElementType
      {
         get { return _initialContainsEditableMarkupElementType; }
      }
      #endregion

      #region Visibilities
      /// <summary>Gets / Sets the data element type visibility values</summary>
      public DataElementType DataElementType
      {
         get { return this._dataElementType; }
         set { this._dataElementType = value; }
      }

      /// <summary>Gets / Sets the markup element type visibility values</summary>
      public MarkupElementType MarkupElementType
      {
         get { return this._markupElementType; }
         set { this._markupElementType = value; }
      }


      /// <summary>Gets / Sets the editable markup element type visibility values</summary>
      public EditableMarkupElementType EditableMarkupElementType
      {
         get { return this._editableMarkupElementType; }
         set { this._editableMarkupElementType = value; }
      }

      /// <summary>Gets / Sets the contains editable markup element type visibility values</summary>
      public ContainsEditableMarkupElementType ContainsEditableMarkupElementType
      {
         get { return this._containsEditableMarkupElementType; }
         set { this._containsEditableMarkupElementType = value; }
      }
      #endregion
   }

   /// <summary>Holds the visibility values for the temporary visibility type</summary>
   public class TemporaryVisibilityCache : SingleVisibilityCache
   {
      /// <summary>Constructor</summary>
      public TemporaryVisibilityCache()
         : base(SingleVisibilityCache.CacheTypeEnum.Temporary)
      {
         // Every initial value is 0, so after ApplyDefaults nothing is shown until the caller
         // assigns values. Any filter lookup whose result is 0 also reports active for this cache.
         this._initialDataElementType = (DataElementType)0;
         this._initialMarkupElementType = (MarkupElementType)0;
         this._initialEditableMarkupElementType = (EditableMarkupElementType)0;
         this._initialContainsEditableMarkupElementType = (ContainsEditableMarkupElementType)0;

         // Each subclass must set all four _initial fields before calling ApplyDefaults. The base
         // constructor runs first and leaves the current values at 0.
         ApplyDefaults();
      }
   }

   /// <summary>Holds the visibility values for the AllVisibility</summary>
   public class AllVisibilityCache : SingleVisibilityCache
   {
      /// <summary>Constructor</summary>
      public AllVisibilityCache()
         : base(SingleVisibilityCache.CacheTypeEnum.All)
      {
         // The values are combined flag patterns for the parser's enum types and are kept as plain
         // numbers. The current values start as copies and can diverge through the setters.
         _initialDataElementType = (DataElementType)447;
         
         _initialMarkupElementType = (MarkupElementType)893;
         
         _initialEditableMarkupElementType = (EditableMarkupElementType)3852;
         
         // 1011 is the starting contains value for every mode except BidUpDown and Temporary. It
         // equals none of the three filter patterns, so all filters start inactive.
         _initialContainsEditableMarkupElementType = (ContainsEditableMarkupElementType)1011;

         ApplyDefaults();
      }
   }

   /// <summary>Holds the visibility values for the AllElementsNoDetailsVisibilityCache</summary>
   public class AllElementsNoDetailsVisibilityCache : SingleVisibilityCache
   {
      public AllElementsNoDetailsVisibilityCache()
         : base(SingleVisibilityCache.CacheTypeEnum.AllElementsNoDetails)
      {
         this._initialDataElementType = (DataElementType)391;

         this._initialMarkupElementType = (MarkupElementType)258;

         this._initialEditableMarkupElementType = (EditableMarkupElementType)3852;

         this._initialContainsEditableMarkupElementType = (ContainsEditableMarkupElementType)1011;

         ApplyDefaults();
      }
   }

   /// <summary>Holds the visibility values for the AllElementsNoDetailsPlusVisibilityCache</summary>
   public class AllElementsNoDetailsPlusVisibilityCache : SingleVisibilityCache
   {
      public AllElementsNoDetailsPlusVisibilityCache()
         : base(SingleVisibilityCache.CacheTypeEnum.AllElementsNoDetailsPlus)
      {
         this._initialDataElementType = (DataElementType)399;

         this._initialMarkupElementType = (MarkupElementType)258;

         this._initialEditableMarkupElementType = (EditableMarkupElementType)1797;

         this._initialContainsEditableMarkupElementType = (ContainsEditableMarkupElementType)1011;

         ApplyDefaults();
      }
   }

   /// <summary>Holds the visilibity values for the GroupingVisibilityCahe</summary>
   public class GroupingVisibilityCache : SingleVisibilityCache
   {
      /// <summary>Constructor</summary>
      public GroupingVisibilityCache()
         : base(SingleVisibilityCache.CacheTypeEnum.Grouping)
      {
         this._initialDataElementType = (DataElementType)6;

         this._initialMarkupElementType = (MarkupElementType)258;

         this._initialEditableMarkupElementType = (EditableMarkupElementType)3852;

         this._initialContainsEditableMarkupElementType = (ContainsEditableMarkupElementType)1011;

         ApplyDefaults();
      }
   }

   /// <summary>Holds the visibility values for the PositionListVisibility</summary>
   public class PositionListVisibilityCache : SingleVisibilityCache
   {
      /// <summary>Constructor</summary>
      public PositionListVisibilityCache()
         : base(SingleVisibilityCache.CacheTypeEnum.PositionList)
      {
         _initialDataElementType = (DataElementType)1;

         _initialMarkupElementType = (MarkupElementType)258;

         _initialEditableMarkupElementType = (EditableMarkupElementType)1028;

         _initialContainsEditableMarkupElementType = (ContainsEditableMarkupElementType)1011;

         ApplyDefaults();
      }
   }

   /// <summary>Holds the visibility values for the PositionListPlusVisibility</summary>
   public class PositionListPlusVisibilityCache : SingleVisibilityCache
   {
      /// <summary>Constructor</summary>
      public PositionListPlusVisibilityCache()
         : base(SingleVisibilityCache.CacheTypeEnum.PositionListPlus)
      {
         _initialDataElementType = (DataElementType)1;

         _initialMarkupElementType = (MarkupElementType)258;

         _initialEditableMarkupElementType = (EditableMarkupElementType)1285;

         _initialContainsEditableMarkupElementType = (ContainsEditableMarkupElementType)1011;

         ApplyDefaults();
      }
   }

   /// <summary>Holds the visibility values for the EndCompilationVisibility</summary>
   public class EndCompilationVisibilityCache : SingleVisibilityCache
   {
      /// <summary>Constructor</summary>
      public EndCompilationVisibilityCache()
         : base(SingleVisibilityCache.CacheTypeEnum.EndCompilation)
      {
         _initialDataElementType = (DataElementType)38;

         _initialMarkupElementType = (MarkupElementType)779;

         _initialEditableMarkupElementType = (EditableMarkupElementType)3854;

         _initialContainsEditableMarkupElementType = (ContainsEditableMarkupElementType)1011;

         ApplyDefaults();
      }
   }

   /// <summary>Holds the visibility values for the BidUpDown Visibility</summary>
   public class BidUpDownVisibilityCache : SingleVisibilityCache
   {
      /// <summary>Constructor</summary>
      public BidUpDownVisibilityCache()
         : base(SingleVisibilityCache.CacheTypeEnum.BidUpDown)
      {
         this._initialDataElementType = (DataElementType)399;

         this._initialMarkupElementType = (MarkupElementType)893;

         this._initialEditableMarkupElementType = (EditableMarkupElementType)3852;

         // This is the only mode that starts from a different contains value than the other
         // document modes. Filter state is still judged by exact equality with the patterns in the
         // base constructor.
         this._initialContainsEditableMarkupElementType = (ContainsEditableMarkupElementType)752;

         ApplyDefaults();
      }
   }
}
