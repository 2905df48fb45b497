/*
 * The settings page: toggles and theme, the alarm list, adding, editing and deleting alarms, all
 * kept across restarts, and the about item's tasks.
 */
using System;
using System.IO;
using System.Linq;
using WindowsPhone;
using Xunit;

namespace NightStandClock.Tests
{
    /// <summary>
    /// Drives the settings page through the phone: the general toggles and the theme picker, which
    /// take effect on the face after Back. It also covers the alarm edit page for new and existing
    /// alarms and deleting them. Other tests check that alarms, their switches and the 24-hour
    /// toggle come back after the app is closed and started again on the same session storage, and
    /// that the about pivot hides the app bar and each of its buttons launches its task.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void TogglesChangeTheFaceOnComingBack()
        {
            using (var phone = new PhoneSession())
            {
                phone.StartPastTrial();
                // By default the seconds are hidden and the date shows as "dddd, d MMMM" in the
                // current culture.
                Assert.DoesNotContain("secondsLed", phone.Screen);
                Assert.Contains("TextBlock #date \"" + DateTime.Now.ToString("dddd, d MMMM") + "\"", phone.Screen);
                Phone.Tap("infoButton");
                Assert.StartsWith("SettingsPage", phone.Screen);
                Phone.SwipeToPivot("general");
                Phone.Tap("24 hour clock");
                Phone.Tap("show seconds");
                Phone.Tap("show day of week");
                Phone.Back();

                PhoneSession.FaceTicked();
                // After the 24 hour toggle the hours use "HH", so 14:05 shows 14 where the default
                // shows 02.
                Assert.Equal(DateTime.Now.ToString("HH"), phone.Shown("hoursLed"));
                // Both seconds are read within the same Phone.Invoke call and compared with each
                // other rather than with DateTime.Now.
                var seconds = Phone.Invoke(() => new[] { App.ViewModel.ThemeViewModel.Seconds, phone.Shown("secondsLed") });
                Assert.Equal(seconds[0], seconds[1]);
                // Tapping the day of week toggle removes the date line from the face.
                Assert.DoesNotContain("#date", phone.Screen);
            }
        }

        [Fact]
        public void AnotherThemeChangesTheFace()
        {
            using (var phone = new PhoneSession())
            {
                phone.StartPastTrial();
                Phone.Tap("infoButton");
                Phone.SwipeToPivot("general");
                Phone.Choose("themePicker", "Nixie Clock");
                // The picker shows its header in quotes and the chosen item in brackets.
                Assert.Contains("RadListPicker #themePicker \"change theme\" [Nixie Clock]", phone.Screen);
                Phone.Back();

                Assert.Contains("NixieClockPortrait", phone.Screen);
            }
        }

        [Fact]
        public void NewAlarmStartsAtSevenAndIsListedOnWithItsSummary()
        {
            using (var phone = new PhoneSession())
            {
                phone.StartPastTrial();
                Phone.Tap("infoButton");
                Phone.AppBar("add alarm");
                Assert.Equal("new", phone.Shown("PageTitle"));
                // A new alarm starts at 07:00 with the name "wake up".
                Assert.Contains("[07:00]", phone.Screen);
                Assert.Equal("wake up", phone.Shown("nameTextBox"));

                Phone.Choose("TimePicker", "06:45");
                Phone.Choose("DaysPicker", "Monday,Friday");
                // Two days are listed by name in lower case, while all five weekdays together
                // collapse to "Weekdays".
                Assert.Contains("#DaysPicker \"repeats\" [monday, friday]", phone.Screen);
                Phone.Choose("DaysPicker", "Monday,Tuesday,Wednesday,Thursday,Friday");
                Assert.Contains("#DaysPicker \"repeats\" [Weekdays]", phone.Screen);
                Phone.Choose("snoozePicker", "10 minutes");
                Phone.Choose("soundPicker", "Cuckoo");
                Phone.Type("nameTextBox", "gym");
                Phone.AppBar("save");

                Assert.Contains("AlarmToggleSwitch \"06:45\" CommentText \"Weekdays\" AlarmName \"gym\" [on]", phone.Screen);
                var alarm = App.ViewModel.Alarms.Single();
                // The "10 minutes" choice is stored as the number 10, and the sound by its name.
                Assert.Equal(10, alarm.SnoozeInterval);
                Assert.Equal("Cuckoo", alarm.AlarmFileName);
            }
        }

