using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Navigation;
using System.Xml.Serialization;
using Microsoft.Live;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;

namespace CustomLockScreen
{
    public partial class App : Application
    {
        private const string DataFile = "screens.xml";

        /// <summary>
        /// The user's lock screens: loaded at launch and activation, saved at closing and deactivation.
        /// </summary>
        public static List<CustomScreen> screens = new List<CustomScreen>();

        /// <summary>
        /// The Microsoft account client, once the user signed in on SettingsPage.
        /// </summary>
        public static LiveConnectClient LiveClient { get; set; }

        /// <summary>
        /// Whether the app is a trial, from the phone's licence.
        /// </summary>
        public static bool IsTrial
        {
            get { return new LicenseInformation().IsTrial(); }
        }

        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            InitializeComponent();
            InitializeSettings();
            InitializePhoneApplication();
        }

        /// <summary>
        /// Writes every screen, its pictures as files, to isolated storage.
        /// </summary>
        public static void SaveData()
        {
            foreach (CustomScreen screen in screens)
                screen.SaveImages();
            using (IsolatedStorageFileStream file = IsolatedStorageFile.GetUserStoreForApplication().CreateFile(DataFile))
                new XmlSerializer(typeof(CustomScreensCollection)).Serialize(file, new CustomScreensCollection { screens = screens });
        }

        /// <summary>
        /// An element's picture changed in an editor: it is stored at once.
        /// </summary>
        public static void ElementIsChanged(CustomElement element)
        {
            element.SaveImages();
        }

        private static void LoadData()
        {
            screens = new List<CustomScreen>();
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (!store.FileExists(DataFile))
                return;
            try
            {
                using (IsolatedStorageFileStream file = store.OpenFile(DataFile, FileMode.Open))
                    screens = ((CustomScreensCollection)new XmlSerializer(typeof(CustomScreensCollection)).Deserialize(file)).screens;
            }
            catch (Exception ex)
            {
                FlurryWP7SDK.Api.LogError("LOAD_EX", ex);
            }
        }

        /// <summary>
        /// First values of the touch settings that EditPage reads and SettingsPage changes.
        /// </summary>
        private static void InitializeSettings()
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            var defaults = new Dictionary<string, bool> { { "isEditOnTap", false }, { "isDropToTopOnTouch", false }, { "isResizeOnMultitouch", true }, { "isRotateOnMultitouch", true } };
            foreach (var setting in defaults)
                if (!settings.Contains(setting.Key))
                    settings[setting.Key] = setting.Value;
        }

        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            LoadData();
        }

        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            if (!e.IsApplicationInstancePreserved)
                LoadData();
        }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            SaveData();
        }

        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            SaveData();
        }

        private void InitializePhoneApplication()
        {
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            RootVisual = RootFrame;
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
    }
}
