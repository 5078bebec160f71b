/*
 * Shows the customer's home screen: a map, a pull-to-refresh list of the customer's land
 * properties with a row of service buttons under each, a promotion image and a sideways
 * advertisement carousel. Each time the page appears, CreatePage puts the layout built in the
 * constructor on screen, starts a background load, reloads the promotion image and starts the
 * carousel timer. LoadDataFromServer runs on a worker thread behind a running flag; it syncs
 * customer data, uploads a changed push token and fetches orders and price quotes. It then hands
 * off to GuiUpdate_Async, which rebuilds the list on the main thread. Taps on the buttons move the
 * map or open other pages.
 */
using System;
using System.Threading.Tasks;
using Com.Fenretix;
using Plugin.FirebasePushNotification;
using Refractored.XamForms.PullToRefresh;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using TelbeDex;
using AldeTor;

namespace AlvoTec
{
	/// <summary>
	/// Home page that owns the map, the location list and the carousel, and the shared state the
	/// background load and the UI rebuild use.
	/// </summary>
	public class FrontPage : ContentPage
	{
		//=============================
		//Private colleagued objects
		WebImageButton _imagePromotion;
		/// <summary>
		/// Single map instance: the constructor creates it and places it first in the page layout,
		/// and location taps move it and pin the chosen property.
		/// </summary>
		Map _map;
		/// <summary>
		/// Vertical list that GuiUpdate_Async clears and refills on every successful load; it sits
		/// inside _locations_scroll_view, which sits inside _refreshView.
		/// </summary>
		StackLayout _locations_StackLayout;
		ScrollView _locations_scroll_view;

		/// <summary>
		/// The five carousel images are sized together in FrontPage_SizeChanged and sit side by
		/// side in _advertisement_scroll_view.
		/// </summary>
		WebImageButton _imageAdvertisement1;
		WebImageButton _imageAdvertisement2;
		WebImageButton _imageAdvertisement3;
		WebImageButton _imageAdvertisement4;
		WebImageButton _imageAdvertisement5;
		/// <summary>
		/// Horizontal carousel holding the five advertisement images; GuiUpdate_Async adds it to
		/// the list only when fewer than two properties exist, and the timer pages through it.
		/// </summary>
		ScrollView _advertisement_scroll_view;
		/// <summary>
		/// Root layout with the map above the refresh view; CreatePage assigns it as the page
		/// content.
		/// </summary>
		StackLayout _page_stackLayout;
		/// <summary>
		/// Set while a load is in progress; a second call to LoadDataFromServer sees it and returns
		/// at once. It is set under the lock and cleared on each exit path.
		/// </summary>
		volatile bool _isLoadDataFromServerRunning = false;
		/// <summary>
		/// Makes the check and set of _isLoadDataFromServerRunning one step, so two refreshes
		/// started together cannot both pass the check.
		/// </summary>
		readonly object _loadDataFromServerLock = new object();
		/// <summary>
		/// Latest price quotes, one plan per property safe address; LoadDataFromServer replaces it
		/// with the server result and GuiUpdate_Async reads it to set each job button's price.
		/// </summary>
		GbServicePricePlanGroup _servicePricePlanGroup = new GbServicePricePlanGroup();
		/// <summary>
		/// Client for the server calls used here: image address, token update, job status lists,
		/// price quotes, balance check and payment.
		/// </summary>
		GbCustomerInterface _serverInterface = new GbCustomerInterface();

		/// <summary>
		/// Menu page whose Menu is disabled while a load runs and enabled again when the rebuild
		/// ends or the load fails.
		/// </summary>
		MenuPage _menuPageLink;
		/// <summary>
		/// Pull-to-refresh wrapper; its spinner is turned on at the start of a load and turned off
		/// by the rebuild or the failure path.
		/// </summary>
		PullToRefreshLayout _refreshView;

		/// <summary>
		/// Cleared by OnDisappearing; each timer tick returns it so the carousel timer stops after
		/// the page is hidden.
		/// </summary>
		volatile bool _timer_repeat;
		/// <summary>
		/// Counts timer ticks that are in progress; a tick that sees a count above one stops its
		/// timer instead of scrolling.
		/// </summary>
		volatile int _timer_thread_count;
		/// <summary>
		/// Raised by one on each call to StartRotatingAdvertiseImages; a timer keeps running only
		/// while its own id matches this value.
		/// </summary>
		int _timer_id;


