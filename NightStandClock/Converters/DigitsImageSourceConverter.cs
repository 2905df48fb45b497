/*
 * Maps a digit to the matching active nixie tube image in the app's own assembly resources.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media.Imaging;

namespace NightStandClock.Converters
{
    public class DigitsImageSourceConverter : IValueConverter
    {
        /// <summary>
        /// Builds a new BitmapImage on every call, using value's ToString. For example, 7 gives
        /// ".../Images/Nixie/digits/7_act.png". A null value throws.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            BitmapImage retImage = new BitmapImage();
            retImage.UriSource = new Uri(string.Format("/NightStandClock;component/Images/Nixie/digits/{0}_act.png", value.ToString()), UriKind.Relative);
            return retImage;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
