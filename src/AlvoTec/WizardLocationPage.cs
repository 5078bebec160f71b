/*
 * Turns the inherited location editor into a wizard step by swapping in its own Next handler. That
 * handler requires an address and at least one map pin. It stores the address, the first pin's
 * coordinates and the visible map radius in the singleton edit copy, then pushes
 * WizardSiteEstimatePage. With no pin it shows a toast and stays.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Com.Fenretix;

using TelbeDex.Forms;
using AldeTor;


namespace AlvoTec
{
    public class WizardLocationPage : LocationInfoEditPage
    {
        public WizardLocationPage() 
        {
            _buttonNext.ClickedOnce -= base._buttonNext_Clicked;
            _buttonNext.ClickedOnce += _buttonNext_Clicked;
        }
        async void _buttonNext_Clicked(object sender, EventArgs e)
        {
            if (_editorAddress.Text == "")
            {
                await DisplayAlert("Location Address", "Please fill the address of a service area", "OK");
                return;
            }
            
            // The address is saved before the pin check, so the toast path keeps it as well.
            PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.location.address_full = _editorAddress.Text;

            if ( _map.Pins.Count > 0)
            {
                Pin pin = _map.Pins[0];

                PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.location.latitude = pin.Position.Latitude;
                PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.location.longitude = pin.Position.Longitude;
                // The radius comes from the map's current visible region, so it depends on the
                // zoom level.
                PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.location.radius_meters = _map.VisibleRegion.Radius.Meters;

                WizardSiteEstimatePage newPage = new WizardSiteEstimatePage();
                await Navigation.PushAsync(newPage);
            }
            else
            {
                FormsSystemTools.ToastMessage("Unknon location", true);
            }
        }

    }
}
