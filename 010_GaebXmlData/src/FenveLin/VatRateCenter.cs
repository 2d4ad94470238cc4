/*
 * Keeps one low and one high VAT rate plus short and long currency strings, and notifies listeners
 * through delegate fields whenever a value actually changes. Each rate records its source, which
 * can be the class-wide defaults, parsed user text or an award value. SetVATRateFromAward sorts an
 * award value into low or high at a 13 percent threshold and throws on negative, too-high or
 * conflicting values. Every constructed instance subscribes to static delegates, so changing
 * LowDefaultVatRate or HighDefaultVatRate updates each live instance whose rate did not come from
 * user input or a later-ranked source. Dispose and the finalizer remove these subscriptions and
 * clear the instance callbacks.
 */
using System;
using System.Globalization;
using FenveLin.Settings;
using FenveLin.Tools;

namespace FenveLin
{
    public class VatRateCenter : IDisposable
    {
        /// <summary>
        /// SetLowVATRateFromDefault and SetHighVATRateFromDefault compare this against
        /// VATSource.UserInput to decide whether a new default may overwrite the rate.
        /// </summary>
        private VATSource _lowVatSource;
        private VATSource _highVatSource;
        private const double LOW_VAT_DEFAULT = 7.0;
        private const double HIGH_VAT_DEFAULT = 19.0;
        private const double VAT_TOLERANCE = 6.0;
        /// <summary>
        /// Exclusive upper bound in SetVATRateFromAward, so a value of 50 or more is rejected by
        /// throwing.
        /// </summary>
        private const double VAT_MAXIMUM = 50.0;
        /// <summary>
        /// Null until a default, user input or award sets it; comparisons such as HighVatRate != 0
        /// treat null as different from any number.
        /// </summary>
        private double? _lowVatRate;
        private double? _highVatRate;
        private string _currencyShort;
        private string _currencyLong;
        private bool _useHighRateOnly;

        public delegate void OnChangeVatRateType(double? newVal);
        /// <summary>
        /// The callbacks start as empty lambdas, so the property setters can invoke them without a
        /// null check; handlers are added with +=.
        /// </summary>
        public OnChangeVatRateType CallOnChangeHighVatRate = (newVal) => { };
        public OnChangeVatRateType CallOnChangeLowVatRate = (newVal) => { };
        public delegate void OnChangeStringType(string newVal);
        public OnChangeStringType CallOnChangeCurrencyShort = (newVal) => { };
        public OnChangeStringType CallOnChangeCurrencyLong = (newVal) => { };
        public OnChangeStringType CallOnZeroQuantities = (newVal) => { };

        /// <summary>
        /// Every instance adds its SetLowVATRateFromDefault or SetHighVATRateFromDefault handler to
        /// these in the constructor, so these static delegates keep each instance reachable until
        /// the handler is removed.
        /// </summary>
        public static OnChangeVatRateType CallOnChangeDefaultHighVatRate = (newVal) => { };
        public static OnChangeVatRateType CallOnChangeDefaultLowVatRate = (newVal) => { };
        /// <summary>
        /// Shared by all instances; a new instance copies them as its starting rates.
        /// </summary>
        private static double? _lowDefaultVatRate = null;
        private static double? _highDefaultVatRate = null;

        public VatRateCenter()
        {
            this._lowVatSource = VATSource.ApplicationDefault;
            this._highVatSource = VATSource.ApplicationDefault;

            this._lowVatRate = VatRateCenter._lowDefaultVatRate;
            this._highVatRate = VatRateCenter._highDefaultVatRate;
            // This subscription is what lets later changes to the static defaults reach this
            // instance; Dispose undoes it.
            VatRateCenter.CallOnChangeDefaultLowVatRate += this.SetLowVATRateFromDefault;
            VatRateCenter.CallOnChangeDefaultHighVatRate += this.SetHighVATRateFromDefault;

            // _currencyLong is not set here and stays null until CurrencyLong or
            // SetCurrencyStrings assigns a non-null value.
            this._currencyShort = "";
            this._useHighRateOnly = false;
        }

        /// <summary>
        /// Only runs the default constructor; src is not read.
        /// </summary>
        private VatRateCenter(VatRateCenter src) : this()
        { }

