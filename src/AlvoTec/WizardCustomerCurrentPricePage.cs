/*
 * Shows one step of a wizard that asks what the customer now pays for each lawn mowing. The
 * numeric entry starts with customer_current_price from the singleton's editLandPropertyCopy. Next
 * writes the entry text back to that field before it pushes WizardCustomerWishPricePage, so the
 * later pages see the value. The back arrow and the "<<" button both pop this page off the
 * navigation stack without saving anything.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using TelbeDex.Forms;
using AldeTor;

using Com.Fenretix;

namespace AlvoTec
{
    public class WizardCustomerCurrentPricePage : ContentPage
    {
        /// <summary>
        /// These are protected, so derived pages can reach the title bar, the labels, the entry and
        /// the Next button.
        /// </summary>
        protected TitleBar _titleBar;
        protected Label _labelCurrentMowingPrice;
        protected Label _labelDollarSign;
        protected Entry _editorCurrentMowingPrice;
        protected ButtonEx _buttonNext;



        StackLayout bottom_stackLayout;
        StackLayout page_stackLayout;

        public WizardCustomerCurrentPricePage()
        {
            _titleBar = new TitleBar(this, TitleBar.BarBtnEnum.bbBackLeftRightRight);
            _titleBar.BarColor = Color.LimeGreen;
            _titleBar.Title = "Current Price for Lawn Mowing";
            _titleBar.BtnBack.BackgroundColor = Color.Transparent;
            _titleBar.BtnBack.Source = Device.OnPlatform("ic_back.png", "ic_back.png", "Assets/Icon/back.png");
            // Uses PopAsync rather than PopModalAsync, so this page is expected to be pushed onto
            // a navigation stack.
            _titleBar.BtnBack.Clicked += async (object s, EventArgs e) => { await Navigation.PopAsync(); };
            _titleBar.BtnLeft.BackgroundColor = Color.Transparent;
            _titleBar.BtnLeft.Source = Device.OnPlatform("icon.png", "icon.png", "Assets/Icon/Icon.png");
            // The left button gets a handler that does nothing.
            _titleBar.BtnLeft.Clicked += (object s, EventArgs e) => { };

            _labelCurrentMowingPrice = new Label()
            {
                Text = "Enter the Price-per-service you pay for current Lawn Mowing services",
                BackgroundColor = Color.Transparent,
                FontSize = 25,
                TextColor = Color.DimGray,
                Margin = new Thickness(5),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            _labelDollarSign = new Label()
            {
                Text = "$ ",
                BackgroundColor = Color.Transparent,
                FontSize = 30,
                TextColor = Color.DimGray,
                Margin = new Thickness(5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End
            };
            // Keyboard.Numeric only picks the on-screen keyboard. The price is kept as the typed
            // string and is never parsed, and "00" shows only while the entry is empty.
            _editorCurrentMowingPrice = new Entry
            {
                Text =  PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.customer_current_price,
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

            StackLayout specifyCurrentMowingPrice_stacklayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Children = { _labelDollarSign, _editorCurrentMowingPrice },
            };

            ButtonEx prevButton = new ButtonEx()
            {
                Text = "<<",
                FontSize = 15,
                TextColor = Color.Black,
                BackgroundColor = Color.Silver,
                HorizontalOptions = LayoutOptions.Start,
            };
            // The previous button leaves without writing the entry back, so an edited price is
            // lost.
            prevButton.ClickedOnce += ButtonPrevious_Clicked;

            _buttonNext = new ButtonEx()
            {
                Text = "Next",
                FontSize = 25,
                TextColor = Color.White,
                BackgroundColor = Color.Green,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            _buttonNext.ClickedOnce += _buttonNext_Clicked;

            bottom_stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Children = { prevButton, _buttonNext },
            };
            
            page_stackLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                Children = { 
                    _titleBar,
                    _labelCurrentMowingPrice,
                    specifyCurrentMowingPrice_stacklayout,
                    bottom_stackLayout
                },
            };
            // Unlike the support page, the content is assigned during construction, so the page is
            // complete before it first appears.
            CreatePage();
        }

        void CreatePage()
        {
            this.Content = page_stackLayout;
        }


        async void ButtonPrevious_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
        /// <summary>
        /// Saves the price and moves on to the wish-price step.
        /// </summary>
        protected async void _buttonNext_Clicked(object sender, EventArgs e)
        {
            // The text is stored unchecked; an empty entry saves an empty price. The write happens
            // before the push so that the next page reads the updated edit copy.
            PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.customer_current_price = _editorCurrentMowingPrice.Text;

            WizardCustomerWishPricePage newPage = new WizardCustomerWishPricePage();
            await Navigation.PushAsync(newPage);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Requests input focus on the price entry each time the page appears, including on
            // return from the next step.
            _editorCurrentMowingPrice.Focus();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a garbage collection every time the page leaves the screen.
            GC.Collect();
        }
    }
}
