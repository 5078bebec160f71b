/*
 * Shows the customer's saved land properties as rows, each with an edit button, between a title
 * bar with an add button and a Close button. The constructor builds the fixed frame once.
 * CreatePage, run on every OnAppearing, clears and refills the list from
 * PhoneDataSingletonCustomer, so changes made on pushed pages appear on return. Adding and editing
 * both work through the shared editLandPropertyCopy: adding sets it to a new GbLandProperty,
 * editing sets it to a deep copy of the chosen entry. Back and Close both call PopModalAsync,
 * matching the modal push that MasterDetailRootPage uses for menu pages.
 */
using TelbeDex;
using TelbeDex.Forms;
using Xamarin.Forms;
using AldeTor;
using Com.Fenretix;

using System;

namespace AlvoTec
{
	public class LocationInfoListPage : ContentPage
	{
		TitleBar _titleBar;

		StackLayout content_list_stackLayout;
		StackLayout page_stackLayout;
		GbCustomerInterface customerInter = new GbCustomerInterface();
		public LocationInfoListPage()
		{
			// Init Title Bar
			_titleBar = new TitleBar(this, TitleBar.BarBtnEnum.bbBackLeftRightRight);
			_titleBar.BarColor = Color.LimeGreen;
			_titleBar.Title = "Location List";
			_titleBar.BtnBack.BackgroundColor = Color.Transparent;
			_titleBar.BtnBack.Source = (Device.OnPlatform("ic_back.png", "ic_back.png", "Assets/Icon/back.png"));
			// Back dismisses the whole modal stack entry rather than popping within the navigation
			// page.
			_titleBar.BtnBack.Clicked += async (object s, EventArgs e) =>
			{
				await Navigation.PopModalAsync();
			};		
			_titleBar.BtnLeft.BackgroundColor = Color.Transparent;
			_titleBar.BtnLeft.Source = (Device.OnPlatform("icon.png", "icon.png", "Assets/Icon/Icon.png"));
		
			// On iOS a top padding of 20 offsets the page below the status bar.
			if (Device.OS == TargetPlatform.iOS) 
			{ // Offset from Status bar. 
				Padding = new Thickness(0, Device.OnPlatform(20, 0, 0), 0, 0);
			}

			var scrollView = new ScrollView() { };

			content_list_stackLayout = new StackLayout { Spacing = 0, BackgroundColor = Color.White};
			scrollView.Content = content_list_stackLayout;

			Button btnAddLocation = new Button()
			{
				Text = "ADD New Location",
				FontSize = 25,
				TextColor = Color.White,
				BackgroundColor = Color.Green,
				HorizontalOptions = LayoutOptions.End,
			};
			btnAddLocation.Clicked += new System.EventHandler(this.ButtonAddLocation_Clicked);

			// The blank label expands to take the free width, which pushes the add button to the
			// right edge of the row.
			StackLayout titleLayout = new StackLayout { Orientation = StackOrientation.Horizontal,
																BackgroundColor = Color.White,
															Children = 
																{ new Label() { Text = " ", FontSize = 25, TextColor = Color.Black, BackgroundColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand },
																	btnAddLocation
																}};

			Button btnClose = new Button()
			{
				Text = "Close",
				FontSize = 25,
				TextColor = Color.Black,
				BackgroundColor = Color.Silver,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.End,
			};

			btnClose.Clicked += new System.EventHandler(this.ButtonClose_Clicked);
			BoxView boxViewBottom = new BoxView()
			{
				BackgroundColor = Color.Red,
				HeightRequest = 0,
				WidthRequest = 600,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
			};


			// Vertical order is title bar, add row, scrolling list, zero-height spacer, then
			// Close.
			page_stackLayout = new StackLayout { BackgroundColor = Color.White,
													Children = 
													{
														_titleBar,
														titleLayout,
														scrollView,
														boxViewBottom,
														btnClose}};
		}

