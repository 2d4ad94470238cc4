namespace FenveLin
{
    /// <summary>
    /// Helper class of similar kind as <see cref="DoubleDecimal"/>. It is used to pass a pair of integral
    /// values as a single parameter in a method call. It just provides functionality to add values.
    /// Description is left to caller's side knowledge of contents.
    /// </summary>
    public class DoubleInt
    {
        /// <summary>
        /// Left hand value container.
        /// </summary>
        public int Left { get; set; }
        /// <summary>
        /// Right hand value container.
        /// </summary>
        public int Right { get; set; }

        /// <summary>
        /// Default c'tor, initializes class with zero contents.
        /// </summary>
        public DoubleInt()
        {
            Left = 0;
            Right = 0;
        }
        /// <summary>
        /// "Copy"-c'tor, initializes container with values from argument supplied.
        /// </summary>
        /// <param name="init">Container with initial values.</param>
        public DoubleInt(DoubleInt init)
        {
            // Throws NullReferenceException when init is null; the + operator relies on this for a
            // null left operand.
            Left = init.Left;
            Right = init.Right;
        }
        /// <summary>
        /// C'tor with explicit initialization.
        /// </summary>
        /// <param name="left">Value serving as initializer on the left hand.</param>
        /// <param name="right">Value serving as initializer on the right hand.</param>
        public DoubleInt(int left, int right)
        {
            Left = left;
            Right = right;
        }

        #region public operator
        /// <summary>
        /// Adds two <see cref="DoubleInt"/> element-wise.
        /// </summary>
        /// <param name="op1">Left-hand operand.</param>
        /// <param name="op2">Right-hand operand.</param>
        /// <returns>Sum.</returns>
        public static DoubleInt operator +(DoubleInt op1, DoubleInt op2)
        {
            // A null right operand is treated as (0, 0); a null left operand throws in the copy
            // constructor.
            DoubleInt sum = new DoubleInt(op1);

            if (op2 != null)
            {
                sum.Left += op2.Left;
                sum.Right += op2.Right;
            }

            return (sum);
        }

        /// <summary>
        /// Implements the += / sum operation.
        /// </summary>
        /// <param name="op1">Left-hand operand.</param>
        /// <param name="op2">Right-hand operand.</param>
        /// <returns>Sum.</returns>
        public static DoubleInt op_AdditionAssignment(DoubleInt op1, DoubleInt op2)
        {
            // Changes op1 itself rather than a copy, so every reference to op1 sees the sum.
            if (op2 != null)
            {
                op1.Left += op2.Left;
                op1.Right += op2.Right;
            }

            return (op1);
        }
        /// <summary>
        /// Implements substraction operation element-wise.
        /// </summary>
        /// <param name="op1">Left-hand operand.</param>
        /// <param name="op2">Right-hand operand.</param>
        /// <returns>Result of operation.</returns>
        public static DoubleInt operator -(DoubleInt op1, DoubleInt op2)
        {
            // Unlike +, a null operand on either side throws here.
            return (new DoubleInt(op1.Left - op2.Left, op1.Right - op2.Right));
        }
        /// <summary>
        /// Implements the -= / difference operation.
        /// </summary>
        /// <param name="op1">Left-hand operand.</param>
        /// <param name="op2">Right-hand operand.</param>
        /// <returns>Sum.</returns>
        public static DoubleInt op_SubtractionAssignment(DoubleInt op1, DoubleInt op2)
        {
             // Changes op1 in place, and a null op2 throws, unlike op_AdditionAssignment.
             op1.Left -= op2.Left;
             op1.Right -= op2.Right;

             return (op1);
        }
        /// <summary>
        /// Implements member-wise assignment of DoubleInt container.
        /// </summary>
        /// <param name="op1">DoubleInt to be assigned to, type safety must be guaranteed by outer entity.</param>
        /// <param name="op2">DoubleInt as assignment source.</param>
        /// <returns>Operand 1 after being assigned to.</returns>
        public static DoubleInt op_Assign(DoubleInt op1, DoubleInt op2)
        {
            op1.Left = op2.Left;
            op1.Right = op2.Right;

            return (op1);
        }
        /// <summary>
        /// Implements the equality operator element-wise.
        /// </summary>
        /// <param name="op1">Operand on the left hand.</param>
        /// <param name="op2">Operand on the right hand.</param>
        /// <returns>True if pairs are element-wise equal, otherwise false.</returns>
        public static bool op_Equality(DoubleInt op1, DoubleInt op2)
        {
            // Two nulls compare equal; null against non-null compares unequal.
            return ((op1 == null && op2 == null) || (op1 != null && op2 != null && op1.Left == op2.Left && op1.Right == op2.Right));
        }
        /// <summary>
        /// Implements the '&lt;' operator; it simply sums both values to be used for 
        /// comparison; be aware of anomalies when using null-container.
        /// </summary>
        /// <param name="op1">Operand on the left hand.</param>
        /// <param name="op2">Operand on the right hand.</param>
        /// <returns></returns>
        public static bool operator <(DoubleInt op1, DoubleInt op2)
        {
            // Only the sums are compared, so (1, 5) and (3, 3) are neither less nor greater than
            // each other; a null operand throws.
            return ((op1.Left + op1.Right) < (op2.Left + op2.Right));
        }
        /// <summary>
        /// Implements the '&gt;' operator; it simply sums both values to be used for 
        /// comparison; be aware of anomalies when using null-container.
        /// </summary>
        /// <param name="op1">Operand on the left hand.</param>
        /// <param name="op2">Operand on the right hand.</param>
        /// <returns></returns>
        public static bool operator >(DoubleInt op1, DoubleInt op2)
        {
            return ((op1.Left + op1.Right) > (op2.Left + op2.Right));
        }
        #endregion public operator
    }
}
