/*
 * Checks CustomScreen's undo history directly, without any page. Each SaveToHistory call records
 * one step, and RestoreHistoryItem undoes the newest step and returns true, or returns false when
 * none is left. Screen builds a three-element screen (rect a, ellipse b, text c) to act on. The
 * tests change the element list themselves around the drop calls, which only record the old
 * position.
 */
using System.Linq;
using System.Windows.Media.Imaging;
using Xunit;

namespace CustomLockScreen.Tests
{
    public class HistoryTests
    {
        private static CustomScreen Screen(out CustomElement a, out CustomElement b, out CustomElement c)
        {
            var screen = new CustomScreen();
            screen.elements.Add(a = new CustomElement(CustomElement.CustomElementType.Rect, 0, 0, 10, 10, 1, null));
            screen.elements.Add(b = new CustomElement(CustomElement.CustomElementType.Ellipse, 5, 5, 20, 20, 1, null));
            screen.elements.Add(c = new CustomElement("c", 9, 9, 100, 20, default(System.Windows.Media.Color)));
            return screen;
        }

        [Fact]
        public void AddsDeletesAndOrderChangesAreUndoneNewestFirst()
        {
            CustomElement a, b, c;
            var screen = Screen(out a, out b, out c);
            var d = new CustomElement(CustomElement.CustomElementType.Rect, 1, 1, 1, 1, 1, null);
            screen.elements.Add(d);
            // Add is recorded after the element is already in the list; delete both records and
            // removes b.
            screen.SaveToHistoryAfterAdd(d);
            screen.SaveToHistoryAndDelete(b);
            screen.SaveToHistoryBeforDropBack(c);
            screen.elements.Remove(c);
            screen.elements.Insert(0, c);
            screen.SaveToHistoryBeforDropTop(a);
            screen.elements.Remove(a);
            screen.elements.Add(a);
            Assert.Equal(new[] { c, d, a }, screen.elements);

            // Tracing the undos: drop top gives c,a,d, and drop back gives a,c,d. Undoing the
            // delete puts b back at its old index 1, giving a,b,c,d. Undoing the add removes d,
            // and then nothing is left.
            Assert.True(screen.RestoreHistoryItem());
            Assert.Equal(new[] { c, a, d }, screen.elements);
            Assert.True(screen.RestoreHistoryItem());
            Assert.Equal(new[] { a, c, d }, screen.elements);
            Assert.True(screen.RestoreHistoryItem());
            Assert.Equal(new[] { a, b, c, d }, screen.elements);
            Assert.True(screen.RestoreHistoryItem());
            Assert.Equal(new[] { a, b, c }, screen.elements);
            Assert.False(screen.RestoreHistoryItem());
        }

        [Fact]
        public void AnEditIsUndoneWithItsPictureOnlyWhenKept()
        {
            CustomElement a, b, c;
            var screen = Screen(out a, out b, out c);
            var before = new WriteableBitmap(2, 2);
            a.source = before;

            // The first save passes true, so its undo brings back the earlier bitmap. The second
            // save uses the default, so its undo restores opacity 1 but leaves the source null.
            screen.SaveToHistoryBeforEdit(a, true);
            a.left = 40;
            a.type = CustomElement.CustomElementType.Path;
            a.source = new WriteableBitmap(3, 3);
            screen.SaveToHistoryBeforEdit(a);
            a.opacity = 0.5;
            a.source = null;

            Assert.True(screen.RestoreHistoryItem());
            Assert.Equal(1, a.opacity);
            Assert.False(a.hasSource);
            Assert.True(screen.RestoreHistoryItem());
            Assert.Equal(0, a.left);
            Assert.Equal(CustomElement.CustomElementType.Rect, a.type);
            Assert.Same(before, a.source);
        }

        [Fact]
        public void EditsThatChangedNothingArePassedOver()
        {
            CustomElement a, b, c;
            var screen = Screen(out a, out b, out c);
            // Only the first save is followed by a change (top 5 to 50). The two later saves
            // change nothing, so one undo restores top 5 and a second finds nothing.
            screen.SaveToHistoryBeforEdit(b);
            b.top = 50;
            screen.SaveToHistoryBeforEdit(b);
            screen.SaveToHistoryBeforEdit(c, false);

            Assert.True(screen.RestoreHistoryItem());
            Assert.Equal(5, b.top);
            Assert.False(screen.RestoreHistoryItem());
        }
    }
}
