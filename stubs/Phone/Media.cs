// Stand-in for Silverlight's System.Windows.Media and Media.Imaging on Windows Phone 7.1: colours, brushes,
// geometry and projections hold their values (nothing is drawn); pictures are decoded and encoded for real with
// StbImageSharp / StbImageWriteSharp, and a BitmapImage made from a web address downloads it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Controls;
using PhoneStandIn;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        public override string ToString()
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }
    }

    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(0xFF, 0, 0, 0); } }
        public static Color White { get { return Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF); } }
        public static Color Transparent { get { return Color.FromArgb(0, 0xFF, 0xFF, 0xFF); } }
        public static Color LightGray { get { return Color.FromArgb(0xFF, 0xD3, 0xD3, 0xD3); } }
    }

    public class FontFamily
    {
        public FontFamily(string familyName)
        {
            Source = familyName;
        }

        public string Source { get; private set; }

        public override string ToString()
        {
            return Source;
        }
    }

    public enum Stretch { None, Fill, Uniform, UniformToFill }
    public enum SweepDirection { Counterclockwise, Clockwise }

    public abstract class Brush : DependencyObject
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush()
        {
        }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public class ImageBrush : Brush
    {
        public ImageSource ImageSource { get; set; }
        public Stretch Stretch { get; set; }
    }

    public abstract class ImageSource : DependencyObject
    {
    }

    public abstract class Projection : DependencyObject
    {
    }

    public class PlaneProjection : Projection
    {
        public double CenterOfRotationX { get; set; }
        public double CenterOfRotationY { get; set; }
        public double CenterOfRotationZ { get; set; }
        public double RotationX { get; set; }
        public double RotationY { get; set; }
        public double RotationZ { get; set; }
        public double GlobalOffsetX { get; set; }
        public double GlobalOffsetY { get; set; }
    }

    public abstract class Transform : DependencyObject
    {
    }

    public class TranslateTransform : Transform
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public abstract class Geometry : DependencyObject
    {
    }

    public class PathGeometry : Geometry
    {
        private readonly List<PathFigure> figures = new List<PathFigure>();

        public List<PathFigure> Figures
        {
            get { return figures; }
        }
    }

    public class PathFigure : DependencyObject
    {
        private readonly List<PathSegment> segments = new List<PathSegment>();

        public Point StartPoint { get; set; }
        public bool IsFilled { get; set; }
        public bool IsClosed { get; set; }

        public List<PathSegment> Segments
        {
            get { return segments; }
        }
    }

    public abstract class PathSegment : DependencyObject
    {
    }

    public class LineSegment : PathSegment
    {
        public Point Point { get; set; }
    }

    public class ArcSegment : PathSegment
    {
        public Point Point { get; set; }
        public Size Size { get; set; }
        public SweepDirection SweepDirection { get; set; }
        public bool IsLargeArc { get; set; }
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        internal int[] pixels = new int[0];

        public int PixelWidth { get; private set; }
        public int PixelHeight { get; private set; }

        /// <summary>
        /// Decodes a JPEG or PNG picture; anything else throws.
        /// </summary>
        public void SetSource(Stream streamSource)
        {
            var image = StbImageSharp.ImageResult.FromStream(streamSource, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            var data = image.Data;
            var argb = new int[image.Width * image.Height];
            for (var i = 0; i < argb.Length; i++)
                argb[i] = (data[4 * i + 3] << 24) | (data[4 * i] << 16) | (data[4 * i + 1] << 8) | data[4 * i + 2];
            SetPixels(image.Width, image.Height, argb);
        }

        internal void SetPixels(int width, int height, int[] argb)
        {
            PixelWidth = width;
            PixelHeight = height;
            pixels = argb;
        }
    }

    public sealed class BitmapImage : BitmapSource
    {
        private readonly List<Image> images = new List<Image>();
        private Exception failure;
        private bool opened;

        public BitmapImage()
        {
        }

        /// <summary>
        /// A web address is downloaded in the background; the Images showing the picture then raise ImageOpened,
        /// or ImageFailed when it can't be had.
        /// </summary>
        public BitmapImage(Uri uriSource)
        {
            // The BitmapImage itself has no ImageOpened, ImageFailed or DownloadProgress event,
            // where Silverlight's BitmapImage raises them; only the Images that watch it hear the
            // outcome.
            Host.BeginWork();
            Task.Run(async () =>
            {
                byte[] data = null;
                Exception error = null;
                try
                {
                    using (var client = new HttpClient())
                        data = await client.GetByteArrayAsync(uriSource);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                Host.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        if (error == null) SetSource(new MemoryStream(data));
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    failure = error;
                    opened = true;
                    foreach (var image in images.ToList()) Report(image);
                    Host.EndWork();
                });
            });
        }

        internal void Watch(Image image)
        {
            images.Add(image);
            if (opened) Host.Dispatcher.BeginInvoke(() => Report(image));
        }

        private void Report(Image image)
        {
            if (image.Source != this) return;
            if (failure == null) image.RaiseImageOpened();
            else image.RaiseImageFailed(failure);
        }
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            SetPixels(pixelWidth, pixelHeight, new int[pixelWidth * pixelHeight]);
        }

        public WriteableBitmap(BitmapSource source)
        {
            SetPixels(source.PixelWidth, source.PixelHeight, (int[])source.pixels.Clone());
        }

        /// <summary>
        /// Rendering is not rebuilt: the picture of an element is a blank one of its size.
        /// </summary>
        public WriteableBitmap(UIElement element, Transform transform)
            : this((int)element.RenderSize.Width, (int)element.RenderSize.Height)
        {
        }

        public int[] Pixels
        {
            get { return pixels; }
        }

        /// <summary>
        /// Draws an Image's picture, at the Image's size, moved by a TranslateTransform; other elements draw nothing.
        /// </summary>
        public void Render(UIElement element, Transform transform)
        {
            var image = element as Image;
            var source = image == null ? null : image.Source as BitmapSource;
            if (source == null || source.PixelWidth == 0) return;
            var move = transform as TranslateTransform ?? new TranslateTransform();
            var width = double.IsNaN(image.Width) ? source.PixelWidth : image.Width;
            var height = double.IsNaN(image.Height) ? source.PixelHeight : image.Height;
            for (var y = 0; y < PixelHeight; y++)
                for (var x = 0; x < PixelWidth; x++)
                {
                    // Each target pixel takes the nearest source pixel and overwrites what was
                    // there, so alpha is copied, not blended, and any transform but a
                    // TranslateTransform counts as no move, where Silverlight applies the whole
                    // transform and blends; e.g. an Image 100 wide over a source 200 pixels wide,
                    // moved by X 10, gives target x 60 the value u 0.5, so source column 100.
                    var u = (x - move.X) / width;
                    var v = (y - move.Y) / height;
                    if (u >= 0 && u < 1 && v >= 0 && v < 1)
                        pixels[y * PixelWidth + x] = source.pixels[(int)(v * source.PixelHeight) * source.PixelWidth + (int)(u * source.PixelWidth)];
                }
        }

        public void Invalidate()
        {
            // the pixels are already where Render put them; nothing is on a screen to redraw
        }
    }

    public static class Extensions
    {
        /// <summary>
        /// Encodes the bitmap, scaled to the target size, as a JPEG.
        /// </summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            var rgba = new byte[targetWidth * targetHeight * 4];
            for (var y = 0; y < targetHeight; y++)
                for (var x = 0; x < targetWidth; x++)
                {
                    var p = bitmap.Pixels[(y * bitmap.PixelHeight / targetHeight) * bitmap.PixelWidth + x * bitmap.PixelWidth / targetWidth];
                    var i = 4 * (y * targetWidth + x);
                    rgba[i] = (byte)(p >> 16);
                    rgba[i + 1] = (byte)(p >> 8);
                    rgba[i + 2] = (byte)p;
                    rgba[i + 3] = 0xFF;
                }
            new StbImageWriteSharp.ImageWriter().WriteJpg(rgba, targetWidth, targetHeight, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, targetStream, quality);
        }
    }
}
