/*
 * Wraps a decimal amount together with a SpecialType tag, so a value can also express null or an
 * empty state. Implicit conversions from decimal and from nullable double let callers pass plain
 * numbers wherever a DecimalEx is expected.
 */
using System.Xml.Serialization;

namespace FenveLin
{
    [XmlType(Namespace = "http://www.melrelin.example/toBeReleased")]
    public class DecimalEx
    {
        [XmlType(Namespace = "http://www.melrelin.example/toBeReleased")]
        public enum SpecialType { None, Null, ValidEmptyStrike, ValidEmptyBlank, }

        public SpecialType _specialType;
        public decimal _decimal;

        public static implicit operator DecimalEx(decimal value)
        {
            return new DecimalEx(value);
        }
        public static implicit operator DecimalEx(double? value)
        {
            return new DecimalEx(value);
        }


        public DecimalEx(decimal value)
        {
            _decimal = value;
            _specialType = SpecialType.None;
        }
        /// <summary>
        /// A null double becomes SpecialType.Null with a zero amount, so _decimal alone cannot tell
        /// null from 0. A NaN or out-of-range double makes the cast throw OverflowException.
        /// </summary>
        DecimalEx(double? value)
        {
            if (value.HasValue)
            {
                _decimal = (decimal)value.Value;
                _specialType = SpecialType.None;
                return;
            }
            _decimal = default(decimal);
            _specialType = SpecialType.Null;
        }
        /// <summary>
        /// The amount is forced to zero, so a special state never carries a value.
        /// </summary>
        public DecimalEx(SpecialType specialType)
        {
            _decimal = default(decimal);
            _specialType = specialType;
        }
    }
}
