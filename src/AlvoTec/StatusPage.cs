/*
 * Shows one service order's job status as a modal page: address, job type, progress, before and
 * after work photos, the team leader's photos and rating, a Close button and a cancel-order menu.
 * The constructor builds every view once and keeps the root layout in page_stackLayout without
 * showing it. Each OnAppearing calls CreatePage, which fetches the status for
 * _serviceOrderReference, fills the views, stores the status in _jobStatus and only then sets
 * Content. The caller must set _serviceOrderReference before the page appears. The cancel menu
 * reads the _jobStatus that CreatePage stored, and the back button, the Close button and a
 * successful cancel all pop the modal page.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs;
using TelbeDex.Forms;

namespace AlvoTec
{
    public class StatusPage : ContentPage
    {
        #region Private View
        TitleBar _titleBar;
        #endregion
        #region Public Var
        /// <summary>
        /// Set by the caller before the page appears; CreatePage passes it to
        /// GetGbJobStatusByServiceOrder on every appearance.
        /// </summary>
        public TelbeDex.GbServiceOrder _serviceOrderReference;
        /// <summary>
        /// Holds the last status CreatePage fetched and stays null until a fetch succeeds; the
        /// cancel menu reads its state and owner and sends it with the cancel request.
        /// </summary>
        public TelbeDex.GbJobStatus _jobStatus;
        #endregion
        #region Private UI
        Label labelAddress;
        Label labelJobType;
        Label labelWorkProgress;
        AldeTor.WebImageButton imageMowerBeforeWork1;
        AldeTor.WebImageButton imageMowerBeforeWork2;
        AldeTor.WebImageButton imageMowerAfterWork1;
        AldeTor.WebImageButton imageMowerAfterWork2;
        Label labelBeforeWork;
        Label labelAfterWork;
        Label labelProvider;
        AldeTor.WebImageButton imageProviderFace;
        AldeTor.WebImageButton imageProviderEquipment;
        AldeTor.WebImageButton imageProviderTruck;
        AldeTor.WebImageButton imageProviderTruckLicense;
        Label labelProviderMoreInfo;
        Xamarin.Forms.BoxView empty_Spacing;
        Button buttonClose;
        StackLayout page_stackLayout;
        #endregion
        #region Construct & Init
        /// <summary>
        /// Builds the whole view tree once but only stores it in page_stackLayout. Content stays
        /// unset until CreatePage receives a status, so a failed first fetch leaves the page blank.
        /// </summary>
        public StatusPage()
        {
            Title = "ZalmeRo";
            Icon = "Accounts.png";
            _titleBar = new TitleBar(this, TitleBar.BarBtnEnum.bbBackLeftRightRight);
            _titleBar.BarColor = Color.LimeGreen;
            _titleBar.Title = "Job Status";
            _titleBar.BtnBack.BackgroundColor = Color.Transparent;
            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so
            // the third path is the one with the Assets folder prefix.
            _titleBar.BtnBack.Source = Device.OnPlatform("ic_back.png", "ic_back.png", "Assets/Icon/back.png");
            _titleBar.BtnBack.Clicked += async (s, e) =>
            {
                // Uses PopModalAsync, so the page is expected to have been pushed with
                // PushModalAsync; the Close button pops the page the same way.
                await this.Navigation.PopModalAsync();
            };
            _titleBar.BtnLeft.BackgroundColor = Color.Transparent;
            _titleBar.BtnLeft.Source = Device.OnPlatform("icon.png", "icon.png", "Assets/Icon/Icon.png");
            _titleBar.BtnRightRight.BackgroundColor = Color.Transparent;
            _titleBar.BtnRightRight.Source = Device.OnPlatform("menu_3dots.png", "menu_3dots.png", "Assets/Icon/menu_3dots.png");
            // Uses _jobStatus, which is null until CreatePage loads a status; the button is shown
            // only once a status is loaded.
            _titleBar.BtnRightRight.Clicked += async (s, e) =>
            {
                // Accepted, OnTheWay and Started count as work in progress and block cancellation;
                // any other status goes on to the menu.
                if ((_jobStatus.job_current_status == TelbeDex.EnumJobStatusType.Accepted) || (_jobStatus.job_current_status == TelbeDex.EnumJobStatusType.OnTheWay) || (_jobStatus.job_current_status == TelbeDex.EnumJobStatusType.Started))
                {
                    await this.DisplayAlert("Cancel the order?", "Work in in progress, it can't be canceled.", "Ok");
                }
                else
                {
                    // The action sheet returns the text of the tapped button, so only the "Cancel
                    // Order" entry passes the check; "No" or anything else ends the handler.
                    string res = await this.DisplayActionSheet("", "No", null, "Cancel Order");
                    if (res == "Cancel Order")
                    {
                        // Only the account that placed the order may cancel: the status's
                        // customer_id must equal the logged-in customer's user_login.
                        if (_jobStatus.customer_id == PhoneDataSingletonCustomer.Instance.customer.user_login)
                        {
                            var answer = await this.DisplayAlert("Cancel the order?", "Are you sure to cancel the pending order? Scheduled work for today can't be canceled", "Yes", "No");
                            if (answer == true)
                            {
                                // Runs synchronously through .value on the UI thread, before the
                                // page is dismissed, so a refusal is told on this page.
                                var result = new TelbeDex.GbCustomerInterface().CancelJobSchedule(PhoneDataSingletonCustomer.Instance.customer.user_login, _jobStatus).value;
                                // A null result is reported as no connection. A non-empty
                                // localized error message is a refusal and is shown as it is. Only
                                // an empty message counts as success and closes the page.
                                if (result == null)
                                {
                                    await this.DisplayAlert("Network failure", "Please make connections to internet, and try again", "OK");
                                }
                                else if (result.error_message.GetLocaleString() != "")
                                {
                                    await this.DisplayAlert("Error", result.error_message.GetLocaleString(), "OK");
                                }
                                else
                                {
                                    await this.Navigation.PopModalAsync();
                                }
                            }
                        }
                        else
                        {
                            await this.DisplayAlert("Can't cancel", "The order was placed from another account, You can't cancel the order.", "Ok");
                        }
                    }
                }
            };

            // IOS extra padding at top
            if (Device.OS == TargetPlatform.iOS)
            {
                Padding = new Thickness(0, Device.OnPlatform(20, 0, 0), 0, 0);
            }
            ScrollView scroll = new ScrollView();
            StackLayout mainStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
            };
            scroll.Content = mainStack;

            // The "empty" text is a placeholder that CreatePage replaces whenever a status loads.
            labelAddress = new Label { Text = "empty", FontSize = 15, TextColor = Color.Black, BackgroundColor = Color.White, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(2, 5) };
            labelJobType = new Label { FontSize = 15, TextColor = Color.Black, BackgroundColor = Color.White, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(2, 5) };
            StackLayout serviceOrderStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                Margin = new Thickness(0, 5, 0, 0),
                Children = {	
                labelAddress,					
                labelJobType,
			}
            };
            mainStack.Children.Add(serviceOrderStack);

            // Keeps its "empty" placeholder when the status is Unknown, Inactive or Canceled,
            // because CreatePage writes progress only for other states.
            labelWorkProgress = new Label { Text = "empty", FontSize = 20, TextColor = Color.Black, BackgroundColor = Color.White, HorizontalOptions = LayoutOptions.Start, Margin = new Thickness(2, 5) };
            StackLayout labelWorkProcssLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Children = {
				    	labelWorkProgress,
			},
            };
            mainStack.Children.Add(labelWorkProcssLayout);

            // 2 Images of mower job before work
            int h_img = 80;
            int w_img = 150;
            // w_img sets both width and height, so each work photo is a 150 by 150 square; the
            // provider images below use h_img for both sides, giving 80 by 80. DefaultImage shows
            // until CreatePage sets ImageUrl.
            imageMowerBeforeWork1 = new AldeTor.WebImageButton { DefaultImage = Device.OnPlatform("lawn_left_before_icon.png", "lawn_left_before_icon.png", "Assets/Icon/lawn_left_before_icon.png"), WidthRequest = w_img, HeightRequest = w_img, HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(2, 2) };
            imageMowerBeforeWork2 = new AldeTor.WebImageButton { DefaultImage = Device.OnPlatform("lawn_right_before_icon.png", "lawn_right_before_icon.png", "Assets/Icon/lawn_right_before_icon.png"), WidthRequest = w_img, HeightRequest = w_img, HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(2, 2) };
            imageMowerAfterWork1 = new AldeTor.WebImageButton { DefaultImage = Device.OnPlatform("yard_icon.png", "yard_icon.png", "Assets/Icon/yard_icon.png"), WidthRequest = w_img, HeightRequest = w_img, HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(2, 2) };
            imageMowerAfterWork2 = new AldeTor.WebImageButton { DefaultImage = Device.OnPlatform("yard_icon.png", "yard_icon.png", "Assets/Icon/yard_icon.png"), WidthRequest = w_img, HeightRequest = w_img, HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(2, 2) };

            labelBeforeWork = new Label { Text = "    Before", FontSize = 10, TextColor = Color.Gray, BackgroundColor = Color.White };
            mainStack.Children.Add(labelBeforeWork);
            StackLayout beforWorkStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Children = {
                    imageMowerBeforeWork1,
                    imageMowerBeforeWork2
			    },
            };
            mainStack.Children.Add(beforWorkStack);

            labelAfterWork = new Label { Text = "    After", FontSize = 10, TextColor = Color.Gray, BackgroundColor = Color.White };
            mainStack.Children.Add(labelAfterWork);
            StackLayout afterWorkStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Children = {
                        imageMowerAfterWork1,
                        imageMowerAfterWork2
			    },
            };
            mainStack.Children.Add(afterWorkStack);

            // 4 Images of service provider
            labelProvider = new Label { Text = "    Provider", FontSize = 10, TextColor = Color.Gray, BackgroundColor = Color.White };
            mainStack.Children.Add(labelProvider);

            imageProviderFace = new AldeTor.WebImageButton { DefaultImage = Device.OnPlatform("face_icon.png", "face_icon.png", "Assets/Icon/face_icon.png"), WidthRequest = h_img, HeightRequest = h_img, HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(1, 1) };
            imageProviderEquipment = new AldeTor.WebImageButton { DefaultImage = Device.OnPlatform("lawn_mower_icon.png", "lawn_mower_icon.png", "Assets/Icon/lawn_mower_icon.png"), WidthRequest = h_img, HeightRequest = h_img, HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(1, 1) };
            imageProviderTruck = new AldeTor.WebImageButton { DefaultImage = Device.OnPlatform("truck_icon.png", "truck_icon.png", "Assets/Icon/truck_icon.png"), WidthRequest = h_img, HeightRequest = h_img, HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(2, 2) };
            imageProviderTruckLicense = new AldeTor.WebImageButton { DefaultImage = Device.OnPlatform("license_plate_icon.png", "license_plate_icon.png", "Assets/Icon/license_plate_icon.png"), WidthRequest = h_img, HeightRequest = h_img, HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(2, 2) };
            StackLayout providerStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Children = {
                    imageProviderFace,
                    imageProviderEquipment,
                    imageProviderTruck,
                    imageProviderTruckLicense,
			    },
            };
            mainStack.Children.Add(providerStack);
            // Replaced by "Rating x.x" once a provider loads; otherwise it keeps the "More Info"
            // text.
            labelProviderMoreInfo = new Label { Text = "More Info", FontSize = 15, TextColor = Color.Gray, BackgroundColor = Color.White, Margin = new Thickness(10, 0) };
            mainStack.Children.Add(labelProviderMoreInfo);
            // Close bottom button
            empty_Spacing = new BoxView
            {
                BackgroundColor = Color.Red,
                HeightRequest = 0,
                WidthRequest = 600,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            buttonClose = new Button
            {
                Text = "Close",
                FontSize = 15,
                TextColor = Color.Black,
                BackgroundColor = Color.Silver,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderColor = Xamarin.Forms.Color.Transparent,
                BorderRadius = 20,
                BorderWidth = 10,
            };
            buttonClose.Clicked += this.ButtonClose_Clicked;
            StackLayout buttonStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = {
                    buttonClose,
                                }
            };


            // The title bar and the Close button sit outside the ScrollView, so only the middle
            // content scrolls and both stay fixed on screen.
            StackLayout stack = new StackLayout
            {
                BackgroundColor = Color.White,
                Children = {
				    _titleBar,
					scroll,
					empty_Spacing,
					buttonStack,
				}
            };

            // Stored instead of assigned to Content, so CreatePage decides when the page becomes
            // visible.
            page_stackLayout = stack;
        }
        #endregion
        #region Creation
        /// <summary>
        /// Fetches the job status and fills the labels and images. It runs on every appearance, so
        /// views keep values from an earlier run unless this run overwrites them.
        /// </summary>
        void CreatePage()
        {
            var gb_if = new TelbeDex.GbCustomerInterface();
            var jobResult = gb_if.GetGbJobStatusByServiceOrder(_serviceOrderReference);

            // Without a status, Content is never assigned and the page shows nothing; a page
            // already shown keeps the status its content was built from.
            if (jobResult.value == null)
            {
                return;
            }
            _jobStatus = jobResult.value;
            // Underscores in the stored address become spaces, e.g. "a_b_c" shows as "a b c".
            labelAddress.Text = _jobStatus.landPropertySafeAddress.Replace("_", " ");
            labelJobType.Text = _jobStatus.jobServiceType.ToString();

            // Progress and provider details are filled only for states other than Unknown,
            // Inactive and Canceled.
            if (_jobStatus.job_current_status != TelbeDex.EnumJobStatusType.Unknown &&
                 _jobStatus.job_current_status != TelbeDex.EnumJobStatusType.Inactive &&
                 _jobStatus.job_current_status != TelbeDex.EnumJobStatusType.Canceled)
            {
                // Status name, then month/day/four-digit year and a 12-hour time with the AM/PM
                // designator joined to it. For example, a Started status at 3:05 in the afternoon
                // ends in "3:05PM".
                string work_progress_text = _jobStatus.job_current_status.ToString() + " " + _jobStatus.job_current_status_time.ToString("MM/dd/yyyy h:mmtt");
                labelWorkProgress.Text = work_progress_text;
                // With an empty provider_id no provider lookup runs, and the provider images, work
                // photos and rating text are left as they were.
                if (_jobStatus.team_leader.provider_id != "")
                {
                    var spResult = gb_if.GetGbProviderById(_jobStatus.team_leader.provider_id);
                    TelbeDex.GbProvider gp = spResult.value;
                    imageProviderFace.ImageUrl = gb_if.CreateFullImageUri(gp.face_image_link);
                    imageProviderTruck.ImageUrl = gb_if.CreateFullImageUri(gp.truck_image_link);
                    imageProviderTruckLicense.ImageUrl = gb_if.CreateFullImageUri(gp.truck_license_plate_image_link);
                    // Mowing_X and Lawn_Mowing share the Lawn_Mowing equipment photo; service
                    // types not listed here leave the equipment image unchanged.
                    if ((_jobStatus.jobServiceType == TelbeDex.EnumJobServiceType.Mowing_X) || (_jobStatus.jobServiceType == TelbeDex.EnumJobServiceType.Lawn_Mowing))
                    {
                        imageProviderEquipment.ImageUrl = gb_if.CreateFullImageUri(gp.GetJobTypeQualified(TelbeDex.EnumJobServiceType.Lawn_Mowing).equipment_image_link);
                    }
                    else if (_jobStatus.jobServiceType == TelbeDex.EnumJobServiceType.Leaf_Blowing)
                    {
                        imageProviderEquipment.ImageUrl = gb_if.CreateFullImageUri(gp.GetJobTypeQualified(TelbeDex.EnumJobServiceType.Leaf_Blowing).equipment_image_link);
                    }
                    else if (_jobStatus.jobServiceType == TelbeDex.EnumJobServiceType.Snow_Plowing)
                    {
                        imageProviderEquipment.ImageUrl = gb_if.CreateFullImageUri(gp.GetJobTypeQualified(TelbeDex.EnumJobServiceType.Snow_Plowing).equipment_image_link);
                    }
                    else if (_jobStatus.jobServiceType == TelbeDex.EnumJobServiceType.Driveway_Coating)
                    {
                        imageProviderEquipment.ImageUrl = gb_if.CreateFullImageUri(gp.GetJobTypeQualified(TelbeDex.EnumJobServiceType.Driveway_Coating).equipment_image_link);
                    }
                    // Only the first two before links and the first two after links are shown;
                    // with fewer links the matching buttons keep their previous image.
                    if (_jobStatus.team_leader.job_before_image_link_list_remote.Count > 0)
                    {
                        imageMowerBeforeWork1.ImageUrl = gb_if.CreateFullImageUri(_jobStatus.team_leader.job_before_image_link_list_remote[0]);
                    }
                    if (_jobStatus.team_leader.job_before_image_link_list_remote.Count > 1)
                    {
                        imageMowerBeforeWork2.ImageUrl = gb_if.CreateFullImageUri(_jobStatus.team_leader.job_before_image_link_list_remote[1]);
                    }
                    if (_jobStatus.team_leader.job_after_image_link_list_remote.Count > 0)
                    {
                        // Clearing to an empty string first makes the next assignment a change
                        // even when the URL equals the one already set.
                        imageMowerAfterWork1.ImageUrl = "";
                        imageMowerAfterWork1.ImageUrl = gb_if.CreateFullImageUri(_jobStatus.team_leader.job_after_image_link_list_remote[0]);
                    }
                    if (_jobStatus.team_leader.job_after_image_link_list_remote.Count > 1)
                    {
                        imageMowerAfterWork2.ImageUrl = "";
                        imageMowerAfterWork2.ImageUrl = gb_if.CreateFullImageUri(_jobStatus.team_leader.job_after_image_link_list_remote[1]);
                    }
                    // The rating is formatted with one decimal place, so a rating of 4 shows as
                    // "Rating 4.0".
                    labelProviderMoreInfo.Text = "Rating " + gp.GetJobTypeQualified(_jobStatus.jobServiceType).jobTypeWorkRating.ToString("0.0");
                }
            }


            // Reached for every loaded status, including the Unknown, Inactive and Canceled states
            // that skip the detail section.
            Content = page_stackLayout;
        }
        #endregion
        #region ScreenControl
        async void ButtonClose_Clicked(object sender, EventArgs e)
        {
            ((Button)sender).IsEnabled = false;
            await this.Navigation.PopModalAsync();
        }
        void ButtonLastServiceDate_Clicked(object sender, EventArgs e)
        {
        }
        void CheckBoxPayInFull_CheckedChanged(object sender, XLabs.EventArgs<bool> e)
        {
        }
        async void ButtonCancel_Clicked(object sender, EventArgs e)
        {
            ((Button)sender).IsEnabled = false;
            await this.Navigation.PopModalAsync();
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
        #endregion
        #region GUI Helper
        /// <summary>
        /// Builds one row with the name on the left in black and the cost on the right in gray,
        /// both in 22-point text.
        /// </summary>
        private StackLayout Create_Cost_StackLayout(string name, string cost)
        {
            Label label = (new Label { Text = name, FontSize = 22, TextColor = Color.Black, BackgroundColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand, Margin = new Thickness(2, 5) });
            Label cost_label = (new Label { Text = cost, FontSize = 22, TextColor = Color.Gray, BackgroundColor = Color.White, HorizontalOptions = LayoutOptions.EndAndExpand, Margin = new Thickness(2, 5) });
            StackLayout subStack = (new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Margin = new Thickness(4, 3),
                Children = {	
                        label,
				    	cost_label,
			    },
            });
            return subStack;
        }

        #endregion
        #region Override Method

        /// <summary>
        /// Returning false does not consume the back press, so the platform's default back
        /// navigation still runs.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            return false;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs the fetch on every appearance, so coming back to this page reloads the current
            // status.
            CreatePage();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            System.GC.Collect();
        }
        #endregion

    }
}
