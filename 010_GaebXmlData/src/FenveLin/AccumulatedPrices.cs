using System;
using System.Globalization;

namespace FenveLin
{
    /// <summary>
    /// The sums of one tree node: its own price (a position's total, split by VAT pool) plus the
    /// results of its children, less the node's discount (percent, amount, or a lump sum that
    /// replaces the total). A change of the result is passed on to the parent node's sums, and
    /// the bound fields of the form are told through the CallOnChange... delegates.
    /// </summary>
    public class AccumulatedPrices
    {
        public delegate void OnChangeTypeOldValNewVal(DoubleDecimal oldVal, DoubleDecimal newVal);
        public delegate void OnChangeType(decimal newVal);
        public delegate void OnChangeStringType(string newVal);

        private const string RELATIVE_DISCOUNT_FORMAT_STRING = "{0:#,+##0.0#;-#,##0.0#;#,##0.0#}";

        public OnChangeTypeOldValNewVal CallOnChangeResult = (oldVal, newVal) => { };
        public OnChangeTypeOldValNewVal CallOnChangeDiscount = (oldVal, newVal) => { };
        private OnChangeType _callOnChangeFull = (newVal) => { };
        public OnChangeType CallOnChangeDiscount2 = (newVal) => { };
        public OnChangeType CallOnChangeRelativeDiscountFromAbsolute = (newVal) => { };
        public OnChangeStringType CallOnChangeRelativeDiscountString = (newVal) => { };
        public OnChangeType CallOnChangeHighVatRate = (newVal) => { };
        public OnChangeType CallOnChangeLowVatRate = (newVal) => { };
        public OnChangeType CallOnChangeHighVatNet = (newVal) => { };
        public OnChangeType CallOnChangeLowVatNet = (newVal) => { };
        public OnChangeType CallOnChangeHighVatAmount = (newVal) => { };
        public OnChangeType CallOnChangeLowVatAmount = (newVal) => { };
        public OnChangeType CallOnChangeVatAmount = (newVal) => { };
        private OnChangeType _callOnChangeTotalGros = (newVal) => { };

        /// <summary>
        /// A field bound to a sum gets the current sum at once, so its GAEB element holds it too.
        /// </summary>
        public event OnChangeType CallOnChangeFull
        {
            add { _callOnChangeFull += value; value(TreePriceFullAsDecimal); }
            remove { _callOnChangeFull -= value; }
        }

        public event OnChangeType CallOnChangeTotalGros
        {
            add { _callOnChangeTotalGros += value; value(TotalGros); }
            remove { _callOnChangeTotalGros -= value; }
        }

        private readonly VatRateCenter _vatRateCenter;
        private bool _vatRatesSubscribed;
        private AccumulatedPrices _parent;

        private DoubleDecimal _ownPrice = new DoubleDecimal();
        private DoubleDecimal _childrenPrice = new DoubleDecimal();
        private DoubleDecimal _result = new DoubleDecimal();

        private double _discountRelative;
        private decimal _discountAbsolute;
        private bool _discountIsAbsolute;
        private bool _overrideTotal;

        public AccumulatedPrices(VatRateCenter vatRateCenter)
        {
            _vatRateCenter = vatRateCenter;
        }

        /// <summary>
        /// Links these sums into the parent's: from now on the parent counts this result.
        /// </summary>
        public void AttachTo(AccumulatedPrices parent)
        {
            if (_parent != null)
            {
                _parent.ChildPriceChanged(_result, new DoubleDecimal());
            }
            _parent = parent;
            if (_parent != null)
            {
                _parent.ChildPriceChanged(new DoubleDecimal(), _result);
            }
        }

        public void ChildPriceChanged(DoubleDecimal oldVal, DoubleDecimal newVal)
        {
            _childrenPrice = _childrenPrice - oldVal + newVal;
            Recalculate(false);
        }

        public DoubleDecimal OwnPrice
        {
            get { return new DoubleDecimal(_ownPrice); }
            set
            {
                _ownPrice = value != null ? new DoubleDecimal(value) : new DoubleDecimal();
                Recalculate(false);
            }
        }

