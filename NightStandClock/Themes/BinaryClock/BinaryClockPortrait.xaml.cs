/*
 * Portrait binary clock face. Its only code passes info button clicks to BaseThemedClock as a
 * settings navigation request.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Resources;

namespace NightStandClock.Themes.BinaryClock
{
    public partial class BinaryClockPortrait : BaseThemedClock
    {
        public BinaryClockPortrait()
        {
            InitializeComponent();
        }

        private void InfoButtonClick(object sender, RoutedEventArgs e)
        {
            RaiseNavigateSettingsEvent();
        }
    }
}
