using System;
using System.Linq;
using GaebXmlData;
using FenveLin.LoadStatistics;
using FenveLin.Import;

namespace FenveLin
{
    /// <summary>
    /// Serves as container holding comments that could be attached to positions by bidders.
    /// Because the position are already sorted using LineNumbers we have to store a helper Id
    /// to do the proper "backmagic".
    /// </summary>
    public class BidderComplement
    {
        public String ID;
        public String Header;
        public String Content;
        public String Footer;

        /// <summary>
        /// C'tor for creating empty <see cref="BidderComplement"/> instance.
        /// </summary>
        public BidderComplement()
        {
            ID = null;
            Header = null;
            Content = null;
            Footer = null;
        }

        /// <summary>
        /// Implicit cast operator from tgTextComplement to FenveLin-independent container
        /// <see cref="BidderComplement"/>.
        /// The type is used to keep FenveLin code independent from GaebXmlDataCommon.
        /// </summary>
        /// <param name="src">Source of casting.</param>
        /// <returns>Target of casting.</returns>
        public static implicit operator BidderComplement(tgTextComplement src)
        {
            // Stays null when the source is null, so a null tgTextComplement converts to a null
            // BidderComplement instead of an empty one.
            BidderComplement renew = null;

            if (src != null)
            {
                // Create new instance.
                renew = new BidderComplement();

                // Copy over container content.
                renew.ID = src.MarkLbl;
                // Caption and tail need non-null Items before being read, the body only needs a
                // non-null object; a part that fails its check leaves its field null.
                if (src.ComplCaption != null && src.ComplCaption.Items != null)
                    renew.Header = StringHelper.StringListFusion(src.ComplCaption.Strings(LoadStatistics.LoadStatistics.GetDummy(), null, tgspan.SuppressStrikeThrough.Suppress));
                if (src.ComplBody != null)
                    renew.Content = StringHelper.StringListFusion(src.ComplBody.Strings(LoadStatistics.LoadStatistics.GetDummy(), null, tgspan.SuppressStrikeThrough.Suppress));
                if (src.ComplTail != null && src.ComplTail.Items != null)
                    renew.Footer = StringHelper.StringListFusion(src.ComplTail.Strings(LoadStatistics.LoadStatistics.GetDummy(), null, tgspan.SuppressStrikeThrough.Suppress));
            }

            // Strike-through spans are suppressed for all three parts, so struck text never
            // reaches Header, Content or Footer.
            return (renew);
        }

        /// <summary>
        /// Explicit cast from FenveLin BidderComplement into 
        /// target container, in this case SingleBidderComplement. Type safety
        /// is to be guaranteed by the caller.
        /// </summary>
        /// <param name="src">Source of casting.</param>
        /// <returns>Target of casting.</returns>
        public static explicit operator SingleBidderComplement(BidderComplement src)
        {
            // A null source yields null rather than an empty SingleBidderComplement.
            SingleBidderComplement renew = null;

            if (src != null)
            {
                // Create new instance.
                renew = new SingleBidderComplement();

                // Copy over container content
                renew.ID = src.ID;
                // Only ID and Content carry over; Header and Footer are dropped by this
                // conversion.
                if (src.Content != null)
                    renew.Text = src.Content;
            }
            
            return (renew);
        }
    }
}
