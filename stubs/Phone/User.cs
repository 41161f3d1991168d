// Stand-in for the user's fingers on the phone: taps, gestures (with the manipulation events and matching touch
// frames a real screen reports), typing, sliders, pickers, the app bar, context menus, the Back key, answers to
// message boxes and the photos picked. Each action ends with the app settled (Host.Settle).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace PhoneStandIn
{
    public static class User
    {
        /// <summary>
        /// An element of the page: by x:Name, by "NAME/i/j" (the i-th child of the named element, then its j-th
        /// child), or by the text it shows (only what is shown: nothing inside a collapsed element).
        /// </summary>
        public static FrameworkElement Find(string nameOrText)
        {
            var parts = nameOrText.Split('/');
            var found = Host.Page.FindName(parts[0]) as FrameworkElement ?? Walk(Host.Page, true).FirstOrDefault(e => Text(e) == parts[0]);
            for (var i = 1; found != null && i < parts.Length; i++)
                found = found.LogicalChildren.ElementAtOrDefault(int.Parse(parts[i], CultureInfo.InvariantCulture));
            if (found == null)
                throw new ArgumentException("Nothing on the page is " + nameOrText);
            return found;
        }

        /// <summary>
        /// The elements an element holds.
        /// </summary>
        public static IEnumerable<FrameworkElement> Children(FrameworkElement element)
        {
            return element.LogicalChildren;
        }

        /// <summary>
        /// The elements of a tree, depth first; when shownOnly, none that is or lies inside a collapsed one.
        /// </summary>
        public static IEnumerable<FrameworkElement> Walk(FrameworkElement root, bool shownOnly = false)
        {
            if (shownOnly && root.Visibility != Visibility.Visible)
                yield break;
            yield return root;
            foreach (var child in root.LogicalChildren)
                foreach (var e in Walk(child, shownOnly))
                    yield return e;
        }

        /// <summary>
        /// The text an element shows, if any.
        /// </summary>
        public static string Text(FrameworkElement e)
        {
            if (e is TextBlock) return ((TextBlock)e).Text;
            if (e is TextBox) return ((TextBox)e).Text;
            if (e is ContentControl)
            {
                var content = ((ContentControl)e).Content;
                return content is TextBlock ? ((TextBlock)content).Text : content as string;
            }
            return null;
        }

        public static void Tap(string nameOrText)
        {
            Tap(Find(nameOrText));
        }

        /// <summary>
        /// A tap: a button clicks, a toggle or check box changes; a panorama's tap goes to the picture in view;
        /// anything else gets the touch, its manipulation events and Tap.
        /// </summary>
        public static void Tap(UIElement element)
        {
            var panorama = element as Panorama;
            if (panorama != null)
                element = ((ContentControl)panorama.SelectedItem).Content as UIElement;
            if (!element.OnUserTap())
                Touch(element, () => { }, true);
            Host.Settle();
        }

        public static void DoubleTap(UIElement element)
        {
            Touch(element, () => { }, true);
            element.RaiseDoubleTap();
            Host.Settle();
        }

        /// <summary>
        /// Holds the element, which opens its context menu, and taps the menu item with that header.
        /// </summary>
        public static void ContextMenu(UIElement element, string header)
        {
            // No menu ever opens: the item's Click is raised straight after the hold.
            Touch(element, element.RaiseHold, false);
            var item = ContextMenuService.GetContextMenu(element).Items.OfType<MenuItem>().First(m => (m.Header as string) == header);
            item.RaiseClick();
            Host.Settle();
        }

        public static void AppBar(string text)
        {
            Host.Page.ApplicationBar.Buttons.OfType<ApplicationBarIconButton>().First(b => b.Text == text).RaiseClick();
            Host.Settle();
        }

        public static void Menu(string text)
        {
            Host.Page.ApplicationBar.MenuItems.OfType<ApplicationBarMenuItem>().First(m => m.Text == text).RaiseClick();
            Host.Settle();
        }

        /// <summary>
        /// Types into a text box: it gets the focus, its Text, then TextInput.
        /// </summary>
        public static void Type(string name, string text)
        {
            var box = (TextBox)Find(name);
            box.Focus();
            // The whole text is set at once, then one TextInput is raised, not one per key as real
            // typing gives.
            box.Text = text;
            box.RaiseTextInput(text);
            Host.Settle();
        }

        public static void Slide(string name, double value)
        {
            ((Slider)Find(name)).Value = value;
            Host.Settle();
        }

        /// <summary>
        /// Picks in a list box (an item by its text or index), a panorama (an item by index) or a colour picker
        /// (a colour as AARRGGBB or RRGGBB).
        /// </summary>
        public static void Pick(string name, string choice)
        {
            var element = Find(name);
            if (element is ColorPicker)
            {
                var hex = choice.TrimStart('#');
                var n = uint.Parse(hex.Length == 6 ? "FF" + hex : hex, NumberStyles.HexNumber);
                ((ColorPicker)element).Color = Color.FromArgb((byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n);
            }
            else if (element is Panorama)
            {
                ((Panorama)element).SelectedIndex = int.Parse(choice, CultureInfo.InvariantCulture);
            }
            else
            {
                var list = (ListBox)element;
                var index = list.Items.Select(i => i.ToString()).ToList().IndexOf(choice);
                list.SelectedIndex = index >= 0 ? index : int.Parse(choice, CultureInfo.InvariantCulture);
            }
            Host.Settle();
        }

        /// <summary>
        /// One finger down on the element's centre, moved by (dx, dy) in four steps, and lifted.
        /// </summary>
        public static void Drag(UIElement element, double dx, double dy)
        {
            var start = Centre(element);
            Gesture(element, i => new[] { new Point(start.X + dx * i / 4, start.Y + dy * i / 4) }, new Point(0, 0));
        }

        /// <summary>
        /// Two fingers on the element, their distance scaled by scale and turned by degrees (clockwise) in four steps.
        /// </summary>
        public static void Pinch(UIElement element, double scale, double degrees)
        {
            var c = Centre(element);
            Func<int, Point[]> fingers = i =>
            {
                var s = 1 + (scale - 1) * i / 4;
                var a = (30 + degrees * i / 4) * Math.PI / 180;
                var d = new Point(40 * s * Math.Cos(a), 40 * s * Math.Sin(a));
                return new[] { new Point(c.X - d.X, c.Y - d.Y), new Point(c.X + d.X, c.Y + d.Y) };
            };
            // Each of the four deltas scales by the fourth root, so together they make the whole
            // scale; for a scale of 2, each step is about 1.19.
            Gesture(element, fingers, new Point(Math.Pow(scale, 0.25), Math.Pow(scale, 0.25)));
        }

        public static void Back()
        {
            Host.Back();
            Host.Settle();
        }

        /// <summary>
        /// The button the user will press in the next message box that asks.
        /// </summary>
        public static void Answer(string button)
        {
            Host.Answers.Enqueue(button);
        }

        /// <summary>
        /// The picture file the user will pick in the next photo chooser.
        /// </summary>
        public static void Photo(string file)
        {
            Host.Photos.Enqueue(file);
        }

        /// <summary>
        /// Where an element's top left corner is on the screen (margins and projection offsets, no layout).
        /// </summary>
        internal static Point Origin(UIElement element)
        {
            double x = 0, y = 0;
            for (var e = element as FrameworkElement; e != null; e = e.Parent as FrameworkElement)
            {
                x += e.Margin.Left;
                y += e.Margin.Top;
                var projection = e.Projection as PlaneProjection;
                if (projection != null)
                {
                    x += projection.GlobalOffsetX;
                    y += projection.GlobalOffsetY;
                }
            }
            return new Point(x, y);
        }

        private static Point Centre(UIElement element)
        {
            var origin = Origin(element);
            return new Point(origin.X + element.RenderSize.Width / 2, origin.Y + element.RenderSize.Height / 2);
        }

        /// <summary>
        /// A touch without moving: finger down, manipulation started, what happens while it is held, finger up,
        /// manipulation completed, and the tap.
        /// </summary>
        private static void Touch(UIElement element, Action whileHeld, bool tap)
        {
            var at = new[] { Centre(element) };
            System.Windows.Input.Touch.Report(at);
            element.RaiseManipulationStarted(new ManipulationStartedEventArgs { ManipulationOrigin = Relative(element, at[0]), OriginalSource = element });
            whileHeld();
            System.Windows.Input.Touch.Report(at);
            element.RaiseManipulationCompleted(new ManipulationCompletedEventArgs { OriginalSource = element });
            if (tap) element.RaiseTap();
        }

        private static void Gesture(UIElement element, Func<int, Point[]> fingers, Point stepScale)
        {
            var first = fingers(0);
            System.Windows.Input.Touch.Report(first.Take(1).ToList());
            var started = new ManipulationStartedEventArgs { ManipulationOrigin = Relative(element, first[0]), OriginalSource = element };
            element.RaiseManipulationStarted(started);
            System.Windows.Input.Touch.Report(first);
            for (var i = 1; i <= 4 && !started.Completed; i++)
            {
                var before = fingers(i - 1);
                var now = fingers(i);
                System.Windows.Input.Touch.Report(now);
                element.RaiseManipulationDelta(new ManipulationDeltaEventArgs
                {
                    ManipulationOrigin = Relative(element, now[0]),
                    DeltaManipulation = new ManipulationDelta { Translation = now.Length == 1 ? new Point(now[0].X - before[0].X, now[0].Y - before[0].Y) : new Point(), Scale = stepScale },
                    OriginalSource = element
                });
            }
            System.Windows.Input.Touch.Report(fingers(4));
            element.RaiseManipulationCompleted(new ManipulationCompletedEventArgs { OriginalSource = element });
            Host.Settle();
        }

        private static Point Relative(UIElement element, Point screen)
        {
            var origin = Origin(element);
            return new Point(screen.X - origin.X, screen.Y - origin.Y);
        }
    }
}
