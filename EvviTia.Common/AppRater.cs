/*
 * Counts app launches and, after enough use, asks the user once to rate the app. All state lives
 * in three isolated storage keys: the first-use date, a launch count, and an answer flag whose
 * presence ends all tracking. Each StartSession call counts as one launch.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using EvviTia.Common.Tasks;

namespace EvviTia.Common
{
    public static class AppRater
    {
        private const Int32 MIN_USAGE_STARTS = 14;
        private const Int32 MIN_USAGE_DAYS = 10;
        public static void StartSession(String appName)
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            // Any stored answer, yes or no, stops all counting and prompting, so the user is asked
            // at most once.
            if (settings.Contains("AppRaterConfirmRate")) { }
            else if (settings.Contains("AppRaterStartUsageDate"))
            {
                if (settings.Contains("AppRaterRunsCount"))
                {
                    DateTime date = (DateTime)settings["AppRaterStartUsageDate"];
                    Int32 runsCount = (Int32)settings["AppRaterRunsCount"];
                    runsCount++;
                    settings["AppRaterRunsCount"] = runsCount;
                    settings.Save();
                    // The count is already raised and saved before this check. Example: first use
                    // on the 1st, then the 14th launch on the 11th, meets both limits, 10 days and
                    // 14 runs.
                    if ((DateTime.Today - date).TotalDays >= MIN_USAGE_DAYS && runsCount >= MIN_USAGE_STARTS)
                    {
                        MessageBoxResult confirmResult = MessageBox.Show(String.Format("If you enjoy using {0}, would you mind taking a moment to rate it? It won't take mote than a minute. Thanks for your support!", appName), String.Format("Rate {0}", appName), MessageBoxButton.OKCancel);
                        if (confirmResult == MessageBoxResult.OK)
                        {
                            AboutTasks.ShowReviewTask();
                            settings["AppRaterConfirmRate"] = true;
                        }
                        else
                        {
                            settings["AppRaterConfirmRate"] = false;
                        }
                        settings.Save();
                    }
                }
                else
                {
                    // The second launch sets the count to 2, so the first launch, which only
                    // stored the date, is counted too.
                    settings["AppRaterRunsCount"] = 2;
                    settings.Save();
                }
            }
            else
            {
                settings["AppRaterStartUsageDate"] = DateTime.Today;
                settings.Save();
            }
        }
    }
}
