using System;

namespace FenveLin
{
    /// <summary>
    /// Container class that handles amounts of money for both vat pools.
    /// Also implements basic operations like addition or substraction.
    /// </summary>
    public class DoubleDecimal : IEquatable<DoubleDecimal>
    {
        /// <summary>
        /// Value for precision of summation over hightVatNet and lowVatNet parallel.
        /// </summary>
        private const int _sumPrecision = 2;

        /// <summary>
        /// Gets / sets value from / to container for low Vat level price. Is independent from "specified".
        /// </summary>
        public decimal LowVatNet { get; set; }

        /// <summary>
        /// Gets / sets value from / to container for high Vat level price. Is independent from "specified".
        /// </summary>
        public decimal HighVatNet { get; set; }

        /// <summary>
        /// Gets / sets helper indicating wether the container was initialized or has been filled with sums
        /// that yield zero-sum as well.
        /// </summary>
        private Boolean Initialized { get; set; }

        /// <summary>
        /// Returns the sum of lowVatNet and hightVatNet.
        /// </summary>
        public decimal NetSum
        {
            // Gets sum of amounts of money that are summed in this container.
            get { return (HighVatNet + LowVatNet); }
        }

        #region public c'tor
        /// <summary>
        /// Default c'tor, explicitly sets members to zero and "not initialized".
        /// </summary>
        public DoubleDecimal()
        {
            // Zero amounts with Initialized false mark an empty container, as opposed to one
            // explicitly filled with values that sum to zero.
            LowVatNet = 0.0M;
            HighVatNet = 0.0M;
            Initialized = false;
        }
        /// <summary>
        /// C'tor, initializes a monetary value to according vat level provided with second argument.
        /// The class is considered to be initialized with this call.
        /// </summary>
        /// <param name="net">Monetary value to be initialized.</param>
        /// <param name="vat">Vat level, e.g. Zero, Low or Standard (for high).</param>
        public DoubleDecimal(decimal net, VatLevel vat)
        {
            // Switch on vat level passed with second argument.
            switch (vat)
            {
                // Error case, let the program run mad.
                case VatLevel.None:
                    // None is rejected so every initialized amount lands in a known pool.
                    throw (new ArgumentOutOfRangeException("vat", "Mehrwertsteuer nicht definiert"));

                // Zero and standard vat are considered high vat in this context.
                case VatLevel.Zero:
                // Zero rate amounts share HighVatNet with the standard rate, so only Low has a
                // pool of its own.
                case VatLevel.Standard:
                    HighVatNet = net;
                    break;
                // Only low vat valid.
                case VatLevel.Low:
                    LowVatNet = net;
                    break;
                // Should never happen.
                default:
                    throw (new ArgumentOutOfRangeException("vat", "Mehrwertsteuerlevel unbekannt"));
            }

            // This is an explicit initialization anyhow.
            Initialized = true;
        }

        /// <summary>
        /// C'tor, initializes both amounts of money with supplied values.
        /// </summary>
        /// <param name="initLow">Low vat amount.</param>
        /// <param name="initHigh">High vat amount.</param>
        public DoubleDecimal(decimal initLow, decimal initHigh)
        {
            LowVatNet = initLow;
            HighVatNet = initHigh;
            Initialized = true;
        }

        /// <summary>
        /// Copy c'tor.
        /// </summary>
        /// <param name="init">Source instance of class.</param>
        public DoubleDecimal(DoubleDecimal init)
        {
            LowVatNet = init.LowVatNet;
            HighVatNet = init.HighVatNet;
            Initialized = init.Initialized;
        }
        #endregion public c'tor
        #region IEquatable<DoubleDecimal>
        /// <summary>
        /// Concatenates all members into a string, amounts with a precision of 3.
        /// </summary>
        /// <returns>Single string concatenating all members.</returns>
        public override string ToString()
        {
            // F3 prints three decimal places even though the arithmetic rounds to two.
            return (string.Format("low = {0:F3}, high = {1:F3}, initialized = {2}", LowVatNet, HighVatNet, Initialized));
        }

