/*
 * Holds one sub-description of a GAEB item as an XML-serializable record: a number, a description,
 * an optional quantity with its unit, and a unit price with six price components. Each optional
 * value is paired with a flag that says whether it is present. The record is filled by the XML
 * serializer or by the constructor that reads a GAEB 90 node. It is then combined with other data
 * through Separate, the Merge overloads, MergeQuantities and ImportDA90Line. From there UpdateTree
 * turns it into a display tree node with table markup, GetExcelExport into spreadsheet rows, and
 * GetD83Export and GetD84Export into GAEB 90 sub-description nodes. Most text work goes to the
 * tgDescription instance, which nearly every method checks for null first.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using FenveLin.LoadStatistics;

namespace GaebXmlData
{
    /// <summary>
    /// The first attribute hides the type from editor code completion, and the second maps it as an
    /// XML type. ILineImporter ties it into the Excel and DA90 line imports further down.
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgSubDescr : ILineImporter
    {
        /// <summary>
        /// Most value fields below are followed by a bool partner ending in FieldSpecified. A value
        /// only counts as present while its flag is true, so code that copies or tests a value
        /// generally handles the flag along with it.
        /// </summary>
        private string subDNoField;
        private tgDescription descriptionField;
        private tgYes qtySpecField;
        private bool qtySpecFieldSpecified;
        private tgYes qtyTBDField;
        private bool qtyTBDFieldSpecified;
        private decimal qtyField;
        private bool qtyFieldSpecified;
        private string quField;
        private tgYesNo uPSpecField;
        private bool uPSpecFieldSpecified;
        private tgYesNo uPBkdnField;
        private bool uPBkdnFieldSpecified;
        /// <summary>
        /// Unit price; the six UPComp fields after it are its components, and every method treats
        /// them exactly like UP.
        /// </summary>
        private decimal upField;
        private bool upFieldSpecified;
        private decimal uPComp1Field;
        private bool uPComp1FieldSpecified;
        private decimal uPComp2Field;
        private bool uPComp2FieldSpecified;
        private decimal uPComp3Field;
        private bool uPComp3FieldSpecified;
        private decimal uPComp4Field;
        private bool uPComp4FieldSpecified;
        private decimal uPComp5Field;
        private bool uPComp5FieldSpecified;
        private decimal uPComp6Field;
        private bool uPComp6FieldSpecified;

        /// <summary>
        /// Builds a new, reduced record from this one and leaves this record unchanged. The copy
        /// keeps the number, the GUID, the unit price and its six components with their flags. Its
        /// description comes from Description.Separate, and the reduced argument is used only
        /// there. The quantity is kept only under the condition below. QU is set to null, and the
        /// QtySpec, QtyTBD, UPSpec and UPBkdn flags are cleared, so those elements are not
        /// serialized for the copy.
        /// </summary>
        public tgSubDescr Separate(bool reduced)
        {
            tgSubDescr res = new tgSubDescr();
            if (SubDNo != null) { res.SubDNo = SubDNo; }
            if (Description != null) { res.Description = Description.Separate(reduced); }
            // Stueckzahlen werden in der NP nicht angegeben ...
            res.qtySpecFieldSpecified = false;
            res.qtyTBDFieldSpecified = false;
            // Example: with QtyTBD flagged and Qty 5 flagged, the copy gets 5 flagged. With QtyTBD
            // unflagged, the copy has no quantity even if this record has one.
            if ((QtyTBDSpecified) && (QtySpecified)) { res.Qty = Qty; res.QtySpecified = true; }
            // ... und nicht differenziert
            res.QU = null;
            // zu NP gibt es keine Angabe in der NP ...
            res.uPSpecFieldSpecified = false;
            res.uPBkdnFieldSpecified = false;
            // ... wohl jedoch differenziert
            res.upField = this.upField;
            // Value and flag are copied together, so an unflagged zero stays absent in the copy
            // instead of turning into a specified 0.
            res.upFieldSpecified = this.upFieldSpecified;
            res.uPComp1Field = this.uPComp1Field;
            res.uPComp1FieldSpecified = this.uPComp1FieldSpecified;
            res.uPComp2Field = this.uPComp2Field;
            res.uPComp2FieldSpecified = this.uPComp2FieldSpecified;
            res.uPComp3Field = this.uPComp3Field;
            res.uPComp3FieldSpecified = this.uPComp3FieldSpecified;
            res.uPComp4Field = this.uPComp4Field;
            res.uPComp4FieldSpecified = this.uPComp4FieldSpecified;
            res.uPComp5Field = this.uPComp5Field;
            res.uPComp5FieldSpecified = this.uPComp5FieldSpecified;
            res.uPComp6Field = this.uPComp6Field;
            res.uPComp6FieldSpecified = this.uPComp6FieldSpecified;

            // The GUID is copied only when it is non-empty, otherwise the copy's GUID stays null.
            if (!String.IsNullOrEmpty(GUID)) { res.GUID = GUID; }

            return res;
        }

        /// <summary>
        /// Mergen für DA81
        /// </summary>
        /// <param name="x84"></param>
        /// <param name="loadStatistics"></param>
        /// <param name="sOZ"></param>
        public void Merge(tgSubDescr x84, LoadStatistics loadStatistics, string sOZ)
        {
            // x84 is dereferenced without a check, so callers must pass a non-null record.
            // Descriptions are merged only when both sides have one; if this record has no
            // description, x84's description is not taken over.
            if ((this.Description != null) && (x84.Description != null))
            {
                this.Description.Merge(x84.descriptionField, loadStatistics, sOZ); // Beim Mergen nie auf Gültigkeit Prüfen, dazu ist die Liste da.
            }

            // The quantity from x84 is adopted only when this record has its QtyTBD flag set.
            // Without that flag, a quantity in x84 is dropped.
            if ((qtyTBDFieldSpecified) && (x84.qtyFieldSpecified))
            {
                this.qtyField = x84.qtyField;
                this.qtyFieldSpecified = true;
            }

            // From here on, each unit price value that x84 flags overwrites this record's value
            // and sets the flag. A value x84 leaves unflagged never clears an existing one.
            // Example: this UPComp2 = 4.10 flagged and x84 UPComp2 unflagged keeps 4.10.
            if (x84.upFieldSpecified)
            {
                this.upField = x84.upField;
                this.upFieldSpecified = true;
            }

            if (x84.uPComp1FieldSpecified)
            {
                this.uPComp1Field = x84.uPComp1Field;
                this.uPComp1FieldSpecified = true;
            }

            if (x84.uPComp2FieldSpecified)
            {
                this.uPComp2Field = x84.uPComp2Field;
                this.uPComp2FieldSpecified = true;
            }

            if (x84.uPComp3FieldSpecified)
            {
                this.uPComp3Field = x84.uPComp3Field;
                this.uPComp3FieldSpecified = true;
            }
            if (x84.uPComp4FieldSpecified)
            {
                this.uPComp4Field = x84.uPComp4Field;
                this.uPComp4FieldSpecified = true;
            }
            if (x84.uPComp5FieldSpecified)
            {
                this.uPComp5Field = x84.uPComp5Field;
                this.uPComp5FieldSpecified = true;
            }

            if (x84.uPComp6FieldSpecified)
            {
                this.uPComp6Field = x84.uPComp6Field;
                this.uPComp6FieldSpecified = true;
            }
        }

        /// <summary>
        /// Merge der Bieterangaben.
        /// </summary>
        /// <param name="bieterangaben"></param>
        public void Merge(List<FenveLin.Bieterangabe> bieterangaben)
        {
            // A null list or a missing description makes this a no-op.
            if ((bieterangaben != null) && (this.Description != null))
            {
                this.Description.Merge(bieterangaben);
            }
        }

        public void MergeQuantities(tgSubDescr x86, LoadStatistics loadStatistics, string sOZ)
        {
            // Unlike Merge, this adopts x86's quantity whenever x86 flags one, whatever this
            // record's QtyTBD state is. All other values stay untouched. x86 must not be null.
            if (x86.QtySpecified)
            {
                this.Qty = x86.Qty;
                this.QtySpecified = true;
            }
        }

        public void UpdateTree(
            FenveLin.DataClass treeItem,
            FenveLin.InfoClass parentInfo,
            FenveLin.ContainsEditableMarkupElementGroup myGroup)
        {
            // Without a description, no child node is created and treeItem is left unchanged, not
            // even SuppressContainerProperty.
            if (Description == null) { return; }

            treeItem.SuppressContainerProperty = true;
            // Builds a new child node ud1 under treeItem. Its markup is a root element holding one
            // or more three-column tables: a header row, a bold name row, an optional catalogue
            // number row, an optional quantity row, then the description's markup spread over
            // middle-column cells. The node's type, flags, fillable counts and group membership
            // depend on UPSpec, QtyTBD and Description.WantMerge.
            FenveLin.DataClass ud1 = new FenveLin.DataClass(parentInfo.VatRateCenter)
            {
                GaebId = parentInfo.ID
            };

            // The name is computed once and reused for the node name, the bold table row and
            // ShortTextMarkup.
            string name = Description.ShortTextFirstLinePart1(parentInfo.LoadStats, new tMessageSource(parentInfo.OZ, this.SubDNo), false, false);
            ud1.Name = name;

            ud1.PosFlags |= FenveLin.DataClass.POS_FLAG_TYPE.SubDescription;
            ud1.Type = FenveLin.NodeType.Default;

            // Type precedence: a flagged UPSpec of Yes makes the node a Position. Otherwise it
            // stays Default until the WantMerge branch below turns it into OtherEditable or Text.
            // The QTD flag is set independently of the type.
            if ((UPSpecSpecified) && (this.UPSpec== tgYesNo.Yes)) { ud1.Type = FenveLin.NodeType.Position; }
            if ((QtyTBDSpecified) && (this.QtyTBD == tgYes.Yes)) { ud1.PosFlags |= FenveLin.DataClass.POS_FLAG_TYPE.QTD; }

            // A mergeable description marks the node as holding a bidder complement (BTE flag) and
            // registers it with AddSrc. Otherwise it is added to the group as plain text. Either
            // way, a null group is skipped.
            if (Description.WantMerge(parentInfo))
            {
                if (ud1.Type == FenveLin.NodeType.Default) { ud1.Type = FenveLin.NodeType.OtherEditable; }
                // ud1 was created above, so this reads its initial ContainedEditType. In the else
                // case, treeItem's raw value is combined by OR with the empty-bidder-complement
                // bit.
                if (ud1.ContainedEditType == FenveLin.ContainsEditableMarkupElementType.ContainsNoEditableMarkup)
                {
                    ud1.ContainedEditType = FenveLin.ContainsEditableMarkupElementType.ContainsEmptyBidderComplement;
                }
                else
                {
                    ud1.ContainedEditType = treeItem.ContainedEditTypeRaw
                        | FenveLin.ContainsEditableMarkupElementType.ContainsEmptyBidderComplement;
                }
                ud1.PosFlags |= FenveLin.DataClass.POS_FLAG_TYPE.BTE;
                if (myGroup != null) { myGroup.AddSrc(ud1); }
            }
            else
            {
                if (ud1.Type == FenveLin.NodeType.Default) { ud1.Type = FenveLin.NodeType.Text; }
                if (myGroup != null) { myGroup.Add(ud1); }
            }
            // The node is attached before its markup is built; the markup objects are filled in
            // afterwards on the same instances.
            treeItem.AddChild(ud1);

            FenveLin.MarkupElement mume1 = new FenveLin.MarkupElement(FenveLin.ElementType.Root);

            ud1.ElementType = FenveLin.DataElementType.Position;
            ud1.Markup = mume1;

            // Column widths 120, 0 and 100. Descriptive text goes into the middle column, and
            // every later table in the loop uses the same widths.
            FenveLin.MarkupElement tbl = FenveLin.DataObjects.TableElementBuilder.Table(new FenveLin.MarkupElement[]
                    {FenveLin.DataObjects.TableElementBuilder.TableWidthRow(new int[]{120,0,100})});

            FenveLin.MarkupElement ro = FenveLin.DataObjects.TableElementBuilder.Row(new FenveLin.MarkupElement[]
                    {
                        FenveLin.DataObjects.TableElementBuilder.CellWithMargin("Unterbeschreibung " + SubDNo),
                        FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""),
                        FenveLin.DataObjects.TableElementBuilder.CellWithMargin("")
                    });
            ro.MarkupType = FenveLin.MarkupElementType.CompleteText | FenveLin.MarkupElementType.ItemType;

            tbl.Children.Add(ro);

            FenveLin.MarkupElement rn = FenveLin.DataObjects.TableElementBuilder.Row(new FenveLin.MarkupElement[]
                    {
                        FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""),
                        FenveLin.DataObjects.TableElementBuilder.Cell(name, "margin-top:2;", "font-weight:bold;"),
                        FenveLin.DataObjects.TableElementBuilder.CellWithMargin("")
                    });
            rn.MarkupType = FenveLin.MarkupElementType.CompleteText;

            tbl.Children.Add(rn);

            // Stuecklistennummer
            ud1.StlNumber = Description.STLNumber(parentInfo, new tMessageSource((string)null, this.SubDNo));
            // The catalogue number row is added only for a non-null, non-empty number.
            if ((ud1.StlNumber != null) && (ud1.StlNumber.Length > 0))
            {
                FenveLin.MarkupElement rstl = FenveLin.DataObjects.TableElementBuilder.Row(new FenveLin.MarkupElement[]
                {
                    FenveLin.DataObjects.TableElementBuilder.CellWithMargin(""),
                    FenveLin.DataObjects.TableElementBuilder.Cell(ud1.StlNumber, "margin-top:2;", "font-weight:bold;"),
                    FenveLin.DataObjects.TableElementBuilder.CellWithMargin("")
                });
                rstl.MarkupType = FenveLin.MarkupElementType.CtlgNo;
                tbl.Children.Add(rstl);
            }

            // The quantity row needs QtySpec flagged and set to Yes, plus a flagged quantity. The
            // format uses the current culture. Under en-US, 1234.5 prints as "1,234.50" and 2.125
            // as "2.125", followed by the unit text.
            if ((qtySpecFieldSpecified) && (this.qtySpecField == tgYes.Yes) && (qtyFieldSpecified))
            {
                string sQ = String.Format("{0:#,##0.00#}", this.qtyField);
                FenveLin.MarkupElement rs = FenveLin.DataObjects.TableElementBuilder.Row(new FenveLin.MarkupElement[]
                        {
                            FenveLin.DataObjects.TableElementBuilder.Cell(""),
                            FenveLin.DataObjects.TableElementBuilder.Cell(sQ + "   " + this.QU + "   ","align:right;",""),
                            FenveLin.DataObjects.TableElementBuilder.Cell("")
                        });
                rs.MarkupType = FenveLin.MarkupElementType.CompleteText;
                tbl.Children.Add(rs);
            }

            // ltr is the middle cell that collects description elements. The blank cells flank it
            // when it is written out as a row.
            FenveLin.MarkupElement ltr = new FenveLin.MarkupElement(FenveLin.ElementType.td);
            ltr.Style = "margin-top:2;";
            FenveLin.MarkupElement blankTdLeft = FenveLin.DataObjects.TableElementBuilder.CellWithMargin("");
            FenveLin.MarkupElement blankTdRight = FenveLin.DataObjects.TableElementBuilder.CellWithMargin("");

            if (Description != null)
            {
                List<FenveLin.MarkupElement> temp = Description.MarkupElements(parentInfo);

                int lastIndex = 0;
                // Starting with the first element's types means the first element never triggers a
                // split. For an empty list the cell gets type 0 and markup type 1.
                FenveLin.EditableMarkupElementType lastType = (FenveLin.EditableMarkupElementType)(temp.Count > 0 ? (int)temp[0].EditableMarkupTypeRaw : 0);
                FenveLin.MarkupElementType lastMarkupType = (FenveLin.MarkupElementType)(temp.Count > 0 ? (int)temp[0].MarkupType : 1); // Default: case sensitive text
                ltr.EditableMarkupType = lastType;
                ltr.MarkupType = lastMarkupType;

                // Each element either goes into the current cell or first closes it. Closing
                // writes the cell as a row, appends the current table to the root and starts a
                // fresh cell and table. The counter lastIndex counts elements since the last
                // close.
                foreach (FenveLin.MarkupElement me in temp)
                {
                    lastIndex++;
                    bool appendType = false;
                    bool expand = false;
                    bool nosuchtr = false;
                    FenveLin.EditableMarkupElementType type = me.EditableMarkupTypeRaw;
                    FenveLin.MarkupElementType markupType = me.MarkupType;
                    // When the type changes, the old cell is stamped with the types gathered so
                    // far before it is closed. The fresh cell then starts with the new types, and
                    // the element goes into it.
                    if ((lastType != type) || (lastMarkupType != markupType))
                    {
                        appendType = true;
                        ltr.EditableMarkupType = lastType; // Den letztne akkumulierten Typ setzen ...
                        ltr.MarkupType = lastMarkupType;
                        lastType = type; // ... weil sich der Typ geaendert hat
                        lastMarkupType = markupType;
                    }
                    // A pbr element closes the current cell. It is then added directly to the root
                    // after the closed table, between two tables, and not into any cell.
                    if (me.Type == FenveLin.ElementType.pbr)
                    {
                        appendType = true;
                        nosuchtr = true;
                        expand = true;
                    }
                    else
                    {
                        // After more than 10 elements in a run, the next p or br closes the cell.
                        // A p becomes the first child of the new cell; a br only marks the split
                        // and is dropped. Example: the 11th element is a p, so the cell with
                        // elements 1 to 10 is written, lastIndex becomes 0, and the p opens the
                        // next cell.
                        if (lastIndex > 10)
                        {
                            switch (me.Type)
                            {
                                case FenveLin.ElementType.p:
                                    appendType = true;
                                    break;
                                case FenveLin.ElementType.br:
                                    appendType = true;
                                    nosuchtr = true;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    // The row takes the cell's types so the types set above survive on the row.
                    // After the first close, the blank side cells come from Cell rather than
                    // CellWithMargin, and new tables hold only the width row plus content rows.
                    if (appendType)
                    {
                        FenveLin.MarkupElement rd = FenveLin.DataObjects.TableElementBuilder.Row(new FenveLin.MarkupElement[]
                                                    { blankTdLeft, ltr, blankTdRight });

                        rd.EditableMarkupType = ltr.EditableMarkupTypeRaw;
                        rd.MarkupType = ltr.MarkupType;
                        tbl.Children.Add(rd);
                        mume1.Children.Add(tbl);
                        ltr = new FenveLin.MarkupElement(FenveLin.ElementType.td);
                        ltr.EditableMarkupType = lastType;
                        ltr.MarkupType = lastMarkupType; // Case Sensitve
                        blankTdLeft = FenveLin.DataObjects.TableElementBuilder.Cell("");
                        blankTdRight = FenveLin.DataObjects.TableElementBuilder.Cell("");
                        tbl = FenveLin.DataObjects.TableElementBuilder.Table(new FenveLin.MarkupElement[]
                    { FenveLin.DataObjects.TableElementBuilder.TableWidthRow(new int[]{120,0,100}) });
                        lastIndex = 0;
                    }
                    // This runs after the current table was appended to the root, so the pbr
                    // element follows it.
                    if (expand)
                    {
                        mume1.Children.Add(me);
                    }
                    if (!nosuchtr)
                    {
                        ltr.Children.Add(me);
                    }
                }

                // LongTextMarkup receives the cell still open after the loop.
                ud1.ShortTextMarkup = FenveLin.MarkupElement.Span(name);
                ud1.LongTextMarkup = ltr;
                if (Description != null)
                {
                    // Short text strings are gathered with the LoadStatistics from GetDummy, and
                    // long text strings with parentInfo.LoadStats and SuppressStrikeThrough.Warn.
                    // Each list is then fused into one string.
                    ud1.ShortTextString = StringHelper.StringListFusion(Description.ShortTextStrings(
                        FenveLin.LoadStatistics.LoadStatistics.GetDummy(),
                        new tMessageSource(parentInfo.OZ, (string)null)));
                    ud1.LongTextString = StringHelper.StringListFusion(Description.LongTextStrings(
                        parentInfo.LoadStats,
                        new tMessageSource(parentInfo.OZ, (string)null), tgspan.SuppressStrikeThrough.Warn));
                }
            }

            // Closes the last open cell and table. With an empty element list this yields one row
            // with an empty middle cell.
            FenveLin.MarkupElement rad = FenveLin.DataObjects.TableElementBuilder.Row(new FenveLin.MarkupElement[]
                    { blankTdLeft, ltr, blankTdRight});
            rad.EditableMarkupType = ltr.EditableMarkupTypeRaw;
            rad.MarkupType = ltr.MarkupType;

            tbl.Children.Add(rad);

            mume1.Children.Add(tbl);

            // A mergeable sub-description counts as one fillable item. It is also open when the
            // root markup reports ContentIsValid as false. Positions are counted as 0 in both
            // branches.
            if (Description.WantMerge(parentInfo))
            {
                ud1.OwnFillableItems = 1;
                ud1.OwnPositions = 0;
                ud1.OwnOpenFillableItems = (ud1.Markup.ContentIsValid ? 0 : 1);
            }
            else
            {
                ud1.OwnFillableItems = 0;
                ud1.OwnPositions = 0;
                ud1.OwnOpenFillableItems = 0;
            }
        }

        public string IdOfFirstBidderComplement()
        {
            string temp = null;
            // Returns null when there is no description.
            if (this.descriptionField != null)
            {
                temp = this.descriptionField.IdOfFirstBidderComplement();
            }
            return temp;
        }

        public bool HasBidderComplement()
        {
            string temp = null;
            if (this.descriptionField != null)
            {
                temp = this.descriptionField.IdOfFirstBidderComplement();
            }
            // True exactly when the description reports the id of a first bidder complement; false
            // without a description.
            return (temp != null);
        }

        public bool HasBidderComplement(string sID)
        {
            bool temp = false;
            if (this.descriptionField != null)
            {
                // Without a description the answer is false for any sID.
                temp = this.descriptionField.HasBidderComplement(sID);
            }
            return temp;
        }

        public FenveLin.ExcelExportData GetExcelExport(FenveLin.ExportOrder toExport,
            FenveLin.LoadStatistics.LoadStatistics loadStatistics,
            FenveLin.LoadStatistics.tMessageSource messageSource)
        {
            // The two export flags are tested independently. Long text rows come first, then
            // bidder complement rows, and both need a description.
            FenveLin.ExcelExportData result = new FenveLin.ExcelExportData();

            if ((toExport.DetailsToExport & FenveLin.ExportType.Langtext) == FenveLin.ExportType.Langtext)
            {
                if (this.Description != null)
                {
                    // The description's rows go through ReplaceDescription with "Langtextzeile"
                    // and "Unterbeschreibung" before being added.
                    result.AddRange(this.Description.GetExcelExport(loadStatistics, messageSource)
                        .ReplaceDescription("Langtextzeile", "Unterbeschreibung"));
                }
                else
                {
                    // A missing description adds warning W2096 to the general warnings and to the
                    // award messages, and contributes no rows.
                    string e = "Unterbeschreibung ohne Inhalt";
                    loadStatistics.AddWarning(e);
                    FenveLin.LoadStatistics.tMessage message = new FenveLin.LoadStatistics.tMessage("W2096",
                        "GAEB_DA_XML.Convert",
                        "GaebXmlData.tgSubDescr", // Path
                        "GetExcelExport()",
                        "Warning",
                        "Unterbeschreibung ohne Inhalt",
                        e,
                        messageSource);
                    loadStatistics.MessagesAward.AddWarning(message);
                }
            }
            if ((this.Description != null) && ((toExport.DetailsToExport & FenveLin.ExportType.Bieterangabe) != 0))
            {
                // With no description, this part adds nothing and raises no warning of its own.
                result.AddRange(Description.GetExcelExportBidderComplement(loadStatistics, messageSource));
            }
            return result;
        }

        public ImportedDetail ImportExcelLine(FenveLin.ExcelImportLine line, bool DA86OpenForEditing)
        {
            // Nothing is imported from Excel lines at this level; the result is
            // ImportedDetail.None for every line, and DA86OpenForEditing is not read.
            return ImportedDetail.None;
        }

        public bool ImportDA90Line(FenveLin.Import.DA90ImportLine line, FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            bool result = false;
            // A line applies only when it carries at least one bidder complement and its Ub,
            // trimmed, equals SubDNo as text. Example: Ub " 3 " matches SubDNo "3", but "03" does
            // not.
            if ((line.BidderComplement != null) && (line.BidderComplement.Count > 0) && (line.Ub!=null)
                && (line.Ub.Trim() == this.SubDNo))
            {
                if (this.descriptionField != null)
                {
                    // The result is false when the line does not match or there is no description,
                    // otherwise whatever the description's import reports.
                    result = this.descriptionField.ImportDA90Line(line, loadStatistics);
                }
            }
            return result;
        }

        public void GetD84Export(FenveLin.GAEB90ExportLVGruppeNode parent, LoadStatistics loadStatistics, string oz)
        {
            var lMsgSrc = new tMessageSource(oz, (string)null);
            try
            {
                FenveLin.GAEB90ExportUnterbeschreibungNode ub = new FenveLin.GAEB90ExportUnterbeschreibungNode();
                // The node is attached to parent before any value is set, so an exception further
                // down leaves a partly filled node in the tree.
                parent.AddChild(ub);
                ub.UB = this.subDNoField;
                // A quantity is written only when both QtyTBD and Qty are flagged. An oversized
                // value adds warning W2097, leaves ub.Quantity unset, and the export goes on with
                // the bidder complements.
                if ((this.QtyTBDSpecified) && (this.QtySpecified))
                {
                    if (this.Qty > 99999999.999m) // größte noch zulässige Zahl im GAEB DA 90
                    {
                        string s = string.Format("Die Stückzahl der Unterbeschreibung {0} von {1} ist zu groß für das GAEB 90 Dateiformat.",
                            this.subDNoField, this.Qty);
                        loadStatistics.AddWarning(s);
                        tMessage message = new tMessage("W2097",
                            "GAEB_DA_XML.Convert",
                            "GaebXmlData.tgSubDescr", // Path
                            "GetD84Export()",
                            "Warning",
                            "Stückzahl zu groß",
                            s,
                            lMsgSrc);
                        loadStatistics.MessagesAward.AddWarning(message);
                    }
                    else
                    {
                        ub.Quantity = this.Qty;
                    }
                }
                // Langtextkommentar im DA84
                if ((this.Description != null) && (this.Description.HasBidderComplement()))
                {
                    // Each bidder complement line from the description is copied to the node by
                    // its id and content, in list order.
                    List<TextComplementLine> bidderComplements = this.Description.BidderComplements(loadStatistics, lMsgSrc);
                    if ((bidderComplements != null) && (bidderComplements.Count > 0))
                    {
                        foreach (TextComplementLine bidderComplement in bidderComplements)
                        {
                            ub.AddBidderComplementLine(bidderComplement.Id, bidderComplement.Content);
                        }
                    }
                }

            }
            catch (Exception e) // Eroor darf nicht nach oben gehen
            {
                // Every exception is turned into a fatal error plus message E1126 in
                // MessagesQuote, and the method returns normally.
                string s = "Fehler beim Speichern der Unterbeschreibung\"" + this.subDNoField + "\"[n]"
                    + StringHelper.Message(e, 3);
                loadStatistics.AddFatalError(s, null);
                tMessage message = new tMessage("E1126",
                    "GAEB_DA_XML.Convert",
                    "GaebXmlData.tgSubDescr", // Path
                    "GetD84Export()",
                    "Error",
                    "Exception",
                    s,
                    lMsgSrc);
                loadStatistics.MessagesQuote.AddError(message);
            }
        }

        public tgTextComplementKind? GetD83Export(FenveLin.GAEB90ExportLVGruppeNode parent, LoadStatistics loadStatistics, string oz)
        {
            tgTextComplementKind? descriptionLevel = null;
            var lMsgSrc = new tMessageSource(oz, (string)null);
            try
            {
                // As in GetD84Export, the node joins parent before it is filled.
                FenveLin.GAEB90ExportUnterbeschreibungNode ub = new FenveLin.GAEB90ExportUnterbeschreibungNode();
                parent.AddChild(ub);
                ub.UB = this.subDNoField;
                bool allowQU = false;
                // Quantity rules when QtyTBD is unflagged: an oversized, zero or missing quantity
                // writes the marker -11111111 instead, and only a valid non-zero quantity is
                // written as itself. Example: Qty 12.5 writes 12.5, Qty 0 writes the marker. When
                // QtyTBD is flagged, QtyTbd is set and no quantity is written.
                if (!this.QtyTBDSpecified)
                {
                    if (this.QtySpecified)
                    {
                        if (this.Qty > 99999999.999m) // größte noch zulässige Zahl im GAEB DA 90
                        {
                            string s = string.Format("Die Stückzahl der Unterbeschreibung {0} von {1} ist zu groß für das GAEB 90 Dateiformat.",
                                this.subDNoField, this.Qty);
                            loadStatistics.AddWarning(s);
                            tMessage message = new tMessage("W2098",
                                "GAEB_DA_XML.Convert",
                                "GaebXmlData.tgSubDescr", // Path
                                "GetD83Export()",
                                "Warning",
                                "Stückzahl zu groß",
                                s,
                                lMsgSrc);
                            loadStatistics.MessagesAward.AddWarning(message);
                            // An oversized quantity adds warning W2098 and then gets the same
                            // marker as a zero or missing one.
                            ub.Quantity = -11111111;
                        }
                        else if (this.Qty == decimal.Zero)
                        { 
                            ub.Quantity = -11111111; // Mengenkennzeichnung für beibehalten
                        } 
                        else
                        {
                            ub.Quantity = this.Qty;
                            allowQU=true;
                        }
                    }
                    else
                    {
                        ub.Quantity = -11111111; // Mengenkennzeichnung für beibehalten
                    }
                }
                else
                {
                    ub.QtyTbd = true;
                }
                // The unit goes out only with a real quantity. Example: Qty 0 with QU "m" writes
                // the marker and no unit.
                if ((allowQU) && (this.QU != null))
                {
                    ub.QuantityUnit = this.QU;
                }
                if (this.Description != null)
                {
                    List<string> langtext = this.Description.ShortTextStrings(loadStatistics, lMsgSrc);
                    if (langtext!=null)
                    {
                        // The short text is rewrapped into chunks by StringListConversion with 70
                        // as the width argument. The loop keeps at most nine: after the ninth
                        // chunk is added, nChunks is 9 and the loop breaks.
                        List<string> chunks = StringHelper.StringListConversion(langtext, 70, loadStatistics);
                        int nChunks = 1;
                        foreach (string chunk in chunks)
                        {
                            ub.AddShortTextLine(chunk);
                            if (nChunks == 9)
                            {
                                break;
                            }
                            nChunks++;
                        }
                    }

                }
                if (this.Description != null)
                {
                    tgTextComplementKind? kind = null;
                    // A Bidder result sets TB, and any other non-null kind sets TA. A null result
                    // sets neither.
                    kind =this.Description.GetD83Export(ub, loadStatistics, lMsgSrc);
                    if (kind != null)
                    {
                        if (kind == tgTextComplementKind.Bidder)
                        {
                            ub.TB = true;
                        }
                        else
                        {
                            ub.TA = true;
                        }
                    }
                }
                // An StLB-typed number sets StLB, and an StLK-typed one sets STLK. An untyped
                // number is treated as StLB, and other types set no flag or number.
                if ((this.Description?.Item != null) && (this.Description.Item is tgStLNo))
                {
                    tgStLNo stlNo = this.Description.Item as tgStLNo;
                    if (stlNo.TypeSpecified)
                    {
                        if (stlNo.Type == tgStLNoType.StLB)
                        {
                            ub.StLB = true;
                            ub.Stlnr = stlNo.Value;
                        }
                        else if (stlNo.Type == tgStLNoType.StLK)
                        {
                            ub.STLK = true;
                            ub.Stlnr = stlNo.Value;
                        }
                    }
                    else
                    {
                        ub.StLB = true;
                        ub.Stlnr = stlNo.Value;
                    }
                }
            }
            catch (Exception e) // Eroor darf nicht nach oben gehen
            {
                // The error goes to MessagesAward as E1127, while GetD84Export records its error
                // in MessagesQuote.
                string s = "Fehler beim Speichern der Unterbeschreibung\"" + this.subDNoField + "\"[n]"
                    + StringHelper.Message(e, 3);
                loadStatistics.AddFatalError(s, null);
                tMessage message = new tMessage("E1127",
                    "GAEB_DA_XML.Convert",
                    "GaebXmlData.tgSubDescr", // Path
                    "GetD83Export()",
                    "Error",
                    "Exception",
                    s,
                    lMsgSrc);
                loadStatistics.MessagesAward.AddError(message);
            }
            return descriptionLevel;
        }

        /// <summary>
        /// The schema type is positiveInteger, but the value is kept as a string and compared as
        /// text in ImportDA90Line.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "positiveInteger")]
        public string SubDNo
        {
            get
            {
                return this.subDNoField;
            }
            set
            {
                this.subDNoField = value;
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

        public tgYes QtySpec
        {
            get
            {
                return this.qtySpecField;
            }
            set
            {
                this.qtySpecField = value;
            }
        }

        /// <summary>
        /// Follows the XmlSerializer convention for a property named after a member plus
        /// "Specified": it decides whether QtySpec is written, is set when QtySpec is read, and is
        /// itself ignored as an element. The other Specified properties below work the same way.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QtySpecSpecified
        {
            get
            {
                return this.qtySpecFieldSpecified;
            }
            set
            {
                this.qtySpecFieldSpecified = value;
            }
        }

        public tgYes QtyTBD
        {
            get
            {
                return this.qtyTBDField;
            }
            set
            {
                this.qtyTBDField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QtyTBDSpecified
        {
            get
            {
                return this.qtyTBDFieldSpecified;
            }
            set
            {
                this.qtyTBDFieldSpecified = value;
            }
        }

        public decimal Qty
        {
            get
            {
                return this.qtyField;
            }
            set
            {
                this.qtyField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QtySpecified
        {
            get
            {
                return this.qtyFieldSpecified;
            }
            set
            {
                this.qtyFieldSpecified = value;
            }
        }

        /// <summary>
        /// QU has no flag, so a null value means no unit.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string QU
        {
            get
            {
                return this.quField;
            }
            set
            {
                this.quField = value;
            }
        }

        public tgYesNo UPSpec
        {
            get
            {
                return this.uPSpecField;
            }
            set
            {
                this.uPSpecField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPSpecSpecified
        {
            get
            {
                return this.uPSpecFieldSpecified;
            }
            set
            {
                this.uPSpecFieldSpecified = value;
            }
        }

        public tgYesNo UPBkdn
        {
            get
            {
                return this.uPBkdnField;
            }
            set
            {
                this.uPBkdnField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPBkdnSpecified
        {
            get
            {
                return this.uPBkdnFieldSpecified;
            }
            set
            {
                this.uPBkdnFieldSpecified = value;
            }
        }

        /// <summary>
        /// Unit price; UPComp1 to UPComp6 below are its components, each with its own flag.
        /// </summary>
        public decimal UP
        {
            get
            {
                return this.upField;
            }
            set
            {
                this.upField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPSpecified
        {
            get
            {
                return this.upFieldSpecified;
            }
            set
            {
                this.upFieldSpecified = value;
            }
        }

        public decimal UPComp1
        {
            get
            {
                return this.uPComp1Field;
            }
            set
            {
                this.uPComp1Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPComp1Specified
        {
            get
            {
                return this.uPComp1FieldSpecified;
            }
            set
            {
                this.uPComp1FieldSpecified = value;
            }
        }

        public decimal UPComp2
        {
            get
            {
                return this.uPComp2Field;
            }
            set
            {
                this.uPComp2Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPComp2Specified
        {
            get
            {
                return this.uPComp2FieldSpecified;
            }
            set
            {
                this.uPComp2FieldSpecified = value;
            }
        }

        public decimal UPComp3
        {
            get
            {
                return this.uPComp3Field;
            }
            set
            {
                this.uPComp3Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPComp3Specified
        {
            get
            {
                return this.uPComp3FieldSpecified;
            }
            set
            {
                this.uPComp3FieldSpecified = value;
            }
        }

        public decimal UPComp4
        {
            get
            {
                return this.uPComp4Field;
            }
            set
            {
                this.uPComp4Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPComp4Specified
        {
            get
            {
                return this.uPComp4FieldSpecified;
            }
            set
            {
                this.uPComp4FieldSpecified = value;
            }
        }

        public decimal UPComp5
        {
            get
            {
                return this.uPComp5Field;
            }
            set
            {
                this.uPComp5Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPComp5Specified
        {
            get
            {
                return this.uPComp5FieldSpecified;
            }
            set
            {
                this.uPComp5FieldSpecified = value;
            }
        }

        public decimal UPComp6
        {
            get
            {
                return this.uPComp6Field;
            }
            set
            {
                this.uPComp6Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPComp6Specified
        {
            get
            {
                return this.uPComp6FieldSpecified;
            }
            set
            {
                this.uPComp6FieldSpecified = value;
            }
        }

        /// <summary>
        /// GUID is serialized as an XML attribute, not as a child element.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string GUID { get; set; }


        /// <summary>
        /// The parameterless constructor lets XmlSerializer create instances. Both enum values
        /// start as Yes with their flags false, so nothing is written for them until a flag is set.
        /// </summary>
        public tgSubDescr()
        {
            this.subDNoField = null;
            this.descriptionField = null;
            this.qtySpecField = tgYes.Yes;
            this.qtySpecFieldSpecified = false;
            this.qtyTBDField = tgYes.Yes;
            this.qtyTBDFieldSpecified = false;
            this.qtyField = default(decimal);
            this.qtyFieldSpecified = false;
            this.quField = null;
            this.uPSpecField = tgYesNo.Yes;
            this.uPSpecFieldSpecified = false;
            this.uPBkdnField = tgYesNo.Yes;
            this.uPBkdnFieldSpecified = false;
            this.upField = default(decimal);
            this.upFieldSpecified = false;
            this.uPComp1Field = default(decimal);
            this.uPComp1FieldSpecified = false;
            this.uPComp2Field = default(decimal);
            this.uPComp2FieldSpecified = false;
            this.uPComp3Field = default(decimal);
            this.uPComp3FieldSpecified = false;
            this.uPComp4Field = default(decimal);
            this.uPComp4FieldSpecified = false;
            this.uPComp5Field = default(decimal);
            this.uPComp5FieldSpecified = false;
            this.uPComp6Field = default(decimal);
            this.uPComp6FieldSpecified = false;
        }

        /// <summary>
        /// Reads a GAEB 90 node. The sub-description number and quantity come from the node's first
        /// child when it is a line of type "24"; otherwise they stay unset. The description is
        /// still built from the whole node in every case.
        /// </summary>
        public tgSubDescr(GAEBBuildInfo buildInfo, GAEB90Node node,
            FenveLin.LoadStatistics.LoadStatistics loadStatistics) : this()
        {
            if (node != null)
            {
                if (node.Children != null)
                {
                    // Children is only checked for null, so at least one child is expected.
                    GAEB90Node nod = node.Children[0];
                    if (nod.LineType == "24")
                    {
                        string sTemp = nod.SubDescrNo();
                        if (sTemp!=null)
                        {
                            // The number is stored trimmed, which lets ImportDA90Line compare it
                            // with a trimmed Ub.
                            this.subDNoField = sTemp.Trim();
                        }
                        sTemp = nod.Quantity();
                        // The raw quantity must be 11 characters and still 11 after removing
                        // leading blanks and dashes at either end. Example: "   00012500" is 11
                        // long but shrinks to 8 after TrimStart, so no quantity is read.
                        if ((sTemp != null) && (sTemp.Length == 11))
                        {
                            sTemp = sTemp.TrimStart();
                            sTemp = sTemp.Trim(new char[] { '-' });
                            if (sTemp.Length == 11)
                            {
                                try
                                {
                                    // The en-US culture fixes '.' as decimal separator for both
                                    // the FixedPointMask (built with 3) and the parse, whatever
                                    // the machine's culture.
                                    System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
                                    FenveLin.Import.FixedPointMask testMask =
                                        new FenveLin.Import.FixedPointMask(3, Convert.ToChar(culture.NumberFormat.NumberDecimalSeparator));
                                    sTemp = testMask.PrettyPrint(sTemp);
                                    // The flags are set before the parse can fail; the catch block
                                    // below resets them.
                                    this.qtySpecField = tgYes.Yes; // PFLICHT
                                    this.qtySpecFieldSpecified = true;
                                    this.qtyField = decimal.Parse(sTemp, System.Globalization.NumberStyles.Currency, culture);
                                    this.qtyFieldSpecified = true;
                                    sTemp = nod.QuantityUnit();
                                    if ((sTemp != null) && (sTemp.Length > 0))
                                    {
                                        sTemp = sTemp.Trim();
                                    }
                                    this.quField = sTemp;
                                }
                                catch (Exception e)
                                {
                                    // On any failure the quantity, its flags and the unit are
                                    // reset to the constructor defaults and the exception is
                                    // logged; construction continues.
                                    this.qtySpecField = tgYes.Yes;
                                    this.qtySpecFieldSpecified = false;
                                    this.qtyField = default(decimal);
                                    this.qtyFieldSpecified = false;
                                    this.quField = null;
                                    FenveLin.ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "tgSubDescr::tgSubDescr()", e);
                                }
                            }
                        }
                        // After a type "24" line, QtyTBD is left unflagged, so Merge will not
                        // adopt a quantity into this record and Separate keeps none.
                        this.qtyTBDField = tgYes.Yes;
                        this.qtyTBDFieldSpecified = false;
                    }
                }
            }
            // This runs also when node is null or its first child is not of type "24".
            this.descriptionField = new tgDescription(
                node,
                loadStatistics);
        }
    }
}
