/*
 * Builds a page whose RelativeLayout holds two title bars, each stretched to the parent's width: a
 * gray bar with a back button across the top, and a transparent left-right bar pinned to the
 * bottom.
 */
using Xamarin.Forms;

namespace SampleTitleBar.Views
{
    public class ThirdPage : ContentPage
    {
        public ThirdPage()
        {
            {
                var titleBarTop = new TelbeDex.Forms.TitleBar( this, TelbeDex.Forms.TitleBar.BarBtnEnum.bbBack );
                titleBarTop.BarColor = Color.Gray;
                titleBarTop.Title = "THIRD";
                titleBarTop.BtnBack.BackgroundColor = Color.Transparent;
                // Device.OnPlatform takes the iOS, Android and Windows values in that order, so
                // only Windows uses the Assets path.
                titleBarTop.BtnBack.Source = Device.OnPlatform("ic_back.png", 
                    "ic_back.png", "Assets/Icon/back.png" );

                var titleBarBottom = new TelbeDex.Forms.TitleBar( this, TelbeDex.Forms.TitleBar.BarBtnEnum.bbLeftRight );
                titleBarBottom.BarColor = Color.Transparent;

                var layout = new RelativeLayout();
                layout.BackgroundColor = Color.Blue;

                layout.Children.Add( titleBarTop,
                                Constraint.Constant(0),
                               Constraint.Constant(0),
                               Constraint.RelativeToParent((widthP) => { return widthP.Width; })
                               );

                // The y constraint subtracts the bar's HeightBar from the parent height. For
                // example, a 600-unit-tall parent with a 50-unit bar places the bar at y = 550.
                layout.Children.Add( titleBarBottom,
                                Constraint.Constant(0),
                               Constraint.RelativeToParent((heightP) => { return heightP.Height - titleBarBottom.HeightBar; }),
                               Constraint.RelativeToParent((widthP) => { return widthP.Width; })
                               );

                Content = layout;
            }
        }
    }
}
