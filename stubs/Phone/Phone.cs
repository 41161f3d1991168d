// Stand-in for the Windows Phone 7.1 SDK (Microsoft.Phone): pages and the frame that navigates between them, the
// panorama, the application bar, system tray and progress indicator, the application's lifetime events, the
// choosers and launchers, the marketplace licence and the application settings kept in isolated storage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using PhoneStandIn;

namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation { Portrait = 1, Landscape = 2, PortraitOrLandscape = 3 }
    public enum PageOrientation { None = 0, Portrait = 1, Landscape = 2 }

    public class PhoneApplicationPage : Page
    {
        public Microsoft.Phone.Shell.ApplicationBar ApplicationBar { get; set; }
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public SupportedPageOrientation SupportedOrientations { get; set; }
        public PageOrientation Orientation { get; set; }
        internal Uri Source;

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }
    }

    /// <summary>
    /// The phone's one frame, 480x800. Navigate("/Page.xaml?k=v") makes the page named by that XAML's x:Class;
    /// a navigation runs on the UI queue, after whatever asked for it.
    /// </summary>
    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();
        private readonly NavigationService service;

        public PhoneApplicationFrame()
        {
            Width = 480;
            Height = 800;
            service = new NavigationService(this);
            Host.Frame = this;
        }

        public event NavigatedEventHandler Navigated;

        public bool CanGoBack
        {
            get { return backStack.Count > 0; }
        }

        public bool Navigate(Uri source)
        {
            Host.Dispatcher.BeginInvoke(() =>
            {
                var parts = source.OriginalString.Split(new[] { '?' }, 2);
                // A missing page or a failing constructor throws on the UI queue; this frame has
                // no NavigationFailed event, where the phone's frame raises NavigationFailed
                // instead.
                var page = CreatePage(parts[0]);
                page.Source = source;
                page.NavigationService = service;
                page.NavigationContext = new NavigationContext((parts.Length > 1 ? parts[1] : "").Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : ""));
                var current = Content as PhoneApplicationPage;
                if (current != null)
                {
                    current.OnNavigatedFrom(new NavigationEventArgs(page, source));
                    backStack.Push(current);
                }
                Show(page);
            });
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack)
                throw new InvalidOperationException("No entries in back stack.");
            Host.Dispatcher.BeginInvoke(() =>
            {
                if (!CanGoBack) return;
                var page = backStack.Pop();
                ((PhoneApplicationPage)Content).OnNavigatedFrom(new NavigationEventArgs(page, page.Source));
                Show(page);
            });
        }

        private void Show(PhoneApplicationPage page)
        {
            page.Width = Width;
            page.Height = Height;
            Content = page;
            var e = new NavigationEventArgs(page, page.Source);
            page.OnNavigatedTo(e);
            page.RaiseLoaded();
            if (Navigated != null) Navigated(this, e);
        }

        private static PhoneApplicationPage CreatePage(string path)
        {
            var resource = Application.GetResourceStream(new Uri(path.TrimStart('/'), UriKind.Relative));
            if (resource == null)
                throw new InvalidOperationException("No XAML for " + path);
            string className;
            using (resource.Stream)
                className = (string)XDocument.Load(resource.Stream).Root.Attribute(XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml"));
            return (PhoneApplicationPage)Activator.CreateInstance(Application.Current.GetType().Assembly.GetType(className, true));
        }
    }

    public class Panorama : ItemsControl
    {
        private int selectedIndex;

        /// <summary>
        /// The item in view; the user changes it (PhoneStandIn.User.Pick).
        /// </summary>
        public int SelectedIndex
        {
            get { return Items.Count == 0 ? -1 : Math.Min(selectedIndex, Items.Count - 1); }
            internal set
            {
                var removed = SelectedItem;
                selectedIndex = value;
                if (SelectionChanged != null)
                    SelectionChanged(this, new SelectionChangedEventArgs(new[] { removed }, new[] { SelectedItem }));
            }
        }

        public object SelectedItem
        {
            get { return SelectedIndex < 0 ? null : Items[SelectedIndex]; }
        }

        public event SelectionChangedEventHandler SelectionChanged;
    }

    public class PanoramaItem : ContentControl
    {
        public object Header { get; set; }
        public DataTemplate HeaderTemplate { get; set; }
    }
}