        public virtual void Dispose()
        {
            try
            {
                // Each pass removes the first handler, including the initial empty lambda. Once
                // the last one is gone the delegate is null, ?. yields a null length, and null > 0
                // is false, which ends the loop.
                while (CallOnChangeHighVatRate?.GetInvocationList().Length > 0)
                {
                    CallOnChangeHighVatRate -= CallOnChangeHighVatRate.GetInvocationList()[0] as OnChangeVatRateType;
                }

                while (CallOnChangeLowVatRate?.GetInvocationList().Length > 0)
                {
                    CallOnChangeLowVatRate -= CallOnChangeLowVatRate.GetInvocationList()[0] as OnChangeVatRateType;
                }

                // Removing the static subscriptions lets the instance become collectable; removing
                // a handler that is not subscribed does nothing.
                CallOnChangeDefaultLowVatRate -= SetLowVATRateFromDefault;
                CallOnChangeDefaultHighVatRate -= SetHighVATRateFromDefault;

                // Not reached if a removal above throws, in which case the finalizer will still
                // run.
                GC.SuppressFinalize(this);
            }
            catch (Exception e)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "VatRateCenter::Dispose()", e);
            }
        }

        /// <summary>
        /// Clears all five instance callbacks, not only the two rate callbacks that Dispose clears,
        /// and drops the static subscriptions; exceptions are logged and not rethrown.
        /// </summary>
        ~VatRateCenter()
        {
            try
            {
                while (CallOnChangeHighVatRate?.GetInvocationList().Length > 0)
                {
                    CallOnChangeHighVatRate -= CallOnChangeHighVatRate.GetInvocationList()[0] as OnChangeVatRateType;
                }

                while (CallOnChangeLowVatRate?.GetInvocationList().Length > 0)
                {
                    CallOnChangeLowVatRate -= CallOnChangeLowVatRate.GetInvocationList()[0] as OnChangeVatRateType;
                }

                while (CallOnChangeCurrencyShort?.GetInvocationList().Length > 0)
                {
                    CallOnChangeCurrencyShort -= CallOnChangeCurrencyShort.GetInvocationList()[0] as OnChangeStringType;
                }

                while (CallOnChangeCurrencyLong?.GetInvocationList().Length > 0)
                {
                    CallOnChangeCurrencyLong -= CallOnChangeCurrencyLong.GetInvocationList()[0] as OnChangeStringType;
                }

                while (CallOnZeroQuantities?.GetInvocationList().Length > 0)
                {
                    CallOnZeroQuantities -= CallOnZeroQuantities.GetInvocationList()[0] as OnChangeStringType;
                }

                CallOnChangeDefaultLowVatRate -= SetLowVATRateFromDefault;
                CallOnChangeDefaultHighVatRate -= SetHighVATRateFromDefault;
            }
            catch (Exception e)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "VatRateCenter::~VatRateCenter()", e);
            }
        }

        public static double? LowDefaultVatRate
        {
            get { return VatRateCenter._lowDefaultVatRate; }
            set
            {
                // This is a nullable comparison, so going from null to 7.0 or from 7.0 to null
                // counts as a change, while setting the same value raises nothing.
                if (VatRateCenter._lowDefaultVatRate != value)
                {
                    VatRateCenter._lowDefaultVatRate = value;
                    // Each subscribed instance adopts the new value only if its own low-rate
                    // source is ordered before UserInput.
                    VatRateCenter.CallOnChangeDefaultLowVatRate(VatRateCenter._lowDefaultVatRate);
                }
            }
        }
        public static double? HighDefaultVatRate
        {
            get { return VatRateCenter._highDefaultVatRate; }
            set
            {
                if (VatRateCenter._highDefaultVatRate != value)
                {
                    VatRateCenter._highDefaultVatRate = value;
                    VatRateCenter.CallOnChangeDefaultHighVatRate(VatRateCenter._highDefaultVatRate);
                }
            }
        }
        public double? LowVatRate
        {
            get { return this._lowVatRate; }
            set
            {
                // The callback fires only on a real change, null to number included.
                if (this._lowVatRate != value)
                {
                    this._lowVatRate = value;
                    this.CallOnChangeLowVatRate(this._lowVatRate);
                }
            }
        }
        public double? HighVatRate
        {
            get { return this._highVatRate; }
            set
            {
                if (this._highVatRate != value)
                {
                    this._highVatRate = value;
                    this.CallOnChangeHighVatRate(this._highVatRate);
                }
            }
        }
        public void SetLowVATRate(string value)
        {
            try
            {
                // Blank text and the "n.a." marker are skipped, leaving rate and source unchanged.
                // A null value passes this test, then throws in Trim, and the catch logs it.
                if (value != "" && value != " " && value != "n.a.")
                {
                    // Strips percent signs and spaces at both ends, so "19 %" becomes "19".
                    // TryParse uses the current culture because no format provider is given, and a
                    // failed parse changes nothing.
                    string s = value.Trim('%', ' ');
                    if (double.TryParse(s, out var v))
                    {
                        this.LowVatRate = v;
                        // Marking the source as UserInput stops later default changes from
                        // overwriting this rate.
                        this._lowVatSource = VATSource.UserInput;
                    }
                }
            }
            catch (Exception e)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "VatRateCenter::SetLowVATRate()", e);
            }
        }
        public void SetHighVATRate(string value)
        {
            try
            {
                // Same filtering and parsing as SetLowVATRate, but for the high rate.
                if (value != "" && value != " " && value != "n.a.")
                {
                    string s = value.Trim('%', ' ');
                    if (double.TryParse(s, out var v))
                    {
                        this.HighVatRate = v;
                        this._highVatSource = VATSource.UserInput;
                    }
                }
            }
            catch (Exception e)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "VatRateCenter::SetHighVATRate()", e);
            }
        }
        void SetLowVATRateFromDefault(double? value)
        {
            // Relies on the order of the VATSource enum: only sources ordered before UserInput
            // accept the new default.
            if (this._lowVatSource < VATSource.UserInput)
            {
                this.LowVatRate = value;
            }
        }
        void SetHighVATRateFromDefault(double? value)
        {
            if (this._highVatSource < VATSource.UserInput)
            {
                this.HighVatRate = value;
            }
        }
        public bool SetVATRateFromAward(decimal value)
        {
            // Exceptions thrown below are not caught here and reach the caller, and every throw
            // happens before any rate or source is changed.
            double dValue = (double)value;
            bool success = false;

            {
                // Routing examples: 7 goes to the low rate, and 19 or 13 go to the high rate. With
                // UseHighRateOnly set, 7 also goes to the high rate. Negative values and values of
                // 50 or more throw.
                if (dValue < 0)
                {
                    throw new Exception(string.Format(CultureInfo.CurrentCulture, "Negativer Mehrwertsteuersatz: {0}", dValue));
                }
                else if (dValue < 13.0 && !this.UseHighRateOnly)
                {
                    //VAT liegt unter Toleranzgrenze. Annahme: Niedriger Steuersatz
                    if (this._lowVatSource == VATSource.CurrentAward && dValue != this.LowVatRate)
                    {
                        // Thrown before the assignment, so the first award rate stays in place as
                        // the message states; the same value arriving again is accepted.
                        throw new Exception(string.Format(CultureInfo.CurrentCulture, "Zwei reduzierte Mehrwertsteuersätze gefunden: {0}% und {1}%. {0}% wird verwendet.", this.LowVatRate, dValue));
                    }

                    this.LowVatRate = (double)dValue;
                    this._lowVatSource = VATSource.CurrentAward;
                    // success is set only on this low-rate path; the high-rate path stores its
                    // value but returns false.
                    success = true;
                }
                else if (dValue < VAT_MAXIMUM)
                {
                    //VAT liegt über Toleranzgrenze. Annahme: Normaler Steuersatz
                    if (this._highVatSource == VATSource.CurrentAward)
                    {
                        if (dValue != this.HighVatRate)
                        {
                            // A conflict is raised only against a non-zero earlier rate. A stored
                            // 0 is silently replaced, while a null rate counts as non-zero here
                            // and does throw.
                            if (this.HighVatRate != 0)
                            {
                                string sh = null;
                                // In read-only mode the message leaves out the note on which rate
                                // is used; a null sh concatenates as an empty string.
                                if (!ParserGlobals.Instance.ReadOnlyModus)
                                {
                                    sh = " {0}% wird verwendet.";
                                }

                                throw new Exception(string.Format(CultureInfo.CurrentCulture, "Zwei Standard-Mehrwertsteuersätze gefunden: {0}% und {1}%." + sh, this.HighVatRate, dValue));
                            }
                        }
                    }

                    this.HighVatRate = (double)dValue;
                    this._highVatSource = VATSource.CurrentAward;
                }
                else
                {
                    throw new Exception(string.Format(CultureInfo.CurrentCulture, "Unvernünftig hoher Mehrwertsteuersatz: {0}", dValue));
                }
            }

            return success;
        }
        public string CurrencyShort
        {
            get { return this._currencyShort; }
            set
            {
                // Null is ignored, so this setter cannot clear the currency back to null;
                // listeners fire only on a real change.
                if (value != null && value != this._currencyShort)
                {
                    this._currencyShort = value;
                    this.CallOnChangeCurrencyShort(value);
                }
            }
        }

        public void SetCurrencyStrings(CurrencyStrings value)
        {
            // value itself must not be null, and a null member of it leaves the matching string
            // unchanged.
            this.CurrencyShort = value.CurrencyShort;
            this.CurrencyLong = value.CurrencyLong;
        }

        public string CurrencyLong
        {
            get { return this._currencyLong; }
            set
            {
                if (value != null && value != this._currencyLong)
                {
                    this._currencyLong = value;
                    this.CallOnChangeCurrencyLong(value);
                }
            }
        }

        /// <summary>
        /// Only SetVATRateFromAward reads this, to send rates below 13 to the high rate. Changing
        /// it raises no callback and does not move a rate that is already stored.
        /// </summary>
        public bool UseHighRateOnly
        {
            get { return _useHighRateOnly; }
            set { _useHighRateOnly = value; }
        }
        public void ZeroQuantities()
        {
            // The callback starts non-null, but the finalizer's loops can leave it null.
            if (this.CallOnZeroQuantities != null)
            {
                // Sends the same "n.a." marker that SetLowVATRate and SetHighVATRate skip.
                this.CallOnZeroQuantities("n.a.");
            }
        }

    }
}
