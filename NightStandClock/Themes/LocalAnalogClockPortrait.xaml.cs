/*
 * Portrait analog clock view built from its XAML. Clicking the info button raises the settings
 * navigation through RaiseNavigateSettingsEvent, which does nothing when no NavigateSettings
 * delegate is assigned.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace NightStandClock.Themes
{
    public partial class LocalAnalogClockPortrait : BaseThemedClock
    {
        // Constructor
        public LocalAnalogClockPortrait()
        {
            InitializeComponent();

            Loaded += LocalAnalogClockPortraitLoaded;
        }

        private void LocalAnalogClockPortraitLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void InfoButtonClick(object sender, RoutedEventArgs e)
        {
            RaiseNavigateSettingsEvent();
        }
    }
}
