/*
 * Shows a finished job so the customer can rate it, then sends the rating to the server. The
 * constructor only builds controls and one layout per platform; the caller must set _jobStatusLink
 * before the page appears, because OnAppearing calls CreatePage, which fills the title text,
 * after-work images and price from it and then installs the layout. Android users rate with a star
 * bar and iOS users with a five-button group, and ButtonCloseJob_Clicked reads whichever control
 * that platform's layout holds. Two seconds after appearing, the image scroll view is moved so its
 * content is centred.
 */
using System;
using System.Threading.Tasks;

using TelbeDex;
using AldeTor;

using Xamarin.Forms;


namespace AlvoTec
{
    public class RateWorkPage : ContentPage
    {
        /// <summary>
        /// Public so the opener can assign the job before the page appears. CreatePage reads its
        /// team_leader, price_life and address fields, and ButtonCloseJob_Clicked copies its
        /// identifying fields.
        /// </summary>
        public GbJobStatus                   _jobStatusLink;        
        private TelbeDex.Forms.TitleBar         _titleBar;

        private Xamarin.Forms.Label                    _labelTitle;
        private WebImageButton                   imageWorkAfter1;
        private WebImageButton                   imageWorkAfter2;

        private AsNum.XFControls.RatingBar                        _jobRatingBar;
        private XLabs.Forms.Controls.ButtonGroup                  _buttonGroupJobRating;
        private Xamarin.Forms.Label                   _labelFinalPrice;
        private Xamarin.Forms.StackLayout                       page_stackLayout;
        private ScrollView           scroll_layout = new ScrollView();


        private GbCustomerInterface             _customerInter = new GbCustomerInterface();

        public RateWorkPage()
        {
            Title         = "RateMembersPage";
            Icon          = "Accounts.png";

            _titleBar = new TelbeDex.Forms.TitleBar(this, TelbeDex.Forms.TitleBar.BarBtnEnum.bbBackLeftRightRight);

            _titleBar.BarColor = Xamarin.Forms.Color.LimeGreen;
            _titleBar.Title    = "Rate the work !";

            _labelTitle = new Xamarin.Forms.Label
            {
                FontSize            = 15,
                TextColor           = Xamarin.Forms.Color.Black,
                BackgroundColor     = Xamarin.Forms.Color.White,
                HorizontalOptions   = Xamarin.Forms.LayoutOptions.CenterAndExpand
            };

            // DefaultImage stays on screen until CreatePage assigns ImageUrl, so it remains when
            // the job has no after-work image at this position. The third OnPlatform argument is
            // the WinPhone path, which needs the Assets folder prefix.
            imageWorkAfter1 = new WebImageButton
            {
                DefaultImage      = Device.OnPlatform("house_lawn_icon.png", "house_lawn_icon.png", "Assets/Icon/house_lawn_icon.png"),             
                HeightRequest = 400,
                WidthRequest = 400,
                BackgroundColor   = Xamarin.Forms.Color.White,
                Aspect            = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(2, 1)
            };

            imageWorkAfter2 = new WebImageButton
            {
                DefaultImage      = Device.OnPlatform("house_lawn_icon.png", "house_lawn_icon.png", "Assets/Icon/house_lawn_icon.png"),
                HeightRequest = 400,
                WidthRequest = 400,
                BackgroundColor = Xamarin.Forms.Color.White,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(2, 1)
            };

            // Holds the address title and both 400-high images, so its content is usually taller
            // than the space it gets; OnAppearing relies on this when it scrolls to the middle.
            scroll_layout = new ScrollView {
                Content = new StackLayout() {
                    Spacing = 0,
                    BackgroundColor   =Color.White,
                    Children =
                    {
                        _labelTitle,
                        imageWorkAfter1,
                        imageWorkAfter2
                    }
                }
            };

            // A starting Rate of 4 matches the iOS button group's SelectedIndex of 3, so both
            // platforms start at four.
            _jobRatingBar = new AsNum.XFControls.RatingBar
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,                
                SelectedColor = Color.Green,
                Rate = 4
            };

