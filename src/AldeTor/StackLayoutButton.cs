/*
 * Turns a stack layout into a clickable button: a tap recognizer attached in the constructor
 * raises Clicked, but only while the layout is enabled and 500 ms have passed since the last
 * accepted tap.
 */
using System;
using Xamarin.Forms;

namespace AldeTor
{
    public class StackLayoutButton : StackLayout
    {
        protected TapGestureRecognizer _clickable = new TapGestureRecognizer();

        private DateTime _lastButtonClickTime = DateTime.Now;

        public object TagObject;

        public StackLayoutButton()
        {
            this.GestureRecognizers.Add(_clickable);

            this._clickable.Tapped += _clickable_Tapped;
        }

        private void _clickable_Tapped(object sender, System.EventArgs e)
        {
            if (!IsEnabled)
                return;

            // The stamp starts at construction, so taps within 500 ms of creation are dropped too.
            if ((DateTime.Now - _lastButtonClickTime).TotalMilliseconds < 500)
                return;

            if (Clicked != null)
                Clicked(this, e);

            _lastButtonClickTime = DateTime.Now;
        }

        public event EventHandler Clicked;

        public string Tag { get; set; }
    }
}
