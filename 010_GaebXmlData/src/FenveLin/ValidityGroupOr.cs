// ReSharper disable UnusedMember.Global
using System.Collections.Generic;

namespace FenveLin
{
    /// <summary>
    /// This group is for combo box groups, that provide an empty entry
    /// on the first placred element.
    /// So, then this element is empty, but at least one of the elements
    /// is checked, then the radio group is valid.
    /// </summary>
    class ValidityGroupOr : List<MarkupElement>
    {
        /// <summary>
        /// Loops through all elements, and checks, if at least one element
        /// is valid.
        /// </summary>
        /// <returns></returns>
        public bool GroupIsValid()
        {
            // An empty group is invalid. Only bidirectional members are counted, and one valid
            // member is enough.
            bool groupIsValid = false;
            if (Count > 0)
            {
                foreach (MarkupElement e in this)
                {
                    if (e is BidirectionalMarkupElement && e.OwnContentIsValid)
                    {
                        groupIsValid = true;
                        break;
                    }
                }
            }
            return groupIsValid;
        }

        /// <summary>
        /// Overrides Add
        /// </summary>
        /// <param name="item"></param>
        public new void Add(MarkupElement item)
        {
            // Other element types are stored but keep their own validity.
            if (item is BidirectionalMarkupElement)
            {
                (item as BidirectionalMarkupElement).GetValid = GroupIsValid;
            }

            base.Add(item);
        }
    }

    class ValidityGroupTrue : List<BidirectionalMarkupElement>
    {
        /// <summary>
        /// Always returns true
        /// </summary>
        /// <returns></returns>
        public bool GroupIsValid()
        {
            // Every member of this group reports valid regardless of its content.
            return true;
        }

        /// <summary>
        /// Overrides Add
        /// </summary>
        /// <param name="item"></param>
        public new void Add(BidirectionalMarkupElement item)
        {
            item.GetValid = GroupIsValid;
            base.Add(item);
        }
    }

    /// <summary>
	/// This group is filled, when all of its elements are valid.
	/// </summary>
    public class FilledGroupAnd : List<BidirectionalMarkupElement>
    {
        /// <summary>
        /// Loops through all elements, and checks, if all elements
        /// are valid.
        /// </summary>
        /// <returns></returns>
        public bool GroupIsFilled()
        {
            // An empty group is not filled. One member with invalid content makes the whole group
            // unfilled.
            bool groupIsFilled = false;
            if (Count > 0)
            {
                groupIsFilled = true;
                foreach (BidirectionalMarkupElement e in this)
                {
                    if (!e.OwnContentIsValid)
                    {
                        groupIsFilled = false;
                        break;
                    }
                }
            }
            return groupIsFilled;
        }

        /// <summary>
        /// Overrides Add
        /// </summary>
        /// <param name="item"></param>
        public virtual new void Add(BidirectionalMarkupElement item)
        {
            // This replaces any earlier GetFilled, so an element in two groups follows the last
            // group it was added to.
            item.GetFilled = GroupIsFilled;
            base.Add(item);
        }
    }

    // ReSharper disable once ClassNeverInstantiated.Global
    public class DummyFilledGroupAnd : FilledGroupAnd
    {
        public override void Add(BidirectionalMarkupElement item)
        {
            // Adds nothing: members are still bound to GroupIsFilled.
            base.Add(item);
        }
    }
}
