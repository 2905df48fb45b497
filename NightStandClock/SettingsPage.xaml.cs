/*
 * Settings and about page bound to the shared App.ViewModel. A pivot holds the alarm list and the
 * about links, and the application bar shows only on the alarm item. Every navigation away from
 * the page calls UpdateAlarms on the view model. Most about buttons open a phone task and log a
 * named analytics event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using EvviTia.Common.Tasks;
using FlurryWP7SDK;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using NightStandClock.Common;
using NightStandClock.ViewModels;
using Telerik.Windows.Controls;

namespace NightStandClock
{
    public partial class SettingsPage : PhoneApplicationPage
    {
        // Constructor
        public SettingsPage()
        {
            InitializeComponent();

            // This is the same view model instance that the app saves on deactivation and on
            // closing.
            DataContext = App.ViewModel;

            Loaded += SettingsPageLoaded;
        }

        private void SettingsPageLoaded(object sender, RoutedEventArgs e)
        {
            // The first bar button's label is set in code from localized resources, and the guard
            // covers a page with no bar or no buttons.
            if (ApplicationBar != null && ApplicationBar.Buttons.Count > 0)
            {
                var button = (ApplicationBarIconButton)ApplicationBar.Buttons[0];

                button.Text = AppResources.AddAlarmAppbarText;
            }
        }

        // Navigated to
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // This runs on every navigation away, including the move to EditAlarm, not only when
            // the page is left for good.
            App.ViewModel.UpdateAlarms();
        }

        private void ContactButtonClick(object sender, RoutedEventArgs e)
        {
            AboutTasks.ShowFeedbackComposer(Variables.ApplicationName);

            Api.LogEvent("Contact_Support");
        }

        private void RateButtonClick(object sender, RoutedEventArgs e)
        {
            AboutTasks.ShowReviewTask();

            Api.LogEvent("Rate_App");
        }

        private void VisitSiteButtonClick(object sender, RoutedEventArgs e)
        {
            AboutTasks.ShowWebSite();
        }

        private void FollowButtonClick(object sender, RoutedEventArgs e)
        {
            AboutTasks.ShowTwitterPage();

            Api.LogEvent("Visit_Twitter");
        }

        private void FacebookButtonClick(object sender, RoutedEventArgs e)
        {
            AboutTasks.ShowFacebookPage();

            Api.LogEvent("Visit_Facebook");
        }

        private void CheckAppsButtonClick(object sender, RoutedEventArgs e)
        {
            AboutTasks.ShowOtherApps();

            Api.LogEvent("Check_Apps");
        }

        private void BuyButtonClick(object sender, RoutedEventArgs e)
        {
            AboutTasks.ShowBuyDialog();
        }

        private void PhoneApplicationPageLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void PivotLoadedPivotItem(object sender, PivotItemEventArgs e)
        {
            if (ApplicationBar != null)
            {
                // Shows the application bar only while the alarm pivot item is the one loaded.
                ApplicationBar.IsVisible = e.Item == alarmPivotItem;

                if (e.Item == aboutPivotItem)
                {
                    Api.LogEvent("Open_About");
                }
            }
        }

        private void AddAlarmButtonClick(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/EditAlarm.xaml", UriKind.Relative));
        }

        private void AlarmButtonClick(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the clicked Button, and its DataContext is the templated Alarm;
            // the cast throws if the context is any other type.
            var button = e.OriginalSource as Button;

            if (button != null && button.DataContext != null)
            {
                var alarm = (Alarm)button.DataContext;

                // The alarm Id goes in the query string, for example /EditAlarm.xaml?id=3, while
                // the add button navigates with no id.
                NavigationService.Navigate(new Uri(string.Format("/EditAlarm.xaml?id={0}", alarm.Id), UriKind.Relative));
            }
        }

        private void PolicyButtonClick(object sender, RoutedEventArgs e)
        {
            var task = new WebBrowserTask { Uri = new Uri("http://evvitia.com/clock-privacy-policy.html") };
            task.Show();
        }
    }
}
