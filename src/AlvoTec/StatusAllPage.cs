/*
 * Builds a modal page listing the signed-in customer's jobs, with each job's status, before and
 * after photos and provider pictures. The constructor sets up only the title bar, its back button
 * and the iOS top padding. CreatePage rebuilds the whole page from scratch each time OnAppearing
 * runs, and replaces Content. CreatePage fetches the customer's job status group, then, for each
 * job in an active status, fetches the team leader's provider record and swaps placeholder images
 * for remote image URLs. The back button, the Close button and the cancel handler all pop the
 * modal page.
 */
using System;
using Xamarin.Forms;
using TelbeDex;
using TelbeDex.Forms;
using AldeTor;
using Com.Fenretix;
using XLabs;


namespace AlvoTec
{
	/// <summary>
	/// Page shown modally: every exit path here leaves through Navigation.PopModalAsync, so it must
	/// be pushed with PushModalAsync.
	/// </summary>
	public class StatusAllPage : ContentPage
	{
		/// <summary>
		/// Created once in the constructor and reused: CreatePage adds this same title bar into a
		/// new frame on each rebuild.
		/// </summary>
		private TitleBar _titleBar;

		public bool _imageCached = false;
		public StatusAllPage()
		{
			Title = "ZalmeRo";
			Icon = "Accounts.png";

			// The back button is the only title bar button given a click handler here, and it
			// closes the modal page.
			this._titleBar = new TitleBar(this, TitleBar.BarBtnEnum.bbBackLeftRightRight);
			this._titleBar.BarColor = Xamarin.Forms.Color.LimeGreen;
			this._titleBar.Title = "Job Status";
			this._titleBar.BtnBack.BackgroundColor = Xamarin.Forms.Color.Transparent;
			// Device.OnPlatform takes iOS, Android and Windows Phone values in that order, so only
			// the Windows build loads the icon from an Assets path.
			this._titleBar.BtnBack.Source = Xamarin.Forms.Device.OnPlatform<string>("ic_back.png", "ic_back.png", "Assets/Icon/back.png");
			this._titleBar.BtnBack.Clicked += async (s, e) =>
			{
				await this.Navigation.PopModalAsync();
			};
			this._titleBar.BtnLeft.BackgroundColor = Xamarin.Forms.Color.Transparent;
			this._titleBar.BtnLeft.Source = Xamarin.Forms.Device.OnPlatform<string>("icon.png", "icon.png", "Assets/Icon/Icon.png");

			// Shifts content 20 units down on iOS so the title bar sits below the status bar.
			// Inside this check OnPlatform always yields its iOS value of 20.
			if (Xamarin.Forms.Device.OS == TargetPlatform.iOS) { this.Padding = new Thickness(0, Xamarin.Forms.Device.OnPlatform(20, 0, 0), 0, 0); }

		}

