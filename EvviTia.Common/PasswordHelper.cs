/*
 * Keeps an optional app password under one key in the app's isolated storage settings, and the key
 * being present is what means a password is on. A successful IsPasswordValid marks the process as
 * unlocked. After that, ShouldRequestPassword stays false until the process restarts, because the
 * flag lives only in a static field.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;

namespace EvviTia.Common
{
    public static class PasswordHelper
    {
        private static bool _isPasswordValidated = false;
        private const String PASSWORD_KEY = "EVVITIAAPPPASSWORD";
        /// <summary>
        /// This is null until IsPasswordEnabled first reads the settings. SetPassword and
        /// RemovePassword keep it up to date after that.
        /// </summary>
        private static Boolean? _isPasswordEnabled;

        public static Boolean ShouldRequestPassword
        {
            get
            {
                if (!_isPasswordValidated && IsPasswordEnabled) { return true; }
                return false;
            }
        }

        public static Boolean IsPasswordEnabled
        {
            get
            {
                if (!_isPasswordEnabled.HasValue)
                {
                    IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                    _isPasswordEnabled = settings.Contains(PASSWORD_KEY);
                }
                return _isPasswordEnabled.Value;
            }
        }

        public static void SetPassword(String password)
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            settings[PASSWORD_KEY] = password;
            _isPasswordEnabled = true;
            // Save writes the settings to storage at once, so the password is kept even if the app
            // is closed straight away.
            settings.Save();
        }

        public static void RemovePassword()
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            if (settings.Contains(PASSWORD_KEY))
            {
                settings.Remove(PASSWORD_KEY);
                _isPasswordEnabled = false;
                settings.Save();
            }
        }

        public static Boolean IsPasswordValid(String password)
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            if (settings.Contains(PASSWORD_KEY))
            {
                // The match is exact and case-sensitive. A wrong password leaves an earlier unlock
                // in place and does not clear it.
                if ((String)settings[PASSWORD_KEY] == password) { _isPasswordValidated = true; return true; }
            }
            return false;
        }
    }
}
