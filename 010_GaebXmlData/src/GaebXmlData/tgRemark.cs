/*
 * Holds one remark text ("Hinweistext") of a GAEB XML document and turns it into other forms: a
 * display tree node with table markup, Excel export lines, GAEB 90 export nodes and reduced or
 * separated copies. Nearly all of the work is passed to the tgDescription in Description, and
 * members return defaults or do less when it is null. UpdateTree is the densest part: it builds a
 * DataClass whose markup is a Root element holding one or more three-column tables. MergeOrders
 * sets HasBeenTouched and MarkItemsAsUntouched clears it again.
 */
namespace GaebXmlData
{
	using System;
	using System.Xml.Serialization;
	using System.Collections.Generic;
	using FenveLin;
	using FenveLin.DataObjects;
	using FenveLin.LoadStatistics;
	using FenveLin.Import;
	/// <remarks/>
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute()]
	public class tgRemark : IXml2Tree, ILineImporter
	{

		/// <summary>
		/// Text content of the remark; the members check it for null before delegating to it.
		/// </summary>
		private tgDescription descriptionField;

		private string cONoField;

		private tgAlterBidStatus alterBidStatusField;

		/// <summary>
		/// Follows the XmlSerializer "Specified" pattern: while false, AlterBidStatus is left out
		/// of the serialized XML.
		/// </summary>
		private bool alterBidStatusFieldSpecified;

		private string idField;

		/// <summary>
		/// Adds one child node to treeNode for this remark; the node's Markup is a Root element
		/// that collects tables, and every row in them has three cells (number, text, price).
		/// </summary>
		public void UpdateTree(DataClass treeNode, InfoClass parentInfo)
		{
			DataClass myDataClass = new DataClass(parentInfo.VatRateCenter);
			myDataClass.Type = NodeType.Text;
			myDataClass.Name = "Hinweistext";
			myDataClass.MyRemark = this;

			// Writes this remark's ID into the caller's InfoClass, so later users of parentInfo
			// see it.
			parentInfo.ID = this.ID;
			myDataClass.GaebId = this.ID;
			// Source for any messages the description raises while its texts are read below.
			tMessageSource dotNode = new tMessageSource(null, ID);


			if (this.Description != null)
			{
				string fliString;
				fliString = this.Description.ShortTextFirstLinePart1(parentInfo.LoadStats, dotNode, false);
				// Only non-blank text replaces the default name, so a whitespace-only first line
				// keeps "Hinweistext".
				if (fliString != null &&
					fliString.Trim().Length > 0)
				{
					myDataClass.Name = fliString;
				}
			}

			myDataClass.ElementType = parentInfo.ElementType;
			treeNode.AddChild(myDataClass);

			if (this.Description != null)
			{
				myDataClass.StlNumber = this.Description.STLNumber(parentInfo, dotNode);
			}

			string InfoText = null;
			if (this.Description != null)
			{
				// Both parts are joined; in C# a null operand of + counts as an empty string, so
				// one missing part does not give null.
				InfoText = this.Description.ShortTextFirstLinePart1(parentInfo.LoadStats, dotNode, false) + this.Description.ShortTextFirstLinePart2(parentInfo.LoadStats, dotNode, false);
			}
			
			FenveLin.MarkupElement tr = new MarkupElement(ElementType.Root);

			myDataClass.Markup = tr;
			MarkupElement table = TableElementBuilder.Table(TableElementBuilder.TableWidthRow(120, 0, 100));

			FenveLin.MarkupElement titleCell = TableElementBuilder.CellWithMoreMargin("Hinweistext");
			titleCell.MarkupType = MarkupElementType.ItemType;
			// First row: the "Hinweistext" title cell, then the bold short text or an empty cell
			// when there is no text.
			if (!string.IsNullOrEmpty(InfoText))
			{
				FenveLin.MarkupElement span = FenveLin.MarkupElement.Span(InfoText, "font-weight:bold;");
				FenveLin.MarkupElement textCell = new MarkupElement(ElementType.td);
				textCell.Style = "margin-top:5;";
				textCell.Children.Add(span);

				FenveLin.MarkupElement firstLineRow = TableElementBuilder.Row(titleCell, textCell, TableElementBuilder.CellWithMoreMargin(""));
				table.Children.Add(firstLineRow);

			}
			else
			{
				FenveLin.MarkupElement firstLineRow = TableElementBuilder.Row(titleCell, TableElementBuilder.CellWithMoreMargin(""), TableElementBuilder.CellWithMoreMargin(""));
				table.Children.Add(firstLineRow);
			}

			if (this.Description != null)
			{
				// Each further short-text line gets its own row, with the text in the middle
				// column.
				foreach (string txt in Description.ShortTextOtherLines(parentInfo.LoadStats, dotNode, false))
				{
					FenveLin.MarkupElement otherLine = TableElementBuilder.Row(
						TableElementBuilder.Cell(""),
						TableElementBuilder.Cell(txt, "", "font-weight:bold;"),
						TableElementBuilder.Cell(""));
					otherLine.MarkupType = MarkupElementType.OutlineTextMulti;
					table.Children.Add(otherLine);
				}
			}


			// The "Nachtrag" row is added only for a non-empty CONo.
			if (!string.IsNullOrEmpty(this.CONo))
			{
				FenveLin.MarkupElement alterBidderStatusCell = null;
				alterBidderStatusCell = TableElementBuilder.Cell(string.Format("Nachtrag {0}", this.CONo), "margin-top:2;", "");
				FenveLin.MarkupElement firstNachtragRow = TableElementBuilder.Row(alterBidderStatusCell, TableElementBuilder.CellWithMargin(""), TableElementBuilder.CellWithMargin(""));
				firstNachtragRow.MarkupType = MarkupElementType.ItemType;
				table.Children.Add(firstNachtragRow);
			}


			// The catalog number row is added only when STLNumber gave a non-empty string.
			if (myDataClass.StlNumber != null && myDataClass.StlNumber.Length > 0)
			{
				FenveLin.MarkupElement firstLineRow = TableElementBuilder.Row(TableElementBuilder.CellWithMargin(""), TableElementBuilder.CellWithMargin(myDataClass.StlNumber), TableElementBuilder.CellWithMargin(""));
				firstLineRow.MarkupType = MarkupElementType.CtlgNo;
				table.Children.Add(firstLineRow);
			}

			// These three cells gather the long-text row under construction; the loop flushes them
			// on a row break and the code after the loop flushes the last one.
			FenveLin.MarkupElement textElement = new MarkupElement(ElementType.td);
			textElement.Style = "margin-top:2;";
			FenveLin.MarkupElement numberCell = TableElementBuilder.CellWithMargin("");
			FenveLin.MarkupElement priceCell = TableElementBuilder.CellWithMargin("");

			if (this.Description != null)
			{
				List<FenveLin.MarkupElement> markups = this.Description.MarkupElements(parentInfo);
				{
					// first line first!

					FenveLin.MarkupElement spn = FenveLin.MarkupElement.Span(myDataClass.Name, "font-weight:bold;");
					FenveLin.MarkupElement cell = new MarkupElement(ElementType.td);
					FenveLin.MarkupElement divE = new MarkupElement(ElementType.div);
					cell.Children.Add(divE);
					divE.Children.Add(spn);
					// The short-text markup and string reuse the node name, which is either the
					// first short-text part or the default "Hinweistext".
					myDataClass.ShortTextMarkup = divE;
					myDataClass.ShortTextString = myDataClass.Name;
					myDataClass.LongTextString = StringHelper.StringListFusion(this.Description.LongTextStrings(parentInfo.LoadStats, dotNode, tgspan.SuppressStrikeThrough.Warn));

					// LongTextMarkup is set only when there is more than one element; with zero or
					// one it stays unassigned.
					if (markups != null && markups.Count > 1)
					{
						myDataClass.LongTextMarkup = new MarkupElement(ElementType.Root);
						myDataClass.LongTextMarkup.Children.AddRange(markups);
					}


					// li counts the elements since the last flush; p and br start a new row only
					// when li is over 10. Example with 30 p elements: e11 flushes a row holding
					// e1–e10; li is reset to 0 and e11 goes into the new cell; e22 then flushes
					// e11–e21.
					int li = 0;

					// The starting types come from the first markup element, and the cell is typed
					// with them.
					EditableMarkupElementType myEditableMarkupType = markups.Count > 0 ? markups[0].EditableMarkupTypeRaw : EditableMarkupElementType.NotEditable;
					MarkupElementType myMarkupType = markups.Count > 0 ? markups[0].MarkupType : MarkupElementType.OutlineText;
					textElement.EditableMarkupType = myEditableMarkupType;
					textElement.MarkupType = myMarkupType;

					foreach (FenveLin.MarkupElement el in markups)
					{
						li++;
						bool needsNewRow = false;
						bool ignoreText = false;
						bool highLine = false;

						EditableMarkupElementType curEditableMarkupType = el.EditableMarkupTypeRaw;
						MarkupElementType curMarkupType = el.MarkupType;

						// A change of either type forces a flush. The cell about to be flushed
						// keeps the previous types, and only the new cell gets the current ones.
						if (myEditableMarkupType != curEditableMarkupType || myMarkupType != curMarkupType)
						{
							needsNewRow = true;
							// set previous values;
							textElement.EditableMarkupType = myEditableMarkupType;
							textElement.MarkupType = myMarkupType;
							// then current ones
							myEditableMarkupType = curEditableMarkupType;
							myMarkupType = curMarkupType;
						}


						// A page break always flushes. It is placed straight into tr between
						// tables and not into any cell.
						if (el.Type == ElementType.pbr)
						{
							needsNewRow = true;
							highLine = true;
							ignoreText = true;
						}
						else
						{
							if (li > 10)
							{
								switch (el.Type)
								{
									case ElementType.p:
										{
											needsNewRow = true;
										}
										break;
									case ElementType.br:
										{
											needsNewRow = true;
											// A br past the threshold flushes, and the same
											// element is then appended both to tr and to the new
											// cell.
											highLine = true;
										}
										break;
								}
							}
						}

						if (needsNewRow)
						{
							// A flush closes the current table into tr and starts a fresh table,
							// so tr gets one table per row group; the new number and price cells
							// use Cell rather than CellWithMargin.
							FenveLin.MarkupElement spn1 = TableElementBuilder.Row(numberCell, textElement, priceCell);
							spn1.EditableMarkupType = textElement.EditableMarkupTypeRaw;
							spn1.MarkupType = textElement.MarkupType;
							table.Children.Add(spn1);
							tr.Children.Add(table);
							textElement = new MarkupElement(ElementType.td); // dann einen neuen 
							textElement.EditableMarkupType = myEditableMarkupType;
							textElement.MarkupType = myMarkupType;
							numberCell = TableElementBuilder.Cell("");
							priceCell = TableElementBuilder.Cell("");
							table = TableElementBuilder.Table(TableElementBuilder.TableWidthRow(120, 0, 100));
							li = 0;
						}

						if (highLine)
						{
							tr.Children.Add(el);
						}

						if (!ignoreText)
						{
							textElement.Children.Add(el);
						}
					}

				}
			}

			// The last text row is always added, even without a description, so the final table
			// always ends with one (maybe empty) text row.
			FenveLin.MarkupElement lastline = TableElementBuilder.Row(numberCell, textElement, priceCell);
			lastline.EditableMarkupType = textElement.EditableMarkupTypeRaw;
			lastline.MarkupType = textElement.MarkupType;
			table.Children.Add(lastline);
			tr.Children.Add(table);

			// A description that wants merging makes the node an editable bidder-complement item
			// with one fillable item; it counts as open while the markup content is not valid.
			if (this.Description != null && this.Description.WantMerge(parentInfo))
			{
				myDataClass.Type = NodeType.OtherEditable;
				myDataClass.ContainedEditType = ContainsEditableMarkupElementType.ContainsEmptyBidderComplement;
				myDataClass.PosFlags |= DataClass.POS_FLAG_TYPE.BTE;
				myDataClass.OwnPrice = new PositionPrice(0, false);
				myDataClass.OwnFillableItems = 1;
				myDataClass.OwnPositions = 0;
				myDataClass.OwnOpenFillableItems = myDataClass.Markup.ContentIsValid ? 0 : 1;
			}
		}

		/// <summary>
		/// Returns a new remark with the separated description and the same ID and GUID. Returns
		/// null when there is no description or the description's Separate gives null. CONo and
		/// AlterBidStatus are not carried over.
		/// </summary>
		public tgRemark Separate(bool reduced)
		{
			tgRemark retValue = null;
			if (this.descriptionField != null)
			{
				tgDescription c = this.descriptionField.Separate(reduced);
				if (c != null)
				{
					retValue = new tgRemark();
					retValue.descriptionField = c;
					retValue.ID = this.ID;
					retValue.GUID = this.GUID;
				}
			}
			return retValue;
		}

		/// <summary>
		/// Merges only when both remarks have a description and both report WantMerge; the quoted
		/// label is handed to the description merge.
		/// </summary>
		public void Merge(tgRemark x84Item, LoadStatistics loadStatistics)
		{
			if (Description != null && x84Item.Description != null && Description.WantMerge(null) && x84Item.Description.WantMerge(null))
			{
				Description.Merge(x84Item.Description, loadStatistics, "\"Hinweistext\"");
			}
		}

		/// <summary>
		/// Returns null when there is no description.
		/// </summary>
		public string IdOfFirstBidderComplement()
		{
			string retValue = null;
			if (this.descriptionField != null)
			{
				retValue = this.descriptionField.IdOfFirstBidderComplement();
			}
			return retValue;
		}

		/// <summary>
		/// Returns null, not an empty list, when there is no description.
		/// </summary>
		public List<string> IdsOfBidderComplements()
		{
			List<string> retValue = null;
			if (this.descriptionField != null)
			{
				retValue = this.descriptionField.IdsOfBidderComplements();
			}
			return retValue;
		}

		/// <summary>
		/// False when there is no description; otherwise the description decides.
		/// </summary>
		public bool HasBidderComplement()
		{
			bool retValue = false;
			if (this.descriptionField != null)
			{
				retValue = this.descriptionField.HasBidderComplement();
			}
			return retValue;
		}

		/// <summary>
		/// False when there is no description; otherwise the description decides for the given id.
		/// </summary>
		public bool HasBidderComplement(string sID)
		{
			bool retValue = false;
			if (this.descriptionField != null)
			{
				retValue = this.descriptionField.HasBidderComplement(sID);
			}
			return retValue;
		}

		/// <summary>
		/// False when there is no description; otherwise the description decides for the given ids.
		/// </summary>
		public bool HasBidderComplements(List<string> sIDs)
		{
			bool retValue = false;
			if (this.Description != null)
			{
				retValue = this.Description.HasBidderComplements(sIDs);
			}
			return retValue;
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public int IndexDuringMerge
		{
			get;
			set;
		}

		/// <summary>
		/// Starts with no description, CO number or ID, the status Identical marked as not
		/// specified, and IndexDuringMerge at -1.
		/// </summary>
		public tgRemark()
		{
			this.descriptionField = null;
			this.cONoField = null;
			this.alterBidStatusField = tgAlterBidStatus.Identical;
			this.alterBidStatusFieldSpecified = false;
			this.idField = null;
			this.IndexDuringMerge = -1;
		}

		/// <summary>
		/// Builds a remark from a GAEB 90 node. The node is marked consumed, and the remark gets a
		/// fresh ID from BuildAwardUniqueID("").
		/// </summary>
		public tgRemark(GAEB90Node src, LoadStatistics loadStatistics)
			: this()
		{
			src.Consumed = true;
			this.Description = new tgDescription(src, loadStatistics);
			this.cONoField = null;
			this.alterBidStatusField = tgAlterBidStatus.Identical;
			this.alterBidStatusFieldSpecified = false;
			this.idField = tgGAEB.BuildAwardUniqueID("");
			this.IndexDuringMerge = -1;

			// A description that wants merging raises warning W2190, both in the general warning
			// list and in MessagesAward; the remark itself is still built.
			if (loadStatistics != null && Description != null && this.Description.WantMerge(null))
			{
				string wTxt = "Hinweistext enthält Bietertextergänzungen. Dies wird unter GAEB 90 nicht unterstützt";
				loadStatistics.AddWarning(wTxt);
				tMessageSource messageSource = new tMessageSource(null, this.ID);
				tMessage msg = new tMessage("W2190", "WinGAEB.GAEB90Import", "GAEB90Import", "tgRemark()", tMessage.Severity.Warning,
					"Hinweistext enthält Bietertextergänzungen", wTxt, messageSource);
				loadStatistics.MessagesAward.AddWarning(msg);
			}
		}

		/// <remarks/>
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

		/// <remarks/>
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

		/// <remarks/>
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

		/// <remarks/>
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
		/// <remarks/>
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
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string GUID { get; set; }

		/// <summary>
		/// Always adds one "HT" line. With Bieterangabe set it adds the short text plus the bidder
		/// complement lines. Otherwise it adds the short text, plus long-text lines when Langtext
		/// is set.
		/// </summary>
		public void GetExcelExport(ExportOrder toExport, LoadStatistics loadStatistics, ExcelExportData export)
		{
			tMessageSource messageSource = new tMessageSource(null, this.ID);

			if (this.Description != null)
			{
				if ((toExport.DetailsToExport & ExportType.Bieterangabe) == ExportType.Bieterangabe)
				{
					ExcelExportLine exportLine = new ExcelExportLine();
					exportLine.OZ = "HT";
					exportLine.Descr = "Hinweistext";
					exportLine.Text = StringHelper.StringListFusion(this.Description.ShortTextStrings(loadStatistics, messageSource));
					export.Add(exportLine);
					export.AddRange(this.Description.GetExcelExportBidderComplement(loadStatistics, messageSource));
				}
				else
				{
					ExcelExportLine exportLine = new ExcelExportLine();
					exportLine.OZ = "HT";
					exportLine.Descr = "Hinweistext";
					export.Add(exportLine);
					exportLine.Text = StringHelper.StringListFusion(this.Description.ShortTextStrings(loadStatistics, messageSource));

					if ((toExport.DetailsToExport & ExportType.Langtext) == ExportType.Langtext)
					{
						export.AddRange(this.Description.GetExcelExport(loadStatistics, messageSource));
					}
				}
			}
			else
			{
				// Without a description, only an empty "HT" line is written, and warning W2109
				// goes to both warning lists.
				ExcelExportLine exportLine = new ExcelExportLine();
				exportLine.OZ = "HT";
				exportLine.Descr = "Hinweistext";
				export.Add(exportLine);

				string msg = "Hinweistext ohne Beschreibung";
				tMessage warning = new tMessage("W2109", "GAEB_DA_XML.Convert", "GaebXmlData.tgRemark", "GetExcelExport",
					tMessage.Severity.Warning, "Hinweistext ohne Beschreibung", msg, messageSource);
				loadStatistics.AddWarning(msg);
				loadStatistics.MessagesAward.AddWarning(warning);
			}
		}

		/// <summary>
		/// Passes the complement lines to the description only when there are some and the
		/// description has a bidder complement. Every path returns ImportedDetail.None.
		/// </summary>
		public ImportedDetail ImportExcelLine(ExcelImportLine line, bool DA86OpenForEditing)
		{
			ImportedDetail retValue = ImportedDetail.None;
			if (line.ComplementLines != null && line.ComplementLines.Count > 0
				&& Description != null && Description.HasBidderComplement())
			{
				Description.Merge(line.ComplementLines);
			}
			return retValue;
		}

		/// <summary>
		/// Imports only when the line's substitute id names one of this remark's bidder complements
		/// and the line carries complement entries. Otherwise it returns false.
		/// </summary>
		public bool ImportDA90Line(DA90ImportLine line, LoadStatistics loadStatistics)
		{
			bool retValue = false;
			if (line.OzSubstituteID != null && this.HasBidderComplement(line.OzSubstituteID))
			{
				// line contains Bietertextergänzungen
				if (line.BidderComplement != null && line.BidderComplement.Count > 0 && this.Description != null)
				{
					retValue = this.Description.ImportDA90Line(line, loadStatistics);
				}
			}
			return retValue;
		}
		/// <summary>
		/// Emits a GAEB 90 remark node only when the description yields at least one bidder
		/// complement line; that node is flagged TB.
		/// </summary>
		public void GetD84Export(GAEB90ExportNode parent, LoadStatistics loadStatistics)
		{
			tMessageSource messageSource = new tMessageSource(null, ID);
			try
			{
				FenveLin.GAEB90ExportHinweistextNode tkle = new FenveLin.GAEB90ExportHinweistextNode();
				bool didAdd = false;

				if (this.Description != null && this.Description.HasBidderComplement())
				{

					List<TextComplementLine> bidderComplements = this.Description.BidderComplements(loadStatistics, messageSource);
					if (bidderComplements != null && bidderComplements.Count > 0)
					{
						tkle.TB = true;
						didAdd = true;

						foreach (TextComplementLine item in bidderComplements)
						{
							tkle.AddBidderComplementLine(item.Id, item.Content);
						}
					}
				}
				if (didAdd)
				{
					parent.AddChild(tkle);

					// An unspecified StL type counts as StLB. StLK sets STLK. Any other specified
					// type sets neither flag and no number.
					if (this.Description != null && this.Description.Item != null && this.Description.Item is tgStLNo)
					{
						tgStLNo stlItem = this.Description.Item as tgStLNo;
						if (stlItem.TypeSpecified)
						{
							if (stlItem.Type == tgStLNoType.StLB)
							{
								tkle.StLB = true;
								tkle.Stlnr = stlItem.Value;
							}
							else if (stlItem.Type == tgStLNoType.StLK)
							{
								tkle.STLK = true;
								tkle.Stlnr = stlItem.Value;
							}
						}
						else
						{
							tkle.StLB = true;
							tkle.Stlnr = stlItem.Value;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions are not rethrown: they are logged as fatal error E1133 in
				// MessagesQuote, and no further action follows.
				string ret = "Fehler beim Speichern eines Hinweistextes[nl]" + StringHelper.Message(ex);
				tMessage exw = new tMessage("E1133", "GAEB_DA_XML.Convert", "GaebXmlData.tgRemark", "GetD84Export",
					tMessage.Severity.Error, "Exception", ret, messageSource);
				loadStatistics.AddFatalError(ret, null);
				loadStatistics.MessagesQuote.AddError(exw);
			}
		}

		/// <summary>
		/// Builds a new remark holding only the reduced description and an ID; CONo and the status
		/// are not copied. The ID is kept when ConserveIDs is set, and is new otherwise.
		/// </summary>
		public tgRemark GetReducedXML(LoadStatistics loadStatistics, InfoClass parentInfo)
		{
			tgRemark ret = new tgRemark();
			tMessageSource messageSource = new tMessageSource(null, this.ID);
			try
			{

				if (this.Description != null)
				{
					ret.Description = this.descriptionField.GetReducedXML(loadStatistics, messageSource);
				}

				if (parentInfo.ConserveIDs)
				{
					ret.ID = this.ID;
				}
				else
				{
					ret.ID = tgGAEB.BuildAwardUniqueID("");
				}
			}
			catch (Exception e)
			{
				// On an exception, the remark built so far is still returned, after error E1134 is
				// logged.
				string Msg = StringHelper.Message(e);
				loadStatistics.AddFatalError(Msg, null);
				tMessage ex = new tMessage("E1134", "GAEB_DA_XML.Convert", "GaebXmlData.tgRemark", "GetReducedXML()",
					tMessage.Severity.Error, "Exception", Msg, messageSource);
				loadStatistics.MessagesAward.AddError(ex);
			}
			return ret;
		}

		/// <summary>
		/// The remark node is added to the group before it is filled, so it stays in the group even
		/// if filling throws.
		/// </summary>
		public void GetD83Export(GAEB90ExportLVGruppeNode lvGruppe, LoadStatistics loadStatistics)
		{
			tMessageSource messageSource = new tMessageSource(null, ID);
			try
			{
				FenveLin.GAEB90ExportHinweistextNode tkle = new FenveLin.GAEB90ExportHinweistextNode();
				lvGruppe.AddChild(tkle);

				if (this.Description != null)
				{
					tgTextComplementKind? txKind = null;
					txKind = this.Description.GetD83Export(tkle, loadStatistics, messageSource);
					if (txKind.HasValue)
					{
						// A Bidder kind sets TB and any other kind sets TA; no returned kind sets
						// neither.
						if (txKind.Value == tgTextComplementKind.Bidder)
						{
							tkle.TB = true;
						}
						else
						{
							tkle.TA = true;
						}
					}
				}

				if (this.Description != null && this.Description.Item != null && this.Description.Item is tgStLNo)
				{
					tgStLNo stlItem = this.Description.Item as tgStLNo;
					if (stlItem.TypeSpecified)
					{
						if (stlItem.Type == tgStLNoType.StLB)
						{
							tkle.StLB = true;
							tkle.Stlnr = stlItem.Value;
						}
						else if (stlItem.Type == tgStLNoType.StLK)
						{
							tkle.STLK = true;
							tkle.Stlnr = stlItem.Value;
						}
					}
					else
					{
						tkle.StLB = true;
						tkle.Stlnr = stlItem.Value;
					}
				}

			}
			catch (Exception x)
			{
				// Failures are logged as fatal error E1135 and are not rethrown.
				string Msg = "Fehler beim Speichern eines Hinweistextes[nl]" + StringHelper.Message(x);
				loadStatistics.AddFatalError(Msg, null);
				tMessage ex = new tMessage("E1135", "GAEB_DA_XML.Convert", "GaebXmlData.tgRemark", "GetD83Export()",
					tMessage.Severity.Error, "Exception", Msg, messageSource);
				loadStatistics.MessagesAward.AddError(ex);
			}
		}

		/// <summary>
		/// Uses BuildAwardUniqueNewID, unlike the GAEB 90 constructor and GetReducedXML, which call
		/// BuildAwardUniqueID("").
		/// </summary>
		public void SetNewId()
		{
			this.idField = tgGAEB.BuildAwardUniqueNewID();
		}

		/// <summary>
		/// Takes over only the other remark's ID and marks this remark as touched; the description
		/// is not merged here.
		/// </summary>
		public void MergeOrders(tgRemark x86, LoadStatistics loadStatistics)
		{
			this.ID = x86.ID;
			this.HasBeenTouched = true;
		}
		/// <summary>
		/// Clears the flag that MergeOrders sets.
		/// </summary>
		public void MarkItemsAsUntouched()
		{
			this.HasBeenTouched = false;
		}

		/// <summary>
		/// Hinweistexte sind null stehen
		/// </summary>
		/// <param name="loadStatistics"></param>
		public int ZeroPrices(LoadStatistics loadStatistics)
		{
			// Returns 1 when the description has valid content, after zeroing its prices, and 0
			// otherwise.
			int retValue = 0;
			if (this.Description != null && this.Description.HasValidContent())
			{
				retValue = 1;
				this.Description.ZeroPrices(loadStatistics);
			}
			return retValue;
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool HasBeenTouched { get; set; }
	}
}
