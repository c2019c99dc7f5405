/*
 * Switches the button's Style to DisabledStyle while it is disabled and back to a remembered
 * normal style when it is re-enabled, and logs each tap through the binding context when that
 * context is an ILoggerViewModel. The PropertyChanged handler tracks both changes, so the style to
 * restore follows every later Style assignment except the swap to the disabled style itself.
 */
using System.ComponentModel;
using Zenvaria.Interfaces.ViewModels;
using Xamarin.Forms;
using ILoggerViewModel = Zenvaria.Interfaces.ViewModels.ILoggerViewModel;

namespace QuanoBex.Controls
{
    public class DisabledStateButton : Button
    {
        public static readonly BindableProperty DisabledStyleProperty =
            BindableProperty.Create(nameof(DisabledStyle), typeof(Style), typeof(DisabledStateButton), null,
                BindingMode.TwoWay);

        private Style _normalStyle;

        public DisabledStateButton()
        {
            // Captured at construction; any later Style assignment replaces it through the
            // handler.
            _normalStyle = Style;

            PropertyChanged += OnPropertyChanged;
        }

        public Style DisabledStyle
        {
            get => (Style) GetValue(DisabledStyleProperty);
            set => SetValue(DisabledStyleProperty, value);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A Style set after construction (as markup does) is the one re-enabling restores.
            if (e.PropertyName == nameof(Style) && Style != DisabledStyle) _normalStyle = Style;
            if (e.PropertyName == nameof(IsEnabled) && DisabledStyle != null)
            {
                // With no DisabledStyle set, enabling changes leave Style untouched.
                Style = IsEnabled ? _normalStyle : DisabledStyle;
            }
        }

        protected override void OnBindingContextChanged()
        {
            // Detaching first keeps at most one subscription across repeated context changes, and
            // stops logging when the new context is not a logger.
            Clicked -= OnClicked;

            if (BindingContext is ILoggerViewModel loggerViewModel)
            {
                LoggerViewModel = loggerViewModel;

                Clicked += OnClicked;
            }

            base.OnBindingContextChanged();
        }

        private void OnClicked(object sender, System.EventArgs eventArgs)
        {
            // LoggerViewModel is assigned before this handler is attached, so it is set whenever
            // this runs.
            LoggerViewModel.LogControlTapping(Text);
        }

        private ILoggerViewModel LoggerViewModel { get; set; }
    }
}
