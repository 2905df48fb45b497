/*
 * Holds the display state a clock theme binds to: the time as a DateTime and as hour, minute,
 * second and AM/PM strings, several date strings, the day of week, an alarm flag, display options,
 * an accent brush and weather text. Every setter stores the value and calls NotifyPropertyChanged
 * with the property's name only when the new value differs, so writing the same value again raises
 * nothing. The class computes nothing itself, so whoever sets it must keep the parts consistent
 * with one another.
 */
using System;
using System.Windows.Media;
namespace NightStandClock.ViewModels
{
    public class ThemeViewModel : BaseViewModel
    {
        public ThemeViewModel()
        {
        }

        private string _hours;
        private string _minutes;
        private string _seconds;
        private string _ampm;
        /// <summary>
        /// Kept as a plain int rather than System.DayOfWeek; InvertedDayVisibilityConverter unboxes
        /// exactly an int, while the day-name converter would only print the number.
        /// </summary>
        private int _dayOfWeek;
        private DateTime _time;
        private bool _isAlarmEnabled;
        private string _date;
        private string _dateShort;
        private string _day;
        private string _month;
        /// <summary>
        /// The date starts visible; every other flag starts false until set.
        /// </summary>
        private bool _showDate = true;
        private bool _showSeconds;
        private string _dateMiddle;
        private bool _use24HoursMode;
        private SolidColorBrush _clockAccentColor;

        private string _weatherDetails;
        private string _weatherIcon;
        private string _weatherTemperature;


        #region Properties

        public DateTime Time
        {
            get { return _time; }
            set
            {
                // DateTime equality compares ticks, so any change, even within the same second,
                // notifies; Kind is ignored, so the same ticks with a different Kind do not
                // notify.
                if (value != _time)
                {
                    _time = value;
                    // The string must match the property name exactly, since bindings match on it
                    // and a mismatch raises no error.
                    NotifyPropertyChanged("Time");
                }
            }
        }

        public string Hours
        {
            get { return _hours; }
            set
            {
                // Strings compare by content, so an equal string freshly formatted on each update
                // does not notify; null and empty count as different.
                if (value != _hours)
                {
                    _hours = value;
                    NotifyPropertyChanged("Hours");
                }
            }
        }

        public string Minutes
        {
            get { return _minutes; }
            set
            {
                if (value != _minutes)
                {
                    _minutes= value;
                    NotifyPropertyChanged("Minutes");
                }
            }
        }


        public string Seconds
        {
            get { return _seconds; }
            set
            {
                if (value != _seconds)
                {
                    _seconds = value;
                    NotifyPropertyChanged("Seconds");
                }
            }
        }

        public string AmPm
        {
            get { return _ampm; }
            set
            {
                if (value != _ampm)
                {
                    _ampm = value;
                    NotifyPropertyChanged("AmPm");
                }
            }
        }

        public int DayOfWeek
        {
            get { return _dayOfWeek; }
            set
            {
                // Plain int comparison with no range check, so values outside 0 to 6 are stored
                // and announced as given.
                if (value != _dayOfWeek)
                {
                    _dayOfWeek = value;
                    NotifyPropertyChanged("DayOfWeek");
                }
            }
        }

        public bool IsAlarmEnabled
        {
            get { return _isAlarmEnabled; }
            set
            {
                if (value != _isAlarmEnabled)
                {
                    _isAlarmEnabled = value;
                    NotifyPropertyChanged("IsAlarmEnabled");
                }
            }
        }

        public string Date
        {
            get { return _date; }
            set
            {
                if (value != _date)
                {
                    _date = value;
                    NotifyPropertyChanged("Date");
                }
            }
        }

        public string DateShort
        {
            get { return _dateShort; }
            set
            {
                if (value != _dateShort)
                {
                    _dateShort = value;
                    NotifyPropertyChanged("DateShort");
                }
            }
        }

        public string DateMiddle
        {
            get { return _dateMiddle; }
            set
            {
                if (value != _dateMiddle)
                {
                    _dateMiddle = value;
                    NotifyPropertyChanged("DateMiddle");
                }
            }
        }

        public string Day
        {
            get { return _day; }
            set
            {
                if (value != _day)
                {
                    _day = value;
                    NotifyPropertyChanged("Day");
                }
            }
        }

        public string Month
        {
            get { return _month; }
            set
            {
                if (value != _month)
                {
                    _month = value;
                    NotifyPropertyChanged("Month");
                }
            }
        }

        public bool ShowDate
        {
            get { return _showDate; }
            set
            {
                // Turning the date off only changes this flag; the date strings keep their values.
                if (value != _showDate)
                {
                    _showDate = value;
                    NotifyPropertyChanged("ShowDate");
                }
            }
        }

        public bool ShowSeconds
        {
            get { return _showSeconds; }
            set
            {
                if (value != _showSeconds)
                {
                    _showSeconds = value;
                    NotifyPropertyChanged("ShowSeconds");
                }
            }
        }

        public bool Use24HoursMode 
        {
            get { return _use24HoursMode; }
            set
            {
                // Only the flag is stored and announced; Hours and AmPm are not reformatted here
                // when it changes.
                if (value != _use24HoursMode)
                {
                    _use24HoursMode = value;
                    NotifyPropertyChanged("Use24HoursMode");
                }
            } 
        }

         public SolidColorBrush ClockAccentColor
        {
            get { return _clockAccentColor; }
            set
            {
                // Brushes compare by reference, so a new SolidColorBrush of the same colour still
                // notifies, while changing Color on the brush already assigned does not.
                if (value != _clockAccentColor)
                {
                    _clockAccentColor = value;
                    NotifyPropertyChanged("ClockAccentColor");
                }
            }
        }
        public string WeatherDetails
        {
            get
            {
                return _weatherDetails;
            }
            set
            {
                // The weather fields follow the same rule; setting null clears the text and
                // notifies only if text was present.
                if (value != _weatherDetails)
                {
                    _weatherDetails = value;
                    NotifyPropertyChanged("WeatherDetails");
                }
            }
        }

        public string WeatherTemperature
        {
            get
            {
                return _weatherTemperature;
            }
            set
            {
                if (value != _weatherTemperature)
                {
                    _weatherTemperature = value;
                    NotifyPropertyChanged("WeatherTemperature");
                }
            }
        }

        public string WeatherIcon
        {
            get
            {
                return _weatherIcon;
            }
            set
            {
                if (value != _weatherIcon)
                {
                    _weatherIcon = value;
                    NotifyPropertyChanged("WeatherIcon");
                }
            }
        }



        #endregion
    }
}
