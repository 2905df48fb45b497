/*
 * Value converter that ignores the bound value. It turns the converter parameter, a day number
 * given as text, into the DayOfWeek enum name, and returns an empty string when there is no
 * parameter.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows.Data;

namespace NightStandClock.Converters
{
    public class DayNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter != null)
            {
                int dayNumber = int.Parse( (string)parameter );
                // Because 0 maps to Sunday, the parameter "1" gives "Monday"; enum names do not
                // follow the current culture.
                DayOfWeek day = (DayOfWeek)dayNumber;
                return day.ToString();
            }

            return String.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
