using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;
using System.Windows.Resources;

namespace CustomLockScreen
{
	public class CustomScreensCollection
	{
		public List<CustomScreen> screens = new List<CustomScreen>();
	}

	/// <summary>
	/// Provides access to string resources.
	/// </summary>
	public class LocalizedStrings
	{
		private static AppResources localizedResources = new AppResources();

		public AppResources LocalizedResources { get { return localizedResources; } }
	}
}
