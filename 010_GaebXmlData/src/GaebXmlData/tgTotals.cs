/*
 * Holds one totals record of an XML-serialized document. The record carries a net total, a
 * percentage or absolute discount, the TotalLSUM override, the total after discount, a VAT rate, a
 * VAT amount or VAT parts, and a gross total. Each optional value is paired with a Specified flag
 * that XmlSerializer uses to decide whether the element is written. MarkupElements turns the
 * record into table rows for one of four TotalType layouts. In read-only mode it takes values from
 * the record; in edit mode it takes them from treeItem.SumPrices and subscribes the new elements
 * to change events there and on parentInfo.VatRateCenter. Most Set* methods are the write-back
 * callbacks handed to those elements. MarkupElements also stores the layout in _myType, which
 * Separate reads later to decide whether VAT and gross values are carried over.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.Generic;
using FenveLin;
using DataObjects = FenveLin.DataObjects;
using LoadStatistics = FenveLin.LoadStatistics;
using Tools = FenveLin.Tools;

namespace GaebXmlData {
    /// <summary>
    /// XmlSerializer maps every public read/write property without XmlIgnore to a child element,
    /// and a bool property named after it plus "Specified" controls whether that element is
    /// written. Total is the exception: it is exposed through TotalAsText so that a null value can
    /// drop the element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgTotals
    {
        /// <summary>
        /// RELATIVE labels the percent field in the ordinary discount row built by MarkupElements,
        /// and RELATIVE_UP_DOWN labels it in MarkupElementsBidUpDown. MARGIN is a style fragment
        /// prepended to label cells so they are indented from the left edge.
        /// </summary>
        public const string RELATIVE = "Nachlass / Aufschlag: ";
        public const string RELATIVE_UP_DOWN = "Auf- / Abgebot: ";
        public const string MARGIN = "margin-left:100px;";
        #region enums & constanst
        /// <summary>
        /// Selects the layout in MarkupElements. totalTop builds a two-column heading block with
        /// nested three-column cells; total and lot build four-column rows that include VAT;
        /// standard builds the sum and discount rows without VAT rows. The constructor starts at
        /// standard, and Separate copies VAT and gross values only when the type is not standard.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum TotalType {
            standard,
            lot,
            total,
            totalTop,
        }
        #endregion
        #region strings
        #endregion
        #region constructors
        /// <summary>
        /// Every Specified flag starts false and Total starts null, so a fresh record serializes
        /// none of its optional elements. VATPart stays null and is not emitted either.
        /// InternalVATAmountSpecified is not assigned here and keeps its default of false.
        /// </summary>
        public tgTotals()
        {
            this.totalField = default(decimal?);
            this.vATPartField = null;
            this.discountAmtField = default(decimal);
            this.discountAmtFieldSpecified = false;
            this.discountPcntField = default(decimal);
            this.discountPcntFieldSpecified = false;
            this.totAfterDiscField = default(decimal);
            this.totAfterDiscFieldSpecified = false;
            this.totalLSUMField = default(decimal);
            this.totalLSUMFieldSpecified = false;
            this.vATField = default(decimal);
            this.vATFieldSpecified = false;
            VATAmount = 0;
            VATAmountSpecified = false;
            this.totalGrossField = default(decimal);
            this.totalGrossFieldSpecified = false;
            _myType = TotalType.standard;
        }
        /// <summary>
        /// Chains to the default constructor first, so a null source yields a record with all
        /// defaults instead of throwing. A source VATPart that is null or empty leaves this copy's
        /// VATPart null. Otherwise a new array of the same length is allocated and filled with
        /// Array.Copy.
        /// </summary>
        public tgTotals(tgTotals src) : this() {
            if (src != null) {
                this.totalField = src.totalField;
                if (src.vATPartField != null && src.vATPartField.Length > 0) {
                    this.vATPartField = new tgVATPart[src.vATPartField.Length];
                    Array.Copy(src.vATPartField, this.vATPartField, src.vATPartField.Length);
                }
                this.discountAmtField = src.discountAmtField;
                this.discountAmtFieldSpecified = src.discountAmtFieldSpecified;
                this.discountPcntField = src.discountPcntField;
                this.discountPcntFieldSpecified = src.discountPcntFieldSpecified;
                this.totAfterDiscField = src.totAfterDiscField;
                this.totAfterDiscFieldSpecified = src.totAfterDiscFieldSpecified;
                this.totalLSUMField = src.totalLSUMField;
                this.totalLSUMFieldSpecified = src.totalLSUMFieldSpecified;
                this.vATField = src.vATField;
                this.vATFieldSpecified = src.vATFieldSpecified;
                VATAmount = src.VATAmount;
                // VATAmount goes through the rounding getter, so the copy holds the two-decimal
                // value. This line copies the raw stored flag, not the version-dependent
                // VATAmountSpecified getter. The next line copies the internal flag on its own, so
                // the getter's combination is rebuilt from both flags in the copy.
                VATAmountSpecified = src.vATAmountFieldSpecified;
                InternalVATAmountSpecified = src.InternalVATAmountSpecified;
                this.totalGrossField = src.totalGrossField;
                this.totalGrossFieldSpecified = src.totalGrossFieldSpecified;
                _myType = src._myType;
            }
        }

        /// <summary>
        /// A null record converts to null. Otherwise the nullable Total is split into a value and a
        /// TotalSpecified flag: a null Total becomes 0 with the flag false. The discount,
        /// TotalLSUM, VAT-rate and gross fields are copied pairwise with their flags.
        /// </summary>
        public static explicit operator LoadStatistics.tGaebTotals(tgTotals myThis)
        {
            LoadStatistics.tGaebTotals totOutput = null;
            if (myThis != null) {
                totOutput = new LoadStatistics.tGaebTotals();
                totOutput.Total = myThis.Total.GetValueOrDefault(); totOutput.TotalSpecified = myThis.Total.HasValue;
                totOutput.DiscountAmt = myThis.discountAmtField;
                totOutput.DiscountAmtSpecified = myThis.discountAmtFieldSpecified;
                totOutput.DiscountPcnt = myThis.discountPcntField;
                totOutput.DiscountPcntSpecified = myThis.discountPcntFieldSpecified;
                totOutput.TotAfterDisc = myThis.totAfterDiscField;
                totOutput.TotAfterDiscSpecified = myThis.totAfterDiscFieldSpecified;
                totOutput.TotalLSUM = myThis.totalLSUMField;
                totOutput.TotalLSUMSpecified = myThis.totalLSUMFieldSpecified;
                totOutput.VAT = myThis.vATField;
                totOutput.VATSpecified = myThis.vATFieldSpecified;
                // The VAT amount is chosen in three steps. An explicit or internally set amount
                // wins. Otherwise the VATAmount values of all VATPart entries are summed and
                // marked specified; for example, parts of 19.00 and 7.00 give 26.00. With neither,
                // the amount is 0 and unspecified.
                if (myThis.VATAmountSpecified || myThis.InternalVATAmountSpecified) {
                    totOutput.VATAmount = myThis.VATAmount;
                    totOutput.VATAmountSpecified = myThis.VATAmountSpecified || myThis.InternalVATAmountSpecified;
                }
                else if (myThis.VATPart != null && myThis.VATPart.Length > 0) {
                    totOutput.VATAmount = 0; totOutput.VATAmountSpecified = true;
                    foreach (var part in myThis.VATPart) {
                        totOutput.VATAmount += part.VATAmount;
                    }
                }
                else {
                    totOutput.VATAmount = 0; totOutput.VATAmountSpecified = false;
                }
                totOutput.TotalGross = myThis.totalGrossField;
                totOutput.TotalGrossSpecified = myThis.totalGrossFieldSpecified;
            }
            return totOutput;
        }
        #endregion
        #region properties
        #endregion
        #region private variables
        /// <summary>
        /// Hold the field groups built by the most recent MarkupElements call. Each call replaces
        /// them with new instances, so only the latest set of elements stays referenced here.
        /// </summary>
        private RadioGroupAccent _discountFieldsGroup;
        private ValidityGroupOr _discountValidityGroup;
        private ValidityGroupTrue _vatValidtyGroup;
        private DataObjects.VisibilityGroup _lowVatVisibilityGroup;
        private FilledGroupAnd _discountVisibilityGroup;

        /// <summary>
        /// Each optional decimal has a bool partner that feeds the matching Specified property.
        /// Total uses a nullable decimal instead of a flag.
        /// </summary>
        private System.Nullable<decimal> totalField;
        private decimal discountAmtField;
        private bool discountAmtFieldSpecified;
        private decimal discountPcntField;
        private bool discountPcntFieldSpecified;
        private decimal totAfterDiscField;
        private bool totAfterDiscFieldSpecified;
        private decimal totalLSUMField;
        private bool totalLSUMFieldSpecified;
        private decimal vATField;
        private bool vATFieldSpecified;
        private tgVATPart[] vATPartField;
        private decimal vATAmountField;
        private bool vATAmountFieldSpecified;
        private decimal totalGrossField;
        private bool totalGrossFieldSpecified;
        /// <summary>
        /// Written by MarkupElements on every call and copied by the copy constructor and by
        /// Separate. It decides which VAT data Separate carries over.
        /// </summary>
        private TotalType _myType;
        #endregion
        #region interface functions
        #endregion
        #region xml properties
        [XmlIgnore]
        public TotalType MyType {
            get { return _myType; }
            set { _myType = value; }
        }
        /// <summary>
        /// Not serialized directly. TotalAsText carries the value as the "Total" element so that
        /// null can mean the element is absent.
        /// </summary>
        [XmlIgnore]
        public System.Nullable<decimal> Total {
            get { return this.totalField; }
            set { this.totalField = value; }
        }
        /// <summary>
        /// The getter formats with the invariant culture, so 1234.50m becomes "1234.50" and keeps
        /// the decimal's scale; a null Total returns null and XmlSerializer omits the element. The
        /// setter maps null or empty text to a null Total. Otherwise it parses with
        /// NumberStyles.Currency under the invariant culture, so "1,234.50" reads as 1234.50, and
        /// text that does not parse throws from decimal.Parse.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Total")]
        public string TotalAsText {
            get {
                if (Total == null) {
                    return null;
                }
                else {
                    return String.Format(CultureInfo.InvariantCulture, "{0}", Total);
                }
            }
            set {
                if (String.IsNullOrEmpty(value)) {
                    Total = null;
                }
                else {
                    Total = decimal.Parse(value, NumberStyles.Currency, CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Stored with the opposite sign to the value shown in the discount row. MarkupElements
        /// displays DiscountAmt * -1, and SetAbsoluteDiscount negates the typed value back, so an
        /// entry of -150 is stored as 150.
        /// </summary>
        public decimal DiscountAmt {
            get {
                return this.discountAmtField;
            }
            set {
                this.discountAmtField = value;
            }
        }

        [XmlIgnore]
        public bool DiscountAmtSpecified {
            get {
                return this.discountAmtFieldSpecified;
            }
            set {
                this.discountAmtFieldSpecified = value;
            }
        }

        /// <summary>
        /// Uses the same inverted sign as DiscountAmt. A stored 3 is displayed as -3 in the percent
        /// field, and SetRelativeDiscount turns a typed -3 back into 3.
        /// </summary>
        public decimal DiscountPcnt {
            get {
                return this.discountPcntField;
            }
            set {
                this.discountPcntField = value;
            }
        }

        [XmlIgnore]
        public bool DiscountPcntSpecified {
            get {
                return this.discountPcntFieldSpecified;
            }
            set {
                this.discountPcntFieldSpecified = value;
            }
        }

        /// <summary>
        /// Writing this element also depends on ShouldSerializeTotAfterDisc, which additionally
        /// requires a non-zero percentage or amount discount.
        /// </summary>
        public decimal TotAfterDisc {
            get {
                return this.totAfterDiscField;
            }
            set {
                this.totAfterDiscField = value;
            }
        }

        [XmlIgnore]
        public bool TotAfterDiscSpecified {
            get {
                return this.totAfterDiscFieldSpecified;
            }
            set {
                this.totAfterDiscFieldSpecified = value;
            }
        }

        /// <summary>
        /// Kept only in this auto-property. The copy constructor, the conversion operator and
        /// Separate copy backing fields and leave TotalNet at its default.
        /// </summary>
        public decimal TotalNet {
            get; set;
        }

        [XmlIgnore]
        public bool TotalNetSpecified {
            get; set;
        }
        /// <summary>
        /// Set by SetPauschal and by SetAbsoluteDiscount while its flag is on, and cleared by
        /// UnsetPauschal. When specified, MarkupElements passes it to the tree as DiscountAbsolute
        /// with OverrideTotalQuiet set, instead of passing DiscountAmt.
        /// </summary>
        public decimal TotalLSUM {
            get {
                return this.totalLSUMField;
            }
            set {
                this.totalLSUMField = value;
            }
        }

        [XmlIgnore]
        public bool TotalLSUMSpecified {
            get {
                return this.totalLSUMFieldSpecified;
            }
            set {
                this.totalLSUMFieldSpecified = value;
            }
        }

        /// <summary>
        /// Holds the rate as a percentage number such as 19. SetVATRate fills it from text after
        /// stripping '%' and spaces, and the rate field formats it with "{0:#,##0.0}".
        /// </summary>
        public decimal VAT {
            get {
                return this.vATField;
            }
            set {
                this.vATField = value;
            }
        }

        [XmlIgnore]
        public bool VATSpecified {
            get {
                return this.vATFieldSpecified;
            }
            set {
                this.vATFieldSpecified = value;
            }
        }

        /// <summary>
        /// With XmlElementAttribute on an array, XmlSerializer writes each entry as its own VATPart
        /// element with no wrapping element. A null array writes nothing.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("VATPart")]
        public tgVATPart[] VATPart {
            get {
                return this.vATPartField;
            }
            set {
                this.vATPartField = value;
            }
        }

        /// <summary>
        /// The getter rounds to two decimals with Decimal.Round, which rounds midpoints to the even
        /// digit: 12.345 becomes 12.34 and 12.355 becomes 12.36. Every reader, including
        /// serialization, the copy routines and SetVatAmount's comparison, sees the rounded value,
        /// while the setter stores the full value.
        /// </summary>
        public decimal VATAmount {
            get {
                return Decimal.Round(this.vATAmountField, 2);
            }
            set {
                this.vATAmountField = value;
            }
        }

        /// <summary>
        /// For documents below GaebVersion.Version33 only the flag set through this property
        /// counts. From Version33 on, a VAT amount reported by the tree through SetVatAmount also
        /// makes the element serialize. The setter writes only the stored flag, never
        /// InternalVATAmountSpecified.
        /// </summary>
        [XmlIgnore]
        public bool VATAmountSpecified {
            get {
                if (ParserGlobals.Instance.CurrentGaebVersion < GaebVersion.Version33) {
                    return this.vATAmountFieldSpecified;
                }
                else {
                    return this.vATAmountFieldSpecified || InternalVATAmountSpecified;
                }
            }
            set {
                this.vATAmountFieldSpecified = value;
            }
        }
        /// <summary>
        /// Derives the VAT amount as gross minus net. TotalGross 1190.00 and Total 1000.00 give
        /// 190.00. When Total is null the result is 0, whatever the gross value is.
        /// </summary>
        [XmlIgnore]
        public decimal VATAmountCalculated {
            get {
                decimal retTot = TotalGross;
                var totTotal = Total;
                var totCalc = totTotal != null ? (decimal?)(retTot - totTotal) : (decimal?)null;
                return totCalc.GetValueOrDefault();
            }
        }
        /// <summary>
        /// MarkupElements uses VATAmountCalculated in read-only mode only when this is true. All
        /// three conditions are needed: a VAT rate, a gross total, and a non-null Total.
        /// </summary>
        [XmlIgnore]
        public bool VATAmountCalculatedSpecified {
            get {
                return (VATSpecified && TotalGrossSpecified && Total != null);
            }
        }

        /// <summary>
        /// Set only by SetVatAmount when the tree reports a changed VAT amount. It is never
        /// serialized itself, but it feeds VATAmountSpecified from Version33 on and makes the
        /// conversion operator and Separate carry the amount.
        /// </summary>
        [XmlIgnore]
        public bool InternalVATAmountSpecified { get; set; }

        /// <summary>
        /// In edit mode MarkupElements resets this to 0 through SetTotalGross and shows the tree's
        /// gross sum. The element's write-back callback is SetTotalGross.
        /// </summary>
        public decimal TotalGross {
            get {
                return this.totalGrossField;
            }
            set {
                this.totalGrossField = value;
            }
        }

        [XmlIgnore]
        public bool TotalGrossSpecified {
            get {
                return this.totalGrossFieldSpecified;
            }
            set {
                this.totalGrossFieldSpecified = value;
            }
        }
        #endregion
        #region individual access functions
        #endregion
        #region markupelement functions
        /// <summary>
        /// Builds one table element for this totals record and returns it as the only item of the
        /// list. As side effects it stores totalType in _myType, may push discounts and the VAT
        /// rate into treeItem.SumPrices and parentInfo.VatRateCenter, may rewrite Total,
        /// TotAfterDisc, TotalGross and the VAT fields, and adds load warnings. In edit mode it
        /// wires event subscriptions so the displayed values follow later tree changes.
        /// </summary>
        public List<MarkupElement> MarkupElements(DataClass treeItem, InfoClass parentInfo, tgGAEB gaeb, TotalType totalType) {
            var awardInfo = gaeb?.Award;
            var listOut = new List<MarkupElement>();
            MarkupElement retElem = null;
            // Recorded before anything else, so Separate sees the layout of the latest call even
            // if building the markup later fails.
            _myType = totalType;
            var fontSpecification = "";
            // For GAEB90 requests every styled label and value gets a fixed-width font appended.
            // Later styles are built as concatenations that end with this fragment.
            if (parentInfo.GaebTypeOfRequest == InfoClass.GAEBType.GAEB90) {
                fontSpecification = $"font-family:{MarkupElement.FIXED_LENGTH_FONT};";
            }
            try {
                string labelSum = null;
                string sumTitelTop = null;
                string sumTitel = null;
                string sumTitelDiscTotal = null;
                string sumTitelDiscTotalVAT = null;
                bool withVAT = false;
                // include limits the low-VAT rows to XML requests in edit mode. offerComponentList
                // enables the date and number rows in the totalTop block only for the Dp 83 to 85
                // family of XML requests.
                var include = (parentInfo.GaebTypeOfRequest == InfoClass.GAEBType.GAEBXML);
                var offerComponentList = false;
                // Picks the heading texts from parentInfo.Dp. The 80 to 82 group and any other
                // value use one label for both texts. The 83 to 85 group uses separate texts for
                // the sum and the heading block. The 86 group uses the "Abrechnungssumme" text
                // only when Dp86Bill is true; false and null both give "Auftragssumme".
                switch (parentInfo.Dp) {
                    case tgAwardDP.Item80:
                    case tgAwardDP.Item81:
                    case tgAwardDP.Item82:
                    sumTitel = sumTitelTop = "LV-Summe";
                    break;
                    case tgAwardDP.Item83:
                    case tgAwardDP.Item83Z:
                    case tgAwardDP.Item84:
                    case tgAwardDP.Item84Z:
                    case tgAwardDP.Item85:
                    sumTitel = "Angebotssumme";
                    sumTitelTop = "Angebotsdaten";
                    offerComponentList = (parentInfo.GaebTypeOfRequest == InfoClass.GAEBType.GAEBXML);
                    break;
                    case tgAwardDP.Item86:
                    case tgAwardDP.Item86Z:
                    case tgAwardDP.Item86ZE:
                    case tgAwardDP.Item86ZR:
                    if (parentInfo.Dp86Bill == null) {
                        sumTitel = sumTitelTop = "Auftragssumme";
                    }
                    else {
                        if (parentInfo.Dp86Bill.GetValueOrDefault()) {
                            sumTitel = sumTitelTop = "Abrechnungssumme";
                        }
                        else {
                            sumTitel = sumTitelTop = "Auftragssumme";
                        }
                    }
                    break;
                    default:
                    sumTitel = sumTitelTop = "LV-Summe";
                    break;
                }
                // total and totalTop build their labels from the Dp-dependent sum title. lot and
                // standard use fixed texts. withVAT is true for total, totalTop and lot, so only
                // standard builds no VAT rows.
                switch (totalType) {
                    case TotalType.total: // Gesamtbetrag!!
                    case TotalType.totalTop: // Gesamtbetrag!!
                    labelSum = sumTitel;
                    sumTitelDiscTotal = sumTitel + " Gesamtbetrag";
                    sumTitelDiscTotalVAT = sumTitel + " mit Umsatzsteuer";
                    withVAT = true;
                    break;
                    case TotalType.lot: // Lossumme!!
                    labelSum = "Lossumme";
                    sumTitelDiscTotal = "Gesamtbetrag";
                    sumTitelDiscTotalVAT = "Lossumme mit Umsatzsteuer";
                    withVAT = true;
                    break;
                    default:
                    labelSum = "Summe";
                    sumTitelDiscTotal = "Gesamtbetrag";
                    sumTitelDiscTotalVAT = "Summe mit Umsatzsteuer";
                    withVAT = false;
                    break;
                }
                // In the MastAgree sub-state the check-sum labels replace the Dp and type labels.
                // sumTitelTop is not changed, so the totalTop heading keeps its Dp-based text.
                if (ParserGlobals.Instance.CurrentSubState == SubState.MastAgree) {
                    sumTitel = "Prüfsumme";
                    labelSum = sumTitel;
                    sumTitelDiscTotal = sumTitel + " Gesamtbetrag";
                    sumTitelDiscTotalVAT = sumTitel + " mit Umsatzsteuer";
                }
                // Only the total layout marks the tree node as containing an empty price.
                if (totalType == TotalType.total) {
                    treeItem.ContainedEditType = ContainsEditableMarkupElementType.ContainsEmptyPrice;
                }
                // totalTop starts a two-column table whose first row is the bold heading. The
                // optional offer rows and the discounted total follow in that order.
                if (totalType == TotalType.totalTop) {
                    retElem = DataObjects.TableElementBuilder.TwoColumnsTable();
                    var topGroup = DataObjects.TableElementBuilder.Row(
                        DataObjects.TableElementBuilder.Cell(sumTitelTop + ":", $"margin-top:5;", "font-size:large;font-weight:bold;" + fontSpecification),
                        DataObjects.TableElementBuilder.Cell("", $"margin-top:5;", null)
                    );
                    retElem.Children.Add(topGroup);
                    // Normalizes the bid date before showing it. When DontSpecifyBidDate is set,
                    // an existing date is cleared to DateTime.MinValue with its flag off.
                    // Otherwise a missing bid date is filled from the document info date when that
                    // date is specified.
                    if (offerComponentList && awardInfo?.AwardInfo != null) {
                        if (awardInfo.AwardInfo.DontSpecifyBidDate) {
                            if (awardInfo.AwardInfo.BidDateSpecified) {
                                awardInfo.AwardInfo.BidDateField = DateTime.MinValue;
                                awardInfo.AwardInfo.BidDateSpecified = false;
                            }
                        }
                        else {
                            if (!awardInfo.AwardInfo.BidDateSpecified && gaeb?.GAEBInfo?.DateSpecified == true) {
                                awardInfo.AwardInfo.BidDateField = gaeb.GAEBInfo.DateAsDateTime;
                                awardInfo.AwardInfo.BidDateSpecified = true;
                            }
                        }
                        // The date is shown with "d.M.yyyy", so day and month have no leading
                        // zeros. Edits go back through AwardInfo.SetBidDate, and the offer number
                        // is edited through CTR.SetDPNo in the next row.
                        var defElem2 = EditableMarkupElement.DateSpan(awardInfo.AwardInfo.BidDateField.ToString("d.M.yyyy"), awardInfo.AwardInfo.SetBidDate, GaebInputFieldType.Address);
                        defElem2.Style = "width:80;MaxLines:1;MaxLength:40;TextWrapping:NoWrap;VerticalScrollBarVisibility:Disabled;";
                        var elem2 = new MarkupElement(ElementType.td);
                        elem2.Style = "margin-top:2;";
                        elem2.Children.Add(defElem2);
                        var row2 = DataObjects.TableElementBuilder.Row(
                            DataObjects.TableElementBuilder.Cell("Angebotsdatum:"),
                            elem2
                        );
                        retElem.Children.Add(row2);

                        var defElem3 = EditableMarkupElement.TextSpan(awardInfo.CTR.DPNo, awardInfo.CTR.SetDPNo, GaebInputFieldType.Address);
                        defElem3.Style = "width:80;MaxLines:1;MaxLength:40;TextWrapping:NoWrap;VerticalScrollBarVisibility:Disabled;";
                        var elem3 = new MarkupElement(ElementType.td);
                        elem3.Style = "margin-top:2;";
                        elem3.Children.Add(defElem3);
                        var row3 = DataObjects.TableElementBuilder.Row(
                            DataObjects.TableElementBuilder.Cell("Angebotsnummer:"),
                            elem3
                        );
                        retElem.Children.Add(row3);
                    }
                }
                else {
                    // The four-column table used by total, lot and standard. Only the first column
                    // width differs between total and the other two layouts.
                    if (totalType == TotalType.total) {
                        retElem = DataObjects.TableElementBuilder.Table(DataObjects.TableElementBuilder.TableWidthRow(120,0,100,100));
                    }
                    else {
                        retElem = DataObjects.TableElementBuilder.Table(DataObjects.TableElementBuilder.TableWidthRow(240, 0, 100, 100));
                    }
                }
                var bottomSnippet = "";
                // In totalTop the discount inputs are not shown; only the discounted total
                // appears. bottomSnippet adds a bottom border that the low-VAT cells pick up
                // later, and only in this layout.
                if (totalType == TotalType.totalTop) {
                    _discountVisibilityGroup = new FilledGroupAnd();
                    bottomSnippet = "border-bottom:0,5;";
                    var td1 = DataObjects.TableElementBuilder.Cell(sumTitelDiscTotal, offerComponentList ? "margin-top:5;" : "", MARGIN + "font-weight:bold;" + fontSpecification);
                    DecimalEx totAfterDiscEx = null;
                    // Read-only mode shows the stored total after discount. It falls back to
                    // Total, and shows a null marker when neither is present. Edit mode shows the
                    // tree's discounted net sum and follows CallOnChangeResult.
                    if (ParserGlobals.Instance.ReadOnlyModus) {
                        if (TotAfterDiscSpecified) {
                            totAfterDiscEx = new DecimalEx(TotAfterDisc);
                        }
                        else if (Total != null) {
                            totAfterDiscEx = new DecimalEx(Total.GetValueOrDefault());
                        }
                        else {
                            totAfterDiscEx = new DecimalEx(DecimalEx.SpecialType.Null);
                        }
                    }
                    else {
                        totAfterDiscEx = new DecimalEx(treeItem.SumPrices.TreePriceDiscounted.NetSum);
                    }
                    var defElem2TopVAT = BidirectionalMarkupElement.NumberSpan("{0:#,##0.00}", totAfterDiscEx, 
                        NumberFormatType.eCurrency, SetAfterDiscount, null, GaebInputFieldType.SumPriceAfterDisc);
                    if (!ParserGlobals.Instance.ReadOnlyModus) {
                        treeItem.SumPrices.CallOnChangeResult += defElem2TopVAT.SetContent;
                    }
                    defElem2TopVAT.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
                    // Currency changes are subscribed in both modes, so the currency symbol
                    // updates even in read-only views.
                    parentInfo.VatRateCenter.CallOnChangeCurrencyShort += defElem2TopVAT.SetCurrencyShort;
                    MarkupElement elem2TopVAT = new MarkupElement(ElementType.td);
                    elem2TopVAT.Style = "align:right;";
                    defElem2TopVAT.Style = "font-weight:bold;text-decoration:underline;" + fontSpecification;
                    elem2TopVAT.Children.Add(defElem2TopVAT);
                    var threeColTable = DataObjects.TableElementBuilder.ThreeColumnsTable();
                    var empty = DataObjects.TableElementBuilder.Cell(" ");
                    threeColTable.Children.Add(DataObjects.TableElementBuilder.Row(empty, elem2TopVAT, empty));
                    var elem2TopVATtd = new MarkupElement(ElementType.td);
                    elem2TopVATtd.Children.Add(threeColTable);
                    var tr = DataObjects.TableElementBuilder.Row(
                        td1,
                        elem2TopVATtd
                    );
                    retElem.Children.Add(tr);
                }
                else {
                    // Sum row for total, lot and standard. Read-only mode shows Total or a null
                    // marker. Edit mode shows the tree's full price and resets Total to 0 through
                    // SetTotal, the callback the element is given for write-back.
                    DecimalEx innerDecEx = null;
                    if (ParserGlobals.Instance.ReadOnlyModus) {
                        innerDecEx = Total != null ? new DecimalEx(Total.Value) : new DecimalEx(DecimalEx.SpecialType.Null);
                    }
                    else {
                        innerDecEx = new DecimalEx(treeItem.SumPrices.TreePriceFullAsDecimal);
                        SetTotal(0.ToString());
                    }
                    BidirectionalMarkupElement defElem = BidirectionalMarkupElement.NumberSpan("{0:#,##0.00}",
                        innerDecEx, NumberFormatType.eCurrency, SetTotal, null, GaebInputFieldType.SumPrice);
                    defElem.Style = "font-weight:bold;" + fontSpecification;
                    defElem.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
                    parentInfo.VatRateCenter.CallOnChangeCurrencyShort += defElem.SetCurrencyShort;
                    if (!ParserGlobals.Instance.ReadOnlyModus) {
                        treeItem.SumPrices.CallOnChangeFull += defElem.SetContent;
                    }
                    var td1 = DataObjects.TableElementBuilder.Cell(labelSum + " " + parentInfo.OzPart, "border-bottom:0,5;margin-top:5;", "font-weight:bold;" + fontSpecification);
                    var elem = new MarkupElement(ElementType.td);
                    elem.Style = "align:right;border-bottom:0,5;margin-top:5;";
                    elem.Children.Add(defElem);
                    var empty = DataObjects.TableElementBuilder.Cell("");
                    empty.Style = "margin-top:5;";
                    var empty2 = DataObjects.TableElementBuilder.Cell("");
                    empty2.Style = $"border-bottom:0,5;margin-top:5;";
                    var tr = DataObjects.TableElementBuilder.Row(empty, td1, empty2, elem);
                    retElem.Children.Add(tr);
                    // Lots that belong to an up/down category get only the discounted-sum row from
                    // MarkupElementsBidUpDown, with discountOnly false, and no discount inputs.
                    if (parentInfo.PartOfUpDownBoqCtgy && (totalType == TotalType.lot)) {
                        retElem.Children.AddRange(MarkupElementsBidUpDown(treeItem, parentInfo, totalType,
                            sumTitelDiscTotal, fontSpecification, discountOnly: false));
                    }
                    else {
                        var elem2Percent = new MarkupElement(ElementType.td);
                        var elem2PercentLabel = MarkupElement.Span(RELATIVE, MARGIN);
                        // The percent field and the amount field are added to the same radio,
                        // validity and visibility groups so each group acts on both. In read-only
                        // mode the visibility group is a DummyFilledGroupAnd.
                        _discountFieldsGroup = new RadioGroupAccent();
                        _discountValidityGroup = new ValidityGroupOr();
                        if (ParserGlobals.Instance.ReadOnlyModus) {
                            _discountVisibilityGroup = new DummyFilledGroupAnd();
                        }
                        else {
                            _discountVisibilityGroup = new FilledGroupAnd();
                        }
                        // In edit mode a stored percentage is pushed into the tree as
                        // DiscountRelative before the fields are built. The tree therefore already
                        // holds the discount when the amount field reads
                        // treeItem.SumPrices.Discount below.
                        if (!ParserGlobals.Instance.ReadOnlyModus && DiscountPcntSpecified && totalType != TotalType.totalTop) {
                            treeItem.SumPrices.DiscountRelative = (Double)DiscountPcnt;
                        }
                        BidirectionalMarkupElement defElem2pc = null;
                        // Without a percentage, the percent field shows a struck-out empty marker
                        // when an amount or TotalLSUM discount exists, and a null marker
                        // otherwise. This tells the user the discount is given the other way.
                        DecimalEx.SpecialType special = DecimalEx.SpecialType.Null;
                        if (DiscountAmtSpecified || TotalLSUMSpecified) {
                            special = DecimalEx.SpecialType.ValidEmptyStrike;
                        }
                        else {
                            special = DecimalEx.SpecialType.Null;
                        }
                        // While an editable DA86 file is loading, the percent field is a
                        // BidirectionalMarkupElement instead of an EditableMarkupElement. Its
                        // content counts as valid only when a percentage is stored. The displayed
                        // value is DiscountPcnt * -1, so a stored 2.5 appears as -2.5 through the
                        // signed format.
                        if (ParserGlobals.Instance.LoadingEditableDA86) {
                            // neg('invers') discount formats are needed here
                            defElem2pc = BidirectionalMarkupElement.NumberSpan("{0:#,+##0.0#;-#,##0.0#;#,##0.0#}",
                                DiscountPcntSpecified ? new DecimalEx(DiscountPcnt * decimal.MinusOne) :
                                                        new DecimalEx(special), NumberFormatType.eSignedPercentage,
                                SetRelativeDiscount, treeItem.SumPrices.SetDiscountRelativeInv, GaebInputFieldType.DiscountPercent);
                            defElem2pc.OwnContentIsValid = DiscountPcntSpecified;
                        }
                        else {
                            defElem2pc = EditableMarkupElement.NumberSpan("{0:#,+##0.0#;-#,##0.0#;#,##0.0#}",
                            DiscountPcntSpecified ? new DecimalEx(DiscountPcnt * decimal.MinusOne) :
                                                    new DecimalEx(special), NumberFormatType.eSignedPercentage,
                            SetRelativeDiscount, treeItem.SumPrices.SetDiscountRelativeInv, GaebInputFieldType.DiscountPercent);
                        }
                        _discountFieldsGroup.Add(defElem2pc);
                        _discountValidityGroup.Add(defElem2pc);
                        _discountVisibilityGroup.Add(defElem2pc);
                        // The accent marks the percent field as the active discount kind. An
                        // amount or TotalLSUM discount only makes the field valid, without an
                        // accent.
                        if (DiscountPcntSpecified) {
                            defElem2pc.OwnContentIsValid = true;
                            defElem2pc.Accent = true;
                        }
                        else if (DiscountAmtSpecified || TotalLSUMSpecified) {
                            defElem2pc.OwnContentIsValid = true;
                        }
                        // In edit mode discount changes recompute the node's position price.
                        // Absolute discount edits also update the percent field through
                        // CallOnChangeRelativeDiscountFromAbsolute.
                        if (!ParserGlobals.Instance.ReadOnlyModus) {
                            treeItem.SumPrices.CallOnChangeDiscount += treeItem.PositionPriceChanged;
                            treeItem.SumPrices.CallOnChangeRelativeDiscountFromAbsolute += defElem2pc.SetContent;
                        }
                        elem2Percent.Children.Add(elem2PercentLabel);
                        elem2Percent.Children.Add(defElem2pc);
                        elem2Percent.Style = "align:right;";
                        // Pushes an absolute discount into the tree only in plain edit mode, and
                        // after the relative one. When both a percentage and an amount are stored,
                        // the absolute value is therefore assigned last. TotalLSUM takes
                        // precedence over DiscountAmt and sets OverrideTotalQuiet first.
                        if (!ParserGlobals.Instance.ReadOnlyModus) {
                            if (!ParserGlobals.Instance.LoadingEditableDA86) {
                                if (totalType != TotalType.totalTop) {
                                    if (TotalLSUMSpecified) {
                                        treeItem.SumPrices.OverrideTotalQuiet = true;
                                        treeItem.SumPrices.DiscountAbsolute = TotalLSUM;
                                    }
                                    else if (DiscountAmtSpecified) {
                                        treeItem.SumPrices.DiscountAbsolute = DiscountAmt;
                                    }
                                }
                            }
                        }
                        // The DA86 and edit variants show the tree's computed discount, negated,
                        // whenever any discount kind is stored. The read-only variant shows only a
                        // stored DiscountAmt, negated, and a null marker otherwise. A TotalLSUM
                        // value alone therefore shows no amount in read-only mode.
                        BidirectionalMarkupElement defElem2 = null;
                        if (ParserGlobals.Instance.LoadingEditableDA86) {
                            // neg('invers') discount formats are needed here
                            defElem2 = BidirectionalMarkupElement.NumberSpan("{0:+#,##0.00;-#,##0.00;#,##0.00}",
                                (DiscountPcntSpecified || DiscountAmtSpecified || TotalLSUMSpecified) ? new DecimalEx(treeItem.SumPrices.Discount * decimal.MinusOne) :
                                new DecimalEx(DecimalEx.SpecialType.Null), NumberFormatType.eCurrency,
                                SetAbsoluteDiscount, treeItem.SumPrices.SetDiscountAbsoluteInv, GaebInputFieldType.DiscountAmount);
                            defElem2.OwnContentIsValid = DiscountAmtSpecified;
                        }
                        else if (ParserGlobals.Instance.ReadOnlyModus) {
                            defElem2 = BidirectionalMarkupElement.NumberSpan("{0:+#,##0.00;-#,##0.00;#,##0.00}",
                                DiscountAmtSpecified ? new DecimalEx(DiscountAmt * decimal.MinusOne) :
                                new DecimalEx(DecimalEx.SpecialType.Null), NumberFormatType.eCurrency,
                                SetAbsoluteDiscount, treeItem.SumPrices.SetDiscountAbsoluteInv, GaebInputFieldType.DiscountAmount);
                            defElem2.OwnContentIsValid = DiscountAmtSpecified;
                        } else {
                            defElem2 = EditableMarkupElement.NumberSpan("{0:+#,##0.00;-#,##0.00;#,##0.00}",
                            (DiscountPcntSpecified || DiscountAmtSpecified || TotalLSUMSpecified) ? new DecimalEx(treeItem.SumPrices.Discount * decimal.MinusOne) :
                            new DecimalEx(DecimalEx.SpecialType.Null), NumberFormatType.eCurrency,
                            SetAbsoluteDiscount, treeItem.SumPrices.SetDiscountAbsoluteInv, GaebInputFieldType.DiscountAmount);
                        }
                        defElem2.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
                        parentInfo.VatRateCenter.CallOnChangeCurrencyShort += defElem2.SetCurrencyShort;
                        _discountFieldsGroup.Add(defElem2);
                        _discountValidityGroup.Add(defElem2);
                        _discountVisibilityGroup.Add(defElem2);
                        // The amount field carries the accent for both DiscountAmt and TotalLSUM,
                        // matching the percent field's accent for DiscountPcnt.
                        if (DiscountAmtSpecified || TotalLSUMSpecified) {
                            defElem2.OwnContentIsValid = true;
                            defElem2.Accent = true;
                        }
                        if (!ParserGlobals.Instance.ReadOnlyModus) {
                            // Tree discount changes refresh the amount field through
                            // SetContentQuietInv. This runs in edit mode only, like the other tree
                            // subscriptions.
                            treeItem.SumPrices.CallOnChangeDiscount2 += defElem2.SetContentQuietInv;
                        }
                        MarkupElement elem2 = new MarkupElement(ElementType.td);
                        elem2.Style = "align:right;";
                        elem2.Children.Add(defElem2);
                        var elem2Pcalt = new MarkupElement(ElementType.td);
                        elem2Pcalt.Style = "align:right;";
                        MarkupElement elem2pc;
                        // The checkbox appears only when the tree already overrides the total.
                        // Checking it runs SetPauschal and the tree's SetOverrideTotal; unchecking
                        // runs UnsetPauschal and UnsetOverrideTotal. Either way the amount field
                        // receives the resulting text.
                        if (treeItem.SumPrices.OverrideTotal) {
                            var c1 = new CheckboxMarkupElement("pauschal", SetPauschal, UnsetPauschal);
                            c1.OnChecked += treeItem.SumPrices.SetOverrideTotal;
                            c1.OnCheckedString = defElem2.SetContent;
                            c1.OnUnChecked += treeItem.SumPrices.UnsetOverrideTotal;
                            c1.OnUnCheckedString = defElem2.SetContent;
                            elem2pc = c1;
                        }
                        else {
                            elem2pc = new MarkupElement(ElementType.span, "");
                        }
                        elem2Pcalt.Children.Add(elem2pc);
                        var row = DataObjects.TableElementBuilder.Row(DataObjects.TableElementBuilder.Cell(""),
                            elem2Percent,
                            elem2Pcalt,
                            elem2);
                        // In edit mode the discount row is always tagged as an empty discount row,
                        // or as a struck-out one when the tree overrides the total. In read-only
                        // mode the tag is set only when no discount kind is stored.
                        if (ParserGlobals.Instance.ReadOnlyModus) {
                            if (DiscountPcntSpecified || DiscountAmtSpecified || TotalLSUMSpecified) {
                                // keep unmarked
                            }
                            else {
                                row.EditableMarkupType = treeItem.SumPrices.OverrideTotal ? EditableMarkupElementType.EmptyStrikeDisc : EditableMarkupElementType.EmptyDiscount;
                            }
                        }
                        else {
                            row.EditableMarkupType = treeItem.SumPrices.OverrideTotal ? EditableMarkupElementType.EmptyStrikeDisc : EditableMarkupElementType.EmptyDiscount;
                        }
                        retElem.Children.Add(row);

                        // Row with the total after discount. Its value source mirrors the totalTop
                        // row: stored value, then Total, then a null marker in read-only mode, or
                        // the tree's discounted net sum in edit mode.
                        var td3 = DataObjects.TableElementBuilder.Cell(sumTitelDiscTotal, "", MARGIN + "font-weight:bold;" + fontSpecification);
                        DecimalEx totAfterDiscEx = null;
                        if (ParserGlobals.Instance.ReadOnlyModus) {
                            if (TotAfterDiscSpecified) {
                                totAfterDiscEx = new DecimalEx(TotAfterDisc);
                            }
                            else if (Total != null) {
                                totAfterDiscEx = new DecimalEx(Total.GetValueOrDefault());
                            }
                            else {
                                totAfterDiscEx = new DecimalEx(DecimalEx.SpecialType.Null);
                            }
                        }
                        else {
                            totAfterDiscEx = new DecimalEx(treeItem.SumPrices.TreePriceDiscounted.NetSum);
                            // In edit mode an existing TotAfterDisc is reset through
                            // SetAfterDiscount("0"). The parse succeeds, so the value becomes 0
                            // while its flag stays true.
                            if (TotAfterDiscSpecified) {
                                SetAfterDiscount(0.ToString());
                            }
                        }
                        var defElem4 = BidirectionalMarkupElement.NumberSpan("{0:#,##0.00}", totAfterDiscEx,
                            NumberFormatType.eCurrency, SetAfterDiscount, null, GaebInputFieldType.SumPriceAfterDisc);
                        if (!ParserGlobals.Instance.ReadOnlyModus) {
                            treeItem.SumPrices.CallOnChangeResult += defElem4.SetContent;
                        }
                        defElem4.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
                        parentInfo.VatRateCenter.CallOnChangeCurrencyShort += defElem4.SetCurrencyShort;
                        MarkupElement elem4 = new MarkupElement(ElementType.td);
                        elem4.Style = "align:right;";
                        defElem4.Style = "font-weight:bold;text-decoration:underline;" + fontSpecification;
                        elem4.Children.Add(defElem4);
                        _discountVisibilityGroup.Add(defElem4);
                        var row4 = DataObjects.TableElementBuilder.Row(DataObjects.TableElementBuilder.Cell(""), td3,
                            DataObjects.TableElementBuilder.Cell(""),elem4);
                        // In read-only mode this row is tagged only when none of the three checked
                        // flags is set. In edit mode it is always tagged.
                        if (ParserGlobals.Instance.ReadOnlyModus) {
                            if (DiscountPcntSpecified || DiscountAmtSpecified || TotAfterDiscSpecified) {
                                // keep unmarked
                            }
                            else {
                                row4.EditableMarkupType = EditableMarkupElementType.EmptyDiscount;
                            }
                        }
                        else {
                            row4.EditableMarkupType = EditableMarkupElementType.EmptyDiscount;
                        }
                        retElem.Children.Add(row4);
                    }
                }
                // VAT rows are built for total, totalTop and lot. For total and lot a stored VAT
                // rate is first offered to VatRateCenter. When SetVATRateFromAward returns true,
                // the centre's rates are pushed down the tree through SetLowVatDownTheTree.
                if (withVAT) {
                    if (totalType == TotalType.total) {
                        if (VATSpecified) {
                            try {
                                if (parentInfo.VatRateCenter.SetVATRateFromAward(VAT)) {
                                    treeItem.SetLowVatDownTheTree(parentInfo.VatRateCenter);
                                }
                            }
                            catch (Exception e) {
                                LoadStatistics.tMessageSource msgSrc = null;
                                var myMessage = $@"{StringHelper.Message(e, 3)}";
                                var ls = new LoadStatistics.tMessage("W2197","GAEB_DA_XML.Convert", "GaebXmlData.tgTotals", "MarkupElements()", "Warning", "Mehrwertsteuer", myMessage, msgSrc);
                                // A rejected VAT rate becomes warning W2197. It goes to the award
                                // messages when an x81 file is loaded, and to the quote messages
                                // otherwise.
                                if (parentInfo.OfferLoaded==InfoClass.FileLoadedType.x81)
                                {
                                    parentInfo.LoadStats.MessagesAward.AddWarning (ls);
                                } else
                                {
                                    parentInfo.LoadStats.MessagesQuote.AddWarning (ls);
                                }
                            }
                        }
                        else {
                            // Only offers loaded as x84 or d84 get warning W2210 for a missing VAT
                            // rate on the grand total.
                            if(parentInfo.OfferLoaded == InfoClass.FileLoadedType.x84 || parentInfo.OfferLoaded == InfoClass.FileLoadedType.d84) {
                                LoadStatistics.tMessageSource msgSrc = null;
                                var myMessage = $"Das Angebot enthält keine Mehrwertsteuerangabe in der Gesamtsumme.";
                                var ls = new LoadStatistics.tMessage("W2210","GAEB_DA_XML.Convert", "GaebXmlData.tgTotals", "MarkupElements()", "Warning", "Mehrwertsteuerangabe fehlt", myMessage, msgSrc);
                                if (parentInfo.OfferLoaded == InfoClass.FileLoadedType.x81) {
                                    parentInfo.LoadStats.MessagesAward.AddWarning(ls);
                                }
                                else {
                                    parentInfo.LoadStats.MessagesQuote.AddWarning(ls);
                                }
                            }
                            // Without a stored rate, the total takes VatRateCenter's high rate
                            // when the centre has one. Otherwise VAT becomes 0 and unspecified, so
                            // the element is not written.
                            if (parentInfo.VatRateCenter.HighVatRate!=null) {
                                VAT = (decimal)parentInfo.VatRateCenter.HighVatRate;
                                VATSpecified = true;
                            }
                            else {
                                VAT = 0;
                                VATSpecified = false;
                            }
                        }
                    }
                    else if (totalType != TotalType.totalTop) {
                        // Lot totals apply their own stored rate the same way but fall back to
                        // nothing. totalTop neither applies nor changes the rate here.
                        if (VATSpecified) {
                            try {
                                if (parentInfo.VatRateCenter.SetVATRateFromAward(VAT)) {
                                    treeItem.SetLowVatDownTheTree(parentInfo.VatRateCenter);
                                }
                            }
                            catch (Exception e) {
                                LoadStatistics.tMessageSource msgSrc = null;
                                var myMessage = $@"{StringHelper.Message(e, 3)}";
                                var ls = new LoadStatistics.tMessage("W2197","GAEB_DA_XML.Convert", "GaebXmlData.tgTotals", "MarkupElements()", "Warning", "Mehrwertsteuer", myMessage, msgSrc);
                                if (parentInfo.OfferLoaded == InfoClass.FileLoadedType.x81) {
                                    parentInfo.LoadStats.MessagesAward.AddWarning(ls);
                                }
                                else {
                                    parentInfo.LoadStats.MessagesQuote.AddWarning(ls);
                                }
                            }
                        }
                    }
                    // The rate field depends on mode and layout. Read-only shows the stored rate
                    // or a null marker. total is editable and writes back through SetVATRate.
                    // totalTop is bidirectional without write-back. lot is editable without
                    // write-back. Every variant passes VatRateCenter.SetHighVATRate as its second
                    // callback.
                    BidirectionalMarkupElement defElem1r = null;
                    if (ParserGlobals.Instance.ReadOnlyModus) {
                        defElem1r = BidirectionalMarkupElement.NumberSpan("{0:#,##0.0}", VATSpecified ? new DecimalEx(VAT) : new DecimalEx(DecimalEx.SpecialType.Null),
                            NumberFormatType.ePercentage, null, parentInfo.VatRateCenter.SetHighVATRate, GaebInputFieldType.Vat);
                    }
                    else if (totalType == TotalType.total) {
                        defElem1r = EditableMarkupElement.NumberSpan("{0:#,##0.0}", (DecimalEx)treeItem.SumPrices.HighVatRate,
                            NumberFormatType.ePercentage, SetVATRate, parentInfo.VatRateCenter.SetHighVATRate, GaebInputFieldType.Vat);
                    }
                    else if (totalType == TotalType.totalTop) {
                        defElem1r = BidirectionalMarkupElement.NumberSpan("{0:#,##0.0}", (DecimalEx)treeItem.SumPrices.HighVatRate,
                            NumberFormatType.ePercentage, null, parentInfo.VatRateCenter.SetHighVATRate, GaebInputFieldType.Vat);
                    } else {
                        defElem1r = EditableMarkupElement.NumberSpan("{0:#,##0.0}", (DecimalEx)treeItem.SumPrices.HighVatRate,
                            NumberFormatType.ePercentage, null, parentInfo.VatRateCenter.SetHighVATRate, GaebInputFieldType.Vat);
                    }
                    defElem1r.OwnContentIsValid = true;
                    defElem1r.EditableIfX86 = true;
                    // Assigned with '=' rather than '+=', so this replaces any handlers already on
                    // CallOnChangeHighVatRate. Only the rate field built by the latest call
                    // follows high-rate changes.
                    treeItem.SumPrices.CallOnChangeHighVatRate = defElem1r.SetContent;
                    _vatValidtyGroup = new ValidityGroupTrue();
                    _vatValidtyGroup.Add(defElem1r);
                    var elemVatLabel = MarkupElement.Span(" Umsatzsteuer auf", fontSpecification);
                    // Net base amount subject to the high rate. It is always created and
                    // subscribed, but only shown in edit mode.
                    var defElem2r = BidirectionalMarkupElement.NumberSpan("{0:#,##0.00}", (DecimalEx)treeItem.SumPrices.HighVatNet,
                                NumberFormatType.eCurrency, 
                                null, null, GaebInputFieldType.None);
                    defElem2r.Style = fontSpecification;
                    defElem2r.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
                    parentInfo.VatRateCenter.CallOnChangeCurrencyShort += defElem2r.SetCurrencyShort;
                    treeItem.SumPrices.CallOnChangeHighVatNet += defElem2r.SetContent;
                    BidirectionalMarkupElement defElem3r = null;
                    // Read-only mode shows the stored VAT amount if specified. Otherwise it shows
                    // gross minus net when VATAmountCalculatedSpecified holds (1190.00 gross and
                    // 1000.00 net show 190.00), and otherwise a blank that still counts as valid.
                    // Edit mode shows the tree's high-rate VAT amount.
                    if (ParserGlobals.Instance.ReadOnlyModus) {
                        defElem3r = BidirectionalMarkupElement.NumberSpan("{0:#,##0.00}",
                            VATAmountSpecified ? new DecimalEx(VATAmount) :
                            VATAmountCalculatedSpecified ? new DecimalEx(VATAmountCalculated) :
                            new DecimalEx(DecimalEx.SpecialType.ValidEmptyBlank),
                            NumberFormatType.eCurrency, null, null, GaebInputFieldType.None);
                    }
                    else {
                        defElem3r = BidirectionalMarkupElement.NumberSpan("{0:#,##0.00}", (DecimalEx)treeItem.SumPrices.HighVatAmount,
                                              NumberFormatType.eCurrency, null, null, GaebInputFieldType.None);
                    }
                    defElem3r.Style = fontSpecification;
                    defElem3r.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
                    parentInfo.VatRateCenter.CallOnChangeCurrencyShort += defElem3r.SetCurrencyShort;
                    treeItem.SumPrices.CallOnChangeHighVatAmount += defElem3r.SetContent;
                    // Keeps VATAmount in step with the tree. SetVatAmount also raises
                    // InternalVATAmountSpecified, which from Version33 on makes the amount
                    // serialize.
                    treeItem.SumPrices.CallOnChangeVatAmount += SetVatAmount;
                    var tdemp = DataObjects.TableElementBuilder.Cell("");
                    var elemVat = new MarkupElement(ElementType.td);
                    var divElementVatR = new MarkupElement(ElementType.div);
                    divElementVatR.Children.Add(defElem1r);
                    // The " Umsatzsteuer auf" label and the base amount are left out in read-only
                    // mode, so that row shows only the rate and the VAT amount.
                    if (!ParserGlobals.Instance.ReadOnlyModus) {
                        divElementVatR.Children.Add(elemVatLabel);
                    }
                    elemVat.Children.Add(divElementVatR);
                    var tdVatsumOf = new MarkupElement(ElementType.td);
                    tdVatsumOf.Style = "align:right;";
                    if (!ParserGlobals.Instance.ReadOnlyModus) {
                        tdVatsumOf.Children.Add(defElem2r);
                    }
                    var tdVatsum = new MarkupElement(ElementType.td);
                    tdVatsum.Style = "align:right;";
                    tdVatsum.Children.Add(defElem3r);
                    MarkupElement tr2;
                    // totalTop places the base and the amount in a nested three-column cell beside
                    // the rate. The four-column layouts start with an empty cell.
                    if (totalType == TotalType.totalTop) {
                        var threeColTable = DataObjects.TableElementBuilder.ThreeColumnsTable();
                        threeColTable.Children.Add(DataObjects.TableElementBuilder.Row(tdVatsumOf, tdVatsum, tdemp));
                        var threeColElementTop = new MarkupElement(ElementType.td);
                        threeColElementTop.Children.Add(threeColTable);
                        tr2 = DataObjects.TableElementBuilder.Row(elemVat, threeColElementTop);
                    } else {
                        tr2 = DataObjects.TableElementBuilder.Row(tdemp, elemVat, tdVatsumOf, tdVatsum);
                    }
                    tr2.MarkupType = MarkupElementType.TotalsSum;
                    retElem.Children.Add(tr2);

                    // The low-rate rows exist only for XML requests in edit mode. All their parts
                    // join _lowVatVisibilityGroup, which is shown according to HasLowVatNet at
                    // build time.
                    if (include && (!ParserGlobals.Instance.ReadOnlyModus)) {
                        _lowVatVisibilityGroup = new DataObjects.VisibilityGroup();
                        BidirectionalMarkupElement defElem1rl = null;
                        if (totalType == TotalType.totalTop) {
                            defElem1rl = BidirectionalMarkupElement.NumberSpan("{0:#,##0.0}", (DecimalEx)treeItem.SumPrices.LowVatRate,
                            NumberFormatType.ePercentage, null, parentInfo.VatRateCenter.SetLowVATRate, GaebInputFieldType.Vat);
                        } else {
                            defElem1rl = EditableMarkupElement.NumberSpan("{0:#,##0.0}", (DecimalEx)treeItem.SumPrices.LowVatRate,
                            NumberFormatType.ePercentage, null, parentInfo.VatRateCenter.SetLowVATRate, GaebInputFieldType.Vat);
                        }
                        _lowVatVisibilityGroup.Add(defElem1rl);
                        _lowVatVisibilityGroup.GroupVisibility = treeItem.SumPrices.HasLowVatNet;
                        defElem1rl.OwnContentIsValid = true;
                        defElem1rl.EditableIfX86 = true;
                        treeItem.SumPrices.CallOnChangeLowVatRate += defElem1rl.SetContent;
                        var elemVatLabelLow = MarkupElement.Span(" Umsatzsteuer auf", fontSpecification);
                        _lowVatVisibilityGroup.Add(elemVatLabelLow);
                        var defElem2rl = BidirectionalMarkupElement.NumberSpan("{0:#,##0.00}", (DecimalEx)treeItem.SumPrices.LowVatNet,
                                    NumberFormatType.eCurrency, null, null, GaebInputFieldType.None);
                        defElem2rl.Style = fontSpecification;
                        _lowVatVisibilityGroup.Add(defElem2rl);
                        treeItem.SumPrices.CallOnChangeLowVatNet += defElem2rl.SetContent;
                        defElem2rl.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
                        parentInfo.VatRateCenter.CallOnChangeCurrencyShort += defElem2rl.SetCurrencyShort;
                        var defElem3rl = BidirectionalMarkupElement.NumberSpan("{0:#,##0.00}", (DecimalEx)treeItem.SumPrices.LowVatAmount,
                                    NumberFormatType.eCurrency, null, null, GaebInputFieldType.None);
                        defElem3rl.Style = fontSpecification;
                        _lowVatVisibilityGroup.Add(defElem3rl);
                        defElem3rl.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
                        parentInfo.VatRateCenter.CallOnChangeCurrencyShort += defElem3rl.SetCurrencyShort;
                        treeItem.SumPrices.CallOnChangeLowVatAmount += defElem3rl.SetContent;
                        var tdempl = DataObjects.TableElementBuilder.Cell("");
                        // bottomSnippet is empty except in totalTop, where these cells get the
                        // bottom border.
                        tdempl.Style = bottomSnippet;
                        var elemVatl = new MarkupElement(ElementType.td);
                        elemVatl.Style = bottomSnippet;
                        var divElementVat = new MarkupElement(ElementType.div);
                        divElementVat.Children.Add(defElem1rl);
                        divElementVat.Children.Add(elemVatLabelLow);
                        elemVatl.Children.Add(divElementVat);
                        var tdVatsumOfl = new MarkupElement(ElementType.td);
                        tdVatsumOfl.Style = "align:right;" + bottomSnippet;
                        tdVatsumOfl.Children.Add(defElem2rl);
                        var tdVatsuml = new MarkupElement(ElementType.td);
                        tdVatsuml.Style = "align:right;" + bottomSnippet;
                        tdVatsuml.Children.Add(defElem3rl);
                        MarkupElement tr2l;
                        if (totalType == TotalType.totalTop) {
                            var threeColTable = DataObjects.TableElementBuilder.ThreeColumnsTable();
                            threeColTable.Children.Add(DataObjects.TableElementBuilder.Row(tdVatsumOfl, tdVatsuml, tdempl));
                            var threeColElementTop = new MarkupElement(ElementType.td);
                            threeColElementTop.Children.Add(threeColTable);
                            tr2l = DataObjects.TableElementBuilder.Row(elemVatl, threeColElementTop);
                        } else {
                            tr2l = DataObjects.TableElementBuilder.Row(tdempl, elemVatl, tdVatsumOfl, tdVatsuml);
                        }
                        tr2l.MarkupType = MarkupElementType.TotalsSum;
                        _lowVatVisibilityGroup.Add(tr2l);
                        retElem.Children.Add(tr2l);
                    }
                    // Read-only mode shows the stored gross total or a null marker. Edit mode
                    // shows the tree's gross sum and resets TotalGross to 0 with its flag set
                    // through SetTotalGross.
                    DecimalEx totGrossDecEx = null;
                    if (ParserGlobals.Instance.ReadOnlyModus) {
                        totGrossDecEx = TotalGrossSpecified ? new DecimalEx(TotalGross) : new DecimalEx(DecimalEx.SpecialType.Null);
                    }
                    else {
                        totGrossDecEx = new DecimalEx(treeItem.SumPrices.TotalGros);
                        SetTotalGross(0.ToString());
                    }
                    var defElem5 = BidirectionalMarkupElement.NumberSpan("{0:#,##0.00}", totGrossDecEx,
                        NumberFormatType.eCurrency, SetTotalGross, null, GaebInputFieldType.SumPriceGross);
                    defElem5.Style = "font-weight:bold;text-decoration:underline;" + fontSpecification;
                    defElem5.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
                    parentInfo.VatRateCenter.CallOnChangeCurrencyShort += defElem5.SetCurrencyShort;
                    if (!ParserGlobals.Instance.ReadOnlyModus) {
                        treeItem.SumPrices.CallOnChangeTotalGros += defElem5.SetContent;
                    }
                    var elem5 = new MarkupElement(ElementType.td);
                    elem5.Style = "align:right;";
                    elem5.Children.Add(defElem5);
                    MarkupElement tr5;
                    // totalTop places the gross value in a nested three-column cell with a top
                    // margin. The four-column layouts use a plain label cell.
                    if (totalType == TotalType.totalTop) {
                        elem5.Style += "margin-top:5;";
                        var threeColTable = DataObjects.TableElementBuilder.ThreeColumnsTable();
                        var empTd = DataObjects.TableElementBuilder.Cell(" ");
                        threeColTable.Children.Add(DataObjects.TableElementBuilder.Row(empTd, elem5, empTd));
                        var threeColElementTop = new MarkupElement(ElementType.td);
                        threeColElementTop.Children.Add(threeColTable);
                        var td05 = DataObjects.TableElementBuilder.Cell(sumTitelDiscTotalVAT,"margin-top:5;", MARGIN + "font-weight:bold;" + fontSpecification);
                        tr5 = DataObjects.TableElementBuilder.Row(td05, threeColElementTop);
                    }
                    else {
                        tr5 = DataObjects.TableElementBuilder.Row(DataObjects.TableElementBuilder.Cell(""),
                        DataObjects.TableElementBuilder.Cell(sumTitelDiscTotalVAT, "", MARGIN + fontSpecification),
                        DataObjects.TableElementBuilder.Cell(""),
                        elem5);
                    }
                    tr5.MarkupType = MarkupElementType.TotalsSum;
                    retElem.Children.Add(tr5);
                }
                else if (VATSpecified) {
                    // A standard total builds no VAT rows, but a stored rate is still offered to
                    // VatRateCenter. A rejection becomes warning W2198 in the quote messages.
                    try {
                        if (parentInfo.VatRateCenter.SetVATRateFromAward(VAT)) {
                            treeItem.SetLowVatDownTheTree(parentInfo.VatRateCenter);
                        }
                    }
                    catch (Exception e) {
                        LoadStatistics.tMessageSource msgSrc = null;
                        var myMessage = $@"{StringHelper.Message(e, 3)}";
                        var ls = new LoadStatistics.tMessage("W2198","GAEB_DA_XML.Convert", "GaebXmlData.tgTotals", "MarkupElements()", "Warning", "Mehrwertsteuer", myMessage, msgSrc);
                        parentInfo.LoadStats.MessagesQuote.AddWarning(ls);
                    }
                    // The rate is then dropped from this record, so standard totals do not
                    // serialize a VAT element.
                    VATSpecified = false;
                }
            }
            catch (Exception e) {
                // Any failure while building becomes warning W2199 in the quote messages. Whatever
                // was built up to that point is still tagged and returned.
                LoadStatistics.tMessageSource msgSrc = null;
                var myMessage = $@"{StringHelper.Message(e, 3)}";
                var ls = new LoadStatistics.tMessage("W2199","GAEB_DA_XML.Convert", "GaebXmlData.tgTotals", "MarkupElements()", "Warning", "Totals", myMessage, msgSrc);
                parentInfo.LoadStats.MessagesQuote.AddWarning(ls);
            }
            // Tags the table and each of its direct children as a totals sum, including rows whose
            // own tags were set earlier.
            retElem.MarkupType = MarkupElementType.TotalsSum;
            foreach (var elem in retElem.Children) {
                elem.MarkupType = MarkupElementType.TotalsSum;
            }
            listOut.Add(retElem);
            return listOut;
        }

        /// <summary>
        /// Builds the rows for an up/down category and marks the tree node as OtherEditable. With
        /// discountOnly true it builds a percent row; otherwise it builds a discounted-sum row. The
        /// rows are tagged EmptyPrice instead of as discount rows.
        /// </summary>
        public List<MarkupElement> MarkupElementsBidUpDown(DataClass treeItem, InfoClass parentInfo,
            TotalType totalType, string discountedSumName, string fontFamily, bool discountOnly) {
            var listOut = new List<MarkupElement>();
            treeItem.Type = NodeType.OtherEditable;
            if (discountOnly) {
                // Aufschlag/Abschlag Summe
                MarkupElement elem2Percent = new MarkupElement(ElementType.td);
                var elem2PercentLabel = MarkupElement.Span(RELATIVE_UP_DOWN, MARGIN);
                // Pushes DiscountPcnt into the tree unconditionally, so with no stored percentage
                // the tree receives 0.
                treeItem.SumPrices.DiscountRelative = (Double)DiscountPcnt;
                // Shows the stored percentage negated. Without one, it shows a struck-out marker
                // when an amount exists and a null marker otherwise; TotalLSUM is not considered
                // here. Edits write back through SetRelativeDiscount, and string updates arrive
                // through CallOnChangeRelativeDiscountString.
                var defElem2Percent = EditableMarkupElement.NumberSpan("{0:#,+##0.0#;-#,##0.0#;#,##0.0#}",
                    DiscountPcntSpecified ? new DecimalEx(DiscountPcnt * decimal.MinusOne) : DiscountAmtSpecified ? new DecimalEx(DecimalEx.SpecialType.ValidEmptyStrike) :
                    new DecimalEx(DecimalEx.SpecialType.Null),
                    NumberFormatType.eSignedPercentage, SetRelativeDiscount, treeItem.SumPrices.SetDiscountRelativeInv, GaebInputFieldType.DiscountPercent);
                if (DiscountPcntSpecified) {
                    defElem2Percent.OwnContentIsValid = true;
                }
                else {
                    defElem2Percent.OwnContentIsValid = false;
                }
                treeItem.SumPrices.CallOnChangeDiscount += treeItem.PositionPriceChanged;
                treeItem.SumPrices.CallOnChangeRelativeDiscountString += defElem2Percent.SetContent;
                elem2Percent.Children.Add(elem2PercentLabel);
                elem2Percent.Children.Add(defElem2Percent);
                elem2Percent.Style = "align:right;";
                var tr2 = DataObjects.TableElementBuilder.Row(DataObjects.TableElementBuilder.Cell(""),elem2Percent, DataObjects.TableElementBuilder.Cell(""));
                tr2.EditableMarkupType = EditableMarkupElementType.EmptyPrice;
                listOut.Add(tr2);
            }
            else {
                // The discounted sum is always taken from the tree and subscribed to
                // CallOnChangeResult, with no read-only branch.
                var td3 = DataObjects.TableElementBuilder.Cell(discountedSumName, "", MARGIN + "font-weight:bold;" + fontFamily);
                var totAfterDiscEx = new DecimalEx(treeItem.SumPrices.TreePriceDiscounted.NetSum);
                var defElem4 = BidirectionalMarkupElement.NumberSpan("{0:#,##0.00}", totAfterDiscEx,
                    NumberFormatType.eCurrency, SetAfterDiscount, null, GaebInputFieldType.SumPriceAfterDisc);
                treeItem.SumPrices.CallOnChangeResult += defElem4.SetContent;
                defElem4.CurrencyShortest = parentInfo.VatRateCenter.CurrencyShort;
                parentInfo.VatRateCenter.CallOnChangeCurrencyShort += defElem4.SetCurrencyShort;
                MarkupElement elem4 = new MarkupElement(ElementType.td);
                elem4.Style = "align:right;";
                defElem4.Style = "font-weight:bold;text-decoration:underline;" + fontFamily;
                elem4.Children.Add(defElem4);
                var row4 = DataObjects.TableElementBuilder.Row(DataObjects.TableElementBuilder.Cell(""), td3,
                    DataObjects.TableElementBuilder.Cell(""), elem4);
                row4.EditableMarkupType = EditableMarkupElementType.EmptyPrice;
                listOut.Add(row4);
            }
            return listOut;
        }


        #endregion

        #region totals
        /// <summary>
        /// Converts with Convert.ToDecimal under the current culture, unlike TotalAsText, which
        /// uses the invariant culture. A null string gives 0. Text that cannot be converted leaves
        /// Total unchanged and is only logged.
        /// </summary>
        public void SetTotal(string value) {
            try {
                Total = Convert.ToDecimal(value);
            }
            catch (Exception ex) {
                ParserGlobals.Instance.FileLog.LogException(Tools.LogLevel.Error, "tgTotals::SetTotal()", ex);
            }
        }
        /// <summary>
        /// Trims spaces and '%' from both ends, parses with the current culture, and stores the
        /// negated value, so " -3 %" stores 3. A percentage replaces the amount and TotalLSUM
        /// discounts by clearing their flags. Unparseable text clears only the percentage. A null
        /// string throws inside the try and is logged.
        /// </summary>
        public void SetRelativeDiscount(string value) { // invert!
            try {
                if (decimal.TryParse(value.Trim(new char[] { ' ', '%' }), out decimal discn)) {
                    DiscountPcnt = discn * decimal.MinusOne;
                    DiscountPcntSpecified = true;
                    DiscountAmtSpecified = false;
                    TotalLSUMSpecified = false;
                }
                else {
                    DiscountPcnt = 0; DiscountPcntSpecified = false;
                }
            }
            catch (Exception ex) {
                ParserGlobals.Instance.FileLog.LogException(Tools.LogLevel.Error, "tgTotals::SetRelativeDiscount()", ex);
            }
        }

        /// <summary>
        /// While TotalLSUM is active, the parsed value goes into TotalLSUM without negation and the
        /// other two kinds are cleared. Otherwise it is stored negated as DiscountAmt, so "-150"
        /// stores 150, and the percentage flag is cleared. Null or unparseable text clears the
        /// amount and TotalLSUM but leaves the percentage flag unchanged.
        /// </summary>
        public void SetAbsoluteDiscount(string value) { // invert!
            try {
                if (decimal.TryParse(value, out decimal discn)) {
                    if (TotalLSUMSpecified) {
                        TotalLSUM = discn;
                        DiscountAmt = 0; DiscountAmtSpecified = false;
                        DiscountPcntSpecified = false;
                    }
                    else {
                        DiscountAmt = discn * decimal.MinusOne;
                        DiscountAmtSpecified = true; DiscountPcntSpecified = false;
                    }
                }
                else {
                    DiscountAmt = 0; DiscountAmtSpecified = false;
                    TotalLSUM = 0; TotalLSUMSpecified = false;
                }
            }
            catch (Exception ex) {
                ParserGlobals.Instance.FileLog.LogException(Tools.LogLevel.Error, "tgTotals::SetAbsoluteDiscount()", ex);
            }
        }
        /// <summary>
        /// Switches to TotalLSUM once; if it is already active, nothing changes. The percentage is
        /// cleared. An existing amount moves into TotalLSUM, so DiscountAmt 200 becomes TotalLSUM
        /// 200. Without an amount, TotalLSUM starts from Total, or from 0 when Total is null.
        /// </summary>
        public void SetPauschal() {
            if (!TotalLSUMSpecified) {
                DiscountPcnt = 0; DiscountPcntSpecified = false;
                if (DiscountAmtSpecified) { // convert absolute disc to lsum
                    DiscountAmtSpecified = false;
                    TotalLSUMSpecified = true; TotalLSUM = DiscountAmt;
                    DiscountAmt = 0;
                }
                else {
                    DiscountAmtSpecified = false;
                    TotalLSUMSpecified = true;
                    TotalLSUM = Total.GetValueOrDefault(); DiscountAmt = 0;
                }
            }
        }
        /// <summary>
        /// Reverses SetPauschal: TotalLSUM moves back into DiscountAmt with the amount flag set,
        /// and the percentage is cleared. It does nothing when TotalLSUM is not active.
        /// </summary>
        public void UnsetPauschal() {
            if (TotalLSUMSpecified) {
                DiscountPcnt = 0; DiscountPcntSpecified = false;
                DiscountAmtSpecified = true; TotalLSUMSpecified = false;
                DiscountAmt = TotalLSUM; TotalLSUM = 0;
            }
        }

        /// <summary>
        /// Parses straight into the backing field with the current culture. On failure the value is
        /// reset to 0 and the flag cleared, so an empty entry removes the element.
        /// </summary>
        public void SetAfterDiscount(string value) {
            try {
                if(decimal.TryParse(value, out totAfterDiscField)) {
                    totAfterDiscFieldSpecified = true;
                }
                else {
                    totAfterDiscField = 0;
                    totAfterDiscFieldSpecified = false;
                }
            }
            catch (Exception ex) {
                ParserGlobals.Instance.FileLog.LogException(Tools.LogLevel.Error, "tgTotals::SetAfterDiscount()", ex);
            }
        }

        /// <summary>
        /// The flag becomes true on every successful conversion, including a null string, which
        /// Convert.ToDecimal turns into 0. A failed conversion leaves both value and flag
        /// unchanged.
        /// </summary>
        public void SetTotalGross(string value) {
            try {
                TotalGross = Convert.ToDecimal(value);
                TotalGrossSpecified = true;
            }
            catch (Exception ex) {
                ParserGlobals.Instance.FileLog.LogException(Tools.LogLevel.Error, "tgTotals::SetTotalGross()", ex);
            }
        }
        /// <summary>
        /// Compares against the rounded getter, so a change below the second decimal does nothing.
        /// On a fresh record a reported 0 equals the current 0 and leaves
        /// InternalVATAmountSpecified false. A reported 190.00 stores the value and sets the flag.
        /// </summary>
        public void SetVatAmount(decimal value) {
            if (VATAmount != value) {
                VATAmount = (decimal)value;
                InternalVATAmountSpecified = true; // always!
            }
        }
        /// <summary>
        /// "", " " and "n.a." clear the rate. Other text has '%' and spaces trimmed from the ends
        /// and is converted with the current culture, so "19 %" becomes 19. Text that cannot be
        /// converted leaves VAT unchanged and is only logged.
        /// </summary>
        public void SetVATRate(string value) {
            try {
                if ((value == "") || (value == " ") || (value == "n.a.")) {
                    VAT = 0;
                    VATSpecified = false;
                }
                else {
                    var strVal = (value.Trim(new char[] { '%', ' ' }));
                    VAT = Convert.ToDecimal(strVal);
                    VATSpecified = true;
                }
            }
            catch (Exception ex) {
                ParserGlobals.Instance.FileLog.LogException(Tools.LogLevel.Error, "tgTotals::SetVATRate()", ex);
            }
        }
        /// <summary>
        /// XmlSerializer calls this to decide whether TotAfterDisc is written. It writes the
        /// element only when the value is specified and a non-zero percentage or amount discount is
        /// stored. A TotalLSUM discount alone, or a percentage of 0, keeps it out.
        /// </summary>
        public bool ShouldSerializeTotAfterDisc() {
            var output = false;
            if(TotAfterDiscSpecified) {
                if ((DiscountPcntSpecified && DiscountPcnt!=0.0m) || (DiscountAmtSpecified && DiscountAmt !=0)) {
                    output = true;
                }
            }
            return output;
        }

        /// <summary>
        /// Hidden from editor member lists by EditorBrowsable(Never). It names the absence of a
        /// discount and the absolute and relative kinds.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum DiscountType {
            None,
            Absolute,
            Relative,
        }

        /// <summary>
        /// Returns a new record with the net total, the discounts, the total after discount and the
        /// layout always copied. VATPart is not copied; when needed, its entries are summed into
        /// VATAmount instead. The loadStatistics argument is not read here.
        /// </summary>
        public tgTotals Separate(LoadStatistics.LoadStatistics loadStatistics) {
            var totOut = new tgTotals();
            totOut.totalField = totalField;
            totOut.discountAmtField = this.discountAmtField;
            totOut.discountAmtFieldSpecified = this.discountAmtFieldSpecified;
            totOut.discountPcntField = this.discountPcntField;
            totOut.discountPcntFieldSpecified = this.discountPcntFieldSpecified;
            totOut.totAfterDiscField = this.totAfterDiscField;
            totOut.totAfterDiscFieldSpecified = this.totAfterDiscFieldSpecified;
            totOut.totalLSUMField = this.totalLSUMField;
            totOut.totalLSUMFieldSpecified = this.totalLSUMFieldSpecified;
            // VAT rate, VAT amount and gross total are carried only for non-standard layouts, so a
            // standard record yields a copy without them. The VAT amount follows the same
            // three-step choice as the conversion operator, and its flag is the version-dependent
            // getter value.
            if (_myType != TotalType.standard) { // only once!!!
                totOut.vATField = this.vATField;
                totOut.vATFieldSpecified = this.vATFieldSpecified;
                if( VATAmountSpecified || InternalVATAmountSpecified) {
                    totOut.VATAmount = VATAmount;
                    totOut.VATAmountSpecified = VATAmountSpecified;
                    totOut.InternalVATAmountSpecified = InternalVATAmountSpecified ;
                } else if(VATPart!=null && VATPart.Length > 0) {
                    totOut.VATAmount = 0;
                    totOut.VATAmountSpecified = true;
                    foreach (var part in VATPart) {
                        totOut.VATAmount += part.VATAmount;
                    }
                } else {
                    totOut.VATAmount = 0;
                    totOut.VATAmountSpecified = false;
                    totOut.InternalVATAmountSpecified = false;
                }
                totOut.totalGrossField = this.totalGrossField;
                totOut.totalGrossFieldSpecified = this.totalGrossFieldSpecified;
            }
            totOut._myType = _myType;
            return totOut;
        }
        /// <summary>
        /// Resets only the VAT rate and its flag; totals, discounts, VAT amount and gross total
        /// keep their values.
        /// </summary>
        public void ZeroPrices() {
            VAT = 0;
            VATSpecified = false;
        }
        #endregion
    }
}
