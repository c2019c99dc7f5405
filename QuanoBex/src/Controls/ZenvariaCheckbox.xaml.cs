/*
 * A tappable checkbox built on a Frame: a tap flips IsChecked, which shows or hides the Checkmark
 * element, raises Checked, runs CheckedCommand when it allows, and re-picks the label's text
 * color. Most other bindable properties are copied one to one onto the TextLabel element by static
 * change callbacks, each of which casts the bindable back to this control and does nothing while
 * TextLabel is null. Xamarin.Forms runs those callbacks only when a value changes, so the
 * constructor copies across any value that already differs from its registered default once
 * InitializeComponent has created the named elements. Text color depends on two colors plus the
 * checked state, so three properties share one callback.
 */
using System;
using System.Windows.Input;
using Zenvaria.DataStructures.EventArguments;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZenvariaCheckbox : Frame
    {
        /// <summary>
        /// No change callback is registered, so assigning this color runs no code in this class.
        /// </summary>
        public static readonly BindableProperty CheckedBackgroundColorProperty = BindableProperty.Create(
            propertyName: nameof(CheckedBackgroundColor),
            returnType: typeof(Color),
            declaringType: typeof(ZenvariaCheckbox),
            defaultValue: Color.Default,
            defaultBindingMode: BindingMode.OneWay);

        public Color CheckedBackgroundColor
        {
            get => (Color)GetValue(property: CheckedBackgroundColorProperty);
            set => SetValue(property: CheckedBackgroundColorProperty, value: value);
        }

        /// <summary>
        /// Null by default; the IsChecked callback passes the new state to CanExecute and Execute,
        /// so a bound command receives a boxed bool, true after checking and false after
        /// unchecking.
        /// </summary>
        public static readonly BindableProperty CheckedCommandProperty = BindableProperty.Create(
            propertyName: nameof(CheckedCommand),
            returnType: typeof(ICommand),
            declaringType: typeof(ZenvariaCheckbox),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public ICommand CheckedCommand
        {
            get => (ICommand)GetValue(property: CheckedCommandProperty);
            set => SetValue(property: CheckedCommandProperty, value: value);
        }

        /// <summary>
        /// Like CheckedBackgroundColor, registered with no change callback, so a new value runs no
        /// code in this class.
        /// </summary>
        public static readonly BindableProperty CheckedOutlineColorProperty = BindableProperty.Create(
            propertyName: nameof(CheckedOutlineColor),
            returnType: typeof(Color),
            declaringType: typeof(ZenvariaCheckbox),
            defaultValue: Color.Default,
            defaultBindingMode: BindingMode.OneWay);

        public Color CheckedOutlineColor
        {
            get => (Color)GetValue(property: CheckedOutlineColorProperty);
            set => SetValue(property: CheckedOutlineColorProperty, value: value);
        }

        /// <summary>
        /// Shares OnTextColorChanged with TextColor and IsChecked; this color reaches the label
        /// only while IsChecked is true.
        /// </summary>
        public static readonly BindableProperty CheckedTextColorProperty = BindableProperty.Create(
            propertyName: nameof(CheckedTextColor),
            returnType: typeof(Color),
            declaringType: typeof(ZenvariaCheckbox),
            defaultValue: Color.Default,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnTextColorChanged);

        public Color CheckedTextColor
        {
            get => (Color)GetValue(property: CheckedTextColorProperty);
            set => SetValue(property: CheckedTextColorProperty, value: value);
        }

        /// <summary>
        /// TwoWay by default, so a tap that toggles the value also writes it back to a bound source
        /// property.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(
            propertyName: nameof(IsChecked),
            returnType: typeof(bool),
            declaringType: typeof(ZenvariaCheckbox),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnIsCheckedPropertyChanged);

        /// <summary>
        /// Runs only after the stored value has actually changed, so setting true twice gives one
        /// Checked event and one command run. Order is checkmark visibility, then event handlers,
        /// then the command, then text color, so handlers and the command see the checkmark already
        /// updated but the label still in its previous color.
        /// </summary>
        private static void OnIsCheckedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var checkbox = (ZenvariaCheckbox)bindable;

            checkbox.Checkmark.IsVisible = (bool)newValue;

            // The sender is the checkbox itself, and handlers get only the new state, not the old
            // one.
            checkbox.Checked?.Invoke(sender: bindable, e: new CheckedEventArgs(value: (bool)newValue));

            // The null-conditional gives null when no command is set, and comparing with true
            // turns that into false, so a missing command is skipped; a command whose CanExecute
            // returns false is also skipped, with no retry later.
            if (checkbox.CheckedCommand?.CanExecute(parameter: newValue) == true)
            {
                checkbox.CheckedCommand.Execute(parameter: newValue);
            }

            // The bool old and new values are passed along but not read; the callback takes the
            // current IsChecked, CheckedTextColor and TextColor from the control instead.
            OnTextColorChanged(bindable: bindable, oldValue: oldValue, newValue: newValue);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(property: IsCheckedProperty);
            set => SetValue(property: IsCheckedProperty, value: value);
        }

        /// <summary>
        /// Raised from the IsChecked callback on every actual change, whether it comes from a tap,
        /// from code or from a binding.
        /// </summary>
        public event EventHandler<CheckedEventArgs> Checked;

        /// <summary>
        /// The color used whenever IsChecked is false.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            propertyName: nameof(TextColor),
            returnType: typeof(Color),
            declaringType: typeof(ZenvariaCheckbox),
            defaultValue: Color.Default,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnTextColorChanged);

        public Color TextColor
        {
            get => (Color)GetValue(property: TextColorProperty);
            set => SetValue(property: TextColorProperty, value: value);
        }

        /// <summary>
        /// This and the font, alignment, line break and text properties below each copy onto the
        /// TextLabel property of the same name; their defaults are the values the constructor
        /// compares against.
        /// </summary>
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(
            propertyName: nameof(FontAttributes),
            returnType: typeof(FontAttributes),
            declaringType: typeof(ZenvariaCheckbox),
            defaultValue: FontAttributes.None,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnFontAttributesChanged);

        public FontAttributes FontAttributes
        {
            get => (FontAttributes)GetValue(property: FontAttributesProperty);
            set => SetValue(property: FontAttributesProperty, value: value);
        }

        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(
            propertyName: nameof(FontFamily),
            returnType: typeof(string),
            declaringType: typeof(ZenvariaCheckbox),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnFontFamilyChanged);

        public string FontFamily
        {
            get => (string)GetValue(property: FontFamilyProperty);
            set => SetValue(property: FontFamilyProperty, value: value);
        }

        /// <summary>
        /// Default is 0.0, which the constructor treats as unset, so an explicit 0 is not copied at
        /// construction; a later change back to 0 from another size is copied by the callback.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
            propertyName: nameof(FontSize),
            returnType: typeof(double),
            declaringType: typeof(ZenvariaCheckbox),
            defaultValue: default(double),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnFontSizeChanged);

        public double FontSize
        {
            get => (double)GetValue(property: FontSizeProperty);
            set => SetValue(property: FontSizeProperty, value: value);
        }

        public static readonly BindableProperty FormattedTextProperty = BindableProperty.Create(
            propertyName: nameof(FormattedText),
            returnType: typeof(FormattedString),
            declaringType: typeof(ZenvariaCheckbox),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnFormattedTextChanged);

        public FormattedString FormattedText
        {
            get => (FormattedString)GetValue(property: FormattedTextProperty);
            set => SetValue(property: FormattedTextProperty, value: value);
        }

        /// <summary>
        /// default(TextAlignment) is Start, which is the value the constructor checks against.
        /// </summary>
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(
            propertyName: nameof(HorizontalTextAlignment),
            returnType: typeof(TextAlignment),
            declaringType: typeof(ZenvariaCheckbox),
            defaultValue: default(TextAlignment),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnHorizontalTextAlignmentChanged);

        public TextAlignment HorizontalTextAlignment
        {
            get => (TextAlignment)GetValue(property: HorizontalTextAlignmentProperty);
            set => SetValue(property: HorizontalTextAlignmentProperty, value: value);
        }

        public static readonly BindableProperty LineBreakModeProperty = BindableProperty.Create(
            propertyName: nameof(LineBreakMode),
            returnType: typeof(LineBreakMode),
            declaringType: typeof(ZenvariaCheckbox),
            defaultValue: LineBreakMode.WordWrap,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnLineBreakModeChanged);

        public LineBreakMode LineBreakMode
        {
            get => (LineBreakMode)GetValue(property: LineBreakModeProperty);
            set => SetValue(property: LineBreakModeProperty, value: value);
        }

        public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Create(
            propertyName: nameof(VerticalTextAlignment),
            returnType: typeof(TextAlignment),
            declaringType: typeof(ZenvariaCheckbox),
            defaultValue: default(TextAlignment),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnVerticalTextAlignmentChanged);

        public TextAlignment VerticalTextAlignment
        {
            get => (TextAlignment)GetValue(property: VerticalTextAlignmentProperty);
            set => SetValue(property: VerticalTextAlignmentProperty, value: value);
        }

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            propertyName: nameof(Text),
            returnType: typeof(string),
            declaringType: typeof(ZenvariaCheckbox),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnTextChanged);

        public string Text
        {
            get => (string)GetValue(property: TextProperty);
            set => SetValue(property: TextProperty, value: value);
        }

        /// <summary>
        /// InitializeComponent has to run first, because the Checkmark and TextLabel elements read
        /// below are available only after it; the null checks skip either element if it is absent.
        /// </summary>
        public ZenvariaCheckbox()
        {
            InitializeComponent();

            if (Checkmark != null)
            {
                Checkmark.IsVisible = IsChecked;
            }

            // Each property still holds its registered default unless a value was set earlier, and
            // defaults never trigger the change callbacks, so each check below copies a value only
            // when it differs from that default and otherwise leaves the label's own value in
            // place. Text color is not copied here; the label keeps its own color until TextColor,
            // CheckedTextColor or IsChecked changes.
            if (TextLabel != null)
            {
                if (FontAttributes != FontAttributes.None)
                {
                    TextLabel.FontAttributes = FontAttributes;
                }

                if (FontFamily != null)
                {
                    TextLabel.FontFamily = FontFamily;
                }

                // An exact comparison with 0.0: any nonzero size, even a negative one, is copied.
                if (FontSize != default(double))
                {
                    TextLabel.FontSize = FontSize;
                }

                if (FormattedText != null)
                {
                    TextLabel.FormattedText = FormattedText;
                }

                if (HorizontalTextAlignment != TextAlignment.Start)
                {
                    TextLabel.HorizontalTextAlignment = HorizontalTextAlignment;
                }

                if (LineBreakMode != LineBreakMode.WordWrap)
                {
                    TextLabel.LineBreakMode = LineBreakMode;
                }

                if (VerticalTextAlignment != TextAlignment.Start)
                {
                    TextLabel.VerticalTextAlignment = VerticalTextAlignment;
                }

                // Text is assigned after FormattedText, so when both are set the label receives
                // Text last.
                if (Text != null)
                {
                    TextLabel.Text = Text;
                }
            }
        }

        /// <summary>
        /// Every forwarding callback below follows the same steps: cast the bindable to this
        /// control, skip when TextLabel is null, then cast newValue to the property's registered
        /// type and assign it to the label.
        /// </summary>
        private static void OnFontAttributesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var checkbox = (ZenvariaCheckbox)bindable;

            if (checkbox.TextLabel != null)
            {
                checkbox.TextLabel.FontAttributes = (FontAttributes)newValue;
            }
        }

        private static void OnFontFamilyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var checkbox = (ZenvariaCheckbox)bindable;

            if (checkbox.TextLabel != null)
            {
                // A null family is passed straight through to the label rather than skipped.
                checkbox.TextLabel.FontFamily = (string)newValue;
            }
        }

        private static void OnFontSizeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var checkbox = (ZenvariaCheckbox)bindable;

            if (checkbox.TextLabel != null)
            {
                checkbox.TextLabel.FontSize = (double)newValue;
            }
        }

        private static void OnFormattedTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var checkbox = (ZenvariaCheckbox)bindable;

            if (checkbox.TextLabel != null)
            {
                // A null FormattedString is assigned as well, so clearing the property also clears
                // it on the label.
                checkbox.TextLabel.FormattedText = (FormattedString)newValue;
            }
        }

        private static void OnHorizontalTextAlignmentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var checkbox = (ZenvariaCheckbox)bindable;

            if (checkbox.TextLabel != null)
            {
                checkbox.TextLabel.HorizontalTextAlignment = (TextAlignment)newValue;
            }
        }

        private static void OnLineBreakModeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var checkbox = (ZenvariaCheckbox)bindable;

            if (checkbox.TextLabel != null)
            {
                checkbox.TextLabel.LineBreakMode = (LineBreakMode)newValue;
            }
        }

        private static void OnVerticalTextAlignmentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var checkbox = (ZenvariaCheckbox)bindable;

            if (checkbox.TextLabel != null)
            {
                checkbox.TextLabel.VerticalTextAlignment = (TextAlignment)newValue;
            }
        }

        private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var checkbox = (ZenvariaCheckbox)bindable;

            if (checkbox.TextLabel != null)
            {
                // Null text is assigned too, so clearing Text clears the label.
                checkbox.TextLabel.Text = (string)newValue;
            }
        }

        /// <summary>
        /// Toggles through the property setter, so a tap takes the whole change path: binding
        /// write-back, the Checked event, CheckedCommand and the text color update.
        /// </summary>
        private void OnTapped(object sender, EventArgs e)
        {
            IsChecked = !IsChecked;
        }

        /// <summary>
        /// Shared by TextColor, CheckedTextColor and IsChecked; whatever triggered it, it
        /// recomputes from the control's current state. Example: with CheckedTextColor red and
        /// TextColor black, checking sets red, unchecking sets black, and changing TextColor to
        /// blue while checked writes red again, leaving blue stored until the box is unchecked.
        /// </summary>
        private static void OnTextColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var checkbox = (ZenvariaCheckbox)bindable;

            if (checkbox.TextLabel != null)
            {
                checkbox.TextLabel.TextColor = checkbox.IsChecked ? checkbox.CheckedTextColor : checkbox.TextColor;
            }
        }
    }
}
