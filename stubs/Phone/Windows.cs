// Stand-in for Silverlight's System.Windows core on Windows Phone 7.1: the element tree, dependency properties,
// resources and the phone's theme, the application object, message boxes. Layout is not rebuilt: an element's
// actual size is the size it was given, else its parent's, else for a text an estimate from font size and text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Threading;
using PhoneStandIn;

namespace System.Windows
{
    public class PropertyMetadata
    {
        internal readonly object DefaultValue;

        public PropertyMetadata(object defaultValue)
        {
            DefaultValue = defaultValue;
        }
    }

    public class DependencyProperty
    {
        internal readonly string Name;
        internal readonly PropertyMetadata Metadata;

        private DependencyProperty(string name, PropertyMetadata metadata)
        {
            Name = name;
            Metadata = metadata;
        }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty(name, typeMetadata);
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return new DependencyProperty(name, defaultMetadata);
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public Dispatcher Dispatcher
        {
            get { return Deployment.Current.Dispatcher; }
        }

        public object GetValue(DependencyProperty dp)
        {
            object value;
            if (values.TryGetValue(dp, out value))
                return value;
            return dp.Metadata == null ? null : dp.Metadata.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            values[dp] = value;
        }
    }

    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextWrapping { NoWrap, Wrap }
    public enum TextAlignment { Center, Left, Right, Justify }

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

    public struct Size
    {
        public Size(double width, double height) : this()
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Thickness
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength)
        {
        }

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

    public struct FontWeight
    {
        internal int Weight;

        public override string ToString()
        {
            return Weight >= 700 ? "Bold" : "Normal";
        }
    }

    public static class FontWeights
    {
        public static FontWeight Normal { get { return new FontWeight { Weight = 400 }; } }
        public static FontWeight Bold { get { return new FontWeight { Weight = 700 }; } }
    }

    public struct FontStyle
    {
        internal bool Italic;

        public override string ToString()
        {
            return Italic ? "Italic" : "Normal";
        }
    }

    public static class FontStyles
    {
        public static FontStyle Normal { get { return new FontStyle(); } }
        public static FontStyle Italic { get { return new FontStyle { Italic = true }; } }
    }

