using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NightStandClock.ViewModels;

namespace NightStandClock.Tiles
{
    public partial class NormalTileBack
    {
        public NormalTileBack()
        {
            InitializeComponent();

            // The alarm data is read once, when the tile is built; SaveTile builds a new instance
            // on each deactivation.
            SetAlarmData();
        }

        private void SetAlarmData()
        {
            Alarm alarm = GetFirstTomorrowAlarm();

            if (alarm == null)
            {
                alarmStackPanel.Visibility = Visibility.Collapsed;
                restStackPanel.Visibility = Visibility.Visible;
            }
            else
            {
                // "HH" is the 24-hour format, so 07:30 and 19:30 can be told apart.
                alarmTime.Text = alarm.AlarmTime.ToString("HH:mm");

                alarmStackPanel.Visibility = Visibility.Visible;
                restStackPanel.Visibility = Visibility.Collapsed;
            }
        }

        private Alarm GetFirstTomorrowAlarm()
        {
            // An alarm with no recurring days counts as firing tomorrow; recurring ones count only
            // when tomorrow's weekday is among their days.
            var validAlarmsTomorrow =
                App.ViewModel.Alarms.Where(a => a.IsEnabled)
                    .Where(a => a.RecurringDays.Count == 0 ||
                           (a.RecurringDays.Any(day => day == DateTime.Today.AddDays(1).DayOfWeek)))
                    .OrderBy(a => a.AlarmTime.Hour)
                    .ThenBy(a => a.AlarmTime.Minute);

            return validAlarmsTomorrow.FirstOrDefault();
        }
    }
}
