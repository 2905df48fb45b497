/*
 * EvviTia.Common.Recurrence: the next point, the period list and its emptiness check.
 * 5 January 2026 is a Monday.
 */
using System;
using System.Linq;
using EvviTia.Common;
using Xunit;

namespace NightStandClock.Tests
{
    /// <summary>
    /// Checks Recurrence.GetNextPoint for each recurrence type, its Interval and its end modes. The
    /// test helper Points chains calls to list consecutive points. The tests also check
    /// GetPeriodList, which leaves out deleted and changed dates and adds the changed periods, and
    /// PeriodListIsEmpty. Every date is built with D in one fixed year, and GetNextPoint returns a
    /// point strictly after the moment given, so a moment before the start must be passed to get
    /// the start itself.
    /// </summary>
    public class RecurrenceTests
    {
        /// <summary>
        /// A settable IRecurrenceException used to build the deleted and changed lists given to
        /// GetPeriodList.
        /// </summary>
        private class Exception : IRecurrenceException
        {
            public DateTime Date { get; set; }
            public DateTime OccurrenceStart { get; set; }
            public DateTime OccurrenceEnd { get; set; }
            public bool OccurrenceWholeDay { get; set; }
        }

        /// <summary>
        /// Builds a moment in the fixed year with seconds always 0.
        /// </summary>
        private static DateTime D(int month, int day, int hour = 0, int minute = 0)
        {
            return new DateTime(2026, month, day, hour, minute, 0);
        }

        [Fact]
        public void NextPointIsTheFirstOccurrenceAfterTheGivenMoment()
        {
            var recurrence = new Recurrence { Type = RecurrenceType.Weekly, Interval = 2, DaysOfWeek = DaysOfWeek.Tuesday, StartDateTime = D(1, 6, 7, 30) };

            // Every second week from Tuesday D(1,6,7:30) skips D(1,13) and keeps the start's time
            // of day. A moment equal to a point moves on to the next one, D(2,3).
            Assert.Equal(D(1, 20, 7, 30), recurrence.GetNextPoint(D(1, 7)));
            Assert.Equal(D(2, 3, 7, 30), recurrence.GetNextPoint(D(1, 20, 7, 30)));
        }

        [Theory]
        [InlineData(RecurrenceType.Seconds, 2026, 1, 5, 9, 0, 10)]
        [InlineData(RecurrenceType.Minutes, 2026, 1, 5, 9, 10, 0)]
        [InlineData(RecurrenceType.Hourly, 2026, 1, 5, 19, 0, 0)]
        [InlineData(RecurrenceType.Daily, 2026, 1, 15, 9, 0, 0)]
        public void EachShortTypeStepsByItsUnitTimesTheInterval(RecurrenceType type, int y, int mo, int d, int h, int mi, int s)
        {
            var recurrence = new Recurrence { Type = type, Interval = 10, StartDateTime = D(1, 5, 9) };

            // An interval of 10 from D(1,5,9) gives 09:00:10, 09:10, 19:00 or D(1,15,9), depending
            // on the unit.
            Assert.Equal(new DateTime(y, mo, d, h, mi, s), recurrence.GetNextPoint(D(1, 5, 9)));
        }

