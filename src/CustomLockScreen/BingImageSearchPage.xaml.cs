/*
 * Searches Bing images for a lock-screen background or frame and shows the results as a
 * three-column grid of thumbnails with pixel sizes, paged 12 at a time through a Load more button.
 * Typing or arriving on the page starts a fresh search (OnTextInput), LoadMore sends the
 * asynchronous request, and OnSearchCompleted appends the buttons. requestOffset serves as both
 * the paging offset and the grid slot counter. Tapping a thumbnail remembers the result and
 * navigates to BingImagePage, and OnNavigatedFrom hands it the URL and screen index. If that page
 * reports a selection, this page steps back at once.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using CustomLockScreen.MyBingService;
using Tools;
using System.Windows.Resources;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using FlurryWP7SDK.Models;

namespace CustomLockScreen
{
    public partial class BingImageSearchPage : PhoneApplicationPage
    {
        /// <summary>
        /// Results asked for per request; the grid lays them out three per row.
        /// </summary>
        const int COUNT_PER_PAGE = 12;

        /// <summary>
        /// Number of results placed so far; it gives the next request's offset and each new
        /// button's grid cell.
        /// </summary>
        uint requestOffset = 0;
        string requestQuery = "";

        int _screenIndex;
        CustomScreen _screen;

        ImageResult _selectedImage;
        /// <summary>
        /// The most recent request; OnSearchCompleted drops responses whose user state is a
        /// different request.
        /// </summary>
        SearchRequest _pendingRequest;

        /// <summary>
        /// Set by BingImagePage when the user applies an image; the next OnNavigatedTo then goes
        /// straight back.
        /// </summary>
        public bool isSelectedForBackground { get; set; }
        private BingPortTypeClient client = new BingPortTypeClient();
        public BingImageSearchPage()
        {
            InitializeComponent();
            client.SearchCompleted += new EventHandler<SearchCompletedEventArgs>(OnSearchCompleted);
            tbSearchPattern.Focus();

            // Restores the last normal-mode query, or "background" on first use.
            var settings = IsolatedStorageSettings.ApplicationSettings;
            if (settings.Contains("bing_last_pattern"))
            {
                tbSearchPattern.Text = settings["bing_last_pattern"] as string;
            }
            else
            {
                tbSearchPattern.Text = "background";
            }
        }

        private bool isForFrame = false;
        protected override void OnNavigatedTo(NavigationEventArgs args)
        {
            FlurryWP7SDK.Api.LogPageView();
            // After an image is applied, the results page is skipped on the way back to the
            // previous page.
            if (isSelectedForBackground)
            {
                NavigationService.GoBack();
            }
            // _screen is only null on the first arrival; returning from the image page keeps the
            // existing results and does not search again.
            if (_screen == null)
            {
                var linkData = NavigationContext.QueryString;
                if (linkData.ContainsKey("Screen"))
                {
                    _screenIndex = Int32.Parse(linkData["Screen"]);
                    // An index at or past the end leaves _screen null; the aspect and thumbnail
                    // code later read its width and height.
                    if (_screenIndex < App.screens.Count)
                    {
                        _screen = App.screens[_screenIndex];
                    }
                }
                // Frame mode searches a fixed "frame" query and hides the search box, so the user
                // cannot edit it.
                if (linkData.ContainsKey("frame"))
                {
                    tbSearchPattern.Text = "frame";
                    isForFrame = true;
                    tbSearchPattern.Visibility = System.Windows.Visibility.Collapsed;
                }
                // Starts the first search with the restored, default or frame query.
                OnTextInput(null, null);
            }
            base.OnNavigatedTo(args);
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Passes the tapped result only when navigating forward to the image page, then clears
            // it so a later navigation carries nothing stale.
            if (_selectedImage != null && e.Content is BingImagePage)
            {
                (e.Content as BingImagePage).ImageUrl = _selectedImage.MediaUrl;
                (e.Content as BingImagePage).TargetScreen = this._screenIndex;
                _selectedImage = null;
            }
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Starts a new search: clears all thumbnails and rows and resets the offset. Only
        /// normal-mode queries are persisted. An empty box just leaves the grid empty.
        /// </summary>
        private void OnTextInput(object sender, TextCompositionEventArgs e)
        {
            ContentPanel.Children.Clear();
            ContentPanel.RowDefinitions.Clear();
            if (tbSearchPattern.Text.Length > 0)
            {
                requestOffset = 0;
                requestQuery = tbSearchPattern.Text;
                if (isForFrame == false)
                {
                    IsolatedStorageSettings.ApplicationSettings["bing_last_pattern"] = requestQuery;
                    IsolatedStorageSettings.ApplicationSettings.Save();
                }
                LoadMore();
            }
        }

        /// <summary>
        /// Hides Load more while a request is outstanding; OnSearchCompleted shows it again only if
        /// more results remain.
        /// </summary>
        private void LoadMore()
        {
            btnLoadMore.Visibility = System.Windows.Visibility.Collapsed;
            this.Focus();

            var imageRequest = new ImageRequest();
            imageRequest.Count = COUNT_PER_PAGE;
            imageRequest.CountSpecified = true;
            imageRequest.Offset = requestOffset;
            imageRequest.OffsetSpecified = true;
            if (isForFrame)
            {
                string aspect = "Aspect:Tall";
                // Frame searches ask for graphics matching the screen shape. Sides within 100
                // pixels are Square, wider is Wide, and otherwise Tall. For example, 768x1280
                // gives Tall.
                if (Math.Abs(_screen.width - _screen.height) < 100)
                {
                    aspect = "Aspect:Square";
                }
                else
                    if (_screen.width > _screen.height)
                    {
                        aspect = "Aspect:Wide";
                    }
                imageRequest.Filters = new string[] { "Style:Graphics", aspect };
            }


            var request = new SearchRequest();
            request.Image = imageRequest;
            request.AppId = "YOUR_BING_APP_ID";
            request.Query = requestQuery;
            request.Sources = new[] { SourceType.Image };

            try
            {
                var ps = new List<Parameter>();
                ps.Add(new Parameter("query", requestQuery));
                FlurryWP7SDK.Api.LogEvent("BING_SEARCH", ps);
                var prgLoading = new ProgressIndicator() { IsVisible = true, IsIndeterminate = true, Text = AppResources.BINGSEARCH_searching };
                SystemTray.SetProgressIndicator(this, prgLoading);
                // The request also travels as user state, so the completion handler can match it
                // against _pendingRequest.
                _pendingRequest = request;
                client.SearchAsync(request, request);
            }
            catch (Exception ex) { FlurryWP7SDK.Api.LogError("BING_SEARCH_EX", ex); var prgLoading = new ProgressIndicator() { IsVisible = false }; SystemTray.SetProgressIndicator(this, prgLoading); }
        }

        void OnSearchCompleted(object sender, SearchCompletedEventArgs e)
        {
            // Stale completions are ignored entirely, and they leave the spinner as it is.
            if (e.UserState != _pendingRequest) return;
            var prgLoading = new ProgressIndicator() { IsVisible = false };
            SystemTray.SetProgressIndicator(this, prgLoading);
            if (e.Error != null)
            {
                FlurryWP7SDK.Api.LogEvent("BING_SEARCH_ERROR");
                MessageBox.Show(AppResources.BINGSEARCH_search_er, AppResources.BINGSEARCH_search_erCAP, MessageBoxButton.OK);
            }
            else
            {
                if (e.Result != null
                    && e.Result.Image != null
                    && e.Result.Image.Results != null)
                {
                    FlurryWP7SDK.Api.LogEvent("BING_SEARCH_OK");
                    var response = e.Result;
                    foreach (var item in response.Image.Results)
                    {
                        // A row is added when the counter starts a new group of three, and the
                        // cell is row offset/3, column offset%3. For example, offset 7 lands in
                        // row 2, column 1.
                        if (requestOffset % 3 == 0) ContentPanel.RowDefinitions.Add(new RowDefinition());

                        var btn = new Button();
                        btn.Margin = new Thickness(-5, -5, -5, -5);
                        btn.Click += new RoutedEventHandler(OnImageClick);
                        btn.Tag = item;

                        Grid grid = new Grid();
                        grid.Margin = new Thickness(-10, -3, -10, -5);

                        Image img = new Image();
                        img.Width = 140;
                        // Thumbnails share the screen's aspect ratio. For example, for 768x1280
                        // the height is 140*1280/768 ≈ 233.
                        img.Height = 140 * _screen.height / _screen.width;
                        img.Stretch = Stretch.UniformToFill;

                        Uri uri = new Uri(item.Thumbnail.Url);
                        BitmapImage bitmapImage = new BitmapImage(uri);
                        img.Source = bitmapImage;
                        grid.Children.Add(img);

                        TextBlock textBlock = new TextBlock();
                        textBlock.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                        // Shows WIDTHxHEIGHT only when the service flagged both as present,
                        // otherwise "?".
                        if (item.WidthSpecified && item.HeightSpecified)
                        {
                            textBlock.Text = string.Format("{0}x{1}", item.Width, item.Height);
                        }
                        else
                        {
                            textBlock.Text = "?";
                        }
                        textBlock.Foreground = this.Resources["PhoneAccentBrush"] as System.Windows.Media.Brush;
                        textBlock.FontSize = 20;
                        textBlock.TextAlignment = TextAlignment.Left;
                        grid.Children.Add(textBlock);

                        btn.Content = grid;

                        Grid.SetRow(btn, (int)(requestOffset) / 3);
                        Grid.SetColumn(btn, (int)(requestOffset) % 3);

                        ContentPanel.Children.Add(btn);
                        requestOffset++;
                    }
                    // Load more stays visible while the service's total exceeds the results
                    // placed.
                    if (e.Result.Image.Total > requestOffset)
                    {
                        btnLoadMore.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        btnLoadMore.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }

        private void OnImageClick(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is ImageResult)
            {
                var result = (sender as Button).Tag as ImageResult;
                FlurryWP7SDK.Api.LogEvent("SELECT_BING_IMAGE");
                _selectedImage = result;
                // The frame flag is forwarded in the query string, where
                // BingImagePage.OnNavigatedTo reads it.
                NavigationService.Navigate(new Uri("/BingImagePage.xaml" + (this.isForFrame ? "?frame=1" : ""), UriKind.Relative));
            }
        }

        private void OnLoadMore(object sender, RoutedEventArgs e)
        {
            LoadMore();
        }
    }
}