    public enum GridUnitType { Auto, Pixel, Star }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type) : this()
        {
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }
        public static GridLength Auto { get { return new GridLength(1, GridUnitType.Auto); } }
    }

    public class Style
    {
    }

    public class DataTemplate
    {
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        public Exception ErrorException { get; internal set; }
    }

    /// <summary>
    /// The resources of an element or the application; the app adds none, so they are the phone's theme.
    /// </summary>
    public class ResourceDictionary
    {
        public object this[object key]
        {
            get
            {
                object value;
                return Theme.Resources.TryGetValue(key as string ?? "", out value) ? value : null;
            }
        }
    }

    /// <summary>
    /// The resources Windows Phone supplies to every app (dark theme, blue accent).
    /// </summary>
    internal static class Theme
    {
        /// <summary>
        /// The two text styles are empty Style objects, so applying one sets nothing, where the
        /// phone's theme styles set font family, size and foreground.
        /// </summary>
        internal static readonly Dictionary<string, object> Resources = new Dictionary<string, object>
        {
            { "PhoneAccentBrush", new SolidColorBrush(Color.FromArgb(0xFF, 0x1B, 0xA1, 0xE2)) },
            { "PhoneForegroundBrush", new SolidColorBrush(Colors.White) },
            { "PhoneBackgroundBrush", new SolidColorBrush(Colors.Black) },
            { "PhoneFontFamilyNormal", new FontFamily("Segoe WP") },
            { "PhoneFontFamilySemiLight", new FontFamily("Segoe WP SemiLight") },
            { "PhoneFontSizeNormal", 20.0 },
            { "PhoneTextNormalStyle", new Style() },
            { "PhoneTextTitle1Style", new Style() },
        };
    }

    public class UIElement : DependencyObject
    {
        public UIElement()
        {
            Opacity = 1;
            IsHitTestVisible = true;
        }

        public Visibility Visibility { get; set; }
        public double Opacity { get; set; }
        public bool IsHitTestVisible { get; set; }
        public Projection Projection { get; set; }

        public virtual Size RenderSize
        {
            get { return new Size(); }
        }

        public event EventHandler<System.Windows.Input.ManipulationStartedEventArgs> ManipulationStarted;
        public event EventHandler<System.Windows.Input.ManipulationDeltaEventArgs> ManipulationDelta;
        public event EventHandler<System.Windows.Input.ManipulationCompletedEventArgs> ManipulationCompleted;
        public event EventHandler<System.Windows.Input.GestureEventArgs> Tap;
        public event EventHandler<System.Windows.Input.GestureEventArgs> DoubleTap;
        public event EventHandler<System.Windows.Input.GestureEventArgs> Hold;
        public event RoutedEventHandler GotFocus;

        internal void RaiseManipulationStarted(System.Windows.Input.ManipulationStartedEventArgs e)
        {
            if (ManipulationStarted != null) ManipulationStarted(this, e);
        }

        internal void RaiseManipulationDelta(System.Windows.Input.ManipulationDeltaEventArgs e)
        {
            if (ManipulationDelta != null) ManipulationDelta(this, e);
        }

        internal void RaiseManipulationCompleted(System.Windows.Input.ManipulationCompletedEventArgs e)
        {
            if (ManipulationCompleted != null) ManipulationCompleted(this, e);
        }

        internal void RaiseTap()
        {
            if (Tap != null) Tap(this, new System.Windows.Input.GestureEventArgs { OriginalSource = this });
        }

        internal void RaiseDoubleTap()
        {
            if (DoubleTap != null) DoubleTap(this, new System.Windows.Input.GestureEventArgs { OriginalSource = this });
        }

        internal void RaiseHold()
        {
            if (Hold != null) Hold(this, new System.Windows.Input.GestureEventArgs { OriginalSource = this });
        }

        internal void RaiseGotFocus()
        {
            if (GotFocus != null) GotFocus(this, new RoutedEventArgs { OriginalSource = this });
        }

        /// <summary>
        /// What a finger's tap does to this element; false when it is a plain touch gesture.
        /// </summary>
        internal virtual bool OnUserTap()
        {
            return false;
        }
    }

    public class FrameworkElement : UIElement
    {
        private ResourceDictionary resources;
        private object dataContext;
        internal Dictionary<string, object> NameScope;
        internal readonly List<KeyValuePair<PropertyInfo, string>> Bindings = new List<KeyValuePair<PropertyInfo, string>>();
        internal bool IsLoaded;

        public FrameworkElement()
        {
            Width = double.NaN;
            Height = double.NaN;
            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;
        }

        public string Name { get; set; }
        public object Tag { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public Style Style { get; set; }
        public DependencyObject Parent { get; internal set; }

        public ResourceDictionary Resources
        {
            get { return resources ?? (resources = new ResourceDictionary()); }
        }

        public object DataContext
        {
            get
            {
                if (dataContext != null) return dataContext;
                var parent = Parent as FrameworkElement;
                return parent == null ? null : parent.DataContext;
            }
            set
            {
                dataContext = value;
                ApplyBindings(this);
            }
        }

        public event RoutedEventHandler Loaded;

        public double ActualWidth
        {
            get
            {
                // Sizes are known at once, without a layout pass, where Silverlight reports 0
                // until the element has been laid out.
                if (!double.IsNaN(Width)) return Width;
                var parent = Parent as FrameworkElement;
                if (TextExtent != null && (parent == null || HorizontalAlignment != HorizontalAlignment.Stretch))
                    return TextExtent.Value.Width;
                return parent == null ? 0 : parent.ActualWidth;
            }
        }

        public double ActualHeight
        {
            get
            {
                if (!double.IsNaN(Height)) return Height;
                if (TextExtent != null) return TextExtent.Value.Height;
                var parent = Parent as FrameworkElement;
                return parent == null ? 0 : parent.ActualHeight;
            }
        }

        public override Size RenderSize
        {
            get { return new Size(ActualWidth, ActualHeight); }
        }

        /// <summary>
        /// For a text: the size its text takes in its font size, wrapped at the width it has.
        /// </summary>
        internal virtual Size? TextExtent
        {
            get { return null; }
        }

        internal Size EstimateText(string text, double fontSize, bool wrap)
        {
            var lines = (text ?? "").Split('\n');
            var longest = lines.Max(l => l.Length) * fontSize * 0.5;
            var parent = Parent as FrameworkElement;
            var room = !double.IsNaN(Width) ? Width : (parent == null ? double.PositiveInfinity : parent.ActualWidth);
            var count = wrap && room > 0 ? lines.Sum(l => Math.Max(1, (int)Math.Ceiling(l.Length * fontSize * 0.5 / room))) : lines.Length;
            return new Size(Math.Min(longest, room), count * Math.Round(fontSize * 1.33));
        }

        /// <summary>
        /// The elements this one holds, for walking the tree.
        /// </summary>
        internal virtual IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return Enumerable.Empty<FrameworkElement>(); }
        }

        public object FindName(string name)
        {
            for (FrameworkElement e = this; e != null; e = e.Parent as FrameworkElement)
            {
                object found;
                if (e.NameScope != null)
                    return e.NameScope.TryGetValue(name, out found) ? found : null;
            }
            return null;
        }

        /// <summary>
        /// Bound values are copied once, when a DataContext is set on this element, into it and
        /// then its logical children; a later change to the source, even with
        /// INotifyPropertyChanged, is not followed as Silverlight's bindings follow it, and a
        /// property the source lacks leaves the target as it was.
        /// </summary>
        internal static void ApplyBindings(FrameworkElement element)
        {
            foreach (var binding in element.Bindings)
            {
                var source = element.DataContext;
                var property = source == null ? null : source.GetType().GetProperty(binding.Value);
                if (property != null)
                    binding.Key.SetValue(element, property.GetValue(source));
            }
            foreach (var child in element.LogicalChildren)
                ApplyBindings(child);
        }

        internal void RaiseLoaded()
        {
            // Loaded fires only the first time an element is shown, so a page returned to with
            // GoBack gets no second Loaded, where Silverlight raises Loaded each time an element
            // enters the tree.
            if (IsLoaded) return;
            IsLoaded = true;
            if (Loaded != null) Loaded(this, new RoutedEventArgs { OriginalSource = this });
            foreach (var child in LogicalChildren.ToList())
                child.RaiseLoaded();
        }

        internal static void Adopt(FrameworkElement parent, UIElement child)
        {
            var element = child as FrameworkElement;
            if (element == null) return;
            if (element.Parent != null && element.Parent != parent)
                throw new InvalidOperationException("Element is already the child of another element.");
            element.Parent = parent;
        }
    }

    public class Application
    {
        private ResourceDictionary resources;
        private readonly List<object> lifetimeObjects = new List<object>();

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; internal set; }

        public UIElement RootVisual { get; set; }

        public ResourceDictionary Resources
        {
            get { return resources ?? (resources = new ResourceDictionary()); }
        }

        public IList ApplicationLifetimeObjects
        {
            get { return lifetimeObjects; }
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            using (var stream = GetResourceStream(resourceLocator).Stream)
                Xaml.Load(component, stream);
        }

        /// <summary>
        /// Reads "/Assembly;component/path" from the assembly's embedded resources.
        /// </summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            var path = uriResource.OriginalString.TrimStart('/');
            var split = path.IndexOf(";component/", StringComparison.Ordinal);
            var assembly = split < 0 ? Current.GetType().Assembly : Assembly.Load(path.Substring(0, split));
            var name = split < 0 ? path : path.Substring(split + ";component/".Length);
            var stream = assembly.GetManifestResourceStream(name);
            return stream == null ? null : new StreamResourceInfo(stream, null);
        }
    }

    public class Deployment
    {
        private static readonly Deployment current = new Deployment();

        public static Deployment Current
        {
            get { return current; }
        }

        public Dispatcher Dispatcher
        {
            get { return Host.Dispatcher; }
        }
    }

    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public static class MessageBox
    {
        /// <summary>
        /// A box with only OK is dismissed with it; a box with a choice takes the user's next answer, none being
        /// the Back key (Cancel).
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            var buttons = button == MessageBoxButton.OK ? new[] { "OK" } : new[] { "OK", "Cancel" };
            return Host.ShowMessageBox(caption, messageBoxText, buttons) == "OK" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        /// <summary>
        /// contentType is dropped and there is no ContentType property, where Silverlight's
        /// StreamResourceInfo keeps it.
        /// </summary>
        public StreamResourceInfo(Stream stream, string contentType)
        {
            Stream = stream;
        }

        public Stream Stream { get; private set; }
    }
}

namespace System.Windows.Threading
{
    using System.Collections.Concurrent;
    using System.Threading;

    /// <summary>
    /// The UI thread's queue; the host runs it (Host.Settle) on the thread that drives the phone.
    /// </summary>
    public class Dispatcher
    {
        internal readonly ConcurrentQueue<Action> Queue = new ConcurrentQueue<Action>();
        internal readonly AutoResetEvent Signal = new AutoResetEvent(false);

        /// <summary>
        /// Nothing is returned, where Silverlight gives a DispatcherOperation; the action waits in
        /// Queue until the host runs it, and Signal is set on each call.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            Queue.Enqueue(a);
            Signal.Set();
        }

    }
}
