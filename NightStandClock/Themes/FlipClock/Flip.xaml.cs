/*
 * One card of the flip clock. Value is a dependency property, so a face binds the hours, minutes
 * or seconds to it; each new value is shown on the card.
 */
using System.Windows;
using System.Windows.Controls;

namespace NightStandClock.Themes.FlipClock
{
    public partial class Flip : UserControl
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(Flip), new PropertyMetadata(null, ValuePropertyChanged));

        public Flip()
        {
            InitializeComponent();
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void ValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((Flip)sender).cardText.Text = (string)e.NewValue;
        }
    }
}
