/*
 * Portrait analog clock face. Its only code passes info button clicks to BaseThemedClock as a
 * settings navigation request.
 */
using System.Windows;

namespace NightStandClock.Themes
{
    public partial class AnalogClockPortrait : BaseThemedClock
    {
        public AnalogClockPortrait()
        {
            InitializeComponent();
        }

        private void InfoButtonClick(object sender, RoutedEventArgs e)
        {
            RaiseNavigateSettingsEvent();
        }
    }
}
