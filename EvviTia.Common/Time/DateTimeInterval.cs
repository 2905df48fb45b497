/*
 * Holds a start and end date-time that may be reversed, with End before Start. Left and Right give
 * the bounds in order, while Duration and IsNegative keep the direction. Contains, IsIntersect and
 * Intersect treat both bounds as inclusive and give the same answer for an interval and its
 * Invert. The + and - operators shift both ends by the same step.
 */
using System;

namespace EvviTia.Common.Time
{
    public struct DateTimeInterval
    {
        public DateTime Start;
        public DateTime End;

        public DateTimeInterval(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public DateTime Left
        {
            get
            {
                return (End <= Start) ? End : Start;
            }
        }

        public DateTime Right
        {
            get
            {
                return (End <= Start) ? Start : End;
            }
        }

        public TimeSpan Duration
        {
            get
            {
                // The result is negative for a reversed interval: 10:00 to 9:00 gives minus one
                // hour.
                return End.Subtract(Start);
            }
        }

        public bool IsNegative
        {
            get
            {
                return End < Start;
            }
        }

        public DateTimeInterval Invert()
        {
            return new DateTimeInterval(End, Start);
        }

        public bool Contains(DateTime dateTime)
        {
            if (IsNegative)
            {
                return Start >= dateTime && dateTime >= End;
            }
            else
            {
                return Start <= dateTime && dateTime <= End;
            }
        }

        public Boolean IsIntersect(DateTimeInterval dateTimeInterval)
        {
            DateTime left = Left;
            DateTime right = Right;
            DateTime leftComparisonDateTime = dateTimeInterval.Left;
            DateTime rightComparisonDateTime = dateTimeInterval.Right;

            // Touching bounds count as intersecting, so [1,3] and [3,5] meet at 3.
            if (left > rightComparisonDateTime || right < leftComparisonDateTime) { return false; }
            else { return true; }
        }

        public DateTimeInterval? Intersect(DateTimeInterval dateTimeInterval)
        {
            DateTime left = Left;
            DateTime right = Right;
            DateTime leftComparisonDateTime = dateTimeInterval.Left;
            DateTime rightComparisonDateTime = dateTimeInterval.Right;

            // This swap makes the first pair the interval with the earlier left bound, so the
            // second pair must start inside it or after it.
            if (left > leftComparisonDateTime) { DateTime temp = left; left = leftComparisonDateTime; leftComparisonDateTime = temp; temp = right; right = rightComparisonDateTime; rightComparisonDateTime = temp; }
            if (right < leftComparisonDateTime) { return null; }
            // Trace [1,5] against [3,8]: 8 is past 5, so this branch is skipped and [3,5] is
            // returned. With [3,4] instead, the second interval lies wholly inside and is returned
            // as it is. The result is never reversed.
            if (rightComparisonDateTime <= right) { return new DateTimeInterval(leftComparisonDateTime, rightComparisonDateTime); }
            return new DateTimeInterval(leftComparisonDateTime, right);
        }

        public static DateTimeInterval operator +(DateTimeInterval a, TimeSpan step)
        {
            // A struct parameter is a copy, so changing a only alters the value that is returned.
            a.Start = a.Start + step;
            a.End = a.End + step;
            return a;
        }

        public static DateTimeInterval operator -(DateTimeInterval a, TimeSpan step)
        {
            a.Start = a.Start - step;
            a.End = a.End - step;
            return a;
        }

        public override string ToString()
        {
            return Start.ToString() + " - " + End.ToString();
        }
    }
}