        /// <summary>
        /// Returns wether on object equals this one.
        /// </summary>
        /// <param name="other">The other DoubleDecimal object to compare against.</param>
        /// <returns>True is successful, otherwise false.</returns>
        public bool Equals(DoubleDecimal other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Initialized is part of equality, so an empty container and one explicitly set to (0,
            // 0) are not equal.
            return (object.Equals(other.LowVatNet, LowVatNet) && object.Equals(other.HighVatNet, HighVatNet) &&
                object.Equals(other.Initialized, Initialized));
        }

        /// <summary>
        /// Could reside as public method in this class because it uses IEquatable version internally.
        /// Compares this against other object for value equality.
        /// </summary>
        /// <param name="obj">The other object to compare against.</param>
        /// <returns>True if computational expression is true, otherwise false.</returns>
        public override bool Equals(Object obj)
        {
            // Various ways to compare something to nothing.
            if (obj == null)
            {
                return false;
            }

            // Ask if both references core to same object.
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Test data type.
            if (obj.GetType() != typeof(DoubleDecimal))
            {
                // An exact type test means instances of derived types are never equal to a
                // DoubleDecimal.
                return false;
            }

            // Now compare element-wise.
            return (Equals((DoubleDecimal)obj));
        }

        /// <summary>
        /// Returns a hash code for "this".
        /// </summary>
        /// <returns>Containr specific code.</returns>
        public override int GetHashCode()
        {
            // Initialized is left out of the hash, which stays consistent with Equals because
            // equal objects still hash alike.
            return (7 * LowVatNet + 11 * HighVatNet).GetHashCode();
        }
        #endregion IEquatable<DoubleDecimal>

        #region public operator
        /// <summary>
        /// ELementwise adding of <see cref="DoubleDecimal"/> object and setting
        /// initialization state to true if operands suggest so.
        /// </summary>
        /// <param name="op1">Operand 1, left hand.</param>
        /// <param name="op2">Operand 2, right hand.</param>
        /// <returns>Sum as <see cref="DoubleDecimal"/>.</returns>
        public static DoubleDecimal operator +(DoubleDecimal op1, DoubleDecimal op2)
        {
            // Copying op1 means the sum is a new instance; both operands are left unchanged, and a
            // null operand throws.
            DoubleDecimal result = new DoubleDecimal(op1);

            result.HighVatNet += op2.HighVatNet;
            result.LowVatNet += op2.LowVatNet;
            // The result is initialized if either operand is, e.g. empty + (0, 0) explicit gives
            // an initialized (0, 0).
            result.Initialized |= op2.Initialized;

            return (result);
        }

        /// <summary>
        /// Implements the += / sum operation for <see cref="DoubleDecimal"/> and sets the
        /// initialization state to it's sum.
        /// </summary>
        /// <param name="op1">Left-hand operand.</param>
        /// <param name="op2">Right-hand operand.</param>
        /// <returns>Result of addition</returns>
        public static DoubleDecimal op_AdditionAssignment(DoubleDecimal op1, DoubleDecimal op2)
        {
            // Changes op1 in place and returns it, unlike operator +.
            op1.HighVatNet += op2.HighVatNet;
            op1.LowVatNet += op2.LowVatNet;
            op1.Initialized |= op2.Initialized;

            return (op1);
        }

        /// <summary>
        /// Substracts two operands on element-wise basis, the initialization state is determined
        /// as the OR-ed sum of both states.
        /// </summary>
        /// <param name="op1">Operand on the left side.</param>
        /// <param name="op2">Operand on the right side.</param>
        /// <returns></returns>
        public static DoubleDecimal operator -(DoubleDecimal op1, DoubleDecimal op2)
        {
            // Subtraction combines initialization by OR, the same as addition.
            return (new DoubleDecimal(op1) {  HighVatNet = op1.HighVatNet - op2.HighVatNet,
                                              LowVatNet = op1.LowVatNet - op2.LowVatNet,
                                              Initialized = (op1.Initialized || op2.Initialized) });
        }

        /// <summary>
        /// Implements the -= / difference operation for <see cref="DoubleDecimal"/> and sets the
        /// initialization state to it's difference.
        /// </summary>
        /// <param name="op1">Left-hand operand.</param>
        /// <param name="op2">Right-hand operand.</param>
        /// <returns>Difference as DoubleDecimal</returns>
        public static DoubleDecimal op_SubtractionAssignment(DoubleDecimal op1, DoubleDecimal op2)
        {
                op1.HighVatNet -= op2.HighVatNet;
                op1.LowVatNet -= op2.LowVatNet;
                op1.Initialized |= op2.Initialized;

                return (op1);
        }

        /// <summary>
        /// Implements assignment of two <see cref="DoubleDecimal"/> elementwise, including the initialization state.
        /// </summary>
        /// <param name="op1">The operand to be assigned to.</param>
        /// <param name="op2">The operand to be used for assignment.</param>
        /// <returns>The instance op1.</returns>
        public static DoubleDecimal op_Assign(DoubleDecimal op1, DoubleDecimal op2)
        {
            op1.HighVatNet = op2.HighVatNet;
            op1.LowVatNet = op2.LowVatNet;
            op1.Initialized = op2.Initialized;

            return (op1);
        }

        /// <summary>
        /// Point-wise evaluation of equality <see cref="DoubleDecimal"/>.
        /// </summary>
        /// <param name="op1">Operand on the left hand.</param>
        /// <param name="op2">Operand on the right hand.</param>
        /// <returns>True if element-wise evaluation of equality yields true, false in any other case.</returns>
        public static bool op_Equality(DoubleDecimal op1, DoubleDecimal op2)
        {
            return ((op1 == null && op2 == null) || (op1 != null && op2 != null && op1.HighVatNet == op2.HighVatNet &&
                   op1.LowVatNet == op2.LowVatNet && op1.Initialized == op2.Initialized));
        }

        /// <summary>
        /// Implements the &lt; operator based on net sum of both entries.
        /// </summary>
        /// <param name="op1">Left-hand operand.</param>
        /// <param name="op2">Right-hand operand.</param>
        /// <returns>True is comparison yields true.</returns>
        public static bool operator <(DoubleDecimal op1, DoubleDecimal op2)
        {
            // Only the net sums are compared, so (10, 0) and (0, 10) are neither less nor greater
            // than each other.
            return ((op1.HighVatNet + op1.LowVatNet) < (op2.HighVatNet + op2.LowVatNet));
        }

        /// <summary>
        /// Implements the &gt; operator based on net sum of both entries.
        /// </summary>
        /// <param name="op1">Left-hand operand.</param>
        /// <param name="op2">Right-hand operand.</param>
        /// <returns>True is comparison yields true.</returns>
        public static bool operator >(DoubleDecimal op1, DoubleDecimal op2)
        {
            return ((op1.HighVatNet + op1.LowVatNet) > (op2.HighVatNet + op2.LowVatNet));
        }
        #endregion public operator

        /// <summary>
        /// Substracts a value serving as absolute discount. Sum is composed by 
        /// source amounts for high and low vat pools.
        /// </summary>
        /// <param name="absoluteDiscount">Subtrahend.</param>
        /// <returns>Difference.</returns>
        public DoubleDecimal SubstractAbsoluteDiscount(decimal absoluteDiscount)
        {
            // Works on a copy, so this instance is never changed by a discount.
            DoubleDecimal absoluteResult = new DoubleDecimal(this);

            Boolean discountNonZero = (absoluteDiscount != 0.0M);

            decimal sum = HighVatNet + LowVatNet;

            if (discountNonZero == false)
            {
                // Either nothing todo or result is unlikely to change based on calculation below.
                return (absoluteResult);
            }

            // With one pool empty the whole discount goes to the other pool, so an empty pool
            // never turns negative.
            if (LowVatNet == 0.0M && HighVatNet != 0.0M)
                absoluteResult.HighVatNet -= absoluteDiscount;
            else if (LowVatNet != 0.0M && HighVatNet == 0.0M)
                absoluteResult.LowVatNet -= absoluteDiscount;
            else if (LowVatNet != 0.0M && HighVatNet != 0.0M)
            {
                // With opposite signs the discount goes to the positive pool; a proportional split
                // would divide by a sum that may be small or zero.
                if (LowVatNet < 0.0M && HighVatNet > 0.0M)
                    absoluteResult.HighVatNet -= absoluteDiscount;
                else if (LowVatNet > 0.0M && HighVatNet < 0.0M)
                    absoluteResult.LowVatNet -= absoluteDiscount;
                else
                {
                    // Both pools share one sign here, so sum is non-zero; e.g. high 300, low 100,
                    // discount 10: quotient 0.75, high gets 7.50, low gets 2.50.
                    decimal quotient = HighVatNet / sum;
                    decimal proportion = absoluteDiscount * quotient;

                    // Only the high share is rounded and the low share is the remainder, so the
                    // two shares always add up to the full discount.
                    decimal highVatDiscount = Math.Round(proportion, _sumPrecision, MidpointRounding.AwayFromZero);
                    decimal lowVatDiscount = absoluteDiscount - highVatDiscount;

                    absoluteResult.LowVatNet -= lowVatDiscount;
                    absoluteResult.HighVatNet -= highVatDiscount;
                }
            }
            else
                // By convention pool 0, that in old GAEB is 7 % is the default if nothing can
                // be determined from contents of the container.
                absoluteResult.HighVatNet -= absoluteDiscount;

            return (absoluteResult);
        }

        /// <summary>
        /// Like SubstractAbsoluteDiscount, but the value replaces the pools instead of being
        /// subtracted, split by the same rules.
        /// </summary>
        public DoubleDecimal ApplyAbsoluteSum(decimal absoluteDiscount)
        {
            DoubleDecimal absoluteResult = new DoubleDecimal(this);

            Boolean discountNonZero = (absoluteDiscount != 0.0M);

            decimal sum = HighVatNet + LowVatNet;

            if (discountNonZero == false)
            {
                // A sum of zero empties both pools.
                absoluteResult.LowVatNet = 0.0M;
                absoluteResult.HighVatNet = 0.0M;
                return (absoluteResult);
            }

            if (LowVatNet == 0.0M && HighVatNet != 0.0M)
                absoluteResult.HighVatNet = absoluteDiscount;
            else if (LowVatNet != 0.0M && HighVatNet == 0.0M)
                absoluteResult.LowVatNet = absoluteDiscount;
            else if (LowVatNet != 0.0M && HighVatNet != 0.0M)
            {
                // With opposite signs the whole value goes to the positive pool and the other pool
                // is cleared.
                if (LowVatNet < 0.0M && HighVatNet > 0.0M)
                {
                    absoluteResult.HighVatNet = absoluteDiscount;
                    absoluteResult.LowVatNet = 0.0M;
                }
                else if (LowVatNet > 0.0M && HighVatNet < 0.0M)
                {
                    absoluteResult.HighVatNet = 0.0M;
                    absoluteResult.LowVatNet = absoluteDiscount;
                }
                else
                {
                    // E.g. high 300, low 100, value 50: high becomes 37.50 and low 12.50, and the
                    // two add up to exactly 50.
                    decimal quotient = HighVatNet / sum;
                    decimal proportion = absoluteDiscount * quotient;

                    decimal highVatSum = Math.Round(proportion, _sumPrecision, MidpointRounding.AwayFromZero);
                    decimal lowVatSum = absoluteDiscount - highVatSum;

                    absoluteResult.LowVatNet = lowVatSum;
                    absoluteResult.HighVatNet = highVatSum;
                }
            }
            else
                // By convention pool 0, that in old GAEB is 7 % is the default if nothing can
                // be determined from contents of the container.
                absoluteResult.HighVatNet = absoluteDiscount;

            return (absoluteResult);
        }

        /// <summary>
        /// Substracts a value serving as relative discount. Sum is composed by 
        /// source amounts for high and low vat pools.
        /// </summary>
        /// <param name="relativeDiscount">Percentage, e.g. 100.0 = 100 %.</param>
        /// <returns>Difference as back-reference.</returns>
        public DoubleDecimal SubstractRelativeDiscount(double relativeDiscount)
        {
            decimal imm;
            DoubleDecimal diff = new DoubleDecimal(this);

            // The percentage comes as a double, so binary fractions like 0.1 may carry into the
            // cast; e.g. 3 % on high 200 gives 194.00.
            decimal correctedRelativeDiscount = (decimal)relativeDiscount;

            // Each pool is rounded to two places on its own, so the pools' total can differ by a
            // cent from rounding the total.
            imm = HighVatNet * (100.0M - correctedRelativeDiscount) / 100.0M;
            diff.HighVatNet = Math.Round(imm, _sumPrecision, MidpointRounding.AwayFromZero);

            imm = LowVatNet * (100.0M - correctedRelativeDiscount) / 100.0M;
            diff.LowVatNet = Math.Round(imm, _sumPrecision, MidpointRounding.AwayFromZero);

            return (diff);
        }

        /// <summary>
        /// Apply a relative amount of money to both fields.
        /// </summary>
        /// <param name="relativeDiscount">Percentage of relative amount.</param>
        /// <returns>Result as object reference.</returns>
        public DoubleDecimal RelativeDiscount(decimal relativeDiscount)
        {
            decimal imm;
            DoubleDecimal diff = new DoubleDecimal(this);

            // Returns the percentage share itself, not the remainder: 10 on high 250 gives 25.00,
            // unlike SubstractRelativeDiscount which would give 225.00.
            imm = HighVatNet * relativeDiscount / 100.0M;
            diff.HighVatNet = Math.Round(imm, _sumPrecision, MidpointRounding.AwayFromZero);

            imm = LowVatNet * relativeDiscount / 100.0M;
            diff.LowVatNet = Math.Round(imm, _sumPrecision, MidpointRounding.AwayFromZero);

            return (diff);
        }
    }
}
