/*
 * A List of MarkupElement whose members share one visibility check: GroupIsVisible runs the
 * GroupVisibility delegate, or gives false while none is set.
 */
using System.Collections.Generic;

namespace FenveLin.DataObjects
{
    public class VisibilityGroup : List<MarkupElement>
    {
        public delegate bool GetVisibleType();
        public VisibilityGroup.GetVisibleType GroupVisibility;

        public bool GroupIsVisible()
        {
            bool result = false;

            if(GroupVisibility != null)
            {
                result = GroupVisibility();
            }

            return result;
        }

        /// <summary>
        /// Hides List.Add with new, so only calls through a VisibilityGroup reference hook the
        /// element.
        /// </summary>
        public new void Add(MarkupElement item)
        {
            item.GetGroupVisibility = this.GroupIsVisible;
            base.Add(item);
        }
    }
}
