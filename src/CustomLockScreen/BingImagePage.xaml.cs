/*
 * Lets the user frame a picked web image inside a crop rectangle shaped like the target lock
 * screen, then use the cropped part as that screen's background, use the whole image as its frame,
 * or save it to the media library. The search page sets ImageUrl and TargetScreen before
 * OnNavigatedTo runs. OnNavigatedTo starts the download and sizes the crop rectangle. OnOpened
 * scales the loaded picture to cover it, and the manipulation and touch handlers then pan and
 * pinch the picture while keeping the rectangle covered. OnUseAsBackground maps the rectangle back
 * to source pixels, and the isSelected flag tells the search page to step back as well.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework.Media;
using Microsoft.Phone.Shell;
using System.Windows.Media.Imaging;
using Tools;
using System.Windows.Navigation;
using FlurryWP7SDK.Models;

namespace CustomLockScreen
{
    public partial class BingImagePage : PhoneApplicationPage
    {
        /// <summary>
        /// Guards OnFailed so the failure message and the back navigation happen at most once per
        /// page instance.
        /// </summary>
        private bool isFail = false;
        /// <summary>
        /// Set once an image has been applied to a screen; OnNavigatedFrom passes it on to the
        /// search page being returned to.
        /// </summary>
        private bool isSelected = false;
        private BitmapSource loadedSrc;
        public BingImagePage()
        {
            InitializeComponent();
            BuildApplicationBar();
        }

        /// <summary>
        /// The bar starts hidden, and OnOpened shows it, so neither button can act before the
        /// picture has pixel sizes to work with.
        /// </summary>
        private void BuildApplicationBar()
        {
            ApplicationBar = new ApplicationBar();
            ApplicationBar.IsVisible = false;
            ApplicationBar.Opacity = 0.5;
            ApplicationBar.IsMenuEnabled = true;

            ApplicationBarIconButton appBarButton = new ApplicationBarIconButton(new Uri("/Images/appbar.check.rest.png", UriKind.Relative));
            appBarButton.Text = AppResources.BAR_usethis;
            appBarButton.Click += (OnUseAsBackground);
            ApplicationBar.Buttons.Add(appBarButton);

            appBarButton = new ApplicationBarIconButton(new Uri("/Images/appbar.save.rest.png", UriKind.Relative));
            appBarButton.Text = AppResources.BAR_save;
            appBarButton.Click += (OnSaveInGallery);
            ApplicationBar.Buttons.Add(appBarButton);
        }

        /// <summary>
        /// Absolute URL of the full-size image, assigned by BingImageSearchPage.OnNavigatedFrom
        /// just before this page's OnNavigatedTo; it must parse as an absolute Uri.
        /// </summary>
        public string ImageUrl { get; set; }
        /// <summary>
        /// Index into App.screens; OnNavigatedTo indexes the list with it directly, while
        /// OnUseAsBackground checks its range first.
        /// </summary>
        public int TargetScreen { get; set; }

        protected CustomScreen _screen;
        /// <summary>
        /// True when the query string has a "frame" key; the image is then used whole as a frame
        /// instead of being cropped.
        /// </summary>
        protected bool isForFrame = false;
        protected override void OnNavigatedTo(NavigationEventArgs args)
        {
            FlurryWP7SDK.Api.LogPageView();
            var linkData = NavigationContext.QueryString;
            if (linkData.ContainsKey("frame"))
            {
                isForFrame = true;
            }

            // With no URL nothing is loaded, so no progress indicator is shown and OnOpened never
            // shows the application bar.
            if (ImageUrl != null)
            {
                var imageUri = new Uri(ImageUrl);
                var image = new BitmapImage(imageUri);
                imgContent.Source = image;

                var prgLoading = new ProgressIndicator() { IsVisible = true, IsIndeterminate = true, Text = AppResources.BINGIMAGE_loading };
                SystemTray.SetProgressIndicator(this, prgLoading);
            }

            // Touch.FrameReported is a static event, so the page stays subscribed across the app
            // until OnNavigatedFrom removes the handler; it supplies the two-finger distance that
            // the pinch zoom uses.
            System.Windows.Input.Touch.FrameReported += new System.Windows.Input.TouchFrameEventHandler(Touch_FrameReported);
            _screen = App.screens[TargetScreen];

            // The crop rectangle takes the screen's aspect ratio at full display width, and falls
            // back to full height if that is too tall. For example, on a 480x800 display a
            // 1080x1920 screen gives 480*1920/1080 = 853.3 > 800, so it becomes 800 high and
            // 800*1080/1920 = 450 wide.
            cropBorder.Width = Application.Current.RootVisual.RenderSize.Width;
            cropBorder.Height = Application.Current.RootVisual.RenderSize.Width * _screen.height / _screen.width;
            if (cropBorder.Height > Application.Current.RootVisual.RenderSize.Height)
            {
                cropBorder.Height = Application.Current.RootVisual.RenderSize.Height;
                cropBorder.Width = Application.Current.RootVisual.RenderSize.Height * _screen.width / _screen.height;
            }

            if (isForFrame)
            {
                imgOverlay.Visibility = System.Windows.Visibility.Collapsed;
            }
            base.OnNavigatedTo(args);
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Remove the event handler
            System.Windows.Input.Touch.FrameReported -= new System.Windows.Input.TouchFrameEventHandler(Touch_FrameReported);

            // Replaces the tray indicator with a hidden one so a loading spinner does not stay on
            // screen after leaving.
            var prgLoading = new ProgressIndicator() { IsVisible = false };
            SystemTray.SetProgressIndicator(this, prgLoading);

            // Flags the search page so that its OnNavigatedTo immediately goes back too, returning
            // the user past the search results once an image has been applied.
            if (e.Content is BingImageSearchPage && isSelected)
            {
                (e.Content as BingImageSearchPage).isSelectedForBackground = true;
            }

            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Load-failure handler: hides the spinner, then (only on the first call) logs the event,
        /// tells the user and tries to leave; a failing GoBack is swallowed so the page just stays
        /// open.
        /// </summary>
        void OnFailed(object sender, ExceptionRoutedEventArgs e)
        {
            var prgLoading = new ProgressIndicator() { IsVisible = false };
            SystemTray.SetProgressIndicator(this, prgLoading);
            if (isFail == false)
            {
                FlurryWP7SDK.Api.LogEvent("BING_LOAD_FAIL");
                isFail = true;
                MessageBox.Show(AppResources.BINGIMAGE_load_ex, AppResources.BINGIMAGE_load_exCAP, MessageBoxButton.OK);
                try { NavigationService.GoBack(); }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Load-success handler: hides the spinner, sizes and centres the picture, then enables the
        /// application bar.
        /// </summary>
        void OnOpened(object sender, RoutedEventArgs e)
        {
            var prgLoading = new ProgressIndicator() { IsVisible = false };
            SystemTray.SetProgressIndicator(this, prgLoading);

            // The picture covers the crop frame, in its middle
            var src = imgContent.Source as BitmapSource;
            // Takes the larger of the two ratios so the picture covers the rectangle on both axes.
            // For example, a 480x800 rectangle and a 1366x768 picture give max(0.351, 1.042) =
            // 1.042, so the picture is 1423x800 and overflows sideways.
            double koef = Math.Max(cropBorder.Width / src.PixelWidth, cropBorder.Height / src.PixelHeight);
            imgContent.Width = src.PixelWidth * koef;
            imgContent.Height = src.PixelHeight * koef;
            // Centres the picture in the grid; an overflowing side gives a negative margin, which
            // places the overflow equally on both sides.
            imgContent.Margin = new Thickness((gridContent.ActualWidth - imgContent.Width) / 2, (gridContent.ActualHeight - imgContent.Height) / 2, 0, 0);
            ApplicationBar.IsVisible = true;
        }

        /// <summary>
        /// Shared reference colour for MakeTransparent; OnUseAsBackground also stores it on the
        /// screen as its frame transparency colour.
        /// </summary>
        static private System.Windows.Media.Color replacedColor;
        /// <summary>
        /// Pixel mapper that turns the reference colour and its near neighbours transparent. The x
        /// and y arguments are not read.
        /// </summary>
        private static System.Windows.Media.Color MakeTransparent(int x, int y, System.Windows.Media.Color color)
        {
            if (color.Equals(replacedColor))
            {
                return Colors.Transparent;
            }

            // Near means a Euclidean RGB distance under 10, with alpha ignored here. For example,
            // (200,200,200) against (205,205,205) gives sqrt(75) ≈ 8.7, which becomes transparent.
            if (Math.Sqrt(Math.Pow(replacedColor.R - color.R, 2) + Math.Pow(replacedColor.G - color.G, 2) + Math.Pow(replacedColor.B - color.B, 2)) < 10)
            {
                return Colors.Transparent;
            }
            return color;
        }

        private void OnUseAsBackground(object sender, EventArgs e)
        {
            // If the index is out of range, nothing is applied and isSelected stays false, so only
            // this page goes back.
            if(TargetScreen >= 0 && TargetScreen < App.screens.Count)
            {
                FlurryWP7SDK.Api.LogEvent("USE_BING");
                var screen = App.screens[TargetScreen];
                if (isForFrame == false)
                {
                    double sizeY = cropBorder.Height;
                    double sizeX = cropBorder.Width;
                    // Distance from the picture's top-left corner to the crop rectangle's top-left
                    // corner, in display units; the clamping in OnManipulationDelta keeps both
                    // values zero or positive.
                    double offsetY = (gridContent.ActualHeight - sizeY) / 2 - imgContent.Margin.Top;
                    double offsetX = (gridContent.ActualWidth - sizeX) / 2 - imgContent.Margin.Left;

                    int pictWidth = (imgContent.Source as BitmapSource).PixelWidth;
                    int pictHeight = (imgContent.Source as BitmapSource).PixelHeight;

                    double width = imgContent.Width;

                    // Display units per source pixel; width/height scaling is uniform, so width
                    // alone gives the factor.
                    double koef = width / pictWidth;

                    // Converts the crop rectangle into source pixels. For example, with koef 0.5 a
                    // 100-unit offset and a 480-unit width become 200 and 960 pixels.
                    double cropShiftX = offsetX / koef;
                    double cropShiftY = offsetY / koef;
                    double newWidth = sizeX / koef;
                    double newHeight = sizeY / koef;

                    // Renders the picture at its native pixel size and shifts it by the negative
                    // crop offset, so that the target bitmap, sized to the crop in pixels,
                    // receives exactly the cropped region.
                    Image img = new Image { Source = imgContent.Source, Width = pictWidth, Height = pictHeight };
                    // Create a WriteableBitmap from the image
                    WriteableBitmap tileImage = new WriteableBitmap((int)newWidth, (int)newHeight);
                    tileImage.Render(img, new TranslateTransform { X = -cropShiftX, Y = -cropShiftY });
                    tileImage.Invalidate();

                    // Stores a copy made by ToolsImage.CopyWriteableBitmap and drops the render
                    // target reference.
                    screen.background = (Tools.ToolsImage.CopyWriteableBitmap(tileImage));
                    tileImage = null;
                }
                else
                {
                    // Frame mode ignores the crop and keeps the whole source, together with the
                    // current replacement colour.
                    screen.frameTransparentColor = replacedColor;
                    screen.frame = (imgContent.Source as BitmapSource);
                }
                isSelected = true;
            }
            // Returns in every case, also when the index was out of range; navigation exceptions
            // are ignored.
            try { NavigationService.GoBack(); }
            catch (Exception) { }

        }

        /// <summary>
        /// Re-encodes the displayed source at its full pixel size and saves it to the phone's
        /// picture library; any failure is logged and reported in a message box, not thrown.
        /// </summary>
        private void OnSaveInGallery(object sender, EventArgs e)
        {
            try
            {
                var wb = new WriteableBitmap((imgContent.Source as BitmapSource));
                var stream = new MemoryStream();
                // The last two arguments are orientation 0 and JPEG quality 100.
                wb.SaveJpeg(stream, wb.PixelWidth, wb.PixelHeight, 0, 100);
                // Rewinds the stream that SaveJpeg just wrote, so SavePicture reads it from the
                // start.
                stream.Position = 0;

                var lib = new MediaLibrary();
                lib.SavePicture("BingSearchResult", stream);
                FlurryWP7SDK.Api.LogEvent("SAVE_BING");
                MessageBox.Show(AppResources.BINGIMAGE_save_ok, AppResources.BINGIMAGE_save_okCAP, MessageBoxButton.OK);
            }
            catch (Exception ex)
            {
                FlurryWP7SDK.Api.LogError("SAVE_BING_EX", ex);
                MessageBox.Show(AppResources.BINGIMAGE_save_ex, AppResources.BINGIMAGE_save_exCAP, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Pinch ratio from Touch_FrameReported, applied to the size captured at manipulation
        /// start; 1 means no zoom.
        /// </summary>
        protected double zoomKoef = 1;
        /// <summary>
        /// Picture size captured in OnManipulationStarted; zoomKoef multiplies it, so the zoom does
        /// not compound delta by delta.
        /// </summary>
        protected double widthAtStart;
        protected double heightAtStart;
        /// <summary>
        /// Manhattan distance between the two fingers when the pinch began.
        /// </summary>
        protected double sAtStart;
        protected bool isZoomIsStarted = false;

        /// <summary>
        /// Tracks two-finger distance. The first two-point frame records the baseline, and each
        /// later one sets zoomKoef to the current/baseline ratio. For example, 200 then 300 gives
        /// 1.5.
        /// </summary>
        private void Touch_FrameReported(object sender, TouchFrameEventArgs e)
        {
            var touchPoints = e.GetTouchPoints(imgContent);
            if (touchPoints.Count == 2)
            {
                if (!isZoomIsStarted)
                {
                    sAtStart = Math.Abs(touchPoints[0].Position.X - touchPoints[1].Position.X) + Math.Abs(touchPoints[0].Position.Y - touchPoints[1].Position.Y);
                    isZoomIsStarted = true;
                    zoomKoef = 1;
                }
                else
                {
                    var s = Math.Abs(touchPoints[0].Position.X - touchPoints[1].Position.X) + Math.Abs(touchPoints[0].Position.Y - touchPoints[1].Position.Y);
                    zoomKoef = s / sAtStart;
                }
            }
        }

        protected Point lastManipulationPoint;
        /// <summary>
        /// Captures the starting size and clears the pinch state so that each gesture measures a
        /// fresh baseline.
        /// </summary>
        private void OnManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            widthAtStart = imgContent.Width;
            heightAtStart = imgContent.Height;
            isZoomIsStarted = false;
            lastManipulationPoint = e.ManipulationOrigin;
        }

        /// <summary>
        /// Applies a pan or pinch step to the picture's margin and size, then clamps the result so
        /// the crop rectangle stays fully covered.
        /// </summary>
        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            var offsetX = imgContent.Margin.Left;
            var offsetY = imgContent.Margin.Top;

            // maxX/maxY are the crop size; minX/minY are its left and top edges within the grid.
            double maxY = cropBorder.Height;
            double minY = (gridContent.ActualHeight - maxY) / 2;

            double maxX = cropBorder.Width;
            double minX = (gridContent.ActualWidth - maxX) / 2;

            // The zoom path runs when the delta carries a positive X scale, or a positive Y scale
            // while a pinch ratio is active; otherwise the translation is added as a pan.
            if (e.DeltaManipulation.Scale.X > 0 || (e.DeltaManipulation.Scale.Y > 0 && zoomKoef != 1))
            {
                try
                {
                    var prevWidth = imgContent.Width;
                    var prevHeight = imgContent.Height;

                    var w = widthAtStart * zoomKoef;
                    var h = heightAtStart * zoomKoef;

                    // A picture that would be shorter or narrower than the rectangle is reset to
                    // the smallest size that still covers it, keeping the source aspect ratio; the
                    // second height check catches a width fix that leaves it too short.
                    if (h < maxY)
                    {
                        h = maxY;
                        w = ((imgContent.Source as BitmapSource).PixelWidth * maxY / (imgContent.Source as BitmapSource).PixelHeight);
                    }
                    if (w < maxX)
                    {
                        w = maxX;
                        h = ((imgContent.Source as BitmapSource).PixelHeight * maxX / (imgContent.Source as BitmapSource).PixelWidth);
                        if (h < maxY)
                        {
                            h = maxY;
                            w = ((imgContent.Source as BitmapSource).PixelWidth * maxY / (imgContent.Source as BitmapSource).PixelHeight);
                        }
                    }

                    // Sizes of 4000 or more are rejected and the previous size is kept.
                    if (w < 4000 && h < 4000)
                    {
                        imgContent.Width = w;
                        imgContent.Height = h;
                    }
                    var tapX = e.ManipulationOrigin.X;
                    var tapY = e.ManipulationOrigin.Y;

                    // Keeps the point under the gesture origin fixed. For example, going from 500
                    // to 600 wide with the origin at x=100 moves that point to 120, so the left
                    // margin drops by 20.
                    double x1 = ((tapX * imgContent.Width) / prevWidth);
                    double y1 = ((tapY * imgContent.Height) / prevHeight);
                    double deltaX = x1 - tapX;
                    double deltaY = y1 - tapY;
                    offsetX -= deltaX;
                    offsetY -= deltaY;
                }
                catch (Exception ex)
                {
                    FlurryWP7SDK.Api.LogError("BING_IMAGE_RESIZE_EX", ex);
                }
            }
            else
            {
                offsetX += e.DeltaManipulation.Translation.X;
                offsetY += e.DeltaManipulation.Translation.Y;
            }

            // The picture's left/top edge may not pass inside the rectangle's left/top edge.
            var boundX = minX;
            if (offsetX > boundX)
            {
                offsetX = boundX;
            }

            var boundY = minY;
            if (offsetY > boundY)
            {
                offsetY = boundY;
            }

            // The right/bottom edge may not fall short of the rectangle's far edge; these checks
            // run last, so they override the first pair when both apply.
            var boundXOtherSide = maxX + minX;
            if (offsetX + imgContent.Width < boundXOtherSide)
            {
                offsetX = boundXOtherSide - imgContent.Width;
            }

            var boundYOtherSide = maxY + minY;
            if (offsetY + imgContent.Height < boundYOtherSide)
            {
                offsetY = boundYOtherSide - imgContent.Height;
            }

            try
            {
                imgContent.Margin = new Thickness(offsetX, offsetY, 0, 0);
            }
            catch (Exception ex)
            {
                FlurryWP7SDK.Api.LogError("BING_IMAGE_MOVE_EX", ex);
            }
        }

        /// <summary>
        /// Resets the pinch so the next gesture does not reuse an old ratio.
        /// </summary>
        private void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            isZoomIsStarted = false;
            zoomKoef = 1;
        }

    }
}
