/*
 * Turns one performance description into every form the converter needs: the GAEB90 constructor
 * reads it from a node tree, UpdateTree renders it into the DataClass tree as markup tables, Merge
 * and ImportDA90Line copy bidder text complements into it, and GetReducedXML, GetReducedX84,
 * GetD83Export and GetD84Export write it out again. UpdateTree creates
 * _myBidderComplementTypeGroup and fills it with the position node and its text children.
 * UpdateTree and GetReducedXML record the number and ID in parentInfo's RefIDs and inverse maps.
 * ImportDA90Line first checks the line's number with HasPerfNo, which ignores surrounding spaces
 * and leading zeros on both sides.
 */
namespace GaebXmlData {
    using System;
    using System.Linq;
    using System.Xml.Serialization;
    using FenveLin.LoadStatistics;
    using FenveLin;
    using FenveLin.DataObjects;
    using System.Collections.Generic;
    using FenveLin.Import;

    public partial class tgPerfDescr : IXml2Tree, ILineImporter
    {

        /// <summary>
        /// Acts only when src has more than one child, so a null node, a null child list or a
        /// single child leaves every field at its language default. This constructor does not run
        /// the parameterless one, so AlterBidStatus is not set to Identical on those paths.
        /// </summary>
        public tgPerfDescr(GAEB90Node src, LoadStatistics loadStatistics)
        {
            if (src != null && src.Children != null && src.Children.Count > 1)
            {
                // The first child carries the number and the label, and it is read only when its
                // line type is "41". Any other line type leaves the fields unset, but the node is
                // still marked consumed below.
                GAEB90Node node = src.Children[0];
                if (node.LineType == "41")
                {
                    perfNoField = node.PerfDescrNo();
                    string descr = node.Name();
                    // The label is stored trimmed, and only when it is non-empty, so an empty name
                    // keeps PerfLbl null rather than "".
                    if (descr != null && descr.Length > 0)
                    { perfLblField = descr.Trim(); }
                    List<tgDescription> myDescrs = new List<tgDescription>();
                    // All children are scanned, the first one included, and each child of type
                    // Unterknoten becomes its own tgDescription in child order. If no child
                    // qualifies, Description ends up as an empty array, not null.
                    foreach (GAEB90Node child in src.Children)
                    {
                        if (child.Type == TNode.Unterknoten)
                        {
                            tgDescription d = new tgDescription(child, loadStatistics);
                            myDescrs.Add(d);
                        }
                    }
                    descriptionField = myDescrs.ToArray();
                    cONoField = null;
                    alterBidStatusField = tgAlterBidStatus.Identical;
                    alterBidStatusFieldSpecified = false;
                    // The ID is derived from the number, for example PerfNo "3" gives
                    // BuildAwardUniqueID("PerfNo.3"). The same scheme is used again in
                    // GetReducedXML when IDs are not conserved.
                    idField = tgGAEB.BuildAwardUniqueID("PerfNo." + PerfNo);
                }
                // Set whenever src had more than one child, even when the first child's line type
                // was not "41" and nothing was read.
                src.Consumed = true;
            }
        }

        /// <summary>
        /// Returns false when either number is null or empty, without touching the helper.
        /// Otherwise both sides are trimmed, passed through the same
        /// StringHelper.TrimStartZerosExceptTheLastOne call, and compared with ordinal string
        /// equality, so the match does not depend on outer spaces.
        /// </summary>
        public bool HasPerfNo(string otherNo)
        {
            bool res = false;
            if (!string.IsNullOrEmpty(PerfNo) && !string.IsNullOrEmpty(otherNo))
            {
                res = StringHelper.TrimStartZerosExceptTheLastOne(PerfNo.Trim()) == StringHelper.TrimStartZerosExceptTheLastOne(otherNo.Trim());
            }
            return res;
        }

        #region IXml2Tree Member

