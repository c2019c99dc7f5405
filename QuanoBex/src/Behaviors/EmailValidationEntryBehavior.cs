/*
 * Subscribes to the entry's text changes while attached and recolours the text after each change,
 * using the shared e-mail validation extension.
 */
using Xamarin.Forms;
using Zenvaria.Interfaces.Extensions;

namespace QuanoBex.Behaviors
{
    /// <summary>
    /// Shows the entry's text in red while it is not a valid e-mail address.
    /// </summary>
    public class EmailValidationEntryBehavior : Behavior<Entry>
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
            // A null or empty text counts as valid, so a blank field keeps the default colour. The
            // check for extra addresses is turned off.
            var valid = e.NewTextValue.IsValidEmailAddress(allowNullOrEmpty: true, checkForExtraEmails: false);
            ((Entry)sender).TextColor = valid ? Color.Default : Color.Red;
        }
    }
}
