/*
 * Turns a seconds value, given as a string, into a rotation angle in degrees, and uses the current
 * second when the value is null.
 */
using System;
using System.Windows.Data;

namespace NightStandClock.Converters
{
    public class SecondAnalogConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int seconds;

            if (value != null)
            {
                seconds = int.Parse((string)value);
            }
            else
            {
                seconds = DateTime.Now.Second;
            }

            // Each second is six degrees, so 45 gives 360 * 45 / 60 = 270; multiplying first keeps
            // the integer division exact for 0–59.
            int position = 360 * seconds / 60;

            return position;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
