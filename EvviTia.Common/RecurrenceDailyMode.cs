/*
 * Daily recurrence options numbered from 0: Interval, then WeekDays, then WeekendDays.
 */
namespace EvviTia.Common
{
    public enum RecurrenceDailyMode
    {
        Interval = 0, WeekDays, WeekendDays,
    }
}
