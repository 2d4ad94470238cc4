/*
 * Holds one position's price data (unit price, quantity, optional discount percent, up to six
 * split prices and a VAT level) and keeps the derived totals in step, reporting changes through
 * callback fields. Changing SinglePrice, Quantity or DiscountPcnt recomputes SumPrice, rounded to
 * two places away from zero, then UndiscountedSumPrice, then DiscountAmt. Each of those setters
 * fires its own callbacks only when its value actually changes. For an alternative position
 * (NoSumPrice) the total goes to AltSumPrice and SumPrice stays zero. The string Set methods parse
 * input with the current culture and fall back to zero when parsing fails.
 */
using System;
using System.Xml.Serialization;

namespace FenveLin
{

    public class PositionPrice
    {
        decimal _singlePrice;
        decimal _quantity;
        decimal _sumPrice;
        /// <summary>
        /// Receives the total instead of _sumPrice when NoSumPrice is set.
        /// </summary>
        decimal _altSumPrice;
        string _quantityUnit = "";
        /// <summary>
        /// Number of splits the constructor opened; changing it later leaves the split fields as
        /// they are.
        /// </summary>
        int _splitPriceCount;
        /// <summary>
        /// Null marks an unused split; the getters read null as 0, so SplitPriceSum is not affected
        /// by it.
        /// </summary>
        decimal? _splitPrice1;
        decimal? _splitPrice2;
        decimal? _splitPrice3;
        decimal? _splitPrice4;
        decimal? _splitPrice5;
        decimal? _splitPrice6;
        string _sumPriceFormatString = "{0:#,##0.00}";
        string _altSumPriceFormatString;
        /// <summary>
        /// Default level for a new position; it is sent with every total through
        /// FunctionToCallOnChangeTotal.
        /// </summary>
        VatLevel _VAT = VatLevel.Standard;

        decimal _discountPcnt;
        decimal _discountAmt;
        decimal _undiscountedSumPrice;

        /// <summary>
        /// Used by deserialization: no splits, not an alternative position, and the standard
        /// format.
        /// </summary>
        public PositionPrice()
            : this(0, false, null)
        {
        }

        public delegate void FunctionToCallOnChangeType(DoubleDecimal newVal);
        public delegate void FunctionToCallOnChangeStringType(string newVal);
        public delegate void FunctionToCallOnChangeSplitType(decimal newVal);

        /// <summary>
        /// Callbacks default to empty lambdas so every setter can invoke them without checks.
        /// </summary>
        [XmlIgnore]
        public FunctionToCallOnChangeType FunctionToCallOnChangeTotal = (DoubleDecimal newVal) => { };

        [XmlIgnore]
        public FunctionToCallOnChangeStringType FunctionToCallOnChangeTotalString = (string newVal) => { };

        [XmlIgnore]
        public FunctionToCallOnChangeStringType FunctionToCallOnChangeUndiscountedTotalString = (string newVal) => { };

        [XmlIgnore]
        public FunctionToCallOnChangeStringType FunctionToCallOnChangeDiscountString = (string newVal) => { };

        [XmlIgnore]
        public FunctionToCallOnChangeSplitType FunctionToCallOnChangeSplit = (decimal newSinglePrice) => { };

