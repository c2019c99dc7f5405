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
        public static readonly BindableProperty SelectedIndicatorHeightProperty = Create(nameof(SelectedIndicatorHeight), typeof(double), 10d);
        public static readonly BindableProperty SelectedIndicatorWidthProperty = Create(nameof(SelectedIndicatorWidth), typeof(double), 10d);
        public static readonly BindableProperty UnselectedIndicatorHeightProperty = Create(nameof(UnselectedIndicatorHeight), typeof(double), 6d);
        public static readonly BindableProperty UnselectedIndicatorWidthProperty = Create(nameof(UnselectedIndicatorWidth), typeof(double), 6d);
        public static readonly BindableProperty SelectedIndicatorProperty = Create(nameof(SelectedIndicator), typeof(string), null);
        public static readonly BindableProperty UnselectedIndicatorProperty = Create(nameof(UnselectedIndicator), typeof(string), null);
        public static readonly BindableProperty ItemsSourceProperty = Create(nameof(ItemsSource), typeof(IEnumerable), null);
        public static readonly BindableProperty PositionProperty = Create(nameof(Position), typeof(int), 0);

        public CarouselViewPositionIndicator()
        {
            Orientation = StackOrientation.Horizontal;
        }

        public double SelectedIndicatorHeight { get => (double)GetValue(SelectedIndicatorHeightProperty); set => SetValue(SelectedIndicatorHeightProperty, value); }
        public double SelectedIndicatorWidth { get => (double)GetValue(SelectedIndicatorWidthProperty); set => SetValue(SelectedIndicatorWidthProperty, value); }
        public double UnselectedIndicatorHeight { get => (double)GetValue(UnselectedIndicatorHeightProperty); set => SetValue(UnselectedIndicatorHeightProperty, value); }
        public double UnselectedIndicatorWidth { get => (double)GetValue(UnselectedIndicatorWidthProperty); set => SetValue(UnselectedIndicatorWidthProperty, value); }
        public string SelectedIndicator { get => (string)GetValue(SelectedIndicatorProperty); set => SetValue(SelectedIndicatorProperty, value); }
        public string UnselectedIndicator { get => (string)GetValue(UnselectedIndicatorProperty); set => SetValue(UnselectedIndicatorProperty, value); }
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }

        private static BindableProperty Create(string name, System.Type type, object defaultValue) =>
            BindableProperty.Create(name, type, typeof(CarouselViewPositionIndicator), defaultValue,
                propertyChanged: (b, o, n) => ((CarouselViewPositionIndicator)b).UpdateIndicators());

        private void UpdateIndicators()
        {
            Children.Clear();
            if (ItemsSource == null)
                return;

            var index = 0;
            foreach (var unused in ItemsSource)
            {
                var selected = index++ == Position;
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
