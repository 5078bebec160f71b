/*
 * Lets the user pick a service location either by typing an address, which shows up to four
 * suggestions from a place web service, or by tapping the map, which reverse-geocodes the tapped
 * point. Typing records the newest text in volatile fields and starts a background worker. The
 * worker waits until the text stops changing, queries, and posts suggestion buttons back to the
 * main thread. Choosing a suggestion or tapping the map sends a geocoding request through
 * Map_RepositionMapAsync, which runs Map_RepositionMap on the thread pool; that method drops a
 * single pin, enables Next and resets the shared edit copy. Next checks the address against saved
 * properties, writes the pin into PhoneDataSingletonCustomer and opens SiteEstimatePage. The
 * constructor only builds the controls, and OnAppearing attaches them as the page content.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

using TelbeDex;
using TelbeDex.Forms;
using AldeTor;

using Com.Fenretix;

using GoogleApi.Entities.Common;

using PlaceServices;

namespace AlvoTec
{
    //***********************************************************************************
    public class LocationInfoEditPage : ContentPage
    {
        //*******************************************************************************
        protected TelbeDex.Forms.TitleBar   _titleBar;
        /// <summary>
        /// Address input. Its TextChanged handler only acts while the editor has focus, so text set
        /// in code while it is unfocused starts no suggestion query.
        /// </summary>
        protected EditorWithPlaceholder             _editorAddress;

        /// <summary>
        /// Holds the suggestion buttons. It is cleared on empty text, on a suggestion click and at
        /// the start of every map reposition.
        /// </summary>
        protected StackLayout                       _addressMatchingList_StackLayout;
        /// <summary>
        /// One service instance is shared by every worker pass, and its LastErrorMessage is read
        /// after each query.
        /// </summary>
        protected TextPlaceWebService               _textPlaceWebService = new TextPlaceWebService();

        /// <summary>
        /// The single pin on this map is the location source that _buttonNext_Clicked reads through
        /// Pins[0].
        /// </summary>
        protected Xamarin.Forms.GoogleMaps.Map      _map;

        protected ButtonEx                          _buttonNext;
        protected StackLayout                       _page_stackLayout;

        protected ActivityIndicator                 _activityBusy;

        /// <summary>
        /// True shows MapType.Street and false shows MapType.Hybrid. The title bar's right button
        /// flips it.
        /// </summary>
        protected bool isMapTypeStreetView = true;

        /// <summary>
        /// Set by the worker for as long as it loops. TextChanged starts a new Task only while this
        /// is false, so at most one loop consumes the text fields at a time.
        /// </summary>
        volatile private bool _isGettingPlaces = false;
        /// <summary>
        /// Newest editor text, written on the UI thread by TextChanged.
        /// </summary>
        volatile string _addressEnteredTextLatest = "";
        /// <summary>
        /// Text the worker has adopted and will query once it has stayed unchanged for one 200 ms
        /// wait.
        /// </summary>
        volatile string _addressEnteredTextQuerying = "";

        //*******************************************************************************
        public LocationInfoEditPage()
        {
            _titleBar = new TitleBar(this, TitleBar.BarBtnEnum.bbBackLeftRightRight);
            _titleBar.BarColor = Color.LimeGreen;
            _titleBar.Title    = "Enter Location";

            _titleBar.BtnBack.BackgroundColor = Color.Transparent;
            // Device.OnPlatform takes the iOS, Android and WinPhone values in that order, so only
            // the third platform uses the Assets path.
            _titleBar.BtnBack.Source = Device.OnPlatform(
                                "ic_back.png",
                                "ic_back.png",
                                "Assets/Icon/back.png");
            _titleBar.BtnBack.Clicked += async delegate
                {
                    await Navigation.PopAsync();
                };

            _titleBar.BtnRightRight.BackgroundColor = Color.Transparent;
            _titleBar.BtnRightRight.Source = Device.OnPlatform(
                                "menu_3dots.png",
                                "menu_3dots.png",
                                "Assets/Icon/menu_3dots.png");
            _titleBar.BtnRightRight.Clicked += delegate
                {
                    // Each tap alternates between street and hybrid map types.
                    isMapTypeStreetView = !isMapTypeStreetView;
                    if (isMapTypeStreetView == true)
                    {
                        _map.MapType = MapType.Street;
                    }
                    else
                    {
                        _map.MapType = MapType.Hybrid;
                    }
                };


            if (Device.OS == TargetPlatform.iOS)
            {
                // This branch runs only on iOS, so OnPlatform always yields 20 here, giving a
                // 20-unit top padding.
                this.Padding = new Thickness(0, Device.OnPlatform<int>(20, 0, 0), 0, 0);
            }

            //-----------------------------------------
            Label labelAddress = new Label
            {
                Text = "Type an Address, Or Tap on the Map",
                FontSize = 15,
                TextColor = Color.Black,
                BackgroundColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(5,0)
            };

            _editorAddress = new EditorWithPlaceholder
            {
                Text = "",
                FontSize = 20,

                TextColor = Color.DimGray,
                BackgroundColor = Color.White,
                HeightRequest = 70,
                HorizontalOptions = LayoutOptions.FillAndExpand,

                Placeholder = "Enter an Address",
                PlaceholderColor = Color.DimGray,

            };
            // Editing drives the suggestion worker through this handler.
            _editorAddress.TextChanged += _editorAddress_TextChanged;
            
            StackLayout entryAddress_stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Padding = new Thickness(5, 0)
            };
            entryAddress_stackLayout.Children.Add(_editorAddress);

            _addressMatchingList_StackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White
            };
            //-----------------------------------------
            double meters = 100;
            // Exact double equality with the ZalmeRoCenterInUSA center switches the initial radius
            // from 100 m to center_range_meters.
            if (GeoCurrentLocationSingleton.Instance.CurrentLocation.latitude == ZalmeRoCenterInUSA.center_latitude &&
                GeoCurrentLocationSingleton.Instance.CurrentLocation.longitude == ZalmeRoCenterInUSA.center_longitude)
            {
                meters = ZalmeRoCenterInUSA.center_range_meters;
            }

            _map = new Xamarin.Forms.GoogleMaps.Map
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                MapType = MapType.Street,
                IsShowingUser = true,
                Margin = new Thickness(0, -6),
            };            
            // Centers the first view on the current location with the radius chosen above.
            _map.MoveToRegion(MapSpan.FromCenterAndRadius(
                             new Position(GeoCurrentLocationSingleton.Instance.CurrentLocation.latitude, GeoCurrentLocationSingleton.Instance.CurrentLocation.longitude),
                             Distance.FromMeters(meters)), true);
            // A map tap starts reverse geocoding. The info-window handler only shows an alert.
            _map.MapClicked += Map_MapClicked;
            _map.InfoWindowClicked += Map_InfoWindowClicked;

            ButtonEx _buttonPrevious = new ButtonEx
            {
                Text = "<<",
                FontSize = 15,
                TextColor = Color.Black,
                BackgroundColor = Color.LightGray,

                HorizontalOptions = LayoutOptions.Start
            };
            _buttonPrevious.ClickedOnce += ButtonPrevious_Clicked;

            _buttonNext = new ButtonEx
            {
                Text = "Next",
                FontSize = 25,
                TextColor = Color.White,
                BackgroundColor = Color.Green,

                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            _buttonNext.ClickedOnce += _buttonNext_Clicked;

            //-----------------------------------------
            _activityBusy = new ActivityIndicator
            {
                IsRunning = false,
                IsEnabled = true,
                IsVisible = true
            };

            AbsoluteLayout mapAbsoluteLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1000
            };
            // With AbsoluteLayoutFlags.All the bounds are proportional, so the map's (0,0,1,1)
            // fills the whole area.
            AbsoluteLayout.SetLayoutFlags(_map, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(_map, new Rectangle(0, 0, 1, 1));

            AbsoluteLayout.SetLayoutFlags(_activityBusy, AbsoluteLayoutFlags.All);
            // The spinner sits at the proportional center and measures 20% of the area's width and
            // height.
            AbsoluteLayout.SetLayoutBounds(_activityBusy, new Rectangle(0.5, 0.5, 0.2f, 0.2f));

            mapAbsoluteLayout.Children.Add(_map);
            mapAbsoluteLayout.Children.Add(_activityBusy);

            StackLayout buttonGoBack_StackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White
            };
            buttonGoBack_StackLayout.Children.Add(_buttonPrevious);
            buttonGoBack_StackLayout.Children.Add(_buttonNext);

            // This layout is not assigned to Content here. CreatePage does that from OnAppearing.
            _page_stackLayout = new StackLayout
            {
                BackgroundColor = Color.White,
            };

            _page_stackLayout.Children.Add(_titleBar);
            _page_stackLayout.Children.Add(labelAddress);
            _page_stackLayout.Children.Add(FormsSystemTools.CreateSeperatorInFormViewVertical(4, Color.Silver));
            _page_stackLayout.Children.Add(entryAddress_stackLayout);
            _page_stackLayout.Children.Add(_addressMatchingList_StackLayout);
            _page_stackLayout.Children.Add(mapAbsoluteLayout);
            _page_stackLayout.Children.Add(buttonGoBack_StackLayout);

            // Next stays disabled until a geocode succeeds in Map_RepositionMap, and typing
            // disables it again.
            _buttonNext.IsEnabled = false;
        }

        //*******************************************************************************
        private void _editorAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Ignores text changes that arrive while the editor is unfocused.
            if (_editorAddress.IsFocused == false)
            {
                return;
            }

            // New text means the pinned position may no longer match, so Next waits for another
            // successful geocode.
            _buttonNext.IsEnabled = false;

            _addressEnteredTextLatest = e.NewTextValue;

            // If a worker is already looping, it picks up the new text from
            // _addressEnteredTextLatest on its next check.
            if (_isGettingPlaces == false)
            {
                Task tsk = Task.Run(() =>
                {
                    _editorAddress_TextChanged_Thread();
                });
            }
        }
        //*******************************************************************************
        private async void _editorAddress_TextChanged_Thread()
        {
            // Checked again on the worker thread, and set to true straight away so later
            // TextChanged calls start no second loop.
            if (_isGettingPlaces == false)
            {
                _isGettingPlaces = true;

                while (true)
                {
                    // Debounce step. Changed text is adopted and the loop waits 0.2 s before
                    // checking again. For example, with "12" then "123" typed within 0.2 s, the
                    // first pass adopts "12", the second adopts "123", and only "123" is queried.
                    if (_addressEnteredTextQuerying != _addressEnteredTextLatest)
                    {
                        _addressEnteredTextQuerying = _addressEnteredTextLatest;

                        // Blocks this background thread for the wait. The editor stays responsive
                        // because the loop never runs on the UI thread.
                        System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(0.2)).Wait();
                        continue;
                    }

                    //------------------------------------
                    if (_addressEnteredTextQuerying == "")    // to clear the list view
                    {
                        // Empty text clears the suggestions without a query. Child changes are
                        // posted to the main thread.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            _addressMatchingList_StackLayout.Children.Clear();
                        });
                    }
                    else
                    {
                        // Query for the stable text. Text typed during the await is caught by the
                        // check at the end of the loop.
                        List<PredicPlaces> placeList = await _textPlaceWebService.GetLocationAsync(_addressEnteredTextQuerying);

                        // The returned list is applied on the main thread, replacing any earlier
                        // suggestions.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            //-------------------------------------
                            string errMsg = _textPlaceWebService.LastErrorMessage;
                            // An empty LastErrorMessage means no error. A non-empty one is
                            // toasted, and the list is still rebuilt from placeList.
                            if (errMsg != "")
                            {
                                AldeTor.FormsSystemTools.ToastMessage(errMsg, true);
                            }

                            int cnt = 0;
                            _addressMatchingList_StackLayout.Children.Clear();
                            foreach (PredicPlaces place in placeList)
                            {
                                ButtonEx button1 = new ButtonEx
                                {
                                    BackgroundColor = Color.White,
                                    TextColor = Color.Gray,
                                    HeightRequest = 40,
                                    VerticalOptions = LayoutOptions.CenterAndExpand
                                };
                                // Drops ", USA" from the description, so "Main St, Springfield,
                                // IL, USA" becomes "Main St, Springfield, IL". Clicking the button
                                // later reuses this text.
                                button1.Text = place.description.Replace(", USA", "");
                                button1.ClickedOnce += ButtonAddressMatching_Clicked;
                                _addressMatchingList_StackLayout.Children.Add(button1);

                                //---------------------
                                if (cnt++ >= 3)
                                {
                                    // The check runs after each add, with cnt at 0, 1, 2 and 3
                                    // before its increment. The break comes at 3, so at most four
                                    // suggestions are shown.
                                    break;
                                }
                            }
                        });
                    }

                    //-----------------------------
                    if (_addressEnteredTextQuerying == _addressEnteredTextLatest)
                    {
                        // Ends the loop when no newer text arrived during the query. Otherwise the
                        // loop adopts the newer text and waits again.
                        break;
                    }
                }

                // Cleared only after the loop exits, so TextChanged starts no second worker while
                // this one is still querying. Text typed after the last check starts a new pass.
                _isGettingPlaces = false;
                if (_addressEnteredTextQuerying != _addressEnteredTextLatest)
                    _editorAddress_TextChanged_Thread();
            }
        }
        //*******************************************************************************
        private void ButtonAddressMatching_Clicked(object sender, EventArgs e)
        {
            // Puts the chosen suggestion into the editor, then forward-geocodes it with
            // update_EditorAddress false so that text is kept.
            _editorAddress.Text = ((ButtonEx)sender).Text;

            _addressMatchingList_StackLayout.Children.Clear();

            ButtonSetAddress_Clicked(sender,e);
        }
        //*******************************************************************************
        private void ButtonMapOptions_Clicked(object sender, EventArgs e)
        {
            // Same street/hybrid toggle as the title bar's right button.
            isMapTypeStreetView = !isMapTypeStreetView;
            if (isMapTypeStreetView == true)
            {
                _map.MapType = MapType.Street;
            }
            else
            {
                _map.MapType = MapType.Hybrid;
            }
        }
        //*******************************************
        private void CreatePage()
        {
            // Runs on every OnAppearing and assigns the same layout built in the constructor.
            this.Content = _page_stackLayout;
        }

        //*******************************************************************************
        private async void Map_InfoWindowClicked(object sender, InfoWindowClickedEventArgs e)
        {
            // Shows a fixed alert only. No geocoding happens here.
            await this.DisplayAlert("Map_InfoWindowClicked", "Geocoder", "Close");

        }

        //*******************************************
        private void Map_MapClicked(object sender, MapClickedEventArgs e)
        {
            // A tap builds a reverse-geocoding request by coordinates. It passes true so the
            // resolved address replaces the editor text.
            GoogleApi.Entities.Maps.Geocode.Request.GeocodingRequest request = new GoogleApi.Entities.Maps.Geocode.Request.GeocodingRequest
            {
                Location = new GoogleApi.Entities.Common.Location(e.Point.Latitude, e.Point.Longitude)
            };
            Map_RepositionMapAsync(request, true);
        }
        //*******************************************
        private void Map_RepositionMapAsync(GoogleApi.Entities.Maps.Geocode.Request.GeocodingRequest request, bool update_EditorAddress)
        {
            // Clears suggestions and starts the spinner on the UI thread. Map_RepositionMap then
            // runs on the thread pool because it blocks on the geocode call.
            _addressMatchingList_StackLayout.Children.Clear();
            _activityBusy.IsRunning = true;

            Task tsk = Task.Run(() =>
            {
                Map_RepositionMap(request, update_EditorAddress);
            });
        }
        //*******************************************
        private string RemoveEndingNumber(string input)
        {
            // Strips only trailing digits, so "Springfield, IL 62701" becomes "Springfield, IL "
            // and the caller trims the space. Input that is all digits becomes an empty string.
            string result = input.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');

            return result;
        }
        //*******************************************
        private void Map_RepositionMap(GoogleApi.Entities.Maps.Geocode.Request.GeocodingRequest request, bool update_EditorAddress)
        {
            try
            {
                // Sets the key on every request just before it is sent.
                request.Key = GoogleApiKeyList.GetApiKey();

                Task<GoogleApi.Entities.Maps.Geocode.Response.GeocodingResponse> tsk = GoogleApi.GoogleMaps.Geocode.QueryAsync(request);
                // Blocks this pool thread until the reply arrives. A failed query surfaces as an
                // AggregateException, caught below.
                tsk.Wait();

                List<GoogleApi.Entities.Maps.Geocode.Response.Result> results = tsk.Result.Results;
                if (results != null && results.Count > 0)
                {
                    // Only the first result is used, both for the text and for the position.
                    string addressFormated = results[0].FormattedAddress;

                    //-------------------------------
                    string short_name = "";
                    string long_name = "";
                    int cnt = 1;
                    // For the first three address components, every occurrence of the short name
                    // is replaced by the long name. cnt starts at 1 and the loop breaks once it
                    // reaches 3. Example: short "St", long "Street" turns "12 Main St" into "12
                    // Main Street".
                    foreach (AddressComponent item in results[0].AddressComponents)
                    {
                        short_name = item.ShortName;
                        long_name = item.LongName;
                        addressFormated = addressFormated.Replace(short_name, long_name);

                        if (cnt++ >= 3)
                        {
                            break;
                        }
                    }

                    //-------------------------------
                    addressFormated = addressFormated.Replace(", USA", "");
                    // Order matters. ", USA" is removed and the text trimmed so the ZIP digits end
                    // the string; RemoveEndingNumber strips them, then a second trim follows. "12
                    // Main Street, Springfield, IL 62701, USA" becomes "12 Main Street,
                    // Springfield, IL".
                    addressFormated = addressFormated.Trim();

                    addressFormated = RemoveEndingNumber(addressFormated);

                    addressFormated = addressFormated.Trim();



                    // The coordinates are read here so the main-thread lambda below only captures
                    // plain values.
                    double latitude  = results[0].Geometry.Location.Latitude;
                    double longitude = results[0].Geometry.Location.Longitude;

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // A resolved position now exists, so Next becomes usable.
                        _buttonNext.IsEnabled = true;

                        //----------------------
                        Xamarin.Forms.GoogleMaps.Position position = new Xamarin.Forms.GoogleMaps.Position(latitude, longitude);
                        // Zooms to a 100 m radius around the result, regardless of the radius used
                        // before.
                        _map.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromMeters(100)), true);

                        // True only for map taps. Typed or suggested addresses keep the editor
                        // text as the user chose it.
                        if (update_EditorAddress)
                        {
                            _editorAddress.Text = addressFormated;
                        }

                        //----------------------
                        _map.Pins.Clear();

                        // The old pins are cleared first, so this becomes the only pin and is the
                        // one Next reads as Pins[0].
                        Pin pin2 = new Pin
                        {
                            Label = "",
                            Position = position,
                            Type = PinType.Place,
                            IsDraggable = false
                        };
                        _map.Pins.Add(pin2);

                        //----------------------
                        _activityBusy.IsRunning = false;

                        // Each resolved location resets the yard and driveway sizes to 0 and
                        // empties both boundary lists in the shared edit copy.
                        PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_yard_size.value = 0; 
                        PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_driveway_size.value = 0;

                        PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_yard_boundary.Clear();
                        PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_driveway_boundary.Clear();
                    });
                }
                else
                {
                    // No results: the spinner stops and a toast is shown, and Next and the pin
                    // stay as they were.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _activityBusy.IsRunning = false;
                        FormsSystemTools.ToastMessage("The location was not found.", true);
                    });
                }
            }
            catch (AggregateException ex)
            {
                // Joins the outer and inner messages with no separator between them.
                string errMsg = ex.Message + ex.InnerException.Message;
                Device.BeginInvokeOnMainThread(() =>
                {
                    //----------------------
                    _activityBusy.IsRunning = false;

                    FormsSystemTools.ToastMessage(errMsg, true);
                });

            }
            catch (Exception ex)
            {
                // Most direct exceptions have no InnerException, so only its message is added.
                string errMsg = ex.Message + ex.InnerException?.Message;
                // Both catch paths stop the spinner and toast on the main thread, and Next and the
                // pins are left untouched.
                Device.BeginInvokeOnMainThread(() =>
                {
                    //----------------------
                    _activityBusy.IsRunning = false;

                    FormsSystemTools.ToastMessage(errMsg, true);
                });
            }
        }

        //*******************************************************************************
        private void ButtonSetAddress_Clicked(object sender, EventArgs e)
        {
            // Forward-geocodes the editor text. Passing false means the editor keeps its wording
            // while the map and pin move.
            GoogleApi.Entities.Maps.Geocode.Request.GeocodingRequest request = new GoogleApi.Entities.Maps.Geocode.Request.GeocodingRequest
            {
                Address = _editorAddress.Text
            };
            Map_RepositionMapAsync(request, false);
        }
        //*******************************************
        private async void ButtonPrevious_Clicked(object sender, EventArgs e)
        {
            // iOS returns to the navigation root, Android pops one page, and "WinPhone" does
            // nothing.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    {
                        await Navigation.PopToRootAsync(true);
                        break;
                    }
                case Device.Android:
                    {
                        await Navigation.PopAsync();
                        break;
                    }
                case "WinPhone":
                    {
                        break;
                    }
            }
        }
        //*******************************************************************************
        protected async void _buttonNext_Clicked(object sender, EventArgs e)
        {
            bool tempBool = true;

            // An empty address stops here with an alert before any comparison or write.
            if (_editorAddress.Text == "")
            {
                await DisplayAlert("Location Address", "Please fill the address of a service area", "OK");
                return;
            }

            //-------------------------
            bool match = false;
            // Wraps the typed text in a FenretixLocation so GetSafeAddress can compare it with
            // each saved property's location. The first equal address stops the loop.
            FenretixLocation newLocation = new FenretixLocation();
            newLocation.address_full = _editorAddress.Text;
            foreach(var item in PhoneDataSingletonCustomer.Instance.landPropertyGroup.landPropertyList)
            {
                if (newLocation.GetSafeAddress() == item.location.GetSafeAddress())
                {
                    // Sets match to true, because tempBool is always true.
                    match |= tempBool;
                    break;
                }
            }

            if (match == true)
            {
                // A duplicate address stops here, so nothing is written to the edit copy.
                await DisplayAlert("Existing Address", "You already have the address in your list", "OK");
                return;
            }

            //------------------------------
            PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.location.address_full = _editorAddress.Text;

            //------------------------------
            if (App.enable_all_features == true)
            {
                {
                    // address_full was already stored above, even when enable_all_features is
                    // false. The position and navigation need the flag and a pin placed by a
                    // successful geocode.
                    if (_map.Pins.Count > 0)
                    {
                        Xamarin.Forms.GoogleMaps.Pin pin = _map.Pins[0];
                        PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.location.latitude        = pin.Position.Latitude;
                        PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.location.longitude       = pin.Position.Longitude;
                        // The current visible radius is saved so OnAppearing can later restore the
                        // same zoom.
                        PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.location.radius_meters   = _map.VisibleRegion.Radius.Meters;

                        PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_yard_size.value      = 0;
                        PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_driveway_size.value  = 0;

                        // Persists the edit copy before navigating, so SiteEstimatePage starts
                        // from the written data.
                        PhoneDataSingletonCustomer.Instance.WriteXmlFile();

                        //-------------------------------
                        SiteEstimatePage siteEstimatePage = new SiteEstimatePage();
                        await Navigation.PushAsync(siteEstimatePage);
                    }
                    else
                    {
                        // No pin means no geocode has succeeded yet, so only a toast is shown and
                        // the page stays open.
                        FormsSystemTools.ToastMessage("Unknon location", true);

                    }
                }
            }


        }

        //*******************************************************************************
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            // Returning false leaves the hardware back press to the default handling.
            return false;
        }
        //*******************************************************************************
        protected override void OnAppearing()
        {
            base.OnAppearing();

            //----------------------------------
            CreatePage();

            //--------------------------
            if (PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.location.latitude != 0 || PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.location.longitude != 0)
            {
                // A nonzero latitude or longitude in the edit copy counts as a saved location. Its
                // address is restored and the map is centered with the saved radius. A location at
                // exactly (0,0) is treated as unset.
                _editorAddress.Text = PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.location.address_full;
                _map.MoveToRegion(MapSpan.FromCenterAndRadius(
                                        new Position(PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.location.latitude, PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.location.longitude),
                                        Distance.FromMeters(PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.location.radius_meters)), true);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a garbage collection every time the page leaves the screen.
            GC.Collect();
        }
    }
}
