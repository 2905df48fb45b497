/*
 * Static, read-only strings used across the app: the display name and two analytics keys.
 */
using System.Windows.Threading;

namespace NightStandClock.Common
{
    public static class Variables
    {
        public static string ApplicationName
        {
            get { return "Night Stand Clock"; }
        }

        /// <summary>
        /// Constant on every read. Having a separate trial property lets the caller choose a key by
        /// license state.
        /// </summary>
        public static string FlurryFullApiKey
        {
            get { return "YOUR_FLURRY_FULL_API_KEY"; }
        }

        public static string FlurryTrialApiKey
        {
            get { return "YOUR_FLURRY_TRIAL_API_KEY"; }
        }
    }
}
