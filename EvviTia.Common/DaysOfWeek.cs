/*
 * Bit flags for days that combine with |. Each day has its own bit, from Sunday at 1 to Saturday
 * at 64, so All is 127 and WeekendDays is 65.
 */
using System;

namespace EvviTia.Common
{
    [FlagsAttribute]
    public enum DaysOfWeek
    {
        None = 0, Sunday = 1, Monday = 2, Tuesday = 4, Wednesday = 8, Thursday = 16, Friday = 32, Saturday = 64,
        All = Sunday | Monday | Tuesday | Wednesday | Thursday | Friday | Saturday,
        WeekDays = Monday | Tuesday | Wednesday | Thursday | Friday,
        WeekendDays = Sunday | Saturday,
    }
}
