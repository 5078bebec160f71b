/*
 * Turns the inherited location-details editor into a wizard step. The constructor replaces the
 * base Next handler with one that copies the five yes/no answers into the singleton's edit copy
 * and sends the property update. It pushes WizardQuotePage only when the update succeeds;
 * otherwise it shows a network alert and stays on this page.
 */
using System;
using Xamarin.Forms;

using TelbeDex.Forms;
using AldeTor;

namespace AlvoTec
{
    public class WizardLocationDetailPage : LocationInfoEditDetailsPage
    {
        public WizardLocationDetailPage()
        {
            _titleBar.BtnRightRight.Source = "";
            // Removing the base handler first means only this handler runs on Next; without that
            // line both would run. Removing a handler that was never subscribed has no effect.
            _buttonNext.ClickedOnce -= base._buttonNext_Clicked;
            _buttonNext.ClickedOnce += _buttonNext_Clicked;
        }

        async void _buttonNext_Clicked(object sender, EventArgs e)
        {
            PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_area_fence_by_customer = _isFence.answerState;
            PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_area_hills_by_customer = _isHills.answerState;
            PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_area_pet_by_customer = _isPet.answerState;
            PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_area_sprinklers_by_customer = _isSprinklers.answerState;
            PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_area_swimmingpool_by_customer = _isPool.answerState;

            String toEmail = TelbeDex.SystemCrossTools.GetEmailSafeString(Com.Fenretix.EnumUserSpecialRole.Anonymous.ToString());
            // The update is sent under the email-safe form of the Anonymous role name, not the
            // customer's login. The wizard moves on only once the update is done.
            var resultUpdate = customerInter.UpdateLandProperty(toEmail, PhoneDataSingletonCustomer.Instance.editLandPropertyCopy);
            if (resultUpdate.error_code != Com.Fenretix.HttpPostErrorCode.Success)
            {
                await DisplayAlert("Network failure", "Please make connections to internet, and try again", "OK");
                return;
            }

            WizardQuotePage newPage = new WizardQuotePage();
            await Navigation.PushAsync(newPage);

        }
    }
}
