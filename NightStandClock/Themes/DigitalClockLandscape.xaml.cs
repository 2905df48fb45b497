/*
 * Landscape digital clock face. Its only code passes info button clicks to BaseThemedClock as a
 * settings navigation request.
 */
using System.Windows;

namespace NightStandClock.Themes
{
    public partial class DigitalClockLandscape : BaseThemedClock
    {
        public DigitalClockLandscape()
        {
            InitializeComponent();
        }

        private void InfoButtonClick(object sender, RoutedEventArgs e)
        {
            RaiseNavigateSettingsEvent();
        }
    }
}
