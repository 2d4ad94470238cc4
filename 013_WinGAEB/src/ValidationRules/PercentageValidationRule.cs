/*
 * Checks a percentage entry as a double within Min and Max, which default to 0 and 100. Spaces and
 * percent signs are trimmed first, so "12.5 %" is checked as 12.5 under a culture with a point
 * decimal separator. Invalid entries play the Hand sound and return a result without a message.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows;
using System.Media;

namespace WinGAEB.ValidationRules
{
    /// <summary>
    /// Auf/Abschlagzahl
    /// </summary>
    public class PercentageValidationRule : ValidationRule
    {
        private double _min;
        public double Min
        {
            get { return _min; }
            set { _min = value; }
        }

        private double _max = 100;
        public double Max
        {
            get { return _max; }
            set { _max = value; }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                double dVal = 0.0;
                // A value that is not a string makes this cast throw, and the catch then reports
                // it as invalid.
                string txt = (string)value;
                if (txt != null)
                {
                    txt = txt.Trim(new char[] { ' ', '%' });

                    // Empty text, "n.a." and "---" leave dVal at 0. They still face the range
                    // check, so they fail once Min is raised above 0.
                    if (!string.IsNullOrEmpty(txt) && txt != "n.a." && txt != "---" && txt != " ")
                    {
                        dVal = Double.Parse(txt, CultureInfo.CurrentCulture);
                    }

                    if (dVal < Min || dVal > Max)
                    {
                        throw new ArgumentException("value out of range");
                    }
                }
            }
            catch
            {
                SystemSounds.Hand.Play();
                return new ValidationResult(false, null);
            }

            return new ValidationResult(true, null);
        }
    }
}
