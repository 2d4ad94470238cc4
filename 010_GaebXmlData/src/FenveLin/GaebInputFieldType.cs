/*
 * Input field kinds numbered without gaps from None (0) to Formula (14); this is not a flag set,
 * so values compare by equality and serialize by name.
 */
namespace FenveLin {
	using System.Xml;
	using System.Xml.Serialization;
	using FenveLin.Tools;

	[System.Xml.Serialization.XmlType(Namespace = "http://www.wingaeb.de/toBeReleased")]
	public enum GaebInputFieldType
	{
		None = 0,
		Quantity = 1,
		UnitPrice = 2,
		Pricesplit = 3,
		BidderComplement = 4,
		BidderComment = 5, DiscountPercent = 6, DiscountAmount = 7, CashDiscount = 8, Vat = 9, SumPrice = 10, SumPriceAfterDisc = 11, SumPriceGross = 12, Address = 13, Formula = 14 }
}