        /// <summary>
        /// Called synchronously from OnAppearing, so every service call below runs on the UI thread
        /// while the page is built. It makes one call for the job list plus one provider lookup for
        /// each active job that has a team leader.
        /// </summary>
        void CreatePage()
		{
            GbCustomerInterface _gbCustomerInterface = new GbCustomerInterface();
            // Depends on PhoneDataSingletonCustomer.Instance.customer already holding the
            // signed-in customer before this page appears.
            var resultJsonDeserialized = (_gbCustomerInterface.GetJobStatusListByCustomerId(PhoneDataSingletonCustomer.Instance.customer.user_login));
            GbJobStatusGroup gbJobStatusGroup = resultJsonDeserialized.value;
            HttpPostErrorCode error_code = resultJsonDeserialized.error_code;
            // A failed fetch is told, and the page shows no jobs, only its Close button.
            if (error_code != HttpPostErrorCode.Success)
            {
                // The alert is not awaited, so the empty page is built and shown while the alert
                // is still open.
                DisplayAlert("Network failure", "Please make connections to internet, and try again", "OK");
                // The loop below reads jobStatusList.Count, so a newly constructed group must hold
                // a non-null list for the failure path to work.
                gbJobStatusGroup = new GbJobStatusGroup();
            }

            ScrollView outerLayout = new ScrollView();

            StackLayout contentList = new StackLayout() { Spacing = 0 };
            contentList.BackgroundColor = Color.White;
            outerLayout.Content = contentList;


            // Each job adds its address and service-type rows, then either the full status and
            // photo section or a single orange status row. Null entries add nothing.
            for (int i = 0; i < gbJobStatusGroup.jobStatusList.Count; i++)
            {
                GbJobStatus s = gbJobStatusGroup.jobStatusList[i];


                //Address
                if (s != null)
                {
                    Thickness m = new Thickness(50, 5);
                    // Underscores in the stored address are shown as spaces, so "12_Main_St"
                    // displays as "12 Main St".
                    Label labelFromAddress = new Label { Text = s.landPropertySafeAddress.Replace("_", " "), FontSize = 15, TextColor = Color.Black };
                    labelFromAddress.BackgroundColor = Color.White;
                    labelFromAddress.HorizontalOptions = LayoutOptions.FillAndExpand;
                    labelFromAddress.Margin = new Thickness(2, 5);

                    //Service type
                    Label labelFromHaulOperation = new Label { Text = s.jobServiceType.ToString(), FontSize = 15, TextColor = Color.Black };
                    labelFromHaulOperation.BackgroundColor = Color.White;
                    labelFromHaulOperation.HorizontalOptions = LayoutOptions.FillAndExpand;
                    labelFromHaulOperation.Margin = new Thickness(2, 5);

                    StackLayout SLabelsFrom = new StackLayout() { Orientation = StackOrientation.Vertical };
                    SLabelsFrom.BackgroundColor = Color.White;
                    SLabelsFrom.Margin = new Thickness(0, 5, 0, 0);
                    SLabelsFrom.Children.Add(labelFromAddress);
                    SLabelsFrom.Children.Add(labelFromHaulOperation);
                    contentList.Children.Add(SLabelsFrom);

                    //Status and time
                    if ((s.job_current_status != EnumJobStatusType.Unknown) && (s.job_current_status != EnumJobStatusType.Inactive) && (s.job_current_status != EnumJobStatusType.Canceled))
                    {
                        // Joins the status name with its local time in "MM/dd/yyyy h:mmtt" format.
                        // The AM/PM marker has no space before it, so a time shows as "2:30PM".
                        string jsd = s.job_current_status + " " + s.job_current_status_time.ToLocalTime().ToString("MM/dd/yyyy h:mmtt");
                        Label labelDateFrom = new Label { Text = jsd, FontSize = 20, TextColor = Color.Black };
                        labelDateFrom.BackgroundColor = Color.White;
                        labelDateFrom.HorizontalOptions = LayoutOptions.Start;
                        labelDateFrom.Margin = new Thickness(2, 5);
                        StackLayout sLabelDateFrom = new StackLayout() { Orientation = StackOrientation.Horizontal };
                        sLabelDateFrom.BackgroundColor = Color.White;
                        sLabelDateFrom.Children.Add(labelDateFrom);
                        contentList.Children.Add(sLabelDateFrom);

                        // The four provider thumbnails are 80 units square and the four before and
                        // after photos are 150 units square.
                        int height = 80;
                        int sizeOfPicture = 150;

                        // Each photo button starts with a bundled placeholder as DefaultImage.
                        // ImageUrl is set only later, after the provider lookup succeeds.
                        WebImageButton before0 = new WebImageButton { DefaultImage = Xamarin.Forms.Device.OnPlatform<string>("lawn_left_before_icon.png", "lawn_left_before_icon.png", "Assets/Icon/lawn_left_before_icon.png"), WidthRequest = sizeOfPicture, HeightRequest = sizeOfPicture, HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(2, 2) };
                        WebImageButton before1 = new WebImageButton { DefaultImage = Xamarin.Forms.Device.OnPlatform<string>("lawn_right_before_icon.png", "lawn_right_before_icon.png", "Assets/Icon/lawn_right_before_icon.png"), WidthRequest = sizeOfPicture, HeightRequest = sizeOfPicture, HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(2, 2) };
                        WebImageButton after0 = new WebImageButton { DefaultImage = Xamarin.Forms.Device.OnPlatform<string>("yard_icon.png", "yard_icon.png", "Assets/Icon/yard_icon.png"), WidthRequest = sizeOfPicture, HeightRequest = sizeOfPicture, HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(2, 2) };
                        WebImageButton after1 = new WebImageButton { DefaultImage = Xamarin.Forms.Device.OnPlatform<string>("yard_icon.png", "yard_icon.png", "Assets/Icon/yard_icon.png"), WidthRequest = sizeOfPicture, HeightRequest = sizeOfPicture, HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(2, 2) };

                        Label labelBefore = new Label { Text = "    Before", FontSize = 10, TextColor = Color.Gray };
                        labelBefore.BackgroundColor = Color.White;
                        contentList.Children.Add(labelBefore);


                        // Before and after photos sit two to a row, and each row goes directly
                        // under its gray caption.
                        StackLayout imagesBefore = new StackLayout() { Orientation = StackOrientation.Horizontal };
                        imagesBefore.BackgroundColor = Color.White;
                        imagesBefore.Children.Add(before0);
                        imagesBefore.Children.Add(before1);
                        StackLayout imagesBeforeList = imagesBefore;
                        contentList.Children.Add(imagesBeforeList);

                        Label labelAfter = new Label { Text = "    After", FontSize = 10, TextColor = Color.Gray };
                        labelAfter.BackgroundColor = Color.White;
                        contentList.Children.Add(labelAfter);

                        StackLayout imagesAfter = new StackLayout() { Orientation = StackOrientation.Horizontal };
                        imagesAfter.BackgroundColor = Color.White;
                        imagesAfter.Children.Add(after0);
                        imagesAfter.Children.Add(after1);
                        StackLayout imagesAfterList = imagesAfter;
                        contentList.Children.Add(imagesAfterList);

                        Label labelPhoto = new Label { Text = "    Provider", FontSize = 10, TextColor = Color.Gray };
                        labelPhoto.BackgroundColor = Color.White;
                        contentList.Children.Add(labelPhoto);


                        WebImageButton picProvider0 = new WebImageButton { DefaultImage = Xamarin.Forms.Device.OnPlatform<string>("face_icon.png", "face_icon.png", "Assets/Icon/face_icon.png"), WidthRequest = height, HeightRequest = height, HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(1, 1) };
                        WebImageButton picProvider1 = new WebImageButton { DefaultImage = Xamarin.Forms.Device.OnPlatform<string>("lawn_mower_icon.png", "lawn_mower_icon.png", "Assets/Icon/lawn_mower_icon.png"), WidthRequest = height, HeightRequest = height, HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(1, 1) };
                        WebImageButton picProvider2 = new WebImageButton { DefaultImage = Xamarin.Forms.Device.OnPlatform<string>("truck_icon.png", "truck_icon.png", "Assets/Icon/truck_icon.png"), WidthRequest = height, HeightRequest = height, HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(2, 2) };
                        WebImageButton picProvider3 = new WebImageButton { DefaultImage = Xamarin.Forms.Device.OnPlatform<string>("license_plate_icon.png", "license_plate_icon.png", "Assets/Icon/license_plate_icon.png"), WidthRequest = height, HeightRequest = height, HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(2, 2) };

                        StackLayout images = new StackLayout() { Orientation = StackOrientation.Horizontal };
                        images.BackgroundColor = Color.White;
                        images.Children.Add(picProvider0);
                        images.Children.Add(picProvider1);
                        images.Children.Add(picProvider2);
                        images.Children.Add(picProvider3);
                        StackLayout imagesList = images;
                        contentList.Children.Add(imagesList);

                        // Placeholder text that becomes the provider's rating once the lookup
                        // succeeds.
                        Label labelProvider = new Label { Text = "More Info", FontSize = 15, TextColor = Color.Gray };
                        labelProvider.BackgroundColor = Color.White;
                        labelProvider.Margin = new Thickness(10, 0);
                        contentList.Children.Add(labelProvider);

                        //START THE PROVIDER LOAD
                        contentList.Children.Add(FormsSystemTools.CreateSeperatorInFormViewVertical(5));

                        // An empty provider_id means no team leader is attached, so the job keeps
                        // all its placeholders and "More Info".
                        if (s.team_leader.provider_id != "")
                        {
                            var result2 = (_gbCustomerInterface.GetGbProviderById(s.team_leader.provider_id));
                            error_code = result2.error_code;

                            GbProvider gbProvider = result2.value;
                            // Without the provider, this job keeps its default pictures and "More Info".
                            if (error_code != HttpPostErrorCode.Success) continue;

                            // Face, truck and licence plate pictures come straight from the
                            // provider record. The second thumbnail depends on the job's service
                            // type below.
                            picProvider0.ImageUrl = _gbCustomerInterface.CreateFullImageUri(gbProvider.face_image_link);
                            picProvider2.ImageUrl = _gbCustomerInterface.CreateFullImageUri(gbProvider.truck_image_link);
                            picProvider3.ImageUrl = _gbCustomerInterface.CreateFullImageUri(gbProvider.truck_license_plate_image_link);

                            // Mowing_X and Lawn_Mowing both show the provider's Lawn_Mowing
                            // equipment picture. Service types not listed in this chain keep the
                            // lawn mower placeholder.
                            if ((s.jobServiceType == EnumJobServiceType.Mowing_X) || (s.jobServiceType == EnumJobServiceType.Lawn_Mowing))
                            {
                                picProvider1.ImageUrl =  _gbCustomerInterface.CreateFullImageUri(gbProvider.GetJobTypeQualified(EnumJobServiceType.Lawn_Mowing).equipment_image_link);
                            }
                            else
                            if (s.jobServiceType == EnumJobServiceType.Leaf_Blowing)
                            {
                                picProvider1.ImageUrl =  _gbCustomerInterface.CreateFullImageUri(gbProvider.GetJobTypeQualified(EnumJobServiceType.Leaf_Blowing).equipment_image_link);
                            }
                            else
                            if (s.jobServiceType == EnumJobServiceType.Snow_Plowing)
                            {
                                picProvider1.ImageUrl =  _gbCustomerInterface.CreateFullImageUri(gbProvider.GetJobTypeQualified(EnumJobServiceType.Snow_Plowing).equipment_image_link);
                            }
                            else
                            if (s.jobServiceType == EnumJobServiceType.Driveway_Coating)
                            {
                                picProvider1.ImageUrl =  _gbCustomerInterface.CreateFullImageUri(gbProvider.GetJobTypeQualified(EnumJobServiceType.Driveway_Coating).equipment_image_link);
                            }

                            // Only the first two before links and the first two after links are
                            // shown, and any others are ignored. If a list has fewer than two
                            // links, the unused slots keep their placeholders.
                            if (s.team_leader.job_before_image_link_list_remote.Count > 0)
                            {
                                before0.ImageUrl = _gbCustomerInterface.CreateFullImageUri(s.team_leader.job_before_image_link_list_remote[0]);
                            }
                            if (s.team_leader.job_before_image_link_list_remote.Count > 1)
                            {
                                before1.ImageUrl = _gbCustomerInterface.CreateFullImageUri(s.team_leader.job_before_image_link_list_remote[1]);
                            }
                            if (s.team_leader.job_after_image_link_list_remote.Count > 0)
                            {
                                after0.ImageUrl = "";
                                after0.ImageUrl = _gbCustomerInterface.CreateFullImageUri(s.team_leader.job_after_image_link_list_remote[0]);
                            }
                            if (s.team_leader.job_after_image_link_list_remote.Count > 1)
                            {
                                after1.ImageUrl = "";
                                after1.ImageUrl = _gbCustomerInterface.CreateFullImageUri(s.team_leader.job_after_image_link_list_remote[1]);
                            }

                            // The rating is taken from the qualification that matches the job's
                            // own service type and shown with one decimal place, so a rating of 4
                            // reads "Rating 4.0".
                            labelProvider.Text = "Rating " + gbProvider.GetJobTypeQualified(s.jobServiceType).jobTypeWorkRating.ToString("0.0");
                        }
                    }
                    else
                    {
                        // Unknown, Inactive and Canceled jobs show only their status name, full
                        // width on an orange background, with no time and no photos.
                        Label labelDateFrom = new Label { Text = s.job_current_status.ToString(), FontSize = 20, TextColor = Color.Black };
                        labelDateFrom.BackgroundColor = Color.Orange;
                        labelDateFrom.HorizontalOptions = LayoutOptions.FillAndExpand;
                        labelDateFrom.Margin = new Thickness(2, 5);
                        StackLayout sLabelDateFrom = new StackLayout() { Orientation = StackOrientation.Horizontal };
                        sLabelDateFrom.BackgroundColor = Color.White;
                        sLabelDateFrom.Children.Add(labelDateFrom);
                        contentList.Children.Add(sLabelDateFrom);
                    }
                }

            }

            // Has zero height, so it adds no visible band between the scrolling list and the Close
            // row.
            BoxView boxView = new BoxView()
            {
                BackgroundColor = Color.Red,
                HeightRequest = 0, WidthRequest = 600,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };


            // The Close button sits outside the ScrollView, so it stays reachable however long the
            // job list grows.
            var buttonClose = new Button { Text = "Close", FontSize = 15, TextColor = Color.Black };
            buttonClose.BackgroundColor = Color.Silver;
            buttonClose.HorizontalOptions = LayoutOptions.FillAndExpand;
            buttonClose.Clicked += ButtonClose_Clicked;

            var stackButtons = new StackLayout() { Orientation = StackOrientation.Horizontal };
            stackButtons.BackgroundColor = Color.White;
            stackButtons.Children.Add(buttonClose);

            // Stacked top to bottom: title bar, scrolling job list, the zero-height box, then the
            // Close row.
            StackLayout pageFrame = new StackLayout();
            pageFrame.BackgroundColor = Color.White;
            pageFrame.Children.Add(_titleBar);
            pageFrame.Children.Add(outerLayout);
            pageFrame.Children.Add(boxView);
            pageFrame.Children.Add(stackButtons);

            // Build the page.
            this.Content = pageFrame;

        }

