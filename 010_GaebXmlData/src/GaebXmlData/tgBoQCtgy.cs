/*
 * Models one category level of a GAEB bill of quantities, mapped to XML by XmlSerializer, with its
 * label text, change-order, alternative-group and totals data and a nested body of further
 * categories or items. UpdateTree turns it into a display node with header tables and footer
 * totals and fills the parent's shared lookup maps, while BuildOZ derives the same OZ strings
 * without building a tree. Lookup, import and export methods compare against _oz and
 * _normalizedOz, so one of those two must have run first. Most operations delegate to BoQBody,
 * which gives a recursive walk of the whole hierarchy, and the Save/ReSave method pairs must be
 * called in matching order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace GaebXmlData
{
   using GaebXmlX31Data;
   using FenveLin;
   using FenveLin.DataObjects;
   using FenveLin.LoadStatistics;
   using FenveLin.Import;
   using FenveLin.Tools;
   using System.Linq;
   using LoadStatistics = FenveLin.LoadStatistics;

    /// <Description>Klasse tgBoQCtgy: einstufige Gliederung.
    /// </Description> 
  /// <nStdNummer>x83</nStdNummer>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  [XmlType]
  public class tgBoQCtgy : IXml2TreeEx, ILineImporter
  {
    /// <summary>
    /// Full dotted OZ of this category including its parents' parts. It is set by UpdateTree,
    /// BuildOZ, SetOz or the GAEB 90 constructor and stays null until then, so lookups and exports
    /// made earlier see no OZ.
    /// </summary>
    private string _oz;
    /// <summary>
    /// Same OZ with each part passed through StringHelper.TrimStartZerosExceptTheLastOne.
    /// GetObjectByOZ, ImportExcelLine and ImportDA90Line compare against this form, not against
    /// _oz.
    /// </summary>
    private string _normalizedOz;
    /// <summary>
    /// OZ text exactly as the GAEB 90 constructor read it. When it is set, GetGAEB90Export writes
    /// it instead of _oz, and GetD84Export writes only this value.
    /// </summary>
    private string _gaeb90RawOz;
    /// <summary>
    /// Group kind text for the Excel export. UpdateTree sets it for lots and normal groups and
    /// overrides it for ALNB base and alternative groups.
    /// </summary>
    private string _groupType;
    /// <summary>
    /// ALNB group number and serial number joined with a dot. Only UpdateTree sets it, and only for
    /// ALNB groups; the Excel export writes it.
    /// </summary>
    private string _groupNo;
    /// <summary>
    /// Counter shared by all instances that feeds IdHelper. It only grows while the process runs.
    /// </summary>
    private static int _idHelper = 0;
    /// <summary>
    /// Lot or standard, chosen in UpdateTree and passed on to the totals markup builders.
    /// </summary>
    private tgTotals.TotalType _totalType;
    private tgMLText lblTxField;
    private tgCPVCode[] cPVCodeField;
    private string cONoField;
    private tgCOStatus cOStatusField;
    /// <summary>
    /// Like the other ...Specified fields, this tells whether the optional value beside it is
    /// present. The value alone can't tell, because the constructor gives every value a default.
    /// </summary>
    private bool cOStatusFieldSpecified;
    private string aLNBGroupNoField;
    private string aLNBSerNoField;
    private tgAccepted acceptedField;
    private bool acceptedFieldSpecified;
    private tgYesNo notApplBoQField;
    private bool notApplBoQFieldSpecified;
    private tgCtlgAssign[] ctlgAssignField;
    /// <summary>
    /// Nested categories or items. Almost every method recurses through it, and null means there is
    /// nothing below this category.
    /// </summary>
    private tgBoQBody boQBodyField;
    /// <summary>
    /// Totals of this category. UpdateTree creates it if it is missing, and SaveTotals clears it
    /// for a while.
    /// </summary>
    private tgTotals totalsField;
    /// <summary>
    /// Holds Totals while SaveTotals has cleared it; ReSaveTotals puts it back and empties this
    /// field.
    /// </summary>
    private tgTotals totalsBackup;
    private tgAlterBidStatus alterBidStatusField;
    private bool alterBidStatusFieldSpecified;
    /// <summary>
    /// XML ID attribute. UpdateTree fills it from IdHelper when it is missing; SetNewId and
    /// MergeOrders replace it.
    /// </summary>
    private string idField;
    private string rNoPartField;
    private string rLotNoField;
    /// <summary>
    /// RNoPart as it was before SaveLotNo replaced it with LotNo. It is only meaningful while
    /// tmpNoPartFieldWritten is true.
    /// </summary>
    private string tmpNoPartField;
    /// <summary>
    /// Guards ReSaveLotNo so that RNoPart is restored only after SaveLotNo has really changed it.
    /// </summary>
    private bool tmpNoPartFieldWritten;

    /// <summary>
    /// Each read returns a new "ID_Helper_n" string and advances the shared counter, so reading it
    /// twice gives two different IDs.
    /// </summary>
    private static string IdHelper { get { return string.Format("ID_Helper_{0}", _idHelper++); } }

    /// <summary>
    /// Adds a display node for this category under treeNode and fills its header markup with
    /// number, label, change-order, not-applicable and alternative-group notes. It then recurses
    /// into BoQBody, builds the footer totals, and records ID, price, OZ and short text in the
    /// parent's lookup maps. A child InfoClass carries the OZ prefix and the alternative and bid
    /// up/down flags down to the body.
    /// </summary>
    public void UpdateTree(DataClass treeNode, InfoClass parentInfo, bool bTrailerExtra, bool bMarkHeader)
    {
        // Extra CSS appended to every header cell style. It stays empty unless the document is
        // GAEB 90.
        string strFontStyle = "";

        // Wenn es ein X90 Dokument ist dann setze die Schriftart in proportionale Schrift um
        if (parentInfo.GaebTypeOfRequest == InfoClass.GAEBType.GAEB90)
        {
            // Only GAEB 90 documents get MarkupElement.FIXED_LENGTH_FONT in their header cells.
            strFontStyle = string.Concat("font-family:", MarkupElement.FIXED_LENGTH_FONT, ";");
        }

      DataClass newNode = new DataClass(parentInfo.VatRateCenter);
      newNode.Type = NodeType.Node;
      newNode.ContainedEditType = ContainsEditableMarkupElementType.ContainsNoEditableMarkupIsHeader;
      treeNode.AddChild(newNode);

      newNode.ElementType = DataElementType.Structure; // top level children are Lots or LV Group

      string strPrefix = "";
      string strPostfix = "";
      // Reset on each call, so the lot or standard type comes only from the node's current
      // position and lot flag.
      _totalType = tgTotals.TotalType.standard;
      string rNoPart = RNoPart ?? "";

      // A level-2 node in a document whose top level is lots is treated as a lot. Its header gets
      // a "Los " prefix and a ":" suffix, and RNoPart and LotNo are filled from each other when
      // one of them is missing.
      if (newNode.Level == 2 && parentInfo.TopLevelAreLots)
      {
          // this node is a Los
          _totalType = tgTotals.TotalType.lot;
          strPrefix = "Los ";
          strPostfix = ":";
          // lot should have a RNoPart, but just in case
          if (rNoPart.Length == 0)
          {
              rNoPart = LotNo ?? "";
          }
          else if (string.IsNullOrEmpty(LotNo))
          {
              // Writes back into the LotNo property, so later calls such as the InfoClass
              // constructor, ContainsOz and GetObjectByOZ see the lot number taken from RNoPart.
              LotNo = rNoPart;
          }

          // Keeps a copy of the totals as loaded, made only once. Later edits of Totals don't
          // change it, and the tGaebLot conversion reports it as the read totals.
          if (TotalsFromLoaded8x == null && Totals != null)
          {
              TotalsFromLoaded8x = new tgTotals(Totals);
          }
      }

      // Example: a lot with RNoPart "1" and label "Rohbau" is named "Los 1: Rohbau", and a normal
      // group with RNoPart "02" is named "02 Rohbau".
      newNode.Name = strPrefix + rNoPart + strPostfix + " " + CategoryName;

      _groupType = (_totalType == tgTotals.TotalType.lot) ? "LV-Gruppe Los" : "LV-Gruppe Normalgruppe";

        // Child info for the body. It inherits the parent's OZ prefix, which the following block
        // extends with this category's part.
        InfoClass info = new InfoClass(parentInfo, LotNo);

        if (!string.IsNullOrEmpty(RNoPart))
        {
            // At the top, the OZ is just RNoPart. Deeper levels append "." and RNoPart to the
            // inherited prefix, for example prefix "01" and RNoPart "02" give "01.02".
            if (info.OzPart == "")
            {
                _oz = info.OzPart = RNoPart;
                _normalizedOz = info.NormalizedOzPart = StringHelper.TrimStartZerosExceptTheLastOne(RNoPart.Trim());
            }
            else
            {
                _oz = info.OzPart += "." + RNoPart;
                _normalizedOz = info.NormalizedOzPart += "." + StringHelper.TrimStartZerosExceptTheLastOne(RNoPart.Trim());
            }
            // _allOzs is reached through parentInfo, so an OZ that occurs again is reported as an
            // error and not stored a second time.
            if (parentInfo._allOzs.Contains(_oz))
            {
                string message = string.Format("Gliederung mit Ordnungszahl '{0}' kommt im LV mehrfach vor", _oz);
                parentInfo.LoadStats.AddWarning(message);
                LoadStatistics.tMessageSource messageSource = new LoadStatistics.tMessageSource(_oz, null);
                LoadStatistics.tMessage aMessageAward = new LoadStatistics.tMessage("E1189", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQCtgy", "UpdateTree()", "Error", "Gliederung doppelt", message, messageSource);
                parentInfo.LoadStats.MessagesAward.AddError(aMessageAward);
            }
            else
            {
                // chapter has an OZ and hasn't been seen yet so store it
                parentInfo._allOzs.Add(_oz);
            }
        }
        else if (string.IsNullOrEmpty(LotNo))
        {
            // A category with neither RNoPart nor LotNo gets an empty OZ and is reported. A lot
            // that has only a LotNo takes neither branch and keeps whatever _oz held before.
            _oz = _normalizedOz = "";
            // flag an error and message
            string message = "Fehler im GAEB-Format: LV Teil ohne Ordnungszahl gefunden. Dies kann zu Problemen in der Zuordnung führen!";
            parentInfo.LoadStats.AddWarning(message);
            LoadStatistics.tMessageSource messageSource = new LoadStatistics.tMessageSource(null, ID);
            LoadStatistics.tMessage aMessageAward = new LoadStatistics.tMessage("E1201", "GAEB_DA_XML.Convert", "GaebXmlData.tgRemark", "GetD83Export()", "Error", "LV Teil ohne Ordnungszahl", message, messageSource);
            parentInfo.LoadStats.MessagesAward.AddError(aMessageAward);

        }

        // The OZ is attached to the node even when it is empty.
        newNode.Oz = _oz;

        // For each entry in the Lot, there can only be ONE top level chapter with a page break!
        bool insertPageBreak = false;
        // The first top-level chapter clears FirstTopLevelItemFlag in parentInfo. Later chapters
        // therefore never get the hidden page-break sibling; in a lot document they get an inline
        // break instead.
        bool isFirstTopLevelChapter = false;

        // if this chapter is a child of Lots and the top level are lots
        if (newNode.Level == 2 && parentInfo.TopLevelAreLots)
        {
            insertPageBreak = true;
            if (parentInfo.FirstTopLevelItemFlag)
            {
                isFirstTopLevelChapter = true;
                parentInfo.FirstTopLevelItemFlag = false;
            }
            else
            {
                isFirstTopLevelChapter = false;
            }
        }
        else
         // if this chapter is at the top and the top level are chapters
        if (newNode.Level == 2 && parentInfo.FirstTopLevelItemFlag)
        {
            // Without lots, only the first level-2 chapter enters here. Later level-2 chapters get
            // no page break at all, because the flag is already cleared.
            insertPageBreak = true;
            isFirstTopLevelChapter = true;
            parentInfo.FirstTopLevelItemFlag = false;
        }

        // When both flags are true, the first top-level chapter gets a separate invisible preface
        // node that holds only a page break, and no break in its own markup.
        if ((insertPageBreak) & isFirstTopLevelChapter)
        {
            DataClass pageBreakNode = new DataClass(parentInfo.VatRateCenter);
            pageBreakNode.Name = "Page Break";
            pageBreakNode.Visible = false;
            pageBreakNode.ElementType = DataElementType.Preface;
            // inserted one before the last one, often a summary sheet in front of this
            treeNode.AddChildBeforeLast(pageBreakNode);

            MarkupElement pageBreakRootElement = new MarkupElement(ElementType.Root);
            pageBreakNode.Markup = pageBreakRootElement;

            MarkupElement pbr = new MarkupElement(ElementType.pbr);
            pbr.MarkupType = MarkupElementType.CompleteTextUnswitched;
            pageBreakRootElement.Children.Add(pbr);
        }

        // Header markup is built in this order: an optional page break, then three tables for
        // label text, for change-order and not-applicable notes, and for bid up/down or
        // alternative-group notes.
        MarkupElement rootElement = new MarkupElement(ElementType.Root);
        newNode.Markup = rootElement;

        // if this chapter not the first of the pair of lots and chapters which follow
        // each other, then insert a page break html element
        if (insertPageBreak && !isFirstTopLevelChapter)
        {
            // In a lot document, every later top-level chapter starts with a page break inside its
            // own header.
            MarkupElement pbr = new MarkupElement(ElementType.pbr);
            pbr.MarkupType = MarkupElementType.CompleteText;
            rootElement.Children.Add(pbr);
        }

        // Each of the three tables starts with a three-cell width row, and every row added below
        // also has three cells to match.
        MarkupElement tableWithDescription = TableElementBuilder.Table(TableElementBuilder.TableWidthRow(120, 0, 100));
        MarkupElement tableWithId = TableElementBuilder.Table(TableElementBuilder.TableWidthRow(200, 0, 100));
        MarkupElement tableWithPrice = TableElementBuilder.Table(TableElementBuilder.TableWidthRow(120, 0, 100));
        tableWithDescription.Style = "margin-top:5;";

        rootElement.Children.Add(tableWithDescription);
        rootElement.Children.Add(tableWithId);
        rootElement.Children.Add(tableWithPrice);

        // Descendants are marked as part of an up/down category only in the bid up/down state, and
        // only if this category sets BidUpDownReqSpecified.
        if ((ParserGlobals.Instance.CurrentState == State.UpDownBid) && BidUpDownReqSpecified)
        {
            // general bid up / down specification for required bids
            info.PartOfUpDownBoqCtgy = true;
        }
            

        // Label lines without empty ones and without "<br>". The fused string becomes the node's
        // short text and later the short-text entry in parentInfo.
        List<string> containedText = FullCategoryName(parentInfo.LoadStats);

        newNode.ShortTextString = StringHelper.StringListFusion(containedText);

        // handling of text
        if ((containedText != null) && (containedText.Count > 0))
        {
            bool firstLine = true;
            // The first line gets the OZ cell, with the lot prefix, plus the bold label. The
            // following lines leave the OZ cell empty and are marked for wrapping.
            foreach (string lText in containedText)
            {
                if (firstLine)
                {
                    // Uses the full dotted OZ, not just RNoPart. A lot without an OZ falls back to
                    // its LotNo.
                    string rNoPart2 = _oz ?? "";
                    // if this is a top level chapter and it's a lot then it might not have an RNoPart
                    if (newNode.Level == 2
                        && parentInfo.TopLevelAreLots
                        && rNoPart2.Length == 0)
                    {
                        // chapter without part so use the Lot number instead
                        rNoPart2 = LotNo ?? "";
                    }
                    firstLine = false;
                    MarkupElement line1 = TableElementBuilder.Row(
                        TableElementBuilder.Cell(strPrefix + rNoPart2, null, "font-weight:bold;" + strFontStyle),
                        TableElementBuilder.Cell(lText, null, "font-weight:bold;" + strFontStyle),
                        TableElementBuilder.Cell(""));

                    tableWithDescription.Children.Add(line1);   
                }
                else
                {
                    MarkupElement lineSpare = TableElementBuilder.Row(
                        TableElementBuilder.Cell(""),
                        TableElementBuilder.Cell(lText, null, "font-weight:bold;" + strFontStyle),
                        TableElementBuilder.Cell(""));
                    // if the text is over several lines then we need to wrap them to avoid clipping by PDF renderer
                    lineSpare.MarkupType = MarkupElementType.OutlineTextMulti;
                    tableWithDescription.Children.Add(lineSpare);
                }
            }
        }
        else
        {
            // if there is no text, then there is nothing to wrap so output line as is
            MarkupElement lineSpare = TableElementBuilder.Row(
                                                        TableElementBuilder.Cell(_oz, null, "font-weight:bold;" + strFontStyle),
                                                        TableElementBuilder.Cell(""),
                                                        TableElementBuilder.Cell(""));
            tableWithDescription.Children.Add(lineSpare);
        }

        // Dies anzeigen bei Category die ein CONo hat
        if (!string.IsNullOrEmpty(CONo))
        {
            // category is a back order
            MarkupElement line2 = null;
            string message = string.Format("Gliederung {0} ist als Nachtrag gekennzeichnet", _oz);
            parentInfo.LoadStats.AddWarning(message);
            LoadStatistics.tMessageSource messageSource = new LoadStatistics.tMessageSource(_oz, null);
            LoadStatistics.tMessage aMessageAward = new LoadStatistics.tMessage("I3033", "GAEB_DA_XML.Convert", "GaebXmlData.tgItem", "UpdateTree()", "Information", "Gliederung als Nachtrag gekennzeichnet", message, messageSource);
            parentInfo.LoadStats.MessagesAward.AddInfo(aMessageAward);
            if (COStatusSpecified)
            {
                line2 = TableElementBuilder.Cell(string.Format("Nachtrag {0}, Status {1}", CONo, EnumConverter.GermanTranslation(this.COStatusEnum)), "margin-top:2;", strFontStyle);
            }
            else
            {
                line2 = TableElementBuilder.Cell(string.Format("Nachtrag {0}", CONo), "margin-top:2;", strFontStyle);
            }

            MarkupElement line3 = TableElementBuilder.Row(
                            line2,
                            TableElementBuilder.CellWithMargin(""),
                            TableElementBuilder.CellWithMargin(""));
            line3.MarkupType = MarkupElementType.ItemType;
            tableWithId.Children.Add(line3);
        }

        // Wenn NotApplBoQ==Yes ist dann entfällt diese Gliederung
        if (NotApplBoQSpecified && (NotApplBoQ == tgYesNo.Yes))
        {
            // category is not applicable
            string message = string.Format("Gliederung {0} ist als entfällt gekennzeichnet", _oz);
            parentInfo.LoadStats.AddWarning(message);
            LoadStatistics.tMessageSource messageSource = new LoadStatistics.tMessageSource(_oz, null);
            LoadStatistics.tMessage aMessageAward = new LoadStatistics.tMessage("I3035", "GAEB_DA_XML.Convert", "GaebXmlData.tgItem", "UpdateTree()", "Information", "Gliederung entfällt ", message, messageSource);
            parentInfo.LoadStats.MessagesAward.AddInfo(aMessageAward);

            MarkupElement line2 = TableElementBuilder.Cell("Gliederung entfällt", "margin-top:2;", strFontStyle);

            MarkupElement line3 = TableElementBuilder.Row(
                            line2,
                            TableElementBuilder.CellWithMargin(""),
                            TableElementBuilder.CellWithMargin(""));
            line3.MarkupType = MarkupElementType.ItemType;
            tableWithId.Children.Add(line3);
        }


        // Totals is created here when it is missing, so the totals markup below never sees null.
        if (Totals == null)
        {
            Totals = new tgTotals();
        }

        // This is for part of lot for bidding up or down
        if ((info.PartOfUpDownBoqCtgy) && _totalType == tgTotals.TotalType.lot)
        {
            tableWithPrice.Children.AddRange(Totals.MarkupElementsBidUpDown(newNode, info, this._totalType, "", strFontStyle, true));
            newNode.ContainedEditType = ContainsEditableMarkupElementType.ContainsEmptyPrice;
            newNode.OwnFillableItems = 1;
            newNode.OwnOpenFillableItems = (newNode.Markup.ContentIsValid) ? 0 : 1;
        }

        // report "Gruppe A ist ein Alternativ zur Hauptgruppe B" if ALNBGroupNo is set
        if (!string.IsNullOrEmpty(this.ALNBGroupNo) && !string.IsNullOrEmpty(this.ALNBSerNo))
        {
            string theMessage = null;
            if (this.ALNBSerNo == "0")
            {
                theMessage = string.Format("Grundgruppe {0}.{1}", this.ALNBGroupNo, this.ALNBSerNo);
                _groupType = "LV-Gruppe Grundgruppe";
                _groupNo = string.Format("{0}.{1}", this.ALNBGroupNo, this.ALNBSerNo);
            }
            else
            {
                theMessage = string.Format("Alternativgruppe {0}.{1} zu {0}.0", this.ALNBGroupNo, this.ALNBSerNo);
                _groupType = "LV-Gruppe Alternativgruppe";
                _groupNo = string.Format("{0}.{1}", this.ALNBGroupNo, this.ALNBSerNo);
                string message = string.Format("Die LV-Gruppe {0} ist eine Alternativgruppe", _oz);
                LoadStatistics.tMessageSource messageSource = new LoadStatistics.tMessageSource(_oz, null);
                LoadStatistics.tMessage aMessageAward = new LoadStatistics.tMessage("I3022", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQCtgy", "UpdateTree", "Info", "Alternativgruppe", message, messageSource);
                parentInfo.LoadStats.MessagesAward.AddInfo(aMessageAward);
                // set alternative for all children (as written in gaeb norm!)
                info.PartOfAlternativeBoqCtgy = true;
            }

            {
                // The note goes into the third table, after any bid up/down totals added above.
                MarkupElement line2 = TableElementBuilder.Cell(theMessage, "margin-top:2;", strFontStyle);

                MarkupElement line3 = TableElementBuilder.Row(
                                line2,
                                TableElementBuilder.CellWithMargin(""),
                                TableElementBuilder.CellWithMargin(""));
                line3.MarkupType = MarkupElementType.ItemType;

                tableWithPrice.Children.Add(line3);
            }
        }

        // Set when the body is missing or has no items, so the empty-group info is logged after
        // the point where the recursion would have run.
        bool MarkContentAsInvalid = false;

        // recursive step
        if ((BoQBody != null) && (BoQBody.Items != null) && (BoQBody.Items.Length > 0))
        {
            // Recursion: the body adds its child nodes under newNode using the extended info, so
            // the children inherit this category's OZ prefix and flags.
            BoQBody.UpdateTree(newNode, info, bTrailerExtra, bMarkHeader);
        }
        else
        {
            // Empty Category
            MarkContentAsInvalid = true;
        }

        if (MarkContentAsInvalid)
        {
            // Reported only as information; the empty category stays in the tree.
            string message = string.Format("Die LV-Gruppe {0} ist leer", _oz);
            parentInfo.LoadStats.AddInfo("Leere LV-Gruppe", message);
            LoadStatistics.tMessageSource messageSource = new LoadStatistics.tMessageSource(_oz, null);
            LoadStatistics.tMessage aMessageAward = new LoadStatistics.tMessage("I3037", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQCtgy", "UpdateTree()", "Info", "Leere LV-Gruppe", message, messageSource);
            parentInfo.LoadStats.MessagesAward.AddInfo(aMessageAward);
        }

        // Footer markup is built after the recursion, so by then the children exist under newNode.
        // It uses the Totals object ensured above.
        MarkupElement footerElement = new MarkupElement(ElementType.Root);
        newNode.FooterMarkup = footerElement;
        footerElement.Children.AddRange(Totals.MarkupElements(newNode, info, null, this._totalType));

        // A category without an ID gets a generated one, which from then on is also its XML ID
        // attribute.
        if (string.IsNullOrEmpty(this.ID))
        {
            this.ID = IdHelper;
        }

        // If one of these Add calls throws, for example for an ID that is already present, the
        // catch swallows it. Entries added before the throw stay in place, and the tree build goes
        // on.
        try
        {
            parentInfo.RefIDPositionPrices.Add(this.ID, newNode.OwnPrice);
            parentInfo.RefIDPositionOZs.Add(this.ID, this._oz);
            parentInfo.RefIDPositionShortTexts.Add(this.ID, newNode.ShortTextString);
        }
        catch (Exception)
        {
            // Hier werden möglicherweise doppelte Einträge verhindert.
        }
    }

    /// <summary>
    /// Trailer building is left entirely to the body; a category without a body adds nothing.
    /// </summary>
    public void UpdateTreeTrailer(DataClass treeNode, InfoClass parentInfo)
    {
        if (BoQBody != null)
        {
            BoQBody.UpdateTreeTrailer(treeNode, parentInfo);
        }
    }

    /// <summary>
    /// False when there is no body; otherwise the body decides.
    /// </summary>
    public bool HasTrailer()
    {
        bool result = false;

        if (BoQBody != null)
        {
            result = BoQBody.HasTrailer();
        }

        return result;
    }

    /// <summary>
    /// Merges a matching category from x84 data. The bodies are merged recursively, then this
    /// category's totals are replaced by a copy of the x84 totals, which is also kept as the loaded
    /// totals.
    /// </summary>
    public void Merge(tgBoQCtgy x84, LoadStatistics.LoadStatistics loadStatistics)
    {
        if ((boQBodyField != null) && (x84.boQBodyField != null))
        {
            boQBodyField.Merge(x84.boQBodyField, loadStatistics);
        }
        // Totals are taken from the x84 side even when the bodies couldn't be merged because one
        // of them is missing.
        if (x84.Totals != null)
        {
            this.Totals = new tgTotals(x84.Totals);
            this.TotalsFromLoaded8x = new tgTotals(this.Totals);
        }
    }

    /// <summary>
    /// Only quantities are merged; totals stay as they are. Nothing happens if either body is
    /// missing.
    /// </summary>
    public void MergeQuantities(tgBoQCtgy x86, LoadStatistics.LoadStatistics loadStatistics)
    {
        if ((boQBodyField != null) && (x86.boQBodyField != null))
        {
            boQBodyField.MergeQuantities(x86.boQBodyField, loadStatistics);
        }
    }

    public void MergeOrders(tgBoQCtgy x86original, LoadStatistics.LoadStatistics loadStatistics)
    {
        // Marks this category as matched by the order merge, so UntouchedItemsWarning won't treat
        // it as new.
        HasBeenTouched = true;
        if (this.BoQBody != null && x86original.BoQBody != null)
        {
            BoQBody.MergeOrders(x86original.BoQBody, loadStatistics);
        }
        // The ID of the matching original category replaces this one's, even when the bodies
        // couldn't be merged.
        ID = x86original.ID;
    }

    /// <summary>
    /// Copies the category for a bill, keeping label, change-order, alternative, acceptance and
    /// not-applicable data. It returns null when there is no body or the body yields nothing, so
    /// empty branches drop out of the bill.
    /// </summary>
    public tgBoQCtgy GetX86Bill()
    {
      tgBoQCtgy ret93 = new tgBoQCtgy();

      ret93.lblTxField = new tgMLText(lblTxField);
      // Btitle not in x83
      ret93.cONoField = this.cONoField;
      ret93.cOStatusField = this.cOStatusField;
      ret93.cOStatusFieldSpecified = this.cOStatusFieldSpecified;
      ret93.aLNBGroupNoField = this.aLNBGroupNoField;
      ret93.aLNBSerNoField = this.aLNBSerNoField;
      ret93.acceptedField = this.acceptedField;
      ret93.acceptedFieldSpecified = this.acceptedFieldSpecified;
      ret93.notApplBoQField = this.notApplBoQField;
      ret93.notApplBoQFieldSpecified = this.notApplBoQFieldSpecified;
      // Catalog assignments are shared by reference with the source, not copied.
      ret93.ctlgAssignField = this.ctlgAssignField;
      tgBoQBody body = null;
      if (boQBodyField != null)
        body = boQBodyField.GetX86Bill();

      // Totals, alternative bid status, ID and RNoPart are copied only for categories that keep a
      // body.
      if (body != null)
      {
        ret93.boQBodyField = body;
        if (totalsField != null)
          ret93.totalsField = new tgTotals(totalsField);
        ret93.alterBidStatusField = alterBidStatusField;
        ret93.alterBidStatusFieldSpecified = alterBidStatusFieldSpecified;
        ret93.idField = this.idField;
        ret93.RNoPart = RNoPart;
      }
      else
        ret93 = null;

      return ret93;
    }

        /// <summary>
        /// Builds a category that holds only body, totals, ID and RNoPart. Label, change-order and
        /// the other optional data keep their constructor defaults, with every Specified flag
        /// false.
        /// </summary>
        public tgBoQCtgy Separate(bool reduced, LoadStatistics.LoadStatistics loadStatistics)
    {
      tgBoQCtgy ret93 = new tgBoQCtgy();

      ret93.cOStatusFieldSpecified = false;
      ret93.acceptedFieldSpecified = false;
      ret93.notApplBoQFieldSpecified = false;

      if (boQBodyField != null)
        ret93.boQBodyField = boQBodyField.Separate(reduced, loadStatistics);
      if (Totals != null)
        ret93.Totals = Totals.Separate(loadStatistics);

      ret93.alterBidStatusFieldSpecified = false;

      if (idField != null)
        ret93.idField = idField;
      if (RNoPart != null)
        ret93.RNoPart = RNoPart;

      return ret93;
    }

  /// <summary>
  /// Writes one Excel line for the category, then the body's lines, so a category line always comes
  /// before its content. The line holds the OZ with an "OZ  " prefix, the group kind and number,
  /// the first label line, and totals with discounts negated.
  /// </summary>
  public void GetExcelExport(ExportOrder toExport, LoadStatistics.LoadStatistics loadStatistics, ExcelExportData export)
  {
    ExcelExportLine line = new ExcelExportLine();
    line.OZ = "OZ  " + _oz;
    // _groupType and _groupNo come from UpdateTree; without a prior UpdateTree both are null.
    line.Descr = _groupType;
     
    line.GroupNo =  _groupNo;

    List<string> containedText = FullCategoryName(loadStatistics);
    if ((containedText != null) && (containedText.Count > 0))
    {
      line.Text = containedText[0];
    }

    if (this.Totals != null)
    {
      // Format ###0.00# gives two or three decimals with no thousands separator, for example
      // 1234.5 becomes "1234.50". A null Total formats as an empty string.
      line.SumPrice = string.Format("{0:###0.00#}", this.Totals.Total);
      line.SumPriceDiscounted = string.Format("{0:###0.00#}", this.Totals.TotAfterDisc);
      if (this.Totals.DiscountPcntSpecified)
      {
        // Discounts are written negated, so a 5 % discount appears as "-5.00".
        line.DiscountRelative = string.Format("{0:###0.00#}", this.Totals.DiscountPcnt * -1);
      }
      if (this.Totals.DiscountAmtSpecified)
      {
        line.DiscountAbsolute = string.Format("{0:###0.00#}", this.Totals.DiscountAmt * -1);
      }
    }

    export.Add(line);
 
    // A missing body only raises a warning; the category line itself has already been added.
    if (this.BoQBody != null)
    {
      this.BoQBody.GetExcelExport(toExport, loadStatistics, export);
    }
    else
    {
      string message = string.Format("LV Teil {0} enthält keine Positionen", this._oz);
      LoadStatistics.tMessageSource messageSource = new LoadStatistics.tMessageSource(this._oz, null);
      LoadStatistics.tMessage aMessageAward = new LoadStatistics.tMessage("W2110", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQCtgy", "GetExcelExport", "Warning", "LV Teil enthält keine Positionen", message, messageSource);        
      loadStatistics.AddWarning(message);
      loadStatistics.MessagesAward.AddWarning(aMessageAward);
    }

  }

  /// <summary>
  /// Tells whether oz and los address this category. If both LotNo and los are set, only the lot
  /// numbers are compared. Otherwise, when there is a body, each part of this category's OZ must
  /// equal the part at the same position in oz after leading-zero trimming. Example: _oz "1.2"
  /// matches "1.2.3" but not "1" or "1.3". Without a body and without a lot match, the result is
  /// false.
  /// </summary>
  public bool ContainsOz(string oz, string los)
  {
        bool ret = false;

        try
        {
            if (LotNo != null && los != null)
            {
                if (los == LotNo)
                {
                    ret = true;
                }
                else
                {
                    ret = false;
                }
            }
            else if (this.BoQBody != null)
            {
                // With no OZ but a lot given, the lot number is compared as if it were the OZ.
                if (string.IsNullOrEmpty(oz) && !string.IsNullOrEmpty(los))
                {
                    oz = los;
                }
                // An empty _oz gives no parts, so the loop never sets ret and the result stays
                // false. If _oz or oz is null, Split throws and the catch logs the exception and
                // returns false.
                string[] ozArr = _oz.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                string[] toCheckArr = oz.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

                int index = 0;
                foreach (string oz1 in ozArr)
                {
                    if (index < toCheckArr.Length)
                    {
                        // only removes zeros as prefix.
                        string oz2 = toCheckArr[index];
                        string oz1_trimmed = StringHelper.TrimStartZerosExceptTheLastOne(oz1.TrimStart());
                        string oz2_trimmed = StringHelper.TrimStartZerosExceptTheLastOne(oz2.TrimStart());
        
                        if (oz1_trimmed == oz2_trimmed)
                        {
                            ret = true;
                        }
                        else
                        {
                            ret = false;
                            break;
                        }
                    }
                    else
                    {
                        // The checked OZ has fewer parts than this category's, so it is above this
                        // category, not inside it.
                        ret = false;
                        break;
                    }

                    index++;
                } // end of foreach (string oz1 in ozArr) loop
            }
        }
        catch (Exception ex)
        {
            ret = false;
            ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgBoQCtgy::ContainsOz()", ex);
        }

        return ret;
  }

        /// <summary>
	/// return valid OZ, or null
	/// </summary>
	public string GetOz()
    {
      return _oz;
    }

    /// <summary>
    /// Normalized OZ as set by UpdateTree or BuildOZ; null before either has run.
    /// </summary>
    public string GetNormalizedOz()
    {
        return _normalizedOz;
    }


	/// <summary>
    /// Ändert die OZ, wenn der Wert im Calculate-Modus 
    /// vom Benutzer via GUI geändert worden ist.
	/// </summary>
	public void SetOz(string oz)
	{
        // Only _oz is replaced. _normalizedOz, which GetObjectByOZ and the imports use, is left as
        // it was.
        _oz = oz;
	}

 		/// <summary>
		/// recursive OZ search returns itemList or null
		/// </summary>
		public ILineImporter GetObjectByOZ(string oz, string los)
  {
    // A lot matches on its lot number alone when no OZ is given. Otherwise the normalized OZ must
    // match exactly, and if it doesn't, the search continues in the body and returns the first hit
    // or null.
    ILineImporter retval = null;

    if (LotNo != null && los == LotNo)
    {
        // Category is a Lot, OZ is not to be considered
        if (oz == null || oz.Trim() == ""){
              return this;
            }
    }
	if (_normalizedOz == oz)
    {
      retval = this;
    }
    else if (this.BoQBody != null)
    {
      retval = this.BoQBody.GetObjectByOZ(oz, los);
    }
   return retval;
 }

    /// <summary>
    /// Always returns a list, which is empty when there is no body or the body has no remarks.
    /// </summary>
    public List<ILineImporter> GetRemarks()
    {
        List<ILineImporter> rList = new List<ILineImporter>();

        if (this.BoQBody != null)
        {
            List<ILineImporter> bList = this.BoQBody.GetRemarks();

            if (bList != null && (bList.Count > 0))
            {
                rList.AddRange(bList);
            }
        }

        return rList;
    }

		public ILineImporter GetObjectByBidderComplementID(DA90ImportLine line)
    {
		// Pure delegation to the body; null when there is no body.
		ILineImporter		 retval = null;

		if (boQBodyField != null)
			retval = boQBodyField.GetObjectByBidderComplementID(line);

        return retval;
    }
        
	    public ILineImporter GetObjectByPerfDescID(DA90ImportLine line)
        {
		    // Pure delegation to the body; null when there is no body.
		    ILineImporter        itemLists = null;

            if (BoQBody != null)
			    itemLists = BoQBody.GetObjectByPerfDescID(line);

            return itemLists;
        }

    /// <summary>
    /// Computes _oz and _normalizedOz from the passed prefix and RNoPart without building display
    /// nodes, then recurses into the body. It returns the body's count of parts not built. Example:
    /// prefix "01" and RNoPart "03" give _oz "01.03".
    /// </summary>
    public int BuildOZ(LoadStatistics.LoadStatistics loadStatistics, string ozPart, string normalizedOzPart)
    {
      int countNotBuilt = 0;

      // first check to see if this iteration of the OZ class exists. If it doesn't then move it's
      // children back a level. This check is particular to the X84 and is done in the same format in
      // the category and item classes
      if ((this.BoQBody != null) && this.BoQBody.IsUnnecessary())
      {
        // if this generation of the file is pointless, then just move the chilren back 1 generation
        // and move on
        tgBoQBody temp = this.BoQBody.GetGrandchild();
        // The body is replaced by what GetGrandchild returns, so the skipped level is gone from
        // this object for good, not only during this call.
        this.BoQBody = temp;
        string eMessage = "Fehler im GAEB-Format: Gliederungsstufe <BoQCtgy> ist unvollständig. Sie wird beim Laden übersprungen.";
        loadStatistics.AddWarning(eMessage);
        // Source OZ for the message: RNoPart alone at the top level, otherwise prefix, dot and
        // RNoPart.
        LoadStatistics.tMessageSource eMessageSource = new LoadStatistics.tMessageSource((string.IsNullOrEmpty(ozPart) ? this.RNoPart : ozPart + "." + this.RNoPart), null);
        LoadStatistics.tMessage eMessageAward = new LoadStatistics.tMessage("W2180", "GaebXmlData", "GaebXmlData.tgBoQCtgy", "BuildOZ()", "Warning", "OZ Teil fehlt", eMessage, eMessageSource);
        loadStatistics.MessagesQuote.AddWarning(eMessageAward);
      }

      // At the top level RNoPart is the whole OZ; deeper levels append it to the prefix.
      if (this.RNoPart != null)
      {
        if (ozPart == "")
        {
          ozPart = RNoPart;
          this._oz = RNoPart;
          this._normalizedOz = normalizedOzPart = StringHelper.TrimStartZerosExceptTheLastOne(RNoPart.Trim());
        }
        else
        {
          ozPart += "." + RNoPart;
          this._oz = ozPart;
          this._normalizedOz = normalizedOzPart += "." + StringHelper.TrimStartZerosExceptTheLastOne(RNoPart.Trim());
        }
      }
      else
      {
        // RNoPart is missing, so raise a warning and move on.
        _oz = ozPart ?? "";
        // Without RNoPart the category takes its parent's OZ unchanged, or "" if there is none.
        // Its children's OZs therefore continue directly from the parent's number.
        _normalizedOz = normalizedOzPart ?? "";
        string eMessage = "Fehler im GAEB-Format: Gliederungsstufe <BoQCtgy> ist unvollständig. Das Laden der Angebotsdaten ist ggf. nicht vollständig möglich.";
        loadStatistics.AddWarning(eMessage);
        LoadStatistics.tMessageSource eMessageSource = new LoadStatistics.tMessageSource(_oz, null);
        LoadStatistics.tMessage eMessageAward = new LoadStatistics.tMessage("W2180", "GaebXmlData", "GaebXmlData.tgBoQCtgy", "BuildOZ()", "Warning", "OZ Teil fehlt", eMessage, eMessageSource);
        loadStatistics.MessagesQuote.AddWarning(eMessageAward);
      }
      
      if (this.BoQBody != null)
      {
        // The freshly built OZs become the children's prefix.
        string loadingOZ = this._oz;
        string loadingNormalizedOZ = this._normalizedOz;
        countNotBuilt = this.BoQBody.BuildOZ(loadStatistics, loadingOZ, loadingNormalizedOZ);        
      }     
  
      return countNotBuilt;
    }

    /// <summary>
    /// Gives this category, and through the body all of its descendants, new IDs from
    /// tgGAEB.BuildAwardUniqueNewID.
    /// </summary>
    public void SetNewIds()
    {
      SetNewId();
      if (this.BoQBody != null)
      {
          this.BoQBody.SetNewIds();
      }
    }

    public void SetNewId()
    {                  
         this.idField = tgGAEB.BuildAwardUniqueNewID();      
    }

        /// <summary>
        /// Adds a lot or group node for this category under parent. It fills the OZ, then prices
        /// and discounts for DP "85" and "86" and for "83" with bid up/down, then the label lines,
        /// and then recurses into the body. Any exception is caught and logged as fatal and is not
        /// passed on to the caller.
        /// </summary>
        public void GetGAEB90Export(GAEB90ExportNode parent, LoadStatistics.LoadStatistics loadStatistics, ExportHelper ExportHelper)
        {
            // One message source, keyed by _oz, serves all warnings of this call.
            LoadStatistics.tMessageSource messageSource = new LoadStatistics.tMessageSource(this._oz, null);
            try
            {
                GAEB90ExportLVGruppeNode newNode = null;

                // Lot or group is decided by the totals type, not by LotNo. A category without
                // Totals always becomes a group node.
                if (this.Totals != null && this.Totals.MyType == tgTotals.TotalType.lot)
                {
                    newNode = new GAEB90ExportLosNode();
                }
                else
                {
                    newNode = new GAEB90ExportLVGruppeNode();
                }

                parent.AddChild(newNode);

                // A category read from GAEB 90 keeps its raw OZ; categories loaded from XML pass
                // _oz through GaebXmlOz.
                if (_gaeb90RawOz != null)
                {
                    newNode.OZ = _gaeb90RawOz;
                }
                else
                {
                    newNode.GaebXmlOz = _oz;
                }

                // Prices are written only for these phases. For any other DP value the node gets
                // no sums and no discounts.
                if (((ExportHelper.DP == "83") && ExportHelper.BidUpDown)
                || (ExportHelper.DP == "85") || (ExportHelper.DP == "86"))
                {
                    if (this.Totals != null)
                    {
                        // A price above 9999999999.99 only produces warnings and leaves SumPrice
                        // unset.
                        if (Totals.Total.GetValueOrDefault() > 9999999999.99m)
                        {
                            loadStatistics.AddWarning("Gesamtpreis zu groß");
                            string message = string.Format("Der Gesamtpreis des LV Teiles {0} von {1} ist zu groß für das GAEB 90 Dateiformat.", _gaeb90RawOz, Totals.Total);
                            loadStatistics.AddWarning(message);
                            LoadStatistics.tMessage aMessageAward = new LoadStatistics.tMessage("W2111", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQCtgy", "GetGAEB90Export", "Warning", "Gesamtpreis zu groß", message, messageSource);
                            loadStatistics.MessagesAward.AddWarning(aMessageAward);
                        }
                        else
                        {
                            // Cents in twelve zero-padded digits: a Total of 1234.56 becomes
                            // "000000123456". The cast drops any fraction of a cent, and a null
                            // Total counts as 0.
                            long longPriceInCent = (long)(Totals.Total.GetValueOrDefault() * 100);
                            newNode.SumPrice = string.Format("{0:D12}", longPriceInCent);
                        }
                    }

                    if (newNode is GAEB90ExportLosNode)
                    {
                        GAEB90ExportLosNode aLotNode = newNode as GAEB90ExportLosNode;

                        // Gross sums are handled only for lot nodes, and only when they are
                        // flagged as present.
                        if (Totals != null && Totals.TotalGrossSpecified)
                        {
                            if (Totals.TotalGross > 9999999999.99m)
                            {
                                loadStatistics.AddWarning("Gesamtpreis zu groß");
                                string message = string.Format("Der Gesamtpreis des Loses {0} von {1} ist zu groß für das GAEB 90 Dateiformat.", _gaeb90RawOz, Totals.TotalGross);
                                LoadStatistics.tMessage aMessageAward = new LoadStatistics.tMessage("W2112", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQCtgy", "GetGAEB90Export", "Warning", "Gesamtpreis zu groß", message, messageSource);
                                loadStatistics.AddWarning(message);
                            }

                            // A negative gross sum is warned about and not written.
                            if (Totals.TotalGross < 0)
                            {
                                loadStatistics.AddWarning("Gesamtpreis zu klein");
                                string message = string.Format("Der Gesamtpreis des Loses {0} von {1} ist zu klein für das GAEB 90 Dateiformat.", _gaeb90RawOz, Totals.TotalGross);
                                LoadStatistics.tMessage aMessageAward = new LoadStatistics.tMessage("W2113", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQCtgy", "GetGAEB90Export", "Warning", "Gesamtpreis zu klein", message, messageSource);
                                loadStatistics.AddWarning(message);
                            }
                            else
                            {
                                // Same cent encoding as SumPrice, for example 10.5 becomes
                                // "000000001050".
                                long longPriceGrossInCent = (long)(Totals.TotalGross * 100);
                                aLotNode.SumPriceGross = string.Format("{0:D12}", longPriceGrossInCent);
                            }
                        }
                    }

                    if (this.Totals != null && this.Totals.DiscountPcntSpecified)
                    {
                        // A percentage above 99.9999999 is refused with a warning and not written.
                        if (Totals.DiscountPcnt > 99.9999999m)
                        {
                            loadStatistics.AddWarning("Rabatt zu groß");
                            string message = string.Format("Der Rabatt des LV Teiles {0} von {1} ist zu groß für das GAEB 90 Dateiformat.", _gaeb90RawOz, Totals.DiscountPcnt);
                            LoadStatistics.tMessage aMessageAward = new LoadStatistics.tMessage("W2114", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQCtgy", "GetGAEB90Export", "Warning", "Rabatt zu groß", message, messageSource);
                            loadStatistics.AddWarning(message);
                        }
                        else
                        {
                            // Stored as the remaining share times one million in seven digits: a 5
                            // % discount gives (100 - 5) / 100 * 1000000 = 950000, written
                            // "0950000", and 0 % gives "1000000".
                            long longDiscountInMillion = (long)(((100 - Totals.DiscountPcnt) / 100) * 1000000);
                            newNode.DiscountPercent = string.Format("{0:D7}", longDiscountInMillion);
                        }
                    }

                    if (this.Totals != null && this.Totals.DiscountAmtSpecified)
                    {
                        if (Totals.DiscountAmt > 9999999999.99m)
                        {
                            loadStatistics.AddWarning("Rabatt zu groß");
                            string message = string.Format("Der Rabatt des LV Teiles {0} von {1} ist zu groß für das GAEB 90 Dateiformat.", _gaeb90RawOz, Totals.DiscountAmt);
                            LoadStatistics.tMessage aMessageAward = new LoadStatistics.tMessage("W2115", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQCtgy", "GetGAEB90Export", "Warning", "Rabatt zu groß", message, messageSource);
                            loadStatistics.AddWarning(message);
                        }
                        else
                        {
                            // The absolute discount uses the cent encoding, for example 250
                            // becomes "000000025000".
                            long longPriceInCent = (long)(Totals.DiscountAmt * 100);
                            newNode.DiscountAmount = string.Format("{0:D12}", longPriceInCent);
                        }
                    }
                }

                // Lots get the whole label fused into Text. Groups get it rewrapped to lines of 40
                // characters, of which at most nine are added.
                if (this.LblTx != null)
                {
                    List<string> descLines = LblTx.Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress);
                    if (descLines != null)
                    {
                        if (newNode is GAEB90ExportLosNode)
                        {
                            (newNode as GAEB90ExportLosNode).Text = StringHelper.StringListFusion(descLines, true, false);
                        }
                        else
                        {
                            // Ein Satzartentyp 11/21/32 x81, x84 "kann 2x40 Zeichen aufnehmen", also Satzarten 12.
                            List<string> lineList = StringHelper.StringListConversion(descLines, 40, loadStatistics);

                            // Counts the lines added; the break after the ninth keeps any further
                            // lines out.
                            int line = 1;
                            foreach (string lineString in lineList)
                            {
                                newNode.AddShortTextLine(lineString);
                                if (line == 9)
                                {
                                    break;
                                }

                                line++;
                            }
                        }
                    }
                }

                // The body is exported even after price warnings; a missing body only adds a
                // warning.
                if (this.boQBodyField != null)
                {
                    this.boQBodyField.GetGAEB90Export(newNode, loadStatistics, ExportHelper);
                }
                else
                {
                    loadStatistics.AddWarning("LV Teil enthält keine Positionen");
                    string message = string.Format("LV Teil {0} enthält keine Positionen", this._oz);
                    LoadStatistics.tMessage aMessageAward = new LoadStatistics.tMessage("W2116", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQCtgy", "GetGAEB90Export", "Warning", "LV Teil enthält keine Positionen", message, messageSource);
                    loadStatistics.AddWarning(message);
                }
            }
            catch (Exception ex)
            {
                // The message names the group by _oz, or by the raw GAEB 90 OZ when _oz is null,
                // and appends the exception text from StringHelper.Message.
                string message = "Fehler beim Konvertieren der LV Gruppe\""
                                 + (_oz ?? _gaeb90RawOz)
                                 + "\"[nl]"
                                 + StringHelper.Message(ex, 3);

                loadStatistics.AddFatalError(message, null);
                LoadStatistics.tMessage aMessageAward = new LoadStatistics.tMessage("E1136", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQCtgy", "GetGAEB90Export()", "Error", "Exception", message, messageSource);
                loadStatistics.MessagesAward.AddError(aMessageAward);
            }
        }

        /// <summary>
        /// Works like GetGAEB90Export, but writes sums and discounts for every phase and always
        /// takes the OZ from the raw GAEB 90 OZ. Only lots get label text, and the recursion runs
        /// only when the body has items.
        /// </summary>
        public void GetD84Export(GAEB90ExportNode parent, LoadStatistics.LoadStatistics loadStatistics)
        {
            try
            {
                GAEB90ExportLVGruppeNode newNode = null;

                if (this.Totals != null && this.Totals.MyType == tgTotals.TotalType.lot)
                {
                    newNode = new GAEB90ExportLosNode();
                }
                else
                {
                    newNode = new GAEB90ExportLVGruppeNode();
                }

                parent.AddChild(newNode);

                // Categories not built from GAEB 90 pass a null raw OZ here.
                newNode.OZ = _gaeb90RawOz;

                if (this.Totals != null)
                {
                    if (Totals.Total.GetValueOrDefault() > 9999999999.99m)
                    {
                        loadStatistics.AddWarning("Gesamtpreis zu groß");
                        string message = string.Format("Der Gesamtpreis des LV Teiles {0} von {1} ist zu groß für das GAEB 90 Dateiformat.", _gaeb90RawOz, Totals.Total);
                        LoadStatistics.tMessageSource aMessageSource = new LoadStatistics.tMessageSource(_oz, null);
                        LoadStatistics.tMessage aMessageAward = new LoadStatistics.tMessage("W2117", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQCtgy", "GetGAEB90Export", "Warning", "Gesamtpreis zu groß", message, aMessageSource);
                        loadStatistics.AddWarning(message);
                    }
                    else
                    {
                        // Same twelve-digit cent encoding as in GetGAEB90Export.
                        long longPriceInCent = (long)(Totals.Total.GetValueOrDefault() * 100);
                        newNode.SumPrice = string.Format("{0:D12}", longPriceInCent);
                    }
                }

                if (newNode is GAEB90ExportLosNode)
                {
                    GAEB90ExportLosNode aLotNode = newNode as GAEB90ExportLosNode;

                    if (this.Totals != null && this.Totals.TotalGrossSpecified)
                    {
                        if (Totals.TotalGross > 9999999999.99m)
                        {
                            loadStatistics.AddWarning("Gesamtpreis zu groß");
                            string message = string.Format("Der Gesamtpreis des Loses {0} von {1} ist zu groß für das GAEB 90 Dateiformat.", _gaeb90RawOz, Totals.TotalGross);
                            LoadStatistics.tMessageSource aMessageSource = new LoadStatistics.tMessageSource(_oz, null);
                            LoadStatistics.tMessage aMessageAward = new LoadStatistics.tMessage("W2118", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQCtgy", "GetGAEB90Export", "Warning", "Gesamtpreis zu groß", message, aMessageSource);
                            loadStatistics.AddWarning(message);
                        }

                        if (Totals.TotalGross < 0)
                        {
                            loadStatistics.AddWarning("Gesamtpreis zu klein");
                            string message = string.Format("Der Gesamtpreis des Loses {0} von {1} ist zu klein für das GAEB 90 Dateiformat.", _gaeb90RawOz, Totals.TotalGross);
                            LoadStatistics.tMessageSource aMessageSource = new LoadStatistics.tMessageSource(_oz, null);
                            LoadStatistics.tMessage aMessageAward = new LoadStatistics.tMessage("W2119", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQCtgy", "GetGAEB90Export", "Warning", "Gesamtpreis zu klein", message, aMessageSource);
                            loadStatistics.AddWarning(message);
                        }
                        else
                        {
                            long longPriceGrossInCent = (long)(Totals.TotalGross * 100);
                            // Same cent encoding for the lot's gross sum.
                            aLotNode.SumPriceGross = string.Format("{0:D12}", longPriceGrossInCent);
                        }
                    }

                    // A lot without a label gets no text.
                    if (LblTx != null)
                    {
                        // The lot's label lines are fused into one text; groups get no text in
                        // this export.
                        aLotNode.Text = StringHelper.StringListFusion(LblTx.Strings(loadStatistics, new LoadStatistics.tMessageSource(this._oz, null), tgspan.SuppressStrikeThrough.Suppress));
                    }
                }

                if (this.Totals != null && this.Totals.DiscountPcntSpecified)
                {
                    if (Totals.DiscountPcnt > 99.9999999m)
                    {
                        loadStatistics.AddWarning("Rabatt zu groß");
                        string message = string.Format("Der Rabatt des LV Teiles {0} von {1} ist zu groß für das GAEB 90 Dateiformat.", _gaeb90RawOz, Totals.DiscountPcnt);
                        LoadStatistics.tMessageSource aMessageSource = new LoadStatistics.tMessageSource(_oz, null);
                        LoadStatistics.tMessage aMessageAward = new LoadStatistics.tMessage("W2120", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQCtgy", "GetGAEB90Export", "Warning", "Rabatt zu groß", message, aMessageSource);
                        loadStatistics.AddWarning(message);
                    }
                    else
                    {
                        // Same encoding as in GetGAEB90Export: 2.5 % gives 975000, written
                        // "0975000".
                        long longDiscountInMillion = (long)(((100 - Totals.DiscountPcnt) / 100) * 1000000);
                        newNode.DiscountPercent = string.Format("{0:D7}", longDiscountInMillion);
                    }
                }

                if (this.Totals != null && this.Totals.DiscountAmtSpecified)
                {
                    if (Totals.DiscountAmt > 9999999999.99m)
                    {
                        loadStatistics.AddWarning("Rabatt zu groß");
                        string message = string.Format("Der Rabatt des LV Teiles {0} von {1} ist zu groß für das GAEB 90 Dateiformat.", _gaeb90RawOz, Totals.DiscountAmt);
                        LoadStatistics.tMessageSource aMessageSource = new LoadStatistics.tMessageSource(_oz, null);
                        LoadStatistics.tMessage aMessageAward = new LoadStatistics.tMessage("W2121", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQCtgy", "GetGAEB90Export", "Warning", "Rabatt zu groß", message, aMessageSource);
                        loadStatistics.AddWarning(message);
                    }
                    else
                    {
                        long longPriceInCent = (long)(Totals.DiscountAmt * 100);
                        newNode.DiscountAmount = string.Format("{0:D12}", longPriceInCent);
                    }
                }

                // A body without items counts as empty and gets a warning instead of a recursive
                // call.
                if (this.boQBodyField != null && this.boQBodyField.Items != null && this.boQBodyField.Items.Length > 0)
                {
                    this.boQBodyField.GetD84Export(newNode, loadStatistics);
                }
                else
                {
                    string message = string.Format("LV Teil {0} enthält keine Positionen", this._oz);
                    loadStatistics.AddWarning(message);
                    LoadStatistics.tMessageSource aMessageSource = new LoadStatistics.tMessageSource(this._oz, null);
                    LoadStatistics.tMessage aMessageAward = new LoadStatistics.tMessage("W2122", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQCtgy", "GetGAEB90Export", "Warning", "LV Teil enthält keine Positionen", message, aMessageSource);
                    loadStatistics.MessagesAward.AddWarning(aMessageAward);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are recorded as fatal errors in loadStatistics and are not passed on.
                loadStatistics.AddFatalError("Exception", null);
                string message = "Fehler beim Speichern der LV Gruppe\""
                                 + _gaeb90RawOz
                                 + "\"[nl]"
                                 + StringHelper.Message(ex, 3);

                loadStatistics.AddFatalError(message, null);
            }
        }

        /// <summary>
        /// Reads discounts for this category from an Excel line whose cleaned OZ equals the
        /// normalized OZ. It returns the details taken as flags, or None when nothing matched. It
        /// doesn't recurse into the body.
        /// </summary>
        public ImportedDetail ImportExcelLine(ExcelImportLine line, bool DA86OpenForEditing)
    {
      ImportedDetail retval = ImportedDetail.None;

      {
        if (this._normalizedOz == line.CleanedOZ)
        {
          // so we've got a cat with a matching OZ to the line parameters
          // now check if we're in DA86 Bidding up or down state
          // we don't update the totals if the state is OpenForEditing
          if (!DA86OpenForEditing && this.Totals != null)
          {
            // Quotes and spaces are stripped first. Empty or "0" values are ignored, so an Excel
            // "0" never clears an existing discount.
            if (!string.IsNullOrEmpty(line.DiscountPercent))
            {
              string discountPercent = line.DiscountPercent.Trim(new char[] { '"', ' ' });
              if (discountPercent.Length > 0 && discountPercent != "0")
              {
                this.Totals.SetRelativeDiscount(discountPercent);
                retval |= ImportedDetail.Discount;
              }
            }
            // Checked independently of the percentage, so a line that has both passes both to
            // Totals, percentage first.
            if (!string.IsNullOrEmpty(line.DiscountAbsolute))
            {
              string discountAbsolute = line.DiscountAbsolute.Trim(new char[] { '"', ' ' });
              if (discountAbsolute.Length > 0 && discountAbsolute != "0")
              {
                this.Totals.SetAbsoluteDiscount(discountAbsolute);
                retval |= ImportedDetail.Discount;
              }
            }
          }
        }
      }

      return retval;
    }

        /// <summary>
        /// Applies a discount from a DA90 line that addresses this category, either by lot number
        /// with an empty OZ or by normalized OZ. An absolute discount wins over a relative one. The
        /// result is true only if a value was parsed and stored, and only then is the loaded-totals
        /// copy refreshed.
        /// </summary>
        public bool ImportDA90Line(DA90ImportLine line, LoadStatistics.LoadStatistics loadStatistics)
		{
            bool hasChanged = false;
            bool isCat      = false;

            if (LotNo != null && line.LotNo == LotNo)
            {
                if (line.OZ == null || line.OZ.Trim() == "")
                {
                    isCat = true;
                }
            }
            if (_normalizedOz == line.CleanedOZ) {
                isCat = true;
            }

            if (isCat)
            {   // i.e. this boq category matches the id
                if (!string.IsNullOrEmpty(line.DiscAbs))
                {
                    // The old values are kept so that a parse failure leaves Totals as it was.
                    decimal                oldDiscountAmt        = Totals.DiscountAmt;
                    bool                   oldDiscountAmtSpecified = Totals.DiscountAmtSpecified;

                    try {
                        // Setting an absolute discount clears the percentage, so only one kind of
                        // discount is active.
                        Totals.DiscountAmt = decimal.Parse(new FixedPointMask(2).PrettyPrint(line.DiscAbs));
                        Totals.DiscountAmtSpecified = true;
                        Totals.DiscountPcnt = 0;
                        Totals.DiscountPcntSpecified = false;
                        hasChanged = true;
                    } catch ( Exception ex ) {
                        Totals.DiscountAmt = oldDiscountAmt;
                        Totals.DiscountAmtSpecified = oldDiscountAmtSpecified;
                        ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgBoqCtgy::ImportDA90Line()", ex);
                    }
                }
                else if (line.DiscRel != null && line.DiscRel.Trim().Length > 0)
                {
                    decimal oldDiscountPcnt = Totals.DiscountPcnt;
                    bool oldDiscountPcntSpecified = Totals.DiscountPcntSpecified;
                    try {
                        System.Globalization.NumberStyles style = new System.Globalization.NumberStyles();
                        style = System.Globalization.NumberStyles.Currency;
                        // Parsed with currency style in the current culture. The result is the
                        // remaining share, so 0.95 becomes a discount of (1 - 0.95) * 100 = 5 %.
                        decimal fahktor = decimal.Parse(new FixedPointMask(6).PrettyPrint(line.DiscRel), style, System.Globalization.CultureInfo.CurrentCulture);
                        Totals.DiscountPcnt  = (1 - fahktor) * 100;
                        Totals.DiscountPcntSpecified = true;
                        Totals.DiscountAmt = 0;
                        Totals.DiscountAmtSpecified = false;
                        hasChanged = true;
                    } catch ( Exception ex ) {
                        Totals.DiscountPcnt = oldDiscountPcnt;
                        Totals.DiscountPcntSpecified = oldDiscountPcntSpecified;
                        ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgBoQCtgy::ImportDA90Line()", ex);
                    }
                }
            }

            if ( hasChanged ) {
                // Only a successful change replaces the loaded-totals copy with the new totals.
                TotalsFromLoaded8x = new tgTotals(Totals);
            }
            
            return hasChanged;
		}

    /// <summary>
    /// Builds the quantity-determination counterpart of this category. It returns null when there
    /// is no body or the body yields nothing, so such categories are left out.
    /// </summary>
    public GaebXmlX31Data.tgBoQCtgyQD GetX31(ref string warning)
    {
      GaebXmlX31Data.tgBoQCtgyQD ret = null;
      if (this.BoQBody != null)
      {
        GaebXmlX31Data.tgBoQBodyQD bodyQD = this.BoQBody.GetX31(ref warning, false);
        if (bodyQD != null)
        {
          ret = new GaebXmlX31Data.tgBoQCtgyQD();
          ret.BoQBody = bodyQD;
          ret.ALNBGroupNo = this.ALNBGroupNo;
          ret.ALNBSerNo = this.ALNBSerNo;
          // The acceptance value is copied only together with its flag.
          if (this.AcceptedSpecified)
          {
            ret.AcceptedSpecified = true;
            ret.Accepted = this.Accepted;
          }
          else
            ret.AcceptedSpecified = false;
          if (this.ID != null)
            ret.ID = this.ID;
          if (this.RNoPart != null)
            ret.RNoPart = this.RNoPart;
        }
      }
      return ret;
    }

    /// <summary>
    /// Merges x31 quantity data into the body; nothing happens when either body is missing.
    /// </summary>
    public void Merge(GaebXmlX31Data.tgBoQCtgyQD x31, InfoClass parentInfo)
    {
      if ((this.BoQBody != null) && (x31.BoQBody != null))
        this.BoQBody.Merge(x31.BoQBody, parentInfo);
    }

    public bool ContainsQuantities()
    {
      // False when there is no body; otherwise the body decides.
      bool ret = false;
      if (this.BoQBody != null)
        ret = this.BoQBody.ContainsQuantities();

      return ret;
    }

    public int ZeroQty(LoadStatistics.LoadStatistics loadStatistics)
    {
      // The count comes from the body only; 0 without a body.
      int count = 0;

      if (this.BoQBody != null)
        count = this.BoQBody.ZeroQty(loadStatistics);

      return count;
    }

    /// <summary>
    /// Zeroes prices in the body and in this category's totals. The returned count is the body's.
    /// </summary>
    public int ZeroPrices(LoadStatistics.LoadStatistics loadStatistics)
    {
      int result = 0;

      if (this.BoQBody != null)
        result = this.BoQBody.ZeroPrices(loadStatistics);

      if ( this.Totals != null )
         this.Totals.ZeroPrices();

      return result;
    }

    public int BackupQty()
    {
      // The count comes from the body only; 0 without a body.
      int result = 0;

      if (this.BoQBody != null)
        result = this.BoQBody.BackupQty();

      return result;
    }

    /// <summary>
    /// Builds a trimmed copy with the label (strikethrough suppressed), the not-applicable flag,
    /// the reduced body, ID, RNoPart and change-order data. Totals, CPV codes, catalog assignments,
    /// acceptance and ALNB data are not copied.
    /// </summary>
    public tgBoQCtgy GetReducedXML(LoadStatistics.LoadStatistics loadStatistics, InfoClass parentInfo)
    {
      tgBoQCtgy ret = new tgBoQCtgy();

      ret.lblTxField = this.LblTx == null ? null : this.LblTx.GetReducedXML(loadStatistics, new LoadStatistics.tMessageSource(_oz, null), tgspan.SuppressStrikeThrough.Suppress);
      ret.notApplBoQField = this.NotApplBoQ;
      ret.notApplBoQFieldSpecified = this.NotApplBoQSpecified;

      if (this.BoQBody != null)
        ret.BoQBody = this.BoQBody.GetReducedXML(loadStatistics, parentInfo);

      // ID muss bleiben - wird im Original gebraucht
      if (parentInfo.ConserveIDs)
      {
          ret.ID = this.ID;
      }
      else
      {
          // Otherwise the ID is derived from the OZ by tgGAEB.BuildAwardUniqueID.
          ret.ID = tgGAEB.BuildAwardUniqueID(_oz);
      }
      ret.RNoPart = this.RNoPart;
      
      ret.CONo = this.CONo;
      // COStatus is copied through the string property, whose setter sets COStatusSpecified only
      // if the text parses; the next line sets the flag anyway.
      if (this.COStatusSpecified == true)
      {
        ret.COStatus = this.COStatus;
        ret.COStatusSpecified = true;
      }

      return ret;
    }

    /// <summary>
    /// For a lot without RNoPart, puts LotNo into RNoPart and remembers the old value for
    /// ReSaveLotNo. RNoPart is an XML attribute while XmlSerializer ignores LotNo, so while swapped
    /// the lot number appears in serialized output.
    /// </summary>
    public void SaveLotNo()
    {
        if (string.IsNullOrEmpty(RNoPart) && !string.IsNullOrEmpty(LotNo))
        {
            tmpNoPartField = RNoPart;
            tmpNoPartFieldWritten = true;
            RNoPart = LotNo;
        }
    }

    /// <summary>
    /// Undoes SaveLotNo once. Without a preceding SaveLotNo, or when it made no change, nothing
    /// happens.
    /// </summary>
    public void ReSaveLotNo()
    {
        if (this.tmpNoPartFieldWritten)
        {
            RNoPart = this.tmpNoPartField;
            tmpNoPartFieldWritten = false;
        }
    }

    /// <summary>
    /// Moves Totals into totalsBackup and clears it, then does the same down the body. While saved,
    /// Totals is null and XmlSerializer leaves the element out.
    /// </summary>
    public void SaveTotals()
    {
        if (this.Totals != null)
        {
            // A second SaveTotals without ReSaveTotals keeps the first backup, because it finds
            // Totals already null.
            totalsBackup = this.Totals;

            Totals = null;
        }

        if (this.BoQBody != null)
        {
            BoQBody.SaveTotals();
        }
    }

    /// <summary>
    /// Restores in reverse order, body first and then this category. A category without a backup
    /// keeps its current Totals.
    /// </summary>
    public void ReSaveTotals()
    {
        if (this.BoQBody != null)
        {
            BoQBody.ReSaveTotals();
        }

        if (this.totalsBackup != null)
        {
            Totals = this.totalsBackup;
            totalsBackup = null;
        }
    }

    public bool IsUnnecessary()
    {
      bool isUnnessesary = false;
      // True when RNoPart is null or empty.
      if (string.IsNullOrEmpty(RNoPart))
      {
        isUnnessesary = true;
      }
      return isUnnessesary;
    }

    /// <summary>
    /// Clears the merge marker here and in all descendants, so only categories that MergeOrders
    /// matches get it set again.
    /// </summary>
    public void MarkItemsAsUntouched()
    {
        HasBeenTouched = false;
        if (BoQBody != null)
        {
            BoQBody.MarkItemsAsUntouched();
        }
    }

    /// <summary>
    /// Sets NotApplBoQ to Yes together with its flag, here and recursively in the body.
    /// </summary>
    public void MarkItemsAsNotAppl() 
    {
      this.NotApplBoQ = tgYesNo.Yes;
      this.NotApplBoQSpecified = true;

      // recursive call for boq body
      if (this.BoQBody != null)
      {
        this.BoQBody.MarkItemsAsNotAppl();
      }
    }

    /// <summary>
    /// A category the merge didn't touch is taken as new: it and its descendants get new IDs and an
    /// info is logged, without checking further down. Touched categories pass the check on to their
    /// body.
    /// </summary>
    public void UntouchedItemsWarning(LoadStatistics.LoadStatistics loadStatistics)
    {
        if (!HasBeenTouched)
        {
            this.SetNewIds();
            string text = string.Format("{0} {1} {2}.", "Gliederung", this.GetOz(), "wurde dem LV hinzugefügt"); 
            loadStatistics.AddInfo("Auftrag aktualisieren", text);
            var messageSource = new LoadStatistics.tMessageSource(this.GetOz(), null);
            var messageAward = new LoadStatistics.tMessage("I3031", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQBody", "MergeOrders()", "Info", "Gliederung hinzugefügt", text, null);
            loadStatistics.MessagesQuote.AddInfo(messageAward);
        }
        else
        {
            if (this.BoQBody != null)
            {
                BoQBody.UntouchedItemsWarning(loadStatistics);
            }
        }    
    }

    /// <summary>
    /// Adds this category to the given body's item list, marks it and its content as not
    /// applicable, and logs that it was missing from the change order.
    /// </summary>
    public void AddToX86(LoadStatistics.LoadStatistics loadStatistics, tgBoQBody body)
    {
        // add to body
        body.ItemsList.Add(this);
        // mark as not appl
        this.MarkItemsAsNotAppl();
        // Message 
        string text = string.Format("{0} {1} {2}.", "Gliederung", this.GetOz(), "ist im Änderungsauftrag nicht enthalten und wurde als gelöscht markiert");
        loadStatistics.AddInfo("Auftrag aktualisieren", text);
        var messageSource = new LoadStatistics.tMessageSource(this.GetOz(), null);
        var messageAward = new LoadStatistics.tMessage("I3027", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQBody", "MergeOrders()", "Info", "Gliederung entfernt", text, null);
        loadStatistics.MessagesQuote.AddInfo(messageAward);        
    }

    public tgMLText LblTx
    {
        get { return lblTxField; }
        set { lblTxField = value; }
    }

    /// <summary>
    /// Returns only the text of the first span of the first label item, looking one level into a
    /// paragraph or div. Any other first item, or a missing span, gives null.
    /// </summary>
    [XmlIgnore()]
    public string CategoryName
  {
    get
    {
      string name = null;

      if (LblTx != null && LblTx.Items != null && LblTx.Items.Length > 0)
      {
        if (LblTx.Items[0] is tgpMLText)
        {
          tgpMLText item = LblTx.Items[0] as tgpMLText;
          if (item != null && item.Items != null && item.Items.Length > 0)
          {
            tgspan text = item.Items[0] as tgspan;
            if (text != null && text.Value != null)
            {
              name = text.Value;
            }
          }
        }
        else
        if (LblTx.Items[0] is tgspan)
        {
          tgspan text = LblTx.Items[0] as tgspan;
          if (text != null && text.Value != null)
          {
            name = text.Value;
          }
        }
        else
        if (LblTx.Items[0] is tgdiv)
        {
          tgdiv div = LblTx.Items[0] as tgdiv;
          if (div != null && div.Items != null && div.Items.Length > 0)
          {
            tgspan text = div.Items[0] as tgspan;
            if (text != null && text.Value != null)
            {
              name = text.Value;
            }
          }
        }
      }


      return name;
    }
  }

        /// <summary>
        /// Returns all label lines with strikethrough suppressed, dropping empty ones and
        /// "&lt;br&gt;". It returns an empty list, not null, when there is no label.
        /// </summary>
        public List<string> FullCategoryName(LoadStatistics.LoadStatistics loadStatistics)
        {
            List<string> ret = new List<string>();
            if (LblTx != null && LblTx.Items != null && LblTx.Items.Length > 0)
            {
                List<string> aList = LblTx.Strings(loadStatistics, new LoadStatistics.tMessageSource(_oz, null), tgspan.SuppressStrikeThrough.Suppress);
                foreach (var s in aList)
                {
                    if (!string.IsNullOrEmpty(s) && s != "<br>")
                    {
                        ret.Add(s);
                    }
                }
            }
            return ret;
        }

    [XmlElement("CPVCode")]
    public tgCPVCode[] CPVCode
    {
        get { return cPVCodeField; }
        set { cPVCodeField = value; }
    }

    [XmlElement(DataType = "nonNegativeInteger")]
    public string CONo
    {
        get { return cONoField; }
        set { cONoField = value; }
    }

    /// <summary>
    /// XML string form of the change-order status. The setter parses the enum name; if that fails,
    /// it keeps the old enum value but marks the status as absent.
    /// </summary>
    public string COStatus
    {
        get { return EnumConverter.AsXmlString(cOStatusField); }
        set
        {
            tgCOStatus status = tgCOStatus.Recog;
            if (Enum.TryParse<tgCOStatus>(value, out status))
            {
                cOStatusField = status;
                COStatusSpecified = true;
            }
            else
            {
                COStatusSpecified = false;
            }
        }
    }

    [XmlIgnore()]
    public tgCOStatus COStatusEnum
    {
        get { return cOStatusField; }
        set { cOStatusField = value; }
    }

    [XmlIgnore()]
    public bool COStatusSpecified
    {
        get { return cOStatusFieldSpecified; }
        set { cOStatusFieldSpecified = value; }
    }

    [XmlElement(DataType = "nonNegativeInteger")]
    public string ALNBGroupNo
    {
        get { return aLNBGroupNoField; }
        set { aLNBGroupNoField = value; }
    }

    [XmlElement(DataType = "nonNegativeInteger")]
    public string ALNBSerNo
    {
        get { return aLNBSerNoField; }
        set { aLNBSerNoField = value; }
    }

    public tgAccepted Accepted
    {
        get { return acceptedField; }
        set { acceptedField = value; }
    }

    [XmlIgnore()]
    public bool AcceptedSpecified
    {
        get { return acceptedFieldSpecified; }
        set { acceptedFieldSpecified = value; }
    }

    public tgYesNo NotApplBoQ
    {
        get { return notApplBoQField; }
        set { notApplBoQField = value; }
    }

    [XmlIgnore()]
    public bool NotApplBoQSpecified
    {
        get { return notApplBoQFieldSpecified; }
        set { notApplBoQFieldSpecified = value; }
    }

    [XmlElement("CtlgAssign")]
    public tgCtlgAssign[] CtlgAssign
    {
        get { return ctlgAssignField; }
        set { ctlgAssignField = value; }
    }

    public tgBoQBody BoQBody
    {
        get { return boQBodyField; }
        set { boQBodyField = value; }
    }

    public tgTotals Totals
    {
        get { return totalsField; }
        set { totalsField = value; }
    }

    /// <summary>
    /// Totals as read from the loaded file, kept apart from Totals, which can be recalculated. Not
    /// serialized.
    /// </summary>
    [XmlIgnore()]
    public tgTotals TotalsFromLoaded8x { get; set; }

    public tgAlterBidStatus AlterBidStatus
    {
        get { return alterBidStatusField; }
        set { alterBidStatusField = value; }
    }

    [XmlIgnore()]
    public bool AlterBidStatusSpecified
    {
        get { return alterBidStatusFieldSpecified; }
        set { alterBidStatusFieldSpecified = value; }
    }

    [XmlAttribute(DataType = "ID")]
    public string ID
    {
        get { return idField; }
        set { idField = value; }
    }

    [XmlAttribute(DataType = "token")]
    public string RNoPart
    {
        get { return rNoPartField; }
        set { rNoPartField = value; }
    }

    /// <summary>
    /// Lot number, not serialized. UpdateTree sets it from RNoPart, and the GAEB 90 constructor
    /// sets it from the raw OZ.
    /// </summary>
    [XmlIgnore()]
    public string LotNo
    {
        get { return rLotNoField; }
        set { rLotNoField = value; }
    }

    public tgYesNo BidUpDownReq { get; set; }

    /// <summary>
    /// UpdateTree and the tGaebLot conversion check only this flag, not the BidUpDownReq value.
    /// </summary>
    [XmlIgnore()]
    public bool BidUpDownReqSpecified { get; set; }

    public decimal BidUpDownPct { get; set; }

    [XmlIgnore()]
    public bool BidUpDownPctSpecified { get; set; }

    /// <summary>
    /// True by default and after MergeOrders; MarkItemsAsUntouched clears it.
    /// </summary>
    [XmlIgnore()]
    public bool HasBeenTouched { get; set; }

    /// <summary>
    /// Gives every optional value a default with its Specified flag false, so nothing optional
    /// counts as present until set. A new category starts as touched.
    /// </summary>
    public tgBoQCtgy()
    {
        lblTxField = null;
        cPVCodeField = null;
        cONoField = null;
        cOStatusField = tgCOStatus.Recog;
        cOStatusFieldSpecified = false;
        aLNBGroupNoField = null;
        aLNBSerNoField = null;
        acceptedField = tgAccepted.AltAccept;
        acceptedFieldSpecified = false;
        // NotApplBoQ defaults to Yes but only counts once NotApplBoQSpecified is set, since
        // UpdateTree checks both.
        notApplBoQField = tgYesNo.Yes;
        notApplBoQFieldSpecified = false;
        ctlgAssignField = null;
        boQBodyField = null;
        totalsField = null;
        alterBidStatusField = tgAlterBidStatus.Identical;
        alterBidStatusFieldSpecified = false;
        idField = null;
        rNoPartField = null;
        rLotNoField = null;
        tmpNoPartField = null;
        HasBeenTouched = true;
    }

    /// <summary>
    /// Builds a category from a GAEB 90 group or lot node with at least three children. The first
    /// child gives the OZ, or the lot number for a lot; following children of line type "12" give
    /// the label; a sum line gives the totals. The body is built last from the same node. Other
    /// node types, or fewer children, leave the defaults.
    /// </summary>
    public tgBoQCtgy(GAEBBuildInfo buildInfo, GAEB90Node node, LoadStatistics.LoadStatistics loadStatistics)
        : this()
    {
        if (node.Type == TNode.LVGruppe || node.Type == TNode.Los)
        {
            if (node.Children.Count >= 3)
            {
                GAEB90Node ozNode = node.Children[0];
                _gaeb90RawOz = ozNode.OZ();

                // For a group, the OZ is pretty-printed by the mask, stored in the mask as the
                // last printed value, and its last part becomes RNoPart. For a lot, RNoPart is
                // empty, the trimmed raw OZ becomes LotNo, and _oz stays null.
                if (_gaeb90RawOz != null && _gaeb90RawOz.Length > 0)
                {
                    if (node.Type == TNode.LVGruppe)
                    {
                        string prettyOz = buildInfo.OzMask.PrettyPrint(_gaeb90RawOz, null);
                        buildInfo.OzMask.LastPrettyPrinted = prettyOz;
                        RNoPart = OzMask.LastPart(prettyOz);
                        _oz = prettyOz;
                    }
                    else
                    {
                        RNoPart = string.Empty;
                        LotNo = _gaeb90RawOz.Trim();
                    }
                }

                int index = 1;
                // Child 1 starts the label. If child 2 isn't also a "12" line, the label is that
                // single trimmed line.
                GAEB90Node textNode = node.Children[index];
                if (textNode != null && textNode.LineType == "12")
                {
                    GAEB90Node nextNode = node.Children[index + 1];
                    if (nextNode != null)
                    {
                        if (nextNode.LineType != "12")
                        {
                            // only one text line
                            string name = textNode.Name();
                            if (name != null && name.Length > 0)
                            {
                                name = name.Trim();
                                lblTxField = new tgMLText(name, "font-family:" + MarkupElement.FIXED_LENGTH_FONT + ";");
                            }
                        }
                        else
                        {
                            // several text lines
                            List<string> lines = new List<string>();
                            List<string> styles = new List<string>();
                            // Collects consecutive "12" lines from child 1 on, skipping empty
                            // ones, each with the fixed-length font style.
                            while (textNode != null && textNode.LineType == "12")
                            {
                                string lineText = textNode.Name();
                                if (lineText != null && lineText.Length > 0)
                                {
                                    lineText = lineText.Trim();
                                    lines.Add(lineText);
                                    styles.Add("font-family:" + MarkupElement.FIXED_LENGTH_FONT + ";");
                                }

                                index++;
                                if (index < node.Children.Count)
                                {
                                    textNode = node.Children[index];
                                }
                                else
                                {
                                    textNode = null;
                                }
                            }
                            lblTxField = new tgMLText(lines, styles);
                        }
                    }
                }
                else if (node.Type == TNode.Los)
                {
                    // A lot without text lines takes its label from the OZ node's name.
                    string name = ozNode.Name();
                    if (name != null && name.Length > 0)
                    {
                        name = name.Trim();
                        lblTxField = new tgMLText(name, "font-family:" + MarkupElement.FIXED_LENGTH_FONT + ";");
                    }
                }

                // The ID is derived from _oz as set above; a lot passes a null _oz.
                idField = tgGAEB.BuildAwardUniqueID(_oz);

                // The sums come from the first child of line type "32", otherwise "33", otherwise
                // "99". This search order decides which line wins when several are present.
                GAEB90Node sumNode = node.Children.Find(searchNode => searchNode.LineType == "32");
                if (sumNode == null)
                {
                    sumNode = node.Children.Find(searchNode => searchNode.LineType == "33");
                }
                if (sumNode == null)
                {
                    sumNode = node.Children.Find(searchNode => searchNode.LineType == "99");
                }

                if (sumNode != null)
                {
                    string sum = sumNode.Sum();
                    // Values made only of '-', '0' and spaces count as absent, so an all-zero sum
                    // leaves Totals untouched, and possibly null.
                    if (sum != null && sum.Trim(new char[] { '-', '0', ' ' }).Length > 0)
                    {
                        if (Totals == null)
                        {
                            Totals = new tgTotals();
                        }
                        try
                        {
                            Totals.Total = decimal.Parse(new FixedPointMask(2).PrettyPrint(sum));
                        }
                        catch (Exception)
                        {
                            // A parse failure leaves Total null rather than zero.
                            Totals.Total = null;
                        }
                    }

                    string grossSum = sumNode.GrosSum();
                    if (grossSum != null && grossSum.Trim(new char[] { '-', '0', ' ' }).Length > 0)
                    {
                        if (Totals == null)
                        {
                            Totals = new tgTotals();
                        }
                        try
                        {
                            Totals.TotalGross = decimal.Parse(new FixedPointMask(2).PrettyPrint(grossSum));
                            Totals.TotalGrossSpecified = true;
                        }
                        catch (Exception)
                        {
                            Totals.TotalGrossSpecified = false;
                        }
                    }

                    string vat = sumNode.Ust();
                    if (vat != null && vat.Trim(new char[] { '-', '0', ' ' }).Length > 0)
                    {
                        if (Totals == null)
                        {
                            Totals = new tgTotals();
                        }
                        try
                        {
                            Totals.VAT = decimal.Parse(new FixedPointMask(2).PrettyPrint(vat));
                            Totals.VATSpecified = true;
                        }
                        catch (Exception)
                        {
                            Totals.VATSpecified = false;
                        }
                    }

                    // An absolute discount takes precedence, and the relative one is read only
                    // without it. "1000000" is skipped because GetGAEB90Export writes a 0 %
                    // discount as exactly that.
                    if (sumNode.DiscAbs() != null && sumNode.DiscAbs().Trim(new char[] { '-', '0', ' ' }).Length > 0)
                    {
                        if (Totals == null)
                        {
                            Totals = new tgTotals();
                        }
                        try
                        {
                            Totals.DiscountAmt = decimal.Parse(new FixedPointMask(2).PrettyPrint(sumNode.DiscAbs()));
                            Totals.DiscountAmtSpecified = true;
                            Totals.DiscountPcnt = 0;
                            Totals.DiscountPcntSpecified = false;
                        }
                        catch (Exception ex)
                        {
                            Totals.DiscountAmtSpecified = false;
                            ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgBoQCtgy::tgBoQCtgy()", ex);
                        }
                    }
                    else if (sumNode.DiscRel() != null && sumNode.DiscRel().Trim().Length > 0 && sumNode.DiscRel() != "1000000")
                    {
                        if (Totals == null)
                        {
                            Totals = new tgTotals();
                        }
                        try
                        {
                            decimal factor = decimal.Parse(new FixedPointMask(6).PrettyPrint(sumNode.DiscRel()));
                            // The read factor is the remaining share: a factor of 0.95 gives (1 -
                            // 0.95) * 100 = 5 %.
                            Totals.DiscountPcnt = (1 - factor) * 100;
                            Totals.DiscountPcntSpecified = true;
                            Totals.DiscountAmt = 0;
                            Totals.DiscountAmtSpecified = false;
                        }
                        catch (Exception ex)
                        {
                            Totals.DiscountPcntSpecified = false;
                            ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgBoQCtgy::tgBoQCtgy()", ex);
                        }
                    }
                }

                // The body is built from the same GAEB 90 node after the header data above.
                boQBodyField = new tgBoQBody(buildInfo, node, loadStatistics);
            }
        }
        HasBeenTouched = true;
    }

    /// <summary>
    /// Converts the category to a lot summary for load statistics. It carries name and OZ, "Yes"
    /// for bid up/down when that flag is set, the calculated totals unless the file is open
    /// read-only, and the loaded totals marked as read. A null category gives an empty lot.
    /// </summary>
    public static explicit operator LoadStatistics.tGaebLot(tgBoQCtgy myThis)
    {
        LoadStatistics.tGaebLot lot = new LoadStatistics.tGaebLot();
        if (myThis != null)
        {
            lot.Name = myThis.CategoryName;
            lot.OZ = myThis._oz;
            if (myThis.BidUpDownReqSpecified)
            {
                lot.BidUpDownReq = "Yes";
            }
            if (myThis.Totals != null && ParserGlobals.Instance.CurrentState != State.ReadOnlyFileOpen)
            {
                lot.TotalsCalculated = (LoadStatistics.tGaebTotals)myThis.Totals;
                lot.TotalsCalculated.ReadNotCalculated = false;
            }
            if (myThis.TotalsFromLoaded8x != null)
            {
                lot.TotalsRead = (LoadStatistics.tGaebTotals)myThis.TotalsFromLoaded8x;
                lot.TotalsRead.ReadNotCalculated = true;
            }
        }
        return lot;
    }

    /// <summary>
    /// Carries only name and OZ; a null category gives an empty descriptor.
    /// </summary>
    public static explicit operator LoadStatistics.tGaebLotDescriptor(tgBoQCtgy myThis)
    {
        LoadStatistics.tGaebLotDescriptor descriptor = new LoadStatistics.tGaebLotDescriptor();
        if (myThis != null)
        {
            descriptor.Name = myThis.CategoryName;
            descriptor.OZ = myThis._oz;
        }
        return descriptor;
    }
  }
}
