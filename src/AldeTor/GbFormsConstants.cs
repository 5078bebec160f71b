/*
 * Fixed sizes for full images and their thumbnails; each thumbnail dimension is one fifth of the
 * full one, so 550 by 500 becomes 110 by 100.
 */
using AsNum.XFControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.GoogleMaps;
using PCLStorage;
using XLabs.Forms.Controls;
using XLabs;



namespace AldeTor
{
    public class GbFormsConstants
    {
        public const int ImageWidth = 550;
        public const int ImageHeight = 500;
        //Width : Height = 11:10 in all cases
        public const int ImageThumbWidth = 110;
        public const int ImageThumbHeight = 100;
    }
}
