/*
 * Shows a bound DateTime in the current culture's short time format; any other value type makes
 * the cast throw, and ConvertBack passes values through.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace NightStandClock.Converters
{
    public class TimeFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((DateTime)value).ToShortTimeString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
