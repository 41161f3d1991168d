// Stand-in for Silverlight's XAML parser (what Application.LoadComponent runs): makes the elements of a XAML file
// (the default namespace from System.Windows.Controls, .Shapes and System.Windows; a clr-namespace by its
// namespace), sets their attributes, property elements and attached properties, resolves {StaticResource} and
// {Binding Path}, wires events to the root's method of that name and registers each x:Name for FindName.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;

namespace System.Windows
{
    /// <summary>
    /// Builds objects from XAML onto a given root: Fill recurses through the XML with Create,
    /// turning attributes into event handlers from the root's methods or into property values via
    /// Convert, and child elements into property-element values or content, registering each x:Name
    /// in the root's name scope.
    /// </summary>
    internal static class Xaml
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] DefaultNamespaces = { "System.Windows.Controls", "System.Windows.Shapes", "System.Windows" };

        private class Context
        {
            internal object Root;
            internal Dictionary<string, object> Names = new Dictionary<string, object>();
        }

        internal static void Load(object root, Stream xaml)
        {
            var context = new Context { Root = root };
            var element = root as FrameworkElement;
            if (element != null) element.NameScope = context.Names;
            Fill(context, root, XDocument.Load(xaml).Root);
        }

        private static void Fill(Context context, object target, XElement xml)
        {
            foreach (var attribute in xml.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (attribute.Name.Namespace == XamlNamespace)
                {
                    if (attribute.Name.LocalName == "Name") Register(context, target, attribute.Value);
                }
                else if (attribute.Name.LocalName.Contains('.'))
                {
                    var parts = attribute.Name.LocalName.Split('.');
                    var owner = ResolveType(attribute.Name.Namespace == XNamespace.None ? xml.GetDefaultNamespace() : attribute.Name.Namespace, parts[0]);
                    var setter = owner.GetMethod("Set" + parts[1], BindingFlags.Public | BindingFlags.Static);
                    setter.Invoke(null, new[] { target, Convert(context, setter.GetParameters()[1].ParameterType, attribute.Value) });
                }
                else
                {
                    Set(context, target, attribute.Name.LocalName, attribute.Value);
                }
            }
            // Only child elements are read, so text inside an element, such as a TextBlock's
            // words, is dropped, unlike Silverlight, which sets the content property from it.
            foreach (var child in xml.Elements())
            {
                if (child.Name.LocalName.Contains('.'))
                {
                    var property = Property(target.GetType(), child.Name.LocalName.Split('.')[1]);
                    var value = property.GetValue(target);
                    foreach (var item in child.Elements())
                    {
                        if (value is IList) ((IList)value).Add(Create(context, item));
                        else property.SetValue(target, Create(context, item));
                    }
                }
                else
                {
                    AddContent(target, Create(context, child));
                }
            }
        }

        private static object Create(Context context, XElement xml)
        {
            var created = Activator.CreateInstance(ResolveType(xml.Name.Namespace, xml.Name.LocalName));
            Fill(context, created, xml);
            return created;
        }

        private static void AddContent(object parent, object child)
        {
            // Only these five parent kinds take content, while Silverlight finds the content
            // property of any class through its ContentProperty attribute.
            if (parent is Panel) ((Panel)parent).Children.Add((UIElement)child);
            else if (parent is ContentControl) ((ContentControl)parent).Content = child;
            else if (parent is UserControl) ((UserControl)parent).Content = (UIElement)child;
            else if (parent is Border) ((Border)parent).Child = (UIElement)child;
            else if (parent is ItemsControl) ((ItemsControl)parent).Items.Add(child);
            else throw new NotSupportedException(parent.GetType().Name + " takes no content");
        }

        private static void Register(Context context, object target, string name)
        {
            context.Names[name] = target;
            var element = target as FrameworkElement;
            if (element != null) element.Name = name;
        }

        private static void Set(Context context, object target, string name, string value)
        {
            var e = target.GetType().GetEvent(name);
            if (e != null)
            {
                var handler = context.Root.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                e.AddEventHandler(target, Delegate.CreateDelegate(e.EventHandlerType, context.Root, handler));
                return;
            }
            var property = Property(target.GetType(), name);
            if (property == null)
                throw new NotSupportedException(target.GetType().Name + " has no " + name);
            // Only "Path=" is stripped, so parts such as Mode stay in the stored path text, unlike
            // Silverlight, which parses them.
            var binding = Extension(value, "Binding");
            if (binding != null)
            {
                ((FrameworkElement)target).Bindings.Add(new KeyValuePair<PropertyInfo, string>(property, binding.Replace("Path=", "").Trim()));
                return;
            }
            property.SetValue(target, Convert(context, property.PropertyType, value));
        }

        private static PropertyInfo Property(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                var property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null) return property;
            }
            return null;
        }

        private static string Extension(string value, string name)
        {
            var trimmed = value.Trim();
            if (!trimmed.StartsWith("{" + name, StringComparison.Ordinal) || !trimmed.EndsWith("}", StringComparison.Ordinal))
                return null;
            return trimmed.Substring(name.Length + 1, trimmed.Length - name.Length - 2).Trim();
        }

        private static object Convert(Context context, Type type, string value)
        {
            var key = Extension(value, "StaticResource");
            // Keys are looked up only in the application's resources, not in the element's or its
            // ancestors' as Silverlight does, and other markup extensions such as x:Null pass on
            // as plain text.
            if (key != null) return Application.Current.Resources[key];
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(object)) return value;
            if (type == typeof(double)) return value == "Auto" ? double.NaN : double.Parse(value, CultureInfo.InvariantCulture);
            if (type == typeof(int) || type == typeof(bool)) return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            if (type.IsEnum) return Enum.Parse(type, value);
            if (type == typeof(Thickness))
            {
                var n = value.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(Color)) return ParseColor(value);
            if (type == typeof(Brush)) return new SolidColorBrush(ParseColor(value));
            if (type == typeof(FontFamily)) return new FontFamily(value);
            if (type == typeof(FontWeight)) return typeof(FontWeights).GetProperty(value).GetValue(null);
            if (type == typeof(FontStyle)) return typeof(FontStyles).GetProperty(value).GetValue(null);
            if (type == typeof(GridLength))
            {
                if (value == "Auto") return GridLength.Auto;
                if (value.EndsWith("*", StringComparison.Ordinal))
                    return new GridLength(value == "*" ? 1 : double.Parse(value.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
                return new GridLength(double.Parse(value, CultureInfo.InvariantCulture), GridUnitType.Pixel);
            }
            throw new NotSupportedException("Can't make a " + type.Name + " of \"" + value + "\"");
        }

        private static Color ParseColor(string value)
        {
            if (!value.StartsWith("#", StringComparison.Ordinal))
                return (Color)typeof(Colors).GetProperty(value).GetValue(null);
            var hex = value.Substring(1);
            if (hex.Length == 6) hex = "FF" + hex;
            var n = uint.Parse(hex, NumberStyles.HexNumber);
            return Color.FromArgb((byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n);
        }

        private static Type ResolveType(XNamespace ns, string name)
        {
            var names = ns == Presentation ? DefaultNamespaces : new[] { ns.NamespaceName.Replace("clr-namespace:", "").Split(';')[0] };
            var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => names.Select(n => a.GetType(n + "." + name))).FirstOrDefault(t => t != null);
            if (type == null)
                throw new NotSupportedException("Unknown XAML type " + name + " in " + ns);
            return type;
        }
    }
}
