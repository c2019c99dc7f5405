using Xamarin.Forms;

namespace QuanoBex.Controls
{
    /// <summary>
    /// Signal bars showing BarValue; drawn by the platform renderer.
    /// </summary>
    public class SignalQuality : View
    {
        public static readonly BindableProperty BarValueProperty = BindableProperty.Create(nameof(BarValue), typeof(int), typeof(SignalQuality), 0);

        public int BarValue
        {
            get => (int)GetValue(BarValueProperty);
            set => SetValue(BarValueProperty, value);
        }
    }
}