            BoxView separatorLineView = new BoxView
            {
                BackgroundColor   = Xamarin.Forms.Color.Red,
                HeightRequest     = 0,
                WidthRequest      = 600,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions   = LayoutOptions.CenterAndExpand
            };

            _labelFinalPrice = new Xamarin.Forms.Label
            {
                Text                = "Final",
                FontSize            = 18,
                TextColor           = Xamarin.Forms.Color.Black,
                BackgroundColor     = Xamarin.Forms.Color.White,
                HorizontalOptions   = Xamarin.Forms.LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                Margin = new Thickness(30, 0)
            };

            var buttonCloseJob        = new Xamarin.Forms.Button
            {
                Text              = "Rate The Work",
                FontSize          = 25,
                TextColor         = Xamarin.Forms.Color.White,
                BackgroundColor   = Xamarin.Forms.Color.Green,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            buttonCloseJob.Clicked += ButtonCloseJob_Clicked;

            var buttonStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor =Color.White,
                Children =
                {
                    buttonCloseJob,
                }
            };
            // Shown only in the iOS layout. Its zero-based SelectedIndex is turned into a 1–5
            // rating in ButtonCloseJob_Clicked.
            _buttonGroupJobRating = new XLabs.Forms.Controls.ButtonGroup
            {
                IsNumber = true,
                TextColor = Color.DimGray,
                BackgroundColor = Color.LightGray,
                BorderColor = Color.DimGray,
                SelectedTextColor = Color.White,
                SelectedBackgroundColor = Color.Green,
                SelectedBorderColor = Color.Green,
                SelectedFrameBackgroundColor = Color.Green
            };
            _buttonGroupJobRating.AddButton("1");
            _buttonGroupJobRating.AddButton("2");
            _buttonGroupJobRating.AddButton("3");
            _buttonGroupJobRating.AddButton("4");
            _buttonGroupJobRating.AddButton("5");
            // Index 3 is the button labelled "4".
            _buttonGroupJobRating.SelectedIndex = 3;

            // The two layouts differ only in the rating control, the star bar on Android and the
            // button group on iOS. On any other platform page_stackLayout stays null.
            switch (Device.RuntimePlatform)
            {
            case Device.Android:                    
                page_stackLayout = new StackLayout()
                {
                    BackgroundColor   =Color.White,       
                    Children =
                    {
                        _titleBar,
                        scroll_layout,
                        separatorLineView,
                        _labelFinalPrice,
                        _jobRatingBar,
                        buttonStackLayout
                    }
                };
            break;
            case Device.iOS:
                page_stackLayout = new StackLayout()
                {
                    BackgroundColor   =Color.White,               
                    Children =
                    {
                        _titleBar,
                        scroll_layout,
                        separatorLineView,
                        _labelFinalPrice,
                        _buttonGroupJobRating,
                        buttonStackLayout
                    }
                };
            break;
            case "WinPhone":
                break;
            }
        }


