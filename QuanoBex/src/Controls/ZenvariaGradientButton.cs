/*
 * Styles a button with a fixed size and two color schemes chosen by ButtonStyle, switches to grey
 * colors while disabled, and logs each tap when the binding context is an ILoggerViewModel.
 * UpdateButtonStyle is the one place colors are set. It runs from the constructor, from the
 * ButtonStyle callback and on every IsEnabled change, so the colors follow whichever of those
 * changed last. IsRounded drives CornerRadius on its own, and click logging is re-wired on each
 * binding context change.
 */
using Zenvaria.Interfaces.ViewModels;
using System;
using Xamarin.Forms;

namespace QuanoBex.Controls
{
    public class ZenvariaGradientButton : Button
    {
        public ZenvariaGradientButton()
        {
            FontSize = 14;
            HeightRequest = 56;
            // Radius 2 matches IsRounded's default of true, because a bindable property's callback
            // does not run for its default value.
            CornerRadius = 2;
            BorderWidth = 1;

            HorizontalOptions = LayoutOptions.FillAndExpand;

            // Applies the Primary colors, or the disabled ones if IsEnabled is already false,
            // before any property is set by XAML or bindings.
            UpdateButtonStyle();
        }

        public static readonly BindableProperty IsRoundedProperty = BindableProperty.Create(
            nameof(IsRounded),
            typeof(bool),
            typeof(ZenvariaGradientButton),
            defaultValue: true,
            propertyChanged: (bindable, oldvalue, newvalue) => ((ZenvariaGradientButton)bindable).CornerRadius = (bool)newvalue ? 2 : 0);

        public bool IsRounded
        {
            get
            {
                return (bool)GetValue(IsRoundedProperty);
            }
            set
            {
                if(IsRounded == value)
                {
                    return;
                }

                // The property's callback updates CornerRadius, so 2 when rounded and 0 otherwise,
                // also for XAML and bindings, which set the value without this setter.
                SetValue(IsRoundedProperty, value);
            }
        }

        /// <summary>
        /// Each change re-runs UpdateButtonStyle through ButtonStyleChanged, so the colors switch
        /// at once.
        /// </summary>
        public static readonly BindableProperty ButtonStyleProperty =
            BindableProperty.Create(nameof(ButtonStyle),
                typeof(ZenvariaGradientButtonType),
                typeof(ZenvariaGradientButton),
                ZenvariaGradientButtonType.Primary,
                BindingMode.OneWay,
                propertyChanged: ButtonStyleChanged);

        public ZenvariaGradientButtonType ButtonStyle
        {
            get { return (ZenvariaGradientButtonType)GetValue(ButtonStyleProperty); }
            set { SetValue(ButtonStyleProperty, value); }
        }

        /// <summary>
        /// Static because bindable property callbacks receive the instance as the bindable
        /// argument.
        /// </summary>
        static void ButtonStyleChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var zenvariaGradientButton = (ZenvariaGradientButton)bindable;

            zenvariaGradientButton.UpdateButtonStyle();
        }

        /// <summary>
        /// Sets text, background and border colors together. Primary has a colored fill with white
        /// text, and Secondary has a white fill with that color as text. Both use the same border.
        /// </summary>
        void UpdateButtonStyle()
        {
            if (IsEnabled)
            {
                switch (ButtonStyle)
                {
                    case ZenvariaGradientButtonType.Primary:
                        this.TextColor = Color.White;
                        this.BackgroundColor = Color.FromRgb(0, 122, 255);
                        this.BorderColor = Color.FromRgb(0, 122, 255);
                        break;
                    case ZenvariaGradientButtonType.Secondary:
                        this.TextColor = Color.FromRgb(0, 122, 255);
                        this.BackgroundColor = Color.White;
                        this.BorderColor = Color.FromRgb(0, 122, 255);
                        break;
                    default:
                        // Any value outside the two handled members, such as an integer cast to
                        // the enum, throws here, whether it comes from a setter or a binding.
                        throw new ArgumentOutOfRangeException("Unknown button style");
                }
            }
            else
            {
                // Disabled colors ignore ButtonStyle. A style change made while disabled shows
                // only once IsEnabled turns true, when this method runs again.
                this.TextColor = Color.FromRgb(211, 211, 211);
                this.BackgroundColor = Color.FromRgb(250, 250, 250);
                this.BorderColor = Color.FromRgb(206, 206, 206);
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            // IsEnabled has no callback here, so its change notice is caught to refresh the colors
            // before the base class raises PropertyChanged.
            if (propertyName == nameof(IsEnabled))
            {
                UpdateButtonStyle();
            }

            base.OnPropertyChanged(propertyName);
        }

        protected override void OnBindingContextChanged()
        {
            // Removing the handler first keeps it attached at most once, however often the context
            // changes. It also stays detached when the new context is not a logger.
            Clicked -= OnClicked;

            if (BindingContext is ILoggerViewModel loggerViewModel)
            {
                LoggerViewModel = loggerViewModel;
                Clicked += OnClicked;
            }

            base.OnBindingContextChanged();
        }

        void OnClicked(object sender, EventArgs eventArgs)
        {
            // Logs the button's Text as it is at the moment of the tap.
            LoggerViewModel.LogControlTapping(Text);
        }

        /// <summary>
        /// Keeps the last logger context and is only read while OnClicked is subscribed.
        /// </summary>
        ILoggerViewModel LoggerViewModel { get; set; }
    }
}
