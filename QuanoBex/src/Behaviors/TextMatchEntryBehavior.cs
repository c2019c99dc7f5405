/*
 * Compares the attached entry's text with a second entry's text and publishes the result in the
 * bindable IsValid. It listens to text changes on its own entry while attached and on the confirm
 * entry while one is set. It revalidates after any change and whenever ConfirmEntry is replaced.
 */
using Xamarin.Forms;

namespace QuanoBex.Behaviors
{
    /// <summary>
    /// IsValid tells whether the entry's text equals ConfirmEntry's text.
    /// </summary>
    public class TextMatchEntryBehavior : Behavior<Entry>
    {
        public static readonly BindableProperty ConfirmEntryProperty = BindableProperty.Create(nameof(ConfirmEntry), typeof(Entry), typeof(TextMatchEntryBehavior),
            propertyChanged: (b, o, n) =>
            {
                var behavior = (TextMatchEntryBehavior)b;
                // Moves the handler from the old confirm entry to the new one, so edits in either
                // field revalidate and a replaced entry no longer does.
                if (o is Entry oldEntry) oldEntry.TextChanged -= behavior.OnTextChanged;
                if (n is Entry newEntry) newEntry.TextChanged += behavior.OnTextChanged;
                // Revalidates at once, because the new entry's text may already differ.
                behavior.Validate();
            });

        /// <summary>
        /// Defaults to true, which matches the state of two empty fields.
        /// </summary>
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(TextMatchEntryBehavior), true);

        private Entry _entry;

        public Entry ConfirmEntry
        {
            get => (Entry)GetValue(ConfirmEntryProperty);
            set => SetValue(ConfirmEntryProperty, value);
        }

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            _entry = bindable;
            bindable.TextChanged += OnTextChanged;
            Validate();
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            _entry = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e) => Validate();

        /// <summary>
        /// Null text counts as empty, so a null entry and an empty entry match. Before attaching,
        /// _entry is null and the check compares "" with the confirm text.
        /// </summary>
        private void Validate() => IsValid = (_entry?.Text ?? "") == (ConfirmEntry?.Text ?? "");
    }
}
