// Stand-in for the XNA Framework parts the app calls on Windows Phone 7.1: Guide's message box with the app's own
// buttons (the user answers, PhoneStandIn.User.Answer) and the media library, whose saved pictures are files in
// PhoneStandIn.Host.PicturesFolder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PhoneStandIn;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { None, Error, Warning, Alert }

    public static class Guide
    {
        private class Answered : IAsyncResult
        {
            internal int? Button;

            public object AsyncState { get; internal set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }

        /// <summary>
        /// The user's answer is the index of the button whose text they gave; none is the Back key (null).
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            var labels = buttons.ToList();
            var answer = Host.ShowMessageBox(title, text, labels.ToArray());
            var result = new Answered { AsyncState = state, Button = answer == null ? (int?)null : labels.IndexOf(answer) };
            if (callback != null) callback(result);
            return result;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((Answered)result).Button;
        }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public class MediaLibrary
    {
        public void SavePicture(string name, Stream source)
        {
            Directory.CreateDirectory(Host.PicturesFolder);
            var n = 1;
            while (File.Exists(Path.Combine(Host.PicturesFolder, name + " " + n + ".jpg"))) n++;
            using (var file = File.Create(Path.Combine(Host.PicturesFolder, name + " " + n + ".jpg")))
                source.CopyTo(file);
        }
    }
}
