/*
 * Builds the table rows that show an item's unit-price breakdown, VAT rate, discount and bidder
 * comment in the markup tree. Each method takes the node for this item (DataClass) and the parent
 * settings (InfoClass) and returns rows of three or four cells. Editable spans get a setter on
 * this item and, for the price parts and the discount, a second setter on the node's price
 * objects, so an edit updates both. Currency spans take the current symbol from the VAT rate
 * center and subscribe to its change event. PriceSplitRows and BidCommRow replace this item's
 * validity-group fields on every call with a new group holding the spans they create.
 */
namespace GaebXmlData {
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using FenveLin;
    using FenveLin.DataObjects;
    
    
    public partial class tgItem : IXml2Tree, ILineImporter, IAddFormulaRow {

        // methods -----------
        public List<MarkupElement> PriceSplitRows
			(DataClass treeItem, InfoClass parentInfo)
		{
			// Stays empty when PriceSplitInfo is null, or has zero parts and no time label.
			var retval = new List<MarkupElement>();

			// A null TwoDigitsEnforced counts as false. The first format always shows two
			// decimals; the second allows an optional third, so 1.125 shows as "1.125" rather than
			// "1.13", and 1234.5 shows as "1,234.50" in both.
			var displayFormat= (parentInfo.TwoDigitsEnforced ?? false) || parentInfo.GaebTypeOfRequest == InfoClass.GAEBType.GAEB90? "{0:#,##0.00}":"{0:#,##0.00#}";
			// Stays empty unless the request is GAEB90, so appending it leaves the other spans'
			// styles unchanged.
			var style90="";
			if (parentInfo.GaebTypeOfRequest == InfoClass.GAEBType.GAEB90)
			{
				// Appended to the part spans' styles to cap the input length and use the
				// fixed-width font.
				style90 = $"MaxLength:10;font-family:{MarkupElement.FIXED_LENGTH_FONT};";
			}
			// Needs a non-null PriceSplitInfo with at least one part; this block adds the heading
			// row and the row for part 1.
			if (parentInfo.PriceSplitInfo !=null && parentInfo.PriceSplitInfo.PricePartCount >= 1)
			{
				// The heading sits in the second of four columns, the same column as the part
				// names below.
				var cell1=TableElementBuilder.Cell("Aufgliederung des Einheitspreises");
				var emptyrow = TableElementBuilder.Row(TableElementBuilder.Cell(""), cell1, TableElementBuilder.Cell(""), TableElementBuilder.Cell(""));
				retval.Add(emptyrow);

				// A new group per call, filled with every part span built below, so earlier spans
				// drop out of it.
				_priceSplitValidityGroup = new ValidityGroupOr();
				var priceCell = new MarkupElement(ElementType.td);
                BidirectionalMarkupElement priceSpan = null;
                // Items in an up/down category get the BidirectionalMarkupElement factory, all
                // others the EditableMarkupElement one. The value starts as the special Null when
                // UPComp1 was not given; SetUPComp1 writes edits back to this item and
                // SetSplitPrice1 to the node's price.
                if (parentInfo.PartOfUpDownBoqCtgy)
                {
                    priceSpan = BidirectionalMarkupElement.NumberSpan(displayFormat, UPComp1Specified ? new DecimalEx(UPComp1) : new DecimalEx(DecimalEx.SpecialType.Null),
                NumberFormatType.eCurrency, SetUPComp1, treeItem.OwnPrice.SetSplitPrice1, GaebInputFieldType.Pricesplit);
                }
                else
                {
                    priceSpan = EditableMarkupElement.NumberSpan(displayFormat, UPComp1Specified ? new DecimalEx(UPComp1) : new DecimalEx(DecimalEx.SpecialType.Null),
                NumberFormatType.eCurrency, SetUPComp1, treeItem.OwnPrice.SetSplitPrice1, GaebInputFieldType.Pricesplit);
                }
                priceSpan.Style = priceSpan.Style+style90;
                treeItem.OwnPrice.FunctionToCallOnChangeSplit=_priceSpan.SetContent;
                // The symbol is read once here; the subscription on the next line keeps it current
                // after a later currency change.
                priceSpan.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
				parentInfo.VatRateCenter.CallOnChangeCurrencyShort += priceSpan.SetCurrencyShort;
				_priceSplitValidityGroup.Add(priceSpan);
				// A value read from the file counts as valid and is copied into the node's
				// SplitPrice1 now, before any edit happens.
				if (UPComp1Specified)
				{
					priceSpan.OwnContentIsValid = true;
					treeItem.OwnPrice.SplitPrice1 = UPComp1;
				}
				priceCell.Children.Add(priceSpan);
                // Names is indexed by part number minus one, so it must hold at least
                // PricePartCount entries or the lookup throws.
                var namecell = TableElementBuilder.Cell(parentInfo.PriceSplitInfo.Names[0], "align:right;", "align:right;");
				retval.Add(TableElementBuilder.Row(TableElementBuilder.Cell(""), namecell, priceCell, TableElementBuilder.Cell("")));
			}
			// The blocks below dereference PriceSplitInfo without their own null check, so this
			// return has to stay in front of them.
			if (parentInfo.PriceSplitInfo == null)
			{
				return retval;
			}
			// Parts 2 to 6 repeat the part-1 pattern with their own UPComp and SplitPrice members.
			// The tests use >=, so a count of 3 yields rows for parts 1, 2 and 3, and a count
			// above 6 still yields only six part rows.
			if (parentInfo.PriceSplitInfo.PricePartCount >= 2)
			{
				var priceCell = new MarkupElement(ElementType.td);
                BidirectionalMarkupElement priceSpan = null;
                if (parentInfo.PartOfUpDownBoqCtgy)
                {
                    priceSpan = BidirectionalMarkupElement.NumberSpan(displayFormat, UPComp2Specified ? new DecimalEx(UPComp2) : new DecimalEx(DecimalEx.SpecialType.Null),
                NumberFormatType.eCurrency, SetUPComp2, treeItem.OwnPrice.SetSplitPrice2, GaebInputFieldType.Pricesplit);
                }
                else
                {
                    priceSpan = EditableMarkupElement.NumberSpan(displayFormat, UPComp2Specified ? new DecimalEx(UPComp2) : new DecimalEx(DecimalEx.SpecialType.Null),
                NumberFormatType.eCurrency, SetUPComp2, treeItem.OwnPrice.SetSplitPrice2, GaebInputFieldType.Pricesplit);
                }
                priceSpan.Style = priceSpan.Style+style90;
                priceSpan.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
				parentInfo.VatRateCenter.CallOnChangeCurrencyShort += priceSpan.SetCurrencyShort;
				priceCell.Children.Add(priceSpan);
				_priceSplitValidityGroup.Add(priceSpan);
				if (UPComp2Specified)
				{
					priceSpan.OwnContentIsValid = true;
					treeItem.OwnPrice.SplitPrice2 = UPComp2;
				}
                var namecell = TableElementBuilder.Cell(parentInfo.PriceSplitInfo.Names[1], "align:right;", "align:right;");
                retval.Add(TableElementBuilder.Row(TableElementBuilder.Cell(""), namecell, priceCell, TableElementBuilder.Cell("")));
			}
			// Part 3, using Names[2].
			if (parentInfo.PriceSplitInfo.PricePartCount >= 3)
			{
				var priceCell = new MarkupElement(ElementType.td);
                BidirectionalMarkupElement priceSpan = null;
                if (parentInfo.PartOfUpDownBoqCtgy)
                {
                    priceSpan = BidirectionalMarkupElement.NumberSpan(displayFormat, UPComp3Specified ? new DecimalEx(UPComp3) : new DecimalEx(DecimalEx.SpecialType.Null),
                NumberFormatType.eCurrency, SetUPComp3, treeItem.OwnPrice.SetSplitPrice3, GaebInputFieldType.Pricesplit);
                }
                else
                {
                    priceSpan = EditableMarkupElement.NumberSpan(displayFormat, UPComp3Specified ? new DecimalEx(UPComp3) : new DecimalEx(DecimalEx.SpecialType.Null),
                NumberFormatType.eCurrency, SetUPComp3, treeItem.OwnPrice.SetSplitPrice3, GaebInputFieldType.Pricesplit);
                }
                priceSpan.Style = priceSpan.Style + style90;
                priceSpan.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
				parentInfo.VatRateCenter.CallOnChangeCurrencyShort += priceSpan.SetCurrencyShort;
				priceCell.Children.Add(priceSpan);
				_priceSplitValidityGroup.Add(priceSpan);
				if (UPComp3Specified)
				{
					priceSpan.OwnContentIsValid = true;
					treeItem.OwnPrice.SplitPrice3 = UPComp3;
				}
                var namecell = TableElementBuilder.Cell(parentInfo.PriceSplitInfo.Names[2], "align:right;", "align:right;");
                retval.Add(TableElementBuilder.Row(TableElementBuilder.Cell(""), namecell, priceCell, TableElementBuilder.Cell("")));
			}
			// Part 4, using Names[3].
			if (parentInfo.PriceSplitInfo.PricePartCount >= 4)
			{
				var priceCell = new MarkupElement(ElementType.td);
                BidirectionalMarkupElement priceSpan = null;
                if (parentInfo.PartOfUpDownBoqCtgy)
                {
                    priceSpan = BidirectionalMarkupElement.NumberSpan(displayFormat, UPComp4Specified ? new DecimalEx(UPComp4) : new DecimalEx(DecimalEx.SpecialType.Null),
                NumberFormatType.eCurrency, SetUPComp4, treeItem.OwnPrice.SetSplitPrice4, GaebInputFieldType.Pricesplit);
                }
                else
                {
                    priceSpan = EditableMarkupElement.NumberSpan(displayFormat, UPComp4Specified ? new DecimalEx(UPComp4) : new DecimalEx(DecimalEx.SpecialType.Null),
                NumberFormatType.eCurrency, SetUPComp4, treeItem.OwnPrice.SetSplitPrice4, GaebInputFieldType.Pricesplit);
                }
                priceSpan.Style = priceSpan.Style + style90;
                priceSpan.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
				parentInfo.VatRateCenter.CallOnChangeCurrencyShort += priceSpan.SetCurrencyShort;
				priceCell.Children.Add(priceSpan);
				_priceSplitValidityGroup.Add(priceSpan);
				if (UPComp4Specified)
				{
					priceSpan.OwnContentIsValid = true;
					treeItem.OwnPrice.SplitPrice4 = UPComp4;
				}
                var namecell = TableElementBuilder.Cell(parentInfo.PriceSplitInfo.Names[3], "align:right;", "align:right;");
                retval.Add(TableElementBuilder.Row(TableElementBuilder.Cell(""), namecell, priceCell, TableElementBuilder.Cell("")));
			}
			// Part 5, using Names[4].
			if (parentInfo.PriceSplitInfo.PricePartCount >= 5)
			{
				var priceCell = new MarkupElement(ElementType.td);
                BidirectionalMarkupElement priceSpan = null;
                if (parentInfo.PartOfUpDownBoqCtgy)
                {
                    priceSpan = BidirectionalMarkupElement.NumberSpan(displayFormat, UPComp5Specified ? new DecimalEx(UPComp5) : new DecimalEx(DecimalEx.SpecialType.Null),
                NumberFormatType.eCurrency, SetUPComp5, treeItem.OwnPrice.SetSplitPrice5, GaebInputFieldType.Pricesplit);
                }
                else
                {
                    priceSpan = EditableMarkupElement.NumberSpan(displayFormat, UPComp5Specified ? new DecimalEx(UPComp5) : new DecimalEx(DecimalEx.SpecialType.Null),
                NumberFormatType.eCurrency, SetUPComp5, treeItem.OwnPrice.SetSplitPrice5, GaebInputFieldType.Pricesplit);
                }
                priceSpan.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
				parentInfo.VatRateCenter.CallOnChangeCurrencyShort += priceSpan.SetCurrencyShort;
				priceCell.Children.Add(priceSpan);
				_priceSplitValidityGroup.Add(priceSpan);
				if (UPComp5Specified)
				{
					priceSpan.OwnContentIsValid = true;
					treeItem.OwnPrice.SplitPrice5 = UPComp5;
				}
                var namecell = TableElementBuilder.Cell(parentInfo.PriceSplitInfo.Names[4], "align:right;", "align:right;");
                retval.Add(TableElementBuilder.Row(TableElementBuilder.Cell(""), namecell, priceCell, TableElementBuilder.Cell("")));
			}
			// Part 6, using Names[5].
			if (parentInfo.PriceSplitInfo.PricePartCount >= 6)
			{
				var priceCell = new MarkupElement(ElementType.td);
                BidirectionalMarkupElement priceSpan = null;
                if (parentInfo.PartOfUpDownBoqCtgy)
                {
                    priceSpan = BidirectionalMarkupElement.NumberSpan(displayFormat, UPComp6Specified ? new DecimalEx(UPComp6) : new DecimalEx(DecimalEx.SpecialType.Null),
                NumberFormatType.eCurrency, SetUPComp6, treeItem.OwnPrice.SetSplitPrice6, GaebInputFieldType.Pricesplit);
                }
                else
                {
                    priceSpan = EditableMarkupElement.NumberSpan(displayFormat, UPComp6Specified ? new DecimalEx(UPComp6) : new DecimalEx(DecimalEx.SpecialType.Null),
                NumberFormatType.eCurrency, SetUPComp6, treeItem.OwnPrice.SetSplitPrice6, GaebInputFieldType.Pricesplit);

                }
                priceSpan.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
				parentInfo.VatRateCenter.CallOnChangeCurrencyShort += priceSpan.SetCurrencyShort;
				priceCell.Children.Add(priceSpan);
				_priceSplitValidityGroup.Add(priceSpan);
				if (UPComp6Specified)
				{
					priceSpan.OwnContentIsValid = true;
					treeItem.OwnPrice.SplitPrice6 = UPComp6;
				}
                var namecell = TableElementBuilder.Cell(parentInfo.PriceSplitInfo.Names[5], "align:right;", "align:right;");
                retval.Add(TableElementBuilder.Row(TableElementBuilder.Cell(""), namecell, priceCell, TableElementBuilder.Cell("")));
			}
			// The time row depends only on the label, not on PricePartCount, so it can appear with
			// zero price parts.
			if (!String.IsNullOrWhiteSpace(parentInfo.PriceSplitInfo.TimeLabel))
			{
				var priceCell2 = new MarkupElement(ElementType.td);
                priceCell2.Style = "vertical-align:middle;margin-top:3;";
                // Unlike the part spans, this one is an amount with no setter on the node and is
                // not added to the validity group, so only SetTimeQu sees its edits.
                BidirectionalMarkupElement priceSpan2 = null;
                if (parentInfo.PartOfUpDownBoqCtgy)
                {
                    priceSpan2 = BidirectionalMarkupElement.NumberSpan(
                displayFormat, TimeQuSpecified?new DecimalEx(TimeQu):
                new DecimalEx(DecimalEx.SpecialType.Null),
                NumberFormatType.eAmount, SetTimeQu, null
                , GaebInputFieldType.Pricesplit);
                }
                else
                {
                    priceSpan2 = EditableMarkupElement.NumberSpan(
                displayFormat, TimeQuSpecified ? new DecimalEx(TimeQu) :
                   new DecimalEx(DecimalEx.SpecialType.Null),
                NumberFormatType.eAmount, SetTimeQu, null
                , GaebInputFieldType.Pricesplit);
                }
                priceSpan2.Style = "vertical-align:middle;";
				priceCell2.Children.Add(priceSpan2);
                // The unit label follows the input in the same cell, with a leading space to
                // separate it.
                priceCell2.Children.Add(MarkupElement.Span($" {parentInfo.PriceSplitInfo.TimeLabel}", "vertical-align:middle;"));
				// Marks the span valid, but no time value is copied to the node, unlike the price
				// parts.
				if (TimeQuSpecified)
				{
                    priceSpan2.OwnContentIsValid = true;
				}
				var namecell = TableElementBuilder.Cell("Zeitansatz", "align:right;vertical-align:middle;margin-top:3;", "align:right;vertical-align:middle;");
				var emptycell = TableElementBuilder.CellWithMoreMargin("");
                var emptycell2 = TableElementBuilder.CellWithMoreMargin(" ");
                // Cell order is the " " cell, the label, the value with its unit, then the empty
                // cell.
                retval.Add(TableElementBuilder.Row(emptycell2, namecell, priceCell2, emptycell));
			}
            // Every row built here, the heading row included, is tagged UPCompX.
            foreach(var x in retval)
            {
                x.MarkupType = MarkupElementType.UPCompX;
            }
			return retval;
		}

