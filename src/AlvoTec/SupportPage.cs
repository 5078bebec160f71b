/*
 * Builds a support screen: the constructor fetches the customer's frequent questions, lays out a
 * message box, two contact buttons, one block per question and answer, and a Close row, and keeps
 * the finished layout in a field. That layout becomes the page content only when OnAppearing calls
 * CreatePage. Both contact buttons go through SendContactMe, which checks the message, copies the
 * signed-in customer's details from the PhoneDataSingletonCustomer singleton into a new User,
 * posts it through customerInter and reports the outcome in a toast. The back and Close buttons
 * both pop the modal page.
 */
using System;
using Xamarin.Forms;

using TelbeDex.Forms;
using AldeTor;

namespace AlvoTec
{
    public class SupportPage : ContentPage
    {
        TitleBar _titleBar;
        /// <summary>
        /// Shared by the question fetch in the constructor and the post in SendContactMe.
        /// </summary>
        TelbeDex.GbCustomerInterface customerInter = new TelbeDex.GbCustomerInterface();
        /// <summary>
        /// Read by SendContactMe for the message text, and cleared by it after a successful post.
        /// </summary>
        GrowingEditor editorNewMessage;
        Button buttonCallMeAt;
        Button buttonEmailMeTo;

        StackLayout _page_stackLayout;
        /// <summary>
        /// Holds the fetched question group, or a newly constructed group when the fetch returns
        /// any error code other than Success.
        /// </summary>
        TelbeDex.GbQuestionAnswerGroup _frequentQuestionList;