namespace System.Windows.Navigation
{
    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
}

namespace Microsoft.Phone.Shell
{
    public enum ApplicationBarMode { Default, Minimized }

    public class ApplicationBar
    {
        /// <summary>
        /// Any number of buttons is accepted, where the phone's ApplicationBar throws once a fifth
        /// button is added.
        /// </summary>
        private readonly List<object> buttons = new List<object>();
        private readonly List<object> menuItems = new List<object>();

        public ApplicationBar()
        {
            IsVisible = true;
            IsMenuEnabled = true;
            Opacity = 1;
        }

        public IList Buttons
        {
            get { return buttons; }
        }

        public IList MenuItems
        {
            get { return menuItems; }
        }

        public ApplicationBarMode Mode { get; set; }
        public double Opacity { get; set; }
        public bool IsMenuEnabled { get; set; }
        public bool IsVisible { get; set; }
    }

    public class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public event EventHandler Click;

        internal void RaiseClick()
        {
            if (Click != null) Click(this, EventArgs.Empty);
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public ApplicationBarIconButton(Uri iconUri) : base(null)
        {
            IconUri = iconUri;
        }

        public Uri IconUri { get; set; }
    }

    public class ProgressIndicator : DependencyObject
    {
        public bool IsVisible { get; set; }
        public bool IsIndeterminate { get; set; }
        public string Text { get; set; }
    }

