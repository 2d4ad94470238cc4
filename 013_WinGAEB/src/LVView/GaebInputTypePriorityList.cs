using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using PrintDll;
using DalreRel;
using FenveLin;

namespace WinGAEB.LVView
{
    /// <summary>
    /// InternalObjectHelper just holds enum and DependencyObject in an
    /// abstract manner
    /// </summary>
    public class InternalObjectHelper
    {
        /**************************************************
         *    CONSTRUCTION                                *
         **************************************************/
        public InternalObjectHelper()
        {
        }

        public InternalObjectHelper(DependencyObject dependencyObject, GaebInputFieldType gaebInputFieldType)
        {
            this.DependencyObject = dependencyObject;
            this.InputFieldType = gaebInputFieldType;
        }

        /**************************************************
         *    GET/SET                                     *
         **************************************************/
        public DependencyObject DependencyObject
        {
            get;
            set;
        }

        public GaebInputFieldType InputFieldType
        {
            get;
            set;
        }

        public override string ToString()
        {
            if(this != null)
            {
                return this.InputFieldType.ToString("G");
            }
            else
                return base.ToString();
        }
    }

    /// <summary>
    /// Holds a helper list to get the order for tabbing throug the inputfields.
    /// This list has a order like this:
    /// type | name
    /// BidderComplement	text box    --> Bieterergänzung im Langtext
    /// Quantity	text box                --> Menge
    /// UnitPrice   text box                --> EP
    /// SumPrice    text box                --> GP
    /// Pricesplit  text box                --> EP-Anteile
    /// DiscountPercent, DiscountAmount, CashDiscount, Vat --> Nachlass, Skonto, MwSt
    /// BidderComment  multi-line box       --> Bieterkommentar
    /// Formula, Address                    --> Mengenansatz, Anschrift
    /// </summary>
    public class GaebInputTypePriorityList : List<InternalObjectHelper>
    {
        /**************************************************
         *    VARS                                        *
         **************************************************/
        static List<GaebInputFieldType> _inputTypePriority;
        static List<GaebInputFieldType> _notJumpable;
        /// <summary>
        /// One shared sorter is enough because the priority order is static and the same for every
        /// list.
        /// </summary>
        static TabPrioritySorter _tabPrioritySorter;        // actually only one sorter is needed

        TabDirection _lastTabDirection;

        /**************************************************
         *    GET/SET                                     *
         **************************************************/
        public enum TabDirection {None, Up, Down, FirstEditable, FirstEditableNotOpen, Other};

        /**************************************************
         *    CONSTRUCTION                                *
         **************************************************/
        static GaebInputTypePriorityList()
        {
            // Watch out the order of adding. A list is returned without
            // filtering the enumeration items
            // so first added ones gets higher priority
            _inputTypePriority = new List<GaebInputFieldType>();
            _inputTypePriority.Add(GaebInputFieldType.BidderComplement);
            _inputTypePriority.Add(GaebInputFieldType.Quantity);
            _inputTypePriority.Add(GaebInputFieldType.UnitPrice);
            _inputTypePriority.Add(GaebInputFieldType.SumPrice);
            _inputTypePriority.Add(GaebInputFieldType.Pricesplit);
            _inputTypePriority.Add(GaebInputFieldType.DiscountPercent);
            _inputTypePriority.Add(GaebInputFieldType.DiscountAmount);
            _inputTypePriority.Add(GaebInputFieldType.CashDiscount);
            _inputTypePriority.Add(GaebInputFieldType.Vat);
            _inputTypePriority.Add(GaebInputFieldType.BidderComment);
            _inputTypePriority.Add(GaebInputFieldType.Formula);
            _inputTypePriority.Add(GaebInputFieldType.Address);
            _tabPrioritySorter = new TabPrioritySorter(_inputTypePriority);
            // Types that can be edited but are excluded from tab navigation. These are not in the
            // priority list.
            _notJumpable = new List<GaebInputFieldType>();
            _notJumpable.Add(GaebInputFieldType.SumPriceAfterDisc);
            _notJumpable.Add(GaebInputFieldType.SumPriceGross);
        }

        public GaebInputTypePriorityList()
            : base()
        {
            _lastTabDirection = TabDirection.None;
        }

        /// <summary>
        /// Add an InternalObjectHelper. After adding the list will be sorted by priority
        /// </summary>
        /// <param name="objectHelper"></param>
        public void Add(InternalObjectHelper objectHelper)
        {
            base.Add(objectHelper);
            // The list is re-sorted after every insert. The list before the new item is already
            // sorted, so only the new last element moves, at a cost of about O(n) per add.
            _tabPrioritySorter.InsertionSort(this);
        }

        /// <summary>
        /// Creates InternalObjectHelper and adds it to the list
        /// </summary>
        /// <param name="inputFieldType">Type to add</param>
        /// <param name="dp">Associated dependency object</param>
        public void Add(GaebInputFieldType inputFieldType, DependencyObject dp)
        {
            this.Add(new InternalObjectHelper(dp, inputFieldType));
        }

        /// <summary>
        /// Returns if the list allows an item with that type
        /// </summary>
        /// <param name="inputFieldType"></param>
        /// <returns></returns>
        public bool AddableType(GaebInputFieldType inputFieldType)
        {
            // Add itself does not check this. Any caller adding a type that is not listed should
            // check here first, because such a type has index -1 and would sort ahead of every
            // listed type.
            return _inputTypePriority.Contains(inputFieldType);
        }

