// The start: what the phone does at launch, and the user's screen and fingers. It starts the replacements for
// TwitPic and Bing (Bing finds the pictures in example/pictures) and points the app at them, starts the app on
// the phone stand-in, prints the page shown, then reads the user's input a line at a time and prints the page
// after each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Shape = System.Windows.Shapes.Shape;
using Coding4Fun.Phone.Controls;
using CustomLockScreen;
using CustomLockScreen.MyBingService;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using PhoneStandIn;
using ServerReplacements;
using SOMAWP7;

static class Program
{
    /// <summary>
    /// The commands and their syntax, printed at start and again for any unknown command; a NAME is
    /// looked up by User.Find or User.Tap.
    /// </summary>
    const string Help = @"tap NAME|TEXT         tap a control (by x:Name, NAME/i/j for the i-th child, or its text)
doubletap NAME        double-tap an element
hold NAME ITEM        hold an element and pick ITEM in its context menu
drag NAME DX DY       drag an element with one finger
pinch NAME SCALE DEG  pinch an element with two fingers (scale, turn in degrees)
appbar TEXT           tap an app bar button      menu TEXT    tap an app bar menu item
type NAME TEXT        type into a text box        slide NAME VALUE   move a slider
pick NAME CHOICE      pick in a list (item or index), a panorama (index) or a colour picker (RRGGBB)
answer BUTTON         the button to press in the next message box that asks
photo FILE            the picture file to pick in the next photo chooser
back                  the Back key                quit";

    /// <summary>
    /// Counts of message boxes, toasts and tasks already printed. Print shows only those past these
    /// counts and then raises them, so with 3 boxes recorded and shownBoxes at 1, two are printed
    /// and shownBoxes becomes 3.
    /// </summary>
    static int shownBoxes, shownToasts, shownTasks;

    static void Main()
    {
        // Both replacement servers live for the whole session and are disposed when the loop ends.
        // Their addresses are handed to the app before Host.Start, so they are in place from
        // launch.
        using (var twitpic = new TwitPicServer())
        using (var bing = new BingServer(Path.Combine(AppContext.BaseDirectory, "pictures")))
        {
            Tools.TwitPicUpload.UploadUrl = twitpic.UploadUrl;
            BingPortTypeClient.EndpointUrl = bing.Url;
            // Pictures the app saves go under the working directory, whereas the pictures Bing
            // serves come from the program's own folder.
            Host.PicturesFolder = Path.Combine(Directory.GetCurrentDirectory(), "saved-pictures");
            Host.Start(() => new App());
            Console.WriteLine(Help);
            Print();
            string line;
            // The session ends when the app has closed, at end of input (ReadLine gives null) or
            // on quit.
            while (!Host.Closed && (line = Prompt()) != null && line.Trim() != "quit")
            {
                try
                {
                    // Run gives false for lines that change nothing on screen (empty, answer,
                    // photo, unknown), so the page is printed only after a real action.
                    if (Run(line.Trim())) Print();
                }
                catch (Exception ex)
                {
                    // A failed command ends only that line. The innermost exception is shown, e.g.
                    // a FormatException from double.Parse for "slide Size big", and the prompt
                    // comes back.
                    for (; ex.InnerException != null; ex = ex.InnerException) { }
                    Console.WriteLine("! " + ex.GetType().Name + ": " + ex.Message);
                }
            }
            // On quit or end of input, an app still running gets Host.Deactivate; one that closed
            // itself gets nothing more.
            if (!Host.Closed) Host.Deactivate();
        }
    }

    static string Prompt()
    {
        Console.Write("> ");
        return Console.ReadLine();
    }

