/*
 * Reuses the site estimate page inside the wizard, changing only the check message and where Next
 * leads.
 */
using System;
using Xamarin.Forms;

namespace AlvoTec
{
    public class WizardSiteEstimatePage : SiteEstimatePage
    {
        // Constructor ===============================================
        public WizardSiteEstimatePage()
        {
            // Detaches the base Next handler so only this one runs; removing a handler that is not
            // attached does nothing.
            _buttonNext.Clicked -= base._buttonNext_Clicked;
            _buttonNext.Clicked += _buttonNext_Clicked;
        }

        // Event (Xamarin) ============================================
        private new async void _buttonNext_Clicked(object sender, EventArgs e)
        {
            var button = (Button)sender;
            // Disabled while checking and navigating so a second tap cannot push two pages; it is
            // enabled again on both paths.
            button.IsEnabled = false;

            // A false result shows the boundary alert and keeps the user on this page.
            if (!buttonNext_Process())
            {
                await DisplayAlert("The House Boundry", "Please tap 3 or more to draw the boundry of the house", "Ok");
                button.IsEnabled = true;
                return;
            }

            var page = new WizardCustomerCurrentPricePage();
            await Navigation.PushAsync(page);
            button.IsEnabled = true;
        }
    }
}
