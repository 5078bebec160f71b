/*
 * Signs an existing customer in and links to the terms, signup and password-reset pages. Sign-in
 * checks location permission and may require accepting the terms. It then hashes the typed
 * password, sets the static sender credentials and validates them. On success it copies the
 * credentials into the shared customer and runs App.SyncCustomerDataFromServer before replacing
 * the root page. Forgot-password requests a reset for the typed email, then pushes
 * CustomerPasswordResetPage with that login.
 */
using System;
using Com.Fenretix;
using TelbeDex;
using TelbeDex.Forms;
using AldeTor;
using FenretixCommon.Forms;
using Xamarin.Forms;

namespace AlvoTec
{
	public class CustomerLoginPage : AldeTor.LoginPage
	{
		GbCustomerInterface _customerInter = new GbCustomerInterface();
		public CustomerLoginPage()
		{
            // Device.OnPlatform takes the iOS, Android and Windows values in that order, and only
            // the Windows value points into the Assets/Icon folder.
            _LoginFrontImage.Source = Device.OnPlatform<string>("zalmero_splash_logo.png", "zalmero_splash_logo.png", "Assets/Icon/zalmero_splash_logo.png");
			_button_Signup.ClickedOnce += Button_Signup_Clicked;
            _button_ForgotPassword.ClickedOnce += _button_ForgotPassword_ClickedAsync;
            _button_TermsAndConditions.ClickedOnce += Button_TermsAndCondtions_Clicked;
			_button_Signin.Clicked += Button_Login_Clicked;
		}

		async void Button_TermsAndCondtions_Clicked(object sender, EventArgs e)
		{
            GbServerInterface server_inter0 = new GbServerInterface();
			// The button is disabled while the terms text is fetched on a background task. It is
			// re-enabled before the result is checked, so a failure leaves it usable.
			_button_TermsAndConditions.IsEnabled = false;
			var response0 = await System.Threading.Tasks.Task.Run(() => server_inter0.GetWebContentByString(PhoneDataSingletonCustomer.Instance.termsAndConditionsHtmlLink));
			_button_TermsAndConditions.IsEnabled = true;
			if (response0.error_code != HttpPostErrorCode.Success)
			{
				await DisplayAlert("Network disconnected", "Please try again later", "Ok");
				return;
			}
			var ttpage = new TermsAndConditionsPage();
			ttpage.SetTermsText(response0.response_string);
			await Navigation.PushAsync(ttpage);
		}