        /// <summary>
        /// Picks the high rate for VatLevel.Standard and the low rate for any other level, falling
        /// back to "n.a." when that rate is null; a rate of 19 shows as "19.0% MwSt.  ".
        /// </summary>
        public MarkupElement VatRow(DataClass treeItem, InfoClass parentInfo)
        {
            var vatcell = TableElementBuilder.Cell("");
            string vatRate = null;
            if (treeItem.OwnPrice.VAT == VatLevel.Standard)
            {
                if (parentInfo.VatRateCenter.HighVatRate != null)
                {
                    vatRate = String.Format("{0:0.0}% MwSt.  ", parentInfo.VatRateCenter.HighVatRate);
                }
                else
                {
                    vatRate = "n.a.";
                }
            }
            else
            {
                if (parentInfo.VatRateCenter.LowVatRate != null)
                {
                    vatRate = String.Format("{0:0.0}% MwSt.  ", parentInfo.VatRateCenter.LowVatRate);
                }
                else
                {
                    vatRate = "n.a.";
                }
            }
            // Display only: no setter and input field type None.
            var vatRateSpan = BidirectionalMarkupElement.TextSpan(vatRate, null, GaebInputFieldType.None);
            // Uses the same pattern as the initial text, so a later numeric update renders like
            // the first one.
            vatRateSpan.NumberFormatString = "{0:0.0}% MwSt.  ";
            // Kept on the node so it can refresh the rate text after the VAT level changes.
            treeItem.VatRateDisplay = vatRateSpan;
            vatcell.Children.Add(vatRateSpan);
            // The change button is added only when the file was not opened read-only; the node's
            // VatButtonPressed handles the press.
            if (ParserGlobals.Instance.CurrentState != State.ReadOnlyFileOpen)
            {
                var changeVatButton = new ButtonMarkupElement("ändern", treeItem.VatButtonPressed);
                vatcell.Children.Add(changeVatButton);
            }
            vatcell.Style = "margin-top:2;margin-bottom:2;";
            var somerow = TableElementBuilder.Row
                (TableElementBuilder.Cell("", "margin-top:5;", null), vatcell,
                TableElementBuilder.Cell("", "margin-top:5;", null));
            // Returns a three-cell row tagged VatControl.
            somerow.MarkupType = MarkupElementType.VatControl;
            return somerow;
        }