        [Fact]
        public void CalendarTypesFindTheirDays()
        {
            var monthly = new Recurrence { Type = RecurrenceType.Monthly, DayOfMonth = 31, StartDateTime = D(1, 31) };
            // Day 31 falls back to the month's last day, as in D(2,28) and D(4,30), and returns to
            // 31 in March.
            Assert.Equal(new[] { D(1, 31), D(2, 28), D(3, 31), D(4, 30) }, Points(monthly, D(1, 1), 4));
            var fifthFromTheTenth = new Recurrence { Type = RecurrenceType.Monthly, DayOfMonth = 5, StartDateTime = D(1, 10) };
            // A start after the 5th skips that month, so the first point is D(2,5).
            Assert.Equal(new[] { D(2, 5), D(3, 5) }, Points(fifthFromTheTenth, D(1, 1), 2));

            var secondTuesday = new Recurrence { Type = RecurrenceType.MontNth, OccurrenceInMonth = OccurrenceInMonth.Second, DaysOfWeek = DaysOfWeek.Tuesday, StartDateTime = D(1, 1) };
            // The Monday D(1,5) makes D(1,6) the first Tuesday, so the second is D(1,13). In the
            // next month it is D(2,10).
            Assert.Equal(new[] { D(1, 13), D(2, 10) }, Points(secondTuesday, D(1, 1), 2));

            var lastFriday = new Recurrence { Type = RecurrenceType.MontNth, OccurrenceInMonth = OccurrenceInMonth.Last, DaysOfWeek = DaysOfWeek.Friday, StartDateTime = D(1, 1) };
            // Fridays D(1,2), 9, 16, 23 and 30 make D(1,30) the last, and 28 days later D(2,27) is
            // the last in February.
            Assert.Equal(new[] { D(1, 30), D(2, 27) }, Points(lastFriday, D(1, 1), 2));

            var firstWeekday = new Recurrence { Type = RecurrenceType.MontNth, OccurrenceInMonth = OccurrenceInMonth.First, DaysOfWeek = DaysOfWeek.WeekDays, StartDateTime = D(1, 1) };
            // One tick before the start lets D(1,1) itself count. The next two months begin on a
            // Sunday, so the first weekday is the 2nd.
            Assert.Equal(new[] { D(1, 1), D(2, 2), D(3, 2) }, Points(firstWeekday, D(1, 1).AddTicks(-1), 3));

            var lastWeekendDay = new Recurrence { Type = RecurrenceType.MontNth, OccurrenceInMonth = OccurrenceInMonth.Last, DaysOfWeek = DaysOfWeek.WeekendDays, StartDateTime = D(1, 1) };
            // The last weekend day is a Saturday in the first two months and Sunday D(3,29) in
            // March, whose 31st is not a weekend day.
            Assert.Equal(new[] { D(1, 31), D(2, 28), D(3, 29) }, Points(lastWeekendDay, D(1, 1), 3));

            var thirdDay = new Recurrence { Type = RecurrenceType.MontNth, OccurrenceInMonth = OccurrenceInMonth.Third, DaysOfWeek = DaysOfWeek.All, StartDateTime = D(1, 1) };
            // With all days allowed, the third occurrence is simply the 3rd.
            Assert.Equal(new[] { D(1, 3), D(2, 3) }, Points(thirdDay, D(1, 1), 2));

            var yearly = new Recurrence { Type = RecurrenceType.Yearly, MonthOfYear = 2, DayOfMonth = 29, StartDateTime = D(1, 1) };
            // Day 29 of month 2 falls back to the 28th in years without that day and gives the
            // 29th in the leap year.
            Assert.Equal(new[] { D(2, 28), new DateTime(2027, 2, 28), new DateTime(2028, 2, 29) }, Points(yearly, D(1, 1), 3));
            yearly.StartDateTime = new DateTime(2027, 3, 1);
            // Once the start is moved later, points before it are skipped, so the first point is
            // the next 29 February after the start.
            Assert.Equal(new DateTime(2028, 2, 29), yearly.GetNextPoint(D(1, 1)));

            var lastMondayOfMay = new Recurrence { Type = RecurrenceType.YearNth, MonthOfYear = 5, OccurrenceInMonth = OccurrenceInMonth.Last, DaysOfWeek = DaysOfWeek.Monday, StartDateTime = D(1, 1) };
            Assert.Equal(new[] { D(5, 25), new DateTime(2027, 5, 31) }, Points(lastMondayOfMay, D(1, 1), 2));

            // Type None has no next point and returns null.
            Assert.Null(new Recurrence { Type = RecurrenceType.None }.GetNextPoint(D(1, 1)));
        }

