/*
 * Hides an element when a bound integer equals the number in the converter parameter string, and
 * shows it otherwise, including when either is null; ConvertBack returns its input unchanged.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace NightStandClock.Converters
{
    public class InvertedDayVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && parameter != null)
            {
                // Throws unless value is a boxed int and parameter is a numeric string; value 3
                // with parameter "3" gives Collapsed.
                int day = (int)value;

                if (day == int.Parse((string)parameter))
                {
                    return Visibility.Collapsed;
                }
            }
            
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
