/*
 * Derives a markup price from a set of base position prices and a percentage, and pushes results
 * to change callbacks. The constructor copies the base prices and subscribes BasePriceChanged to
 * each one's total callback, so any change in a base reruns CalculateSumPrice. CalculateSumPrice
 * first sums the bases into BasePrice, then sets SumPrice from BasePrice.RelativeDiscount with the
 * percent. Setting MarkupPercent, directly or through SetMarkupPercent, also reruns it. When built
 * with an alternative format string, results go to AltSumPrice instead of SumPrice and are shown
 * with that string.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FenveLin
{
    public class MarkupPositionPrices
    {
        public delegate void FunctionToCallOnChangeType(DoubleDecimal newVal);
        public delegate void FunctionToCallOnChangeStringType(string newVal);

        /// <summary>
        /// Null means no percentage; CalculateSumPrice then sets the sum to null, shown as "n.a.".
        /// </summary>
        decimal? _markupPercent;
        DoubleDecimal _sumPrice;
        /// <summary>
        /// Set when an alternative format string is passed; the SumPrice setter then stores values
        /// in _altSumPrice and leaves _sumPrice null.
        /// </summary>
        bool _noSumPrice;
        DoubleDecimal _altSumPrice;
        string _altSumPriceFormatString;
        string _sumPriceFormatString = "{0:#,##0.00}";

        /// <summary>
        /// Own list: only the caller's items are copied, not the list itself, so later changes to
        /// that list are not seen.
        /// </summary>
        List<PositionPrice> _basePrices;
        
        List<string> _baseOZs;
        public List<string> BaseOZs
        {
            get { return _baseOZs; }
            set { _baseOZs = value; }
        }

        public MarkupPositionPrices()
            : this(null, null, null, null)
        {

        }

        /// <summary>
        /// Callbacks start as empty lambdas so setters can invoke them without null checks.
        /// </summary>
        [XmlIgnore]
        public FunctionToCallOnChangeType FunctionToCallOnChangeTotal = (DoubleDecimal newVal) => { };

        [XmlIgnore]
        public FunctionToCallOnChangeStringType FunctionToCallOnChangeTotalString = (string newVal) => { };

        [XmlIgnore]
        public FunctionToCallOnChangeStringType FunctionToCallOnChangeBaseString = (string newVal) => { };

        /// <summary>
        /// A null or empty basePrices gives an empty list, whose base is a default DoubleDecimal
        /// rather than null.
        /// </summary>
        public MarkupPositionPrices(List<PositionPrice> basePrices, List<string> baseOZs, decimal? percent, string altSumPriceFormatString)
        {
            if (altSumPriceFormatString != null)
            {
                _noSumPrice = true;
                _altSumPriceFormatString = altSumPriceFormatString;
            }
            else
            {
                _noSumPrice = false;
                _altSumPriceFormatString = null;
            }

            _basePrices = new List<PositionPrice>();
            if (basePrices != null && basePrices.Count > 0)
            {
                foreach (PositionPrice p in basePrices)
                {
                    _basePrices.Add(p);
                    // From here on, every total change of this base price recomputes the markup
                    // through BasePriceChanged.
                    p.FunctionToCallOnChangeTotal += new PositionPrice.FunctionToCallOnChangeType(BasePriceChanged);
                }
            }

            _baseOZs = new List<string>();
            if (baseOZs != null && baseOZs.Count > 0)
            {
                foreach (string s in baseOZs)
                {
                    _baseOZs.Add(s);
                }
            }

            _markupPercent = percent;
            // Runs before any caller can attach callbacks, so these first values reach only the
            // empty default lambdas.
            CalculateSumPrice();
        }

        public DoubleDecimal SumPrice
        {
            get
            {
                // Callers never get null: a missing sum reads as a default DoubleDecimal.
                if (_sumPrice != null) return _sumPrice;
                else return new DoubleDecimal();
            }
            set
            {
                // Callbacks fire only when DoubleDecimal's != reports a change against the stored
                // _sumPrice.
                if (_sumPrice != value)
                {
                    // In the alternative case _sumPrice stays null, so the total callback receives
                    // a default DoubleDecimal, while the string callback shows the formatted
                    // alternative value.
                    if (_noSumPrice)
                    {
                        _sumPrice = null;
                        _altSumPrice = value;
                    }
                    else
                    {
                        _sumPrice = value;
                        _altSumPrice = null;
                    }

                    FunctionToCallOnChangeTotal(_sumPrice ?? new DoubleDecimal());
                    FunctionToCallOnChangeTotalString(SumPriceAsDecimalString);
                }
            }
        }

        public void CalculateSumPrice()
        {
            CalculateBasePrice();

            // Three cases: a null percent gives a null sum, exactly zero gives a default
            // DoubleDecimal without calling RelativeDiscount, and any other value applies
            // RelativeDiscount to the base.
            if (_markupPercent == null)
            {
                SumPrice = null;
            }
            else if (_markupPercent == 0.0M)
            {
                SumPrice = new DoubleDecimal();
            }
            else
            {
                if (_basePrice != null)
                {
                    // _markupPercent is non-null in this branch; the ?? only unwraps the nullable
                    // type.
                    SumPrice = _basePrice.RelativeDiscount(_markupPercent ?? 0.0M);
                }
                else
                {
                    SumPrice = null;
                }
            }
        }

        internal void CalculateBasePrice()
        {
            DoubleDecimal baseVal = null;
            if (_basePrices != null)
            {
                // Starts from a default DoubleDecimal, so an empty list yields a zero base and not
                // null.
                baseVal = new DoubleDecimal();
                foreach (PositionPrice p in _basePrices)
                {
                    // Each base is wrapped together with its VAT level before DoubleDecimal's +
                    // operator adds it.
                    baseVal += new DoubleDecimal(p.SumPrice, p.VAT);
                }
            }
            BasePrice = baseVal;
        }

        [XmlIgnore]
        public string SumPriceAsDecimalString
        {
            get
            {
                // Branches on NoSumPrice, which can be changed after construction through its
                // setter; each branch shows "n.a." when its value is null.
                if (NoSumPrice)
                {
                    if (AltSumPrice != null)
                    {
                        // Only the NetSum part of the DoubleDecimal is formatted.
                        return string.Format(_altSumPriceFormatString, AltSumPrice.NetSum);
                    }
                    else
                    {
                        return "n.a.";
                    }
                }
                else
                {
                    if (_sumPrice != null)
                    {
                        return string.Format(_sumPriceFormatString, _sumPrice.NetSum);
                    }
                    else
                    {
                        return "n.a.";
                    }
                }
            }
        }

        public decimal? MarkupPercent
        {
            get
            {
                return _markupPercent;
            }
            set
            {
                // Assigning the same percent again causes no recalculation and no callback.
                if (_markupPercent != value)
                {
                    _markupPercent = value;
                    CalculateSumPrice();
                }
            }
        }

        public bool NoSumPrice
        {
            get
            {
                return _noSumPrice;
            }
            set
            {
                _noSumPrice = value;
            }
        }

        public DoubleDecimal AltSumPrice
        {
            get
            {
                return _altSumPrice;
            }
            set
            {
                _altSumPrice = value;
            }
        }



        DoubleDecimal _basePrice;
        public DoubleDecimal BasePrice
        {
            get
            {
                return _basePrice;
            }
            set
            {
                // Fires the base-string callback only on change; e.g. a NetSum of 1234.5 becomes
                // "1,234.50", with separator characters following the current culture.
                if (_basePrice != value)
                {
                    _basePrice = value;
                    string s;

                    if (_basePrice != null)
                    {
                        s = string.Format(_sumPriceFormatString, _basePrice.NetSum);
                    }
                    else
                    {
                        s = "n.a.";
                    }

                    FunctionToCallOnChangeBaseString(s);
                }
            }
        }

        public void SetMarkupPercent(string price)
        {
            decimal result;
            // Spaces and percent signs are trimmed from both ends, so " 12 %" parses as 12. Text
            // that TryParse rejects sets the percent to null, not to zero.
            if (Decimal.TryParse(price.Trim(' ', '%'), out result))
            {
                MarkupPercent = result;
            }
            else
            {
                MarkupPercent = null;
            }
        }

        /// <summary>
        /// The passed value is not used; all base prices are summed again.
        /// </summary>
        public void BasePriceChanged(DoubleDecimal newPrice)
        {
            CalculateSumPrice();
        }

    }

}
