/*
 * Shows a modal page where the customer enters a card number, expiry month and year, security code
 * and zip code, then saves them. The constructor creates the controls and the Cancel and Save
 * buttons, and gives each entry a TextChanged handler that undoes edits the numeric check rejects.
 * The layout itself is only built in CreatePage, which OnAppearing calls while Content is still
 * null. CreatePage fetches the stored card entry for the user_login of
 * PhoneDataSingletonCustomer.Instance.customer and shows its values as placeholders. Save sends
 * the typed values through StripeCardRegistration.RenewStripeToken and then to the server, and
 * closes the page only when both succeed.
 */
using TelbeDex;
using TelbeDex.Forms;
using AldeTor;
using System;
using Com.Fenretix;
using Xamarin.Forms;
using system = Com.Fenretix;




namespace AlvoTec
{
    public class PaymentPage : ContentPage
    {
        TitleBar _titleBar;

        Entry _editorCardNumber;
        Entry _editorExpirationMonth;
        Entry _editorExpirationYear;
        Entry _editorCardSecurityCode;
        Entry _editorZipCode;

        Label _labelBrand;

        BoxView empty_Spacing;

        StackLayout bottom_stackLayout;

        Button _buttonCancel;
        Button _buttonSave;

        /// <summary>
        /// Filled in CreatePage from the server's copy of the card. Save builds a new
        /// CreditCardEntry from the typed text instead of editing this one.
        /// </summary>
        CreditCardEntry _creditcardEntry = null;

        /// <summary>
        /// Used by CreatePage to fetch the stored card and by Save to update it, both keyed by the
        /// singleton customer's user_login.
        /// </summary>
        TelbeDex.GbCustomerInterface _customerInterface = new TelbeDex.GbCustomerInterface();


        public PaymentPage()
        {
            Title = "ZalmeRo";
            Icon = "Accounts.png";

            //TitleBar
            _titleBar = new TitleBar(this, TitleBar.BarBtnEnum.bbBackLeftRightRight);

            _titleBar.BarColor = Color.LimeGreen;

            _titleBar.Title = "Payment";

            this._titleBar.BtnBack.BackgroundColor = Color.Transparent;
            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so
            // only the third platform uses the Assets path.
            this._titleBar.BtnBack.Source = Device.OnPlatform<string>("ic_back.png", "ic_back.png", "Assets/Icon/back.png");
            this._titleBar.BtnBack.Clicked += async (s, e) => { await Navigation.PopModalAsync(); };

            this._titleBar.BtnLeft.BackgroundColor = Color.Transparent;
            this._titleBar.BtnLeft.Source = Device.OnPlatform<string>("icon.png", "icon.png", "Assets/Icon/Icon.png");

            //page
            if (Device.OS == TargetPlatform.iOS)
            {
                // Inside this iOS-only branch OnPlatform picks its first argument, so the page
                // gets a 20-unit top inset and the other platforms get none.
                Padding = new Thickness(0, Device.OnPlatform<int>(20, 0, 0), 0, 0);
            }

            _editorCardNumber = new Entry()
            {
                Keyboard = Keyboard.Numeric
            };
            // Rolls back edits that SystemCrossTools.ValidateNumericText rejects with a limit of
            // 20. Setting Text raises TextChanged again, this time with the restored old text.
            // Null or whitespace-only text such as "  " is replaced with "". The event that raises
            // with "" then skips both branches, so the handler does not loop.
            _editorCardNumber.TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                if (string.IsNullOrWhiteSpace(e.NewTextValue) != true)
                {
                    bool retVal = SystemCrossTools.ValidateNumericText(e.NewTextValue, 20);
                    if (retVal == false)
                    {
                        _editorCardNumber.Text = e.OldTextValue;
                    }
                }
                else
                {
                    //if e.NewTextValue is Empty, it must be deleted all.
                    if (e.NewTextValue != "")
                    {
                        _editorCardNumber.Text = "";
                    }
                }
            };

            _editorExpirationMonth = new Entry()
            {
                Keyboard = Keyboard.Numeric
            };
            // Same rollback rule as the card number, with a limit of 2.
            _editorExpirationMonth.TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                if (string.IsNullOrWhiteSpace(e.NewTextValue) != true)
                {
                    bool retVal = SystemCrossTools.ValidateNumericText(e.NewTextValue, 2);
                    if (retVal == false)
                    {
                        _editorExpirationMonth.Text = e.OldTextValue;
                    }
                }
                else
                {
                    //if e.NewTextValue is Empty, it must be deleted all.
                    if (e.NewTextValue != "")
                    {
                        _editorExpirationMonth.Text = "";
                    }
                }
            };

