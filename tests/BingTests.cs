/*
 * Runs the Bing picture search through PhoneStandIn.User. Each test opens the editor for the first
 * screen, answers the message box that asks, and taps the app bar's background button to reach the
 * search page. Results are buttons in the ContentPanel grid, three to a row, and each shows its
 * picture's size in its last text block. The tests check paging with the more button, searches
 * that replace one another, an endpoint that fails, and how the picture page fits, drags, pinches,
 * crops and saves a picture.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using CustomLockScreen.MyBingService;
using PhoneStandIn;
using Xunit;

namespace CustomLockScreen.Tests
{
    public class BingTests
    {
        /// <summary>
        /// The cast throws if the panel ever holds anything other than result buttons.
        /// </summary>
        private static Button[] Results()
        {
            return User.Children(User.Find("ContentPanel")).Cast<Button>().ToArray();
        }

        /// <summary>
        /// Reads the last text block inside the button's single child, for example "90x60", or "?"
        /// when the picture gives no size.
        /// </summary>
        private static string Size(Button result)
        {
            return ((TextBlock)User.Children(User.Children(result).Single()).Last()).Text;
        }

        /// <summary>
        /// The answer is queued before the tap because the message box raised during the tap takes
        /// the next queued answer.
        /// </summary>
        private static void Search()
        {
            Phone.Start();
            Phone.Edit(0);
            User.Answer(AppResources.MSG_backgroundB2);
            User.AppBar("background");
        }

        [Fact]
        public void TheSearchShowsResultsInRowsOfThreeAndMoreOnRequest()
        {
            Search();

            Assert.Equal("background", ((TextBox)User.Find("tbSearchPattern")).Text);
            var results = Results();
            Assert.Equal(12, results.Length);
            // In rows of three, index 4 lies in row 4 / 3 = 1 and column 4 % 3 = 1.
            Assert.Equal(new[] { 1, 1 }, new[] { Grid.GetRow(results[4]), Grid.GetColumn(results[4]) });
            Assert.Equal("90x60", Size(results[0]));
            Assert.Equal(Visibility.Visible, User.Find("btnLoadMore").Visibility);
            User.Tap("more");
            Assert.Equal(14, Results().Length);
            // After the second page, index 13 lies in row 13 / 3 = 4 and column 13 % 3 = 1.
            Assert.Equal(new[] { 4, 1 }, new[] { Grid.GetRow(Results()[13]), Grid.GetColumn(Results()[13]) });
            Assert.Equal(Visibility.Collapsed, User.Find("btnLoadMore").Visibility);

            User.Type("tbSearchPattern", "broken");
            Assert.Equal("?", Size(Results().Single()));
            // One result fills a single row, so the grid keeps only one row definition.
            Assert.Single(((Grid)User.Find("ContentPanel")).RowDefinitions);
            // typed without waiting for its answer: a newer search replaces it
            var box = (TextBox)User.Find("tbSearchPattern");
            box.Text = "background";
            box.RaiseTextInput(box.Text);
            // The panel must stay empty, so the late answer to "background" must not refill it
            // after "zebra", which matches nothing.
            User.Type("tbSearchPattern", "zebra");
            Assert.Empty(Results());
            User.Back();
            User.Answer(AppResources.MSG_backgroundB2);
            User.AppBar("background");
            // After Back and reopening the search, the box still shows the last text typed.
            Assert.Equal("zebra", ((TextBox)User.Find("tbSearchPattern")).Text);
        }

        [Fact]
        public void AFailedSearchSaysSo()
        {
            Phone.Start();
            BingPortTypeClient.EndpointUrl = "http://127.0.0.1:1/soap.asmx";
            Phone.Edit(0);
            User.Answer(AppResources.MSG_backgroundB2);

            User.AppBar("background");

            Assert.Equal(AppResources.BINGSEARCH_search_er, Host.MessageBoxes.Last().Text);
        }

        [Fact]
        public void APictureUsedIsCroppedToTheScreenAndBecomesTheBackground()
        {
            Search();
            User.Tap(Results()[0]);
            Assert.IsType<BingImagePage>(Host.Page);
            Assert.True(Host.Page.ApplicationBar.IsVisible);
            var picture = (Image)User.Find("imgContent");
            // A 90x60 picture scaled to the 800-pixel screen height becomes 90 * 800 / 60 = 1200
            // wide, and centring it in 480 gives (480 - 1200) / 2 = -360.
            Assert.Equal(new[] { 1200.0, 800, -360 }, new[] { picture.Width, picture.Height, picture.Margin.Left });

            User.AppBar("use this");

            Assert.IsType<EditPage>(Host.Page);
            var background = App.screens[0].background;
            // The 480x800 window over a 1200-wide picture covers 90 * 480 / 1200 = 36 by 60 source
            // pixels, so rounding may give one pixel less.
            Assert.InRange(background.PixelWidth, 35, 36);
            Assert.InRange(background.PixelHeight, 59, 60);
            Assert.Same(background, ((System.Windows.Media.ImageBrush)((Grid)User.Find("DrawingPannel")).Background).ImageSource);
        }

        [Fact]
        public void DraggingAndPinchingNeverUncoverTheFrame()
        {
            Search();
            User.Tap(Results()[0]);
            var picture = (Image)User.Find("imgContent");

            User.Drag(picture, 500, 40);
            // Starting from -360 and 0, moving by 500 and 40 would leave a gap, so both edges stop
            // at 0.
            Assert.Equal(new[] { 0.0, 0 }, new[] { picture.Margin.Left, picture.Margin.Top });
            User.Drag(picture, -100, 0);
            Assert.Equal(-100, picture.Margin.Left);
            User.Pinch(picture, 0.5, 0);
            // A picture shrunk below the size that covers the frame returns to 1200x800.
            Assert.Equal(new[] { 1200.0, 800 }, new[] { picture.Width, picture.Height });
            User.Pinch(picture, 2, 0);
            // Four steps of 2^0.25 each double the width to 2400, compared to six decimal places.
            Assert.Equal(2400, picture.Width, 6);
            User.Drag(picture, -5000, -5000);
            // A far drag stops where the right and bottom edges meet the 480x800 frame.
            Assert.Equal(new[] { 480 - picture.Width, 800 - picture.Height }, new[] { picture.Margin.Left, picture.Margin.Top });
        }

        [Fact]
        public void APictureIsSavedToTheLibrary()
        {
            Search();
            User.Tap(Results()[0]);

            User.AppBar("save");

            Assert.Equal(AppResources.BINGIMAGE_save_ok, Host.MessageBoxes.Last().Text);
            // The MediaLibrary stub numbers saved files from 1, so the first save named
            // BingSearchResult becomes this file.
            Assert.True(File.Exists(Path.Combine(Host.PicturesFolder, "BingSearchResult 1.jpg")));
        }

        [Fact]
        public void APictureThatCannotLoadSaysSoAndGoesBack()
        {
            Search();
            User.Type("tbSearchPattern", "broken");

            User.Tap(Results()[0]);

            Assert.Equal(AppResources.BINGIMAGE_load_ex, Host.MessageBoxes.Last().Text);
            // The failed load returns from the picture page to the search page.
            Assert.IsType<BingImageSearchPage>(Host.Page);
        }
    }
}
