/*
 * Shows a modal page of before-and-after image pairs from the neighbor and friend jobs held in the
 * shared customer singleton. The constructor builds the title bar, a scrolling list and a close
 * button, but the page content is only assigned when the page appears. On each appearance,
 * CreatePage fills the list once, keeping only jobs whose service type matches the public
 * selection field. The back button and Close both pop the modal.
 */
using System;
using Xamarin.Forms;
using TelbeDex;
using TelbeDex.Forms;
using AldeTor;
using Xamarin.Forms.GoogleMaps;

namespace AlvoTec
{
	public class NeighborWorkPage : ContentPage
	{
		TitleBar _titleBar;

		Button _buttonClose;

		StackLayout content_list_stackLayout;

		/// <summary>
		/// Must be set before the page appears, because CreatePage reads it to filter jobs and jobs
		/// of any other type are skipped.
		/// </summary>
		public EnumJobServiceType _jobServiceTypeSlected;

		StackLayout _page_stackLayout;

		/// <summary>
		/// Stops rows from being added again when the page reappears. It is set only when the job
		/// list is non-empty, so an empty list is checked again on the next appearance.
		/// </summary>
		bool _isNeighborFriendLoaded;
		GbCustomerInterface customerInter = new GbCustomerInterface ();
		public NeighborWorkPage()
		{
			this.Title = "ZalmeRo";
			this.Icon = "Accounts.png";

			_titleBar = new TitleBar (this, TitleBar.BarBtnEnum.bbBackLeftRightRight);
			_titleBar.BarColor = Color.LimeGreen;
			_titleBar.Title = "Before and After on Neighbor's and Friend's";
			_titleBar.BtnBack.BackgroundColor = Color.Transparent;
			_titleBar.BtnBack.Source = Device.OnPlatform ("ic_back.png", "ic_back.png", "Assets/Icon/back.png");
			_titleBar.BtnBack.Clicked += async (object s, EventArgs e) => {
				await Navigation.PopModalAsync ();
			};
			_titleBar.BtnLeft.BackgroundColor = Color.Transparent;
			_titleBar.BtnLeft.Source = Device.OnPlatform ("icon.png", "icon.png", "Assets/Icon/Icon.png");

			if (Device.OS == TargetPlatform.iOS)
				Padding = new Thickness (0, Device.OnPlatform (20, 0, 0), 0, 0);

			_buttonClose = new Button{ Text = "Close",BackgroundColor = Color.SkyBlue, FontSize = 25, TextColor = Color.White,HorizontalOptions = LayoutOptions.FillAndExpand};
			_buttonClose.Clicked += ButtonClose_Clicked;

			content_list_stackLayout = new StackLayout{ Orientation = StackOrientation.Vertical, BackgroundColor = Color.White, Spacing = 0 };
			ScrollView yardItemScrollView = new ScrollView{ Content = content_list_stackLayout, Orientation = ScrollOrientation.Vertical };
			_page_stackLayout = new StackLayout{BackgroundColor = Color.White,Children = {_titleBar,yardItemScrollView,_buttonClose}};
		}

		protected void CreatePage()
		{
			if (!_isNeighborFriendLoaded) {
				if (PhoneDataSingletonCustomer.Instance.neighborFriendJobStatusGroup.jobStatusList.Count > 0) {
					_isNeighborFriendLoaded = true;
				
					// The limit counts matching jobs, not rows. A job with three after images adds
					// three rows but counts once, and with 12 matching jobs only the first 10 are
					// shown.
					int maxToShow = 10;
					int showCount = 0;

				
					for (int i = 0; i < PhoneDataSingletonCustomer.Instance.neighborFriendJobStatusGroup.jobStatusList.Count; i++) {
						GbJobStatus jobStatus = PhoneDataSingletonCustomer.Instance.neighborFriendJobStatusGroup.jobStatusList [i];

						if (jobStatus.jobServiceType == _jobServiceTypeSlected) {

							// Each row pairs the before and after image at the same index j, with
							// the count taken from the after list.
							for (int j = 0; j < jobStatus.team_leader.job_after_image_link_list_remote.Count; j++) {
							

								StackLayout imageStackLayout_horizontal = new StackLayout{ Orientation = StackOrientation.Horizontal, BackgroundColor = Color.White, Spacing = 0 };

								imageStackLayout_horizontal.Children.Add (new Label{ Text = "Before", FontSize = 15, TextColor = Color.DimGray, BackgroundColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand, Margin = new Thickness (5, 0) });
								imageStackLayout_horizontal.Children.Add (new WebImageButton{ HeightRequest = 200, DefaultImage = Device.OnPlatform ("yard_icon.png", "yard_icon.png", "Assets/Icon/yard_icon.png"), ImageUrl = customerInter.CreateFullImageUri(jobStatus.team_leader.job_before_image_link_list_remote[j])});
								imageStackLayout_horizontal.Children.Add (new Label{ Text = "After", FontSize = 15, TextColor = Color.DimGray, BackgroundColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand, Margin = new Thickness (5, 0) });
								imageStackLayout_horizontal.Children.Add (new WebImageButton{ HeightRequest = 200, DefaultImage = Device.OnPlatform ("yard_icon.png", "yard_icon.png", "Assets/Icon/yard_icon.png"), ImageUrl = customerInter.CreateFullImageUri(jobStatus.team_leader.job_after_image_link_list_remote[j])});
							
								content_list_stackLayout.Children.Add (imageStackLayout_horizontal);
								// A transparent BoxView is added after each row as a separator.
								content_list_stackLayout.Children.Add (new BoxView{ BackgroundColor = Color.Transparent, WidthRequest = 10, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand });
							}
								
							showCount++;
							if (showCount >= maxToShow)
								break;
						}


					}
				}
			}

			// Set even when nothing was loaded, so the title bar and Close button still show.
			Content = _page_stackLayout;
		}
		/// <summary>
		/// Replaces each leading digit with '*' and stops at the first non-digit, so "123 Main"
		/// becomes "*** Main" and "A12" is left unchanged. An empty string is returned unchanged.
		/// </summary>
		string RemoveFirstAfewDigits(string input)
		{


			char[] output =  input.ToCharArray();
			for (int i = 0; i < output.Length; i++) {
				if (Char.IsNumber (input [i])) {
					output [i] = '*';
				} else
					break;
			}
			return new string (output);
		}

		async void ButtonClose_Clicked (object sender, EventArgs e)
		{
			await Navigation.PopModalAsync ();
		}



		/// <summary>
		/// Runs on every appearance, while the loaded flag keeps the list from being filled twice.
		/// </summary>
		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			CreatePage ();
		}
		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();
			// Forces a garbage collection each time the page leaves the screen.
			GC.Collect ();
		}
	}
}