    static bool Run(string line)
    {
        // Splits on single spaces: rest is all after the first word and afterName all after the
        // second, both keeping their inner spaces. So "type txtName Hello world" gives words[1] =
        // "txtName" and afterName = "Hello world".
        var words = line.Split(' ');
        var rest = words.Length > 1 ? line.Substring(words[0].Length + 1) : "";
        var afterName = words.Length > 2 ? rest.Substring(words[1].Length + 1) : "";
        switch (words[0])
        {
            case "": return false;
            case "tap": User.Tap(rest); break;
            case "doubletap": User.DoubleTap(User.Find(rest)); break;
            case "hold": User.ContextMenu(User.Find(words[1]), afterName); break;
            // Commands with numbers need all their words: "drag box 10" reads words[3] past the
            // array end, and Main prints the IndexOutOfRangeException.
            case "drag": User.Drag(User.Find(words[1]), double.Parse(words[2]), double.Parse(words[3])); break;
            case "pinch": User.Pinch(User.Find(words[1]), double.Parse(words[2]), double.Parse(words[3])); break;
            case "appbar": User.AppBar(rest); break;
            case "menu": User.Menu(rest); break;
            case "type": User.Type(words[1], afterName); break;
            case "slide": User.Slide(words[1], double.Parse(words[2])); break;
            case "pick": User.Pick(words[1], afterName); break;
            // answer and photo only set what a later message box or photo chooser gets, so nothing
            // new is printed.
            case "answer": User.Answer(rest); Console.WriteLine("(the next message box that asks gets: " + rest + ")"); return false;
            case "photo": User.Photo(rest); Console.WriteLine("(the next photo picked: " + rest + ")"); return false;
            case "back": User.Back(); break;
            default: Console.WriteLine(Help); return false;
        }
        return true;
    }

    static void Print()
    {
        // A box's text lines are joined with " | ", and a box with no answer set shows Back.
        foreach (var box in Host.MessageBoxes.Skip(shownBoxes))
            Console.WriteLine("[message box] " + box.Caption + ": " + box.Text.Replace("\n", " | ") + "  [" + string.Join("] [", box.Buttons) + "] -> " + (box.Answer ?? "Back"));
        foreach (var toast in Host.Toasts.Skip(shownToasts))
            Console.WriteLine("[toast] " + toast);
        // A launched task is printed with every public property, read by reflection, as Name=value
        // pairs.
        foreach (var task in Host.Tasks.Skip(shownTasks))
            Console.WriteLine("[task] " + task.GetType().Name + " " + string.Join(", ", task.GetType().GetProperties().Select(p => p.Name + "=" + p.GetValue(task))));
        shownBoxes = Host.MessageBoxes.Count;
        shownToasts = Host.Toasts.Count;
        shownTasks = Host.Tasks.Count;
        // Once the app is closed there is no page, so the tree and bars are skipped.
        if (Host.Closed)
        {
            Console.WriteLine("== the app is closed ==");
            return;
        }
        var page = Host.Page;
        Console.WriteLine("== " + page.GetType().Name + " ==");
        // An unnamed page gets the empty path, so its unnamed children are "/0", "/1" and so on.
        Print(page, "", "  ");
        var progress = SystemTray.GetProgressIndicator(page);
        // The progress indicator and the app bar are listed only while visible.
        if (progress != null && progress.IsVisible) Console.WriteLine("  [progress] " + progress.Text);
        var bar = page.ApplicationBar;
        if (bar != null && bar.IsVisible)
        {
            Console.WriteLine("  [app bar] " + string.Join(" | ", bar.Buttons.OfType<ApplicationBarIconButton>().Select(b => b.Text)));
            Console.WriteLine("  [menu] " + string.Join(" | ", bar.MenuItems.OfType<ApplicationBarMenuItem>().Select(m => m.Text)));
        }
    }

