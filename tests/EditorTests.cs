/*
 * Drives the lock-screen editor page through the harness. Each test resets the app with
 * Phone.Start and opens one screen with Phone.Edit. It then acts through User (context menus, app
 * bar, taps, drags, pinches, sliders) and checks two things: the stored CustomElement fields in
 * App.screens and the controls returned by Phone.Drawn. The tests index drawn controls in the same
 * order as the screen's elements, and each drawn control's Tag points back at its element.
 * Navigation, message boxes and toasts are read from Host.Page, Host.MessageBoxes and Host.Toasts.
 * Answers to a dialog are queued with User.Answer before the action that shows it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using PhoneStandIn;
using Xunit;

namespace CustomLockScreen.Tests
{
    public class EditorTests
    {
        /// <summary>
        /// The tests read GlobalOffsetX and GlobalOffsetY of this projection as the element's left
        /// and top, and RotationX, RotationY and RotationZ as its 3D tilt and in-plane turn.
        /// </summary>
        private static PlaneProjection At(int i)
        {
            return (PlaneProjection)Phone.Drawn()[i].Projection;
        }

        [Fact]
        public void OpeningAScreenDrawsItsElementsAndLockScreenParts()
        {
            Phone.Start();

            Phone.Edit(1);

            var drawn = Phone.Drawn();
            // The second template holds 12 elements, so exactly 12 controls are drawn. Lock-screen
            // parts such as the time and the music panel are looked up by name instead.
            Assert.Equal(12, drawn.Length);
            Assert.IsType<Rectangle>(drawn[0]);
            Assert.Equal(Color.FromArgb(0xFF, 0x1B, 0xA1, 0xE2), ((SolidColorBrush)((Rectangle)drawn[0]).Fill).Color);
            var text = (TextBlock)User.Children(drawn[1]).Single();
            Assert.Equal("Phone of ........ call +12345678900", text.Text);
            Assert.Equal(25, text.FontSize);
            Assert.Equal(Colors.Black, ((SolidColorBrush)text.Foreground).Color);
            var photo = Assert.IsType<Ellipse>(drawn[9]);
            Assert.IsType<ImageBrush>(photo.Fill);
            // Element 9 is the round photo. Its stored left 320, top 420 and rotation -135 appear
            // unchanged on the projection.
            Assert.Equal(new[] { 320.0, 420, -135 }, new[] { At(9).GlobalOffsetX, At(9).GlobalOffsetY, At(9).RotationZ });
            Assert.Matches(new Regex(@"^\d\d:\d\d$"), ((TextBlock)User.Find("lblTime")).Text);
            // The expected day name is built the same way, with DateTime.Now and the current
            // culture, so the check holds on any day.
            Assert.Equal(DateTime.Now.ToString("dddd"), ((TextBlock)User.Find("lblDayInWeek")).Text);
            Assert.Equal(Visibility.Visible, User.Find("pnMusic").Visibility);
            Assert.Equal(Visibility.Visible, User.Find("pnCalendar").Visibility);
            // A fresh start before opening the first template. That template hides the music
            // panel, and its first element is tilted -20 about the Y axis.
            Phone.Start();
            Phone.Edit(0);
            Assert.Equal(Visibility.Collapsed, User.Find("pnMusic").Visibility);
            Assert.Equal(-20, At(0).RotationY);
        }

        [Fact]
        public void AddingAShapeOrATextOpensItsEditor()
        {
            Phone.Start();
            Phone.Edit(0);

            // The add button asks which kind of element to add, and the first answer means a
            // shape. With six template elements, the new shape gets index 6, and that index is
            // passed to EditElementPage in the query string.
            User.Answer(AppResources.MSG_addelementB1);
            User.AppBar("add");
            Assert.IsType<EditElementPage>(Host.Page);
            Assert.Equal("6", Host.Page.NavigationContext.QueryString["Element"]);
            User.Back();
            // Back on the editor, the new shape is 173 by 173 at 100,100.
            Assert.Equal(new[] { 173.0, 173, 100, 100 }, new[] { Phone.Drawn()[6].Width, Phone.Drawn()[6].Height, At(6).GlobalOffsetX, At(6).GlobalOffsetY });

            // The second answer adds a text element at index 7, drawn as white "TEXT" and edited
            // on EditTextPage.
            User.Answer(AppResources.MSG_addelementB2);
            User.AppBar("add");
            Assert.IsType<EditTextPage>(Host.Page);
            User.Back();
            var text = (TextBlock)User.Children(Phone.Drawn()[7]).Single();
            Assert.Equal("TEXT", text.Text);
            Assert.Equal(Colors.White, ((SolidColorBrush)text.Foreground).Color);

            // No answer is queued this time, so no element is added and the count stays 8,
            // although the dialog still offered both kinds.
            User.AppBar("add");
            Assert.Equal(8, Phone.Drawn().Length);
            Assert.Equal(new[] { AppResources.MSG_addelementB1, AppResources.MSG_addelementB2 }, Host.MessageBoxes.Last().Buttons);
        }

        [Fact]
        public void TheContextMenuEditsDeletesCopiesAndDropsBack()
        {
            Phone.Start();
            Phone.Edit(1);
            // Element 5 of this template carries a photo; it is kept to compare against its copy.
            var photo = App.screens[1].elements[5];

            // Edit opens the text editor for a text element and the element editor for a shape.
            User.ContextMenu(Phone.Drawn()[1], "edit");
            Assert.IsType<EditTextPage>(Host.Page);
            User.Back();
            User.ContextMenu(Phone.Drawn()[5], "edit");
            Assert.IsType<EditElementPage>(Host.Page);
            User.Back();
            // The copy is appended at index 12, offset 20 right and 20 down. It gets its own
            // picture file but a bitmap of the same pixel width.
            User.ContextMenu(Phone.Drawn()[5], "copy");
            var copy = App.screens[1].elements[12];
            Assert.Equal(new[] { photo.left + 20, photo.top + 20 }, new[] { copy.left, copy.top });
            Assert.NotNull(copy.sourceFile);
            Assert.NotEqual(photo.sourceFile, copy.sourceFile);
            Assert.Equal(photo.source.PixelWidth, copy.source.PixelWidth);
            // Dropping to the back moves the copy to index 0, both in the element list and among
            // the drawn controls.
            User.ContextMenu(Phone.Drawn()[12], "to the back");
            Assert.Same(copy, App.screens[1].elements[0]);
            Assert.Same(copy, Phone.Drawn()[0].Tag);
            User.ContextMenu(Phone.Drawn()[0], "delete");

            Assert.DoesNotContain(copy, App.screens[1].elements);
            Assert.Equal(12, Phone.Drawn().Length);
        }

        [Fact]
        public void FineTuneMovesResizesAndTurnsWithinBounds()
        {
            Phone.Start();
            var elem = App.screens[0].elements[4];
            // The width is set just under 480 before opening, so that the W+ taps can reach the
            // upper bound.
            elem.width = 479;
            Phone.Edit(0);

            User.ContextMenu(Phone.Drawn()[4], "fine tune");
            Assert.Equal(Visibility.Visible, User.Find("EditSizePannel").Visibility);
            // Each tap moves one unit. One ↑ and two ↓ net top +1, and one ← and two → net left
            // +1. H- takes the height down one, and the turn taps leave rotation 1. Of the two W+
            // taps only the first counts: width goes from 479 to 480 and stops there.
            foreach (var button in new[] { "↑", "←", "↓", "↓", "→", "→", "W+", "W+", "H-", "↺", "↺", "↻" })
                User.Tap(button);
            // OK writes the values to both the element and its projection and hides the fine-tune
            // panel.
            User.Tap("OK");

            Assert.Equal(new[] { 21.0, 401, 480, 79, 1 }, new[] { elem.left, elem.top, elem.width, elem.height, elem.rotation });
            Assert.Equal(new[] { 21.0, 401, 1 }, new[] { At(4).GlobalOffsetX, At(4).GlobalOffsetY, At(4).RotationZ });
            Assert.Equal(Visibility.Collapsed, User.Find("EditSizePannel").Visibility);
        }

        [Fact]
        public void TiltAndTransparencyFollowTheirSliders()
        {
            Phone.Start();
            Phone.Edit(0);
            var elem = App.screens[0].elements[2];

            // The 3D panel starts from the stored Y tilt of -20. The X and Y sliders set
            // rotation3Dx and rotation3Dy, while the Z slider sets the element's ordinary
            // rotation.
            User.ContextMenu(Phone.Drawn()[2], "3D");
            Assert.Equal(-20, ((Slider)User.Find("slider3Dy")).Value);
            User.Slide("slider3Dx", 30);
            User.Slide("slider3Dy", 15);
            User.Slide("slider3Dz", -45);
            User.Tap("Edit3DPannel/3");
            User.ContextMenu(Phone.Drawn()[2], "transparency");
            User.Slide("OpacitySlider", 0.25);
            User.Tap("EditOpacityPannel/1");

            // The same four values must show up on the drawn control's projection and opacity, so
            // slider changes reach both the model and the drawing.
            Assert.Equal(new[] { 30.0, 15, -45, 0.25 }, new[] { elem.rotation3Dx, elem.rotation3Dy, elem.rotation, elem.opacity });
            Assert.Equal(new[] { 30.0, 15, -45, 0.25 }, new[] { At(2).RotationX, At(2).RotationY, At(2).RotationZ, Phone.Drawn()[2].Opacity });
            Assert.Equal(Visibility.Collapsed, User.Find("EditOpacityPannel").Visibility);
        }

        [Fact]
        public void TouchMovesPinchesAndOpensTheEditorAsTheSettingsSay()
        {
            Phone.Start();
            Phone.Edit(0);
            var elem = App.screens[0].elements[0];

            // Dragging by 30,-10 moves left from 23 to 53 and top from 30 to 20.
            User.Drag(Phone.Drawn()[0], 30, -10);
            Assert.Equal(new[] { 53.0, 20 }, new[] { elem.left, elem.top });
            // A pinch of scale 1.5 with no turn scales both sides: 173 × 1.5 = 259.5.
            User.Pinch(Phone.Drawn()[0], 1.5, 0);
            Assert.Equal(259.5, elem.width, 6);
            Assert.Equal(259.5, elem.height, 6);
            // Scale 1 with a 20-degree turn leaves the element's rotation at -20, which the
            // projection's RotationZ follows.
            User.Pinch(Phone.Drawn()[0], 1, 20);
            Assert.Equal(-20, elem.rotation, 6);
            Assert.Equal(elem.rotation, At(0).RotationZ);
            // With the settings as they are after Start, a single tap keeps the editor and a
            // double tap opens the element editor.
            User.Tap(Phone.Drawn()[0]);
            Assert.IsType<EditPage>(Host.Page);
            User.DoubleTap(Phone.Drawn()[0]);
            Assert.IsType<EditElementPage>(Host.Page);
            User.Back();

            // With these three settings toggled, the pinch no longer changes rotation, touching
            // moves the element to the end of the list, and a single tap opens the element editor.
            Phone.Toggle("isRotateOnMultitouch");
            Phone.Toggle("isEditOnTap");
            Phone.Toggle("isDropToTopOnTouch");
            var width = elem.width;
            User.Pinch(Phone.Drawn()[0], 0.5, 20);
            Assert.Same(elem, App.screens[0].elements.Last());
            Assert.Same(elem, Phone.Drawn().Last().Tag);
            Assert.True(elem.width < width);
            Assert.Equal(-20, elem.rotation, 6);
            // Index 0 is now a different element, because elem moved to the end; a tap on it still
            // opens the element editor.
            User.Tap(Phone.Drawn()[0]);
            Assert.IsType<EditElementPage>(Host.Page);
        }

        [Fact]
        public void UndoTakesBackChangesNewestFirst()
        {
            Phone.Start();
            Phone.Edit(0);
            var elem = App.screens[0].elements[3];

            // The drag moves left from 278 to 288 and then the element is deleted. Undo reverses
            // these newest first: the first restores the element at 288, and the second returns it
            // to 278 on both model and projection.
            User.Drag(Phone.Drawn()[3], 10, 10);
            User.ContextMenu(Phone.Drawn()[3], "delete");
            User.AppBar("undo");
            Assert.Contains(elem, App.screens[0].elements);
            Assert.Equal(288, elem.left);
            User.AppBar("undo");
            Assert.Equal(278, elem.left);
            Assert.Equal(278, At(3).GlobalOffsetX);
            // A third undo finds no history and shows only the no-undo toast.
            User.AppBar("undo");

            Assert.Equal(AppResources.MSG_NoUndo, Host.Toasts.Single());
        }

        [Fact]
        public void TheBackgroundComesFromAPhotoOrBingAndIsRemoved()
        {
            Phone.Start();
            Phone.Edit(0);

            // User.Photo sets the picture the photo chooser will return. The first background
            // answer takes a photo as the background, which is then shown as the drawing panel's
            // ImageBrush.
            User.Photo(Phone.Photo("photo.jpg", 480, 800));
            User.Answer(AppResources.MSG_backgroundB1);
            User.AppBar("background");
            Assert.Equal(480, App.screens[0].background.PixelWidth);
            Assert.Same(App.screens[0].background, ((ImageBrush)((Grid)User.Find("DrawingPannel")).Background).ImageSource);
            // With a background already set, the same button removes it and the panel falls back
            // to a black solid brush.
            User.AppBar("background");
            Assert.False(App.screens[0].hasBackground);
            Assert.Equal(Colors.Black, ((SolidColorBrush)((Grid)User.Find("DrawingPannel")).Background).Color);

            // A text file cannot be decoded as a picture, so the error message box appears and no
            // background is set.
            var notAPicture = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "CustomLockScreen.Tests", "notes.txt");
            File.WriteAllText(notAPicture, "not a picture");
            User.Photo(notAPicture);
            User.Answer(AppResources.MSG_backgroundB1);
            User.AppBar("background");
            Assert.Equal(AppResources.MSG_result_gallery_ex, Host.MessageBoxes.Last().Text);
            Assert.False(App.screens[0].hasBackground);

            // The second answer navigates to the image search page instead, passing the screen
            // index.
            User.Answer(AppResources.MSG_backgroundB2);
            User.AppBar("background");
            Assert.IsType<BingImageSearchPage>(Host.Page);
            Assert.Equal("0", Host.Page.NavigationContext.QueryString["Screen"]);
        }

        [Fact]
        public void TheBackgroundColourIsPickedOnTheColourPage()
        {
            Phone.Start();
            Phone.Edit(0);

            User.Menu("background colour");
            // The colour page receives the current colour as an AARRGGBB query value; black is
            // FF000000.
            Assert.Equal("FF000000", Host.Page.NavigationContext.QueryString["color"]);
            // Picking 204060 gives an opaque colour with red 0x20, green 0x40 and blue 0x60.
            User.Pick("picker", "204060");
            User.AppBar("done");

            Assert.Equal(Color.FromArgb(0xFF, 0x20, 0x40, 0x60), App.screens[0].backgroundColor);
            Assert.Equal(App.screens[0].backgroundColor, ((SolidColorBrush)((Grid)User.Find("DrawingPannel")).Background).Color);

            // Setting and then removing a photo background resets the background colour to black.
            User.Photo(Phone.Photo("photo.jpg", 480, 800));
            User.Answer(AppResources.MSG_backgroundB1);
            User.AppBar("background");
            User.AppBar("background");
            Assert.Equal(Colors.Black, App.screens[0].backgroundColor);
        }

        [Fact]
        public void MusicDateAndCalendarAreShownOrHidden()
        {
            Phone.Start();
            Phone.Edit(0);
            var screen = App.screens[0];

            // Each menu item toggles its part. The calendar starts on in this template, so the
            // first calendar toggle turns it off.
            User.Menu("music");
            Assert.True(screen.showZuneControls);
            Assert.Equal(Visibility.Visible, User.Find("pnMusic").Visibility);
            User.Menu("calendar");
            Assert.False(screen.showCalendar);
            User.Menu("date and time");
            Assert.False(screen.showDateControls);
            Assert.Equal(Visibility.Collapsed, User.Find("lblTime").Visibility);
            // With date and time hidden, the calendar item cannot switch the calendar on. It only
            // comes back on after date and time are shown again.
            User.Menu("calendar");
            Assert.False(screen.showCalendar);
            Assert.Equal(Visibility.Collapsed, User.Find("pnCalendar").Visibility);
            User.Menu("date and time");
            User.Menu("calendar");
            Assert.True(screen.showCalendar);
            Assert.Equal(Visibility.Visible, User.Find("pnCalendar").Visibility);
        }

        [Fact]
        public void SaveWritesTheScreenToThePictureLibrary()
        {
            Phone.Start();
            Phone.Edit(0);

            // Saving renders the screen to a 480 by 800 JPEG named "CustomLockScreen 1.jpg" in
            // Host.PicturesFolder.
            User.AppBar("save");

            Assert.Equal(AppResources.MSG_save_ok, Host.MessageBoxes.Last().Text);
            using (var file = File.OpenRead(System.IO.Path.Combine(Host.PicturesFolder, "CustomLockScreen 1.jpg")))
            {
                var picture = new BitmapImage();
                picture.SetSource(file);
                Assert.Equal(new[] { 480, 800 }, new[] { picture.PixelWidth, picture.PixelHeight });
            }

            // The pictures folder is pointed at the saved file instead of a folder, so the next
            // save fails and shows the error message.
            Host.PicturesFolder = System.IO.Path.Combine(Host.PicturesFolder, "CustomLockScreen 1.jpg");
            User.AppBar("save");
            Assert.Equal(AppResources.MSG_save_ex, Host.MessageBoxes.Last().Text);
        }

        [Fact]
        public void BackClosesAnOpenPanelFirstThenShowsThePreview()
        {
            Phone.Start();
            Phone.Edit(2);
            // The first back only closes the open transparency panel and stays in the editor. The
            // second returns to MainPage, where the screen now has a preview image shown in its
            // panorama item.
            User.ContextMenu(Phone.Drawn()[0], "transparency");

            User.Back();
            Assert.IsType<EditPage>(Host.Page);
            Assert.Equal(Visibility.Collapsed, User.Find("EditOpacityPannel").Visibility);
            User.Back();

            Assert.IsType<MainPage>(Host.Page);
            Assert.True(App.screens[2].hasPreview);
            Assert.Same(App.screens[2].preview, ((Image)((Microsoft.Phone.Controls.PanoramaItem)((Microsoft.Phone.Controls.Panorama)User.Find("PanoramaObject")).Items[2]).Content).Source);
        }

        [Fact]
        public void SettingsOpenFromTheEditor()
        {
            Phone.Start();
            Phone.Edit(0);

            User.Menu("settings");

            Assert.IsType<SettingsPage>(Host.Page);
        }
    }
}
