/*
 * Shows one button per shape kind and hands the chosen shape back to the page that opened the
 * picker. Each button is filled with a ShapeTools path painted in the phone accent brush and
 * tagged with its ShapeType. A click stores that button and navigates back. Leaving the page then
 * passes the button's Tag to the previous page through the nested callback interface. If the user
 * leaves without choosing, no callback is made.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Media;
using Microsoft.Phone.Controls;

namespace CustomLockScreen
{
    public partial class ShapePickerPage : PhoneApplicationPage
    {
        /// <summary>
        /// Pages that open the picker implement this to receive the choice; no reference to the
        /// caller is passed in, as the picker finds it by testing the content of the page being
        /// navigated to.
        /// </summary>
        public interface IShapePickerResult
        {
            void OnPickerResultShape(ShapeTools.ShapeType type);
        }

        public ShapePickerPage()
        {
            InitializeComponent();

            // Each button pairs a path as content with an enum Tag, and OnShapeClick and
            // OnNavigatedFrom read only the Tag, so a button whose Tag is not a ShapeType cannot
            // be chosen. The fill line expects each factory to return a Shape.
            btnRect.Content = ShapeTools.CreateRectanglePath();
            (btnRect.Content as System.Windows.Shapes.Shape).Fill = Resources["PhoneAccentBrush"] as System.Windows.Media.Brush;
            btnRect.Tag = ShapeTools.ShapeType.Rect;

            btnEllipse.Content = ShapeTools.CreateEllipsePath();
            (btnEllipse.Content as System.Windows.Shapes.Shape).Fill = Resources["PhoneAccentBrush"] as System.Windows.Media.Brush;
            btnEllipse.Tag = ShapeTools.ShapeType.Ellipse;

            btnDrop.Content = ShapeTools.CreateDropPath();
            (btnDrop.Content as System.Windows.Shapes.Shape).Fill = Resources["PhoneAccentBrush"] as System.Windows.Media.Brush;
            btnDrop.Tag = ShapeTools.ShapeType.Drop;

            btnFlower5.Content = ShapeTools.CreateFiveFlowerPath();
            (btnFlower5.Content as System.Windows.Shapes.Shape).Fill = Resources["PhoneAccentBrush"] as System.Windows.Media.Brush;
            btnFlower5.Tag = ShapeTools.ShapeType.FiveFlower;

            btnFlower6.Content = ShapeTools.CreateSixFlowerPath();
            (btnFlower6.Content as System.Windows.Shapes.Shape).Fill = Resources["PhoneAccentBrush"] as System.Windows.Media.Brush;
            btnFlower6.Tag = ShapeTools.ShapeType.SixFlower;

            btnGeksagon.Content = ShapeTools.CreateGeksagonPath();
            (btnGeksagon.Content as System.Windows.Shapes.Shape).Fill = Resources["PhoneAccentBrush"] as System.Windows.Media.Brush;
            btnGeksagon.Tag = ShapeTools.ShapeType.Geksagon;

            btnHeart.Content = ShapeTools.CreateHeartPath();
            (btnHeart.Content as System.Windows.Shapes.Shape).Fill = Resources["PhoneAccentBrush"] as System.Windows.Media.Brush;
            btnHeart.Tag = ShapeTools.ShapeType.Heart;

            btnLeaf.Content = ShapeTools.CreateLeafPath();
            (btnLeaf.Content as System.Windows.Shapes.Shape).Fill = Resources["PhoneAccentBrush"] as System.Windows.Media.Brush;
            btnLeaf.Tag = ShapeTools.ShapeType.Leaf;

            btnOctagonDown.Content = ShapeTools.CreateDownOctagonPath();
            (btnOctagonDown.Content as System.Windows.Shapes.Shape).Fill = Resources["PhoneAccentBrush"] as System.Windows.Media.Brush;
            btnOctagonDown.Tag = ShapeTools.ShapeType.DownOctagon;

            btnOctagonUp.Content = ShapeTools.CreateUpOctagonPath();
            (btnOctagonUp.Content as System.Windows.Shapes.Shape).Fill = Resources["PhoneAccentBrush"] as System.Windows.Media.Brush;
            btnOctagonUp.Tag = ShapeTools.ShapeType.UpOctagon;

            btnStar5.Content = ShapeTools.CreateFiveStarPath();
            (btnStar5.Content as System.Windows.Shapes.Shape).Fill = Resources["PhoneAccentBrush"] as System.Windows.Media.Brush;
            btnStar5.Tag = ShapeTools.ShapeType.FiveStar;

            btnStar6.Content = ShapeTools.CreateSixStarPath();
            (btnStar6.Content as System.Windows.Shapes.Shape).Fill = Resources["PhoneAccentBrush"] as System.Windows.Media.Brush;
            btnStar6.Tag = ShapeTools.ShapeType.SixStar;

            btnTriangleDown.Content = ShapeTools.CreateDownTrianglePath();
            (btnTriangleDown.Content as System.Windows.Shapes.Shape).Fill = Resources["PhoneAccentBrush"] as System.Windows.Media.Brush;
            btnTriangleDown.Tag = ShapeTools.ShapeType.DownTriangle;

            btnTriangleUp.Content = ShapeTools.CreateUpTrianglePath();
            (btnTriangleUp.Content as System.Windows.Shapes.Shape).Fill = Resources["PhoneAccentBrush"] as System.Windows.Media.Brush;
            btnTriangleUp.Tag = ShapeTools.ShapeType.UpTriangle;
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // After GoBack, e.Content is the page that opened the picker. The callback runs only
            // when a shape was picked, so leaving with the back key reports nothing. The cast to
            // ShapeType holds because OnShapeClick stores only buttons whose Tag is a ShapeType.
            if (e.Content is IShapePickerResult && selectedShape != null)
            {
                (e.Content as IShapePickerResult).OnPickerResultShape((ShapeTools.ShapeType)selectedShape.Tag);
            }
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Holds the clicked button rather than the enum. It stays null until the first valid click
        /// and is never reset, so the page reports at most one choice.
        /// </summary>
        Button selectedShape = null;
        private void OnShapeClick(object sender, RoutedEventArgs e)
        {
            // The null test ignores every tap after the first, so a second tap before the page has
            // left does not call GoBack again.
            if (selectedShape == null && sender is Button && (sender as Button).Tag is ShapeTools.ShapeType)
            {
                selectedShape = sender as Button;
                // Going back raises OnNavigatedFrom, which delivers the stored choice to the
                // previous page.
                NavigationService.GoBack();
            }
        }
    }
}
