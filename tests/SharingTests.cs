/*
 * Tests for sharing, the TwitPic upload and the settings page, driven through the app with
 * simulated taps, menus and message-box answers. Most tests call Phone.Start first, because the
 * upload URL, the Twitter sign-in and the Live client are static and carry over between tests.
 * Uploads land on the shared replacement TwitPic server, and tests read them from its Uploads
 * list. Test parallelization is disabled for the whole assembly, so this shared state is only
 * touched by one test at a time.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using LinqToTwitter;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using PhoneStandIn;
using ServerReplacements;
using Tools;
using Xunit;

namespace CustomLockScreen.Tests
{
    public class SharingTests
    {
        /// <summary>
        /// A local HTTP server that replies to every request with the same XML text, so each kind
        /// of TwitPic reply can be fed to the uploader in turn.
        /// </summary>
        private class Canned : LocalServer
        {
            public string Answer;

            protected override void Handle(HttpListenerContext context)
            {
                // The request body is read in full before the reply is sent.
                ReadBody(context);
                Answer(context, 200, "application/xml", Encoding.UTF8.GetBytes(Answer));
            }
        }

        private class Result : TwitPicUpload.ITwitPicUploadResult
        {
            public string Outcome;

            public void OnTwitPicUploadOK(TwitPicUpload.TwitPicResponse response)
            {
                Outcome = "ok " + response.MediaID + " " + response.MediaUrl + " " + response.UserID + " " + response.StatusID;
            }

            public void OnTwitPicUploadError(TwitPicUpload.TwitPicResponse response)
            {
                Outcome = "error " + response.ErrorCode + " " + response.ErrorMessage;
            }

            public void OnTwitPicUnauthorized()
            {
                Outcome = "unauthorized";
            }
        }

        /// <summary>
        /// Uploads a small picture with the message and gives what the callback heard (at most five seconds).
        /// </summary>
        private static string Upload(string message, OAuthTwitter auth)
        {
            var result = new Result();
            TwitPicUpload.UploadPhoto(new byte[] { 1, 2, 3 }, "image/jpeg", message, "a.jpg", auth, result);
            // Host.Settle lets pending work run until a callback sets Outcome or five seconds
            // pass. On a timeout the method returns null.
            for (var clock = Stopwatch.StartNew(); result.Outcome == null && clock.ElapsedMilliseconds < 5000; )
                Host.Settle();
            return result.Outcome;
        }

        [Fact]
        public void SharingSignsInToTwitterFirstThenUploads()
        {
            Phone.Start();
            Phone.Edit(0);
            // The upload count is taken before sharing because the TwitPic server is static and
            // keeps uploads from earlier tests, so only the difference counts.
            var uploads = Phone.TwitPic.Uploads.Count;

            User.Menu("share");
            Assert.IsType<TwitterAuthPage>(Host.Page);
            User.Tap("sign in");

            // After sign-in the app goes straight back to the editor and uploads without a second
            // share tap.
            Assert.IsType<EditPage>(Host.Page);
            Assert.NotNull(TwitterAuthPage.TwitterAuth.OAuthToken);
            Assert.Equal(uploads + 1, Phone.TwitPic.Uploads.Count);
        }

        [Fact]
        public void TheUploadedLinkIsMailedOrShared()
        {
            Phone.Start();
            Phone.Edit(0);
            // The two answers are queued before sharing. The asserts below tie "OK" to the save
            // notice and MSG_share_linkB1 to the mail choice.
            User.Answer("OK");
            User.Answer(AppResources.MSG_share_linkB1);
            User.Menu("share");

            User.Tap("sign in");

            var upload = Phone.TwitPic.Uploads.Last();
            Assert.Equal(TwitterAuthPage.TwitterAuth.OAuthToken, upload.Fields["oauth_token"]);
            // Each field value is trimmed before comparing, so whitespace around the posted form
            // values is ignored.
            Assert.Equal(new[] { "YOUR_TWITPIC_API_KEY", "YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET", TwitterAuthPage.TwitterAuth.OAuthTokenSecret },
                new[] { "key", "consumer_token", "consumer_secret", "oauth_secret" }.Select(k => upload.Fields[k].Trim()));
            Assert.StartsWith(AppResources.MSG_share_twitpic, upload.Fields["message"]);
            var url = Phone.TwitPic.BaseUrl + upload.Id;
            using (var client = new HttpClient())
                Assert.Equal(upload.Media, client.GetByteArrayAsync(url).Result);
            // A JPEG ends with the end-of-image marker FF D9, so the uploaded bytes are a complete
            // image and not a truncated one.
            Assert.Equal(new byte[] { 0xFF, 0xD9 }, upload.Media.Skip(upload.Media.Length - 2));
            Assert.Contains(url, Host.MessageBoxes.Single(b => b.Text.StartsWith(AppResources.MSG_upload_ok1)).Text);
            Assert.Contains(url, Assert.IsType<EmailComposeTask>(Host.Tasks.Last()).Body);
            Assert.Equal(AppResources.MSG_save_ok, Host.MessageBoxes.First().Text);
            // "CustomLockScreen 1.jpg" is the first picture saved into the folder that Phone.Start
            // sets, so saving happens before the upload in the trial app.
            Assert.True(File.Exists(Path.Combine(Host.PicturesFolder, "CustomLockScreen 1.jpg")));
            Assert.False(SystemTray.GetProgressIndicator(Host.Page).IsVisible);

            User.Answer("OK");
            // This time MSG_share_linkB2 is chosen, which must open a ShareLinkTask with the URL
            // of the newest upload.
            User.Answer(AppResources.MSG_share_linkB2);
            User.Menu("share");
            Assert.Equal(Phone.TwitPic.BaseUrl + Phone.TwitPic.Uploads.Last().Id, Assert.IsType<ShareLinkTask>(Host.Tasks.Last()).LinkUri.ToString());

            // Non-ASCII text must reach TwitPic unchanged through the form encoding.
            Upload("我的锁屏 ✓", TwitterAuthPage.TwitterAuth);
            Assert.Equal("我的锁屏 ✓", Phone.TwitPic.Uploads.Last().Fields["message"]);
        }

        [Fact]
        public void AFailedUploadSaysSoAndHidesTheProgress()
        {
            Phone.Start();
            // This object has consumer keys but no token, so sharing skips the sign-in page and
            // the upload fails with MSG_upload_ex.
            TwitterAuthPage.TwitterAuth = new OAuthTwitter { OAuthConsumerKey = "key", OAuthConsumerSecret = "secret" };
            Phone.Edit(0);

            User.Menu("share");
            Assert.Equal(AppResources.MSG_upload_ex, Host.MessageBoxes.Last().Text);

            // Port 1 on the loopback address refuses the connection, so even an authorized upload
            // fails on the network.
            TwitPicUpload.UploadUrl = "http://127.0.0.1:1/1/upload.xml";
            TwitterAuthPage.TwitterAuth.Authorize();
            User.Menu("share");
            // Both failures show the same message, and the progress indicator must be hidden again
            // after the error.
            Assert.Equal(2, Host.MessageBoxes.Count(b => b.Text == AppResources.MSG_upload_ex));
            Assert.False(SystemTray.GetProgressIndicator(Host.Page).IsVisible);
        }

        [Fact]
        public void TwitPicAnswersReachTheRightCallback()
        {
            using (var server = new Canned())
            {
                // Each canned reply maps to the expected callback text. The keys cover the stat
                // and status attributes, the image form, a fail with an error code, and an unknown
                // root element, which gives error 0. A missing user id or status id shows as 0.
                var answers = new Dictionary<string, string>
                {
                    { "<rsp stat=\"ok\"><mediaid>a1</mediaid><mediaurl>http://m/a1</mediaurl><userid>7</userid><statusid>9</statusid></rsp>", "ok a1 http://m/a1 7 9" },
                    { "<rsp status=\"ok\"><mediaid>b2</mediaid><mediaurl>http://m/b2</mediaurl></rsp>", "ok b2 http://m/b2 0 0" },
                    { "<image><id>c3</id><url>http://m/c3</url></image>", "ok c3 http://m/c3 0 0" },
                    { "<rsp stat=\"fail\"><err><code>1001</code><msg>Invalid</msg></err></rsp>", "error 1001 Invalid" },
                    { "<something/>", "error 0 Unknown answer" },
                };
                // UploadUrl is static and stays pointed at this server after the test; the other
                // tests reset it in Phone.Start.
                TwitPicUpload.UploadUrl = server.BaseUrl + "1/upload.xml";
                var auth = new OAuthTwitter { OAuthConsumerKey = "k", OAuthConsumerSecret = "s", OAuthToken = "t", OAuthTokenSecret = "ts" };
                foreach (var answer in answers)
                {
                    server.Answer = answer.Key;
                    // The uploads run one after another on the same server, each with the Answer
                    // set just before it.
                    Assert.Equal(answer.Value, Upload("hi", auth));
                }
            }
        }

        [Fact]
        public void SettingsShowAndStoreTheTouchSettingsAndSignInAndOut()
        {
            Phone.Start();
            User.Menu("settings");
            // These are the defaults on a fresh phone: the two tap settings are off and the two
            // multitouch settings are on.
            Assert.Equal(new bool?[] { false, false, true, true }, new[] { "isEditOnTap", "isDropToTopOnTouch", "isResizeOnMultitouch", "isRotateOnMultitouch" }.Select(n => ((System.Windows.Controls.Primitives.ToggleButton)User.Find(n)).IsChecked));
            User.Tap("isEditOnTap");
            User.Tap("isResizeOnMultitouch");
            User.Back();
            // The values are read from IsolatedStorageSettings after leaving the page, so the
            // toggles must be stored by the time Back returns.
            Assert.Equal(new object[] { true, false }, new object[] { System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["isEditOnTap"], System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["isResizeOnMultitouch"] });

            User.Menu("settings");
            Assert.True(((System.Windows.Controls.Primitives.ToggleButton)User.Find("isEditOnTap")).IsChecked);
            // txtTwitterAuth shows the sign-in label while TwitterAuth is null and the sign-out
            // label after signing in. Tapping the sign-out label clears TwitterAuth.
            Assert.Equal("登录Twitter", User.Text(User.Find("txtTwitterAuth")));
            User.Tap("登录Twitter");
            Assert.IsType<TwitterAuthPage>(Host.Page);
            User.Tap("sign in");
            Assert.Equal("退出Twitter", User.Text(User.Find("txtTwitterAuth")));
            User.Tap("退出Twitter");
            Assert.Null(TwitterAuthPage.TwitterAuth);
            Assert.Equal("登录Twitter", User.Text(User.Find("txtTwitterAuth")));

            // btnSignin toggles the Live sign-in, and App.LiveClient is set only while signed in.
            User.Tap("btnSignin");
            Assert.Equal("Hello, Stand-in User!", User.Text(User.Find("infoTextBlock")));
            Assert.NotNull(App.LiveClient);
            User.Tap("btnSignin");
            Assert.Equal("Not signed in.", User.Text(User.Find("infoTextBlock")));
            Assert.Null(App.LiveClient);
        }
    }
}
