/*
 * Contract for sources of time points: whether an interval holds any points, and the list of those
 * points.
 */
using System;
using System.Collections.Generic;

namespace EvviTia.Common.Time
{
    public interface IDateTimePoints
    {
        Boolean ContainsPoints(DateTimeInterval dateTimeInterval);
        List<DateTime> GetTimePoints(DateTimeInterval dateTimeInterval);
    }
}
