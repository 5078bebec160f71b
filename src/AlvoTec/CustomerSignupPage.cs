/*
 * Registers a new customer and keeps a draft of the form in a local XML file, so typed details
 * survive leaving the page. The constructor loads or creates the draft and fills the fields from
 * it. The signup handler saves the draft, then checks the emails, terms and email format. It
 * registers the account with a random password, requests a password reset and pushes
 * CustomerPasswordResetPage, where the real password is chosen. The button is disabled while the
 * handler runs, and each return after that point enables it again.
 */
using System;
using Com.Fenretix;
using TelbeDex;
using AldeTor;
using Xamarin.Forms;
using FenretixCommon.Forms;
using TelbeDex.Forms;

namespace AlvoTec
{
    public class CustomerSignupPage : AldeTor.SignupPage
    {
        GbCustomerInterface _serverInter = new GbCustomerInterface();
        public CustomerSignupPage()
        {
            // Same platform order as the login page: iOS, Android, then Windows.
            _SignupFrontImage.Source = Device.OnPlatform<string>("zalmero_splash_logo.png", "zalmero_splash_logo.png", "Assets/Icon/zalmero_splash_logo.png");
            _button_TermsAndConditions.ClickedOnce += Button_TermsAndCondtions_Clicked;
            _button_Signup.Clicked += Button_Signup_Clicked;


            // A constructor cannot await, so the read blocks on .Result. A null result is treated
            // as no draft and replaced by an empty Customer.
            PhoneDataSingletonCustomer.Instance.signupCustomer = Com.Fenretix.XmlDataIO<Com.Fenretix.Customer>.ReadXmlFile(PhoneDataSingletonCustomer.Instance.zalmero_customer_signup_file_name).Result;
            if (PhoneDataSingletonCustomer.Instance.signupCustomer == null)
            {
                PhoneDataSingletonCustomer.Instance.signupCustomer = new Com.Fenretix.Customer();
            }
            // Both email boxes get the draft's login, so a returning user need not retype the
            // confirmation.
            _editorEmail.Text = PhoneDataSingletonCustomer.Instance.signupCustomer.user_login;
            _editorEmail2.Text = PhoneDataSingletonCustomer.Instance.signupCustomer.user_login;
            _editorFirstName.Text = PhoneDataSingletonCustomer.Instance.signupCustomer.personal_info.name_first;
            _editorLastName.Text = PhoneDataSingletonCustomer.Instance.signupCustomer.personal_info.name_last;
            _editorPhoneNumber.Text = PhoneDataSingletonCustomer.Instance.signupCustomer.personal_info.phone_number;
            _checkbox_TermsAndCondtions.Checked = PhoneDataSingletonCustomer.Instance.signupCustomer.is_terms_and_conditions_signed;
        }

