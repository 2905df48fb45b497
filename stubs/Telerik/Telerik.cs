/*
 * Stand-in for Telerik RadControls for Windows Phone (Telerik.Windows.Controls): the frame, the
 * usage count and rate reminder, the live tile helper, and the list and time pickers, with only
 * the members the app calls or its views set. The usage count is kept in the phone's settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Telerik.Windows.Controls.Primitives;
using Telerik.Windows.Controls.Reminders;
using WindowsPhone;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Keeps the run count and the rate reminder's state in
    /// IsolatedStorageSettings.ApplicationSettings, saved after each change, so Notify reads the
    /// count that Init and OnApplicationActivated raise and shows its box only when that count is a
    /// positive multiple of RecurrencePerUsageCount. The pickers implement IUserChoice: ShownValue
    /// gives the picker's text and Choose applies a typed choice, throwing PhoneInputException on
    /// input it cannot use. RadListPicker matches typed text against each item as its template
    /// renders it, ignoring case, and raises StateChanged before and after changing the selection.
    /// RadTimePicker keeps the date of its value and replaces only the time.
    /// </summary>
    public class RadPhoneApplicationFrame : PhoneApplicationFrame
    {
    }

    /// <summary>Counts the app's runs: each launch and each return to it.</summary>
    public static class ApplicationUsageHelper
    {
        internal const string UsageCountKey = "ApplicationUsageHelper.UsageCount";

        public static void Init(string version)
        {
            CountRun();
        }

        public static void OnApplicationActivated()
        {
            CountRun();
        }

        internal static int UsageCount
        {
            get
            {
                int count;
                return IsolatedStorageSettings.ApplicationSettings.TryGetValue(UsageCountKey, out count) ? count : 0;
            }
        }

        private static void CountRun()
        {
            var settings = IsolatedStorageSettings.ApplicationSettings;
            settings[UsageCountKey] = UsageCount + 1;
            settings.Save();
        }
    }

    /// <summary>Asks the user to rate the app every RecurrencePerUsageCount runs.</summary>
    public class RadRateApplicationReminder
    {
        private const string LastDisplayKey = "RadRateApplicationReminder.LastDisplay";
        private const string SkipKey = "RadRateApplicationReminder.Skip";

        public RadRateApplicationReminder()
        {
            MessageBoxInfo = new MessageBoxInfoModel();
        }

        public int RecurrencePerUsageCount { get; set; }
        public bool AllowUsersToSkipFurtherReminders { get; set; }
        public MessageBoxInfoModel MessageBoxInfo { get; set; }

        public DateTime? LastReminderDisplayDate
        {
            get
            {
                DateTime date;
                return IsolatedStorageSettings.ApplicationSettings.TryGetValue(LastDisplayKey, out date) ? date : (DateTime?)null;
            }
        }

        public void Notify()
        {
            var settings = IsolatedStorageSettings.ApplicationSettings;
            var count = ApplicationUsageHelper.UsageCount;
            if (settings.Contains(SkipKey) || RecurrencePerUsageCount <= 0 || count == 0 || count % RecurrencePerUsageCount != 0) return;
            settings[LastDisplayKey] = DateTime.Now;
            settings.Save();
            if (MessageBox.Show((string)MessageBoxInfo.Content, (string)MessageBoxInfo.Title, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                new MarketplaceReviewTask().Show();
            }
            else if (AllowUsersToSkipFurtherReminders
                && MessageBox.Show("Remind me again later?", (string)MessageBoxInfo.Title, MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
            {
                settings[SkipKey] = true;
                settings.Save();
            }
        }
    }

    public class RadExtendedTileData : StandardTileData
    {
        public UIElement VisualElement { get; set; }
        public UIElement BackVisualElement { get; set; }
    }

    public static class LiveTileHelper
    {
        public static ShellTile GetTile(Uri navigationUri)
        {
            return ShellTile.ActiveTiles.FirstOrDefault(t => t.NavigationUri.OriginalString == navigationUri.OriginalString);
        }

        /// <summary>Draws the elements onto the tile's front and back.</summary>
        public static void UpdateTile(ShellTile tile, RadExtendedTileData data)
        {
            if (tile == null) return;
            tile.Front = data.VisualElement;
            tile.Back = data.BackVisualElement;
        }
    }

    public enum SelectionMode
    {
        Single, Multiple
    }

    /// <summary>Shows its selected item (or a summary of several); the user chooses from its items.</summary>
    public class RadListPicker : Control, IUserChoice
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(RadListPicker), new PropertyMetadata(null, OnItemsSourceChanged));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(RadListPicker), null);
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(RadListPicker), null);
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(RadListPicker), null);

        public RadListPicker()
        {
            SelectedItems = new ObservableCollection<object>();
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public SelectionMode SelectionMode { get; set; }

        public IList SelectedItems { get; private set; }

        public Func<IList, object> SummaryForSelectedItemsDelegate { get; set; }

        public event EventHandler<ListPickerStateChangedEventArgs> StateChanged;

        /// <summary>A single-choice picker starts on its first item (without telling a binding).</summary>
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (RadListPicker)d;
            var items = e.NewValue as IEnumerable;
            if (picker.SelectionMode == SelectionMode.Single && picker.SelectedItem == null && items != null)
            {
                picker.SetValueCore(SelectedItemProperty, items.Cast<object>().FirstOrDefault());
            }
        }

        public string ShownValue
        {
            get
            {
                if (SelectionMode == SelectionMode.Multiple)
                {
                    return Convert.ToString(SummaryForSelectedItemsDelegate(SelectedItems), CultureInfo.CurrentCulture);
                }
                return SelectedItem != null ? Display(SelectedItem) : string.Empty;
            }
        }

        /// <summary>The user opens the list, taps the items (comma separated) and closes it.</summary>
        public void Choose(string value)
        {
            var items = ItemsSource.Cast<object>().ToList();
            var shown = items.Select(Display).ToList();
            var chosen = value.Split(',').Select(v => v.Trim()).Where(v => v.Length > 0)
                .Select(v => shown.FindIndex(s => string.Equals(s, v, StringComparison.OrdinalIgnoreCase)))
                .Select(i => i < 0 ? null : items[i]).ToList();
            if (chosen.Count == 0 || chosen.Contains(null) || (SelectionMode == SelectionMode.Single && chosen.Count > 1))
            {
                throw new PhoneInputException(Name + " offers " + string.Join(", ", shown));
            }
            RaiseStateChanged();
            if (SelectionMode == SelectionMode.Multiple)
            {
                SelectedItems.Clear();
                foreach (var item in chosen) SelectedItems.Add(item);
            }
            else
            {
                SelectedItem = chosen[0];
            }
            RaiseStateChanged();
        }

        private void RaiseStateChanged()
        {
            if (StateChanged != null) StateChanged(this, new ListPickerStateChangedEventArgs());
        }

        /// <summary>The item as its template shows it, or its text.</summary>
        private string Display(object item)
        {
            if (ItemTemplate == null) return Convert.ToString(item, CultureInfo.CurrentCulture);
            var content = (FrameworkElement)ItemTemplate.LoadContent();
            content.DataContext = item;
            var text = content as TextBlock;
            return text != null ? text.Text : Convert.ToString(item, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>Shows its time; the user sets another (HH:mm).</summary>
    public class RadTimePicker : Control, IUserChoice
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime?), typeof(RadTimePicker), null);
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(RadTimePicker), null);

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public string ShownValue
        {
            get { return Value.HasValue ? Value.Value.ToString("HH:mm", CultureInfo.InvariantCulture) : string.Empty; }
        }

        public void Choose(string value)
        {
            TimeSpan time;
            if (!TimeSpan.TryParseExact(value, "h\\:mm", CultureInfo.InvariantCulture, out time)) throw new PhoneInputException("A time is HH:mm");
            Value = (Value.HasValue ? Value.Value.Date : DateTime.Today) + time;
        }
    }
}

namespace Telerik.Windows.Controls.Primitives
{
    public class ListPickerStateChangedEventArgs : EventArgs
    {
    }
}

namespace Telerik.Windows.Controls.Reminders
{
    public class MessageBoxInfoModel
    {
        public object Content { get; set; }
        public object Title { get; set; }
    }
}
