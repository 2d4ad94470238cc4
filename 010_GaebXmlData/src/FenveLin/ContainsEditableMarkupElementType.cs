/*
 * Bit flags marking empty or filled bidder comment, price and bidder complement, plus
 * no-editable-markup cases; bits 2 and 3 stay unused.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace FenveLin 
{
	/// <summary>
	/// Every combined mask includes ContainsNoEditableMarkupIsHeader (512): OpenEntries is
	/// 16|64|512 = 592, FilledEntries 32|128|512 = 672.
	/// </summary>
	[Flags]
	[System.Xml.Serialization.XmlType(Namespace = "http://www.wingaeb.de/toBeReleased")]
	public enum ContainsEditableMarkupElementType {Unknown = 0, ContainsEmptyBidderComment = 1 << 0, ContainsFilledBidderComment = 1 << 1, ContainsEmptyPrice = 1 << 4, ContainsFilledPrice = 1 << 5, ContainsEmptyBidderComplement = 1 << 6, ContainsFilledBidderComplement = 1 << 7, ContainsNoEditableMarkup = 1 << 8, ContainsNoEditableMarkupIsHeader = 1 << 9, OpenEntries = ContainsEmptyPrice | ContainsEmptyBidderComplement | ContainsNoEditableMarkupIsHeader, BidderDataIndex = ContainsFilledBidderComment | ContainsEmptyBidderComplement | ContainsFilledBidderComplement | ContainsNoEditableMarkupIsHeader, FilledEntries = ContainsFilledPrice | ContainsFilledBidderComplement | ContainsNoEditableMarkupIsHeader }
}
