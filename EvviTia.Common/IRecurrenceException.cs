/*
 * Read-only data for one recurrence exception: a date, plus an occurrence's start, end and
 * whole-day flag.
 */
using System;

namespace EvviTia.Common
{
    public interface IRecurrenceException
    {
        DateTime Date { get; }
        DateTime OccurrenceStart { get; }
        DateTime OccurrenceEnd { get; }
        Boolean OccurrenceWholeDay { get; }
    }
}
