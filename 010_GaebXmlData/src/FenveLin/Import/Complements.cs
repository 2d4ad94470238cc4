/*
 * Holds the complements a bidder adds to a position as ID/text pairs, plus a Dummy flag for
 * complements without data, and collects them in a list that can be searched by ID. The ==
 * operator compares only ID and text, so two complements that differ only in Dummy count as equal.
 * SameId compares the ID alone. The copy constructor copies all three fields.
 */
using System.Collections.Generic;

namespace FenveLin.Import
{
	/// <summary>
	/// A complement entered by the bidder to the position
	/// </summary>
    public class SingleBidderComplement
    {
        /// <summary>
        /// Carriage return is used as the line separator for multiline complement text. It is
        /// static and exposed read-only through MultilineSeparator.
        /// </summary>
        private static char _multilineSeparator = '\x000D'; // CR
 
        // the data of the complement
        private string _id;
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _text;
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        // complements containing no data are dummy complements, consisting of only the Stck value
        private bool _dummy;
        /// <summary>
        /// Dummy is not compared by == or SameId.
        /// </summary>
        public bool Dummy
        {
            get { return _dummy; }
            set { _dummy = value; }
        }

        public static char MultilineSeparator
        {
            get {return _multilineSeparator; }
        }

        public SingleBidderComplement()
        {
            _id = "";
            _text = "";
            _dummy = false;
        }

        public SingleBidderComplement(SingleBidderComplement src)
        {
            _id = src._id;
            _text = src._text;
            _dummy = src._dummy;
        }

        public static bool operator == (SingleBidderComplement op1, SingleBidderComplement op2)
        {
            // The casts to object keep the null checks from calling this operator again. Two nulls
            // are equal, and one null against a non-null is unequal.
            return (((object)op1 == null) && ((object)op2 == null))
                || (((object)op1 != null) && ((object)op2 != null) && (op1._id == op2._id) && (op1._text== op2._text));
        }

        public static bool operator != (SingleBidderComplement op1, SingleBidderComplement op2)
        {
            return !(op1 == op2);
        }

        /// <summary>
        /// This matches on ID alone, so two complements with the same ID but different text give
        /// true here and false with ==.
        /// </summary>
        public static bool SameId(SingleBidderComplement op1, SingleBidderComplement op2)
        {
            return (((object)op1 == null) && ((object)op2 == null))
                || (((object)op1 != null) && ((object)op2 != null) && (op1._id == op2._id));
        }
    }

	/// <summary>
	/// List of single Complements
	/// </summary>
    public class BidderComplement : List<SingleBidderComplement>
    {
        public BidderComplement()
        {
        }

        public SingleBidderComplement FindById(string id)
        {
            // Find returns the first match, or null if no item has this ID. IDs are compared with
            // string ==, which is ordinal and case-sensitive.
            return Find(delegate(SingleBidderComplement sbc)
            {
                return (id == sbc.ID);
            });
        }
    }
}
