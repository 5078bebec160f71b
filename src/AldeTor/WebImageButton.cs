/*
 * Makes a web image act as a button: each tap raises Clicked, with no enabled check or throttling.
 */
using System;
using Xamarin.Forms;

namespace AldeTor
{
    public class WebImageButton : XLabs.Forms.Controls.WebImage
    {
        public WebImageButton()
        {
            // A tap on the image is the button's click.
            var tap = new TapGestureRecognizer();
            tap.Tapped += FireClicked;
            GestureRecognizers.Add(tap);
        }

        /// <summary>
        /// Public, so other code can raise Clicked without a tap.
        /// </summary>
        public void FireClicked(object sender, EventArgs e)
        {
            if (Clicked != null)
                Clicked(this, e);
        }

        public event EventHandler Clicked;

        public string Tag { get; set; }
    }
}
