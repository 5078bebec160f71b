/*
 * Loads the locally stored customer at startup and chooses the first page. The constructor sets
 * screen size, map key assembly, default location and server address, then reads the customer XML
 * once. With no login it shows the first-time user page; otherwise it sets the sender credentials
 * and opens the main page. SyncCustomerDataFromServer is the shared step the login page runs after
 * validation: it revalidates the stored customer, refetches the account, rebuilds the local land
 * property list and saves the result. GotoFistTimeUserPage and Logout replace the whole root page.
 */
using FenretixCommon.Forms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.GoogleMaps;
using TelbeDex;
using TelbeDex.Forms;
using AldeTor;
using Com.Fenretix;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace AlvoTec{
	public class App : Application
	{
		public static bool enable_all_features = true; //Pilot Version won't support pickup email or sendSMS so we need to disable it.

		public static ScreenSize _screenSize;
        /// <summary>
        /// Returns Success only after the server accepts the stored customer, the account is
        /// refetched and the result is saved locally. Any transport error is passed back unchanged.
        /// It reads PhoneDataSingletonCustomer.Instance.customer, so callers must put user_login
        /// and password_hash there first.
        /// </summary>
        public static HttpPostResult SyncCustomerDataFromServer()
        {
            GbCustomerInterface inter = new GbCustomerInterface();
            var validated_user_result = inter.ValidateGbCustomer(PhoneDataSingletonCustomer.Instance.customer);
			if (validated_user_result.error_code != HttpPostErrorCode.Success){
                return new HttpPostResult { error_code = validated_user_result.error_code, error_message = { english = validated_user_result.error_message } };
            }
            // An empty user_login in a successful reply means the server rejected the credentials,
            // so the local customer is replaced with a new empty one and written to the XML file.
            if (validated_user_result.value.user_login == "")
            {
                PhoneDataSingletonCustomer.Instance.customer = new GbCustomer();
                PhoneDataSingletonCustomer.Instance.WriteXmlFile();
                // The toast is posted to the main thread because UI calls must run there.
                Device.BeginInvokeOnMainThread(() => FormsSystemTools.ToastMessage(validated_user_result.value.error_message.english, true));
                var invalid_result = new HttpPostResult();
                try
                {
                    // The server sends its error code as text, and this maps it by name, so
                    // "InvalidVersion" becomes HttpPostErrorCode.InvalidVersion. A null or unknown
                    // name throws and falls back to InvalidLogin.
                    invalid_result.error_code = (HttpPostErrorCode)System.Enum.Parse(typeof(HttpPostErrorCode), validated_user_result.value.error_code);
                }
                catch
                {
                    invalid_result.error_code = HttpPostErrorCode.InvalidLogin;
                }
                invalid_result.error_message = validated_user_result.value.error_message;
                return invalid_result;
            }


            int try_counts = 1;//avoid wrong prior info or infinit loop
			ObjectResult<GbCustomer> userFromServerResult = null;
			// A pass leaves the loop with a non-null result. The exception is when a pending
			// edited land property was registered: that nulls the result so the customer is
			// fetched again with the new address.
			while (userFromServerResult == null)
			{
				//get customer
				userFromServerResult = inter.GetGbCustomerById(PhoneDataSingletonCustomer.Instance.customer.user_login);
				if (userFromServerResult.error_code != HttpPostErrorCode.Success){
                    return new HttpPostResult { error_code = userFromServerResult.error_code, error_message = {english = userFromServerResult.error_message } };
                }
				if (userFromServerResult.value.user_login == "")
				{
                    Device.BeginInvokeOnMainThread(() => FormsSystemTools.ToastMessage(userFromServerResult.value.error_message.english, true));
                    return new HttpPostResult { error_code = HttpPostErrorCode.InvalidLogin, error_message = { english = "Invalid Login" } };
                }
				//get landproperty
				var searverCustomer = userFromServerResult.value;
				// The list is cleared and refilled from the server's address list, so it mirrors
				// the account.
				PhoneDataSingletonCustomer.Instance.landPropertyGroup.landPropertyList.Clear();
                //search land property address in landproperty_group

                for (int i = 0; i < searverCustomer.landPropertySafeAddressList.Count; ++i)
				{
                    var addr = searverCustomer.landPropertySafeAddressList[i];
                    var result = inter.GetGbLandPropertyByAddress(addr);
                    // A failed lookup keeps the address but adds nothing. A successful lookup that
                    // finds no property drops the address from the customer's list.
                    if (result.error_code == HttpPostErrorCode.Success)
                    {
                        if (result.value != null)
                        {
                            PhoneDataSingletonCustomer.Instance.landPropertyGroup.landPropertyList.Add(result.value);
                        }
                        else
                        { //to avoid address in customer server data base is not exist land_property db.
                            searverCustomer.landPropertySafeAddressList.RemoveAt(i);
                            // Stepping back keeps the next address from being skipped. With [A, B,
                            // C] and B missing, B is removed at i = 1 and C shifts to index 1.
                            // Then i becomes 0, and the loop's ++i checks C at 1.
                            --i;
                        }
                    }
                }


                //search if there is a edit-land-property not yet registed, if there is, just register it again.
                if (PhoneDataSingletonCustomer.Instance.editLandPropertyCopy != null 
					&& !string.IsNullOrEmpty(PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.location.GetSafeAddress()))
				{//register land property for owner
                    // The pending copy is merged into the local group, then the whole group is
                    // sent as the customer's land property list.
                    PhoneDataSingletonCustomer.Instance.AddUniqueNewLandProperty(PhoneDataSingletonCustomer.Instance.editLandPropertyCopy);
                    var result = inter.UpdateGbCustomerLandPropertyList(PhoneDataSingletonCustomer.Instance.customer.user_login, PhoneDataSingletonCustomer.Instance.landPropertyGroup);
                    if (result.error_code == HttpPostErrorCode.Success)
                    {
                        var land_property_list = result.value;
                    }
                    // Clearing the copy stops the next pass from registering it again.
                    PhoneDataSingletonCustomer.Instance.editLandPropertyCopy = null;
                    userFromServerResult = null;
				}

				// Starting from 1, the check fails at 1 and 2 and breaks at 3, so the loop makes
				// at most three passes.
				if (try_counts++ > 2) break; //avoid wrong prior land property db infomation
			}


			PhoneDataSingletonCustomer.Instance.customer = userFromServerResult.value;
            PhoneDataSingletonCustomer.Instance.customer.device_unique_id = FormsSystemTools.GetDeviceId();
			PhoneDataSingletonCustomer.Instance.WriteXmlFile();

            return new HttpPostResult { error_code = HttpPostErrorCode.Success, error_message = { english = "" } };
		}
		
		public App()
		{
			_screenSize.width = FormsSystemTools.GetScreenWidth();
			_screenSize.height = FormsSystemTools.GetScreenHeight();
			GoogleApiKeyList.SetAssemblyName(typeof(App));
			GeoCurrentLocationSingleton.Instance.SetDefaultLocation(new GeoLocation(ZalmeRoCenterInUSA.center_latitude, ZalmeRoCenterInUSA.center_longitude));
			FenretixServerInterface.SetServerAddress(ServerInfo.IP_Address, ServerInfo.App_Name);
			// A missing customer or an empty login sends the user to the first-time page, and the
			// sender credentials are left unset.
			PhoneDataSingletonCustomer.Instance.ReadXmlFileOnce();
            if (PhoneDataSingletonCustomer.Instance.customer == null || PhoneDataSingletonCustomer.Instance.customer.user_login == "")
            {
                GotoFistTimeUserPage();
                return;
            }
            // The stored login and password hash become the static credentials for later server
            // requests.
            FenretixServerInterface.SenderID = PhoneDataSingletonCustomer.Instance.customer.user_login;
            FenretixServerInterface.SenderPassword = PhoneDataSingletonCustomer.Instance.customer.password_hash;
			MainPage = new MasterDetailRootPage(); //avoid to loginpage clear live map program.
		}

		void TextCell1_Tapped(object sender, EventArgs e)
		{
		}

		protected override void OnStart()
		{
            // Registers the Analytics and Crashes services with App Center when the app starts.
            AppCenter.Start("android={Your Android App secret here};" +
                           "uwp={Your UWP App secret here};" +
                           "ios={Your iOS App secret here}",
                           typeof(Analytics), typeof(Crashes));
        }
        protected override void OnSleep()
		{
			// Handle when your app sleeps
		}

		protected override void OnResume()
		{
			// Handle when your app resumes
		}

		public static void GotoFistTimeUserPage(){
			NavigationPage firt_time_page = FormsSystemTools.CreateCustomNavigationPage(new FirstTimeUserPage());
			Xamarin.Forms.Application.Current.MainPage = firt_time_page;

        }

		/// <summary>
		/// Setting MainPage to a new navigation page discards the current navigation stack.
		/// </summary>
		public static void Logout(){
			NavigationPage login_navi_page = FormsSystemTools.CreateCustomNavigationPage(new CustomerLoginPage());
			Xamarin.Forms.Application.Current.MainPage = login_navi_page;
		}
	}
}
