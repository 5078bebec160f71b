// Replacement for the AsNum.XFControls RatingBar (not served here): five tappable stars made of
// labels, "*" up to the rate (in SelectedColor) and "o" after it.
using System.Collections.Generic;
using Xamarin.Forms;

namespace AsNum.XFControls
{
    public class RatingBar : ContentView
    {
        private readonly List<Label> _stars = new List<Label>();
        private Color _selectedColor = Color.Default;
        private int _rate;

        public RatingBar()
        {
            var row = new StackLayout { Orientation = StackOrientation.Horizontal };
            for (int i = 0; i < 5; i++)
            {
                int rate = i + 1;
                var star = new Label();
                var tap = new TapGestureRecognizer();
                tap.Tapped += (sender, e) => Rate = rate;
                star.GestureRecognizers.Add(tap);
                _stars.Add(star);
                row.Children.Add(star);
            }
            Content = row;
            Redraw();
        }

        public Color SelectedColor
        {
            get { return _selectedColor; }
            set { _selectedColor = value; Redraw(); }
        }

        /// <summary>The number of stars selected, 0 to 5.</summary>
        public int Rate
        {
            get { return _rate; }
            set
            {
                _rate = value;
                Redraw();
                OnPropertyChanged();
            }
        }

        private void Redraw()
        {
            for (int i = 0; i < _stars.Count; i++)
            {
                bool selected = i < _rate;
                _stars[i].Text = selected ? "*" : "o";
                _stars[i].TextColor = selected ? _selectedColor : Color.Gray;
            }
        }
    }
}