        public SupportPage()
        {
            this.Title = "ZalmeRo";
            this.Icon = "Accounts.png";

            // Back pops a modal page, so this page is expected to be shown with a modal push.
            _titleBar = new TitleBar(this, TitleBar.BarBtnEnum.bbBackLeftRightRight);
            _titleBar.BarColor = Color.LimeGreen;
            _titleBar.Title = "Support";
            _titleBar.BtnBack.BackgroundColor = Color.Transparent;
            _titleBar.BtnBack.Source = Device.OnPlatform("ic_back.png", "ic_back.png", "Assets/Icon/back.png");
            _titleBar.BtnBack.Clicked += async (object s, EventArgs e) =>
            {
                await Navigation.PopModalAsync();
            };
            _titleBar.BtnLeft.BackgroundColor = Color.Transparent;
            _titleBar.BtnLeft.Source = Device.OnPlatform("icon.png", "icon.png", "Assets/Icon/Icon.png");

            // The 20-unit top padding applies only on iOS; OnPlatform picks its first argument
            // there, and other platforms keep the default padding.
            if ( Device.OS == TargetPlatform.iOS)
                this.Padding = new Thickness(0, Device.OnPlatform(20,0,0), 0, 0);

            // The question list is fetched synchronously inside the constructor, so the page is
            // not built until this call returns. A failed fetch leaves the list empty.
            Com.Fenretix.ObjectResult<TelbeDex.GbQuestionAnswerGroup> objResult = customerInter.GetFrequentQuestionListByCustomer(PhoneDataSingletonCustomer.Instance.customer.user_login);
            // The value is read before the error code is checked, and it is kept only when that
            // code is Success.
            _frequentQuestionList = objResult.value;
            Com.Fenretix.HttpPostErrorCode errorCode = objResult.error_code;
            if (errorCode != Com.Fenretix.HttpPostErrorCode.Success)
                _frequentQuestionList = new TelbeDex.GbQuestionAnswerGroup();

            ScrollView _scrollView;

            StackLayout scrollView_stackLayout = new StackLayout { Spacing = 0, BackgroundColor = Color.White };
            _scrollView = new ScrollView
            {
                Content = scrollView_stackLayout,
            };
            Com.Fenretix.LocaleString localstring_title = new Com.Fenretix.LocaleString()
            {
                english = "Contact Us",
                spanish = "Contáctenos",
            };
            // GetLocaleString is called once here, so the title text is fixed when the page is
            // built.
            Label labelTitle = new Label()
            {
                Text = localstring_title.GetLocaleString(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = Color.White,
                FontSize = 20,
                TextColor = Color.Black,
                Margin = new Thickness(20, 18, 20, 0)
            };
            // "Message" is a placeholder, so the blank check in SendContactMe stops a send without
            // a message.
            editorNewMessage = new GrowingEditor()
            {
                Text = "",
                Placeholder = "Message",
                VerticalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = Color.Snow,
                FontSize = 22,
                TextColor = Color.Black,
                Margin = new Thickness(5,5)
            };
            // Both texts include the phone number.
            Com.Fenretix.LocaleString localstring_callmeat = new Com.Fenretix.LocaleString()
            {
                english = "Call Me At " + PhoneDataSingletonCustomer.Instance.customer.personal_info.phone_number,
                spanish = "Llámame a " + PhoneDataSingletonCustomer.Instance.customer.personal_info.phone_number,
            };
            // The label embeds the phone number from the time the page was built and does not
            // update if it changes later.
            buttonCallMeAt = new Button()
            {
                Text = localstring_callmeat.GetLocaleString(),
                BackgroundColor = Color.DarkGray,
                FontSize = 15,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(2, 5),
            };
            // Both contact buttons run the same send path and differ only in the preference line
            // that is appended to the message.
            buttonCallMeAt.Clicked += ButtonCallMeAt_Clicked;
            // Both texts include the login used as the email address.
            Com.Fenretix.LocaleString localstring_emailmeto = new Com.Fenretix.LocaleString()
            {
                english = "Email me to " + PhoneDataSingletonCustomer.Instance.customer.user_login,
                spanish = "Enviarme un correo electrónico a " + PhoneDataSingletonCustomer.Instance.customer.user_login,
            };
            buttonEmailMeTo = new Button()
            {
                Text = localstring_emailmeto.GetLocaleString(),
                BackgroundColor = Color.DarkGray,
                FontSize = 15,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(2, 5),
            };
            buttonEmailMeTo.Clicked += ButtonEmailMeTo_Clicked;
            scrollView_stackLayout.Children.Add(labelTitle);
            scrollView_stackLayout.Children.Add(editorNewMessage);
            scrollView_stackLayout.Children.Add(buttonCallMeAt);
            scrollView_stackLayout.Children.Add(buttonEmailMeTo);

            // Each entry adds a 1-unit separator and then a question-and-answer block, so three
            // entries add six children after the four fixed ones, ten in total.
            for (int i = 0; i < _frequentQuestionList.frquentQuestionList.Count; i++)
            {
                scrollView_stackLayout.Children.Add(FormsSystemTools.CreateSeperatorInFormViewVertical(1));
                scrollView_stackLayout.Children.Add(create_Question_Answer_Entry_StackLayout(_frequentQuestionList.frquentQuestionList[i].question.GetLocaleString(), _frequentQuestionList.frquentQuestionList[i].answer.GetLocaleString()));
            }



            // Sits between the scrolling area and the Close row, with a requested height of 0.
            BoxView boxView_sepline = new BoxView
            {
                BackgroundColor = Color.Red,
                HeightRequest = 0,
                WidthRequest = 600,
                HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand,
            };

            Button buttonClose = new Button()
            {
                Text = "Close",
                BackgroundColor = Color.Silver,
                FontSize = 15,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            buttonClose.Clicked += ButtonClose_Clicked;

            StackLayout buttonLine_stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Children = {buttonClose},
            };

            // The order here sets the screen from top to bottom: title bar, scrolling content,
            // separator and Close row. The layout is assigned to the page later, in CreatePage.
            _page_stackLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                Children = {_titleBar, 
                    _scrollView,
                    boxView_sepline,
                    buttonLine_stackLayout},
            };

        }


        /// <summary>
        /// Assigns the prepared layout. It is called from OnAppearing, so each appearance sets the
        /// same layout instance again.
        /// </summary>
        void CreatePage()
        {
            this.Content = _page_stackLayout;
        }

