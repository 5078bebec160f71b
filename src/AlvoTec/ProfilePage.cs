/*
 * Shows and edits the signed-in customer's profile: login, name, phone number and four
 * notification checkboxes, plus links that show the terms and privacy text. The constructor
 * creates and styles the controls and wires their handlers, and CreatePage lays them out and loads
 * their values from the shared customer the first time the page appears. The master checkbox turns
 * the other three on or off. Save copies the fields into the shared customer, sends it, then
 * reloads it by login and stores the result, and Cancel or back simply pops the modal page.
 */
#region

using System;
using TelbeDex;
using AldeTor;
using XLabs.Forms.Controls;
using CheckBox = XLabs.Forms.Controls.CheckBox;
using Xamarin.Forms;

#endregion

namespace AlvoTec
{
    /// <summary>
    /// Profile editor shown modally. It fills its fields from PhoneDataSingletonCustomer when it
    /// first appears, and on Save it sends the changes, reloads the customer from the server and
    /// writes it to the local file.
    /// </summary>
    public class ProfilePage : ContentPage
    {
        /// <summary>
        /// Custom bar whose back button pops this modal page; it is placed at the top of Content by
        /// CreatePage.
        /// </summary>
        private TelbeDex.Forms.TitleBar _titleBar;
        /// <summary>
        /// The four entries are created in the constructor, but their text is set only in
        /// CreatePage, after create_Entry_StackLayout has styled them and cleared their text.
        /// </summary>
        private Entry _editorLogin;
        private Entry _editorFirstName;
        private Entry _editorLastName;
        private Entry _editorPhoneNumber;

        /// <summary>
        /// The master checkbox controls whether the three after it can be changed; all four are
        /// copied into notification_settings on Save.
        /// </summary>
        private CheckBox _checkbox_notificaton_master;
        private CheckBox _checkbox_notificaton_promotion;
        private CheckBox _checkbox_notificaton_work_progress;
        private CheckBox _checkbox_notificaton_work_completion;
        /// <summary>
        /// Protected, unlike the other controls; each opens a text page with content fetched from a
        /// link held on the customer singleton.
        /// </summary>
        protected Button _button_TermsAndConditions;
        protected Button _button_PrivacyPolicy;



        /// <summary>
        /// Builds and styles the controls and wires their handlers, but does not set Content; the
        /// layout is built later by CreatePage from OnAppearing.
        /// </summary>
        public ProfilePage()
        {
            Title = "ZalmeRo";
            Icon = "Accounts.png";

            _titleBar = new TelbeDex.Forms.TitleBar(this, TelbeDex.Forms.TitleBar.BarBtnEnum.bbBackLeft)
            {
                BarColor = Color.LimeGreen,
                Title = "Profile"
            };
            _titleBar.BtnBack.BackgroundColor = Color.Transparent;
            // Device.OnPlatform takes the iOS, Android and Windows values in that order, so iOS
            // and Android share ic_back.png.
            _titleBar.BtnBack.Source = Device.OnPlatform(
            "ic_back.png", //iOS hi-res
            "ic_back.png", //Android
            "Assets/Icon/back.png"); //Windows fallback
            _titleBar.BtnBack.Clicked += async (s, e) =>
            {
                await Navigation.PopModalAsync();
            };

            _titleBar.BtnLeft.BackgroundColor = Color.Transparent;
            _titleBar.BtnLeft.Source = Device.OnPlatform(
                "icon.png", //iOS hi-res
                "icon.png", //Android density xhdpi
                "Assets/Icon/Icon.png"); // Windows fallback


            if (Device.OS == TargetPlatform.iOS)
            {
                // Inside the iOS branch Device.OnPlatform(20, 0, 0) yields 20, so only iOS gets a
                // 20-unit top padding; the other platforms keep zero padding.
                Padding = new Thickness(0, Device.OnPlatform(20, 0, 0), 0, 0);
            }
            
            _editorFirstName = new Entry();
            _editorLastName = new Entry();
            _editorPhoneNumber = new Entry { Keyboard = Keyboard.Telephone };
            // The login entry gets an email keyboard, but CreatePage makes it refuse focus, so the
            // user never types in it.
            _editorLogin = new Entry { Keyboard = Keyboard.Email };

            // The master uses a left margin of 10 and the others 30, and their labels start with
            // one to three spaces, so the three options appear indented beneath it.
            _checkbox_notificaton_master = new CheckBox()
            {
                DefaultText = "Notifications",
                FontSize = 20,
                TextColor = Color.DimGray,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 5)
            };
            _checkbox_notificaton_master.CheckedChanged += _checkbox_notificaton_master_CheckedChanged;
            _checkbox_notificaton_promotion = new CheckBox()
            {
                DefaultText = " Promotions",
                FontSize = 20,
                TextColor = Color.DimGray,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(30, 5),
            };
            _checkbox_notificaton_promotion.CheckedChanged += _checkbox_notificaton_promotion_CheckedChanged;

