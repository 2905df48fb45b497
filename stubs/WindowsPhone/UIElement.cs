/*
 * Stand-in for Silverlight's element tree (System.Windows): UIElement and FrameworkElement with
 * visibility, opacity, gestures, DataContext, resources, name scopes and Loaded/Unloaded.
 * Layout and rendering are not rebuilt; the layout properties only keep their values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    public enum Visibility
    {
        Visible, Collapsed
    }

    public enum HorizontalAlignment
    {
        /// <summary>
        /// The horizontal alignment values are Left, Center and Stretch only, so Right, which
        /// Silverlight also has, cannot be set here and an XAML value of "Right" fails in
        /// Enum.Parse.
        /// </summary>
        Left, Center, Stretch
    }

    public enum VerticalAlignment
    {
        Top, Center, Bottom, Stretch
    }

    public enum TextWrapping
    {
        Wrap, NoWrap
    }

    public struct Thickness
    {
        public Thickness(double left, double top, double right, double bottom) : this()
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public struct Point
    {
        public Point(double x, double y) : this()
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class UIElement : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), null);
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(UIElement), new PropertyMetadata(1.0));
        public static readonly DependencyProperty IsHitTestVisibleProperty = DependencyProperty.Register("IsHitTestVisible", typeof(bool), typeof(UIElement), new PropertyMetadata(true));
        public static readonly DependencyProperty RenderTransformProperty = DependencyProperty.Register("RenderTransform", typeof(Transform), typeof(UIElement), null);

        public Visibility Visibility
        {
            get { return (Visibility)GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }

        public double Opacity
        {
            get { return (double)GetValue(OpacityProperty); }
            set { SetValue(OpacityProperty, value); }
        }

        public bool IsHitTestVisible
        {
            get { return (bool)GetValue(IsHitTestVisibleProperty); }
            set { SetValue(IsHitTestVisibleProperty, value); }
        }

        public Transform RenderTransform
        {
            get { return (Transform)GetValue(RenderTransformProperty); }
            set { SetValue(RenderTransformProperty, value); }
        }

        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<GestureEventArgs> DoubleTap;

        /// <summary>The user's tap (or double tap) on this element; returns whether it was handled.</summary>
        internal virtual bool OnUserTap(bool doubleTap)
        {
            // Only this element's own handlers run, with a GestureEventArgs carrying no position.
            // Any attached handler counts as handled whatever it does with the event. On the
            // phone, Tap is a routed event that bubbles up through ancestors.
            var handler = doubleTap ? DoubleTap : Tap;
            if (handler == null) return false;
            handler(this, new GestureEventArgs());
            return true;
        }
    }

    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), null);
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(Thickness), typeof(FrameworkElement), null);
        public static readonly DependencyProperty HorizontalAlignmentProperty = DependencyProperty.Register("HorizontalAlignment", typeof(HorizontalAlignment), typeof(FrameworkElement), new PropertyMetadata(HorizontalAlignment.Stretch));
        public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.Register("VerticalAlignment", typeof(VerticalAlignment), typeof(FrameworkElement), new PropertyMetadata(VerticalAlignment.Stretch));
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(Style), typeof(FrameworkElement), null);

        private ResourceDictionary _resources;
        private bool _isLoaded;

        public string Name { get; set; }

        public DependencyObject Parent { get; private set; }

        /// <summary>Names registered by the XAML load (or template instance) rooted here.</summary>
        internal Dictionary<string, object> NameScope { get; set; }

        public object DataContext
        {
            get { return InheritedDataContext; }
            set { SetValue(DataContextProperty, value); }
        }

        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        public Thickness Margin
        {
            get { return (Thickness)GetValue(MarginProperty); }
            set { SetValue(MarginProperty, value); }
        }

        public HorizontalAlignment HorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); }
            set { SetValue(HorizontalAlignmentProperty, value); }
        }

        public VerticalAlignment VerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(VerticalAlignmentProperty); }
            set { SetValue(VerticalAlignmentProperty, value); }
        }

        public Style Style
        {
            get { return (Style)GetValue(StyleProperty); }
            set { SetValue(StyleProperty, value); }
        }

        public ResourceDictionary Resources
        {
            get { return _resources ?? (_resources = new ResourceDictionary()); }
        }

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;

        public object FindName(string name)
        {
            for (DependencyObject scope = this; scope != null; scope = Up(scope))
            {
                var element = scope as FrameworkElement;
                if (element != null && element.NameScope != null)
                {
                    object found;
                    return element.NameScope.TryGetValue(name, out found) ? found : null;
                }
            }
            return null;
        }

        private static DependencyObject Up(DependencyObject item)
        {
            var element = item as FrameworkElement;
            return element != null && element.Parent != null ? element.Parent : item.InheritanceParent;
        }

        internal override object InheritedDataContext
        {
            get
            {
                if (HasLocalValue(DataContextProperty)) return GetValue(DataContextProperty);
                return base.InheritedDataContext;
            }
        }

        internal override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == DataContextProperty)
            {
                OnInheritedContextChanged();
            }
        }

        internal override void OnParentContextChanged()
        {
            if (!HasLocalValue(DataContextProperty))
            {
                OnInheritedContextChanged();
            }
        }

        /// <summary>The elements directly below this one.</summary>
        internal virtual IEnumerable<UIElement> ChildElements()
        {
            yield break;
        }

        internal override IEnumerable<DependencyObject> InheritanceChildren
        {
            get
            {
                foreach (var child in base.InheritanceChildren) yield return child;
                foreach (var child in ChildElements()) yield return child;
            }
        }

        internal void AttachChild(UIElement child)
        {
            var element = child as FrameworkElement;
            if (element == null) return;
            if (element.Parent != null && element.Parent != this)
                throw new InvalidOperationException("Element is already the child of another element.");
            element.Parent = this;
            element.InheritanceParent = this;
            element.OnParentContextChanged();
            if (IsConnected) element.ScheduleLoaded();
        }

        internal void DetachChild(UIElement child)
        {
            var element = child as FrameworkElement;
            if (element == null || element.Parent != this) return;
            element.Parent = null;
            element.InheritanceParent = null;
            element.RaiseUnloaded();
            element.OnParentContextChanged();
        }

        /// <summary>True while the element hangs below the application's root visual.</summary>
        internal bool IsConnected
        {
            get
            {
                FrameworkElement element = this;
                while (element.Parent is FrameworkElement) element = (FrameworkElement)element.Parent;
                return Application.Current != null && Application.Current.RootVisual == element;
            }
        }

        /// <summary>Loaded comes once the current dispatcher work is done, as after a layout pass.</summary>
        internal void ScheduleLoaded()
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (IsConnected) RaiseLoaded();
            });
        }

        private void RaiseLoaded()
        {
            if (!_isLoaded)
            {
                _isLoaded = true;
                if (Loaded != null) Loaded(this, new RoutedEventArgs { OriginalSource = this });
            }
            foreach (var child in new List<UIElement>(ChildElements()))
            {
                var element = child as FrameworkElement;
                if (element != null) element.RaiseLoaded();
            }
        }

        internal void RaiseUnloaded()
        {
            if (!_isLoaded) return;
            _isLoaded = false;
            foreach (var child in new List<UIElement>(ChildElements()))
            {
                var element = child as FrameworkElement;
                if (element != null) element.RaiseUnloaded();
            }
            if (Unloaded != null) Unloaded(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    /// <summary>Styles are kept, not applied.</summary>
    public class Style
    {
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }
    }
}
