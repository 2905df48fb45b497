/*
 * Stand-in for Silverlight's data binding (System.Windows.Data): Path (dotted, with [n] indexers
 * on strings), Mode, Converter, ConverterParameter and Source, following property changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public enum BindingMode
    {
        /// <summary>
        /// OneTime is not defined here, unlike Silverlight's BindingMode.
        /// </summary>
        OneWay, TwoWay
    }

    /// <summary>
    /// Has no path-taking constructor and no ElementName, RelativeSource or ConverterCulture,
    /// unlike Silverlight's Binding.
    /// </summary>
    public class Binding
    {
        public PropertyPath Path { get; set; }
        public BindingMode Mode { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
    }

    public class BindingExpression
    {
        private readonly DependencyObject _target;
        private readonly DependencyProperty _property;
        private readonly List<Action> _detach = new List<Action>();
        private object _leafObject;
        private string _leafSegment;

        internal BindingExpression(DependencyObject target, DependencyProperty property, Binding binding)
        {
            _target = target;
            _property = property;
            ParentBinding = binding;
        }

        public Binding ParentBinding { get; private set; }

        internal void Detach()
        {
            foreach (var action in _detach) action();
            _detach.Clear();
        }

        private object Source
        {
            get { return ParentBinding.Source ?? _target.InheritedDataContext; }
        }

        /// <summary>Reads the source again and sets the target from it.</summary>
        internal void Refresh()
        {
            Detach();
            object value = Source;
            var path = ParentBinding.Path != null ? ParentBinding.Path.Path : null;
            _leafObject = null;
            _leafSegment = null;
            // A source that is missing, or a null part way along the path, leaves the target at
            // its default without calling the converter.
            var resolved = value != null;
            if (resolved && !string.IsNullOrEmpty(path) && path != ".")
            {
                var segments = Split(path);
                for (var i = 0; i < segments.Count; i++)
                {
                    if (value == null)
                    {
                        resolved = false;
                        break;
                    }
                    Listen(value, segments[i]);
                    _leafObject = value;
                    _leafSegment = segments[i];
                    if (!TryRead(ref value, segments[i]))
                    {
                        resolved = false;
                        break;
                    }
                }
            }
            if (!resolved)
            {
                _target.SetValueCore(_property, _property.DefaultValue);
                return;
            }
            if (ParentBinding.Converter != null)
            {
                value = ParentBinding.Converter.Convert(value, _property.PropertyType, ParentBinding.ConverterParameter, CultureInfo.CurrentCulture);
            }
            _target.SetValueCore(_property, XamlValues.Coerce(value, _property.PropertyType));
        }

        /// <summary>Writes a changed target value back to the source (TwoWay).</summary>
        internal void UpdateSource(object value)
        {
            // ConvertBack is never called here, while Silverlight passes the target value through
            // the converter before it writes the source.
            if (_leafObject == null || _leafSegment == null || _leafSegment.StartsWith("[")) return;
            var property = _leafObject.GetType().GetProperty(_leafSegment);
            if (property == null || !property.CanWrite) return;
            property.SetValue(_leafObject, XamlValues.Coerce(value, property.PropertyType), null);
        }

        private static List<string> Split(string path)
        {
            var segments = new List<string>();
            foreach (var part in path.Split('.'))
            {
                var bracket = part.IndexOf('[');
                if (bracket > 0)
                {
                    segments.Add(part.Substring(0, bracket));
                    segments.Add(part.Substring(bracket));
                }
                else if (part.Length > 0)
                {
                    segments.Add(part);
                }
            }
            return segments;
        }

        /// <summary>Reads one step of the path; false when the object has no such member.</summary>
        private static bool TryRead(ref object value, string segment)
        {
            // Indexers work only on strings here, and an index past the end gives null, while
            // Silverlight also indexes lists and other types that have integer indexers.
            if (segment.StartsWith("["))
            {
                var index = int.Parse(segment.Trim('[', ']'), CultureInfo.InvariantCulture);
                var text = value as string;
                if (text == null) return false;
                value = index < text.Length ? (object)text[index] : null;
                return true;
            }
            var property = value.GetType().GetProperty(segment, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (property == null) return false;
            value = property.GetValue(property.GetGetMethod().IsStatic ? null : value, null);
            return true;
        }

        private void Listen(object value, string segment)
        {
            var notify = value as INotifyPropertyChanged;
            if (notify != null && !segment.StartsWith("["))
            {
                PropertyChangedEventHandler handler = (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == segment) Refresh();
                };
                notify.PropertyChanged += handler;
                _detach.Add(() => notify.PropertyChanged -= handler);
            }
        }
    }
}
