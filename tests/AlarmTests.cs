/*
 * Alarms on the phone: ringing at their minute, snooze and stop, one-shot alarms, the phone's
 * scheduler on leaving and on the next start, and the Start tile.
 */
using System;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using NightStandClock.ViewModels;
using WindowsPhone;
using Xunit;

namespace NightStandClock.Tests
{
    public class AlarmTests
    {
        /// <summary>
        /// Gives the weekday name in the current culture, to be passed as the days argument when
        /// adding an alarm for a given date.
        /// </summary>
        private static string DayName(DateTime date)
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(date.DayOfWeek);
        }

        private static void WaitUntil(DateTime moment)
        {
            // Phone.Wait takes seconds. Math.Max turns a moment already past into a wait of zero
            // rather than a negative one.
            Phone.Wait(Math.Max(0, (moment - DateTime.Now).TotalSeconds));
        }

        [Fact]
        public void AlarmRingsAtItsMinuteSnoozesForItsIntervalAndStops()
        {
            using (var phone = new PhoneSession())
            {
                phone.StartPastTrial();
                Phone.Tap("infoButton");
                PhoneSession.AwayFromMinuteTurn();
                var minute = DateTime.Now.AddMinutes(1);
                // Drops the seconds, so the alarm lands on the next whole minute: at 14:37:20,
                // AddMinutes gives 14:38:20 and this line gives 14:38:00.
                minute = minute.Date.AddHours(minute.Hour).AddMinutes(minute.Minute);
                PhoneSession.AddAlarm(minute.ToString("HH:mm"), null, "nap");
                PhoneSession.AddAlarm(minute.ToString("HH:mm"), DayName(minute.AddDays(1)), "tomorrow");
                PhoneSession.AddAlarm(minute.ToString("HH:mm"), null, "once", "never");
                Phone.Back();

                // Checking six seconds past the minute gives the alarm time to fire before the
                // screen is read.
                WaitUntil(minute.AddSeconds(6));
                Assert.Equal("ONCE", phone.Shown("AlarmNameTextBlock"));
                Assert.Contains("sound plays Classic.wav (looped)", Phone.Record);
                // Both one-shot alarms switch off once they ring. The alarm set for tomorrow's
                // weekday stays enabled and does not play today.
                Assert.Equal(new[] { false, true, false }, App.ViewModel.Alarms.Select(a => a.IsEnabled));
                Assert.Equal(new[] { true, false, true }, App.ViewModel.Alarms.Select(a => a.IsPlaying));

                Phone.Tap("SNOOZE");
                Assert.DoesNotContain("#alarmGrid", phone.Screen);
                Assert.Equal("sound stops Classic.wav", Phone.Record.Last());

                // After the snooze, nothing is back one minute on, but the nap alarm rings again
                // two minutes on.
                WaitUntil(minute.AddMinutes(1).AddSeconds(6));
                Assert.DoesNotContain("#alarmGrid", phone.Screen);
                WaitUntil(minute.AddMinutes(2).AddSeconds(6));
                Assert.Equal("NAP", phone.Shown("AlarmNameTextBlock"));

                Phone.Tap("STOP");
                Assert.DoesNotContain("#alarmGrid", phone.Screen);
                Assert.Equal("sound stops Classic.wav", Phone.Record.Last());
                Assert.Equal(0, App.ViewModel.Alarms[0].SnoozeCount);
            }
        }