        /// <summary>
        /// Returns last used TabDirection
        /// </summary>
        public TabDirection LastTabDirection
        {
            get
            {
                return _lastTabDirection;
            }
            set
            {
                _lastTabDirection = value;
            }
        }

        /// <summary>
        /// item is editable, but not jumpable
        /// </summary>
        /// <param name="inputType"></param>
        /// <returns></returns>
        public static bool IsEditableButNotJumpable(GaebInputFieldType inputType)
        {
            if(_notJumpable.Contains(inputType))
                return true;
            return false;
        }


        /// <summary>
        /// Returns an object from this list using a given dependency object from this list
        /// </summary>
        /// <param name="dp"></param>
        /// <returns></returns>
        public InternalObjectHelper GetHelperByDependencyObject(DependencyObject dp)
        {
            // Matches by reference equality and returns null when no match is found. If the same
            // object appears more than once, the first match in priority order wins.
            return this.Find(delegate(InternalObjectHelper current)
            {
                return current.DependencyObject == dp;
            });
        }

        /// <summary>
        /// Returns the Markupid from a dependency object
        /// </summary>
        /// <param name="helper"></param>
        /// <returns>MarkupId</returns>
        public static string GetParentMarkupIDFromDp(InternalObjectHelper helper)
        {
            string id = "";

            // Only content elements are resolved. For any other kind of DependencyObject, or for a
            // DataContext that is not a MarkupElement, the empty string is returned.
            if(helper.DependencyObject is FrameworkContentElement)
            {
                // get current datacontext
                MarkupElement markupCurrent = ((FrameworkContentElement)helper.DependencyObject).DataContext as MarkupElement;
                if(markupCurrent != null)
                {
                    // Climbs to the valid data parent so that all fields of one item return the
                    // same ID.
                    id = markupCurrent.WalkToValidDataParent().Markup.ID;
                }
            }
            return id;
        }

        // for debugging list content
        public override string ToString()
        {
            if(this != null)
            {
                string result = null;
                // An empty list gives the text "empty" rather than "list: ".
                if(this.Count > 0)
                {
                    result = "list: ";
                    foreach(InternalObjectHelper helper in this)
                    {
                        result += helper.ToString() + " ";
                    }
                }
                else
                    result = "empty";
                return result;
            }
            else
                return base.ToString();
        }

        /// <summary>
        /// Comparer for insertion sort
        /// </summary>
        public class TabPrioritySorter : IComparer<InternalObjectHelper>
        {
            List<GaebInputFieldType> _priorityList;

            public TabPrioritySorter(List<GaebInputFieldType> priorityList)
            {
                _priorityList = priorityList;
            }

            /// <summary>
            /// Compares 2 objects by type and return lower index as higher prio
            /// </summary>
            /// <param name="obj1"></param>
            /// <param name="obj2"></param>
            /// <returns></returns>
            public int Compare(InternalObjectHelper obj1, InternalObjectHelper obj2)
            {
                // If either argument is null, the result is -1. This means Compare(x, null) and
                // Compare(null, x) both report the first argument as smaller.
                int comparison = -1;
                if(obj1 != null && obj1 != null && obj2 != null && obj2 != null)
                {
                    // Types missing from the priority list get index -1 and therefore rank before
                    // Lv. For example, Lv is 0, Qty is 1 and an unknown type is -1, giving the
                    // order unknown, Lv, Qty.
                    int ind1 = _priorityList.IndexOf(obj1.InputFieldType);
                    int ind2 = _priorityList.IndexOf(obj2.InputFieldType);
                    // Equal types compare as 0 and keep their insertion order, because the
                    // shifting loop only moves items that compare strictly greater.
                    comparison = ind1.CompareTo(ind2);
                }
                return comparison;
            }

            public void InsertionSort(GaebInputTypePriorityList list)
            {
                if(list == null)
                {
                    throw new ArgumentNullException("list");
                }

                int numItems = list.Count;
                // Standard insertion sort, stable and in place. The loop does nothing for 0 or 1
                // items.
                for(int numEval = 1; numEval < numItems; numEval++)
                {
                    /*
                     * Grab the next item.
                     * This is the item which will be inserted into the
                     * already-sorted portion of the list.
                     */
                    InternalObjectHelper item = list[numEval];

                    // Start looking at the end of the sorted portion of the
                    // list to find the insertion point.
                    int insertIndex = numEval - 1;

                    /*
                     * Keep comparing the evaluation item to the items in the
                     * sorted portion until we find
                     * (1) the point where it should be inserted, or
                     * (2) the end of the list
                     */
                    while((insertIndex >= 0)
                           && (Compare(list[insertIndex], item) > 0))
                    {
                        // Move the item at insertIndex right by one
                        list[insertIndex + 1] = list[insertIndex];

                        // Move insertIndex down one position to see if it's the
                        // insert point
                        insertIndex--;
                    }

                    /*
                     * Put the formerly-next valued into the correct position
                     * either (a) the end of the sorted list or
                     * (b) after an item which is less than or equal to it
                     */
                    list[insertIndex + 1] = item;
                }
            }
        }
    }
}