        public void SetOwnPrice(DoubleDecimal newVal)
        {
            OwnPrice = newVal;
        }

        /// <summary>
        /// Own price plus the children's results, before this node's discount.
        /// </summary>
        public DoubleDecimal TreePriceFull
        {
            get { return _ownPrice + _childrenPrice; }
        }

        public decimal TreePriceFullAsDecimal
        {
            get { return TreePriceFull.NetSum; }
        }

        /// <summary>
        /// The result of this node, after its discount or lump sum.
        /// </summary>
        public DoubleDecimal TreePriceDiscounted
        {
            get { return new DoubleDecimal(_result); }
        }

        /// <summary>
        /// Discount in percent of the full price; setting it makes the percent the discount kind.
        /// </summary>
        public double DiscountRelative
        {
            get { return _discountRelative; }
            set
            {
                _discountRelative = value;
                _discountIsAbsolute = false;
                Recalculate(true);
                CallOnChangeDiscount2(Discount);
                CallOnChangeRelativeDiscountString(string.Format(CultureInfo.CurrentCulture, RELATIVE_DISCOUNT_FORMAT_STRING, (decimal)_discountRelative * decimal.MinusOne));
            }
        }

        /// <summary>
        /// Discount amount, or the lump sum itself while OverrideTotal is set.
        /// </summary>
        public decimal DiscountAbsolute
        {
            get { return _discountAbsolute; }
            set
            {
                _discountAbsolute = value;
                _discountIsAbsolute = true;
                Recalculate(true);
                decimal full = TreePriceFullAsDecimal;
                decimal percent = full != 0.0M ? Math.Round(Discount * 100.0M / full, 2, MidpointRounding.AwayFromZero) : 0.0M;
                CallOnChangeRelativeDiscountFromAbsolute(percent * decimal.MinusOne);
            }
        }

        /// <summary>
        /// The discount in effect as an amount (full price less result). Under a lump sum it is the
        /// lump sum negated, as the amount field then shows the lump sum itself.
        /// </summary>
        public decimal Discount
        {
            get
            {
                return _overrideTotal ? _discountAbsolute * decimal.MinusOne : TreePriceFullAsDecimal - _result.NetSum;
            }
        }

        /// <summary>
        /// Input of the percent field, which shows discounts negative.
        /// </summary>
        public void SetDiscountRelativeInv(string value)
        {
            decimal d;
            if (value != null && decimal.TryParse(value.Trim(' ', '%'), NumberStyles.Number, CultureInfo.CurrentCulture, out d))
            {
                DiscountRelative = (double)(d * decimal.MinusOne);
            }
            else
            {
                DiscountRelative = 0.0;
            }
        }

        /// <summary>
        /// Input of the amount field, which shows discounts negative and a lump sum as it is.
        /// </summary>
        public void SetDiscountAbsoluteInv(string value)
        {
            decimal d;
            if (value == null || !decimal.TryParse(value.Trim(), NumberStyles.Number, CultureInfo.CurrentCulture, out d))
            {
                d = 0.0M;
            }
            DiscountAbsolute = _overrideTotal ? d : d * decimal.MinusOne;
        }

        /// <summary>
        /// While set, DiscountAbsolute is a lump sum that replaces the total.
        /// </summary>
        public bool OverrideTotal
        {
            get { return _overrideTotal; }
        }

        /// <summary>
        /// Sets the lump-sum mode without recalculating (before the lump sum is assigned).
        /// </summary>
        public bool OverrideTotalQuiet
        {
            get { return _overrideTotal; }
            set { _overrideTotal = value; }
        }

        /// <summary>
        /// The current result becomes the lump sum.
        /// </summary>
        public void SetOverrideTotal()
        {
            if (!_overrideTotal)
            {
                decimal lumpSum = _result.NetSum;
                _overrideTotal = true;
                DiscountAbsolute = lumpSum;
            }
        }

        /// <summary>
        /// The lump sum turns back into a discount amount of the same result.
        /// </summary>
        public void UnsetOverrideTotal()
        {
            if (_overrideTotal)
            {
                decimal discount = TreePriceFullAsDecimal - _discountAbsolute;
                _overrideTotal = false;
                DiscountAbsolute = discount;
            }
        }

