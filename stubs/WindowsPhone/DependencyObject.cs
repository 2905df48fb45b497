/*
 * Stand-in for Silverlight's dependency-property system (System.Windows): registered properties
 * with defaults and change callbacks, local values, bindings and the inherited DataContext.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        /// <summary>
        /// Silverlight's PropertyMetadata also has a constructor that takes only a change callback;
        /// it is not defined here.
        /// </summary>
        public PropertyMetadata(object defaultValue) : this(defaultValue, null) { }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue;
            PropertyChangedCallback = propertyChangedCallback;
        }

        public object DefaultValue { get; private set; }
        public PropertyChangedCallback PropertyChangedCallback { get; private set; }
    }

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            Property = property;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public DependencyProperty Property { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public class DependencyProperty
    {
        private static readonly List<DependencyProperty> _registered = new List<DependencyProperty>();
        private readonly object _defaultValue;

        private DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            Name = name;
            PropertyType = propertyType;
            OwnerType = ownerType;
            Metadata = metadata;
            _defaultValue = metadata != null && metadata.DefaultValue != null
                ? metadata.DefaultValue
                : (propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null);
        }

        internal string Name { get; private set; }
        internal Type PropertyType { get; private set; }
        internal Type OwnerType { get; private set; }
        internal PropertyMetadata Metadata { get; private set; }
        internal object DefaultValue { get { return _defaultValue; } }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            var dp = new DependencyProperty(name, propertyType, ownerType, typeMetadata);
            lock (_registered) _registered.Add(dp);
            return dp;
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Register(name, propertyType, ownerType, defaultMetadata);
        }

        /// <summary>The string properties that the app's own types (not the phone's) declare.</summary>
        internal static List<DependencyProperty> DeclaredByApp(Type type)
        {
            var phone = typeof(DependencyProperty).Assembly;
            lock (_registered)
            {
                return _registered.FindAll(p => p.PropertyType == typeof(string) && p.OwnerType.Assembly != phone && p.OwnerType.IsAssignableFrom(type));
            }
        }

        /// <summary>Finds the property named so on the type or one of its base types.</summary>
        internal static DependencyProperty Find(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                lock (_registered)
                {
                    var dp = _registered.Find(p => p.OwnerType == t && p.Name == name);
                    if (dp != null) return dp;
                }
            }
            return null;
        }
    }

    public class PropertyPath
    {
        public PropertyPath(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();
        private readonly Dictionary<DependencyProperty, BindingExpression> _bindings = new Dictionary<DependencyProperty, BindingExpression>();

        /// <summary>The element whose DataContext and resources this object shares.</summary>
        internal DependencyObject InheritanceParent { get; set; }

        public Dispatcher Dispatcher
        {
            get { return Dispatcher.Current; }
        }

        public object GetValue(DependencyProperty dp)
        {
            object value;
            if (_values.TryGetValue(dp, out value)) return value;
            return GetDefaultValue(dp);
        }

        internal virtual object GetDefaultValue(DependencyProperty dp)
        {
            return dp.DefaultValue;
        }

        /// <summary>
        /// Silverlight offers a public ReadLocalValue, which gives DependencyProperty.UnsetValue
        /// when no local value is set; here only this internal test exists.
        /// </summary>
        internal bool HasLocalValue(DependencyProperty dp)
        {
            return _values.ContainsKey(dp);
        }

        /// <summary>
        /// Neither the calling thread nor the value's type is checked here, where Silverlight
        /// throws for a call off the UI thread or for a value of the wrong type.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            BindingExpression binding;
            if (_bindings.TryGetValue(dp, out binding))
            {
                if (binding.ParentBinding.Mode == BindingMode.TwoWay)
                {
                    SetValueCore(dp, value);
                    binding.UpdateSource(value);
                    return;
                }
                // A local value replaces a one-way binding, as in Silverlight.
                binding.Detach();
                _bindings.Remove(dp);
            }
            SetValueCore(dp, value);
        }

        public void ClearValue(DependencyProperty dp)
        {
            BindingExpression binding;
            if (_bindings.TryGetValue(dp, out binding))
            {
                binding.Detach();
                _bindings.Remove(dp);
            }
            var old = GetValue(dp);
            _values.Remove(dp);
            Changed(dp, old, GetValue(dp));
        }

        internal void SetValueCore(DependencyProperty dp, object value)
        {
            var old = GetValue(dp);
            _values[dp] = value;
            var child = value as DependencyObject;
            if (child != null && !(child is UIElement) && child.InheritanceParent == null)
            {
                child.InheritanceParent = this;
                child.OnInheritedContextChanged();
            }
            Changed(dp, old, value);
        }

        private void Changed(DependencyProperty dp, object old, object value)
        {
            if (Equals(old, value)) return;
            var args = new DependencyPropertyChangedEventArgs(dp, old, value);
            OnPropertyChanged(args);
            if (dp.Metadata != null && dp.Metadata.PropertyChangedCallback != null)
            {
                dp.Metadata.PropertyChangedCallback(this, args);
            }
        }

        internal virtual void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        internal void SetBinding(DependencyProperty dp, Binding binding)
        {
            BindingExpression old;
            if (_bindings.TryGetValue(dp, out old)) old.Detach();
            var expression = new BindingExpression(this, dp, binding);
            _bindings[dp] = expression;
            expression.Refresh();
        }

        /// <summary>The DataContext this object's bindings read from.</summary>
        internal virtual object InheritedDataContext
        {
            get { return InheritanceParent != null ? InheritanceParent.InheritedDataContext : null; }
        }

        /// <summary>Objects below this one that share its DataContext.</summary>
        internal virtual IEnumerable<DependencyObject> InheritanceChildren
        {
            get
            {
                foreach (var value in new List<object>(_values.Values))
                {
                    var child = value as DependencyObject;
                    if (child != null && child.InheritanceParent == this) yield return child;
                }
            }
        }

        /// <summary>Re-reads the bindings of this object and of those that inherit from it.</summary>
        internal virtual void OnInheritedContextChanged()
        {
            foreach (var binding in new List<BindingExpression>(_bindings.Values))
            {
                if (binding.ParentBinding.Source == null) binding.Refresh();
            }
            foreach (var child in new List<DependencyObject>(InheritanceChildren))
            {
                child.OnParentContextChanged();
            }
        }

        /// <summary>Called when the DataContext inherited from above changes.</summary>
        internal virtual void OnParentContextChanged()
        {
            OnInheritedContextChanged();
        }
    }
}
