/*
 * Recurrence end options numbered from 0: no end, an occurrence count, or an end date.
 */
namespace EvviTia.Common
{
    public enum RecurrenceEndMode
    {
        NoEnd = 0, OccurrenceCount, EndDate, 
    }
}
