/*
 * Landscape flip-clock theme: the constructor hooks an empty Loaded handler, and InfoButtonClick
 * calls the base class's RaiseNavigateSettingsEvent to pass the click on.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace NightStandClock.Themes
{
    public partial class FlipClockLandscape : BaseThemedClock
    {
        public FlipClockLandscape()
        {
            InitializeComponent();
            this.Loaded+=new RoutedEventHandler(FlipClockLandscapeLoaded);
        }

        void FlipClockLandscapeLoaded(object sender, RoutedEventArgs e)
        {
        }
        
         void InfoButtonClick(object sender, RoutedEventArgs e)
        {
            this.RaiseNavigateSettingsEvent();
        }
    }
}
