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
                var s = ((string)parameter).Replace("0x", string.Empty);
                var t = ((SolidColorBrush)value).Color;
                t.A = Byte.Parse(s, System.Globalization.NumberStyles.HexNumber);
                if (targetType == typeof(Brush))
                {
                    return new SolidColorBrush(t);
                }

                return t;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
