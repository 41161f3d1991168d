/*
 * Keeps four touch-behaviour switches in IsolatedStorageSettings. The constructor reads them, and
 * OnNavigatedFrom writes them, saves them and logs their values as one analytics event. The page
 * also shows Live sign-in state: a connected session becomes App.LiveClient, and its "me" request
 * fills in a greeting. Twitter sign-in state is the shared static TwitterAuthPage.TwitterAuth,
 * which decides both the button label and what the button does.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;

using Microsoft.Live;
using Microsoft.Live.Controls;

using FlurryWP7SDK.Models;

namespace CustomLockScreen
{
	public partial class SettingsPage : PhoneApplicationPage
	{
		public SettingsPage()
		{
			InitializeComponent();
			try
			{
				// Each value is read through ToString and bool.Parse. A missing key throws, and
				// the catch skips the reads after it, so on first run the switches keep their XAML
				// values.
				isEditOnTap.IsChecked = bool.Parse(IsolatedStorageSettings.ApplicationSettings["isEditOnTap"].ToString());
				isDropToTopOnTouch.IsChecked = bool.Parse(IsolatedStorageSettings.ApplicationSettings["isDropToTopOnTouch"].ToString());
				isResizeOnMultitouch.IsChecked = bool.Parse(IsolatedStorageSettings.ApplicationSettings["isResizeOnMultitouch"].ToString());
				isRotateOnMultitouch.IsChecked = bool.Parse(IsolatedStorageSettings.ApplicationSettings["isRotateOnMultitouch"].ToString());
			}
			catch (Exception ex)
			{
				FlurryWP7SDK.Api.LogError("SETTINGS_LOAD_EX", ex);
			}
		}

		protected override void OnNavigatedTo(NavigationEventArgs e)
		{
			// The label is rechecked on every navigation, so it changes after returning from
			// TwitterAuthPage.
			this.txtTwitterAuth.Text = (TwitterAuthPage.TwitterAuth == null ? "登录Twitter" : "退出Twitter");
			base.OnNavigatedTo(e);
		}

		protected override void OnNavigatedFrom(NavigationEventArgs e)
		{
			try
			{
				IsolatedStorageSettings.ApplicationSettings["isEditOnTap"] = isEditOnTap.IsChecked;
				IsolatedStorageSettings.ApplicationSettings["isDropToTopOnTouch"] = isDropToTopOnTouch.IsChecked;
				IsolatedStorageSettings.ApplicationSettings["isResizeOnMultitouch"] = isResizeOnMultitouch.IsChecked;
				IsolatedStorageSettings.ApplicationSettings["isRotateOnMultitouch"] = isRotateOnMultitouch.IsChecked;
				IsolatedStorageSettings.ApplicationSettings.Save();
				List<Parameter> parameter = new List<Parameter>();
				// IsChecked is a nullable bool, so each parameter value is its ToString text, such
				// as "True".
				parameter.Add(new Parameter("isEditOnTap", isEditOnTap.IsChecked.ToString()));
				parameter.Add(new Parameter("isDropToTopOnTouch", isDropToTopOnTouch.IsChecked.ToString()));
				parameter.Add(new Parameter("isResizeOnMultitouch", isResizeOnMultitouch.IsChecked.ToString()));
				parameter.Add(new Parameter("isRotateOnMultitouch", isRotateOnMultitouch.IsChecked.ToString()));
				FlurryWP7SDK.Api.LogEvent("SETTINGS_SAVE", parameter);
			}
			catch (Exception ex)
			{
				FlurryWP7SDK.Api.LogError("SETTINGS_SAVE_EX", ex);
			}
			base.OnNavigatedFrom(e);
		}

		#region Microsoft SignInButton
		private void btnSignin_SessionChanged(object sender, LiveConnectSessionChangedEventArgs e)
		{
			// A connected session is stored in App.LiveClient for use elsewhere, and the profile
			// request finishes in OnGetCompleted. Any other status clears the client.
			if (e.Status == LiveConnectSessionStatus.Connected)
			{
				App.LiveClient = new LiveConnectClient(e.Session);
				infoTextBlock.Text = "Signed in.";
				App.LiveClient.GetCompleted +=new EventHandler<LiveOperationCompletedEventArgs>(OnGetCompleted);
				App.LiveClient.GetAsync("me");
			}
			else
			{
				infoTextBlock.Text = "Not signed in.";
				App.LiveClient = null;
			}
		}

		private void OnGetCompleted(object sender, LiveOperationCompletedEventArgs e)
		{
			if (e.Error == null)
			{
				// When both name keys exist but either value is null, the text stays "Signed in."
				if (e.Result.ContainsKey("first_name") && e.Result.ContainsKey("last_name"))
				{
					if (e.Result["first_name"] != null && e.Result["last_name"] != null)
						infoTextBlock.Text = "Hello, " + e.Result["first_name"].ToString() + " " + e.Result["last_name"] + "!";
				}
				else
					infoTextBlock.Text = "Hello, signed-in user!";
			}
			else
			{
				infoTextBlock.Text = "Error calling API: " + e.Error.ToString();
			}
		}

		protected void SaveLiveSession()
		{
			try
			{
				IsolatedStorageSettings.ApplicationSettings["LiveSession"] = App.LiveClient.Session;
				IsolatedStorageSettings.ApplicationSettings.Save();
			}
			catch (Exception) { }
		}
		#endregion

		#region Twitter Auth
		private void btnTwitterAuth_Click(object sender, RoutedEventArgs e)
		{
			// A null TwitterAuth means not signed in, so the page opens the sign-in page.
			// Otherwise it signs out by clearing the shared value and resets the label right away,
			// since OnNavigatedTo doesn't run again here.
			if (TwitterAuthPage.TwitterAuth == null)
			{
				FlurryWP7SDK.Api.LogEvent("TWITTER_LOGIN");
				NavigationService.Navigate(new Uri("/TwitterAuthPage.xaml", UriKind.Relative));
			}
			else
			{
				TwitterAuthPage.TwitterAuth = null;
				this.txtTwitterAuth.Text = "登录Twitter";
			}
		}
		#endregion
	}
}
