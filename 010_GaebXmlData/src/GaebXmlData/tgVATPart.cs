/*
 * Holds a net part, VAT amount and percentage, serialized only when VATPcntSpecified is true.
 */
using System.Xml.Serialization;

namespace GaebXmlData
{
	[XmlType()]
	public class tgVATPart
	{
		public decimal TotalNetPart { set; get; }

		public decimal VATAmount { set; get; }

		[XmlAttribute()]
		public decimal VATPcnt { set; get;}

		[XmlIgnore()]
		public bool VATPcntSpecified { set; get; }
	}
}
