/*
 * The trial screen, the rate reminder's counting of runs, and the analytics record.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using Microsoft.Phone.Marketplace;
using WindowsPhone;
using Xunit;

namespace NightStandClock.Tests
{
    public class TrialTests
    {
        /// <summary>
        /// Stores the trial start as now minus age under TRIALSTARTDATE and saves it, so the next
        /// Start sees a trial of that age.
        /// </summary>
        private static void TrialStartedAgo(TimeSpan age)
        {
            var settings = IsolatedStorageSettings.ApplicationSettings;
            settings["TRIALSTARTDATE"] = DateTime.Now - age;
            settings.Save();
        }

        [Fact]
        public void BuyOpensTheStorePageAndCountsTheChoice()
        {
            using (var phone = new PhoneSession())
            {
                phone.Start();
                // Buying launches the store page task and logs the choice as StartTrial=No, but
                // the trial screen stays up with its continue option.
                Phone.Tap("BUY");

                Assert.Contains("task: store page of this app", Phone.Record);
                Assert.Contains("analytics: TrialStatistics StartTrial=No", Phone.Record);
                Assert.Contains("CONTINUE TRIAL", phone.Screen);
            }
        }

        [Fact]
        public void TrialExpiresOnlyPastThreeDaysAndThenCannotBeDismissed()
        {
            using (var phone = new PhoneSession())
            {
                // One minute short of three days the trial can still be continued.
                TrialStartedAgo(TimeSpan.FromDays(3) - TimeSpan.FromMinutes(1));
                phone.Start();
                Assert.Contains("CONTINUE TRIAL", phone.Screen);

                // The phone is stopped before the start date is rewritten, so the following Start
                // reads the expired date.
                Phone.Stop();
                TrialStartedAgo(TimeSpan.FromDays(3) + TimeSpan.FromMinutes(1));
                phone.Start();
                var screen = phone.Screen;
                Assert.Contains("\"TRIAL EXPIRED\"", screen);
                Assert.Contains("\"BUY\"", screen);
                Assert.DoesNotContain("CONTINUE TRIAL", screen);

                // With the trial expired the grid covers the page: after a rotation, taps on the
                // continue and info buttons raise PhoneInputException, and the screen still shows
                // the trial grid and MainPage in PortraitUp.
                Phone.Rotate(true);
                Assert.Throws<PhoneInputException>(() => Phone.Tap("CONTINUE TRIAL"));
                Assert.Throws<PhoneInputException>(() => Phone.Tap("infoButton"));
                Assert.Contains("#trialGrid", phone.Screen);
                Assert.Contains("MainPage (PortraitUp)", phone.Screen);
            }
        }

        [Fact]
        public void RateReminderComesAtTheSeventhUseAndNotAgainWithinThreeDays()
        {
            using (var phone = new PhoneSession())
            {
                var boxes = new System.Collections.Generic.List<string>();
                // Collects each message box as "caption: text" and answers OK; the hook is cleared
                // in finally because Phone is static and later tests must not inherit it.
                Phone.MessageBoxAnswer = (text, caption, button) => { boxes.Add(caption + ": " + text); return MessageBoxResult.OK; };
                try
                {
                    // Five plain runs, then a sixth that gets past the trial, plus a deactivate
                    // and activate cycle, still produce no message box.
                    for (var run = 1; run <= 5; run++)
                    {
                        phone.Start();
                        Phone.Stop();
                    }
                    phone.StartPastTrial();
                    Phone.Deactivate();
                    Phone.Activate();
                    Assert.Empty(boxes);

                    // The reminder shows only once the info page is opened and left.
                    Phone.Tap("infoButton");
                    Phone.Back();
                    Assert.Equal(new[] { "Please support Night Stand Clock: If you like Night Stand Clock, please support it by leaving a rating on WP7 Marketplace. Thanks!" }, boxes);

                    // Seven further restarts straight away add no second reminder.
                    for (var run = 8; run <= 14; run++)
                    {
                        Phone.Stop();
                        phone.Start();
                    }
                    Assert.Single(boxes);
                }
                finally
                {
                    Phone.MessageBoxAnswer = null;
                }
            }
        }

        [Fact]
        public void AnalyticsRecordTheSessionKeyAndTheEvents()
        {
            using (var phone = new PhoneSession())
            {
                phone.StartPastTrial();
                // The session key is the first record entry, and a trial user continuing is logged
                // as StartTrial=Yes.
                Assert.Equal("analytics: session YOUR_FLURRY_TRIAL_API_KEY", Phone.Record.First());
                Assert.Contains("analytics: TrialStatistics StartTrial=Yes", Phone.Record);
                Phone.Back();
                // Going back logs the saved settings, here the defaults: Led Green theme, no
                // alarms, 12-hour clock.
                Assert.Contains(Phone.Record, r => r.StartsWith("analytics: SavedSettings Theme=Led Green, AlarmsCount=0, Clock24Hours=No"));

                // A paid license makes the next start open a session with the full key and skip
                // the trial grid; the static flag is reset in finally so the other tests run as
                // trials.
                LicenseInformation.Paid = true;
                try
                {
                    phone.Start();
                    Assert.Equal("analytics: session YOUR_FLURRY_FULL_API_KEY", Phone.Record.First());
                    Assert.DoesNotContain("#trialGrid", phone.Screen);
                }
                finally
                {
                    LicenseInformation.Paid = false;
                }
            }
        }
    }
}
