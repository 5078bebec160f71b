/*
 * Lays out a signup form inside a scroll view: two email entries, first and last name, phone
 * number, a terms checkbox beside a terms-and-conditions button, and a large rounded Signup
 * button. The constructor builds every control, picks the Signup button's corner radius per
 * platform, and wires the Cancel button to pop the page off the navigation stack. Content is
 * assigned only when the page appears, through CreatePage. SetLoginName can prefill the first
 * email entry at any time after construction, because that entry exists from the constructor on.
 * Leaving the page forces a full garbage collection.
 */
using System;
using Xamarin.Forms;

using TelbeDex;

namespace AldeTor
{
    public class SignupPage : ContentPage
    {
        /// <summary>
        /// The constructor sizes this image to 100 by 80; nothing in this class sets its Source.
        /// </summary>
        protected Image _SignupFrontImage; 

        protected Label _labelEmail;
        protected Entry _editorEmail;
        protected Label _labelEmail2;
        protected Entry _editorEmail2;
        protected Label _labelFirstName;
        protected Entry     _editorFirstName;
        protected Label _labelLastName;
        protected Entry _editorLastName;
        protected Label _labelPhoneNumber;
        protected Entry _editorPhoneNumber;

        /// <summary>
        /// An XLabs checkbox; the constructor subscribes to its CheckedChanged event.
        /// </summary>
        protected XLabs.Forms.Controls.CheckBox _checkbox_TermsAndCondtions;
        protected ButtonEx _button_TermsAndConditions;
        protected Button    _button_Signup;
        protected ButtonEx    _button_Cancel;
        private StackLayout _page_stackLayout;

