/*
 * Edits one screen layout from App.screens: it turns each CustomElement into a shape or a text
 * panel on DrawingPannel, then lets the user move, resize and rotate elements by touch, change
 * them through a context menu, edit panels and nudge buttons, and change the background. Each
 * visual keeps its model in Tag, and every handler writes changes to both, so saving, undo and the
 * sub-pages all see the same state. _element is the shared selection; Touch_FrameReported records
 * finger geometry in fields that OnManipulationDelta later reads, and OnManipulationStarted and
 * OnManipulationCompleted reset those fields around each gesture. History snapshots are taken
 * before edits so that undo can rebuild the canvas through ReinitScreen. The canvas is rendered
 * into a WriteableBitmap for the preview, for saving to the picture library, and for upload and
 * sharing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Xml.Serialization;
using System.Windows.Media.Imaging;
using System.IO;
using FlurryWP7SDK;
using FlurryWP7SDK.Models;
using Microsoft.Phone.Info;

namespace CustomLockScreen
{
    public partial class EditPage : PhoneApplicationPage, Tools.TwitPicUpload.ITwitPicUploadResult, TwitterAuthPage.ITwitterAuthPageResult,ColorPickerPage.IColorPickerResult
    {
        /// <summary>
        /// Index of the edited screen in App.screens, read from the "Screen" query value and passed
        /// back in every navigation to the element, text and image-search pages.
        /// </summary>
        protected Int32 _screenIndex;
        /// <summary>
        /// The model being edited; every canvas visual carries its CustomElement in Tag, and
        /// handlers update both the visual and this model so that saving and undo see the change.
        /// </summary>
        protected CustomScreen _screen;
        protected Int32 translateNumber = 0;
        /// <summary>
        /// Current selection; most handlers act on it. A selected text element (a StackPanel) is
        /// marked with a light gray background, which is cleared before another element is
        /// selected.
        /// </summary>
        private FrameworkElement _element;
        /// <summary>
        /// Set when a gesture moves, resizes or rotates the element, or on a hold;
        /// OnManipulationCompleted treats a gesture that leaves it false as a tap.
        /// </summary>
        private bool _elementMoved;
        private Microsoft.Phone.Tasks.PhotoChooserTask photoChooser = new Microsoft.Phone.Tasks.PhotoChooserTask();
        /// <summary>
        /// Element width at manipulation start; pinch resizing multiplies the start size by the
        /// zoom ratio instead of compounding per frame.
        /// </summary>
        protected double widthAtStart;
        protected double heightAtStart;
        /// <summary>
        /// Horizontal finger spread, relative to the element, on the first two-finger frame;
        /// zoomKoefX is the current spread divided by this value.
        /// </summary>
        protected double xsAtStart;
        /// <summary>
        /// Vertical counterpart of xsAtStart, the base of zoomKoefY.
        /// </summary>
        protected double ysAtStart;
        /// <summary>
        /// Makes sure the start spreads are captured only once per gesture; cleared in
        /// OnManipulationStarted and OnManipulationCompleted.
        /// </summary>
        protected Boolean isZoomIsStarted;
        /// <summary>
        /// Angle in degrees of the line from the first to the second touch point on the first
        /// two-finger frame.
        /// </summary>
        protected double angleAtStart;
        /// <summary>
        /// Change of that angle since the gesture began; it is subtracted from angleElemAtStart to
        /// give the element's rotation.
        /// </summary>
        protected double angleDelta;
        /// <summary>
        /// The element's stored rotation when the gesture began.
        /// </summary>
        protected double angleElemAtStart = 0;
        protected Boolean isRotateIsStarted;
        protected int rotateNumber = 1;
        protected Boolean isTranslateStarted;
        /// <summary>
        /// First single-finger position on the canvas; drag offsets are measured from this point,
        /// not added up frame by frame.
        /// </summary>
        protected System.Windows.Point pointAtStart;
        /// <summary>
        /// Latest single-finger position, refreshed on every touch frame.
        /// </summary>
        protected System.Windows.Point pointCurrent;
        /// <summary>
        /// The element's model left and top at manipulation start; the new position is this point
        /// plus (pointCurrent − pointAtStart).
        /// </summary>
        protected System.Windows.Point pointElementAtStart;
        /// <summary>
        /// Per-axis pinch ratios, kept at 1 when no pinch is under way.
        /// </summary>
        protected double zoomKoefX = 1;
        protected double zoomKoefY = 1;
        /// <summary>
        /// Uniform pinch ratio taken from ContentPanel touch points; it replaces the per-axis
        /// ratios when multitouch rotation is on.
        /// </summary>
        protected double zoomKoef = 1;
        /// <summary>
        /// Sum of the X and Y distances between the two fingers at the start, used as the base of
        /// zoomKoef.
        /// </summary>
        protected double sAtStart;
        protected Boolean isBackZoomIsStarted;
        /// <summary>
        /// Midpoint of the two fingers when the uniform pinch started.
        /// </summary>
        protected Point zoomBackCenter;

        /// <summary>
        /// Builds the app bar and attaches the photo chooser and ad-error handlers once per page
        /// instance; the touch-frame handler is attached on each navigation instead.
        /// </summary>
        public EditPage()
        {
            InitializeComponent();
            BuildApplicationBar();
            photoChooser.Completed += new EventHandler<Microsoft.Phone.Tasks.PhotoResult>(OnPhotoChooserCompleted);
            SomaAdBanner.AdError += new SOMAWP7.SomaAdViewer.OnAdError(SomaAdBanner_AdError);
        }


        /// <summary>
        /// Creates a minimized, half-transparent app bar with icon buttons for save, undo,
        /// background and add, and menu items that open sharing, panel toggles, the color picker
        /// and settings.
        /// </summary>
        private void BuildApplicationBar()
        {
            ApplicationBar = new ApplicationBar();
            ApplicationBar.Mode = ApplicationBarMode.Minimized;
            ApplicationBar.Opacity = 0.5;
            ApplicationBar.IsMenuEnabled = true;

            ApplicationBarIconButton appBarButton = new ApplicationBarIconButton(new Uri("/Images/appbar.save.rest.png", UriKind.Relative));
            appBarButton.Text = AppResources.BAR_save;
            appBarButton.Click += OnSave;
            ApplicationBar.Buttons.Add(appBarButton);

            appBarButton = new ApplicationBarIconButton(new Uri("/Images/appbar.undo.png", UriKind.Relative));
            appBarButton.Text = AppResources.MENU_undo;
            appBarButton.Click += OnUndoEvent;
            ApplicationBar.Buttons.Add(appBarButton);

            appBarButton = new ApplicationBarIconButton(new Uri("/Images/appbar.back.png", UriKind.Relative));
            appBarButton.Text = AppResources.BAR_back;
            appBarButton.Click += OnBackground;
            ApplicationBar.Buttons.Add(appBarButton);

            appBarButton = new ApplicationBarIconButton(new Uri("/Images/appbar.add.rest.png", UriKind.Relative));
            appBarButton.Text = AppResources.BAR_add;
            appBarButton.Click += OnAddElement;
            ApplicationBar.Buttons.Add(appBarButton);

            ApplicationBarMenuItem appBarMenuItem = new ApplicationBarMenuItem(AppResources.BAR_share);
            appBarMenuItem.Click += new EventHandler(OnSend);
            ApplicationBar.MenuItems.Add(appBarMenuItem);

            appBarMenuItem = new ApplicationBarMenuItem(AppResources.MENU_zune);
            appBarMenuItem.Click += new EventHandler(OnMusicEvent);
            ApplicationBar.MenuItems.Add(appBarMenuItem);

            appBarMenuItem = new ApplicationBarMenuItem(AppResources.MENU_date);
            appBarMenuItem.Click += new EventHandler(OnDateEvent);
            ApplicationBar.MenuItems.Add(appBarMenuItem);

            appBarMenuItem = new ApplicationBarMenuItem(AppResources.MENU_calendar);
            appBarMenuItem.Click += new EventHandler(OnCalendarEvent);
            ApplicationBar.MenuItems.Add(appBarMenuItem);

            appBarMenuItem = new ApplicationBarMenuItem(AppResources.MENU_backcolor);
            appBarMenuItem.Click += new EventHandler(OnColorEvent);
            ApplicationBar.MenuItems.Add(appBarMenuItem);


            appBarMenuItem = new ApplicationBarMenuItem(AppResources.MENU_settings);
            appBarMenuItem.Click += new EventHandler(OnSettingsEvent);
            ApplicationBar.MenuItems.Add(appBarMenuItem);
            


        }

        /// <summary>
        /// Handles the photo chooser result: a chosen photo becomes both the model background and
        /// the canvas brush. With an error or no photo the background stays as it was, and a
        /// failure while decoding is logged and reported.
        /// </summary>
        void OnPhotoChooserCompleted(object sender, Microsoft.Phone.Tasks.PhotoResult args)
        {
            if (args.Error == null)
            {
                if (args.ChosenPhoto != null)
                {
                    try
                    {
                        var bmp = new BitmapImage();
                        bmp.SetSource(args.ChosenPhoto);
                        _screen.background = bmp;
                        var brush = new ImageBrush();
                        brush.ImageSource = bmp;
                        // UniformToFill covers the whole canvas and keeps the aspect ratio,
                        // cropping whatever overflows.
                        brush.Stretch = Stretch.UniformToFill;
                        DrawingPannel.Background = brush;
                    }
                    catch (Exception ex)
                    {
                        Api.LogError("BACK_PHOTO_COPLETED_EX",ex);
                        MessageBox.Show(AppResources.MSG_result_gallery_ex, AppResources.MSG_result_gallery_exCAP, MessageBoxButton.OK);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the screen index from the query string and rebuilds the canvas only when the index
        /// is below the screen count; otherwise _screen keeps its earlier value. It then refreshes
        /// the clock labels, hides all edit panels and subscribes to touch frames, which
        /// OnNavigatedFrom unsubscribes.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs args)
        {
            IDictionary<String, String> qs = NavigationContext.QueryString;
            if (qs.ContainsKey("Screen"))
            {
                _screenIndex = Int32.Parse(qs["Screen"]);
                if (_screenIndex < App.screens.Count)
                {
                    _screen = App.screens[_screenIndex];
                    ReinitScreen();
                }
            }
            
            // "hh" is a 12-hour hour with a leading zero, so 13:05 shows as 01:05.
            lblTime.Text = DateTime.Now.ToString("hh:mm", System.Globalization.CultureInfo.CurrentCulture);
            lblDay.Text = DateTime.Now.ToString("d MMMM", System.Globalization.CultureInfo.CurrentCulture);
            lblDayInWeek.Text = DateTime.Now.ToString("dddd", System.Globalization.CultureInfo.CurrentCulture);
            // Panels are hidden on every arrival, so coming back from a sub-page never leaves an
            // old edit panel open.
            EditSizePannel.Visibility = System.Windows.Visibility.Collapsed;
            EditOpacityPannel.Visibility = System.Windows.Visibility.Collapsed;
            Edit3DPannel.Visibility = System.Windows.Visibility.Collapsed;
            Api.LogPageView();

            // Touch.FrameReported is application-wide; pairing this with the removal in
            // OnNavigatedFrom limits gesture tracking to the time this page is shown.
            Touch.FrameReported += new TouchFrameEventHandler(Touch_FrameReported);
            // Ads run only in trial mode, and OnNavigatedFrom stops them under the same condition.
            if (App.IsTrial)
            {
                SomaAdBanner.Visibility = System.Windows.Visibility.Visible;
                SomaAdBanner.StartAds();
            }
            
            base.OnNavigatedTo(args);
        }

        /// <summary>
        /// Rebuilds DrawingPannel from the model in list order, so later elements draw above
        /// earlier ones, and drops every element whose visual fails to build. Called on arrival and
        /// after a successful undo.
        /// </summary>
        protected void ReinitScreen()
        {
            DrawingPannel.Children.Clear();

            // Failed indices are collected first because removing inside the loop would shift the
            // items still to be visited.
            var needToRemove = new List<Int32>();

            for(var i = 0; i < _screen.elements.Count; i++)
            {
                if (addElement(_screen.elements[i]) == null)
                {
                    needToRemove.Add(i);
                }
            }
            if (needToRemove.Count > 0)
            {
                // Removing from the highest index down keeps the lower indices valid: with
                // failures at 1 and 3, index 3 goes first, then 1, whereas the other order would
                // delete the wrong item.
                for (var i = needToRemove.Count - 1; i >= 0; i--)
                {
                    _screen.elements.RemoveAt(needToRemove[i]);
                }
            }

            // An image background when the model has one, otherwise the stored solid color.
            if (_screen.hasBackground)
            {
                var brush = new ImageBrush();
                brush.ImageSource = _screen.background;
                brush.Stretch = Stretch.UniformToFill;
                DrawingPannel.Background = brush;
            }
            else
            {
                DrawingPannel.Background = new SolidColorBrush(_screen.backgroundColor);
            }


            // The calendar depends on the date controls, so hiding those forces the calendar flag
            // off in the model too.
            if (!_screen.showDateControls)
            {
                _screen.showCalendar = false;
            }

            pnCalendar.Visibility = (_screen.showCalendar ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
            pnMusic.Visibility = (_screen.showZuneControls ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
            // The chained assignment gives all four date controls the same visibility.
            lblTime.Visibility =
                lblDayInWeek.Visibility =
                lblDay.Visibility =
                pnCounters.Visibility = (_screen.showDateControls ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
        }

        /// <summary>
        /// Detaches the touch handler (a new delegate for the same method on the same page compares
        /// equal, so this matches the one added in OnNavigatedTo), ends the timed "EDIT" event and
        /// stops ads in trial mode.
        /// </summary>
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            Touch.FrameReported -= new TouchFrameEventHandler(Touch_FrameReported);
            Api.EndTimedEvent("EDIT");
            if (App.IsTrial)
            {
                SomaAdBanner.StopAds();
            }
            base.OnNavigatedFrom(e);
        }

       

        /// <summary>
        /// The first back press only closes any open edit panel and cancels navigation; with no
        /// panel open, the canvas is rendered into the screen preview before the page is left.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            if (EditSizePannel.Visibility == System.Windows.Visibility.Visible ||
                EditOpacityPannel.Visibility == System.Windows.Visibility.Visible ||
                Edit3DPannel.Visibility == System.Windows.Visibility.Visible)
            {
                EditSizePannel.Visibility = System.Windows.Visibility.Collapsed;
                EditOpacityPannel.Visibility = System.Windows.Visibility.Collapsed;
                Edit3DPannel.Visibility = System.Windows.Visibility.Collapsed;
                e.Cancel = true;
                return;
            }
            // WriteableBitmap(DrawingPannel, null) renders the canvas with no extra transform; the
            // same step before each save or navigation keeps the preview in line with the canvas.
            var wB = new WriteableBitmap(DrawingPannel, null);
            _screen.preview = wB;
            base.OnBackKeyPress(e);
        }

        /// <summary>
        /// Clears the text highlight so it is not captured in the preview, asks which kind of
        /// element to add, saves, then builds the element, adds it to the model with a history
        /// entry and opens its editor.
        /// </summary>
        private void OnAddElement(Object sender, EventArgs e)
        {
            if(_element != null &&
                _element is StackPanel)
            {
                (_element as StackPanel).Background = null;
            }
            var rAddElement = Tools.MessageBoxWithButtons.Show(AppResources.MSG_addelement, AppResources.MSG_addelementCAP,AppResources.MSG_addelementB1, AppResources.MSG_addelementB2);
            // The preview is rendered and the data saved after the dialog returns but before the
            // choice is checked, so both happen even when the user picks neither button.
            var wB = new WriteableBitmap(DrawingPannel, null);
            _screen.preview = wB;
            App.SaveData();
            if (rAddElement == Tools.MessageBoxWithButtons.Result.Button1)
            {
                var element = new CustomElement(CustomElement.CustomElementType.Rect, 100, 100, 173, 173, 2, null);
                // addElement already places the visual on the canvas; the model list grows only
                // when that succeeded, so list and canvas stay in step.
                _element = addElement(element);
                if (_element != null)
                {
                    _screen.elements.Add(element);
                    _screen.SaveToHistoryAfterAdd(element);
                    Api.LogEvent("EDITELEM_CR");
                    // The index is found through the visual's Tag; the element was just appended,
                    // so on a screen that had 4 elements it is 4.
                    NavigationService.Navigate(new Uri("/EditElementPage.xaml" + String.Format("?Screen={0}&Element={1}", _screenIndex, _screen.elements.IndexOf(_element.Tag as CustomElement)), UriKind.Relative));
                }
            }
            else if (rAddElement == Tools.MessageBoxWithButtons.Result.Button2)
            {
                var element = new CustomElement("TEXT", 100, 100, 480, 30, Colors.White);
                _element = addElement(element);
                if (_element != null)
                {
                    _screen.elements.Add(element);
                    _screen.SaveToHistoryAfterAdd(element);
                    Api.LogEvent("EDITTEXT_CR");
                    NavigationService.Navigate(new Uri("/EditTextPage.xaml" + String.Format("?Screen={0}&Element={1}", _screenIndex, _screen.elements.IndexOf(_element.Tag as CustomElement)), UriKind.Relative));
                }
            }
        }


        /// <summary>
        /// Renders the canvas to a JPEG at full pixel size and quality 100 and stores it in the
        /// picture library; a failure while rendering, encoding or saving shows the save-error
        /// message.
        /// </summary>
        private void OnSave(Object sender, EventArgs e)
        {
            try
            {
                //Render into buffer
                var wB = new WriteableBitmap(DrawingPannel, null);
                _screen.preview = wB;

                var ms = new MemoryStream();
                // SaveJpeg leaves the stream at its end, so the position is reset to 0 before the
                // library reads it.
                wB.SaveJpeg(ms,wB.PixelWidth,wB.PixelHeight,0,100);
                ms.Position = 0;
                //Save Jpeg to Media Library            
                var mediaLibrary = new Microsoft.Xna.Framework.Media.MediaLibrary();
                mediaLibrary.SavePicture("CustomLockScreen",ms);
                Api.LogEvent("SAVE");
                MessageBox.Show(AppResources.MSG_save_ok, AppResources.MSG_save_okCAP, MessageBoxButton.OK);
            }
            catch (Exception ex)
            {
                Api.LogError("SAVE ERROR",ex);
                MessageBox.Show(AppResources.MSG_save_ex, AppResources.MSG_save_exCAP, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Completion of the Live upload: hides the progress indicator, then on success passes the
        /// result's "source" value to the share dialog, or shows the error text.
        /// </summary>
        private void OnSkyDrive_UploadCompleted(object sender, Microsoft.Live.LiveOperationCompletedEventArgs args)
        {
            var progress = new ProgressIndicator { IsVisible = false };
            SystemTray.SetProgressIndicator(this, progress);

            if (args.Error == null)
            {
                IDictionary<string, object> r = args.Result;
                Api.LogEvent("UPLOAD-OK");
                StartShareLinkDialog(r["source"].ToString());
            }
            else
            {
                MessageBox.Show(AppResources.MSG_upload_ex + ": "+args.Error.ToString(), AppResources.MSG_upload_exCAP, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Sharing needs stored authorization. Without it the auth page opens and reports back
        /// through OnTwitterAuthPageResult; with it the upload starts at once.
        /// </summary>
        private void OnSend(Object sender, EventArgs e)
        {
            Api.LogEvent("SHARE");
            if (TwitterAuthPage.TwitterAuth == null)
            {
                Api.LogEvent("TWITTER_LOGIN");
                NavigationService.Navigate(new Uri("/TwitterAuthPage.xaml", UriKind.Relative));
            }
            else
            {
                TwitterStartUpload();
            }
        }

        /// <summary>
        /// Callback from the auth page; the upload starts only when authorization was actually
        /// obtained, so a cancelled login does nothing.
        /// </summary>
        public void OnTwitterAuthPageResult()
        {
            if (TwitterAuthPage.TwitterAuth != null)
            {
                TwitterStartUpload();
            }
        }

        /// <summary>
        /// Works only with a signed-in Live session. It renders the canvas to JPEG, subscribes to
        /// completion and uploads under a name made unique by the current tick count, showing an
        /// indeterminate progress indicator that OnSkyDrive_UploadCompleted hides.
        /// </summary>
        private void SkydriveStartUpload()
        {

            if ((App.LiveClient != null) && (App.LiveClient.Session != null))
            {

                //Render into buffer
                var wB = new WriteableBitmap(DrawingPannel, null);
                _screen.preview = wB;
                var ms = new MemoryStream();
                wB.SaveJpeg(ms, wB.PixelWidth, wB.PixelHeight, 0, 100);
                ms.Position = 0;

                if (App.LiveClient != null)
                    App.LiveClient.UploadCompleted += OnSkyDrive_UploadCompleted;
                var folder_path = "me/skydrive";
                App.LiveClient.UploadAsync(folder_path, "CustomLockScreen" + DateTime.Now.Ticks.ToString() + ".jpg", ms);

                var progress = new ProgressIndicator { IsVisible = true, IsIndeterminate = true, Text = AppResources.EDIT_uploading };
                SystemTray.SetProgressIndicator(this, progress);
            }
        }

        /// <summary>
        /// Renders the canvas to JPEG and hands the bytes, message text and stored authorization to
        /// the upload helper, with this page as the receiver of the outcome through
        /// OnTwitPicUploadOK, OnTwitPicUploadError and OnTwitPicUnauthorized.
        /// </summary>
        private void TwitterStartUpload()
        {
            Api.LogEvent("SHAREOK");
            try
            {
                var wB = new WriteableBitmap(DrawingPannel, null);
                _screen.preview = wB;
                var ms = new MemoryStream();
                wB.SaveJpeg(ms, wB.PixelWidth, wB.PixelHeight, 0, 100);
                ms.Position = 0;
                
               
                var progress = new ProgressIndicator { IsVisible = true, IsIndeterminate = true, Text = AppResources.EDIT_uploading };
                SystemTray.SetProgressIndicator(this, progress);

                // ToArray gives the helper its own copy of the bytes, so closing the stream on the
                // next line does not affect them.
                Tools.TwitPicUpload.UploadPhoto(ms.ToArray(), "image/jpeg", AppResources.MSG_share_twitpic+" http://windowsphone.com/s?appid=00000000-0000-0000-0000-000000000000",AppResources.MSG_share_twitpicCAP, TwitterAuthPage.TwitterAuth, this); 

                ms.Close();
                
                Api.LogEvent("UPLOAD-STARTED");
            }
            catch (Exception ex)
            {
                // A failure while preparing hides the progress indicator again so it does not keep
                // spinning.
                var progress = new ProgressIndicator { IsVisible = false };
                SystemTray.SetProgressIndicator(this, progress);

                Api.LogError("UPLOAD-PREPEARE-ERROR",ex);
                MessageBox.Show(AppResources.MSG_upload_ex, AppResources.MSG_upload_exCAP, MessageBoxButton.OK);
            }

        }

        /// <summary>
        /// A response whose Status is false goes to the error path; otherwise the indicator is
        /// hidden and the returned media URL goes to the share dialog.
        /// </summary>
        public void OnTwitPicUploadOK(Tools.TwitPicUpload.TwitPicResponse response)
        {
            if (!response.Status)
            {
                OnTwitPicUploadError(response);
                return;
            }
            var progress = new ProgressIndicator { IsVisible = false };
            SystemTray.SetProgressIndicator(this, progress);

            Api.LogEvent("UPLOAD-OK");
            StartShareLinkDialog(response.MediaUrl);
        }

        /// <summary>
        /// In trial mode the last rendered preview is first saved to the picture library. The user
        /// is then shown the URL and may pick email or the system link-sharing task.
        /// </summary>
        public void StartShareLinkDialog(string url)
        {
            if (App.IsTrial)
            {
                try
                {
                    // Uses the preview rendered by the upload path; if the preview is not a
                    // WriteableBitmap the cast gives null and the catch reports a save error.
                    var wB = _screen.preview as WriteableBitmap;
                    var ms = new MemoryStream();
                    wB.SaveJpeg(ms,wB.PixelWidth, wB.PixelHeight, 0, 100);
                    ms.Position = 0;
                    var mediaLibrary = new Microsoft.Xna.Framework.Media.MediaLibrary();
                    mediaLibrary.SavePicture("CustomLockScreen", ms);
                    Api.LogEvent("SAVE");
                    MessageBox.Show(AppResources.MSG_save_ok, AppResources.MSG_save_okCAP, MessageBoxButton.OK);
                }
                catch (Exception ex)
                {
                    Api.LogError("SAVE ERROR", ex);
                    MessageBox.Show(AppResources.MSG_save_ex, AppResources.MSG_save_exCAP, MessageBoxButton.OK);
                }
            }
            // OK goes on to the choice of channel; Cancel ends the dialog.
            var r = MessageBox.Show(AppResources.MSG_upload_ok1 + "\n" + url + "\n"+AppResources.MSG_upload_ok2, AppResources.MSG_upload_okCAP, MessageBoxButton.OKCancel);
            if (r == MessageBoxResult.OK)
            {
                var rr = Tools.MessageBoxWithButtons.Show(AppResources.MSG_share_link, AppResources.MSG_share_linkCAP, AppResources.MSG_share_linkB1, AppResources.MSG_share_linkB2);

                if (rr == Tools.MessageBoxWithButtons.Result.Button1)
                {
                    var emailComposer = new Microsoft.Phone.Tasks.EmailComposeTask();
                    emailComposer.Body = AppResources.MSG_share_email1 + url + "\n\n" + AppResources.MSG_share_email2 + "\nhttp://windowsphone.com/s?appid=00000000-0000-0000-0000-000000000000";
                    emailComposer.Subject = AppResources.MSG_share_emailCAP;
                    Api.LogEvent("SEND-EMAIL-SHOW");
                    emailComposer.Show();

                }
                else if(rr == Tools.MessageBoxWithButtons.Result.Button2)
                {
                    Api.LogEvent("SHARE-LINK-SHOW");
                    // LinkUri must be absolute; a relative URL would make the Uri constructor
                    // throw here.
                    var ShareLink = new Microsoft.Phone.Tasks.ShareLinkTask
                    {
                        LinkUri = new Uri(url, UriKind.Absolute),
                        Message = AppResources.MSG_share_networks,
                        Title = AppResources.MSG_share_networksCAP
                    };
                    ShareLink.Show();
                }
            
            }
        }


        /// <summary>
        /// Hides the progress indicator, logs the helper's error message as an event parameter and
        /// shows a generic upload-failure message.
        /// </summary>
        public void OnTwitPicUploadError(Tools.TwitPicUpload.TwitPicResponse response)
        {
            var progress = new ProgressIndicator { IsVisible = false };
            SystemTray.SetProgressIndicator(this, progress);
            
                var par1 = new Parameter("error", response.ErrorMessage);
                var prs = new List<Parameter>();
                prs.Add(par1);
                Api.LogEvent("UPLOAD-ERROR", prs); 

                MessageBox.Show(AppResources.MSG_upload_ex, AppResources.MSG_upload_exCAP, MessageBoxButton.OK);

            
        }

        /// <summary>
        /// Clearing the stored authorization makes the next share go through the auth page again,
        /// because OnSend tests it for null.
        /// </summary>
        public void OnTwitPicUnauthorized()
        {
            TwitterAuthPage.TwitterAuth = null;
        }

        /// <summary>
        /// Empties both the canvas and the model list; no history snapshot is taken here.
        /// </summary>
        private void OnClear(Object sender, EventArgs e)
        {
            DrawingPannel.Children.Clear();
            _screen.elements.Clear();
        }

        /// <summary>
        /// Works as a toggle: with no background image it offers the gallery or the image search;
        /// with one it removes it and falls back to black in both the model and the canvas.
        /// </summary>
        private void OnBackground(Object sender, EventArgs e)
        {
            if (_screen.background == null)
            {
                var r = Tools.MessageBoxWithButtons.Show(AppResources.MSG_background, AppResources.MSG_backgroundCAP, AppResources.MSG_backgroundB1, AppResources.MSG_backgroundB2);

                if (r == Tools.MessageBoxWithButtons.Result.Button2)
                {
                    Api.LogEvent("BING");
                    // The image-search page receives the screen index so that it changes the
                    // background of this same screen.
                    NavigationService.Navigate(new Uri("/BingImageSearchPage.xaml" + String.Format("?Screen={0}", _screenIndex), UriKind.Relative));
                }
                else if (r == Tools.MessageBoxWithButtons.Result.Button1)
                {
                    OpenGalleryForBackground();
                }
            }
            else
            {
                _screen.background = null;
                _screen.backgroundColor = Colors.Black;
                DrawingPannel.Background = new SolidColorBrush(Colors.Black);
            }
        }

        /// <summary>
        /// Sets the chooser's crop size to the current root visual size so a picked photo matches
        /// the screen, and enables the camera option.
        /// </summary>
        private void OpenGalleryForBackground()
        {
            photoChooser.ShowCamera = true;
            photoChooser.PixelHeight = (int)Application.Current.RootVisual.RenderSize.Height;
            photoChooser.PixelWidth = (int)Application.Current.RootVisual.RenderSize.Width;
            try
            {
                Api.LogEvent("BACK_PHOTO");
                photoChooser.Show();
            }
            catch (Exception ex)
            {
                Api.LogError("BACK_PHOTO_EX", ex);
                MessageBox.Show(AppResources.MSG_open_gallery_ex, AppResources.MSG_open_gallery_exCAP, MessageBoxButton.OK);
                
            }
        }

        #region Context Menu handlers


        /// <summary>
        /// Renders and saves first, then opens the text editor for text elements and the element
        /// editor for every other type, passing the element's index in the model.
        /// </summary>
        private void OnEditElement(Object sender, RoutedEventArgs e)
        {
            var wB = new WriteableBitmap(DrawingPannel, null);
            _screen.preview = wB;
            App.SaveData();
            if((_element.Tag as CustomElement).type == CustomElement.CustomElementType.Text)
            {
                Api.LogEvent("EDITTEXT_M");
                NavigationService.Navigate(new Uri("/EditTextPage.xaml" + String.Format("?Screen={0}&Element={1}", _screenIndex, _screen.elements.IndexOf(_element.Tag as CustomElement)), UriKind.Relative));
            }
            else
            {
                Api.LogEvent("EDITELEM_M");
                NavigationService.Navigate(new Uri("/EditElementPage.xaml" + String.Format("?Screen={0}&Element={1}", _screenIndex, _screen.elements.IndexOf(_element.Tag as CustomElement)), UriKind.Relative));
            }
        }

        /// <summary>
        /// Removes the menu's visual from the canvas and passes its model to
        /// SaveToHistoryAndDelete; the model list is not changed here directly, so that call is the
        /// only step that touches the model.
        /// </summary>
        private void OnDeleteElement(Object sender, RoutedEventArgs e)
        {
            Api.LogEvent("DELETEELEM");
            if (sender is MenuItem && (sender as MenuItem).Tag is FrameworkElement)
            {
                var el = (sender as MenuItem).Tag as FrameworkElement;
                // The parent check ignores a visual that is no longer on the canvas.
                if (el.Parent == DrawingPannel)
                {
                    DrawingPannel.Children.Remove(el);

                    var elem = el.Tag as CustomElement;
                    _screen.SaveToHistoryAndDelete(elem);             

                }
            }
        }

        /// <summary>
        /// Duplicates an element by XML-serializing its model and deserializing a new object, so
        /// the copy shares no references with the original. The copy is offset, built on the
        /// canvas, added to the model and recorded for undo.
        /// </summary>
        private void OnCopyElement(Object sender, RoutedEventArgs e)
        {
            if (_element != null &&
                _element is StackPanel)
            {
                (_element as StackPanel).Background = null;
            }
            var wB = new WriteableBitmap(DrawingPannel, null);
            _screen.preview = wB;
            App.SaveData();
            Api.LogEvent("COPYELEM");
            if (sender is MenuItem && (sender as MenuItem).Tag is FrameworkElement)
            {
                var el = (sender as MenuItem).Tag as FrameworkElement;
                if (el.Parent == DrawingPannel)
                {
                    var elem = el.Tag as CustomElement;

                    MemoryStream mstrs = new MemoryStream();
                    StreamWriter sw = new StreamWriter(mstrs);
                    XmlSerializer serializer = new XmlSerializer(typeof(CustomElement));
                    try
                    {
                        serializer.Serialize(sw, elem);
                        mstrs.Position = 0;
                        StreamReader sr = new StreamReader(mstrs);
                        try
                        {
                            CustomElement newElem = serializer.Deserialize(sr) as CustomElement;
                            // The copy is shifted 20 pixels right and down: an element at 100, 100
                            // is copied to 120, 120.
                            newElem.left += 20;
                            newElem.top += 20;
                            // For elements with an image source, RenewImages is called on the copy
                            // before it is built.
                            if (elem.hasSource)
                            {
                                newElem.RenewImages();
                            }
                            // Only a successfully built copy is added to the model, keeping list
                            // and canvas in step.
                            _element = addElement(newElem);
                            if (_element != null)
                            {
                                _screen.elements.Add(newElem);
                                _screen.SaveToHistoryAfterAdd(newElem);                                
                            }
                        }
                        catch (Exception ex)
                        {
                            Api.LogError("COPYELEM_EX", ex);
                            MessageBox.Show(AppResources.MSG_element_save_ex, AppResources.MSG_element_save_exCAP, MessageBoxButton.OK);
                        }
                        finally
                        {
                            sr.Close();
                        }

                    }
                    catch (Exception)
                    {
                        // A serialization failure ends the copy without a message; the finally
                        // block still closes the writer.
                        return;
                    }
                    finally
                    {
                        sw.Close();
                    }
                }
            }

        }


        /// <summary>
        /// Sends the element to the back by moving it to index 0 in both the model list and the
        /// canvas children, so drawing order keeps matching list order. An element already at index
        /// 0, or not found (-1), is left alone and no history entry is made.
        /// </summary>
        private void OnToBackElement(Object sender, RoutedEventArgs e)
        {
            Api.LogEvent("DROP_BACK");
            if (sender is MenuItem && (sender as MenuItem).Tag is FrameworkElement)
            {
                var el = (sender as MenuItem).Tag as FrameworkElement;
                if (el.Parent == DrawingPannel)
                {
                    
                    var elem = el.Tag as CustomElement;
                    var index = _screen.elements.IndexOf(elem);
                    if (index > 0)
                    {
                        _screen.SaveToHistoryBeforDropBack(elem);
                        _screen.elements.Remove(elem);
                        DrawingPannel.Children.Remove(el);
                        // Remove followed by Insert(0) shifts the earlier items up one place: with
                        // [A, B, C], dropping C back gives [C, A, B].
                        _screen.elements.Insert(0, elem);
                        DrawingPannel.Children.Insert(0, el);
                    }
                }
            }
            
        }

        /// <summary>
        /// Opens the nudge panel for the menu's element, makes it the selection, highlights it if
        /// it is text, and snapshots it for undo before any button changes it.
        /// </summary>
        private void OnResizeElement(Object sender, RoutedEventArgs e)
        {
            if (_element != null &&
                _element is StackPanel)
            {
                (_element as StackPanel).Background = null;
            }
            EditSizePannel.Visibility = System.Windows.Visibility.Visible;
            _element = (sender as MenuItem).Tag as FrameworkElement;

            if (_element != null && _element is StackPanel)
            {
                (_element as StackPanel).Background = new SolidColorBrush(Colors.LightGray);
            }
            _screen.SaveToHistoryBeforEdit(_element.Tag as CustomElement);
        }

        /// <summary>
        /// Opens the opacity panel for the menu's element; _element is switched before the slider
        /// is set to that element's current opacity, and the undo snapshot follows.
        /// </summary>
        private void OnElementOpacity(Object sender, RoutedEventArgs e)
        {
            Api.LogEvent("OPACITY");
            if (_element != null &&
                _element is StackPanel)
            {
                (_element as StackPanel).Background = null;
            }
            EditOpacityPannel.Visibility = System.Windows.Visibility.Visible;
            _element = (sender as MenuItem).Tag as FrameworkElement;
            OpacitySlider.Value = _element.Opacity;
            _screen.SaveToHistoryBeforEdit(_element.Tag as CustomElement);
        }

        /// <summary>
        /// Opens the 3D panel for the menu's element and loads the sliders from its PlaneProjection
        /// X and Y rotations before taking the undo snapshot.
        /// </summary>
        private void OnElement3D(Object sender, RoutedEventArgs e)
        {
            Api.LogEvent("3D");
            if (_element != null &&
                _element is StackPanel)
            {
                (_element as StackPanel).Background = null;
            }
            Edit3DPannel.Visibility = System.Windows.Visibility.Visible;
            _element = (sender as MenuItem).Tag as FrameworkElement;
            slider3Dx.Value = (_element.Projection as PlaneProjection).RotationX;
            slider3Dy.Value = (_element.Projection as PlaneProjection).RotationY;
            _screen.SaveToHistoryBeforEdit(_element.Tag as CustomElement);
        }
        /// <summary>
        /// Builds the visual for one model element and adds it to the canvas. Text becomes a
        /// wrapped TextBlock inside a fixed-size StackPanel; other types become an Ellipse, a path
        /// shape, or a Rectangle for any other type. Position and all rotations are held in a
        /// PlaneProjection, and gesture handlers and a context menu are attached. On any exception
        /// it logs, shows a message and returns null, which callers use to drop or skip the
        /// element.
        /// </summary>
        private FrameworkElement addElement(CustomElement elem)
        {
            try
            {
                FrameworkElement result;

                if (elem.type == CustomElement.CustomElementType.Text)
                {
                    var textBlock = new TextBlock();
                    textBlock.Text = elem.text;
                    textBlock.FontSize = elem.fontsize;
                    textBlock.Foreground = new SolidColorBrush(elem.textcolor);
                    textBlock.TextWrapping = TextWrapping.Wrap;
                    textBlock.TextAlignment = TextAlignment.Left;
                    if (elem.isbold)
                    {
                        textBlock.FontWeight = FontWeights.Bold;
                    }
                    else
                    {
                        textBlock.FontWeight = FontWeights.Normal;
                    }
                    if (elem.isitalic)
                    {
                        textBlock.FontStyle = FontStyles.Italic;
                    }
                    else
                    {
                        textBlock.FontStyle = FontStyles.Normal;
                    }
                    if (elem.fontfamily != null)
                    {
                        textBlock.FontFamily = new FontFamily(elem.fontfamily);    
                    }
                    var sp = new StackPanel();
                    sp.Width = elem.width;
                    // A stored height of 0 is replaced by the TextBlock's ActualHeight, and that
                    // value is written back to the model.
                    if (elem.height == 0)
                    {
                        elem.height = textBlock.ActualHeight;
                    }
                    sp.Height = elem.height;
                    sp.Children.Add(textBlock);
                    result = sp;
                }
                else
                {
                    Shape p;
                    if (elem.type == CustomElement.CustomElementType.Ellipse)
                    {
                        p = new Ellipse();
                    }
                    else if (elem.type == CustomElement.CustomElementType.Path)
                    {
                        p = ShapeTools.CreatePath(elem.pathtype);
                    }
                    else
                    {
                        p = new Rectangle();
                    }

                    p.Width = elem.width;
                    p.Height = elem.height;

                    // A stored color with alpha 0 is drawn with the theme accent brush for both
                    // fill and stroke.
                    if (elem.color.A == 0)
                    {
                        p.Fill = p.Stroke = Resources["PhoneAccentBrush"] as Brush;
                    }
                    else
                    {
                        p.Stroke = p.Fill = new SolidColorBrush(elem.color);
                    }
                    p.StrokeThickness = elem.border;
                    // An image source replaces only the fill; the stroke set above stays.
                    if (elem.hasSource)
                    {
                        var brush = new ImageBrush();
                        brush.ImageSource = elem.source;
                        brush.Stretch = Stretch.UniformToFill;
                        p.Fill = brush;
                    }
                    result = p;
                }
                
               

                // Top-left alignment puts every element's layout origin at the same corner, so its
                // position comes only from the projection offsets.
                result.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                result.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                result.Opacity = elem.opacity;


                // Rotation centers of 0.5 turn the element around its middle. GlobalOffsetX and
                // GlobalOffsetY place it by the model's left and top, which the manipulation and
                // nudge handlers update later.
                result.Projection = new PlaneProjection
                {
                    CenterOfRotationX = 0.5,
                    CenterOfRotationY = 0.5,
                    CenterOfRotationZ = 0.5,
                    RotationX = elem.rotation3Dx,
                    RotationY = elem.rotation3Dy,
                    RotationZ = elem.rotation,
                    GlobalOffsetX = elem.left,
                    GlobalOffsetY = elem.top
                };

                result.ManipulationStarted += new EventHandler<ManipulationStartedEventArgs>(OnManipulationStarted);
                result.ManipulationDelta += new EventHandler<ManipulationDeltaEventArgs>(OnManipulationDelta);
                result.ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(OnManipulationCompleted);
                result.DoubleTap += new EventHandler<System.Windows.Input.GestureEventArgs>(element_DoubleTap);
                // A hold marks the element as moved, so releasing after a long press does not
                // count as a tap that opens the editor.
                result.Hold += new EventHandler<System.Windows.Input.GestureEventArgs>(OnHold);

                //Context menu handling
                var elementMenu = new ContextMenu();

                // Each menu item carries the visual in Tag, so its handler acts on the element
                // whose menu was opened.
                MenuItem menuItem;
                menuItem = new MenuItem();

                menuItem.Header = AppResources.MENU_CONTEXT_edit;
                menuItem.Tag = result;
                menuItem.Click += new RoutedEventHandler(OnEditElement);
                elementMenu.Items.Add(menuItem);

                menuItem = new MenuItem();

                menuItem.Header = AppResources.MENU_CONTEXT_delete;
                menuItem.Tag = result;
                menuItem.Click += new RoutedEventHandler(OnDeleteElement);
                elementMenu.Items.Add(menuItem);

                menuItem = new MenuItem();

                menuItem.Header = AppResources.MENU_CONTEXT_copy;
                menuItem.Tag = result;
                menuItem.Click += new RoutedEventHandler(OnCopyElement);
                elementMenu.Items.Add(menuItem);


                menuItem = new MenuItem();

                menuItem.Header = AppResources.MENU_CONTEXT_dropback;
                menuItem.Tag = result;
                menuItem.Click += new RoutedEventHandler(OnToBackElement);
                elementMenu.Items.Add(menuItem);

                menuItem = new MenuItem();
                menuItem.Header = "3D";
                menuItem.Tag = result;
                menuItem.Click += new RoutedEventHandler(OnElement3D);
                elementMenu.Items.Add(menuItem);

                menuItem = new MenuItem();

                menuItem.Header = AppResources.MENU_CONTEXT_clarify;
                menuItem.Tag = result;
                menuItem.Click += new RoutedEventHandler(OnResizeElement);
                elementMenu.Items.Add(menuItem);

                menuItem = new MenuItem();

                menuItem.Header = AppResources.MENU_CONTEXT_transparency;
                menuItem.Tag = result;
                menuItem.Click += new RoutedEventHandler(OnElementOpacity);
                elementMenu.Items.Add(menuItem);
                
                ContextMenuService.SetContextMenu(result, elementMenu);


                // Tag is set and the visual added only after every step that could throw, so a
                // failed build leaves nothing on the canvas.
                result.Tag = elem;
                DrawingPannel.Children.Add(result);
                return result;
            }
            catch(Exception ex)
            {
                Api.LogError("ADDELEMENT",ex);
                MessageBox.Show(AppResources.MSG_element_save_ex, AppResources.MSG_element_save_exCAP, MessageBoxButton.OK);
                return null;
            }
        }


        #endregion

        #region DoubleTap


        /// <summary>
        /// With tap-to-edit off, a double tap on the selection renders, saves and opens its editor.
        /// With tap-to-edit on, a single tap already does this in OnManipulationCompleted, so this
        /// handler returns.
        /// </summary>
        void element_DoubleTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (_element == null)
                return;

            // Settings are read through ToString and Boolean.Parse; a missing key makes the
            // settings indexer throw.
            if (Boolean.Parse(System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["isEditOnTap"].ToString()))
            {
                return;
            }

            var wB = new WriteableBitmap(DrawingPannel, null);
            _screen.preview = wB;
            
            App.SaveData();
            if ((_element.Tag as CustomElement).type == CustomElement.CustomElementType.Text)
            {
                Api.LogEvent("EDITTEXT_DT");
                NavigationService.Navigate(new Uri("/EditTextPage.xaml" + String.Format("?Screen={0}&Element={1}", _screenIndex, _screen.elements.IndexOf(_element.Tag as CustomElement)), UriKind.Relative));
            }
            else
            {
                Api.LogEvent("EDITELEM_DT");
                NavigationService.Navigate(new Uri("/EditElementPage.xaml" + String.Format("?Screen={0}&Element={1}", _screenIndex, _screen.elements.IndexOf(_element.Tag as CustomElement)), UriKind.Relative));
            }
            e.Handled = true;
        }

        private void OnHold(object sender, System.Windows.Input.GestureEventArgs e)
        {
            _elementMoved = true;
        }


        #endregion

        /// <summary>
        /// Asks the screen to restore its last history item. On success the whole canvas is rebuilt
        /// from the model; otherwise a toast says there is nothing to undo.
        /// </summary>
        private void OnUndoEvent(Object sender, EventArgs e)
        {
            Api.LogEvent("UNDO");
            var result = _screen.RestoreHistoryItem();
            if (result)
            {
                ReinitScreen();
            }
            else
            {
                var toast = new Coding4Fun.Phone.Controls.ToastPrompt() { Title = AppResources.MSG_NoUndo };
                toast.Show();
            }
        }

        /// <summary>
        /// Toggles the calendar panel and its model flag, and does nothing while the date controls
        /// are hidden, the same rule ReinitScreen applies.
        /// </summary>
        private void OnCalendarEvent(Object sender, EventArgs e)
        {
            if (!_screen.showDateControls)
                return;
            if (pnCalendar.Visibility == System.Windows.Visibility.Visible)
            {
                pnCalendar.Visibility = System.Windows.Visibility.Collapsed;
                _screen.showCalendar = false;
            }
            else
            {
                pnCalendar.Visibility = System.Windows.Visibility.Visible;
                _screen.showCalendar = true;
            }
        }

        /// <summary>
        /// Toggles the music panel together with its model flag.
        /// </summary>
        private void OnMusicEvent(Object sender, EventArgs e)
        {
            if (pnMusic.Visibility == System.Windows.Visibility.Visible)
            {
                pnMusic.Visibility = System.Windows.Visibility.Collapsed;
                _screen.showZuneControls = false;
            }
            else
            {
                pnMusic.Visibility = System.Windows.Visibility.Visible;
                _screen.showZuneControls = true;
            }
        }

        /// <summary>
        /// Uses lblTime's visibility as the state of all date controls. Hiding them also hides the
        /// calendar and clears its flag; showing them leaves the calendar off until it is toggled.
        /// </summary>
        private void OnDateEvent(Object sender, EventArgs e)
        {
            if (lblTime.Visibility == System.Windows.Visibility.Visible)
            {
                lblTime.Visibility =
                    lblDayInWeek.Visibility =
                    lblDay.Visibility =
                    pnCounters.Visibility =  System.Windows.Visibility.Collapsed;
                _screen.showDateControls = false;

                pnCalendar.Visibility = System.Windows.Visibility.Collapsed;
                _screen.showCalendar = false;

            }
            else
            {
                lblTime.Visibility =
                    lblDayInWeek.Visibility =
                    lblDay.Visibility =
                    pnCounters.Visibility = System.Windows.Visibility.Visible;
                _screen.showDateControls = true;
            }
        }

        /// <summary>
        /// Sends the current solid background color to the picker as hex without the '#'.
        /// Color.ToString gives "#AARRGGBB", so black, "#FF000000", is sent as "FF000000". An image
        /// background sends black.
        /// </summary>
        private void OnColorEvent(Object sender, EventArgs e)
        {
            Api.LogEvent("BACKCOLOR");
            var Hex = Colors.Black.ToString();

            if (DrawingPannel.Background is SolidColorBrush)
            {
                Hex = (DrawingPannel.Background as SolidColorBrush).Color.ToString();
            }

            Hex = Hex.Substring(1);

            NavigationService.Navigate(new Uri("/ColorPickerPage.xaml" + String.Format("?color={0}", Hex), UriKind.Relative));
        }

        /// <summary>
        /// Picker callback; the chosen color replaces any image background in both the canvas and
        /// the model.
        /// </summary>
        public void OnPickerResultColor(Color color)
        {
            DrawingPannel.Background = new SolidColorBrush(color);
            _screen.background = null;
            _screen.backgroundColor = color;
        }


        /// <summary>
        /// Closes the nudge panel and removes the text highlight; OnManipulationStarted also calls
        /// it with null arguments.
        /// </summary>
        private void OnEndSizeEdit(Object sender, RoutedEventArgs e)
        {
            EditSizePannel.Visibility = System.Windows.Visibility.Collapsed;
            if (_element != null &&
                _element is StackPanel)
            {
                (_element as StackPanel).Background = null;
            }
        }

        #region Multi Touch

        /// <summary>
        /// Runs for every touch frame while the page is shown and stores gesture geometry for
        /// OnManipulationDelta: the uniform pinch ratio, per-axis ratios relative to the selection,
        /// the change in two-finger angle and the single-finger position. Nothing here changes the
        /// element, and any exception is ignored so a bad frame only skips an update.
        /// </summary>
        void Touch_FrameReported(object sender, TouchFrameEventArgs e)
        {
            // Called before the selection check so the uniform pinch ratio is tracked even with
            // nothing selected.
            Touch_FrameReported_Back(sender, e);
            if (_element == null)
                return;

            try
            {
                TouchPointCollection tps1 = e.GetTouchPoints(_element);
                if (tps1.Count == 2)
                {
                    if (!isZoomIsStarted)
                    {
                        // Fingers at x 100 and 200 give xsAtStart 100; if they later sit at 80 and
                        // 230, zoomKoefX is 150 / 100 = 1.5.
                        xsAtStart = Math.Abs(tps1[0].Position.X - tps1[1].Position.X);
                        ysAtStart = Math.Abs(tps1[0].Position.Y - tps1[1].Position.Y);
                        isZoomIsStarted = true;
                        zoomKoefX = 1;
                        zoomKoefY = 1;
                    }
                    else
                    {
                        var xs = Math.Abs(tps1[0].Position.X - tps1[1].Position.X);
                        var ys = Math.Abs(tps1[0].Position.Y - tps1[1].Position.Y);
                        zoomKoefX = xs / xsAtStart;
                        zoomKoefY = ys / ysAtStart;
                    }
                }

                // Angle and drag use canvas coordinates, unlike the per-axis zoom above, which is
                // measured relative to the element.
                TouchPointCollection tps = e.GetTouchPoints(DrawingPannel);
                if (tps.Count == 2)
                {
                    if (!isRotateIsStarted)
                    {
                        isRotateIsStarted = true;

                        // Atan only covers −90 to 90 degrees, so 180 is added when the second
                        // finger is left of the first to tell opposite directions apart: points
                        // (0,0) and (−10,10) give atan(10 / −10) = −45, then 135.
                        angleAtStart = Math.Atan((tps[1].Position.Y - tps[0].Position.Y) / (tps[1].Position.X - tps[0].Position.X)) * 180 / Math.PI;
                        if (tps[1].Position.X < tps[0].Position.X)
                        {
                            angleAtStart += 180;
                        }
                        angleDelta = 0;
                        angleElemAtStart = (_element.Tag as CustomElement).rotation;
                    }
                    else
                    {
                        tps = e.GetTouchPoints(DrawingPannel);
                        double ad = Math.Atan((tps[1].Position.Y - tps[0].Position.Y) / (tps[1].Position.X - tps[0].Position.X)) * 180 / Math.PI;
                        if (tps[1].Position.X < tps[0].Position.X)
                        {
                            ad += 180;
                        }
                        // A start angle of 30 and a current angle of 50 give angleDelta 20;
                        // OnManipulationDelta then sets the rotation to angleElemAtStart − 20.
                        angleDelta = ad - angleAtStart;
                    }
                }
                else if (tps.Count == 1)
                {
                    // Only the first single-finger frame of a gesture sets the start point; later
                    // frames update only the current point.
                    if (!isTranslateStarted)
                    {
                        pointAtStart = tps[0].Position;
                        isTranslateStarted = true;
                    }
                    pointCurrent = tps[0].Position;
                }
            }
            catch (Exception)
            {
            }
            
        }

        /// <summary>
        /// Tracks a uniform pinch over ContentPanel. The spread is the sum of the X and Y finger
        /// distances, and zoomKoef is the current spread over the starting spread: a start of 60 +
        /// 40 = 100 and a current 90 + 60 = 150 give 1.5.
        /// </summary>
        void Touch_FrameReported_Back(object sender, TouchFrameEventArgs e)
        {
            TouchPointCollection tps1 = e.GetTouchPoints(ContentPanel);
            if (tps1.Count == 2)
            {
                if (!isBackZoomIsStarted)
                {
                    sAtStart = Math.Abs(tps1[0].Position.X - tps1[1].Position.X) + Math.Abs(tps1[0].Position.Y - tps1[1].Position.Y);
                    
                    isBackZoomIsStarted = true;
                    zoomKoef = 1;
                    zoomBackCenter = new Point((tps1[0].Position.X + tps1[1].Position.X) / 2, (tps1[0].Position.Y + tps1[1].Position.Y) / 2);
                }
                else
                {
                    var s = Math.Abs(tps1[0].Position.X - tps1[1].Position.X) + Math.Abs(tps1[0].Position.Y - tps1[1].Position.Y);
                    zoomKoef = s / sAtStart;
                }
            }
        }

        /// <summary>
        /// Starts a gesture on an element: closes every edit panel, makes the touched canvas child
        /// the selection at half opacity, may move it to the top, and clears all gesture flags so
        /// the next touch frames capture fresh start values. The element is snapshotted for undo
        /// before anything changes.
        /// </summary>
        private void OnManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            OnEndSizeEdit(sender,null);
            OnEndOpacityEdit(sender, null);
            OnEnd3DEdit(sender, null);
            if (_element != null &&
                _element is StackPanel)
            {
                (_element as StackPanel).Background = null;
            }
            if (sender is FrameworkElement && 
                (sender as FrameworkElement).Parent == DrawingPannel)
            {
                _element = sender as FrameworkElement;
                _elementMoved = false;
                // Half opacity is only a cue during the gesture; OnManipulationCompleted restores
                // the stored opacity from the model.
                _element.Opacity = 0.5;

                //Поднимаем на верх
                if (Boolean.Parse(System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["isDropToTopOnTouch"].ToString()))
                {
                    var elem = _element.Tag as CustomElement;
                    // Moving to the top means moving to the end of both the model list and the
                    // canvas children; an element already last is left alone and gets no history
                    // entry.
                    if (elem != _screen.elements[_screen.elements.Count - 1])
                    {
                        _screen.SaveToHistoryBeforDropTop(elem);
                        _screen.elements.Remove(elem);
                        DrawingPannel.Children.Remove(_element);
                        _screen.elements.Add(elem);
                        DrawingPannel.Children.Add(_element);
                    }
                }

                if (_element != null &&
                    _element is StackPanel)
                {
                    (_element as StackPanel).Background = new SolidColorBrush(Colors.LightGray);
                }
            }

            // These read _element whether or not it changed above, so the current selection's size
            // becomes the base for pinch scaling.
            widthAtStart = _element.Width;
            heightAtStart = _element.Height;
            
            isZoomIsStarted = false;
            isRotateIsStarted = false;
            isBackZoomIsStarted = false;
            isTranslateStarted = false;
            angleElemAtStart = (_element.Tag as CustomElement).rotation;
            // The start position comes from the model, not the visual, so drag offsets are added
            // to the stored left and top.
            pointElementAtStart = new Point((_element.Tag as CustomElement).left, (_element.Tag as CustomElement).top);
            _screen.SaveToHistoryBeforEdit(_element.Tag as CustomElement);
        }

        /// <summary>
        /// Ends a gesture: restores the element's stored opacity and removes the highlight. If
        /// tap-to-edit is on and nothing moved the element, the gesture counts as a tap and opens
        /// the editor. All gesture state returns to neutral values so a later delta cannot reuse
        /// old ratios or angles.
        /// </summary>
        private void OnManipulationCompleted(Object sender, ManipulationCompletedEventArgs e)
        {
            if (_element != null)
            {
                _element.Opacity = (_element.Tag as CustomElement).opacity;
                if (_element != null &&
                    _element is StackPanel)
                {
                    (_element as StackPanel).Background = null;
                }

                if (Boolean.Parse(System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["isEditOnTap"].ToString()) && !_elementMoved)
                {
                    var wB = new WriteableBitmap(DrawingPannel, null);
                    _screen.preview = wB;
                    
                    App.SaveData();
                    if ((_element.Tag as CustomElement).type == CustomElement.CustomElementType.Text)
                    {
                        Api.LogEvent("EDITTEXT_T");
                        NavigationService.Navigate(new Uri("/EditTextPage.xaml" + String.Format("?Screen={0}&Element={1}", _screenIndex, _screen.elements.IndexOf(_element.Tag as CustomElement)), UriKind.Relative));
                    }
                    else
                    {
                        Api.LogEvent("EDITELEM_T");
                        NavigationService.Navigate(new Uri("/EditElementPage.xaml" + String.Format("?Screen={0}&Element={1}", _screenIndex, _screen.elements.IndexOf(_element.Tag as CustomElement)), UriKind.Relative));
                    }
                }
            }
            isZoomIsStarted = false;
            isRotateIsStarted = false;
            isBackZoomIsStarted = false;
            isTranslateStarted = false;
            zoomKoefX = 1;
            zoomKoefY = 1;
            zoomKoef = 1;
            angleDelta = 0;
            // OnManipulationStarted loads this again from the model before the next gesture.
            angleElemAtStart = 0;
        }

        /// <summary>
        /// Applies one gesture frame to the selection using values gathered by Touch_FrameReported.
        /// A positive scale on both axes is a pinch that resizes or rotates, depending on two
        /// settings; otherwise any translation moves the element to its start position plus the
        /// finger offset. The projection offsets are then refreshed from the model, and any
        /// exception returns without touching the visual.
        /// </summary>
        private void OnManipulationDelta(Object sender, ManipulationDeltaEventArgs e)
        {
            if (_element != null)
            {
                var elem = _element.Tag as CustomElement;

                try
                {
                    if (e.DeltaManipulation.Scale.X > 0 && e.DeltaManipulation.Scale.Y > 0)
                    {
                        var rotation = Boolean.Parse(System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["isRotateOnMultitouch"].ToString());

                        if (Boolean.Parse(System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["isResizeOnMultitouch"].ToString()))
                        {

                            _elementMoved = true;
                            var lastWidth = _element.Width;
                            var lastHeigth = _element.Height;
                            // Sizes come from the start size times the ratio, not from the
                            // previous frame, so errors do not accumulate; with rotation on, the
                            // uniform zoomKoef replaces the per-axis ratios.
                            var newWidth = widthAtStart * zoomKoefX;
                            var newHeight = heightAtStart * zoomKoefY;
                            if (rotation)
                            {
                                newWidth = widthAtStart * zoomKoef;
                                newHeight = heightAtStart * zoomKoef;
                            }
                            // Width is kept between 3 and the screen width, and height between 3
                            // and the screen height minus 300; on a screen 800 high, a height of
                            // 600 is cut to 500.
                            if (newWidth > _screen.width)
                            {
                                newWidth = _screen.width;
                            }
                            if (newHeight > (_screen.height - 300))
                            {
                                newHeight = _screen.height - 300;
                            }
                            if (newWidth < 3)
                            {
                                newWidth = 3; 
                            }
                            if (newHeight < 3)
                            {
                                newHeight = 3; 
                            }

                            _element.Width = newWidth;
                            _element.Height = newHeight;
                            elem.width = newWidth;
                            elem.height = newHeight;
                            // Shifting left by half the growth keeps the element centered: 100
                            // wide growing to 150 moves left by 25. Top is shifted only when the
                            // old height was a number, since a NaN height would turn top into NaN.
                            elem.left -= (_element.Width - lastWidth) / 2;
                            if (!Double.IsNaN(lastHeigth))
                            {
                                elem.top -= (_element.Height - lastHeigth) / 2;
                            }
                        }

                        if (rotation)
                        {
                            // Rotation is the start rotation minus the finger angle change: a
                            // start of 10 and a 30-degree turn give −20.
                            _elementMoved = true;
                            (_element.Tag as CustomElement).rotation = angleElemAtStart - angleDelta;
                            (_element.Projection as PlaneProjection).RotationZ = (_element.Tag as CustomElement).rotation;
                        }
                    }
                    else if (e.DeltaManipulation.Translation.X != 0 || e.DeltaManipulation.Translation.Y != 0)
                    {
                        _elementMoved = true;
                        if (Double.IsNaN(elem.top))
                        {
                            elem.top = 0;
                        }
                        // An element that started at left 100, with the finger starting at x 50
                        // and now at 80, gets left 130.
                        elem.left = pointElementAtStart.X + (pointCurrent.X - pointAtStart.X);
                        elem.top = pointElementAtStart.Y + (pointCurrent.Y - pointAtStart.Y);


                    }
                }
                catch (Exception)
                {
                    return;
                }
                (_element.Projection as PlaneProjection).GlobalOffsetX = elem.left;
                (_element.Projection as PlaneProjection).GlobalOffsetY = elem.top;
                // Handled stops the manipulation from reaching the parent controls.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Nudge buttons move the selection one pixel and re-apply both projection offsets from the
        /// model; they need a selected element.
        /// </summary>
        private void OnMoveUp(Object sender, RoutedEventArgs e)
        {
            var elem = _element.Tag as CustomElement;
            elem.top -= 1;
            (_element.Projection as PlaneProjection).GlobalOffsetX = elem.left;
            (_element.Projection as PlaneProjection).GlobalOffsetY = elem.top;
        }

        private void OnMoveDown(Object sender, RoutedEventArgs e)
        {
            var elem = _element.Tag as CustomElement;
            elem.top += 1;
            (_element.Projection as PlaneProjection).GlobalOffsetX = elem.left;
            (_element.Projection as PlaneProjection).GlobalOffsetY = elem.top;
        }

        private void OnMoveLeft(Object sender, RoutedEventArgs e)
        {
            var elem = _element.Tag as CustomElement;
            elem.left -= 1;
            (_element.Projection as PlaneProjection).GlobalOffsetX = elem.left;
            (_element.Projection as PlaneProjection).GlobalOffsetY = elem.top;
        }

        private void OnMoveRight(Object sender, RoutedEventArgs e)
        {
            var elem = _element.Tag as CustomElement;
            elem.left += 1;
            (_element.Projection as PlaneProjection).GlobalOffsetX = elem.left;
            (_element.Projection as PlaneProjection).GlobalOffsetY = elem.top;
        }

        /// <summary>
        /// Size steps change the visual and the model together by one pixel. Decreases stop once
        /// the value is below 3, so from 3 it still steps to 2; increases stop at 500 for height
        /// and 480 for width.
        /// </summary>
        private void OnSizeHeightDecrease(Object sender, RoutedEventArgs e)
        {
            if (_element.Height < 3)
                return;
            _element.Height -= 1;
            (_element.Tag as CustomElement).height -= 1;
        }

        private void OnSizeHeightIncrease(Object sender, RoutedEventArgs e)
        {
            if (_element.Height >= 500)
                return;

            _element.Height += 1;
            (_element.Tag as CustomElement).height += 1;
        }

        private void OnSizeWidthDecrease(Object sender, RoutedEventArgs e)
        {
            if (_element.Width < 3)
                return;
            _element.Width -= 1;
            (_element.Tag as CustomElement).width -= 1;
        }

        private void OnSizeWidthIncrease(Object sender, RoutedEventArgs e)
        {
            if (_element.Width >= 480)
                return;
            _element.Width += 1;
            (_element.Tag as CustomElement).width += 1;
        }


        /// <summary>
        /// Rotation buttons change the model angle by one degree and copy it to the projection's Z
        /// rotation; left adds and right subtracts.
        /// </summary>
        private void OnRotateLeft(Object sender, RoutedEventArgs e)
        {
            (_element.Tag as CustomElement).rotation += 1;
            (_element.Projection as PlaneProjection).RotationZ = (_element.Tag as CustomElement).rotation;
        }

        private void OnRotateRight(Object sender, RoutedEventArgs e)
        {
            (_element.Tag as CustomElement).rotation -= 1;
            (_element.Projection as PlaneProjection).RotationZ = (_element.Tag as CustomElement).rotation;
        }

        #endregion

        /// <summary>
        /// Applies the new slider value to both the visual and the model, and ignores changes when
        /// nothing is selected or the selection has no model in Tag.
        /// </summary>
        private void OnOpacityChanged(Object sender, RoutedPropertyChangedEventArgs<Double> e)
        {
            if (_element == null)
                return;

            if (!(_element.Tag is CustomElement))
                return;

            _element.Opacity = e.NewValue;
            (_element.Tag as CustomElement).opacity = e.NewValue;
        }

        private void OnEndOpacityEdit(Object sender, RoutedEventArgs e)
        {
            EditOpacityPannel.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// The 3D handlers write the slider value to the projection and the model together; this
        /// one covers the X rotation.
        /// </summary>
        private void On3D1Changed(Object sender, RoutedPropertyChangedEventArgs<Double> e)
        {
            if (_element == null)
                return;

            if (!(_element.Tag is CustomElement))
                return;

            (_element.Projection as PlaneProjection).RotationX = e.NewValue;
            (_element.Tag as CustomElement).rotation3Dx = e.NewValue;
        }
        private void On3D2Changed(Object sender, RoutedPropertyChangedEventArgs<Double> e)
        {
            if (_element == null)
                return;

            if (!(_element.Tag is CustomElement))
                return;

            (_element.Projection as PlaneProjection).RotationY = e.NewValue;
            (_element.Tag as CustomElement).rotation3Dy = e.NewValue;
        }
        /// <summary>
        /// Z rotation shares the model's rotation field with pinch rotation and the rotate buttons.
        /// </summary>
        private void On3D3Changed(Object sender, RoutedPropertyChangedEventArgs<Double> e)
        {
            if (_element == null)
                return;

            if (!(_element.Tag is CustomElement))
                return;

            (_element.Projection as PlaneProjection).RotationZ = e.NewValue;
            (_element.Tag as CustomElement).rotation = e.NewValue;
        }
        private void OnEnd3DEdit(Object sender, RoutedEventArgs e)
        {
            Edit3DPannel.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void OnSettingsEvent(Object sender, EventArgs e)
        {
            Api.LogEvent("SETTINGS_EDITPAGE");
            NavigationService.Navigate(new Uri("/SettingsPage.xaml", UriKind.Relative));
        }

        private void SomaAdBanner_AdClick(object sender, EventArgs e)
        {
            Api.LogEvent("SOMAAD_CLICK_E");
        }

        /// <summary>
        /// Logs the ad error description as an event parameter; the other ad handlers only log
        /// events.
        /// </summary>
        public void SomaAdBanner_AdError(object sender, string ErrorCode, string ErrorDescription)
        {
            var prm = new List<Parameter>();
            prm.Add(new Parameter("description", ErrorDescription));
            Api.LogEvent("SOMAAD_ERROR_E",prm);
        }

        private void SomaAdBanner_NewAdAvailable(object sender, EventArgs e)
        {
            Api.LogEvent("SOMAAD_NEW_E");
        }
    }
}