        /// <summary>
        /// Returns null when no discount percentage was given, so callers must allow a missing row.
        /// </summary>
        public MarkupElement DiscountRow(DataClass treeItem, InfoClass parentInfo)
        {
            var emptycell = TableElementBuilder.Cell("");
            var emptycell2 = TableElementBuilder.Cell("");
            var emptycell3 = TableElementBuilder.Cell("");
            var emptycell4 = TableElementBuilder.Cell("");
            if (DiscountPcntSpecified == true)
            {
                // Cell 2 holds the label span followed by the percentage input.
                var discountspan = MarkupElement.Span(DISCOUNT, MARGIN);
                // DiscountPcnt contains the value in the xml:  DiscountPcnt=Nachlass
                //  we will display it in the UI as Aufschlag or Nachlass, and display the opposite value
                BidirectionalMarkupElement discountpercent = null;
                BidirectionalMarkupElement discountcurrencyspan=null;
                BidirectionalMarkupElement ittotalamountprice=null;
                if (ParserGlobals.Instance.LoadingEditableDA86==true)
                {
                    // The stored percentage is negated for display: a DiscountPcnt of 5 shows as a
                    // negative value and -2.5 as a positive one. The format has separate sections
                    // for positive, negative and zero; SetDiscount updates this item and
                    // SetDiscountRelativeInv the node's sum prices.
                    discountpercent = BidirectionalMarkupElement.NumberSpan("{0:#,+##0.0#;-#,##0.0#;#,##0.0#}",
                        DiscountPcntSpecified? new DecimalEx(DiscountPcnt * decimal.MinusOne):new DecimalEx(DecimalEx.SpecialType.Null), NumberFormatType.eSignedPercentage, SetDiscount, treeItem.SumPrices.SetDiscountRelativeInv, GaebInputFieldType.DiscountPercent);
                    // Only the DA86 branch sets OwnContentIsValid on the percentage span.
                    discountpercent.OwnContentIsValid=DiscountPcntSpecified;
                    discountpercent.Style="width:50";
                }
                else
                {
			        discountpercent = BidirectionalMarkupElement.NumberSpan("{0:#,+##0.0#;-#,##0.0#;#,##0.0#}",
			        DiscountPcntSpecified? new DecimalEx(DiscountPcnt * decimal.MinusOne):new DecimalEx(DecimalEx.SpecialType.Null), NumberFormatType.eSignedPercentage, SetDiscount,
			        treeItem.SumPrices.SetDiscountRelativeInv, GaebInputFieldType.DiscountPercent);
			        discountpercent.Style="width:50";
                }
                emptycell2.Children.Add(discountspan);
                emptycell2.Children.Add(discountpercent);
                emptycell2.Style = "align:right;";
				
				// Display only, with no setter: a DiscountAmt of 12.50 shows as "-12.50".
				discountcurrencyspan = BidirectionalMarkupElement.NumberSpan("{0:+#,##0.00;-#,##0.00;#,##0.00}",
				   treeItem.OwnPrice.DiscountAmt * decimal.MinusOne,
				   NumberFormatType.eCurrency,null, null,GaebInputFieldType.None);
                discountcurrencyspan.CurrencyShortest=parentInfo.VatRateCenter.CurrencyShort;
				parentInfo.VatRateCenter.CallOnChangeCurrencyShort+= discountcurrencyspan.SetCurrencyShort;
                emptycell3.Children.Add(discountcurrencyspan);
                emptycell3.Style = "align:right;";
                // The node calls this to refresh the amount text whenever the discount amount
                // changes.
                treeItem.OwnPrice.FunctionToCallOnChangeDiscountString = discountcurrencyspan.SetContent;
				// Uses the node's alternative format when set, else two decimals, and shows
				// AltSumPrice instead of SumPrice when NoSumPrice is set.
				ittotalamountprice = BidirectionalMarkupElement.NumberSpan(
					treeItem.OwnPrice.AltSumPriceFormatString!=null?treeItem.OwnPrice.AltSumPriceFormatString: "{0:#,##0.00}",

					treeItem.OwnPrice.NoSumPrice ? treeItem.OwnPrice.AltSumPrice : treeItem.OwnPrice.SumPrice,
					NumberFormatType.eCurrency,SetIT,null, GaebInputFieldType.SumPrice);
					ittotalamountprice.Style="text-decoration:underline;";
                ittotalamountprice.CurrencyShortest=parentInfo.VatRateCenter.CurrencyShort;
				parentInfo.VatRateCenter.CallOnChangeCurrencyShort+=ittotalamountprice.SetCurrencyShort;
                emptycell4.Children.Add(ittotalamountprice);
                emptycell4.Style = "align:right;";

                // The node calls this to refresh the total text when the sum changes.
                treeItem.OwnPrice.FunctionToCallOnChangeTotalString = ittotalamountprice.SetContent;
                var somerow = TableElementBuilder.Row(emptycell, emptycell2, emptycell3, emptycell4);
                somerow.EditableMarkupType = EditableMarkupElementType.NotEditable;  // we want to prevent users from editing values in the UI which are calculated from values of other fields
                return somerow;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a single three-cell row: the label, then every bidder comment text as a
        /// multiline editable span.
        /// </summary>
        public List<MarkupElement> BidCommRow
            (DataClass treeItem, InfoClass parentInfo)
		{
			List<MarkupElement> retval=null;
			
        	// A missing comment is replaced on this item by one empty text, so an empty, editable
        	// comment row is still built.
        	if (bidCommField == null)
			{
				bidCommField=new tgMLText[]{new tgMLText("")};
			}
			
			if (bidCommField != null)
			{
				// A new group per call holding every comment span created below.
				_bidCommValidityGroup = new ValidityGroupTrue();
				retval=new List<MarkupElement>();
				var markupCollection = new List<MarkupElement>();
                foreach (var x in bidCommField)
                {
                    if (x != null && x.Items!=null)
                    {
                        // Reset for each comment entry, so no line break separates the last text
                        // of one entry from the first text of the next.
                        var addbr = true; // true to prevent adding br as the first element, since we do not know which one is the first yet 
                        // The nth text is paired with the nth setter through the enumerator, so
                        // both sequences must keep the same order and length.
                        var stringlist = x.EditableElements(parentInfo);
                        var functionenum = x.SetterFunctions().GetEnumerator();
                        foreach (var plaintext in stringlist)
                        {
                            functionenum.MoveNext();
                            if (addbr)
                            {
                                addbr = false;
                            }
                            else
                            {
                                var lb = new MarkupElement(ElementType.br);
                                markupCollection.Add(lb);
                            }
                            var editableplaintext = EditableMarkupElement.MultilineTextSpan(plaintext, functionenum.Current, GaebInputFieldType.BidderComment);
                            // Every edit also calls BidderCommentEdited on this item.
                            editableplaintext.FunctionToCallOnEdit = BidderCommentEdited;
                            _bidCommValidityGroup.Add(editableplaintext);
                            markupCollection.Add(editableplaintext);
                        }
                    }
                }
                var emptycell = TableElementBuilder.Cell("Bieterkommentar");
                var markupCollectionCell = new MarkupElement(ElementType.td);
                markupCollectionCell.Children.AddRange(markupCollection);
                retval.Add(TableElementBuilder.Row(emptycell, markupCollectionCell, TableElementBuilder.Cell("")));
                foreach (var x in retval)
                {
                    // Tags the row as EmptyBidderComment.
                    x.EditableMarkupType = EditableMarkupElementType.EmptyBidderComment;
                }
            }
            return retval;
        }
	}
}
