/*
 * Value converter that maps a bool to a double scale factor: true yields 1.2 and false yields 1.8.
 * A null or non-bool value makes the cast throw, and ConvertBack returns its input unchanged.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows.Data;

namespace NightStandClock.Converters
{
    public class FlipScaleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((bool)value)
            {
                return 1.2;
            }
            else
            {
                return 1.8;   
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
