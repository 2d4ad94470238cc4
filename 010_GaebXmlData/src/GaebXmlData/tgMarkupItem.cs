/*
 * Holds one markup position of a bill of quantities, either filled by XmlSerializer from the XML
 * element or built from a parsed GAEB 90 node, with a bool XxxSpecified flag beside each optional
 * value. UpdateTree is the central step: it fixes the position number (_oz, _normalizedOz),
 * renders the position as a markup table in a new DataClass, chooses the list of positions the
 * markup applies to, and then calls PriceRow. PriceRow binds the editable cells back to SetMarkup,
 * SetIT and SetITMarkup. Merge, MergeOrders and the import methods fold prices from other files
 * into the same fields. Separate, GetD84Export, GetGAEB90Export, GetReducedXML and GetExcelExport
 * write those fields back out. Methods that match or print the number (HasOz, ImportExcelLine,
 * ImportDA90Line, the exports) rely on _oz and _normalizedOz, so UpdateTree, BuildOZ or the GAEB
 * 90 constructor must have run first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Xml.Serialization;
using FenveLin;
using EnumConverter = FenveLin.EnumConverter;
using FenveLin.Import;
using FenveLin.LoadStatistics;
using FenveLin.Tools;

namespace GaebXmlData
{
	[global::System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public class tgMarkupItem : IXml2Tree, ILineImporter
	{
		/// <summary>
		/// Group and serial numbers are kept as strings. The GAEB 90 constructor fills them by
		/// splitting the line's ZZ field after its third character.
		/// </summary>
		private string aLNGroupNoField = default(string);

		private string aLNSerNoField = default(string);

		/// <summary>
		/// Each enum or decimal default below is only a placeholder. XmlSerializer writes the
		/// element only while the matching Specified flag is true.
		/// </summary>
		private tgAccepted acceptedField = tgAccepted.AltAccept;

		/// <summary>
		/// Follows the XmlSerializer XxxSpecified convention. A false flag omits Accepted on write,
		/// and the serializer sets it to true when the element is read. Every value/flag pair in
		/// this class works the same way.
		/// </summary>
		private bool acceptedFieldSpecified = false;

		private tgProvis provisField = tgProvis.WithoutTotal;

		private bool provisFieldSpecified = false;

		private tgYesNo provisAccptField = tgYesNo.Yes;

		private bool provisAccptFieldSpecified = false;

		private tgYesNo notApplField = tgYesNo.Yes;

		private bool notApplFieldSpecified = false;

		private tgYesNo hourItField = tgYesNo.Yes;

		private bool hourItFieldSpecified = false;

		private tgYesNo keyItField = tgYesNo.Yes;

		private bool keyItFieldSpecified = false;

		private string cONoField = default(string);

		private tgCOStatus cOStatusField = tgCOStatus.Recog;

		private bool cOStatusFieldSpecified = false;

		private tgRefDescr refDescrField = tgRefDescr.Ref;

		private bool refDescrFieldSpecified = false;

		/// <summary>
		/// The reference target of a repetition or performance description. Its XML element name is
		/// chosen by itemElementNameField below.
		/// </summary>
		private tgRefItem itemField = default(tgRefItem);

		/// <summary>
		/// Selects whether Item is written as RefPerfNo or RefRNo. UpdateTree and both exports
		/// branch on this value.
		/// </summary>
		private ItemChoiceType3 itemElementNameField = ItemChoiceType3.RefPerfNo;

		private tgMarkupItemMarkupType markupTypeField = tgMarkupItemMarkupType.IdentAsMark;

		private bool markupTypeFieldSpecified = false;

		private tgMarkupSubQty[] markupSubQtyField = default(tgMarkupSubQty[]);

		private decimal iTMarkupField = default(decimal);

		private bool iTMarkupFieldSpecified = false;

		private decimal markupField = default(decimal);

		private bool markupFieldSpecified = false;

		private decimal discountPcntField = default(decimal);

		private bool discountPcntFieldSpecified = false;

		private decimal itField = default(decimal);

		private bool itFieldSpecified = false;

		private tgDescription descriptionField = default(tgDescription);

		private tgCtlgAssign[] ctlgAssignField = default(tgCtlgAssign[]);

		private tgAlterBidStatus alterBidStatusField = tgAlterBidStatus.Identical;

		private bool alterBidStatusFieldSpecified = false;

		private string idField = default(string);

		private string rNoPartField = default(string);

		private string rNoIndexField = default(string);

		/// <summary>
		/// Display position number, built from the parent part, RNoPart and RNoIndex joined with
		/// dots. It stays null until UpdateTree, BuildOZ or the GAEB 90 constructor sets it.
		/// </summary>
		private string _oz;

		/// <summary>
		/// Same number as _oz, but each segment is passed through
		/// StringHelper.TrimStartZerosExceptTheLastOne. Import lines and HasOz match against this
		/// form.
		/// </summary>
		private string _normalizedOz;

		/// <summary>
		/// Raw position number of the GAEB 90 header line. Only the GAEB 90 constructor sets it, so
		/// for positions read from XML it stays null and GetGAEB90Export falls back to _oz.
		/// </summary>
		private string _gaeb90RawOz;

		/// <summary>
		/// UpdateTree derives this flag and the next one from Provis. PriceRow and UpdateTree then
		/// read them to pick the price display.
		/// </summary>
		private bool _bOnDemandPositionWithPrice;

		private bool _bOnDemandPositionWithoutPrice;

		/// <summary>
		/// XmlSerializer maps the nonNegativeInteger schema type to string, so no numeric check
		/// happens on this value.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
		public string ALNGroupNo
		{
			get
			{
				return this.aLNGroupNoField;
			}
			set
			{
				this.aLNGroupNoField = value;
			}
		}

		[System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
		public string ALNSerNo
		{
			get
			{
				return this.aLNSerNoField;
			}
			set
			{
				this.aLNSerNoField = value;
			}
		}

		public tgAccepted Accepted
		{
			get
			{
				return this.acceptedField;
			}
			set
			{
				this.acceptedField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool AcceptedSpecified
		{
			get
			{
				return this.acceptedFieldSpecified;
			}
			set
			{
				this.acceptedFieldSpecified = value;
			}
		}

		public tgProvis Provis
		{
			get
			{
				return this.provisField;
			}
			set
			{
				this.provisField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ProvisSpecified
		{
			get
			{
				return this.provisFieldSpecified;
			}
			set
			{
				this.provisFieldSpecified = value;
			}
		}

		public tgYesNo ProvisAccpt
		{
			get
			{
				return this.provisAccptField;
			}
			set
			{
				this.provisAccptField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ProvisAccptSpecified
		{
			get
			{
				return this.provisAccptFieldSpecified;
			}
			set
			{
				this.provisAccptFieldSpecified = value;
			}
		}

		public tgYesNo NotAppl
		{
			get
			{
				return this.notApplField;
			}
			set
			{
				this.notApplField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool NotApplSpecified
		{
			get
			{
				return this.notApplFieldSpecified;
			}
			set
			{
				this.notApplFieldSpecified = value;
			}
		}

		public tgYesNo HourIt
		{
			get
			{
				return this.hourItField;
			}
			set
			{
				this.hourItField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool HourItSpecified
		{
			get
			{
				return this.hourItFieldSpecified;
			}
			set
			{
				this.hourItFieldSpecified = value;
			}
		}

		public tgYesNo KeyIt
		{
			get
			{
				return this.keyItField;
			}
			set
			{
				this.keyItField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool KeyItSpecified
		{
			get
			{
				return this.keyItFieldSpecified;
			}
			set
			{
				this.keyItFieldSpecified = value;
			}
		}

		[System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
		public string CONo
		{
			get
			{
				return this.cONoField;
			}
			set
			{
				this.cONoField = value;
			}
		}

		/// <summary>
		/// The XML text of COStatus. The getter renders the stored enum through
		/// EnumConverter.AsXmlString even when COStatusSpecified is false.
		/// </summary>
		public string COStatus
		{
			get
			{
				return EnumConverter.AsXmlString(this.cOStatusField);
			}
			set
			{
				// Enum.TryParse matches enum member names case-sensitively, and it also accepts
				// numeric strings. A null or unknown value leaves the old enum value in place but
				// clears the Specified flag, so nothing is written.
				tgCOStatus p;
				if (Enum.TryParse<tgCOStatus>(value, out p))
				{
					this.cOStatusField = p;
					this.COStatusSpecified = true;
				}
				else
				{
					this.COStatusSpecified = false;
				}
			}
		}

		/// <summary>
		/// Typed access to the same backing field as COStatus. Unlike the string setter, this
		/// setter leaves COStatusSpecified unchanged.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public tgCOStatus COStatusEnum
		{
			get
			{
				return this.cOStatusField;
			}
			set
			{
				this.cOStatusField = value;
			}
		}


		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool COStatusSpecified
		{
			get
			{
				return this.cOStatusFieldSpecified;
			}
			set
			{
				this.cOStatusFieldSpecified = value;
			}
		}

		public tgRefDescr RefDescr
		{
			get
			{
				return this.refDescrField;
			}
			set
			{
				this.refDescrField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool RefDescrSpecified
		{
			get
			{
				return this.refDescrFieldSpecified;
			}
			set
			{
				this.refDescrFieldSpecified = value;
			}
		}

		/// <summary>
		/// The two XmlElement attributes share one type, so XmlSerializer uses ItemElementName to
		/// tell RefPerfNo from RefRNo, both when reading and when writing.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("RefPerfNo", typeof(tgRefItem))]
		[System.Xml.Serialization.XmlElementAttribute("RefRNo", typeof(tgRefItem))]
		[System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
		public tgRefItem Item
		{
			get
			{
				return this.itemField;
			}
			set
			{
				this.itemField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public ItemChoiceType3 ItemElementName
		{
			get
			{
				return this.itemElementNameField;
			}
			set
			{
				this.itemElementNameField = value;
			}
		}

		public tgMarkupItemMarkupType MarkupType
		{
			get
			{
				return this.markupTypeField;
			}
			set
			{
				this.markupTypeField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool MarkupTypeSpecified
		{
			get
			{
				return this.markupTypeFieldSpecified;
			}
			set
			{
				this.markupTypeFieldSpecified = value;
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("MarkupSubQty")]
		public tgMarkupSubQty[] MarkupSubQty
		{
			get
			{
				return this.markupSubQtyField;
			}
			set
			{
				this.markupSubQtyField = value;
			}
		}

		public decimal ITMarkup
		{
			get
			{
				return this.iTMarkupField;
			}
			set
			{
				this.iTMarkupField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ITMarkupSpecified
		{
			get
			{
				return this.iTMarkupFieldSpecified;
			}
			set
			{
				this.iTMarkupFieldSpecified = value;
			}
		}

		public decimal Markup
		{
			get
			{
				return this.markupField;
			}
			set
			{
				this.markupField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool MarkupSpecified
		{
			get
			{
				return this.markupFieldSpecified;
			}
			set
			{
				this.markupFieldSpecified = value;
			}
		}

		public decimal DiscountPcnt
		{
			get
			{
				return this.discountPcntField;
			}
			set
			{
				this.discountPcntField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool DiscountPcntSpecified
		{
			get
			{
				return this.discountPcntFieldSpecified;
			}
			set
			{
				this.discountPcntFieldSpecified = value;
			}
		}

		public decimal IT
		{
			get
			{
				return this.itField;
			}
			set
			{
				this.itField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ITSpecified
		{
			get
			{
				return this.itFieldSpecified;
			}
			set
			{
				this.itFieldSpecified = value;
			}
		}

		public tgDescription Description
		{
			get
			{
				return this.descriptionField;
			}
			set
			{
				this.descriptionField = value;
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("CtlgAssign")]
		public tgCtlgAssign[] CtlgAssign
		{
			get
			{
				return this.ctlgAssignField;
			}
			set
			{
				this.ctlgAssignField = value;
			}
		}

		public tgAlterBidStatus AlterBidStatus
		{
			get
			{
				return this.alterBidStatusField;
			}
			set
			{
				this.alterBidStatusField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool AlterBidStatusSpecified
		{
			get
			{
				return this.alterBidStatusFieldSpecified;
			}
			set
			{
				this.alterBidStatusFieldSpecified = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute(DataType = "ID")]
		public string ID
		{
			get
			{
				return this.idField;
			}
			set
			{
				this.idField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute(DataType = "token")]
		public string RNoPart
		{
			get
			{
				return this.rNoPartField;
			}
			set
			{
				this.rNoPartField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute(DataType = "token")]
		public string RNoIndex
		{
			get
			{
				return this.rNoIndexField;
			}
			set
			{
				this.rNoIndexField = value;
			}
		}

		public tgMarkupItem()
		{
		}

		/// <summary>
		/// Copy constructor. A null source yields a default instance.
		/// </summary>
		public tgMarkupItem(tgMarkupItem src)
			: this()
		{
			if (src != null)
			{
				// Only the XML-backed fields are copied. _oz, _normalizedOz, _gaeb90RawOz and the
				// on-demand flags keep their defaults, so the copy needs UpdateTree or BuildOZ
				// before its number can be used.
				this.aLNGroupNoField = src.aLNGroupNoField;
				this.aLNSerNoField = src.aLNSerNoField;
				this.acceptedField = src.acceptedField;
				this.acceptedFieldSpecified = src.acceptedFieldSpecified;
				this.provisField = src.provisField;
				this.provisFieldSpecified = src.provisFieldSpecified;
				this.provisAccptField = src.provisAccptField;
				this.provisAccptFieldSpecified = src.provisAccptFieldSpecified;
				this.notApplField = src.notApplField;
				this.notApplFieldSpecified = src.notApplFieldSpecified;
				this.hourItField = src.hourItField;
				this.hourItFieldSpecified = src.hourItFieldSpecified;
				this.keyItField = src.keyItField;
				this.keyItFieldSpecified = src.keyItFieldSpecified;
				this.cONoField = src.cONoField;
				this.cOStatusField = src.cOStatusField;
				this.cOStatusFieldSpecified = src.cOStatusFieldSpecified;
				this.refDescrField = src.refDescrField;
				this.refDescrFieldSpecified = src.refDescrFieldSpecified;
				// Item is the only member cloned through its own copy constructor. MarkupSubQty,
				// CtlgAssign and Description are assigned by reference, so the copy and the source
				// share those objects.
				if (src.itemField == null)
				{
					this.itemField = null;
				}
				else
				{
					this.itemField = new tgRefItem(src.itemField);
				}
				this.itemElementNameField = src.itemElementNameField;
				this.markupTypeField = src.markupTypeField;
				this.markupTypeFieldSpecified = src.markupTypeFieldSpecified;
				this.markupSubQtyField = src.markupSubQtyField;
				this.iTMarkupField = src.iTMarkupField;
				this.iTMarkupFieldSpecified = src.iTMarkupFieldSpecified;
				this.markupField = src.markupField;
				this.markupFieldSpecified = src.markupFieldSpecified;
				this.discountPcntField = src.discountPcntField;
				this.discountPcntFieldSpecified = src.discountPcntFieldSpecified;
				this.itField = src.itField;
				this.itFieldSpecified = src.itFieldSpecified;
				this.descriptionField = src.descriptionField;
				this.ctlgAssignField = src.ctlgAssignField;
				this.alterBidStatusField = src.alterBidStatusField;
				this.alterBidStatusFieldSpecified = src.alterBidStatusFieldSpecified;
				this.idField = src.idField;
				this.rNoPartField = src.rNoPartField;
				this.rNoIndexField = src.rNoIndexField;
			}
		}

		/// <summary>
		/// Builds the position from a GAEB 90 node whose first child is the header line. The first
		/// two statements always run. Every other field is set only when that first child has line
		/// type "21".
		/// </summary>
		public tgMarkupItem(GAEBBuildInfo buildInfo, GAEB90Node node, LoadStatistics loadStatistics)
			: this()
		{
			// Positions from GAEB 90 always get IdentAsMark, marked as specified. As a result,
			// UpdateTree later takes the parent's marked-position lists for them.
			this.markupTypeField = tgMarkupItemMarkupType.IdentAsMark;
			this.markupTypeFieldSpecified = true;
			if (node.Children != null && node.Children.Count > 0)
			{
				GAEB90Node firstLine = node.Children[0];
				if (firstLine.LineType == "21")
				{
					this._gaeb90RawOz = firstLine.OZ();
					if ((this._gaeb90RawOz != null) && (this._gaeb90RawOz.Length > 0))
					{
						// The pretty-printed number is also stored on the shared mask as
						// LastPrettyPrinted, so the mask carries state from one position to the
						// next.
						string prettyPrint = buildInfo.OzMask.PrettyPrint(this._gaeb90RawOz, loadStatistics);
						buildInfo.OzMask.LastPrettyPrinted = prettyPrint;
						// The number is split into part and index only when the mask defines an
						// index and this number actually carries one. Otherwise the last segment
						// is the whole RNoPart and RNoIndex stays null.
						if (buildInfo.OzMask.HasIndex && buildInfo.OzMask.PrettyOzHasIndex(prettyPrint))
						{
							this.rNoPartField = FenveLin.Import.OzMask.PenultimatePart(prettyPrint);
							this.rNoIndexField = FenveLin.Import.OzMask.LastPart(prettyPrint);
						}
						else
						{
							this.rNoPartField = FenveLin.Import.OzMask.LastPart(prettyPrint);
							this.rNoIndexField = null;
						}
						this._oz = prettyPrint;
					}
					// If the raw number was null or empty, _oz is still null at this point and the
					// ID is built from null.
					this.idField = tgGAEB.BuildAwardUniqueID(this._oz);
					// The two item-kind characters are concatenated and then mapped. "NE", "AE"
					// and "SE" set Provis WithoutTotal. "NM" and "GM" set WithTotal. "SN" and "SE"
					// set HourIt. "NN" and any unlisted pair leave everything at its default.
					string text = firstLine.ItemKind1() + firstLine.ItemKind2();
					switch (text)
					{
					case "NE":
						this.provisFieldSpecified = true;
						this.Provis = tgProvis.WithoutTotal;
						break;
					case "NM":
						this.provisFieldSpecified = true;
						this.Provis = tgProvis.WithTotal;
						break;
					case "AN":
					{
						string zz = firstLine.ZZ();
						string groupNo = null;
						string serNo = null;
						if (zz != null)
						{
							// ZZ must be at least three characters long, or Substring throws. The
							// first three characters become the group number and the rest becomes
							// the serial number.
							groupNo = zz.Substring(0, 3);
							serNo = zz.Substring(3);
						}
						this.aLNGroupNoField = groupNo;
						this.aLNSerNoField = serNo;
						break;
					}
					case "GN":
					{
						string zz = firstLine.ZZ();
						string groupNo = null;
						if (zz != null)
						{
							groupNo = zz.Substring(0, 3);
						}
						this.aLNGroupNoField = groupNo;
						// For "GN" and "GM", only the group number comes from ZZ. The serial
						// number is taken from buildInfo instead of from the line.
						this.ALNSerNo = buildInfo.ResetAndGetAltSerNo();
						break;
					}
					case "AE":
					{
						string zz = firstLine.ZZ();
						string groupNo = null;
						string serNo = null;
						if (zz != null)
						{
							groupNo = zz.Substring(0, 3);
							serNo = zz.Substring(3);
						}
						this.aLNGroupNoField = groupNo;
						this.ALNSerNo = serNo;
						this.provisFieldSpecified = true;
						this.Provis = tgProvis.WithoutTotal;
						break;
					}
					case "GM":
					{
						string zz = firstLine.ZZ();
						string groupNo = null;
						if (zz != null)
						{
							groupNo = zz.Substring(0, 3);
						}
						this.aLNGroupNoField = groupNo;
						this.ALNSerNo = buildInfo.ResetAndGetAltSerNo();
						this.provisFieldSpecified = true;
						this.Provis = tgProvis.WithTotal;
						break;
					}
					case "SN":
						this.hourItField = tgYesNo.Yes;
						this.hourItFieldSpecified = true;
						break;
					case "SE":
						this.provisFieldSpecified = true;
						this.Provis = tgProvis.WithoutTotal;
						this.hourItField = tgYesNo.Yes;
						this.hourItFieldSpecified = true;
						break;
					case "NN":
						break;
					}
					// The reference mark decides the kind of reference. "B" marks this position as
					// a reference description. "W" and "A" build an Item from the first child of
					// line type "28". Any other mark builds an Item only if such a child has a
					// non-blank number.
					text = firstLine.ReferenceMark();
					switch (text)
					{
					case "B":
						this.refDescrFieldSpecified = true;
						this.refDescrField = tgRefDescr.Ref;
						break;
					case "W":
					{
						// If there is no type-"28" child, the repetition still gets an Item, but
						// with an empty number. UpdateTree then shows that Item with a placeholder
						// text.
						GAEB90Node refLine = node.Children.Find((GAEB90Node searchNode) => searchNode.LineType == "28");
						string refOz = "";
						if (refLine != null)
						{
							string rawOz = refLine.OZ();
							refOz = buildInfo.OzMask.PrettyPrint(rawOz);
						}
						this.Item = new tgRefItem(refOz, true);
						this.itemElementNameField = ItemChoiceType3.RefRNo;
						this.refDescrFieldSpecified = true;
						this.refDescrField = tgRefDescr.Rep;
						break;
					}
					case "A":
					{
						string perfNo = "";
						// The "A" case stores the performance description number, not a position
						// number. It also leaves RefDescr unspecified.
						GAEB90Node refLine = node.Children.Find((GAEB90Node searchNode) => searchNode.LineType == "28");
						if (refLine != null)
						{
							perfNo = refLine.PerfDescrNo();
						}
						this.Item = new tgRefItem(perfNo, true);
						this.itemElementNameField = ItemChoiceType3.RefPerfNo;
						break;
					}
					default:
					{
						GAEB90Node refLine = node.Children.Find((GAEB90Node searchNode) => searchNode.LineType == "28");
						if (refLine != null)
						{
							string rawOz = refLine.OZ();
							if (!string.IsNullOrWhiteSpace(rawOz))
							{
								string refOz = buildInfo.OzMask.PrettyPrint(rawOz);
								if (!string.IsNullOrWhiteSpace(refOz))
								{
									this.Item = new tgRefItem(refOz, true);
									this.itemElementNameField = ItemChoiceType3.RefRNo;
									this.refDescrFieldSpecified = true;
									this.refDescrField = tgRefDescr.Rep;
								}
							}
						}
						break;
					}
					}
					// State "R" marks the position as not applicable. UpdateTree shows that as
					// "Position entfällt" and uses it to make the sum read-only.
					if (firstLine.ItemState() == "R")
					{
						this.NotApplSpecified = true;
						this.NotAppl = tgYesNo.Yes;
					}
					// The first child is the header line itself, so a description exists only when
					// more lines follow it.
					if (node.Children.Count > 1)
					{
						this.descriptionField = new tgDescription(node, loadStatistics);
					}
					else
					{
						this.descriptionField = null;
					}
				}
			}
		}

		/// <summary>
		/// Builds the price row of the markup table from four cells: an empty cell, the base
		/// amount, the markup percentage, and the total. It also wires treeItem's price objects so
		/// that later edits and recalculations update the cells and the fields of this object.
		/// UpdateTree must have set treeItem.MarkupPrices before this is called.
		/// </summary>
		public MarkupElement PriceRow(DataClass treeItem, InfoClass parentInfo, bool readOnlyBcsNotAppl)
		{
			MarkupElement emptyCell = FenveLin.DataObjects.TableElementBuilder.Cell("");
			MarkupElement baseCell = new MarkupElement(ElementType.td);
			MarkupElement baseDiv = new MarkupElement(ElementType.div);
			baseDiv.Style = "align:right;";
			baseCell.Children.Add(baseDiv);
			MarkupElement baseLabel = MarkupElement.Span("somit aus ");
			baseDiv.Children.Add(baseLabel);
			// If no base price exists, the cell shows the DecimalEx null value instead of zero.
			// Edits to this span go to SetITMarkup.
			DecimalEx baseValue = ((treeItem.MarkupPrices.BasePrice != null) ? new DecimalEx(treeItem.MarkupPrices.BasePrice.NetSum) : new DecimalEx(DecimalEx.SpecialType.Null));
			BidirectionalMarkupElement baseSpan = BidirectionalMarkupElement.NumberSpan("{0:#,##0.00}", baseValue, NumberFormatType.eCurrency, SetITMarkup, null, GaebInputFieldType.None);
			// Each span takes the current currency symbol and subscribes to later changes on
			// VatRateCenter. Every call of PriceRow adds new subscriptions.
			baseSpan.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
			parentInfo.VatRateCenter.CallOnChangeCurrencyShort += baseSpan.SetCurrencyShort;
			baseDiv.Children.Add(baseSpan);
			// From now on, recalculations of the base amount in MarkupPrices rewrite this span's
			// text.
			treeItem.MarkupPrices.FunctionToCallOnChangeBaseString = baseSpan.SetContent;
			MarkupElement markupCell = new MarkupElement(ElementType.td);
			markupCell.Style = "align:right;";
			// The percentage is editable unless an editable DA86 file is loading, the parent is an
			// up/down category, or the position is not applicable. Both variants show one decimal
			// place. Both route input to SetMarkup here and to MarkupPrices.SetMarkupPercent.
			BidirectionalMarkupElement markupSpan = ((!ParserGlobals.Instance.LoadingEditableDA86 && !parentInfo.PartOfUpDownBoqCtgy && !readOnlyBcsNotAppl) ? EditableMarkupElement.NumberSpan("{0:#,##0.0}", MarkupSpecified ? new DecimalEx(Markup) : new DecimalEx(DecimalEx.SpecialType.Null), NumberFormatType.eSignedPercentage, SetMarkup, treeItem.MarkupPrices.SetMarkupPercent, GaebInputFieldType.UnitPrice) : BidirectionalMarkupElement.NumberSpan("{0:#,##0.0}", MarkupSpecified ? new DecimalEx(Markup) : new DecimalEx(DecimalEx.SpecialType.Null), NumberFormatType.eSignedPercentage, SetMarkup, treeItem.MarkupPrices.SetMarkupPercent, GaebInputFieldType.UnitPrice));
			markupCell.Children.Add(markupSpan);
			// Only a markup that is already specified marks this cell's content as valid.
			// UpdateTree reads the resulting validity to count open fillable items.
			if (MarkupSpecified)
			{
				markupSpan.OwnContentIsValid = true;
			}
			MarkupElement sumCell = new MarkupElement(ElementType.td);
			sumCell.Style = "align:right;";
			BidirectionalMarkupElement sumSpan;
			// For on-demand positions without a total, positions that are not applicable, and
			// alternative categories, the total is shown in parentheses and has no input callback.
			// These are the same conditions UpdateTree uses to choose the bracketed initial
			// format.
			if (this._bOnDemandPositionWithoutPrice || readOnlyBcsNotAppl || parentInfo.PartOfAlternativeBoqCtgy)
			{
				DecimalEx sumValue = ((treeItem.MarkupPrices.SumPrice != null) ? new DecimalEx(treeItem.MarkupPrices.SumPrice.NetSum) : new DecimalEx(DecimalEx.SpecialType.Null));
				sumSpan = BidirectionalMarkupElement.NumberSpan("({0:#,##0.00})", sumValue, NumberFormatType.eCurrency, null, null, GaebInputFieldType.SumPrice);
				sumSpan.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
				parentInfo.VatRateCenter.CallOnChangeCurrencyShort += sumSpan.SetCurrencyShort;
			}
			else
			{
				DecimalEx sumValue = ((treeItem.MarkupPrices.SumPrice != null) ? new DecimalEx(treeItem.MarkupPrices.SumPrice.NetSum) : new DecimalEx(DecimalEx.SpecialType.Null));
				// In every other case, edits to the total are written back through SetIT.
				sumSpan = BidirectionalMarkupElement.NumberSpan("{0:#,##0.00}", sumValue, NumberFormatType.eCurrency, SetIT, null, GaebInputFieldType.SumPrice);
				sumSpan.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
				parentInfo.VatRateCenter.CallOnChangeCurrencyShort += sumSpan.SetCurrencyShort;
			}
			// The position's own price in SumPrices is the markup sum, and MarkupPrices pushes
			// later total changes into it through SetOwnPrice.
			treeItem.SumPrices.OwnPrice = treeItem.MarkupPrices.SumPrice;
			if (sumSpan != null)
			{
				treeItem.MarkupPrices.FunctionToCallOnChangeTotalString = sumSpan.SetContent;
			}
			treeItem.MarkupPrices.FunctionToCallOnChangeTotal = treeItem.SumPrices.SetOwnPrice;
			// Result changes are forwarded to PositionPriceChanged only outside read-only mode.
			if (!ParserGlobals.Instance.ReadOnlyModus)
			{
				treeItem.SumPrices.CallOnChangeResult = treeItem.PositionPriceChanged;
			}
			sumSpan.Style = "align:right;text-decoration:underline;";
			sumCell.Children.Add(sumSpan);
			return FenveLin.DataObjects.TableElementBuilder.Row(emptyCell, baseCell, markupCell, sumCell);
		}

		/// <summary>Converts tgMarkupItem to DataClass</summary>
		/// <param name="treeNode">Parent-Node datalcass</param>
		/// <param name="parentInfo">Parent info class</param>
		public void UpdateTree(DataClass treeNode, InfoClass parentInfo)
		{
			// The new node is created first, but it is added to treeNode only at the end, after
			// its markup and prices are complete.
			DataClass dataClass = new DataClass(parentInfo.VatRateCenter);
			dataClass.Type = NodeType.Position;
			dataClass.MyMarkupItem = this;
			dataClass.ContainedEditType = ContainsEditableMarkupElementType.ContainsEmptyPrice;
			dataClass.PosFlags |= DataClass.POS_FLAG_TYPE.MarkupPosition;
			// Example: OzPart "01.02" and RNoPart "0010" give "01.02.0010". This number is then
			// used as the message source for every warning below.
			this._oz = parentInfo.OzPart + "." + this.RNoPart;
			tMessageSource messageSource = new tMessageSource(this._oz, null);
			bool notApplicable = false;
			List<PositionPrice> positionList;
			List<string> ozList;
			// The duplicate key is the number with RNoIndex appended directly, without a dot
			// ("01.02.0010" plus "A" gives "01.02.0010A"), because the dotted index is added only
			// later. A duplicate is reported but still processed.
			if (parentInfo._allOzs.Contains(this._oz + this.RNoIndex))
			{
				string text = $"Position mit Ordnungszahl '{this._oz + this.RNoIndex}' kommt im LV mehrfach vor";
				parentInfo.LoadStats.AddWarning(text);
				tMessage message = new tMessage("E1189", "GAEB_DA_XML.Convert", "GaebXmlData.tgMarkupItem", "UpdateTree()", "Error", "OZ doppelt", text, messageSource);
				parentInfo.LoadStats.MessagesAward.AddError(message);
			}
			else
			{
				parentInfo._allOzs.Add(this._oz + this.RNoIndex);
			}
			// parentInfo now carries this position's number and ID, so code that reports through
			// parentInfo refers to this position.
			parentInfo.OZ = this._oz;
			parentInfo.ID = this.ID;
			if (this.RNoPart != null)
			{
				// With no RNoPart, the normalized number ends in a bare dot, matching the fallback
				// in BuildOZ.
				this._normalizedOz = parentInfo.NormalizedOzPart + "." + StringHelper.TrimStartZerosExceptTheLastOne(this.RNoPart.Trim());
			}
			else
			{
				this._normalizedOz = parentInfo.NormalizedOzPart + ".";
			}
			// Continuing the example, RNoIndex "A" turns _oz into "01.02.0010.A".
			if ((this.RNoIndex != null) && (this.RNoIndex.Length > 0))
			{
				this._oz = this._oz + "." + this.RNoIndex;
				this._normalizedOz = this._normalizedOz + "." + StringHelper.TrimStartZerosExceptTheLastOne(this.RNoIndex.Trim());
			}
			dataClass.Oz = this._oz;
			// The tree label is RNoPart, then the dotted index if present, then the first part of
			// the short text.
			dataClass.Name = this.RNoPart + ((this.RNoIndex != null) ? ("." + this.RNoIndex) : "");
			if (this.Description != null)
			{
				dataClass.Name = dataClass.Name + " " + this.Description.ShortTextFirstLinePart1(parentInfo.LoadStats, messageSource, false, false);
			}
			else if (!this.NotApplSpecified || this.NotAppl != tgYesNo.Yes)
			{
				string text = $"Position {this._oz} hat keinen Beschreibungstext";
				parentInfo.LoadStats.AddWarning(text);
				tMessage message = new tMessage("W2168", "GAEB_DA_XML.Convert", "GaebXmlData.tgMarkupItem", "UpdateTree()", "Warning", "Beschreibung fehlt", text, messageSource);
				parentInfo.LoadStats.MessagesAward.AddWarning(message);
			}
			// While an editable DA86 file is loading, or inside an up/down category, the position
			// counts as a position but not as a fillable item.
			if (ParserGlobals.Instance.LoadingEditableDA86 || parentInfo.PartOfUpDownBoqCtgy)
			{
				dataClass.OwnFillableItems = 0;
				dataClass.OwnPositions = 1;
				dataClass.OwnOpenFillableItems = 0;
			}
			else
			{
				dataClass.OwnFillableItems = 1;
				dataClass.OwnPositions = 1;
				dataClass.OwnOpenFillableItems = 1;
			}
			// Any specified Provis other than WithTotal counts as on-demand without a total. With
			// Provis unspecified, both flags are cleared, so a reused instance does not keep old
			// values.
			if (this.ProvisSpecified)
			{
				if (this.Provis == tgProvis.WithTotal)
				{
					this._bOnDemandPositionWithPrice = true;
					this._bOnDemandPositionWithoutPrice = false;
					dataClass.PosFlags |= DataClass.POS_FLAG_TYPE.OptionalwPrice;
				}
				else
				{
					this._bOnDemandPositionWithPrice = false;
					this._bOnDemandPositionWithoutPrice = true;
					dataClass.PosFlags |= DataClass.POS_FLAG_TYPE.OptionalwoPrice;
				}
			}
			else
			{
				this._bOnDemandPositionWithPrice = false;
				this._bOnDemandPositionWithoutPrice = false;
			}
			parentInfo.AllPositionPricesIntercepted = true;
			parentInfo.MarkedPositionPricesIntercepted = true;
			// Picks the positions this markup applies to. AllInCat and IdentAsMark take
			// parentInfo's own list objects, not copies. Any other type looks up each MarkupSubQty
			// reference by IDRef, and an ID that is missing from either dictionary is skipped
			// without a message.
			if (this.markupTypeField == tgMarkupItemMarkupType.AllInCat)
			{
				positionList = parentInfo.AllBoQCtgyPositionPrices;
				ozList = parentInfo.AllBoQCtgyPositionOZs;
			}
			else if (this.markupTypeField == tgMarkupItemMarkupType.IdentAsMark)
			{
				positionList = parentInfo.MarkedPositionPrices;
				ozList = parentInfo.MarkedPositionOZs;
			}
			else
			{
				positionList = new List<PositionPrice>();
				ozList = new List<string>();
				if (this.MarkupSubQty != null && this.MarkupSubQty.Length != 0)
				{
					foreach (tgMarkupSubQty subQty in this.markupSubQtyField)
					{
						PositionPrice positionPrice = null;
						string positionOz = null;
						// Both the price and the number must be found. This keeps positionList and
						// ozList the same length and in the same order.
						if (parentInfo.RefIDPositionPrices.TryGetValue(subQty.RefItem.IDRef, out positionPrice) && parentInfo.RefIDPositionOZs.TryGetValue(subQty.RefItem.IDRef, out positionOz))
						{
							positionList.Add(positionPrice);
							ozList.Add(positionOz);
						}
					}
				}
			}
			MarkupElement rootElement = new MarkupElement(ElementType.Root);
			dataClass.ElementType = DataElementType.Position;
			dataClass.Markup = rootElement;
			MarkupElement table = FenveLin.DataObjects.TableElementBuilder.Table(FenveLin.DataObjects.TableElementBuilder.TableWidthRow(120, 0, 200, 100));
			rootElement.Children.Add(table);
			string fontStyle = "";
			// Text of a GAEB 90 source is set in the fixed-width font, so column layout from the
			// original lines is kept.
			if (parentInfo.GaebTypeOfRequest == InfoClass.GAEBType.GAEB90)
			{
				fontStyle = "font-family:" + MarkupElement.FIXED_LENGTH_FONT + ";";
			}
			string style = "font-weight:bold;" + fontStyle;
			string shortText = "";
			if (this.Description != null)
			{
				shortText = this.Description.ShortTextFirstLinePart1(parentInfo.LoadStats, messageSource, true, parentInfo.ShortTextAward);
				dataClass.StlNumber = this.Description.STLNumber(parentInfo, messageSource);
			}
			MarkupElement shortTextSpan = MarkupElement.Span(shortText, style);
			MarkupElement shortTextCell = new MarkupElement(ElementType.td);
			shortTextCell.Style = "span:2;margin-top:2;";
			MarkupElement shortTextDiv = new MarkupElement(ElementType.div);
			shortTextCell.Children.Add(shortTextDiv);
			shortTextDiv.Children.Add(shortTextSpan);
			if (this.Description != null)
			{
				// The second part of the first short-text line goes into the same div as the first
				// part and is tagged OutlineTextMulti.
				string secondPart = this.Description.ShortTextFirstLinePart2(parentInfo.LoadStats, messageSource, true);
				if (secondPart != null && secondPart.Length > 0)
				{
					MarkupElement secondPartSpan = MarkupElement.Span(secondPart, style);
					secondPartSpan.MarkupType = MarkupElementType.OutlineTextMulti;
					shortTextDiv.Children.Add(secondPartSpan);
				}
			}
			// Header row: the position number, the short text spanning two columns, and an empty
			// price column.
			MarkupElement headerRow = FenveLin.DataObjects.TableElementBuilder.Row(FenveLin.DataObjects.TableElementBuilder.Cell(this._oz, "margin-top:2;", style), shortTextCell, FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""));
			table.Children.Add(headerRow);
			if (this.Description != null)
			{
				List<string> otherLines = this.Description.ShortTextOtherLines(parentInfo.LoadStats, messageSource, true);
				foreach (string content in otherLines)
				{
					MarkupElement lineRow = FenveLin.DataObjects.TableElementBuilder.Row(FenveLin.DataObjects.TableElementBuilder.Cell(""), FenveLin.DataObjects.TableElementBuilder.Cell(content, "span:2;", style), FenveLin.DataObjects.TableElementBuilder.Cell(""));
					lineRow.MarkupType = MarkupElementType.OutlineTextMulti;
					table.Children.Add(lineRow);
				}
			}
			if (this.Description != null)
			{
				// The short-text string is read with LoadStatistics.GetDummy() instead of
				// parentInfo.LoadStats. The long text honours the strike-through warning mode.
				dataClass.ShortTextString = StringHelper.StringListFusion(this.Description.ShortTextStrings(LoadStatistics.GetDummy(), messageSource));
				dataClass.LongTextString = StringHelper.StringListFusion(this.Description.LongTextStrings(parentInfo.LoadStats, messageSource, tgspan.SuppressStrikeThrough.Warn));
			}
			if (dataClass.StlNumber != null && dataClass.StlNumber.Length > 0)
			{
				MarkupElement stlRow = FenveLin.DataObjects.TableElementBuilder.Row(FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""), FenveLin.DataObjects.TableElementBuilder.Cell(dataClass.StlNumber, "span:2;margin-top:2;", style), FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""));
				stlRow.MarkupType = MarkupElementType.CtlgNo;
				table.Children.Add(stlRow);
			}
			// One type row is always added. Its wording tells a markup with an explicit position
			// list (ListInSubQty) apart from any other markup type.
			if (this.MarkupType == tgMarkupItemMarkupType.ListInSubQty)
			{
				MarkupElement typeCell = FenveLin.DataObjects.TableElementBuilder.Cell("Zuschlagsposition mit Positionsliste");
				typeCell.Style = "span:2;margin-top:2;";
				MarkupElement typeRow = FenveLin.DataObjects.TableElementBuilder.Row(typeCell, FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""), FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""));
				typeRow.MarkupType = MarkupElementType.ItemType;
				table.Children.Add(typeRow);
			}
			else
			{
				MarkupElement typeCell = FenveLin.DataObjects.TableElementBuilder.Cell("Zuschlagsposition");
				typeCell.Style = "span:2;margin-top:2;";
				MarkupElement typeRow = FenveLin.DataObjects.TableElementBuilder.Row(typeCell, FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""), FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""));
				typeRow.MarkupType = MarkupElementType.ItemType;
				table.Children.Add(typeRow);
			}
			if (this.KeyItSpecified && this.KeyIt == tgYesNo.Yes)
			{
				MarkupElement keyCell = FenveLin.DataObjects.TableElementBuilder.Cell("Schwerpunktposition");
				keyCell.Style = "span:2;margin-top:2;";
				MarkupElement keyRow = FenveLin.DataObjects.TableElementBuilder.Row(keyCell, FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""), FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""));
				keyRow.MarkupType = MarkupElementType.ItemType;
				table.Children.Add(keyRow);
			}
			// The change-order row appears only for a non-blank CONo. The status is added in
			// German only when COStatusSpecified is true.
			if (!string.IsNullOrWhiteSpace(this.CONo))
			{
				MarkupElement coCell;
				if (this.COStatusSpecified)
				{
					string coText = $"Nachtrag {this.CONo}, Status {EnumConverter.GermanTranslation(this.COStatusEnum)}";
					coCell = FenveLin.DataObjects.TableElementBuilder.Cell(coText, "margin-top:2;", fontStyle);
				}
				else
				{
					string coText = $"Nachtrag {this.CONo}";
					coCell = FenveLin.DataObjects.TableElementBuilder.Cell(coText, "margin-top:2;", fontStyle);
				}
				MarkupElement coRow = FenveLin.DataObjects.TableElementBuilder.Row(coCell, FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""), FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""));
				coRow.MarkupType = MarkupElementType.ItemType;
				table.Children.Add(coRow);
			}
			// notApplicable is passed on to PriceRow, where it makes the markup and the total
			// read-only.
			if (this.NotApplSpecified && this.NotAppl == tgYesNo.Yes)
			{
				notApplicable = true;
				MarkupElement notApplCell = FenveLin.DataObjects.TableElementBuilder.CellWithMargin("Position entfällt");
				notApplCell.Style = "span:2";
				MarkupElement notApplRow = FenveLin.DataObjects.TableElementBuilder.Row(notApplCell, FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""), FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""));
				notApplRow.MarkupType = MarkupElementType.ItemType;
				table.Children.Add(notApplRow);
				dataClass.NotApplicable = true;
			}
			if (this._bOnDemandPositionWithPrice || this._bOnDemandPositionWithoutPrice)
			{
				MarkupElement provisCell = (!this._bOnDemandPositionWithPrice) ? FenveLin.DataObjects.TableElementBuilder.Cell("Bedarfsposition ohne GB") : FenveLin.DataObjects.TableElementBuilder.Cell("Bedarfsposition mit GB");
				provisCell.Style = "span:2;margin-top:2;";
				MarkupElement provisRow = FenveLin.DataObjects.TableElementBuilder.Row(provisCell, FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""), FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""));
				provisRow.MarkupType = MarkupElementType.ItemType;
				table.Children.Add(provisRow);
			}
			// A reference description registers ID-to-number in RefIDs and number-to-ID in the
			// inverse map. Later repetition positions resolve their targets through these maps, so
			// a reference must pass through UpdateTree before the positions that point to it.
			if (this.refDescrFieldSpecified && this.refDescrField == tgRefDescr.Ref)
			{
				MarkupElement refCell = FenveLin.DataObjects.TableElementBuilder.Cell("Bezugsbeschreibung");
				refCell.Style = "span:2;margin-top:2;";
				MarkupElement refRow = FenveLin.DataObjects.TableElementBuilder.Row(refCell, FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""), FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""));
				refRow.MarkupType = MarkupElementType.ItemType;
				table.Children.Add(refRow);
				parentInfo.RefIDs.Add(this.ID, this._oz);
				if (!parentInfo.InverseRefIDsContainsKey(this._oz))
				{
					parentInfo.InverseRefIDsAdd(this._oz, this.ID);
				}
			}
			if (this.Item != null)
			{
				// RefRNo branch. If the Item holds a number, the number is turned into an ID
				// through the inverse map and written back to Item.IDRef. If it holds an ID, the
				// number is looked up in RefIDs and stored in Item.RefOZ. Targets that are not
				// found get placeholder texts.
				if (this.itemElementNameField == ItemChoiceType3.RefRNo)
				{
					string idRef = this.Item.IDRef;
					string refOz = "";
					if (this.Item.IDIsOZ)
					{
						refOz = this.Item.RefOZ;
						if (string.IsNullOrEmpty(refOz))
						{
							refOz = "<Ausführungsbeschreibung nicht angegeben>";
						}
						else if (parentInfo.InverseRefIDsTryGetValue(refOz, out idRef))
						{
							this.Item.IDRef = idRef;
						}
						else
						{
							string warning = $"Position {this._normalizedOz}:  Verweis auf Ausführungsbeschreibung {refOz} konnte nicht aufgelöst werden.";
							// AddWarningOnce keeps one warning per distinct text, so repeated
							// references to the same unresolved number are reported once.
							parentInfo.LoadStats.AddWarningOnce(warning);
						}
						// A repetition given by number is also registered under its own ID and
						// number, so later positions can refer to it in turn.
						parentInfo.RefIDs.Add(this.ID, this._oz);
						if (!parentInfo.InverseRefIDsContainsKey(this._oz))
						{
							parentInfo.InverseRefIDsAdd(this._oz, this.ID);
						}
					}
					else if (!parentInfo.RefIDs.TryGetValue(idRef, out refOz))
					{
						refOz = "<Bezugsposition nicht gefunden>";
					}
					else
					{
						this.Item.RefOZ = refOz;
					}
					MarkupElement repCell = FenveLin.DataObjects.TableElementBuilder.Cell("Wiederholungsbeschreibung zu " + refOz + ", jedoch");
					repCell.Style = "span:2;margin-top:2;";
					MarkupElement repRow = FenveLin.DataObjects.TableElementBuilder.Row(repCell, FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""), FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""));
					repRow.MarkupType = MarkupElementType.ItemType;
					table.Children.Add(repRow);
				}
				else
				{
					// Performance-description branch. It resolves the reference the same way as
					// above, but a number that cannot be resolved is shown without a warning. An
					// ID that cannot be resolved is shown as a placeholder and reported.
					string idRef = this.Item.IDRef;
					string refOz = "";
					if (this.Item.IDIsOZ)
					{
						refOz = this.Item.RefOZ;
						if (parentInfo.InverseRefIDsTryGetValue(refOz, out idRef))
						{
							this.Item.IDRef = idRef;
						}
					}
					else if (!parentInfo.RefIDs.TryGetValue(idRef, out refOz))
					{
						refOz = "<Ausführungsbeschreibung nicht gefunden>";
						parentInfo.LoadStats.AddWarning($"Die Ausführungsbeschreibung zu Position {this._oz} wurde nicht gefunden.");
					}
					else
					{
						this.Item.RefOZ = refOz;
					}
					MarkupElement perfCell = FenveLin.DataObjects.TableElementBuilder.Cell("Ausführung gemäß Ausführungsbeschreibung " + refOz);
					perfCell.Style = "span:2;margin-top:2;";
					// Unlike the other type rows, this text sits in the middle column, under the
					// short text.
					MarkupElement perfRow = FenveLin.DataObjects.TableElementBuilder.Row(FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""), perfCell, FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""));
					perfRow.MarkupType = MarkupElementType.ItemType;
					table.Children.Add(perfRow);
				}
			}
			MarkupElement descriptionCell = new MarkupElement(ElementType.td);
			if (this.Description != null)
			{
				descriptionCell.Children.AddRange(this.Description.MarkupElements(parentInfo));
			}
			MarkupElement descriptionRow = FenveLin.DataObjects.TableElementBuilder.Row(FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""), descriptionCell, FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""));
			descriptionRow.MarkupType = MarkupElementType.CompleteText;
			table.Children.Add(descriptionRow);
			// Example: an ozList of "01.0010" and "01.0020" gives "Zuschlag auf die Positionen
			// 01.0010, 01.0020". A single entry gives "Zuschlag auf die Position 01.0010". An
			// empty list produces only a warning.
			if (ozList != null && ozList.Count != 0)
			{
				string markupText = "Zuschlag auf die Position" + ((ozList.Count > 1) ? "en " : " ");
				bool first = true;
				foreach (string oz in ozList)
				{
					if (first)
					{
						first = false;
					}
					else
					{
						markupText += ", ";
					}
					markupText += oz;
				}
				MarkupElement markupTextCell = FenveLin.DataObjects.TableElementBuilder.Cell(markupText, "span:2;margin-top:2;");
				MarkupElement markupTextRow = FenveLin.DataObjects.TableElementBuilder.Row(FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""), markupTextCell, FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""));
				markupTextRow.MarkupType = MarkupElementType.CompleteText;
				table.Children.Add(markupTextRow);
			}
			else
			{
				parentInfo.LoadStats.AddWarning($"Die Zuschlagsposition {this._oz} hat keine zu bezuschlagenden Positionen");
			}
			// An unspecified markup starts as null rather than 0. The bracketed format covers the
			// same cases in which PriceRow makes the total read-only.
			decimal? initialPercentage = this.markupFieldSpecified ? new decimal?(this.markupField) : default(decimal?);
			string initialValueFormat = null;
			if (this._bOnDemandPositionWithoutPrice || (this.NotApplSpecified && this.NotAppl == tgYesNo.Yes) || parentInfo.PartOfAlternativeBoqCtgy)
			{
				initialValueFormat = "({0:#,##0.00})";
			}
			// MarkupPrices must exist before PriceRow, which reads its base and sum prices and
			// sets its callbacks.
			dataClass.MarkupPrices = new MarkupPositionPrices(positionList, ozList, initialPercentage, initialValueFormat);
			MarkupElement priceRow = PriceRow(dataClass, parentInfo, notApplicable);
			table.Children.Add(priceRow);
			// Recomputed now that the price row exists. This replaces the counts set above: the
			// item counts as open exactly when the rendered content is not valid.
			dataClass.OwnOpenFillableItems = ((!(dataClass.Markup ?? dataClass.FooterMarkup).ContentIsValid) ? 1 : 0);
			treeNode.AddChild(dataClass);
		}

		/// <summary>Generates a new tgMarkupItem for use in x84 or x86</summary>
		public tgMarkupItem Separate(bool reduced)
		{
			// The copy carries only the four price values with their flags, plus ID, RNoPart and
			// RNoIndex. Description, Item, group and serial numbers, CONo and MarkupSubQty keep
			// their defaults.
			tgMarkupItem separated = new tgMarkupItem();
			separated.acceptedFieldSpecified = false;
			separated.provisFieldSpecified = false;
			separated.provisAccptFieldSpecified = false;
			separated.notApplFieldSpecified = false;
			separated.hourItFieldSpecified = false;
			separated.keyItFieldSpecified = false;
			separated.cOStatusFieldSpecified = false;
			separated.refDescrFieldSpecified = false;
			separated.markupTypeFieldSpecified = false;
			// Prices are copied together with their Specified flags, so an unpriced value stays
			// unpriced in the copy.
			separated.iTMarkupField = this.iTMarkupField;
			separated.iTMarkupFieldSpecified = this.iTMarkupFieldSpecified;
			separated.markupField = this.markupField;
			separated.markupFieldSpecified = this.markupFieldSpecified;
			separated.discountPcntField = this.discountPcntField;
			separated.discountPcntFieldSpecified = this.discountPcntFieldSpecified;
			separated.itField = this.itField;
			separated.itFieldSpecified = this.itFieldSpecified;
			separated.alterBidStatusFieldSpecified = false;
			if (this.idField != null)
			{
				separated.idField = this.idField;
			}
			if (this.rNoPartField != null)
			{
				separated.rNoPartField = this.rNoPartField;
			}
			if (this.rNoIndexField != null)
			{
				separated.rNoIndexField = this.rNoIndexField;
			}
			return separated;
		}

		/// <summary>
		/// Takes each price value that is specified in x84 and leaves the others unchanged.
		/// Example: an x84 with only Markup 5 specified sets Markup to 5, counts one non-null
		/// price, and raises Positions_loaded by 1.
		/// </summary>
		public void Merge(tgMarkupItem x84, LoadStatistics loadStatistics)
		{
			bool merged = false;
			if (x84.iTMarkupFieldSpecified)
			{
				this.iTMarkupField = x84.iTMarkupField;
				this.iTMarkupFieldSpecified = true;
				merged = true;
			}
			if (x84.markupFieldSpecified)
			{
				this.markupField = x84.markupField;
				this.markupFieldSpecified = true;
				merged = true;
				// Only the markup percentage feeds the quote counters. A specified 0 counts as a
				// null price.
				if (this.markupField != 0m)
				{
					loadStatistics.Statistics.IncreaseCounterQuote(CounterTypeEnum.PositionPricesNotNull);
				}
				else
				{
					loadStatistics.Statistics.IncreaseCounterQuote(CounterTypeEnum.PositionPricesNull);
				}
			}
			if (x84.discountPcntFieldSpecified)
			{
				this.discountPcntField = x84.discountPcntField;
				this.discountPcntFieldSpecified = true;
				merged = true;
			}
			if (x84.itFieldSpecified)
			{
				this.itField = x84.itField;
				this.itFieldSpecified = true;
				merged = true;
			}
			// Positions_loaded grows at most once per call, no matter how many values were merged.
			if (merged)
			{
				loadStatistics.Positions_loaded++;
			}
		}

		/// <summary>
		/// Unlike Merge, no prices are taken here. The position is always counted, and only the ID
		/// from x86 is adopted.
		/// </summary>
		public void MergeOrders(tgMarkupItem x86, LoadStatistics loadStatistics)
		{
			loadStatistics.Positions_loaded++;
			this.ID = x86.ID;
		}

		/// <summary>Sets the markup percentage from the given string.</summary>
		/// <param name="value">Percentage string</param>
		public void SetMarkup(string value)
		{
			try
			{
				// An empty string, a single space and "n.a." all mean no markup. A null value
				// throws on Trim, and the catch block resets the markup in the same way.
				if (value == "" || value == " " || value == "n.a.")
				{
					this.Markup = 0m;
					this.MarkupSpecified = false;
				}
				else
				{
					// Surrounding spaces and percent signs are removed. Convert.ToDecimal then
					// parses with the current culture, so under a German culture "12,5 %" becomes
					// 12.5. If parsing fails, the markup is reset and the exception is logged.
					string s = value.Trim(' ', '%');
					this.Markup = Convert.ToDecimal(s);
					this.MarkupSpecified = true;
				}
			}
			catch (Exception exception)
			{
				this.Markup = 0m;
				this.MarkupSpecified = false;
				ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgMarkupItem::SetMarkup()", exception);
			}
		}


		/// <summary>
		/// Sets the total from text. This is the input callback of the editable sum cell in
		/// PriceRow and is also called by ImportDA90Line.
		/// </summary>
		public void SetIT(string value)
		{
			try
			{
				// TryParse writes straight into the backing field with the current culture. Text
				// it cannot parse, including "n.a." or a trailing currency sign, leaves the total
				// at 0 and unspecified.
				if (Decimal.TryParse(value, out this.itField))
				{
					this.itFieldSpecified = true;
				}
				else
				{
					this.itField = default(System.Decimal);
					this.itFieldSpecified = false;
				}
			}
			catch (Exception e)
			{
				ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgMarkupItem::SetIT()", e);
			}
		}

		/// <summary>Sets the markup base from the given string.
		/// </summary>
		/// <param name="value">Markup base string</param>
		public void SetITMarkup(string value)
		{
			try
			{
				// Same rules as SetMarkup, applied to ITMarkup. PriceRow passes this method as the
				// callback of the base-amount span.
				if (value == "" || value == " " || value == "n.a.")
				{
					this.ITMarkup = 0m;
					this.ITMarkupSpecified = false;
				}
				else
				{
					string s = value.Trim(' ', '%');
					this.ITMarkup = Convert.ToDecimal(s);
					this.ITMarkupSpecified = true;
				}
			}
			catch (Exception exception)
			{
				this.ITMarkup = 0m;
				this.ITMarkupSpecified = false;
				ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgMarkupItem::SetITMarkup()", exception);
			}
		}

		/// <summary>Generates a exceltable for displaying data in excel</summary>
		/// <param name="toExport">Details to be exported</param>
		/// <param name="loadStatistics">Information about load errors</param>
		/// <param name="export">Data that goes in the table</param>
		public void GetExcelExport(ExportOrder toExport, LoadStatistics loadStatistics, ExcelExportData export)
		{
			// Writes one summary line for the position. The markup percentage goes into the
			// UnitPrice column, and the description lines are appended after it.
			ExcelExportLine excelExportLine = new ExcelExportLine();
			excelExportLine.OZ = "OZ " + this._oz;
			excelExportLine.Descr = "Zuschlagsposition";
			excelExportLine.OldDescr = "Zuschlagsposition";
			tMessageSource messageSource = new tMessageSource(this._oz);
			if (this.Description != null)
			{
				string text = this.Description.ShortTextFirstLinePart1(loadStatistics, messageSource, false, false);
				excelExportLine.Text = text;
			}
			excelExportLine.Quantity = "";
			excelExportLine.Unit = "";
			excelExportLine.UnitPrice = null;
			excelExportLine.PricePart1 = null;
			excelExportLine.PricePart2 = null;
			excelExportLine.PricePart3 = null;
			excelExportLine.PricePart4 = null;
			excelExportLine.PricePart5 = null;
			excelExportLine.PricePart6 = null;
			excelExportLine.SumPrice = null;
			// One decimal place, formatted with the current culture. An unspecified markup gives
			// an empty cell, not 0.
			excelExportLine.UnitPrice = (this.MarkupSpecified ? $"{this.Markup:#,##0.0}" : "");
			export.Add(excelExportLine);
			// The position is counted in both the award header and the offer header.
			export.HeaderData.HeaderDataDetailsAward.PositionsTotal++;
			export.HeaderData.HeaderDataDetailsOffer.PositionsTotal++;
			if (this.Description != null && (toExport.DetailsToExport & ExportType.Langtext) != 0)
			{
				export.AddRange(this.Description.GetExcelExport(loadStatistics, messageSource));
			}
			if (this.Description != null && (toExport.DetailsToExport & ExportType.Bieterangabe) != 0)
			{
				export.AddRange(this.Description.GetExcelExportBidderComplement(loadStatistics, messageSource));
			}
		}

		/// <summary>
		/// Matches first on the normalized number. Otherwise it compares both numbers after
		/// stripping leading zeros and spaces and replacing ".0" with "." and ". " with ".". For
		/// example, "01.02" and "1.2" both reduce to "1.2".
		/// </summary>
		public bool HasOz(string oz)
		{
			bool flag = this._normalizedOz == oz;
			if (!flag)
			{
				// Replace makes one pass and does not overlap, so only one zero after each dot is
				// dropped. "01.0010" becomes "1.010", not "1.10".
				string value = this._oz.TrimStart('0', ' ').Replace(".0", ".").Replace(". ", ".");
				string value2 = oz.TrimStart('0', ' ').Replace(".0", ".").Replace(". ", ".");
				flag = (value == value2);
			}
			return flag;
		}

		public string GetOz()
		{
			return this._oz;
		}

		public string GetNormalizedOz()
		{
			return this._normalizedOz;
		}

		/// <summary>Update the markup for a given position</summary>
		/// <param name="line">The line with the new markup data</param>
		/// <returns>Returns what was imported</returns>
		public ImportedDetail ImportExcelLine(ExcelImportLine line, bool DA86OpenForEditing)
		{
			// Applies only when the normalized number matches and the line carries a non-empty
			// unit price.
			ImportedDetail result = ImportedDetail.None;
			if (this._normalizedOz == line.CleanedOZ && line.UnitPrice != null && line.UnitPrice.Length > 0)
			{
				this.SetMarkup(line.UnitPrice);
				// Example: "0" gives Markup 0 with the flag set, so PriceNull. "n.a." clears the
				// flag, so PriceEmpty. Any non-zero value gives PriceNotNull.
				if (this.Markup != 0m)
				{
					result = ImportedDetail.PriceNotNull;
				}
				else if (this.MarkupSpecified)
				{
					result = ImportedDetail.PriceNull;
				}
				else
				{
					result = ImportedDetail.PriceEmpty;
				}
			}
			return result;
		}

		/// <summary>Update the markup for a given position</summary>
		/// <param name="line">The line with the new markup data</param>
		/// <param name="loadStatistics">Information about load errors</param>
		/// <returns>True if the markup was imported</returns>
		public bool ImportDA90Line(DA90ImportLine line, LoadStatistics loadStatistics)
		{
			bool result = false;
			// Also accepts a line whose cleaned number equals the trailing segments of this
			// position's normalized number.
			if (this._normalizedOz == line.CleanedOZ || this._normalizedOz.EndsWith("." + line.CleanedOZ))
			{
				// Every matching line is counted, even one without an addition.
				loadStatistics.Statistics.IncreaseCounterQuote(CounterTypeEnum.PositionsTotal);
				// An empty addition leaves the result false, so the sum price of that line is
				// ignored too.
				if (line.Addition != null && line.Addition.Length > 0)
				{
					this.SetMarkup(line.Addition);
					result = true;
					if (this.Markup != 0m)
					{
						loadStatistics.Statistics.IncreaseCounterQuote(CounterTypeEnum.PositionPricesNotNull);
					}
					else
					{
						loadStatistics.Statistics.IncreaseCounterQuote(CounterTypeEnum.PositionPricesNull);
					}
				}
				if (result && line.SumPrice != null && line.SumPrice.Length > 0)
				{
					// The dash-stripped copy is only used to test whether the sum is blank. SetIT
					// receives the value with just quotes and spaces removed, so '"-12,50"' is
					// passed as "-12,50", while a sum made only of dashes is skipped.
					string text = line.SumPrice.Trim('"', '-', ' ');
					if (text.Length > 0)
					{
						text = line.SumPrice.Trim('"', ' ');
						this.SetIT(text);
						result = true;
					}
				}
			}
			return result;
		}

		/// <summary>Generates the OZ as string</summary>
		/// <param name="ozPart">Part in front of new oz</param>
		/// <param name="normalizedOzPart">Part of normalized oz in front of new oz</param>
		/// <returns>1</returns>
		public int BuildOZ(string ozPart, string normalizedOzPart)
		{
			// Builds the number from its parts. Example: ozPart "" with RNoPart "0010" gives
			// "0010". ozPart "01" gives "01.0010", and RNoIndex "A" extends it to "01.0010.A".
			// With no RNoPart, the result is "01." and the index is ignored.
			int result = 1;
			if (this.RNoPart != null)
			{
				if (ozPart == "")
				{
					this._oz = (ozPart = this.RNoPart);
					this._normalizedOz = (normalizedOzPart = StringHelper.TrimStartZerosExceptTheLastOne(this.RNoPart.Trim()));
				}
				else
				{
					this._oz = (ozPart = ozPart + "." + this.RNoPart);
					this._normalizedOz = (normalizedOzPart = normalizedOzPart + "." + StringHelper.TrimStartZerosExceptTheLastOne(this.RNoPart.Trim()));
				}
				if (this.RNoIndex != null && this.RNoIndex.Length > 0)
				{
					this._oz = this._oz + "." + this.RNoIndex;
					this._normalizedOz = this._normalizedOz + "." + StringHelper.TrimStartZerosExceptTheLastOne(this.RNoIndex.Trim());
				}
			}
			else
			{
				this._oz = ozPart + ".";
				this._normalizedOz = normalizedOzPart + ".";
			}
			return result;
		}


		/// <summary>Interface function for export to D84.</summary>
		/// <param name="parent">My parent GAEB90Node</param>
		public void GetD84Export(GAEB90ExportLVGruppeNode parent, LoadStatistics loadStatistics)
		{
			// Writes the prices into a new GAEB 90 node under the raw GAEB 90 number. This only
			// makes sense for positions built by the GAEB 90 constructor.
			tMessageSource messageSource = new tMessageSource(this._gaeb90RawOz);
			try
			{
				GAEB90ExportNormalbeschreibungNode exportNode = new GAEB90ExportNormalbeschreibungNode();
				// The node is attached before its fields are filled, so if an exception is caught
				// below, a partly filled node stays in the parent.
				parent.AddChild(exportNode);
				exportNode.OZ = this._gaeb90RawOz;
				// The total is written as cents in twelve digits. For example, 1234.56 becomes
				// "000000123456". A value that is too large, or an unspecified total, is written
				// as twelve blanks.
				if (this.IT > 9999999999.99m)
				{
					string text = $"Der Gesamtpreis der Position {this._gaeb90RawOz} von {this.IT} ist zu groß für das GAEB 90 Dateiformat.";
					loadStatistics.AddWarning(text);
					tMessage warning = new tMessage("W2099", "GAEB_DA_XML.Convert", "GaebXmlData.tgMarkupItem", "GetD84Export()", "Warning", "Gesamtpreis zu groß", text, messageSource);
					loadStatistics.MessagesQuote.AddWarning(warning);
					exportNode.SumPrice = "            ";
				}
				else
				{
					long value = (long)(this.IT * 100);
					exportNode.SumPrice = (this.ITSpecified ? $"{value:D12}" : "            ");
				}
				// The markup is written as hundredths in five digits, so 12.5 becomes "01250".
				// Only the upper limit is checked here.
				if (this.Markup > 999.99m)
				{
					string text = $"Der Zuschlag der Position {this._gaeb90RawOz} von {this.Markup} ist zu groß für das GAEB 90 Dateiformat.";
					loadStatistics.AddWarning(text);
					tMessage warning = new tMessage("W2100", "GAEB_DA_XML.Convert", "GaebXmlData.tgMarkupItem", "GetD84Export()", "Warning", "Zuschlag zu groß", text, messageSource);
					loadStatistics.MessagesQuote.AddWarning(warning);
					exportNode.Addition = "     ";
				}
				else
				{
					long value = (long)(this.Markup * 100);
					exportNode.Addition = (this.MarkupSpecified ? $"{value:D5}" : "     ");
				}
				// The base amount follows the same twelve-digit rule as the total.
				if (this.ITMarkup > 9999999999.99m)
				{
					string text = $"Die Zuschlagsbasis der Position {this._gaeb90RawOz} von {this.ITMarkup} ist zu groß für das GAEB 90 Dateiformat.";
					loadStatistics.AddWarning(text);
					tMessage warning = new tMessage("W2101", "GAEB_DA_XML.Convert", "GaebXmlData.tgMarkupItem", "GetD84Export()", "Warning", "Zuschlagsbasis zu groß", text, messageSource);
					loadStatistics.MessagesQuote.AddWarning(warning);
					exportNode.AdditionBase = "            ";
				}
				else
				{
					long value = (long)(this.ITMarkup * 100);
					exportNode.AdditionBase = (this.ITMarkupSpecified ? $"{value:D12}" : "            ");
				}
				// Bidder complements are copied line by line, keeping their IDs.
				if (this.Description != null && this.Description.HasBidderComplement())
				{
					List<TextComplementLine> complements = this.Description.BidderComplements(loadStatistics, messageSource);
					if (complements != null && complements.Count > 0)
					{
						foreach (TextComplementLine complementLine in complements)
						{
							exportNode.AddBidderComplementLine(complementLine.Id, complementLine.Content);
						}
					}
				}
			}
			catch (Exception ex)
			{
				string text = "Fehler beim Speichern der Position\"" + this._gaeb90RawOz + "\"" + "[n]" + StringHelper.Message(ex, 3);
				loadStatistics.AddFatalError(text);
				tMessage error = new tMessage("E1128", "GAEB_DA_XML.Convert", "GaebXmlData.tgMarkupItem", "GetD84Export()", "Error", "Exception", text, messageSource);
				loadStatistics.MessagesQuote.AddError(error);
			}
		}

		/// <summary>Convert this position to a reduced x84 position</summary>
		/// <param name="loadStatistics">Statistics and warnings</param>
		/// <param name="parentInfo">Information calculated while loading XML</param>
		public tgItem GetReducedXML(LoadStatistics loadStatistics, InfoClass parentInfo)
		{
			// Produces an ordinary lump-sum item: quantity 1, unit "psch", with the markup
			// percentage stored as its unit price. A conversion warning is always issued.
			tgItem reducedItem = new tgItem();
			try
			{
				reducedItem.QtySpecified = true;
				reducedItem.Qty = 1m;
				reducedItem.QU = "psch";
				reducedItem.LumpSumItem = tgYesNo.Yes;
				reducedItem.LumpSumItemSpecified = true;
				reducedItem.ALNGroupNo = this.aLNGroupNoField;
				reducedItem.ALNSerNo = this.ALNSerNo;
				reducedItem.Provis = this.provisField;
				reducedItem.ProvisSpecified = this.provisFieldSpecified;
				reducedItem.NotAppl = this.notApplField;
				reducedItem.NotApplSpecified = this.notApplFieldSpecified;
				// The percentage goes into UP as the number it is. No amount is computed from it.
				reducedItem.UP = this.markupField;
				reducedItem.UPSpecified = this.markupFieldSpecified;
				reducedItem.DiscountPcnt = this.discountPcntField;
				reducedItem.DiscountPcntSpecified = this.discountPcntFieldSpecified;
				reducedItem.IT = this.itField;
				reducedItem.ITSpecified = this.itFieldSpecified;
				// The long-text marker lines are added only when a description exists. Without
				// one, the reference details below are resolved but not written.
				if (this.descriptionField != null)
				{
					reducedItem.Description = this.descriptionField.GetReducedXML(loadStatistics, new tMessageSource(this._oz));
					reducedItem.Description.AddAsFirstLongTextLine("Zuschlagsposition");
				}
				string text = $"Für die Weiterverabeitung in SAP wurde die Zuschlagsposition {this._oz} in eine Normalposition mit Kommentar \"Zuschlagsposition\" gewandelt.";
				parentInfo.LoadStats.AddWarning(text);
				tMessageSource source = new tMessageSource(this._oz);
				tMessage warning = new tMessage("W2243", "GaebXmlData", "GaebXmlData.tgItem", "GetReducedXml()", "Warning", "Zuschlagsposition umgewandelt", text, source);
				loadStatistics.MessagesAward.AddWarning(warning);
				if (this.refDescrFieldSpecified && this.refDescrField == tgRefDescr.Ref && reducedItem.Description != null)
				{
					reducedItem.Description.AddAsFirstLongTextLine("Bezugsbeschreibung");
					// Registers the reference in RefIDs and the inverse map, just as UpdateTree
					// does, so later items can resolve it.
					parentInfo.RefIDs.Add(this.ID, this._oz);
					if (!parentInfo.InverseRefIDsContainsKey(this._oz))
					{
						parentInfo.InverseRefIDsAdd(this._oz, this.ID);
					}
				}
				if (this.Item != null)
				{
					string longTextLine = null;
					if (this.itemElementNameField == ItemChoiceType3.RefRNo)
					{
						string idRef = this.Item.IDRef;
						string refOz = "";
						if (this.Item.IDIsOZ)
						{
							refOz = this.Item.RefOZ;
							if (parentInfo.InverseRefIDsTryGetValue(refOz, out idRef))
							{
								this.Item.IDRef = idRef;
							}
						}
						else if (!parentInfo.RefIDs.TryGetValue(idRef, out refOz))
						{
							refOz = "<Bezugsposition nicht gefunden>";
						}
						else
						{
							this.Item.RefOZ = refOz;
						}
						longTextLine = "Wiederholungsbeschreibung zu " + refOz + ", jedoch";
					}
					else
					{
						string idRef = this.Item.IDRef;
						string refOz = "";
						if (this.Item.IDIsOZ)
						{
							refOz = this.Item.RefOZ;
							if (parentInfo.InverseRefIDsTryGetValue(refOz, out idRef))
							{
								this.Item.IDRef = idRef;
							}
						}
						else if (!parentInfo.RefIDs.TryGetValue(idRef, out refOz))
						{
							refOz = "<Ausführungsbeschreibung nicht gefunden>";
							parentInfo.LoadStats.AddWarning($"Die Ausführungsbeschreibung zu Position {this._oz} wurde nicht gefunden.");
						}
						longTextLine = "Ausführung gemäß Ausführungsbeschreibung " + refOz;
					}
					if (!string.IsNullOrEmpty(longTextLine) && reducedItem.Description != null)
					{
						reducedItem.Description.AddAsFirstLongTextLine(longTextLine);
					}
				}
				// With ConserveIDs the original ID is kept. Otherwise a new ID is built from _oz,
				// as the GAEB 90 constructor does.
				if (parentInfo.ConserveIDs)
				{
					reducedItem.ID = this.ID;
				}
				else
				{
					reducedItem.ID = tgGAEB.BuildAwardUniqueID(this._oz);
				}
				reducedItem.RNoPart = this.rNoPartField;
				reducedItem.RNoIndex = this.rNoIndexField;
			}
			catch (Exception ex)
			{
				// On an exception, the item built so far is still returned, and the error is
				// attributed to parentInfo's current number and ID.
				string text = StringHelper.Message(ex, 3);
				loadStatistics.AddFatalError(text);
				tMessageSource source = new tMessageSource(parentInfo.OZ, parentInfo.ID);
				tMessage error = new tMessage("E1129", "GAEB_DA_XML.Convert", "GaebXmlData.tgMarkupItem", "GetReducedXML()", "Error", "Exception", text, source);
				loadStatistics.MessagesAward.AddError(error);
			}
			return reducedItem;
		}

		/// <summary>
		/// Writes the position as a GAEB 90 node that is flagged as a markup position. Prices are
		/// written only for the exchange phases listed below.
		/// </summary>
		public void GetGAEB90Export(GAEB90ExportLVGruppeNode parent, LoadStatistics loadStatistics, ExportHelper exportHelper)
		{
			try
			{
				GAEB90ExportNormalbeschreibungNode exportNode = new GAEB90ExportNormalbeschreibungNode();
				parent.AddChild(exportNode);
				// Positions read from GAEB 90 keep their raw number. For XML positions, the
				// formatted _oz is handed over instead.
				if (this._gaeb90RawOz != null)
				{
					exportNode.OZ = this._gaeb90RawOz;
				}
				else
				{
					exportNode.GaebXmlOz = this._oz;
				}
				exportNode.Quantity = -11111111m;
				exportNode.QuantityUnit = "    ";
				if (this.provisFieldSpecified)
				{
					if (this.Provis == tgProvis.WithTotal)
					{
						exportNode.BedarfspositionMitGB = true;
					}
					else
					{
						exportNode.BedarfspositionOhneGB = true;
					}
				}
				if (this.NotApplSpecified && this.NotAppl == tgYesNo.Yes)
				{
					exportNode.PositionEntfaellt = true;
				}
				// A reference description takes precedence, so an Item is exported only when the
				// position is not itself a reference.
				if (this.refDescrFieldSpecified && this.refDescrField == tgRefDescr.Ref)
				{
					exportNode.Bezugsbeschreibung = true;
				}
				else if (this.Item != null)
				{
					if (this.itemElementNameField == ItemChoiceType3.RefRNo)
					{
						exportNode.Wiederholungsbeschreibung = true;
						exportNode.WiederholungsbeschreibungZu = this.Item.RefOZ;
					}
					else
					{
						exportNode.BezugAufAusfuehrungsbeschreibung = true;
						exportNode.BezugAufAusfuehrungsbeschreibungNr = this.Item.RefOZ;
					}
				}
				// Prices are written only for phases 82, 85 and 86, and for 83 when BidUpDown is
				// set. In all other phases, the price fields get the fixed filler values.
				if (exportHelper.DP == "82" || exportHelper.DP == "85" || exportHelper.DP == "86" || (exportHelper.DP == "83" && exportHelper.BidUpDown))
				{
					if (this.IT > 9999999999.99m)
					{
						string text = $"Der Gesamtpreis der Position {this._oz} von {this.IT} ist zu groß für das GAEB 90 Dateiformat.";
						loadStatistics.AddWarning(text);
						tMessageSource source = new tMessageSource(this._oz);
						tMessage warning = new tMessage("W2102", "GAEB_DA_XML.Convert", "GaebXmlData.tgMarkupItem", "GetGAEB90()", "Warning", "Gesamtpreis zu groß", text, source);
						loadStatistics.MessagesQuote.AddWarning(warning);
						exportNode.SumPrice = "            ";
					}
					else
					{
						long value = (long)(this.IT * 100);
						exportNode.SumPrice = (this.ITSpecified ? $"{value:D12}" : "            ");
					}
					// Unlike GetD84Export, this check also rejects negative markups below -999.99.
					if (this.Markup < -999.99m || this.Markup > 999.99m)
					{
						string text = string.Format(CultureInfo.CurrentCulture, "Der Zuschlag der Position {0} von {1} ist zu groß für das GAEB 90 Dateiformat.", this._oz, this.Markup);
						loadStatistics.AddWarning(text);
						tMessageSource source = new tMessageSource(this._oz);
						tMessage warning = new tMessage("W2103", "GAEB_DA_XML.Convert", "GaebXmlData.tgMarkupItem", "GetGAEB90()", "Warning", "Zuschlag zu groß", text, source);
						loadStatistics.MessagesQuote.AddWarning(warning);
						exportNode.Addition = "     ";
					}
					else
					{
						long value = (long)(this.Markup * 100);
						exportNode.Addition = (this.MarkupSpecified ? $"{value:D5}" : "     ");
					}
					if (this.ITMarkup > 9999999999.99m)
					{
						string text = string.Format(CultureInfo.CurrentCulture, "Die Zuschlagsbasis der Position {0} von {1} ist zu groß für das GAEB 90 Dateiformat.", this._oz, this.ITMarkup);
						loadStatistics.AddWarning(text);
						tMessageSource source = new tMessageSource(this._oz);
						tMessage warning = new tMessage("W2104", "GAEB_DA_XML.Convert", "GaebXmlData.tgMarkupItem", "GetGAEB90()", "Warning", "Zuschlagsbasis zu groß", text, source);
						loadStatistics.MessagesQuote.AddWarning(warning);
						exportNode.AdditionBase = "            ";
					}
					else
					{
						long value = (long)(this.ITMarkup * 100);
						exportNode.AdditionBase = (this.ITMarkupSpecified ? $"{value:D12}" : "            ");
					}
				}
				else
				{
					exportNode.UnitPrice = -11111111m;
					exportNode.SumPrice = "            ";
				}
				exportNode.Zuschlagsposition = true;
				// AllInCat marks the items of the parent group as marked up. ListInSubQty cannot
				// be written in this format and only raises a warning. IdentAsMark needs no
				// further action.
				switch (this.MarkupType)
				{
				case tgMarkupItemMarkupType.AllInCat:
				{
					parent.MarkItemsAsMarkup();
					break;
				}
				case tgMarkupItemMarkupType.ListInSubQty:
				{
					string text = "Der MarkupType \"ListInSubQty\" in Position\"" + this._oz + "\" wird in GAEB 90 nicht unterstützt.";
					loadStatistics.AddWarning(text);
					tMessageSource source = new tMessageSource(this._oz);
					tMessage warning = new tMessage("W2105", "GAEB_DA_XML.Convert", "GaebXmlData.tgMarkupItem", "GetGAEB90()", "Warning", "MarkupType nicht unterstützt", text, source);
					loadStatistics.MessagesAward.AddWarning(warning);
					break;
				}
				case tgMarkupItemMarkupType.IdentAsMark:
					break;
				default:
				{
					string text = "Ungültiger MarkupType " + this.MarkupType.ToString() + " in Position\"" + this._oz + "\"";
					loadStatistics.AddWarning(text);
					tMessageSource source = new tMessageSource(this._oz);
					tMessage warning = new tMessage("W2106", "GAEB_DA_XML.Convert", "GaebXmlData.tgMarkupItem", "GetGAEB90()", "Warning", "Ungültiger MarkupType", text, source);
					loadStatistics.MessagesAward.AddWarning(warning);
					break;
				}
				}
				if (this.Description != null)
				{
					List<string> shortTexts = this.Description.ShortTextStrings(loadStatistics, new tMessageSource(this._oz));
					if (shortTexts != null && shortTexts.Count > 0)
					{
						// The short text is wrapped to 70-character lines, and at most nine of
						// them are written. The loop stops right after adding the ninth line.
						List<string> convertedLines = StringHelper.StringListConversion(shortTexts, 70, loadStatistics);
						int lineCount = 1;
						foreach (string line in convertedLines)
						{
							exportNode.AddShortTextLine(line);
							if (lineCount == 9)
							{
								break;
							}
							lineCount++;
						}
					}
				}
				tgTextComplementKind? complementKind = null;
				if (this.Description != null)
				{
					complementKind = this.Description.GetD83Export(exportNode, loadStatistics, new tMessageSource(this._oz));
				}
				// A bidder complement sets TB. Any other complement kind sets TA. No complement
				// sets neither flag.
				if (complementKind.HasValue)
				{
					if (complementKind.Value == tgTextComplementKind.Bidder)
					{
						exportNode.TB = true;
					}
					else
					{
						exportNode.TA = true;
					}
				}
				if (this.Description != null && this.Description.Item != null && this.Description.Item is tgStLNo)
				{
					tgStLNo stlNo = this.Description.Item as tgStLNo;
					// An untyped catalogue number is exported as StLB. A typed number of any kind
					// other than StLB or StLK is not exported.
					if (stlNo.TypeSpecified)
					{
						if (stlNo.Type == tgStLNoType.StLB)
						{
							exportNode.StLB = true;
							exportNode.Stlnr = stlNo.Value;
						}
						else if (stlNo.Type == tgStLNoType.StLK)
						{
							exportNode.STLK = true;
							exportNode.Stlnr = stlNo.Value;
						}
					}
					else
					{
						exportNode.StLB = true;
						exportNode.Stlnr = stlNo.Value;
					}
				}
			}
			catch (Exception ex)
			{
				string text = "Fehler beim Speichern der Position\"" + this._gaeb90RawOz + "\"" + "[nl]" + StringHelper.Message(ex, 3);
				loadStatistics.AddFatalError(text);
				tMessageSource source = new tMessageSource(this._gaeb90RawOz);
				tMessage error = new tMessage("E1130", "GAEB_DA_XML.Convert", "GaebXmlData.tgMarkupItem", "GetGAEB90Export()", "Error", "Exception", text, source);
				loadStatistics.MessagesAward.AddError(error);
			}
		}

		/// <summary>Set new ID for an Item</summary>
		public void SetNewId()
		{
			// Replaces the ID with a newly generated one, unlike BuildAwardUniqueID, which derives
			// the ID from a number.
			this.idField = tgGAEB.BuildAwardUniqueNewID();
		}

		/// <summary>Is obsolete only here because of IXml2Tree interface</summary>
		public void MarkItemsAsUntouched()
		{
			// IXml2Tree interface
		}

		/// <summary>Is obsolete only here because of IXml2Tree interface</summary>
		/// <param name="loadStatistics">Warning and error messages</param>
		public void UntouchedItemsWarning(LoadStatistics loadStatistics)
		{
			// IXml2Tree interface
		}

		/// <summary>Used in x86_generation
		/// </summary>
		/// <param name="loadStatistics">Warning and error messages</param>
		/// <param name="list">PositionItemlist</param>
		public void AddToX86(LoadStatistics loadStatistics, tgItemlist list)
		{
			// The position is added to the list and marked as not applicable, and the deletion is
			// reported as info, not as a warning.
			list.ItemsList.Add(this);
			this.MarkItemAsNotAppl();
			string text = $"Position {this.GetOz()} ist im Änderungsauftrag nicht enthalten und wurde als gelöscht markiert.";
			loadStatistics.AddInfo("Position entfällt", text);
			tMessageSource source = new tMessageSource(this.GetOz());
			tMessage info = new tMessage("I3026", "GAEB_DA_XML.Convert", "GaebXmlData.tgItem", "UntouchedItemsWarning()", "Info", "Position entfällt", text, source);
			loadStatistics.MessagesQuote.AddInfo(info);
		}

		/// <summary>Marks the tgMarkupItem as 'not applicable'</summary>
		public void MarkItemAsNotAppl()
		{
			this.NotAppl = tgYesNo.Yes;
			this.NotApplSpecified = true;
		}

		/// <summary>Clears the prices of the markup item and its description</summary>
		/// <param name="loadStatistics">Error messages and warnings</param>
		/// <returns>0</returns>
		public int ZeroPrices(LoadStatistics loadStatistics)
		{
			// Clears all four prices and their Specified flags, so none of them is written out.
			// Description prices are cleared only when the description has valid content. The
			// result is always 0.
			int result = 0;
			this.Markup = 0m;
			this.MarkupSpecified = false;
			this.ITMarkup = 0m;
			this.ITMarkupSpecified = false;
			this.DiscountPcnt = 0m;
			this.DiscountPcntSpecified = false;
			this.IT = 0m;
			this.ITSpecified = false;
			if (this.Description != null && this.Description.HasValidContent())
			{
				this.Description.ZeroPrices(loadStatistics);
			}
			return result;
		}
	}
}
