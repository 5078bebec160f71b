/*
 * Shows a page where a customer orders a service for a chosen land property. The constructor
 * builds a fixed layout: title bar, map, text labels, a promotion code row and two order buttons
 * inside a scroll view. It does not show that layout until CreatePage assigns Content. CreatePage
 * runs from OnAppearing, from OnResumeCustom and after a promotion code is applied. It reads the
 * caller-set _landPropertySelected, _servicePrice and _jobServiceTypeSelected, and appends the
 * neighbor-job section through LoadDataFromServer. An order button tap checks the saved card, then
 * the account balance, then creates the job through GbCustomerInterface, stopping at the first
 * check that fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

using TelbeDex;
using TelbeDex.Forms;
using AldeTor;

using Com.Fenretix;

namespace AlvoTec
{
    /// <summary>
    /// Callers set the public _landPropertySelected, _servicePrice and _jobServiceTypeSelected
    /// fields before the page appears. CreatePage reads all three on every appearance.
    /// </summary>
    public class OrderPage : ContentPage
    {
        private TelbeDex.Forms.TitleBar         _titleBar;
        public  Label                                   _labelJobServiceType;
        public  Label                                   _labelAddress;
        public  Label                                   _labelJobDescription;
        public  Label                                   _labelDiscountDescription;
        private Label                                   _labelPromotionCode;
        private Entry                                   _editorPromotionCode;
        private ButtonEx                                _buttonePromotionApply;
        public  Label                                   _labelDiscountDescriptionSmallFont;
        private Label                                   _labelOrderNow;
        private Xamarin.Forms.GoogleMaps.Map            _map;
        private ButtonEx                                _buttonOrder;
        private ButtonEx                                _buttonOrder2;
        /// <summary>
        /// Holds everything below the title bar, in display order. CreatePage and
        /// LoadDataFromServer append to its end. The second order button is removed and reinserted
        /// by its position relative to _buttonOrder.
        /// </summary>
        private StackLayout                             content_list_stackLayout;
        private StackLayout                             _page_stackLayout;
        
        /// <summary>
        /// One interface object serves every request on this page: the price quote, card lookup,
        /// balance check, payment, job creation and neighbor image URIs. Each call returns a result
        /// object whose error_code is checked before its value is used.
        /// </summary>
        private GbCustomerInterface                     customerInter                   = new GbCustomerInterface();
        /// <summary>
        /// CreatePage indexes quote_by_height_2 at 0 and 1, so the quote needs at least two
        /// entries. Applying a promotion code replaces this object with the rate from the new
        /// quote.
        /// </summary>
        public  GbServicePrice                          _servicePrice;
        public  GbLandProperty                          _landPropertySelected;
        public  EnumJobServiceType                      _jobServiceTypeSelected;
        /// <summary>
        /// Set the first time the neighbor section is appended, so repeated CreatePage runs add
        /// that section at most once per page instance.
        /// </summary>
        private bool                                    _isNeighborFriendLoaded;

        // neighbor Image Showing
        private int                                     _neighborFriendShowingMax       = 3;
        /// <summary>
        /// Blocks a second neighbor image page from opening while one is already pushed.
        /// OnAppearing clears it, so returning to this page allows the next tap.
        /// </summary>
        private bool                                    isNeighborImageShowed;
        
        /// <summary>
        /// Builds and wires the controls but leaves Content unset, so the page stays blank until
        /// the first CreatePage call.
        /// </summary>
        public OrderPage()
        {
            this.Title                          = "ZalmeRo";
            this.Icon                           = "Accounts.png";

            _titleBar                           = new TelbeDex.Forms.TitleBar(this, TelbeDex.Forms.TitleBar.BarBtnEnum.bbBackLeftRightRight);
            _titleBar.BarColor                  = Color.LimeGreen;
            _titleBar.Title                     = "Order New Service";
            _titleBar.BtnBack.BackgroundColor   = Color.Transparent;
			// Device.OnPlatform takes its values in iOS, Android, Windows Phone order, so only
			// Windows Phone uses the Assets path.
			_titleBar.BtnBack.Source = (ImageSource)Device.OnPlatform<string>(
                "ic_back.png",
                "ic_back.png",
                "Assets/Icon/back.png"
            );
            _titleBar.BtnBack.Clicked           += async (s, e) =>
            {
                await Navigation.PopAsync();
            };
            _titleBar.BtnLeft.BackgroundColor   = Color.Transparent;
			_titleBar.BtnLeft.Source = (ImageSource)Device.OnPlatform<string>(
                "icon.png",
                "icon.png",
                "Assets/Icon/Icon.png"
            );
            

            // This branch runs only on iOS, where OnPlatform picks its first value. The top
            // padding is therefore always 20 here and 0 on the other platforms.
            if (Device.OS == TargetPlatform.iOS)
            {
                // for the button of tabs 
                this.Padding = new Thickness(0, Device.OnPlatform<int>(20, 0, 0), 0, 0);  
            }
            
            
            // Page layout not considering Neighbor friend
            _labelJobServiceType                = new Label()
            {
                Text                            = "Job Service Type",
                FontSize                        = 25,
                TextColor                       = Color.White,
                BackgroundColor                 = Color.DimGray,
                HorizontalOptions               = LayoutOptions.Fill,
                Margin                          = new Thickness(-2, -2, -2, -2),
                HorizontalTextAlignment         = TextAlignment.Center,
                VerticalTextAlignment           = TextAlignment.Center,
            };

            _labelAddress                       = new Label()
            {
                Text                            = "Address",
                FontSize                        = 22,
                TextColor                       = Color.DimGray,
                BackgroundColor                 = Color.White,
                HorizontalOptions               = LayoutOptions.Fill,
                HorizontalTextAlignment         = TextAlignment.Center,
                Margin                          = new Thickness(20, 0, 20, 0),
            };

            _labelJobDescription                = new Label()
            {
                Text                            = "Service Descriptions",
                FontSize                        = 16,
                TextColor                       = Color.DimGray,
                BackgroundColor                 = Color.White,
                HorizontalOptions               = LayoutOptions.Fill,
                Margin                          = new Thickness(5, 0, 5, 0),
            };
            _labelDiscountDescription           = new Label()
            {
                Text                            = "Discount Descriptions",
                FontSize                        = 18,
                TextColor                       = Color.DimGray,
                BackgroundColor                 = Color.White,
                HorizontalOptions               = LayoutOptions.Fill,
                Margin                          = new Thickness(10, 0, 10, 0),
            };

            // One shared height keeps the promotion label, entry and Apply button aligned at 40 in
            // their horizontal row.
            int promotionElementHeight          = 40;
            _labelPromotionCode                 = new Label()
            {
                Text                            = "Promotion Code",
                FontSize                        = 16,
                TextColor                       = Color.DimGray,
                BackgroundColor                 = Color.White,
                HeightRequest                   = promotionElementHeight,
                HorizontalOptions               = LayoutOptions.Start,
                Margin                          = new Thickness(10, 0, 10, 0),
            };
            _editorPromotionCode                = new Entry()
            {
                FontSize                        = 18,
                TextColor                       = Color.Black,
                BackgroundColor                 = Color.WhiteSmoke,
                HeightRequest                   = promotionElementHeight,
                HorizontalOptions               = LayoutOptions.FillAndExpand,
            };
            _buttonePromotionApply              = new ButtonEx()
            {
                Text                            = "Apply",
                FontSize                        = 16,
                TextColor                       = Color.DimGray,
                BackgroundColor                 = Color.Silver,
                HeightRequest                   = promotionElementHeight,
                HorizontalOptions               = LayoutOptions.End,
                Margin                          = new Thickness(10, 0, 10, 0),
            };
			// The handler requests a fresh quote with the entered code and rebuilds the page from
			// it.
			_buttonePromotionApply.ClickedOnce      += _buttonePromotionApply_ClickedOnce;
            var stackPromotion                  = new StackLayout()
            {
                Orientation                     = StackOrientation.Horizontal,
                BackgroundColor                 = Color.White,
                Spacing                         = 0,
                Children                        = 
                {
                    _labelPromotionCode,
                    _editorPromotionCode,
                    _buttonePromotionApply,
                },
            };

            _labelDiscountDescriptionSmallFont  = new Label()
            {
                Text                            = "Discount Descriptions small font",
                FontSize                        = 12,
                TextColor                       = Color.DimGray,
                BackgroundColor                 = Color.White,
                HorizontalOptions               = LayoutOptions.Fill,
                HorizontalTextAlignment         = TextAlignment.Center,
                Margin                          = new Thickness(5, 0, 5, 0),
            };
            _labelOrderNow                      = new Label()
            {
                Text                            = "Order Now",
                FontSize                        = 20,
                TextColor                       = Color.DimGray,
                BackgroundColor                 = Color.White,
                HorizontalOptions               = LayoutOptions.CenterAndExpand,
                Margin                          = new Thickness(10, 0, 10, 0),
            };    
            // Scrolling is off and zoom is on. CreatePage centers the map on the property and sets
            // its one pin.
            _map                                = new Xamarin.Forms.GoogleMaps.Map()
            {
                HeightRequest                   = 160,
                BackgroundColor                 = Color.White,
                HorizontalOptions               = LayoutOptions.Fill,
                VerticalOptions                 = LayoutOptions.Fill,

                MapType                         = MapType.Street,
                IsShowingUser                   = false,
                HasZoomEnabled                  = true,
                HasScrollEnabled                = false,
            };
            // The Tag strings "0" and "1" are converted to int in ButtonOrder_Clicked and sent as
            // quote_by_height_selected. Each button's tag matches the quote_by_height_2 index
            // whose price CreatePage writes on that button.
            _buttonOrder                        = new ButtonEx()
            {
                Text                            = "Order Now",
                FontSize                        = 25,
                TextColor                       = Color.White,
                BackgroundColor                 = Color.SkyBlue,
                HorizontalOptions               = LayoutOptions.FillAndExpand,
                Margin                          = new Thickness(5, 10, 5, 10),
                BorderRadius                    = 25,
                Tag                             = "0",
            };
            // Both order buttons share this handler; only their Tag tells the selected height
            // apart.
            _buttonOrder.ClickedOnce            += ButtonOrder_Clicked;
            _buttonOrder2                       = new ButtonEx()
            {
                Text                            = "Order Now",
                FontSize                        = 25,
                TextColor                       = Color.White,
                BackgroundColor                 = Color.SkyBlue,
                HorizontalOptions               = LayoutOptions.FillAndExpand,
                Margin                          = new Thickness(5, 10, 5, 10),
                BorderRadius                    = 25,
                Tag                             = "1",
            };
            _buttonOrder2.ClickedOnce           += ButtonOrder_Clicked;

            // The list starts in this order. Separators and neighbor rows are added after these
            // items later.
            content_list_stackLayout            = new StackLayout()
            {
                Spacing                         = 0,
                BackgroundColor                 = Color.White,
                Children                        =
                {
                    _labelJobServiceType,
                    _map,
                    _labelAddress,
                    _labelJobDescription,
                    _labelDiscountDescription,
                    stackPromotion,
                    _labelDiscountDescriptionSmallFont,
                    _labelOrderNow,
                    _buttonOrder,
                }
            };
            // Added after the initializer, right after _buttonOrder. CreatePage may later remove
            // it and put it back at the same place.
            content_list_stackLayout.Children.Add(_buttonOrder2);
            
            // scrollable
            ScrollView scrollableView           = new ScrollView()
            {
                Content                         = content_list_stackLayout,
            };
            
            // Title bar above the scrolling content. CreatePage assigns this stack as Content at
            // its end.
            _page_stackLayout                   = new StackLayout()
            {
                BackgroundColor                 = Color.White,
                Children                        = 
                {
                    _titleBar,
                    scrollableView,
                },
            };
        }

        /// <summary>
        /// Runs on every appearance and after a promotion quote. Only the first run, while Content
        /// is still null, appends separators. Later runs just refresh the map, texts, colors, the
        /// second button's presence and the enabled state. The separators are added before
        /// LoadDataFromServer so the neighbor section, appended once, ends up below them.
        /// </summary>
        protected void CreatePage()
        {            
            if (_landPropertySelected != null)
            {
                // Centers the map on the property's coordinates with a span of radius_meters
                // around it. The false argument moves it without animation.
                _map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(_landPropertySelected.location.latitude, _landPropertySelected.location.longitude), Distance.FromMeters(_landPropertySelected.location.radius_meters)), false);
                // Clearing first keeps exactly one pin on the map however often CreatePage runs.
                _map.Pins.Clear();
                Pin pin                     = new Pin()
                {
                    Label                   = "",
                    Position                = new Position(_landPropertySelected.location.latitude, _landPropertySelected.location.longitude),
                    Type                    = PinType.Place,
                    IsDraggable             = true,
                };
                _map.Pins.Add(pin);
            }
            // These mowing separators and the one below are appended to the end of the list the
            // first time CreatePage runs, before Content is set.
            if (Content == null && (_jobServiceTypeSelected == EnumJobServiceType.Mowing_X || _jobServiceTypeSelected == EnumJobServiceType.Lawn_Mowing))
            {
                content_list_stackLayout.Children.Add(FormsSystemTools.CreateSeperatorInFormViewVertical(5, Color.White));
                content_list_stackLayout.Children.Add(FormsSystemTools.CreateSeperatorInFormViewVertical(1));
            }

            // Added on the first run for every service type. Mowing types therefore get three
            // separators in total and the others one.
            if (Content == null)
                content_list_stackLayout.Children.Add(FormsSystemTools.CreateSeperatorInFormViewVertical(1));
            // Appends the neighbor section when it has not been added yet. After that it only
            // checks its flag.
            LoadDataFromServer();
            
            // Turns the enum name into a heading, for example Lawn_Mowing becomes "Lawn Mowing".
            // The service type's color goes on the heading and then on both order buttons.
            _labelJobServiceType.Text               = _jobServiceTypeSelected.ToString().Replace("_", " ");
            _labelJobServiceType.BackgroundColor    = FormsSystemTools.GetColorByJobServiceType(_jobServiceTypeSelected);
            _labelAddress.Text                      = _landPropertySelected.location.address_full;
            _labelJobDescription.Text               = _servicePrice.serviceDescription;
            _labelDiscountDescription.Text          = _servicePrice.discountDescription;
            _labelDiscountDescriptionSmallFont.Text = _servicePrice.discountDescriptionSmallFont;
            _buttonOrder.BackgroundColor            = _labelJobServiceType.BackgroundColor;
            _buttonOrder2.BackgroundColor           = _labelJobServiceType.BackgroundColor;
            // Each button shows its height option's unit and price. The custom format "$0.00"
            // rounds to two decimals with a literal dollar sign; for example, unit "per visit" and
            // value 35.456 give "per visit $35.46".
            _buttonOrder.Text                       = _servicePrice.quote_by_height_2[0].unit + " " + _servicePrice.quote_by_height_2[0].value.ToString("$0.00");
            _buttonOrder2.Text                      = _servicePrice.quote_by_height_2[1].unit + " " + _servicePrice.quote_by_height_2[1].value.ToString("$0.00");

            // When both height options share a unit, the second button is dropped and only the
            // first option can be ordered; a later quote with two units puts it back.
            if (_servicePrice.quote_by_height_2[1].unit == _servicePrice.quote_by_height_2[0].unit)
            {
                // Removing a button that is already gone leaves the children unchanged, so
                // repeated runs are harmless here.
                content_list_stackLayout.Children.Remove(_buttonOrder2);
            }
            else if (!content_list_stackLayout.Children.Contains(_buttonOrder2))
            {
                // Reinserting right after _buttonOrder keeps the second option above the
                // separators and neighbor rows appended later.
                content_list_stackLayout.Children.Insert(content_list_stackLayout.Children.IndexOf(_buttonOrder) + 1, _buttonOrder2);
            }
            // A price of zero or less disables both buttons, and a later positive price enables
            // them again. ButtonOrder_Clicked checks the same condition again.
            if (_servicePrice.price_in_dollar <= decimal.Zero)
            {
                _buttonOrder.IsEnabled              = false;
                _buttonOrder2.IsEnabled             = false;
            }
            else
            {
                _buttonOrder.IsEnabled              = true;
                _buttonOrder2.IsEnabled             = true;
            }

            // The first run makes the page visible. Later runs assign the same stack again.
            Content                                 = _page_stackLayout;
        }

        /// <summary>
        /// Uses the neighbor and friend jobs already held in PhoneDataSingletonCustomer; nothing is
        /// requested here. Once the list is non-empty, it adds a spacer and a heading, then up to
        /// _neighborFriendShowingMax rows of two after-job images. The heading is added even when
        /// no job qualifies for a row.
        /// </summary>
        private void LoadDataFromServer()
        {
            #region 0.0 Load neighbor friend
            if (_isNeighborFriendLoaded == false && PhoneDataSingletonCustomer.Instance.neighborFriendJobStatusGroup.jobStatusList.Count > 0)
            {
                _isNeighborFriendLoaded             = true;
                content_list_stackLayout.Children.Add(FormsSystemTools.CreateSeperatorInFormViewVertical(10, Color.White));
                content_list_stackLayout.Children.Add(new Label()
                {
                    Text                            = "Job done at neighbor's and friends'",
                    FontSize                        = 15,
                    TextColor                       = Color.DimGray,
                    BackgroundColor                 = Color.White,
                    HorizontalOptions               = LayoutOptions.StartAndExpand,
                    Margin                          = new Thickness(5, 0, 5, 0),
                });

                // 2 images as a group
                int showingNeighborFriendCount      = 0;
                // A job qualifies only if its service type equals the selected one and its team
                // leader has at least two after-job image links. Only the first two links are
                // shown.
                for (int index = 0; index < PhoneDataSingletonCustomer.Instance.neighborFriendJobStatusGroup.jobStatusList.Count; index++)
                {
                    GbJobStatus jobNeighborFriend   = PhoneDataSingletonCustomer.Instance.neighborFriendJobStatusGroup.jobStatusList[index];
                    
                    // if has 2 images and same Lawn Type
                    if (jobNeighborFriend.jobServiceType != _jobServiceTypeSelected) continue;
                    if (jobNeighborFriend.team_leader.job_after_image_link_list_remote.Count < 2) continue;

                    StackLayout locationEntry = null;
                    // Image rows are built only for types other than Lawn_Mowing. For a
                    // Lawn_Mowing job locationEntry stays null, so nothing is added and the job
                    // does not count toward the limit.
                    if (jobNeighborFriend.jobServiceType != EnumJobServiceType.Lawn_Mowing)
                    {
                        var neighborImageBtn1       = new WebImageButton()
                        {
                            WidthRequest            = 160,
                            HeightRequest           = 200,

                            DefaultImage            = Device.OnPlatform<string>(
                                "yard_icon.png",
                                "yard_icon.png",
                                "Assets/Icon/yard_icon.png"
                            ),
                            ImageUrl                = customerInter.CreateFullImageUri(jobNeighborFriend.team_leader.job_after_image_link_list_remote[0]),
                        };
                        var neighborImageBtn2       = new WebImageButton()
                        {
                            WidthRequest            = 160,
                            HeightRequest           = 200,

                            DefaultImage            = Device.OnPlatform<string>(
                                "yard_icon.png",
                                "yard_icon.png",
                                "Assets/Icon/yard_icon.png"
                            ),
                            ImageUrl                = customerInter.CreateFullImageUri(jobNeighborFriend.team_leader.job_after_image_link_list_remote[1]),
                        };
                        // Both images open the same neighbor work page. The handler's guard
                        // ignores further taps until this page appears again.
                        neighborImageBtn1.Clicked   += ImageNeighbor_ClickedAsync;
                        neighborImageBtn2.Clicked   += ImageNeighbor_ClickedAsync;

                        locationEntry               = new StackLayout()
                        {
                            BackgroundColor         = Color.White,
                            Margin                  = new Thickness(1, 0, 1, 0), 
                            Spacing                 = 1,
                            Orientation             = StackOrientation.Horizontal,
                            Children                =
                            {
                                neighborImageBtn1, 
                                neighborImageBtn2, 
                            },
                        };
                    }

                    if (locationEntry != null)
                    {
                        // The add is posted to the main thread and runs after the loop. The count
                        // below still goes up at once, so the limit is applied in loop order.
                        Device.BeginInvokeOnMainThread(() => { 
                            content_list_stackLayout.Children.Add(locationEntry);
                        });

                        showingNeighborFriendCount++;
                        // For example, five qualifying jobs give three rows; the loop stops after
                        // the third.
                        if (showingNeighborFriendCount >= _neighborFriendShowingMax)
                        {
                            break;
                        }
                    }
                }
            }
            #endregion
        }

        
        /// <summary>
        /// Empty or null entry text becomes "" before Trim, so Trim never sees null. The trimmed
        /// code is sent with one price plan holding the property's safe address. If the request
        /// succeeds, has no message and returns at least one plan, the first plan's rate for the
        /// selected service replaces _servicePrice and CreatePage redraws the texts and buttons.
        /// </summary>
        private async void _buttonePromotionApply_ClickedOnce(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(_editorPromotionCode.Text))
            {
                _editorPromotionCode.Text = "";
            }
            _editorPromotionCode.Text               = _editorPromotionCode.Text.Trim();

            var Input                               = new GbServicePricePlanGroup();
            var plan                                = new GbServicePricePlan();
            plan.safeAddress                        = _landPropertySelected.location.GetSafeAddress();
            Input.promotion_code                    = _editorPromotionCode.Text;
            Input.servicePricePlanList.Add(plan);
            // A failed request shows a generic alert and keeps the current price.
            var servicePriceResult              = customerInter.GetPriceQuotePlanGroupForLocation(PhoneDataSingletonCustomer.Instance.customer.user_login, Input);
            if (servicePriceResult.error_code != HttpPostErrorCode.Success)
            {
                await DisplayAlert("An error occured.", "Try again...", "Ok");
                return;
            }

            var servicePricePlanGroup           = servicePriceResult.value;
            // A non-empty English message from the server is shown as is and ends the handler, for
            // example when the code is rejected. The price stays unchanged.
            if (servicePricePlanGroup.error_message.english != "")
            {
                await DisplayAlert("Message", servicePricePlanGroup.error_message.english, "Ok");
                return;
            }
            
            if (servicePricePlanGroup.servicePricePlanList.Count > 0)
            {
                _servicePrice                       = servicePricePlanGroup.servicePricePlanList[0].GetServicePriceRate(_jobServiceTypeSelected);
                CreatePage();
            }
        }

        private async void ImageNeighbor_ClickedAsync(object sender, EventArgs e)
        {
            // Ignores taps while a neighbor image page is already open from this page.
            if (isNeighborImageShowed) return;
            isNeighborImageShowed                   = true;

            // Passes the selected service type to the pushed page, which is wrapped in a custom
            // navigation page and shown modally.
            var imagePage                           = new NeighborWorkPage();
            imagePage._jobServiceTypeSlected        = _jobServiceTypeSelected;
            await Navigation.PushModalAsync(FormsSystemTools.CreateCustomNavigationPage(imagePage));            
        }

        private string RemoveFirstAfewDigits(string input)
        {
            char[] charArray                        = input.ToCharArray(); 
            for (int index = 0; index < charArray.Length; index++)
            {
                if (Char.IsNumber(input[index]) == false) break;
                charArray[index]                    = '*';
            }
            return new string(charArray);
        }

        /// <summary>
        /// Checks run in order: saved card, then account balance, then job creation. Each failed
        /// check alerts and returns, so the job is created only when the card is usable and the
        /// balance is not positive.
        /// </summary>
        private async void ButtonOrder_Clicked(object sender, EventArgs e)
        {
            
            if (_servicePrice.price_in_dollar <= decimal.Zero) 
            {                
                var err_message2                    = "Try it again later";
                await DisplayAlert("Something went wrong !", err_message2, "OK");
                await Navigation.PopAsync();
            }
            
            #region 0.0 Validate Credit Card Entry
            // Check Data Entry Validation, Server Side
            var objectResultCreditCard              = customerInter.GetCreditCardEntryByCustomerId(PhoneDataSingletonCustomer.Instance.customer.user_login);
            var creditCardEntry                     = objectResultCreditCard.value;
            var err_code                            = objectResultCreditCard.error_code;
            if (err_code != HttpPostErrorCode.Success)
            {
                await DisplayAlert("Error", "An error occured, please try it again later", "OK");
                return;
            }
            // An empty last-four string means no payment method was entered. A null token with
            // digits present names that card as having a problem. Both cases open PaymentPage
            // modally and stop the order.
            if (creditCardEntry.stripeCreditcardTokenId == null || creditCardEntry.creditCardNumberLast4Digits == "")
            {
                string message;
                if (creditCardEntry.creditCardNumberLast4Digits == "")
                {
                    message                         = "Payment method has not been entered. Please enter a payment method. Thank you !";
                }
                else
                {
                    message                         = "The card ending with " + creditCardEntry.creditCardNumberLast4Digits  + " has a problem, please enter another payment method. Thank you !";
                }
                await DisplayAlert("Payment method", message, "OK");
                await Navigation.PushModalAsync(new PaymentPage());
                return;
            }
            #endregion

            #region 0.1 Validate Payment Status 
            var objectPayment                       = customerInter.ValidateAccountBalanceByCustomerId(PhoneDataSingletonCustomer.Instance.customer.user_login);
            var accoutBalance                       = objectPayment.value;
            var err_code2                           = objectPayment.error_code;
            if (err_code2 != HttpPostErrorCode.Success)
            {
                await DisplayAlert("Error", "An error occured, please try it again later", "OK");
                return;
            }
            // Any positive balance stops the order whatever the user answers. For an "Overdue"
            // balance the user is offered a payment of the full amount. Otherwise the balance
            // description is only shown. After paying, the user must tap an order button again.
            if (accoutBalance.amount > decimal.Zero)
            {
                if (accoutBalance.details == "Overdue")
                {
                    string price_message            = accoutBalance.description + ". Would you like to pay it now?";
                    if (await DisplayAlert("Account Balance", price_message, "Yes", "No") == true)
                    {
                        var payInput                = new GbPayment();
                        payInput.user_id            = PhoneDataSingletonCustomer.Instance.customer.user_login;
                        payInput.amount             = accoutBalance.amount;
                        // The payment counts as processed only when a result comes back with a
                        // non-empty user_id.
                        var paymentResult           = customerInter.MakePaymentByCustomerId(PhoneDataSingletonCustomer.Instance.customer.user_login, payInput);
                        var paidBalance             = paymentResult.value;
                        var err_code3               = objectPayment.error_code;
                        if (paidBalance == null || paidBalance.user_id == "")
                        {
                            await DisplayAlert("Payment", "Payment process failed.", "Ok");
                        }
                        else
                        {
                            await DisplayAlert("Payment", "Payment has been processed.", "Ok");
                        }
                    }
                }
                else
                {
                    string price_message            = accoutBalance.description;
                    await DisplayAlert("Account Balance", price_message, "Ok");
                }
                
                return;
            }
            #endregion

            #region 1.0 Create New Job to the Server
            // create job status
            // will pop up this page later
            var jobStatus                           = new GbJobStatus();
            jobStatus.landPropertySafeAddress       = _landPropertySelected.location.GetSafeAddress();
            jobStatus.customer_id                   = PhoneDataSingletonCustomer.Instance.customer.user_login;
            jobStatus.jobServiceType                = _jobServiceTypeSelected;
            jobStatus.price_life.quote              = _servicePrice;
            jobStatus.price_life.quote.promotion_code   = _editorPromotionCode.Text;
            int height_selected                     = 0;
            try
            {
                // The tapped button's Tag picks the height option: "0" for the first button and
                // "1" for the second. If conversion fails, a toast is shown and no job is created.
                height_selected                     = Convert.ToInt32((sender as ButtonEx).Tag);
            }
            catch
            {
                FormsSystemTools.ToastMessage("Error occured, Invalid job height", true);
                return;
            }
            jobStatus.price_life.quote.quote_by_height_selected     = height_selected;
            var responseObject                      = customerInter.CreateJobSchedule(PhoneDataSingletonCustomer.Instance.customer.user_login, jobStatus);
            var jobStatusCreated                    = responseObject.value;
            // A successful call can still carry a localized error message. Then the message is
            // shown and the page stays open. Otherwise the server's success text is followed by a
            // referral question. A Yes pushes ReferFriendPage modally, and the page then pops
            // whichever answer is given.
            if (responseObject.error_code == HttpPostErrorCode.Success)
            {
                if (jobStatusCreated.error_message.GetLocaleString() != "")
                {
                    await DisplayAlert("Message", jobStatusCreated.error_message.GetLocaleString(), "OK");
                }
                else 
                {
                    string success_message          = jobStatusCreated.success_message.english;
                    success_message                 += "\r\n\r\nWould you like to refer to neighbor's and friends' ?";
                    if (await DisplayAlert("New Order", success_message, "Yes", "No") == true)
                    {
                        var notifyFriendPage        = new ReferFriendPage();
                        // not has tab bar
                        await Navigation.PushModalAsync(FormsSystemTools.CreateCustomNavigationPage(notifyFriendPage));
                    }
                    await Navigation.PopAsync();
                }
            }
            else if (jobStatusCreated == null || jobStatusCreated.job_unique_id == "")
            {
                await DisplayAlert("Error", "An error occured, please try it again later", "OK");
            }
            else 
            {
                await DisplayAlert("Error", jobStatusCreated.error_message.GetLocaleString(), "OK");
            }
            #endregion        
        }

        /// <summary>
        /// Returning false lets the platform's default back navigation go ahead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            return false;
        }

        /// <summary>
        /// CreatePage runs on every appearance, including returns from PaymentPage,
        /// NeighborWorkPage or ReferFriendPage. That refreshes the page from the current fields and
        /// lets a neighbor image open a page again.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            CreatePage();

            isNeighborImageShowed = false;
        }

        /// <summary>
        /// Forces a full garbage collection each time the page is hidden.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            GC.Collect();
        }

        /// <summary>
        /// Reruns CreatePage for callers outside the page's own appearance events, refreshing it
        /// from the current fields.
        /// </summary>
        public void OnResumeCustom()
        {
            CreatePage();
        }
    
    }
}