        /// <summary>
        /// splitCount sets how many split fields start at 0.00, counted from the first. E.g. 3
        /// opens splits 1 to 3 and leaves 4 to 6 null. Values above 6 act like 6, and values below
        /// 1 leave all of them null.
        /// </summary>
        public PositionPrice(int splitCount, bool bAlternativePosition = false, string altSumPriceFormatString = null)
        {
            NoSumPrice = bAlternativePosition;
            AltSumPriceFormatString = altSumPriceFormatString;
            _splitPriceCount = splitCount;
            _splitPrice1 = null;
            _splitPrice2 = null;
            _splitPrice3 = null;
            _splitPrice4 = null;
            _splitPrice5 = null;
            _splitPrice6 = null;
            if (splitCount >= 1)
            {
                _splitPrice1 = 0.00M;
                if (splitCount >= 2)
                {
                    _splitPrice2 = 0.00M;
                    if (splitCount >= 3)
                    {
                        _splitPrice3 = 0.00M;
                        if (splitCount >= 4)
                        {
                            _splitPrice4 = 0.00M;
                            if (splitCount >= 5)
                            {
                                _splitPrice5 = 0.00M;
                                if (splitCount >= 6)
                                {
                                    _splitPrice6 = 0.00M;
                                }
                            }
                        }
                    }
                }
            }

            // Assigning 0 matches the field's default, so the DiscountPcnt setter does not
            // recalculate; the lines only make sure the percent is not applied by later price or
            // quantity changes.
            UPFromFile = null;
            this.DiscountPcnt = 0.00M;
            this.DiscountPcntSpecified = false;
        }
        public decimal SinglePrice
        {
            get
            {
                return _singlePrice;
            }
            set
            {
                // Worked example: price 12.345, quantity 3 and a specified 10 % give SumPrice
                // 37.035 × 0.9 = 33.3315 → 33.33, UndiscountedSumPrice 37.035 → 37.04, and
                // DiscountAmt 37.04 − 33.33 = 3.71.
                if (value != _singlePrice)
                {
                    _singlePrice = value;
                    if (DiscountPcntSpecified)
                    {
                        // The percent counts only while DiscountPcntSpecified is true; otherwise
                        // the stored value is ignored here.
                        SumPrice = decimal.Round(_singlePrice * _quantity *
                                                 (decimal.One - (DiscountPcnt / 100))
                             , 2, MidpointRounding.AwayFromZero);
                    }
                    else
                    {
                        SumPrice = decimal.Round(_singlePrice * _quantity, 2, MidpointRounding.AwayFromZero);
                    }
                    UndiscountedSumPrice = decimal.Round(_singlePrice * _quantity, 2, MidpointRounding.AwayFromZero);

                    // After the SumPrice setter ran, the new total sits in _altSumPrice for
                    // alternative positions and in _sumPrice otherwise, so the base is read from
                    // the matching field.
                    decimal basePrice = NoSumPrice ? _altSumPrice : _sumPrice;

                    DiscountAmt = UndiscountedSumPrice - basePrice;
                }
            }
        }

        public decimal? UPFromFile { get; set; }

