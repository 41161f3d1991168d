// Stand-in for Coding4Fun.Phone.Controls: the colour picker holds the colour the user picks
// (PhoneStandIn.User.Pick), and a toast prompt shown is recorded for the screen (PhoneStandIn.Host.Toasts).
using System.Windows.Controls;
using System.Windows.Media;
using PhoneStandIn;

namespace Coding4Fun.Phone.Controls
{
    public class ColorPicker : Control
    {
        public Color Color { get; set; }
    }

    public class ToastPrompt : Control
    {
        public string Title { get; set; }

        public void Show()
        {
            // Only records the title, where the real prompt shows a popup on screen.
            Host.Toasts.Add(Title);
        }
    }
}
