/*
 * Checks that a currency entry can be parsed as a decimal with the currency number style of the
 * current thread culture. The culture argument is not used. Blank or whitespace text and "n.a."
 * count as valid. Any parse failure plays the system Hand sound and returns an invalid result with
 * a message.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows;
using System.Media;
using System.Threading;

namespace WinGAEB.ValidationRules
{
    /// <summary>
    /// Währungseingabe
    /// </summary>
    public class CurrencyValidationRule : ValidationRule
    {
        private NumberStyles _numberStyle = NumberStyles.Currency;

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
            String txt = value as String;
            try
            {
                // A null or non-string value makes txt null and counts as valid here.
                if (((!string.IsNullOrWhiteSpace(txt)) && txt != "n.a."))
                {
                    Decimal.Parse(txt, _numberStyle, Thread.CurrentThread.CurrentCulture);
                }
            }
            catch
            {
                SystemSounds.Hand.Play();
                return new ValidationResult(false, "Kein gültiger Wert.");
            }

            return new ValidationResult(true, null);
        }
    }
}
