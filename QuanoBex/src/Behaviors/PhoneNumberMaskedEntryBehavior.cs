/*
 * Reformats the entry's text on every change through two shared string extensions: one strips
 * non-digits and the other inserts separators.
 */
using System.Linq;
using Xamarin.Forms;
using Zenvaria.Interfaces.Extensions;

namespace QuanoBex.Behaviors
{
    /// <summary>
    /// Keeps at most 10 digits and shows them as 123-456-7890.
    /// </summary>
    public class PhoneNumberMaskedEntryBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        private static void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Non-digits are dropped and the rest is cut to ten digits, then separators are placed
            // after the 3rd and 6th digits.
            var masked = new string((e.NewTextValue.ToDigitsOnly() ?? "").Take(10).ToArray()).FormatSeparatedNumber(new[] { 3, 6 }, "-");
            // Text is set only when it differs, so the change raised by that assignment finds the
            // text already masked and stops.
            if (masked != (e.NewTextValue ?? ""))
                ((Entry)sender).Text = masked;
        }
    }
}
