// Stand-in for the phone itself, the host of the app: it starts the app as the phone does at launch, runs the UI
// thread's queue on the thread that drives it, and keeps what the user sees besides the page (message boxes,
// toasts, tasks, saved pictures). The user's part, what fingers do, is in User.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

namespace PhoneStandIn
{
    /// <summary>
    /// A message box as it was shown, and the button that closed it (null: the Back key).
    /// </summary>
    public class ShownMessageBox
    {
        public string Caption { get; internal set; }
        public string Text { get; internal set; }
        public string[] Buttons { get; internal set; }
        public string Answer { get; internal set; }
    }

    public static class Host
    {
        private class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                // Only queued; it runs when Settle drains the queue, not on a UI thread that keeps
                // running as on the phone.
                Dispatcher.BeginInvoke(() => d(state));
            }

            public override void OperationStarted()
            {
                BeginWork();
            }

            public override void OperationCompleted()
            {
                EndWork();
            }
        }

        private static int work;
        internal static readonly ConcurrentQueue<string> Answers = new ConcurrentQueue<string>();
        internal static readonly ConcurrentQueue<string> Photos = new ConcurrentQueue<string>();

        public static readonly Dispatcher Dispatcher = new Dispatcher();
        public static readonly List<ShownMessageBox> MessageBoxes = new List<ShownMessageBox>();
        public static readonly List<string> Toasts = new List<string>();
        public static readonly List<object> Tasks = new List<object>();

        /// <summary>
        /// Where the media library keeps the pictures saved to it.
        /// </summary>
        public static string PicturesFolder = Path.Combine(Path.GetTempPath(), "PhoneStandIn", "Pictures");

        public static PhoneApplicationFrame Frame { get; internal set; }

        /// <summary>
        /// True once the user left the app with the Back key.
        /// </summary>
        public static bool Closed { get; private set; }

        public static PhoneApplicationPage Page
        {
            get { return Frame == null ? null : Frame.Content as PhoneApplicationPage; }
        }

        /// <summary>
        /// Starts the app as the phone does at launch: creates it, raises Launching and runs what that asks for
        /// (the first navigation).
        /// </summary>
        public static void Start(Func<Application> createApp)
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            Closed = false;
            createApp();
            PhoneApplicationService.Current.RaiseLaunching();
            Settle();
        }

        /// <summary>
        /// Leaves the app as the phone does when the user goes elsewhere (Deactivated, the app still in memory).
        /// </summary>
        public static void Deactivate()
        {
            var page = Page;
            if (page != null) page.OnNavigatedFrom(new System.Windows.Navigation.NavigationEventArgs(null, null));
            PhoneApplicationService.Current.RaiseDeactivated();
        }

        /// <summary>
        /// A new phone for a new run: empty isolated store, settings and picture library, nothing shown, trial.
        /// </summary>
        public static void Reset()
        {
            var store = IsolatedStorageFile.GetUserStoreForApplication();
            foreach (var file in store.GetFileNames("*")) store.DeleteFile(file);
            IsolatedStorageSettings.Reset();
            if (Directory.Exists(PicturesFolder)) Directory.Delete(PicturesFolder, true);
            System.Windows.Input.Touch.Reset();
            Microsoft.Phone.Marketplace.LicenseInformation.Paid = false;
            Action ignored;
            while (Dispatcher.Queue.TryDequeue(out ignored)) { }
            string dropped;
            while (Answers.TryDequeue(out dropped)) { }
            while (Photos.TryDequeue(out dropped)) { }
            MessageBoxes.Clear();
            Toasts.Clear();
            Tasks.Clear();
            FlurryWP7SDK.Api.Log.Clear();
            Frame = null;
        }

        /// <summary>
        /// Runs the UI queue until the app is idle: nothing queued, no download or service call under way and no
        /// progress indicator on the page (at most ten seconds).
        /// </summary>
        public static void Settle()
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < TimeSpan.FromSeconds(10))
            {
                Action action;
                while (Dispatcher.Queue.TryDequeue(out action))
                    action();
                var progress = Page == null ? null : SystemTray.GetProgressIndicator(Page);
                var busy = work > 0 || (progress != null && progress.IsVisible);
                // Stops after one quiet 20 ms wait. After ten seconds it gives up without an
                // error, even while still busy.
                if (!Dispatcher.Signal.WaitOne(busy ? 100 : 20) && !busy && Dispatcher.Queue.IsEmpty)
                    return;
            }
        }

        internal static void BeginWork()
        {
            Interlocked.Increment(ref work);
        }

        internal static void EndWork()
        {
            Interlocked.Decrement(ref work);
        }

        /// <summary>
        /// Shows a message box; with one button the user closes it with that one, else with their next answer.
        /// </summary>
        internal static string ShowMessageBox(string caption, string text, string[] buttons)
        {
            string answer = null;
            // A real message box waits for a press. Here a missing answer, or one that is not a
            // button, counts as the Back key (null).
            if (buttons.Length == 1) answer = buttons[0];
            else if (Answers.TryDequeue(out answer) && Array.IndexOf(buttons, answer) < 0) answer = null;
            MessageBoxes.Add(new ShownMessageBox { Caption = caption, Text = text, Buttons = buttons, Answer = answer });
            return answer;
        }

        /// <summary>
        /// A chooser: the app is left, deactivated and activated again; Completed comes before the page is shown.
        /// </summary>
        internal static void Choose(Action complete)
        {
            Dispatcher.BeginInvoke(() =>
            {
                var page = Page;
                Deactivate();
                PhoneApplicationService.Current.RaiseActivated(true);
                complete();
                page.OnNavigatedTo(new System.Windows.Navigation.NavigationEventArgs(page, page.Source));
            });
        }

        internal static PhotoResult NextPhoto()
        {
            string file;
            if (!Photos.TryDequeue(out file))
                return new PhotoResult { TaskResult = TaskResult.Cancel };
            if (!File.Exists(file))
                return new PhotoResult { TaskResult = TaskResult.None, Error = new FileNotFoundException("No such photo", file) };
            return new PhotoResult { TaskResult = TaskResult.OK, ChosenPhoto = new MemoryStream(File.ReadAllBytes(file)) };
        }

        /// <summary>
        /// The Back key: the page may cancel it; else the frame goes back, or the app closes.
        /// </summary>
        internal static void Back()
        {
            var e = new CancelEventArgs();
            Page.OnBackKeyPress(e);
            if (e.Cancel) return;
            if (Frame.CanGoBack)
            {
                Frame.GoBack();
                return;
            }
            Page.OnNavigatedFrom(new System.Windows.Navigation.NavigationEventArgs(null, null));
            PhoneApplicationService.Current.RaiseClosing();
            Closed = true;
        }
    }
}
