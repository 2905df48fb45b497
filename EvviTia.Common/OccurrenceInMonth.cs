/*
 * Ordinal position of an occurrence within a month, numbered 1 to 5 with Last as 5.
 */
namespace EvviTia.Common
{
    public enum OccurrenceInMonth
    {
        First = 1, Second, Third, Fourth, Last
    }
}