		private void CreatePage()
		{
			// Clearing first keeps repeated appearances from duplicating rows.
			content_list_stackLayout.Children.Clear();
			content_list_stackLayout.Children.Add(FormsSystemTools.CreateSeperatorInFormViewVertical(1));

			// With no customer, the list holds only the top separator, but Content is still
			// assigned below.
			if (PhoneDataSingletonCustomer.Instance.customer != null)
			{
				for (int i = 0; i < PhoneDataSingletonCustomer.Instance.landPropertyGroup.landPropertyList.Count; i++)
				{
					var landProperty = PhoneDataSingletonCustomer.Instance.landPropertyGroup.landPropertyList[i];
					// Tag stores the row index as a string, and ButtonLocationEdit_Click parses it
					// back. For example, the third property gets Tag "2".
					ButtonEx buttonLocationEdit = new ButtonEx()
					{
						WidthRequest = 60,
						HeightRequest = 60,
						Tag = i.ToString(),
						Image = (Device.OnPlatform("edit_button.png", "edit_button.png", "Assets/Icon/edit_button.png")),
						BackgroundColor = Color.White,
					};
					buttonLocationEdit.ClickedOnce += this.ButtonLocationEdit_Click;

                    // Every ", USA" is removed from the address, so "12 Elm St, Springfield, IL,
                    // USA" shows as "12 Elm St, Springfield, IL".
                    StackLayout locationLayout = new StackLayout
                    {
                        Spacing = 0,
                        Orientation = StackOrientation.Horizontal,
                        BackgroundColor = Color.White,
                        Margin = new Thickness(4, 3, 4, 3),
                        Children = {
                            new Label { Text = landProperty.location.address_full.Replace(", USA", ""), HorizontalOptions = LayoutOptions.CenterAndExpand, TextColor = Color.Black,
                            HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center, FontSize = 18},
                            buttonLocationEdit
                        }
                    };

					content_list_stackLayout.Children.Add(locationLayout);
					content_list_stackLayout.Children.Add(FormsSystemTools.CreateSeperatorInFormViewVertical(1));
				}
			}

			// Content is first set here, on the first appearance, not in the constructor.
			Content = page_stackLayout;
		}

		/// <summary>
		/// The button stays disabled only while PushAsync is running, which blocks a second push
		/// from a double tap.
		/// </summary>
		async void ButtonAddLocation_Clicked(object sender, EventArgs e)
		{
			((Button)sender).IsEnabled = false;

			PhoneDataSingletonCustomer.Instance.editLandPropertyCopy = new GbLandProperty();
			LocationInfoEditPage locationInfoEditPage = new LocationInfoEditPage();
			await Navigation.PushAsync(locationInfoEditPage);

			((Button)sender).IsEnabled = true;
		}

		async void ButtonLocationEdit_Click(object sender, EventArgs e)
		{
			// The index matches the list only while it is unchanged since CreatePage built the
			// rows.
			int index = Convert.ToInt32(((ButtonEx)sender).Tag);
			// A deep copy is used, so the edit page changes the copy and not the entry stored in
			// landPropertyList.
			PhoneDataSingletonCustomer.Instance.editLandPropertyCopy = XmlDataIO<GbLandProperty>.DeepCopy(PhoneDataSingletonCustomer.Instance.landPropertyGroup.landPropertyList[index]);
			LocationInfoEditDetailsPage locationInfoEditPage = new LocationInfoEditDetailsPage();
			await Navigation.PushAsync(locationInfoEditPage);
		}

		/// <summary>
		/// The button is left disabled because the page is being dismissed.
		/// </summary>
		async void ButtonClose_Clicked(object sender, EventArgs e)
		{
			((Button)sender).IsEnabled = false;
			await Navigation.PopModalAsync();
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning false leaves the platform's default back handling in place.
			base.OnBackButtonPressed();

			return false;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			CreatePage();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			GC.Collect();
		}
	}
}