        /// <summary>
        /// Disables the tapped button before popping, so further taps during the pop do not start a
        /// second PopModalAsync.
        /// </summary>
        async void ButtonClose_Clicked(object sender, EventArgs e)
        {
            ((Button)sender).IsEnabled = false;

            await Navigation.PopModalAsync();
        }

        void ButtonLastServiceDate_Clicked(object sender, EventArgs e)
        {
        }
        void CheckBoxPayInFull_CheckedChanged(object sender, XLabs.EventArgs<bool> e)
        {
        }
        /// <summary>
        /// Same disable-then-pop behaviour as ButtonClose_Clicked.
        /// </summary>
        async void ButtonCancel_Clicked(object sender, EventArgs e)
        {
            ((Button)sender).IsEnabled = false;
            await Navigation.PopModalAsync();
        }
        void CheckBoxSmartWeeks_CheckedChanged(object sender, XLabs.EventArgs<bool> e)
        {
        }
        void CheckBoxEvery2Weeks_CheckedChanged(object sender, XLabs.EventArgs<bool> e)
        {
        }
        void CheckBoxEveryWeek_CheckedChanged(object sender, XLabs.EventArgs<bool> e)
        {
        }
        void CheckBoxWithinWeek_CheckedChanged(object sender, XLabs.EventArgs<bool> e)
        {
        }

