/*
 * Recurrence unit codes with fixed values 0 to 9, running from None through Seconds and Minutes up
 * to YearNth.
 */
namespace EvviTia.Common
{
    public enum RecurrenceType
    {
        None = 0,
        Seconds = 1,
        Minutes = 2,
        Hourly = 3,
        Daily = 4,
        Weekly = 5,
        Monthly = 6,
        MontNth = 7,
        Yearly = 8,
        YearNth = 9
    }
}
