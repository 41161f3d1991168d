/*
 * Shows an information page with buttons to review the app, open its store listing and send
 * feedback by email, logging each of these actions to analytics.
 */
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace CustomLockScreen
{
    public partial class InfoPage : PhoneApplicationPage
    {

        public InfoPage()
        {
            InitializeComponent();
            FlurryWP7SDK.Api.LogPageView();
            // The buy button stays visible only in a trial, when the full version can still be
            // bought.
            if (!App.IsTrial)
                btnBuyFull.Visibility = System.Windows.Visibility.Collapsed;
        }

        void ReviewClick(object sender, RoutedEventArgs e)
        {
            FlurryWP7SDK.Api.LogEvent("REVIEW");
            MarketplaceReviewTask Task = new MarketplaceReviewTask();
            Task.Show();
        }

        void FullVersionClick(object sender, RoutedEventArgs e)
        {
            FlurryWP7SDK.Api.LogEvent("FULLVERSION");
            MarketplaceDetailTask Task = new MarketplaceDetailTask();
            Task.Show();
        }

        void FeedbackClick(object sender, RoutedEventArgs e)
        {
            // Opens the mail composer with a fixed subject and recipient; the user still has to
            // send the message.
            EmailComposeTask Task = new EmailComposeTask();
            Task.Subject = "User feedback";
            Task.To = "feedback@app.example";

            FlurryWP7SDK.Api.LogEvent("FEEDBACK-EMAIL-SHOW");
            Task.Show();
        }
    }
}
