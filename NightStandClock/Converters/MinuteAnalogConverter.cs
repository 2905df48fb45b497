/*
 * Turns a minute into a clock-hand angle in whole degrees; the minute comes as a string, or from
 * the current time when the value is null.
 */
using System;
using System.Windows.Data;

namespace NightStandClock.Converters
{
    public class MinuteAnalogConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int minValue;
            if(value != null)
                minValue = int.Parse((string)value);
            else
                minValue = DateTime.Now.Minute;

            // Six degrees per minute: 15 gives 90 and 45 gives 270.
            int angle = 360 * minValue / 60;
            return angle;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
