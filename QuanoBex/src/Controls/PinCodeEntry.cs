/*
 * Turns a plain Entry into a PIN field whose length, masking and placeholder follow bindable
 * properties. Text flows both ways. Each text change is written to Input and offered to Command,
 * and a new Input value from a binding is pushed back into Text.
 */
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace QuanoBex.Controls
{
    /// <summary>
    /// Entry for a code of PinLength characters. Every change of the text is copied to Input and
    /// handed to Command; DefaultCharacter fills the empty places as placeholder.
    /// </summary>
    public class PinCodeEntry : Entry
    {
        /// <summary>
        /// A new length resets MaxLength and rebuilds the placeholder.
        /// </summary>
        public static readonly BindableProperty PinLengthProperty = BindableProperty.Create(nameof(PinLength), typeof(int), typeof(PinCodeEntry), 4,
            propertyChanged: (b, o, n) => ((PinCodeEntry)b).UpdateLayout());

        /// <summary>
        /// IsPlainText is the inverse of IsPassword, and the constructor starts masked to match the
        /// default of false.
        /// </summary>
        public static readonly BindableProperty IsPlainTextProperty = BindableProperty.Create(nameof(IsPlainText), typeof(bool), typeof(PinCodeEntry), false,
            propertyChanged: (b, o, n) => ((PinCodeEntry)b).IsPassword = !(bool)n);

        public static readonly BindableProperty DefaultCharacterProperty = BindableProperty.Create(nameof(DefaultCharacter), typeof(string), typeof(PinCodeEntry), "*",
            propertyChanged: (b, o, n) => ((PinCodeEntry)b).UpdateLayout());

        /// <summary>
        /// TwoWay so the typed code reaches the bound view model. Setting Input to the value
        /// already in Text raises no further change, so the round trip that starts in OnTextChanged
        /// ends there.
        /// </summary>
        public static readonly BindableProperty InputProperty = BindableProperty.Create(nameof(Input), typeof(string), typeof(PinCodeEntry), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((PinCodeEntry)b).Text = (string)n);

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(PinCodeEntry));

        public PinCodeEntry()
        {
            IsPassword = true;
            Keyboard = Keyboard.Numeric;
            HorizontalTextAlignment = TextAlignment.Center;
            // The property callbacks run only on later changes, so the defaults are applied here,
            // and the placeholder starts as "****" with a length of 4.
            UpdateLayout();
            TextChanged += OnTextChanged;
        }

        public int PinLength
        {
            get => (int)GetValue(PinLengthProperty);
            set => SetValue(PinLengthProperty, value);
        }

        public bool IsPlainText
        {
            get => (bool)GetValue(IsPlainTextProperty);
            set => SetValue(IsPlainTextProperty, value);
        }

        public string DefaultCharacter
        {
            get => (string)GetValue(DefaultCharacterProperty);
            set => SetValue(DefaultCharacterProperty, value);
        }

        public string Input
        {
            get => (string)GetValue(InputProperty);
            set => SetValue(InputProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public void SetFocus() => Focus();

        private void UpdateLayout()
        {
            MaxLength = PinLength;
            // Repeats DefaultCharacter PinLength times, so a length of 6 with "•" gives "••••••".
            // A length of 0 gives an empty placeholder.
            Placeholder = string.Concat(Enumerable.Repeat(DefaultCharacter, PinLength));
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            Input = e.NewTextValue;
            // Command runs on every change, not only when the code is complete. A command that
            // wants only full codes must reject shorter ones in CanExecute.
            if (Command?.CanExecute(e.NewTextValue) == true)
                Command.Execute(e.NewTextValue);
        }
    }
}
