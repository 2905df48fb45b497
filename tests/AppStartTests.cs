/*
 * Starting the app on the phone: the trial screen first, then the default face with the time.
 */
using System;
using System.Globalization;
using WindowsPhone;
using Xunit;

namespace NightStandClock.Tests
{
    /// <summary>
    /// Starts the app in a fresh session and checks that the trial screen offers both CONTINUE
    /// TRIAL and BUY. It then dismisses that screen and waits for one face tick away from a
    /// minute's turn. Last, it compares the LED face's hour and minute texts with the clock.
    /// </summary>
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
                // A fresh start expects the 12-hour "hh" form, so 14:05 must show as 02:05.
                Assert.Equal(now.ToString("hh:mm"), hours + ":" + minutes);
            }
        }
    }
}
