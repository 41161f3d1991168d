/*
 * Exercises the shape and text element editors and the picker pages they open. Each editor is
 * entered from the screen editor's context menu, and the tests check the CustomElement fields
 * written back on done. Undo after done restores the element as it was before the whole editing
 * session. Edited returns the first child drawn inside the editor's preview named Shape. The last
 * test calls Tools.ToolsColor.HexToColor directly with valid and invalid strings.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Microsoft.Phone.Shell;
using PhoneStandIn;
using Xunit;

namespace CustomLockScreen.Tests
{
    public class ElementEditorTests
    {
        private static Shape Edited()
        {
            return (Shape)User.Children(User.Find("Shape")).First();
        }

        [Fact]
        public void TheShapeEditorStoresShapeSizeBorderColourAndPhoto()
        {
            Phone.Start();
            Phone.Edit(0);
            var elem = App.screens[0].elements[0];
            User.ContextMenu(Phone.Drawn()[0], "edit");
            // Element 0 of the first template is a 173 by 173 rectangle with no photo, and the
            // border slider stays hidden until a photo fill is chosen.
            Assert.Equal(new[] { "173", "173" }, new[] { ((TextBlock)User.Find("SizeWidth")).Text, ((TextBlock)User.Find("SizeHeight")).Text });
            Assert.Equal(Visibility.Collapsed, User.Find("Border").Visibility);

            User.AppBar("shape");
            Assert.IsType<ShapePickerPage>(Host.Page);
            // btnHeart selects the heart on the shape page. After the tap on ContentPanel/2/0 the
            // stroke is white.
            User.Tap("btnHeart");
            User.Tap("ContentPanel/2/0");
            Assert.Equal(Colors.White, ((SolidColorBrush)Edited().Stroke).Color);
            User.Tap("...");
            // The colour page opens with the current white as FFFFFFFF. Picking FF8000 stores
            // opaque red 0xFF, green 0x80, blue 0x00.
            Assert.Equal("FFFFFFFF", Host.Page.NavigationContext.QueryString["color"]);
            User.Pick("picker", "FF8000");
            User.AppBar("done");
            User.Photo(Phone.Photo("fill.jpg", 64, 48));
            User.AppBar("photo");
            Assert.IsType<ImageBrush>(Edited().Fill);
            Assert.Equal(Visibility.Visible, User.Find("Border").Visibility);
            User.Slide("Border", 9);
            // The width grows 173 + 50 = 223. Dragging the height up by 400 would go below zero,
            // so it stops at 5.
            User.Drag(User.Find("ResizeHorizont"), 50, 0);
            User.Drag(User.Find("ResizeVertical"), 0, -400);
            Assert.Equal(new[] { "223", "5" }, new[] { ((TextBlock)User.Find("SizeWidth")).Text, ((TextBlock)User.Find("SizeHeight")).Text });
            // A 900-pixel drag stops the width at 480.
            User.Drag(User.Find("ResizeHorizont"), 900, 0);
            User.AppBar("done");

            Assert.IsType<EditPage>(Host.Page);
            Assert.Equal(CustomElement.CustomElementType.Path, elem.type);
            Assert.Equal(ShapeTools.ShapeType.Heart, elem.pathtype);
            Assert.Equal(new[] { 480.0, 5, 9 }, new[] { elem.width, elem.height, elem.border });
            Assert.Equal(Color.FromArgb(0xFF, 0xFF, 0x80, 0), elem.color);
            Assert.Equal(64, elem.source.PixelWidth);
            Assert.NotNull(elem.sourceFile);
            Assert.IsType<System.Windows.Shapes.Path>(Phone.Drawn()[0]);
            Assert.Equal(480, Phone.Drawn()[0].Width);

            // One undo reverts the whole editing session at once: type back to Rect, size 173 by
            // 173, border 2 and no photo.
            User.AppBar("undo");
            Assert.Equal(CustomElement.CustomElementType.Rect, elem.type);
            Assert.Equal(new[] { 173.0, 173, 2 }, new[] { elem.width, elem.height, elem.border });
            Assert.False(elem.hasSource);
            Assert.IsType<Rectangle>(Phone.Drawn()[0]);
        }

        [Fact]
        public void ThePhotoButtonRemovesAPhotoFill()
        {
            Phone.Start();
            Phone.Edit(0);
            // Element 1 of the first template has a photo fill; the solid-shape button drops it
            // and the drawing gets a solid brush.
            var elem = App.screens[0].elements[1];
            User.ContextMenu(Phone.Drawn()[1], "edit");
            Assert.IsType<ImageBrush>(Edited().Fill);

            User.AppBar(AppResources.BAR_solidshape);
            User.AppBar("done");

            Assert.False(elem.hasSource);
            Assert.IsType<SolidColorBrush>(((Shape)Phone.Drawn()[1]).Fill);
        }

        [Fact]
        public void TheTextEditorStoresTextSizeColourStyleAndFont()
        {
            Phone.Start();
            Phone.Edit(1);
            var elem = App.screens[1].elements[1];
            User.ContextMenu(Phone.Drawn()[1], "edit");
            var box = (TextBox)User.Find("TextBlock");
            Assert.Equal(elem.text, box.Text);
            Assert.Equal(25, ((Slider)User.Find("SizeFont")).Value);
            Assert.Equal(Colors.Black, ((SolidColorBrush)box.Foreground).Color);

            // The edits are new text, font size 40 up from 25, bold, italic, a colour swatch that
            // gives white, and the Georgia font. The font is previewed in the text box before
            // done.
            User.Type("TextBlock", "Call me");
            User.Slide("SizeFont", 40);
            User.Tap("ckBold");
            User.Tap("ckItalic");
            User.Tap("ContentPanel/2/0");
            User.AppBar("font");
            User.Pick("lstPicker", "Georgia");
            Assert.Equal("Georgia", box.FontFamily.Source);
            User.AppBar("done");

            Assert.IsType<EditPage>(Host.Page);
            Assert.Equal(new object[] { "Call me", 40.0, true, true, "Georgia", Colors.White }, new object[] { elem.text, elem.fontsize, elem.isbold, elem.isitalic, elem.fontfamily, elem.textcolor });
            // The stored width is the text box's measured width, and the height is at least the
            // font size.
            Assert.Equal(box.ActualWidth, elem.width);
            Assert.True(elem.height >= 40);
            var drawn = (TextBlock)User.Children(Phone.Drawn()[1]).Single();
            Assert.Equal(new object[] { "Call me", 40.0, FontWeights.Bold.ToString(), "Georgia" }, new object[] { drawn.Text, drawn.FontSize, drawn.FontWeight.ToString(), drawn.FontFamily.Source });

            // Undo brings back the template's text, size 25 and not bold.
            User.AppBar("undo");
            Assert.Equal(new object[] { "Phone of ........ call +12345678900", 25.0, false }, new object[] { elem.text, elem.fontsize, elem.isbold });
        }

        [Fact]
        public void TheTextEditorTakesAColourAndASymbolFromThePickers()
        {
            Phone.Start();
            Phone.Edit(1);
            var elem = App.screens[1].elements[1];
            User.ContextMenu(Phone.Drawn()[1], "edit");

            User.Tap("...");
            // An eight-digit pick keeps its alpha: 40336699 is alpha 0x40, red 0x33, green 0x66,
            // blue 0x99.
            User.Pick("picker", "40336699");
            User.AppBar("done");
            User.AppBar("symbol");
            Assert.IsType<SymbolPickerPage>(Host.Page);
            // The symbol page lists 94 entries. Picking one replaces the text with it and switches
            // the font to Wingdings.
            Assert.Equal(94, ((ListBox)User.Find("lstPicker")).Items.Count);
            User.Pick("lstPicker", "J");
            Assert.Equal("J", ((TextBox)User.Find("TextBlock")).Text);
            User.AppBar("done");

            Assert.Equal(new object[] { "J", "Wingdings", Color.FromArgb(0x40, 0x33, 0x66, 0x99) }, new object[] { elem.text, elem.fontfamily, elem.textcolor });
        }

        [Fact]
        public void TheColourPageHandsTheColourBackOnlyWhenCommitted()
        {
            Phone.Start();
            Phone.Edit(0);
            User.Menu("background colour");
            User.Pick("picker", "FFFFFF");

            // Back from the colour page discards the pick, and done without a pick hands back the
            // unchanged black.
            User.Back();

            Assert.Equal(Colors.Black, App.screens[0].backgroundColor);
            User.Menu("background colour");
            User.AppBar("done");
            Assert.Equal(Colors.Black, App.screens[0].backgroundColor);
        }

        [Fact]
        public void TheFontPageListsFortyFontsAndHandsOneBack()
        {
            Phone.Start();
            Phone.Edit(1);
            User.ContextMenu(Phone.Drawn()[1], "edit");
            User.AppBar("font");

            // The font page lists 40 fonts. Picking one returns straight to the text editor and
            // applies it to the text box.
            Assert.Equal(40, ((ListBox)User.Find("lstPicker")).Items.Count);
            User.Pick("lstPicker", "Wingdings");

            Assert.IsType<EditTextPage>(Host.Page);
            Assert.Equal("Wingdings", ((TextBox)User.Find("TextBlock")).FontFamily.Source);
        }

        [Fact]
        public void TheShapePageOffersFourteenShapesAndHandsOneBack()
        {
            Phone.Start();
            Phone.Edit(0);
            User.ContextMenu(Phone.Drawn()[0], "edit");
            User.AppBar("shape");

            var buttons = User.Walk(Host.Page).OfType<Button>().ToArray();
            // The shape page holds buttons for 14 distinct ShapeType tags, each showing its shape
            // as content.
            Assert.Equal(14, buttons.Select(b => b.Tag).OfType<ShapeTools.ShapeType>().Distinct().Count());
            Assert.All(buttons, b => Assert.IsAssignableFrom<Shape>(b.Content));
            User.Tap("btnStar5");
            User.AppBar("done");

            Assert.Equal(ShapeTools.ShapeType.FiveStar, App.screens[0].elements[0].pathtype);
        }

        /// <summary>
        /// Accepted forms are #RRGGBB with alpha FF, AARRGGBB without a leading #, and the #RGB
        /// shorthand, where each digit is doubled (ABC gives AA, BB, CC). Any non-hex character
        /// returns the default passed in.
        /// </summary>
        [Fact]
        public void HexColoursAreReadInTheirFormsAndBadOnesGiveTheDefault()
        {
            Assert.Equal(Color.FromArgb(0xFF, 0x12, 0x34, 0x56), Tools.ToolsColor.HexToColor("#123456", Colors.White));
            Assert.Equal(Color.FromArgb(0x80, 0x12, 0x34, 0x56), Tools.ToolsColor.HexToColor("80123456", Colors.White));
            Assert.Equal(Color.FromArgb(0xFF, 0xAA, 0xBB, 0xCC), Tools.ToolsColor.HexToColor("#ABC", Colors.White));
            Assert.Equal(Colors.Black, Tools.ToolsColor.HexToColor("#12345G", Colors.Black));
            Assert.Equal(Colors.Black, Tools.ToolsColor.HexToColor("#nonsense", Colors.Black));
        }
    }
}
