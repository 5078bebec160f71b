/*
 * Shows an edit page for one land property held in
 * PhoneDataSingletonCustomer.Instance.editLandPropertyCopy, with its full address and five yes/no
 * yard questions, a Save button and a title-bar action that removes the location. The constructor
 * loads each stored answer into a YesNoAnswer object, and the question rows change that object in
 * place when their buttons are pressed. Save writes the answers back to the copy, sends the
 * customer's whole property group to the server, reloads the customer, writes the XML file and
 * returns to the root page. Removal first asks the server for a job status per service type, and
 * refuses while any job is pending or any lookup fails. Both paths clear editLandPropertyCopy once
 * they finish.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using TelbeDex;
using Com.Fenretix;
using AldeTor;
using Plugin.FirebasePushNotification;
using TelbeDex.Forms;

namespace AlvoTec
{
    public class LocationInfoEditDetailsPage : ContentPage
    {
        protected TelbeDex.Forms.TitleBar _titleBar;
        protected Label _labelAddress = null;

        /// <summary>
        /// Each answer holder is shared with the pair of buttons built for its question, so a click
        /// changes this object and Save later reads its answerState back.
        /// </summary>
        protected YesNoAnswer _isFence = new YesNoAnswer();
        protected YesNoAnswer _isHills = new YesNoAnswer();
        protected YesNoAnswer _isPet = new YesNoAnswer();
        protected YesNoAnswer _isSprinklers = new YesNoAnswer();
        protected YesNoAnswer _isPool = new YesNoAnswer();

        protected ButtonEx _buttonNext = null;

        /// <summary>
        /// Built in the constructor and only shown once CreatePage assigns it as the page content.
        /// </summary>
        private StackLayout page_stackLayout;

        /// <summary>
        /// Used for every server call on this page: the job status lookups, the property list
        /// update and the customer reload.
        /// </summary>
        protected GbCustomerInterface customerInter = new GbCustomerInterface();

        /// <summary>
        /// Reads editLandPropertyCopy for the address and the five answers, so the copy must be set
        /// before the page is created; a null copy throws a NullReferenceException here.
        /// </summary>
        public LocationInfoEditDetailsPage()
        {
            _titleBar = new TelbeDex.Forms.TitleBar(this, TelbeDex.Forms.TitleBar.BarBtnEnum.bbBackLeftRightRight);
            _titleBar.BarColor = Color.LimeGreen;
            _titleBar.Title = "Edit Location Details";

            _titleBar.BtnBack.BackgroundColor = Color.Transparent;
            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so
            // only the third platform uses the Assets path.
            _titleBar.BtnBack.Source = Device.OnPlatform("ic_back.png", "ic_back.png", "Assets/Icon/back.png");
            _titleBar.BtnBack.Clicked += async (s, e) => {

                await Navigation.PopAsync();
            };

            _titleBar.BtnLeft.BackgroundColor = Color.Transparent;
            _titleBar.BtnLeft.Source = Device.OnPlatform("icon.png", "icon.png", "Assets/Icon/Icon.png");
            _titleBar.BtnLeft.Clicked += (s, e) => {
            };

            _titleBar.BtnRightRight.BackgroundColor = Color.Transparent;
            _titleBar.BtnRightRight.Source = Device.OnPlatform("menu_3dots.png", "menu_3dots.png", "Assets/Icon/menu_3dots.png");
            _titleBar.BtnRightRight.Clicked += async (s, e) => {

                // Nothing can be removed when no property is being edited.
                if (PhoneDataSingletonCustomer.Instance.editLandPropertyCopy == null)
                {
                    return;
                }

                if (!await DisplayAlert("Location", "Want remove the location ?", "Yes", "No"))
                {
                    return;
                }

                // Both prompts must be answered Yes; a No on this second one falls into the empty
                // branch and leaves everything as it was.
                if (!await DisplayAlert("Remove the location", "Are you sure to remove ?", "Yes", "No"))
                {
                }
                else
                {
                    // The safe address is the key that matches the property in the job query and
                    // in both local lists below.
                    String removeAddress = PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.location.GetSafeAddress();

                    bool isPendingJobError = false;
                    // Every service type except Unknown is checked in turn, and the loop stops at
                    // the first type that blocks removal.
                    foreach (EnumJobServiceType tp in Enum.GetValues(typeof(EnumJobServiceType)))
                    {
                        if (tp == EnumJobServiceType.Unknown)
                        {
                            continue;
                        }

                        // An order holding only the address and the job type serves as the query
                        // for that type's current job status.
                        GbServiceOrder order = new GbServiceOrder();
                        order.landPropertySafeAddress = removeAddress;
                        order.jobType = tp;

                        ObjectResult<GbJobStatus> result = customerInter.GetGbJobStatusByServiceOrder(order);

                        if (result.error_code == HttpPostErrorCode.Success)
                        {
                            GbJobStatus gbJobStatus = result.value;

                            // Requested, Assigned, Accepted, OnTheWay and Started all count as
                            // pending; any other status lets the loop go on to the next type.
                            if (gbJobStatus.job_current_status == EnumJobStatusType.Requested)
                            {
                                isPendingJobError = true;
                                break;
                            }
                            if (gbJobStatus.job_current_status == EnumJobStatusType.Assigned)
                            {
                                isPendingJobError = true;
                                break;
                            }
                            if (gbJobStatus.job_current_status == EnumJobStatusType.Accepted)
                            {
                                isPendingJobError = true;
                                break;
                            }
                            if (gbJobStatus.job_current_status == EnumJobStatusType.OnTheWay)
                            {
                                isPendingJobError = true;
                                break;
                            }
                            if (gbJobStatus.job_current_status == EnumJobStatusType.Started)
                            {
                                isPendingJobError = true;
                                break;
                            }
                        }
                        else
                        {
                            // A failed lookup counts the same as a pending job, so removal only
                            // goes ahead after a successful answer for every type.
                            isPendingJobError = true;
                            break;
                        }
                    }

                    // The handler ends here with both lists untouched, since nothing has been
                    // removed yet.
                    if (isPendingJobError)
                    {
                        await DisplayAlert("Pending orders exist", "Can't remove the address at this time. Please wait until the pending orders are " +
                            "completed, and try again", "OK");

                        return;
                    }

                    // Kept to put back if the server does not take the change.
                    var keptProperties = new List<GbLandProperty>(PhoneDataSingletonCustomer.Instance.landPropertyGroup.landPropertyList);
                    // These are new lists holding the same entries, so the Remove calls on the
                    // live lists below leave them intact.
                    var keptAddresses = new List<string>(PhoneDataSingletonCustomer.Instance.customer.landPropertySafeAddressList);

                    // Removing at index i shifts the later items down one place, so i is stepped
                    // back to test the new item at the same index. For example, with addresses A,
                    // B, B where B is removed, the second B moves to index 1 and is checked there
                    // instead of being skipped.
                    for (int i = 0; i < PhoneDataSingletonCustomer.Instance.landPropertyGroup.landPropertyList.Count; i++)
                    {
                        GbLandProperty th = PhoneDataSingletonCustomer.Instance.landPropertyGroup.landPropertyList[i];
                        String address = th.location.GetSafeAddress();

                        if (removeAddress == address)
                        {
                            PhoneDataSingletonCustomer.Instance.landPropertyGroup.landPropertyList.Remove(th);
                            i--;
                        }
                    }

                    // The customer's own address list gets the same removal; Remove(address) takes
                    // out the first equal string, which is the one at index i because no earlier
                    // entry matched.
                    for (int i = 0; i < PhoneDataSingletonCustomer.Instance.customer.landPropertySafeAddressList.Count; i++)
                    {
                        String address = PhoneDataSingletonCustomer.Instance.customer.landPropertySafeAddressList[i];

                        if (removeAddress == address)
                        {
                            PhoneDataSingletonCustomer.Instance.customer.landPropertySafeAddressList.Remove(address);
                            i--;
                        }
                    }

                    // The whole property group, with the matching property now gone, is sent for
                    // this user login. The local lists above are already edited before this call
                    // is made, and are put back when it fails.
                    ObjectResult<GbLandPropertyGroup> result1 = customerInter.UpdateGbCustomerLandPropertyList(PhoneDataSingletonCustomer.Instance.customer.user_login,
                        PhoneDataSingletonCustomer.Instance.landPropertyGroup);

                    // An error code and a null value both end the same way, with the alert and no
                    // navigation, so the user stays on this page and can try again.
                    if (result1.error_code != HttpPostErrorCode.Success)
                    {
                        PhoneDataSingletonCustomer.Instance.landPropertyGroup.landPropertyList = keptProperties;
                        PhoneDataSingletonCustomer.Instance.customer.landPropertySafeAddressList = keptAddresses;
                        await DisplayAlert("Network failure", "Please make connections to internet, and try again", "OK");
                        return;
                    }

                    // A success code that returns no group is handled like a network error.
                    if ( result1.value == null)
                    {
                        PhoneDataSingletonCustomer.Instance.landPropertyGroup.landPropertyList = keptProperties;
                        PhoneDataSingletonCustomer.Instance.customer.landPropertySafeAddressList = keptAddresses;
                        await DisplayAlert("Network failure", "Please make connections to internet, and try again", "OK");
                        return;
                    }

                    // The customer record is reloaded from the server after the update, and only
                    // then written to the XML file, so the saved file holds the server's copy of
                    // the address list. A failed reload keeps the local copy.
                    ObjectResult<GbCustomer> r = customerInter.GetGbCustomerById(PhoneDataSingletonCustomer.Instance.customer.user_login);
                    // The whole customer object is replaced only when the reload succeeds.
                    if (r.error_code == HttpPostErrorCode.Success)
                        PhoneDataSingletonCustomer.Instance.customer = r.value;

                    PhoneDataSingletonCustomer.Instance.WriteXmlFile();

                    // A null copy marks that no property is being edited, which the title-bar
                    // action checks before doing anything.
                    PhoneDataSingletonCustomer.Instance.editLandPropertyCopy = null;

                    // Returns to the root page with animation, rather than going one page back.
                    await Navigation.PopToRootAsync(true);
                }
            };

            // On iOS the page gets 20 units of top padding; this branch runs only on iOS, so only
            // the first OnPlatform value is ever used.
            if ( Device.OS == TargetPlatform.iOS )
            {
                this.Padding = new Thickness(0, Device.OnPlatform(20, 0, 0), 0, 0);
            }

            // address_full is shown as read-only text; only the five answers can be changed on
            // this page.
            this._labelAddress = new Label
            {
                Text = PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.location.address_full,
                FontSize = 15,
                TextColor = Color.DimGray,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(5),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };			

            // The stored answers seed the holders, so each row opens with its saved choice
            // highlighted.
            _isPet.answerState = PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_area_pet_by_customer;
            _isHills.answerState = PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_area_hills_by_customer;
            _isFence.answerState = PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_area_fence_by_customer;
            _isSprinklers.answerState = PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_area_sprinklers_by_customer;
            _isPool.answerState = PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_area_swimmingpool_by_customer;

            // A one-unit separator goes above each of the five question rows.
            var stackLayout1 = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = Color.White,
                Children =
                {
				    FormsSystemTools.CreateSeperatorInFormViewVertical(1),			

                    this.Create_QuestionYesNo_StackLayout("I have a pet that uses the yard as it's bathroom", "Yes", "No",
                        _isPet),
				    FormsSystemTools.CreateSeperatorInFormViewVertical(1),
                    this.Create_QuestionYesNo_StackLayout("Some lawns are on steep hills", "Yes", "No",
                        _isHills),
				    FormsSystemTools.CreateSeperatorInFormViewVertical(1),
                    this.Create_QuestionYesNo_StackLayout("There is a fence in the yard", "Yes", "No",
                        _isFence),
				    FormsSystemTools.CreateSeperatorInFormViewVertical(1),
                    this.Create_QuestionYesNo_StackLayout("I have sprinklers in my yard", "Yes", "No",
                        _isSprinklers),
				    FormsSystemTools.CreateSeperatorInFormViewVertical(1),
                    this.Create_QuestionYesNo_StackLayout("I have a swimming pool in my yard", "Yes", "No",
                        _isPool),
                }
            };

            // The << button goes back one page without saving any answer.
            var button1 = new ButtonEx
            {
                Text = "<<",
                FontSize = 15,
                TextColor = Color.Black,
                BackgroundColor = Color.Silver,
                HorizontalOptions = LayoutOptions.Start
            };
            button1.ClickedOnce += ButtonPrevious_Clicked;

            // Save runs _buttonNext_Clicked, wired through ClickedOnce.
            this._buttonNext = new ButtonEx
            {
                Text = "Save",
                FontSize = 25,
                TextColor = Color.White,
                BackgroundColor = Color.Green,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            this._buttonNext.ClickedOnce += _buttonNext_Clicked;

            var stackLayout2 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Children =
                {
                    button1, this._buttonNext
                }
            };

            // With HeightRequest 0 this box shows no height; its expand option lets it take spare
            // vertical space, which pushes the button row toward the bottom.
            var boxView1 = new BoxView
            {
                BackgroundColor = Color.Red,
                HeightRequest = 0,
                WidthRequest = 600,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var stackLayout4 = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,

                BackgroundColor = Color.White,
                Children =
                {
                    stackLayout1
                }
            };

            // Only the questions scroll, so the title bar, the address and the buttons stay in
            // place while the rows are reached on short screens.
            var scrollView2 = new ScrollView
            {

                Orientation = ScrollOrientation.Vertical,
                Content = stackLayout4
            };  

            // The order of the children sets the top-to-bottom layout of the page.
            this.page_stackLayout = new StackLayout
            {
                Children =
                {
                    this._titleBar,

                    this._labelAddress,
                    scrollView2,

                    boxView1,
                    stackLayout2,
                }
                , BackgroundColor = Color.White
            };

            // Content is set last, once every child exists.
            this.CreatePage();
        }

        private void CreatePage()
        {
            this.Content = this.page_stackLayout;
        }

        void ButtonImageRotate_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Builds one row from the question label and two buttons that both hold the same
        /// YesNoAnswer. A click colors its own button lime and the other silver, grays the other's
        /// text and writes Yes or No into the shared holder, so the holder, not the buttons,
        /// carries the answer.
        /// </summary>
        StackLayout Create_QuestionYesNo_StackLayout(string question, string answer1, string answer2, YesNoAnswer yesno)
        {

            YesNoButton buttonYes = new YesNoButton
            {
                Text = answer1,
                FontSize = 15,
                TextColor = Color.Black,
                BackgroundColor = Color.Silver,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 80,
                Margin = new Thickness(2, 5),

                yesnoReference = yesno
            };

            YesNoButton buttonNo = new YesNoButton
            {
                Text = answer2,
                FontSize = 15,
                TextColor = Color.Black,
                BackgroundColor = Color.Silver,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 80,
                Margin = new Thickness(2, 5),

                yesnoReference = yesno
            };

            // The first highlight follows the stored state: Yes lights the first button, No lights
            // the second, and any other state leaves both silver until the user picks one.
            if (buttonYes.yesnoReference.answerState == YesNoAnswerEnum.Yes)
            {
                buttonYes.BackgroundColor = Color.Lime;
            }
            else if (buttonNo.yesnoReference.answerState == YesNoAnswerEnum.No)
            {
                buttonNo.BackgroundColor = Color.Lime;
            }

            buttonYes.Clicked += (s, a) =>
                {
                    buttonYes.TextColor = Color.Black;
                    buttonYes.BackgroundColor = Color.Lime;
                    buttonNo.TextColor = Color.Gray;
                    buttonNo.BackgroundColor = Color.Silver;
                    buttonYes.yesnoReference.answerState = YesNoAnswerEnum.Yes;
                };

            buttonNo.Clicked += (s, a) =>
                {
                    buttonYes.TextColor = Color.Gray;
                    buttonYes.BackgroundColor = Color.Silver;
                    buttonNo.TextColor = Color.Black;
                    buttonNo.BackgroundColor = Color.Lime;
                    buttonNo.yesnoReference.answerState = YesNoAnswerEnum.No;
                };

            var stackLayout1 = new StackLayout
            {
                Margin = new Thickness(4, 5),
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Children =
                {
                    new Label
                    { 
                        // StartAndExpand lets the label take the spare width, which keeps the two
                        // buttons at the right end of the row.
                        Text = question, 
                        FontSize = 18, 
                        TextColor = Color.Black, 
                        BackgroundColor = Color.White,

                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.Center
                    },
                    buttonYes, buttonNo
                }
            };

            return stackLayout1;
        }

        void ButtonSetAddress_Clicked(object sender, EventArgs e)
        {
        }

        private async void ButtonPrevious_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Copies the five answers back into the edited copy, passes the copy to
        /// AddUniqueNewLandProperty, and then posts the customer's whole property group.
        /// </summary>
        protected async void _buttonNext_Clicked(object sender, EventArgs e)
        {
            PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_area_fence_by_customer = _isFence.answerState;
            PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_area_hills_by_customer = _isHills.answerState;
            PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_area_pet_by_customer = _isPet.answerState;
            PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_area_sprinklers_by_customer = _isSprinklers.answerState;
            PhoneDataSingletonCustomer.Instance.editLandPropertyCopy.job_area_swimmingpool_by_customer = _isPool.answerState;

            PhoneDataSingletonCustomer.Instance.AddUniqueNewLandProperty(PhoneDataSingletonCustomer.Instance.editLandPropertyCopy);

            ObjectResult<GbLandPropertyGroup> result = customerInter.UpdateGbCustomerLandPropertyList(PhoneDataSingletonCustomer.Instance.customer.user_login,
                PhoneDataSingletonCustomer.Instance.landPropertyGroup);

            // Only a null value is taken as failure here; the sender is enabled again so Save can
            // be pressed once more after the alert.
            if (result.value == null)
            {
                await DisplayAlert("Network failure", "Please make connections to internet, and try again", "OK");
                ((ButtonEx)sender).IsEnabled = true;
                return;
            }

            // As in removal, the customer is replaced only after a successful reload, and the XML
            // file is written either way.
            ObjectResult<GbCustomer> result1 = customerInter.GetGbCustomerById(PhoneDataSingletonCustomer.Instance.customer.user_login);
            if (result1.error_code == HttpPostErrorCode.Success)
                PhoneDataSingletonCustomer.Instance.customer = result1.value;
            PhoneDataSingletonCustomer.Instance.WriteXmlFile();

            // Clearing the copy ends the edit before the page stack is popped to the root.
            PhoneDataSingletonCustomer.Instance.editLandPropertyCopy = null;

            await Navigation.PopToRootAsync(true);
        }

        /// <summary>
        /// OnAppearing
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Forces a full garbage collection each time the page leaves the screen.
            GC.Collect();
        }




    }
}
