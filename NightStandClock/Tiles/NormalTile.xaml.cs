/*
 * Code-behind for the NormalTile user control; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace NightStandClock.Tiles
{
    public partial class NormalTile : UserControl
    {
        public NormalTile()
        {
            InitializeComponent();
        }
    }
}
