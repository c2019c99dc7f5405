/*
 * Extends Entry with nullable left and right padding values as two-way bindable properties, and,
 * while the binding context is a logger view model, reports each focus event to it with the
 * control's runtime type name.
 */
using Zenvaria.Interfaces.ViewModels;
using Xamarin.Forms;

namespace QuanoBex.Controls
{
    public class ZenvariaTextEntry : Entry
    {
        public static readonly BindableProperty PaddingLeftProperty = BindableProperty.Create(nameof(PaddingLeft), typeof(int?), typeof(ZenvariaTextEntry), null, BindingMode.TwoWay, null, null, null);
        public int? PaddingLeft
        {
            get => (int?)GetValue(PaddingLeftProperty);
            set => SetValue(PaddingLeftProperty, value);
        }

        public static readonly BindableProperty PaddingRightProperty = BindableProperty.Create(nameof(PaddingRight), typeof(int?), typeof(ZenvariaTextEntry), null, BindingMode.TwoWay, null, null, null);
        public int? PaddingRight
        {
            get => (int?)GetValue(PaddingRightProperty);
            set => SetValue(PaddingRightProperty, value);
        }

        /// <inheritdoc />
        protected override void OnBindingContextChanged()
        {
            // Unsubscribing first keeps repeated context changes from stacking handlers, and
            // leaves logging off when the new context is not a logger view model.
            Focused -= OnFocused;

            if (BindingContext is ILoggerViewModel viewModel)
            {
                LoggerViewModel = viewModel;
                Focused += OnFocused;
            }

            base.OnBindingContextChanged();
        }

        private void OnFocused(object sender, System.EventArgs eventArgs)
        {
            // GetType gives the runtime type, so a subclass logs its own name.
            LoggerViewModel.LogControlTapping(GetType().Name);
        }

        private ILoggerViewModel LoggerViewModel { get; set; }
    }
}
