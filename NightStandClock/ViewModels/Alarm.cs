/*
 * Defines two data types. WeatherCode is a plain record used for the weather lookup. Alarm is a
 * bindable alarm whose public fields are stored in the settings, while the members marked
 * IgnoreDataMember hold only runtime state such as playing, snoozing and the snooze count.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NightStandClock.ViewModels
{
    public class WeatherCode
    {
        public int Code { get; set; }
        public string Description { get; set; }
        public string NightImage { get; set; }
        public string DayImage { get; set; }
    }

    public class Alarm : BaseViewModel
    {
        private bool _isEnabled;
        private DateTime _alarmTime;
        private List<DayOfWeek> _recurringDays;
        private string _name;

        /// <summary>
        /// Each new alarm gets a fresh Guid. It names every scheduled entry (Id and Id-dayN), so it
        /// must stay the same once the alarm has been saved.
        /// </summary>
        public Alarm()
        {
            Id = Guid.NewGuid();
        }
        
        public Guid Id { get; set; }
        
        [IgnoreDataMember]
        public bool IsPlaying { get; set; }
        [IgnoreDataMember]
        public bool IsInSnoozeMode { get; set; }
        /// <summary>
        /// SaveSettings writes this field. LoadSettings compares its hour and minute with AlarmTime
        /// to work out when a one-shot alarm was due.
        /// </summary>
        public DateTime SaveDate { get; set; }
        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }
        [IgnoreDataMember]
        public int SnoozeCount { get; set; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (value != _isEnabled)
                {
                    _isEnabled = value;
                    NotifyPropertyChanged("IsEnabled");
                }
            }
        }

      
        /// <summary>
        /// Only the hour and minute matter when scheduling and loading; the date part is ignored.
        /// </summary>
        public DateTime AlarmTime
        {
            get { return _alarmTime; }
            set
            {
                if (value != _alarmTime)
                {
                    _alarmTime = value;
                    NotifyPropertyChanged("AlarmTime");
                }
            }
        }

        public int SnoozeInterval { get; set; }
        public string AlarmFileName { get; set; }

        /// <summary>
        /// An empty list means a one-shot alarm, all seven days mean daily, and anything else means
        /// one weekly entry per day. The setter compares references, so changing the list in place
        /// raises no notification.
        /// </summary>
        public List<DayOfWeek> RecurringDays
        {
            get { return _recurringDays; }
            set
            {
                if( value != _recurringDays )
                {
                    _recurringDays = value;
                    NotifyPropertyChanged("RecurringDays");
                }
            }
        }


    }
}
