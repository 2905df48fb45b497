/*
 * Value converter that turns an hour into a rotation angle in degrees for an analog hand. When the
 * bound value is null, it uses the current hour.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows.Data;

namespace NightStandClock.Converters
{
    public class HourAnalogConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int hour = 0;
            if (value != null)
            {
                hour = int.Parse((string)value);
            }
            else
            {
                hour = DateTime.Now.Hour;
            }

            // The multiplication comes before the integer division, so hour 3 gives 90 and hour 15
            // gives 450, which draws the same as 90.
            int angle = 360 * hour/12;
            return angle;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
