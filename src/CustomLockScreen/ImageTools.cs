/*
 * Returns a new WriteableBitmap of the source's pixel size, holding a copy of the source's Pixels
 * array.
 */
using System.Windows.Media.Imaging;

namespace Tools
{
    public class ToolsImage
    {
        public static WriteableBitmap CopyWriteableBitmap(WriteableBitmap source)
        {
            WriteableBitmap copy = new WriteableBitmap(source.PixelWidth, source.PixelHeight);
            source.Pixels.CopyTo(copy.Pixels, 0);
            return copy;
        }
    }
}
