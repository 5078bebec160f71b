/*
 * A page header laid out as one horizontal row: back button, left button, title label and right
 * button. The BarBtnEnum given at construction fixes which buttons are visible. Setting Title
 * writes the label and the owner page's title together, so the two stay equal.
 */
using Xamarin.Forms;

namespace TelbeDex.Forms
{
    /// <summary>
    /// A page's bar: a back button, a left button, the title and a right button; which buttons
    /// show depends on the BarBtnEnum it is made with.
    /// </summary>
    public class TitleBar : ContentView
    {
        public enum BarBtnEnum
        {
            bbBack,
            bbLeftRight,
            bbBackLeft,
            bbBackLeftRightRight,
        }

        public readonly double HeightBar = 50;

        public ImageButton BtnBack { get; } = new ImageButton();
        public ImageButton BtnLeft { get; } = new ImageButton();
        public ImageButton BtnRightRight { get; } = new ImageButton();

        readonly Label _labelTitle = new Label { FontSize = 18, TextColor = Color.White, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.CenterAndExpand };
        readonly Page _owner;

        public TitleBar(Page owner, BarBtnEnum buttons)
        {
            _owner = owner;
            HeightRequest = HeightBar;
            // bbBack shows back only; bbLeftRight shows left and right; bbBackLeft shows back and
            // left; bbBackLeftRightRight shows all three.
            BtnBack.IsVisible = buttons != BarBtnEnum.bbLeftRight;
            BtnLeft.IsVisible = buttons != BarBtnEnum.bbBack;
            BtnRightRight.IsVisible = buttons == BarBtnEnum.bbLeftRight || buttons == BarBtnEnum.bbBackLeftRightRight;
            foreach (var button in new[] { BtnBack, BtnLeft, BtnRightRight })
            {
                // Every button is a square whose side equals the bar's height of 50.
                button.WidthRequest = HeightBar;
                button.HeightRequest = HeightBar;
            }
            // The title label expands into the width left over, which pushes the right button to
            // the bar's far end.
            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = HeightBar,
                Spacing = 0,
                Children = { BtnBack, BtnLeft, _labelTitle, BtnRightRight },
            };
        }

        public Color BarColor
        {
            get { return BackgroundColor; }
            set { BackgroundColor = value; }
        }

        /// <summary>
        /// The bar's text, which is also the owner page's title.
        /// </summary>
        public string Title
        {
            get { return _labelTitle.Text; }
            set
            {
                _labelTitle.Text = value;
                // The owner page passed to the constructor must not be null, or setting Title
                // fails.
                _owner.Title = value;
            }
        }
    }
}
