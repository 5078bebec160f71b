/*
 * Lets the user outline a house on a map and turns that outline into a lot-size figure stored on
 * the shared property being edited (PhoneDataSingletonCustomer.Instance.editLandPropertyCopy). The
 * constructor only builds the views, and every time the page appears CreatePage rebuilds the pins
 * from the saved job_yard_boundary points. Taps add draggable "House" pins, and every pin change
 * calls Map_DrawBoundariesOnMap to redraw the outline. Both the Previous and Next buttons save the
 * House pins back to job_yard_boundary. Next then computes the area of the outline through
 * ConvexHullAlgorithm and the GeodeticCalculator and stores it in job_yard_size.value before
 * pushing LocationInfoEditDetailsPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using ConvexHull;
using AldeTor;

namespace AlvoTec
{
	public class SiteEstimatePage : ContentPage
    {
        protected TelbeDex.Forms.TitleBar _titleBar;

        //----------------

        ButtonEx _labelButtonAddress;

        Map _map;
        bool isMapTypeStreetView;

        Label labelInstruction;
        Button buttonMapType;
        Button buttonMapRemovePins;

        protected Button _buttonNext;

        //--

        StackLayout page_stackLayout;

        StackLayout bottom_stackLayout;
        
        /// <summary>
        /// The page reuses one polyline and one polygon; Map_ClearBoundaryOnMap empties their
        /// positions and detaches them before each redraw, so points never pile up across redraws.
        /// </summary>
        Polyline homeBoundaryPolyline = new Polyline();
        Polygon homeBorndaryPolygon = new Polygon();

        /// <summary>
        /// Red marks the fixed property location pin and green marks the boundary pins, so the two
        /// kinds stay easy to tell apart on the map.
        /// </summary>
        readonly Color _pinLocationColor = Color.Red;
        readonly Color _pinHouseColor = Color.Green;

        //--------------------------

        public SiteEstimatePage()
        {
            // The constructor creates and wires every view but does not assign Content; CreatePage
            // does that later from OnAppearing.
            _titleBar = new TelbeDex.Forms.TitleBar(this, TelbeDex.Forms.TitleBar.BarBtnEnum.bbBackLeftRightRight);
            _titleBar.BarColor = Color.LimeGreen;
            _titleBar.Title = "Lot Size Estimate";

            _titleBar.BtnBack.BackgroundColor = Color.Transparent;
            _titleBar.BtnBack.Source = Xamarin.Forms.Device.OnPlatform
                (
                iOS: "ic_back.png",
                Android: "ic_back.png",
                WinPhone: "Assets/Icon/back.png"
                );

            _titleBar.BtnBack.Clicked += async (s, e) =>
            {
                await this.Navigation.PopAsync();
            };

            _titleBar.BtnLeft.BackgroundColor = Color.Transparent;
            _titleBar.BtnLeft.Source = Xamarin.Forms.Device.OnPlatform
                (
                iOS: "icon.png",
                Android: "icon.png",
                WinPhone: "Assets/Icon/Icon.png"
                );

            //-----------------------------------------------
            if (Xamarin.Forms.Device.OS == TargetPlatform.iOS)
                Padding = new Thickness(0, Xamarin.Forms.Device.OnPlatform(20, 0, 0), 0, 0);

            //-------------------------------
            homeBoundaryPolyline.StrokeColor = Color.Lime;
            homeBoundaryPolyline.StrokeWidth = 5;

            homeBorndaryPolygon.FillColor = Color.Transparent;
            homeBorndaryPolygon.StrokeColor = Color.Lime;
            homeBorndaryPolygon.StrokeWidth = 5;

            //--------------------------
            _labelButtonAddress = new ButtonEx()
            {
                Text = PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.location.address_full,
                HorizontalOptions = LayoutOptions.Fill,
                TextColor = Color.Black,
                BackgroundColor = Color.LightGray,
                FontSize = 15
            };
            // Tapping the address bar geocodes the address text and recentres the map on the
            // result.
            _labelButtonAddress.Clicked += LabelButtonAddressClickable_Tapped;
            //--------------
            labelInstruction = new Label()
            {
                Text = "  Tap Home Boundary ",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                BackgroundColor = Color.White,
                FontSize = 15
            };

            buttonMapType = new Button()
            {
                Text = "Map",
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                BackgroundColor = Color.Silver,
                FontSize = 15
            };
            buttonMapType.Clicked += ButtonMapType_Clicked;
            buttonMapRemovePins = new Button()
            {
                Text = "Remove Pin",
                HorizontalOptions = LayoutOptions.End,
                TextColor = Color.Black,
                BackgroundColor = Color.Silver,
                FontSize = 15
            };
            buttonMapRemovePins.Clicked += ButtonMapRemovePins_Clicked;

            StackLayout leftRight_stackLayout1 = new StackLayout
            {
                Spacing = 5,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Children = { labelInstruction, buttonMapType ,buttonMapRemovePins}
            };
            //--------
            isMapTypeStreetView = false;

            // The map starts in Hybrid mode, which matches isMapTypeStreetView being false;
            // ButtonMapType_Clicked relies on these two staying in step.
            _map = new Map()
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                MapType = MapType.Hybrid,
                HasScrollEnabled = true,
                HasZoomEnabled = true,
                IsShowingUser = false,
                IsTrafficEnabled = false
            };

            // Tapping the map adds a boundary pin, and the end of a pin drag redraws the outline.
            _map.MapClicked += Map_MapClicked;
            _map.MapLongClicked += Map_MapLongClicked;
            _map.InfoWindowClicked += Map_InfoWindowClicked;
            _map.PinClicked += Map_PinClicked;
            _map.PinDragEnd += Map_PinDragEnd;
            //--------
            var buttonPrevious = new Button()
            {
                Text = "<<",
                FontSize = 15,
                BackgroundColor = Color.Teal,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.Black
            };
            buttonPrevious.Clicked += ButtonPrevious_Clicked;

            _buttonNext = new Button()
            {
                Text = "Next",
                FontSize = 25,
                BackgroundColor = Color.Teal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.White
            };
            _buttonNext.Clicked += _buttonNext_Clicked;

            // The Next button has FillAndExpand set, so it takes the row's spare width and the
            // "<<" button stays compact at the start.
            this.bottom_stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Children = { buttonPrevious, _buttonNext }
            };

            //-------------------------------------

            this.page_stackLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                Children = { _titleBar, _labelButtonAddress, leftRight_stackLayout1 , _map, bottom_stackLayout }
            };
        }

        /// <summary>
        /// Runs on every OnAppearing, including when the user comes back from the next page.
        /// Clearing the pins before restoring them from memory prevents a second copy of every pin
        /// each time the page shows.
        /// </summary>
        private void CreatePage()
        {
            //--------------------
            Content = page_stackLayout;

            //---------------------------
            double mapRadious = 50; // meters

            // The map is centred on the stored property coordinates with a 50 m radius, which is
            // close enough for a single lot to fill the view.
            _map.MoveToRegion(
               MapSpan.FromCenterAndRadius(
                   new Position(PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.location.latitude, PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.location.longitude), Distance.FromMeters(mapRadious)), true);

            _map.Pins.Clear();
            // The order matters: boundary pins are restored first so Map_DrawBoundariesOnMap can
            // count them, and the location pin is added last.
            Map_RestorePinsFromMemory();
            Map_DrawBoundariesOnMap();
            Map_DrawHouseLocationPin();
            //-----------------------------------------------

        }
        //---------------------------------
        private void Map_DrawHouseLocationPin()
        {
             
            // The location pin takes the full address as its label, not "House", so the boundary
            // counting, saving and removal code all skip it. IsDraggable is false, so only
            // boundary pins can be moved.
            Pin pin = new Pin
            {
                Label = PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.location.address_full,
                Icon = BitmapDescriptorFactory.DefaultMarker(_pinLocationColor),
                Position = new Position(PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.location.latitude, PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.location.longitude),
                Type = PinType.Place,
                IsDraggable = false
            }; 


            _map.Pins.Add(pin);    // houses 
        }
        //---------------------------------
        private void Map_PinClicked(object sender, PinClickedEventArgs e)
        {
            // Marking the click handled stops the map's default pin-tap behaviour, so tapping a
            // boundary pin does not show its "House" label.
            e.Handled = true; // Hide popup info windows
        }

        private void Map_PinDragEnd(object sender, PinDragEventArgs e)
        {
            // The pin's Position has already changed by the time the drag ends, so redrawing from
            // _map.Pins makes the outline follow the moved pin.
            Map_DrawBoundariesOnMap();
        }

        //---------------------------- label clickable -> search address item on map
        private async void LabelButtonAddressClickable_Tapped(object sender, EventArgs e)
        {
            var ci = (ButtonEx)sender;

            var geocoder = new Geocoder();

            try
            {
                // The address text may span lines, so newlines become spaces to give the geocoder
                // a single-line query.
                var address = ci.Text.Replace("\n", " ");

                var positions = await geocoder.GetPositionsForAddressAsync(address);

                // Only the first geocoded match is used. Zero matches leads to an alert instead of
                // moving the map.
                if (positions.Count() > 0)
                {
                    Position position = positions.First();
                    
                    var mapSpan = _map.VisibleRegion;
                    // The current visible radius is kept, so the map pans to the found address
                    // without changing the zoom.
                    _map.MoveToRegion(MapSpan.FromCenterAndRadius(position, mapSpan.Radius), true);
                }

                else
                {
                    await DisplayAlert("Not found", "Geocoder returns no results", "Close");
                }
            }
            catch (Exception ex)
            {
                // Any geocoder failure is shown to the user as an alert with the exception
                // message, so nothing escapes the async void handler.
                await DisplayAlert("Not found", ex.Message, "Close");
            }
        }

        private void ButtonMapType_Clicked(object sender, EventArgs e)
        {
            // Each tap switches between Street and Hybrid, and the button turns aqua while Street
            // is active.
            isMapTypeStreetView = !isMapTypeStreetView;

            if (isMapTypeStreetView)
            {
                _map.MapType = MapType.Street;
                ((Button)sender).BackgroundColor = Color.Aqua;
            }
            else
            {
                _map.MapType = MapType.Hybrid;
                ((Button)sender).BackgroundColor = Color.Silver;
            }
        }

        private void Map_InfoWindowClicked(object sender, InfoWindowClickedEventArgs e)
        {
        }

        //---------------------------- tap on the map - add pin
        private void Map_MapClicked(object sender, MapClickedEventArgs e)
        {
            string pinLabelText = "";
            Color pinColor = Color.Black;

            // Every map tap creates a green, draggable pin labelled "House". That label is the
            // only thing the rest of the page uses to pick out boundary pins.
            pinLabelText = "House";
            pinColor = _pinHouseColor;

            Pin pin = new Pin
            {
                Label = pinLabelText,
                Icon = BitmapDescriptorFactory.DefaultMarker(pinColor),
                Position = e.Point,
                Type = PinType.Place,
                IsDraggable = true
            };

            _map.Pins.Add(pin);

            // Redrawing after each added pin keeps the outline current: the second pin produces a
            // line, and the third and later pins produce a polygon.
            Map_DrawBoundariesOnMap();
        }

        //--------------
        private void Map_RestorePinsFromMemory()
        {
            // Each stored boundary point becomes a draggable "House" pin, in stored order. If the
            // list is empty, only the location pin is shown later.
            foreach (var gbPin in PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_yard_boundary)
            {
                Pin pin = new Pin
                {
                    Label = "House",
                    Icon = BitmapDescriptorFactory.DefaultMarker(_pinHouseColor),
                    Position = new Position(gbPin.latitude, gbPin.longitude),
                    Type = PinType.Place,
                    IsDraggable = true
                };

                _map.Pins.Add(pin);
            }
        }
        //--------------
        protected void Map_SaveCurrentPinsToMemory()
        {
            // The stored list is emptied first and rebuilt from the current pins, so pins removed
            // on the map also disappear from memory.
            PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_yard_boundary.Clear();

            foreach (var pin in _map.Pins)
            {
                TelbeDex.PointOnMap pomItem = new TelbeDex.PointOnMap();

                pomItem.latitude = pin.Position.Latitude;
                pomItem.longitude = pin.Position.Longitude;
                pomItem.text = pin.Address;

                // Only pins labelled "House" are kept, which leaves the red address pin out of the
                // boundary list.
                if (pin.Label == "House")
                {
                    PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_yard_boundary.Add(pomItem);
                }


            }
        }
        //--------------
        private void Map_DrawBoundariesOnMap()
        {
            // Both shapes are detached and emptied before anything is drawn, so a single "House"
            // pin or none leaves the map with no outline.
            Map_ClearBoundaryOnMap();  // remove current polyline and polygon - will draw them at the and again

            //--- count points on map

            string pinLabelText = "House";

            int itemCount = 0;

            foreach (var pin in _map.Pins)
            {
                if (pin.Label == pinLabelText)
                    itemCount++;
            }


            //---- 
            if (itemCount == 2)
            {
                foreach (var pin in _map.Pins)
                {
                    if (pin.Label == pinLabelText)
                    {
                        homeBoundaryPolyline.Positions.Add(pin.Position);
                    }
                }
                _map.Polylines.Add(homeBoundaryPolyline);
            }
            else if (itemCount > 2)
            {
                List<ConvexHull.Point> points = new List<ConvexHull.Point>();

                foreach (var pin in _map.Pins)
                {
                    if (pin.Label == pinLabelText)
                    {
                        // Latitude goes into X and longitude into Y, and the reverse mapping below
                        // turns each returned point back into a Position the same way.
                        points.Add(new ConvexHull.Point(pin.Position.Latitude, pin.Position.Longitude));
                    }
                }

                var convexHull = ConvexHullAlgorithm.MakeConvexHull(points);

                foreach (var point in convexHull)
                {
                    homeBorndaryPolygon.Positions.Add(new Position(point.X, point.Y));
                }
                // The polygon is added only when the hull gives back at least three positions, so
                // a degenerate result draws nothing rather than a shape with no area.
                if (homeBorndaryPolygon.Positions.Count > 2)
                {
                    _map.Polygons.Add(homeBorndaryPolygon);
                }
            }
        }


        //--------------
        private void Map_ClearBoundaryOnMap()
        {
            // Every polyline and polygon on the map is cleared, not just this page's two, because
            // the page adds no other shapes.
            _map.Polylines.Clear();		// remove last polyline
            _map.Polygons.Clear();      // remove last polygon

            homeBoundaryPolyline.Positions.Clear();
            homeBorndaryPolygon.Positions.Clear();
        }

        //---------------------------- map long tap
        private void Map_MapLongClicked(object sender, MapLongClickedEventArgs e)
        {
        }


        //-------------------------------------------------------------------------
        private void ButtonMapRemovePins_Clicked(object sender, EventArgs e)
        {
            string pinLabelText = "";

            pinLabelText = "House";

            // The loop runs from the end of the pin list, so each tap removes the most recently
            // added "House" pin. The break limits it to one pin per tap, and the address pin is
            // never matched.
            for (int item_counter = _map.Pins.Count - 1; item_counter >= 0; item_counter--)
            {
                var item = _map.Pins[item_counter];
                if (item.Label == pinLabelText)
                {
                    _map.Pins.Remove(item);
                    break;
                }
            }

            // The outline is redrawn after a removal, so going from three pins to two turns the
            // polygon back into a line.
            Map_DrawBoundariesOnMap();
        }

        //-------------------------------------------------------------------------
        private async void ButtonPrevious_Clicked(object sender, EventArgs e)
        {
            var ci = (Button)sender;
            // The button stays disabled because the page is popped right after, and this also
            // blocks a second tap from popping twice.
            ci.IsEnabled = false;
            //--------------
            Map_SaveCurrentPinsToMemory();
            //-----------
            //---- get back to prev page
            await this.Navigation.PopAsync();
        }


        //-------------------------------------------------------------------------
        protected bool buttonNext_Process()
        {
            // Pins are saved before the boundary check, so the user's points are kept in memory
            // even when this returns false.
            Map_SaveCurrentPinsToMemory();


            TelbeDex.GbLandProperty prop = PhoneDataSingletonCustomer.Instance.editLandPropertyCopy;

            decimal new_job_yard_size = 0;


            // Fewer than three saved points means there is no area to compute; the method returns
            // false and leaves job_yard_size.value unchanged.
            if (prop.job_yard_boundary.Count > 2)
            {
                List<ConvexHull.Point> points = new List<ConvexHull.Point>();

                foreach (var pin in prop.job_yard_boundary)
                {
                    {
                        points.Add(new ConvexHull.Point(pin.latitude, pin.longitude));
                    }
                }

                // The area is computed from the hull of the saved points rather than from the
                // pins' tap order. This keeps it consistent with the polygon drawn on the map,
                // which uses the same hull.
                var convexHull = ConvexHullAlgorithm.MakeConvexHull(points);

                List<Com.Fenretix.LatLng> lalons = new List<Com.Fenretix.LatLng>();

                foreach (var point in convexHull)
                {
                    lalons.Add(new Com.Fenretix.LatLng(point.X, point.Y));
                }
                // ComputeConvexArea gives a value that SquareMetersToSquareFeet converts, and the
                // result is cast to decimal to fit job_yard_size.value.
                new_job_yard_size = (decimal)(Com.Fenretix.GeodeticCalculator.SquareMetersToSquareFeet(
                       Com.Fenretix.GeodeticCalculator.ComputeConvexArea(lalons)
                  ));

            }
            else
            {
                return false;
                // there is no boundary drawn

            }

            // The new size is written to the shared property only on success, so the next page
            // reads a value based on the current pins.
            PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_yard_size.value = new_job_yard_size;

            //-------------
            return true;
        }

        //-------
        protected async void _buttonNext_Clicked(object sender, EventArgs e)
        {
            var ci = (Button)sender;
            // Disabling the button first blocks repeated taps while the alert or the page push is
            // still awaiting.
            ci.IsEnabled = false;
            //----------------
            if (!buttonNext_Process())
            {
                // The button is re-enabled after the alert so the user can add pins and try again.
                await DisplayAlert("The House Boundry", "Please tap 3 or more to draw the boundry of the house", "Ok");
                ci.IsEnabled = true;
                return;
            }

            //-------

            //----- main page
            var page = new LocationInfoEditDetailsPage();

            // The button is re-enabled once the push finishes, so it works again when the user
            // navigates back to this page.
            await this.Navigation.PushAsync(page);

            ci.IsEnabled = true;
        }
        //----------------------------------------------        
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The layout and pins are rebuilt on each appearance, which picks up whatever boundary
            // is stored in editLandPropertyCopy at that moment.
            CreatePage();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            System.GC.Collect();
        }
    }
}
