/*
 * Landscape analog clock view that starts the LightAnimationStoryboard resource once loaded and
 * hands info-button taps to RaiseNavigateSettingsEvent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Phone.Controls;

namespace NightStandClock.Themes
{
    public partial class AnalogClockLandscape
    {
        public AnalogClockLandscape()
        {
            InitializeComponent();

            Loaded += AnalogClockLandscapeLoaded;
        }

        private void AnalogClockLandscapeLoaded(object sender, RoutedEventArgs e)
        {
            // The as-cast and null check skip starting the animation when the entry is not a
            // Storyboard.
            var storyBoard = Resources["LightAnimationStoryboard"] as System.Windows.Media.Animation.Storyboard;

            if (storyBoard != null)
            {
                storyBoard.Begin();
            }
        }

        private void InfoButtonClick(object sender, RoutedEventArgs e)
        {
            RaiseNavigateSettingsEvent();
        }
    }
}
