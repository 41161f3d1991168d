/*
 * Edits one text element of a lock screen, picked by the Screen and Element query values as
 * indexes into App.screens and that screen's elements. On the first navigation the element's text,
 * size, colour, weight, style, font and width are loaded into the TextBlock and its controls. From
 * then on every edit changes only the TextBlock. OnCommit records an undo entry, copies the
 * TextBlock's state back into the element and goes back. Colour, font and symbol choices come from
 * picker pages, which hand their results back through the three picker-result interfaces this page
 * implements.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

using FlurryWP7SDK.Models;

namespace CustomLockScreen
{
	public partial class EditTextPage : PhoneApplicationPage, ColorPickerPage.IColorPickerResult, FontPickerPage.IFontPickerResult, SymbolPickerPage.ISymbolPickerResult
	{
		public EditTextPage()
		{
			InitializeComponent();
			BuildApplicationBar();
		}

		/// <summary>
		/// Adds the buttons in order: commit, font, symbol.
		/// </summary>
		private void BuildApplicationBar()
		{
			base.ApplicationBar = new ApplicationBar();
			ApplicationBarIconButton btn = new ApplicationBarIconButton(new Uri("/Images/appbar.check.rest.png", UriKind.Relative));
			btn.Text = AppResources.BAR_commit;
			btn.Click += new EventHandler(OnCommit);
			base.ApplicationBar.Buttons.Add(btn);
			btn = new ApplicationBarIconButton(new Uri("/Images/appbar.font.png", UriKind.Relative));
			btn.Text = AppResources.BAR_font;
			btn.Click += new EventHandler(OnFont);
			base.ApplicationBar.Buttons.Add(btn);
			btn = new ApplicationBarIconButton(new Uri("/Images/appbar.symbol.png", UriKind.Relative));
			btn.Text = AppResources.BAR_sybmol;
			btn.Click += new EventHandler(OnSymbol);
			base.ApplicationBar.Buttons.Add(btn);
		}
		/// <summary>
		/// Makes OnNavigatedTo load the element only once, so coming back from a picker page
		/// doesn't run UpdateElement again and overwrite the colour, font or symbol the picker just
		/// set.
		/// </summary>
		private bool _isfirst = true;
		private CustomScreen _screen;
		private CustomElement _elementObject;

		protected override void OnNavigatedTo(NavigationEventArgs args)
		{
			FlurryWP7SDK.Api.LogPageView();
			if (!_isfirst)
			{
				return;
			}
			_isfirst = false;
			// If either key is missing or an index is past the end of its list, _screen and
			// _elementObject stay null and the controls keep their XAML values.
			var dic = NavigationContext.QueryString;
			if (dic.ContainsKey("Screen") && dic.ContainsKey("Element"))
			{
				int index_screen = int.Parse(dic["Screen"]);
				int index_element = int.Parse(dic["Element"]);
				if (index_screen < App.screens.Count)
				{
					_screen = App.screens[index_screen];
					if (index_element < _screen.elements.Count)
					{
						_elementObject = _screen.elements[index_element];
						UpdateElement();
					}
				}
			}
			base.OnNavigatedTo(args);
		}

		private void UpdateElement()
		{
			TextBlock.Text = _elementObject.text;
			TextBlock.FontSize = _elementObject.fontsize;
			SizeFont.Value = _elementObject.fontsize;
			SizeFontValue.Text = _elementObject.fontsize.ToString();
			TextBlock.Foreground = new SolidColorBrush(_elementObject.textcolor);
			ckBold.IsChecked = _elementObject.isbold;
			ckItalic.IsChecked = _elementObject.isitalic;
			if (_elementObject.isbold)
				TextBlock.FontWeight = FontWeights.Bold;
			else
				TextBlock.FontWeight = FontWeights.Normal;
			if (_elementObject.isitalic)
				TextBlock.FontStyle = FontStyles.Italic;
			else
				TextBlock.FontStyle = FontStyles.Normal;
			if (_elementObject.fontfamily != null && _elementObject.fontfamily.Length > 0)
			{
				TextBlock.FontFamily = new FontFamily(_elementObject.fontfamily);
			}
			// When the stored width differs from the laid-out width, the text is pinned left at
			// the stored width so it wraps as it did on the screen; for example a stored 200
			// against an actual 480 gives a left-aligned block 200 wide.
			if (_elementObject.width != TextBlock.ActualWidth)
			{
				TextBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
				TextBlock.Width = _elementObject.width;
			}
		}

		private void OnSliderChange(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// TextBlock can still be null while the page is being built, since the slider may
			// report a change before the whole tree exists.
			if (this.TextBlock != null)
			{
				// Fractional slider values are cut to whole sizes for display, so 24.7 shows as
				// 24.
				this.TextBlock.FontSize = (int)e.NewValue;
				this.SizeFontValue.Text = ((int)e.NewValue).ToString();
			}
		}

		private void OnCommit(object sender, EventArgs e)
		{
			try
			{
				// Snapshot taken before any field changes so RestoreHistoryItem can put the old
				// values back; false means the element's picture is not kept. If nothing ends up
				// changing, undo skips this entry.
				_screen.SaveToHistoryBeforEdit(_elementObject, false);

				// The raw slider value is stored, not the truncated size shown in the TextBlock.
				_elementObject.fontsize = SizeFont.Value;
				_elementObject.text = TextBlock.Text;
				// The accent brush from resources may not be a SolidColorBrush; in that case the
				// element keeps its previous textcolor.
				if (TextBlock.Foreground is SolidColorBrush)
					_elementObject.textcolor = (TextBlock.Foreground as SolidColorBrush).Color;
				_elementObject.isbold = ckBold.IsChecked.Value;
				_elementObject.isitalic = ckItalic.IsChecked.Value;
				// Width and height come from the laid-out TextBlock, so the element on the screen
				// takes the size seen here.
				_elementObject.width = TextBlock.ActualWidth;
				_elementObject.height = TextBlock.ActualHeight;
				_elementObject.fontfamily = TextBlock.FontFamily.Source;
				NavigationService.GoBack();
			}
			catch (Exception ex)
			{
				// Fields assigned before the failure stay changed on the element. The page goes
				// back after the message is closed with OK.
				FlurryWP7SDK.Api.LogError("COMMITTEXT_EX", ex);
				var result = MessageBox.Show(AppResources.MSG_element_save_ex, AppResources.MSG_element_save_exCAP, MessageBoxButton.OK);
				if (result == MessageBoxResult.OK)
				{
					NavigationService.GoBack();
				}
			}
		}

		private void OnFont(object sender, EventArgs e)
		{
			FlurryWP7SDK.Api.LogEvent("TEXT_FONT");
			// Passes the current font family's source name as the font query value.
			NavigationService.Navigate(new Uri("/FontPickerPage.xaml" + string.Format("?font={0}", TextBlock.FontFamily.Source), UriKind.Relative));
		}

		private void OnSymbol(object sender, EventArgs e)
		{
			FlurryWP7SDK.Api.LogEvent("TEXT_SYMBOL");
			NavigationService.Navigate(new Uri("/SymbolPickerPage.xaml", UriKind.Relative));
		}

		private void OnWhiteColor(object sender, RoutedEventArgs e)
		{
			TextBlock.Foreground = new SolidColorBrush(Colors.White);
		}

		private void OnAccentColor(object sender, RoutedEventArgs e)
		{
			TextBlock.Foreground = Resources["PhoneAccentBrush"] as Brush;
		}

		private void OnBlackColor(object sender, RoutedEventArgs e)
		{
			TextBlock.Foreground = new SolidColorBrush(Colors.Black);
		}

		private void OnPickColor(object sender, RoutedEventArgs e)
		{
			FlurryWP7SDK.Api.LogEvent("TEXT_COLOR");
			// Color.ToString gives "#AARRGGBB", and Substring(1) drops the '#', so white goes as
			// FFFFFFFF.
			string color = (TextBlock.Foreground as SolidColorBrush).Color.ToString();
			color = color.Substring(1);
			NavigationService.Navigate(new Uri("/ColorPickerPage.xaml" + string.Format("?color={0}", color), UriKind.Relative));
		}

		private void OnBold(object sender, RoutedEventArgs e)
		{
			if (ckBold.IsChecked.Value)
				TextBlock.FontWeight = FontWeights.Bold;
			else
				TextBlock.FontWeight = FontWeights.Normal;
		}

		private void OnItalic(object sender, RoutedEventArgs e)
		{
			if (ckItalic.IsChecked.Value)
				TextBlock.FontStyle = FontStyles.Italic;
			else
				TextBlock.FontStyle = FontStyles.Normal;
		}

		#region Picker Result
		public void OnPickerResultColor(Color color)
		{
			TextBlock.Foreground = new SolidColorBrush(color);
		}

		public void OnPickerResultFont(FontFamily fontFamily)
		{
			TextBlock.FontFamily = fontFamily;
		}

		public void OnPickerResultSymbol(string symbol, FontFamily fontFamily)
		{
			this.TextBlock.Text = symbol;
			this.TextBlock.FontFamily = fontFamily;
			// A single character is left-aligned with automatic width, so the block shrinks to the
			// glyph. The flag asks the Loaded handler to force a redraw.
			if (symbol.Length == 1)
			{
				TextBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
				TextBlock.Width = double.NaN;
				this._needInvalidate = true;
			}
		}
		#endregion

		private bool _needInvalidate;

		private void OnTextblockGotFocus(object sender, RoutedEventArgs e)
		{
			// Focus undoes any left pinning from UpdateElement or a symbol pick, so the edit area
			// spans the full width.
			this.TextBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
			this.TextBlock.Width = double.NaN;
		}

		private void OnTextblockLoaded(object sender, RoutedEventArgs e)
		{
			if (this._needInvalidate)
			{
				// 大小类型改变的时候不会紧急重绘、
				this.TextBlock.FontSize += 1;
				this.TextBlock.FontSize -= 1;

				// Cleared so later Loaded events don't repeat the size nudge.
				this._needInvalidate = false;
			}
		}
	}
}
