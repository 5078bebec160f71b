/*
 * Shows the signed-in customer's order history as a scrollable list inside a modal page with a
 * title bar and a Close button. The constructor builds the page frame but does not assign it to
 * Content. Each time the page appears, CreatePage fetches the customer's job history, rebuilds one
 * entry per job and only then sets Content. Both the title bar's back button and Close dismiss the
 * modal.
 */
using Xamarin.Forms;
using System;
using Xamarin.Forms.GoogleMaps;
using Com.Fenretix;
using TelbeDex;
using TelbeDex.Forms;

namespace AlvoTec
{
	public class HistoryPage : ContentPage
	{		
		TitleBar _titleBar;

		StackLayout mainList_stackLayout;

		GbCustomerInterface _customerInter = new GbCustomerInterface();
		StackLayout page_stackLayout;

		public HistoryPage()
		{
			Title = "ZalmeRo";
			Icon = "Accounts.png";

			// The three-argument Device.OnPlatform calls below pick the iOS, Android and Windows
			// values in that order.
			_titleBar = new TitleBar(this, TitleBar.BarBtnEnum.bbBackLeftRightRight) { BarColor = Color.LimeGreen, Title = "Order History" };
			_titleBar.BtnBack.BackgroundColor = Color.Transparent;
			_titleBar.BtnBack.Source = Device.OnPlatform<string>("ic_back.png", "ic_back.png", "Assets/Icon/back.png");
			_titleBar.BtnBack.Clicked += async (s, e) => await Navigation.PopModalAsync();

			_titleBar.BtnLeft.BackgroundColor = Color.Transparent;
			_titleBar.BtnLeft.Source = Device.OnPlatform<string>("icon.png", "icon.png", "Assets/Icon/Icon.png");
			// Inside this iOS-only branch OnPlatform yields 20, so the top padding is 20 on iOS
			// and unchanged elsewhere.
			if (Device.OS == TargetPlatform.iOS) Padding = new Thickness(0, Device.OnPlatform<int>(20, 0, 0), 0, 0);

			var scView = new ScrollView();
			mainList_stackLayout = new StackLayout { Spacing = 0, BackgroundColor = Color.White };
			scView.Content = mainList_stackLayout;

			var separator1 = new BoxView
			{
				BackgroundColor = Color.Red,
				HeightRequest = 0,
				WidthRequest = 600,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand

			};

			var addBtn = new Button
			{
				Text = "Close",
				FontSize = 15,
				TextColor = Color.Black,
				BackgroundColor = Color.Silver,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			addBtn.Clicked += ButtonClose_Clicked;

			var btnStackLayout = new StackLayout { Orientation = StackOrientation.Horizontal, BackgroundColor = Color.White };
			btnStackLayout.Children.Add(addBtn);

			// Kept in a field because Content is assigned from it only after CreatePage has filled
			// the list.
			page_stackLayout = new StackLayout
			{
				BackgroundColor = Color.White,
				Children =
				{
					_titleBar,
					scView,
					separator1,
					btnStackLayout
				}
			};
		}

		void CreatePage()
		{
			var result = _customerInter.GetJobHistoryListByCustomerId(PhoneDataSingletonCustomer.Instance.customer.user_login);
			var jobStatusGroup = result.value;

			// Clearing first keeps entries from piling up, since this runs again on every
			// appearance.
			mainList_stackLayout.Children.Clear();

			// When the lookup returns no group the list stays empty, but the frame below is still
			// shown.
			if (jobStatusGroup != null)
				foreach (var job_status in jobStatusGroup.jobStatusList)
				{
					var startAddress_label = new Label
					{
						Text = job_status.landPropertySafeAddress,
						FontSize = 12,
						TextColor= Color.Black,
						BackgroundColor = Color.White,
						HorizontalOptions = LayoutOptions.FillAndExpand
					};

					// Formatting examples: a discount rate of 0.125 prints as "12.5%" and a price
					// of 12.5 as "$12.50".
					var valueLabel = new Label
					{
						Text = job_status.jobServiceType.ToString() + "\r\n" +
                                  "Neighbor Order Count: " + job_status.price_life.price.neighbor_order_counts + "\r\n" +
								  "Promotion : " + job_status.price_life.price.promotion_discount_rate.value.ToString("0.0%") + "\r\n" +
								  "Serviced on " + job_status.team_leader.job_completed_time.ToString("MM/dd/yyyy hh:mm tt")+ "\r\n" +
						          "Quote: " + job_status.price_life.quote.price_in_dollar.ToString("$0.00") + "  Price: " + job_status.price_life.price.price_in_dollar.ToString("$0.00"),
						FontSize = 15,
						TextColor = Color.Black,
						BackgroundColor = Color.White,
						HorizontalOptions = LayoutOptions.FillAndExpand
					};

					var layout = new StackLayout
					{
						Orientation = StackOrientation.Vertical,
						BackgroundColor = Color.White,
						Spacing = 0,
						Padding = new Thickness(10, 0, 10, 0),
						Children =
						{
						   new BoxView
						   {
							   Color = Color.White,
							   HeightRequest = 5
						   },
						   new BoxView
						   {
							   Color = Color.Gray,
							   HeightRequest = 1,
							   Opacity = 0.5
						   },
						   new BoxView
						   {
							   Color = Color.White,
							   HeightRequest = 5
						   },
						   startAddress_label,
						   valueLabel
						}
					};

					mainList_stackLayout.Children.Add(layout);
				}

			Content = page_stackLayout;
		}

		async void ButtonClose_Clicked(object sender, EventArgs e)
		{
			var button= sender as Button;
			// Disabling the button keeps a second tap from starting another pop while the first is
			// awaited.
			button.IsEnabled = false;
			await Navigation.PopModalAsync();
		}

		protected override bool OnBackButtonPressed()
		{
			base.OnBackButtonPressed();

			// Returning false leaves the hardware back press to its default handling.
			return false;
		}
		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Rebuilding here rather than in the constructor refetches the history each time the
			// page is shown.
			CreatePage();
		}
		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			GC.Collect();
		}
	}
}