            _editorExpirationYear = new Entry()
            {
                Keyboard = Keyboard.Numeric
            };
            // Same rollback rule, with a limit of 4.
            _editorExpirationYear.TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                if (string.IsNullOrWhiteSpace(e.NewTextValue) != true)
                {
                    bool retVal = SystemCrossTools.ValidateNumericText(e.NewTextValue, 4);
                    if (retVal == false)
                    {
                        _editorExpirationYear.Text = e.OldTextValue;
                    }
                }
                else
                {
                    //if e.NewTextValue is Empty, it must be deleted all.
                    if (e.NewTextValue != "")
                    {
                        _editorExpirationYear.Text = "";
                    }
                }
            };

            // IsPassword masks the typed digits. The rollback rule uses a limit of 4.
            _editorCardSecurityCode = new Entry()
            {
                Keyboard = Keyboard.Numeric,
                IsPassword = true
            };
            _editorCardSecurityCode.TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                if (string.IsNullOrWhiteSpace(e.NewTextValue) != true)
                {
                    bool retVal = SystemCrossTools.ValidateNumericText(e.NewTextValue, 4);
                    if (retVal == false)
                    {
                        _editorCardSecurityCode.Text = e.OldTextValue;
                    }
                }
                else
                {
                    //if e.NewTextValue is Empty, it must be deleted all.
                    if (e.NewTextValue != "")
                    {
                        _editorCardSecurityCode.Text = "";
                    }
                }
            };

            _labelBrand = new Label()
            {
                TextColor = Color.Gray,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            // Same rollback rule, with a limit of 5.
            _editorZipCode = new Entry()
            {
                Keyboard = Keyboard.Numeric
            };
            _editorZipCode.TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                if (string.IsNullOrWhiteSpace(e.NewTextValue) != true)
                {
                    bool retVal = SystemCrossTools.ValidateNumericText(e.NewTextValue, 5);
                    if (retVal == false)
                    {
                        _editorZipCode.Text = e.OldTextValue;
                    }
                }
                else
                {
                    //if e.NewTextValue is Empty, it must be deleted all.
                    if (e.NewTextValue != "")
                    {
                        _editorZipCode.Text = "";
                    }
                }
            };

            //Buttons

            // Cancel
            _buttonCancel = new Button
            {
                Text = "Cancel",
                FontSize = 15,
                TextColor = Color.Black,
                BackgroundColor = Color.Silver,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Cancel closes the modal without saving anything.
            _buttonCancel.Clicked += ButtonCancel_Clicked;


            // Save
            _buttonSave = new Button
            {
                Text = "Save",
                FontSize = 15,
                TextColor = Color.White,
                BackgroundColor = Color.Gray,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            _buttonSave.Clicked += buttonSave_Clicked;

            // A fixed 300 by 300 white block below the form that adds empty scroll room under the
            // last field.
            empty_Spacing = new BoxView()
            {
                BackgroundColor = Color.White,
                HeightRequest = 300,
                WidthRequest = 300,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand
            };

            // Sits outside the ScrollView in CreatePage, so Cancel and Save stay visible while the
            // form scrolls.
            bottom_stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Children = {
          
                    _buttonCancel,
                    _buttonSave,

                } //END OF CHILDREN
            };
        }

        /// <summary>
        /// Stacks the card number, then one horizontal row with month, year and security code, then
        /// the zip code. A one-unit separator follows each of these three blocks. Each entry passes
        /// through create_Entry_StackLayout, which clears its text and sets a generic placeholder.
        /// </summary>
        StackLayout CreateEditCreditCard_stacklayout()
        {
            StackLayout createEditCreditCard_stacklayout = new StackLayout()
            {
                BackgroundColor = Color.White,
                Spacing = 0,
                Margin = new Thickness(0, 10),
            };

            createEditCreditCard_stacklayout.Children.Add(create_Entry_StackLayout("Credit Card Number", "0000 0000 0000 0000", _editorCardNumber));
            createEditCreditCard_stacklayout.Children.Add(FormsSystemTools.CreateSeperatorInFormViewVertical(1));

            //1 rows stacklayout
            StackLayout createCreditCardInfo_row_stacklayout = new StackLayout()
            {
                Spacing = 0,
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Horizontal
            };

            createCreditCardInfo_row_stacklayout.Children.Add(create_Entry_StackLayout("Expiration Month", "00", _editorExpirationMonth));
            createCreditCardInfo_row_stacklayout.Children.Add(create_Entry_StackLayout("Expiration Year", "0000", _editorExpirationYear));
            createCreditCardInfo_row_stacklayout.Children.Add(create_Entry_StackLayout("Security Code", "000", _editorCardSecurityCode));


            StackLayout editCreditCard_stacklayout = createCreditCardInfo_row_stacklayout;

            createEditCreditCard_stacklayout.Children.Add(editCreditCard_stacklayout);
            createEditCreditCard_stacklayout.Children.Add(FormsSystemTools.CreateSeperatorInFormViewVertical(1));
            createEditCreditCard_stacklayout.Children.Add(create_Entry_StackLayout("Zip Code", "00000", _editorZipCode));
            createEditCreditCard_stacklayout.Children.Add(FormsSystemTools.CreateSeperatorInFormViewVertical(1));

            return createEditCreditCard_stacklayout;
        }


        void CreatePage()
        {
            ScrollView createPage_scrollView = new ScrollView()
            {
                Content = new StackLayout
                {
                    Spacing = 0,
                    BackgroundColor = Color.White,
                    Children = {
                    //Edit credit card
                    CreateEditCreditCard_stacklayout(),
                    empty_Spacing
                    } //END OF CHILDREN
                } //END OF Content
            };

            // This runs after CreateEditCreditCard_stacklayout has been called in the ScrollView
            // initializer above. The generic placeholders set there are therefore replaced by the
            // stored values below.
            Com.Fenretix.ObjectResult<Com.Fenretix.CreditCardEntry> objectResult = _customerInterface.GetCreditCardEntryByCustomerId(PhoneDataSingletonCustomer.Instance.customer.user_login);

            _creditcardEntry = objectResult.value;

            // Zero means the lookup succeeded. The stored card values then become placeholders, so
            // a blank field still shows what is on record.
            if (objectResult.error_code == 0)
            {
                //レジストリに存在している為
                this._editorCardNumber.Placeholder = _creditcardEntry.creditCard.number;
                this._editorExpirationMonth.Placeholder = _creditcardEntry.creditCard.expire_month;
                this._editorExpirationYear.Placeholder = _creditcardEntry.creditCard.expire_year;

                this._editorCardSecurityCode.Placeholder = _creditcardEntry.creditCard.security_code;
                this._editorZipCode.Placeholder = _creditcardEntry.creditCard.zip_code;
                this._labelBrand.Text = _creditcardEntry.creditCard.brand;


                // each field not exist , set default value
                if (_creditcardEntry.creditCard.number == "")
                {
                    _editorCardNumber.Placeholder = "0000000000000000";
                }
                if (_creditcardEntry.creditCard.expire_month == "")
                {
                    _editorExpirationMonth.Placeholder = "00";
                }
                if (_creditcardEntry.creditCard.expire_year == "")
                {
                    _editorExpirationYear.Placeholder = "0000";
                }
                if (_creditcardEntry.creditCard.security_code == "")
                {
                    _editorCardSecurityCode.Placeholder = "000";
                }
                if (_creditcardEntry.creditCard.zip_code == "")
                {
                    _editorZipCode.Placeholder = "00000";
                }
                if (_creditcardEntry.creditCard.brand == "")
                {
                    _labelBrand.Text = "----";
                }
            }
            else
            {
                // If the lookup fails, dashes show in every field and the brand label.
                this._editorCardNumber.Placeholder = "----------";
                this._editorExpirationMonth.Placeholder = "--";
                this._editorExpirationYear.Placeholder = "----";
                this._editorCardSecurityCode.Placeholder = "---";
                this._editorZipCode.Placeholder = "-----";
                this._labelBrand.Text = "----";

            }

            this.Content = new StackLayout
            {
                BackgroundColor = Color.White,
                Children = {
                    _titleBar,
                    createPage_scrollView,
                    bottom_stackLayout
                } //END OF CHILDREN
            };
        }

        /// <summary>
        /// Asks for confirmation and returns to the navigation root only when the user answers Yes.
        /// If the user answers No, the page stays.
        /// </summary>
        async void ButtonServicePlanCancel_Clicked(object sender, EventArgs e)
        {
            bool answer = await DisplayAlert("Service", "Are you sure to cancel the service?", "Yes", "No");

            if (answer)
            {
                await Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// The button is disabled before the awaited pop, so a second tap while the pop runs does
        /// nothing.
        /// </summary>
        async void ButtonCancel_Clicked(object sender, EventArgs e)
        {
            (sender as Button).IsEnabled = false;


            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// Sends the typed text exactly as it is, including empty or null fields. The brand is not
        /// copied into the new entry.
        /// </summary>
        async void buttonSave_Clicked(object sender, EventArgs e)
        {
            CreditCardEntry creditcardEntry;

            creditcardEntry = new CreditCardEntry();
            creditcardEntry.creditCard.number = _editorCardNumber.Text;
            creditcardEntry.creditCard.expire_month = _editorExpirationMonth.Text;
            creditcardEntry.creditCard.expire_year = _editorExpirationYear.Text;
            creditcardEntry.creditCard.security_code = _editorCardSecurityCode.Text;
            creditcardEntry.creditCard.zip_code = _editorZipCode.Text;

            // register credit card.
           StripeTokenResponse response =  StripeCardRegistration.RenewStripeToken(creditcardEntry);
            // A non-empty error from the token renewal is shown as a toast. The method then
            // returns before any server update, leaving the page open with the typed values.
            if (response.error != "")
            {
                FormsSystemTools.ToastMessage(response.error,true);
                return;
            }
            else
            {
                // renew done 
                // update credit card entry
                system.ObjectResult<CreditCardEntry> objectResult
                    = _customerInterface.UpdateCreditCardEntryByCustomerId(
                        PhoneDataSingletonCustomer.Instance.customer.user_login,
                        creditcardEntry);

                var value = objectResult.value;

                var errorCode = objectResult.error_code;
                // A card entry the server did not keep is told, and the page stays open.
                if (errorCode != HttpPostErrorCode.Success)
                {
                    await DisplayAlert("Network failure", "Please make connections to internet, and try again", "OK");
                    return;
                }
            }

            // Reached only when token renewal and the server update both succeed.
            await Navigation.PopModalAsync();
        }

        protected override bool OnBackButtonPressed()
        {
            // true: unable backbutton, false: able backbutton
            base.OnBackButtonPressed();
            // Returning false lets the platform carry out its normal back navigation after the
            // base call.
            return false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Built the first time only, so partly typed card data stays when the page reappears.
            if (Content == null)
                CreatePage();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Forces a full garbage collection every time the page leaves the screen, including
            // when another page is pushed over it.
            System.GC.Collect();
        }

        /// <summary>
        /// Works directly on the passed Entry, so the page's own field is the control placed in the
        /// layout. Setting Text to "" clears any typed value, which the guard in OnAppearing keeps
        /// from happening twice. The resulting TextChanged event ends in the handler's empty-text
        /// branch and changes nothing.
        /// </summary>
        StackLayout create_Entry_StackLayout(string title, string placeHolderText, Entry editor)
        {

            Label lablel1 = new Label()
            {
                Text = title,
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

            //StackLayout
            StackLayout createCreditCardInfo_stacklayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                Margin = new Thickness(10, 3),
                Children = {
                    lablel1, editor
            
                    } //END OF CHILDREN
            };

            return createCreditCardInfo_stacklayout;
        }

        /// <summary>
        /// Builds the same titled block as create_Label_StackLayout's entry version, but with a
        /// second Label showing placeHolderText as fixed black text instead of an Entry.
        /// </summary>
        StackLayout create_Label_StackLayout(string title, string placeHolderText)
        {

            Label lablel1 = new Label()
            {
                Text = title,
                FontSize = 12,
                TextColor = Color.Gray,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            Label label2 = new Label()
            {

                Text = placeHolderText,
                FontSize = 20,
                TextColor = Color.Black,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(2, 5),
            };

            //StackLayout
            StackLayout createCreditCardInfo_stacklayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                Margin = new Thickness(10, 3),
                Children = {
                    lablel1 , label2
                    } //END OF CHILDREN
            };

            return createCreditCardInfo_stacklayout;
        }
    }
}
