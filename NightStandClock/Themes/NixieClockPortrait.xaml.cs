/*
 * Portrait nixie-tube clock view; its Loaded handler does nothing, and the info button hands taps
 * to RaiseNavigateSettingsEvent.
 */
using System.Windows;

namespace NightStandClock.Themes
{
    public partial class NixieClockPortrait
    {
        public NixieClockPortrait()
        {
            InitializeComponent();

            Loaded += NixieClockPortraitLoaded;
        }

        private void NixieClockPortraitLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void InfoButtonClick(object sender, RoutedEventArgs e)
        {
            RaiseNavigateSettingsEvent();
        }
    }
}
