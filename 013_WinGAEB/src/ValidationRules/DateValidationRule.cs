/*
 * Accepts blank text, "n.a." or any text that DateTime.Parse reads with the current thread
 * culture, ignoring the culture argument. Anything else plays the Hand sound and fails.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Media;
using System.Threading;

namespace WinGAEB.ValidationRules
{
    public class DateValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                if ((!string.IsNullOrWhiteSpace(value as string)) && (((String)value) != "n.a."))
                {
                    DateTime.Parse((string)value, Thread.CurrentThread.CurrentCulture);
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
