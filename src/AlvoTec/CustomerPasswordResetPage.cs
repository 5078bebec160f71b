/*
 * Sets a new password using a one-time passcode. The submit handler checks the password's
 * characters and length, then sends the login, the passcode and the hashed password. On success it
 * stores the new credentials, empties the saved signup draft and makes the main page the root.
 * _user_login must be set by whichever page pushes this one, as both the login and signup pages
 * do.
 */
using System;
using Com.Fenretix;
using TelbeDex;
using AldeTor;
using FenretixCommon.Forms;
using Xamarin.Forms;

namespace AlvoTec
{
	public class CustomerPasswordResetPage : AldeTor.PasswordResetPage
	{
		GbCustomerInterface _customerInter = new GbCustomerInterface();
		public CustomerPasswordResetPage() 
		{
            _button_Submit.Clicked += _button_Submit_ClickedAsync;
		}

        private async void _button_Submit_ClickedAsync(object sender, EventArgs e)
        {
            // The patterns are unanchored, so one ASCII letter and one digit anywhere suffice:
            // "abc123" passes, while "abcdef" and "123456" fail.
            if (!System.Text.RegularExpressions.Regex.IsMatch(_editorPassword.Text, "[a-zA-Z]")
               || !System.Text.RegularExpressions.Regex.IsMatch(_editorPassword.Text, "[0-9]"))
            {
                Com.Fenretix.LocaleString warning = new Com.Fenretix.LocaleString() { english = "Enter at least 1 number and 1 letter", spanish = "Ingrese al menos 1 número y 1 letra" };
                await DisplayAlert("Password", warning.GetLocaleString(), "Ok");
                return;
            }
            if (_editorPassword.Text.Length < ServerInfo.password_length)
            {
                await DisplayAlert("Password", "Password is too short, needs " + ServerInfo.password_length + " more or longer, Try it again !", "Ok");
                return;
            }
            var c = new GbCustomer();
            c.user_login = _user_login;
            // The passcode travels in extra_value under the one-time passcode key, together with
            // the hash of the new password.
            c.extra_key = ZalmeRoSystemExtraKey.one_time_passcode;
            c.extra_value = _editorPasscode.Text;
            c.password_hash = FormsToPlatformTools.EncryptorHash_CalculateSha1Hash(_editorPassword.Text);
			var result = _customerInter.ResetPasswordByCustomerId(c);
			if (result.error_code == HttpPostErrorCode.Success){
                var new_cust = result.value;
                if (new_cust.user_login != "")
                {
					PhoneDataSingletonCustomer.Instance.customer.user_login = new_cust.user_login;
					PhoneDataSingletonCustomer.Instance.customer.password_hash = new_cust.password_hash;
					PhoneDataSingletonCustomer.Instance.customer.device_unique_id = FormsSystemTools.GetDeviceId();
					// A fresh Customer overwrites the signup draft file, so the signup form opens
					// empty next time.
					PhoneDataSingletonCustomer.Instance.signupCustomer = new Com.Fenretix.Customer();
					await Com.Fenretix.XmlDataIO<Com.Fenretix.Customer>.WriteXmlFile(PhoneDataSingletonCustomer.Instance.signupCustomer, PhoneDataSingletonCustomer.Instance.zalmero_customer_signup_file_name);
					Xamarin.Forms.Application.Current.MainPage = new MasterDetailRootPage();
                    return;
                }
                await DisplayAlert("Invalid Login ID or Password", new_cust.error_message.english, "Ok");
            }else{
                await DisplayAlert("Network disconnected", "Please try again later", "Ok");
            }
        }
    }
}
