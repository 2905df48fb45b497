/*
 * Stand-in for Silverlight's XAML reader behind Application.LoadComponent: builds the element tree
 * of an embedded .xaml onto its root object, with events hooked to the root's methods, attached
 * properties, bindings, static resources, name scopes and data templates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows
{
    /// <summary>Keeps its XAML and builds a new tree from it for each item.</summary>
    public class DataTemplate : DependencyObject
    {
        internal XElement Xaml { get; set; }
        internal object EventRoot { get; set; }

        public DependencyObject LoadContent()
        {
            var element = Xaml.Elements().FirstOrDefault();
            if (element == null) return null;
            var loader = new XamlLoader(EventRoot, new Dictionary<string, object>());
            var content = (DependencyObject)loader.Create(element);
            var root = content as FrameworkElement;
            if (root != null) root.NameScope = loader.Names;
            return content;
        }
    }

    internal class XamlLoader
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] PresentationNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Shapes",
            "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Media.Imaging"
        };
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        private readonly object _eventRoot;

        internal XamlLoader(object eventRoot, Dictionary<string, object> names)
        {
            _eventRoot = eventRoot;
            Names = names;
        }

        internal Dictionary<string, object> Names { get; private set; }

        internal static void Load(object root, Stream stream)
        {
            var doc = XDocument.Load(stream);
            var loader = new XamlLoader(root, new Dictionary<string, object>());
            var element = root as FrameworkElement;
            if (element != null) element.NameScope = loader.Names;
            loader.Populate(root, doc.Root);
        }

        internal object Create(XElement element)
        {
            var type = ResolveType(element.Name);
            if (type == typeof(DataTemplate))
            {
                return new DataTemplate { Xaml = element, EventRoot = _eventRoot };
            }
            var instance = Activator.CreateInstance(type);
            Populate(instance, element);
            return instance;
        }

        private void Populate(object target, XElement element)
        {
            var name = (string)element.Attribute(X + "Name") ?? (string)element.Attribute("Name");
            if (name != null)
            {
                Names[name] = target;
                if (target is FrameworkElement) ((FrameworkElement)target).Name = name;
            }
            foreach (var attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration || attribute.Name.Namespace == X || attribute.Name.LocalName == "Name") continue;
                SetAttribute(target, attribute);
            }
            var content = new List<object>();
            foreach (var child in element.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot > 0)
                {
                    SetPropertyElement(target, child, child.Name.LocalName.Substring(dot + 1));
                }
                else
                {
                    content.Add(Create(child));
                }
            }
            if (content.Count > 0) SetContent(target, content);
        }

        private void SetContent(object target, List<object> content)
        {
            var attribute = target.GetType().GetCustomAttributes(typeof(ContentPropertyAttribute), true).OfType<ContentPropertyAttribute>().FirstOrDefault();
            if (attribute == null) throw new InvalidOperationException(target.GetType().Name + " takes no content.");
            var property = target.GetType().GetProperty(attribute.Name);
            var list = property.GetValue(target, null) as IList;
            if (list != null && property.GetSetMethod() == null)
            {
                foreach (var item in content) list.Add(item);
            }
            else
            {
                SetProperty(target, attribute.Name, content[0]);
            }
        }

        private void SetPropertyElement(object target, XElement element, string propertyName)
        {
            var property = target.GetType().GetProperty(propertyName);
            if (property == null) throw new InvalidOperationException(target.GetType().Name + " has no property " + propertyName);
            var current = property.GetValue(target, null);
            var children = element.Elements().ToList();
            var dictionary = current as ResourceDictionary;
            if (dictionary != null)
            {
                foreach (var child in children)
                {
                    dictionary[(string)child.Attribute(X + "Key")] = Create(child);
                }
                return;
            }
            var list = current as IList;
            if (list != null && (property.GetSetMethod() == null || children.Count != 1 || !property.PropertyType.IsAssignableFrom(ResolveType(children[0].Name))))
            {
                foreach (var child in children) list.Add(Create(child));
                return;
            }
            SetProperty(target, propertyName, Create(children[0]));
        }

        private void SetAttribute(object target, XAttribute attribute)
        {
            var localName = attribute.Name.LocalName;
            var dot = localName.IndexOf('.');
            if (dot > 0)
            {
                var owner = ResolveType(attribute.Name.Namespace == XNamespace.None
                    ? XName.Get(localName.Substring(0, dot), Presentation)
                    : attribute.Name.Namespace + localName.Substring(0, dot));
                var attached = DependencyProperty.Find(owner, localName.Substring(dot + 1));
                if (attached == null) throw new InvalidOperationException("No attached property " + localName);
                SetDependencyValue((DependencyObject)target, attached, attribute.Value);
                return;
            }
            var type = target.GetType();
            var eventInfo = type.GetEvent(localName);
            if (eventInfo != null && type.GetProperty(localName) == null)
            {
                var method = _eventRoot.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method == null) throw new InvalidOperationException("No handler " + attribute.Value + " on " + _eventRoot.GetType().Name);
                eventInfo.AddEventHandler(target, Delegate.CreateDelegate(eventInfo.EventHandlerType, _eventRoot, method));
                return;
            }
            SetProperty(target, localName, attribute.Value);
        }

        /// <summary>Sets a property from text (converted or a markup extension) or an object.</summary>
        private void SetProperty(object target, string name, object value)
        {
            var dependencyObject = target as DependencyObject;
            var dp = dependencyObject != null ? DependencyProperty.Find(target.GetType(), name) : null;
            if (dp != null)
            {
                SetDependencyValue(dependencyObject, dp, value);
                return;
            }
            var property = target.GetType().GetProperty(name);
            if (property == null) throw new InvalidOperationException(target.GetType().Name + " has no property " + name);
            var text = value as string;
            var converted = text != null ? Convert(text, property.PropertyType) : value;
            if (converted is Binding) throw new InvalidOperationException(name + " is not a dependency property.");
            property.SetValue(target, XamlValues.Coerce(converted, property.PropertyType), null);
        }

        private void SetDependencyValue(DependencyObject target, DependencyProperty dp, object value)
        {
            var text = value as string;
            var converted = text != null ? Convert(text, dp.PropertyType) : value;
            var binding = converted as Binding;
            if (binding != null) target.SetBinding(dp, binding);
            else target.SetValue(dp, XamlValues.Coerce(converted, dp.PropertyType));
        }

        private object Convert(string text, Type type)
        {
            if (text.StartsWith("{")) return MarkupExtension(text);
            return XamlValues.FromString(text, type);
        }

        private object MarkupExtension(string text)
        {
            var inner = text.Substring(1, text.Length - 2).Trim();
            var space = inner.IndexOf(' ');
            var kind = space < 0 ? inner : inner.Substring(0, space);
            var arguments = SplitArguments(space < 0 ? string.Empty : inner.Substring(space + 1));
            // Only StaticResource and Binding are understood. Silverlight XAML also has
            // TemplateBinding, RelativeSource and x:Null, which throw here as unknown.
            switch (kind)
            {
                case "StaticResource":
                    return FindResource(arguments[0]);
                case "Binding":
                    var binding = new Binding();
                    foreach (var argument in arguments)
                    {
                        var equals = argument.IndexOf('=');
                        var key = equals < 0 ? "Path" : argument.Substring(0, equals).Trim();
                        var value = equals < 0 ? argument : argument.Substring(equals + 1).Trim();
                        object resolved = value.StartsWith("{") ? MarkupExtension(value) : value.Trim('\'');
                        switch (key)
                        {
                            case "Path": binding.Path = new PropertyPath((string)resolved); break;
                            case "Mode": binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), (string)resolved); break;
                            case "Converter": binding.Converter = (IValueConverter)resolved; break;
                            case "ConverterParameter": binding.ConverterParameter = resolved; break;
                            case "Source": binding.Source = resolved; break;
                            // Only Path, Mode, Converter, ConverterParameter and Source are read,
                            // so a binding using another Silverlight option such as ElementName
                            // throws here.
                            default: throw new InvalidOperationException("Binding has no " + key);
                        }
                    }
                    return binding;
                default:
                    throw new InvalidOperationException("Unknown markup extension " + kind);
            }
        }

        private static List<string> SplitArguments(string text)
        {
            var result = new List<string>();
            var depth = 0;
            var start = 0;
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] == '{') depth++;
                else if (text[i] == '}') depth--;
                else if (text[i] == ',' && depth == 0)
                {
                    result.Add(text.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            if (text.Trim().Length > 0) result.Add(text.Substring(start).Trim());
            return result;
        }

        /// <summary>The application's resources, then the phone's theme.</summary>
        private static object FindResource(string key)
        {
            // The lookup skips the Resources of the element and its ancestors and goes straight to
            // the application's resources, then to the theme. Silverlight's StaticResource
            // searches the element tree first.
            if (Application.Current != null && Application.Current.Resources.ContainsKey(key)) return Application.Current.Resources[key];
            var theme = XamlValues.ThemeResource(key);
            if (theme == null) throw new InvalidOperationException("No resource " + key);
            return theme;
        }

        private static Type ResolveType(XName name)
        {
            var key = name.ToString();
            lock (_types)
            {
                Type found;
                if (_types.TryGetValue(key, out found)) return found;
                var ns = name.NamespaceName;
                IEnumerable<string> candidates = ns == Presentation
                    ? PresentationNamespaces.Select(n => n + "." + name.LocalName)
                    : new[] { ns.Substring("clr-namespace:".Length).Split(';')[0] + "." + name.LocalName };
                foreach (var fullName in candidates)
                {
                    foreach (var assembly in Assemblies())
                    {
                        found = assembly.GetType(fullName);
                        if (found != null)
                        {
                            _types[key] = found;
                            return found;
                        }
                    }
                }
            }
            throw new InvalidOperationException("Unknown XAML type " + name);
        }

        private static IEnumerable<Assembly> Assemblies()
        {
            var seen = new HashSet<string>();
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (queue.Count > 0)
            {
                var assembly = queue.Dequeue();
                if (!seen.Add(assembly.FullName)) continue;
                yield return assembly;
                foreach (var reference in assembly.GetReferencedAssemblies())
                {
                    if (reference.Name.StartsWith("System") || reference.Name.StartsWith("Microsoft.") || reference.Name == "netstandard") continue;
                    Assembly loaded = null;
                    try { loaded = Assembly.Load(reference); } catch (IOException) { }
                    if (loaded != null) queue.Enqueue(loaded);
                }
            }
        }
    }

    /// <summary>Conversions of XAML text and bound values to a property's type.</summary>
    internal static class XamlValues
    {
        internal static object FromString(string text, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying == typeof(string) || underlying == typeof(object)) return text;
            if (underlying.IsEnum) return Enum.Parse(underlying, text, true);
            // Silverlight also accepts "Auto" for a double such as Width, meaning NaN. Here
            // double.Parse gets that text and throws.
            if (underlying == typeof(double)) return double.Parse(text, CultureInfo.InvariantCulture);
            if (underlying == typeof(Brush) || underlying == typeof(SolidColorBrush)) return new SolidColorBrush(ParseColor(text));
            if (underlying == typeof(Uri)) return new Uri(text, UriKind.RelativeOrAbsolute);
            if (underlying == typeof(ImageSource)) return new BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
            // Path data in the text is ignored and an empty Geometry comes back. Silverlight
            // parses the path mini-language into figures.
            if (underlying == typeof(Geometry)) return new Geometry();
            if (underlying == typeof(Thickness))
            {
                // Exactly four numbers are expected. Silverlight's "10" (one value for all sides)
                // or "10,5" (left-right, top-bottom) forms fail here with an index error.
                var parts = text.Split(',', ' ').Where(p => p.Length > 0).Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                return new Thickness(parts[0], parts[1], parts[2], parts[3]);
            }
            return System.Convert.ChangeType(text, underlying, CultureInfo.InvariantCulture);
        }

        internal static object Coerce(object value, Type type)
        {
            if (value == null) return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsInstanceOfType(value)) return value;
            if (underlying == typeof(string)) return System.Convert.ToString(value, CultureInfo.CurrentCulture);
            if (value is string) return FromString((string)value, type);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying) && !underlying.IsEnum)
                return System.Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
            return value;
        }

        private static Color ParseColor(string text)
        {
            // Only three colour names are known. Silverlight also takes every other named colour
            // and "#"-prefixed hex values, which throw FormatException here.
            switch (text)
            {
                case "Black": return Colors.Black;
                case "White": return Colors.White;
                case "Transparent": return Colors.Transparent;
                default: throw new FormatException("Unknown colour " + text);
            }
        }

        /// <summary>The few keys of the phone's dark theme that the views name.</summary>
        internal static object ThemeResource(string key)
        {
            // Any key ending in "Style" gives an empty Style, and only two brush keys are known
            // beyond that. The real phone theme defines many more resources.
            if (key.EndsWith("Style")) return new Style();
            switch (key)
            {
                case "PhoneForegroundBrush": return new SolidColorBrush(Colors.White);
                // The accent brush is fixed here. On a phone it follows the accent colour the user
                // has chosen.
                case "PhoneAccentBrush": return new SolidColorBrush(Color.FromArgb(255, 27, 161, 226));
                default: return null;
            }
        }
    }
}