        [Fact]
        public void WeekdayAndWeekendDailyModesSkipTheOtherDays()
        {
            var weekdays = new Recurrence { Type = RecurrenceType.Daily, DailyMode = RecurrenceDailyMode.WeekDays, StartDateTime = D(1, 9) };
            // The start, Friday D(1,9), is not after itself, so the points are the next Monday and
            // Tuesday.
            Assert.Equal(new[] { D(1, 12), D(1, 13) }, Points(weekdays, D(1, 9), 2));

            var weekend = new Recurrence { Type = RecurrenceType.Daily, DailyMode = RecurrenceDailyMode.WeekendDays, StartDateTime = D(1, 5) };
            // From Monday D(1,5) the next points are that week's Saturday and Sunday, then the
            // Saturday after.
            Assert.Equal(new[] { D(1, 10), D(1, 11), D(1, 17) }, Points(weekend, D(1, 5), 3));
        }

        [Fact]
        public void WeeklyWithSeveralDaysVisitsEachThenJumpsTheInterval()
        {
            var recurrence = new Recurrence { Type = RecurrenceType.Weekly, Interval = 3, DaysOfWeek = DaysOfWeek.Monday | DaysOfWeek.Friday, StartDateTime = D(1, 5) };

            // From Monday D(1,5) the same week's Friday comes first, and then the series jumps 3
            // weeks to Monday D(1,26), Friday D(1,30) and Monday D(2,16).
            Assert.Equal(new[] { D(1, 9), D(1, 26), D(1, 30), D(2, 16) }, Points(recurrence, D(1, 5), 4));
        }

        [Fact]
        public void EndModesLimitTheOccurrences()
        {
            var noEnd = new Recurrence { Type = RecurrenceType.Daily, StartDateTime = D(1, 5), EndDateTime = D(1, 6) };
            // Without an end mode EndDateTime does not stop the series, so points continue well
            // past it.
            Assert.Equal(D(3, 1), noEnd.GetNextPoint(D(2, 28)));

            var count = new Recurrence { Type = RecurrenceType.Daily, StartDateTime = D(1, 5), EndMode = RecurrenceEndMode.OccurrenceCount, OccurrenceCount = 3 };
            Assert.Equal(D(1, 7), count.GetNextPoint(D(1, 6)));
            // A count of 3 allows D(1,5), D(1,6) and D(1,7), and gives null after the third.
            Assert.Null(count.GetNextPoint(D(1, 7)));

            // The end date counts whole: an occurrence later that day is still in.
            var endDate = new Recurrence { Type = RecurrenceType.Hourly, Interval = 6, StartDateTime = D(1, 5), EndMode = RecurrenceEndMode.EndDate, EndDateTime = D(1, 6, 1) };
            Assert.Equal(D(1, 6, 18), endDate.GetNextPoint(D(1, 6, 12)));
            // With a step of 6 hours, 18:00 on the end day is the last point, and the next point,
            // at midnight, falls past the end.
            Assert.Null(endDate.GetNextPoint(D(1, 6, 18)));

            // Setting Interval to 0 in the initializer throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => new Recurrence { Interval = 0 });
        }

