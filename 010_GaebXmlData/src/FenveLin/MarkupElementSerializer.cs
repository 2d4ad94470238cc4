/*
 * Flattens a DataClass tree into a list of single-child root wrappers and provides cursor-style
 * navigation over that list. The constructor's Serialize walk fixes the order: for each child
 * DataClass, one wrapper per element of its Markup, then everything from that child's own
 * descendants, then one wrapper per element of its FooterMarkup. The navigation methods find a
 * start element by index and scan forward or backward. They use the wrapper's DataParent to decide
 * what counts as a position and whether it still has open fillable items, and ValidDataParentID to
 * skip wrappers that belong to the same item. Visibility is read through Children[0], which
 * Serialize adds to every wrapper. HasVisibleItems caches its answer until the public dirty flag
 * is set again.
 */
using System.Collections.Generic;
using System.Linq;


namespace FenveLin
{
    public class MarkupElementSerializer : List<MarkupElement>
    {
        /// <summary>
        /// Source of UIID values; it keeps counting across the whole recursive Serialize, so UIIDs
        /// run "0", "1", "2"... in list order.
        /// </summary>
        private int _counter = 0;
        private bool _hasVisibleItems = true;
        /// <summary>
        /// Starts true so the first HasVisibleItems call computes the value; callers must set it
        /// back to true after changing any wrapper's visibility, otherwise the cached answer stays
        /// stale.
        /// </summary>
        private bool _hasVisibleItemsDirtyFlag = true;
        public MarkupElementSerializer (DataClass dataClass)
        {
            this.Serialize(dataClass);
        }

        public MarkupElementSerializer (DataClass dataClass, int capacity)
            : base(capacity)
        {
            this.Serialize(dataClass);
        }

        public bool HasVisibleItemsDirtyFlag
        {
          get { return _hasVisibleItemsDirtyFlag; }
          set { _hasVisibleItemsDirtyFlag = value; }
        }

        /// <summary>
        /// Returns the earliest wrapper whose data item is a position (when bPositionOnly is set)
        /// or a position-or-other-editable item (otherwise), that still has open fillable items
        /// when bOpen is set, and whose content is visible; returns null if there is none.
        /// </summary>
        public MarkupElement GetFirstPosition(bool bOpen, bool bPositionOnly)
        {

            MarkupElement firstPosition = null;
            foreach (MarkupElement markupElement in this)
            {
                if ((bPositionOnly && markupElement.DataParent.IsPosition) || (!bPositionOnly && markupElement.DataParent.IsPositionOrOtherEditable))
                {
                    if (!bOpen || markupElement.DataParent.OpenFillableItems != 0)
                    {
                        if (markupElement.Children[0].VisibleEx)
                        {
                            firstPosition = markupElement;
                            break;
                        }
                    }
                }
            }

            return firstPosition;

        }

        /// <summary>
        /// Scans from the end for the last position item, requiring open fillable items when bOpen
        /// is set; unlike the other searches it ignores visibility and always requires IsPosition.
        /// </summary>
        public MarkupElement GetLastPosition(bool bOpen)
        {

            MarkupElement lastPosition = null;
            for (int i = this.Count - 1; i >= 0; i--)
            {
                MarkupElement markupElement = this[i];
                if (markupElement.DataParent.IsPosition)
                {
                    if (!bOpen || markupElement.DataParent.OpenFillableItems != 0)
                    {
                        lastPosition = markupElement;
                        break;
                    }
                }
            }

            return lastPosition;

        }

