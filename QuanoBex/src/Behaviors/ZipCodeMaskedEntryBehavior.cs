/*
 * Rewrites the attached entry's text to fit the chosen postal code format. Masking runs after each
 * text change and whenever PostalCodeType changes, so switching the type re-masks text already
 * typed.
 */
using System.Linq;
using Xamarin.Forms;
using Zenvaria.DataStructures.Models.States;

namespace QuanoBex.Behaviors
{
    /// <summary>
    /// Masks the entry as a postal code of PostalCodeType: five digits (US) or A1A 1A1 in capitals
    /// (Canada); an undefined type leaves the text alone.
    /// </summary>
    public class ZipCodeMaskedEntryBehavior : Behavior<Entry>
    {
        public static readonly BindableProperty PostalCodeTypeProperty = BindableProperty.Create(nameof(PostalCodeType), typeof(SupportedCountry.PostalCodeTypes), typeof(ZipCodeMaskedEntryBehavior), SupportedCountry.PostalCodeTypes.Undefined,
            propertyChanged: (b, o, n) => ((ZipCodeMaskedEntryBehavior)b).Mask());

        private Entry _entry;

        public SupportedCountry.PostalCodeTypes PostalCodeType
        {
            get => (SupportedCountry.PostalCodeTypes)GetValue(PostalCodeTypeProperty);
            set => SetValue(PostalCodeTypeProperty, value);
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            _entry = bindable;
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            _entry = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e) => Mask();

        private void Mask()
        {
            // Before attaching or after detaching, _entry is null, so a type change at those times
            // does nothing.
            var text = _entry?.Text;
            if (text == null)
                return;

            var masked = text;
            if (PostalCodeType == SupportedCountry.PostalCodeTypes.NumericOnly)
            {
                // Keeps only the first five digits, so "12a345-67" becomes 12345.
                masked = new string(text.Where(char.IsDigit).Take(5).ToArray());
            }
            else if (PostalCodeType == SupportedCountry.PostalCodeTypes.Alphanumeric)
            {
                var chars = new string(text.Where(char.IsLetterOrDigit).Take(6).ToArray()).ToUpperInvariant();
                // Letters and digits are kept, up to six, uppercased, with a space after the
                // third. "k1a0b1" becomes K1A 0B1, while "k1a" stays K1A with no space.
                masked = chars.Length > 3 ? chars.Insert(3, " ") : chars;
            }

            // Setting Text raises TextChanged again, and that second pass finds the text already
            // masked and stops here.
            if (masked != text)
                _entry.Text = masked;
        }
    }
}
