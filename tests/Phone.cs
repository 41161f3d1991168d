using System;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using CustomLockScreen;
using CustomLockScreen.MyBingService;
using PhoneStandIn;
using ServerReplacements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CustomLockScreen.Tests
{
    /// <summary>
    /// Boots the app as the start does: the replacements for TwitPic and Bing, a fresh phone, then the app.
    /// </summary>
    public static class Phone
    {
        public static readonly string Pictures = Path.Combine(Path.GetTempPath(), "CustomLockScreen.Tests", "bing");
        public static readonly TwitPicServer TwitPic = new TwitPicServer();
        public static readonly BingServer Bing = new BingServer(Pictures);

        static Phone()
        {
            // The Bing replacement serves from this folder: fourteen blank 90x60 JPEGs, plus one
            // file whose content is not a picture.
            for (var i = 1; i <= 14; i++)
                Photo(Path.Combine("bing", "wide background " + i + ".jpg"), 90, 60);
            File.WriteAllText(Path.Combine(Pictures, "broken picture.jpg"), "not a picture");
        }

        /// <summary>
        /// A blank JPEG of that size in the tests' folder.
        /// </summary>
        public static string Photo(string name, int width, int height)
        {
            var file = Path.Combine(Path.GetTempPath(), "CustomLockScreen.Tests", name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var stream = File.Create(file))
                new WriteableBitmap(width, height).SaveJpeg(stream, width, height, 0, 90);
            return file;
        }

        public static void Start()
        {
            // Resets the phone, so each test starts with no stored screens or settings.
            Host.Reset();
            Host.PicturesFolder = Path.Combine(Path.GetTempPath(), "CustomLockScreen.Tests", "saved");
            // Clears the Twitter and Live sign-ins an earlier test may have left in static fields.
            TwitterAuthPage.TwitterAuth = null;
            App.LiveClient = null;
            // Points the app at the local replacements before App is created.
            Tools.TwitPicUpload.UploadUrl = TwitPic.UploadUrl;
            BingPortTypeClient.EndpointUrl = Bing.Url;
            Restart();
        }

        /// <summary>
        /// A new start of the app on the same phone.
        /// </summary>
        public static void Restart()
        {
            Host.Start(() => new App());
        }

        /// <summary>
        /// Opens screen n of the main page in the editor.
        /// </summary>
        public static void Edit(int n)
        {
            User.Pick("PanoramaObject", n.ToString());
            User.Tap("PanoramaObject");
        }

        /// <summary>
        /// The elements drawn on the editor's screen.
        /// </summary>
        public static System.Windows.FrameworkElement[] Drawn()
        {
            return User.Children(User.Find("DrawingPannel")).ToArray();
        }

        /// <summary>
        /// Changes a touch setting on the settings page, from the editor.
        /// </summary>
        public static void Toggle(string setting)
        {
            User.Menu("settings");
            User.Tap(setting);
            User.Back();
        }

        public static string[] Headers()
        {
            // The panorama headers in order, as the user reads them.
            return ((Microsoft.Phone.Controls.Panorama)User.Find("PanoramaObject")).Items.Cast<Microsoft.Phone.Controls.PanoramaItem>().Select(i => (string)i.Header).ToArray();
        }
    }
}
