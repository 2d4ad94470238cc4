/*
 * Enums for rendered markup: element kinds 0 to 19, bit flags for markup features, editor input
 * kinds, node kinds and number formats. Only MarkupElementType is a flag set; the others are
 * single choices sharing one XML namespace.
 */
namespace FenveLin {
	using System;

	[System.Xml.Serialization.XmlType(Namespace = "http://www.wingaeb.de/toBeReleased")]
	public enum ElementType
	{
		/// <summary>
		/// Root is 0, the value of any unset ElementType.
		/// </summary>
		Root = 0,
		Image = 1,
		div = 2,
		ol = 3,
		p = 4,
		span = 5,
		table = 6,
		ul = 7,
		br = 8,
		pbr = 9,
		li = 10,
		tr = 11,
		td = 12,
		th = 13,
		twr = 14,
		twd = 15,
		button = 16,
		link = 17,
		checkbox = 18,
		Status = 19
	}

	[Flags]
	[System.Xml.Serialization.XmlType(Namespace = "http://www.wingaeb.de/toBeReleased")]
	public enum MarkupElementType
	{
		None = 0,
		CompleteText = 1 << 0,
		OutlineText = 1 << 1,
		UPCompX = 1 << 2,
		ItemType = 1 << 3,
		QtySplit = 1 << 4,
		CtlgNo = 1 << 5,
		OutlineTextMulti = 1 << 6,
		VatControl = 1 << 7,
		TotalsSum = 1 << 8,
		CompleteTextUnswitched = 1 << 9,
		CompletionTextIdentifier = 1 << 10,
		LangtextAbsatz = 1 << 11,
		PIs = 1 << 12,
		MarkElem = 1 << 13
	}

	[System.Xml.Serialization.XmlType(Namespace = "http://www.wingaeb.de/toBeReleased")]
	public enum EditableElementType
	{
		eNumber = 0,
		eText = 1,
		eMultiline = 2,
		eFormula = 3,
		eFormulaComment = 4,
		eDate = 5
	}

	[System.Xml.Serialization.XmlType(Namespace = "http://www.wingaeb.de/toBeReleased")]
	public enum NodeType
	{
		Default = 0,
		Position = 1,
		Text = 2,
		Node = 3,
		OtherEditable = 4
	}

	[System.Xml.Serialization.XmlType(Namespace = "http://www.wingaeb.de/toBeReleased")]
	public enum NumberFormatType
	{
		eNAN = 0,
		eAmount = 1,
		eCurrency = 2,
		ePercentage = 3,
		eSignedPercentage = 4,
		eUInteger = 5,
		/// <summary>
		/// eDate is 6 here but 5 in EditableElementType, so a cast between those two enums does not
		/// keep eDate.
		/// </summary>
		eDate = 6,
		LongCurrency = 7
	}
}
