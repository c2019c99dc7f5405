/*
 * Only declares the bindable values a platform renderer reads to draw the bar. The class itself
 * draws nothing and neither clamps Progress nor checks MaxValue.
 */
using Xamarin.Forms;

namespace QuanoBex.Controls
{
    /// <summary>
    /// Horizontal bar filled Progress out of MaxValue in BarColor; drawn by the platform renderer.
    /// </summary>
    public class StatusBar : View
    {
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(int), typeof(StatusBar), 0);
        /// <summary>
        /// With the default MaxValue of 100, Progress reads as a percentage, so 25 fills a quarter
        /// of the bar.
        /// </summary>
        public static readonly BindableProperty MaxValueProperty = BindableProperty.Create(nameof(MaxValue), typeof(int), typeof(StatusBar), 100);
        public static readonly BindableProperty BarColorProperty = BindableProperty.Create(nameof(BarColor), typeof(Color), typeof(StatusBar), Color.Default);

        public int Progress
        {
            get => (int)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public int MaxValue
        {
            get => (int)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        public Color BarColor
        {
            get => (Color)GetValue(BarColorProperty);
            set => SetValue(BarColorProperty, value);
        }
    }
}
