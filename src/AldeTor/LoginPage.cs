/*
 * Builds a login form in the constructor: a header image, email and password entry blocks, a terms
 * checkbox and button, sign-up and sign-in buttons, a forgot-password link and a blank spacer, all
 * stacked inside a scroll view. The page shows nothing until OnAppearing calls CreatePage.
 * CreatePage replaces the captions with text from LocaleString and only then sets the page
 * content. The controls are protected and CreatePage is virtual, so a derived page can attach
 * handlers and extend the form. Leaving the page forces a garbage collection.
 */
#define Beta
#define APK
using System;
using Xamarin.Forms;
using XLabs;
using XLabs.Forms.Controls;
using XLabs.Forms;
using CheckBox = XLabs.Forms.Controls.CheckBox;

using System.Net.Http;
using System.Net.Http.Headers;


using Newtonsoft.Json;
using Com.Fenretix;
using Newtonsoft.Json.Linq;

namespace AldeTor
{
    public class LoginPage : ContentPage
    {


        protected Image _LoginFrontImage;

        protected Label _labelEmail = new Label();
        protected Entry _editorEmail = new Entry() { Keyboard = Keyboard.Email };
        protected Label _labelPassword = new Label();
        protected Entry _editorPassword = new Entry() { Keyboard = Keyboard.Plain, IsPassword = true };

        protected CheckBox _checkbox_TermsAndCondtions;
        protected ButtonEx _button_TermsAndConditions;

        protected Button _button_Signin;
        protected ButtonEx _button_ForgotPassword;
        protected ButtonEx _button_Signup;

        private ScrollView _scroll_layout;
        protected StackLayout _mainList_stackLayout;
        private StackLayout _page_stackLayout;

        public LoginPage()
        {
            Title = "ZalmeRo";

            // On iOS the page gets 20 units of top padding, since Device.OnPlatform returns its
            // first argument there.
            if (Device.OS == TargetPlatform.iOS)
            {
                Padding = new Thickness(0, Device.OnPlatform(20, 0, 0), 0, 0);
            }

            _LoginFrontImage = new Image { WidthRequest = 300, HeightRequest = 100 };

            int btn_radius = 40;

            // Android keeps the sign-in button's corner radius at 40, while iOS uses 25 and sets
            // the same 20 top padding again; any other platform keeps 40.
            switch (Device.RuntimePlatform)
            {
                case "Android":
                    btn_radius = 40;
                    break;
                case "iOS":
                    Padding = new Thickness(0, Device.OnPlatform(20, 0, 0), 0, 0);
                    btn_radius = (int)(25);
                    break;
            }


            // These first captions are temporary: CreatePage overwrites them each time the page
            // appears.
            _checkbox_TermsAndCondtions = new CheckBox
            {
                DefaultText = "Tab to Agree",
                FontSize = (15),
                TextColor = Color.Black,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(4, 2)
            };
            _checkbox_TermsAndCondtions.CheckedChanged += _checkbox_TermsAndCondtions_CheckedChanged;

            _button_TermsAndConditions = new ButtonEx
            {
                Text = "Term and Conditions",
                FontSize = (15),
                TextColor = Color.Black,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,

            };

            _button_Signin = new Button
            {
                Text = "      Sign In      ",
                FontSize = (35),
                TextColor = Color.WhiteSmoke,
                BackgroundColor = Color.SkyBlue,
                HorizontalOptions = LayoutOptions.FillAndExpand

            };
            // Set after the initializer so the platform-specific radius from the switch is the one
            // used.
            _button_Signin.BorderRadius = btn_radius;

            _button_ForgotPassword = new ButtonEx
            {
                Text = "Forgot Password",
                FontSize = (20),
                TextColor = Color.Blue,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start
            };

            _button_Signup = new ButtonEx
            {
                Text = " Sign Up ",
                FontSize = (20),
                HeightRequest = 35,
                WidthRequest = 150,
                TextColor = Color.Black,
                BackgroundColor = Color.PowderBlue,
                HorizontalOptions = LayoutOptions.Start
            };

            // This transparent 250-high box goes last and leaves empty space below the
            // forgot-password link inside the scroll view.
            BoxView bv = new BoxView();
            bv.BackgroundColor = Color.Transparent;
            bv.HeightRequest = 250;
            bv.WidthRequest = 300;
            bv.HorizontalOptions = LayoutOptions.CenterAndExpand;
            bv.VerticalOptions = LayoutOptions.EndAndExpand;

            // Add a ScrollView to the page:        
            _scroll_layout = new ScrollView();

            // Define the StackLayout:
            _mainList_stackLayout = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = Color.White
            };



