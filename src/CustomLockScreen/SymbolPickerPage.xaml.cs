/*
 * Shows one-character strings in the Wingdings font as a list to pick from. The first pick is kept
 * and the page goes back at once. On leaving, the page landed on gets the symbol and font through
 * ISymbolPickerResult if it implements it, and gets nothing when no symbol was picked.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Controls;

namespace CustomLockScreen
{
    public partial class SymbolPickerPage : PhoneApplicationPage
    {
        /// <summary>
        /// The symbols are the characters of a symbol font
        /// </summary>
        private static readonly FontFamily symbolFont = new FontFamily("Wingdings");

        private string selectedSymbol;

        // Constructor
        public SymbolPickerPage()
        {
            InitializeComponent();
            lstPicker.FontFamily = symbolFont;
            // Characters '!' (33) through '~' (126): 126 - 33 + 1 = 94 strings.
            lstPicker.ItemsSource = Enumerable.Range('!', '~' - '!' + 1).Select(c => ((char)c).ToString()).ToList();
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            if ((e.Content is ISymbolPickerResult) && (this.selectedSymbol != null))
            {
                (e.Content as ISymbolPickerResult).OnPickerResultSymbol(this.selectedSymbol, symbolFont);
            }
            base.OnNavigatedFrom(e);
        }

        public interface ISymbolPickerResult
        {
            void OnPickerResultSymbol(string symbol, FontFamily fontFamily);
        }

        private void OnSymbolSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first selection counts, so a later SelectionChanged before the page leaves
            // cannot replace the symbol or call GoBack twice.
            if (this.selectedSymbol == null)
            {
                this.selectedSymbol = (string)e.AddedItems[0];
                this.NavigationService.GoBack();
            }
        }
    }
}
