// Stand-in for Silverlight's touch input and navigation types on Windows Phone 7.1: the event arguments the app
// reads, the Touch.FrameReported event that PhoneStandIn.User raises, and the page navigation service and context.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Phone.Controls;

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public sealed class ManipulationDelta
    {
        public Point Scale { get; internal set; }
        public Point Translation { get; internal set; }
    }

    public sealed class ManipulationStartedEventArgs : RoutedEventArgs
    {
        internal bool Completed;

        public bool Handled { get; set; }
        public Point ManipulationOrigin { get; internal set; }

        public void Complete()
        {
            Completed = true;
        }
    }

    public sealed class ManipulationDeltaEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
        public Point ManipulationOrigin { get; internal set; }
        public ManipulationDelta DeltaManipulation { get; internal set; }
    }

    public sealed class ManipulationCompletedEventArgs : RoutedEventArgs
    {
    }

    public class TextCompositionEventArgs : RoutedEventArgs
    {
        public string Text { get; internal set; }
    }

    public delegate void TextCompositionEventHandler(object sender, TextCompositionEventArgs e);

    /// <summary>
    /// In this stub a TouchPoint carries only its Position; Silverlight's also gives its Action
    /// (Down, Move, Up), Size and TouchDevice.
    /// </summary>
    public class TouchPoint
    {
        public Point Position { get; internal set; }
    }

    public class TouchPointCollection : Collection<TouchPoint>
    {
    }

    public sealed class TouchFrameEventArgs : EventArgs
    {
        private readonly IList<Point> screenPoints;

        internal TouchFrameEventArgs(IList<Point> screenPoints)
        {
            this.screenPoints = screenPoints;
        }

        /// <summary>
        /// The fingers on the screen, their positions relative to the element's top left corner.
        /// </summary>
        public TouchPointCollection GetTouchPoints(UIElement relativeTo)
        {
            var origin = PhoneStandIn.User.Origin(relativeTo);
            var points = new TouchPointCollection();
            foreach (var p in screenPoints)
                points.Add(new TouchPoint { Position = new Point(p.X - origin.X, p.Y - origin.Y) });
            return points;
        }
    }

    public delegate void TouchFrameEventHandler(object sender, TouchFrameEventArgs e);

    public static class Touch
    {
        public static event TouchFrameEventHandler FrameReported;

        internal static void Report(IList<Point> screenPoints)
        {
            if (FrameReported != null) FrameReported(null, new TouchFrameEventArgs(screenPoints));
        }

        internal static void Reset()
        {
            FrameReported = null;
        }
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri)
        {
            Content = content;
            Uri = uri;
        }

        public object Content { get; private set; }
        public Uri Uri { get; private set; }
    }

    public sealed class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString)
        {
            QueryString = queryString;
        }

        public IDictionary<string, string> QueryString { get; private set; }
    }

    public sealed class NavigationService
    {
        private readonly PhoneApplicationFrame frame;

        internal NavigationService(PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }

        public void GoBack()
        {
            frame.GoBack();
        }
    }
}
