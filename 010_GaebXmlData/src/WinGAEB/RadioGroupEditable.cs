/*
 * Ties a group of fields to one quantity field. Each field added through AddGroupField is
 * subscribed to its PropertyChanged event, and every Content change reruns LockOrUnlock.
 * LockOrUnlock sets the quantity field's EditableIfX86Locked to true when any group field gains
 * content, and back to false once all of them are empty. AddQtyField must run before
 * AddGroupField, since LockOrUnlock does nothing while no quantity field is set.
 */
namespace WinGAEB
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using FenveLin;

    internal class RadioGroupEditable : List<BidirectionalMarkupElement>
    {
        /// <summary>
        /// Stays null until AddQtyField is called, and while it is null LockOrUnlock changes
        /// nothing.
        /// </summary>
        private BidirectionalMarkupElement _qtyField;

        public void OnMemberPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Content")
            {
                // A sender that is not a BidirectionalMarkupElement becomes null here, and
                // LockOrUnlock then ignores the change.
                BidirectionalMarkupElement element = sender as BidirectionalMarkupElement;
                this.LockOrUnlock(element);
            }
        }

        public void LockOrUnlock(BidirectionalMarkupElement fieldThatChanged)
        {
            if ((fieldThatChanged != null) && (this._qtyField != null))
            {
                if (this._qtyField.EditableIfX86Locked)
                {
                    // The flag is cleared only when every member, this one included, is empty.
                    // With fields A and B filled, clearing A keeps it true, and clearing B
                    // afterwards sets it false.
                    if (string.IsNullOrEmpty(fieldThatChanged.Content))
                    {
                        bool flag = true;
                        foreach (BidirectionalMarkupElement element in this)
                        {
                            if (!string.IsNullOrEmpty(element.Content))
                            {
                                flag = false;
                                break;
                            }
                        }
                        if (flag)
                        {
                            this._qtyField.EditableIfX86Locked = false;
                            this._qtyField.ToolTipText = "Abrechnungsmenge";
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(fieldThatChanged.Content))
                {
                    this._qtyField.EditableIfX86Locked = true;
                    this._qtyField.ToolTipText = "Abrechnungsmenge";
                }
            }
        }

        public void AddGroupField(BidirectionalMarkupElement item)
        {
            item.PropertyChanged += new PropertyChangedEventHandler(this.OnMemberPropertyChanged);
            base.Add(item);
            // Checking right away lets a field that is added with content set the flag at once.
            this.LockOrUnlock(item);
        }

        public void AddQtyField(BidirectionalMarkupElement item)
        {
            this._qtyField = item;
        }
    }
}