            // Children appear from top to bottom in the order added: image, separator, email
            // block, separator, password block, separator, terms row, sign-up/sign-in row, a
            // 10-high white gap, forgot password, spacer.
            _mainList_stackLayout.Children.Add(_LoginFrontImage);
            _mainList_stackLayout.Children.Add(FormsSystemTools.CreateSeperatorInFormViewVertical(1));
            // The label and entry fields are passed in, so the page keeps references through which
            // the typed email and password can be read.
            _mainList_stackLayout.Children.Add(FormsSystemTools.Create_Entry_StackLayout(_labelEmail, "Email", _editorEmail, "login@email.com", TextAlignment.Start));
            _mainList_stackLayout.Children.Add(FormsSystemTools.CreateSeperatorInFormViewVertical(1));
            _mainList_stackLayout.Children.Add(FormsSystemTools.Create_Entry_StackLayout(_labelPassword, "Password", _editorPassword, "******", TextAlignment.Start));
            _mainList_stackLayout.Children.Add(FormsSystemTools.CreateSeperatorInFormViewVertical(1));
            _mainList_stackLayout.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, BackgroundColor = Color.White, Children = { _checkbox_TermsAndCondtions, _button_TermsAndConditions } });
            _mainList_stackLayout.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, BackgroundColor = Color.White, Children = { _button_Signup, _button_Signin } });
            _mainList_stackLayout.Children.Add(FormsSystemTools.CreateSeperatorInFormViewVertical(10, Color.White));
            _mainList_stackLayout.Children.Add(_button_ForgotPassword);
            _mainList_stackLayout.Children.Add(bv);


            _scroll_layout.Content = _mainList_stackLayout;

            // This layout holds the scroll view but is not assigned to Content here; CreatePage
            // does that.
            _page_stackLayout =
                new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    BackgroundColor = Color.White,
                    Children = { _scroll_layout }
                };
        }

        private void _checkbox_TermsAndCondtions_CheckedChanged(object sender, EventArgs<bool> e)
        {

        }

        protected virtual void CreatePage()
        {
            // Each LocaleString carries English and Spanish text; the caption used is whatever
            // GetLocaleString returns for it.
            LocaleString term_agree = new LocaleString();
            term_agree.english = "Tab to Agree   ";
            term_agree.spanish = "Tabulador para estar de acuerdo";
            LocaleString terms_and_condition = new LocaleString();
            terms_and_condition.english = "Terms and Conditions";
            terms_and_condition.spanish = "Términos y Condiciones";
            LocaleString signup = new LocaleString();
            signup.english = "Signup";
            signup.spanish = "Regístrate";
            LocaleString signin = new LocaleString();
            signin.english = "Sign In";
            signin.spanish = "Iniciar sesión";
            LocaleString forgotpassword = new LocaleString();
            forgotpassword.english = "Forgot Password";
            forgotpassword.spanish = "Se te olvidó tu contraseña";

            // The same text is used for the default, checked and unchecked states, so the caption
            // does not change when the box is toggled.
            _checkbox_TermsAndCondtions.DefaultText = term_agree.GetLocaleString();
            _checkbox_TermsAndCondtions.CheckedText = term_agree.GetLocaleString();
            _checkbox_TermsAndCondtions.UncheckedText = term_agree.GetLocaleString();
            _button_TermsAndConditions.Text = terms_and_condition.GetLocaleString();
            _button_Signin.Text = signin.GetLocaleString();
            _button_ForgotPassword.Text = forgotpassword.GetLocaleString();
            _button_Signup.Text = signup.GetLocaleString();
            // Runs on every appearance, but it reassigns the same layout object, so the existing
            // controls and anything typed into them stay in place.
            base.Content = _page_stackLayout;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Captions are refreshed every time the page comes into view, not just once at
            // construction.
            CreatePage();

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Forces a full collection each time the page leaves view.
            System.GC.Collect();
        }
    }
}
