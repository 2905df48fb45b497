/*
 * AlarmToggleSwitch is a ToggleSwitch that adds two bindable strings, CommentText and AlarmName.
 * Once loaded, it looks for an element named ActionButton and, if it finds one, shows a message
 * box when that button is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Controls.Primitives;

namespace NightStandClock.Controls
{
    public class AlarmToggleSwitch : ToggleSwitch
    {
        /// <summary>
        /// These are registered with no default metadata, so both properties read as null until
        /// they are set or bound.
        /// </summary>
        public static readonly DependencyProperty CommentTextProperty = DependencyProperty.Register(
            "CommentText", typeof(string), typeof(AlarmToggleSwitch), null);

        public static readonly DependencyProperty AlarmNameProperty = DependencyProperty.Register(
            "AlarmName", typeof(string), typeof(AlarmToggleSwitch), null);

        public string CommentText
        {
            get
            {
                return (string)GetValue(CommentTextProperty);
            }
            set
            {
                SetValue(CommentTextProperty, value);
            }
        }

        public string AlarmName
        {
            get
            {
                return (string)GetValue(AlarmNameProperty);
            }
            set
            {
                SetValue(AlarmNameProperty, value);
            }
        }

        public AlarmToggleSwitch()
        {
            Loaded += AlarmToggleSwitchLoaded;
        }

        /// <summary>
        /// The lookup waits for Loaded so that the named element exists. If nothing named
        /// ActionButton is found, no click handler is attached.
        /// </summary>
        private void AlarmToggleSwitchLoaded(object sender, RoutedEventArgs e)
        {
            Button actionButton = (this.FindName("ActionButton") as Button);
            if (actionButton != null)
            {
                actionButton.Click -= ActionButtonClick;
                actionButton.Click += ActionButtonClick;
            }
        }

        private void ActionButtonClick(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Message");
        }
    }
}