    /// <summary>
    /// Prints one element and then its children, depth first. A collapsed element hides its whole
    /// subtree and is noted only if named. An unnamed child is named by its parent's name or path
    /// plus its index, e.g. the third child of the first child of LayoutRoot is LayoutRoot/0/2, the
    /// NAME/i/j form of the help; the index counts collapsed siblings too. An element that is
    /// unnamed and has nothing to describe is not printed, and its children keep its indent.
    /// </summary>
    static void Print(FrameworkElement element, string path, string indent)
    {
        if (element.Visibility == Visibility.Collapsed)
        {
            if (element.Name != null) Console.WriteLine(indent + element.Name + " (hidden)");
            return;
        }
        var name = element.Name ?? path;
        var line = Describe(element);
        if (line != null || element.Name != null)
        {
            Console.WriteLine(indent + name + " " + element.GetType().Name + (line ?? ""));
            indent += "  ";
        }
        var i = 0;
        foreach (var child in User.Children(element))
            Print(child, name + "/" + i++, indent);
    }

    /// <summary>
    /// Builds the text that follows an element's type: its text, then facts by kind. Null means
    /// nothing to say, but buttons and text boxes always get a line, even an empty one, so they are
    /// always listed.
    /// </summary>
    static string Describe(FrameworkElement e)
    {
        var text = User.Text(e);
        var parts = new List<string>();
        if (!string.IsNullOrEmpty(text)) parts.Add("\"" + text + "\"");
        // Children of the panel named DrawingPannel show their size, the PlaneProjection's offsets
        // as position, its Z rotation as turn, its X and Y rotations as tilt, and their opacity.
        if (e.Parent is Panel && ((Panel)e.Parent).Name == "DrawingPannel")
        {
            var p = (PlaneProjection)e.Projection;
            parts.Add(string.Format("{0:0}x{1:0} at {2:0},{3:0} turned {4:0} tilt {5:0}/{6:0} opacity {7:0.##}", e.ActualWidth, e.ActualHeight, p.GlobalOffsetX, p.GlobalOffsetY, p.RotationZ, p.RotationX, p.RotationY, e.Opacity));
        }
        if (e is Shape) parts.Add("fill " + Brush(((Shape)e).Fill));
        if (e is Panel && ((Panel)e).Background != null && e.Name == "DrawingPannel") parts.Add("background " + Brush(((Panel)e).Background));
        if (e is ToggleButton) parts.Add(((ToggleButton)e).IsChecked == true ? "[on]" : "[off]");
        if (e is Slider) parts.Add("value " + ((Slider)e).Value.ToString("0.##"));
        if (e is ColorPicker) parts.Add("colour " + ((ColorPicker)e).Color);
        if (e is SomaAdViewer) parts.Add(((SomaAdViewer)e).AdsRunning ? "ads running" : "ads stopped");
        if (e is Image && ((Image)e).Source is BitmapSource) parts.Add("picture " + ((BitmapSource)((Image)e).Source).PixelWidth + "x" + ((BitmapSource)((Image)e).Source).PixelHeight);
        if (e is Panorama) parts.Add("selected " + ((Panorama)e).SelectedIndex);
        if (e is PanoramaItem) parts.Add("header \"" + ((PanoramaItem)e).Header + "\"");
        // A list shows its count and at most its first 12 items, followed by " ..." when there are
        // more.
        if (e is ListBox) parts.Add(((ListBox)e).Items.Count + " items: " + string.Join(" ", ((ListBox)e).Items.Take(12)) + (((ListBox)e).Items.Count > 12 ? " ..." : ""));
        return parts.Count == 0 && !(e is ButtonBase || e is TextBox) ? null : " " + string.Join(", ", parts);
    }

    /// <summary>
    /// Describes a brush: a solid colour by its Color text, an image brush by its bitmap's pixel
    /// size, null as none, and any other brush by its type name.
    /// </summary>
    static string Brush(Brush brush)
    {
        if (brush is SolidColorBrush) return ((SolidColorBrush)brush).Color.ToString();
        if (brush is ImageBrush && ((ImageBrush)brush).ImageSource is BitmapSource) return "picture " + ((BitmapSource)((ImageBrush)brush).ImageSource).PixelWidth + "x" + ((BitmapSource)((ImageBrush)brush).ImageSource).PixelHeight;
        return brush == null ? "none" : brush.GetType().Name;
    }
}