		/// <summary>
		/// Builds every control once and wires the events; nothing is loaded from the server here,
		/// because loading starts in OnAppearing through CreatePage.
		/// </summary>
		public FrontPage(MenuPage menuPageLink)
		{
			// The title shows the app version in brackets after the name.
			Title = "ZalmeRo" + " (" + ServerInfo.App_Version + ")";
			Icon = "Accounts.png";
			_menuPageLink = menuPageLink;

			//-----------------------------------
			//create map and set center to ZalmeRo center in USA
			_map = CreateMap();
			// Starts the map on a fixed center and radius; GuiUpdate_Async moves it back there on
			// every rebuild.
			_map.MoveToRegion(
				MapSpan.FromCenterAndRadius(
					new Position(ZalmeRoCenterInUSA.center_latitude, ZalmeRoCenterInUSA.center_longitude),
					Distance.FromMeters(ZalmeRoCenterInUSA.center_range_meters)));

			//-----------------------------------
			_imagePromotion = new WebImageButton()
			{
				DefaultImage = Device.OnPlatform("local_customer_front_message.png", "local_customer_front_message.png", "Assets/Icon/local_customer_front_message.png"),
				BackgroundColor = Color.White,
				Aspect = Aspect.AspectFill,
				Margin = new Thickness(2, 1)
			};

			//-----------------------------------
			_locations_StackLayout = new StackLayout()
			{
				Orientation = StackOrientation.Vertical,
				BackgroundColor = Color.White
			};
			// The location list scrolls vertically inside the pull-to-refresh layout, so pulling
			// down at the top starts a reload.
			_locations_scroll_view = new ScrollView()
			{
				Orientation = ScrollOrientation.Vertical,
				Content = _locations_StackLayout
			};
			// Fills the space under the 180-high map.
			_refreshView = new PullToRefreshLayout()
			{
				VerticalOptions = LayoutOptions.FillAndExpand, 
				HorizontalOptions = LayoutOptions.Fill, 
				Content = _locations_scroll_view
			};
			// A pull gesture starts the same background load that CreatePage starts.
			_refreshView.OnRefresh += _refreshView_OnRefresh;

			//-----------------------------------
			_imageAdvertisement1 = new WebImageButton()
			{
				DefaultImage = Device.OnPlatform("ad_slide_page1.png", "ad_slide_page1.png", "Assets/Icon/ad_slide_page1.png"),
				BackgroundColor = Color.White,
				Aspect = Aspect.AspectFill,
				Margin = new Thickness(2, 1)
			};
			// Each advertisement has its own default image per platform; the Windows path sits
			// under Assets/Icon.
			_imageAdvertisement2 = new WebImageButton()
			{
				DefaultImage = Device.OnPlatform("ad_slide_page2.png", "ad_slide_page2.png", "Assets/Icon/ad_slide_page2.png"),
				BackgroundColor = Color.White,
				Aspect = Aspect.AspectFill,
				Margin = new Thickness(2, 1)
			};
			_imageAdvertisement3 = new WebImageButton()
			{
				DefaultImage = Device.OnPlatform("ad_slide_page3.png", "ad_slide_page3.png", "Assets/Icon/ad_slide_page3.png"),
				BackgroundColor = Color.White,
				Aspect = Aspect.AspectFill,
				Margin = new Thickness(2, 1)
			};
			_imageAdvertisement4 = new WebImageButton()
			{
				DefaultImage = Device.OnPlatform("ad_slide_page4.png", "ad_slide_page4.png", "Assets/Icon/ad_slide_page4.png"),
				BackgroundColor = Color.White,
				Aspect = Aspect.AspectFill,
				Margin = new Thickness(2, 1)
			};
			_imageAdvertisement5 = new WebImageButton()
			{
				DefaultImage = Device.OnPlatform("ad_slide_page5.png", "ad_slide_page5.png", "Assets/Icon/ad_slide_page5.png"),
				BackgroundColor = Color.White,
				Aspect = Aspect.AspectFill,
				Margin = new Thickness(2, 1)
			};
			//Declare ... ScrollView
			_advertisement_scroll_view = new ScrollView()
			{
				Orientation = ScrollOrientation.Horizontal,
				Content = new StackLayout()
				{
					Orientation = StackOrientation.Horizontal,
					Spacing = -6,
					BackgroundColor = Color.White,
					Children =
					{
						_imageAdvertisement1,
						_imageAdvertisement2,
						_imageAdvertisement3,
						_imageAdvertisement4,
						_imageAdvertisement5,
					}
				}
			};

			//-----------------------------------
			_page_stackLayout = new StackLayout()
			{
				BackgroundColor = Color.White,
				Children =
				{
					_map,
					_refreshView
				}
			};
			// Advertisement sizes depend on the page width, which is only known once layout runs,
			// so they are set on each size change.
			SizeChanged += FrontPage_SizeChanged;
		}

		/// <summary>
		/// Runs the load on a worker thread so the network calls do not block the UI; the load
		/// marshals its own UI changes back to the main thread.
		/// </summary>
		void _refreshView_OnRefresh(object sender, EventArgs e)
		{
			//Reload customer data from server and update bound information on GUI
			Task.Run(() => { LoadDataFromServer(); });
		}

