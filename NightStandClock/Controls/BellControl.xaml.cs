/*
 * Code-behind for a control whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace NightStandClock.Controls
{
    public partial class BellControl
    {
        public BellControl()
        {
            InitializeComponent();
        }
    }
}
