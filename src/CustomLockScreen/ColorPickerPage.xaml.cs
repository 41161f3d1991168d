/*
 * Lets the user pick a colour and hands it back to the page it returns to. A starting colour can
 * arrive as the query value "color" in hex digits. The commit button sets _needSave and goes back.
 * OnNavigatedFrom then passes picker.Color to the destination page if that page implements
 * IColorPickerResult. Leaving the page any other way delivers no colour.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System.IO.IsolatedStorage;
using Coding4Fun.Phone.Controls;
using Tools;


namespace CustomLockScreen
{
    public partial class ColorPickerPage : PhoneApplicationPage
    {
        public interface IColorPickerResult
        {
            void OnPickerResultColor(Color color);
        }
        
        // Constructor
        public ColorPickerPage()
        {
            InitializeComponent();
            BuildApplicationBar();
        }

        private void BuildApplicationBar()
        {
            ApplicationBar = new ApplicationBar();
            ApplicationBarIconButton btn = new ApplicationBarIconButton(new Uri("/Images/appbar.check.rest.png", UriKind.Relative));
            btn.Text = AppResources.BAR_commit;
            btn.Click += OnCommit;
            ApplicationBar.Buttons.Add(btn);
        }

        /// <summary>
        /// Only OnCommit sets this. It marks the exit as a commit for OnNavigatedFrom, and it stops
        /// a second tap from calling GoBack twice.
        /// </summary>
        bool _needSave = false;

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            FlurryWP7SDK.Api.LogPageView();
            IDictionary<string, string> queryString = NavigationContext.QueryString;
            if (queryString.ContainsKey("color"))
            {
                string colorHex = queryString["color"];
                // EditElementPage sends the digits without '#', so the '#' is added here. A value
                // that cannot be parsed falls back to black.
                Color color = ToolsColor.HexToColor("#"+colorHex, Colors.Black);
                this.picker.Color = color;
            }
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (e.Content is IColorPickerResult)
            {
                if (_needSave)
                {
                    (e.Content as IColorPickerResult).OnPickerResultColor(this.picker.Color);
                }
            }
            base.OnNavigatedFrom(e);
        }

        private void OnCommit(object sender, EventArgs e)
        {
            if (!_needSave)
            {
                _needSave = true;
                NavigationService.GoBack();
            }
        }
    }
}
