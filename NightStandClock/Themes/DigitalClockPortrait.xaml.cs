/*
 * Portrait digital clock face. When it loads it starts a looping fog animation from its resources,
 * and its info button passes a settings request up to BaseThemedClock.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace NightStandClock.Themes
{
    public partial class DigitalClockPortrait : BaseThemedClock
    {
        public DigitalClockPortrait()
        {
            InitializeComponent();

            Loaded += DigitalClockPortraitLoaded;
        }

        private void DigitalClockPortraitLoaded(object sender, RoutedEventArgs e)
        {
            // If the resource is missing or is not a Storyboard, the face loads with no animation
            // and no error.
            var storyBoard = Resources["FogAnimationStoryboard"] as Storyboard;
            if (storyBoard != null)
            {
                storyBoard.Begin();
            }
        }

        /// <summary>
        /// Navigation is left to BaseThemedClock; this page only raises the request.
        /// </summary>
        private void InfoButtonClick(object sender, RoutedEventArgs e)
        {
            RaiseNavigateSettingsEvent();
        }
    }
}
