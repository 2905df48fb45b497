/*
 * Runs the main clock screen: a one-second timer pushes the current time into the shared view
 * model and, near the start of each minute, compares enabled and snoozed alarms against it,
 * showing the alarm panel and playing a sound for each match. Weather is fetched hourly from a web
 * feed once a location fix has been captured, and the location watcher is stopped as soon as a fix
 * is ready. The themed clock control is rebuilt on every navigation to the page and every
 * orientation change. Loaded and Unloaded attach and detach the clock timer, touch dimming and the
 * shake-to-toggle flashlight. Trial mode locks the page to portrait until the user continues or
 * buys.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;
using System.Device;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Reminders;
using NightStandClock.Themes.FlipClock;
using NightStandClock.Themes.LedClock;
using NightStandClock.ViewModels;
using EvviTia.ShakeGestures;
using NightStandClock.Common;
using NightStandClock.Themes;
using Newtonsoft.Json.Linq;
using FlurryWP7SDK.Models;
using EvviTia.Common.Tasks;
using EvviTia.Common;
using FlurryWP7SDK;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;

namespace NightStandClock
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Drives both the displayed time and the alarm checks; it is started in MainPageLoaded and
        /// stopped in MainPageUnloaded.
        /// </summary>
        private readonly DispatcherTimer _clockTimer = new DispatcherTimer();
        /// <summary>
        /// Hourly weather refresh; it runs only while the page is navigated to and both location
        /// and weather are enabled.
        /// </summary>
        private readonly DispatcherTimer _weatherTimer = new DispatcherTimer();
        
        /// <summary>
        /// Created lazily in OnNavigatedTo and then reused; it is started only when a fix is needed
        /// and stopped once one arrives.
        /// </summary>
        private GeoCoordinateWatcher _geoCoordinateWatcher;
        /// <summary>
        /// Last captured location. It stays null until the watcher reports Ready, and while it is
        /// null no weather request is sent.
        /// </summary>
        private GeoCoordinate _geoCoordinate;
        /// <summary>
        /// The theme control currently shown, kept so LoadSelectedTheme can detach and remove it
        /// before creating a replacement.
        /// </summary>
        private BaseThemedClock _clockControl;

        /// <summary>
        /// Last swipe position along the orientation's axis. NaN means no finger is down, so the
        /// first Move after a Down is measured against the Down position.
        /// </summary>
        private double _pointPosition = Double.NaN;
        /// <summary>
        /// Starts at midnight, so the first tick inside a minute's first five seconds passes the
        /// 40-second gap test.
        /// </summary>
        private DateTime _lastAlarmCheck = DateTime.Today;

        public MainPage()
        {
            InitializeComponent();

            DataContext = App.ViewModel;
            
            _clockTimer.Tick += OnClockTimerTick;
            _clockTimer.Interval = TimeSpan.FromMilliseconds(1000);

            _weatherTimer.Tick += OnWeatherTimerTick;
            _weatherTimer.Interval = TimeSpan.FromHours(1);

            Loaded += MainPageLoaded;
            Unloaded += MainPageUnloaded;

            // An expired trial hides the continue option and shows the expired panel instead.
            if (LicenseHelper.IsInTrialMode)
            {
                trialGrid.Visibility = Visibility.Visible;
                SupportedOrientations = SupportedPageOrientation.Portrait;
                if (LicenseHelper.IsTrialExpired)
                {
                    ContinueTrialGrid.Visibility = Visibility.Collapsed;
                    TrialExpiredGrid.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Restarting the watcher makes it raise StatusChanged again, which captures a new fix and
        /// requests fresh weather.
        /// </summary>
        private void OnWeatherTimerTick(object sender, EventArgs e)
        {
            if (_geoCoordinateWatcher != null) _geoCoordinateWatcher.Start();
        }

        /// <summary>
        /// Mirror of MainPageLoaded. Without these removals the handlers would keep firing, and
        /// they would be added a second time on the next load.
        /// </summary>
        void MainPageUnloaded(object sender, RoutedEventArgs e)
        {
            _clockTimer.Stop();
            Touch.FrameReported -= TouchFrameReported;
            ShakeGesturesHelper.Instance.ShakeGesture -= InstanceShakeGesture;
            ShakeGesturesHelper.Instance.Active = false;
        }

        /// <summary>
        /// The choice of control depends on orientation, so the theme is rebuilt before the base
        /// handler runs.
        /// </summary>
        protected override void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            LoadSelectedTheme();
            base.OnOrientationChanged(e);
        }

        /// <summary>
        /// The 40-second gap limits alarm checks to once per minute, even though five ticks fall in
        /// the window. For example, a check at 07:30:00 sets the stamp, so ticks at 07:30:01 to
        /// 07:30:04 are only 1 to 4 seconds later and are skipped. The tick at 07:31:00 is 60
        /// seconds later and checks again.
        /// </summary>
        private void OnClockTimerTick(object sender, EventArgs e)
        {
            App.ViewModel.Time = DateTime.Now;
            if (DateTime.Now.Second < 5)
            {
                if ((DateTime.Now - _lastAlarmCheck).TotalSeconds > 40)
                {
                    _lastAlarmCheck = DateTime.Now;
                    CheckAlarms();
                }
            }
        }

        /// <summary>
        /// Matching compares short time strings, so only the time of day to the minute counts, and
        /// an alarm with no recurring days matches on any day. Alarms already playing are skipped,
        /// so one alarm cannot be started twice.
        /// </summary>
        private void CheckAlarms()
        {
            if (App.ViewModel.Alarms.Any(a => a.IsEnabled) || App.ViewModel.Alarms.Any(a => a.IsInSnoozeMode))
            {
                var alarmsToTrigger =
                    App.ViewModel.Alarms.Where(alarm => alarm.IsEnabled).Where(alarm => !alarm.IsPlaying)
                        .Where(alarm => alarm.AlarmTime.ToShortTimeString() == App.ViewModel.Time.ToShortTimeString())
                        .Where(alarm => alarm.RecurringDays.Any(d => d == DateTime.Today.DayOfWeek) || alarm.RecurringDays.Count == 0);

                foreach (var activeAlarm in alarmsToTrigger)
                {
                    PlayAlarm(activeAlarm);
                }

                // A snoozed alarm rings again at its set time plus interval times snooze count:
                // 07:00 with a 5-minute interval snoozed twice rings at 07:10. An interval of -1
                // never rings again. This query does not require IsEnabled, so a one-shot alarm
                // disabled by PlayAlarm still comes back from snooze.
                var snoozingAlarmsToTrigger =
                    App.ViewModel.Alarms.Where(alarm => !alarm.IsPlaying).Where(alarm => alarm.IsInSnoozeMode).Where(alarm => alarm.SnoozeInterval != -1)
                        .Where(alarm => alarm.AlarmTime.AddMinutes(alarm.SnoozeInterval * alarm.SnoozeCount).ToShortTimeString() == App.ViewModel.Time.ToShortTimeString())
                        .Where(alarm => alarm.RecurringDays.Any(d => d == DateTime.Today.DayOfWeek) || alarm.RecurringDays.Count == 0);

                foreach (var activeAlarm in snoozingAlarmsToTrigger)
                {
                    PlayAlarm(activeAlarm);
                }
            }
        }

        /// <summary>
        /// One-shot alarms (those with no recurring days) are disabled as soon as they ring, so
        /// they do not match again on a later day.
        /// </summary>
        private void PlayAlarm(Alarm activeAlarm)
        {
            if (activeAlarm.RecurringDays.Count == 0)
            {
                activeAlarm.IsEnabled = false;
            }

            // IsPlaying keeps CheckAlarms from re-triggering this alarm until StopAlarmTap or
            // SnoozeAlarmTap clears it.
            activeAlarm.IsPlaying = true;
            alarmGrid.Visibility = Visibility.Visible;
            AlarmNameTextBlock.Text = activeAlarm.Name.ToUpper();
            SimpleSoundPlayer.PlaySound("./Sounds/" + activeAlarm.AlarmFileName + ".wav", true);
        }

        /// <summary>
        /// Stopping the weather timer prevents hourly watcher restarts while the page is away;
        /// OnNavigatedTo starts it again.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            if (_geoCoordinateWatcher != null)
            {
                    // Stop the geo coordinate watcher while not in the foreground.
                _geoCoordinateWatcher.Stop();
            }
            _weatherTimer.Stop();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Rebuilding the theme here lets a theme picked on the settings page take effect on
            // return.
            LoadSelectedTheme();
            base.OnNavigatedTo(e);
            // Old weather is cleared first so stale values do not show while a new fetch is
            // pending or when weather is turned off.
            App.ViewModel.ClearWeather();
            if (App.ViewModel.UseLocation && App.ViewModel.ShowWeather)
            {
                if (_geoCoordinateWatcher == null)
                {
                    _geoCoordinateWatcher = new GeoCoordinateWatcher(GeoPositionAccuracy.Default);
                    _geoCoordinateWatcher.StatusChanged += GeoCoordinateWatcherStatusChanged;
                }
                // Once a coordinate is cached, the watcher is not restarted here; only the hourly
                // tick refreshes it.
                if (_geoCoordinate == null)
                {
                    _geoCoordinateWatcher.Start();
                }
                // With no coordinate yet, this call only sets the placeholder; the real request
                // follows from the watcher's StatusChanged.
                UpdateWeatherData();
                _weatherTimer.Start();
            }
        }

        private void UpdateWeatherData()
        {
            // A code of -1 with empty temperatures marks weather as pending. It stays that way if
            // there is no coordinate or if the response cannot be parsed.
            App.ViewModel.SetWeather(-1, string.Empty, string.Empty);
            if (_geoCoordinate != null)
            {
                // Coordinates are formatted with invariant culture and three decimals, so the
                // query uses a dot separator whatever the phone's locale.
                var webservice = String.Format("http://free.worldweatheronline.com/feed/weather.ashx?q={0},{1}&format=json&num_of_days=2&key=YOUR_API_KEY", _geoCoordinate.Latitude.ToString("0.000", CultureInfo.InvariantCulture), _geoCoordinate.Longitude.ToString("0.000", CultureInfo.InvariantCulture));
                // A new client is created for each request, and the result comes back through
                // DownloadStringCompleted.
                var webClient = new WebClient();
                webClient.DownloadStringCompleted += DownloadStringCompleted;
                webClient.DownloadStringAsync(new Uri(webservice));
            }
        }

        private void DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // A failed download is reported with code 0, distinct from the pending -1.
            if (e.Error != null)
            {
                App.ViewModel.SetWeather(0, string.Empty, string.Empty);
                return;
            }
            try
            {
                // Reads the first current_condition entry under data. Any missing key or bad value
                // throws and is caught below, which leaves the pending state set by
                // UpdateWeatherData.
                var jsonResponse = JObject.Parse(e.Result);

                var current = jsonResponse["data"]["current_condition"][0];

                App.ViewModel.SetWeather(
                    current["weatherCode"].Value<int>(),
                    current["temp_C"].Value<string>(),
                    current["temp_F"].Value<string>());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Every status change, not only Ready, calls UpdateWeatherData. Before the first fix it
        /// only resets the placeholder; after Ready, the cached coordinate triggers a request.
        /// </summary>
        private void GeoCoordinateWatcherStatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            if (e.Status == GeoPositionStatus.Ready)
            {
                _geoCoordinate = _geoCoordinateWatcher.Position.Location;
                _geoCoordinateWatcher.Stop();
            }
            UpdateWeatherData();
        }

        /// <summary>
        /// Clearing the old control's DataContext and removing its NavigateSettings handler before
        /// removal stops it from receiving view model updates or raising navigation.
        /// </summary>
        private void LoadSelectedTheme()
        {
            if (_clockControl != null)
            {
                _clockControl.ClearValue(DataContextProperty);
                _clockControl.NavigateSettings -= OnNavigateToSettings;
                ContentGrid.Children.Remove(_clockControl);
            }

            var theme = App.ViewModel.CurrentTheme.Theme;
            // Any portrait variant picks the portrait control; every other orientation picks
            // landscape.
            var isPortrait = Orientation == PageOrientation.Portrait ||
                             Orientation == PageOrientation.PortraitDown ||
                             Orientation == PageOrientation.PortraitUp;

            switch (theme)
            {
                case ClockThemes.DigitalClock:
                    if (isPortrait)
                        _clockControl = new DigitalClockPortrait();
                    else
                        _clockControl = new DigitalClockLandscape();
                    break;
                case ClockThemes.AnalogClock:
                    if (isPortrait)
                        _clockControl = new AnalogClockPortrait();
                    else
                        _clockControl = new AnalogClockLandscape();
                    break;
                case ClockThemes.NixieClock:
                    if (isPortrait)
                        _clockControl = new NixieClockPortrait();
                    else
                        _clockControl = new NixieClockLandscape();
                    break;
                case ClockThemes.BinaryClock:
                    if (isPortrait)
                        _clockControl = new NightStandClock.Themes.BinaryClock.BinaryClockPortrait();
                    else
                        _clockControl = new NightStandClock.Themes.BinaryClock.BinaryClockLandscape();
                    break;
                case ClockThemes.FlipClock:
                    if (isPortrait)
                        _clockControl = new FlipClockPortrait();
                    else
                        _clockControl = new FlipClockLandscape();
                    break;
                case ClockThemes.LocalAnalogClock:
                    if (isPortrait)
                        _clockControl = new LocalAnalogClockPortrait();
                    else
                        _clockControl = new LocalAnalogClockPortrait();
                    break;
                // The LED themes share one control pair and differ only in the accent color set on
                // the theme view model before the control is created.
                case ClockThemes.LedClockGreen:
                    App.ViewModel.ThemeViewModel.ClockAccentColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 128, 253, 37));
                    if (isPortrait)
                        _clockControl = new LedClockPortrait();
                    else
                        _clockControl = new LedClockLandscape();
                    break;
                case ClockThemes.LedClockBlue:
                    App.ViewModel.ThemeViewModel.ClockAccentColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 250, 255));
                    if (isPortrait)
                        _clockControl = new LedClockPortrait();
                    else
                        _clockControl = new LedClockLandscape();
                    break;
                case ClockThemes.LedClockDarkBlue:
                    App.ViewModel.ThemeViewModel.ClockAccentColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 2, 87, 223));
                    if (isPortrait)
                        _clockControl = new LedClockPortrait();
                    else
                        _clockControl = new LedClockLandscape();
                    break;
                case ClockThemes.LedClockRed:
                    App.ViewModel.ThemeViewModel.ClockAccentColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 0, 0));
                    if (isPortrait)
                        _clockControl = new LedClockPortrait();
                    else
                        _clockControl = new LedClockLandscape();
                    break;
                case ClockThemes.LedClockViolet:
                    App.ViewModel.ThemeViewModel.ClockAccentColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 191, 0, 255));
                    if (isPortrait)
                        _clockControl = new LedClockPortrait();
                    else
                        _clockControl = new LedClockLandscape();
                    break;
                case ClockThemes.LedClockYellow:
                    App.ViewModel.ThemeViewModel.ClockAccentColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 251, 255, 57));
                    if (isPortrait)
                        _clockControl = new LedClockPortrait();
                    else
                        _clockControl = new LedClockLandscape();
                    break;
                // An unrecognised theme value throws, so every ClockThemes member in use needs a
                // case here.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            DataContext = App.ViewModel;
            if (_clockControl != null)
            {
                ContentGrid.Children.Add(_clockControl);
                // The theme control binds to ThemeViewModel, while the page itself binds to the
                // main view model.
                _clockControl.DataContext = App.ViewModel.ThemeViewModel;
                _clockControl.NavigateSettings += OnNavigateToSettings;
                // Setting Time immediately lets the new control show the current time without
                // waiting for the next tick.
                App.ViewModel.Time = DateTime.Now;
            }
        }

        private void OnNavigateToSettings(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/SettingsPage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Registered in the constructor. It starts the clock and attaches the input handlers;
        /// MainPageUnloaded undoes all of this.
        /// </summary>
        void MainPageLoaded(object sender, RoutedEventArgs e)
        {
            _clockTimer.Start();
            RemindRate();
            Touch.FrameReported += TouchFrameReported;
            ShakeGesturesHelper.Instance.ShakeGesture += InstanceShakeGesture;
            ShakeGesturesHelper.Instance.MinimumRequiredMovesForShake = 8;
            ShakeGesturesHelper.Instance.Active = true;
        }

        void InstanceShakeGesture(object sender, ShakeGestureEventArgs e)
        {
            // The toggle is queued on the page's dispatcher, so the view model change runs on the
            // UI thread.
            Dispatcher.BeginInvoke(() => App.ViewModel.FlashLightEnabled = !App.ViewModel.FlashLightEnabled);
        }

        /// <summary>
        /// Asks for a rating every seventh use and lets users opt out of further reminders. The
        /// reminder is held back if the last one appeared less than three days ago.
        /// </summary>
        private static void RemindRate()
        {
            var rateReminder = new RadRateApplicationReminder
            {
                RecurrencePerUsageCount = 7,
                AllowUsersToSkipFurtherReminders = true,
                MessageBoxInfo =
                {
                    Content = AppResources.RateReminderMessage,
                    Title = AppResources.RateReminderTitle
                }
            };

            if ((rateReminder.LastReminderDisplayDate != null && (DateTime.Today - rateReminder.LastReminderDisplayDate.Value).TotalDays < 3))
            {
                return;
            }

            rateReminder.Notify();
        }

        /// <summary>
        /// Only the first touch point is used. Each Move changes darkGrid opacity by the distance
        /// moved divided by 300, clamped to the range 0 to 0.7. For example, in PortraitUp, moving
        /// the finger 30 pixels up gives a difference of +30 and lowers opacity by 0.1; moving it
        /// down raises opacity.
        /// </summary>
        private void TouchFrameReported(object sender, TouchFrameEventArgs e)
        {
            var points = e.GetTouchPoints(null);
            if (points.Count > 0)
            {
                var point = points[0];
                if (point.Action == TouchAction.Down)
                {
                    _pointPosition = GetPosition(point);
                }

                if (point.Action == TouchAction.Move)
                {
                    if (!double.IsNaN(_pointPosition))
                    {
                        var difference = GetPosition(point) - _pointPosition;
                        var opacity = darkGrid.Opacity - 1 / 300.0 * difference;
                        if (opacity < 0) opacity = 0;
                        else if (opacity > 0.7) opacity = 0.7;
                        darkGrid.Opacity = opacity;
                    }
                    _pointPosition = GetPosition(point);
                }

                if (point.Action == TouchAction.Up)
                {
                    _pointPosition = Double.NaN;
                }
            }
        }

        /// <summary>
        /// Picks the axis and sign used for swipes from the orientation: Y in portrait and X in
        /// landscape, negated for PortraitUp and LandscapeRight. Any other orientation value
        /// returns 0, so the difference is always 0 and the opacity stays put.
        /// </summary>
        private double GetPosition(TouchPoint point)
        {
            switch (this.Orientation)
            {
                case PageOrientation.PortraitUp:
                    return -point.Position.Y;
                case PageOrientation.PortraitDown:
                    return point.Position.Y;
                case PageOrientation.LandscapeLeft:
                    return point.Position.X;
                case PageOrientation.LandscapeRight:
                    return -point.Position.X;
                default:
                    return 0.0;
            }
        }

        /// <summary>
        /// A double tap only turns the flashlight off, while the shake gesture toggles it.
        /// </summary>
        private void FlashlightButtonDoubleTap(object sender, GestureEventArgs e)
        {
            App.ViewModel.FlashLightEnabled = false;
        }

        /// <summary>
        /// Dismissing the trial panel unlocks the landscape orientations that the constructor
        /// locked, and logs the choice.
        /// </summary>
        private void ContinueTrialTextBlockTap(object sender, GestureEventArgs e)
        {
            trialGrid.Visibility = Visibility.Collapsed;
            SupportedOrientations = SupportedPageOrientation.PortraitOrLandscape;
            TrialAnalytics(true);
        }

        private void BuyTextBlockTap(object sender, GestureEventArgs e)
        {
            TrialAnalytics(false);
            AboutTasks.ShowBuyDialog();
        }

        /// <summary>
        /// Logs one TrialStatistics event whose StartTrial parameter is Yes for continue and No for
        /// buy.
        /// </summary>
        private void TrialAnalytics(bool isTrialUsage)
        {
            var parameters = new List<Parameter> {
                new Parameter("StartTrial", isTrialUsage ? "Yes" : "No")
            };
            Api.LogEvent("TrialStatistics", parameters);
        }

        /// <summary>
        /// Stop clears snooze state and resets the count, so the next ring is the alarm's own time
        /// on a matching day.
        /// </summary>
        private void StopAlarmTap(object sender, GestureEventArgs e)
        {
            alarmGrid.Visibility = Visibility.Collapsed;
            var playingAlarms = App.ViewModel.Alarms.Where(a => a.IsPlaying);
            foreach (var alarm in playingAlarms)
            {
                alarm.IsPlaying = false;
                alarm.IsInSnoozeMode = false;
                alarm.SnoozeCount = 0;
                SimpleSoundPlayer.Stop();
            }
        }

        /// <summary>
        /// Snooze increments the count, so CheckAlarms targets the alarm time plus one more
        /// interval. For example, with the count going from 0 to 1 and a 10-minute interval, a
        /// 07:00 alarm rings again at 07:10.
        /// </summary>
        private void SnoozeAlarmTap(object sender, GestureEventArgs e)
        {
            alarmGrid.Visibility = Visibility.Collapsed;
            var playingAlarms = App.ViewModel.Alarms.Where(a => a.IsPlaying);
            foreach (var alarm in playingAlarms)
            {
                alarm.IsPlaying = false;
                alarm.IsInSnoozeMode = true;
                alarm.SnoozeCount++;
                SimpleSoundPlayer.Stop();
            }
        }
    }

}
