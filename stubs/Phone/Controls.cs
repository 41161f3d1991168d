// Stand-in for Silverlight's controls, panels and shapes on Windows Phone 7.1: what the app's pages and its XAML
// use, holding their state; what a finger does to them is in PhoneStandIn.User.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }

    /// <summary>
    /// Only insert, remove and clear set or clear Parent in this stub. Replacing an item through
    /// the indexer sets no Parent, whereas Silverlight parents any element put into a panel's
    /// Children.
    /// </summary>
    public class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            FrameworkElement.Adopt(owner, item);
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            Orphan(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this) Orphan(item);
            base.ClearItems();
        }

        private static void Orphan(UIElement item)
        {
            var element = item as FrameworkElement;
            if (element != null) element.Parent = null;
        }
    }

    public class Control : FrameworkElement
    {
        internal FontFamily font;

        public Control()
        {
            FontSize = 20;
        }

        public Brush Background { get; set; }
        public Brush Foreground { get; set; }
        public double FontSize { get; set; }
        public FontWeight FontWeight { get; set; }
        public FontStyle FontStyle { get; set; }

        public FontFamily FontFamily
        {
            get { return InheritedFont(this, font); }
            set { font = value; }
        }

        /// <summary>
        /// As in Silverlight, a font not set on an element is its nearest control ancestor's.
        /// </summary>
        internal static FontFamily InheritedFont(FrameworkElement element, FontFamily own)
        {
            for (var e = element.Parent as FrameworkElement; own == null && e != null; e = e.Parent as FrameworkElement)
                if (e is Control) own = ((Control)e).font;
            return own ?? new FontFamily("Portable User Interface");
        }

        /// <summary>
        /// Always returns true and raises GotFocus at once in this stub, whereas Silverlight's
        /// Focus returns false when the control cannot take focus.
        /// </summary>
        public bool Focus()
        {
            RaiseGotFocus();
            return true;
        }
    }

    public class ContentControl : Control
    {
        private object content;

        public object Content
        {
            get { return content; }
            set
            {
                var old = content as FrameworkElement;
                if (old != null) old.Parent = null;
                if (value is UIElement) Adopt(this, (UIElement)value);
                content = value;
            }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return content is FrameworkElement ? new[] { (FrameworkElement)content } : base.LogicalChildren; }
        }
    }

    public class UserControl : Control
    {
        private UIElement content;

        public UIElement Content
        {
            get { return content; }
            set
            {
                Adopt(this, value);
                content = value;
            }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return content is FrameworkElement ? new[] { (FrameworkElement)content } : base.LogicalChildren; }
        }
    }

    public class Page : UserControl
    {
    }

    public class Button : System.Windows.Controls.Primitives.ButtonBase
    {
    }

    public class CheckBox : System.Windows.Controls.Primitives.ToggleButton
    {
    }

    public class ScrollViewer : ContentControl
    {
    }

    public class TextBlock : FrameworkElement
    {
        private FontFamily font;

        public TextBlock()
        {
            FontSize = 20;
        }

        public string Text { get; set; }
        public double FontSize { get; set; }
        public Brush Foreground { get; set; }
        public FontWeight FontWeight { get; set; }
        public FontStyle FontStyle { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public TextAlignment TextAlignment { get; set; }

        public FontFamily FontFamily
        {
            get { return Control.InheritedFont(this, font); }
            set { font = value; }
        }

        internal override Size? TextExtent
        {
            get { return EstimateText(Text, FontSize, TextWrapping == TextWrapping.Wrap); }
        }
    }

    public class TextBox : Control
    {
        public string Text { get; set; }
        public bool AcceptsReturn { get; set; }
        public TextWrapping TextWrapping { get; set; }

        public event System.Windows.Input.TextCompositionEventHandler TextInput;

        internal override Size? TextExtent
        {
            get { return EstimateText(Text, FontSize, TextWrapping == TextWrapping.Wrap); }
        }

        internal void RaiseTextInput(string text)
        {
            if (TextInput != null) TextInput(this, new System.Windows.Input.TextCompositionEventArgs { Text = text, OriginalSource = this });
        }
    }

    public class Image : FrameworkElement
    {
        private ImageSource source;

        public Stretch Stretch { get; set; }

        public ImageSource Source
        {
            get { return source; }
            set
            {
                source = value;
                var bitmap = value as BitmapImage;
                if (bitmap != null) bitmap.Watch(this);
            }
        }

        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;
        public event EventHandler<RoutedEventArgs> ImageOpened;

        internal void RaiseImageOpened()
        {
            if (ImageOpened != null) ImageOpened(this, new RoutedEventArgs { OriginalSource = this });
        }

        internal void RaiseImageFailed(Exception error)
        {
            if (ImageFailed != null) ImageFailed(this, new ExceptionRoutedEventArgs { ErrorException = error, OriginalSource = this });
        }
    }

    public class Panel : FrameworkElement
    {
        private readonly UIElementCollection children;

        public Panel()
        {
            children = new UIElementCollection(this);
        }

        public UIElementCollection Children
        {
            get { return children; }
        }

        public Brush Background { get; set; }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return children.OfType<FrameworkElement>(); }
        }
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class RowDefinition
    {
        public RowDefinition()
        {
            Height = new GridLength(1, GridUnitType.Star);
        }

        public GridLength Height { get; set; }
    }

    public class ColumnDefinition
    {
        public ColumnDefinition()
        {
            Width = new GridLength(1, GridUnitType.Star);
        }

        public GridLength Width { get; set; }
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), new PropertyMetadata(0));
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), new PropertyMetadata(0));
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));

        private readonly List<RowDefinition> rows = new List<RowDefinition>();
        private readonly List<ColumnDefinition> columns = new List<ColumnDefinition>();

        public List<RowDefinition> RowDefinitions
        {
            get { return rows; }
        }

        public List<ColumnDefinition> ColumnDefinitions
        {
            get { return columns; }
        }

        public static void SetRow(FrameworkElement element, int value)
        {
            element.SetValue(RowProperty, value);
        }

        public static int GetRow(FrameworkElement element)
        {
            return (int)element.GetValue(RowProperty);
        }

        public static void SetColumn(FrameworkElement element, int value)
        {
            element.SetValue(ColumnProperty, value);
        }

        public static int GetColumn(FrameworkElement element)
        {
            return (int)element.GetValue(ColumnProperty);
        }

        public static void SetColumnSpan(FrameworkElement element, int value)
        {
            element.SetValue(ColumnSpanProperty, value);
        }
    }

    public class Border : FrameworkElement
    {
        private UIElement child;

        public Thickness BorderThickness { get; set; }
        public Brush BorderBrush { get; set; }

        public UIElement Child
        {
            get { return child; }
            set
            {
                Adopt(this, value);
                child = value;
            }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return child is FrameworkElement ? new[] { (FrameworkElement)child } : base.LogicalChildren; }
        }
    }

    public class Slider : Control
    {
        private double value;
        private double minimum;
        private double maximum = 10;

        public double Minimum
        {
            get { return minimum; }
            set
            {
                minimum = value;
                Value = this.value;
            }
        }

        public double Maximum
        {
            get { return maximum; }
            set
            {
                maximum = value;
                Value = this.value;
            }
        }

        public double Value
        {
            get { return value; }
            set
            {
                var old = this.value;
                this.value = Math.Max(minimum, Math.Min(maximum, value));
                if (old != this.value && ValueChanged != null)
                    ValueChanged(this, new RoutedPropertyChangedEventArgs<double>(old, this.value));
            }
        }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class ItemsControl : Control
    {
        private readonly ObservableCollection<object> items = new ObservableCollection<object>();
        private IEnumerable itemsSource;

        public ObservableCollection<object> Items
        {
            get { return items; }
        }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                // The source is copied into Items once, so later changes to an
                // ObservableCollection source are not seen, unlike Silverlight, which follows
                // sources that raise collection changes. Items also stays writable in this stub,
                // while Silverlight refuses changes to Items once ItemsSource is set.
                itemsSource = value;
                items.Clear();
                foreach (var item in value ?? new object[0]) items.Add(item);
            }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return items.OfType<FrameworkElement>(); }
        }
    }

    public class ListBox : ItemsControl
    {
        private int selectedIndex = -1;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value == selectedIndex) return;
                var removed = selectedIndex >= 0 && selectedIndex < Items.Count ? new[] { Items[selectedIndex] } : new object[0];
                selectedIndex = value;
                if (SelectionChanged != null)
                    SelectionChanged(this, new SelectionChangedEventArgs(removed, new[] { Items[value] }));
            }
        }

        public event SelectionChangedEventHandler SelectionChanged;
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        internal void RaiseClick()
        {
            if (Click != null) Click(this, new RoutedEventArgs { OriginalSource = this });
        }

        internal override bool OnUserTap()
        {
            RaiseClick();
            return true;
        }
    }

    public class ToggleButton : ButtonBase
    {
        private bool? isChecked = false;

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                // Setting null raises Unchecked in this stub, whereas Silverlight raises
                // Indeterminate for null.
                var handler = value == true ? Checked : Unchecked;
                if (handler != null) handler(this, new RoutedEventArgs { OriginalSource = this });
            }
        }

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;

        internal override bool OnUserTap()
        {
            // A tap in this stub turns false or null to true and true to false, whereas
            // Silverlight's toggle takes null to false and, with IsThreeState, true to null.
            IsChecked = IsChecked != true;
            return base.OnUserTap();
        }
    }
}

namespace System.Windows.Shapes
{
    public abstract class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
        public Stretch Stretch { get; set; }
    }

    public class Rectangle : Shape
    {
    }

    public class Ellipse : Shape
    {
    }

    public class Path : Shape
    {
        public Geometry Data { get; set; }
    }
}