		/// <summary>
		/// Makes each advertisement exactly one page wide, so the carousel shows one image per
		/// page, with height at four fifths of the width. For example, a width of 360 gives a
		/// height of 360 * 400 / 500 = 288.
		/// </summary>
		void FrontPage_SizeChanged(object sender, EventArgs e)
		{
			_imageAdvertisement1.WidthRequest = Width;
			_imageAdvertisement2.WidthRequest = Width;
			_imageAdvertisement3.WidthRequest = Width;
			_imageAdvertisement4.WidthRequest = Width;
			_imageAdvertisement5.WidthRequest = Width;
			_imageAdvertisement1.HeightRequest = Width * 400 / 500;
			_imageAdvertisement2.HeightRequest = Width * 400 / 500;
			_imageAdvertisement3.HeightRequest = Width * 400 / 500;
			_imageAdvertisement4.HeightRequest = Width * 400 / 500;
			_imageAdvertisement5.HeightRequest = Width * 400 / 500;
		}

		/// <summary>
		/// Map is 180 units tall, shows the user's position and allows zoom, but scrolling is off,
		/// so taps on locations are what move it.
		/// </summary>
		Map CreateMap()
		{
			return new Xamarin.Forms.GoogleMaps.Map
			{
				HeightRequest = 180,
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				MapType = MapType.Street,
				IsShowingUser = true,
				HasZoomEnabled = true,
				HasScrollEnabled = false
			};
		}

		/// <summary>
		/// Called from OnAppearing on every showing of the page. The data load and the image load
		/// start in the background, the current location is updated, the content is set, and a new
		/// carousel timer replaces any earlier one.
		/// </summary>
		protected void CreatePage()
		{
			//Reload customer data from server and update bound information on GUI
			Task.Run(() => { LoadDataFromServer(); });

			//Update location
			GeoCurrentLocationSingleton.Instance.UpdateCurrentLocation();

			//-------------
			Content = _page_stackLayout;

			//Reload new banner picture from server and update bound information on GUI
			Task.Run(() => { LoadImagesFromServer(); });

			// Each call starts a fresh timer with a new id, so a timer from an earlier appearance
			// ends at its next tick.
			StartRotatingAdvertiseImages();
		}

		/// <summary>
		/// Runs on a worker thread but sets the image on the main thread, since the UI control may
		/// only be changed there.
		/// </summary>
		void LoadImagesFromServer()
		{
			// Emptying the address first forces the button to load the image again even when the
			// server address is unchanged.
			Device.BeginInvokeOnMainThread(
				async () =>
				{
					//Special handling for refreshing image that use the same url address
					_imagePromotion.ImageUrl = "";
					_imagePromotion.ImageUrl = _serverInterface.CreateFullImageUri("remote_customer_front_message.png");
				});
		}

