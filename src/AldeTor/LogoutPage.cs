/*
 * A placeholder page whose only content is a label reading "Logout Page".
 */
using Xamarin.Forms;

namespace AldeTor
{
    public class LogoutPage: ContentPage
    {
        public LogoutPage()
        {
            var content = new StackLayout
            {
                Children =
                {
                    new Label
                    {
                        Text = "Logout Page"
                    }
                }
            };
            Content = content;

        }
    }
}
