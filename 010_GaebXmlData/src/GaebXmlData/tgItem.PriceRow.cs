/*
 * Builds the table row for one item that shows its quantity, unit, unit price and total price, and
 * ties those cells to the item's price model in the tree. The quantity cell is chosen case by
 * case: lump sum, quantity to be determined, editable DA86 loading, or alternative, on-demand and
 * not-applicable positions. Each case decides whether the span is editable or read-only, which
 * setters an edit calls on this item and on treeItem.OwnPrice, and which values are copied into
 * OwnPrice. The price and total spans are then chosen the same way and subscribed to currency
 * changes. VAT is pushed down the tree, and change callbacks link OwnPrice to treeItem.SumPrices.
 * The fields _qtySpan and _priceSpan are overwritten on each call, and ParserGlobals.Instance
 * flags steer most branches.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GaebXmlData {
  /// <summary>
  /// Ein Artikel der beauftragt wird.
  /// </summary>
  public partial class tgItem : GaebXmlData.IXml2Tree, ILineImporter, IAddFormulaRow {

    /// <summary>
    /// Creates the table row showing quantity, unit, unit price and sum price
    /// </summary>
    /// <param name="firstCell">Any checkboxes or the like, or empty td element.</param>
    /// <param name="secondCell">OZ</param>
    /// <param name="treeItem">The tree data item of this position</param>
    /// <param name="parentInfo">Some information of the device which is generating the documents and computing the table</param>
    /// <returns>Table row element.</returns>
    public FenveLin.MarkupElement PriceRow(
                              FenveLin.MarkupElement firstCell,
                               FenveLin.MarkupElement secondCell,
                               FenveLin.DataClass treeItem,
                               FenveLin.InfoClass parentInfo)
    {
      // Holds the row built at the end; it is the only value returned.
      FenveLin.MarkupElement strongest_validity=null;
      // QtyTBD counts only when its Specified flag is set, so an unset field is treated as "no"
      // whatever it holds; LumpSumItem and UPBkdn below follow the same rule.
      bool qtyTBD = QtyTBDSpecified &&  (QtyTBD == tgYes.Yes);
      bool lumpSum = LumpSumItemSpecified && LumpSumItem == tgYesNo.Yes;
      // The breakdown path is used only when parentInfo carries price-split info that marks prices
      // as split and the item itself asks for a unit-price breakdown; the null test comes first so
      // PriceIsSplit is never read from a missing object.
      bool tryUpBkdn = (parentInfo.PriceSplitInfo != null) && parentInfo.PriceSplitInfo.PriceIsSplit && (UPBkdnSpecified && UPBkdn == tgYesNo.Yes);
      // Appended with += so any style the caller already set on its cell is kept.
      firstCell.Style+="vertical-align:middle;";

      // The quantity, unit and price cells are each a td wrapping a div; the spans go into the
      // divs later, and quantity and unit only when not loading editable DA86.
      FenveLin.MarkupElement mdQty = new FenveLin.MarkupElement(FenveLin.ElementType.td);
      FenveLin.MarkupElement mdQty_div = new FenveLin.MarkupElement(FenveLin.ElementType.div);

      mdQty_div.Style="align:right;vertical-align:middle;";
      mdQty.Children.Add(mdQty_div);

      FenveLin.MarkupElement mdUnit = new FenveLin.MarkupElement(FenveLin.ElementType.td);
      FenveLin.MarkupElement mdUnit_div = new FenveLin.MarkupElement(FenveLin.ElementType.div);
      mdUnit_div.Style="align:left;vertical-align:middle;";
      mdUnit.Children.Add(mdUnit_div);

      FenveLin.MarkupElement mdPrice = new FenveLin.MarkupElement(FenveLin.ElementType.td);
      FenveLin.MarkupElement mdPrice_div = new FenveLin.MarkupElement(FenveLin.ElementType.div);
      mdPrice_div.Style="align:right;vertical-align:middle;";
      mdPrice.Children.Add(mdPrice_div);
      FenveLin.MarkupElement unitframe=null;  //border around unit for OnDemand Pos
      // Stays null except in the two editable-DA86 branches; when null, the extra cell of the
      // seven-cell row is left empty.
      FenveLin.MarkupElement qtyperf_td=null;  // margin for quantity etc
      // here comes the setting of quantity and calc-sum-price functions
      if (lumpSum){
        // Lump sum during editable DA86 loading: the quantity is editable, and an edit calls both
        // this.SetQty and treeItem.OwnPrice.SetQuantity, so the item and the tree price stay in
        // step.
        if(FenveLin.ParserGlobals.Instance.LoadingEditableDA86){
          // A missing Qty is passed as a Null DecimalEx, so the field starts empty rather than
          // showing zero.
          _qtySpan = FenveLin.EditableMarkupElement.NumberSpan(
          "{0:#,##0.00#}",
            QtySpecified ? new FenveLin.DecimalEx(Qty) : new FenveLin.DecimalEx(FenveLin.DecimalEx.SpecialType.Null),
            FenveLin.NumberFormatType.eAmount,
            new FenveLin.MarkupElement.FunctionToCallOnEditType(this.SetQty),
            new FenveLin.MarkupElement.FunctionToCallOnEditType(treeItem.OwnPrice.SetQuantity),
            FenveLin.GaebInputFieldType.Quantity);
          // Read-only text showing QtyBackup and the unit. "{0:#,##0.00#}" gives two or three
          // decimals, e.g. 1234.5 becomes "1,234.50" and 2.125 stays "2.125", with separators
          // taken from the current culture.
          qtyperf_td = FenveLin.MarkupElement.Span(String.Format("{0:#,##0.00#}",QtyBackup) + "   " + _sQtyUnit + "   " ,"text-align:right;");
          // GAEB90 requests limit the field to 11 characters in a fixed-width font.
          if(parentInfo.GaebTypeOfRequest == FenveLin.InfoClass.GAEBType.GAEB90)_qtySpan.Style+="MaxLength:11;font-family:" +
            FenveLin.MarkupElement.FIXED_LENGTH_FONT + ";";
          // The content counts as valid only for a specified, non-zero quantity; the
          // quantity-to-be-determined branch below also accepts zero.
          if(QtySpecified && (Qty!=0)){
            _qtySpan.OwnContentIsValid = true;
          }
          // The unit falls back to "_psch" when _sQtyUnit is null; the non-lump-sum branches pass
          // the unit through unchanged.
          treeItem.OwnPrice.SinglePrice = UP; treeItem.OwnPrice.Quantity = Qty; treeItem.OwnPrice.QuantityUnit = _sQtyUnit??"_psch";

          unitframe = FenveLin.MarkupElement.Span(_sQtyUnit);
          unitframe.Style += "width:30;text-align:left;";
          // Flags the tree item as a quantity-to-be-determined position.
          treeItem.PosFlags |= FenveLin.DataClass.POS_FLAG_TYPE.QTD;
          // EditableIfX86 is set only when the span really is a BidirectionalMarkupElement;
          // otherwise the cast yields null and nothing is set.
          FenveLin.BidirectionalMarkupElement editableQtySpan = _qtySpan as FenveLin.BidirectionalMarkupElement;
          if (editableQtySpan != null) {
            editableQtySpan.EditableIfX86 = true;
          }
        } else {
          // An unset quantity becomes 1 on the item itself, so later reads of Qty and QtySpecified
          // see the default too.
          if(QtySpecified == false){
            QtySpecified = true;
            Qty = 1;
          } else {
            // A lump sum with a quantity other than 1 is warned about only when the request was
            // not loaded as x86 or d86. The warning is added once as plain text and once as a
            // structured W2165 message that names the OZ as its source.
            if((Qty != 1)
              && (parentInfo.RequestLoaded != FenveLin.InfoClass.FileLoadedType.x86)
              && (parentInfo.RequestLoaded != FenveLin.InfoClass.FileLoadedType.d86))
            {
              String warning = String.Format("Position {0} ist eine Pauschalposition mit Menge <> 1.", _oz);
              parentInfo.LoadStats.AddWarning(warning);
              FenveLin.LoadStatistics.tMessageSource msgSource = new FenveLin.LoadStatistics.tMessageSource(this._oz, null);
              FenveLin.LoadStatistics.tMessage msg = new FenveLin.LoadStatistics.tMessage("W2165", "GAEB_DA_XML.Convert", "GaebXmlData.tgItem", "PriceRow()", "Warning", "Pauschalmenge ungleich 1", warning, msgSource);
              parentInfo.LoadStats.MessagesAward.AddWarning(msg);
            }
          }
          // A quantity of 1 is shown blank because it is the lump-sum default; e.g. 2 is shown as
          // "2.00".
          if (Qty != 1){
            String str_qty_z = String.Format("{0:#,##0.00#}",Qty);
            _qtySpan = FenveLin.MarkupElement.Span(str_qty_z);
          } else { //Show empty in this case...
            _qtySpan = FenveLin.MarkupElement.Span(" ") ;
          }
          unitframe = FenveLin.MarkupElement.Span(" " + _sQtyUnit);

          treeItem.OwnPrice.SinglePrice = UP; treeItem.OwnPrice.Quantity = Qty; treeItem.OwnPrice.QuantityUnit = _sQtyUnit??"_psch";
          // The discount is copied only when specified, so OwnPrice keeps its own default
          // otherwise.
          if(this.DiscountPcntSpecified){treeItem.OwnPrice.DiscountPcntSpecified = true; treeItem.OwnPrice.DiscountPcnt = this.DiscountPcnt;}
        }
      } else {
        // Quantity to be determined takes this branch unless an editable DA86 load is running for
        // an on-demand or not-applicable position; those fall through to the else branch below.
        if (qtyTBD &&
            (!FenveLin.ParserGlobals.Instance.LoadingEditableDA86 ||
              ((!_bOnDemandPositionWithPrice) && (!_bOnDemandPositionWithoutPrice) && !_notApplSpecifiedAndYes)
            ))
        {  //No Qty td on Optional Positions (OnDemand)
            String qtyFormat = "{0:#,##0.00#}";
            // Only these six exact spellings of area and volume units get exactly two decimals,
            // e.g. 12.345 shows as "12.35" instead of "12.345".
            if(this._sQtyUnit=="m²" || this._sQtyUnit=="m³" || this._sQtyUnit =="m2" || this._sQtyUnit =="m3" || this._sQtyUnit =="M2" || this._sQtyUnit =="M3" ) {
              qtyFormat = "{0:#,##0.00}";
            }
            // Items in an up/down BoQ category or marked not applicable get a bidirectional span;
            // others get a plain editable one, and both wire the same two setters.
            if(parentInfo.PartOfUpDownBoqCtgy || _notApplSpecifiedAndYes) {
              _qtySpan = FenveLin.BidirectionalMarkupElement.NumberSpan(
                qtyFormat,
                QtySpecified ? new FenveLin.DecimalEx(Qty): new FenveLin.DecimalEx(FenveLin.DecimalEx.SpecialType.Null),
                FenveLin.NumberFormatType.eAmount,
                new FenveLin.MarkupElement.FunctionToCallOnEditType(this.SetQty),
                new FenveLin.MarkupElement.FunctionToCallOnEditType(treeItem.OwnPrice.SetQuantity),
                FenveLin.GaebInputFieldType.Quantity);
            } else {
              _qtySpan = FenveLin.EditableMarkupElement.NumberSpan(
                qtyFormat,
                QtySpecified ? new FenveLin.DecimalEx(Qty) : new FenveLin.DecimalEx(FenveLin.DecimalEx.SpecialType.Null),
                FenveLin.NumberFormatType.eAmount,
                new FenveLin.MarkupElement.FunctionToCallOnEditType(this.SetQty),
                new FenveLin.MarkupElement.FunctionToCallOnEditType(treeItem.OwnPrice.SetQuantity),
                FenveLin.GaebInputFieldType.Quantity);
            }
            if(parentInfo.GaebTypeOfRequest == FenveLin.InfoClass.GAEBType.GAEB90) {
              _qtySpan.Style+="MaxLength:11;font-family:" + FenveLin.MarkupElement.FIXED_LENGTH_FONT + "text-align:right;";
            }
            if(QtySpecified){
              _qtySpan.OwnContentIsValid = true;
            }
            // Unlike the lump-sum branch, a null unit is passed through with no "_psch" fallback.
            treeItem.OwnPrice.SinglePrice = UP; treeItem.OwnPrice.Quantity = Qty; treeItem.OwnPrice.QuantityUnit = this._sQtyUnit ;
            if (this.DiscountPcntSpecified){treeItem.OwnPrice.DiscountPcntSpecified = true; treeItem.OwnPrice.DiscountPcnt = this.DiscountPcnt;}
            unitframe = FenveLin.MarkupElement.Span(" " + _sQtyUnit);
            treeItem.PosFlags |= FenveLin.DataClass.POS_FLAG_TYPE.QTD;
        } else {
          // Editable DA86 load of an ordinary position, i.e. one that is not alternative,
          // on-demand or not applicable.
          if(FenveLin.ParserGlobals.Instance.LoadingEditableDA86 && !(
              _bAlternPosition ||
              _bOnDemandPositionWithPrice ||
              _bOnDemandPositionWithoutPrice ||
              _notApplSpecifiedAndYes
            )){
            String qtyFormat = "{0:#,##0.00#}";
            if(this._sQtyUnit=="m²" || this._sQtyUnit=="m³" || this._sQtyUnit =="m2" || this._sQtyUnit =="m3" || this._sQtyUnit =="M2" || this._sQtyUnit =="M3" ) {
              qtyFormat = "{0:#,##0.00}";
            }
            _qtySpan = FenveLin.EditableMarkupElement.NumberSpan(
              qtyFormat,
              QtySpecified ? new FenveLin.DecimalEx(Qty) : new FenveLin.DecimalEx(FenveLin.DecimalEx.SpecialType.Null),
              FenveLin.NumberFormatType.eAmount,
              new FenveLin.MarkupElement.FunctionToCallOnEditType(this.SetQty),
              new FenveLin.MarkupElement.FunctionToCallOnEditType(treeItem.OwnPrice.SetQuantity),
              FenveLin.GaebInputFieldType.Quantity);
            // Assigned rather than appended, so any style set by NumberSpan is replaced; the
            // GAEB90 line below then appends to it.
            _qtySpan.Style = "text-align:right;";
            qtyperf_td = FenveLin.MarkupElement.Span(String.Format("{0:#,##0.00#}",QtyBackup) + "   " + _sQtyUnit + "   " ,"text-align:right;");
            if(parentInfo.GaebTypeOfRequest == FenveLin.InfoClass.GAEBType.GAEB90) _qtySpan.Style+="MaxLength:11;font-family:" + FenveLin.MarkupElement.FIXED_LENGTH_FONT + ";";
            if(QtySpecified && (Qty!=0)){
              _qtySpan.OwnContentIsValid = true;
            }
            treeItem.OwnPrice.SinglePrice = UP; treeItem.OwnPrice.Quantity = Qty; treeItem.OwnPrice.QuantityUnit = this._sQtyUnit ;
            unitframe = FenveLin.MarkupElement.Span(_sQtyUnit);
            unitframe.Style += "width:30;text-align:left;";
            treeItem.PosFlags |= FenveLin.DataClass.POS_FLAG_TYPE.QTD;
            FenveLin.BidirectionalMarkupElement editableQtySpan = _qtySpan as FenveLin.BidirectionalMarkupElement;
            if (editableQtySpan != null && FenveLin.ParserGlobals.Instance.LoadingEditableDA86) {
              editableQtySpan.EditableIfX86 = true;
            }
          } else {
            // Editable DA86 load of an alternative, on-demand or not-applicable position: the
            // quantity is shown as the text "n.a." and is not editable.
            if(FenveLin.ParserGlobals.Instance.LoadingEditableDA86 && (
              _bAlternPosition ||
              _bOnDemandPositionWithPrice ||
              _bOnDemandPositionWithoutPrice ||
              _notApplSpecifiedAndYes
            )){
              // A bitwise test on AppArgs; Qty is cleared only when the MergeOrders bit is not
              // set.
              if ((FenveLin.ParserGlobals.Instance.AppArgs & FenveLin.ApplicationArguments.MergeOrders) == 0)
              {// do not delete Qty for merged files!!
                Qty = 0m; QtySpecified = false;
              }
              string qtyFormat ="n.a.";
              _qtySpan = FenveLin.MarkupElement.Span(qtyFormat,"align:right;");
              unitframe = FenveLin.MarkupElement.Span(_sQtyUnit);
              unitframe.Style += "width:30;text-align:left;";
              // Setting these counters to zero and marking the item as holding no editable markup
              // leaves it out of the fillable-item counts in the tree.
              treeItem.OwnFillableItems=0;
              treeItem.OwnPositions=0;
              treeItem.OwnOpenFillableItems=0;
              treeItem.ContainedEditType = FenveLin.ContainsEditableMarkupElementType.ContainsNoEditableMarkup;
            } else
            {
              // Read-only display formatted from qtyField, with a trailing space before the unit
              // cell.
              String str_qty = String.Format("{0:#,##0.00#}",this.qtyField);
              _qtySpan = FenveLin.MarkupElement.Span(str_qty + " " , "align:right;");
              unitframe = FenveLin.MarkupElement.Span(" " + _sQtyUnit);
            }
            // After the clearing above, OwnPrice.Quantity becomes 0 for such positions unless
            // orders are being merged.
            treeItem.OwnPrice.SinglePrice = UP; treeItem.OwnPrice.Quantity = qtyField; treeItem.OwnPrice.QuantityUnit = this._sQtyUnit ;
            if(this.DiscountPcntSpecified){treeItem.OwnPrice.DiscountPcntSpecified = true; treeItem.OwnPrice.DiscountPcnt = this.DiscountPcnt;}
          }
        }
      }
      // The unit price span is bidirectional for editable DA86 loads, up/down BoQ categories and
      // not-applicable items. A null TwoDigitsEnforced counts as false and keeps up to three
      // decimals.
      if(FenveLin.ParserGlobals.Instance.LoadingEditableDA86 || parentInfo.PartOfUpDownBoqCtgy || _notApplSpecifiedAndYes) {
        _priceSpan = FenveLin.BidirectionalMarkupElement.NumberSpan(
          parentInfo.TwoDigitsEnforced.GetValueOrDefault() ? "{0:#,##0.00}" : "{0:#,##0.00#}",
            this.UPSpecified ? new FenveLin.DecimalEx(this.UP) : new FenveLin.DecimalEx(FenveLin.DecimalEx.SpecialType.Null),
            FenveLin.NumberFormatType.eCurrency,
            new FenveLin.MarkupElement.FunctionToCallOnEditType(this.SetUP),
            new FenveLin.MarkupElement.FunctionToCallOnEditType(treeItem.OwnPrice.SetSinglePrice),
            FenveLin.GaebInputFieldType.UnitPrice);
        _priceSpan.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
        // Each call adds a new handler, so the span's currency label follows later changes in
        // VatRateCenter.
        parentInfo.VatRateCenter.CallOnChangeCurrencyShort += new FenveLin.VatRateCenter.OnChangeStringType(_priceSpan.SetCurrencyShort);
      } else {
        // With a price breakdown, edits go through SetUPFromUPComp instead of SetUP.
        if (tryUpBkdn) {
          _priceSpan = FenveLin.BidirectionalMarkupElement.NumberSpan(
              parentInfo.TwoDigitsEnforced.GetValueOrDefault() ? "{0:#,##0.00}" : "{0:#,##0.00#}",
            this.UPSpecified ? new FenveLin.DecimalEx(this.UP) : new FenveLin.DecimalEx(FenveLin.DecimalEx.SpecialType.Null),
              FenveLin.NumberFormatType.eCurrency,
              new FenveLin.MarkupElement.FunctionToCallOnEditType(this.SetUPFromUPComp),
              new FenveLin.MarkupElement.FunctionToCallOnEditType(treeItem.OwnPrice.SetSinglePrice),
              FenveLin.GaebInputFieldType.UnitPrice);
          _priceSpan.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
          parentInfo.VatRateCenter.CallOnChangeCurrencyShort += new FenveLin.VatRateCenter.OnChangeStringType(_priceSpan.SetCurrencyShort);
        } else {
          _priceSpan = FenveLin.EditableMarkupElement.NumberSpan(
            parentInfo.TwoDigitsEnforced.GetValueOrDefault() ? "{0:#,##0.00}" : "{0:#,##0.00#}",
            this.UPSpecified ? new FenveLin.DecimalEx(this.UP) : new FenveLin.DecimalEx(FenveLin.DecimalEx.SpecialType.Null),
            FenveLin.NumberFormatType.eCurrency,
            new FenveLin.MarkupElement.FunctionToCallOnEditType(this.SetUP),
            new FenveLin.MarkupElement.FunctionToCallOnEditType(treeItem.OwnPrice.SetSinglePrice),
            FenveLin.GaebInputFieldType.UnitPrice);
          _priceSpan.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
          parentInfo.VatRateCenter.CallOnChangeCurrencyShort += new FenveLin.VatRateCenter.OnChangeStringType(_priceSpan.SetCurrencyShort);
          // Only in this plain editable branch is the price marked valid when UP is specified, and
          // only here does GAEB90 get its length limit.
          if(UPSpecified){
            _priceSpan.OwnContentIsValid = true;
          }
          if(parentInfo.GaebTypeOfRequest == FenveLin.InfoClass.GAEBType.GAEB90) {
            _priceSpan.Style+="MaxLength:10;font-family:" + FenveLin.MarkupElement.FIXED_LENGTH_FONT + ";";
          }
        }
      }
      //  Set text to display quantity and unit --------------
      this.UPNumberFormatString = parentInfo.TwoDigitsEnforced.GetValueOrDefault() ? "{0:#,##0.00}" : "{0:#,##0.00#}";
      // During editable DA86 loading the quantity and unit go into a combined cell built further
      // down, so they are added here only for the six-cell row.
      if (!FenveLin.ParserGlobals.Instance.LoadingEditableDA86)
      {
        mdQty_div.Children.Add(_qtySpan);
        if (unitframe != null)
        {
          mdUnit_div.Children.Add(unitframe);
        }
      }

      // Set text to display Unit price
      mdPrice_div.Children.Add(this._priceSpan);
      // check for the MD-sumprice-sets:
      FenveLin.MarkupElement mdSumPrice = new FenveLin.MarkupElement(FenveLin.ElementType.td);
      FenveLin.MarkupElement mdSumPrice_div = new FenveLin.MarkupElement(FenveLin.ElementType.div);
      mdSumPrice.Style = "vertical-align:middle;";
      FenveLin.BidirectionalMarkupElement sumPriceText = null;

      // initialize sum price
      // fill box if it is valid
      if (_notApplSpecifiedAndYes){
        FenveLin.ValidityGroupTrue o_valGrp = new FenveLin.ValidityGroupTrue();
        o_valGrp.Add(_priceSpan);
      }

      // With a discount, SetIT receives the discounted SumPrice, while the span shows the
      // undiscounted sum in parentheses and has no edit callbacks.
      if (DiscountPcntSpecified){
        SetIT(treeItem.OwnPrice.SumPrice.ToString());
        sumPriceText = FenveLin.BidirectionalMarkupElement.NumberSpan("({0:#,##0.00})",
          treeItem.OwnPrice.UndiscountedSumPrice,
          FenveLin.NumberFormatType.eCurrency,
          null,
          null,
          FenveLin.GaebInputFieldType.SumPrice);
        sumPriceText.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
        parentInfo.VatRateCenter.CallOnChangeCurrencyShort += new FenveLin.VatRateCenter.OnChangeStringType(sumPriceText.SetCurrencyShort);
      } else {
        // Alternative, on-demand-without-price and not-applicable items, as well as items in an
        // alternative category, show AltSumPrice in parentheses and never pass a total to SetIT.
        if(_bAlternPosition || _bOnDemandPositionWithoutPrice || _notApplSpecifiedAndYes
          || parentInfo.PartOfAlternativeBoqCtgy // On demand works on 'BoQType' therefore just 'BoQCtgy' not enough
          )
        {
          sumPriceText = FenveLin.BidirectionalMarkupElement.NumberSpan("({0:#,##0.00})",
            treeItem.OwnPrice.AltSumPrice,
            FenveLin.NumberFormatType.eCurrency,
            null,
            null,
            FenveLin.GaebInputFieldType.SumPrice);
          sumPriceText.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
          parentInfo.VatRateCenter.CallOnChangeCurrencyShort += new FenveLin.VatRateCenter.OnChangeStringType(sumPriceText.SetCurrencyShort);
        } else {
          // An ordinary position shows SumPrice underlined, and later edits of that span call
          // SetIT again.
          SetIT(treeItem.OwnPrice.SumPrice.ToString());
          sumPriceText = FenveLin.BidirectionalMarkupElement.NumberSpan("{0:#,##0.00}",
            treeItem.OwnPrice.SumPrice ,
            FenveLin.NumberFormatType.eCurrency,
            new FenveLin.MarkupElement.FunctionToCallOnEditType(SetIT),
            null,
            FenveLin.GaebInputFieldType.SumPrice);
          sumPriceText.Style = "text-decoration:underline;";
          sumPriceText.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
          parentInfo.VatRateCenter.CallOnChangeCurrencyShort += new FenveLin.VatRateCenter.OnChangeStringType(sumPriceText.SetCurrencyShort);
        }
      }
      // Deal with VAT

      if (this.VATSpecified)
      {
        try
        {
          // Returns true when the item's VAT is accepted by VatRateCenter, in which case the lower
          // rate is pushed down the tree.
          if (parentInfo.VatRateCenter.SetVATRateFromAward(this.VAT))
          { // inserted element is equal to or lower than vat and thus may contribute to the structured vat of upstair tree elements
            treeItem.SetLowVatDownTheTree(parentInfo.VatRateCenter);
          }
          else
          { // vat is higher than conf VAt3 therefor ignore and use vat3 to pass up
            // A VAT that is not accepted is dropped from the item, so the high rate is used for it
            // from now on.
            this.VATSpecified = false;
            treeItem.SetHighVatDownTheTree(parentInfo.VatRateCenter);
          }
        }
        catch (Exception x)
        {
          // Exceptions are logged and not rethrown, so the row is still built with whatever VAT
          // state was reached.
          FenveLin.ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "tgItem::PriceRow()", x);
        }
      }
      else
      {
        // Items with no VAT of their own also use the high rate.
        treeItem.SetHighVatDownTheTree(parentInfo.VatRateCenter);
      }
      // Collect price and add formulas etc in positions upstream
      treeItem.SumPrices.OwnPrice = new FenveLin.DoubleDecimal(treeItem.OwnPrice.SumPrice, treeItem.OwnPrice.VAT);
      if(sumPriceText != null){
        FenveLin.BidirectionalMarkupElement totalInputElement = sumPriceText as FenveLin.BidirectionalMarkupElement;
        // Total-string changes go to the undiscounted-total callback when discounted, matching the
        // value chosen for the span above.
        if(this.DiscountPcntSpecified)
          treeItem.OwnPrice.FunctionToCallOnChangeUndiscountedTotalString = new FenveLin.PositionPrice.FunctionToCallOnChangeStringType(totalInputElement.SetContent);
        else
          treeItem.OwnPrice.FunctionToCallOnChangeTotalString = new FenveLin.PositionPrice.FunctionToCallOnChangeStringType(totalInputElement.SetContent);
      }
      // A change of the item total reaches SumPrices.SetOwnPrice; SumPrices then reports to
      // PositionPriceChanged, but only when not in read-only mode.
      treeItem.OwnPrice.FunctionToCallOnChangeTotal = new FenveLin.PositionPrice.FunctionToCallOnChangeType(treeItem.SumPrices.SetOwnPrice);
      if(!FenveLin.ParserGlobals.Instance.ReadOnlyModus) {
        treeItem.SumPrices.CallOnChangeResult = new FenveLin.AccumulatedPrices.OnChangeTypeOldValNewVal(treeItem.PositionPriceChanged);
      }

      mdSumPrice_div.Children.Add(sumPriceText);
      mdSumPrice_div.Style = "align:right;";
      mdSumPrice.Children.Add(mdSumPrice_div);
        // The editable DA86 row has seven cells: the backup quantity cell, empty when qtyperf_td
        // is null; quantity and unit together in one cell; and an empty unit cell.
        if (FenveLin.ParserGlobals.Instance.LoadingEditableDA86) {
        FenveLin.MarkupElement qtyperf_td_td = new FenveLin.MarkupElement(FenveLin.ElementType.td);
        FenveLin.MarkupElement mdqp_div1 = new FenveLin.MarkupElement(FenveLin.ElementType.div);
        FenveLin.MarkupElement mdQty_td = new FenveLin.MarkupElement(FenveLin.ElementType.td);
        FenveLin.MarkupElement mdqp_div1Z = new FenveLin.MarkupElement(FenveLin.ElementType.div);
        mdqp_div1Z.Style = "align:right;";
        mdQty_td.Style = "vertical-align:middle;align:right;";
        mdqp_div1Z.Children.Add(_qtySpan);
        if(unitframe != null) {
          mdqp_div1Z.Children.Add(unitframe);
        }
        mdQty_td.Children.Add(mdqp_div1Z);
        FenveLin.MarkupElement mdUnit_td = new FenveLin.MarkupElement(FenveLin.ElementType.td);
        if (qtyperf_td != null){
          qtyperf_td_td.Style = "vertical-align:middle;align:right;";
          mdqp_div1.Children.Add(qtyperf_td);
          qtyperf_td_td.Children.Add(mdqp_div1);
        }
        strongest_validity = FenveLin.DataObjects.TableElementBuilder.Row(new FenveLin.MarkupElement[] { firstCell, secondCell, qtyperf_td_td, mdQty_td, mdUnit_td, mdPrice, mdSumPrice });
      } else {
        // The normal row has six cells, with quantity and unit in separate cells.
        strongest_validity = FenveLin.DataObjects.TableElementBuilder.Row(new FenveLin.MarkupElement[] { firstCell, secondCell, mdQty, mdUnit, mdPrice, mdSumPrice });
      }
      return strongest_validity;
    }
  }
}