		/// <summary>
		/// One load: sync the customer, update the push token, fetch orders, friends' orders and
		/// price quotes, then queue the UI rebuild. A login failure logs out, and a version or
		/// message failure opens the platform store, logs out and shows the error. Other error
		/// codes or any exception end with a network alert, so a later pull can try again.
		/// </summary>
		void LoadDataFromServer()
		{
			// The lock covers only the flag test and set; the flag is cleared without the lock on
			// each exit, which works because it is volatile.
			lock (_loadDataFromServerLock)
			{
				if (_isLoadDataFromServerRunning)
					return;

				_isLoadDataFromServerRunning = true;
			}
			// Disables the menu and shows the spinner on the main thread for the duration of the
			// load.
			Device.BeginInvokeOnMainThread(() =>
			{
				//---------------------
				_menuPageLink.Menu.IsEnabled = false;
				_refreshView.IsRefreshing = true;
			});
			// One pass: any other error code than the login and version cases, or any exception,
			// ends the load with a message, so a later refresh can try again.
			bool loaded = false;
			// The loop runs once: every path ends with break or return.
			while (true)
			{
				try
				{
					//---------------------
					//stage 0. refresh customer's data
					HttpPostResult verify_result = App.SyncCustomerDataFromServer();
					// The customer sync decides the path: InvalidLogin logs out, InvalidVersion or
					// InvalidMessage sends the user to the store and logs out, and any other
					// non-success code breaks to the failure alert.
					if (verify_result.error_code == HttpPostErrorCode.InvalidLogin)
					{
						Device.BeginInvokeOnMainThread(
							async () =>
							{
								App.Logout();
							});

						//release lock
						_isLoadDataFromServerRunning = false;
						return;
					}
					else if ((verify_result.error_code == HttpPostErrorCode.InvalidVersion) ||
					         (verify_result.error_code == HttpPostErrorCode.InvalidMessage))
					{
						Device.BeginInvokeOnMainThread(
							async () =>
							{
								//Open gr market to update app version
								switch (Device.RuntimePlatform)
								{
									case Device.Android:
										FormsSystemTools.OpenExternalWeb("https://play.google.com/store/apps/details?id=YOUR_PLAY_STORE_APP_ID");
										break;
									case Device.iOS:
										FormsSystemTools.OpenExternalWeb("https://itunes.apple.com/us/app/zalmero/idYOUR_APP_STORE_APP_ID?ls=1&mt=8");
										break;
								}
								App.Logout();
								// The server's error message is localised before it is shown.
								await DisplayAlert("Login failed", verify_result.error_message.GetLocaleString(), "Ok");
							});

						//release lock
						_isLoadDataFromServerRunning = false;
						return;
					}
					else if (verify_result.error_code != HttpPostErrorCode.Success)
						break;

					//---------------------
					//Update firebase token to server
					string newFirebaseToken = CrossFirebasePushNotification.Current.Token;
					// An empty or null token is skipped, and the server is called only when the
					// token differs from the one stored for the customer, so an unchanged token
					// sends nothing.
					if (string.IsNullOrEmpty(newFirebaseToken) == false)
					{
						if (newFirebaseToken != PhoneDataSingletonCustomer.Instance.customer.firebase_token)
						{
							GbFirebasePushMessage message = new GbFirebasePushMessage();
							message.recipient_id = PhoneDataSingletonCustomer.Instance.customer.user_login;
							message.recipient_token = newFirebaseToken;
							message.sender_id = PhoneDataSingletonCustomer.Instance.customer.user_login;
							message.message_tag = "update push message user's token.";

							//Call the server's api function to update the device's firebase token
							_serverInterface.UpdateCustomerFirebaseToken(message);
						}
					}

					//Calculate new price quote
					GbServicePricePlanGroup newServicePricePlanGroup = null;
					{
						newServicePricePlanGroup = new GbServicePricePlanGroup();
						// Builds one empty plan per land property keyed by its safe address; the
						// server fills in the rates, and GuiUpdate_Async later matches plans back
						// to properties by this same address.
						foreach (GbLandProperty landProperty in PhoneDataSingletonCustomer.Instance.landPropertyGroup.landPropertyList)
						{
							GbServicePricePlan newServicePricePlan = new GbServicePricePlan();
							newServicePricePlan.safeAddress = landProperty.location.GetSafeAddress();

							newServicePricePlanGroup.servicePricePlanList.Add(newServicePricePlan);
						}

						// The current orders go to GuiUpdate_Async for the rate check; the error
						// code is read into a local and not used further.
						ObjectResult<GbJobStatusGroup> getCurrentOrderResult = _serverInterface.GetJobStatusListByCustomerId(PhoneDataSingletonCustomer.Instance.customer.user_login);
						var currentOrderJobStatusGroup = getCurrentOrderResult.value;
						HttpPostErrorCode currentOrderResultErrorCode = getCurrentOrderResult.error_code;

						//-------------------------------
						//retrieve neighbor friend's order
						ObjectResult<GbJobStatusGroup> getNeighborFriendOrderResult =
							_serverInterface.GetJobStatusListOfNeighborFriendByCustomerId(PhoneDataSingletonCustomer.Instance.customer.user_login);
						// Friends' orders are replaced only on success, so a failed call keeps the
						// earlier list.
						if (getNeighborFriendOrderResult.error_code == HttpPostErrorCode.Success)
							PhoneDataSingletonCustomer.Instance.neighborFriendJobStatusGroup = getNeighborFriendOrderResult.value;

						//-------------------------------
						ObjectResult<GbServicePricePlanGroup> getPriceQuoteResult =
							_serverInterface.GetPriceQuotePlanGroupForLocation(PhoneDataSingletonCustomer.Instance.customer.user_login, newServicePricePlanGroup);
						// The field takes whatever value the price call returns; the error code is
						// kept only in a local.
						_servicePricePlanGroup = getPriceQuoteResult.value;
						HttpPostErrorCode priceQuoteResultErrorCode = getPriceQuoteResult.error_code;

						// Queues the rebuild on the main thread and returns at once, so the load
						// is marked done before the rebuild runs; the rebuild turns off the
						// spinner itself.
						GuiUpdate_Async(currentOrderJobStatusGroup);
					}

					//No error. this process is done
					loaded = true;
					break;
				}
				catch (Exception)
				{
					break;
				}
			}

			// On failure the spinner and menu are reset here, because no rebuild will run to do
			// it.
			if (!loaded)
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					_refreshView.IsRefreshing = false;
					_menuPageLink.Menu.IsEnabled = true;
					await DisplayAlert("Network disconnected", "Please try again later", "Ok");
				});
			}
			_isLoadDataFromServerRunning = false;
		}

		/// <summary>
		/// Runs on the main thread in a fixed order. A job awaiting a rating opens RateWorkPage and
		/// stops; an outstanding balance asks to pay and may stop. Otherwise the map is recentred
		/// and the location list rebuilt. An early return leaves the spinner and menu as they were.
		/// </summary>
		void GuiUpdate_Async(GbJobStatusGroup currentOrderJobStatusGroup)
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				//-----------------------
				foreach (GbJobStatus jobStatus in currentOrderJobStatusGroup.jobStatusList)
				{
					//test if it's time to rate and customer didn't rate yet
					if ((jobStatus.customer_id == PhoneDataSingletonCustomer.Instance.customer.user_login) &&
					    (jobStatus.team_leader.job_completed_time > jobStatus.team_leader.job_rated_time))
					{
						//Open ModalPage for RateWorkPage
						bool duplidatedPageFound = false;
						// Looks through the modal stack for a NavigationPage whose current page is
						// already a RateWorkPage, so repeated loads do not stack a second rating
						// page.
						foreach (Page item in Navigation.ModalStack)
						{
							if (item is NavigationPage)
							{
								//find type of active page as string
								String activePageTypeString;
								// Pages are compared by their full type name as a string.
								activePageTypeString = ((NavigationPage)item).CurrentPage.GetType().ToString();

								//find new ready to rate type as string
								String newRateWorkPageTypeString;
								newRateWorkPageTypeString = typeof(RateWorkPage).ToString();

								//compare them if it's the same type, we found duplicated page then stop finding loop
								if (activePageTypeString == newRateWorkPageTypeString)
								{
									duplidatedPageFound = true;
									break;
								}
							}
						}

						//Push the page only there's no duplicated page found
						if (duplidatedPageFound == false)
						{
							//push RateWorkPage into navigation
							RateWorkPage rateWorkPage = new RateWorkPage();
							// The rating page gets the job being rated; only the first such job in
							// the list is shown per load.
							rateWorkPage._jobStatusLink = jobStatus;
							NavigationPage rateWorkNavigationPage = FormsSystemTools.CreateCustomNavigationPage(rateWorkPage);

							//Push it to modal mode. It should appear as full screen. 
							//Leave animation off so that user can't press back key to escape from the modal page
							await Navigation.PushModalAsync(rateWorkNavigationPage, false);
							// Stops the rebuild: the rest of the list is left as it was until a
							// later load.
							return;
						}
					}
				}
					//Check customer account balance
					ObjectResult<GbPayment> accoutBalanceResult = _serverInterface.ValidateAccountBalanceByCustomerId(PhoneDataSingletonCustomer.Instance.customer.user_login);
					var accoutBalance = accoutBalanceResult.value;
					HttpPostErrorCode accoutBalanceResultErrorCode = accoutBalanceResult.error_code;
					if (accoutBalance.amount > 0m)
					{
						// The amount is formatted with a dollar sign and two decimals, so 12.5
						// shows as $12.50.
						String question = "Your account has an outstanding balance of " + accoutBalance.amount.ToString("$0.00") + ". Would you like to pay it now?";
						if (await DisplayAlert("Account Balance", question, "Yes", "No"))
						{
							//make up a onetime payment record for the outstanding balance
							GbPayment paymentRecord = new GbPayment();
							paymentRecord.user_id = PhoneDataSingletonCustomer.Instance.customer.user_login;
							paymentRecord.amount = accoutBalance.amount;

							//Post the payment record to the server
							GbPayment paymentResult =
								_serverInterface.MakePaymentByCustomerId(PhoneDataSingletonCustomer.Instance.customer.user_login, paymentRecord).value;
							// A missing result or an empty user id counts as a failed payment and
							// sends the user to PaymentPage to enter another card.
							if (paymentResult == null || paymentResult.user_id == "")
							{
								await DisplayAlert("Payment", "Payment process failed. Please enter another card", "Ok");

								PaymentPage page = new PaymentPage();

								//push PaymentPage into navigation
								await Navigation.PushModalAsync(page);
								// Stops the rebuild after opening the payment page.
								return;
							}
							else
								await DisplayAlert("Payment", "Payment has been processed.", "Ok");
						}
						else
						{
							//Reload all data
							LoadDataFromServer();
							// Answering No starts another load from the main thread and skips the
							// rest of this rebuild; that call returns at once if the running flag
							// is still set.
							return;
						}
					}

				//---------------------
				//Update map
				if (_map == null)
					_map = CreateMap();
				// Recentres the map on the fixed center on every rebuild, undoing any location the
				// user had chosen.
				_map.MoveToRegion(
					MapSpan.FromCenterAndRadius(
						new Position(ZalmeRoCenterInUSA.center_latitude, ZalmeRoCenterInUSA.center_longitude),
						Distance.FromMeters(ZalmeRoCenterInUSA.center_range_meters)));

				//Update Location_stack
				Color toggleColor = Color.Azure;
				// The list is rebuilt from scratch: promotion image first, then the add-location
				// button, then one block per property, and at the end the carousel and the iOS
				// blank row where these apply.
				_locations_StackLayout.Children.Clear();

				_locations_StackLayout.Children.Add(_imagePromotion);

				ButtonEx newLocationButton = new ButtonEx()
				{
					Text = "Add NEW LOCATION",
					Tag = "Add New Location",
					FontSize = 16,
					HeightRequest = 50,
					TextColor = Color.DimGray,
					BackgroundColor = Color.Bisque,
					HorizontalOptions = LayoutOptions.Fill,
					BorderRadius = 25
				};
				// ClickedOnce is this project's button event; it opens the add-location page.
				newLocationButton.ClickedOnce += NewLocationButton_Clickable_Tapped;
				_locations_StackLayout.Children.Add(newLocationButton);


				//Update Location
				if (PhoneDataSingletonCustomer.Instance.customer != null)
				{
					// Property blocks are built only when a customer is loaded; the property count
					// is still read after this block even when the customer is null.
					for (int i = 0; i < PhoneDataSingletonCustomer.Instance.landPropertyGroup.landPropertyList.Count; i++)
					{
						var landProperty = PhoneDataSingletonCustomer.Instance.landPropertyGroup.landPropertyList[i];
						var locationButton = new ButtonLongClick()
						{
							Text = landProperty.location.address_full.Replace(", USA", ""),
							Tag = landProperty.location.GetSafeAddress(),
							FontSize = 16,
							TextColor = Color.DimGray,
							BackgroundColor = toggleColor,
							Margin = new Thickness(10, 0),
							HeightRequest = 40,
							HorizontalOptions = LayoutOptions.Fill,
							TagObject = landProperty
						};
						locationButton.ClickedOnce += LocationButton_Clickable_Tapped;
						// A long press does the same as a tap.
						locationButton.LongClicked += LocationButton_Clickable_Tapped;

						///////////////////////////////////////////////////////////////////////////////
						//Update ServicePrice
						JobTypeButtonLayout JobType_Snow_StackLayout = new JobTypeButtonLayout(EnumJobServiceType.Mowing_X);
						JobTypeButtonLayout JobType_Lawn_StackLayout = new JobTypeButtonLayout(EnumJobServiceType.Lawn_Mowing);
						JobTypeButtonLayout JobType_Leaf_StackLayout = new JobTypeButtonLayout(EnumJobServiceType.Leaf_Blowing);
						JobTypeButtonLayout JobType_Plow_StackLayout = new JobTypeButtonLayout(EnumJobServiceType.Snow_Plowing);
						JobTypeButtonLayout JobType_Coat_StackLayout = new JobTypeButtonLayout(EnumJobServiceType.Driveway_Coating);

						JobType_Snow_StackLayout.landProperty = landProperty;
						JobType_Lawn_StackLayout.landProperty = landProperty;
						JobType_Leaf_StackLayout.landProperty = landProperty;
						JobType_Plow_StackLayout.landProperty = landProperty;
						JobType_Coat_StackLayout.landProperty = landProperty;

						JobType_Snow_StackLayout.Clicked += ButtonServiceType_Clickable_Tapped;
						JobType_Lawn_StackLayout.Clicked += ButtonServiceType_Clickable_Tapped;
						JobType_Leaf_StackLayout.Clicked += ButtonServiceType_Clickable_Tapped;
						JobType_Plow_StackLayout.Clicked += ButtonServiceType_Clickable_Tapped;
						JobType_Coat_StackLayout.Clicked += ButtonServiceType_Clickable_Tapped;

						JobType_Snow_StackLayout.BackgroundColor = toggleColor;
						JobType_Lawn_StackLayout.BackgroundColor = toggleColor;
						JobType_Leaf_StackLayout.BackgroundColor = toggleColor;
						JobType_Plow_StackLayout.BackgroundColor = toggleColor;
						JobType_Coat_StackLayout.BackgroundColor = toggleColor;

						// The overlay layer of each job button is tinted too, so the whole block
						// has one background color.
						JobType_Snow_StackLayout._overlay_absoluteLayout.BackgroundColor = toggleColor;
						JobType_Lawn_StackLayout._overlay_absoluteLayout.BackgroundColor = toggleColor;
						JobType_Leaf_StackLayout._overlay_absoluteLayout.BackgroundColor = toggleColor;
						JobType_Plow_StackLayout._overlay_absoluteLayout.BackgroundColor = toggleColor;
						JobType_Coat_StackLayout._overlay_absoluteLayout.BackgroundColor = toggleColor;

						// Sets prices only from the quote whose safe address equals this
						// property's; with no match the buttons keep the state JobTypeButtonLayout
						// gives them.
						foreach (GbServicePricePlan resultError in _servicePricePlanGroup.servicePricePlanList)
						{
							if (landProperty.location.GetSafeAddress() == resultError.safeAddress)
							{
								JobType_Snow_StackLayout.SetPriceState(resultError.GetServicePriceRate(
									JobType_Snow_StackLayout.jobServiceType));
								JobType_Lawn_StackLayout.SetPriceState(resultError.GetServicePriceRate(
									JobType_Lawn_StackLayout.jobServiceType));
								JobType_Leaf_StackLayout.SetPriceState(resultError.GetServicePriceRate(
									JobType_Leaf_StackLayout.jobServiceType));
								JobType_Plow_StackLayout.SetPriceState(resultError.GetServicePriceRate(
									JobType_Plow_StackLayout.jobServiceType));
								JobType_Coat_StackLayout.SetPriceState(resultError.GetServicePriceRate(
									JobType_Coat_StackLayout.jobServiceType));
							}
						}

						//Row 2
						StackLayout ServicePriceRow = new StackLayout()
						{
							Orientation = StackOrientation.Vertical,
							Spacing = 0,
							BackgroundColor = Color.White,
							Children =
							{
								JobType_Snow_StackLayout,
								JobType_Lawn_StackLayout,
								JobType_Leaf_StackLayout,
								JobType_Plow_StackLayout,
								JobType_Coat_StackLayout,
							}
						};

						// One block per property: the location button above its column of five
						// service buttons.
						StackLayout oneLocationLayout = new StackLayout()
						{
							Orientation = StackOrientation.Vertical,
							Margin = new Thickness(5, 0),
							Padding = new Thickness(5, 5),
							BackgroundColor = toggleColor,
							Children =
							{
								locationButton,
								ServicePriceRow
							}
						};
						_locations_StackLayout.Children.Add(oneLocationLayout);

						//toggle location cell background color by toggleColor flag
						if (toggleColor == Color.Beige)
							toggleColor = Color.Azure;
						else
							toggleColor = Color.Beige;
					}
				}

				// The carousel is shown only when the customer has zero or one property, so it
				// does not push a longer list further down.
				if (PhoneDataSingletonCustomer.Instance.landPropertyGroup.landPropertyList.Count < 2)
				{
					_locations_StackLayout.Children.Add(_advertisement_scroll_view);
				}

				switch (Device.RuntimePlatform)
				{
					// On iOS a 50-high blank row is added at the bottom of the list; Android and
					// "WinPhone" add nothing.
					case Device.iOS:
						StackLayout blankRow1 = new StackLayout()
						{
							Orientation = StackOrientation.Vertical,
							BackgroundColor = Color.White,
							HeightRequest = 50,
						};
						_locations_StackLayout.Children.Add(blankRow1);
						break;
					case Device.Android:
						break;
					case "WinPhone":
						break;
				}
				// The rebuild is done, so the spinner is hidden and the menu enabled again.
				_refreshView.IsRefreshing = false;
				_menuPageLink.Menu.IsEnabled = true;
			});
		}

		/// <summary>
		/// A blank property becomes the edit copy, so LocationInfoEditPage starts with no data for
		/// the new location.
		/// </summary>
		async void NewLocationButton_Clickable_Tapped(object sender, EventArgs e)
		{
			//Open location change page
			PhoneDataSingletonCustomer.Instance.editLandPropertyCopy = new GbLandProperty();
			LocationInfoEditPage page = new LocationInfoEditPage();
			await Navigation.PushAsync(page);
		}

		/// <summary>
		/// Shared by tap and long press. Centres the map on the property with its own radius and
		/// leaves one pin there, since earlier pins are cleared first.
		/// </summary>
		void LocationButton_Clickable_Tapped(object sender, EventArgs e)
		{
			var locationButton = (ButtonLongClick) sender;
			var landProperty = (GbLandProperty) locationButton.TagObject;
			_map.MoveToRegion(
				MapSpan.FromCenterAndRadius(
					new Position(landProperty.location.latitude, landProperty.location.longitude),
					Distance.FromMeters(landProperty.location.radius_meters)));

			_map.Pins.Clear();
			var pin = new Pin()
			{
				Label = landProperty.location.address_full,
				Position = new Position(landProperty.location.latitude, landProperty.location.longitude)
			};
			_map.Pins.Add(pin);
		}

		/// <summary>
		/// Picks the page for a job button. An existing order opens its status page, a service not
		/// offered shows the server's popup text as a toast, and otherwise the order page opens.
		/// For Mowing_X with work done 14 or more days ago, a Yes to the lawn height question
		/// blocks the order.
		/// </summary>
		async void ButtonServiceType_Clickable_Tapped(object sender, EventArgs e)
		{
			var selectedJobTypeButton = (JobTypeButtonLayout) sender;
			if (selectedJobTypeButton.service_quote.order_already_exist)
			{
				StatusPage statusPage = new StatusPage();
				GbServiceOrder serviceOrderReference = new GbServiceOrder
				{
					landPropertySafeAddress = selectedJobTypeButton.landProperty.location.GetSafeAddress(),
					jobType = selectedJobTypeButton.jobServiceType
				};
				statusPage._serviceOrderReference = serviceOrderReference;
				NavigationPage navigationStatusPage = FormsSystemTools.CreateCustomNavigationPage(statusPage);
				// The status page is modal inside its own navigation page, with no animation.
				await Navigation.PushModalAsync(navigationStatusPage, false);
				return;
			}
			else if (selectedJobTypeButton.service_quote.is_service_offered == false)
			{
				FormsSystemTools.ToastMessage(selectedJobTypeButton.service_quote.message_popup, true);
				return;
			}

			//lawn may be too tall for 'Mowing X' when the last work is two weeks or more ago
			if (selectedJobTypeButton.jobServiceType == EnumJobServiceType.Mowing_X &&
			    selectedJobTypeButton.service_quote.days_since_work_done >= 14)
			{
				if (await DisplayAlert("Lawn Height", "Is your lawn taller than 4 inches?", "Yes", "No") ==
				    true)
				{
					await DisplayAlert("Lawn is too tall", "Lawn is too tall for 'Mowing X' service.\r\nPlease order 'Lawn Mowing' service instead.", "Ok");
					return;
				}
			}

			//Open OrderPage
			OrderPage page = new OrderPage();
			// OrderPage gets the property, service type and price quote from the tapped button and
			// is pushed onto the normal navigation stack.
			page._landPropertySelected = selectedJobTypeButton.landProperty;
			page._jobServiceTypeSelected = selectedJobTypeButton.jobServiceType;
			page._servicePrice = selectedJobTypeButton.service_quote;

			//Change current page to Order page
			await Navigation.PushAsync(page);
		}

		/// <summary>
		/// Pages the carousel one image-width to the right every three seconds and jumps back to
		/// the start after the last page.
		/// </summary>
		void StartRotatingAdvertiseImages()
		{
			_timer_repeat = true;
			// Only the newest timer goes on: one left from an earlier appearance stops at its tick.
			int timer_id = ++_timer_id;
			// The tick's return value decides whether the timer fires again.
			Device.StartTimer(TimeSpan.FromSeconds(3),
				() =>
				{
					// A tick that finds another tick still in progress stops its timer.
					_timer_thread_count++;
					if (_timer_thread_count > 1)
					{
						return false;
					}
					// The work is queued through a task, but the scroll itself is posted back to
					// the main thread.
					Task.Factory.StartNew(
						() =>
						{
							Device.BeginInvokeOnMainThread(
								async () =>
								{
									//calculate total available pixel
									float totalWideMax = (float) _advertisement_scroll_view.Width;
									// Takes the right edge of the visible area as the next offset;
									// once that reaches the content width, the carousel wraps to
									// the start.
									float totalScrollPixel = (float) _advertisement_scroll_view.ScrollX + totalWideMax;
									if (totalScrollPixel >= _advertisement_scroll_view.ContentSize.Width)
									{
										totalScrollPixel = 0;
									}

									// Snaps to a whole page. For example, with a width of 400 and
									// ScrollX 150 the sum is 550, floor(550 / 400) = 1, so the
									// target is 400; with ScrollX 800 it is 1200.
									totalScrollPixel = (float) Math.Floor(totalScrollPixel / totalWideMax) * totalWideMax;
									// Going back to the start jumps with no animation; moves to
									// later pages are animated.
									if (totalScrollPixel == 0)
									{
										await _advertisement_scroll_view.ScrollToAsync(totalScrollPixel, 0, false);
									}
									else
									{
										await _advertisement_scroll_view.ScrollToAsync(totalScrollPixel, 0, true);
									}
								});
						}
					);

					// Decremented once the scroll is queued, not when it finishes.
					_timer_thread_count--;
					// OnDisappearing sets _timer_repeat to false, so the timer ends on its next
					// tick. OnAppearing calls CreatePage, which starts a new timer each time the
					// page is shown, and that one replaces any earlier timer.
					return _timer_repeat && timer_id == _timer_id; // True = Repeat again, False = Stop the timer

				});
		}

		/// <summary>
		/// Every showing of the page reloads data and images and restarts the carousel through
		/// CreatePage.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();

			//refresh web banners and data from server
			CreatePage();
		}

		/// <summary>
		/// Requests a garbage collection and clears _timer_repeat, so the carousel timer stops at
		/// its next tick.
		/// </summary>
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			GC.Collect();
			_timer_repeat = false;
		}
	}
}
