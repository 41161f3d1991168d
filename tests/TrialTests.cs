/*
 * Tests for the trial and paid variants: the info page tasks, ads on the main and editor pages
 * with their log entries, and sharing in the paid app. Each test starts with Phone.Start, and the
 * paid test restarts the app after setting the license.
 */
using System.IO;
using System.Linq;
using System.Windows;
using FlurryWP7SDK;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Tasks;
using PhoneStandIn;
using SOMAWP7;
using Xunit;

namespace CustomLockScreen.Tests
{
    public class TrialTests
    {
        [Fact]
        public void TheInfoPageOffersReviewFeedbackAndTheFullVersion()
        {
            Phone.Start();
            User.AppBar("info");

            User.Tap("review");
            User.Tap("feedback");
            User.Tap("btnBuyFull");

            // Host.Tasks holds the launched tasks in the order of the taps.
            Assert.IsType<MarketplaceReviewTask>(Host.Tasks[0]);
            var mail = Assert.IsType<EmailComposeTask>(Host.Tasks[1]);
            Assert.Equal(new[] { "feedback@app.example", "User feedback" }, new[] { mail.To, mail.Subject });
            Assert.IsType<MarketplaceDetailTask>(Host.Tasks[2]);
        }

        [Fact]
        public void TheTrialShowsAdsWhileAPageIsShownAndLogsThem()
        {
            Phone.Start();
            var main = (SomaAdViewer)User.Find("SomaAdBanner");
            Assert.Equal(Visibility.Visible, User.Find("gridAdBanners").Visibility);
            Assert.True(main.AdsRunning);
            User.Tap(main);
            main.RaiseAdError("1", "no fill");
            // Only log lines starting with SOMAAD are compared. The _M suffix marks the main page
            // banner, and the error line carries the description text.
            Assert.Equal(new[] { "SOMAAD_NEW_M", "SOMAAD_CLICK_M", "SOMAAD_ERROR_M description=no fill" }, Api.Log.Where(l => l.StartsWith("SOMAAD")));

            Phone.Edit(0);
            // Opening the editor stops the main page banner, and the editor's own banner starts.
            Assert.False(main.AdsRunning);
            var edit = (SomaAdViewer)User.Find("SomaAdBanner");
            Assert.Equal(Visibility.Visible, edit.Visibility);
            Assert.True(edit.AdsRunning);
            User.Tap(edit);
            edit.RaiseAdError("2", "timeout");
            User.Menu("settings");
            // Leaving the editor for settings stops its banner as well.
            Assert.False(edit.AdsRunning);
            // The filter keeps editor entries ending in _E plus the editor error line, which ends
            // with its description.
            Assert.Equal(new[] { "SOMAAD_NEW_E", "SOMAAD_CLICK_E", "SOMAAD_ERROR_E description=timeout" }, Api.Log.Where(l => l.EndsWith("_E") || l.StartsWith("SOMAAD_ERROR_E")));
        }

        [Fact]
        public void ThePaidAppShowsNoAdsNoBuyButtonAndSharesWithoutSaving()
        {
            Phone.Start();
            // Paid is set after Start and takes effect through Restart, which builds a new App.
            LicenseInformation.Paid = true;
            Phone.Restart();

            Assert.Equal(Visibility.Collapsed, User.Find("gridAdBanners").Visibility);
            User.AppBar("info");
            Assert.Equal(Visibility.Collapsed, User.Find("btnBuyFull").Visibility);
            User.Back();
            Phone.Edit(0);
            Assert.Equal(Visibility.Collapsed, User.Find("SomaAdBanner").Visibility);
            User.Answer("Cancel");
            User.Menu("share");
            User.Tap("sign in");

            Assert.Contains(Host.MessageBoxes, b => b.Text.StartsWith(AppResources.MSG_upload_ok1));
            Assert.DoesNotContain(Host.MessageBoxes, b => b.Text == AppResources.MSG_save_ok);
            // The paid app shares without saving, so the pictures folder is never created.
            Assert.False(Directory.Exists(Host.PicturesFolder));
            Assert.False(((SomaAdViewer)User.Find("SomaAdBanner")).AdsRunning);
        }
    }
}
