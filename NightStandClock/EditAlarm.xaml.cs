/*
 * Code-behind for the page that creates or edits one alarm. OnNavigatedTo reads an "id" query
 * value into _id: an empty Guid fills in defaults, and any other value copies that alarm from
 * App.ViewModel.Alarms into the pickers and adds a delete button. Save writes the picker values
 * back onto the same alarm object, or appends a new one, and then goes back. Delete removes the
 * alarm and goes back. Every entry to the page, and every change of the sound picker, stops the
 * shared SimpleSoundPlayer, so a preview ring does not keep playing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Navigation;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Primitives;
using NightStandClock.Common;
using System.Device.Location;

namespace NightStandClock
{
    public partial class EditAlarm : PhoneApplicationPage
    {
        /// <summary>
        /// Id of the alarm being edited. Guid.Empty means a new, unsaved alarm, and every lookup
        /// and the add-versus-update choice in save branch on this value.
        /// </summary>
        private Guid _id;

        /// <summary>
        /// The picker sources are set here, before Loaded and OnNavigatedTo run, so that LoadAlarm
        /// can select items that already exist in those lists.
        /// </summary>
        public EditAlarm()
        {
            InitializeComponent();

            snoozePicker.ItemsSource = App.ViewModel.SnoozeIntervals;
            soundPicker.ItemsSource = App.ViewModel.RingThemes;

            DaysPicker.ItemsSource = GetAlarmDays();
            DaysPicker.SummaryForSelectedItemsDelegate = ReminderSummaryDelegate;

            Loaded += new RoutedEventHandler(EditAlarmLoaded);
        }

        /// <summary>
        /// Looked up again on every read, so it is null for a new alarm, and also when the id
        /// matches no alarm in the collection.
        /// </summary>
        private ViewModels.Alarm Alarm
        {
            get
            {
                return _id != Guid.Empty
                    ? App.ViewModel.Alarms.FirstOrDefault(a => a.Id == _id)
                    : null;
            }
        }

        private void EditAlarmLoaded(object sender, RoutedEventArgs e)
        {
            // Leaves the days picker with no selection when there are no repeat days, so a
            // one-time alarm shows an empty summary.
            if (Alarm == null || Alarm.RecurringDays == null || Alarm.RecurringDays.Count == 0)
            {
                DaysPicker.SelectedItems.Clear();
            }

            // Application bar buttons are not part of the visual tree, so their localized text is
            // set in code rather than bound.
            if (ApplicationBar != null && ApplicationBar.Buttons.Count > 0)
            {
                ((ApplicationBarIconButton)ApplicationBar.Buttons[0]).Text = AppResources.SaveText;
            }
        }

        private object ReminderSummaryDelegate(IList list)
        {
            return DaysOfWeekHelper.SummarizeDaysOfWeek(list);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            //Ensure to stop the sound player if it was used in alarm configuration
            SimpleSoundPlayer.Stop();

            // Coming back to this page keeps the fields as the user left them, instead of
            // reloading them from the stored alarm.
            if (e.NavigationMode == NavigationMode.Back)
            {
                return;
            }

            // A missing "id" key or a value that is not a valid Guid throws; the catch treats both
            // as a new alarm.
            try
            {
                this._id = Guid.Parse(NavigationContext.QueryString["id"]);
            }
            catch
            {
                this._id = Guid.Empty;
            }

            if (_id == Guid.Empty)
            {
                PageTitle.Text = AppResources.NewText;
                InitAlarm();
            }
            else
            {
                PageTitle.Text = AppResources.EditText;
                LoadAlarm();
                AddDeleteButton();
            }
        }

        /// <summary>
        /// Monday comes first here, although DayOfWeek numbers Sunday as 0, so the picker lists the
        /// week Monday through Sunday.
        /// </summary>
        private IEnumerable<DayOfWeek> GetAlarmDays()
        {
            var range = new List<DayOfWeek>
                    {
                                        DayOfWeek.Monday,
                                        DayOfWeek.Tuesday,
                                        DayOfWeek.Wednesday,
                                        DayOfWeek.Thursday,
                                        DayOfWeek.Friday,
                                        DayOfWeek.Saturday,
                                        DayOfWeek.Sunday,
                    };

            return range;
        }

        private void InitAlarm()
        {
            // Only the time of day matters for the picker, so a new alarm starts at 07:00 on a
            // fixed date.
            TimePicker.Value = new DateTime(2000, 1, 1, 7, 0, 0);
            nameTextBox.Text = AppResources.DefaultAlarmName;
        }

        private void LoadAlarm()
        {
            var alarm = App.ViewModel.Alarms.FirstOrDefault(a => a.Id == _id);
            if (alarm != null)
            {
                // FirstOrDefault returns null when the stored interval or file name matches no
                // list entry, and the picker is then left with nothing selected.
                var interval = App.ViewModel.SnoozeIntervals.FirstOrDefault(i => i.Interval == alarm.SnoozeInterval);
                snoozePicker.SelectedItem = interval;

                var ringTheme = App.ViewModel.RingThemes.FirstOrDefault(i => i.FileName == alarm.AlarmFileName);
                soundPicker.SelectedItem = ringTheme;

                TimePicker.Value = alarm.AlarmTime;

                nameTextBox.Text = alarm.Name;

                // Days are added without clearing first. The else branch adds an item and then
                // clears the list, so it ends with no days selected.
                if (alarm.RecurringDays != null && alarm.RecurringDays.Count > 0)
                {
                    foreach (var dayOfWeek in alarm.RecurringDays)
                    {
                        DaysPicker.SelectedItems.Add(dayOfWeek);
                    }
                }
                else
                {
                    DaysPicker.SelectedItems.Add(DayOfWeek.Wednesday);
                    DaysPicker.SelectedItems.Clear();
                }
            }
        }

        public void AddDeleteButton()
        {
            // The count check keeps a second delete button from being added when the page is shown
            // again for an edit.
            if (this.ApplicationBar.Buttons.Count < 2)
            {
                var button = new ApplicationBarIconButton(new Uri("/Images/appbar.delete.rest.png", UriKind.Relative));
                button.Text = AppResources.DeleteText;
                button.Click += DeleteButtonClick;
                this.ApplicationBar.Buttons.Add(button);
            }
        }

        private void DeleteButtonClick(object sender, EventArgs e)
        {
            var alarm = App.ViewModel.Alarms.FirstOrDefault(a => a.Id == _id);
            App.ViewModel.Alarms.Remove(alarm);

            NavigationService.GoBack();
        }

        private void SaveButtonClick(object sender, EventArgs e)
        {
            // An existing alarm is changed in place, so views bound to it see the update without
            // being added to the collection again.
            var alarm = _id == Guid.Empty
                ? new ViewModels.Alarm()
                : App.ViewModel.Alarms.FirstOrDefault(a => a.Id == _id);

            if (alarm != null)
            {
                // No field is copied unless a time is set. Even then, saving still enables the
                // alarm and, for a new one, adds it.
                if (TimePicker.Value != null)
                {
                    alarm.AlarmTime = TimePicker.Value.Value;

                    if (DaysPicker.SelectedItems != null)
                    {
                        alarm.RecurringDays = DaysPicker.SelectedItems.Cast<DayOfWeek>().ToList();
                    }

                    var selectedInterval = (ViewModels.SnoozeInterval)snoozePicker.SelectedItem;
                    if (selectedInterval != null)
                    {
                        alarm.SnoozeInterval = selectedInterval.Interval;
                    }

                    if (soundPicker.SelectedItem != null)
                    {
                        alarm.AlarmFileName = ((ViewModels.RingTheme)soundPicker.SelectedItem).FileName;
                    }

                    // Falls back to the time label only when Text is null; an empty name is kept
                    // as it is.
                    alarm.Name = nameTextBox.Text ?? AppResources.TimeLabel;
                }
            }

            if (alarm != null)
            {
                // Saving always switches the alarm on, even if the user had turned it off before
                // editing.
                alarm.IsEnabled = true;
                if (_id == Guid.Empty)
                {
                    App.ViewModel.Alarms.Add(alarm);
                }
            }

            NavigationService.GoBack();
        }


        private void SoundPickerStateChanged(object sender, ListPickerStateChangedEventArgs e)
        {
            SimpleSoundPlayer.Stop();
        }
    }
}
