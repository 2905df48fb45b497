/*
 * Converts a boolean, or any value whose text parses as one, into Visible or Collapsed, and a
 * parameter of "-1" inverts the mapping.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace NightStandClock.Converters
{
    public class BooleanToHiddenVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool orderOk = true;
            // Only the exact string "-1" inverts; no parameter, or any other string, keeps true as
            // Visible.
            if (parameter != null && (string) parameter == "-1")
            {
                orderOk = false;
            }

            var visi = Visibility.Visible;

            try
            {
                // Parsing the value's ToString accepts "True" and "False" strings as well as
                // bools; a null value or unparsable text falls into the empty catch and leaves the
                // result Visible.
                bool current = bool.Parse(value.ToString());
                if (orderOk)
                {
                    if (current)
                        visi = Visibility.Visible;
                    else
                        visi = Visibility.Collapsed;
                }
                else // otherwise revert
                {
                    if (!current)
                        visi = Visibility.Visible;
                    else
                        visi = Visibility.Collapsed;
                }
            }
            catch (Exception)
            {
                
            }

            return visi;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
