/*
 * Value converter that hands the bound value to DaysOfWeekHelper.SummarizeDaysOfWeek and returns
 * that result as is. The value must be an IList, or the cast throws.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Windows.Data;

namespace NightStandClock.Converters
{
    public class AlarmCommentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return NightStandClock.Common.DaysOfWeekHelper.SummarizeDaysOfWeek((System.Collections.IList)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