        private void Recalculate(bool discountChanged)
        {
            DoubleDecimal full = TreePriceFull;
            DoubleDecimal result;
            if (_discountIsAbsolute)
            {
                result = _overrideTotal ? full.ApplyAbsoluteSum(_discountAbsolute) : full.SubstractAbsoluteDiscount(_discountAbsolute);
            }
            else if (_discountRelative != 0.0)
            {
                result = full.SubstractRelativeDiscount(_discountRelative);
            }
            else
            {
                result = new DoubleDecimal(full);
            }

            _callOnChangeFull(full.NetSum);

            if (result.LowVatNet != _result.LowVatNet || result.HighVatNet != _result.HighVatNet)
            {
                DoubleDecimal oldResult = _result;
                _result = result;
                if (_parent != null)
                {
                    _parent.ChildPriceChanged(oldResult, result);
                }
                CallOnChangeResult(oldResult, new DoubleDecimal(result));
                if (discountChanged)
                {
                    CallOnChangeDiscount(oldResult, new DoubleDecimal(result));
                }
                if (_vatRatesSubscribed)
                {
                    NotifyVat();
                }
            }
            else
            {
                _result = result;
            }
        }

        #region VAT
        /// <summary>
        /// The VAT rates follow the VatRateCenter; the subscription is made only for nodes whose
        /// VAT is read (the totals), not for every position.
        /// </summary>
        private void SubscribeVatRates()
        {
            if (!_vatRatesSubscribed && _vatRateCenter != null)
            {
                _vatRatesSubscribed = true;
                _vatRateCenter.CallOnChangeHighVatRate += OnHighVatRateChanged;
                _vatRateCenter.CallOnChangeLowVatRate += OnLowVatRateChanged;
            }
        }

        private void OnHighVatRateChanged(double? newVal)
        {
            if (newVal.HasValue)
            {
                CallOnChangeHighVatRate((decimal)newVal.Value);
            }
            NotifyVat();
        }

        private void OnLowVatRateChanged(double? newVal)
        {
            if (newVal.HasValue)
            {
                CallOnChangeLowVatRate((decimal)newVal.Value);
            }
            NotifyVat();
        }

        private void NotifyVat()
        {
            CallOnChangeHighVatNet(HighVatNet);
            CallOnChangeLowVatNet(LowVatNet);
            CallOnChangeHighVatAmount(HighVatAmount);
            CallOnChangeLowVatAmount(LowVatAmount);
            CallOnChangeVatAmount(HighVatAmount + LowVatAmount);
            _callOnChangeTotalGros(TotalGros);
        }

        public double? HighVatRate
        {
            get
            {
                SubscribeVatRates();
                return _vatRateCenter != null ? _vatRateCenter.HighVatRate : null;
            }
        }

        public double? LowVatRate
        {
            get
            {
                SubscribeVatRates();
                return _vatRateCenter != null ? _vatRateCenter.LowVatRate : null;
            }
        }

        public decimal HighVatNet
        {
            get
            {
                SubscribeVatRates();
                return _result.HighVatNet;
            }
        }

        public decimal LowVatNet
        {
            get
            {
                SubscribeVatRates();
                return _result.LowVatNet;
            }
        }

        public decimal HighVatAmount
        {
            get { return VatAmount(HighVatNet, HighVatRate); }
        }

        public decimal LowVatAmount
        {
            get { return VatAmount(LowVatNet, LowVatRate); }
        }

        /// <summary>
        /// Net plus both VAT amounts.
        /// </summary>
        public decimal TotalGros
        {
            get { return HighVatNet + LowVatNet + HighVatAmount + LowVatAmount; }
        }

        public bool HasLowVatNet()
        {
            return LowVatNet != 0.0M;
        }

        private static decimal VatAmount(decimal net, double? rate)
        {
            return rate.HasValue ? Math.Round(net * (decimal)rate.Value / 100.0M, 2, MidpointRounding.AwayFromZero) : 0.0M;
        }
        #endregion VAT
    }
}