        async void Button_TermsAndCondtions_Clicked(object sender, EventArgs e)
        {
            GbServerInterface server_inter0 = new GbServerInterface();
            _button_TermsAndConditions.IsEnabled = false;
            // The terms are fetched on a background task while the button is disabled, and the
            // button is re-enabled whether or not the fetch succeeds.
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

        async void Button_Signup_Clicked(object sender, EventArgs e)
        {
            // This check runs before the button is disabled, so its early return leaves the button
            // usable.
            if (await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location) != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                if (await TelbeDex.Forms.PermissionUtils.CheckPermissions(Plugin.Permissions.Abstractions.Permission.Location) != Plugin.Permissions.Abstractions.PermissionStatus.Granted) { 
                    return; }
            }
            GeoCurrentLocationSingleton.Instance.UpdateCurrentLocation();
            _button_Signup.IsEnabled = false;

            // The draft is updated and saved before any validation, so even a rejected attempt
            // keeps what was typed.
            PhoneDataSingletonCustomer.Instance.signupCustomer.user_login = _editorEmail.Text;
            PhoneDataSingletonCustomer.Instance.signupCustomer.personal_info.name_first = _editorFirstName.Text;
            PhoneDataSingletonCustomer.Instance.signupCustomer.personal_info.name_last = _editorLastName.Text;
            PhoneDataSingletonCustomer.Instance.signupCustomer.personal_info.phone_number = _editorPhoneNumber.Text;
            PhoneDataSingletonCustomer.Instance.signupCustomer.is_terms_and_conditions_signed = _checkbox_TermsAndCondtions.Checked;
            await Com.Fenretix.XmlDataIO<Com.Fenretix.Customer>.WriteXmlFile(PhoneDataSingletonCustomer.Instance.signupCustomer, PhoneDataSingletonCustomer.Instance.zalmero_customer_signup_file_name);

            // The two fields must match exactly; the string comparison is ordinal and
            // case-sensitive.
            if (_editorEmail.Text != _editorEmail2.Text)
            {
                await DisplayAlert("Email", "Emails are not the same", "Ok");
                _button_Signup.IsEnabled = true;
                return;
            }
            // Unlike the login page, there is no test-build exemption. Accepting the terms here
            // marks the draft as signed and saves it again.
            if (_checkbox_TermsAndCondtions.Checked == false)
            {
                GbServerInterface server_inter_1 = new GbServerInterface();
                var response = server_inter_1.GetWebContentByString(PhoneDataSingletonCustomer.Instance.termsAndConditionsHtmlLink);
                bool to_sign = await DisplayAlert("Terms and Conditions", response.response_string, "Yes", "No");
                if (to_sign == false)
                {
                    _button_Signup.IsEnabled = true;
                    return;
                }
                PhoneDataSingletonCustomer.Instance.signupCustomer.is_terms_and_conditions_signed = true;
                await Com.Fenretix.XmlDataIO<Com.Fenretix.Customer>.WriteXmlFile(PhoneDataSingletonCustomer.Instance.signupCustomer, PhoneDataSingletonCustomer.Instance.zalmero_customer_signup_file_name);
            }

            if (!EmailAddressValidator.EmailIsValid(_editorEmail.Text))
            {
                await DisplayAlert("Email address", "Please enter a valid email address.", "Ok");
                _button_Signup.IsEnabled = true;
                return;
            }
            GbCustomer c = new GbCustomer();
            c.user_login = SystemCrossTools.GetEmailSafeString(_editorEmail.Text);
            c.email = c.user_login;
            // The account is created with the SHA-1 hash of a fresh GUID, which no one types. The
            // reset step that follows lets the user set a real password.
            c.password_hash = FormsToPlatformTools.EncryptorHash_CalculateSha1Hash(Guid.NewGuid().ToString());
            c.personal_info.name_first = this._editorFirstName.Text;
            c.personal_info.name_last = _editorLastName.Text;
            c.personal_info.phone_number = SystemCrossTools.GetPhoneNumberSafeString(this._editorPhoneNumber.Text);
            c.device_unique_id = FormsSystemTools.GetDeviceId();
            c.smartphone_os = Device.RuntimePlatform;
            // The sender credentials are switched to the new account before it is registered.
            FenretixServerInterface.SenderID = c.user_login;
            FenretixServerInterface.SenderPassword = c.password_hash;
            var result = _serverInter.RegisterGbCustomer(c);
            if (result.error_code == HttpPostErrorCode.Success)
            {
                // Registration used the email-safe login, but the reset request sends the raw
                // typed email.
                var result2 = _serverInter.RequestPasswordResetByCustomerId(_editorEmail.Text);
                if (result2.error_code == HttpPostErrorCode.Success)
                {
                    var reset_customer = result2.value;
                    // A non-empty localized message means the server refused the reset, so the
                    // page stays open and the button is re-enabled.
                    if (reset_customer.error_message.GetLocaleString() != "")
                    {
                        await DisplayAlert("Login", reset_customer.error_message.GetLocaleString(), "Ok");
                        _button_Signup.IsEnabled = true;
                        return;
                    }
                    var page = new CustomerPasswordResetPage();
                    page._user_login = _editorEmail.Text;
                    await Navigation.PushAsync(page);
                }
                else
                {
                    LocaleString warn1 = new LocaleString() { english = "Network Failure", spanish = "Falla de red" };
                    LocaleString warn2 = new LocaleString() { english = "Please try again later", spanish = "Por favor, inténtelo de nuevo más tarde" };
                    await DisplayAlert(warn1.GetLocaleString(), warn2.GetLocaleString(), "Ok");
                    // When the reset request fails, the stored login is blanked and saved, and the
                    // root page becomes the login page.
                    PhoneDataSingletonCustomer.Instance.customer.user_login = "";
                    PhoneDataSingletonCustomer.Instance.WriteXmlFile();
                    App.Logout();
                    _button_Signup.IsEnabled = true;
                    return;
                }

            }
            else
            {
                // A failed registration only alerts. The draft saved earlier keeps the entered
                // details.
                await DisplayAlert("Network disconnected", "Please try again later", "Ok");
            }
            _button_Signup.IsEnabled = true;
        }
    }
}
