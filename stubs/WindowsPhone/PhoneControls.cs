/*
 * Stand-in for the phone's pages and frame (Microsoft.Phone.Controls, System.Windows.Navigation):
 * navigation with a back stack, query strings and NavigationMode, page orientation, the pivot,
 * the toggle switch and the application bar (Microsoft.Phone.Shell).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace System.Windows.Navigation
{
    /// <summary>
    /// Only New and Back exist in this stub; the real enum also has Forward and Refresh.
    /// </summary>
    public enum NavigationMode
    {
        New, Back
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(NavigationMode mode)
        {
            NavigationMode = mode;
        }

        public NavigationMode NavigationMode { get; private set; }
    }

    /// <summary>
    /// Empty in this stub; the real arguments carry the Exception and Uri of the failed navigation
    /// and a Handled flag.
    /// </summary>
    public class NavigationFailedEventArgs : EventArgs
    {
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString)
        {
            QueryString = queryString;
        }

        public IDictionary<string, string> QueryString { get; private set; }
    }

    /// <summary>Navigation of the page's frame; like the phone's, it happens after the caller returns.</summary>
    public sealed class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame _frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            _frame = frame;
        }

        public bool Navigate(Uri source)
        {
            _frame.Dispatcher.BeginInvoke(() => _frame.Navigate(source));
            return true;
        }

        public void GoBack()
        {
            _frame.Dispatcher.BeginInvoke(() => _frame.GoBack());
        }
    }
}

namespace System.Windows.Controls
{
    public class Page : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        internal void NavigatedTo(NavigationEventArgs e)
        {
            OnNavigatedTo(e);
        }

        internal void NavigatedFrom(NavigationEventArgs e)
        {
            OnNavigatedFrom(e);
        }
    }
}

namespace Microsoft.Phone.Controls
{
    [Flags]
    public enum PageOrientation
    {
        None = 0, Portrait = 1, Landscape = 2, PortraitUp = 5, PortraitDown = 9, LandscapeLeft = 18, LandscapeRight = 34
    }

    public enum SupportedPageOrientation
    {
        Portrait = 1, Landscape = 2, PortraitOrLandscape = 3
    }

    /// <summary>
    /// Empty in this stub, unlike the real arguments, which carry the new Orientation; the page
    /// here also has no OrientationChanged event.
    /// </summary>
    public class OrientationChangedEventArgs : EventArgs
    {
    }

    public class PhoneApplicationPage : Page
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(PageOrientation), typeof(PhoneApplicationPage), new PropertyMetadata(PageOrientation.Portrait));
        public static readonly DependencyProperty SupportedOrientationsProperty = DependencyProperty.Register("SupportedOrientations", typeof(SupportedPageOrientation), typeof(PhoneApplicationPage), new PropertyMetadata(SupportedPageOrientation.Portrait));

        public PageOrientation Orientation
        {
            get { return (PageOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public SupportedPageOrientation SupportedOrientations
        {
            get { return (SupportedPageOrientation)GetValue(SupportedOrientationsProperty); }
            set { SetValue(SupportedOrientationsProperty, value); }
        }

        public IApplicationBar ApplicationBar { get; set; }

        protected virtual void OnOrientationChanged(OrientationChangedEventArgs e)
        {
        }

        /// <summary>The phone turns; the page follows if it supports the new orientation.</summary>
        internal void Turn(PageOrientation orientation)
        {
            var landscape = (orientation & PageOrientation.Landscape) != 0;
            var supported = landscape ? (SupportedOrientations & SupportedPageOrientation.Landscape) != 0
                : (SupportedOrientations & SupportedPageOrientation.Portrait) != 0;
            if (!supported || Orientation == orientation) return;
            Orientation = orientation;
            OnOrientationChanged(new OrientationChangedEventArgs());
        }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<PhoneApplicationPage> _backStack = new Stack<PhoneApplicationPage>();

        public PhoneApplicationFrame()
        {
            Current = this;
        }

        /// <summary>The frame the phone shows; the app creates it.</summary>
        internal static PhoneApplicationFrame Current { get; set; }

        internal PageOrientation DeviceOrientation { get; set; }

        public bool CanGoBack
        {
            get { return _backStack.Count > 0; }
        }

        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        /// <summary>
        /// Unlike the real frame, which navigates asynchronously and first raises Navigating, this
        /// stub builds and shows the page at once. On a failure it raises NavigationFailed and then
        /// rethrows.
        /// </summary>
        public bool Navigate(Uri source)
        {
            PhoneApplicationPage page;
            try
            {
                page = CreatePage(source);
            }
            catch (Exception)
            {
                if (NavigationFailed != null) NavigationFailed(this, new NavigationFailedEventArgs());
                throw;
            }
            var old = Content as PhoneApplicationPage;
            if (old != null)
            {
                old.NavigatedFrom(new NavigationEventArgs(NavigationMode.New));
                _backStack.Push(old);
            }
            Show(page, NavigationMode.New);
            return true;
        }

        public void GoBack()
        {
            if (_backStack.Count == 0) throw new InvalidOperationException("Cannot go back.");
            var page = _backStack.Pop();
            var old = Content as PhoneApplicationPage;
            if (old != null) old.NavigatedFrom(new NavigationEventArgs(NavigationMode.Back));
            Show(page, NavigationMode.Back);
        }

        private void Show(PhoneApplicationPage page, NavigationMode mode)
        {
            var supported = page.SupportedOrientations;
            var landscape = (DeviceOrientation & PageOrientation.Landscape) != 0;
            page.Orientation = landscape && (supported & SupportedPageOrientation.Landscape) != 0 ? DeviceOrientation : PageOrientation.PortraitUp;
            Content = page;
            var args = new NavigationEventArgs(mode);
            if (Navigated != null) Navigated(this, args);
            page.NavigatedTo(args);
        }

        private PhoneApplicationPage CreatePage(Uri source)
        {
            var text = source.OriginalString;
            var query = text.IndexOf('?');
            var path = (query < 0 ? text : text.Substring(0, query)).TrimStart('/');
            var assembly = Application.Current.GetType().Assembly;
            XDocument xaml;
            using (var stream = assembly.GetManifestResourceStream(path))
            {
                if (stream == null) throw new InvalidOperationException("No page " + path);
                xaml = XDocument.Load(stream);
            }
            var className = (string)xaml.Root.Attribute(XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml"));
            var page = (PhoneApplicationPage)Activator.CreateInstance(assembly.GetType(className, true));
            var parameters = new Dictionary<string, string>();
            if (query >= 0)
            {
                foreach (var pair in text.Substring(query + 1).Split('&'))
                {
                    var equals = pair.IndexOf('=');
                    if (equals > 0) parameters[Uri.UnescapeDataString(pair.Substring(0, equals))] = Uri.UnescapeDataString(pair.Substring(equals + 1));
                }
            }
            page.NavigationService = new NavigationService(this);
            page.NavigationContext = new NavigationContext(parameters);
            return page;
        }
    }

    public class ToggleSwitch : ToggleButton
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(ToggleSwitch), null);

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
    }

    public class PivotItemEventArgs : EventArgs
    {
        public PivotItemEventArgs(PivotItem item)
        {
            Item = item;
        }

        public PivotItem Item { get; private set; }
    }

    public class PivotItem : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(PivotItem), null);

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
    }

    /// <summary>Shows one of its items at a time; a swipe to another raises LoadedPivotItem.</summary>
    [ContentProperty("Items")]
    public class Pivot : Control
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(Pivot), null);

        public Pivot()
        {
            Items = new UIElementCollection(this);
            Loaded += (s, e) => Select(SelectedItem ?? Items.OfType<PivotItem>().FirstOrDefault());
        }

        public UIElementCollection Items { get; private set; }

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Read-only in this stub, so only a load or a swipe selects an item; the real Pivot lets
        /// the app set SelectedItem and SelectedIndex and raises SelectionChanged.
        /// </summary>
        public PivotItem SelectedItem { get; private set; }

        public event EventHandler<PivotItemEventArgs> LoadedPivotItem;

        internal void Select(PivotItem item)
        {
            if (item == null) return;
            SelectedItem = item;
            if (LoadedPivotItem != null) LoadedPivotItem(this, new PivotItemEventArgs(item));
        }

        internal override IEnumerable<UIElement> ChildElements()
        {
            return Items;
        }
    }
}

namespace Microsoft.Phone.Shell
{
    /// <summary>
    /// The real interface also has MenuItems, Mode, Opacity and colours; this stub keeps only
    /// visibility and buttons.
    /// </summary>
    public interface IApplicationBar
    {
        bool IsVisible { get; set; }
        IList Buttons { get; }
    }

    [ContentProperty("Buttons")]
    public class ApplicationBar : IApplicationBar
    {
        public ApplicationBar()
        {
            IsVisible = true;
            Buttons = new ArrayList();
        }

        public bool IsVisible { get; set; }
        public IList Buttons { get; private set; }
    }

    public class ApplicationBarIconButton
    {
        public ApplicationBarIconButton()
        {
        }

        public ApplicationBarIconButton(Uri iconUri)
        {
            IconUri = iconUri;
        }

        public Uri IconUri { get; set; }
        public string Text { get; set; }

        public event EventHandler Click;

        internal void PerformClick()
        {
            if (Click != null) Click(this, EventArgs.Empty);
        }
    }

    public static class SystemTray
    {
        /// <summary>
        /// Only the property is registered here, with no GetIsVisible or SetIsVisible accessors as
        /// the real SystemTray has.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), new PropertyMetadata(true));
    }
}
