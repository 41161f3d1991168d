/*
 * Checks what the main page shows on a first start from a fresh phone: five standard template
 * screens, each image 480 pixels wide, the application bar buttons and menu, and a running ad
 * banner.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using PhoneStandIn;
using Xunit;

namespace CustomLockScreen.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsTheFiveStandardTemplates()
        {
            Phone.Start();

            Assert.IsType<MainPage>(Host.Page);
            // The headers are numbered from 1, giving "1. " through "5. " followed by the standard
            // template name.
            Assert.Equal(Enumerable.Range(1, 5).Select(n => n + ". " + AppResources.Standard_template), Phone.Headers());
            var panorama = (Panorama)User.Find("PanoramaObject");
            Assert.All(panorama.Items.Cast<PanoramaItem>(), i => Assert.Equal(480, ((BitmapSource)((Image)i.Content).Source).PixelWidth));
            Assert.Equal(new[] { "delete", "add", "copy", "info" }, Host.Page.ApplicationBar.Buttons.Cast<ApplicationBarIconButton>().Select(b => b.Text));
            Assert.Equal(new[] { "add standard templates", "settings" }, Host.Page.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>().Select(b => b.Text));
            // The banner is running on the first start because Phone.Start does not make the app
            // paid.
            Assert.True(((SOMAWP7.SomaAdViewer)User.Find("SomaAdBanner")).AdsRunning);
        }
    }
}