        /// <summary>
        /// Adds one position node under treeNode. Its markup holds an optional sort table, a head
        /// table with an optional CONo row and the label row, and one child text node per
        /// description. Along the way it registers this ID and PerfNo in parentInfo, overwrites
        /// parentInfo.ID, and rebuilds _myBidderComplementTypeGroup, replacing any group from an
        /// earlier call.
        /// </summary>
        public void UpdateTree(DataClass treeNode, InfoClass parentInfo)
        {
            DataClass dxp = new DataClass(parentInfo.VatRateCenter);
            dxp.SuppressContainerProperty = true;
            dxp.MyPerfDescr = this;
            dxp.GaebId = ID;
            tMessageSource source = new tMessageSource(null, ID);
            string font = "";
            // Only GAEB90 requests get the fixed-length font. The style string is appended to
            // every cell style below, so other request types add nothing.
            if (parentInfo.GaebTypeOfRequest == InfoClass.GAEBType.GAEB90)
            {
                font = "font-family:" + MarkupElement.FIXED_LENGTH_FONT + ";";
            }
            // For example, PerfNo "12" gives "Ausführungsbeschreibung 12". A null PerfNo
            // concatenates as empty and leaves just the word and a trailing space.
            string txtDescr = "Ausführungsbeschreibung " + PerfNo;
            dxp.Name = txtDescr;
            dxp.ElementType = DataElementType.Position;
            treeNode.AddChild(dxp);
            // Side effect on the caller's context: later users of parentInfo see this
            // description's ID, which may be null.
            parentInfo.ID = this.ID;

            string txtPerfLbl;
            // A missing label falls back to the generated heading. It then raises two plain
            // LoadStats warnings plus message W2213 in the award messages.
            if (!string.IsNullOrEmpty(PerfLbl))
            {
                txtPerfLbl = PerfLbl;
            }
            else
            {
                txtPerfLbl = txtDescr;
                parentInfo.LoadStats.AddWarning("Unvollständige Ausführungsbeschreibung");
                string msg = string.Format("In der Ausführungebeschreibung {0} fehlt das Pflichtelement <PerfLbl> (Bezeichnung).", PerfNo ?? "<Nummer unbekannt>");
                parentInfo.LoadStats.AddWarning(msg);
                tMessage message = new tMessage("W2213", "GAEB_DA_XML.Convert", "GaebXmlData.tgPerfDescr", "UpdateTree", "Warning", "Unvollständige Ausführungsbeschreibung", msg, source);
                parentInfo.LoadStats.MessagesAward.AddWarning(message);
            }

            // Without an ID, the shared key "noID" is used, so only the first ID-less description
            // lands in RefIDs. A PerfNo already present in the inverse map for the current lot
            // produces W2240 in either branch and leaves the existing entry in place.
            if (string.IsNullOrEmpty(this.ID))
            {
                if (!parentInfo.RefIDs.ContainsKey("noID")) { parentInfo.RefIDs.Add("noID", PerfNo); }
                if (!parentInfo.InverseRefIDsContainsKeyPerLot(PerfNo)) { parentInfo.InverseRefIDsAdd(PerfNo, "noID"); }
                else
                {
                    parentInfo.LoadStats.AddWarning("Wiederholte Ausführungsbeschreibungsnummer");
                    string msg = string.Format("Mehrere Ausführungsbeschreibungen mit identischer Nummer: PerfNo = {0}", this.PerfNo ?? "<Nummer unbekannt>");
                    parentInfo.LoadStats.AddWarning(msg);
                    tMessage message = new tMessage("W2240", "GAEB_DA_XML.Convert", "GaebXmlData.tgPerfDescr", "UpdateTree", "Warning", "Wiederholte Ausführungsbeschreibungsnummer", msg, null);
                    parentInfo.LoadStats.MessagesAward.AddWarning(message);
                }
            }
            else
            {
                if (!parentInfo.RefIDs.ContainsKey(ID)) { parentInfo.RefIDs.Add(ID, PerfNo); }
                if (!parentInfo.InverseRefIDsContainsKeyPerLot(PerfNo)) { parentInfo.InverseRefIDsAdd(PerfNo, ID); }
                else
                {
                    parentInfo.LoadStats.AddWarning("Wiederholte Ausführungsbeschreibungsnummer");
                    string msg = string.Format("Mehrere Ausführungsbeschreibungen mit identischer Nummer: PerfNo = {0}", this.PerfNo ?? "<Nummer unbekannt>");
                    parentInfo.LoadStats.AddWarning(msg);
                    tMessage message = new tMessage("W2240", "GAEB_DA_XML.Convert", "GaebXmlData.tgPerfDescr", "UpdateTree", "Warning", "Wiederholte Ausführungsbeschreibungsnummer", msg, source);
                    parentInfo.LoadStats.MessagesAward.AddWarning(message);
                }
            }
            MarkupElement root = new MarkupElement(ElementType.Root);
            dxp.Markup = root;
            // A fresh group is built on each call, and the position node is its first member.
            // Description nodes are then added either as plain members or, when they accept bidder
            // input, through AddSrc.
            this._myBidderComplementTypeGroup = new ContainsEditableMarkupElementGroup();
            this._myBidderComplementTypeGroup.Add(dxp);
            // The sort table with the generated heading is built only when a real label exists.
            // When the label is missing, the heading shows up through the label row instead, so it
            // is not printed twice.
            if (!string.IsNullOrEmpty(PerfLbl))
            {
                MarkupElement tblSort = TableElementBuilder.Table(TableElementBuilder.TableWidthRow(150, 0, 100));
                root.Children.Add(tblSort);

                MarkupElement rowSort = TableElementBuilder.Row
                   (TableElementBuilder.Cell(txtDescr, "margin-top:2;", font),
                    TableElementBuilder.CellWithMargin("")
                   ,
                    TableElementBuilder.CellWithMargin("")
                   );
                rowSort.MarkupType = MarkupElementType.ItemType;
                tblSort.Children.Add(rowSort);
            }

            // The head table is always added to root. It holds the CONo row first, when one
            // exists, and then the bold label row in the middle cell.
            MarkupElement tblHead = TableElementBuilder.Table(TableElementBuilder.TableWidthRow(120, 0, 100));

            if (!string.IsNullOrEmpty(this.CONo))
            {
                MarkupElement cellL = null;
                // The change-order number is printed as "Nachtrag {CONo}" in the left cell, for
                // example CONo "2" gives "Nachtrag 2".
                cellL = TableElementBuilder.Cell(string.Format("Nachtrag {0}", CONo), "margin-top:2;", font);

                MarkupElement row = TableElementBuilder.Row(
                  cellL,
                   TableElementBuilder.CellWithMargin(""),
                   TableElementBuilder.CellWithMargin(""));
                row.MarkupType = MarkupElementType.ItemType;
                tblHead.Children.Add(row);
            }
            root.Children.Add(tblHead);

            MarkupElement rowHead = TableElementBuilder.Row(
                   TableElementBuilder.CellWithMargin(""),
                   TableElementBuilder.Cell(txtPerfLbl, "margin-top:2;", "font-weight:bold;" + font),
                   TableElementBuilder.CellWithMargin("")
                  );
            tblHead.Children.Add(rowHead);

            // Each description becomes a Text child of the position node. A null Description skips
            // all of them and raises warning W2214 instead, while an empty array produces no
            // children and no warning.
            if (Description != null)
            {
                // The counter is appended to the ID as text: ID "P1" gives child IDs "P11", "P12"
                // and so on. A null ID gives "1", "2", and so on.
                int unsder = 1;
                foreach (tgDescription ttd in Description)
                {
                    DataClass dx = new DataClass(parentInfo.VatRateCenter);

                    string textText1 = ttd.ShortTextFirstLinePart1(parentInfo.LoadStats, source, false, false);
                    dx.Name = textText1;
                    dx.Type = NodeType.Text;
                    dx.ElementType = DataElementType.Position;
                    dxp.AddChild(dx);
                    dx.GaebId = ID + unsder++;
                    // The short text gets LoadStatistics.GetDummy() rather than
                    // parentInfo.LoadStats, while the long text below reports into
                    // parentInfo.LoadStats and warns on strike-through.
                    dx.ShortTextString = StringHelper.StringListFusion(ttd.ShortTextStrings(LoadStatistics.GetDummy(), source));
                    dx.LongTextString = StringHelper.StringListFusion(ttd.LongTextStrings(parentInfo.LoadStats, source, tgspan.SuppressStrikeThrough.Warn));

                    MarkupElement rootText = new MarkupElement(ElementType.Root);
                    dx.Markup = rootText;

                    // The first table of each description starts with a bold row holding the short
                    // text's first line and is marked CompleteText. Tables started after a split,
                    // further down, get neither.
                    MarkupElement tblHeadText = TableElementBuilder.Table(TableElementBuilder.TableWidthRow(120, 0, 100));
                    tblHeadText.MarkupType = MarkupElementType.CompleteText;

                    MarkupElement rowHeadText = TableElementBuilder.Row(
                        TableElementBuilder.CellWithMargin(""),
                        TableElementBuilder.Cell(textText1, "margin-top:2;", "font-weight:bold;" + font),
                        TableElementBuilder.CellWithMargin("")
                        );

                    tblHeadText.Children.Add(rowHeadText);

                    // StlNumber is written to the parent position node, not to dx, so with several
                    // descriptions the last one's value remains. The catalogue row is added only
                    // for a non-empty number.
                    dxp.StlNumber = ttd.STLNumber(parentInfo, source);
                    if (dxp.StlNumber != null && dxp.StlNumber.Length > 0)
                    {
                        MarkupElement stlNoRow = TableElementBuilder.Row(
                            TableElementBuilder.CellWithMargin(""),
                            TableElementBuilder.Cell(dxp.StlNumber, "margin-top:2;", "font-weight:bold;" + font),
                            TableElementBuilder.CellWithMargin("")
                            );
                        stlNoRow.MarkupType = MarkupElementType.CtlgNo;
                        tblHeadText.Children.Add(stlNoRow);
                    }

                    // This cell collects consecutive markup elements for one middle column.
                    // Whenever the loop below splits, the cell is closed into a row and a new one
                    // is started.
                    MarkupElement descrRowCols = new MarkupElement(ElementType.td);
                    descrRowCols.Style = "margin-top:2;";

                    MarkupElement leftTextCol = TableElementBuilder.CellWithMargin("");
                    MarkupElement rightTextCol = TableElementBuilder.CellWithMargin("");

                    List<MarkupElement> elems = ttd.MarkupElements(parentInfo);
                    int mecount = 0;
                    // The current run starts with the first element's editable and markup types.
                    // An empty list starts with NotEditable and None, and the loop is then
                    // skipped, leaving just one empty last row.
                    EditableMarkupElementType editableMarkupType = elems.Count>0?elems[0].EditableMarkupTypeRaw: EditableMarkupElementType.NotEditable;
                    MarkupElementType markupType = elems.Count>0?elems[0].MarkupType: MarkupElementType.None;
                    descrRowCols.EditableMarkupType = editableMarkupType;
                    descrRowCols.MarkupType = markupType;
                    foreach (MarkupElement me in elems)
                    {
                        mecount++;
                        bool copyRow = false;
                        bool copyNextElement = false;
                        bool skipThisElement = false;
                        EditableMarkupElementType codedType = me.EditableMarkupTypeRaw;
                        MarkupElementType codedMt = me.MarkupType;
                        // A change of either type closes the current run. The cell is stamped with
                        // the old run's types before it is flushed, and the new types are carried
                        // into the next cell. For example, elements typed A, A, B give one row of
                        // two A elements and a new cell starting with the B element.
                        if (editableMarkupType != codedType || markupType != codedMt)
                        {
                            copyRow = true;
                            descrRowCols.EditableMarkupType = editableMarkupType;
                            descrRowCols.MarkupType = markupType;
                            editableMarkupType = codedType;
                            markupType = codedMt;
                        }

                        //ich möchte gerne tabellen, absätze etc von td direkt unter body haben
                        if (me.Type == ElementType.pbr)
                        {
                            // A page break closes the current row, is placed directly under
                            // rootText between the tables instead of inside a cell, and resets the
                            // paragraph count.
                            copyRow = true;
                            skipThisElement = true;
                            copyNextElement = true;
                        }
                        else
                        {
                            // mecount counts elements since the last split, and it is reset to 0
                            // there. Once it exceeds ten, the next p starts a new row and is kept,
                            // while a br starts a new row and is dropped. Any other element type
                            // continues the row.
                            if (mecount > 10) //wir nehmen nur zehn Absätze, dann ist aber Schluss
                            {
                                switch (me.Type)
                                {
                                    case ElementType.p:
                                        copyRow = true;
                                        break;
                                    case ElementType.br:
                                        copyRow = true;
                                        skipThisElement = true;
                                        break;
                                }
                            }
                        }

                        // Flushing closes the row into the current table, attaches that table to
                        // rootText, and starts a new cell and a new table with no header row.
                        // Later side cells use Cell("") instead of CellWithMargin("").
                        if (copyRow)
                        {
                            MarkupElement textRow = TableElementBuilder.Row(
                                                            leftTextCol, descrRowCols, rightTextCol
                                                            );
                            textRow.EditableMarkupType = descrRowCols.EditableMarkupTypeRaw;
                            textRow.MarkupType = descrRowCols.MarkupType;
                            tblHeadText.Children.Add(textRow);
                            rootText.Children.Add(tblHeadText);
                            descrRowCols = new MarkupElement(ElementType.td);
                            descrRowCols.EditableMarkupType = editableMarkupType;
                            descrRowCols.MarkupType = markupType;
                            leftTextCol = TableElementBuilder.Cell("");
                            rightTextCol = TableElementBuilder.Cell("");
                            tblHeadText = TableElementBuilder.Table(TableElementBuilder.TableWidthRow(120, 0, 100)); //nur 1 Zeile
                            mecount = 0;
                        }

                        if (copyNextElement)
                        {
                            // Only a page break sets this flag, so only page-break elements are
                            // placed under rootText directly.
                            rootText.Children.Add(me);
                        }

                        if (!skipThisElement)
                        {
                            descrRowCols.Children.Add(me);
                        }
                    }
                    // The last row is always appended, even when its cell is empty, for example
                    // after a trailing page break or with no elements at all.
                    MarkupElement textRowLast = TableElementBuilder.Row(
                                                     leftTextCol, descrRowCols, rightTextCol
                                                    );
                    textRowLast.EditableMarkupType = descrRowCols.EditableMarkupTypeRaw;
                    textRowLast.MarkupType = descrRowCols.MarkupType;
                    tblHeadText.Children.Add(textRowLast);
                    rootText.Children.Add(tblHeadText);
                    // A description that accepts bidder input becomes an always-editable node with
                    // a zero own price and one fillable item. The item counts as open unless the
                    // built markup reports valid content, and the node is registered through
                    // AddSrc rather than Add.
                    if (ttd.WantMerge(parentInfo))
                    {
                        dx.Type = NodeType.OtherEditable;
                        dx.ContainedEditType = ContainsEditableMarkupElementType.ContainsEmptyBidderComplement;
                        dx.PosFlags |= DataClass.POS_FLAG_TYPE.BTE; // immer bearbeitbar
                        dx.OwnPrice = new PositionPrice(0, false, null);
                        dx.OwnFillableItems = 1;
                        dx.OwnPositions = 0;
                        dx.OwnOpenFillableItems = dx.Markup.ContentIsValid ? 0 : 1;
                        this._myBidderComplementTypeGroup.AddSrc(dx);
                    }
                    else
                    {
                        this._myBidderComplementTypeGroup.Add(dx);
                    }
                }

            }
            else
            {
                parentInfo.LoadStats.AddWarning("Unvollständige Ausführungsbeschreibung");
                    string msg = string.Format("In der Ausführungebeschreibung {0} fehlt das Pflichtelement <Description> (Textorgansation / Langtext).", PerfNo ?? "<Nummer unbekannt>");
                parentInfo.LoadStats.AddWarning(msg);
                tMessage message = new tMessage("W2214", "GAEB_DA_XML.Convert", "GaebXmlData.tgPerfDescr", "UpdateTree", "Warning", "Unvollständige Ausführungsbeschreibung", msg, source);
                parentInfo.LoadStats.MessagesAward.AddWarning(message);
            }
        }

