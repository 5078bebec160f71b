/*
 * Shows a block of terms text in an Editor with a Close button below it, both inside a scroll
 * view. Unlike the other pages, this one sets its layout as Content in the constructor.
 * SetTermsText can therefore be called before or after the page is pushed, and the text updates in
 * place. Close pops the page from the navigation stack.
 */
using System;

using Xamarin.Forms;

namespace AldeTor
{
    public class TermsAndConditionsPage : ContentPage
    {
        protected Editor _editorTermsText;
        protected Button _button_Cancel;
        private StackLayout _page_stackLayout;

        public TermsAndConditionsPage()
        {
            // The editor starts with the placeholder text "Text" until SetTermsText replaces it.
            _editorTermsText = new Editor
            {
                Keyboard = Keyboard.Text,
                Text = "Text",
                FontSize = 15,
                TextColor = Color.Black,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(10, 10)
            };

            _editorTermsText.Focused += _editorTermsText_Focused;

            Com.Fenretix.LocaleString buttonText07 = new Com.Fenretix.LocaleString { english = "Close", spanish = "Cerrar" };

            _button_Cancel = new Button
            {
                Text = buttonText07.GetLocaleString(),
                FontSize = 15,
                BackgroundColor = Color.LightGray,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            _button_Cancel.Clicked += _button_Cancel_Clicked;
            ScrollView sv = new ScrollView
            {
                Content = new StackLayout
                {
                    BackgroundColor = Color.White,
                    Spacing = 0,
                    Children =
                    {
                        _editorTermsText,
                        _button_Cancel,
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
                }
            };

            // CreatePage is called once, here. OnAppearing does not call it again, so Content
            // stays set for the life of the page.
            CreatePage();

        }

        /// <summary>
        /// Dropping focus as soon as the editor receives it keeps the keyboard from staying up. The
        /// text can be read but not typed over.
        /// </summary>
        void _editorTermsText_Focused(object sender, FocusEventArgs e)
        {
            ((Editor)sender).Unfocus();
        }
        private async void _button_Cancel_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        public void SetTermsText(string text)
        {
            _editorTermsText.Text = text;
        }

        private void CreatePage()
        {
            Content = _page_stackLayout;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            System.GC.Collect();
        }
    }
}
