/*
 * Places the menu list under a "MENU" label and exposes it through Menu, so MasterDetailRootPage
 * can handle selections and reset them.
 */
using Xamarin.Forms;

namespace AlvoTec
{
	public class MenuPage : ContentPage
	{
		public ListView Menu { get; set; }

		public MenuPage()
		{
			Icon = "settings.png";
			Title = "menu";
			BackgroundColor = Color.FromHex("FFFFFF");
			Menu = new MenuListView();

			var menuLabel = new ContentView { 
				Padding = new Thickness(10, 36, 0, 5),
				Content = new Label { 
					TextColor = Color.DarkBlue,
					Text = "MENU" 
				}
			};

			// Build the page.
			var stackLayout = new StackLayout { 
				Spacing = 0, 
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = { 
					menuLabel, 
					Menu,
				}
			};

			Content = stackLayout;
		}
	}
}
