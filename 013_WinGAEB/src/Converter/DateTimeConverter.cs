/*
 * A WPF converter between DateTime and text that uses the current thread's culture; the culture
 * argument passed to the converter is ignored.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WinGAEB.Converter
{
    [ValueConversion(typeof(DateTime), typeof(String))]
    public class DateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime date = (DateTime)value;
            // "g" is the general short date plus short time pattern, so seconds are dropped.
            return date.ToString("g", System.Threading.Thread.CurrentThread.CurrentCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime result;

            if (value != null &&
                DateTime.TryParse(value.ToString(), System.Threading.Thread.CurrentThread.CurrentCulture, DateTimeStyles.None, out result) == true)
            {
                return result;
            }
            // Null or unparsable input is returned unchanged.
            return value;
        }
    }
}
