/*
 * Holds a postal and contact address that XmlSerializer reads and writes as normalized-string
 * elements, plus catalogue assignments or ILN strings in Items and an array of tgBank.
 * MarkupElements turns the address into read-only table rows. EditableElements turns it into table
 * rows of edit spans that write changes back through the SetXxx methods. The copy constructor,
 * Merge, MergeX31 and GetX31 copy field values between instances, making new tgCtlgAssign and
 * tgBank objects rather than sharing them. FirstLineLocked and OtherLinesLocked are not
 * serialized; they only decide whether EditableElements builds fixed or editable spans.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using FenveLin;
using FenveLin.DataObjects;
using FenveLin.LoadStatistics;

namespace GaebXmlData
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[XmlType]
	public class tgAddress : IXml2Markup
	{
		/// <summary>
		/// Rebuilt from empty on each EditableElements call, so it only holds the spans of the
		/// latest call. It gets every visible span except Name1's, and Contact's only when
		/// AlwaysShowContact is false.
		/// </summary>
		private ValidityGroupTrue _companyNamesValidityGroup;

		private string name1Field;
		private string name2Field;
		private string name3Field;
		private string name4Field;

		private string streetField;

		private string pCodeField;

		private string cityField;

		private string countryField;

		/// <summary>
		/// Holds tgCtlgAssign objects and ILN strings in document order, as the two XmlElement
		/// attributes on Items map them.
		/// </summary>
		private object[] itemsField;

		private string contactField;

		private string phoneField;

		private string faxField;

		private string emailField;

		private string vATIDField;

		private tgBank[] bankField;

		/// <summary>
		/// Backing store for AlwaysShowContact. It is not set by any constructor, so it starts
		/// false, and neither the copy constructor nor Merge carries it over.
		/// </summary>
		private bool _bAlwaysShowContact;

		/// <summary>
		/// The edit span properties are XmlIgnore, so they are never serialized. EditableElements
		/// replaces each one on every call, and leaves a span unchanged when its row is skipped.
		/// </summary>
		[XmlIgnore]
		public BidirectionalMarkupElement Name1EditSpan
		{
			get; set;
		}

		[XmlIgnore]
		public BidirectionalMarkupElement Name2EditSpan
		{
			get; set;
		}

		[XmlIgnore]
		public BidirectionalMarkupElement Name3EditSpan
		{
			get; set;
		}

		[XmlIgnore]
		public BidirectionalMarkupElement Name4EditSpan
		{
			get; set;
		}

		[XmlIgnore]
		public BidirectionalMarkupElement StreetEditSpan
		{
			get; set;
		}

		[XmlIgnore]
		public BidirectionalMarkupElement PCodeEditSpan
		{
			get; set;
		}

		[XmlIgnore]
		public BidirectionalMarkupElement CityEditSpan
		{
			get; set;
		}

		[XmlIgnore]
		public BidirectionalMarkupElement ContactEditSpan
		{
			get; set;
		}

		[XmlIgnore]
		public BidirectionalMarkupElement PhoneEditSpan
		{
			get; set;
		}

		[XmlIgnore]
		public BidirectionalMarkupElement FaxEditSpan
		{
			get; set;
		}

		[XmlIgnore]
		public BidirectionalMarkupElement EmailEditSpan
		{
			get; set;
		}

		/// <summary>
		/// Sets Name2, Street, PCode, City, Contact, Phone, Fax and Email to "" but leaves Name3,
		/// Name4, Country and VATID null. EditableElements therefore shows rows for the empty
		/// fields and hides Name3 and Name4. For example, new tgAddress("A") gives editable rows
		/// Firma, one empty name line, Straße, PLZ/Ort, Ansprechpartner, Telefon, Fax and E-Mail,
		/// eight rows in all.
		/// </summary>
		public tgAddress(string name1) : this()
		{
			name1Field = name1;
			name2Field = "";
			streetField = "";
			pCodeField = "";
			cityField = "";
			contactField = "";
			phoneField = "";
			faxField = "";
			emailField = "";
		}

		/// <summary>
		/// Sets every field, lock flag and edit span to null or false explicitly. The other
		/// constructors chain to it with this(), so they start from this all-null state.
		/// </summary>
		public tgAddress()
		{
			name1Field = null;
			name2Field = null;
			name3Field = null;
			name4Field = null;
			streetField = null;
			pCodeField = null;
			cityField = null;
			countryField = null;
			itemsField = null;
			contactField = null;
			phoneField = null;
			faxField = null;
			emailField = null;
			vATIDField = null;
			bankField = null;
			this.FirstLineLocked = false;
			this.OtherLinesLocked = false;
			this.Name1EditSpan = null;
			this.Name2EditSpan = null;
			this.Name3EditSpan = null;
			this.Name4EditSpan = null;
			this.StreetEditSpan = null;
			this.PCodeEditSpan = null;
			this.CityEditSpan = null;
			this.ContactEditSpan = null;
			this.PhoneEditSpan = null;
			this.FaxEditSpan = null;
			this.EmailEditSpan = null;
		}

		/// <summary>
		/// Copies only the source's non-null fields, so anything the source lacks stays null from
		/// this(). A null src gives an all-null address. The lock flags are copied, but edit spans,
		/// Name1FromFile and AlwaysShowContact are not.
		/// </summary>
		public tgAddress(tgAddress src) : this()
		{
			if (src != null)
			{
				if (src.name1Field != null)
				{
					this.name1Field = src.name1Field;
				}
				if (src.name2Field != null)
				{
					this.name2Field = src.name2Field;
				}
				if (src.name3Field != null)
				{
					this.name3Field = src.name3Field;
				}
				if (src.name4Field != null)
				{
					this.name4Field = src.name4Field;
				}
				if (src.streetField != null)
				{
					this.streetField = src.streetField;
				}
				if (src.pCodeField != null)
				{
					this.pCodeField = src.pCodeField;
				}
				if (src.cityField != null)
				{
					this.cityField = src.cityField;
				}
				if (src.countryField != null)
				{
					this.countryField = src.countryField;
				}
				// Unlike Merge, an empty source array is copied here as an empty array rather than
				// left null.
				if (src.itemsField != null)
				{
					// The new array has the source's length. Any entry that is neither
					// tgCtlgAssign nor string is skipped, and its slots stay null at the end of
					// the array.
					this.itemsField = new Object[src.itemsField.Length];
					int index = 0;
					foreach (Object oItem in src.itemsField)
					{
						if (oItem is tgCtlgAssign)
						{
							// Each catalogue assignment is cloned through its copy constructor so
							// edits to the copy don't reach the source. Strings are immutable, so
							// sharing them is enough.
							this.itemsField[index++] = new tgCtlgAssign((tgCtlgAssign)oItem);
						}
						else if (oItem is string)
						{
							this.itemsField[index++] = (string)oItem;
						}
					}

				}
				if (src.contactField != null)
				{
					this.contactField = src.contactField;
				}
				if (src.phoneField != null)
				{
					this.phoneField = src.phoneField;
				}
				if (src.faxField != null)
				{
					this.faxField = src.faxField;
				}
				if (src.emailField != null)
				{
					this.emailField = src.emailField;
				}
				if (src.vATIDField != null)
				{
					this.vATIDField = src.vATIDField;
				}
				if (src.bankField != null)
				{
					// Each bank entry is cloned with new tgBank(item), so the new address owns its
					// own bank objects.
					this.bankField = new tgBank[src.bankField.Length];
					int index = 0;
					foreach (tgBank item in src.bankField)
					{
						this.bankField[index++] = new tgBank(item);
					}
				}
				this.FirstLineLocked = src.FirstLineLocked;
				this.OtherLinesLocked = src.OtherLinesLocked;
			}
		}

		/// <summary>
		/// Explicit conversion to FenveLin.Address, returning null for a null input. Bank is not
		/// carried over.
		/// </summary>
		static public explicit operator FenveLin.Address(tgAddress inAddress)
		{
			FenveLin.Address retVal = null;
			if (inAddress != null)
			{
				retVal = new FenveLin.Address();
				retVal.Name1 = inAddress.name1Field;
				retVal.Name2 = inAddress.name2Field;
				retVal.Name3 = inAddress.name3Field;
				retVal.Name4 = inAddress.name4Field;
				retVal.Street = inAddress.streetField;
				retVal.PCode = inAddress.pCodeField;
				retVal.City = inAddress.cityField;
				retVal.Country = inAddress.countryField;
				// Address has one CtlgID/CtlgCode pair and one ILN, so when Items holds several of
				// a kind the last one wins. For example, [CtlgAssign A, "x", CtlgAssign B] gives
				// B's id and code and ILN "x".
				if (inAddress.itemsField != null)
				{
					foreach (Object oItem in inAddress.itemsField)
					{
						if (oItem is tgCtlgAssign)
						{
							tgCtlgAssign ctlgAssign = oItem as tgCtlgAssign;
							retVal.CtlgID = ctlgAssign.CtlgID;
							retVal.CtlgCode = ctlgAssign.CtlgCode;
						}
						else if (oItem is string)
						{
							retVal.ILN = (string)oItem;
						}
					}
				}
				retVal.Contact = inAddress.contactField;
				retVal.Phone = inAddress.phoneField;
				retVal.Fax = inAddress.faxField;
				retVal.Email = inAddress.emailField;
				retVal.VATID = inAddress.vATIDField;
			}
			return retVal;
		}


		/// <summary>
		/// Builds display-only rows with a label cell and a value cell, skipping absent fields.
		/// parentInfo is not read.
		/// </summary>
		public List<MarkupElement> MarkupElements( InfoClass parentInfo )
		{
			List<MarkupElement> oRetVal = new List<MarkupElement>();
			// Name1 is tested only for null, so an empty or blank company name still gets a
			// "Firma:" row. Name2 to Name4, Contact, Phone, Fax and Email are skipped when blank
			// or whitespace.
			if (Name1 != null)
			{
				MarkupElement oTr = TableElementBuilder.Row(
					TableElementBuilder.CellWithMargin("Firma:"),
					TableElementBuilder.CellWithMargin(Name1)
				);
				oRetVal.Add(oTr);
			}
			// Follow-on name lines get an empty label cell so they line up under the "Firma:"
			// value.
			if (string.IsNullOrWhiteSpace(Name2) == false)
			{
				MarkupElement oTr = TableElementBuilder.Row(
					TableElementBuilder.CellWithMargin(""),
					TableElementBuilder.CellWithMargin(Name2)
				);
				oRetVal.Add(oTr);
			}
			if (string.IsNullOrWhiteSpace(Name3) == false)
			{
				MarkupElement oTr = TableElementBuilder.Row(
					TableElementBuilder.CellWithMargin(""),
					TableElementBuilder.CellWithMargin(Name3)
				);
				oRetVal.Add(oTr);
			}
			if (string.IsNullOrWhiteSpace(Name4) == false)
			{
				MarkupElement oTr = TableElementBuilder.Row(
					TableElementBuilder.CellWithMargin(""),
					TableElementBuilder.CellWithMargin(Name4)
				);
				oRetVal.Add(oTr);
			}
			if (Street != null)
			{
				MarkupElement oTr = TableElementBuilder.Row(
					TableElementBuilder.CellWithMargin("Straße:"),
					TableElementBuilder.CellWithMargin(Street)
				);
				oRetVal.Add(oTr);
			}
			// One row combines postcode and city. A null side concatenates as empty text, so PCode
			// "12345" with City null shows "12345 " and City "Bonn" with PCode null shows " Bonn".
			if (PCode != null || City != null)
			{
				MarkupElement oTr = TableElementBuilder.Row(
					TableElementBuilder.CellWithMargin("Ort:"),
					TableElementBuilder.CellWithMargin(PCode + " " + City)
				);
				oRetVal.Add(oTr);
			}
			if (string.IsNullOrWhiteSpace(Contact) == false)
			{
				MarkupElement oTr = TableElementBuilder.Row(
					TableElementBuilder.CellWithMargin("Ansprechpartner:"),
					TableElementBuilder.CellWithMargin(Contact)
				);
				oRetVal.Add(oTr);
			}
			if (string.IsNullOrWhiteSpace(Phone) == false)
			{
				MarkupElement oTr = TableElementBuilder.Row(
					TableElementBuilder.CellWithMargin("Telefon:"),
					TableElementBuilder.CellWithMargin(Phone)
				);
				oRetVal.Add(oTr);
			}
			if (string.IsNullOrWhiteSpace(Fax) == false)
			{
				MarkupElement oTr = TableElementBuilder.Row(
					TableElementBuilder.CellWithMargin("Fax:"),
					TableElementBuilder.CellWithMargin(Fax)
				);
				oRetVal.Add(oTr);
			}
			if (string.IsNullOrWhiteSpace(Email) == false)
			{
				MarkupElement oTr = TableElementBuilder.Row(
					TableElementBuilder.CellWithMargin("E-Mail:"),
					TableElementBuilder.CellWithMargin(Email)
				);
				oRetVal.Add(oTr);
			}
			return oRetVal;
		}

		/// <summary>
		/// These setters are passed as callbacks to the TextSpan factories in EditableElements,
		/// which is how an edited span writes its text back into this address.
		/// </summary>
		public void SetName1(string value)
		{
			Name1 = value;
		}
		public void SetName2(string value)
		{
			Name2 = value;
		}
		public void SetName3(string value)
		{
			Name3 = value;
		}
		public void SetName4(string value)
		{
			Name4 = value;
		}
		public void SetStreet(string value)
		{
			Street = value;
		}
		public void SetPCode(string value)
		{
			PCode = value;
		}
		public void SetCity(string value)
		{
			City = value;
		}
		public void SetCountry(string value)
		{
			Country = value;
		}
		public void SetContact(string value)
		{
			Contact = value;
		}
		public void SetPhone(string value)
		{
			Phone = value;
		}
		public void SetFax(string value)
		{
			Fax = value;
		}
		public void SetEmail(string value)
		{
			Email = value;
		}
		public void SetVATID(string value)
		{
			VATID = value;
		}

		/// <summary>
		/// Returns one table row per field to edit, in a fixed order: company name lines, street,
		/// postcode/city, contact, phone, fax, email. Country, VATID, Items and Bank get no row. A
		/// row appears when the field is non-null, even if it is "", and each span is also stored
		/// in its XxxEditSpan property. parentInfo is not read.
		/// </summary>
		public List<MarkupElement> EditableElements( InfoClass parentInfo )
		{
			List<MarkupElement> oRetVal = new List<MarkupElement>();
			// A new group replaces the previous one, so spans from an earlier call are no longer
			// part of it.
			_companyNamesValidityGroup = new ValidityGroupTrue();
			if (Name1 != null)
			{
				Name1EditSpan = null;
				// Only Name1 follows FirstLineLocked; every other row follows OtherLinesLocked. A
				// locked line gets a BidirectionalMarkupElement in italics with no length limits.
				// An unlocked line gets an EditableMarkupElement styled as one line of at most 40
				// characters.
				if (FirstLineLocked)
				{
					Name1EditSpan = BidirectionalMarkupElement.TextSpan(Name1, SetName1, GaebInputFieldType.Address);
					// The concatenation yields "font-style:italic;width:240;". The numbers are
					// turned into text inside the style string.
					Name1EditSpan.Style = "font-style:italic;width:" + 240 + ";";
				}
				else
				{ 
					Name1EditSpan = EditableMarkupElement.TextSpan(Name1, SetName1, GaebInputFieldType.Address);
					// The result is
					// "width:240;MaxLines:1;MaxLength:40;TextWrapping:NoWrap;VerticalScrollBarVisibility:Disabled;",
					// so the same 40-character single-line limit applies to every unlocked field.
					Name1EditSpan.Style = "width:" + 240 + ";MaxLines:1;MaxLength:40;TextWrapping:NoWrap;VerticalScrollBarVisibility:Disabled;";
					Name1EditSpan.EditableIfX86 = true;
				}
				// The span is put in its own td so it can sit next to the label cell made by
				// TableElementBuilder.Cell. The Name1 span is not added to
				// _companyNamesValidityGroup.
				MarkupElement oTd = new MarkupElement(ElementType.td);
				oTd.Children.Add(Name1EditSpan);
				MarkupElement oTr = TableElementBuilder.Row(
					TableElementBuilder.Cell("Firma:"),
					oTd
					);
				oRetVal.Add(oTr);
			}
			if (Name2 != null)
			{
				Name2EditSpan = null;
				if (OtherLinesLocked)
				{
					Name2EditSpan = BidirectionalMarkupElement.TextSpan(Name2, SetName2, GaebInputFieldType.Address);
					Name2EditSpan.Style = "font-style:italic;width:" + 240 + ";";
				}
				else
				{
					Name2EditSpan = EditableMarkupElement.TextSpan(Name2, SetName2, GaebInputFieldType.Address);
					Name2EditSpan.Style = "width:" + 240 + ";MaxLines:1;MaxLength:40;TextWrapping:NoWrap;VerticalScrollBarVisibility:Disabled;";
					Name2EditSpan.EditableIfX86 = true;
				}
				MarkupElement oTd = new MarkupElement(ElementType.td);
				oTd.Children.Add(Name2EditSpan);
				// Rows after the first get "margin-top:2;" on the value cell, which spaces them
				// from the row above.
				oTd.Style = "margin-top:" + 2 + ";";
				_companyNamesValidityGroup.Add(Name2EditSpan);
				MarkupElement oTr = TableElementBuilder.Row(
					TableElementBuilder.Cell(""),
					oTd
					);
				oRetVal.Add(oTr);
			}
			if (Name3 != null)
			{
				Name3EditSpan = null;
				if (OtherLinesLocked)
				{
					Name3EditSpan = BidirectionalMarkupElement.TextSpan(Name3, SetName3, GaebInputFieldType.Address);
					Name3EditSpan.Style = "font-style:italic;width:" + 240 + ";";
				}
				else
				{
					Name3EditSpan = EditableMarkupElement.TextSpan(Name3, SetName3, GaebInputFieldType.Address);
					Name3EditSpan.Style = "width:" + 240 + ";MaxLines:1;MaxLength:40;TextWrapping:NoWrap;VerticalScrollBarVisibility:Disabled;";
					Name3EditSpan.EditableIfX86 = true;
				}
				MarkupElement oTd = new MarkupElement(ElementType.td);
				oTd.Children.Add(Name3EditSpan);
				oTd.Style = "margin-top:" + 2 + ";";
				_companyNamesValidityGroup.Add(Name3EditSpan);
				MarkupElement oTr = TableElementBuilder.Row(
					TableElementBuilder.Cell(""),
					oTd
					);
				oRetVal.Add(oTr);
			}
			if (Name4 != null)
			{
				Name4EditSpan = null;
				if (OtherLinesLocked)
				{
					Name4EditSpan = BidirectionalMarkupElement.TextSpan(Name4, SetName4, GaebInputFieldType.Address);
					Name4EditSpan.Style = "font-style:italic;width:" + 240 + ";";
				}
				else
				{
					Name4EditSpan = EditableMarkupElement.TextSpan(Name4, SetName4, GaebInputFieldType.Address);
					Name4EditSpan.Style = "width:" + 240 + ";MaxLines:1;MaxLength:40;TextWrapping:NoWrap;VerticalScrollBarVisibility:Disabled;";
					Name4EditSpan.EditableIfX86 = true;
				}
				MarkupElement oTd = new MarkupElement(ElementType.td);
				oTd.Style = "margin-top:" + 2 + ";";
				oTd.Children.Add(Name4EditSpan);
				_companyNamesValidityGroup.Add(Name4EditSpan);
				MarkupElement oTr = TableElementBuilder.Row(
					TableElementBuilder.Cell(""),
					oTd
					);
				oRetVal.Add(oTr);
			}
			if (Street != null)
			{
				StreetEditSpan = null;
				if (OtherLinesLocked)
				{
					StreetEditSpan = BidirectionalMarkupElement.TextSpan(Street, SetStreet, GaebInputFieldType.Address);
					StreetEditSpan.Style = "font-style:italic;width:" + 240 + ";";
				}
				else
				{
					StreetEditSpan = EditableMarkupElement.TextSpan(Street, SetStreet, GaebInputFieldType.Address);
					StreetEditSpan.Style = "width:" + 240 + ";MaxLines:1;MaxLength:40;TextWrapping:NoWrap;VerticalScrollBarVisibility:Disabled;";
					StreetEditSpan.EditableIfX86 = true;
				}
				MarkupElement oTd = new MarkupElement(ElementType.td);
				oTd.Style = "margin-top:" + 2 + ";";
				oTd.Children.Add(StreetEditSpan);
				_companyNamesValidityGroup.Add(StreetEditSpan);
				MarkupElement oTr = TableElementBuilder.Row(
					TableElementBuilder.Cell("Straße:"),
					oTd
					);
				oRetVal.Add(oTr);
			}
			// The postcode and city spans share one row inside a div, with an empty span between
			// them. Their widths are 42 and 196, which add up to 238. A row shows when either
			// value is non-null, so one of the spans can be built around a null text.
			if (PCode != null || City != null)
			{
				PCodeEditSpan = null;
				if (OtherLinesLocked)
				{
					PCodeEditSpan = BidirectionalMarkupElement.TextSpan(PCode, SetPCode, GaebInputFieldType.Address);
					PCodeEditSpan.Style = "font-style:italic;width:" + 42 + ";";
				}
				else
				{
					PCodeEditSpan = EditableMarkupElement.TextSpan(PCode, SetPCode, GaebInputFieldType.Address);
					PCodeEditSpan.Style = "width:" + 42 + ";MaxLines:1;MaxLength:40;TextWrapping:NoWrap;VerticalScrollBarVisibility:Disabled;";
					PCodeEditSpan.EditableIfX86 = true;
				}
				MarkupElement oBr = MarkupElement.Span("");
				CityEditSpan = null;
				if (OtherLinesLocked)
				{
					CityEditSpan = BidirectionalMarkupElement.TextSpan(City, SetCity, GaebInputFieldType.Address);
					CityEditSpan.Style = "font-style:italic;width:" + 196 + ";";
				}
				else
				{
					CityEditSpan = EditableMarkupElement.TextSpan(City, SetCity, GaebInputFieldType.Address);
					CityEditSpan.Style = "width:" + 196 + ";MaxLines:1;MaxLength:40;TextWrapping:NoWrap;VerticalScrollBarVisibility:Disabled;";
					CityEditSpan.EditableIfX86 = true;
				}
				MarkupElement oTd = new MarkupElement(ElementType.td);
				oTd.Style = "margin-top:" + 2 + ";";
				MarkupElement oDiv = new MarkupElement(ElementType.div);
				oTd.Children.Add( oDiv );
				oDiv.Children.Add(PCodeEditSpan);
				oDiv.Children.Add(oBr);
				oDiv.Children.Add(CityEditSpan);
				_companyNamesValidityGroup.Add(PCodeEditSpan);
				_companyNamesValidityGroup.Add(CityEditSpan);
				MarkupElement oTr = TableElementBuilder.Row(
					TableElementBuilder.Cell("PLZ, Ort:"),
					oTd
					);
				oRetVal.Add(oTr);
			}
			// The contact row also appears when Contact is null if AlwaysShowContact is set. In
			// that case the span is left out of _companyNamesValidityGroup.
			if (Contact != null || this.AlwaysShowContact)
			{
				ContactEditSpan = null;
				if (OtherLinesLocked)
				{
					ContactEditSpan = BidirectionalMarkupElement.TextSpan(Contact, SetContact, GaebInputFieldType.Address);
					ContactEditSpan.Style = "font-style:italic;width:" + 240 + ";";
				}
				else
				{
					ContactEditSpan = EditableMarkupElement.TextSpan(Contact, SetContact, GaebInputFieldType.Address);
					ContactEditSpan.Style = "width:" + 240 + ";MaxLines:1;MaxLength:40;TextWrapping:NoWrap;VerticalScrollBarVisibility:Disabled;";
					ContactEditSpan.EditableIfX86 = true;
				}
				MarkupElement oTd = new MarkupElement(ElementType.td);
				oTd.Style = "margin-top:" + 2 + ";";
				oTd.Children.Add(ContactEditSpan);
				if (!this.AlwaysShowContact)
				{
					_companyNamesValidityGroup.Add(ContactEditSpan);
				}
				MarkupElement oTr = TableElementBuilder.Row(
					TableElementBuilder.Cell("Ansprechpartner:"),
					oTd
					);
				oRetVal.Add(oTr);
			}
			if (Phone != null)
			{
				PhoneEditSpan = null;
				if (OtherLinesLocked)
				{
					PhoneEditSpan = BidirectionalMarkupElement.TextSpan(Phone, SetPhone, GaebInputFieldType.Address);
					PhoneEditSpan.Style = "font-style:italic;width:" + 240 + ";";
				}
				else
				{
					PhoneEditSpan = EditableMarkupElement.TextSpan(Phone, SetPhone, GaebInputFieldType.Address);
					PhoneEditSpan.Style = "width:" + 240 + ";MaxLines:1;MaxLength:40;TextWrapping:NoWrap;VerticalScrollBarVisibility:Disabled;";
					PhoneEditSpan.EditableIfX86 = true;
				}
				MarkupElement oTd = new MarkupElement(ElementType.td);
				oTd.Style = "margin-top:" + 2 + ";";
				oTd.Children.Add(PhoneEditSpan);
				_companyNamesValidityGroup.Add(PhoneEditSpan);
				MarkupElement oTr = TableElementBuilder.Row(
					TableElementBuilder.Cell("Telefon:"),
					oTd
					);
				oRetVal.Add(oTr);
			}
			if (Fax != null)
			{
				FaxEditSpan = null;
				if (OtherLinesLocked)
				{
					FaxEditSpan = BidirectionalMarkupElement.TextSpan(Fax, SetFax, GaebInputFieldType.Address);
					FaxEditSpan.Style = "font-style:italic;width:" + 240 + ";";
				}
				else
				{
					FaxEditSpan = EditableMarkupElement.TextSpan(Fax, SetFax, GaebInputFieldType.Address);
					FaxEditSpan.Style = "width:" + 240 + ";MaxLines:1;MaxLength:40;TextWrapping:NoWrap;VerticalScrollBarVisibility:Disabled;";
					FaxEditSpan.EditableIfX86 = true;
				}
				MarkupElement oTd = new MarkupElement(ElementType.td);
				oTd.Style = "margin-top:" + 2 + ";";
				oTd.Children.Add(FaxEditSpan);
				_companyNamesValidityGroup.Add(FaxEditSpan);
				MarkupElement oTr = TableElementBuilder.Row(
					TableElementBuilder.Cell("Fax:"),
					oTd
					);
				oRetVal.Add(oTr);
			}
			if (Email != null)
			{
				EmailEditSpan = null;
				if (OtherLinesLocked)
				{
					EmailEditSpan = BidirectionalMarkupElement.TextSpan(Email, SetEmail, GaebInputFieldType.Address);
					EmailEditSpan.Style = "font-style:italic;width:" + 240 + ";";
				}
				else
				{
					EmailEditSpan = EditableMarkupElement.TextSpan(Email, SetEmail, GaebInputFieldType.Address);
					EmailEditSpan.Style = "width:" + 240 + ";MaxLines:1;MaxLength:40;TextWrapping:NoWrap;VerticalScrollBarVisibility:Disabled;";
					EmailEditSpan.EditableIfX86 = true;
				}
				MarkupElement oTd = new MarkupElement(ElementType.td);
				oTd.Style = "margin-top:" + 2 + ";";
				oTd.Children.Add(EmailEditSpan);
				_companyNamesValidityGroup.Add(EmailEditSpan);
				MarkupElement oTr = TableElementBuilder.Row(
					TableElementBuilder.Cell("E-Mail:"),
					oTd
					);
				oRetVal.Add(oTr);
			}
			return oRetVal;
		}

		/// <summary>
		/// Overlays the given address onto this one. Each non-null scalar in x84 replaces the
		/// current value, and null ones keep it. Items and Bank are replaced only by a non-empty
		/// array, so an empty array in x84 keeps the existing entries. Lock flags and edit spans
		/// are untouched. loadStatistics is not read.
		/// </summary>
		public void Merge(tgAddress x84, LoadStatistics loadStatistics)
		{
			if (x84 != null)
			{
				if (x84.name1Field != null)
				{
					this.name1Field = x84.name1Field;
				}
				if (x84.name2Field != null)
				{
					this.name2Field = x84.name2Field;
				}
				if (x84.name3Field != null)
				{
					this.name3Field = x84.name3Field;
				}
				if (x84.name4Field != null)
				{
					this.name4Field = x84.name4Field;
				}
				if (x84.streetField != null)
				{
					this.streetField = x84.streetField;
				}
				if (x84.pCodeField != null)
				{
					this.pCodeField = x84.pCodeField;
				}
				if (x84.cityField != null)
				{
					this.cityField = x84.cityField;
				}
				if (x84.countryField != null)
				{
					this.countryField = x84.countryField;
				}
				if (x84.itemsField != null && x84.itemsField.Length > 0)
				{
					// The whole array is replaced, not appended to. For example, current Items [A,
					// B] merged with [C] becomes [C].
					this.itemsField = new Object[x84.itemsField.Length];
					int index = 0;
					foreach (Object oItem in x84.itemsField)
					{
						if (oItem is tgCtlgAssign)
						{
							this.itemsField[index++] = new tgCtlgAssign((tgCtlgAssign)oItem);
						}
						else if (oItem is string)
						{
							this.itemsField[index++] = (string)oItem;
						}
					}

				}
				if (x84.contactField != null)
				{
					this.contactField = x84.contactField;
				}
				if (x84.phoneField != null)
				{
					this.phoneField = x84.phoneField;
				}
				if (x84.faxField != null)
				{
					this.faxField = x84.faxField;
				}
				if (x84.emailField != null)
				{
					this.emailField = x84.emailField;
				}
				if (x84.vATIDField != null)
				{
					this.vATIDField = x84.vATIDField;
				}
				if (x84.bankField != null && x84.bankField.Length > 0)
				{
					this.bankField = new tgBank[x84.bankField.Length];
					int index = 0;
					foreach (tgBank item in x84.bankField)
					{
						this.bankField[index++] = new tgBank(item);
					}
				}
			}
		}

		/// <summary>
		/// Same overlay rules as Merge, applied field by field: non-null scalars and non-empty
		/// Items or Bank arrays from x31 replace the current values. loadStatistics is not read.
		/// </summary>
		public void MergeX31(tgAddress x31, LoadStatistics loadStatistics)
		{
			if (x31 != null)
			{
				if (x31.name1Field != null)
				{
					this.name1Field = x31.name1Field;
				}
				if (x31.name2Field != null)
				{
					this.name2Field = x31.name2Field;
				}
				if (x31.name3Field != null)
				{
					this.name3Field = x31.name3Field;
				}
				if (x31.name4Field != null)
				{
					this.name4Field = x31.name4Field;
				}
				if (x31.streetField != null)
				{
					this.streetField = x31.streetField;
				}
				if (x31.pCodeField != null)
				{
					this.pCodeField = x31.pCodeField;
				}
				if (x31.cityField != null)
				{
					this.cityField = x31.cityField;
				}
				if (x31.countryField != null)
				{
					this.countryField = x31.countryField;
				}
				if (x31.itemsField != null && x31.itemsField.Length > 0)
				{
					this.itemsField = new Object[x31.itemsField.Length];
					int index = 0;
					foreach (Object oItem in x31.itemsField)
					{
						if (oItem is tgCtlgAssign)
						{
							this.itemsField[index++] = new tgCtlgAssign((tgCtlgAssign)oItem);
						}
						else if (oItem is string)
						{
							this.itemsField[index++] = (string)oItem;
						}
					}

				}
				if (x31.contactField != null)
				{
					this.contactField = x31.contactField;
				}
				if (x31.phoneField != null)
				{
					this.phoneField = x31.phoneField;
				}
				if (x31.faxField != null)
				{
					this.faxField = x31.faxField;
				}
				if (x31.emailField != null)
				{
					this.emailField = x31.emailField;
				}
				if (x31.vATIDField != null)
				{
					this.vATIDField = x31.vATIDField;
				}
				if (x31.bankField != null && x31.bankField.Length > 0)
				{
					this.bankField = new tgBank[x31.bankField.Length];
					int index = 0;
					foreach (tgBank item in x31.bankField)
					{
						this.bankField[index++] = new tgBank(item);
					}
				}
			}
		}

		/// <summary>
		/// Returns a new tgAddress with the same scalar values and a fresh Items array with cloned
		/// catalogue assignments. Bank, the lock flags, AlwaysShowContact and the edit spans keep
		/// the defaults from the parameterless constructor.
		/// </summary>
		public tgAddress GetX31()
		{
			tgAddress x31 = new tgAddress();
			x31.name1Field = this.name1Field;
			x31.name2Field = this.name2Field;
			x31.name3Field = this.name3Field;
			x31.name4Field = this.name4Field;
			x31.streetField = this.streetField;
			x31.pCodeField = this.pCodeField;
			x31.cityField = this.cityField;
			x31.countryField = this.countryField;
			if (this.Items != null)
			{
				// The array is assigned through the Items setter, and the loop below fills the
				// same array through itemsField.
				x31.Items = new Object[this.Items.Length];
				int index = 0;
				foreach (Object oItem in this.Items)
				{
					if (oItem is tgCtlgAssign)
					{
						x31.itemsField[index++] = new tgCtlgAssign((tgCtlgAssign)oItem);
					}
					else if (oItem is string)
					{
						x31.itemsField[index++] = (string)oItem;
					}
				}
			}
			x31.contactField = this.contactField;
			x31.phoneField = this.phoneField;
			x31.faxField = this.faxField;
			x31.emailField = this.emailField;
			x31.vATIDField = this.vATIDField;
			return x31;
		}

		/// <remarks/>
		[XmlElement(DataType = "normalizedString")]
		public string Name1
		{
			get
			{
				return this.name1Field;
			}
			set
			{
				this.name1Field = value;
			}
		}
		/// <summary>
		/// XmlIgnore keeps this out of serialization. Nothing in this class reads or writes it, and
		/// the copy constructor does not copy it.
		/// </summary>
		[XmlIgnore]
		public string Name1FromFile
		{
			get;
			set;
		}

		/// <remarks/>
		[XmlElement(DataType = "normalizedString")]
		public string Name2
		{
			get
			{
				return this.name2Field;
			}
			set
			{
				this.name2Field = value;
			}
		}

		/// <remarks/>
		[XmlElement(DataType = "normalizedString")]
		public string Name3
		{
			get
			{
				return this.name3Field;
			}
			set
			{
				this.name3Field = value;
			}
		}

		/// <remarks/>
		[XmlElement(DataType = "normalizedString")]
		public string Name4
		{
			get
			{
				return this.name4Field;
			}
			set
			{
				this.name4Field = value;
			}
		}

		/// <remarks/>
		[XmlElement(DataType = "normalizedString")]
		public string Street
		{
			get
			{
				return this.streetField;
			}
			set
			{
				this.streetField = value;
			}
		}

		/// <remarks/>
		[XmlElement(DataType = "normalizedString")]
		public string PCode
		{
			get
			{
				return this.pCodeField;
			}
			set
			{
				this.pCodeField = value;
			}
		}

		/// <remarks/>
		[XmlElement(DataType = "normalizedString")]
		public string City
		{
			get
			{
				return this.cityField;
			}
			set
			{
				this.cityField = value;
			}
		}

		/// <remarks/>
		[XmlElement(DataType = "normalizedString")]
		public string Country
		{
			get
			{
				return this.countryField;
			}
			set
			{
				this.countryField = value;
			}
		}

		/// <remarks/>
		[XmlElement("CtlgAssign", typeof(tgCtlgAssign))]
		[XmlElement("ILN", typeof(string), DataType = "normalizedString")]
		public Object[] Items
		{
			get
			{
				return this.itemsField;
			}
			set
			{
				this.itemsField = value;
			}
		}

		/// <remarks/>
		[XmlElement(DataType = "normalizedString")]
		public string Contact
		{
			get
			{
				return this.contactField;
			}
			set
			{
				this.contactField = value;
			}
		}

		/// <remarks/>
		[XmlElement(DataType = "normalizedString")]
		public string Phone
		{
			get
			{
				return this.phoneField;
			}
			set
			{
				this.phoneField = value;
			}
		}

		/// <remarks/>
		[XmlElement(DataType = "normalizedString")]
		public string Fax
		{
			get
			{
				return this.faxField;
			}
			set
			{
				this.faxField = value;
			}
		}

		/// <remarks/>
		[XmlElement(DataType = "normalizedString")]
		public string Email
		{
			get
			{
				return this.emailField;
			}
			set
			{
				this.emailField = value;
			}
		}

		/// <remarks/>
		[XmlElement(DataType = "normalizedString")]
		public string VATID
		{
			get
			{
				return this.vATIDField;
			}
			set
			{
				this.vATIDField = value;
			}
		}

		/// <remarks/>
		[XmlElement("Bank")]
		public tgBank[] Bank
		{
			get
			{
				return this.bankField;
			}
			set
			{
				this.bankField = value;
			}
		}

		/// <summary>
		/// Not serialized. When true, EditableElements shows Name1 as an italic
		/// BidirectionalMarkupElement span instead of a single-line editor. The copy constructor
		/// copies it; Merge and GetX31 do not.
		/// </summary>
		[XmlIgnore]
		public bool FirstLineLocked
		{
			get; set;
		}

		/// <summary>
		/// Not serialized. It controls every row except Name1 in EditableElements in the same way,
		/// including the postcode and city spans.
		/// </summary>
		[XmlIgnore]
		public bool OtherLinesLocked
		{
			get; set;
		}

		/// <summary>
		/// When true, EditableElements shows the Ansprechpartner row even for a null Contact, and
		/// that span is not added to _companyNamesValidityGroup. MarkupElements ignores this flag.
		/// </summary>
		[XmlIgnore]
		public bool AlwaysShowContact
		{
			get
			{
				return _bAlwaysShowContact; 
			}
			set
			{
				_bAlwaysShowContact = value;
			}
		}
	}
}
