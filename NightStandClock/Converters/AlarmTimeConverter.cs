/*
 * Shows a bound DateTime in the current culture's short time format; ConvertBack returns the value
 * unchanged, so edited text is not parsed back.
 */
using System;
using System.Windows.Data;

namespace NightStandClock.Converters
{
    public class AlarmTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((DateTime)value).ToShortTimeString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
