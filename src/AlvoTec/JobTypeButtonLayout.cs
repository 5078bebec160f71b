/*
 * Builds a horizontal row holding one rounded button for a job service type, with a small overlay
 * label layered over the button's upper-left area, and turns a price record into the button's
 * caption and colors. The constructor picks a per-platform icon and stacks the button and label in
 * an absolute layout. It re-raises the button's ClickedOnce event as Clicked, with this layout as
 * sender. SetPriceState stores the record in service_quote and picks an ordered look, an
 * auto-order caption, a placeholder or a dollar price, which SetPriceText prefixes with the type
 * name.
 */
using System;

using System.Linq;
using Xamarin.Forms;
using TelbeDex;
using AldeTor;

namespace AlvoTec
{
    public class JobTypeButtonLayout : StackLayout
    {
        public EnumJobServiceType jobServiceType;
        public GbLandProperty landProperty;

        public AbsoluteLayout _overlay_absoluteLayout;
        Label _labelJobTypeIconText;
        ButtonEx _button;
        public event EventHandler Clicked;

        public GbServicePrice service_quote = new GbServicePrice();

        public JobTypeButtonLayout(EnumJobServiceType serviceType)
        {
            // An unmatched service type leaves the path empty, so the button gets an empty image
            // source.
            string image_path = "";
            switch (serviceType)
            {
                case EnumJobServiceType.Mowing_X:
                    // OnPlatform takes the iOS, Android and Windows values in that order, and only
                    // the Windows path includes the Assets/Icon folder.
                    image_path = Device.OnPlatform("offer_lawn_mower_icon.png", "offer_lawn_mower_icon.png", "Assets/Icon/offer_lawn_mower_icon.png");
                    break;
                case EnumJobServiceType.Lawn_Mowing:
                    image_path = Device.OnPlatform("offer_lawn_mowing_rider_icon.png", "offer_lawn_mowing_rider_icon.png", "Assets/Icon/offer_lawn_mowing_rider_icon.png");
                    break;
                case EnumJobServiceType.Leaf_Blowing:
                    image_path = Device.OnPlatform("offer_leaf_blower_icon.png", "offer_leaf_blower_icon.png", "Assets/Icon/offer_leaf_blower_icon.png");
                    break;
                case EnumJobServiceType.Snow_Plowing:
                    image_path = Device.OnPlatform("offer_snow_plower_icon.png", "offer_snow_plower_icon.png", "Assets/Icon/offer_snow_plower_icon.png");
                    break;
                case EnumJobServiceType.Driveway_Coating:
                    image_path = Device.OnPlatform("offer_driveway_coating_icon.png", "offer_driveway_coating_icon.png", "Assets/Icon/offer_driveway_coating_icon.png");
                    break;
                default:
                    break;
            }
            // The text starts empty and is filled later by SetTextOnJobTypeOverlay.
            var labelJobTypeIconText = new Label()
            {
                Text = "",
                TextColor = Color.White,
                FontSize = 15,
                BackgroundColor = Color.Yellow,
                Margin = new Thickness(3, 3),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };

            _overlay_absoluteLayout = new AbsoluteLayout();
            _button = new ButtonEx()
            {
                Image = (FileImageSource)(image_path),
                TextColor = Color.White,
                Margin = new Thickness(1, 1),
                FontSize = 18,
                WidthRequest = 1000,
                BackgroundColor = FormsSystemTools.GetColorByJobServiceType(serviceType),
                BorderRadius = 15,
                BorderColor = Color.DimGray,
                BorderWidth = 2,
                HeightRequest = 80
            };

            this.Orientation = StackOrientation.Horizontal;
            this.jobServiceType = serviceType;

            this.Children.Add(this._overlay_absoluteLayout);

            this._labelJobTypeIconText = labelJobTypeIconText;
            // Subscribers are reached only through ButtonEx's ClickedOnce event, which
            // _button_Clicked re-raises.
            _button.ClickedOnce += _button_Clicked;

            AbsoluteLayout.SetLayoutFlags(_button, AbsoluteLayoutFlags.All);
            // Proportional bounds of (0,0,1,1) stretch the button over the whole overlay. The
            // label's bounds (0.1, 0.2, 0.5, 0.5) give it half the width and height, starting a
            // tenth across and a fifth down. It is drawn above the button because it is added
            // after it.
            AbsoluteLayout.SetLayoutBounds(_button, new Rectangle(0, 0, 1, 1));

            AbsoluteLayout.SetLayoutFlags(labelJobTypeIconText, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(labelJobTypeIconText, new Rectangle(0.1, 0.2, 0.5, 0.5));

            this._overlay_absoluteLayout.Children.Add(_button);
            this._overlay_absoluteLayout.Children.Add(labelJobTypeIconText);
        }

        void _button_Clicked(object sender, EventArgs e)
        {
            // The sender becomes this layout, so handlers can read jobServiceType and
            // service_quote from it.
            Clicked?.Invoke(this, e);
        }
        public void SetPriceState(GbServicePrice jobServicePrice)
        {
            // jobServicePrice is used right away, so a null argument throws here.
            service_quote = jobServicePrice;
            SetTextOnJobTypeOverlay(jobServicePrice.overlayTextOnJobTypeIcon);

            // The ordered state returns early and skips both the price caption and the color reset
            // below.
            if (service_quote.order_already_exist)
            {
                SetPriceText("Ordered");
                SetTextColor(Color.Gray);
                Color buttonColorBase = FormsSystemTools.GetColorByJobServiceType(this.jobServiceType);
                double delta_val = 0.2;
                // Each channel drops by 0.2 on the 0–1 scale, so a red of 0.9 becomes 0.7. The
                // darker color goes on the row's background, not on the button.
                Color buttonColorBaseAdj = Color.FromRgb(buttonColorBase.R - delta_val, buttonColorBase.G - delta_val, buttonColorBase.B - delta_val);
                this.BackgroundColor = buttonColorBaseAdj;
                SetTextColorOnJobTypeOverlay(Color.DarkRed);
                return;
            }

            // Auto-ordering wins over any price. For example, a minimumNeighborOrderCount of 3
            // shows "Auto(3)".
            if(service_quote.auto_service_order.isEnabled)
            {
                SetPriceText("Auto(" + service_quote.auto_service_order.minimumNeighborOrderCount + ")");
            }
            else if (service_quote.price_in_dollar <= 0)
            {
                // A price of zero or less shows this placeholder instead of an amount.
                SetPriceText("$---");
            }
            else
            {
                // The custom format turns 12.5 into "$12.50".
                SetPriceText(service_quote.price_in_dollar.ToString("$0.00"));
            }

            // Resetting the base color lets a row that was shown as ordered return to its normal
            // look.
            this.BackgroundColor = FormsSystemTools.GetColorByJobServiceType(this.jobServiceType);
            SetTextColor(Color.White);
            SetTextColorOnJobTypeOverlay(Color.Red);
        }

        public void SetPriceText(string text)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    // Underscores in the enum name become spaces, so Lawn_Mowing with "$12.50"
                    // gives "Lawn Mowing $12.50".
                    this._button.Text = this.jobServiceType.ToString().Replace("_", " ") + " " + text;
                    break;
                case Device.iOS:
                    // On iOS, trailing spaces are appended after the price text.
                    this._button.Text = this.jobServiceType.ToString().Replace("_", " ") + " " + text + "             ";
                    break;
                case "WinPhone":
                case Device.UWP:
                    this._button.Text = this.jobServiceType.ToString().Replace("_", " ") + " " + text;
                    break;
                // On any other platform the button keeps its previous text.
                default:
                    break;
            }
        }
        public void SetTextColor(Color color)
        {
            this._button.TextColor = color;
        }
        public void SetTextOnJobTypeOverlay(string text)
        {
            this._labelJobTypeIconText.Text = text;
        }
        public void SetTextColorOnJobTypeOverlay(Color color)
        {
            this._labelJobTypeIconText.TextColor = color;
        }
    }
}
