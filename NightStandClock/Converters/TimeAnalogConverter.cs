/*
 * Converts a DateTime into an hour-hand angle in degrees, using the current time when the bound
 * value is null.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace NightStandClock.Converters
{
    public class TimeAnalogConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DateTime date;

            if (value != null)
            {
                date = (DateTime)value;
            }
            else
            {
                date = System.DateTime.Now;
            }
            

            double minutes = date.Hour * 60 + date.Minute;
            // Half a degree per minute, with hours not wrapped: 15:30 is 930 minutes and 465
            // degrees, one full turn past 105.
            double angle = 360.0 * minutes / (12 * 60);

            return angle;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }

}
