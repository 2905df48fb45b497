/*
 * Pairs a display title with a ClockThemes value for a theme list.
 */
namespace NightStandClock
{
    public class ClockThemeView
    {
        public string Title { get; set; }

        public ClockThemes Theme { get; set; }
    }
}
