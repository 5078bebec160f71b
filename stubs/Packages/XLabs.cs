// Replacement for the XLabs controls the app uses (not served here), made of plain Xamarin.Forms
// views: CheckBox (labels toggled by a tap), WebImage (keeps its URL, shows the default image and
// downloads nothing) and ButtonGroup (a row of buttons, one selected).
using System.Collections.Generic;
using Xamarin.Forms;

namespace XLabs
{
    public class EventArgs<T> : System.EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}

namespace XLabs.Forms.Controls
{
    /// <summary>A box "[x]" / "[ ]" and a text; a tap toggles Checked.</summary>
    public class CheckBox : ContentView
    {
        private readonly Label _box = new Label { VerticalTextAlignment = TextAlignment.Center };
        private readonly Label _text = new Label { VerticalTextAlignment = TextAlignment.Center };
        private bool _checked;
        private string _defaultText;
        private string _checkedText;
        private string _uncheckedText;

        public CheckBox()
        {
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _box, _text } };
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => Checked = !Checked;
            GestureRecognizers.Add(tap);
            Update();
        }

        public event System.EventHandler<EventArgs<bool>> CheckedChanged;

        public bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked == value)
                {
                    return;
                }
                _checked = value;
                Update();
                CheckedChanged?.Invoke(this, new EventArgs<bool>(value));
            }
        }

        public string DefaultText
        {
            get { return _defaultText; }
            set { _defaultText = value; Update(); }
        }

        public string CheckedText
        {
            get { return _checkedText; }
            set { _checkedText = value; Update(); }
        }

        public string UncheckedText
        {
            get { return _uncheckedText; }
            set { _uncheckedText = value; Update(); }
        }

        public double FontSize
        {
            get { return _text.FontSize; }
            set { _box.FontSize = value; _text.FontSize = value; }
        }

        public Color TextColor
        {
            get { return _text.TextColor; }
            set { _box.TextColor = value; _text.TextColor = value; }
        }

        private void Update()
        {
            _box.Text = _checked ? "[x]" : "[ ]";
            string shown = _checked ? _checkedText : _uncheckedText;
            _text.Text = string.IsNullOrEmpty(shown) ? _defaultText : shown;
        }
    }

    /// <summary>
    /// An image with a web address. Nothing is downloaded: Source stays the DefaultImage file and
    /// ImageUrl is only kept, for the phone stand-in to show.
    /// </summary>
    public class WebImage : Image
    {
        private string _imageUrl;
        private string _defaultImage;

        public string ImageUrl
        {
            get { return _imageUrl; }
            set
            {
                _imageUrl = value;
                OnPropertyChanged();
            }
        }

        public string DefaultImage
        {
            get { return _defaultImage; }
            set
            {
                _defaultImage = value;
                Source = string.IsNullOrEmpty(value) ? null : ImageSource.FromFile(value);
            }
        }
    }

    /// <summary>A row of buttons; a tap on one selects it (SelectedIndex, -1 when none).</summary>
    public class ButtonGroup : ContentView
    {
        private readonly StackLayout _row = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 1, Padding = 1 };
        private readonly List<Button> _buttons = new List<Button>();
        private int _selectedIndex = -1;
        private Color _textColor = Color.Default;
        private Color _borderColor = Color.Default;
        private Color _selectedTextColor = Color.Default;
        private Color _selectedBackgroundColor = Color.Default;
        private Color _selectedBorderColor = Color.Default;
        private Color _selectedFrameBackgroundColor = Color.Default;

        public ButtonGroup()
        {
            Content = _row;
        }

        public bool IsNumber { get; set; }

        public Color TextColor
        {
            get { return _textColor; }
            set { _textColor = value; Redraw(); }
        }

        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; Redraw(); }
        }

        public Color SelectedTextColor
        {
            get { return _selectedTextColor; }
            set { _selectedTextColor = value; Redraw(); }
        }

        public Color SelectedBackgroundColor
        {
            get { return _selectedBackgroundColor; }
            set { _selectedBackgroundColor = value; Redraw(); }
        }

        public Color SelectedBorderColor
        {
            get { return _selectedBorderColor; }
            set { _selectedBorderColor = value; Redraw(); }
        }

        public Color SelectedFrameBackgroundColor
        {
            get { return _selectedFrameBackgroundColor; }
            set { _selectedFrameBackgroundColor = value; Redraw(); }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                Redraw();
                OnPropertyChanged();
            }
        }

        public void AddButton(string text)
        {
            var button = new Button { Text = text, BorderWidth = 1, HorizontalOptions = LayoutOptions.FillAndExpand };
            button.Clicked += (sender, e) => SelectedIndex = _buttons.IndexOf(button);
            _buttons.Add(button);
            _row.Children.Add(button);
            Redraw();
        }

        private void Redraw()
        {
            // The frame (the lines around and between the buttons) takes the frame colour once a
            // button is selected.
            _row.BackgroundColor = _selectedIndex >= 0 ? _selectedFrameBackgroundColor : _borderColor;
            for (int i = 0; i < _buttons.Count; i++)
            {
                bool selected = i == _selectedIndex;
                _buttons[i].TextColor = selected ? _selectedTextColor : _textColor;
                _buttons[i].BackgroundColor = selected ? _selectedBackgroundColor : BackgroundColor;
                _buttons[i].BorderColor = selected ? _selectedBorderColor : _borderColor;
            }
        }
    }
}
