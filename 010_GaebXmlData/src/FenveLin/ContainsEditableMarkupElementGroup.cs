/*
 * Lets DataClass items ask one shared source which ContainsEditableMarkupElementType their group
 * has. AddSrc stores the item's GetContainedEditTypeBidderComplement as the group's source getter
 * and puts the item in the list. Add only hands an item this group's GroupType as its GetGroupType
 * callback, so the answer comes from whichever source getter is stored when the item asks. Each
 * AddSrc call replaces the stored getter.
 */
using System.Collections.Generic;

namespace FenveLin
{
    /// <summary>
    /// Little helper for IFC elements
    /// </summary>
    public class ContainsEditableMarkupElementGroup : List<DataClass>
    {
        public delegate ContainsEditableMarkupElementType GetterType();
        /// <summary>
        /// Null until AddSrc runs; while it is null, GroupType returns ContainsNoEditableMarkup.
        /// </summary>
        private GetterType SrcGetter;

        public ContainsEditableMarkupElementType GroupType()
        {
            ContainsEditableMarkupElementType retVal = ContainsEditableMarkupElementType.ContainsNoEditableMarkup;
            if (SrcGetter != null)
            {
                retVal = SrcGetter();
                if (SrcGetter.GetInvocationList().Length > 1)
                {
                    ContainsEditableMarkupElementType newVal = ContainsEditableMarkupElementType.Unknown;
                    foreach (GetterType gt in SrcGetter.GetInvocationList())
                    {
                        newVal |= gt.Invoke();
                    }

                    if ((newVal & ContainsEditableMarkupElementType.ContainsNoEditableMarkup) != ContainsEditableMarkupElementType.Unknown
                        && (newVal & ContainsEditableMarkupElementType.ContainsNoEditableMarkup) != newVal)
                    {
                        newVal &= ~ContainsEditableMarkupElementType.ContainsNoEditableMarkup;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Overrides Add
        /// </summary>
        /// <param name="item"></param>
        public new void Add(DataClass item)
        {
            // The item keeps a reference to GroupType, not a value, so a source added later
            // through AddSrc still changes what this item sees.
            item.GetGroupType = GroupType;
        }
        public void AddSrc(DataClass item)
        {
            SrcGetter = item.GetContainedEditTypeBidderComplement;
            // The getter is stored before the item is listed, so the source item also counts as a
            // list member.
            base.Add(item);
        }
    }
}