            _checkbox_notificaton_work_progress = new CheckBox()
            {
                DefaultText = "  Work Progress",
                FontSize = 20,
                TextColor = Color.DimGray,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(30, 5),
            };
            _checkbox_notificaton_work_progress.CheckedChanged += _checkbox_notificaton_work_progress_CheckedChanged;

            _checkbox_notificaton_work_completion = new CheckBox()
            {
                DefaultText = "   Work Completion",
                FontSize = 20,
                TextColor = Color.DimGray,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(30,5),
            };
            _checkbox_notificaton_work_completion.CheckedChanged += _checkbox_notificaton_work_completion_CheckedChanged;

            _button_TermsAndConditions = new Button
            {
                Text = "Terms and Conditions",
                FontSize = 15,
                TextColor = Color.Black,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            _button_TermsAndConditions.Clicked += _button_TermsAndConditions_Clicked;
            _button_PrivacyPolicy = new Button
            {
                Text = "Privacy Policy",
                FontSize = 15,
                TextColor = Color.Black,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            _button_PrivacyPolicy.Clicked += _button_PrivacyPolicy_Clicked;
        }

        /// <summary>
        /// Reads the master's Checked property instead of the event arguments, so CreatePage can
        /// call it with null sender and args. Unchecking the master greys out the three options but
        /// leaves their Checked values as they are, and Save stores those values unchanged.
        /// </summary>
        void _checkbox_notificaton_master_CheckedChanged(object sender, XLabs.EventArgs<bool> e)
        {
            bool b = _checkbox_notificaton_master.Checked;
            _checkbox_notificaton_promotion.IsEnabled = b;
            _checkbox_notificaton_work_progress.IsEnabled = b;
            _checkbox_notificaton_work_completion.IsEnabled = b;
        }

        void _checkbox_notificaton_work_completion_CheckedChanged(object sender, XLabs.EventArgs<bool> e)
        {
        }

        void _checkbox_notificaton_work_progress_CheckedChanged(object sender, XLabs.EventArgs<bool> e)
        {
        }

        void _checkbox_notificaton_promotion_CheckedChanged(object sender, XLabs.EventArgs<bool> e)
        {
        }

        /// <summary>
        /// Builds the whole layout, sets Content, and only then fills the fields, because
        /// create_Entry_StackLayout clears each entry's text. Setting Content is what stops
        /// OnAppearing from calling this again.
        /// </summary>
        void CreatePage()
        {
            // Order of children is the order on screen: four labelled entries split by 1-unit
            // separators, a 10-unit separator, the four checkboxes, another 10-unit separator,
            // then the two link buttons.
            var _stackContent = new StackLayout { Spacing = 0 };
            _stackContent.BackgroundColor = Color.White;
            _stackContent.Children.Add(create_Entry_StackLayout("Login", "login@email.com", _editorLogin));
            _stackContent.Children.Add(FormsSystemTools.CreateSeperatorInFormViewVertical(1));
            _stackContent.Children.Add(create_Entry_StackLayout("First Name", "Your first name", _editorFirstName));
            _stackContent.Children.Add(FormsSystemTools.CreateSeperatorInFormViewVertical(1));
            _stackContent.Children.Add(create_Entry_StackLayout("Last Name", "Your last name", _editorLastName));
            _stackContent.Children.Add(FormsSystemTools.CreateSeperatorInFormViewVertical(1));
            _stackContent.Children.Add(create_Entry_StackLayout("Phone Number", "123-456-7890", _editorPhoneNumber));
            _stackContent.Children.Add(FormsSystemTools.CreateSeperatorInFormViewVertical(10));
            _stackContent.Children.Add(_checkbox_notificaton_master);
            _stackContent.Children.Add(_checkbox_notificaton_promotion);
            _stackContent.Children.Add(_checkbox_notificaton_work_progress);
            _stackContent.Children.Add(_checkbox_notificaton_work_completion);
            _stackContent.Children.Add(FormsSystemTools.CreateSeperatorInFormViewVertical(10));
            _stackContent.Children.Add(_button_TermsAndConditions);
            _stackContent.Children.Add(_button_PrivacyPolicy);

            ScrollView scrollView = new ScrollView()
            {
                Content = _stackContent,
            };
            // A 300 by 300 white box added after the ScrollView is created; it still joins the
            // scrolled stack and adds blank space below the privacy button.
            var bv = new BoxView { BackgroundColor = Color.White, HeightRequest = 300, WidthRequest = 300, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.EndAndExpand };
            _stackContent.Children.Add(bv);

            var btn_cancel = new Button
            {
                Text = "Cancel",
                FontSize = 15,
                TextColor = Color.Black,
                BackgroundColor = Color.Silver,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            btn_cancel.Clicked += ButtonCancel_Clicked;
            var btn_save = new Button
            {
                Text = "Save",
                FontSize = 15,
                TextColor = Color.White,
                BackgroundColor = Color.Green,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            btn_save.Clicked += buttonSave_Clicked;
            // Cancel and Save sit in a horizontal row outside the ScrollView, so they stay below
            // the scrolled fields.
            StackLayout stackLayoutButton = new StackLayout
            {
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    btn_cancel,btn_save
                }
            };
            // Title bar, scrolling fields and button row are stacked top to bottom.
            Content = new StackLayout
            {
                BackgroundColor = Color.White,
                Children = {
                    _titleBar,
                    scrollView,
                    stackLayoutButton
                }
            };

            _editorLogin.TextColor = Color.Gray;
            // Any focus on the login entry is dropped at once, so it is shown greyed and cannot be
            // edited; Save never copies it back, and the reload after Save looks the customer up
            // by the stored login.
            _editorLogin.Focused += (sender, e) => _editorLogin.Unfocus();

            // These assignments must follow the create_Entry_StackLayout calls above, which set
            // every entry's text to an empty string.
            _editorLogin.Text = PhoneDataSingletonCustomer.Instance.customer.user_login;
            _editorFirstName.Text = PhoneDataSingletonCustomer.Instance.customer.personal_info.name_first;
            _editorLastName.Text = PhoneDataSingletonCustomer.Instance.customer.personal_info.name_last;
            _editorPhoneNumber.Text = PhoneDataSingletonCustomer.Instance.customer.personal_info.phone_number;

            _checkbox_notificaton_master.Checked = PhoneDataSingletonCustomer.Instance.customer.notification_settings.notification_enabled;
            _checkbox_notificaton_promotion.Checked = PhoneDataSingletonCustomer.Instance.customer.notification_settings.promotions;
            _checkbox_notificaton_work_progress.Checked = PhoneDataSingletonCustomer.Instance.customer.notification_settings.work_progress;
            _checkbox_notificaton_work_completion.Checked = PhoneDataSingletonCustomer.Instance.customer.notification_settings.work_completion;

            // Applies the loaded master value to the three options' enabled state directly,
            // whether or not assigning Checked above raised CheckedChanged.
            _checkbox_notificaton_master_CheckedChanged(null, null);

        }

        async void _button_TermsAndConditions_Clicked(object sender, EventArgs e)
        {
            // Disabling the sender stops repeat taps while the request is out; it is enabled again
            // before the result is checked, so the button works after a success or a failure.
            var gbserver = new GbServerInterface();
            // The call runs off the main thread, and the text page opens once it returns. Its
            // response_string is shown as the page text.
            ((Button)sender).IsEnabled = false;
            Com.Fenretix.HttpPostResult hspr = await System.Threading.Tasks.Task.Run(() => gbserver.GetWebContentByString(PhoneDataSingletonCustomer.Instance.termsAndConditionsHtmlLink));
            ((Button)sender).IsEnabled = true;
            // On any error code only the alert is shown and no page is pushed.
            if (hspr.error_code != Com.Fenretix.HttpPostErrorCode.Success)
            {
                await DisplayAlert("Network disconnected", "Please try again later", "Ok");
                return;
            }

            // Pushed, not shown modally, so returning lands back on this page with its edits;
            // OnAppearing then skips CreatePage.
            var tacPage = new TermsAndConditionsPage();
            tacPage.SetTermsText(hspr.response_string);
            await Navigation.PushAsync(tacPage); 

        }
        /// <summary>
        /// Same flow as the terms handler, but with the privacy link; the text is shown in the same
        /// TermsAndConditionsPage type.
        /// </summary>
        async void _button_PrivacyPolicy_Clicked(object sender, EventArgs e)
        {
            var gbserver = new GbServerInterface();
            ((Button)sender).IsEnabled = false;
            Com.Fenretix.HttpPostResult hspr = await System.Threading.Tasks.Task.Run(() => gbserver.GetWebContentByString(PhoneDataSingletonCustomer.Instance.privacyPolicyHtmlLink));
            ((Button)sender).IsEnabled = true;
            if (hspr.error_code != Com.Fenretix.HttpPostErrorCode.Success)
            {
                await DisplayAlert("Network disconnected", "Please try again later", "Ok");
                return;
            }

            var tacPage = new TermsAndConditionsPage();
            tacPage.SetTermsText(hspr.response_string);
            await Navigation.PushAsync(tacPage);
        }


        /// <summary>
        /// Only Save writes to the shared customer, so popping here drops every edit; the button is
        /// disabled so a second tap cannot pop again.
        /// </summary>
        async void ButtonCancel_Clicked(object sender, EventArgs e)
        {
            ((Button)sender).IsEnabled = false;
            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// The fields are written into the shared customer before the update is sent, so on a
        /// failed update the in-memory customer already holds the edits, though the local file is
        /// not written.
        /// </summary>
        async void buttonSave_Clicked(object sender, EventArgs e)
        {
            ((Button)sender).IsEnabled = false;
            // The update and reload calls are made directly on the handler's thread, not through
            // Task.Run as the link handlers do.
            var server = new GbCustomerInterface();
            PhoneDataSingletonCustomer.Instance.customer.personal_info.name_last = _editorLastName.Text;
            PhoneDataSingletonCustomer.Instance.customer.personal_info.name_first = _editorFirstName.Text;
            PhoneDataSingletonCustomer.Instance.customer.personal_info.phone_number = _editorPhoneNumber.Text;
            PhoneDataSingletonCustomer.Instance.customer.notification_settings.notification_enabled = _checkbox_notificaton_master.Checked;
            PhoneDataSingletonCustomer.Instance.customer.notification_settings.promotions = _checkbox_notificaton_promotion.Checked;
            PhoneDataSingletonCustomer.Instance.customer.notification_settings.work_progress = _checkbox_notificaton_work_progress.Checked;
            PhoneDataSingletonCustomer.Instance.customer.notification_settings.work_completion = _checkbox_notificaton_work_completion.Checked;
            
            // Sends the whole shared customer object, with the login unchanged from what was
            // loaded.
            var dr = server.UpdateGbCustomerProfile(PhoneDataSingletonCustomer.Instance.customer);
            var b = dr.value;
            var _error_code = dr.error_code;
            // A failed update keeps the page open with the edits, so the user can retry.
            if (_error_code != Com.Fenretix.HttpPostErrorCode.Success)
            {
                await DisplayAlert("Network failure", "Please make connections to internet, and try again", "OK");
                ((Button)sender).IsEnabled = true;
                return;
            }

            // After the update, reloading the profile by login must return a customer.
            var dr1 = server.GetGbCustomerById(PhoneDataSingletonCustomer.Instance.customer.user_login);
            // Success of the reload is judged by a non-null customer, not by its error code.
            GbCustomer oOut = dr1.value;
            var _error_code1 = dr1.error_code;
            // On a null result the page stays open with the button enabled again, and the shared
            // customer keeps the edited values.
            if (oOut == null)
            {
                await DisplayAlert("Network failure", "Please make connections to internet, and try again", "OK");
                ((Button)sender).IsEnabled = true;
            }
            else
            {
                // Replaces the shared customer with the server's copy and writes that copy to the
                // local file before closing, so the stored data is what the server returned.
                PhoneDataSingletonCustomer.Instance.customer = oOut;
                PhoneDataSingletonCustomer.Instance.WriteXmlFile();

                await Navigation.PopModalAsync(); 

            }

        }


        /// <summary>
        /// Restyles the given entry in place and clears its text, then returns a vertical stack
        /// with a small grey label above it. For example, ("Phone Number", "123-456-7890",
        /// _editorPhoneNumber) gives a label "Phone Number" over an empty entry showing the grey
        /// hint 123-456-7890.
        /// </summary>
        StackLayout create_Entry_StackLayout(string name, string placeHolderText, Entry editor)
        {
            var lb = new Label
            {
                Text = name,
                FontSize = 12,
                TextColor = Color.Gray,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            editor.Text = "";
            editor.FontSize = 20;
            editor.TextColor = Color.Black;
            editor.BackgroundColor = Color.White;
            editor.HorizontalOptions = LayoutOptions.FillAndExpand;
            editor.Placeholder = placeHolderText;
            editor.PlaceholderColor = Color.Gray;

            StackLayout displayLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    lb, editor
                },
                BackgroundColor = Color.White,
                Margin = new Thickness(4, 3)
            };
            return displayLayout;

        }

        /// <summary>
        /// Returning false leaves the back button unhandled here, so the platform's default back
        /// behaviour runs.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            return false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The layout is built and filled from the stored customer the first time the page
            // appears only, so unsaved edits stay on return from the terms or privacy page.
            if (Content == null)
                CreatePage();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Runs a full collection on every disappearance, including when the terms or privacy
            // page is pushed on top of this one.
            GC.Collect();

        }
 
    }
}
