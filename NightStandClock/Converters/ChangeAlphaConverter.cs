/*
 * Copies a SolidColorBrush's colour and replaces its alpha with a hex byte given as the parameter,
 * returning a new brush or a Color depending on the target type.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace NightStandClock.Converters
{
    public class ChangeAlphaConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                var alpha = ((string)parameter).Replace("0x", string.Empty);
                var color = ((SolidColorBrush)value).Color;
                // Example: parameter "0x80" becomes "80" and alpha 128; Color is a struct, so the
                // source brush keeps its own alpha.
                color.A = Byte.Parse(alpha, System.Globalization.NumberStyles.HexNumber);
                if (targetType == typeof(Brush))
                {
                    return new SolidColorBrush(color);
                }

                return color;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
