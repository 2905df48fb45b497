/*
 * The stand-in phone itself: it starts the app on its UI thread, raises the lifecycle events,
 * navigates to the start page named by WMAppManifest.xml, and carries out what the phone's user
 * does (the host's commands; tests drive the same calls). What the phone shows or plays is told
 * to whoever listens (the host prints it) and kept in Record.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using System.IO.IsolatedStorage;
using Microsoft.Devices.Sensors;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;

[assembly: InternalsVisibleTo("Telerik")]
[assembly: InternalsVisibleTo("NightStandClock.Tests")]

namespace WindowsPhone
{
    /// <summary>A control whose value the user chooses from a list or sets as a time.</summary>
    public interface IUserChoice
    {
        string ShownValue { get; }
        void Choose(string value);
    }

    /// <summary>The user asked for something the screen does not offer; the app goes on.</summary>
    public class PhoneInputException : Exception
    {
        public PhoneInputException(string message) : base(message) { }
    }

    public static class Phone
    {
        private static readonly List<string> _record = new List<string>();
        private static volatile bool _running;
        private static Thread _thread;

        /// <summary>Everything the phone told its user, in order.</summary>
        public static List<string> Record
        {
            get { lock (_record) return new List<string>(_record); }
        }

        public static event Action<string> Told;

        /// <summary>The user's answer to a message box; without one the box is answered OK.</summary>
        public static Func<string, string, MessageBoxButton, MessageBoxResult> MessageBoxAnswer { get; set; }

        public static bool IsRunning
        {
            get { return _running; }
        }

        public static void Tell(string text)
        {
            lock (_record) _record.Add(text);
            var told = Told;
            if (told != null) told(text);
        }

        internal static void ShowTask(string task)
        {
            Tell("task: " + task);
        }

        internal static MessageBoxResult ShowMessageBox(string text, string caption, MessageBoxButton button)
        {
            Tell("message box: " + (string.IsNullOrEmpty(caption) ? string.Empty : caption + ": ") + text + (button == MessageBoxButton.OKCancel ? " [OK/Cancel]" : " [OK]"));
            var answer = MessageBoxAnswer;
            return answer != null ? answer(text, caption, button) : MessageBoxResult.OK;
        }

        /// <summary>Starts the app as the phone does and waits until its first page is shown.</summary>
        public static void Start(Func<Application> createApp)
        {
            Stop();
            lock (_record) _record.Clear();
            IsolatedStorageSettings.Reload();
            Dispatcher.Current.Clear();
            Touch.Reset();
            Accelerometer.Reset();
            GeoCoordinateWatcher.Reset();
            Application.Current = null;
            PhoneApplicationFrame.Current = null;
            _running = true;
            _thread = new Thread(() => Dispatcher.Current.Run(() => !_running)) { IsBackground = true, Name = "UI" };
            _thread.Start();
            Invoke(() =>
            {
                var app = createApp();
                foreach (var service in app.ApplicationLifetimeObjects.OfType<IApplicationService>())
                {
                    service.StartService(new ApplicationServiceContext());
                }
                if (PhoneApplicationService.Current != null) PhoneApplicationService.Current.RaiseLaunching();
                PhoneApplicationFrame.Current.Navigate(new Uri(StartPage(), UriKind.Relative));
            });
            Settle();
        }

        /// <summary>Ends the app's process: its pages are torn down (Unloaded) and its UI thread ends.</summary>
        public static void Stop()
        {
            if (_running) Invoke(TearDown);
            _running = false;
            if (_thread != null && _thread != Thread.CurrentThread) _thread.Join();
            _thread = null;
        }

        private static void TearDown()
        {
            var root = Application.Current != null ? Application.Current.RootVisual as FrameworkElement : null;
            if (root != null) root.RaiseUnloaded();
        }

        private static string StartPage()
        {
            var manifest = XDocument.Load(Microsoft.Xna.Framework.TitleContainer.InstallPath("Properties/WMAppManifest.xml"));
            var task = manifest.Descendants().First(e => e.Name.LocalName == "DefaultTask");
            return "/" + ((string)task.Attribute("NavigationPage")).TrimStart('/');
        }

        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        public static void Invoke(Action action)
        {
            if (Thread.CurrentThread == _thread)
            {
                action();
                return;
            }
            Post(action).GetAwaiter().GetResult();
        }

        public static T Invoke<T>(Func<T> function)
        {
            var result = default(T);
            Invoke(() => { result = function(); });
            return result;
        }

        /// <summary>Queues the action on the UI thread; the task ends with it.</summary>
        public static Task Post(Action action)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            if (!_running)
            {
                done.SetException(new InvalidOperationException("The app is not running."));
                return done.Task;
            }
            Dispatcher.Current.BeginInvoke(() =>
            {
                try
                {
                    action();
                    done.SetResult(true);
                }
                catch (PhoneInputException ex)
                {
                    done.SetException(ex);
                }
                catch (Exception ex)
                {
                    Unhandled(ex);
                    done.SetException(ex);
                }
            });
            return done.Task;
        }

        /// <summary>Lets the UI thread finish what is queued now (Loaded, navigation).</summary>
        public static void Settle()
        {
            for (var i = 0; i < 5 && _running; i++) Invoke(() => { });
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Unhandled(ex);
            }
        }

        /// <summary>An exception escaped: the app hears of it and ends.</summary>
        private static void Unhandled(Exception ex)
        {
            try
            {
                if (Application.Current != null) Application.Current.RaiseUnhandledException();
            }
            catch (Exception inner)
            {
                Tell("unhandled exception in UnhandledException: " + inner.Message);
            }
            Tell("the app ended: unhandled " + ex.GetType().Name + ": " + ex.Message);
            // The UI loop stops whatever the app's handler did; on the phone a handler that sets
            // Handled keeps the app running.
            _running = false;
        }

        private static PhoneApplicationFrame Frame
        {
            get { return PhoneApplicationFrame.Current; }
        }

        private static PhoneApplicationPage Page
        {
            get { return Frame != null ? Frame.Content as PhoneApplicationPage : null; }
        }

        /// <summary>The visible elements of the current page, one a line, and its app bar.</summary>
        public static string Screen()
        {
            return Invoke(() =>
            {
                var text = new StringBuilder();
                var page = Page;
                if (page == null) return "(nothing shown)";
                text.AppendLine(page.GetType().Name + " (" + page.Orientation + ")");
                foreach (var child in Visible(page)) Describe(child, 1, text);
                if (page.ApplicationBar != null && page.ApplicationBar.IsVisible)
                {
                    text.AppendLine("app bar: " + string.Join(" | ", page.ApplicationBar.Buttons.OfType<ApplicationBarIconButton>().Select(b => b.Text)));
                }
                return text.ToString();
            });
        }

        private static void Describe(UIElement element, int depth, StringBuilder text)
        {
            var line = Shown(element);
            if (line != null) text.AppendLine(new string(' ', depth * 2) + line);
            foreach (var child in Visible(element)) Describe(child, line != null ? depth + 1 : depth, text);
        }

        private static IEnumerable<UIElement> Visible(UIElement element)
        {
            var pivot = element as Pivot;
            if (pivot != null) return pivot.SelectedItem != null ? new UIElement[] { pivot.SelectedItem } : new UIElement[0];
            var framework = element as FrameworkElement;
            if (framework == null) return new UIElement[0];
            var shown = framework.ChildElements().Where(c => c.Visibility == Visibility.Visible).ToList();
            var cover = shown.FindLastIndex(Covers);
            return cover < 0 ? shown : shown.GetRange(cover, shown.Count - cover);
        }

        /// <summary>A panel that takes touches, has a background and fills its parent hides the siblings before it.</summary>
        private static bool Covers(UIElement element)
        {
            var panel = element as Panel;
            return panel != null && panel.IsHitTestVisible && panel.Background != null && double.IsNaN(panel.Width) && double.IsNaN(panel.Height)
                && panel.HorizontalAlignment == HorizontalAlignment.Stretch && panel.VerticalAlignment == VerticalAlignment.Stretch;
        }

        /// <summary>What the user sees of one element: its name, text, value; null for plain containers.</summary>
        private static string Shown(UIElement element)
        {
            var framework = element as FrameworkElement;
            var parts = new List<string>();
            var text = TextOf(element);
            if (text != null) parts.Add("\"" + text + "\"");
            foreach (var property in DependencyProperty.DeclaredByApp(element.GetType()))
            {
                var value = element.GetValue(property) as string;
                if (!string.IsNullOrEmpty(value) && property.Name != "Text") parts.Add(property.Name + " \"" + value + "\"");
            }
            var toggle = element as ToggleButton;
            if (toggle != null) parts.Add(toggle.IsChecked == true ? "[on]" : "[off]");
            var choice = element as IUserChoice;
            if (choice != null) parts.Add("[" + choice.ShownValue + "]");
            var image = element as Image;
            if (image != null && image.Source != null) parts.Add("image " + image.Source);
            var rotation = element.RenderTransform as System.Windows.Media.RotateTransform;
            if (rotation != null) parts.Add("rotated " + rotation.Angle.ToString(CultureInfo.InvariantCulture));
            var scale = element.RenderTransform as System.Windows.Media.ScaleTransform;
            if (scale != null) parts.Add("scaled " + scale.ScaleX.ToString(CultureInfo.InvariantCulture));
            if (element.Opacity != 1.0) parts.Add("opacity " + element.Opacity.ToString("0.##", CultureInfo.InvariantCulture));
            var header = element as PivotItem;
            if (header != null) parts.Add("pivot \"" + header.Header + "\"");
            var name = framework != null && !string.IsNullOrEmpty(framework.Name) ? "#" + framework.Name : null;
            var appType = element.GetType().Assembly != typeof(Phone).Assembly;
            if (parts.Count == 0 && name == null && !appType) return null;
            return element.GetType().Name + (name != null ? " " + name : string.Empty) + (parts.Count > 0 ? " " + string.Join(" ", parts) : string.Empty);
        }

        private static string TextOf(UIElement element)
        {
            var textProperty = DependencyProperty.Find(element.GetType(), "Text");
            if (textProperty != null)
            {
                var value = element.GetValue(textProperty) as string;
                return string.IsNullOrEmpty(value) ? null : value;
            }
            var content = element as ContentControl;
            if (content != null && content.Content != null && !(content.Content is UIElement)) return Convert.ToString(content.Content, CultureInfo.CurrentCulture);
            var headerProperty = DependencyProperty.Find(element.GetType(), "Header");
            var header = headerProperty != null ? element.GetValue(headerProperty) : null;
            return header is string && !(element is PivotItem) ? (string)header : null;
        }

        private static UIElement Find(string nameOrText)
        {
            return Find(Page, nameOrText);
        }

        private static UIElement Find(UIElement element, string nameOrText)
        {
            if (element == null) return null;
            var framework = element as FrameworkElement;
            if (element.IsHitTestVisible && ((framework != null && framework.Name == nameOrText) || TextOf(element) == nameOrText)) return element;
            foreach (var child in Visible(element))
            {
                var found = Find(child, nameOrText);
                if (found != null) return found;
            }
            return null;
        }

        private static T Found<T>(string nameOrText) where T : class
        {
            var found = Find(nameOrText) as T;
            if (found == null) throw new PhoneInputException("Nothing on the screen named or showing " + nameOrText);
            return found;
        }

        /// <summary>Taps (or double taps) what is named or shows the text; the gesture goes up until handled.</summary>
        public static void Tap(string nameOrText, bool doubleTap = false)
        {
            Invoke(() =>
            {
                DependencyObject element = Found<UIElement>(nameOrText);
                while (element is UIElement && !((UIElement)element).OnUserTap(doubleTap))
                {
                    element = ((FrameworkElement)element).Parent;
                }
            });
            Settle();
        }

        public static void AppBar(string text)
        {
            Invoke(() =>
            {
                var bar = Page.ApplicationBar;
                var button = bar != null && bar.IsVisible ? bar.Buttons.OfType<ApplicationBarIconButton>().FirstOrDefault(b => b.Text == text) : null;
                if (button == null) throw new PhoneInputException("No app bar button " + text);
                button.PerformClick();
            });
            Settle();
        }

        public static void Type(string name, string text)
        {
            Invoke(() => { Found<TextBox>(name).Text = text; });
        }

        /// <summary>Chooses items of a picker, or a time (HH:mm) of a time picker.</summary>
        public static void Choose(string name, string value)
        {
            Invoke(() => Found<IUserChoice>(name).Choose(value));
            Settle();
        }

        public static void SwipeToPivot(string header)
        {
            Invoke(() =>
            {
                var pivot = FindAll(Page).OfType<Pivot>().FirstOrDefault();
                var item = pivot == null ? null : pivot.Items.OfType<PivotItem>().FirstOrDefault(i => Convert.ToString(i.Header, CultureInfo.CurrentCulture) == header);
                if (item == null) throw new PhoneInputException("No pivot item " + header);
                pivot.Select(item);
            });
        }

        private static IEnumerable<UIElement> FindAll(UIElement element)
        {
            yield return element;
            var framework = element as FrameworkElement;
            if (framework == null) yield break;
            foreach (var child in framework.ChildElements())
            {
                foreach (var item in FindAll(child)) yield return item;
            }
        }

        public static void Swipe(double dx, double dy)
        {
            Invoke(() =>
            {
                // One Move from a fixed start at (240, 400) stands in for a gesture the phone
                // would report over many frames, so a handler sees the whole distance in a single
                // step.
                Touch.Report(TouchAction.Down, new Point(240, 400));
                Touch.Report(TouchAction.Move, new Point(240 + dx, 400 + dy));
                Touch.Report(TouchAction.Up, new Point(240 + dx, 400 + dy));
            });
        }

        public static void Rotate(bool landscape)
        {
            Invoke(() =>
            {
                // Landscape is always LandscapeLeft here; the phone can also report
                // LandscapeRight.
                Frame.DeviceOrientation = landscape ? PageOrientation.LandscapeLeft : PageOrientation.PortraitUp;
                if (Page != null) Page.Turn(Frame.DeviceOrientation);
            });
            Settle();
        }

        /// <summary>Shakes the phone: strong readings to and fro, from the sensor's thread.</summary>
        public static void Shake()
        {
            for (var i = 0; i < 12; i++) Accelerometer.Feed(i % 2 == 0 ? 1.8 : -1.8, 0);
            Settle();
        }

        public static void Locate(double latitude, double longitude)
        {
            GeoCoordinateWatcher.Locate(new GeoCoordinate(latitude, longitude));
            Settle();
        }

        /// <summary>Presses Back: the page goes back, or at the first page the app closes.</summary>
        public static void Back()
        {
            Invoke(() =>
            {
                if (Frame.CanGoBack)
                {
                    Frame.GoBack();
                    return;
                }
                Page.NavigatedFrom(new System.Windows.Navigation.NavigationEventArgs(System.Windows.Navigation.NavigationMode.Back));
                PhoneApplicationService.Current.RaiseClosing();
                foreach (var service in Application.Current.ApplicationLifetimeObjects.OfType<IApplicationService>()) service.StopService();
                Tell("the app closed");
                TearDown();
                _running = false;
            });
            Settle();
        }

        /// <summary>Presses Start: the app is deactivated, its instance kept.</summary>
        public static void Deactivate()
        {
            Invoke(() =>
            {
                Page.NavigatedFrom(new System.Windows.Navigation.NavigationEventArgs(System.Windows.Navigation.NavigationMode.New));
                PhoneApplicationService.Current.RaiseDeactivated();
                // Only timers stop here; queued work and sensor or location callbacks still run,
                // while the phone suspends the whole app.
                Dispatcher.Current.Paused = true;
            });
        }

        public static void Activate()
        {
            Invoke(() =>
            {
                Dispatcher.Current.Paused = false;
                // Always passes true, as the instance is kept here; the phone may tombstone a
                // dormant app and report false, a case this call never raises.
                PhoneApplicationService.Current.RaiseActivated(true);
                Page.NavigatedTo(new System.Windows.Navigation.NavigationEventArgs(System.Windows.Navigation.NavigationMode.Back));
            });
            Settle();
        }

        /// <summary>The app's Start tile, front and back.</summary>
        public static string Tile()
        {
            return Invoke(() =>
            {
                var tile = ShellTile.ActiveTiles.First();
                var text = new StringBuilder();
                text.AppendLine("tile front:");
                if (tile.Front != null) Describe(tile.Front, 1, text);
                text.AppendLine("tile back:");
                if (tile.Back != null) Describe(tile.Back, 1, text);
                if (!string.IsNullOrEmpty(tile.BackTitle)) text.AppendLine("  title \"" + tile.BackTitle + "\"");
                if (!string.IsNullOrEmpty(tile.BackContent)) text.AppendLine("  content \"" + tile.BackContent + "\"");
                return text.ToString();
            });
        }

        public static List<string> Scheduled()
        {
            return ScheduledActionService.All().Select(a => a.ToString()).ToList();
        }

        public static void Wait(double seconds)
        {
            Thread.Sleep(TimeSpan.FromSeconds(seconds));
            if (_running) Settle();
        }
    }
}
