/*
 * Shows the customer's referral ID and credit balance, a promotion image loaded from the server,
 * and a button that opens the mail app with a referral message that includes the ID. The
 * constructor builds every control and the page layout, reading the ID and balance once from
 * PhoneDataSingletonCustomer; OnAppearing calls CreatePage, which sets the promotion image URL and
 * installs the layout. Both back paths, the title-bar back button and the hardware back button,
 * send the customer profile to the server with UpdateGbCustomerProfile before the page closes.
 */
using System;
using System.IO;
using TelbeDex;
using AldeTor;
using System.Collections.Generic;
using Xamarin.Forms;


namespace AlvoTec
{
    public class ReferFriendPage : ContentPage
    {        
        static private List<ContactPhone> _contact_list;

        private TelbeDex.Forms.TitleBar  _titleBar;

        private WebImageButton _imagePromotion;
        private Label          _myReferralId;
        private Label          _myRebateCreditBalance;

        /// <summary>
        /// Static, so every instance shares it, and each new page replaces whatever an earlier
        /// instance stored here.
        /// </summary>
        static StackLayout    _mainList_stackLayout;

        private ScrollView     _scroll_view;

        bool                     _isStopLoadGuiData=false;

        private StackLayout         _page_stackLayout;

        private string              _referralMessage = "";

        private GbCustomerInterface             _serverInterface = new GbCustomerInterface();

        public ReferFriendPage()
        {                        
            // Lines end in CRLF. ButtonSendEmail_Clicked adds the referral ID after this text when
            // it builds the mail body.
            _referralMessage = "http://www.lawnservice.example\r\n";
            _referralMessage += "\r\n";
            _referralMessage += "No long-term Contracts,\r\n";
            _referralMessage += "On-demand Lawn Mowing Services with Neighborhood Discounts.\r\n";
            _referralMessage += "Take a look!\r\n";
            _referralMessage += "\r\n";
            _referralMessage += "Download from App Store:\r\n";      
            _referralMessage += "https://itunes.apple.com/us/app/APP_NAME/idAPP_STORE_ID\r\n";
            _referralMessage += "\r\n";
            _referralMessage += "Download from Google Play Store:\r\n";      
            _referralMessage += "https://play.google.com/store/apps/details?id=PLAY_STORE_APP_ID\r\n";

            Title         = "ZalmeRo";
            Icon          = "Accounts.png";

            _titleBar = new TelbeDex.Forms.TitleBar(this, TelbeDex.Forms.TitleBar.BarBtnEnum.bbBackLeftRightRight);

            _titleBar.BarColor = Xamarin.Forms.Color.LimeGreen;
            _titleBar.Title    = "Refer Friends";

            _titleBar.BtnBack.BackgroundColor = Xamarin.Forms.Color.Transparent;
            _titleBar.BtnBack.Source = Device.OnPlatform<string>("ic_back.png", "ic_back.png", "Assets/Icon/back.png");

            // UploadData returns only after UpdateGbCustomerProfile does, so the modal page is
            // popped after the profile upload call has finished.
            _titleBar.BtnBack.Clicked += async (s, e) =>
            {
                UploadData();

                _isStopLoadGuiData = true;
                await this.Navigation.PopModalAsync();
            };

            _titleBar.BtnLeft.BackgroundColor = Xamarin.Forms.Color.Transparent;
            _titleBar.BtnLeft.Source = Device.OnPlatform<string>("icon.png", "icon.png", "Assets/Icon/Icon.png");

            if (Device.OS == TargetPlatform.iOS)
            {
                // This runs only on iOS, where OnPlatform picks its first argument, so the top
                // padding is always 20 and keeps content clear of the status bar.
                Padding = new Thickness(0, Device.OnPlatform<int>(20, 0, 0), 0, 0);
            }

            StackLayout   backgroundSl = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = Color.White,
                Padding = new Thickness(20, 20)
            };

            _mainList_stackLayout = backgroundSl;        
            _scroll_view          = new ScrollView()
                {
                    Content=_mainList_stackLayout
                };

            // The default image is looked up under the device storage folder and is shown until
            // CreatePage's remote URL loads.
            _imagePromotion = new WebImageButton() 
            {
                DefaultImage      = Path.Combine(AldeTor.FormsSystemTools.DeviceStorageFolder, Device.OnPlatform("refer_friend.png", "refer_friend.png", "Assets/Icon/refer_friend.png")),            
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(4, 3)
            };

            // The ID is read once here. If referral_id changes while the page exists, the label
            // still shows the old value.
            _myReferralId = new Xamarin.Forms.Label
            {
                Text                = "My Referral ID:  " + PhoneDataSingletonCustomer.Instance.customer.referral_id,
                FontSize            = 16,
                TextColor           = Xamarin.Forms.Color.Black,
                BackgroundColor     = Xamarin.Forms.Color.White,
                HorizontalOptions   = Xamarin.Forms.LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment   = TextAlignment.Center
            };
            _myRebateCreditBalance = new Xamarin.Forms.Label
            {
                Text                = "Credit: " + PhoneDataSingletonCustomer.Instance.customer.creditBalanceInDollar.ToString("$0.00"),
                FontSize            = 16,
                TextColor           = Xamarin.Forms.Color.Black,
                BackgroundColor     = Xamarin.Forms.Color.White,
                HorizontalOptions   = Xamarin.Forms.LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment   = TextAlignment.Center
            };

