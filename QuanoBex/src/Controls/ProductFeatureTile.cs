/*
 * Builds a selectable card from a Frame that holds an image above a centred label. The icon and
 * caption properties are copied into those child views when they change. IsChecked is flipped by a
 * tap, bound both ways, and drives the border colour.
 */
using Xamarin.Forms;

namespace QuanoBex.Controls
{
    /// <summary>
    /// Tile with an icon and a caption; a tap toggles IsChecked, which the border colour shows.
    /// </summary>
    public class ProductFeatureTile : Frame
    {
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(ProductFeatureTile),
            propertyChanged: (b, o, n) => ((ProductFeatureTile)b)._image.Source = (ImageSource)n);

        /// <summary>
        /// TwoWay so that a tap's toggle reaches the bound view model.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(ProductFeatureTile), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((ProductFeatureTile)b).UpdateBorder());

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ProductFeatureTile),
            propertyChanged: (b, o, n) => ((ProductFeatureTile)b)._label.Text = (string)n);

        /// <summary>
        /// These views are created with the fields, so they exist before any property callback
        /// writes into them.
        /// </summary>
        private readonly Image _image = new Image { HeightRequest = 80 };
        private readonly Label _label = new Label { HorizontalTextAlignment = TextAlignment.Center };

        public ProductFeatureTile()
        {
            HasShadow = false;
            WidthRequest = 140;
            Content = new StackLayout { Children = { _image, _label } };
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsChecked = !IsChecked) });
            // The IsChecked callback fires only on change, so this call is what gives a new tile
            // its unchecked grey border.
            UpdateBorder();
        }

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Blue (0, 122, 255) when checked, light grey (206, 206, 206) otherwise.
        /// </summary>
        private void UpdateBorder() => BorderColor = IsChecked ? Color.FromRgb(0, 122, 255) : Color.FromRgb(206, 206, 206);
    }
}