        [Fact]
        public void LeavingSchedulesEachEnabledAlarmAndTheNextStartRemovesThem()
        {
            using (var phone = new PhoneSession())
            {
                phone.StartPastTrial();
                Phone.Tap("infoButton");
                // Four alarms are added, and the last is switched off by tapping its time, so 4
                // schedules are expected: one daily, one one-shot, and two for the
                // Monday/Wednesday alarm, with none for the disabled one.
                PhoneSession.AddAlarm("07:00", "Monday,Tuesday,Wednesday,Thursday,Friday,Saturday,Sunday", "daily");
                PhoneSession.AddAlarm("08:00", null, "once");
                PhoneSession.AddAlarm("09:00", "Monday,Wednesday", "gym");
                PhoneSession.AddAlarm("10:00", null, "off");
                Phone.Tap("10:00");
                var ids = App.ViewModel.Alarms.Select(a => a.Id.ToString()).ToArray();
                Phone.Back();
                Phone.Deactivate();

                var scheduled = Phone.Scheduled();
                Assert.Equal(4, scheduled.Count);
                Assert.Contains(scheduled, s => s.StartsWith(ids[0] + ": ") && s.Contains(" 07:00 Daily \"daily\" /Sounds/Classic.wav"));
                Assert.Contains(scheduled, s => s.StartsWith(ids[1] + ": ") && s.Contains(" 08:00 None \"once\""));
                // An alarm on several chosen days is scheduled once per day, with the day's
                // DayOfWeek number appended (Monday 1, Wednesday 3).
                Assert.Contains(scheduled, s => s.StartsWith(ids[2] + "-day1: ") && s.Contains(" 09:00 Weekly"));
                Assert.Contains(scheduled, s => s.StartsWith(ids[2] + "-day3: ") && s.Contains(" 09:00 Weekly"));

                Phone.Activate();
                Phone.Stop();
                // A fresh start after a stop must clear every schedule left by the previous
                // session.
                phone.Start();
                Assert.Empty(Phone.Scheduled());
            }
        }

        [Fact]
        public void OneShotAlarmAlreadyPastIsSwitchedOffOnLoad()
        {
            using (var phone = new PhoneSession())
            {
                var settings = IsolatedStorageSettings.ApplicationSettings;
                var yesterday = DateTime.Today.AddDays(-1);
                settings["Alarms"] = new[]
                {
                    new Alarm { Name = "past", IsEnabled = true, AlarmTime = yesterday.AddHours(7), SaveDate = yesterday.AddHours(23), RecurringDays = new System.Collections.Generic.List<DayOfWeek>() },
                    new Alarm { Name = "weekly", IsEnabled = true, AlarmTime = yesterday.AddHours(7), SaveDate = yesterday.AddHours(23), RecurringDays = new System.Collections.Generic.List<DayOfWeek> { DayOfWeek.Monday } },
                    new Alarm { Name = "ahead", IsEnabled = true, AlarmTime = yesterday.AddHours(23).AddMinutes(59), SaveDate = DateTime.Now, RecurringDays = new System.Collections.Generic.List<DayOfWeek>() }
                };
                settings.Save();

                phone.StartPastTrial();

                // The third alarm's time is yesterday 23:59, but it was saved just now. It stays
                // enabled only while today's clock is before 23:59, so it is true at 10:00 and
                // false at 23:59:30.
                Assert.Equal(new[] { false, true, DateTime.Now.TimeOfDay < new TimeSpan(23, 59, 0) }, App.ViewModel.Alarms.Select(a => a.IsEnabled));
            }
        }

        [Fact]
        public void TileShowsTomorrowsFirstAlarmBehindOrTheRestPanel()
        {
            using (var phone = new PhoneSession())
            {
                phone.StartPastTrial();
                Phone.Deactivate();
                Assert.Contains("NormalTile", Phone.Tile());
                Assert.Contains("\"no alarm tomorrow\"", Phone.Tile());
                Phone.Activate();

                Phone.Tap("infoButton");
                PhoneSession.AddAlarm("06:30", DayName(DateTime.Today.AddDays(1)), "first");
                // 05:15 is earlier than 06:30 but falls on the day after tomorrow, so the tile
                // must show 06:30.
                PhoneSession.AddAlarm("05:15", DayName(DateTime.Today.AddDays(2)), "not tomorrow");
                PhoneSession.AddAlarm("08:00", null, "once");
                Phone.Deactivate();

                var tile = Phone.Tile();
                Assert.Contains("TextBlock #alarmTime \"06:30\"", tile);
                Assert.DoesNotContain("no alarm tomorrow", tile);
            }
        }

        [Fact]
        public void InvertedTileInFrontAndABlankBackWithoutLiveTile()
        {
            using (var phone = new PhoneSession())
            {
                phone.StartPastTrial();
                Phone.Tap("infoButton");
                Phone.SwipeToPivot("general");
                // Each tap flips a setting, turning on the inverted tile and turning off the live
                // tile.
                Phone.Tap("use inverted tile");
                Phone.Tap("use live tile");
                Phone.Deactivate();

                var tile = Phone.Tile();
                Assert.Contains("ContrastTile", tile);
                // Removing carriage returns lets the check hold whatever line endings the tile
                // text uses. An empty back shows as nothing after "tile back:".
                Assert.EndsWith("tile back:\n", tile.Replace("\r", string.Empty));
            }
        }
    }
}
