/*
 * Starting the app on the phone: the trial screen first, then the default face with the time.
 */
using System;
using System.Globalization;
using System.IO;
using WindowsPhone;
using Xunit;

namespace NightStandClock.Tests
{
    public class AppStartTests
    {
        [Fact]
        public void StartsOnTheTrialScreenThenShowsTheCurrentTimeOnTheLedFace()
        {
            using (var phone = new PhoneSession())
            {
                phone.Start();
                Assert.Contains("\"CONTINUE TRIAL\"", phone.Screen);
                Assert.Contains("\"BUY\"", phone.Screen);

                Phone.Tap("CONTINUE TRIAL");
                PhoneSession.FaceTicked();
                var now = DateTime.Now;
                var hours = phone.Shown("hoursLed");
                var minutes = phone.Shown("minutesLed");

                Assert.DoesNotContain("CONTINUE TRIAL", phone.Screen);
                Assert.Equal(now.ToString("hh:mm"), hours + ":" + minutes);
            }
        }

        [Fact]
        public void ClosingWithBackSavesTheSettingsAndTheNextStartRestoresThem()
        {
            using (var phone = new PhoneSession())
            {
                phone.Start();
                Phone.Tap("CONTINUE TRIAL");
                Phone.Invoke(() => App.ViewModel.Use24HoursMode = true);
                Phone.Back();

                Assert.False(Phone.IsRunning);
                Assert.True(File.Exists(Path.Combine(phone.Storage, "ApplicationSettings.xml")));

                phone.Start();
                Phone.Tap("CONTINUE TRIAL");
                PhoneSession.FaceTicked();
                Assert.Equal(DateTime.Now.ToString("HH"), phone.Shown("hoursLed"));
                Assert.True(Phone.Invoke(() => App.ViewModel.Use24HoursMode));
            }
        }
    }
}
