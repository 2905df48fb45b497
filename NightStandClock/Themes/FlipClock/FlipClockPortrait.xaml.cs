/*
 * Portrait flip clock face on BaseThemedClock. Its only behavior is passing the info button click
 * up as a settings navigation request; its Loaded handler does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Resources;

namespace NightStandClock.Themes.FlipClock
{
    public partial class FlipClockPortrait : BaseThemedClock
    {
        public FlipClockPortrait()
        {
            InitializeComponent();

            Loaded += FlipClockPortraitLoaded;
        }

        private void FlipClockPortraitLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void InfoButtonClick(object sender, RoutedEventArgs e)
        {
            RaiseNavigateSettingsEvent();
        }
    }
}
