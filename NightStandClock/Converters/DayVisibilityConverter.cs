/*
 * Turns a day number into Visible or Collapsed, so that only the element whose ConverterParameter
 * matches the bound day is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;

namespace NightStandClock.Converters
{
    public class DayVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// The value must be a boxed int and the parameter a numeric string. For example, value 3
        /// with parameter "3" gives Visible, and value 3 with "4" gives Collapsed. A null for
        /// either gives Collapsed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((value != null) && (parameter != null))
            {
                var day = (int)value;
                if (day == int.Parse((string)parameter))
                {
                    return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
