/*
 * Holds a start and end date-time and sorts periods by start, then by end, so that Array.Sort or
 * List.Sort orders them in time.
 */
using System;

namespace EvviTia.Common
{
    public class Period : IComparable
    {
        public DateTime StartDateTime = DateTime.MinValue;
        public DateTime EndDateTime = DateTime.MinValue;
        public Period() {}
        public Period(DateTime startDateTime, DateTime endDateTime) {
            StartDateTime = startDateTime;
            EndDateTime = endDateTime;
        }
        public int CompareTo(object obj) {
            // A null argument sorts before any period. Example: 9:00–10:00 comes before
            // 9:00–11:00, because the starts tie and the earlier end wins.
            if (obj == null) return 1;
            if (!(obj is Period)) return 0;
            Period another = (Period)obj;
            if (StartDateTime < another.StartDateTime) return -1;
            if (StartDateTime > another.StartDateTime) return +1;
            if (EndDateTime < another.EndDateTime) return -1;
            if (EndDateTime > another.EndDateTime) return +1;
            return 0;
        }
        
    }
}
