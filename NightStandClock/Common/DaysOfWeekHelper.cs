/*
 * Turns a list of boxed DayOfWeek values into display text: resource strings for none, weekends,
 * weekdays or all seven, and otherwise the culture's day names joined in list order.
 */
using System;
using System.Collections;
using System.Globalization;

namespace NightStandClock.Common
{
    public static class DaysOfWeekHelper
    {
        /// <summary>
        /// Only the count and whether Saturday or Sunday are present are checked, so the named
        /// cases expect distinct entries.
        /// </summary>
        public static string SummarizeDaysOfWeek(IList list)
        {
            var summary = String.Empty;

            if (list.Count == 0)
            {
                summary = AppResources.DaysNone;
            }
            else if (list.Count == 2 && list.Contains(DayOfWeek.Saturday) && list.Contains(DayOfWeek.Sunday))
            {
                summary = AppResources.DaysWeekends;
            }
            else if (list.Count == 5 && !list.Contains(DayOfWeek.Saturday) && !list.Contains(DayOfWeek.Sunday))
            {
                summary = AppResources.DaysWeekdays;
            }
            else if (list.Count == 7)
            {
                summary = AppResources.DaysEveryDay;
            }
            else
            {
                // For example, Monday then Friday gives "monday, friday" in English, with no
                // separator after the last item.
                for (var i = 0; i < list.Count; i++)
                {
                    var last = (i == list.Count - 1);
                    // An item that is not a boxed DayOfWeek makes this unboxing cast throw.
                    var day = (DayOfWeek)list[i];

                    summary += CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(day).ToLower();
                    summary += last ? string.Empty : ", ";
                }
            }

            return summary;
        }
    }
}