        #endregion

        /// <summary>
        /// Copies bidder text complements from x84 into the matching complements of this
        /// description. x84 is dereferenced without a null check. Nothing happens, and no warning
        /// is raised, unless both sides have descriptions and this side has at least as many as
        /// x84.
        /// </summary>
        public void Merge(tgPerfDescr x84, LoadStatistics loadStatistics)
        {
            if (Description != null && x84.Description != null && Description.Length > 0 && x84.Description.Length > 0)
            {
                if (Description.Length >= x84.Description.Length)
                {
                    foreach (tgDescription pd in x84.Description)
                    {
                        // Only x84 descriptions that want merging and hold complete text are read.
                        // Their DetailTxt holds loose complements or formatted text with
                        // complements inside, and each kind is handled by its own branch below.
                        if (pd.WantMerge(null) && pd.Item1 != null)
                        {
                            tgCompleteText ct = pd.Item1 as tgCompleteText;
                            if (ct != null)
                            {
                                /* Komplette Ausführungsbeschreibung ist als Langtext vorhanden*/
                                foreach (object def in ct.DetailTxt)
                                {
                                    tgTextComplement type = def as tgTextComplement;
                                    if (type != null)
                                    {
                                        // Only complements of kind Bidder are merged; other
                                        // kinds are passed over without a warning.
                                        if (type.Kind == tgTextComplementKind.Bidder)
                                        {
                                            // The label is compared with ordinal ==. A loose
                                            // complement in this side, or a formatted text
                                            // reporting HasBidderComplement for the label, counts
                                            // as a target, and only the first target found
                                            // receives the merge.
                                            string markLbl = type.MarkLbl;
                                            bool mergedOk = false;
                                            /* Gehe alle Descriptions im Zielobjekt durch: */
                                            foreach (tgDescription x85d in Description)
                                            {
                                                if (x85d.WantMerge(null) && x85d.Item1 != null)
                                                {
                                                    tgCompleteText x85c = x85d.Item1 as tgCompleteText;
                                                    if (x85c != null)
                                                    {
                                                        foreach (object kgh in x85c.DetailTxt)
                                                        {
                                                            tgTextComplement x85e = kgh as tgTextComplement;
                                                            if (x85e != null)
                                                            {
                                                                if (x85e.Kind == tgTextComplementKind.Bidder && x85e.MarkLbl == markLbl)
                                                                {
                                                                    /* Gefunden. Nun mergen: */
                                                                    x85e.Merge(type, loadStatistics);
                                                                    mergedOk = true;
                                                                    // This break leaves only the DetailTxt loop. The
                                                                    // mergedOk check after it stops the walk over this
                                                                    // side's descriptions as well.
                                                                    break;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                tgFText x85fT1 = kgh as tgFText;
                                                                if (x85fT1 != null && x85fT1.WantMerge() &&
                                                                     x85fT1.HasBidderComplement(markLbl))
                                                                {
                                                                    x85fT1.Merge(type, false, loadStatistics);
                                                                    mergedOk = true;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        if (mergedOk)
                                                        {
                                                            break; /* Merge für diese Textergänzung erledigt. */
                                                        }
                                                    }
                                                }
                                            } /* Ende "Gehe alle Descriptions im Zielobjekt durch" */
                                            // An unmatched label gives warning W2107, named by
                                            // markLbl and by this side's PerfNo, or PerfLbl when
                                            // the number is null. The message source carries x84's
                                            // ID.
                                            if (!mergedOk)
                                            {
                                                loadStatistics.AddWarning("Zuordnung Textergänzung");
                                                string txtMessage = string.Format("Die zu importierende Textergänzung {0} zu Ausführungsbeschreibung {1} konnte nicht zugeordnet werden.", markLbl, this.PerfNo ?? this.PerfLbl ?? "<Nummer unbekannt>");
                                                loadStatistics.AddWarning(txtMessage);
                                                tMessageSource source = new tMessageSource(null, x84.ID);
                                                tMessage tm = new tMessage("W2107", "GAEB_DA_XML.Convert", "GaebXmlData.tgPerfDescr", "Merge(tgPerfDescr x84)", "Warning", "Zuordnung Textergänzung", txtMessage, source);
                                                loadStatistics.MessagesQuote.AddWarning(tm);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        /* Textteil mit Textergänzungen: */
                                        tgFText z91Formatted = def as tgFText;
                                        // A formatted text can carry several complements. Their
                                        // IDs are collected once and removed from the list as each
                                        // finds a target, so a label is merged at most once.
                                        if (z91Formatted != null && z91Formatted.WantMerge())
                                        {
                                            /* prüfe alle Textergänzungen zu tgFtext */
                                            List<string> compIds = z91Formatted.IdsOfBidderComplements();
                                            /* Gehe alle Descriptions im Zielobjekt durch: */
                                            foreach (tgDescription x85d in Description)
                                            {
                                                if (x85d.WantMerge(null) && x85d.Item1 != null)
                                                {
                                                    tgCompleteText x85c = x85d.Item1 as tgCompleteText;
                                                    if (x85c != null)
                                                    {
                                                        foreach (object kgh in x85c.DetailTxt)
                                                        {
                                                            tgTextComplement x85e = kgh as tgTextComplement;
                                                            tgTextComplement x85ee;
                                                            if (x85e != null)
                                                            {
                                                                if (x85e.Kind == tgTextComplementKind.Bidder && compIds.Contains(x85e.MarkLbl))
                                                                {
                                                                    /* Gefunden. Nun mergen: */
                                                                    x85ee = z91Formatted.GetBidderComplement(x85e.MarkLbl);
                                                                    if (x85ee == null)
                                                                    {
                                                                        // Returning to the DetailTxt loop here skips the
                                                                        // merge and leaves the ID in compIds, so it can
                                                                        // still be reported as unassigned below.
                                                                        continue; /* hier kann es eigentlich nicht vorkommen, dass x85ee null ist, weil compIds nur über das enthält, was in der x84 vorhanden ist*/
                                                                    }
                                                                    x85e.Merge(x85ee, loadStatistics);
                                                                    compIds.Remove(x85e.MarkLbl);
                                                                    if (compIds.Count == 0)
                                                                    {
                                                                        // This break leaves only the current DetailTxt. The
                                                                        // loop over descriptions has no break of its own, so
                                                                        // the remaining descriptions are still walked, but
                                                                        // they find nothing left to match.
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                tgFText x85fT1 = kgh as tgFText;
                                                                if (x85fT1 != null && x85fT1.WantMerge())
                                                                {
                                                                    // The loop runs over a snapshot because
                                                                    // compIds.Remove inside a foreach over the list
                                                                    // itself would throw InvalidOperationException.
                                                                    foreach (string s in compIds.ToArray())
                                                                    {
                                                                        if (x85fT1.HasBidderComplement(s))
                                                                        {
                                                                            /* Gefunden. Nun mergen: */
                                                                            tgTextComplement tc = z91Formatted.GetBidderComplement(s);
                                                                            if (tc != null)
                                                                            {
                                                                                x85fT1.Merge(tc, false, loadStatistics);
                                                                                compIds.Remove(s);
                                                                                if (compIds.Count == 0)
                                                                                {
                                                                                    break;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                    if (compIds.Count == 0)
                                                                    {
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // Only the first unassigned ID is named in the
                                            // message. For example, if "A" and "B" stay unmatched,
                                            // the single W2107 warning mentions "A" only.
                                            if (compIds.Count > 0)
                                            {
                                                loadStatistics.AddWarning("Zuordnung Textergänzung");
                                                string txtMessage = string.Format("Die zu importierende Textergänzung {0} zu Ausführungsbeschreibung {1} konnte nicht zugeordnet werden.", compIds[0], this.PerfNo ?? this.PerfLbl ?? "<Nummer unbekannt>");
                                                loadStatistics.AddWarning(txtMessage);
                                                tMessageSource source = new tMessageSource(null, x84.ID);
                                                tMessage tm = new tMessage("W2107", "GAEB_DA_XML.Convert", "GaebXmlData.tgPerfDescr", "Merge(tgPerfDescr x84)", "Warning", "Zuordnung Textergänzung", txtMessage, source);
                                                loadStatistics.MessagesQuote.AddWarning(tm);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Zeroes prices in every description with valid content. The result is a flag, not a
        /// count: three valid descriptions still give 1, and none or a null Description give 0.
        /// </summary>
        public int ZeroPrices(LoadStatistics loadStatistics)
        {
            int noPos = 0;
            if (Description != null && Description.Length > 0)
            {
                foreach (tgDescription x83d in Description)
                {
                    if (x83d.HasValidContent())
                    {
                        x83d.ZeroPrices(loadStatistics);
                        noPos = 1;
                    }
                }
            }
            return noPos;
        }

        #region DA90 Import

        public bool ImportDA90Line(DA90ImportLine line, LoadStatistics loadStatistics)
        {
            bool modified = false;
            // A line is only applied when its number matches this description's number. Each
            // bidder complement is then matched by its ID against Bidder complements on their
            // own; complements inside formatted text are not searched here.
            if (HasPerfNo(line.Ausnr))
            {
                if (Description != null && Description.Length > 0)
                {
                    if (line.BidderComplement != null && line.BidderComplement.Count > 0)
                    {
                        foreach (SingleBidderComplement bc in line.BidderComplement)
                        {
                            string txtNo = bc.ID;
                            bool mergedOk = false;
                            /* Gehe alle Descriptions im Zielobjekt durch: */
                            foreach (tgDescription x85d in Description)
                            {
                                // Only complete-text descriptions that want merging are searched,
                                // and within them only loose Bidder complements whose MarkLbl
                                // equals the complement ID.
                                if (x85d.WantMerge(null) && x85d.Item1 != null && x85d.Item1 is tgCompleteText)
                                {
                                    foreach (object kgh in (x85d.Item1 as tgCompleteText).DetailTxt)
                                    {
                                        if (kgh is tgTextComplement)
                                        {
                                            tgTextComplement x85e = kgh as tgTextComplement;
                                            if (x85e.Kind == tgTextComplementKind.Bidder && x85e.MarkLbl == txtNo)
                                            {
                                                /* Gefunden. Nun mergen: */
                                                modified |= x85e.ImportDA90Line(bc);
                                                mergedOk = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (mergedOk)
                                    {
                                        break; /* Merge für diese Textergänzung erledigt. */
                                    }
                                }
                            }
                            if (!mergedOk)
                            {
                                loadStatistics.AddWarning("Zuordnung Textergänzung");
                                string txtMessage = string.Format("Die zu importierende Textergänzung {0} zu Ausführungsbeschreibung {1} konnte nicht zugeordnet werden.", txtNo, this.PerfNo ?? this.PerfLbl ?? "<Nummer unbekannt>");
                                loadStatistics.AddWarning(txtMessage);
                                // This message source carries the import line number and no ID,
                                // unlike the Merge warnings, which point at x84's ID.
                                tMessageSource source = new tMessageSource(null, null);
                                source.LineNo = line.LineNo;
                                tMessage tm = new tMessage("W2107", "GAEB_DA_XML.Convert", "GaebXmlData.tgPerfDescr", "ImportDA90Line", "Warning", "Zuordnung Textergänzung", txtMessage, source);
                                loadStatistics.MessagesQuote.AddWarning(tm);
                            }
                        }
                    }
                }
            }
            return modified;
        }

        #endregion DA90Import

        #region Excel Import

        public ImportedDetail ImportExcelLine(ExcelImportLine line, bool DA86OpenForEditing)
        {
            return ImportedDetail.None;
        }

        #endregion Excel Import

        #region Merge

        /// <summary>
        /// Builds a new description holding only the non-null results of each description's
        /// Separate(false), keeping PerfNo, ID and a non-empty GUID. Label, CONo and bid status are
        /// not carried over. It returns null when Description is null or nothing separates.
        /// </summary>
        public tgPerfDescr Separate()
        {
            tgPerfDescr res = null;

            if (Description != null)
            {
                List<tgDescription> descrs = new List<tgDescription>();
                tgDescription s = null;
                foreach (tgDescription d in Description)
                {
                    s = d.Separate(false);
                    if (s != null)
                    {
                        descrs.Add(s);
                    }
                }
                if (descrs.Count > 0)
                {
                    res = new tgPerfDescr();
                    res.PerfNo = this.PerfNo;
                    res.ID = this.ID;
                    if (!string.IsNullOrEmpty(this.GUID))
                    {
                        res.GUID = this.GUID;
                    }
                    res.Description = descrs.ToArray();
                }
            }
            return res;
        }

        #endregion Merge

        #region Export

        public void GetExcelExport(ExportOrder toExport, LoadStatistics loadStatistics, ExcelExportData export)
        {
        }

        #endregion Export

        #region Reduce / Extend

        /// <summary>
        /// Folds every description into a copy of the first one as a remark. PerfLbl, if present,
        /// is passed to AddAsFirstShortTextLine before the generated heading, and the other
        /// descriptions are appended in order. With no descriptions, the remark gets no Description
        /// but still gets an ID.
        /// </summary>
        public tgRemark GetReducedXML(LoadStatistics loadStatistics, InfoClass parentInfo)
        {
            tgRemark newRemark = new tgRemark();
            try
            {
                if (this.descriptionField != null && this.descriptionField.Count() > 0)
                {
                    tgDescription newDesc = new tgDescription(this.descriptionField[0]);
                    string txtDescr = "Ausführungsbeschreibung " + this.PerfNo;
                    if (PerfLbl != null && PerfLbl.Length > 0)
                    {
                        newDesc.AddAsFirstShortTextLine(PerfLbl);
                    }
                    newDesc.AddAsFirstShortTextLine(txtDescr);
                    for (int i = 1; i < this.descriptionField.Count(); i++)
                    {
                        newDesc.Add(this.descriptionField[i]);
                    }
                    newRemark.Description = newDesc.GetReducedXML(loadStatistics, new tMessageSource(parentInfo.OZ, parentInfo.ID));
                }

                // Without ConserveIDs, the ID is rebuilt from the number in the same way as the
                // GAEB90 constructor, for example "PerfNo.3". newRemark.ID is set from this, but
                // the maps below still register this.ID.
                if (parentInfo.ConserveIDs)
                {
                    newRemark.ID = this.ID;
                }
                else
                {
                    newRemark.ID = tgGAEB.BuildAwardUniqueID("PerfNo." + this.PerfNo);
                }
                // The key is recorded only once; for example a second description without an ID
                // under "noID" keeps the entry of the first one.
                if (!parentInfo.RefIDs.ContainsKey(ID ?? "noID")) { parentInfo.RefIDs.Add(ID ?? "noID", PerfNo); }
                // Unlike UpdateTree, this checks the inverse map without the per-lot variant, and
                // a repeated PerfNo is passed over silently.
                if (!parentInfo.InverseRefIDsContainsKey(PerfNo))
                {
                    parentInfo.InverseRefIDsAdd(PerfNo, ID ?? "noID");
                }
            }
            catch (Exception e)
            {
                // Any exception becomes a fatal error plus message E1131. The remark built so far
                // is still returned rather than null.
                string txt = StringHelper.Message(e, 3);
                loadStatistics.AddFatalError(txt, null);
                FenveLin.LoadStatistics.tMessageSource source = new FenveLin.LoadStatistics.tMessageSource(parentInfo.OZ, parentInfo.ID);
                FenveLin.LoadStatistics.tMessage tEx = new FenveLin.LoadStatistics.tMessage("E1131", "GAEB_DA_XML.Convert", "GaebXmlData.tgPerfDescr", "GetReducedXML()", "Error", "Exception", txt, source);
                loadStatistics.MessagesAward.AddError(tEx);
            }
            return newRemark;
        }

        public void GetD83Export(GAEB90ExportLVGruppeNode parent, LoadStatistics loadStatistics)
        {
            try
            {
                // The export node is attached to parent before it is filled, so an exception in a
                // description's export leaves a partly filled node in place, and the error is only
                // logged.
                GAEB90ExportAusfuehrungsbeschreibungNode GaebPerfDesc = new GAEB90ExportAusfuehrungsbeschreibungNode();
                parent.AddChild(GaebPerfDesc);
                if (this.PerfNo != null) { GaebPerfDesc.Ausnr(this.PerfNo); }
                if (this.PerfLbl != null) { GaebPerfDesc.Ausbez(this.PerfLbl); }
                if (this.Description != null && this.Description.Count() > 0)
                {
                    foreach (tgDescription txtI in this.Description)
                    {
                        txtI.GetD83Export(GaebPerfDesc, loadStatistics, new tMessageSource(null, this.ID));
                    }
                }
            }
            catch (Exception e)
            {
                string txt = "Fehler beim Speichern der Ausführungsbeschreibung\"" + this.PerfNo + "\"[nl]" + StringHelper.Message(e, 3);
                loadStatistics.AddFatalError(txt, null);
                FenveLin.LoadStatistics.tMessageSource source = new FenveLin.LoadStatistics.tMessageSource(null, this.ID);
                FenveLin.LoadStatistics.tMessage tEx = new FenveLin.LoadStatistics.tMessage("E1132", "GAEB_DA_XML.Convert", "GaebXmlData.tgPerfDescr", "GetD83Export()", "Error", "Exception", txt, source);
                loadStatistics.MessagesAward.AddError(tEx);
            }
        }

        public void GetD84Export(GAEB90ExportNode parent, LoadStatistics loadStatistics)
        {
            try
            {
                // D84 output is written only when at least one description wants merging. Then
                // only those descriptions are exported, while number and label go out whenever
                // they are non-null.
                bool writePerfDescrAtAll = false;
                if (this.Description != null && this.Description.Count() > 0)
                {
                    foreach (tgDescription txtI in this.Description)
                    {
                        if (txtI.WantMerge(null))
                        {
                            writePerfDescrAtAll = true;
                            break;
                        }
                    }
                }
                if (writePerfDescrAtAll)
                {
                    GAEB90ExportAusfuehrungsbeschreibungNode GaebPerfDesc = new GAEB90ExportAusfuehrungsbeschreibungNode();
                    parent.AddChild(GaebPerfDesc);
                    if (this.PerfNo != null) { GaebPerfDesc.Ausnr(this.PerfNo); }
                    if (this.PerfLbl != null) { GaebPerfDesc.Ausbez(this.PerfLbl); }
                    if (this.Description != null && this.Description.Count() > 0)
                    {
                        foreach (tgDescription txtI in this.Description)
                        {
                            if (txtI.WantMerge(null))
                            {
                                txtI.GetD84Export(GaebPerfDesc, loadStatistics, new tMessageSource(null, this.ID));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string txt = "Fehler beim Speichern der Ausführungsbeschreibung\"" + this.PerfNo + "\"[nl]" + StringHelper.Message(e, 3);
                loadStatistics.AddFatalError(txt, null);
                FenveLin.LoadStatistics.tMessageSource source = new FenveLin.LoadStatistics.tMessageSource(null, this.ID);
                FenveLin.LoadStatistics.tMessage tEx = new FenveLin.LoadStatistics.tMessage("E1132", "GAEB_DA_XML.Convert", "GaebXmlData.tgPerfDescr", "GetD83Export()", "Error", "Exception", txt, source);
                loadStatistics.MessagesAward.AddError(tEx);
            }
        }

        public tgRemark GetReducedX84(LoadStatistics loadStatistics)
        {
            // The W2108 warning is raised on every call, before any description is looked at and
            // regardless of whether a remark is returned.
            string msg = "Fehler beim Speichern der Ausführungsbeschreibung\"" + this.PerfNo + "\"[nl]In einer reduzierten X83 darf es keine Ausführungsbeschreibung geben.";
            loadStatistics.AddWarning(msg);
            tMessageSource source = new tMessageSource(null, this.ID);
            tMessage tm = new tMessage("W2108", "GAEB_DA_XML.Convert", "GaebXmlData.tgPerfDescr", "GetReducedX84()", "Warning", "Fehler beim Speichern", msg, source);
            loadStatistics.MessagesQuote.AddWarning(tm);
            tgRemark res = null;
            if (this.descriptionField != null)
            {
                tgDescription[] descriptions = new tgDescription[this.descriptionField.Length];
                int x = 0;
                foreach (tgDescription d in this.descriptionField)
                {
                    tgDescription m = d.Separate(true);
                    if (m != null)
                    {
                        // Kept results are packed at the front and x counts them. For example,
                        // with descriptions a, b and c where b separates to null, the array
                        // becomes a', c', null and x is 2, so only a' and c' are combined.
                        descriptions[x++] = m;
                    }
                }
                // With no separated results the method returns null. Otherwise a copy of the first
                // result absorbs the others in order, as in GetReducedXML but without the heading
                // lines.
                if (x > 0)
                {
                    res = new tgRemark();
                    tgDescription newDesc = new tgDescription(descriptions[0]);
                    for (int i = 1; i < x; i++)
                    {
                        newDesc.Add(descriptions[i]);
                    }
                    res.Description = newDesc.GetReducedXML(loadStatistics, new tMessageSource(null, this.ID));
                }
            }
            return res;
        }

        #endregion Reduce / Extend

        public void SetNewId()
        {
            // The new ID does not depend on PerfNo, unlike the "PerfNo." scheme used on import.
            // GUID and all other fields are left unchanged.
            this.idField = tgGAEB.BuildAwardUniqueNewID();
        }
    }
}

#pragma warning restore 1591