            var labelDescription = new Xamarin.Forms.Label
            {
                Text                = "Refer to your neighbors and friends",                
                FontSize            = 18,
                TextColor           = Xamarin.Forms.Color.Black,
                BackgroundColor     = Xamarin.Forms.Color.LightSkyBlue,
                HorizontalOptions   = Xamarin.Forms.LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
            };

            var buttonSendEmail        = new Xamarin.Forms.Button
            {
                Text              = "Send Email",
                FontSize          = 15,
                TextColor         = Xamarin.Forms.Color.Black,
                BackgroundColor   = Xamarin.Forms.Color.Silver,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            buttonSendEmail.Clicked += ButtonSendEmail_Clicked;


            BoxView separatorLineView = new BoxView
            {
                BackgroundColor = Xamarin.Forms.Color.Red,
                HeightRequest = 0,
                WidthRequest = 600,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };


            var buttonClose        = new Xamarin.Forms.Button
            {
                Text              = "Close",
                FontSize          = 15,
                TextColor         = Xamarin.Forms.Color.Black,
                BackgroundColor   = Xamarin.Forms.Color.Silver,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            buttonClose.Clicked += ButtonClose_Clicked;

            var buttonStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor =Color.White,
                Children =
                {
                    buttonSendEmail,
                }
            };

            // Top-to-bottom order of the page. It only becomes visible when CreatePage assigns it
            // to Content.
            _page_stackLayout = new StackLayout()
            {
                BackgroundColor   =Color.White,
                Children =
                {
                    _titleBar,
                    _imagePromotion,
                    _myReferralId,
                    _myRebateCreditBalance,
                    labelDescription,
                    _scroll_view,
                    separatorLineView,
                    buttonStackLayout
                }
            };

        }

        /// <summary>
        /// Runs on every appearance, so the promotion image URL is rebuilt and the layout is
        /// assigned again each time.
        /// </summary>
        private void CreatePage()
        {
            _imagePromotion.ImageUrl = _serverInterface.CreateFullImageUri("remote_refer_friend_promotion.png");

            Content = _page_stackLayout;
        }


        private void ButtonSendEmail_Clicked(object sender, EventArgs e)
        { 
            var emailAddress   = "";
        
            // The referral ID sits between blank lines after the message; for an ID of "AB12", the
            // body ends "Please enter: AB12 … in Promotion Code for referral discounts".
            var emailBody      = _referralMessage+"\r\n\r\nPlease enter: "+PhoneDataSingletonCustomer.Instance.customer.referral_id+"\r\n\r\nin Promotion Code for referral discounts";

            // Android and iOS build the same mailto URI; on any other platform the button does
            // nothing.
            switch (Device.RuntimePlatform)
            {
            case Device.Android:
                // The body is URI-escaped, so its spaces, CRLFs and the '?' or '&' in the links
                // reach the mail app as they are.
                Device.OpenUri (new System.Uri (string.Format ("mailto:{0}?body={1}", emailAddress, System.Uri.EscapeDataString(emailBody))));
                break;
            case Device.iOS:
                Device.OpenUri (new System.Uri (string.Format ("mailto:{0}?body={1}", emailAddress, System.Uri.EscapeDataString(emailBody))));
                break;
            case "WinPhone":
                break;
            }
        }


        /// <summary>
        /// Uploads the whole shared customer object. The two back paths that call this close the
        /// page whatever error code comes back.
        /// </summary>
        private void UploadData()
        {
            var res2 = _serverInterface.UpdateGbCustomerProfile(PhoneDataSingletonCustomer.Instance.customer);
            var result = res2.value;
            var error_code_1 = res2.error_code;
        }

        /// <summary>
        /// Disabling the button first means a second tap during the pop animation cannot start
        /// another pop.
        /// </summary>
        async void ButtonClose_Clicked(object sender, EventArgs e)
        {
            ((Button)sender).IsEnabled = false;
            await this.Navigation.PopModalAsync();
        }


        /// <summary>
        /// Handles the hardware back button. The profile is uploaded before base handling, and
        /// returning false lets the platform's default back behaviour go ahead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            _isStopLoadGuiData = true;

            UploadData();

            base.OnBackButtonPressed();

            return false;
        }

        protected override void OnAppearing()
            { 
            base.OnAppearing();

            // The layout is installed here rather than in the constructor, together with the
            // promotion image URL.
            CreatePage();


        }
        protected override void OnDisappearing()
        { 
            base.OnDisappearing();
            // Forces a full garbage collection every time the page leaves the screen.
            System.GC.Collect();
        }
    }
}
