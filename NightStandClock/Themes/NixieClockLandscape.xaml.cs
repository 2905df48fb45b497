/*
 * Landscape nixie clock face on BaseThemedClock. The only behavior it adds is turning an info
 * button click into the base class's settings navigation request.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace NightStandClock.Themes
{
    public partial class NixieClockLandscape : BaseThemedClock
    {
        public NixieClockLandscape()
        {
            InitializeComponent();

            Loaded += NixieClockLandscapeLoaded;
        }

        private void NixieClockLandscapeLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void InfoButtonClick(object sender, RoutedEventArgs e)
        {
            RaiseNavigateSettingsEvent();
        }
    }
}
