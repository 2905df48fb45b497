/*
 * Holds the app's shared state: fixed lists of clock themes, snooze intervals, ring tones and
 * weather codes, plus the display flags. Setting Time formats the moment into strings on a lazily
 * created ThemeViewModel, and SetWeather fills the weather text and icon from the code table.
 * SaveSettings stamps every alarm, registers it with the phone's ScheduledActionService and writes
 * all settings to IsolatedStorageSettings. LoadSettings reads them back, turns off one-shot alarms
 * that are already past and removes their scheduled entries. ShowDate, Use24HoursMode and
 * ShowSeconds are stored on ThemeViewModel, and this class reads through to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using FlurryWP7SDK.Models;
using Microsoft.Phone.Scheduler;

namespace NightStandClock.ViewModels
{
    public class ApplicationViewModel : BaseViewModel
    {
        private ThemeViewModel _themeViewModel;        
        private DateTime _time;
        private bool _use24HoursMode;
        private ClockThemeView _currentTheme;
        private bool _flashLightEnabled;
        private bool _useCelsius;
        private bool _showWeather;     
        private bool _useInvertedTile;
        private bool _useLiveTile;
        private bool _useLocation;
        private bool _showDate=true;


        /// <summary>
        /// The lists must exist before LoadData fills them and subscribes to Alarms.
        /// LoadWeatherCodes then builds WeatherCodes as a new list.
        /// </summary>
        public ApplicationViewModel()
        {
            Themes = new List<ClockThemeView>();
            Alarms = new ObservableCollection<Alarm>();
            SnoozeIntervals = new List<SnoozeInterval>();
            RingThemes = new List<RingTheme>();
            LoadData();
            LoadWeatherCodes();
        }

        /// <summary>
        /// Fixed lookup from a numeric weather condition code to a description and two icon
        /// strings, one for day and one for night. SetWeather searches it with FirstOrDefault and
        /// copies the chosen icon string to ThemeViewModel.WeatherIcon as is. Several codes share
        /// the same icon strings.
        /// </summary>
        private void LoadWeatherCodes()
        {
            WeatherCodes = new List<WeatherCode>();
            WeatherCodes.Add(new WeatherCode() { Code = 395, Description = "Moderate or heavy snow in area with thunder", DayImage = "#", NightImage = "W"});
            WeatherCodes.Add(new WeatherCode() { Code = 392, Description = "Patchy light snow in area with thunder", DayImage = "6", NightImage = "O" });
            WeatherCodes.Add(new WeatherCode() { Code = 389, Description = "Moderate or heavy rain in area with thunder", DayImage = "&", NightImage = "Z" });
            WeatherCodes.Add(new WeatherCode() { Code = 386, Description = "Patchy light rain in area with thunder", DayImage = "6", NightImage = "O" });
            WeatherCodes.Add(new WeatherCode() { Code = 377, Description = "Moderate or heavy showers of ice pellets", DayImage = "$", NightImage = "X" });
            WeatherCodes.Add(new WeatherCode() { Code = 374, Description = "Light showers of ice pellets", DayImage = "$", NightImage = "X" });
            WeatherCodes.Add(new WeatherCode() { Code = 371, Description = "Moderate or heavy snow showers", DayImage = "#", NightImage = "W" });
            WeatherCodes.Add(new WeatherCode() { Code = 368, Description = "Light snow showers", DayImage = "\"", NightImage = "U" });
            WeatherCodes.Add(new WeatherCode() { Code = 365, Description = "Moderate or heavy sleet showers", DayImage = "$", NightImage = "X" });
            WeatherCodes.Add(new WeatherCode() { Code = 362, Description = "Light sleet showers", DayImage = "$", NightImage = "X" });
            WeatherCodes.Add(new WeatherCode() { Code = 359, Description = "Torrential rain shower", DayImage = "8", NightImage = "R" });
            WeatherCodes.Add(new WeatherCode() { Code = 356, Description = "Moderate or heavy rain shower", DayImage = "8", NightImage = "R" });
            WeatherCodes.Add(new WeatherCode() { Code = 353, Description = "Light rain shower", DayImage = "7", NightImage = "Q" });
            WeatherCodes.Add(new WeatherCode() { Code = 350, Description = "Ice pellets", DayImage = "$", NightImage = "X" });
            WeatherCodes.Add(new WeatherCode() { Code = 338, Description = "Heavy snow", DayImage = "#", NightImage = "W" });
            WeatherCodes.Add(new WeatherCode() { Code = 335, Description = "Patchy heavy snow", DayImage = "#", NightImage = "W" });
            WeatherCodes.Add(new WeatherCode() { Code = 332, Description = "Moderate snow", DayImage = "#", NightImage = "W" });
            WeatherCodes.Add(new WeatherCode() { Code = 329, Description = "Patchy moderate snow", DayImage = "#", NightImage = "W" });
            WeatherCodes.Add(new WeatherCode() { Code = 326, Description = "Light snow", DayImage = "\"", NightImage = "U" });
            WeatherCodes.Add(new WeatherCode() { Code = 323, Description = "Patchy light snow", DayImage = "\"", NightImage = "U" });
            WeatherCodes.Add(new WeatherCode() { Code = 320, Description = "Moderate or heavy sleet", DayImage = "\"", NightImage = "U" });
            WeatherCodes.Add(new WeatherCode() { Code = 317, Description = "Light sleet", DayImage = "$", NightImage = "X" });
            WeatherCodes.Add(new WeatherCode() { Code = 314, Description = "Moderate or Heavy freezing rain", DayImage = "$", NightImage = "X" });
            WeatherCodes.Add(new WeatherCode() { Code = 311, Description = "Light freezing rain", DayImage = "$", NightImage = "X" });
            WeatherCodes.Add(new WeatherCode() { Code = 308, Description = "Heavy rain", DayImage = "8", NightImage = "R" });
            WeatherCodes.Add(new WeatherCode() { Code = 305, Description = "Heavy rain at times", DayImage = "8", NightImage = "R" });
            WeatherCodes.Add(new WeatherCode() { Code = 302, Description = "Moderate rain", DayImage = "8", NightImage = "R" });
            WeatherCodes.Add(new WeatherCode() { Code = 299, Description = "Moderate rain at times", DayImage = "8", NightImage = "R" });
            WeatherCodes.Add(new WeatherCode() { Code = 296, Description = "Light rain", DayImage = "7", NightImage = "Q" });
            WeatherCodes.Add(new WeatherCode() { Code = 293, Description = "Patchy light rain", DayImage = "7", NightImage = "Q" });
            WeatherCodes.Add(new WeatherCode() { Code = 284, Description = "Heavy freezing drizzle", DayImage = "$", NightImage = "X" });
            WeatherCodes.Add(new WeatherCode() { Code = 281, Description = "Freezing drizzle", DayImage = "$", NightImage = "X" });
            WeatherCodes.Add(new WeatherCode() { Code = 266, Description = "Light drizzle", DayImage = "7", NightImage = "Q" });
            WeatherCodes.Add(new WeatherCode() { Code = 263, Description = "Patchy light drizzle", DayImage = "7", NightImage = "Q" });
            WeatherCodes.Add(new WeatherCode() { Code = 260, Description = "Freezing fog", DayImage = "J", NightImage = "K" });
            WeatherCodes.Add(new WeatherCode() { Code = 248, Description = "Fog", DayImage = "J", NightImage = "K" });
            WeatherCodes.Add(new WeatherCode() { Code = 230, Description = "Blizzard", DayImage = "#", NightImage = "W" });
            WeatherCodes.Add(new WeatherCode() { Code = 227, Description = "Blowing snow", DayImage = "\"", NightImage = "U" });
            WeatherCodes.Add(new WeatherCode() { Code = 200, Description = "Thundery outbreaks in nearby", DayImage = "6", NightImage = "O" });
            WeatherCodes.Add(new WeatherCode() { Code = 185, Description = "Patchy freezing drizzle nearby", DayImage = "$", NightImage = "X" });
            WeatherCodes.Add(new WeatherCode() { Code = 182, Description = "Patchy sleet nearby", DayImage = "$", NightImage = "X" });
            WeatherCodes.Add(new WeatherCode() { Code = 179, Description = "Patchy snow nearby", DayImage = "$", NightImage = "X" });
            WeatherCodes.Add(new WeatherCode() { Code = 176, Description = "Patchy rain nearby", DayImage = "7", NightImage = "Q" });
            WeatherCodes.Add(new WeatherCode() { Code = 143, Description = "Mist", DayImage = "J", NightImage = "E" });
            WeatherCodes.Add(new WeatherCode() { Code = 122, Description = "Overcast", DayImage = "%", NightImage = "Y" });
            WeatherCodes.Add(new WeatherCode() { Code = 119, Description = "Cloudy", DayImage = "5", NightImage = "N" });
            WeatherCodes.Add(new WeatherCode() { Code = 116, Description = "Partly Cloudy", DayImage = "3", NightImage = "I" });
            WeatherCodes.Add(new WeatherCode() { Code = 113, Description = "Clear", DayImage = "1", NightImage = "C" });
        }



        /// <summary>
        /// Appends the themes, snooze intervals and ring tones in a fixed order, so calling it
        /// twice would duplicate every entry and subscribe AlarmsCollectionChanged a second time.
        /// Themes[0] becomes the default theme. LoadSettings later picks a theme by comparing the
        /// saved ClockTheme integer with each entry's Theme.
        /// </summary>
        public void LoadData()
        {
            Themes.Add(new ClockThemeView() {Title = "Flip Clock", Theme = ClockThemes.FlipClock});
            Themes.Add(new ClockThemeView() { Title = "Nixie Clock", Theme = ClockThemes.NixieClock });
            Themes.Add(new ClockThemeView() { Title = "Binary Clock", Theme = ClockThemes.BinaryClock });
            Themes.Add(new ClockThemeView() { Title = "Analog Clock", Theme = ClockThemes.LocalAnalogClock });

            Themes.Add(new ClockThemeView() { Title = "Led Green", Theme = ClockThemes.LedClockGreen });
            Themes.Add(new ClockThemeView() { Title = "Led Blue", Theme = ClockThemes.LedClockBlue });
            Themes.Add(new ClockThemeView() { Title = "Led Dark Blue", Theme = ClockThemes.LedClockDarkBlue });
            Themes.Add(new ClockThemeView() { Title = "Led Red", Theme = ClockThemes.LedClockRed });
            Themes.Add(new ClockThemeView() { Title = "Led Violet", Theme = ClockThemes.LedClockViolet });
            Themes.Add(new ClockThemeView() { Title = "Led Yellow", Theme = ClockThemes.LedClockYellow });
            // Any add or remove on this collection recomputes ThemeViewModel.IsAlarmEnabled.
            Alarms.CollectionChanged+=AlarmsCollectionChanged;
            // Flip Clock stays selected until LoadSettings finds a saved theme.
            CurrentTheme = Themes[0];

           
            SnoozeIntervals.Add( new SnoozeInterval() {Title = AppResources.Minutes2Label, Interval = 2});
            SnoozeIntervals.Add(new SnoozeInterval() { Title = AppResources.Minutes5Label, Interval = 5 });
            SnoozeIntervals.Add(new SnoozeInterval() { Title = AppResources.Minutes10Label, Interval = 10 });
            SnoozeIntervals.Add(new SnoozeInterval() { Title = AppResources.Minutes15Label, Interval = 15 });
            SnoozeIntervals.Add(new SnoozeInterval() { Title = AppResources.Minutes30Label, Interval = 30 });
            // The Never entry carries -1 instead of a minute count, so code reading Interval has
            // to treat a negative value as no snooze.
            SnoozeIntervals.Add(new SnoozeInterval() { Title = AppResources.MinutesNeverLabel, Interval = -1 });

            // Titles and file names keep their spaces. AddAlarm builds the sound path from
            // Alarm.AlarmFileName as /Sounds/{name}.wav, so an alarm holding "High Tone" plays
            // /Sounds/High Tone.wav.
            RingThemes.Add( new RingTheme(){Title="Classic",FileName="Classic"});
            RingThemes.Add(new RingTheme() { Title = "Cuckoo", FileName = "Cuckoo" });
            RingThemes.Add(new RingTheme() { Title = "Digital", FileName = "Digital" });
            RingThemes.Add(new RingTheme() { Title = "Electronic", FileName = "Electronic" });
            RingThemes.Add(new RingTheme() { Title = "Guitar", FileName = "Guitar" });
            RingThemes.Add(new RingTheme() { Title = "High Tone", FileName = "High Tone" });
            RingThemes.Add(new RingTheme() { Title = "Marimba", FileName = "Marimba" });
            RingThemes.Add(new RingTheme() { Title = "Old Clock", FileName = "Old Clock" });
            RingThemes.Add(new RingTheme() { Title = "School Bell", FileName = "School Bell" });
            RingThemes.Add(new RingTheme() { Title = "Xylophone", FileName = "Xylophone" });


        }

        private void AlarmsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateAlarms();
        }

        /// <summary>
        /// The flag is true when at least one alarm is enabled, and false for an empty list.
        /// Toggling IsEnabled on an alarm already in the list raises no CollectionChanged, so code
        /// that does that must call this method itself.
        /// </summary>
        public void UpdateAlarms()
        {            
            ThemeViewModel.IsAlarmEnabled = Alarms.Count(a => a.IsEnabled) > 0;
        }

        public List<ClockThemeView> Themes { get; private set; }
        public List<WeatherCode> WeatherCodes { get; private set; }
        public ObservableCollection<Alarm> Alarms { get; private set; }
        public List<SnoozeInterval> SnoozeIntervals { get; private set; }
        public List<RingTheme> RingThemes { get; private set; }

        /// <summary>
        /// Created on first read, so every property that forwards to it can be used at any time.
        /// Assigning a new instance does not copy values held by the old one.
        /// </summary>
        public ThemeViewModel ThemeViewModel
        {
            get { 
                if(_themeViewModel == null )
                    _themeViewModel = new ThemeViewModel();
                return _themeViewModel;
            }
            set { _themeViewModel = value; }
        }

        
        /// <summary>
        /// Returns early when the value is unchanged, so setting the same moment repeatedly updates
        /// nothing. For 15:07:09, 24-hour mode gives Hours "15", Minutes "07", Seconds "09" and an
        /// empty AmPm. 12-hour mode gives Hours "03" and AmPm "PM".
        /// </summary>
        public DateTime Time
        {
            get { return _time; }
            set
            {
                if (value != _time)
                {
                    _time = value;

                    ThemeViewModel.Seconds = _time.Second.ToString("00");
                    ThemeViewModel.Minutes = _time.Minute.ToString("00");

                    // Reads the flag through the Use24HoursMode getter, which takes it from
                    // ThemeViewModel.
                    if (Use24HoursMode)
                    {
                        ThemeViewModel.Hours = _time.ToString("HH");               
                        ThemeViewModel.AmPm = String.Empty;                
                    }
                    else
                    {
                        ThemeViewModel.Hours = _time.ToString("hh");
                        // The invariant culture keeps the designator as AM/PM, while the day and
                        // month names below follow the current culture.
                        ThemeViewModel.AmPm = _time.ToString("tt", System.Globalization.CultureInfo.InvariantCulture);                   
                    }

                    ThemeViewModel.Time = _time;
                    // The cast gives 0 for Sunday through 6 for Saturday.
                    ThemeViewModel.DayOfWeek = (int)_time.DayOfWeek;
                    // In an English culture this gives "MON, 5 MAR", "Monday, 5 March", "5 MARCH"
                    // and "MARCH" for the date fields.
                    ThemeViewModel.Date = _time.ToString("ddd, d MMM").ToUpper();
                    ThemeViewModel.DateMiddle = _time.ToString("dddd, d MMMM");
                    ThemeViewModel.DateShort = _time.ToString("d MMMM").ToUpper();
                    // The leading space makes this a custom format that yields only the day
                    // number. A lone "d" would be read as the standard short-date pattern instead.
                    ThemeViewModel.Day = _time.ToString(" d").ToUpper();
                    ThemeViewModel.Month = _time.ToString("MMMM").ToUpper();
                    NotifyPropertyChanged("Time");
                }
            }
        }

        /// <summary>
        /// ThemeViewModel.ShowDate holds the real value; the field only caches the last value read
        /// or set. The getter refreshes that cache before returning it.
        /// </summary>
        public bool ShowDate
        {
            get
            {                
                _showDate = ThemeViewModel.ShowDate;
                return _showDate;
            } 
            set
            {
                if (value != _showDate)
                {
                    _showDate = value;
                    ThemeViewModel.ShowDate = _showDate;
                    NotifyPropertyChanged("ShowDate");
                }
            }
        }

        public bool UseCelsius
        {
            get
            {
                return _useCelsius;
            }
            set
            {
                if (value != _useCelsius)
                {
                    _useCelsius = value;
                    NotifyPropertyChanged("UseCelsius");
                }
            }
        }

        public bool ShowWeather
        {
            get
            {
                return _showWeather;
            }
            set
            {
                if (value != _showWeather)
                {
                    _showWeather = value;
                    NotifyPropertyChanged("ShowWeather");
                }
            }
        }

        /// <summary>
        /// The loading and error paths in SetWeather leave WeatherIcon as it was, so this is the
        /// way to blank the icon as well as the text.
        /// </summary>
        public void ClearWeather()
        {
            ThemeViewModel.WeatherTemperature = string.Empty;
            ThemeViewModel.WeatherDetails = string.Empty;
            ThemeViewModel.WeatherIcon = string.Empty;
        }

        /// <summary>
        /// Code 0 and code -1 only set status text and leave the icon unchanged. For code 113 with
        /// tempC "21" and tempF "70", Celsius mode gives "21°C" and details "21°C, Clear", while
        /// Fahrenheit gives "70°". A code missing from WeatherCodes changes nothing.
        /// </summary>
        public void SetWeather(int weatherCode, string tempC, string tempF)
        {
            if (weatherCode == 0)
            {
                ThemeViewModel.WeatherTemperature = "connection problem";
                ThemeViewModel.WeatherDetails = "connection problem";
                return;
            }

            if (weatherCode == -1)
            {
                ThemeViewModel.WeatherTemperature = "loading...";
                ThemeViewModel.WeatherDetails = "loading...";
                return;
            }

            var wc = WeatherCodes.FirstOrDefault(c => c.Code == weatherCode);
            if (wc != null)
            {
                var temperature = ( UseCelsius ? tempC + "°C" : tempF + "°");
                ThemeViewModel.WeatherTemperature = temperature;
                ThemeViewModel.WeatherDetails = String.Format("{0}, {1}",temperature , wc.Description);

                // The day icon is used only strictly after 05:00 and strictly before 20:00. So
                // 19:59 shows the day icon, while exactly 05:00 and 20:00 show the night one.
                if (DateTime.Now > DateTime.Today.AddHours(5))
                {
                    if (DateTime.Now < DateTime.Today.AddHours(20))
                    {
                        ThemeViewModel.WeatherIcon = wc.DayImage;
                    }
                    else
                    {
                        ThemeViewModel.WeatherIcon = wc.NightImage;
                    }
                }
                else
                {
                    ThemeViewModel.WeatherIcon = wc.NightImage;
                }                
            }
        }


        /// <summary>
        /// Like ShowDate, the value lives on ThemeViewModel and the field only caches it. The Time
        /// setter reads this flag, so a change takes effect at the next differing Time.
        /// </summary>
        public bool Use24HoursMode
        {
            get 
            {
                _use24HoursMode = ThemeViewModel.Use24HoursMode;
                return _use24HoursMode;
            } 
            set
            {
                if (value != _use24HoursMode)
                {
                    _use24HoursMode = value;
                    ThemeViewModel.Use24HoursMode = _use24HoursMode;
                    NotifyPropertyChanged("Use24HoursMode");
                }
            }
        }
        
        public bool UseLocation
        {
            get { return _useLocation; }
            set
            {
                if (value != _useLocation)
                {
                    _useLocation = value;
                    NotifyPropertyChanged("UseLocation"); 
                }
            }
        }

        public ClockThemeView CurrentTheme
        {
            get { return _currentTheme; }
            set
            {
                if (value != _currentTheme)
                {
                    _currentTheme = value;
                    NotifyPropertyChanged("CurrentTheme"); 
                }
            }
        }


        public bool FlashLightEnabled
        {
            get { return _flashLightEnabled; }
            set
            {
                if (value != _flashLightEnabled)
                {
                    _flashLightEnabled = value;
                    NotifyPropertyChanged("FlashLightEnabled");
                }
            }
        }

        public bool UseLiveTile
        {
            get { return _useLiveTile; }
            set
            {
                if (value != _useLiveTile)
                {
                    _useLiveTile = value;
                    NotifyPropertyChanged("UseLiveTile");
                }
            }
        }

        public bool UseInvertedTile
        {
            get { return _useInvertedTile; }
            set
            {
                if (value != _useInvertedTile)
                {
                    _useInvertedTile = value;
                    NotifyPropertyChanged("UseInvertedTile");
                }
            }
        }		
		

        /// <summary>
        /// SaveDate must be stamped before anything is written, because LoadSettings uses it to
        /// decide whether a one-shot alarm has already fired. An exception from the phone scheduler
        /// while registering an alarm leaves this method before any setting is stored.
        /// </summary>
        public void SaveSettings()
        {
            foreach (var alarm in Alarms)
            {
                alarm.SaveDate = DateTime.Now;
                SetBackgroundAlarm(alarm);
            }

            // Stored as an Alarm[], which LoadSettings casts back to the same type. Each
            // SetSetting call saves on its own, so a failure loses only that key.
            SetSetting("Alarms", Alarms.ToArray());
            // The theme is stored as the enum's integer value, which is the form LoadSettings
            // compares against.
            SetSetting("ClockTheme",(int)CurrentTheme.Theme);
            SetSetting("Use24HoursMode", Use24HoursMode);
            SetSetting("ShowDate", ThemeViewModel.ShowDate);
            SetSetting("ShowSeconds", ThemeViewModel.ShowSeconds);
            SetSetting("ShowWeather", ShowWeather);
            SetSetting("UseCelsius", UseCelsius);            
            SetSetting("UseLiveTile", UseLiveTile);
            SetSetting("UseInvertedTile", UseInvertedTile);
            SetSetting("UseLocation", UseLocation);

            // Logging runs inside a catch-all, so an analytics failure never surfaces after the
            // settings have been written.
            try
            {
                var parameters = new List<Parameter>() {
                    new Parameter("Theme", CurrentTheme.Title),
                    new Parameter("AlarmsCount", Alarms.Count.ToString( CultureInfo.InvariantCulture)),
                    new Parameter("Clock24Hours", Use24HoursMode ? "Yes":"No"),
                    new Parameter("ShowDate", ThemeViewModel.ShowDate ? "Yes" : "No"),      
                    new Parameter("UseCelsius", UseCelsius ? "Yes" : "No"),
                    new Parameter("ShowWeather", ShowWeather ? "Yes" : "No"), 
                    new Parameter("UseLiveTile", UseLiveTile ? "Yes" : "No"),
                    new Parameter("UseInvertedTile", UseInvertedTile ? "Yes" : "No"),					
                    new Parameter("ShowSeconds", ThemeViewModel.ShowSeconds ? "Yes" : "No")
                    };

                FlurryWP7SDK.Api.LogEvent("SavedSettings", parameters);
            }
            catch
            {}
        }

        /// <summary>
        /// Removes the old scheduled entries first, so a changed day set or a disabled alarm leaves
        /// nothing stale and the fresh Add calls do not hit an existing name. All seven days
        /// register one daily entry named by Id. No days registers one one-shot entry. Otherwise
        /// there is one weekly entry per day: Monday and Wednesday give the entries Id-day1 and
        /// Id-day3.
        /// </summary>
        private void SetBackgroundAlarm(Alarm alarm)
        {
            RemoveBackgroundAlarm(alarm);

            if( alarm.IsEnabled )
            {
                if (alarm.RecurringDays.Count == 7)
                {
                    AddAlarm(alarm, null, RecurrenceInterval.Daily);
                }
                else if (alarm.RecurringDays.Count == 0)
                {
                    AddAlarm(alarm, null, RecurrenceInterval.None);
                }
                else
                {
                    foreach( var day in alarm.RecurringDays )
                    {
                        AddAlarm(alarm, day, RecurrenceInterval.Weekly);
                    }
                }
            }            
        }

        /// <summary>
        /// The names built here, Id and Id-dayN, are the same ones RemoveBackgroundAlarm looks for.
        /// A null alarm name becomes empty content.
        /// </summary>
        private void AddAlarm(Alarm alarm, DayOfWeek? day, RecurrenceInterval interval)
        {
            var id = alarm.Id.ToString();
            if (day != null)
                id = string.Format("{0}-day{1}", alarm.Id.ToString(), (int)day);

            var reminder = new Microsoft.Phone.Scheduler.Alarm(id);
            reminder.Content = alarm.Name  ?? "";
            reminder.BeginTime = GetOccuranceDay(alarm.AlarmTime, day);
            reminder.Sound = new Uri(string.Format("/Sounds/{0}.wav", alarm.AlarmFileName), UriKind.Relative);
            reminder.RecurrenceType = interval;            

            ScheduledActionService.Add(reminder);
        }

        /// <summary>
        /// Only the time of day of the alarm time is used. Without a weekday, the result is today
        /// if that time is still ahead, otherwise tomorrow; at 22:00 an alarm for 07:00 goes to
        /// tomorrow 07:00. With a weekday, the date steps forward from today until both the weekday
        /// matches and the time is not yet past, so the loop runs at most eight times. On a
        /// Wednesday at 08:00, a Wednesday 07:00 alarm lands a week later, but at 06:00 it lands
        /// today.
        /// </summary>
        private DateTime GetOccuranceDay(DateTime time, DayOfWeek? day)
        {
            var timeOfDay = time - time.Date;

            var date = DateTime.Today;

            if (day == null)
            {
                if (date + timeOfDay > DateTime.Now)
                    return date + timeOfDay;

                return date.AddDays(1) + timeOfDay;
            }

            while (date.DayOfWeek != day.Value || date+timeOfDay < DateTime.Now)
            {
                date = date.AddDays(1);
            }

            return date + timeOfDay;
        }

        /// <summary>
        /// If the stored value is not an Alarm[], the cast throws and the current list is reused.
        /// Alarms is cleared and filled again. A one-shot alarm's due time is worked out from
        /// the hour and minute of SaveDate and AlarmTime. Saved at 23:00 on the 5th with an alarm
        /// at 07:00, it was due at 07:00 on the 6th, and it is disabled if that moment has passed.
        /// Every scheduled entry is then removed, so nothing stays scheduled until SaveSettings
        /// runs again.
        /// </summary>
        public void LoadSettings()
        {
            Alarm[] alarms = null;
           
            try
            {
                alarms = (Alarm[])GetSetting("Alarms", Alarms.ToArray());
            }
            catch (Exception )
            {
                alarms = Alarms.ToArray();      
            }

            Alarms.Clear();

            foreach( var alarm in alarms)
            {
                if (alarm.IsEnabled)
                {
                    if (alarm.RecurringDays == null || alarm.RecurringDays.Count == 0)
                    {
                        DateTime alarmDateTime;

                        if (DateTime.Today + new TimeSpan(alarm.SaveDate.Hour, alarm.SaveDate.Minute, 0) > DateTime.Today + new TimeSpan(alarm.AlarmTime.Hour, alarm.AlarmTime.Minute, 0))
                        {
                            alarmDateTime = alarm.SaveDate.Date.AddDays(1) + new TimeSpan(alarm.AlarmTime.Hour, alarm.AlarmTime.Minute,0);
                        }
                        else
                        {
                            alarmDateTime = alarm.SaveDate.Date + new TimeSpan(alarm.AlarmTime.Hour, alarm.AlarmTime.Minute, 0);
                        }

                        if (alarmDateTime < DateTime.Now)
                        {
                            alarm.IsEnabled = false;
                        }
                    }
                }

                Alarms.Add(alarm);
            }

            foreach (var alarm in Alarms)
            {
                RemoveBackgroundAlarm(alarm);
            }


            // FirstOrDefault yields null when no Themes entry has the stored integer, with 1 used
            // if nothing was saved.
            CurrentTheme = Themes.FirstOrDefault(t => (int)t.Theme == (int)GetSetting("ClockTheme", 1));
            Use24HoursMode = (bool)GetSetting("Use24HoursMode", false);
            ShowDate = (bool)GetSetting("ShowDate", true);
            UseCelsius = (bool)GetSetting("UseCelsius", false);
            UseLocation = (bool)GetSetting("UseLocation", false);
            ShowWeather = (bool)GetSetting("ShowWeather", false);			
            // The live tile defaults to on; every other flag defaults to off except ShowDate.
            UseLiveTile =  (bool)GetSetting("UseLiveTile",true);
            UseInvertedTile = (bool)GetSetting("UseInvertedTile", false);
			// There is no wrapper property for this flag on this class, so it is written to
			// ThemeViewModel directly.
			ThemeViewModel.ShowSeconds = (bool)GetSetting("ShowSeconds", false);
            // Each add already raised AlarmsCollectionChanged; IsAlarmEnabled is recomputed once
            // more here when loading is done.
            UpdateAlarms();
        }


        /// <summary>
        /// Covers both naming forms that AddAlarm uses, the plain Id and Id-day0 through Id-day6,
        /// so it works whatever recurrence the alarm had before. Each name is checked with Find, so
        /// Remove is only called for entries that exist.
        /// </summary>
        private void RemoveBackgroundAlarm(Alarm alarm)
        {

            if( ScheduledActionService.Find(alarm.Id.ToString()) != null)
            {                
                ScheduledActionService.Remove(alarm.Id.ToString());        
            }

            // remove alarms with id "alarmId-dayX" where X is day of week number (Sunday == 0)            
            for (int i = 0; i < 7; i++)
            {
                var id = string.Format("{0}-day{1}", alarm.Id.ToString(), i);
                if (ScheduledActionService.Find(id) != null)
                {
                    ScheduledActionService.Remove(id);
                }
            }
        }

        /// <summary>
        /// Returns the stored object as is or the given default. The caller casts it, so a stored
        /// value of another type throws at the caller; only the Alarms read guards against that.
        /// </summary>
        private object GetSetting(string key, object defaultValue)
        {
            var settings = IsolatedStorageSettings.ApplicationSettings;
            if( settings.Contains(key))
            {
                return settings[key];
            }
            return defaultValue;
        }

        /// <summary>
        /// Saves to storage on every call, and any exception is swallowed, so the caller is never
        /// told that a value was not written.
        /// </summary>
        private void SetSetting(string key, object value)
        {
            try
            {
                var settings = IsolatedStorageSettings.ApplicationSettings;
                settings[key] = value;
                settings.Save();
            }
            catch (Exception)
            { }
        }
    }
}
