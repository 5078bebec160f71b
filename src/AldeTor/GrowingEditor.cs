/*
 * Editor that re-measures itself after each text change, so its layout can follow the content.
 */
using Xamarin.Forms;

namespace AldeTor
{
    public class GrowingEditor : Editor
    {
        public GrowingEditor()
        {
            TextChanged += (sender, e) => { this.InvalidateMeasure(); };
        }
    }
}