        public decimal Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                // Same recalculation as the SinglePrice setter, using the new quantity.
                if (value != _quantity)
                {
                    _quantity = value;
                    if (DiscountPcntSpecified)
                    {
                        SumPrice = decimal.Round(_singlePrice * _quantity *
                                                 (decimal.One - (DiscountPcnt / 100))
                             , 2, MidpointRounding.AwayFromZero);
                    }
                    else
                    {
                        SumPrice = decimal.Round(_singlePrice * _quantity, 2, MidpointRounding.AwayFromZero);
                    }
                    UndiscountedSumPrice = decimal.Round(_singlePrice * _quantity, 2, MidpointRounding.AwayFromZero);

                    decimal basePrice = NoSumPrice ? _altSumPrice : _sumPrice;

                    DiscountAmt = UndiscountedSumPrice - basePrice;
                }
            }
        }

        public void SetQuantity(string qty)
        {
            decimal result;
            // Unparsable text sets the quantity to 0, which recomputes all totals to zero.
            if (Decimal.TryParse(qty, out result))
            {
                Quantity = result;
            }
            else
            {
                Quantity = 0.0M;
            }
        }

        public string QuantityUnit
        {
            get
            {
                return _quantityUnit;
            }
            set
            {
                if (value != _quantityUnit)
                {
                    _quantityUnit = value;
                }
            }
        }

        public decimal SumPrice
        {
            get
            {
                return _sumPrice;
            }
            set
            {
                // Compares against the field that will receive the value, so for alternative
                // positions only a change in the alternative total counts.
                if (NoSumPrice ? _altSumPrice != value : _sumPrice != value)
                {
                    string sumPriceStringVar;
                    if (NoSumPrice)
                    {
                        // _sumPrice stays 0, so the total callback reports a zero amount while the
                        // string shows the alternative total, formatted with
                        // AltSumPriceFormatString or, when that is null, the standard pattern.
                        _sumPrice = 0.0M;
                        _altSumPrice = value;
                        sumPriceStringVar = string.Format(AltSumPriceFormatString ?? this._sumPriceFormatString, value);
                    }
                    else
                    {
                        _sumPrice = value;
                        sumPriceStringVar = string.Format(this._sumPriceFormatString, value);
                    }

                    // The total callback always gets _sumPrice with the current VAT level.
                    // MarkupPositionPrices listens here through BasePriceChanged.
                    FunctionToCallOnChangeTotal(new DoubleDecimal(_sumPrice, _VAT));
                    FunctionToCallOnChangeTotalString(sumPriceStringVar);
                }
            }
        }

        public decimal UndiscountedSumPrice
        {
            get
            {
                return _undiscountedSumPrice;
            }
            set
            {
                if (_undiscountedSumPrice != value)
                {
                    _undiscountedSumPrice = value;
                    string sumPriceStringVar = string.Format(this._sumPriceFormatString, value);

                    FunctionToCallOnChangeUndiscountedTotalString(sumPriceStringVar);
                }
            }
        }

        public decimal DiscountAmt
        {
            get
            {
                return _discountAmt;
            }
            set
            {
                if (_discountAmt != value)
                {
                    _discountAmt = value;
                    // The amount is negated and the pattern always shows a sign: a DiscountAmt of
                    // 3.71 shows as "-3.71", −2 as "+2.00", and zero with no sign.
                    string discountAmountStringVar = string.Format("{0:+#,##0.00;-#,##0.00;#,##0.00}", value * (decimal.MinusOne));

                    FunctionToCallOnChangeDiscountString(discountAmountStringVar);
                }
            }
        }

        public VatLevel VAT
        {
            get
            {
                return _VAT;
            }
            set
            {
                // Only the total callback fires; the net amount and so the strings do not change.
                if (_VAT != value)
                {
                    _VAT = value;
                    FunctionToCallOnChangeTotal(new DoubleDecimal(_sumPrice, _VAT));
                }
            }
        }

        public int SplitPriceCount
        {
            get
            {
                return _splitPriceCount;
            }
            set
            {
                // Changes only the count; no split field is opened or cleared.
                _splitPriceCount = value;
            }
        }

        public decimal SplitPrice1
        {
            get
            {
                return _splitPrice1 ?? 0.00M;
            }
            set
            {
                // The nullable field compared with the value means setting an unused (null) split
                // to 0 still counts as a change and fires the callback.
                if (_splitPrice1 != value)
                {
                    _splitPrice1 = value;
                    // The callback gets the sum of all six splits, not the changed value.
                    FunctionToCallOnChangeSplit(SplitPriceSum);
                }
            }
        }

        public decimal SplitPrice2
        {
            get
            {
                return _splitPrice2 ?? 0.00M;
            }
            set
            {
                if (_splitPrice2 != value)
                {
                    _splitPrice2 = value;
                    FunctionToCallOnChangeSplit(SplitPriceSum);
                }
            }
        }

        public decimal SplitPrice3
        {
            get
            {
                return _splitPrice3 ?? 0.00M;
            }
            set
            {
                if (_splitPrice3 != value)
                {
                    _splitPrice3 = value;
                    FunctionToCallOnChangeSplit(SplitPriceSum);
                }
            }
        }

        public decimal SplitPrice4
        {
            get
            {
                return _splitPrice4 ?? 0.00M;
            }
            set
            {
                if (_splitPrice4 != value)
                {
                    _splitPrice4 = value;
                    FunctionToCallOnChangeSplit(SplitPriceSum);
                }
            }
        }

        public decimal SplitPrice5
        {
            get
            {
                return _splitPrice5 ?? 0.00M;
            }
            set
            {
                if (_splitPrice5 != value)
                {
                    _splitPrice5 = value;
                    FunctionToCallOnChangeSplit(SplitPriceSum);
                }
            }
        }

        public decimal SplitPrice6
        {
            get
            {
                return _splitPrice6 ?? 0.00M;
            }
            set
            {
                if (_splitPrice6 != value)
                {
                    _splitPrice6 = value;
                    FunctionToCallOnChangeSplit(SplitPriceSum);
                }
            }
        }

        [XmlIgnore]
        public decimal SplitPriceSum
        {
            get
            {
                // Unused splits count as 0, e.g. splits 1.50 and 2.25 with the rest null give
                // 3.75.
                return SplitPrice1 + SplitPrice2 + SplitPrice3 + SplitPrice4 + SplitPrice5 + SplitPrice6;
            }
        }

        public void SetSinglePrice(string price)
        {
            decimal result;
            // Text that does not parse sets the price to 0 and so recomputes the totals.
            if (Decimal.TryParse(price, out result))
            {
                SinglePrice = result;
            }
            else
            {
                SinglePrice = 0.0M;
            }
        }

        public void SetSplitPrice1(string price)
        {
            decimal result;
            // Same parse-or-zero rule as the other Set methods; a failed parse turns an unused
            // split into 0.
            if (Decimal.TryParse(price, out result))
            {
                SplitPrice1 = result;
            }
            else
            {
                SplitPrice1 = 0.0M;
            }
        }

        public void SetSplitPrice2(string price)
        {
            decimal result;
            if (Decimal.TryParse(price, out result))
            {
                SplitPrice2 = result;
            }
            else
            {
                SplitPrice2 = 0.0M;
            }
        }

        public void SetSplitPrice3(string price)
        {
            decimal result;
            if (Decimal.TryParse(price, out result))
            {
                SplitPrice3 = result;
            }
            else
            {
                SplitPrice3 = 0.0M;
            }
        }

        public void SetSplitPrice4(string price)
        {
            decimal result;
            if (Decimal.TryParse(price, out result))
            {
                SplitPrice4 = result;
            }
            else
            {
                SplitPrice4 = 0.0M;
            }
        }

        public void SetSplitPrice5(string price)
        {
            decimal result;
            if (Decimal.TryParse(price, out result))
            {
                SplitPrice5 = result;
            }
            else
            {
                SplitPrice5 = 0.0M;
            }
        }

        public void SetSplitPrice6(string price)
        {
            decimal result;
            if (Decimal.TryParse(price, out result))
            {
                SplitPrice6 = result;
            }
            else
            {
                SplitPrice6 = 0.0M;
            }
        }

        /// <summary>
        /// Plain flag: changing it later moves no values between _sumPrice and _altSumPrice.
        /// </summary>
        public bool NoSumPrice { get; set; }

        public decimal AltSumPrice
        {
            get
            {
                return _altSumPrice;
            }
            set
            {
                // Writes the field directly, with no callbacks and no new DiscountAmt.
                _altSumPrice = value;
            }
        }

        public decimal DiscountPcnt
        {
            get
            {
                return _discountPcnt;
            }
            set
            {
                // Unlike the SinglePrice and Quantity setters, this applies the percent even when
                // DiscountPcntSpecified is false. E.g. 25 % on price 10 × quantity 4 gives
                // SumPrice 30.00, UndiscountedSumPrice 40.00 and DiscountAmt 10.00.
                if (value != _discountPcnt)
                {
                    _discountPcnt = value;
                    SumPrice = decimal.Round(_singlePrice * _quantity * (decimal.One - (DiscountPcnt / 100))
                             , 2, MidpointRounding.AwayFromZero);
                    UndiscountedSumPrice = decimal.Round(_singlePrice * _quantity, 2, MidpointRounding.AwayFromZero);

                    decimal basePrice = NoSumPrice ? _altSumPrice : _sumPrice;

                    DiscountAmt = UndiscountedSumPrice - basePrice;
                }
            }
        }

        /// <summary>
        /// Decides whether SinglePrice and Quantity changes apply the discount percent.
        /// </summary>
        [XmlIgnore]
        public bool DiscountPcntSpecified { get; set; }

        public string AltSumPriceFormatString
        {
            get
            {
                return _altSumPriceFormatString;
            }
            // Private, so the value stays as the constructor set it.
            private set
            {
                _altSumPriceFormatString = value;
            }
        }
    }
}
