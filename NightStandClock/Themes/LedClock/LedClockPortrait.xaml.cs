/*
 * Portrait LED clock view built from its XAML. Clicking the info button is forwarded through
 * RaiseNavigateSettingsEvent to whatever NavigateSettings delegate the base holds.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace NightStandClock.Themes.LedClock
{
    public partial class LedClockPortrait : BaseThemedClock
    {
        public LedClockPortrait()
        {
            InitializeComponent();
            Loaded += LedClockPortrait_Loaded;
        }

        private void LedClockPortrait_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void InfoButtonClick(object sender, RoutedEventArgs e)
        {
            RaiseNavigateSettingsEvent();
        }
    }
}
