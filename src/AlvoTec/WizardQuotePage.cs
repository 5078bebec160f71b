/*
 * Shows price quotes for the land property being edited in the wizard, and sends the user to the
 * login page when any service is tapped. On each appearance, a background task asks the server for
 * a price plan for the property's safe address. The main thread then clears the list and adds a
 * promotion image, an address button and five service buttons priced from the matching plan, plus
 * an advertisement carousel when fewer than two properties are known. A lock-guarded flag keeps
 * loads from overlapping, pull-to-refresh starts another load, and a three-second timer pages
 * through the carousel while the page is shown.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Com.Fenretix;
using TelbeDex;
using AldeTor;
using Refractored.XamForms.PullToRefresh;

namespace AlvoTec
{
    public class WizardQuotePage : ContentPage
    {
        WebImageButton _imagePromotion;
        StackLayout _locations_StackLayout;
        ScrollView _locations_scroll_view;
        WebImageButton _imageAdvertisement1;
        WebImageButton _imageAdvertisement2;
        WebImageButton _imageAdvertisement3;
        WebImageButton _imageAdvertisement4;
        WebImageButton _imageAdvertisement5;
        ScrollView _advertisement_scroll_view;
        StackLayout _page_stackLayout;
        /// <summary>
        /// Set while a load runs; it is checked and set under the lock, and cleared without the
        /// lock at the end of the load.
        /// </summary>
        volatile bool _isLoadDataFromServerRunning;
        readonly object _loadDataFromServerLock = new object();
        PullToRefreshLayout _refreshView;
        /// <summary>
        /// Together with _timer_id and _timer_thread_count, decides whether a carousel timer keeps
        /// ticking.
        /// </summary>
        volatile bool _timer_repeat;
        int _timer_id;
        volatile int _timer_thread_count;
        /// <summary>
        /// Holds the latest quote from the server; each successful load replaces it, and the UI
        /// rebuild queued afterwards reads it.
        /// </summary>
        GbServicePricePlanGroup _servicePricePlanGroup = new GbServicePricePlanGroup();
        GbCustomerInterface _serverInterface = new GbCustomerInterface();

        // Constructor ===============================================
        public WizardQuotePage()
        {
            Title = "Quote";
            Icon = "Accounts.png";

            // Shows a bundled image until LoadImagesFromServer points it at the server copy; each
            // rebuild reuses it as the first row.
            _imagePromotion = new WebImageButton
            {
                DefaultImage = Device.OnPlatform(
                    iOS: "local_customer_front_message.png",
                    Android: "local_customer_front_message.png",
                    WinPhone: "Assets/Icon/local_customer_front_message.png"),
                BackgroundColor = Color.White,
                Aspect = Aspect.AspectFill,
                Margin = new Thickness(2, 1),
            };

            _locations_StackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
            };

            _locations_scroll_view = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                Content = _locations_StackLayout,
            };

            // Pulling down starts a new server load, and that load clears IsRefreshing itself.
            _refreshView = new PullToRefreshLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Content = _locations_scroll_view,
            };
            _refreshView.OnRefresh += _refreshView_OnRefresh;

            _imageAdvertisement1 = new WebImageButton
            {
                DefaultImage = Device.OnPlatform(
                    iOS: "ad_slide_page1.png",
                    Android: "ad_slide_page1.png",
                    WinPhone: "Assets/Icon/ad_slide_page1.png"),
                BackgroundColor = Color.White,
                Aspect = Aspect.AspectFill,
                Margin = new Thickness(2, 1),
            };
            _imageAdvertisement2 = new WebImageButton
            {
                DefaultImage = Device.OnPlatform(
                    iOS: "ad_slide_page2.png",
                    Android: "ad_slide_page2.png",
                    WinPhone: "Assets/Icon/ad_slide_page2.png"),
                BackgroundColor = Color.White,
                Aspect = Aspect.AspectFill,
                Margin = new Thickness(2, 1),
            };
            _imageAdvertisement3 = new WebImageButton
            {
                DefaultImage = Device.OnPlatform(
                    iOS: "ad_slide_page3.png",
                    Android: "ad_slide_page3.png",
                    WinPhone: "Assets/Icon/ad_slide_page3.png"),
                BackgroundColor = Color.White,
                Aspect = Aspect.AspectFill,
                Margin = new Thickness(2, 1),
            };
            _imageAdvertisement4 = new WebImageButton
            {
                DefaultImage = Device.OnPlatform(
                    iOS: "ad_slide_page4.png",
                    Android: "ad_slide_page4.png",
                    WinPhone: "Assets/Icon/ad_slide_page4.png"),
                BackgroundColor = Color.White,
                Aspect = Aspect.AspectFill,
                Margin = new Thickness(2, 1),
            };
            _imageAdvertisement5 = new WebImageButton
            {
                DefaultImage = Device.OnPlatform(
                    iOS: "ad_slide_page5.png",
                    Android: "ad_slide_page5.png",
                    WinPhone: "Assets/Icon/ad_slide_page5.png"),
                BackgroundColor = Color.White,
                Aspect = Aspect.AspectFill,
                Margin = new Thickness(2, 1),
            };

            // Five ads sit side by side in a horizontal scroller, and the timer pages through them
            // one page width at a time.
            _advertisement_scroll_view = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = -6,
                    BackgroundColor = Color.White,
                    Children = {
                        _imageAdvertisement1,
                        _imageAdvertisement2,
                        _imageAdvertisement3,
                        _imageAdvertisement4,
                        _imageAdvertisement5,
                    }
                }
            };

            // Only the refresh view is placed on the page; a rebuild adds the ad carousel to the
            // list when fewer than two properties exist.
            _page_stackLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                Children = {
                    _refreshView,
                }
            };

            // Ad sizes follow the page width, so they are set again whenever the page is resized.
            SizeChanged += FrontPage_SizeChanged;
        }

        // Event (Xamarin) ============================================
        private void _refreshView_OnRefresh(object sender, EventArgs e)
        {
            // Runs off the UI thread so the server call does not block; the load's own guard drops
            // this run if a load is already in progress.
            Task.Run(() =>
            {
                LoadDataFromServer();
            });
        }

        private void FrontPage_SizeChanged(object sender, EventArgs e)
        {
            _imageAdvertisement1.WidthRequest = Width;
            _imageAdvertisement2.WidthRequest = Width;
            _imageAdvertisement3.WidthRequest = Width;
            _imageAdvertisement4.WidthRequest = Width;
            _imageAdvertisement5.WidthRequest = Width;
            // The height is four fifths of the width: a page 375 wide gives ads 300 high.
            _imageAdvertisement1.HeightRequest = Width * 400 / 500;
            _imageAdvertisement2.HeightRequest = Width * 400 / 500;
            _imageAdvertisement3.HeightRequest = Width * 400 / 500;
            _imageAdvertisement4.HeightRequest = Width * 400 / 500;
            _imageAdvertisement5.HeightRequest = Width * 400 / 500;
        }

        protected void CreatePage()
        {
            // Called on every appearance, so each return to the page starts a new load and image
            // refresh; the guard drops the load if one is still running.
            Task.Run(() =>
            {
                LoadDataFromServer();
            });
            GeoCurrentLocationSingleton.Instance.UpdateCurrentLocation();
            // Content is set right away on the calling thread, while the load and image work run
            // on worker threads and post back through BeginInvokeOnMainThread.
            Content = _page_stackLayout;
            Task.Run(() =>
            {
                LoadImagesFromServer();
            });
        }

        private void LoadImagesFromServer()
        {
            // ImageUrl belongs to a view, so it is changed on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Clearing first means the next assignment always changes the value, even when the
                // URI equals the one already set.
                _imagePromotion.ImageUrl = "";
                _imagePromotion.ImageUrl = _serverInterface.CreateFullImageUri("remote_customer_front_message.png");
            });
        }

        /// <summary>
        /// The guard's check-then-set is done under a lock, so of two threads arriving together
        /// only one passes it.
        /// </summary>
        private void LoadDataFromServer()
        {
            lock (_loadDataFromServerLock)
            {
                if (_isLoadDataFromServerRunning)
                    return;
                _isLoadDataFromServerRunning = true;
            }

            // This method runs on a worker thread, so the spinner is turned on through the main
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                _refreshView.IsRefreshing = true;
            });

            // One pass: a failed request or an exception ends the load with a message, so a
            // pull-to-refresh can try again.
            bool loaded = false;
            while (true)
            {
                try
                {
                    // The request holds a single plan that carries only the safe address of the
                    // property being edited.
                    var requestGroup = new GbServicePricePlanGroup();
                    GbLandProperty landProperty = PhoneDataSingletonCustomer.Instance.editLandPropertyCopy;
                    var requestPlan = new GbServicePricePlan();
                    requestPlan.safeAddress = landProperty.location.GetSafeAddress();
                    requestGroup.servicePricePlanList.Add(requestPlan);

                    // A blocking call on this worker thread; the customer's login is sent with the
                    // request.
                    ObjectResult<GbServicePricePlanGroup> result = _serverInterface.GetPriceQuotePlanGroupForLocation(PhoneDataSingletonCustomer.Instance.customer.user_login, requestGroup);
                    // Any code other than Success leaves loaded false, so the alert below is
                    // shown.
                    if (result.error_code != HttpPostErrorCode.Success)
                        break;
                    // Stored in a field because the main-thread lambda reads it later.
                    _servicePricePlanGroup = result.value;

                    // Runs after this try block has already exited, so exceptions thrown while
                    // building the rows are not caught here.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Color rowColor = Color.Azure;
                        // The rebuild starts from an empty list so repeated loads do not stack
                        // rows, and the promotion image is added back first.
                        _locations_StackLayout.Children.Clear();
                        _locations_StackLayout.Children.Add(_imagePromotion);

                        if (PhoneDataSingletonCustomer.Instance.customer != null)
                        {
                            GbLandProperty property = PhoneDataSingletonCustomer.Instance.editLandPropertyCopy;
                            var buttonAddress = new ButtonLongClick
                            {
                                Text = property.location.address_full.Replace(", USA", ""),
                                Tag = property.location.GetSafeAddress(),
                                FontSize = 16,
                                TextColor = Color.DimGray,
                                BackgroundColor = rowColor,
                                Margin = new Thickness(10, 0),
                                HeightRequest = 40,
                                HorizontalOptions = LayoutOptions.Fill,
                                TagObject = property,
                            };

                            // One button for each service type except Unknown, all tied to the
                            // same property.
                            var buttonMowingX = new JobTypeButtonLayout(EnumJobServiceType.Mowing_X);
                            var buttonLawnMowing = new JobTypeButtonLayout(EnumJobServiceType.Lawn_Mowing);
                            var buttonLeafBlowing = new JobTypeButtonLayout(EnumJobServiceType.Leaf_Blowing);
                            var buttonSnowPlowing = new JobTypeButtonLayout(EnumJobServiceType.Snow_Plowing);
                            var buttonDrivewayCoating = new JobTypeButtonLayout(EnumJobServiceType.Driveway_Coating);

                            buttonMowingX.landProperty = property;
                            buttonLawnMowing.landProperty = property;
                            buttonLeafBlowing.landProperty = property;
                            buttonSnowPlowing.landProperty = property;
                            buttonDrivewayCoating.landProperty = property;

                            // All five buttons share one handler.
                            buttonMowingX.Clicked += ButtonServiceType_Clickable_Tapped;
                            buttonLawnMowing.Clicked += ButtonServiceType_Clickable_Tapped;
                            buttonLeafBlowing.Clicked += ButtonServiceType_Clickable_Tapped;
                            buttonSnowPlowing.Clicked += ButtonServiceType_Clickable_Tapped;
                            buttonDrivewayCoating.Clicked += ButtonServiceType_Clickable_Tapped;

                            buttonMowingX.BackgroundColor = rowColor;
                            buttonLawnMowing.BackgroundColor = rowColor;
                            buttonLeafBlowing.BackgroundColor = rowColor;
                            buttonSnowPlowing.BackgroundColor = rowColor;
                            buttonDrivewayCoating.BackgroundColor = rowColor;

                            buttonMowingX._overlay_absoluteLayout.BackgroundColor = rowColor;
                            buttonLawnMowing._overlay_absoluteLayout.BackgroundColor = rowColor;
                            buttonLeafBlowing._overlay_absoluteLayout.BackgroundColor = rowColor;
                            buttonSnowPlowing._overlay_absoluteLayout.BackgroundColor = rowColor;
                            buttonDrivewayCoating._overlay_absoluteLayout.BackgroundColor = rowColor;

                            // Each plan whose safe address equals this property's sets the prices,
                            // so the last match wins; with no match, the buttons keep the state
                            // they were created with.
                            foreach (GbServicePricePlan pricePlan in _servicePricePlanGroup.servicePricePlanList)
                            {
                                if (property.location.GetSafeAddress() == pricePlan.safeAddress)
                                {
                                    buttonMowingX.SetPriceState(pricePlan.GetServicePriceRate(buttonMowingX.jobServiceType));
                                    buttonLawnMowing.SetPriceState(pricePlan.GetServicePriceRate(buttonLawnMowing.jobServiceType));
                                    buttonLeafBlowing.SetPriceState(pricePlan.GetServicePriceRate(buttonLeafBlowing.jobServiceType));
                                    buttonSnowPlowing.SetPriceState(pricePlan.GetServicePriceRate(buttonSnowPlowing.jobServiceType));
                                    buttonDrivewayCoating.SetPriceState(pricePlan.GetServicePriceRate(buttonDrivewayCoating.jobServiceType));
                                }
                            }

                            var serviceTypesLayout = new StackLayout
                            {
                                Orientation = StackOrientation.Vertical,
                                Spacing = 0,
                                BackgroundColor = Color.White,
                                Children = {
                                    buttonMowingX,
                                    buttonLawnMowing,
                                    buttonLeafBlowing,
                                    buttonSnowPlowing,
                                    buttonDrivewayCoating,
                                }
                            };

                            var locationLayout = new StackLayout
                            {
                                Orientation = StackOrientation.Vertical,
                                Margin = new Thickness(5, 0),
                                Padding = new Thickness(5, 5),
                                BackgroundColor = rowColor,
                                Children = {
                                    buttonAddress,
                                    serviceTypesLayout,
                                }
                            };
                            _locations_StackLayout.Children.Add(locationLayout);

                            // Switches the color between Azure and Beige after the block is added.
                            if (rowColor == Color.Beige)
                                rowColor = Color.Azure;
                            else
                                rowColor = Color.Beige;
                        }

                        // The carousel appears only when the customer has zero or one land
                        // property.
                        if (PhoneDataSingletonCustomer.Instance.landPropertyGroup.landPropertyList.Count < 2)
                        {
                            _locations_StackLayout.Children.Add(_advertisement_scroll_view);
                        }

                        // On iOS a white spacer 50 high is added at the end of the list; the other
                        // platforms add nothing.
                        switch (Device.RuntimePlatform)
                        {
                            case "iOS":
                                var bottomSpacer = new StackLayout
                                {
                                    Orientation = StackOrientation.Vertical,
                                    BackgroundColor = Color.White,
                                    HeightRequest = 50,
                                };
                                _locations_StackLayout.Children.Add(bottomSpacer);
                                break;
                            case "Android":
                                break;
                            case "WinPhone":
                                break;
                        }

                        // Cleared here in the success path; a failed load clears it below.
                        _refreshView.IsRefreshing = false;
                    });
                    loaded = true;
                }
                catch (Exception)
                {
                }
                break;
            }

            // Reached with loaded false on a non-Success code, or on an exception before the UI
            // work was queued; hides the spinner and shows a retry message.
            if (!loaded)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    _refreshView.IsRefreshing = false;
                    await DisplayAlert("Network disconnected", "Please try again later", "Ok");
                });
            }
            // Cleared once the UI work has been queued, not once it has run, so another load can
            // start before the rebuild finishes.
            _isLoadDataFromServerRunning = false;
        }

        /// <summary>
        /// Every service button leads to the login page, whichever one was tapped.
        /// </summary>
        private async void ButtonServiceType_Clickable_Tapped(object sender, EventArgs e)
        {
            var page = new CustomerLoginPage();
            await Navigation.PushAsync(page);
        }

        private void StartRotatingAdvertiseImages()
        {
            // Re-arms rotation; OnDisappearing clears this flag.
            _timer_repeat = true;
            // Only the newest timer goes on: one left from an earlier appearance stops at its tick.
            int timer_id = ++_timer_id;
            // Every three seconds the callback posts one carousel step and returns whether this
            // timer should keep running.
            Device.StartTimer(TimeSpan.FromSeconds(3), () =>
            {
                // Counts callbacks in progress; a callback that finds another one already inside
                // returns false, which ends its own timer.
                _timer_thread_count++;
                if (_timer_thread_count > 1)
                    return false;

                // StartNew returns at once, so the counter is decremented before the scroll has
                // run.
                Task.Factory.StartNew(() =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // Moves one page width to the right and snaps to a multiple of it: with
                        // width 375 and ScrollX 500, 875 becomes floor(875/375)=2, so 750. A step
                        // that would reach or pass the content width goes back to 0.
                        float width = (float)_advertisement_scroll_view.Width;
                        float scrollX = (float)_advertisement_scroll_view.ScrollX + width;
                        if (scrollX >= _advertisement_scroll_view.ContentSize.Width)
                            scrollX = 0;
                        scrollX = (float)Math.Floor(scrollX / width) * width;
                        // The jump back to the first ad is instant; every other step is animated.
                        if (scrollX == 0)
                            await _advertisement_scroll_view.ScrollToAsync(scrollX, 0, false);
                        else
                            await _advertisement_scroll_view.ScrollToAsync(scrollX, 0, true);
                    });
                });

                _timer_thread_count--;
                // True keeps the timer running only while the page is showing and no newer timer
                // has been started.
                return _timer_repeat && timer_id == _timer_id;
            });
        }

        //////////////////////////////////////////////////////////////
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Each appearance rebuilds the list from the server and starts a new rotation timer.
            CreatePage();
            StartRotatingAdvertiseImages();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            GC.Collect();
            // Any timer started earlier stops at its next tick; reappearing within 3 seconds starts
            // a new timer that replaces it.
            _timer_repeat = false;
        }
    }
}
