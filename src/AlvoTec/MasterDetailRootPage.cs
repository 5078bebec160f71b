/*
 * Root page with the menu as master and FrontPage, wrapped in a custom navigation page, as detail.
 * Menu selections go through NavigateTo, which ignores the top item, confirms logout, or pushes
 * the chosen page type modally. On iOS the swipe gesture is enabled only while the menu is open.
 */
using Xamarin.Forms;
using AldeTor;
using System;

namespace AlvoTec
{
	public class MasterDetailRootPage : MasterDetailPage
	{
		ToolbarItem _toolbarItemWebsite;
		public MasterDetailRootPage()
		{
			MasterBehavior = MasterBehavior.SplitOnLandscape;
			var menuPage = new MenuPage();
			// MenuItem here resolves to AlvoTec.MenuItem, because types in the enclosing namespace
			// take precedence over the Xamarin.Forms using directive.
			menuPage.Menu.ItemSelected += (sender, e) => NavigateTo(e.SelectedItem as MenuItem);
			Master = menuPage;

			Detail = FormsSystemTools.CreateCustomNavigationPage(new FrontPage(menuPage));
			switch (Xamarin.Forms.Device.RuntimePlatform)
			{
                case Xamarin.Forms.Device.Android:
                    break;
                case Xamarin.Forms.Device.iOS:
                    // The gesture starts disabled; the IsPresentedChanged handler enables it only
                    // while the menu is shown, so a swipe can close the menu but not open it.
                    IsGestureEnabled = false;
                    IsPresentedChanged += MasterDetailRootPage_IsPresentedChanged;
                    break;
                case "WinPhone":
                    break;
			}
			// Website goes in the main toolbar on iOS (Primary), in the overflow menu on Android
			// (Secondary), and uses Default elsewhere.
			ToolbarItemOrder order = ToolbarItemOrder.Default;
			switch (Device.RuntimePlatform) {
				case Device.iOS:
					order = ToolbarItemOrder.Primary;
					break;
				case Device.Android:
					order = ToolbarItemOrder.Secondary;
					break;
				case "WinPhone":
					break;
			}
			_toolbarItemWebsite = new ToolbarItem ("Website", "language_icon.png", () => {
				Device.OpenUri(new Uri("http://www.zalmero.example"));
			},order,0);
			ToolbarItems.Add (_toolbarItemWebsite);
		}

		private void MasterDetailRootPage_IsPresentedChanged(object sender, EventArgs e)
		{
			IsGestureEnabled = IsPresented;
		}

		async void NavigateTo(MenuItem menu)
		{
			// The top item (Order/FrontPage) is already the detail page. This early return also
			// absorbs the second ItemSelected that fires when the selection is reset to the top
			// item below.
			MenuItem topItem = ((MenuListView)((MenuPage)Master).Menu).GetTopItem();
			if (menu.TargetType == topItem.TargetType) {
				return;
			}
			if (menu.TargetType == typeof(LogoutPage))
			{
				// Confirming clears user_login, saves it with WriteXmlFile, then calls App.Logout.
				// Cancelling resets the selection and closes the menu.
				if(await this.DisplayAlert("Logout", "Are you sure to logout?", "Yes", "Cancel")){
					PhoneDataSingletonCustomer.Instance.customer.user_login = "";
					PhoneDataSingletonCustomer.Instance.WriteXmlFile();
					App.Logout ();
				}else{
					((MenuPage)Master).Menu.SelectedItem = ((MenuListView)((MenuPage)Master).Menu).GetTopItem();
					IsPresented = false;
				}
				return;
			}
			((MenuPage)Master).Menu.SelectedItem = ((MenuListView)((MenuPage)Master).Menu).GetTopItem();
			#pragma warning disable 618
			// The target type needs a parameterless constructor. The new page is wrapped in its
			// own navigation page and pushed modally without animation.
			NavigationPage newNav = ((Page)Activator.CreateInstance(menu.TargetType)).CreateCustomNavigationPage();
			#pragma warning restore 618
			await Navigation.PushModalAsync (newNav, false);
			IsPresented = false;
		}
	}
}
