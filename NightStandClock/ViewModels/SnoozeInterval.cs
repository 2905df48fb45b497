/*
 * Pairs a title with an integer interval; ToString returns the title.
 */
namespace NightStandClock.ViewModels
{
    public class SnoozeInterval
    {
        public string Title { get; set; }

        public int Interval { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }
}