        public SignupPage()
        {
            Title = "ZalmeRo";
            if (Device.OS == TargetPlatform.iOS)
            {
                // On iOS, Device.OnPlatform yields 20, which gives a 20-unit top inset. The iOS
                // case of the switch below sets the same padding again.
                Padding = new Thickness(0, Device.OnPlatform(20, 0, 0), 0, 0);
            }
            _SignupFrontImage = new Image { WidthRequest= 100, HeightRequest=80 };

            // Label texts are not set here. Each label is passed to Create_Entry_StackLayout
            // together with its caption string.
            _labelEmail = new Label();
            _labelEmail2 = new Label();
            _labelFirstName = new Label();
            _labelLastName = new Label();
            _labelPhoneNumber = new Label();

            _editorEmail = new Entry
            {
                Keyboard = Keyboard.Email
            };
            _editorEmail2 = new Entry
            {
                Keyboard = Keyboard.Email
            };
            _editorFirstName = new Entry
            {
                Keyboard = Keyboard.Text
            };
            _editorLastName = new Entry
            {
                Keyboard = Keyboard.Text
            };
            _editorPhoneNumber = new Entry
            {
                Keyboard = Keyboard.Telephone
            };
            // Each LocaleString carries both the English and the Spanish text. GetLocaleString
            // picks which one to show when the control is built.
            Com.Fenretix.LocaleString checkboxText07 = new Com.Fenretix.LocaleString { english = "Tab to Agree   ", spanish = "Tabulador para estar de acuerdo" };
            Com.Fenretix.LocaleString buttonTandCText08 = new Com.Fenretix.LocaleString { english = "Terms and Conditions", spanish = "Términos y Condiciones" };
            Com.Fenretix.LocaleString buttonSignupText09 = new Com.Fenretix.LocaleString { english = "Signup", spanish = "Regístrate" };
            Com.Fenretix.LocaleString buttonCancelText10 = new Com.Fenretix.LocaleString { english = "Cancel", spanish = "Cancelar" };

            _checkbox_TermsAndCondtions = new XLabs.Forms.Controls.CheckBox
            {
                DefaultText = checkboxText07.GetLocaleString(),
                FontSize = 15,
                BackgroundColor = Color.White,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(4, 2),
            };
            _checkbox_TermsAndCondtions.CheckedChanged += new EventHandler<XLabs.EventArgs<bool>>(_checkbox_TermsAndCondtions_CheckedChanged);
            _button_TermsAndConditions = new ButtonEx
            {
                Text = buttonTandCText08.GetLocaleString(),
                FontSize = 15,
                BackgroundColor = Color.White,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The radius starts at 40, so any platform not matched below keeps 40, including the
            // "WinPhone" case. iOS lowers it to 25.
            int cornerRadius = 40;
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    {
                        cornerRadius = 40;
                        break;
                    }
                case Device.iOS:
                    {
                        Padding = new Thickness(0, Device.OnPlatform(20, 0, 0), 0, 0);
                        cornerRadius = 25;
                        break;
                    }
                // This case matches a literal string rather than a Device constant, and it changes
                // nothing, so the default radius stays.
                case "WinPhone":
                    break;
            }
            _button_Signup = new Button
            {
                Text = "      " + buttonSignupText09.GetLocaleString() + "      ",
                FontSize = 35,
                BackgroundColor = Color.Orange,
                TextColor = Color.WhiteSmoke,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderRadius = cornerRadius
            };
            // The end of the constructor wires this button to Button_Cancel_Clicked.
            _button_Cancel = new ButtonEx
            {
                Text = buttonCancelText10.GetLocaleString(),
                FontSize = 15,
                BackgroundColor = Color.LightGray,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.Start
            };
            // This transparent, 250-unit spacer adds scrollable empty space below the Signup
            // button.
            BoxView bv = new BoxView
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 250,
                WidthRequest = 300,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            // The rows run in this order: email, repeated email, first name, last name and phone,
            // each followed by a one-unit separator. After them come the checkbox and terms button
            // side by side, then the Signup button, then the spacer.
            ScrollView sv = new ScrollView
            {
                Content = new StackLayout
                    {
                    BackgroundColor = Color.White,
                    Spacing = 0,
                    Children =
                        {
                            FormsSystemTools.Create_Entry_StackLayout( _labelEmail, "Email", _editorEmail ,"login@email.com", TextAlignment.Start),
                            FormsSystemTools.CreateSeperatorInFormViewVertical(1),
                            FormsSystemTools.Create_Entry_StackLayout( _labelEmail2, "Email Again", _editorEmail2 ,"login@email.com", TextAlignment.Start),
                            FormsSystemTools.CreateSeperatorInFormViewVertical(1),
                            FormsSystemTools.Create_Entry_StackLayout( _labelFirstName, "First Name", _editorFirstName ,"John", TextAlignment.Start),
                            FormsSystemTools.CreateSeperatorInFormViewVertical(1),
                            FormsSystemTools.Create_Entry_StackLayout( _labelLastName, "Last Name", _editorLastName ,"Smith", TextAlignment.Start),
                            FormsSystemTools.CreateSeperatorInFormViewVertical(1),
                            FormsSystemTools.Create_Entry_StackLayout( _labelPhoneNumber, "Phone Number", _editorPhoneNumber ,"000-000-0000", TextAlignment.Start),
                            FormsSystemTools.CreateSeperatorInFormViewVertical(1),
                            new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                BackgroundColor = Color.White,
                                Children =
                                {
                                    _checkbox_TermsAndCondtions,
                                    _button_TermsAndConditions,
                                }
                            },
                            _button_Signup,
                            bv,
                        }
                    }
            };

            _page_stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                Children =
                {
                    sv,
                },
            };
            _button_Cancel.Clicked += Button_Cancel_Clicked;
        }


        void CreatePage()
        {
            // This runs on every appearance and reuses the same layout instance, so text typed
            // into the entries survives leaving the page and returning.
            Content = _page_stackLayout;
        }
        /// <summary>
        /// The handler is async void because it handles an event. PopAsync returns to whichever
        /// page pushed this one, so the page has to sit on a navigation stack.
        /// </summary>
        private async void Button_Cancel_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
        /// <summary>
        /// Only the first email entry receives the login; the repeated email entry is left as it
        /// is.
        /// </summary>
        public void SetLoginName( string loginID )
        {
            _editorEmail.Text = loginID;
        }

        void _checkbox_TermsAndCondtions_CheckedChanged(object sender, XLabs.EventArgs<bool> e)
        {
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            CreatePage();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The collection is synchronous and completes before OnDisappearing returns.
            System.GC.Collect();
        }
    }
}
