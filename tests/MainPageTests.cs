/*
 * Tests the main page's panorama of screens. It covers the five standard templates, adding,
 * copying and deleting screens, and keeping screens and their pictures across restarts. Pictures
 * lists stored files whose names start with image_. PicturesOf gathers a screen's preview,
 * background and element picture file names, skipping nulls, so tests can check that deleting a
 * screen removes only its own files. Xml serializes the whole collection so that state before and
 * after Phone.Restart can be compared as text.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using PhoneStandIn;
using Xunit;

namespace CustomLockScreen.Tests
{
    public class MainPageTests
    {
        private static string[] Pictures()
        {
            return IsolatedStorageFile.GetUserStoreForApplication().GetFileNames("image_*");
        }

        private static string[] PicturesOf(CustomScreen screen)
        {
            return new[] { screen.previewFile, screen.backgroundFile }.Concat(screen.elements.Select(e => e.sourceFile)).Where(f => f != null).ToArray();
        }

        private static string Xml(object screens)
        {
            var writer = new StringWriter();
            new XmlSerializer(typeof(CustomScreensCollection)).Serialize(writer, screens);
            return writer.ToString();
        }

        [Fact]
        public void TheStandardTemplatesHoldTheirElements()
        {
            Phone.Start();

            Assert.All(App.screens, s => Assert.True(s.standard));
            // Element counts per template: 6, 12, 6, 9 and 10.
            Assert.Equal(new[] { 6, 12, 6, 9, 10 }, App.screens.Select(s => s.elements.Count));
            Assert.Equal(new[] { false, true, false, true, true }, App.screens.Select(s => s.showZuneControls));
            Assert.Equal(new[] { true, true, true, false, false }, App.screens.Select(s => s.showCalendar));
            var first = App.screens[0].elements;
            // In the first template, elements 0 and 2 tilt -20 about the Y axis and elements 1 and
            // 3 tilt 40, and only elements 1 and 2 carry a photo.
            Assert.Equal(new[] { -20.0, 40, -20, 40, 0, 0 }, first.Select(e => e.rotation3Dy));
            Assert.Equal(new[] { false, true, true, false, false, false }, first.Select(e => e.hasSource));
            Assert.Equal(173, first[1].source.PixelWidth);
            var text = App.screens[1].elements[1];
            Assert.Equal(CustomElement.CustomElementType.Text, text.type);
            Assert.Equal(Colors.Black, text.textcolor);
            Assert.Equal(25, text.fontsize);
            Assert.Equal(-135, App.screens[1].elements[9].rotation);
        }

        [Fact]
        public void DeleteRemovesTheSelectedScreenWithItsPictures()
        {
            Phone.Start();
            // An own screen is added first, so after deleting template 2 the remaining headers
            // renumber and the own screen becomes number 6.
            User.AppBar("add");
            User.Back();
            var second = App.screens[1];
            var kept = PicturesOf(App.screens[0]);
            Assert.Equal(6, PicturesOf(second).Length);

            User.Pick("PanoramaObject", "1");
            User.AppBar("delete");

            Assert.DoesNotContain(second, App.screens);
            Assert.Equal(new[] { "1. Standard template", "3. Standard template", "4. Standard template", "5. Standard template", "6. Own template" }, Phone.Headers());
            // None of the deleted screen's files remain, while all of screen 0's files are still
            // stored.
            Assert.Empty(Pictures().Intersect(PicturesOf(second)));
            Assert.Subset(Pictures().ToHashSet(), kept.ToHashSet());
        }

        [Fact]
        public void DeletingTheLastScreenAsksForTheTemplatesOrABlankScreen()
        {
            Phone.Start();
            // Four deletes leave one screen. Deleting the last one asks what to do, and OK brings
            // back the five standard templates.
            for (var i = 0; i < 4; i++)
                User.AppBar("delete");
            User.Answer("OK");
            User.AppBar("delete");

            Assert.Equal(AppResources.MSG_deletealltemplates, Host.MessageBoxes.Single().Text);
            Assert.Equal(Enumerable.Range(1, 5).Select(n => n + ". " + AppResources.Standard_template), Phone.Headers());

            for (var i = 0; i < 4; i++)
                User.AppBar("delete");
            // Cancel instead leaves a single blank own screen with no elements, and its preview is
            // shown in the panorama.
            User.Answer("Cancel");
            User.AppBar("delete");

            var blank = Assert.Single(App.screens);
            Assert.False(blank.standard);
            Assert.Empty(blank.elements);
            Assert.Equal(new[] { "1. " + AppResources.Blank_template }, Phone.Headers());
            Assert.Same(blank.preview, ((Image)((PanoramaItem)((Panorama)User.Find("PanoramaObject")).Items[0]).Content).Source);
        }

        [Fact]
        public void AddSavesAndOpensTheEditorForANewOwnScreen()
        {
            Phone.Start();

            // Add first writes screens.xml, then appends a non-standard screen at index 5 and
            // opens it in the editor.
            User.AppBar("add");

            Assert.Contains("screens.xml", IsolatedStorageFile.GetUserStoreForApplication().GetFileNames());
            Assert.Equal(6, App.screens.Count);
            Assert.False(App.screens[5].standard);
            Assert.IsType<EditPage>(Host.Page);
            Assert.Equal("5", Host.Page.NavigationContext.QueryString["Screen"]);
            User.Back();
            Assert.Equal("6. " + AppResources.Own_template, Phone.Headers()[5]);
        }

        [Fact]
        public void CopyMakesAnOwnScreenWithPicturesOfItsOwn()
        {
            Phone.Start();
            User.Pick("PanoramaObject", "2");

            // The copy of screen 2 is appended at index 5 with the same layout but picture files
            // of its own.
            User.AppBar("copy");

            Assert.IsType<EditPage>(Host.Page);
            Assert.Equal("5", Host.Page.NavigationContext.QueryString["Screen"]);
            User.Back();
            var original = App.screens[2];
            var copy = App.screens[5];
            Assert.Equal("6. " + AppResources.Own_template, Phone.Headers()[5]);
            Assert.False(copy.standard);
            Assert.Equal(original.elements.Select(e => e.left + "," + e.top + "," + e.width + "," + e.hasSource), copy.elements.Select(e => e.left + "," + e.top + "," + e.width + "," + e.hasSource));
            Assert.Empty(PicturesOf(original).Intersect(PicturesOf(copy)));

            User.Pick("PanoramaObject", "5");
            // Deleting the copy leaves the original's files, and its photo still loads at 173
            // pixels wide.
            User.AppBar("delete");

            Assert.Subset(Pictures().ToHashSet(), PicturesOf(original).ToHashSet());
            Assert.Equal(173, original.elements[1].source.PixelWidth);
        }

        [Fact]
        public void AddStandardTemplatesAddsFiveMore()
        {
            Phone.Start();

            User.Menu("add standard templates");

            Assert.Equal(10, App.screens.Count);
            Assert.All(App.screens, s => Assert.True(s.standard));
            Assert.Equal(Enumerable.Range(1, 10).Select(n => n + ". " + AppResources.Standard_template), Phone.Headers());
        }

        [Fact]
        public void TappingAScreenOpensItInTheEditor()
        {
            Phone.Start();
            User.Pick("PanoramaObject", "3");

            User.Tap("PanoramaObject");

            Assert.IsType<EditPage>(Host.Page);
            Assert.Equal("3", Host.Page.NavigationContext.QueryString["Screen"]);
        }

        [Fact]
        public void InfoSettingsAndCustomCollageOpen()
        {
            Phone.Start();

            User.AppBar("info");
            Assert.IsType<InfoPage>(Host.Page);
            User.Back();
            User.Menu("settings");
            Assert.IsType<SettingsPage>(Host.Page);
            User.Back();
            // The Custom Collage link launches a single marketplace detail task for an
            // application.
            User.Tap("Custom Collage");

            var task = Assert.IsType<MarketplaceDetailTask>(Assert.Single(Host.Tasks));
            Assert.Equal(MarketplaceContentType.Applications, task.ContentType);
        }

        [Fact]
        public void ScreensAreKeptAcrossStarts()
        {
            Phone.Start();
            User.AppBar("add");
            var screen = App.screens[5];
            screen.showDateControls = false;
            screen.backgroundColor = Colors.White;
            screen.background = new WriteableBitmap(480, 800);
            screen.elements.Add(new CustomElement("kept", 10, 20, 300, 40, Color.FromArgb(255, 200, 10, 10)) { isbold = true, fontfamily = "Georgia", opacity = 0.5, rotation3Dx = 30 });
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Path, 5, 6, 70, 80, 3, 45, new WriteableBitmap(70, 80)) { pathtype = ShapeTools.ShapeType.Heart, color = Colors.White });
            User.Back();

            // A back on the main page closes the app, which must keep the screens for the next
            // start.
            User.Back();
            Assert.True(Host.Closed);
            var before = Xml(new CustomScreensCollection { screens = App.screens });
            Phone.Restart();

            // The reloaded collection serializes to the same XML. The background and element
            // bitmaps come back at their saved widths, and the preview is shown again.
            Assert.Equal(before, Xml(new CustomScreensCollection { screens = App.screens }));
            Assert.Equal("6. " + AppResources.Own_template, Phone.Headers()[5]);
            Assert.Equal(480, App.screens[5].background.PixelWidth);
            Assert.Equal(70, App.screens[5].elements[1].source.PixelWidth);
            Assert.Same(App.screens[5].preview, ((Image)((PanoramaItem)((Panorama)User.Find("PanoramaObject")).Items[5]).Content).Source);

            // Deactivating and restarting keeps the same state as well.
            Host.Deactivate();
            Phone.Restart();
            Assert.Equal(before, Xml(new CustomScreensCollection { screens = App.screens }));
        }
    }
}