        [Fact]
        public void EditingShowsTheAlarmAndDeleteRemovesIt()
        {
            using (var phone = new PhoneSession())
            {
                phone.StartPastTrial();
                Phone.Tap("infoButton");
                PhoneSession.AddAlarm("05:10", "Sunday", "run");
                Phone.Tap("edit");

                Assert.Equal("edit", phone.Shown("PageTitle"));
                Assert.Contains("[05:10]", phone.Screen);
                Assert.Contains("[sunday]", phone.Screen);
                Assert.Equal("run", phone.Shown("nameTextBox"));
                // Only the edit page offers delete, next to save.
                Assert.Contains("app bar: save | delete", phone.Screen);

                Phone.AppBar("delete");
                Assert.StartsWith("SettingsPage", phone.Screen);
                Assert.DoesNotContain("AlarmToggleSwitch", phone.Screen);
                // Deleting the only alarm also turns off the alarm flag on the theme's view model.
                Assert.False(App.ViewModel.ThemeViewModel.IsAlarmEnabled);
            }
        }

        [Fact]
        public void AlarmsAndTheirSwitchesAreKeptAcrossRestarts()
        {
            using (var phone = new PhoneSession())
            {
                phone.StartPastTrial();
                Phone.Tap("infoButton");
                PhoneSession.AddAlarm("07:00", "Saturday", null);
                PhoneSession.AddAlarm("08:00", "Sunday", "late");
                // Tapping the listed 08:00 alarm turns its switch off, which is checked after the
                // restart.
                Phone.Tap("08:00");
                Phone.SwipeToPivot("general");
                Phone.Tap("24 hour clock");
                Phone.Back();
                Phone.Back();
                // The second Back, from the face, ends the app, and the settings have then been
                // written as a file in this session's storage.
                Assert.False(Phone.IsRunning);
                Assert.True(File.Exists(Path.Combine(phone.Storage, "ApplicationSettings.xml")));
                // A start that fails before the settings are read leaves them as they were.
                Assert.ThrowsAny<Exception>(() => phone.Start(() => { new App(); throw new InvalidOperationException("XAML"); }));

                phone.StartPastTrial();
                PhoneSession.FaceTicked();
                // The 24-hour toggle set before closing still applies to the face.
                Assert.Equal(DateTime.Now.ToString("HH"), phone.Shown("hoursLed"));
                Phone.Tap("infoButton");
                // The alarm saved with no name is listed with the default "wake up".
                Assert.Contains("AlarmToggleSwitch \"07:00\" CommentText \"saturday\" AlarmName \"wake up\" [on]", phone.Screen);
                Assert.Contains("AlarmToggleSwitch \"08:00\" CommentText \"sunday\" AlarmName \"late\" [off]", phone.Screen);
            }
        }

        [Fact]
        public void AddAlarmIsOfferedOnTheAlarmItemOnlyAndAboutButtonsOpenTheirTasks()
        {
            using (var phone = new PhoneSession())
            {
                phone.StartPastTrial();
                Phone.Tap("infoButton");
                // The settings page opens on the alarm item, where add alarm is the app bar's only
                // button, and the about item shows no app bar.
                Assert.Contains("app bar: add alarm", phone.Screen);
                Phone.SwipeToPivot("about");
                Assert.DoesNotContain("app bar", phone.Screen);

                foreach (var button in new[] { "supportButton", "rateButton", "siteButton", "twitterButton", "facebookButton", "appsButton", "buyButton", "policyButton" })
                {
                    Phone.Tap(button);
                }

                // Only the task lines are kept, and they must match the tap order one for one.
                Assert.Equal(new[]
                {
                    "task: email to support@appmaker.example, subject \"Night Stand Clock support\"",
                    "task: store review page of this app",
                    "task: browser http://appmaker.example/",
                    "task: browser http://twitter.com/appmakerdevs",
                    "task: browser https://www.facebook.com/appmakerdevs",
                    "task: store search \"EvviTia\"",
                    "task: store page of this app",
                    "task: browser http://evvitia.com/clock-privacy-policy.html"
                }, Phone.Record.Where(r => r.StartsWith("task: ")));
                // Opening the about item is also logged as an analytics event.
                Assert.Contains("analytics: Open_About", Phone.Record);
            }
        }
    }
}
