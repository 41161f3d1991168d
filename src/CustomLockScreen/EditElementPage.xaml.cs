/*
 * Edits one element of a lock screen, including its shape, solid colour or photo fill, size and
 * border, and writes the result back into the shared App.screens model. On the first
 * OnNavigatedTo, the Screen and Element query values pick the element. UpdateElement then builds a
 * preview Shape in the Shape panel, and the later handlers change only that preview. Sizes are
 * stored in screen pixels and shown in page units, converted by the ratio of _screen.width to the
 * root visual's rendered width. OnCommit copies the preview back to the element and goes back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Tasks;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Linq;

namespace CustomLockScreen
{
    public partial class EditElementPage : PhoneApplicationPage, ColorPickerPage.IColorPickerResult, ShapePickerPage.IShapePickerResult
    {
        /// <summary>
        /// This is the preview shape. It is replaced rather than changed when the shape kind
        /// changes, so handlers must read the field again each time.
        /// </summary>
        private System.Windows.Shapes.Shape _element;
        /// <summary>
        /// OnCommit stores this shape kind as pathtype.
        /// </summary>
        private ShapeTools.ShapeType _selectedShapeType;
        
        private CameraCaptureTask camera = new CameraCaptureTask();
        private PhoneApplicationService appService = PhoneApplicationService.Current;
        private PhotoChooserTask photoChooser = new PhotoChooserTask();
        
        /// <summary>
        /// OnNavigatedTo runs again each time a picker page, the camera or the photo chooser
        /// returns here. This flag stops the element from being reloaded then, which would rebuild
        /// the preview and lose unsaved edits.
        /// </summary>
        bool _isfirst = true;
        // Constructor
        public EditElementPage()
        {
            InitializeComponent();
            BuildApplicationBar();
            camera.Completed += new EventHandler<PhotoResult>(OnCameraCaptureTaskCompleted);
            photoChooser.Completed += new EventHandler<PhotoResult>(OnPhotoChooserCompleted);
        }

        CustomScreen _screen;
        CustomElement _elementObject;
        /// <summary>
        /// These buttons are kept so that UpdateElement and the photo handlers can change their
        /// icon and label after the bar is built.
        /// </summary>
        private ApplicationBarIconButton appbarbtnShape;
        private ApplicationBarIconButton appbarbtnPhoto;

        private void BuildApplicationBar()
        {
            ApplicationBar = new ApplicationBar();
            ApplicationBarIconButton btn = new ApplicationBarIconButton(new Uri("/Images/appbar.check.rest.png", UriKind.Relative));
            btn.Text = AppResources.BAR_commit;
            btn.Click += OnCommit;
            ApplicationBar.Buttons.Add(btn);

            appbarbtnPhoto = new ApplicationBarIconButton(new Uri("/Images/appbar.feature.camera.rest.png", UriKind.Relative));
            appbarbtnPhoto.Text = AppResources.BAR_addphoto;
            appbarbtnPhoto.Click += OnOpen;
            ApplicationBar.Buttons.Add(appbarbtnPhoto);

            
            btn = new ApplicationBarIconButton(new Uri("/Images/appbar.ellipse.png", UriKind.Relative));
            btn.Text = AppResources.BAR_shape;
            btn.Click += OnPath;
            ApplicationBar.Buttons.Add(btn);
            appbarbtnShape = btn;
        }

        protected override void OnNavigatedTo(NavigationEventArgs args)
        {
            FlurryWP7SDK.Api.LogPageView();
            if (!_isfirst) return;
            _isfirst = false;
            IDictionary<string, string> queryString = NavigationContext.QueryString;
            if (queryString.ContainsKey("Screen") && queryString.ContainsKey("Element"))
            {
                // Both values are indices. int.Parse throws on text that is not a number, and an
                // index past the end leaves _screen or _elementObject null.
                int screenId = int.Parse(queryString["Screen"]);
                int elementId = int.Parse(queryString["Element"]);
                if (screenId < App.screens.Count)
                {
                    _screen = App.screens[screenId];
                    if (elementId < _screen.elements.Count)
                    {
                        _elementObject = _screen.elements[elementId];
                        UpdateElement();
                    }
                }
            }
            base.OnNavigatedTo(args);
        }


        private void UpdateElement()
        {
            // Ellipse and Rectangle map onto path shapes of the same kind. Path uses the stored
            // pathtype, and any other type falls back to a rectangle.
            if (_elementObject.type == CustomElement.CustomElementType.Ellipse)
            {
                _element = ShapeTools.CreateEllipsePath();
                _selectedShapeType = ShapeTools.ShapeType.Ellipse;
                
            }
            else if (_elementObject.type == CustomElement.CustomElementType.Rectangle)
            {
                _element = ShapeTools.CreateRectanglePath();
                _selectedShapeType = ShapeTools.ShapeType.Rect;
            }
            else if (_elementObject.type == CustomElement.CustomElementType.Path)
            {
                _element = ShapeTools.CreatePath(_elementObject.pathtype);
                _selectedShapeType = _elementObject.pathtype;
            }
            else
            {
                _element = ShapeTools.CreateRectanglePath();
                _selectedShapeType = ShapeTools.ShapeType.Rect;
            }

            // Inserting at index 0 puts the preview beneath any other children already in the
            // Shape panel.
            Shape.Children.Insert(0,  _element);
            _element.Visibility = Visibility.Visible;

            // A colour with zero alpha is treated as unset, so both brushes take the theme accent.
            // Otherwise fill and stroke share one SolidColorBrush.
            if (_elementObject.color.A != 0)
            {
                _element.Stroke = _element.Fill = new SolidColorBrush(_elementObject.color);
            }else{
                _element.Fill = _element.Stroke = Resources["PhoneAccentBrush"] as Brush;
            }
            
            // Stored sizes are in screen pixels and the preview is in page units. With a
            // _screen.width of 960 and a root width of 480 the factor is 2, so a stored width of
            // 300 shows as 150, a border of 10 shows as a stroke of 5, and the slider maximum is
            // 100.
            double scaleFactor = _screen.width / Application.Current.RootVisual.RenderSize.Width;
            Shape.Width = (int)(_elementObject.width / scaleFactor);
            Shape.Height = (int)(_elementObject.height / scaleFactor);
            _element.StrokeThickness = _elementObject.border / scaleFactor;
            Border.Value = _elementObject.border;
            Border.Maximum = (int)(50.0 * scaleFactor);
            
            if (_elementObject.hasSource)
            {
                ImageBrush fillBrush = new ImageBrush();
                fillBrush.ImageSource = _elementObject.source;
                fillBrush.Stretch = Stretch.UniformToFill;
                _element.Fill = fillBrush;

                if (appbarbtnPhoto != null)
                {
                    appbarbtnPhoto.IconUri = new Uri("/Images/appbar.rectfill.png", UriKind.Relative);
                    appbarbtnPhoto.Text = AppResources.BAR_solidshape;
                }

            }
            else
            {
                // Without an image, the border slider and its label are collapsed.
                // setShapeFillImage shows them again when a photo is chosen.
                Border.Visibility = Visibility.Collapsed;
                SizeBorder.Visibility = Visibility.Collapsed;
                if (appbarbtnPhoto != null)
                {
                    appbarbtnPhoto.IconUri = new Uri("/Images/appbar.feature.camera.rest.png", UriKind.Relative);
                    appbarbtnPhoto.Text = AppResources.BAR_addphoto;
                }
            }

            // Only the Ellipse type relabels the shape button. Other elements keep the label set
            // in BuildApplicationBar.
            if (appbarbtnShape !=null)
            if (_elementObject.type == CustomElement.CustomElementType.Ellipse)
            {
                appbarbtnShape.IconUri = new Uri("/Images/appbar.rect.png", UriKind.Relative);
                appbarbtnShape.Text = AppResources.BAR_rect;
            }

            UpdateSizeText();
            SizeBorder.Text = ((int)Border.Value).ToString();
        }

        
        private void OnCommit(object sender, EventArgs e)
        {
            try
            {
                // This runs before any field of _elementObject is overwritten, so it receives the
                // element as it was before this edit.
                _screen.SaveToHistoryBeforEdit(_elementObject, true);
                double scaleFactor = _screen.width / Application.Current.RootVisual.RenderSize.Width;
                int height = (int)(Shape.Height * scaleFactor);
                int width = (int)(Shape.Width * scaleFactor);

                _elementObject.height = height;
                _elementObject.width = width;
                // The cast truncates the stroke first and then scales it, so a stroke of 5.0 at
                // factor 2 stores 10.
                _elementObject.border = (int)_element.StrokeThickness * scaleFactor;
                // The stroke carries the colour even when an image fills the shape. If the stroke
                // is not a SolidColorBrush, the cast gives null, .Color throws, and the catch
                // block runs.
                _elementObject.color = (_element.Stroke as SolidColorBrush).Color;
                // Every committed element becomes a Path, so Ellipse and Rectangle elements are
                // converted the first time they are saved.
                _elementObject.type = CustomElement.CustomElementType.Path;
                _elementObject.pathtype = _selectedShapeType;
                // An image brush whose source is not a BitmapSource leaves the stored source
                // unchanged. A solid fill clears it.
                if (_element.Fill is ImageBrush)
                {
                    if ((_element.Fill as ImageBrush).ImageSource is BitmapSource)
                    {
                        _elementObject.source = (_element.Fill as ImageBrush).ImageSource as BitmapSource;
                    }
                }else{
                    _elementObject.source = null;
                }

                App.ElementIsChanged(_elementObject);
                NavigationService.GoBack();
            }
            catch (Exception ex)
            {
                FlurryWP7SDK.Api.LogError("COMMITELEMENT", ex);
                // OK goes back, keeping whatever fields were assigned before the exception. Cancel
                // stays on the page.
                MessageBoxResult answer = MessageBox.Show(AppResources.MSG_saveelem_ex, AppResources.MSG_saveelem_exCAP, MessageBoxButton.OKCancel);
                if (answer == MessageBoxResult.OK)
                {
                    NavigationService.GoBack();
                }
            }
        }

        /// <summary>
        /// The result arrives in OnCameraCaptureTaskCompleted, which applies the photo only when
        /// the task reports OK.
        /// </summary>
        private void OnCapture(object sender, EventArgs e)
        {
            camera.Show();
        }

        private void OnCameraCaptureTaskCompleted(object sender, PhotoResult args)
        {
            if (args.TaskResult == TaskResult.OK)
            {
                BitmapImage image = new BitmapImage();
                image.SetSource(args.ChosenPhoto);
                setShapeFillImage(image);
            }
        }


        private void OnOpen(object sender, EventArgs e)
        {
            // This works as a toggle. With an image fill it returns to a solid fill by reusing the
            // stroke brush; otherwise it opens the photo chooser.
            if (_element.Fill is ImageBrush)
            {

                _element.Fill = _element.Stroke;

                if (appbarbtnPhoto != null)
                {
                    appbarbtnPhoto.IconUri = new Uri("/Images/appbar.feature.camera.rest.png", UriKind.Relative);
                    appbarbtnPhoto.Text = AppResources.BAR_addphoto;
                }

            }
            else
            {
                photoChooser.ShowCamera = true;
                // The chooser is asked for the element's stored size, so a 150 by 100 preview at
                // factor 2 requests 300 by 200 pixels.
                double scaleFactor = _screen.width / Application.Current.RootVisual.RenderSize.Width;
                photoChooser.PixelHeight = (int)(Shape.Height * scaleFactor);
                photoChooser.PixelWidth = (int)(Shape.Width * scaleFactor);
                try
                {
                    // If Show throws, the error is logged and a message is shown. The user's
                    // answer to that message is ignored.
                    photoChooser.Show();
                }
                catch (Exception ex)
                {
                    FlurryWP7SDK.Api.LogError("ELEM_PHOTO_EX", ex);
                    MessageBox.Show(AppResources.MSG_open_gallery_ex, AppResources.MSG_open_gallery_exCAP, MessageBoxButton.OKCancel);
                }
            }
        }

        private void OnShape(object sender, EventArgs e)
        {
            if (sender is ApplicationBarIconButton)
            {
                ApplicationBarIconButton ab = sender as ApplicationBarIconButton;
                // Switches between rectangle and ellipse based on _selectedShapeType. A new
                // ellipse is added on top of the panel's children, while a new rectangle goes in
                // at index 0 beneath them.
                if (_selectedShapeType == ShapeTools.ShapeType.Rect)
                {
                    ab.IconUri = new Uri("/Images/appbar.rect.png", UriKind.Relative);
                    ab.Text = AppResources.BAR_rect;
                    Shape.Children.Remove(_element);
                    _element = CreateElementOfType(ShapeTools.ShapeType.Ellipse, _element);
                    Shape.Children.Add(_element);
                }
                else
                {
                    ab.IconUri = new Uri("/Images/appbar.ellipse.png", UriKind.Relative);
                    ab.Text = AppResources.BAR_ellipse;
                    Shape.Children.Remove(_element);
                    _element = CreateElementOfType(ShapeTools.ShapeType.Rect, _element);
                    Shape.Children.Insert(0, _element);
                }
                _element.Visibility = Visibility.Visible;
            }
        }

        private System.Windows.Shapes.Shape CreateElementOfType(ShapeTools.ShapeType shapeType, System.Windows.Shapes.Shape templ)
        {
            // The new shape shares the template's brush objects, so the colour and any image fill
            // carry over. Only Fill, Stroke and StrokeThickness are copied.
            System.Windows.Shapes.Shape n_element = ShapeTools.CreatePath(shapeType);
            n_element.Fill = templ.Fill;
            n_element.Stroke = templ.Stroke;
            n_element.StrokeThickness = templ.StrokeThickness;
            return n_element;
        }

        private void OnPath(object sender, EventArgs e)
        {
            FlurryWP7SDK.Api.LogEvent("ELEM_SHAPE");
            // This page implements ShapePickerPage.IShapePickerResult, and its OnPickerResultShape
            // below applies a chosen shape.
            NavigationService.Navigate(new Uri("/ShapePickerPage.xaml", UriKind.Relative));
        }

        private void OnColor(object sender, EventArgs e)
        {
            FlurryWP7SDK.Api.LogEvent("ELEM_COLOR");
            // Color.ToString gives #AARRGGBB. The '#' is dropped because it would start a URI
            // fragment, and ColorPickerPage adds it back. Opaque red is sent as FFFF0000 and
            // parsed by the eight-digit branch of HexToColor.
            string colorHex = (_element.Stroke as SolidColorBrush).Color.ToString();
            colorHex = colorHex.Substring(1);
            NavigationService.Navigate(new Uri("/ColorPickerPage.xaml" + string.Format("?color={0}", colorHex), UriKind.Relative));
        }

        void OnPhotoChooserCompleted(object sender, PhotoResult args)
        {

            // A cancelled chooser gives no ChosenPhoto, so only a real photo changes the fill. A
            // stream that SetSource cannot decode is caught and reported.
            if (args.Error == null && args.ChosenPhoto != null)
            {
                try
                {
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.SetSource(args.ChosenPhoto);
                    setShapeFillImage(bitmapImage);
                    if (appbarbtnPhoto != null)
                    {
                        // The photo button now offers the way back to a solid fill, matching the
                        // toggle in OnOpen.
                        appbarbtnPhoto.IconUri = new Uri("/Images/appbar.rectfill.png", UriKind.Relative);
                        appbarbtnPhoto.Text = AppResources.BAR_solidshape;
                    }
                }
                catch (Exception ex)
                {
                    FlurryWP7SDK.Api.LogError("ELEM_PHOTO_COMPLETED_EX", ex);
                    MessageBox.Show(AppResources.MSG_result_gallery_ex, AppResources.MSG_result_gallery_exCAP, MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// Stroke is left unchanged, so the chosen colour stays as the border around the photo, and
        /// the border controls are made visible.
        /// </summary>
        private void setShapeFillImage(BitmapImage image)
        {
            ImageBrush fillBrush = new ImageBrush();
            fillBrush.ImageSource = image;
            fillBrush.Stretch = Stretch.UniformToFill;
            _element.Fill = fillBrush;
            Border.Visibility = Visibility.Visible;
            SizeBorder.Visibility = Visibility.Visible;
        }

        protected void UpdateSizeText()
        {
            // The size is shown in stored screen pixels, not page units. The resize handlers call
            // this after every change.
            double scaleFactor = _screen.width / Application.Current.RootVisual.RenderSize.Width;
            SizeHeight.Text = ((int)(Shape.Height * scaleFactor)).ToString();
            SizeWidth.Text = ((int)(Shape.Width * scaleFactor)).ToString();
        }

        private void OnResizeHeight(object sender, ManipulationDeltaEventArgs e)
        {
            double delta = e.DeltaManipulation.Translation.Y;
            // The new height is kept between 5 and 300 below the root height. With a root height
            // of 800 and a Height of 480, a drag of 40 is cut to 20 and ends at 500. With a Height
            // of 10, a drag of -8 becomes -5 and ends at 5.
            if (delta + Shape.Height < 5)
            {
                delta = 5 - Shape.Height;
            }
            if (delta + Shape.Height > Application.Current.RootVisual.RenderSize.Height - 300)
            {
                delta = (Application.Current.RootVisual.RenderSize.Height - 300) - Shape.Height;
            }

            Shape.Height += delta;
            UpdateSizeText();
            e.Handled = true;
        }

        private void OnResizeWidth(object sender, ManipulationDeltaEventArgs e)
        {
            double delta = e.DeltaManipulation.Translation.X;
            if (delta + Shape.Width < 5)
            {
                delta = 5 - Shape.Width;
            }
            // Width is capped at the full root width and has the same minimum of 5.
            if (delta + Shape.Width > Application.Current.RootVisual.RenderSize.Width)
            {
                delta = (Application.Current.RootVisual.RenderSize.Width) - Shape.Width;
            }

            Shape.Width += delta;
            UpdateSizeText();
            e.Handled = true;
        }

        private void OnResizeManipulation(object sender, ManipulationDeltaEventArgs e)
        {
            // One gesture resizes both axes, taking Y for height and X for width from the same
            // delta.
            OnResizeHeight(sender, e);
            OnResizeWidth(sender, e);
            
        }

        private void OnSliderChange(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // This guards against calls that arrive before UpdateElement has created the preview.
            if (_element != null)
            {
                double scaleFactor = _screen.width / Application.Current.RootVisual.RenderSize.Width;
                // The slider value is in stored units. The stroke is that value divided by the
                // factor and truncated, so 7 at factor 2 gives a stroke of 3.
                _element.StrokeThickness = (int)(e.NewValue / scaleFactor);
                SizeBorder.Text = ((int)e.NewValue).ToString();
            }
        }

        /// <summary>
        /// ColorPickerPage calls this as it navigates back, before this page's OnNavigatedTo, which
        /// then returns early because _isfirst is false.
        /// </summary>
        public void OnPickerResultColor(Color color)
        {
            _element.Stroke = new SolidColorBrush(color);
            // The fill follows the new colour only for a solid shape. An image fill is kept, and
            // the colour shows as its border.
            if (!(_element.Fill is ImageBrush))
            {
                _element.Fill = _element.Stroke;
            }
        }

        private void OnWhiteColor(object sender, RoutedEventArgs e)
        {
            _element.Stroke = new SolidColorBrush(Colors.White);
            if (!(_element.Fill is ImageBrush))
            {
                _element.Fill = _element.Stroke;
            }
        }
        private void OnAccentColor(object sender, RoutedEventArgs e)
        {
            _element.Stroke = Resources["PhoneAccentBrush"] as Brush;
            if (!(_element.Fill is ImageBrush))
            {
                _element.Fill = _element.Stroke;
            }
        }

        private void OnBlackColor(object sender, RoutedEventArgs e)
        {
            _element.Stroke = new SolidColorBrush(Colors.Black);
            if (!(_element.Fill is ImageBrush))
            {
                _element.Fill = _element.Stroke;
            }
        }

        private void OnPickColor(object sender, RoutedEventArgs e)
        {
            FlurryWP7SDK.Api.LogEvent("ELEM_COLOR");
            string colorHex = (_element.Stroke as SolidColorBrush).Color.ToString();
            colorHex = colorHex.Substring(1);
            NavigationService.Navigate(new Uri("/ColorPickerPage.xaml" + string.Format("?color={0}", colorHex), UriKind.Relative));
        }


        public void OnPickerResultShape(ShapeTools.ShapeType type)
        {
            // The new kind is recorded in _selectedShapeType so OnCommit stores it as pathtype.
            // The replacement goes in at index 0, beneath the other children.
            Shape.Children.Remove(_element);
            _element = CreateElementOfType(type, _element);
            _selectedShapeType = type;
            Shape.Children.Insert(0, _element);
        }
    }
    
}
