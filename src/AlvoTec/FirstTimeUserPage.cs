/*
 * Builds a landing page with a title, a tagline and three buttons (free quote, sign in, sign up),
 * each of which pushes a new page onto the navigation stack. The constructor only creates the
 * controls and the scroll/stack hierarchy. CreatePage, called from every OnAppearing, attaches
 * that hierarchy as the page content: directly with a background image on Android, or layered over
 * a full-screen image inside an absolute layout on iOS. The quote path needs location permission.
 * Only once permission is granted does it refresh the current location, reset the shared
 * land-property edit copy and open the location wizard.
 */
using System;
using Xamarin.Forms;
using AldeTor;
using Plugin.Geolocator;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace AlvoTec
{
    public class FirstTimeUserPage : ContentPage
    {
        protected Label _labelTitle;
        protected Label _labelDesctiption;
        protected Image _imageFront;
        protected ButtonEx _button_Singup, _button_Signin, _button_Quote;
        protected StackLayout _mainList_stackLayout;
        ScrollView _scroll_layout;
        StackLayout _page_stackLayout;

        public FirstTimeUserPage()
        {
            // Corner radius shared by all three buttons: 40 on Android and by default, 25 on iOS.
            int rad = 40;
            switch (Xamarin.Forms.Device.RuntimePlatform)
            {
                case Xamarin.Forms.Device.Android:
                    rad = 40;
                    break;
                case Xamarin.Forms.Device.iOS:
                    // Inside the iOS case, Device.OnPlatform(20, 0, 0) always yields 20, so iOS
                    // content starts 20 units below the top edge.
                    Padding = new Thickness(0, Device.OnPlatform(20, 0, 0), 0, 0);
                    rad = 25;
                    break;
                case "WinPhone":
                    break;
            }

            // Hides the bar of any hosting NavigationPage for this page.
            NavigationPage.SetHasNavigationBar(this, false);

            _labelTitle = new Label()
            {
                Text = "ZalmeRo",
                FontSize = 35,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Color.SkyBlue,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
            };

            _labelDesctiption = new Label()
            {
                Text = "Yard Services with\r\nNeighborhood Discounts",
                FontSize = 20,
                BackgroundColor = Color.SkyBlue,
                TextColor = Color.MidnightBlue,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
            };

            _imageFront = new Image()
            {
                HeightRequest = 100,
				Source = (Device.OnPlatform("zalmero_splash_logo.png", "zalmero_splash_logo.png", "Assets/Icon/zalmero_splash_logo.png"))
            };

            // ButtonEx instances are used because the handlers below subscribe to its ClickedOnce
            // event rather than the standard Clicked.
            _button_Singup = new ButtonEx()
            {
                Text = "    Sign Up    ",
                FontSize = 35,
                TextColor = Color.WhiteSmoke,
                BackgroundColor = Color.Orange,
                HorizontalOptions = LayoutOptions.Center,
                BorderRadius = rad
            };

            _button_Signin = new ButtonEx()
            {
                Text = "    Sign In    ",
                FontSize = 35,
                TextColor = Color.WhiteSmoke,
                BackgroundColor = Color.SkyBlue,
                HorizontalOptions = LayoutOptions.Center,
                BorderRadius = rad,
            };

            _button_Quote = new ButtonEx()
            {
                Text = "    Free Quote    ",
                FontSize = 35,
                TextColor = Color.WhiteSmoke,
                BackgroundColor = Color.Green,
                HorizontalOptions = LayoutOptions.Center,
                BorderRadius = rad,
            };

            _button_Singup.ClickedOnce += _button_Singup_ClickedOnce;
            _button_Signin.ClickedOnce += _button_Signin_ClickedOnce;
            _button_Quote.ClickedOnce += _button_Quote_ClickedOnce;

            BoxView boxView = new BoxView()
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 250,
                WidthRequest = 300,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
            };

            // Separator heights derive from this value: 60 above the title, 90 between the tagline
            // and the first button, and 30 between buttons.
            int distance = 30;

            _scroll_layout = new ScrollView { };
            // Top-to-bottom order is title, tagline, then Free Quote, Sign In and Sign Up.
            _mainList_stackLayout = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = Color.Transparent,
                Children  =
                {
                    FormsSystemTools.CreateSeperatorInFormViewVertical(distance*2, Color.Transparent),
                    _labelTitle,
                    _labelDesctiption,
                    FormsSystemTools.CreateSeperatorInFormViewVertical(distance*3, Color.Transparent),
                    _button_Quote,
                    FormsSystemTools.CreateSeperatorInFormViewVertical(distance, Color.Transparent),
                    _button_Signin,
                    FormsSystemTools.CreateSeperatorInFormViewVertical(distance, Color.Transparent),
                    _button_Singup,
                }
            };

            _scroll_layout.Content = _mainList_stackLayout;

            // This outer stack is what CreatePage places, either as Content or as the upper layer
            // of the iOS absolute layout.
            _page_stackLayout = new StackLayout
            {
				Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.Transparent,
                Children =
                {
                    _scroll_layout,
                },
            };
        }

        /// <summary>
        /// A new page instance is created on each tap, so no state carries over from an earlier
        /// visit to the sign-up page.
        /// </summary>
        async void _button_Singup_ClickedOnce(object sender, EventArgs e)
        {
            CustomerSignupPage customerSignUpPage = new CustomerSignupPage();
            await Navigation.PushAsync(customerSignUpPage);
        }

        async void _button_Signin_ClickedOnce(object sender, EventArgs e)
        {
            CustomerLoginPage customerLoginPage = new CustomerLoginPage();
            await Navigation.PushAsync(customerLoginPage);
        }


        /// <summary>
        /// Permission is checked first, and the user is asked only if it is not already granted.
        /// </summary>
        async void _button_Quote_ClickedOnce(object sender, EventArgs e)
        {
            // Check permission
			PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
			if (status != PermissionStatus.Granted)
            {    
				status = await TelbeDex.Forms.PermissionUtils.CheckPermissions(Permission.Location);
            }

			// If the user declines, the handler returns without navigating or touching shared
			// state.
			if (status != PermissionStatus.Granted)
                return;

            // Refreshes the location singleton before the wizard opens, after permission is known
            // to be granted.
            GeoCurrentLocationSingleton.Instance.UpdateCurrentLocation();

            // Replaces any earlier edit copy with an empty GbLandProperty, so the wizard starts
            // from a blank property.
            PhoneDataSingletonCustomer.Instance.editLandPropertyCopy = new TelbeDex.GbLandProperty();
            
            WizardLocationPage searchPage = new WizardLocationPage();
            await Navigation.PushAsync(searchPage);
        }


        /// <summary>
        /// Runs on every appearance. On iOS it builds a new absolute layout and background Image
        /// each time, and re-parents the same _page_stackLayout into it.
        /// </summary>
        protected virtual void CreatePage()
        {

            switch (Xamarin.Forms.Device.RuntimePlatform)
            {
                case Xamarin.Forms.Device.Android:
                    Content = _page_stackLayout;
                    // Android shows the background through the page's BackgroundImage property
                    // instead of a separate Image view.
                    BackgroundImage = (Device.OnPlatform("front_background.png", "front_background.png", "Assets/Icon/front_background.png"));
                    break;
                case Xamarin.Forms.Device.iOS:
                    // The background Image is added first, so the stack layout added after it is
                    // drawn on top. Both use the same absolute rectangle sized from
                    // App._screenSize, with no proportional flags.
                    AbsoluteLayout _absoluteLayout_root = new AbsoluteLayout();
                    //background from the root layout.
                    _absoluteLayout_root.Children.Add
						(new Image { Source = (Device.OnPlatform("front_background.png", "front_background.png", "Assets/Icon/front_background.png")), Aspect = Aspect.Fill },
                         new Rectangle(0, 0, App._screenSize.width, App._screenSize.height),
                        AbsoluteLayoutFlags.None
                       );

                    _absoluteLayout_root.Children.Add(_page_stackLayout,
                                                 new Rectangle(0, 0, App._screenSize.width, App._screenSize.height),
                                                 AbsoluteLayoutFlags.None);
                    Content = _absoluteLayout_root;

                    break;
                case "WinPhone":
                    break;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            CreatePage();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a full garbage collection each time the page leaves the screen.
            GC.Collect();
        }

    }

}