        public MarkupElement GetNextPosition(MarkupElement startElement, bool bOpen, bool bPositionOnly)
        {

            MarkupElement nextPosition = null;
            int pos = this.IndexOf(startElement);
            // The start wrapper's ID is kept so the scan skips every wrapper with the same
            // ValidDataParentID; e.g. if one position is split into wrappers at indexes 4 to 6 and
            // the scan starts from 4, index 7 is the first candidate tested.
            string dataParentID = pos != -1 ? this[pos].ValidDataParentID : null;

            if (pos != -1)
            {
                for (pos++; pos < this.Count; pos++)
                {
                    MarkupElement markupElement = this[pos];
                    if (dataParentID != markupElement.ValidDataParentID)
                    {
                        if (markupElement.Children[0].VisibleEx)
                        {
                            if ((bPositionOnly && markupElement.DataParent.IsPosition) || (!bPositionOnly && markupElement.DataParent.IsPositionOrOtherEditable))
                            {
                                if (!bOpen || markupElement.DataParent.OpenFillableItems != 0)
                                {
                                    nextPosition = markupElement;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return nextPosition;

        }

        public MarkupElement GetPreviousPosition(MarkupElement startElement, bool bOpen, bool bPositionOnly)
        {

            MarkupElement previousPosition = null;
            int pos = this.IndexOf(startElement);
            string dataParentID = pos != -1 ? this[pos].ValidDataParentID : null;

            // pos > 0 covers both a start element that is not in the list (-1) and one at index 0,
            // where nothing precedes it; either case returns null.
            if (pos > 0)
            {
                for (pos--; pos >= 0; pos--)
                {
                    MarkupElement markupElement = this[pos];
                    if (dataParentID != markupElement.ValidDataParentID)
                    {
                        if (markupElement.Children[0].VisibleEx)
                        {
                            if ((bPositionOnly && markupElement.DataParent.IsPosition) || (!bPositionOnly && markupElement.DataParent.IsPositionOrOtherEditable))
                            {
                                if (!bOpen || markupElement.DataParent.OpenFillableItems != 0)
                                {
                                    previousPosition = markupElement;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return previousPosition;

        }

        /// <summary>
        /// Plain neighbour lookup with no filtering: returns null when startElement is absent or
        /// already last.
        /// </summary>
        public MarkupElement GetNextItem(MarkupElement startElement)
        {

            MarkupElement nextItem = null;
            int pos = this.IndexOf(startElement);
            if (pos != -1)
            {
                if (pos != this.Count - 1)
                {
                    nextItem = this[pos + 1];
                }
            }

            return nextItem;

        }

        /// <summary>
        /// Mirror of GetNextItem: returns null when startElement is absent or first.
        /// </summary>
        public MarkupElement GetPreviousItem(MarkupElement startElement)
        {

            MarkupElement previousItem = null;
            int pos = this.IndexOf(startElement);
            if (pos != -1)
            {
                if (pos != 0)
                {
                    previousItem = this[pos - 1];
                }
            }

            return previousItem;

        }

        /// <summary>
        /// Depth-first walk in which the dataClass passed in contributes no wrappers itself; only
        /// its descendants do. Each wrapper copies ID and MyContentBlock from the markup it came
        /// from and takes childDataClass as DataParent, so several wrappers can share one ID.
        /// Example: child B with two Markup elements, one footer element and no children, followed
        /// by sibling C with one Markup element, gives UIIDs 0 and 1 (B), 2 (B footer), 3 (C).
        /// </summary>
        private void Serialize(DataClass dataClass)
        {
            _hasVisibleItemsDirtyFlag = true;
            foreach (DataClass childDataClass in dataClass.Children)
            {

                if (childDataClass.Markup != null) 
                {
                    foreach (MarkupElement culpritMarkupElement in childDataClass.Markup.Children)
                    {
                        MarkupElement markupElement = new MarkupElement(ElementType.Root);
                        markupElement.ID = childDataClass.Markup.ID;
                        markupElement.DataParent = childDataClass;
                        markupElement.MyContentBlock = childDataClass.Markup.MyContentBlock;
                        markupElement.UIID = _counter.ToString();
                        markupElement.Children.Add(culpritMarkupElement);
                        this.Add(markupElement);
                        _counter++;
                    }
                }

                // Recursing between the header and footer loops places a node's descendants
                // between its opening and closing markup in the list.
                this.Serialize(childDataClass);
                if (childDataClass.FooterMarkup != null)
                {
                    foreach (MarkupElement culpritMarkupElement in childDataClass.FooterMarkup.Children)
                    {
                        MarkupElement markupElement = new MarkupElement(ElementType.Root);
                        markupElement.ID = childDataClass.FooterMarkup.ID;
                        markupElement.DataParent = childDataClass;
                        markupElement.MyContentBlock = childDataClass.FooterMarkup.MyContentBlock;
                        markupElement.UIID = _counter.ToString();
                        markupElement.Children.Add(culpritMarkupElement);
                        this.Add(markupElement);
                        _counter++;
                    }
                }
            }

        }

        /// <summary>
        /// Returns only the first match; wrappers made from one Markup share its ID, so this is the
        /// first wrapper of that group.
        /// </summary>
        public MarkupElement FindByID(string id)
        {
            MarkupElement res = null;
            foreach (MarkupElement me in this)
            {
                if (me.ID == id)
                {
                    res = me;
                    break;
                }
            }
            return res;
        }

        public bool HasVisibleItems()
        {
            if (_hasVisibleItemsDirtyFlag)
            {
                // One visible wrapper is enough to make the result true; an empty list yields
                // false.
                _hasVisibleItems = this.Where(markupElement => markupElement.Children[0].VisibleEx).Count() > 0;
                _hasVisibleItemsDirtyFlag = false;
            }
            return _hasVisibleItems;
        }
    }
}
