/*
 * Shows one step of a setup wizard where the customer types the price they would pay for a single
 * mowing visit. The constructor builds a title bar, a prompt, a dollar sign beside a numeric entry
 * and a bottom row of back and Next buttons, then installs the stacked layout as the page content.
 * The entry starts from the wish price already held on the shared land property copy. Next writes
 * the typed text back to that copy before pushing the location detail page, so a later visit to
 * this step starts from the last saved value.
 */
using System;
using Xamarin.Forms;
using Com.Fenretix;
using TelbeDex;
using TelbeDex.Forms;
using AldeTor;

namespace AlvoTec
{
	public class WizardCustomerWishPricePage : ContentPage
	{
		protected TitleBar _titleBar;
        protected Label _labelWishMowingPrice;
        protected Label _labelDollarSign;
        /// <summary>
        /// Single-line entry whose text is stored unchanged as the wish price.
        /// </summary>
        protected Entry _editorWishMowingPrice;
        protected ButtonEx _buttonNext;
        StackLayout bottom_stackLayout;
        StackLayout page_stackLayout;

        // Constructor ===============================================
        public WizardCustomerWishPricePage()
		{
            _titleBar = new TitleBar(this, TitleBar.BarBtnEnum.bbBackLeftRightRight);
            _titleBar.BarColor = Color.LimeGreen;
            _titleBar.Title = "Your wish price for Lawn Mowing Services";
            _titleBar.BtnBack.BackgroundColor = Color.Transparent;
            // iOS and Android load the icon by bundled file name, while Windows Phone uses a path
            // under Assets.
            _titleBar.BtnBack.Source = Device.OnPlatform(
                iOS: "ic_back.png",
                Android: "ic_back.png",
                WinPhone: "Assets/Icon/back.png");

            // Back only pops this page and saves nothing, so a typed price is dropped unless Next
            // was used first.
            _titleBar.BtnBack.Clicked += async (s, e) =>
            {
                await Navigation.PopAsync();
            };
            _titleBar.BtnLeft.BackgroundColor = Color.Transparent;
            _titleBar.BtnLeft.Source = Device.OnPlatform(
                iOS: "icon.png",
                Android: "icon.png",
                WinPhone: "Assets/Icon/Icon.png");

            _titleBar.BtnLeft.Clicked += (s, e) =>
            {

            };

            _labelWishMowingPrice = new Label
            {
                Text = "Enter the Price that you are willig to pay for one-time Mowing service",
                FontSize = 25,
                TextColor = Color.DimGray,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(5),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };

            _labelDollarSign = new Label
            {
                Text = "$ ",
                FontSize = 30,
                TextColor = Color.DimGray,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
            };

            // The initial text is the stored wish price; when that is empty, the silver "00"
            // placeholder shows instead.
            _editorWishMowingPrice = new Entry
            {
                Text = PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.customer_wish_price,
                Keyboard = Keyboard.Numeric,
                FontSize = 30,
                TextColor = Color.Black,
                BackgroundColor = Color.Snow,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,

                Margin = new Thickness(5, 5),
                Placeholder = "00",
                PlaceholderColor = Color.Silver,
            };


            // The sign and the entry both fill and expand, so they share the row width, and the
            // end-aligned sign sits next to the entry.
            var stackLayoutPrice = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Children = {
                    _labelDollarSign,
                    _editorWishMowingPrice,
                }
            };

            // Returns to the previous wizard step, the same as the title bar back button.
            var buttonPreviousWO = new ButtonEx
            {
                Text = "<<",
                FontSize = 15,
                TextColor = Color.Black,
                BackgroundColor = Color.Silver,
                HorizontalOptions = LayoutOptions.Start,
            };
            buttonPreviousWO.ClickedOnce += ButtonPrevious_Clicked;


            _buttonNext = new ButtonEx
            {
                Text = "Next",
                FontSize = 25,
                TextColor = Color.White,
                BackgroundColor = Color.Green,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            _buttonNext.ClickedOnce += _buttonNext_Clicked;

            bottom_stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Children = {
                    buttonPreviousWO,
                    _buttonNext,
                }
            };

            page_stackLayout = new StackLayout()
            {
                BackgroundColor = Color.White,
                Children = {
                    _titleBar,
                    _labelWishMowingPrice,
                    stackLayoutPrice,
                    bottom_stackLayout,
                }
            };


            // Content is set only once every child has been built and placed.
            CreatePage();
		}

        // Event (Xamarin) ============================================
        private void CreatePage()
        {
            this.Content = page_stackLayout;
        }

        async void ButtonPrevious_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Saves before navigating, so the next page and later steps read the new price from the
        /// shared copy; the text is stored as typed, even when empty.
        /// </summary>
        protected async void _buttonNext_Clicked(object sender, EventArgs e)
        {
            PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.customer_wish_price = _editorWishMowingPrice.Text;

            var page = new WizardLocationDetailPage();
            await Navigation.PushAsync(page);
        }

        //////////////////////////////////////////////////////////////
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Focus is requested on every appearance, including a return from the location page,
            // so the price can be edited at once.
            _editorWishMowingPrice.Focus();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a full garbage collection each time the page leaves the screen.
            GC.Collect();
        }
    }
}