		private async void Button_Login_Clicked(object sender, EventArgs e)
		{
			// Permission is requested only when it is not already granted, and any status but
			// Granted after asking stops the sign-in.
			if (await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location) != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
			{
				if (await TelbeDex.Forms.PermissionUtils.CheckPermissions(Plugin.Permissions.Abstractions.Permission.Location) != Plugin.Permissions.Abstractions.PermissionStatus.Granted) { 
					return; }   
            }
			GeoCurrentLocationSingleton.Instance.UpdateCurrentLocation();

            // Builds named as the test app skip this prompt. Otherwise an unchecked box shows the
            // fetched terms in a Yes/No dialog, and No aborts the sign-in.
            if (TelbeDex.ServerInfo.App_Name != "ZalmeRoTest" && _checkbox_TermsAndCondtions.Checked== false)
            {
                GbServerInterface server_inter_1 = new GbServerInterface();
                var response = server_inter_1.GetWebContentByString(PhoneDataSingletonCustomer.Instance.termsAndConditionsHtmlLink);
                bool to_sign = await DisplayAlert("Terms and Conditions", response.response_string, "Yes", "No");
                if (to_sign == false)
                {
                    return;
                }
            }

            var c = new GbCustomer();//if operate phone data base's work will crash, so use a new customer instance.
			c.user_login = SystemCrossTools.GetEmailSafeString(_editorEmail.Text);
            c.password_hash = FormsToPlatformTools.EncryptorHash_CalculateSha1Hash(_editorPassword.Text);
            c.device_unique_id = FormsSystemTools.GetDeviceId();
			// The extra key and value tag this validation as a login that also updates the device
			// id.
			c.extra_key = "login";
			c.extra_value = "update device id";
            c.smartphone_os = Device.RuntimePlatform;
            // The sender credentials are switched to the typed values before validation, so the
            // request is made with them.
            FenretixServerInterface.SenderID = c.user_login;//To password change.
            FenretixServerInterface.SenderPassword = c.password_hash;

            var result = _customerInter.ValidateGbCustomer(c);
            if (result.error_code == HttpPostErrorCode.Success)
            {
                var cust_entity = result.value;
                // The credentials are copied into the shared customer before the sync, because
                // SyncCustomerDataFromServer validates and refetches whatever is stored there.
                if (cust_entity.user_login != "")
                {
					PhoneDataSingletonCustomer.Instance.customer.user_login = c.user_login;
                    PhoneDataSingletonCustomer.Instance.customer.password_hash = c.password_hash;
                    PhoneDataSingletonCustomer.Instance.customer.device_unique_id = FormsSystemTools.GetDeviceId();
                    PhoneDataSingletonCustomer.Instance.customer.smartphone_os = c.smartphone_os;
                    var http_result = App.SyncCustomerDataFromServer();
                    if (http_result.error_code == HttpPostErrorCode.Success)
                    {
                        App.Current.MainPage = new MasterDetailRootPage();//avoid to loginpage clear live map program.
                        return;
                    }
                }
                //to avoid OS inter compatibility.
                if(cust_entity.error_code == HttpPostErrorCode.InvalidVersion.ToString() ||
                    cust_entity.error_code == HttpPostErrorCode.InvalidMessage.ToString()){
                    // An InvalidVersion or InvalidMessage code, compared by enum name, opens the
                    // app's store page on Android or iOS. Other platforms only see the alert.
                    switch (Device.RuntimePlatform)
                    {
                        case Device.Android:
                            FormsSystemTools.OpenExternalWeb("https://play.google.com/store/apps/details?id=net.zalmero.customer.android");
                            break;
                        case Device.iOS:
                            FormsSystemTools.OpenExternalWeb("https://itunes.apple.com/us/app/zalmero/id{APP_STORE_ID}?ls=1&mt=8");
                            break;
                    }
                }
                // Shown after a rejected login, after a store page opens, or when the sync fails.
                // The message is the server's, in the current locale.
                await DisplayAlert("Login failed", cust_entity.error_message.GetLocaleString(), "Ok");
            }else{
                await DisplayAlert("Network disconnected", "Please try again later", "Ok");
            }
		}


		async void Button_Signup_Clicked(object sender, EventArgs e)
        {
            var page = new CustomerSignupPage();
            page.SetLoginName(_editorEmail.Text);
            await Navigation.PushAsync(page);
        }

        private async void _button_ForgotPassword_ClickedAsync(object sender, EventArgs e)
        {
            // Only the format is checked here. The raw typed text, not the email-safe form, is
            // sent and passed on as the login.
            if (!EmailAddressValidator.EmailIsValid(_editorEmail.Text))
            {
                await DisplayAlert("Email address", "Please enter a valid email address.", "Ok");
                return;
            }
            var result = _customerInter.RequestPasswordResetByCustomerId(_editorEmail.Text);
            if (result.error_code == HttpPostErrorCode.Success)
            {
                var reset_customer = result.value;
                // A non-empty English message in the reply means the server refused the reset, so
                // the user stays on this page.
                if (reset_customer.error_message.english != "")
                {
                    await DisplayAlert("Login", reset_customer.error_message.english, "Ok");
                    return;
                }
                var page = new CustomerPasswordResetPage();
                page._user_login = _editorEmail.Text;
                await Navigation.PushAsync(page);
            }
            else
            {
                await DisplayAlert("Network disconnected", "Please try again later", "Ok");
            }

        }
    }
}