        void CheckBoxForToday_CheckedChanged(object sender, XLabs.EventArgs<bool> e)
        {
        }
        /// <summary>
        /// Builds one horizontal row with the name at 22 points in black on the left, pushed by
        /// StartAndExpand, and the cost in gray on the right, pushed by EndAndExpand.
        /// </summary>
        StackLayout Create_Cost_StackLayout(string name, string cost)
        {
            Label nameToCost = new Label { Text = name, FontSize = 22, TextColor = Color.Black };
            nameToCost.BackgroundColor = Color.White;
            nameToCost.HorizontalOptions = LayoutOptions.StartAndExpand;
            nameToCost.Margin = new Thickness(2, 5);

            Label cost1 = new Label { Text = cost, FontSize = 22, TextColor = Color.Gray };
            cost1.BackgroundColor = Color.White;
            cost1.HorizontalOptions = LayoutOptions.EndAndExpand;
            cost1.Margin = new Thickness(2, 5);

            StackLayout s0 = new StackLayout() { Orientation = StackOrientation.Horizontal };
            s0.BackgroundColor = Color.White;
            s0.Margin = new Thickness(4, 3);
            s0.Children.Add(nameToCost);
            s0.Children.Add(cost1);
            return s0;
        }
        /// <summary>
        /// Returning false leaves the hardware back press to the default Xamarin.Forms handling.
        /// The result of the base call is ignored.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            return false;
        }

        /// <summary>
        /// Runs CreatePage every time the page appears, so coming back to this page fetches the
        /// jobs again and rebuilds every view.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            CreatePage();
        }

        /// <summary>
        /// Forces a garbage collection when the page leaves the screen. The views from the last
        /// build stay referenced through Content until the next rebuild replaces them.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            GC.Collect();
            return;
        }
    }
}
