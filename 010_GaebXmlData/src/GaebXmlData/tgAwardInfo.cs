/*
 * Holds the award-information block of a GAEB XML document in the shape XmlSerializer reads and
 * writes. Private fields sit behind properties, and each optional value-type element is paired
 * with a ...Specified flag that the serializer checks before writing it; dates travel as strings
 * parsed with DateTime.TryParse. MarkupElements and CashDiscountMarkup turn the data into
 * MarkupElement table rows, and along the way read and change the shared ParserGlobals state and
 * wire currency edits into parentInfo.VatRateCenter. Merge, GetReducedXML, SeparateX84, GetX86Bill
 * and GetX86 fill or build instances for other exchange phases by copying chosen fields, with cash
 * discounts deep-copied. CleanBeforeSave and ShouldSerializeCashDiscount keep empty cash discounts
 * out of saved output, and the constructors fill an instance from GAEB90 or HeaderData import
 * data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using FenveLin;
using EnumConverter = FenveLin.EnumConverter;
using FenveLin.DataObjects;
using FenveLin.ImExport;
using FenveLin.LoadStatistics;

namespace GaebXmlData
{
    /// <summary>
    /// XmlType without a name makes the serializer use the class name as the type name, and
    /// EditorBrowsable Never hides the class from editor completion lists.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [XmlType]
    public class tgAwardInfo
    {
        private string boQIDField;
        private string catField;
        /// <summary>
        /// The enum value is written only while specialTypeFieldSpecified is true, so the default
        /// set in the constructor never reaches the XML on its own.
        /// </summary>
        private tgAwardInfoSpecialType specialTypeField;
        private bool specialTypeFieldSpecified;
        private string curField;
        private string curLblField;
        /// <summary>
        /// Every DateTime field below comes with a bool flag. While the flag is false, the
        /// serializer omits the element even though the field still holds a date (usually
        /// MinValue).
        /// </summary>
        private DateTime bidDateField;
        private bool bidDateFieldSpecified;
        private DateTime openDateField;
        private bool openDateFieldSpecified;
        /// <summary>
        /// Only the time-of-day part of this DateTime is written, as HH:mm:ss, by the OpenTime
        /// property.
        /// </summary>
        private DateTime openTimeField;
        private bool openTimeFieldSpecified;
        private DateTime evalEndField;
        private bool evalEndFieldSpecified;
        private string submLocField;
        private DateTime cnstStartField;
        private bool cnstStartFieldSpecified;
        private DateTime cnstEndField;
        private bool cnstEndFieldSpecified;
        private string contrNoField;
        private DateTime contrDateField;
        private bool contrDateFieldSpecified;
        private string acceptTypeField;
        private DateTime acceptDateField;
        private bool acceptDateFieldSpecified;
        /// <summary>
        /// This is kept as a string even though the property declares the XML data type
        /// nonNegativeInteger.
        /// </summary>
        private string warrDurField;
        private tgAwardInfoWarrUnit warrUnitField;
        private bool warrUnitFieldSpecified;
        private DateTime warrEndField;
        private bool warrEndFieldSpecified;
        /// <summary>
        /// Both percentages are plain decimals whose presence in the XML depends only on their
        /// Specified flags.
        /// </summary>
        private decimal performPcntField;
        private bool performPcntFieldSpecified;
        private decimal warrantPcntField;
        private bool warrantPcntFieldSpecified;
        /// <summary>
        /// COInfo and CashDiscount are arrays written as repeated elements. Null and empty arrays
        /// are treated differently by the methods below.
        /// </summary>
        private tgCOInfo[] cOInfoField;
        private tgMaintInfo maintInfoField;
        private tgMastAgrInfo mastAgrInfoField;
        /// <summary>
        /// CleanBeforeSave, ShouldSerializeCashDiscount and the copy methods rebuild or replace
        /// this array rather than editing it in place.
        /// </summary>
        private tgCashDiscount[] cashDiscountField;

        /// <summary>
        /// Builds the award-info rows in a fixed order: heading, category, special type, submission
        /// location, contract number and date, award and DP numbers from parent.OWN, currency,
        /// opening date and time, evaluation end, construction dates, then the master-agreement
        /// rows. parentInfo is dereferenced at once, while parent may be null. The method has side
        /// effects: it may switch ParserGlobals into up/down-bid mode, may set ContrNo to an empty
        /// string, writes the currency into VatRateCenter and subscribes span handlers.
        /// </summary>
        public List<MarkupElement> MarkupElements(InfoClass parentInfo, tgAward parent)
        {
            List<MarkupElement> rows = new List<MarkupElement>();

            string rowText = null;

            // The heading text depends only on parentInfo.Dp. Item86 gives "Bestelldaten:", and
            // every other value gives "Vergabedaten:".
            if (parentInfo.Dp == tgAwardDP.Item86)
            {
                rowText = "Bestelldaten:";
            }
            else
            {
                rowText = "Vergabedaten:";
            }

            // This is a two-cell heading row with a bold, large label and an empty second cell, so
            // it lines up with the label/value rows that follow.
            MarkupElement tableRow1 = TableElementBuilder.Row(
                   TableElementBuilder.Cell(rowText,
                        "margin-top:5;", "font-size:large;font-weight:bold;"),
                        TableElementBuilder.Cell("", "margin-top:5;", null));
            rows.Add(tableRow1);

            // The category row appears only when Cat has text. AwardInfoCatToString falls back to
            // the raw value, so an unknown code is still shown.
            if (!string.IsNullOrEmpty(Cat))
            {
                string awardInfoCatString = AwardInfoCatToString(Cat);

                MarkupElement tableRow2 = TableElementBuilder.Row(
                    TableElementBuilder.CellWithMargin("Art der Ausschreibung:"),
                    TableElementBuilder.CellWithMargin(awardInfoCatString)
                    );
                rows.Add(tableRow2);

                // A code missing from CheckAwardInfoCat's list is shown but also logged. The short
                // key "Vergabeart" and the full text both go to LoadStats, and a tMessage goes to
                // MessagesAward. For example, Cat "Foo" produces the row value "Foo" and a warning
                // ending in "Vergabeart: Foo".
                if (!CheckAwardInfoCat(Cat))
                {
                    parentInfo.LoadStats.AddWarning("Vergabeart");
                    string ErrMsg = "Die GAEB XML-Datei enthält einen nicht zulässigen Wert." + "[nl]" + "Vergabeart: " + Cat;
                    tMessage msg = new tMessage("W2211", "GAEB_DA_XML.Convert", "GaebXmlData.tgAwardInfo", "MarkupElements", "Warning", "Vergabeart", ErrMsg, null);
                    parentInfo.LoadStats.AddWarning(ErrMsg);
                    parentInfo.LoadStats.MessagesAward.AddWarning(msg);
                }
            }
            // All three conditions must hold: the flag is set, the type is MastAgree and
            // MastAgrInfo exists. A MastAgree value with a cleared flag adds no row here.
            if (SpecialTypeSpecified && SpecialType == tgAwardInfoSpecialType.MastAgree && MastAgrInfo != null)
            {
                // Row 3
                MarkupElement tableRow3 = TableElementBuilder.Row(
                    TableElementBuilder.CellWithMargin("Besondere Vergabeart:"),
                    TableElementBuilder.CellWithMargin("Rahmenvertrag")
                    );
                rows.Add(tableRow3);

                // If this quote is an Rahmenversand, and we are editing a Bill,
                // we need to go into RV Editing mode
                if (MastAgrInfo.BidUpDownSpecified && MastAgrInfo.BidUpDown == 0 && ParserGlobals.Instance.CurrentState == State.EditingPrices)
                {
                    // The switch happens only from EditingPrices and only when BidUpDown is
                    // specified and equals 0. The three globals are set together. It must run
                    // before payLabel is chosen further down, which reads CurrentSubState, and the
                    // UpDownBid state is what the three-argument MarkupElements later reports as
                    // "Ja".
                    ParserGlobals.Instance.CurrentState = State.UpDownBid;
                    ParserGlobals.Instance.MainFileType = InfoClass.FileLoadedType.x83;
                    ParserGlobals.Instance.CurrentSubState = SubState.MastAgree;
                }
            }
            // Row 4
            if (SubmLoc != null)
            {
                // Only null suppresses this row, so an empty SubmLoc still yields a row with an
                // empty value.
                MarkupElement tableRow4 = TableElementBuilder.Row(
                    TableElementBuilder.CellWithMargin("Ort der Angebotsabgabe:"),
                    TableElementBuilder.CellWithMargin(SubmLoc)
                    );
                rows.Add(tableRow4);
            }
            // Row Bestellnr
            if (ParserGlobals.Instance.LoadingEditableDA86 == true && ContrNo == null)
            {
                // When an editable DA86 is loaded, a missing contract number becomes an empty
                // string. The row below is then always built, and because the object itself
                // changes, a later serialization writes an empty ContrNo element instead of
                // omitting it.
                ContrNo = "";
            }
            if (ContrNo != null)
            {
                MarkupElement tableRowContrNo = TableElementBuilder.Row(
                    TableElementBuilder.CellWithMargin("Bestellnummer:"),
                    TableElementBuilder.CellWithMargin(ContrNo)
                    );
                rows.Add(tableRowContrNo);
            }

            // Row ContrDate
            if (ContrDateSpecified == true)
            {
                // The row reads the raw DateTime and formats it with the current culture's short
                // date pattern "d", not as the yyyy-MM-dd string the ContrDate property returns.
                string contrDate = ContrDateAsDateTime.ToString("d");
                MarkupElement tableRow = TableElementBuilder.Row(
                    TableElementBuilder.CellWithMargin("Bestelldatum:"),
                    TableElementBuilder.CellWithMargin(contrDate)
                    );
                rows.Add(tableRow);
            }

            // Vergabe und DP Nummern
            //  ++ Zuschlags/Vergabenummer
            //  ++ DV-Nummer

            if (parent != null && parent.OWN != null && parent.OWN.AwardNo != null)
            {
                // Each null check guards one level of the parent.OWN chain, so a missing parent,
                // OWN or AwardNo just drops the row.
                MarkupElement tableRow = TableElementBuilder.Row(
                    TableElementBuilder.CellWithMargin("Vergabe/Submissionsnummer:"),
                    TableElementBuilder.CellWithMargin(parent.OWN.AwardNo)
                    );
                rows.Add(tableRow);
            }
            // The DP number row follows the same null-guard pattern independently, so either row
            // can appear without the other.
            if (parent != null && parent.OWN != null && parent.OWN.DPNo != null)
            {
                MarkupElement tableRow = TableElementBuilder.Row(
                    TableElementBuilder.CellWithMargin("DV-Nummer:"),
                    TableElementBuilder.CellWithMargin(parent.OWN.DPNo)
                    );
                rows.Add(tableRow);
            }

            // Set Currency
            //  ++ We need to set the VAT center Currency settings
            // Used in Excel export and also in Print / PDF export

            if (Cur != null && Cur.Length != 0)
            {
                // The currency is pushed into VatRateCenter only when it is non-empty, so an empty
                // Cur or CurLbl leaves any value already in the center untouched.
                parentInfo.VatRateCenter.CurrencyShort = Cur;
            }
            if (CurLbl != null && CurLbl.Length != 0)
            {
                parentInfo.VatRateCenter.CurrencyLong = CurLbl;
            }

            // Row Currency
            if (Cur != null && Cur.Length != 0)
            {
                // Span 1
                BidirectionalMarkupElement Span1 = BidirectionalMarkupElement.TextSpan(parentInfo.VatRateCenter.CurrencyShort,
                    new MarkupElement.FunctionToCallOnEditType(SetCurrencyShort),
                    GaebInputFieldType.Address);
                // Both editable spans get the same PrintInBlanquette setting, while the literal
                // bracket spans between them are plain spans.
                Span1.PrintInBlanquette = true;

                // Span 2
                MarkupElement Span2 = MarkupElement.Span(" (");

                // Span 3
                BidirectionalMarkupElement Span3 = BidirectionalMarkupElement.TextSpan(parentInfo.VatRateCenter.CurrencyLong,
                    new MarkupElement.FunctionToCallOnEditType(SetCurrencyLong),
                    GaebInputFieldType.Address);
                // Edits in the spans call SetCurrencyShort and SetCurrencyLong, which write only
                // Cur and CurLbl on this object and not the center.
                Span3.PrintInBlanquette = true;

                // Span 4
                MarkupElement Span4 = MarkupElement.Span(")");

                // Container
                MarkupElement SpanContainer = new MarkupElement(ElementType.td, "")
                {
                    Style = "margin-top:5;",
                    Children = { Span1, Span2, Span3, Span4 }
                };
                // The subscriptions make the spans follow later changes made through
                // VatRateCenter. Every call that reaches this point adds one more handler pair to
                // the center's events.
                parentInfo.VatRateCenter.CallOnChangeCurrencyShort += new VatRateCenter.OnChangeStringType(Span1.SetContent);
                parentInfo.VatRateCenter.CallOnChangeCurrencyLong += new VatRateCenter.OnChangeStringType(Span3.SetContent);

                MarkupElement tableRow5 = TableElementBuilder.Row(
                    TableElementBuilder.CellWithMargin("Währung:"),
                    SpanContainer
                    );
                rows.Add(tableRow5);
            }
            // Row openDate
            if (OpenDateSpecified == true)
            {
                // The field is read directly and formatted with the current culture, and only when
                // its flag is set.
                string openDate = openDateField.ToShortDateString();
                MarkupElement tableRowopenDate = TableElementBuilder.Row(
                    TableElementBuilder.CellWithMargin("Datum der Angebotseröffnung:"),
                    TableElementBuilder.CellWithMargin(openDate)
                    );
                rows.Add(tableRowopenDate);
            }
            // Row OpenTime
            if (OpenTimeSpecified == true)
            {
                // Only the time part is shown, because the date part of openTimeField carries no
                // meaning in the XML.
                string openTime = openTimeField.ToShortTimeString();
                MarkupElement tableRowTime = TableElementBuilder.Row(
                    TableElementBuilder.CellWithMargin("Uhrzeit der Angebotseröffnung:"),
                    TableElementBuilder.CellWithMargin(openTime)
                    );
                rows.Add(tableRowTime);
            }

            // Row EvalEnd
            if (EvalEndSpecified == true)
            {
                // The evaluation-end row follows the same rule: it appears only with its flag set
                // and uses the culture's short date format.
                string evalEnd = evalEndField.ToShortDateString();
                MarkupElement tableRow6 = TableElementBuilder.Row(
                    TableElementBuilder.CellWithMargin("Zuschlagsfrist:"),
                    TableElementBuilder.CellWithMargin(evalEnd)
                    );
                rows.Add(tableRow6);
            }

            MarkupElement tableRowBuild;

            string payLabel = null;

            // This reads the sub-state that the Rahmenvertrag block above may have just set, so a
            // first load of a master agreement already gets the "Zeitvertragsarbeiten:" heading.
            if( ParserGlobals.Instance.CurrentSubState == SubState.MastAgree)
            {
                payLabel = "Zeitvertragsarbeiten:";
            }
            else
            {
                payLabel = "Ausführungstermine:";
            }

            // Row CnstStart / CnstEnd

            // If either is specified, both are displayed
            if ((CnstStartSpecified == true) ||
                (CnstEndSpecified == true))
            {
                // The heading and both rows appear once if at least one construction date is set.
                // A missing side shows "Nicht angegeben". For example, with only CnstEnd set, the
                // start row reads "Nicht angegeben" and the end row shows the short date.
                MarkupElement tableRowLabel = TableElementBuilder.Row(
                    TableElementBuilder.Cell(payLabel,
                         "margin-top:5;", "font-size:large;font-weight:bold;"),
                         TableElementBuilder.Cell("", "margin-top:5;", null));
                rows.Add(tableRowLabel);

                string cnstStart = "Nicht angegeben";
                string cnstEnd = "Nicht angegeben";

                if (CnstStartSpecified == true)
                {
                    cnstStart = cnstStartField.ToShortDateString();
                }
                if (CnstEndSpecified == true)
                {
                    cnstEnd = cnstEndField.ToShortDateString();
                }
                // Construction Start Soll
                tableRowBuild = TableElementBuilder.Row(
                    TableElementBuilder.CellWithMargin("Ausführungsbeginn:" + " (Soll)"),
                    TableElementBuilder.CellWithMargin(cnstStart)
                    );
                rows.Add(tableRowBuild);

                // Construction End Soll
                tableRowBuild = TableElementBuilder.Row(
                    TableElementBuilder.CellWithMargin("Ausführungsende:" + "   (Soll)"),
                    TableElementBuilder.CellWithMargin(cnstEnd)
                    );
                rows.Add(tableRowBuild);
            }
            else if (ParserGlobals.Instance.CurrentSubState == SubState.MastAgree)
            {
                // RV quote has no dates, but display header row
                MarkupElement tableRowLabel = TableElementBuilder.Row(
                    TableElementBuilder.Cell(payLabel,
                         "margin-top:5;", "font-size:large;font-weight:bold;"),
                         TableElementBuilder.Cell("", "margin-top:5;", null));
                // In the master-agreement sub-state, the heading is still emitted when both dates
                // are missing, but no date rows follow.
                rows.Add(tableRowLabel);
            }

            // If this is a Rahmenversand, we need to add data

            if (SpecialType == tgAwardInfoSpecialType.MastAgree && MastAgrInfo != null)
            {
                // Unlike the Rahmenvertrag row above, this test does not look at
                // SpecialTypeSpecified. The appended rows come from MastAgrInfo.MarkupElements and
                // end the list.
                rows.AddRange(MastAgrInfo.MarkupElements(parentInfo));
            }

            // The caller receives the rows in the order they were added. The first one is always
            // the heading row.
            return rows;
        }
        /// <summary>
        /// Adds the up/down bid row to the given rows.
        /// </summary>
        /// <param name="parentInfo"></param>
        /// <param name="parent"></param>
        /// <param name="rows"></param>
        public void MarkupElements(InfoClass parentInfo, tgAward parent, List<MarkupElement> rows)
        {
            // Build the UpDownBid row
            string status = null;
            // The status comes only from ParserGlobals.CurrentState. It therefore shows "Ja" after
            // the first MarkupElements overload has switched to UpDownBid, provided that overload
            // ran first.
            if (ParserGlobals.Instance.CurrentState == State.UpDownBid)
            {
                status = "Ja";
            }
            else
            {
                status = "Nein";
            }
            MarkupElement tableUpDown = TableElementBuilder.Row(
                TableElementBuilder.CellWithMargin("Auf-/Abgebotsverfahren:"),
                TableElementBuilder.CellWithMargin(status)
                );
            rows.Add(tableUpDown);
        }

        /// <summary>
        /// Wir wollen hier immer 2 Zahlungsbedingungen: Skonto und Netto.
        /// Ggf. erstellen
        /// </summary>
        public void BuildCashDiscountFields()
        {
            // Only a null or empty array is replaced, by one discount entry followed by one net
            // entry. An existing array is left unchanged, even if it holds just one entry.
            if (CashDiscount == null || CashDiscount.Length == 0)
            {
                CashDiscount = new tgCashDiscount[]
                {
                    new tgCashDiscount(tgCashDiscount.DiscountType.discount),
                    new tgCashDiscount(tgCashDiscount.DiscountType.net)
                };
            }
        }

        /// <summary>
        /// XmlSerializer calls this ShouldSerialize method to decide whether to write the
        /// CashDiscount elements. It returns true as soon as any non-null entry reports !IsEmpty().
        /// For example, [empty, empty] gives false and nothing is written, while [empty, filled]
        /// gives true and the whole array is written, the empty entry included.
        /// </summary>
        public bool ShouldSerializeCashDiscount()
        {
            bool ret = false;

            // Not null
            if (CashDiscount != null && CashDiscount.Length != 0)
            {
                // Non empty
                foreach (tgCashDiscount discount in CashDiscount)
                {
                    if (discount != null &&
                        !discount.IsEmpty())
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Skonto / Zahlungsbedingungen
        /// </summary>
        /// <returns></returns>
        public List<MarkupElement> CashDiscountMarkup(InfoClass parentInfo)
        {
            // The result stays null when there are no discounts, so callers must handle a null
            // list and not only an empty one.
            List<MarkupElement> markupContainedElements = null;
            string style = "";

            // Set fixed length font for GAEB90
            if (parentInfo.GaebTypeOfRequest == InfoClass.GAEBType.GAEB90)
            {
                // For GAEB90 the fixed-length font style is passed both to the label cell and to
                // every discount's own markup.
                style = "font-family:" + MarkupElement.FIXED_LENGTH_FONT + ";";
            }

            if (CashDiscount != null && CashDiscount.Length != 0)
            {
                markupContainedElements = new List<MarkupElement>();

                // Table 1
                MarkupElement tableCashDiscount = TableElementBuilder.Table(
                    TableElementBuilder.TableWidthRow(120, 0, 100));
                // The table is marked not editable and typed as TotalsSum. Editing happens inside
                // the elements each discount produces.
                tableCashDiscount.EditableMarkupType = EditableMarkupElementType.NotEditable;
                tableCashDiscount.MarkupType = MarkupElementType.TotalsSum;
                markupContainedElements.Add(tableCashDiscount);

                // Label
                MarkupElement cellLabel = TableElementBuilder.Cell("Zahlungsbedingungen:", null, style);

                // Container cell
                MarkupElement containerCell = new MarkupElement(ElementType.td);

                // Do the text separated by div's
                MarkupElement div2 = new MarkupElement(ElementType.div);
                div2.Style = "align:left;";

                // Each discount's markup goes into one shared div, separated by ", ". The markup
                // flag is true only for the last entry and only outside GAEB90. For example, with
                // two entries in GAEB XML, the first is called with false, then ", " is added,
                // then the second is called with true.
                for (int i = 0; i < CashDiscount.Length; i++)
                {
                    bool lastItemOfFields = (i == CashDiscount.Length - 1);
                    bool markup = (lastItemOfFields
                            && !(parentInfo.GaebTypeOfRequest == InfoClass.GAEBType.GAEB90));
                    div2.Children.AddRange(CashDiscount[i].MarkupElements(markup, parentInfo, style));

                    // Comma at the end
                    if (!lastItemOfFields)
                    {
                        div2.Children.Add(MarkupElement.Span(", "));
                    }
                }
                // The div sits in the middle cell of a single three-cell row, between the label
                // and an empty trailing cell.
                containerCell.Children.Add(div2);

                // Row
                MarkupElement rows1Row1 = TableElementBuilder.Row(
                    cellLabel,
                    containerCell,
                    TableElementBuilder.Cell(""));
                tableCashDiscount.Children.Add(rows1Row1);
            }
            return markupContainedElements;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="x84">Existing BoQ, where we copy from</param>
        /// <param name="loadStatistics"></param>
        public void Merge(tgAwardInfo x84, LoadStatistics loadStatistics)
        {
            // When x84 has discounts, they replace this instance's array with copies made by the
            // copy constructor. When x84 has none, the current array is kept.
            if (x84.cashDiscountField != null)
            {
                cashDiscountField = new tgCashDiscount[x84.cashDiscountField.Length];
                int i = 0;
                foreach (tgCashDiscount discount in x84.cashDiscountField)
                {
                    cashDiscountField[i++] = new tgCashDiscount(discount);
                }
            }

            // Set only if X84 exists
            // Needed for PDF prints and also Excel creation!
            if (x84.Cur != null)
            {
                // The order matters: CurFrom83 must capture this instance's own Cur before it is
                // overwritten with x84's value, which is also stored in CurFrom84. CurLbl is
                // replaced only when x84 has one, so the own label can stay paired with x84's
                // code.
                CurFrom83 = Cur;
                Cur = x84.Cur;
                CurFrom84 = x84.Cur;
                if (x84.CurLbl != null)
                {
                    CurLbl = x84.CurLbl;
                }
            }

            // Copy X84 bid date, better then nothing
            if (x84.BidDateSpecified)
            {
                // BidDate is copied as its yyyy-MM-dd string and parsed again by the setter, which
                // sets the flag itself. A parse failure would clear both the date and the flag.
                BidDateSpecified = true;
                BidDate = x84.BidDate;
            }

            // We have BoQIDs - let's check
            if (!string.IsNullOrEmpty(BoQID) && !string.IsNullOrEmpty(x84.BoQID) && BoQID != x84.BoQID)
            {
                // The check applies only when both BoQIDs are non-empty and differ. It adds the
                // key "GUID" and the full text to loadStatistics, plus an E1212 message to
                // MessagesQuote. Nothing is thrown, so the merge result stands.
                loadStatistics.AddError("GUID");
                loadStatistics.AddError("Die eindeutige GUID <BoQID> des Angebots entpricht nicht der <BoQID> der Anfrage. Bitte prüfen Sie, ob das Angebot wirklich zur Anfrage passt.");
                tMessage msg = new tMessage(
                    "E1212",
                    "GAEB_DA_XML.Convert",
                    "GaebXmlData.tgAwardInfo",
                    "Merge",
                    "Error",
                    "Abweichende GUID des Angebots",
                    "Die eindeutige GUID <BoQID> des Angebots entpricht nicht der <BoQID> der Anfrage. Bitte prüfen Sie, ob das Angebot wirklich zur Anfrage passt.",
                    null);
                loadStatistics.MessagesQuote.AddError(msg);
            }
            // Quote has a BoQID, Bill not
            if (string.IsNullOrEmpty(BoQID) && !string.IsNullOrEmpty(x84.BoQID))
            {
                // The second check covers an empty own BoQID while x84 has one. The opposite case,
                // where only this instance has a BoQID, produces no message.
                loadStatistics.AddError("GUID");
                loadStatistics.AddError("Das Angebot enthält eine eindeutige GUID <BoQID>, die Anfrage aber nicht. Bitte prüfen Sie, ob das Angebot wirklich zur Anfrage passt.");
                tMessage msg = new tMessage(
                    "E1213",
                    "GAEB_DA_XML.Convert",
                    "GaebXmlData.tgAwardInfo",
                    "Merge",
                    "Error",
                    "Abweichende GUID des Angebots",
                    "Das Angebot enthält eine eindeutige GUID <BoQID>, die Anfrage aber nicht. Bitte prüfen Sie, ob das Angebot wirklich zur Anfrage passt.",
                    null);
                loadStatistics.MessagesQuote.AddError(msg);
            }
        }

        /// <summary>
        /// This X84 will be reduced. We do not care about the x81
        /// </summary>
        public tgAwardInfo GetReducedXML(LoadStatistics loadStatistics)
        {
            // Cloning would be easier, but XMLSerializer will not do it
            tgAwardInfo ret = new tgAwardInfo();

            // Currency
            if (Cur != null || CurLbl != null)
            {
                // A currency code longer than three characters is cut to its first three with a
                // warning. For example, "EURO" becomes "EUR". CurLbl is copied unchanged whenever
                // either currency value is set.
                if (Cur != null && Cur.Length > 3)
                {
                    ret.Cur = Cur.Substring(0, 3);
                    loadStatistics.AddWarning(
                        string.Format("Beim Reduzieren wurde die Einheit gekürzt. Original: \"{0}\" Reduced: \"{1}\"",
                        Cur, ret.Cur));
                }
                else
                {
                    ret.Cur = Cur;
                }
                ret.CurLbl = CurLbl;
            }

            // CnstStart
            if (CnstStartSpecified)
            {
                // Assigning through the CnstStart string property parses the yyyy-MM-dd text
                // again. The flag is then set explicitly. Only the currency, construction dates,
                // contract number and date, and COInfo are carried over; every other field keeps
                // its constructor default.
                ret.CnstStart = CnstStart;
                ret.CnstStartSpecified = true;
            }
            // CnstEnd
            if (CnstEndSpecified)
            {
                ret.CnstEnd = CnstEnd;
                ret.CnstEndSpecified = true;
            }

            // Contract No
            if (ContrNo != null)
            {
                ret.ContrNo = ContrNo;
            }

            // Contract Date
            if (ContrDateSpecified)
            {
                ret.ContrDate = ContrDate;
                ret.ContrDateSpecified = true;
            }

            // Null entries are skipped and each remaining entry is reduced by its own
            // GetReducedXML. The result is an empty array, not null, if every entry was null.
            if (COInfo != null && COInfo.Count() > 0)
            {
                List<tgCOInfo> tgCOInfoList = new List<tgCOInfo>();

                foreach (tgCOInfo info in COInfo)
                {
                    if (info != null)
                    {
                        tgCOInfoList.Add(info.GetReducedXML(loadStatistics));
                    }
                }
                ret.COInfo = tgCOInfoList.ToArray();
            }

            return ret;
        }

        /// <summary>
        /// Separates the X84 award info into a new X83 award info
        /// </summary>
        /// <param name="reduced"></param>
        /// <returns></returns>
        public tgAwardInfo SeparateX84(bool reduced)
        {
            // The explicit clearing lines below restate the constructor defaults, so the new
            // instance carries only what is copied here.
            tgAwardInfo x83AwardInfo = new tgAwardInfo();

            // Remove these values in X83, because the Cat was placed under AwrdInfo
            // in the X81 and X84 - if we copy it for the prints of a Bill, we have two tags
            // that display differently ("Ausschreibung / Beschränkte Ausschreibung without Tenderingparticipation /")
            // which get merged into one line (Art der Ausschreibung: Beschränkte Ausschreibung ohne Teilnahmewettbewerb)
            x83AwardInfo.Cat = null;
            x83AwardInfo.SpecialTypeSpecified = false;

            // Tags we want to copy
            if (Cur != null && CurLbl != null)
            {
                // The currency is copied only as a pair. A code without a label, or a label
                // without a code, leaves both null.
                x83AwardInfo.Cur = Cur;
                x83AwardInfo.CurLbl = CurLbl;
            }

            if (BidDateSpecified)
            {
                // The bid date passes through the string property and is parsed again, as in
                // Merge.
                x83AwardInfo.BidDate = BidDate;
                x83AwardInfo.BidDateSpecified = BidDateSpecified;
            }

            // Tags which we are going to overwrite or delete
            // The Order as per PDF Documentation
            x83AwardInfo.OpenDateSpecified = false;
            // Opening time, evaluation end, construction dates, contract date, acceptance,
            // warranty and percentage flags are all cleared, so none of those elements are written
            // even though the fields keep their defaults.
            x83AwardInfo.OpenTimeSpecified = false;
            x83AwardInfo.EvalEndSpecified = false;
            x83AwardInfo.CnstStartSpecified = false;
            x83AwardInfo.CnstEndSpecified = false;
            x83AwardInfo.ContrDateSpecified = false;
            x83AwardInfo.AcceptDateSpecified = false;
            x83AwardInfo.WarrUnitSpecified = false;
            x83AwardInfo.WarrEndSpecified = false;
            x83AwardInfo.PerformPcntSpecified = false;
            x83AwardInfo.WarrantPcntSpecified = false;

            // Copy cash discounts
            if (CashDiscount != null)
            {
                // Each discount is copied through the copy constructor, so later edits to the X83
                // discounts do not affect this instance.
                x83AwardInfo.CashDiscount = new tgCashDiscount[CashDiscount.Length];
                int i = 0;
                foreach (tgCashDiscount discount in CashDiscount)
                {
                    x83AwardInfo.CashDiscount[i++] = new tgCashDiscount(discount);
                }
            }

            if (BoQID != null)
            {
                // BoQID is carried over, so the BoQID checks in a later Merge can compare it with
                // a quote.
                x83AwardInfo.BoQID = BoQID;
            }


            return x83AwardInfo;
        }

        /// <summary>
        /// Called from X81
        /// </summary>
        /// <returns></returns>
        public tgAwardInfo GetX86Bill()
        {
            // Nearly all fields are copied straight through their backing fields. Unlike GetX86,
            // this copy also takes Cat and SpecialType. SubmLoc and BoQID are not copied and stay
            // null.
            tgAwardInfo newAwardInfo = new tgAwardInfo();

            // So we just copy everything.
            // _Ord="12:0:0"    "Vergabedaten"
            // _Ord="13:0:0"    <Cat>
            // _Ord="13:1:0"    <Cur>
            // _Ord="13:2:0"    <CurLbl>
            // _Ord="13:3:0"    <BidDate>
            // _Ord="13:4:0"    <OpenDate>
            // _Ord="13:5:0"    <OpenTime>
            // _Ord="13:6:0"    <EvalEnd>
            // _Ord="13:7:0"    <CnstStart>
            // _Ord="13:8:0"    <CnstEnd>
            // _Ord="13:9:0"    <ContrNo>
            // _Ord="13:10:0"    <ContrDate>
            // _Ord="13:11:0"    <AcceptType>
            // _Ord="13:12:0"    <AcceptDate>
            // _Ord="13:13:0"    <WarrDur>
            // _Ord="13:14:0"    <WarrUnit>
            // _Ord="13:15:0"    <WarrEnd>
            // _Ord="13:16:0"    <PerformPcnt>
            // _Ord="13:17:0"    <WarrantPcnt>
            // _Ord="13:18:0"    <COInfo>
            // _Ord="13:19:0"    <MaintInfo>
            // _Ord="13:20:0"    2009 <Cat>
            // _Ord="13:21:0"    2009 <MastAgrInfo>

            newAwardInfo.Cat = Cat;
            newAwardInfo.SpecialTypeSpecified = SpecialTypeSpecified;
            newAwardInfo.SpecialType = SpecialType;

            // The currency copy is all or nothing. A code without a label leaves both null in the
            // copy.
            if (curField != null && curLblField != null)
            {
                newAwardInfo.curField = curField;
                newAwardInfo.curLblField = curLblField;
            }
            else
            {
                newAwardInfo.curField = null;
                newAwardInfo.curLblField = null;
            }

            if (bidDateFieldSpecified)
            {
                newAwardInfo.bidDateField = bidDateField;
                newAwardInfo.bidDateFieldSpecified = bidDateFieldSpecified;
            }
            else
            {
                newAwardInfo.bidDateFieldSpecified = false;
            }

            // The opening date and time flags are always copied, but their values only when the
            // flag is set. Otherwise the copy keeps the constructor default.
            newAwardInfo.openDateFieldSpecified = openDateFieldSpecified;
            if (openDateFieldSpecified)
            {
                newAwardInfo.openDateField = openDateField;
            }
            newAwardInfo.openTimeFieldSpecified = openTimeFieldSpecified;
            if (openTimeFieldSpecified)
            {
                newAwardInfo.openTimeField = openTimeField;
            }
            newAwardInfo.evalEndFieldSpecified = evalEndFieldSpecified;
            // From here on, each value is copied regardless of its flag. The flags alone decide
            // what gets serialized.
            newAwardInfo.evalEndField = evalEndField;
            newAwardInfo.cnstStartFieldSpecified = cnstStartFieldSpecified;
            newAwardInfo.cnstStartField = cnstStartField;
            newAwardInfo.cnstEndFieldSpecified = cnstEndFieldSpecified;
            newAwardInfo.cnstEndField = cnstEndField;
            newAwardInfo.contrNoField = contrNoField;
            newAwardInfo.contrDateFieldSpecified = contrDateFieldSpecified;
            newAwardInfo.contrDateField = contrDateField;
            newAwardInfo.acceptTypeField = acceptTypeField;
            newAwardInfo.acceptDateFieldSpecified = acceptDateFieldSpecified;
            newAwardInfo.acceptDateField = acceptDateField;
            newAwardInfo.warrDurField = warrDurField;
            newAwardInfo.warrUnitField = warrUnitField;
            newAwardInfo.warrUnitFieldSpecified = warrUnitFieldSpecified;
            newAwardInfo.warrEndField = warrEndField;
            newAwardInfo.warrEndFieldSpecified = warrEndFieldSpecified;
            newAwardInfo.performPcntField = performPcntField;
            newAwardInfo.performPcntFieldSpecified = performPcntFieldSpecified;
            newAwardInfo.warrantPcntField = warrantPcntField;
            newAwardInfo.warrantPcntFieldSpecified = warrantPcntFieldSpecified;
            // COInfo and MastAgrInfo share their references with this instance, while MaintInfo
            // and the cash discounts get new objects via copy constructors. Changes to COInfo
            // entries or MastAgrInfo in the copy therefore show up in the source.
            newAwardInfo.cOInfoField = cOInfoField;
            if (maintInfoField != null)
            {
                newAwardInfo.maintInfoField = new tgMaintInfo(maintInfoField);
            }
            newAwardInfo.mastAgrInfoField = mastAgrInfoField;

            // Copy cash discounts
            if (cashDiscountField != null)
            {
                newAwardInfo.cashDiscountField = new tgCashDiscount[cashDiscountField.Length];
                int i = 0;
                foreach (tgCashDiscount discount in cashDiscountField)
                {
                    newAwardInfo.cashDiscountField[i++] = new tgCashDiscount(discount);
                }
            }
            else
            {
                newAwardInfo.cashDiscountField = null;
            }
            return newAwardInfo;
        }
        /// <summary>
        /// Called from X83
        /// </summary>
        /// <returns></returns>
        public tgAwardInfo GetX86()
        {
            // The result matches GetX86Bill except that Cat stays null, SpecialTypeSpecified is
            // false, and the opening date, opening time, evaluation end and SubmLoc are cleared.
            tgAwardInfo newAwardInfo = new tgAwardInfo();

            //_gaebpath = "Tags.Awd.AwdInf.Cat" Ord="13:0:0"
            //_gaebpath = "Tags.Awd.AwdInf.Cur" Ord="13:1:0"
            //_gaebpath = "Tags.Awd.AwdInf.CurLbl" Ord="13:2:0"
            //_gaebpath = "Tags.Awd.AwdInf.OpenDate" Ord="13:3:0"
            //_gaebpath = "Tags.Awd.AwdInf.OpenTime" Ord="13:4:0"
            //_gaebpath = "Tags.Awd.AwdInf.EvalEnd" Ord="13:5:0"
            //_gaebpath = "Tags.Awd.AwdInf.SubmLoc" Ord="13:6:0"
            //_gaebpath = "Tags.Awd.AwdInf.CnstStart" Ord="13:7:0"
            //_gaebpath = "Tags.Awd.AwdInf.CnstEnd" Ord="13:8:0"
            //_gaebpath = "Tags.Awd.AwdInf.ContrNo" Ord="13:9:0"
            //_gaebpath = "Tags.Awd.AwdInf.ContrDate" Ord="13:10:0"
            //_gaebpath = "Tags.Awd.AwdInf.AcceptType" Ord="13:11:0"
            //_gaebpath = "Tags.Awd.AwdInf.AcceptDate" Ord="13:12:0"
            //_gaebpath = "Tags.Awd.AwdInf.WarrDur" Ord="13:13:0"
            //_gaebpath = "Tags.Awd.AwdInf.WarrUnit" Ord="13:14:0"
            //_gaebpath = "Tags.Awd.AwdInf.WarrEnd" Ord="13:15:0"
            //_gaebpath = "Tags.Awd.AwdInf.PerformPcnt" Ord="13:16:0"
            //_gaebpath = "Tags.Awd.AwdInf.WarrantPcnt" Ord="13:17:0"
            //_gaebpath = "Tags.Awd.AwdInf.COInfo" Ord="13:18:0"
            //_gaebpath = "Tags.Awd.AwdInf.MaintInfo" Ord="13:19:0"
            //_gaebpath = "Tags.Awd.AwdInf.Cat" Ord="13:20:0" 2009
            //_gaebpath = "Tags.Awd.AwdInf.MastAgrInfo" Ord="13:21:0" 2009

            newAwardInfo.SpecialTypeSpecified = false;

            // Currency follows the same both-or-nothing rule as in GetX86Bill.
            if (curField != null && curLblField != null)
            {
                newAwardInfo.curField = curField;
                newAwardInfo.curLblField = curLblField;
            }
            else
            {
                newAwardInfo.curField = null;
                newAwardInfo.curLblField = null;
            }

            if (BidDateSpecified)
            {
                // The bid date goes through the string property, so it is parsed again from
                // yyyy-MM-dd.
                newAwardInfo.BidDate = BidDate;
                newAwardInfo.BidDateSpecified = true;
            }
            else
            {
                newAwardInfo.BidDateSpecified = false;
            }

            newAwardInfo.OpenDateSpecified = false;
            newAwardInfo.OpenTimeSpecified = false;
            newAwardInfo.EvalEndSpecified = false;   
            newAwardInfo.SubmLoc = null;
            newAwardInfo.cnstStartFieldSpecified = cnstStartFieldSpecified;
            newAwardInfo.cnstStartField = cnstStartField;
            newAwardInfo.cnstEndFieldSpecified = cnstEndFieldSpecified;
            newAwardInfo.cnstEndField = cnstEndField;
            newAwardInfo.contrNoField = contrNoField;
            newAwardInfo.contrDateFieldSpecified = contrDateFieldSpecified;
            newAwardInfo.contrDateField = contrDateField;
            newAwardInfo.acceptTypeField = acceptTypeField;
            newAwardInfo.acceptDateFieldSpecified = acceptDateFieldSpecified;
            newAwardInfo.acceptDateField = acceptDateField;
            newAwardInfo.warrDurField = warrDurField;
            newAwardInfo.warrUnitField = warrUnitField;
            newAwardInfo.warrUnitFieldSpecified = warrUnitFieldSpecified;
            newAwardInfo.warrEndField = warrEndField;
            newAwardInfo.warrEndFieldSpecified = warrEndFieldSpecified;
            newAwardInfo.performPcntField = performPcntField;
            newAwardInfo.performPcntFieldSpecified = performPcntFieldSpecified;
            newAwardInfo.warrantPcntField = warrantPcntField;
            newAwardInfo.warrantPcntFieldSpecified = warrantPcntFieldSpecified;
            // As in GetX86Bill, COInfo and MastAgrInfo are shared by reference, and MaintInfo and
            // the discounts are copied.
            newAwardInfo.cOInfoField = cOInfoField;
            if (maintInfoField != null)
            {
                newAwardInfo.maintInfoField = new tgMaintInfo(maintInfoField);
            }
            newAwardInfo.mastAgrInfoField = mastAgrInfoField;

            // Copy cash discounts
            if (cashDiscountField != null)
            {
                newAwardInfo.cashDiscountField = new tgCashDiscount[cashDiscountField.Length];
                int i = 0;
                foreach (tgCashDiscount discount in cashDiscountField)
                {
                    newAwardInfo.cashDiscountField[i++] = new tgCashDiscount(discount);
                }
            }
            else
            {
                newAwardInfo.cashDiscountField = null;
            }
            return newAwardInfo;
        }

        /// <summary>
        /// Clean out empty data
        /// </summary>
        public void CleanBeforeSave()
        {
            // We need to remove empty Discounts
            if (CashDiscount != null && CashDiscount.Length != 0)
            {
                // The work takes two passes: first counting the non-empty discounts, then copying
                // them into an array of exactly that size. For example, [filled, empty, filled]
                // gives i = 2 and a new array with two copies. If nothing is left, the field
                // becomes null and no CashDiscount element is written.
                tgCashDiscount[] discounts2 = null;

                // Count any non empty
                int i = 0;
                foreach (tgCashDiscount discount in cashDiscountField)
                {
                    if (!(discount.IsEmpty()))
                    {
                        i++;
                    }
                }

                // Copy any non empty
                if (i > 0)
                {
                    discounts2 = new tgCashDiscount[i];

                    int j = 0;
                    foreach (tgCashDiscount discount in cashDiscountField)
                    {
                        if (!(discount.IsEmpty()))
                        {
                            discounts2[j++] = new tgCashDiscount(discount);
                        }
                    }
                }
                // If none left, set null
                cashDiscountField = discounts2;
            }
        }

        /// <summary>
        /// This is the edit callback registered in MarkupElements for the short currency span. It
        /// changes only Cur, not VatRateCenter.
        /// </summary>
        public void SetCurrencyShort(string value)
        {
            Cur = value;
        }
        /// <summary>
        /// This is the matching callback for the long currency span. It writes CurLbl.
        /// </summary>
        public void SetCurrencyLong(string value)
        {
            CurLbl = value;
        }

        /// <summary>
        /// Sets the bid date from a string
        /// </summary>
        /// <param name="value"></param>
        public void SetBidDate(string value)
        {
            // If parsing fails, the flag and the date keep their earlier values.
            if (DateTime.TryParse(value, out DateTime parsedBidDate))
            {
                // Unlike the BidDate property setter, which resets the date to MinValue and clears
                // the flag on failure, this method changes nothing when parsing fails.
                bidDateField = parsedBidDate;
                bidDateFieldSpecified = true;
            }
        }

        /// <summary>
        /// Maps the eleven award-category codes to German display texts by exact, case-sensitive
        /// match. Any other value, including null, comes back unchanged. For example, "NegCont"
        /// gives "Freihändige Vergabe" and "Foo" gives "Foo".
        /// </summary>
        public static string AwardInfoCatToString(string input)
        {
            string result;
            switch (input)
            {
                case "OpenProc":
                    result = "Offenes Verfahren";
                    break;
                case "ClosedProc":
                    result = "Nichtoffenes Verfahren";
                    break;
                case "NegProc":
                    result = "Verhandlungsverfahren ohne Vergabebekanntmachung";
                    break;
                case "OpenCall":
                    result = "Öffentliche Ausschreibung";
                    break;
                case "SelectCall":
                    result = "Beschränkte Ausschreibung ohne Teilnahmewettbewerb";
                    break;
                case "NegCont":
                    result = "Freihändige Vergabe";
                    break;
                case "IntNATO":
                    result = "Internationale NATO-Ausschreibung";
                    break;
                case "SelectCallPostOpen":
                    result = "Beschränkte Ausschreibung mit Teilnahmewettbewerb";
                    break;
                case "NegProcOpen":
                    result = "Verhandlungsverfahren mit Teilnahmewettbewerb";
                    break;
                case "CompetDialog":
                    result = "Wettbewerblicher Dialog";
                    break;
                case "InnovationPartnership":
                    result = "Innovationspartnerschaft7";
                    break;
                default:
                    result = input;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Accepts the same eleven codes that AwardInfoCatToString maps, so the two switches must
        /// be kept in step. Null or any other text returns false.
        /// </summary>
        public static bool CheckAwardInfoCat(string input)
        {
            bool ret = false;

            switch (input)
            {
                case "OpenProc":
                case "OpenCall":
                case "ClosedProc":
                case "SelectCall":
                case "NegProc":
                case "NegCont":
                case "IntNATO":
                case "SelectCallPostOpen":
                case "NegProcOpen":
                case "CompetDialog":
                case "InnovationPartnership":
                    ret = true;
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Cur is written to both the award and the offer header data even when it is null. The bid
        /// date is passed, as its yyyy-MM-dd string, only when its flag is set.
        /// </summary>
        public void GetExcelExportHeaderData(ExcelExportHeaderData export)
        {
            export.HeaderDataDetailsAward.AwardInfoCur = Cur;
            export.HeaderDataDetailsOffer.AwardInfoCur = Cur;
            if (BidDateSpecified)
            {
                export.HeaderDataDetailsOffer.AwardInfoBidDate = BidDate;
            }
        }

        public void ZeroPrices(LoadStatistics loadStatistics)
        {
            // Only the bid date is cleared, and clearing its flag keeps the element out of the
            // XML. Every other field stays as it was.
            bidDateField = DateTime.MinValue;
            bidDateFieldSpecified = false;
        }

        /// <summary>
        /// Shortcut read/write access to the date fields
        /// </summary>
        [XmlIgnore]
        public DateTime BidDateField { get => bidDateField; set => bidDateField = value; }
        /// <summary>
        /// These DateTime accessors bypass the string parsing and never touch the Specified flags.
        /// Callers such as the HeaderData constructor must set the flag themselves.
        /// </summary>
        [XmlIgnore]
        public DateTime OpenDateField { get => openDateField; set => openDateField = value; }
        [XmlIgnore]
        public DateTime OpenTimeField { get => openTimeField; set => openTimeField = value; }
        [XmlIgnore]
        public DateTime EvalEndField { get => evalEndField; set => evalEndField = value; }
        [XmlIgnore]
        public DateTime CnstStartField { get => cnstStartField; set => cnstStartField = value; }
        [XmlIgnore]
        public DateTime CnstEndField { get => cnstEndField; set => cnstEndField = value; }

        /// <summary>
        /// BoQID has no attribute, so it is written under its default element name whenever it is
        /// non-null.
        /// </summary>
        public string BoQID { get => boQIDField; set => boQIDField = value; }

        public string Cat { get => catField; set => catField = value; }

        /// <summary>
        /// The enum is written only when SpecialTypeSpecified is true. The constructor default
        /// Maint is therefore invisible until the flag is set.
        /// </summary>
        public tgAwardInfoSpecialType SpecialType { get => specialTypeField; set => specialTypeField = value; }
        [XmlIgnore]
        public bool SpecialTypeSpecified { get => specialTypeFieldSpecified; set => specialTypeFieldSpecified = value; }

        /// <summary>
        /// The normalizedString data type marks the element for XML whitespace normalization. The
        /// value itself is stored as given.
        /// </summary>
        [XmlElement(DataType = "normalizedString")]
        public string Cur { get => curField; set => curField = value; }
        /// <summary>
        /// CurFrom83 and CurFrom84 are never serialized and are set only by Merge, which records
        /// the code before and after taking over x84's currency.
        /// </summary>
        [XmlIgnore]
        public string CurFrom83 { get; set; }
        [XmlIgnore]
        public string CurFrom84 { get; set; }
        [XmlElement(DataType = "normalizedString")]
        public string CurLbl { get => curLblField; set => curLblField = value; }

        [XmlElement(DataType = "normalizedString")]
        public string BidDate
        {
            // The getter always formats the field as yyyy-MM-dd with en-US, even when the flag is
            // false, in which case it returns the MinValue date. The setter parses with the
            // current culture: success sets the flag, and failure stores MinValue and clears it.
            get => bidDateField.ToString("yyyy-MM-dd", new CultureInfo("en-US"));
            set
            {
                bidDateFieldSpecified = DateTime.TryParse(value, out bidDateField);
                if (!bidDateFieldSpecified)
                {
                    bidDateField = DateTime.MinValue;
                }
            }
        }
        [XmlIgnore]
        public bool BidDateSpecified { get => bidDateFieldSpecified; set => bidDateFieldSpecified = value; }
        [XmlIgnore]
        public bool DontSpecifyBidDate { get; set; }

        [XmlIgnore]
        public DateTime OpenDateAsDateTime => openDateField;
        [XmlElement(DataType = "normalizedString")]
        public string OpenDate
        {
            get => openDateField.ToString("yyyy-MM-dd", new CultureInfo("en-US"));
            set
            {
                openDateFieldSpecified = DateTime.TryParse(value, out openDateField);
                if (!openDateFieldSpecified)
                {
                    openDateField = DateTime.MinValue;
                }
            }
        }
        [XmlIgnore]
        public bool OpenDateSpecified { get => openDateFieldSpecified; set => openDateFieldSpecified = value; }

        [XmlIgnore]
        public DateTime OpenTimeAsDateTime => openTimeField;
        [XmlElement(DataType = "normalizedString")]
        public string OpenTime
        {
            // The getter emits only HH:mm:ss. The setter parses the whole string as a DateTime, so
            // a time-only value takes the current date as its date part.
            get => openTimeField.ToString("HH:mm:ss", new CultureInfo("en-US"));
            set
            {
                openTimeFieldSpecified = DateTime.TryParse(value, out openTimeField);
                if (!openTimeFieldSpecified)
                {
                    openTimeField = DateTime.MinValue;
                }
            }
        }
        [XmlIgnore]
        public bool OpenTimeSpecified { get => openTimeFieldSpecified; set => openTimeFieldSpecified = value; }

        [XmlIgnore]
        public DateTime EvalEndAsDateTime => evalEndField;
        [XmlElement(DataType = "normalizedString")]
        public string EvalEnd
        {
            // The evaluation end uses the same string round trip and flag rule as the other date
            // properties.
            get => evalEndField.ToString("yyyy-MM-dd", new CultureInfo("en-US"));
            set
            {
                evalEndFieldSpecified = DateTime.TryParse(value, out evalEndField);
                if (!evalEndFieldSpecified)
                {
                    evalEndField = DateTime.MinValue;
                }
            }
        }
        [XmlIgnore]
        public bool EvalEndSpecified { get => evalEndFieldSpecified; set => evalEndFieldSpecified = value; }

        [XmlElement(DataType = "normalizedString")]
        public string SubmLoc { get => submLocField; set => submLocField = value; }

        [XmlElement(DataType = "normalizedString")]
        public string CnstStart
        {
            // Assigning an unparsable string clears both the date and its flag, so the element
            // disappears from the XML instead of being kept with an old value.
            get => cnstStartField.ToString("yyyy-MM-dd", new CultureInfo("en-US"));
            set
            {
                cnstStartFieldSpecified = DateTime.TryParse(value, out cnstStartField);
                if (!cnstStartFieldSpecified)
                {
                    cnstStartField = DateTime.MinValue;
                }
            }
        }
        [XmlIgnore]
        public bool CnstStartSpecified { get => cnstStartFieldSpecified; set => cnstStartFieldSpecified = value; }

        [XmlElement(DataType = "normalizedString")]
        public string CnstEnd
        {
            get => cnstEndField.ToString("yyyy-MM-dd", new CultureInfo("en-US"));
            set
            {
                cnstEndFieldSpecified = DateTime.TryParse(value, out cnstEndField);
                if (!cnstEndFieldSpecified)
                {
                    cnstEndField = DateTime.MinValue;
                }
            }
        }
        [XmlIgnore]
        public bool CnstEndSpecified { get => cnstEndFieldSpecified; set => cnstEndFieldSpecified = value; }

        [XmlElement(DataType = "normalizedString")]
        public string ContrNo { get => contrNoField; set => contrNoField = value; }

        /// <summary>
        /// A method form of the ContrNo setter, with the same single-string signature as
        /// SetCurrencyShort.
        /// </summary>
        public void SetContrNo(string value)
        {
            ContrNo = value;
        }

        [XmlElement(DataType = "normalizedString")]
        public string ContrDate
        {
            // The getter always returns yyyy-MM-dd, while the display in MarkupElements uses
            // ContrDateAsDateTime with the culture's short format.
            get => contrDateField.ToString("yyyy-MM-dd", new CultureInfo("en-US"));
            set
            {
                contrDateFieldSpecified = DateTime.TryParse(value, out contrDateField);
                if (!contrDateFieldSpecified)
                {
                    contrDateField = DateTime.MinValue;
                }
            }
        }
        /// <summary>
        /// Writes here change only the date, not ContrDateSpecified.
        /// </summary>
        [XmlIgnore]
        public DateTime ContrDateAsDateTime { get => contrDateField; set => contrDateField = value; }

        /// <summary>
        /// This goes through the parsing setter, so a valid string also sets ContrDateSpecified,
        /// and an invalid one clears both the date and the flag.
        /// </summary>
        public void SetContrDate(string value)
        {
            ContrDate = value;
        }

        [XmlIgnore]
        public bool ContrDateSpecified { get => contrDateFieldSpecified; set => contrDateFieldSpecified = value; }

        [XmlElement(DataType = "normalizedString")]
        public string AcceptType { get => acceptTypeField; set => acceptTypeField = value; }

        [XmlElement(DataType = "normalizedString")]
        public string AcceptDate
        {
            // The acceptance date follows the same parse-or-clear rule.
            get => acceptDateField.ToString("yyyy-MM-dd", new CultureInfo("en-US"));
            set
            {
                acceptDateFieldSpecified = DateTime.TryParse(value, out acceptDateField);
                if (!acceptDateFieldSpecified)
                {
                    acceptDateField = DateTime.MinValue;
                }
            }
        }
        [XmlIgnore]
        public bool AcceptDateSpecified { get => acceptDateFieldSpecified; set => acceptDateFieldSpecified = value; }

        [XmlElement(DataType = "nonNegativeInteger")]
        public string WarrDur { get => warrDurField; set => warrDurField = value; }

        /// <summary>
        /// The default Years from the constructor is written only after WarrUnitSpecified is set.
        /// </summary>
        public tgAwardInfoWarrUnit WarrUnit { get => warrUnitField; set => warrUnitField = value; }
        [XmlIgnore]
        public bool WarrUnitSpecified { get => warrUnitFieldSpecified; set => warrUnitFieldSpecified = value; }

        [XmlElement(DataType = "normalizedString")]
        public string WarrEnd
        {
            // The warranty end follows the same parse-or-clear rule as the other dates.
            get => warrEndField.ToString("yyyy-MM-dd", new CultureInfo("en-US"));
            set
            {
                warrEndFieldSpecified = DateTime.TryParse(value, out warrEndField);
                if (!warrEndFieldSpecified)
                {
                    warrEndField = DateTime.MinValue;
                }
            }
        }
        [XmlIgnore]
        public bool WarrEndSpecified { get => warrEndFieldSpecified; set => warrEndFieldSpecified = value; }

        /// <summary>
        /// A zero percentage is still written if its flag is set. The flag, not the value, decides.
        /// </summary>
        public decimal PerformPcnt { get => performPcntField; set => performPcntField = value; }
        [XmlIgnore]
        public bool PerformPcntSpecified { get => performPcntFieldSpecified; set => performPcntFieldSpecified = value; }

        public decimal WarrantPcnt { get => warrantPcntField; set => warrantPcntField = value; }
        [XmlIgnore]
        public bool WarrantPcntSpecified { get => warrantPcntFieldSpecified; set => warrantPcntFieldSpecified = value; }

        /// <summary>
        /// XmlElement on an array makes each entry a repeated COInfo element without a wrapping
        /// element. CashDiscount below works the same way.
        /// </summary>
        [XmlElement("COInfo")]
        public tgCOInfo[] COInfo { get => cOInfoField; set => cOInfoField = value; }

        public tgMaintInfo MaintInfo { get => maintInfoField; set => maintInfoField = value; }

        /// <summary>
        /// MastAgrInfo has no flag. It is written whenever it is non-null, and it drives the
        /// master-agreement rows and state switch in MarkupElements.
        /// </summary>
        public tgMastAgrInfo MastAgrInfo { get => mastAgrInfoField; set => mastAgrInfoField = value; }

        [XmlElement("CashDiscount")]
        public tgCashDiscount[] CashDiscount { get => cashDiscountField; set => cashDiscountField = value; }


        /// <summary>
        /// Every field is set explicitly to its default, and every flag is false, so a new instance
        /// serializes with no optional value-type elements. The enum defaults Maint and Years only
        /// matter once their flags are set.
        /// </summary>
        public tgAwardInfo()
        {
            this.catField = null;
            this.specialTypeField = tgAwardInfoSpecialType.Maint;
            this.specialTypeFieldSpecified = false;
            this.curField = null;
            this.curLblField = null;
            this.bidDateField = new System.DateTime();
            this.bidDateFieldSpecified = false;
            this.openDateField = new System.DateTime();
            this.openDateFieldSpecified = false;
            this.openTimeField = new System.DateTime();
            this.openTimeFieldSpecified = false;
            this.evalEndField = new System.DateTime();
            this.evalEndFieldSpecified = false;
            this.submLocField = null;
            this.cnstStartField = new System.DateTime();
            this.cnstStartFieldSpecified = false;
            this.cnstEndField = new System.DateTime();
            this.cnstEndFieldSpecified = false;
            this.contrNoField = null;
            this.contrDateField = new System.DateTime();
            this.contrDateFieldSpecified = false;
            this.acceptTypeField = null;
            this.acceptDateField = new System.DateTime();
            this.acceptDateFieldSpecified = false;
            this.warrDurField = null;
            this.warrUnitField = tgAwardInfoWarrUnit.Years;
            this.warrUnitFieldSpecified = false;
            this.warrEndField = new System.DateTime();
            this.warrEndFieldSpecified = false;
            this.performPcntField = new System.Decimal();
            this.performPcntFieldSpecified = false;
            this.warrantPcntField = new System.Decimal();
            this.warrantPcntFieldSpecified = false;
            this.cOInfoField = null;
            this.maintInfoField = null;
            this.mastAgrInfoField = null;
            this.cashDiscountField = null;
        }

        public tgAwardInfo(GAEB90RootNode importData)
    : this()
        {
                // After this() the array is always null, so GAEB90 imports always start with a
                // single discount-type entry, unlike the two entries BuildCashDiscountFields
                // creates.
                if (CashDiscount == null || CashDiscount.Length == 0)
                {
                    CashDiscount = new tgCashDiscount[]
                    {
                                    new tgCashDiscount( tgCashDiscount.DiscountType.discount )
                    };
                }
            }

        public tgAwardInfo(HeaderData importData)
            : this()
        {
            // Each value is copied only when HeaderData marks it specified or non-empty.
            // Everything else keeps the constructor defaults. Cat is converted to its code string
            // by EnumConverter.
            if (importData.CatSpecified)
            {
                Cat = EnumConverter.ConvertToAwardInfoCat(importData.Cat);
            }
            if (importData.SpecialCatSpecified)
            {
                // SpecialType is converted and its flag set together, so it will be serialized.
                SpecialType = EnumConverter.Convert(importData.SpecialCat);
                SpecialTypeSpecified = true;
            }
            if (importData.Currency != null && importData.Currency.Length > 0)
            {
                Cur = importData.Currency;
            }
            if (importData.CurrencyLong != null && importData.CurrencyLong.Length > 0)
            {
                CurLbl = importData.CurrencyLong;
            }
            if (importData.OpenDateSpecified)
            {
                OpenDateField = importData.OpenDate;
                OpenDateSpecified = true;
                // The opening time is taken only inside the opening-date branch, so a time without
                // a date is dropped.
                if (importData.OpenTimeSpecified)
                {
                    OpenTimeField = importData.OpenTime;
                    OpenTimeSpecified = true;
                }
            }
            if (importData.EvalEndSpecified)
            {
                // The date is assigned through the DateTime accessor, which skips string parsing,
                // and then the flag is set by hand.
                EvalEndField = importData.EvalEnd;
                EvalEndSpecified = true;
            }
            if (importData.SubmLoc != null && importData.SubmLoc.Length > 0)
            {
                SubmLoc = importData.SubmLoc;
            }
            if (importData.CnstStartSpecified)
            {
                CnstStartField = importData.CnstStart;
                CnstStartSpecified = true;
            }
            if (importData.CnstEndSpecified)
            {
                CnstEndField = importData.CnstEnd;
                CnstEndSpecified = true;
            }
            if (importData.CnstEndSpecified) 
            {
                CnstEndField = importData.CnstEnd;
                CnstEndSpecified = true;
            }
            // As in the GAEB90 constructor, the array is still null here, so exactly one
            // discount-type entry is added.
            if (CashDiscount == null || CashDiscount.Length == 0)
            {
                CashDiscount = new tgCashDiscount[]
                {
                                    new tgCashDiscount( tgCashDiscount.DiscountType.discount )
                };
            }
        }
    }

}
