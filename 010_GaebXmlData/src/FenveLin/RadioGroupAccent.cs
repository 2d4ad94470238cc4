// ReSharper disable UnusedMember.Global
using System.Collections.Generic;
using System.ComponentModel;

namespace FenveLin
{
    /// <summary>
    /// Keeps at most one member with Accent set: setting one clears all the others.
    /// </summary>
    class RadioGroupAccent : List<BidirectionalMarkupElement>
    {
        /// <summary>
        ///  This is the recipient for the property changed events of the children
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnMemberPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Accent")
            {
                BidirectionalMarkupElement bme = (BidirectionalMarkupElement)sender;
                // Clearing siblings raises their PropertyChanged again, but only a true Accent
                // acts, so this does not cascade.
                if (bme.Accent)
                {
                    // Reset all siblings
                    foreach (BidirectionalMarkupElement bmes in this)
                    {
                        if (bmes != bme)
                        {
                            bmes.Accent = false;
                        }
                    }
                }
            }
        }

        public new void Add(BidirectionalMarkupElement item)
        {
            item.PropertyChanged += new PropertyChangedEventHandler(OnMemberPropertyChanged);
            // Set before the item is stored, so every member of the group is marked as wanting an
            // accent.
            item.WantsAccent = true;
            base.Add(item);
        }
    }
}
