/*
 * EvviTia.Common helpers that use the phone: AppRater, LicenseHelper, PasswordHelper, and the
 * app's CommandSampleViewModel commands built on AboutTasks.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using EvviTia.Common;
using Microsoft.Phone.Marketplace;
using WindowsPhone;
using Xunit;

namespace NightStandClock.Tests
{
    /// <summary>
    /// Checks the shared helpers against the phone's settings store and its record of launched
    /// tasks. The rating prompt appears only after enough runs and days, and its answer is stored.
    /// The trial date is stored on the first check and ends the trial after three days unless paid.
    /// A password unlocks until it is removed. The two sample commands launch the review and email
    /// tasks. Message boxes are answered and counted through Phone.MessageBoxAnswer, and tasks are
    /// read back from Phone.Record.
    /// </summary>
    public class LibraryHelperTests
    {
        private static string LastTask
        {
            // Last throws if no task has been recorded, so a test that expects a task fails when
            // none was launched.
            get { return Phone.Record.Last(r => r.StartsWith("task: ")); }
        }

        /// <summary>
        /// Counts the message boxes shown while the action runs and gives each one the same answer.
        /// The hook is cleared in finally, so it is not left set even if the action throws.
        /// </summary>
        private static int Asked(Action action, MessageBoxResult answer)
        {
            var asked = 0;
            Phone.MessageBoxAnswer = (text, caption, button) => { asked++; return answer; };
            try
            {
                action();
            }
            finally
            {
                Phone.MessageBoxAnswer = null;
            }
            return asked;
        }

        private static void StartedDaysAgo(int days)
        {
            // Backdates the stored usage start so the day condition can be set without waiting.
            IsolatedStorageSettings.ApplicationSettings["AppRaterStartUsageDate"] = DateTime.Today.AddDays(-days);
        }

        [Fact]
        public void AppRaterAsksOnceAtTheFourteenthRunTenDaysOnAndAYesOpensTheReviewPage()
        {
            using (new PhoneSession())
            {
                var settings = IsolatedStorageSettings.ApplicationSettings;
                // Twelve runs are made up front, so the next two calls are the 13th and 14th runs.
                for (var i = 0; i < 12; i++) AppRater.StartSession("Clock");
                StartedDaysAgo(10);
                // Ten days on, the 13th run still asks nothing and the 14th asks once. The Cancel
                // answer stores AppRaterConfirmRate as false, and after that even an OK run is not
                // asked.
                Assert.Equal(0, Asked(() => AppRater.StartSession("Clock"), MessageBoxResult.Cancel));
                Assert.Equal(1, Asked(() => AppRater.StartSession("Clock"), MessageBoxResult.Cancel));
                Assert.Equal(false, settings["AppRaterConfirmRate"]);
                Assert.Equal(0, Asked(() => AppRater.StartSession("Clock"), MessageBoxResult.OK));

                // With the stored answer removed, the day rule alone decides: nine days asks
                // nothing, while ten days asks, and OK opens the review task and stores true.
                settings.Remove("AppRaterConfirmRate");
                StartedDaysAgo(9);
                Assert.Equal(0, Asked(() => AppRater.StartSession("Clock"), MessageBoxResult.OK));
                StartedDaysAgo(10);
                Assert.Equal(1, Asked(() => AppRater.StartSession("Clock"), MessageBoxResult.OK));
                Assert.Equal("task: store review page of this app", LastTask);
                Assert.Equal(true, settings["AppRaterConfirmRate"]);
            }
        }

        [Fact]
        public void TrialStartsAtTheFirstCheckAndExpiresOnlyPastThreeDays()
        {
            using (new PhoneSession())
            {
                var settings = IsolatedStorageSettings.ApplicationSettings;
                Assert.True(LicenseHelper.IsInTrialMode);
                Assert.False(LicenseHelper.IsTrialExpired);
                // The first check stores the trial start as the current moment, within the last
                // minute.
                Assert.InRange((DateTime)settings["TRIALSTARTDATE"], DateTime.Now.AddMinutes(-1), DateTime.Now);

                // A start one minute less than three days ago is still in the trial, and one
                // minute more than three days ago has expired.
                settings["TRIALSTARTDATE"] = DateTime.Now.AddDays(-3).AddMinutes(1);
                Assert.False(LicenseHelper.IsTrialExpired);
                settings["TRIALSTARTDATE"] = DateTime.Now.AddDays(-3).AddMinutes(-1);
                Assert.True(LicenseHelper.IsTrialExpired);

                // Paid is set on the LicenseInformation type, so it is reset in finally to keep
                // later tests in the trial.
                LicenseInformation.Paid = true;
                try
                {
                    Assert.False(LicenseHelper.IsInTrialMode);
                    Assert.False(LicenseHelper.IsTrialExpired);
                }
                finally
                {
                    LicenseInformation.Paid = false;
                }
            }
        }

        [Fact]
        public void PasswordIsSetCheckedAndRemovedAndTheUnlockLastsForTheProcess()
        {
            using (new PhoneSession())
            {
                PasswordHelper.SetPassword("1234");
                Assert.True(PasswordHelper.IsPasswordEnabled);
                Assert.True(PasswordHelper.ShouldRequestPassword);

                // A wrong password leaves the request in place, and only the right one clears it.
                Assert.False(PasswordHelper.IsPasswordValid("12345"));
                Assert.True(PasswordHelper.ShouldRequestPassword);
                Assert.True(PasswordHelper.IsPasswordValid("1234"));
                Assert.False(PasswordHelper.ShouldRequestPassword);

                // Removal deletes the stored key. After that no password matches and none is asked
                // for.
                PasswordHelper.RemovePassword();
                Assert.False(IsolatedStorageSettings.ApplicationSettings.Contains("EVVITIAAPPPASSWORD"));
                Assert.False(PasswordHelper.IsPasswordValid("1234"));
                Assert.False(PasswordHelper.ShouldRequestPassword);
            }
        }

        [Fact]
        public void SampleCommandsRateTheAppAndWriteToSupport()
        {
            // Runs outside a PhoneSession and reads the tasks that the two commands record.
            var model = new CommandSampleViewModel();

            model.RateThisAppCommand.Execute(null);
            Assert.Equal("task: store review page of this app", LastTask);

            model.SendAnEmailCommand.Execute(null);
            Assert.Equal("task: email to support@appmaker.example, subject \"Night Stand Clock support\"", LastTask);
        }
    }
}
