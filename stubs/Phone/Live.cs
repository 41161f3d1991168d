// Stand-in for the Live SDK (Microsoft.Live, Microsoft.Live.Controls): the Microsoft account is not reached. The
// sign-in button signs in a stand-in user, or out; GetAsync("me") gives back that user's names; SkyDrive is not here.
using System;
using System.Collections.Generic;
using System.IO;
using PhoneStandIn;

namespace Microsoft.Live
{
    public enum LiveConnectSessionStatus { Unknown, Connected, NotConnected }

    public class LiveConnectSession
    {
        internal readonly string FirstName = "Stand-in";
        internal readonly string LastName = "User";
    }

    public class LiveConnectSessionChangedEventArgs : EventArgs
    {
        public LiveConnectSessionStatus Status { get; internal set; }
        public LiveConnectSession Session { get; internal set; }
    }

    public class LiveOperationCompletedEventArgs : EventArgs
    {
        public Exception Error { get; internal set; }
        public IDictionary<string, object> Result { get; internal set; }
    }

    public class LiveConnectClient
    {
        public LiveConnectClient(LiveConnectSession session)
        {
            Session = session;
        }

        public LiveConnectSession Session { get; private set; }

        public event EventHandler<LiveOperationCompletedEventArgs> GetCompleted;
        public event EventHandler<LiveOperationCompletedEventArgs> UploadCompleted;

        public void GetAsync(string path)
        {
            var e = new LiveOperationCompletedEventArgs();
            // Only "me" is answered: any other path completes with an ArgumentException in Error,
            // where the real client would request that path from the Live service.
            if (path == "me")
                e.Result = new Dictionary<string, object> { { "first_name", Session.FirstName }, { "last_name", Session.LastName }, { "name", Session.FirstName + " " + Session.LastName } };
            else
                e.Error = new ArgumentException("Unknown path: " + path);
            Host.Dispatcher.BeginInvoke(() => { if (GetCompleted != null) GetCompleted(this, e); });
        }

        public void UploadAsync(string path, string fileName, Stream inputStream)
        {
            var e = new LiveOperationCompletedEventArgs { Error = new NotSupportedException("SkyDrive is not reachable.") };
            Host.Dispatcher.BeginInvoke(() => { if (UploadCompleted != null) UploadCompleted(this, e); });
        }
    }
}

namespace Microsoft.Live.Controls
{
    using System.Windows.Controls;

    public class SignInButton : Button
    {
        private LiveConnectSession session;

        public SignInButton()
        {
            Content = "Sign in";
        }

        public string ClientId { get; set; }
        public string Scopes { get; set; }

        public event EventHandler<LiveConnectSessionChangedEventArgs> SessionChanged;

        internal override bool OnUserTap()
        {
            // Each tap flips the state without asking for an account, where the real button opens
            // the Microsoft account sign-in page.
            session = session == null ? new LiveConnectSession() : null;
            Content = session == null ? "Sign in" : "Sign out";
            if (SessionChanged != null)
                SessionChanged(this, new LiveConnectSessionChangedEventArgs { Session = session, Status = session == null ? LiveConnectSessionStatus.NotConnected : LiveConnectSessionStatus.Connected });
            return true;
        }
    }
}
