/*
 * Stand-in for the phone's shell services (Microsoft.Phone.Shell, .Tasks, .Marketplace,
 * .Scheduler): the app lifecycle, the Start tile, the tasks that leave the app (handed to the
 * phone's user), the store licence (always a trial here) and the scheduled alarms, kept in the
 * phone's storage folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Xna.Framework;
using WindowsPhone;

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode
    {
        Enabled, Disabled
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
        public ActivatedEventArgs(bool isApplicationInstancePreserved)
        {
            IsApplicationInstancePreserved = isApplicationInstancePreserved;
        }

        public bool IsApplicationInstancePreserved { get; private set; }
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    /// <summary>
    /// This stub has no State dictionary, unlike the real service. Its lifecycle events fire only
    /// through the internal Raise methods.
    /// </summary>
    public class PhoneApplicationService : IApplicationService
    {
        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        public void StartService(ApplicationServiceContext context)
        {
            Current = this;
        }

        public void StopService()
        {
        }

        internal void RaiseLaunching()
        {
            if (Launching != null) Launching(this, new LaunchingEventArgs());
        }

        internal void RaiseActivated(bool preserved)
        {
            if (Activated != null) Activated(this, new ActivatedEventArgs(preserved));
        }

        internal void RaiseDeactivated()
        {
            if (Deactivated != null) Deactivated(this, new DeactivatedEventArgs());
        }

        internal void RaiseClosing()
        {
            if (Closing != null) Closing(this, new ClosingEventArgs());
        }
    }

    public abstract class ShellTileData
    {
    }

    /// <summary>
    /// Only the back side is modelled here; the real data also has Title, Count and
    /// BackgroundImage.
    /// </summary>
    public class StandardTileData : ShellTileData
    {
        public string BackTitle { get; set; }
        public Uri BackBackgroundImage { get; set; }
        public string BackContent { get; set; }
    }

    /// <summary>The app's tile on Start. Its front and back are elements the app drew.</summary>
    public class ShellTile
    {
        private static readonly List<ShellTile> _activeTiles = new List<ShellTile> { new ShellTile { NavigationUri = new Uri("/", UriKind.Relative) } };

        public static IEnumerable<ShellTile> ActiveTiles
        {
            get { return _activeTiles; }
        }

        public Uri NavigationUri { get; private set; }

        internal UIElement Front { get; set; }
        internal UIElement Back { get; set; }
        internal string BackTitle { get; private set; }
        internal string BackContent { get; private set; }

        /// <summary>A back image takes the place of the drawn back; one the app's package does not hold shows nothing.</summary>
        public void Update(ShellTileData data)
        {
            var standard = data as StandardTileData;
            if (standard == null) return;
            var image = standard.BackBackgroundImage;
            if (image != null) Back = File.Exists(TitleContainer.InstallPath(image.OriginalString)) ? new Image { Source = new BitmapImage(image) } : null;
            if (standard.BackTitle != null) BackTitle = standard.BackTitle;
            if (standard.BackContent != null) BackContent = standard.BackContent;
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }

        public void Show()
        {
            WindowsPhone.Phone.ShowTask("email to " + To + ", subject \"" + Subject + "\"");
        }
    }

    public class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            WindowsPhone.Phone.ShowTask("browser " + Uri);
        }
    }

    public class MarketplaceReviewTask
    {
        public void Show()
        {
            WindowsPhone.Phone.ShowTask("store review page of this app");
        }
    }

    public class MarketplaceSearchTask
    {
        public string SearchTerms { get; set; }

        public void Show()
        {
            WindowsPhone.Phone.ShowTask("store search \"" + SearchTerms + "\"");
        }
    }

    public class MarketplaceDetailTask
    {
        /// <summary>
        /// The real task has ContentIdentifier and ContentType; this stub always means the current
        /// app.
        /// </summary>
        public void Show()
        {
            WindowsPhone.Phone.ShowTask("store page of this app");
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    /// <summary>The store's licence for the app. The store answers unpaid: a trial.</summary>
    public sealed class LicenseInformation
    {
        internal static bool Paid;

        public bool IsTrial()
        {
            return !Paid;
        }
    }
}

namespace Microsoft.Phone.Scheduler
{
    public enum RecurrenceInterval
    {
        None, Daily, Weekly
    }

    public abstract class ScheduledAction
    {
        protected ScheduledAction(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public DateTime BeginTime { get; set; }
    }

    public abstract class ScheduledNotification : ScheduledAction
    {
        protected ScheduledNotification(string name) : base(name) { }

        public string Content { get; set; }
        public RecurrenceInterval RecurrenceType { get; set; }
    }

    public sealed class Alarm : ScheduledNotification
    {
        public Alarm(string name) : base(name) { }

        public Uri Sound { get; set; }

        public override string ToString()
        {
            return string.Format("{0}: {1:yyyy-MM-dd HH:mm} {2} \"{3}\" {4}", Name, BeginTime, RecurrenceType, Content, Sound);
        }
    }

    /// <summary>The phone's own list of scheduled alarms, kept by name in the phone's storage folder.</summary>
    public static class ScheduledActionService
    {
        private static readonly object _lock = new object();

        private static string FilePath
        {
            get { return Path.Combine(System.IO.IsolatedStorage.IsolatedStorageSettings.Folder, "ScheduledActions.xml"); }
        }

        public static void Add(ScheduledAction action)
        {
            lock (_lock)
            {
                var actions = All();
                if (actions.Any(a => a.Name == action.Name))
                    throw new InvalidOperationException("A scheduled action named " + action.Name + " already exists.");
                actions.Add(action);
                Save(actions);
            }
        }

        public static ScheduledAction Find(string name)
        {
            lock (_lock) return All().FirstOrDefault(a => a.Name == name);
        }

        public static void Remove(string name)
        {
            lock (_lock)
            {
                var actions = All();
                if (actions.RemoveAll(a => a.Name == name) == 0)
                    throw new InvalidOperationException("No scheduled action named " + name);
                Save(actions);
            }
        }

        internal static List<ScheduledAction> All()
        {
            if (!File.Exists(FilePath)) return new List<ScheduledAction>();
            return XElement.Load(FilePath).Elements("Alarm").Select(e => (ScheduledAction)new Alarm((string)e.Attribute("Name"))
            {
                BeginTime = DateTime.Parse((string)e.Attribute("BeginTime"), CultureInfo.InvariantCulture),
                RecurrenceType = (RecurrenceInterval)Enum.Parse(typeof(RecurrenceInterval), (string)e.Attribute("RecurrenceType")),
                Content = (string)e.Attribute("Content"),
                Sound = e.Attribute("Sound") != null ? new Uri((string)e.Attribute("Sound"), UriKind.RelativeOrAbsolute) : null
            }).ToList();
        }

        private static void Save(List<ScheduledAction> actions)
        {
            // Only Alarm objects are written, so any other ScheduledAction subclass passed to Add
            // is dropped on save. The real service also keeps reminders and background tasks.
            var root = new XElement("ScheduledActions", actions.OfType<Alarm>().Select(a => new XElement("Alarm",
                new XAttribute("Name", a.Name),
                new XAttribute("BeginTime", a.BeginTime.ToString("s", CultureInfo.InvariantCulture)),
                new XAttribute("RecurrenceType", a.RecurrenceType),
                new XAttribute("Content", a.Content ?? string.Empty),
                a.Sound != null ? new XAttribute("Sound", a.Sound.OriginalString) : null)));
            Directory.CreateDirectory(System.IO.IsolatedStorage.IsolatedStorageSettings.Folder);
            root.Save(FilePath);
        }
    }
}
