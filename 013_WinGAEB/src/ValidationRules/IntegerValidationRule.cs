/*
 * Checks that the entry parses as an unsigned integer, allowing only surrounding whitespace.
 * Signs, separators and values above uint.MaxValue therefore fail with the Hand sound. Null,
 * "n.a.", empty text and a single space are valid.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows;
using System.Media;

namespace WinGAEB.ValidationRules
{
    class IntegerValidationRule : ValidationRule
    {
        private NumberStyles _numberStyle = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite;



        private int _min;
        public int Min
        {
            get { return _min; }
            set { _min = value; }
        }

        private int _max;
        public int Max
        {
            get { return _max; }
            set { _max = value; }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
			try
			{
				string sVal = value as string;
				if (sVal != null && sVal != "n.a." && sVal != "" && sVal != " ")
				{
					// Unlike the currency and date rules, this parses with the culture passed in
					// by the binding.
					uint.Parse(sVal, _numberStyle, cultureInfo);
				}
			}
			catch (Exception)
			{
				SystemSounds.Hand.Play();
				return new ValidationResult(false, "Kein gültiger Wert.");
			}

			return new ValidationResult(true, null);
		}
    }
}
