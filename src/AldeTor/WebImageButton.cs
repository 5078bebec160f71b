using System;

namespace AldeTor
{
    public class WebImageButton : XLabs.Forms.Controls.WebImage
    {
        /// <summary>
        /// The sender argument is ignored; handlers always receive this control.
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