        [Fact]
        public void PeriodListLeavesOutDeletedAndChangedDatesAndAddsTheChanges()
        {
            var recurrence = new Recurrence { Type = RecurrenceType.Daily, StartDateTime = D(1, 5), EndDateTime = D(1, 5, 2) };
            var deleted = new IRecurrenceException[] { new Exception { Date = D(1, 6, 15) } };
            var changed = new IRecurrenceException[] { new Exception { Date = D(1, 7), OccurrenceStart = D(1, 7, 10), OccurrenceEnd = D(1, 7, 12) } };

            // A daily series lasting 2 hours, asked for from D(1,5) up to D(1,9). An occurrence
            // starting exactly at the range's end is not in the list.
            var periods = recurrence.GetPeriodList(D(1, 5), D(1, 9), changed, deleted);

            // The deleted entry carries 15:00 but still removes the 6th. The changed 7th is left
            // out of the regular order and appended after it with its own start and end.
            Assert.Equal(new[] { D(1, 5), D(1, 8), D(1, 7, 10) }, periods.Select(p => p.StartDateTime));
            Assert.Equal(new[] { D(1, 5, 2), D(1, 8, 2), D(1, 7, 12) }, periods.Select(p => p.EndDateTime));

            recurrence.StartDateTime = D(1, 5, 7, 30);
            recurrence.EndDateTime = D(1, 5, 8);
            periods = recurrence.GetPeriodList(D(1, 5), D(1, 9), changed, deleted);
            // The same dates are matched when the series starts at 07:30, so the deleted and
            // changed entries still apply.
            Assert.Equal(new[] { D(1, 5, 7, 30), D(1, 8, 7, 30), D(1, 7, 10) }, periods.Select(p => p.StartDateTime));
            // Type None with null lists gives an empty list.
            Assert.Empty(new Recurrence { Type = RecurrenceType.None }.GetPeriodList(D(1, 5), D(1, 9), null, null));
        }

        [Fact]
        public void PeriodListIsEmptyIsWorkedOutForShortStepsWithoutIterating()
        {
            var everySecondHour = new Recurrence { Type = RecurrenceType.Hourly, Interval = 2, StartDateTime = D(1, 5, 9) };
            // Points fall on every odd hour from D(1,5,9), so a window around 11:00 two days later
            // holds one.
            Assert.False(everySecondHour.PeriodListIsEmpty(D(1, 7, 10, 30), D(1, 7, 11, 30)));
            // The window between the 11:00 and 13:00 points, and a window before the start, hold
            // none.
            Assert.True(everySecondHour.PeriodListIsEmpty(D(1, 5, 11, 30), D(1, 5, 12, 30)));
            Assert.True(everySecondHour.PeriodListIsEmpty(D(1, 1, 10, 30), D(1, 1, 11, 30)));

            var everyTenMinutes = new Recurrence { Type = RecurrenceType.Minutes, Interval = 10, StartDateTime = D(1, 5, 9), EndMode = RecurrenceEndMode.EndDate, EndDateTime = D(1, 5, 10) };
            Assert.False(everyTenMinutes.PeriodListIsEmpty(D(1, 5, 9, 55), D(1, 5, 10, 5)));
            // The window around 10:00 holds that point, while a window from 10:15 to 10:25 counts
            // as empty.
            Assert.True(everyTenMinutes.PeriodListIsEmpty(D(1, 5, 10, 15), D(1, 5, 10, 25)));

            var everySecond = new Recurrence { Type = RecurrenceType.Seconds, Interval = 30, StartDateTime = D(1, 5, 9) };
            // A window that starts and ends strictly between two points 30 seconds apart counts as
            // empty.
            Assert.True(everySecond.PeriodListIsEmpty(D(1, 5, 9).AddSeconds(1), D(1, 5, 9).AddSeconds(29)));

            var daily = new Recurrence { Type = RecurrenceType.Daily, StartDateTime = D(1, 5, 9), EndDateTime = D(1, 5, 10) };
            // The whole day D(1,6) holds that day's 09:00 point.
            Assert.False(daily.PeriodListIsEmpty(D(1, 6), D(1, 7)));
        }

        private static DateTime[] Points(Recurrence recurrence, DateTime from, int count)
        {
            var points = new DateTime[count];
            for (var i = 0; i < count; i++)
            {
                // Value throws when the series ends early, so asking for more points than exist
                // fails the test.
                from = recurrence.GetNextPoint(from).Value;
                points[i] = from;
            }
            return points;
        }
    }
}
