/*
 * Starts the app on the stand-in phone with an empty storage folder of its own, as a new user
 * would, and stops it afterwards. Tests run one at a time: the app's view model and settings are
 * static, as on the phone.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using WindowsPhone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NightStandClock.Tests
{
    public sealed class PhoneSession : IDisposable
    {
        public PhoneSession()
        {
            Storage = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("PHONE_STORAGE", Storage);
            IsolatedStorageSettings.Reload();
        }

        public string Storage { get; private set; }

        /// <summary>Starts (or starts again) the app, keeping this session's storage.</summary>
        public void Start(Func<System.Windows.Application> createApp = null)
        {
            // A new process: the app's static view model is created afresh.
            typeof(App).GetField("_viewModel", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Phone.Start(createApp ?? (() => new App()));
        }

        /// <summary>Starts the app and dismisses the trial screen.</summary>
        public void StartPastTrial()
        {
            Start();
            Phone.Tap("CONTINUE TRIAL");
        }

        /// <summary>Waits while a minute is about to turn, so a face's last tick and the clock agree.</summary>
        public static void AwayFromMinuteTurn()
        {
            while (DateTime.Now.Second >= 57 || DateTime.Now.Second < 2) System.Threading.Thread.Sleep(200);
        }

        /// <summary>Away from a minute's turn, lets the face tick once, so it shows the clock's minute.</summary>
        public static void FaceTicked()
        {
            AwayFromMinuteTurn();
            Phone.Wait(1.2);
        }

        /// <summary>On the settings page: adds an alarm through the edit page and saves it.</summary>
        public static void AddAlarm(string time, string days, string name, string snooze = null)
        {
            Phone.AppBar("add alarm");
            Phone.Choose("TimePicker", time);
            if (days != null) Phone.Choose("DaysPicker", days);
            if (snooze != null) Phone.Choose("snoozePicker", snooze);
            if (name != null) Phone.Type("nameTextBox", name);
            Phone.AppBar("save");
        }

        public string Screen
        {
            get { return Phone.Screen(); }
        }

        /// <summary>The text shown by the element of that name.</summary>
        public string Shown(string name)
        {
            var line = Screen.Split('\n').FirstOrDefault(l => l.Contains("#" + name + " "));
            Assert.True(line != null, "nothing named " + name + " on\n" + Screen);
            var start = line.IndexOf('"');
            return start < 0 ? string.Empty : line.Substring(start + 1, line.IndexOf('"', start + 1) - start - 1);
        }

        public void Dispose()
        {
            Phone.Stop();
            if (Directory.Exists(Storage)) Directory.Delete(Storage, true);
        }
    }
}
