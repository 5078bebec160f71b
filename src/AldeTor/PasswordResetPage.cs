/*
 * Builds a password reset form inside a scroll view: a message label, a numeric passcode entry, a
 * masked new-password entry and a submit button. The constructor creates every control and the
 * layout once, but it leaves the page without Content. OnAppearing calls CreatePage, which fills
 * in the label texts from _user_login and only then assigns the layout as Content. A caller
 * therefore has to set _user_login before the page appears for the message to show that login.
 * Each time the page disappears, a full garbage collection is forced.
 */
using System;

using Xamarin.Forms;

using TelbeDex;

namespace AldeTor
{
    public class PasswordResetPage : ContentPage
    {
        protected Label     _labelEmail;
        protected Label     _labelPasscode;
        protected Entry     _editorPasscode;
        protected Label     _labelPassword;
        protected Entry     _editorPassword;
        protected Button    _button_Submit;
        protected StackLayout _page_stackLayout;

        /// <summary>
        /// This value goes between blank lines in the email label. It stays "unknown" unless a
        /// caller overwrites it before OnAppearing runs.
        /// </summary>
        public string _user_login = "unknown";

        public PasswordResetPage()
        {
            // LocaleString holds both the English and the Spanish text, and GetLocaleString
            // returns the one to show.
            Com.Fenretix.LocaleString title09 = new Com.Fenretix.LocaleString { english = "ZalmeRo Password Reset", spanish = "Restablecimiento de contraseña ZalmeRo" };
            Title = title09.GetLocaleString();
            Icon = "Accounts.png";
            if (Device.OS == TargetPlatform.iOS)
            {
                // Device.OnPlatform returns its first argument on iOS, so the top padding inside
                // this branch is 20.
                Padding = new Thickness(0, Device.OnPlatform(20, 0, 0), 0, 0);
            }
            _labelEmail = new Label
            {
                Text = "Email",
                FontSize = 18,
                BackgroundColor = Color.Transparent,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 10)
            };
            // Text stays empty here; CreatePage sets it later, and sets the password label's text
            // too.
            _labelPasscode = new Label();
            _editorPasscode = new Entry()
            {
                Keyboard = Keyboard.Numeric,
                IsPassword = false
            };
            _labelPassword = new Label();
            _editorPassword = new Entry()
            {
                Keyboard = Keyboard.Plain,
                IsPassword = true
            };
            Com.Fenretix.LocaleString buttonText11 = new Com.Fenretix.LocaleString { english = "Submit", spanish = "Enviar" };
            _button_Submit = new Button
            {
                Text = buttonText11.GetLocaleString(),
                FontSize = 20,
                BackgroundColor = Color.LightGreen,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // This transparent spacer is 250 units tall and leaves empty, scrollable room below
            // the submit button.
            BoxView bv = new BoxView
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 250,
                WidthRequest = 300,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            ScrollView sv = new ScrollView
            {
                Content = new StackLayout
                {
                    BackgroundColor = Color.White,
                    Spacing = 0,
                    Children =
                    {
                        _labelEmail,
                        FormsSystemTools.CreateSeperatorInFormViewVertical(10, Color.White),
                        FormsSystemTools.Create_Entry_StackLayout( _labelPasscode, "Passcode", _editorPasscode ,"000000", TextAlignment.Center),
                        FormsSystemTools.CreateSeperatorInFormViewVertical(1),
                        FormsSystemTools.Create_Entry_StackLayout( _labelPassword, "New Password", _editorPassword ,"******", TextAlignment.Center),
                        FormsSystemTools.CreateSeperatorInFormViewVertical(10, Color.White),
                        _button_Submit,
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
        }
        private void CreatePage()
        {
            Com.Fenretix.LocaleString labelEmailStr_main09 = new Com.Fenretix.LocaleString { english = "A passcode was sent to ", spanish = "Se envió un código de acceso a" };
            Com.Fenretix.LocaleString labelEmailStr_main10 = new Com.Fenretix.LocaleString { english = "Please check your email, and also junk folder in your email as well", spanish = "Revise su correo electrónico y también la carpeta de correo no deseado en su correo electrónico también" };
            Com.Fenretix.LocaleString labelPasscodeStr11 = new Com.Fenretix.LocaleString { english = "Enter the One-time passcode", spanish = "Ingrese el código de acceso de un solo uso" };

            // Each "\r\n\r\n" adds a line break plus an empty line. With the default login, the
            // label reads the sent-to sentence, a blank line, "unknown", a blank line, then the
            // check-email sentence.
            _labelEmail.Text = labelEmailStr_main09.GetLocaleString() + "\r\n\r\n" + _user_login + "\r\n\r\n" + labelEmailStr_main10.GetLocaleString();
            _labelPasscode.Text = labelPasscodeStr11.GetLocaleString();
            _labelPassword.Text = "New password";

            // Content is assigned here, not in the constructor, so the page is blank until it
            // first appears. Later appearances reassign the same layout, so the controls and their
            // typed values are kept.
            Content = _page_stackLayout;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            CreatePage();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // GC.Collect runs synchronously, so the collection finishes before OnDisappearing
            // returns.
            System.GC.Collect();
        }
    }
}
