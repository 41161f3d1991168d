/*
 * Shows every saved CustomScreen from the shared App.screens list as one panorama item with a
 * preview image, and lets the user delete, add, copy and open these screens for editing. Each add
 * to App.screens is followed by AddScreen, and a delete removes from both lists at the same index,
 * so the two stay in the same order. Because of this, PanoramaObject.SelectedIndex is used
 * directly as an index into App.screens and passed to EditPage.xaml as the Screen query value. The
 * constructor builds the application bar and rebuilds the panorama from App.screens, and on Loaded
 * an empty list is filled with five built-in templates by AddTemplateScreen. Most actions log an
 * analytics event through FlurryWP7SDK.Api, and in trial mode the SOMA ad banner runs only while
 * this page is shown.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Resources;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Input;
using Microsoft.Phone.Tasks;

using FlurryWP7SDK.Models;

namespace CustomLockScreen
{		
	public partial class MainPage : PhoneApplicationPage
	{
		// Konstruktor
		public MainPage()
		{
			// InitializeComponent has to run first, because PanoramaObject and SomaAdBanner come
			// from the XAML and are used right below.
			InitializeComponent();

            // Erstellt die ApplicationBar und ihre Icons und Menüeneinträge
            BuildApplicationBar();
            
            // entfernt alle Einträge des Panoramas, da diese aus der Liste der Screens neu geladen werden
            PanoramaObject.Items.Clear();

            // lädt für jedes CustomScreen-Element der Liste App.screens ein
            // Panorama-Element im Screen
            int num = 1;
            // Headers are numbered from 1 in list order. For example, a standard first screen and
            // an own second screen get "1. " + Standard_template and "2. " + Own_template. Headers
            // are fixed text and are not renumbered after later deletes.
            foreach (CustomScreen screen in App.screens)
            {
                // Which label a screen gets depends only on its standard flag, not on where it
                // came from.
                AddScreen(screen, num + (screen.standard ? ". " + AppResources.Standard_template : ". " + AppResources.Own_template));
                num++;
            }

            // Event das aufgerufen wird wenn der Screen angezeigt wird
            this.Loaded += new RoutedEventHandler(MainPage_Loaded);

            // Ad errors go to SomaAdBanner_AdError, which forwards the error description as an
            // analytics parameter.
            SomaAdBanner.AdError += new SOMAWP7.SomaAdViewer.OnAdError(SomaAdBanner_AdError);      
        }

        /// <summary>
        /// Replaces the page's bar with a new one holding four icon buttons (delete, add, copy,
        /// info) and two text menu items (add standard templates, settings). Each entry is wired to
        /// one handler of this page, and every label comes from AppResources.
        /// </summary>
        private void BuildApplicationBar()
        {
            // Set the page's ApplicationBar to a new instance of ApplicationBar.
            ApplicationBar = new ApplicationBar();
            // At 0.5 opacity the panorama behind the bar stays partly visible.
            ApplicationBar.Opacity = 0.5;

            // Create a new button and set the text value to the localized string from AppResources.
            ApplicationBarIconButton appBarButton = new ApplicationBarIconButton(new Uri("/Images/appbar.delete.rest.png", UriKind.Relative));
            appBarButton.Text = AppResources.BAR_delete;
            appBarButton.Click += new EventHandler(OnDelete);
            ApplicationBar.Buttons.Add(appBarButton);

            // The same variable is reused for each button. Every instance is added to Buttons
            // before the variable is pointed at the next one.
            appBarButton = new ApplicationBarIconButton(new Uri("/Images/appbar.add.rest.png", UriKind.Relative));
            appBarButton.Text = AppResources.BAR_add;
            appBarButton.Click += new EventHandler(OnAddNew);
            ApplicationBar.Buttons.Add(appBarButton);

            appBarButton = new ApplicationBarIconButton(new Uri("/Images/appbar.copy.png", UriKind.Relative));
            appBarButton.Text = AppResources.BAR_copy;
            appBarButton.Click += new EventHandler(OnCopy);
            ApplicationBar.Buttons.Add(appBarButton);

            appBarButton = new ApplicationBarIconButton(new Uri("/Images/appbar.questionmark.rest.png", UriKind.Relative));
            appBarButton.Text = AppResources.BAR_info;
            appBarButton.Click += new EventHandler(OnInfo);
            ApplicationBar.Buttons.Add(appBarButton);

            // Menu items carry only localized text, with no icon.
            ApplicationBarMenuItem menuItemSettings = new ApplicationBarMenuItem(AppResources.MENU_addtemplates);
            menuItemSettings.Click += new EventHandler(OnAddStandardTemplates);
            ApplicationBar.MenuItems.Add(menuItemSettings);

            menuItemSettings = new ApplicationBarMenuItem(AppResources.MENU_settings);
            menuItemSettings.Click += new EventHandler(OnSettingsEvent);
            ApplicationBar.MenuItems.Add(menuItemSettings);
        }

        /// <summary>
        /// Appends five predefined screens, each marked standard, to App.screens. A panorama item
        /// is added right after each screen, so its header number equals App.screens.Count at that
        /// moment. With three screens already present, the templates are headed 4. through 8. The
        /// method does not clear anything, so calling it again adds another five copies.
        /// </summary>
        private void AddTemplateScreen()
        {
            CustomScreen screen;

            // lädt das Bild mit der gespeichert wird
            Uri uri = new Uri("/CustomLockScreen;component/Images/userphoto.jpg", UriKind.Relative);

            // The sample photo is read once from the app package, and this one BitmapImage
            // instance is passed to every photo element of all five templates.
            StreamResourceInfo resource = Application.GetResourceStream(uri);
            BitmapImage userPhoto = new BitmapImage();
            // The using block disposes the resource stream once SetSource has read it.
            using (resource.Stream)
                userPhoto.SetSource(resource.Stream);

            // Beispiel 1
            screen = new CustomScreen();
            // The standard flag makes the constructor label this screen with Standard_template
            // when the page is rebuilt. OnCopy clears the flag on copies.
            screen.standard = true;
            CustomElement element = new CustomElement(CustomElement.CustomElementType.Rect, 23, 30, 173, 173, 2, null);
            // In this first template the left column gets rotation3Dy -20 and the right column 40.
            // The wide strip below uses rotation3Dx -60 instead.
            element.rotation3Dy = -20;
            screen.elements.Add(element);

            element = new CustomElement(CustomElement.CustomElementType.Rect, 278, 30, 173, 173, 2, userPhoto);
            element.rotation3Dy = 40;
            screen.elements.Add(element);

            element = new CustomElement(CustomElement.CustomElementType.Rect, 23, 215, 173, 173, 2, userPhoto);
            element.rotation3Dy = -20;
            screen.elements.Add(element);

            element = new CustomElement(CustomElement.CustomElementType.Rect, 278, 215, 173, 173, 2, null);
            element.rotation3Dy = 40;
            screen.elements.Add(element);

            element = new CustomElement(CustomElement.CustomElementType.Rect, 20, 400, 440, 80, 2, null);
            element.rotation3Dx = -60;
            screen.elements.Add(element);

            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 20, 723, 440, 40, 2, null));

            // Templates 1 and 3 set showZuneControls to false, and templates 4 and 5 set
            // showCalendar to false. The other flags keep whatever CustomScreen sets by default.
            screen.showZuneControls = false;
            
            // fügt es in die Liste aller Screens
            App.screens.Add(screen);

            // The screen was added just before, so App.screens.Count is its one-based position. It
            // is also one more than the index the new panorama item receives.
            AddScreen(screen, App.screens.Count + ". " + AppResources.Standard_template);

            // Beispiel 2
            screen = new CustomScreen();
            screen.standard = true;

            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 12, 25, 456, 35, 2, null));

            // This element uses the constructor that takes a text and a color in place of a shape
            // type.
            screen.elements.Add(new CustomElement("Phone of ........ call +12345678900", 15, 25, 450, 25, Colors.Black));

            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Ellipse, 22, 68, 64, 64, 2, null));
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Ellipse, 132, 68, 64, 64, 2, null));
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Ellipse, 242, 68, 64, 64, 2, null));

            // These ellipse calls use an overload with one more numeric argument than the others.
            // Across the five photo ellipses it steps by -45, from 45 down to -135.
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Ellipse, 100, 200, 100, 200, 5, 45, userPhoto));
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Ellipse, 210, 150, 100, 200, 5, 0, userPhoto));
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Ellipse, 320, 200, 100, 200, 5, -45, userPhoto));
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Ellipse, 370, 310, 100, 200, 5, -90, userPhoto));
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Ellipse, 320, 420, 100, 200, 5, -135, userPhoto));

            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Ellipse, 190, 330, 150, 150, 5, 0, userPhoto));

            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 12, 714, 456, 57, 2, null));

            // fügt es in die Liste aller Screens
            App.screens.Add(screen);

            AddScreen(screen, App.screens.Count + ". " + AppResources.Standard_template);


            // Beispiel 3
            screen = new CustomScreen();

            screen.standard = true;
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 20, 30, 173, 173, 2, null));
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 205, 30, 173, 173, 2, userPhoto));
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 20, 215, 173, 173, 2, userPhoto));
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 205, 215, 173, 173, 2, null));
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 20, 400, 358, 80, 2, null));
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 20, 723, 358, 40, 2, null));

            screen.showZuneControls = false;
            
            // fügt es in die Liste aller Screens
            App.screens.Add(screen);

            AddScreen(screen, App.screens.Count + ". " + AppResources.Standard_template);

            // Beispiel 4
            screen = new CustomScreen();

            screen.standard = true;
            
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 20, 40, 363, 173, 2, null));

            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 20, 230, 173, 173, 2, userPhoto));

            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 210, 230, 173, 80, 2, null));
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 210, 324, 173, 80, 2, null));

            // Two statements share this line; both elements are added, in order.
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 210, 420, 81, 81, 2, userPhoto)); screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 303, 420, 80, 81, 2, userPhoto));
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 303, 513, 80, 35, 2, null));
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 348, 558, 34, 35, 2, userPhoto));

            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 12, 714, 363, 57, 2, null));

            screen.showCalendar = false;
            
            // fügt es in die Liste aller Screens
            App.screens.Add(screen);

            AddScreen(screen, App.screens.Count + ". " + AppResources.Standard_template);


            // Beispiel 5
            screen = new CustomScreen();

            screen.standard = true;
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Ellipse, 22, 68, 64, 64, 2, null));
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Ellipse, 132, 68, 64, 64, 2, null));
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Ellipse, 242, 68, 64, 64, 2, null));

            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 400, 85, 80, 685, 2, userPhoto));

            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 20, 230, 173, 173, 2, userPhoto));

            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 210, 230, 173, 80, 2, null));
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 210, 324, 173, 80, 2, null));

            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 210, 420, 81, 81, 2, userPhoto));
            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 303, 420, 80, 81, 2, userPhoto));

            screen.elements.Add(new CustomElement(CustomElement.CustomElementType.Rect, 12, 714, 363, 57, 2, null));

            screen.showCalendar = false;

            // fügt es in die Liste aller Screens
            App.screens.Add(screen);

            AddScreen(screen, App.screens.Count + ". " + AppResources.Standard_template);

        }
        
		/// <summary>
		/// Runs on every arrival, including returns from EditPage. For each panorama item whose
		/// screen has hasPreview set, it copies that screen's preview into the item's Image. Item i
		/// and App.screens[i] are used together because the two lists share their order. Items of
		/// screens without a preview keep the image they already show.
		/// </summary>
		protected override void OnNavigatedTo(NavigationEventArgs e)
		{
            // Records a page view for analytics.
            FlurryWP7SDK.Api.LogPageView();

            // aktualisiert die Vorschau-Bilder in der Vorschau-Liste
            for (int i = 0; i < PanoramaObject.Items.Count; i++)
            {
                PanoramaItem elem = (PanoramaItem)PanoramaObject.Items[i];
                // The cast relies on each item's Content being the Image created in AddScreen.
                if ( App.screens[i].hasPreview)
                    (elem.Content as Image).Source = App.screens[i].preview;
            }

            // In trial mode the ad grid and banner are made visible and ad loading is started.
            // OnNavigatedFrom stops it again, so ads only run while this page is on screen.
            if (App.IsTrial)
            {
                gridAdBanners.Visibility = Visibility.Visible;
                SomaAdBanner.Visibility = Visibility.Visible;
                SomaAdBanner.StartAds();
            }

			base.OnNavigatedTo(e);
		}

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
	        // Same condition as the start in OnNavigatedTo, so StopAds is called only when ads
	        // were started.
	        if (App.IsTrial)
	        {
		        SomaAdBanner.StopAds();
	        }

	        base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Runs once the page is loaded. The five templates are added only when App.screens is
        /// empty, so screens loaded from storage are never mixed with fresh templates here.
        /// </summary>
        private void MainPage_Loaded(object sender,  System.Windows.RoutedEventArgs e) 
        {
            // falls keine Screens gespeichert sind, laden wir die
            // im Standardtemplate gesetzten
            if (App.screens.Count == 0)
            {
                AddTemplateScreen();
            }
        }

        /// <summary>
        /// Opens the editor for the selected panorama item and passes its index in the query
        /// string. For example, the third item gives "/EditPage.xaml?Screen=2". Complete ends the
        /// manipulation and Handled stops the event from reaching other handlers.
        /// </summary>
        private void Image_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            FlurryWP7SDK.Api.LogEvent("EDIT");
            NavigationService.Navigate(new Uri("/EditPage.xaml" + String.Format("?Screen={0}", PanoramaObject.SelectedIndex), UriKind.Relative));
            e.Complete();
            e.Handled = true;
        }

        // Code to execute when the ContentPanel is Tapped
        private void Image_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // The index comes from the panorama selection, not from the Image that raised the
            // event.
            FlurryWP7SDK.Api.LogEvent("EDIT");
            NavigationService.Navigate(new Uri("/EditPage.xaml" + String.Format("?Screen={0}", PanoramaObject.SelectedIndex), UriKind.Relative));
            e.Handled = true;
        }

        /// <summary>
        /// Builds one panorama item for a screen and appends it at the end of the panorama. The
        /// item holds an Image with a 75-unit bottom margin and the Tap handler, showing the
        /// screen's cached preview or, if there is none, the packaged not_opened.jpg. Callers must
        /// already have added the screen at the matching position in App.screens, because the other
        /// handlers index App.screens with panorama indexes.
        /// </summary>
        protected void AddScreen(CustomScreen screen, string header)
        {
            PanoramaItem panoramaItem = new PanoramaItem();

	        try
	        {
		        // Any exception from the resource lookup is swallowed, so the item keeps its
		        // default header template.
		        panoramaItem.HeaderTemplate = Application.Current.Resources["PanoramaSmallHeaderTemplate"] as DataTemplate;
            }
	        catch (Exception)
	        {
	        }
            
            Image image = new Image();
            image.Tap += Image_Tap;
            image.Margin = new Thickness(0, 0, 0, 75);

            // wenn der aktuelle Screen ein Vorschau-Bild besitzt, so wird dieses verwendet (falls ein
            // gecachtes Bild vom letzte Testlauf vorliegt)
            if (screen.hasPreview)
                image.Source = (screen.preview);

            // kein vorhandenes Bild, so wird das übliche Bild "not_opened.jpg" verwendet
            if (image.Source == null)
            {
                // In the fallback case screen.preview is cleared. The placeholder is set only on
                // the Image and is never stored on the screen.
                screen.preview = null;
                Uri uri = new Uri("/CustomLockScreen;component/Images/not_opened.jpg", UriKind.Relative);
                StreamResourceInfo resource = Application.GetResourceStream(uri);
                BitmapImage src = new BitmapImage();
                using (resource.Stream)
                    src.SetSource(resource.Stream);
                image.Source = src;
            }
            
            panoramaItem.Content = image;
            panoramaItem.Header = header;

            PanoramaObject.Items.Add(panoramaItem);
        }

        /// <summary>
        /// Calls DeleteImages on the selected screen, then removes it from App.screens and from the
        /// panorama at the same index so the two stay aligned. Exceptions are only logged as
        /// DELETE_EX, with no message to the user. If the list is empty afterwards, OK reloads the
        /// five standard templates, and Cancel creates one blank own screen headed "1. " plus
        /// Blank_template.
        /// </summary>
        void OnDelete(object sender, EventArgs e)
        {
            // Deletion is attempted only when the selection points inside App.screens.
            if (App.screens.Count > 0 && PanoramaObject.SelectedIndex < App.screens.Count)
            {

                FlurryWP7SDK.Api.LogEvent("DELETE", null);
                // löscht den Screen aus dem Isolated Storage und löscht ihn aus der Liste der 
                // vorhandenen Screens
                try
                {
                    int i = PanoramaObject.SelectedIndex;

                    CustomScreen screen = App.screens[i];
                    // löscht ggf. noch vorhandene Vorschaubilder und Bilder
                    screen.DeleteImages();
                    App.screens.Remove(screen);
                    PanoramaObject.Items.RemoveAt(i);
                }
                catch (Exception ex)
                {
                    FlurryWP7SDK.Api.LogError("DELETE_EX", ex);
                }
                
            }
            // This check runs even when the guard above skipped the delete, so an empty list
            // always leads to the prompt.
            if (App.screens.Count == 0)
            {
                System.Windows.MessageBoxResult msgResult = MessageBox.Show(AppResources.MSG_deletealltemplates, AppResources.MSG_deletealltemplatesCAP, MessageBoxButton.OKCancel);
                if (msgResult == MessageBoxResult.OK)
                {
                    // wir laden wieder die Testscreens im Standardtemplate
                    AddTemplateScreen();
                }
                else
                {
                    // The replacement is marked as an own template. Its preview is set to the
                    // packaged blank.jpg before AddScreen builds the panorama item.
                    CustomScreen newScreen = new CustomScreen();
                    newScreen.standard = false;
                    App.screens.Add(newScreen);
                    // lädt das Bild mit der später die Userbilder geladen werden
                    Uri uri = new Uri("/CustomLockScreen;component/Images/blank.jpg", UriKind.Relative);
                    StreamResourceInfo resource = Application.GetResourceStream(uri);
                    BitmapImage blankImage = new BitmapImage();
                    using (resource.Stream)
                        blankImage.SetSource(resource.Stream);
                    newScreen.preview = blankImage;
                    AddScreen(newScreen, "1. " + AppResources.Blank_template);
                }
            }
        }

        /// <summary>
        /// Appends an empty CustomScreen and its panorama item, then opens the editor on it at
        /// index Count - 1. For example, with four existing screens the new one is index 4 with
        /// header "5. ".
        /// </summary>
        void OnAddNew(object sender, EventArgs e)
        {
            // App.SaveData is called before the list is changed.
            App.SaveData();

            FlurryWP7SDK.Api.LogEvent("ADDNEW", null);

            CustomScreen newScreen = new CustomScreen();
            App.screens.Add(newScreen);
            AddScreen(newScreen, App.screens.Count + ". " + AppResources.Own_template);

            FlurryWP7SDK.Api.LogEvent("EDIT");
            NavigationService.Navigate(new Uri("/EditPage.xaml" + String.Format("?Screen={0}", (App.screens.Count - 1)), UriKind.Relative));
        }

        /// <summary>
        /// Duplicates the selected screen by serializing it with XmlSerializer into a MemoryStream
        /// and deserializing that XML into a new CustomScreen. The copy then gets RenewImages and
        /// standard set to false, so it is labeled Own_template, and it is appended and opened in
        /// the editor. A failure during deserialization or the steps after it is logged as COPY_EX
        /// and shown with MSG_save_ex. A failure while serializing, including an invalid selected
        /// index, only goes to debug output.
        /// </summary>
        void OnCopy(object sender, EventArgs e)
        {
            App.SaveData();

            FlurryWP7SDK.Api.LogEvent("COPY", null);

            MemoryStream memoryStream = new MemoryStream();
            StreamWriter streamWriter = new StreamWriter(memoryStream);

            XmlSerializer serializer = new XmlSerializer(typeof(CustomScreen));

            int i = PanoramaObject.SelectedIndex;

            try
            {
                serializer.Serialize(streamWriter, App.screens[i]);

                // Rewinds the stream so the reader starts at the beginning of the XML just
                // written.
                memoryStream.Position = 0;

                StreamReader streamReader = new StreamReader(memoryStream);
                try
                {
                    CustomScreen newScreen = serializer.Deserialize(streamReader) as CustomScreen;

                    // Called before the copy is added to App.screens or shown.
                    newScreen.RenewImages();
                    newScreen.standard = false;

                    App.screens.Add(newScreen);
                    AddScreen(newScreen, App.screens.Count + ". " + AppResources.Own_template);

                    FlurryWP7SDK.Api.LogEvent("EDIT");
                    NavigationService.Navigate(new Uri("/EditPage.xaml" + String.Format("?Screen={0}", (App.screens.Count - 1)), UriKind.Relative));
                }
                catch (Exception ex)
                {
                    FlurryWP7SDK.Api.LogError("COPY_EX", ex);
                    MessageBox.Show(AppResources.MSG_save_ex, AppResources.MSG_save_exCAP, MessageBoxButton.OK);
                }
                finally
                {
                    // Closes the reader whether or not the copy succeeded.
                    streamReader.Close();
                }
            }
            catch (Exception ex)
            {
                // The method returns here without a message. The finally block below still runs on
                // this path.
                System.Diagnostics.Debug.WriteLine(ex.Message);
                return;
            }
            finally
            {
                // Runs on every path, including the return in the catch above.
                streamWriter.Close();
            }

        }

        /// <summary>
        /// Logs the info event and opens InfoPage.
        /// </summary>
        void OnInfo(object sender, EventArgs e)
        {
            FlurryWP7SDK.Api.LogEvent("INFO", null);
            NavigationService.Navigate(new Uri("/InfoPage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// The body is empty; the other handlers read PanoramaObject.SelectedIndex when they need
        /// the selection.
        /// </summary>
        void OnPanoramaSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Saves first, then appends the five templates after the existing screens, so their
        /// numbers continue from the current count.
        /// </summary>
        void OnAddStandardTemplates(object sender, EventArgs e)
        {
            App.SaveData();
            AddTemplateScreen();
        }

        /// <summary>
        /// Logs the settings event and opens SettingsPage.
        /// </summary>
        void OnSettingsEvent(object sender, EventArgs e)
        {
            FlurryWP7SDK.Api.LogEvent("SETTINGS_MAINPAGE");
            NavigationService.Navigate(new Uri("/SettingsPage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Logs the event, then opens the Marketplace detail page of the application given by
        /// ContentIdentifier.
        /// </summary>
        private void btnCustomCollage_Click(object sender, System.Windows.RoutedEventArgs e)
        {
	        FlurryWP7SDK.Api.LogEvent("CUSTOM_COLLAGE");
	        MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();

	        marketplaceDetailTask.ContentIdentifier = "00000000-0000-0000-0000-000000000000";
	        marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;

	        marketplaceDetailTask.Show();
        }

        /// <summary>
        /// Only records the ad click for analytics.
        /// </summary>
        private void SomaAdBanner_AdClick(object sender, System.EventArgs e)
        {
	        FlurryWP7SDK.Api.LogEvent("SOMAAD_CLICK_M");
        }

        /// <summary>
        /// Only ErrorDescription is passed on, as the single parameter named description. ErrorCode
        /// is not included in the logged event.
        /// </summary>
        public void SomaAdBanner_AdError(object sender, string ErrorCode, string ErrorDescription)
        {
	        List<Parameter> parameters = new List<Parameter>();
	        parameters.Add(new Parameter("description", ErrorDescription));

	        FlurryWP7SDK.Api.LogEvent("SOMAAD_ERROR_M", parameters);
        }
 
        /// <summary>
        /// Only records that a new ad arrived.
        /// </summary>
        private void SomaAdBanner_NewAdAvailable(object sender, System.EventArgs e)
        {
	        FlurryWP7SDK.Api.LogEvent("SOMAAD_NEW_M");
        }
	}
}