    public static class SystemTray
    {
        private static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), new PropertyMetadata(true));
        private static readonly DependencyProperty ProgressIndicatorProperty = DependencyProperty.RegisterAttached("ProgressIndicator", typeof(ProgressIndicator), typeof(SystemTray), new PropertyMetadata(null));

        public static void SetIsVisible(DependencyObject element, bool isVisible)
        {
            element.SetValue(IsVisibleProperty, isVisible);
        }

        public static bool GetIsVisible(DependencyObject element)
        {
            return (bool)element.GetValue(IsVisibleProperty);
        }

        public static void SetProgressIndicator(DependencyObject element, ProgressIndicator progressIndicator)
        {
            element.SetValue(ProgressIndicatorProperty, progressIndicator);
        }

        public static ProgressIndicator GetProgressIndicator(DependencyObject element)
        {
            return (ProgressIndicator)element.GetValue(ProgressIndicatorProperty);
        }
    }

    public sealed class LaunchingEventArgs : EventArgs
    {
    }

    public sealed class ActivatedEventArgs : EventArgs
    {
        public bool IsApplicationInstancePreserved { get; internal set; }
    }

    public sealed class DeactivatedEventArgs : EventArgs
    {
    }

    public sealed class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; internal set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching()
        {
            if (Launching != null) Launching(this, new LaunchingEventArgs());
        }

        internal void RaiseActivated(bool preserved)
        {
            if (Activated != null) Activated(this, new ActivatedEventArgs { IsApplicationInstancePreserved = preserved });
        }

        internal void RaiseDeactivated()
        {
            if (Deactivated != null) Deactivated(this, new DeactivatedEventArgs());
        }

        internal void RaiseClosing()
        {
            if (Closing != null) Closing(this, new ClosingEventArgs());
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult { None, OK, Cancel }
    public enum MarketplaceContentType { Applications = 1, Music = 2 }

    public class TaskEventArgs : EventArgs
    {
        public TaskResult TaskResult { get; internal set; }
        public Exception Error { get; internal set; }
    }

    public class PhotoResult : TaskEventArgs
    {
        public Stream ChosenPhoto { get; internal set; }
    }

    /// <summary>
    /// The user picks the next photo (PhoneStandIn.User.Photo); none picked is the Back key. As on the phone the
    /// app is deactivated meanwhile: the page is left and shown again, and Completed comes before it is shown.
    /// </summary>
    public abstract class ChooserBase<TTaskEventArgs> where TTaskEventArgs : TaskEventArgs
    {
        public event EventHandler<TTaskEventArgs> Completed;

        internal void RaiseCompleted(TTaskEventArgs e)
        {
            if (Completed != null) Completed(this, e);
        }
    }

    public class PhotoChooserTask : ChooserBase<PhotoResult>
    {
        public bool ShowCamera { get; set; }
        /// <summary>
        /// PixelWidth, PixelHeight and ShowCamera are kept but never read: the photo comes back
        /// uncropped and no camera is offered, where the phone honours them.
        /// </summary>
        public int PixelWidth { get; set; }
        public int PixelHeight { get; set; }

        public void Show()
        {
            Host.Choose(() => RaiseCompleted(Host.NextPhoto()));
        }
    }

    public class CameraCaptureTask : ChooserBase<PhotoResult>
    {
        public void Show()
        {
            Host.Choose(() => RaiseCompleted(Host.NextPhoto()));
        }
    }

    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public void Show()
        {
            // The task is only recorded in Host.Tasks, as with the other launchers here: nothing
            // opens and the app stays active, where on the phone a launcher deactivates the app.
            Host.Tasks.Add(this);
        }
    }

    public class ShareLinkTask
    {
        public Uri LinkUri { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }

        public void Show()
        {
            Host.Tasks.Add(this);
        }
    }

    public class MarketplaceReviewTask
    {
        public void Show()
        {
            Host.Tasks.Add(this);
        }
    }

    public class MarketplaceDetailTask
    {
        public string ContentIdentifier { get; set; }
        public MarketplaceContentType ContentType { get; set; }

        public void Show()
        {
            Host.Tasks.Add(this);
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    /// <summary>
    /// The app is not bought here: a trial. Only a test's own call makes it paid.
    /// </summary>
    public sealed class LicenseInformation
    {
        internal static bool Paid;

        public bool IsTrial()
        {
            return !Paid;
        }
    }
}

namespace Microsoft.Phone.Info
{
    /// <summary>
    /// Present so that the namespace exists; the app reads nothing from it.
    /// </summary>
    public static class DeviceStatus
    {
    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// The application's settings, kept in a file of the real isolated store; values are numbers, flags and text.
    /// </summary>
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private static IsolatedStorageSettings applicationSettings;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return applicationSettings ?? (applicationSettings = Load()); }
        }

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        /// <summary>
        /// Nothing is written unless Save is called, where the phone also saves these settings when
        /// the app closes; each value is stored as its type name and invariant text, so only types
        /// Convert.ChangeType can rebuild come back from Load.
        /// </summary>
        public void Save()
        {
            var xml = new XElement("settings", values.Select(v => new XElement("value", new XAttribute("key", v.Key),
                new XAttribute("type", v.Value.GetType().FullName), Convert.ToString(v.Value, CultureInfo.InvariantCulture))));
            using (var file = IsolatedStorageFile.GetUserStoreForApplication().CreateFile(FileName))
                xml.Save(file);
        }

        private static IsolatedStorageSettings Load()
        {
            var settings = new IsolatedStorageSettings();
            var store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists(FileName))
                using (var file = store.OpenFile(FileName, FileMode.Open))
                    foreach (var value in XElement.Load(file).Elements())
                        settings.values[(string)value.Attribute("key")] = Convert.ChangeType(value.Value, Type.GetType((string)value.Attribute("type")), CultureInfo.InvariantCulture);
            return settings;
        }

        internal static void Reset()
        {
            applicationSettings = null;
        }
    }
}
