/*
 * Colors the analog face's day label that matches the bound day number in bright amber, and every
 * other day label in a dim brown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using System.Globalization;

namespace NightStandClock.Converters
{
    public class AnalogDayColorConverter : IValueConverter
    {
        /// <summary>
        /// It matches the same way as DayVisibilityConverter: a boxed int value against an integer
        /// in parameter string form. A new brush is created on every call.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((value != null) && (parameter != null))
            {
                var day = (int)value;
                if (day == int.Parse((string)parameter))
                {
                    // Zero-padded literals such as 064 are still decimal in C#, so this is R 255,
                    // G 178, B 0 at full opacity.
                    return new SolidColorBrush(new Color() { A = 255, R = 255, G = 178, B = 000 });
                }
            }
            return new SolidColorBrush(new Color() { A = 255, R = 064, G = 033, B = 000 });
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
