/*
 * MenuItem pairs a title and icon with the page type to open. MenuListView fills itself with nine
 * fixed items, shows them as image cells and preselects the first one. GetTopItem returns that
 * first item, which MasterDetailRootPage treats as the home entry and resets the selection to.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace AlvoTec
{
	public class MenuItem
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        public Type TargetType { get; set; }
    }

	public class MenuListView:ListView
	{
		public MenuItem GetTopItem(){
			return data[0];
		}

		/// <summary>
		/// Order matters: index 0 is the top item that GetTopItem and the initial selection rely
		/// on.
		/// </summary>
		List<MenuItem> data = new List<MenuItem>();

		public MenuListView()
		{

			data.Add(new MenuItem() { Title = "Order", IconSource = "order_icon.png", TargetType = typeof(FrontPage)});
			data.Add(new MenuItem() { Title = "Profile", IconSource = "profile_icon.png", TargetType = typeof(ProfilePage) });
			data.Add(new MenuItem() { Title = "Payment", IconSource = "payment_icon.png", TargetType = typeof(PaymentPage) });
			data.Add(new MenuItem() { Title = "Locations", IconSource = "locations_icon.png", TargetType = typeof(LocationInfoListPage) });
			data.Add(new MenuItem() { Title = "Status", IconSource = "status_icon.png", TargetType = typeof(StatusAllPage) });
			data.Add(new MenuItem() { Title = "History", IconSource = "history_icon.png", TargetType = typeof(HistoryPage) });
			data.Add(new MenuItem() { Title = "Refer to Friends", IconSource = "refer_icon.png", TargetType = typeof(ReferFriendPage) });
			data.Add(new MenuItem() { Title = "Support", IconSource = "support_icon.png", TargetType = typeof(SupportPage) });
			data.Add(new MenuItem() { Title = "Logout", IconSource = "logout_icon.png", TargetType = typeof(AldeTor.LogoutPage)});

			ItemsSource = data;
			VerticalOptions = LayoutOptions.FillAndExpand;
			BackgroundColor = Color.Transparent;

			// TextCell.TextProperty applies because ImageCell derives from TextCell.
			var cell = new DataTemplate(typeof(ImageCell));
			cell.SetBinding(TextCell.TextProperty, "Title");
			cell.SetBinding(ImageCell.ImageSourceProperty, "IconSource");

			ItemTemplate = cell;
			// This is set before MasterDetailRootPage subscribes to ItemSelected, so it triggers
			// no navigation.
			SelectedItem = data[0];
		}
	}
}
