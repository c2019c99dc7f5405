/*
 * Builds a dot-style position indicator by rebuilding its children from scratch. All the bindable
 * properties share one change callback, so changing any size, image, the item source or the
 * position clears the row. A fresh Image is then added per item, with the selected or unselected
 * image and size chosen by comparing the item's index with Position. Items are only counted, never
 * read, and no state is kept between rebuilds.
 */
using System.Collections;
using Xamarin.Forms;

namespace QuanoBex.Controls
{
    /// <summary>
    /// Row of one image per item of ItemsSource: SelectedIndicator at Position, UnselectedIndicator
    /// elsewhere, each at its own size.
    /// </summary>
    public class CarouselViewPositionIndicator : StackLayout
    {
        /// <summary>
        /// Sizes default to 10 for the selected image and 6 for the others, so the current position
        /// stands out even before any sizes are set.
        /// </summary>
        public static readonly BindableProperty SelectedIndicatorHeightProperty = BindableProperty.Create(nameof(SelectedIndicatorHeight), typeof(double), typeof(CarouselViewPositionIndicator), 10d, propertyChanged: OnIndicatorChanged);
        public static readonly BindableProperty SelectedIndicatorWidthProperty = BindableProperty.Create(nameof(SelectedIndicatorWidth), typeof(double), typeof(CarouselViewPositionIndicator), 10d, propertyChanged: OnIndicatorChanged);
        public static readonly BindableProperty UnselectedIndicatorHeightProperty = BindableProperty.Create(nameof(UnselectedIndicatorHeight), typeof(double), typeof(CarouselViewPositionIndicator), 6d, propertyChanged: OnIndicatorChanged);
        public static readonly BindableProperty UnselectedIndicatorWidthProperty = BindableProperty.Create(nameof(UnselectedIndicatorWidth), typeof(double), typeof(CarouselViewPositionIndicator), 6d, propertyChanged: OnIndicatorChanged);
        public static readonly BindableProperty SelectedIndicatorProperty = BindableProperty.Create(nameof(SelectedIndicator), typeof(string), typeof(CarouselViewPositionIndicator), null, propertyChanged: OnIndicatorChanged);
        public static readonly BindableProperty UnselectedIndicatorProperty = BindableProperty.Create(nameof(UnselectedIndicator), typeof(string), typeof(CarouselViewPositionIndicator), null, propertyChanged: OnIndicatorChanged);
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewPositionIndicator), null, propertyChanged: OnIndicatorChanged);
        /// <summary>
        /// Position is zero-based. A value outside 0 to count minus 1 leaves every image
        /// unselected.
        /// </summary>
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselViewPositionIndicator), 0, propertyChanged: OnIndicatorChanged);

        public CarouselViewPositionIndicator()
        {
            // Lays the images side by side, left to right in item order.
            Orientation = StackOrientation.Horizontal;
        }

        public double SelectedIndicatorHeight
        {
            get => (double)GetValue(SelectedIndicatorHeightProperty);
            set => SetValue(SelectedIndicatorHeightProperty, value);
        }

        public double SelectedIndicatorWidth
        {
            get => (double)GetValue(SelectedIndicatorWidthProperty);
            set => SetValue(SelectedIndicatorWidthProperty, value);
        }

        public double UnselectedIndicatorHeight
        {
            get => (double)GetValue(UnselectedIndicatorHeightProperty);
            set => SetValue(UnselectedIndicatorHeightProperty, value);
        }

        public double UnselectedIndicatorWidth
        {
            get => (double)GetValue(UnselectedIndicatorWidthProperty);
            set => SetValue(UnselectedIndicatorWidthProperty, value);
        }

        public string SelectedIndicator
        {
            get => (string)GetValue(SelectedIndicatorProperty);
            set => SetValue(SelectedIndicatorProperty, value);
        }

        public string UnselectedIndicator
        {
            get => (string)GetValue(UnselectedIndicatorProperty);
            set => SetValue(UnselectedIndicatorProperty, value);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public int Position
        {
            get => (int)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        /// <summary>
        /// This callback is shared by all eight properties and runs once per property set, so
        /// setting several properties in a row rebuilds the row each time.
        /// </summary>
        private static void OnIndicatorChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            ((CarouselViewPositionIndicator)bindable).UpdateIndicators();
        }

        private void UpdateIndicators()
        {
            // Old images are removed first, so a null ItemsSource leaves the row empty rather than
            // showing stale dots.
            Children.Clear();
            if (ItemsSource == null)
                return;

            var index = 0;
            // Only the number of items matters. Only replacing ItemsSource fires the callback, so
            // a collection that changes in place does not trigger a rebuild.
            foreach (var unused in ItemsSource)
            {
                // The post-increment compares the current index before advancing. With three items
                // and Position 1, the second image is the selected one.
                var selected = index++ == Position;
                // Each image is centred vertically so that the larger selected image and the
                // smaller ones share a middle line.
                Children.Add(new Image
                {
                    Source = selected ? SelectedIndicator : UnselectedIndicator,
                    HeightRequest = selected ? SelectedIndicatorHeight : UnselectedIndicatorHeight,
                    WidthRequest = selected ? SelectedIndicatorWidth : UnselectedIndicatorWidth,
                    VerticalOptions = LayoutOptions.Center
                });
            }
        }
    }
}
