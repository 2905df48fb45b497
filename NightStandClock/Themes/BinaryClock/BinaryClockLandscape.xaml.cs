/*
 * Landscape binary clock view whose info button forwards its click through
 * RaiseNavigateSettingsEvent to any NavigateSettings delegate held by the base.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace NightStandClock.Themes.BinaryClock
{
    public partial class BinaryClockLandscape : BaseThemedClock
    {
        public BinaryClockLandscape()
        {
            InitializeComponent();
        }

        private void InfoButtonClick(object sender, RoutedEventArgs e)
        {
            RaiseNavigateSettingsEvent();
        }
    }
}