        void ButtonCallMeAt_Clicked(object sender, EventArgs e)
        {
            SendContactMe("Prefered contact by Phone Call");
        }
        void ButtonEmailMeTo_Clicked(object sender, EventArgs e)
        {
            SendContactMe("Prefered contact by Email");
        }
        /// <summary>
        /// Rejects a blank message, builds a User from the singleton customer plus the message,
        /// posts it, and shows a success or failure toast.
        /// </summary>
        void SendContactMe(String preferedBy)
        {
            // Trim makes a whitespace-only message count as blank, so "   " shows the error toast
            // and returns without posting.
            if ( editorNewMessage.Text.Trim() == "")
            {
                Com.Fenretix.LocaleString localstring_errmsg = new Com.Fenretix.LocaleString()
                {
                    english = "Please enter subject or message in the message box.",
                    spanish = "Ingrese el asunto o mensaje en el cuadro de mensaje.",
                };
                FormsSystemTools.ToastMessage(localstring_errmsg.GetLocaleString(), true);
                return;
            }

            Com.Fenretix.User userCustomer = new Com.Fenretix.User();
            userCustomer.user_login = PhoneDataSingletonCustomer.Instance.customer.user_login;
            // The message travels in extra_key and extra_value, not in a dedicated field.
            userCustomer.extra_key = "Customer";
            // The message and the preference are joined by CRLF, so "Hi" sent by email gives
            // "Hi\r\nPrefered contact by Email".
            userCustomer.extra_value = editorNewMessage.Text + "\r\n" + preferedBy;
            userCustomer.email = PhoneDataSingletonCustomer.Instance.customer.email;
            userCustomer.personal_info.phone_number = PhoneDataSingletonCustomer.Instance.customer.personal_info.phone_number;
            userCustomer.personal_info.name_first = PhoneDataSingletonCustomer.Instance.customer.personal_info.name_first;
            userCustomer.personal_info.name_last = PhoneDataSingletonCustomer.Instance.customer.personal_info.name_last;

            // The result is used directly, without await, so the toast waits until this call
            // returns.
            var ret = customerInter.PostQuestionToAdmin(userCustomer);
            if (ret.error_code == Com.Fenretix.HttpPostErrorCode.Success)
            {
                Com.Fenretix.LocaleString localstring_ok = new Com.Fenretix.LocaleString()
                {
                    english = "Message has been posted.",
                    spanish = "El mensaje ha sido publicado.",
                };
                FormsSystemTools.ToastMessage(localstring_ok.GetLocaleString(), true);
                // The editor is cleared only on success, so a failed message stays in the box for
                // another try.
                editorNewMessage.Text = "";
            }
            else
            {
                Com.Fenretix.LocaleString localstring_fail = new Com.Fenretix.LocaleString()
                {
                    english = "Message transmission failed.",
                    spanish = "Error en la transmisión de mensajes.",
                };
                FormsSystemTools.ToastMessage(localstring_fail.GetLocaleString(), true);
            }
        }
        /// <summary>
        /// Disabling the button first stops a second tap from starting another pop while the
        /// navigation is in progress.
        /// </summary>
        async void ButtonClose_Clicked(object sender, EventArgs e)
        {
            (sender as Button).IsEnabled = false;
            await Navigation.PopModalAsync();
        }


        /// <summary>
        /// Builds one question block with a size-18 question above a size-16 answer, inset 20 at
        /// the sides and 18 above and below.
        /// </summary>
        StackLayout create_Question_Answer_Entry_StackLayout(String question, String answer)
        {
            Label labelQuestion = new Label()
            {
                Text = question,
                BackgroundColor = Color.White,
                FontSize = 18,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };
            Label labelAnswer = new Label()
            {
                Text = answer,
                BackgroundColor = Color.White,
                FontSize = 16,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };

            StackLayout stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                Margin = new Thickness(20, 18),
                Children = {labelQuestion, labelAnswer}
            };
            return stackLayout;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Content is assigned here rather than in the constructor, so the page shows nothing
            // until it first appears.
            CreatePage();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a garbage collection every time the page leaves the screen.
            GC.Collect();
        }

    }
}
