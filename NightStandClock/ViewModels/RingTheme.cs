/*
 * Pairs a title with a file name; ToString returns the title.
 */
namespace NightStandClock.ViewModels
{
    public class RingTheme
    {
        public string Title { get; set; }

        public string FileName { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }
}
