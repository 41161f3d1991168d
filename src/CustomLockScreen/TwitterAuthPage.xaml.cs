/*
 * Signs the user in to Twitter: OnAuthorize makes an OAuthTwitter with the app's consumer key and
 * secret and calls Authorize. On success the authorizer is kept in the static TwitterAuth for
 * other code, a login event is logged and the page goes back. On failure a message box is shown
 * and the page stays. Whenever the page is left, a destination implementing ITwitterAuthPageResult
 * is told, whether signed in or not.
 */
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using LinqToTwitter;

namespace CustomLockScreen
{
    public partial class TwitterAuthPage : PhoneApplicationPage
    {
        private const string TWITTER_CONSUMER_KEY = "YOUR_TWITTER_CONSUMER_KEY";
        private const string TWITTER_CONSUMER_SECRET = "YOUR_TWITTER_CONSUMER_SECRET";

        /// <summary>
        /// The user's Twitter sign-in with its access token and secret; null when signed out
        /// </summary>
        public static OAuthTwitter TwitterAuth { get; set; }

        public interface ITwitterAuthPageResult
        {
            void OnTwitterAuthPageResult();
        }

        public TwitterAuthPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            FlurryWP7SDK.Api.LogPageView();
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // This also runs after the Back key without any sign-in, so the receiver must check
            // TwitterAuth itself.
            if (e.Content is ITwitterAuthPageResult)
            {
                (e.Content as ITwitterAuthPageResult).OnTwitterAuthPageResult();
            }
            base.OnNavigatedFrom(e);
        }

        private void OnAuthorize(object sender, RoutedEventArgs e)
        {
            var auth = new OAuthTwitter { OAuthConsumerKey = TWITTER_CONSUMER_KEY, OAuthConsumerSecret = TWITTER_CONSUMER_SECRET };
            if (auth.Authorize())
            {
                // A failed attempt leaves any earlier TwitterAuth in place.
                TwitterAuth = auth;
                FlurryWP7SDK.Api.LogEvent("TWITTER_LOGIN_OK");
                NavigationService.GoBack();
            }
            else
            {
                MessageBox.Show(AppResources.MSG_Twitter_loginerror, AppResources.MSG_Twitter_loginerrorCAP, MessageBoxButton.OK);
            }
        }
    }
}
