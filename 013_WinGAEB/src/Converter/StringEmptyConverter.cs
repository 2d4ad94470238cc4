using System;
using System.Globalization;
using System.Windows.Data;

namespace WinGAEB.Converter
{
    /// <summary>
    /// Shows the converter parameter as a placeholder ("TT.MM.JJJJ", "Formelzeile:") while the
    /// bound text is empty; the placeholder itself is written back as an empty string.
    /// </summary>
    [ValueConversion(typeof(String), typeof(String))]
    public class StringEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                return parameter;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && parameter != null && value.ToString() == parameter.ToString())
            {
                return string.Empty;
            }
            return value;
        }
    }
}
