/*
 * Shows a list of font families for the user to pick from, then hands the chosen one back to the
 * page the picker returns to. GetFontFamilies builds the list once, and it serves as the default
 * value of a dependency property. The XAML can bind to that property because the page sets itself
 * as its own DataContext. A selection stores the font, marks it for saving and navigates back.
 * OnNavigatedFrom then passes the font to the destination page if that page implements
 * IFontPickerResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows.Media;
using Coding4Fun.Phone.Controls;
using System.Collections.ObjectModel;

namespace CustomLockScreen
{
    public partial class FontPickerPage : PhoneApplicationPage
    {
        /// <summary>
        /// FontFamilyCollectionProperty Dependency Property
        /// </summary>
        public static readonly DependencyProperty FontFamilyCollectionProperty =
                DependencyProperty.Register("FontFamilyCollection", typeof(ObservableCollection<FontFamily>), typeof(FontPickerPage), new PropertyMetadata(GetFontFamilies()));

        /// <summary>
        /// FontFamilyCollection Property
        /// </summary>
        public ObservableCollection<FontFamily> FontFamilyCollection
        {
            // Until the property is set, the getter returns the default collection built once by
            // GetFontFamilies when the type is initialised, so every page instance shares that
            // same collection object.
            get { return (ObservableCollection<FontFamily>)GetValue(FontFamilyCollectionProperty); }
            set { SetValue(FontFamilyCollectionProperty, value); }
        }
        
        /// <summary>
        /// Stays null until the first selection, and OnFontSelectionChanged checks it so that only
        /// the first pick is kept and triggers navigation.
        /// </summary>
        private FontFamily selectedFont;

        /// <summary>
        /// Needs to save font
        /// </summary>
        private bool _needSave=false;

        // Constructor
        public FontPickerPage()
        {
            InitializeComponent();
            // Lets bindings in the XAML resolve FontFamilyCollection on this page.
            DataContext = this;           
        }

        /// <summary>
        /// e.Content is the page being navigated to, which after GoBack is the page that opened the
        /// picker. If the user leaves without picking, for example with the back key, _needSave
        /// stays false and nothing is delivered.
        /// </summary>
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            if ((e.Content is IFontPickerResult) && (this._needSave))
            {
                (e.Content as IFontPickerResult).OnPickerResultFont(this.selectedFont);
            }
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Implemented by a page that wants the picked font. OnNavigatedFrom calls
        /// OnPickerResultFont with the selected font when navigating to such a page after a pick.
        /// </summary>
        public interface IFontPickerResult
        {
            void OnPickerResultFont(FontFamily fontFamily);
        }

        private static ObservableCollection<FontFamily> GetFontFamilies()
        {
            ObservableCollection<FontFamily> _fonts = new ObservableCollection<FontFamily>();

            // If any Add throws, the exception is logged to analytics and the fonts already added
            // are still returned, while the remaining names are skipped.
            try
            {
                _fonts.Add(new FontFamily("Arial"));
                _fonts.Add(new FontFamily("Arial Black"));
                _fonts.Add(new FontFamily("Arial Bold"));
                _fonts.Add(new FontFamily("Arial Italic"));
                _fonts.Add(new FontFamily("Calibri"));
                _fonts.Add(new FontFamily("Calibri Bold"));
                _fonts.Add(new FontFamily("Calibri Italic"));
                _fonts.Add(new FontFamily("Comic Sans MS"));
                _fonts.Add(new FontFamily("Comic Sans MS Bold"));
                _fonts.Add(new FontFamily("Courier New"));
                _fonts.Add(new FontFamily("Courier New Bold"));
                _fonts.Add(new FontFamily("Courier New Italic"));
                _fonts.Add(new FontFamily("Georgia"));
                _fonts.Add(new FontFamily("Georgia Bold"));
                _fonts.Add(new FontFamily("Georgia Italic"));
                _fonts.Add(new FontFamily("Lucida Sans Unicode"));
                _fonts.Add(new FontFamily("Malgun Gothic"));
                _fonts.Add(new FontFamily("Meiryo UI"));
                _fonts.Add(new FontFamily("Microsoft YaHei"));
                _fonts.Add(new FontFamily("Segoe UI"));
                _fonts.Add(new FontFamily("Segoe UI Bold"));
                _fonts.Add(new FontFamily("Segoe WP"));
                _fonts.Add(new FontFamily("Segoe WP Black"));
                _fonts.Add(new FontFamily("Segoe WP Bold"));
                _fonts.Add(new FontFamily("Segoe WP Light"));
                _fonts.Add(new FontFamily("Segoe WP Semibold"));
                _fonts.Add(new FontFamily("Segoe WP SemiLight"));
                _fonts.Add(new FontFamily("Tahoma"));
                _fonts.Add(new FontFamily("Tahoma Bold"));
                _fonts.Add(new FontFamily("Times New Roman"));
                _fonts.Add(new FontFamily("Times New Roman Bold"));
                _fonts.Add(new FontFamily("Times New Roman Italic"));
                _fonts.Add(new FontFamily("Trebuchet MS"));
                _fonts.Add(new FontFamily("Trebuchet MS Bold"));
                _fonts.Add(new FontFamily("Trebuchet MS Italic"));
                _fonts.Add(new FontFamily("Verdana"));
                _fonts.Add(new FontFamily("Verdana Bold"));
                _fonts.Add(new FontFamily("Verdana Italic"));
                _fonts.Add(new FontFamily("Webdings"));
                _fonts.Add(new FontFamily("Wingdings"));
            }
            catch (Exception ex)
            {
                FlurryWP7SDK.Api.LogError("FONT_ADD_EX",ex);
            }
       

            return _fonts;
        }

        /// <summary>
        /// Takes the first newly added item as the font, sets _needSave so OnNavigatedFrom delivers
        /// it, and goes back. Any later selection change before the page leaves is ignored, because
        /// selectedFont is no longer null.
        /// </summary>
        private void OnFontSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.selectedFont == null)
            {
                this.selectedFont = (FontFamily)e.AddedItems[0];
                this._needSave = true;
                this.NavigationService.GoBack();
            }
        }
    }
}
