/*
 * EvviTia.Common time helpers: Period order, DateTimeInterval, the point grids and DivRem.
 */
using System;
using System.Linq;
using EvviTia.Common;
using EvviTia.Common.Time;
using Xunit;

namespace NightStandClock.Tests
{
    public class TimeTests
    {
        /// <summary>
        /// Every instant in these tests falls on one fixed day, so only the hour and minute given
        /// here tell two times apart.
        /// </summary>
        private static DateTime T(int hour, int minute = 0)
        {
            return new DateTime(2026, 1, 5, hour, minute, 0);
        }

        [Fact]
        public void PeriodsSortByStartThenByEndWithNullFirst()
        {
            // Array.Sort on an object array orders through each Period's CompareTo: starts ascend,
            // and the two 09:00 starts are ordered by their ends, which gives (8,12), (9,10),
            // (9,11).
            var periods = new object[] { new Period(T(9), T(11)), new Period(T(8), T(12)), new Period(T(9), T(10)) };
            Array.Sort(periods);

            Assert.Equal(new[] { T(8), T(9), T(9) }, periods.Cast<Period>().Select(p => p.StartDateTime));
            Assert.Equal(new[] { T(12), T(10), T(11) }, periods.Cast<Period>().Select(p => p.EndDateTime));
            // A null sorts before any Period because CompareTo returns 1 against it, while an
            // object of another type compares as equal (0).
            Assert.Equal(1, new Period(T(9), T(10)).CompareTo(null));
            Assert.Equal(0, new Period(T(9), T(10)).CompareTo("not a period"));
        }

        [Fact]
        public void ReversedIntervalKeepsItsDirectionButOrdersItsBounds()
        {
            // The bounds are given backwards (10:00 to 09:00), yet Contains checks against the
            // ordered span 09:00–10:00 with both ends included, so 10:01 falls outside.
            var reversed = new DateTimeInterval(T(10), T(9));

            Assert.True(reversed.Contains(T(9, 30)));
            Assert.True(reversed.Contains(T(9)));
            Assert.False(reversed.Contains(T(10, 1)));
            // Shifting by an hour moves both ends and keeps the reversed order, and Invert swaps
            // the ends into forward order.
            Assert.Equal(new DateTimeInterval(T(11), T(10)), reversed + TimeSpan.FromHours(1));
            Assert.Equal(new DateTimeInterval(T(9), T(10)), reversed.Invert());
        }

        [Fact]
        public void IntervalsMeetAtTouchingBoundsAndIntersectInOrder()
        {
            var first = new DateTimeInterval(T(1), T(5));

            // Intervals that only touch at 05:00 count as intersecting, while a one-hour gap does
            // not.
            Assert.True(first.IsIntersect(new DateTimeInterval(T(5), T(8))));
            Assert.False(first.IsIntersect(new DateTimeInterval(T(6), T(8))));
            // The reversed argument (08:00 to 03:00) is ordered to 03:00–08:00 before clipping, so
            // the overlap with 01:00–05:00 is 03:00–05:00.
            Assert.Equal(new DateTimeInterval(T(3), T(5)), first.Intersect(new DateTimeInterval(T(8), T(3))));
            Assert.Equal(new DateTimeInterval(T(3), T(4)), first.Intersect(new DateTimeInterval(T(3), T(4))));
            Assert.Equal(new DateTimeInterval(T(3), T(5)), new DateTimeInterval(T(3), T(8)).Intersect(first));
            // Touching bounds give a zero-length intersection, and disjoint intervals give null
            // rather than an empty interval.
            Assert.Equal(new DateTimeInterval(T(5), T(5)), first.Intersect(new DateTimeInterval(T(5), T(8))));
            Assert.Null(first.Intersect(new DateTimeInterval(T(6), T(8))));
        }

        [Fact]
        public void GridPointsLieEveryStepBeforeAndAfterTheZeroPoint()
        {
            // The grid has its zero point at 10:00, and its negative step is reported as positive
            // 15 minutes, so points lie every quarter hour on both sides.
            var grid = new TimeSpanPeriodPoints(T(10), TimeSpan.FromMinutes(-15));

            Assert.Equal(TimeSpan.FromMinutes(15), grid.Step);
            // From 10:20 the nearest later point is 10:30 and the nearest earlier is 10:15; before
            // the zero point, 09:50 lies between 09:45 and 10:00, and 09:30 is a point itself, so
            // it is returned unchanged.
            Assert.Equal(T(10, 30), grid.GetMaxRightTimePoint(T(10, 20)));
            Assert.Equal(T(10, 15), grid.GetMaxLeftTimePoint(T(10, 20)));
            Assert.Equal(T(10), grid.GetMaxRightTimePoint(T(9, 50)));
            Assert.Equal(T(9, 45), grid.GetMaxLeftTimePoint(T(9, 50)));
            Assert.Equal(T(9, 30), grid.GetMaxRightTimePoint(T(9, 30)));
            // A reversed query of 10:20 back to 09:40 still yields its points in ascending order.
            Assert.Equal(new[] { T(9, 45), T(10), T(10, 15) }, grid.GetTimePoints(new DateTimeInterval(T(10, 20), T(9, 40))));
            Assert.True(grid.ContainsPoints(new DateTimeInterval(T(9, 44), T(9, 46))));
            Assert.False(grid.ContainsPoints(new DateTimeInterval(T(9, 46), T(9, 59))));
            // A zero step is rejected because points a zero distance apart cannot form a grid.
            Assert.Throws<ArgumentException>(() => grid.Step = TimeSpan.Zero);
        }

        [Fact]
        public void FixedIntervalClipsTheQueryBeforeAskingItsSource()
        {
            var grid = new TimeSpanPeriodPoints(T(0), TimeSpan.FromHours(1));
            // An hourly grid from midnight, restricted to 09:00–11:00.
            var fixedPoints = new IntervalFixedTimePoints(grid, new DateTimeInterval(T(9), T(11)));

            // The 06:00–20:00 query is clipped to 09:00–11:00 before the grid is asked, so both
            // bounds appear as points and nothing outside them does.
            Assert.Equal(new[] { T(9), T(10), T(11) }, fixedPoints.GetTimePoints(new DateTimeInterval(T(6), T(20))));
            Assert.False(fixedPoints.ContainsPoints(new DateTimeInterval(T(12), T(20))));
            Assert.Empty(fixedPoints.GetTimePoints(new DateTimeInterval(T(12), T(20))));
        }

        [Fact]
        public void DivRemRoundsTowardZeroAndTheRemainderKeepsTheSignOfTheDividend()
        {
            // Division truncates toward zero: -7 / 2 gives -3 with remainder -1, not -4 with
            // remainder 1, and the TimeSpan form does the same, so -50 min / 20 min gives -2 with
            // -10 min left.
            long remainder;
            Assert.Equal(-3, MathEx.DivRem(-7, 2, out remainder));
            Assert.Equal(-1, remainder);

            TimeSpan rest;
            Assert.Equal(-2, TimeSpanExtender.DivRem(TimeSpan.FromMinutes(-50), TimeSpan.FromMinutes(20), out rest));
            Assert.Equal(TimeSpan.FromMinutes(-10), rest);
        }
    }
}
