/*
 * Code-behind for a UserControl that only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace NightStandClock.Tiles
{
    public partial class ContrastTile : UserControl
    {
        public ContrastTile()
        {
            InitializeComponent();
        }
    }
}
