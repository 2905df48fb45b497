/*
 * Launches phone tasks that take the user out of the app: a support email to a fixed recipient,
 * the browser on the maker's site and social pages, and store pages to review this app, search the
 * maker's apps or buy. Each method builds a task object, fills in its fields and calls Show, which
 * hands control to the system. Nothing is returned or awaited, and no method keeps any state.
 */
using System;
using System.Windows;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Tasks;

namespace EvviTia.Common.Tasks
{
    public static class AboutTasks
    {
        public static void ShowEmailComposer(string subject)
        {
            EmailComposeTask emailcomposertask = new EmailComposeTask
            {
                To = "support@appmaker.example",
                Subject = subject
            };
            emailcomposertask.Show();
        }

        public static void ShowFeedbackComposer(string applicationName)
        {
            // The subject is the app name followed by " support", so "Notes" gives "Notes
            // support".
            ShowEmailComposer(string.Format("{0} support", applicationName));
        }

        public static void ShowReviewTask()
        {
            // The review task has no fields to set, so it always opens the review page of the app
            // that is running.
            MarketplaceReviewTask reviewTask = new MarketplaceReviewTask();
            reviewTask.Show();
        }

        public static void ShowWebSite()
        {
            WebBrowserTask webbrowsertask = new WebBrowserTask
            {
                Uri = new Uri("http://appmaker.example")
            };
            webbrowsertask.Show();
        }

        public static void ShowTwitterPage()
        {
            WebBrowserTask webbrowsertask = new WebBrowserTask
            {
                Uri = new Uri("http://twitter.com/appmakerdevs")
            };
            webbrowsertask.Show();
        }

        public static void ShowFacebookPage()
        {
            WebBrowserTask webbrowsertask = new WebBrowserTask
            {
                Uri = new Uri("https://www.facebook.com/appmakerdevs")
            };
            webbrowsertask.Show();
        }

        public static void ShowOtherApps()
        {
            MarketplaceSearchTask marketplaceSearchTask = new MarketplaceSearchTask
            {
                SearchTerms = "EvviTia"
            };
            marketplaceSearchTask.Show();
        }

        public static void ShowBuyDialog()
        {
            // No content identifier is set, so the detail page shown is the current app's own,
            // where a trial can be bought.
            MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
            marketplaceDetailTask.Show();
        }
    }
}
