/*
 * Turns a DayOfWeek into the current culture's day name, ignoring the culture the binding passes
 * in; any other value falls back to ToString.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace NightStandClock.Converters
{
    public class DayOfWeekToLocalizedStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DayOfWeek)
            {
                return CultureInfo.CurrentCulture.DateTimeFormat.GetDayName((DayOfWeek)value);
            }
            else
            {
                // A null value throws here rather than yielding an empty string.
                return value.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
