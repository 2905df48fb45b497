using System;
using System.Diagnostics;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using NightStandClock.ViewModels;
using Telerik.Windows.Controls;
using System.IO.IsolatedStorage;
using EvviTia.Common;
using System.Windows.Navigation;
using NightStandClock.Tiles;
using NightStandClock.Common;
using FlurryWP7SDK;

namespace NightStandClock
{
    public partial class App : Application
    {
        /// <summary>
        /// Created on first access through ViewModel, so every page and tile shares the same
        /// instance for the life of the process.
        /// </summary>
        private static ApplicationViewModel _viewModel;

        public static ApplicationViewModel ViewModel
        {
            get
            {
                if (_viewModel == null)
                {
                    _viewModel = new ApplicationViewModel();
                }
                return _viewModel;
            }
        }

        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            // Subscribed before InitializeComponent so a failure while loading XAML still reaches
            // the handler.
            UnhandledException += Application_UnhandledException;

            InitializeComponent();

            InitializePhoneApplication();
        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void ApplicationLaunching(object sender, LaunchingEventArgs e)
        {
            // Launch path only; Activated calls OnApplicationActivated instead, so the two must
            // stay paired.
            ApplicationUsageHelper.Init("2.1");

            // Disabling idle detection keeps the screen on while a clock face is showing; it must
            // be set again after tombstoning.
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;

            // The "Digits" font is registered per process, so a tombstoned app has to register it
            // again in ApplicationActivated.
            BitmapFont.RegisterFont("/NightStandClock;component/Resources/LedClock/Fonts/", "Digits", new[] { 270});

            SendAnalyticsRequest();

            ViewModel.LoadSettings();
        }

        private static void SendAnalyticsRequest()
        {
            if (LicenseHelper.IsInTrialMode)
            {
                Api.StartSession(Variables.FlurryTrialApiKey);
            }
            else
            {
                Api.StartSession(Variables.FlurryFullApiKey);
            }
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void ApplicationActivated(object sender, ActivatedEventArgs e)
        {
            ApplicationUsageHelper.OnApplicationActivated();

            // With the instance preserved, the view model, font and idle setting all survived in
            // memory, so only the usage helper is notified.
            if (e.IsApplicationInstancePreserved)
                return;

            SendAnalyticsRequest();
            
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;

            BitmapFont.RegisterFont("/NightStandClock;component/Resources/LedClock/Fonts/", "Digits", new[] { 270});

            // Settings are loaded last, after the font and idle mode, matching the launch order.
            ViewModel.LoadSettings();
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void ApplicationDeactivated(object sender, DeactivatedEventArgs e)
        {
            ViewModel.SaveSettings();

            // The tile is redrawn on deactivation so its back shows the alarms as they were just
            // saved.
            SaveTile();
        }

        private void SaveTile()
        {
            // The tile is looked up by the root URI; it may be null when the app is not pinned,
            // which the later check allows for.
            var tile = LiveTileHelper.GetTile(new Uri("/", UriKind.Relative));

            UIElement tileFrontPanel;

            if (!ViewModel.UseInvertedTile)
            {
                tileFrontPanel = new NormalTile();
            }
            else
            {
                tileFrontPanel = new ContrastTile();
            }

            UIElement tileBackPanel = new NormalTileBack();

            //Create the tile data object
            var tileData = new RadExtendedTileData
            {
                VisualElement = tileFrontPanel,
                BackVisualElement = tileBackPanel,
            };

            // update the application tile
            LiveTileHelper.UpdateTile(tile, tileData);

            // When live tiles are off, the back is blanked with empty texts and a relative image
            // URI that is not in the package, so the back no longer shows the alarm panel.
            if (!ViewModel.UseLiveTile && tile != null)
            {
                var data = new StandardTileData
                {
                    BackBackgroundImage = new Uri("IDontExist", UriKind.Relative),
                    BackContent = string.Empty,
                    BackTitle = string.Empty
                };

                tile.Update(data);
            }
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void ApplicationClosing(object sender, ClosingEventArgs e)
        {
            ViewModel.SaveSettings();
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Settings are saved before the debugger break so changes are kept even when the
            // exception ends the process. Before Launching or Activated has created the view model
            // and loaded them, there is nothing to save.
            if (_viewModel != null)
                ViewModel.SaveSettings();

            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool _phoneApplicationInitialized;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            if (_phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new RadPhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Ensure we don't initialize again
            _phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