        /// <summary>
        /// Runs on every OnAppearing, so each return to the page queries the property again and
        /// rewrites all texts and image URLs.
        /// </summary>
        private void CreatePage()
        {            
            // When the lookup fails, the job's own safe address stands in for the full address.
            var res0 = _customerInter.GetGbLandPropertyByAddress(_jobStatusLink.landPropertySafeAddress);
            var landProperty = res0.value;
            var errCode = res0.error_code;

            // The title has three parts: the address, the service type with underscores turned
            // into spaces, and the completion time. The "htt" format gives the hour and AM/PM with
            // no minutes, for example "3PM".
            _labelTitle.Text = (errCode == Com.Fenretix.HttpPostErrorCode.Success ? landProperty.location.address_full : _jobStatusLink.landPropertySafeAddress.Replace("_", " ")) + "\n" +
                               _jobStatusLink.jobServiceType.ToString().Replace("_", " ") + "  " +
                               _jobStatusLink.team_leader.job_completed_time.ToString("MM/dd/yyyy htt");

            // With one remote image only the first button gets a URL; with none, both keep their
            // default image.
            if (_jobStatusLink.team_leader.job_after_image_link_list_remote.Count > 0) {
                imageWorkAfter1.ImageUrl = _customerInter.CreateFullImageUri(_jobStatusLink.team_leader.job_after_image_link_list_remote[0]);
            }
            if (_jobStatusLink.team_leader.job_after_image_link_list_remote.Count > 1) {
                imageWorkAfter2.ImageUrl = _customerInter.CreateFullImageUri(_jobStatusLink.team_leader.job_after_image_link_list_remote[1]);
            }
            // The price text comes straight from the server's description; this code does not
            // format it.
            _labelFinalPrice.Text = _jobStatusLink.price_life.price.finalPriceDescription;

            // Content is assigned last, after every label and image has been filled in.
            Content = page_stackLayout;
        }
        /// <summary>
        /// Sends only the identifying fields plus the rating, not the whole job status, then closes
        /// the modal page once the server has it.
        /// </summary>
        private async void ButtonCloseJob_Clicked(object sender, EventArgs e)
        {
            // Starts from a fresh status object, so only the four copied fields and the rating are
            // set on what gets uploaded.
            var tmpJobStatus = new GbJobStatus();
            tmpJobStatus.customer_id              = _jobStatusLink.customer_id;
            tmpJobStatus.job_unique_id            = _jobStatusLink.job_unique_id;
            tmpJobStatus.landPropertySafeAddress  = _jobStatusLink.landPropertySafeAddress;
            tmpJobStatus.jobServiceType           = _jobStatusLink.jobServiceType;

            switch (Device.RuntimePlatform)
            {
            case Device.Android:
                tmpJobStatus.team_leader.job_rating = _jobRatingBar.Rate;
                break;
            case Device.iOS:
                // Converts the zero-based index into a 1–5 rating; for example, index 3 sends a
                // rating of 4.
                tmpJobStatus.team_leader.job_rating = _buttonGroupJobRating.SelectedIndex + 1;
                break;
            case "WinPhone":
                break;
            }

            // A failed upload is told and the page stays open, so the rating can be sent again.
            var res4 = _customerInter.RateTheJob(PhoneDataSingletonCustomer.Instance.customer.user_login, tmpJobStatus);
            // RateTheJob returns its result directly, so this handler finishes the network call
            // before it checks the error code.
            var uploadRes = res4.value;
            var uploadErrorCode = res4.error_code;
            if (uploadErrorCode != Com.Fenretix.HttpPostErrorCode.Success)
            {
                await DisplayAlert("Network failure", "Please make connections to internet, and try again", "OK");
                return;
            }

            // Assumes the page was pushed modally; the pop is animated.
            await Navigation.PopModalAsync(true);
        }
        /// <summary>
        /// The scroll is delayed two seconds, presumably so the scroll view has laid out its
        /// content and ContentSize is known. The scroll itself is posted back to the main thread
        /// because it changes a UI control.
        /// </summary>
        protected override void OnAppearing()
        { 
            base.OnAppearing();

            CreatePage();

            Device.StartTimer(System.TimeSpan.FromSeconds(2), () =>
                {
                    Task.Factory.StartNew(() =>
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                                {
                                    // Centres the content in the view. For example, with content
                                    // 800 high and a view 500 high, the offset is 400 − 250 = 150.
                                    await scroll_layout.ScrollToAsync(0, scroll_layout.ContentSize.Height / 2 - scroll_layout.Height / 2, true);
                                }
                            );
                        }
                    );
                    // Returning false stops Device.StartTimer from repeating, so the scroll runs
                    // once per appearance.
                    return false;
                }
            );
        }
        protected override void OnDisappearing()
        { 
            base.OnDisappearing();
            // Forces a full garbage collection every time the page leaves the screen.
            System.GC.Collect();
        }
    }
}
