/*
 * Chains entries so that pressing Completed on one focuses the next. Each behavior remembers its
 * entry while attached, and all behaviors holding the same list instance form one chain. On
 * Completed, the list is searched for the nearest higher OrderNumber.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace QuanoBex.Behaviors
{
    /// <summary>
    /// Entries whose behaviors share one NavigationList move the focus on Completed to the entry
    /// with the next higher OrderNumber. The first behavior owns the list; the others bind to it.
    /// </summary>
    public class NavigatableEntryBehavior : Behavior<Entry>
    {
        public static readonly BindableProperty OrderNumberProperty = BindableProperty.Create(nameof(OrderNumber), typeof(int), typeof(NavigatableEntryBehavior), 0);

        /// <summary>
        /// An unbound behavior gets a fresh list holding only itself. Binding another list removes
        /// the behavior from the old list and adds it to the new one, so it moves between lists
        /// rather than appearing in both.
        /// </summary>
        public static readonly BindableProperty NavigationListProperty = BindableProperty.Create(nameof(NavigationList), typeof(IList<NavigatableEntryBehavior>), typeof(NavigatableEntryBehavior),
            defaultValueCreator: b => new List<NavigatableEntryBehavior> { (NavigatableEntryBehavior)b },
            propertyChanged: (b, o, n) =>
            {
                ((IList<NavigatableEntryBehavior>)o)?.Remove((NavigatableEntryBehavior)b);
                ((IList<NavigatableEntryBehavior>)n)?.Add((NavigatableEntryBehavior)b);
            });

        /// <summary>
        /// This is set only while attached. If a detached behavior is picked as the next one, the
        /// focus move does nothing rather than skipping ahead.
        /// </summary>
        private Entry _entry;

        public int OrderNumber
        {
            get => (int)GetValue(OrderNumberProperty);
            set => SetValue(OrderNumberProperty, value);
        }

        public IList<NavigatableEntryBehavior> NavigationList
        {
            get => (IList<NavigatableEntryBehavior>)GetValue(NavigationListProperty);
            set => SetValue(NavigationListProperty, value);
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            _entry = bindable;
            bindable.Completed += OnCompleted;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.Completed -= OnCompleted;
            _entry = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnCompleted(object sender, System.EventArgs e)
        {
            // Picks the smallest OrderNumber above this one. With numbers 1, 2 and 5, Completed on
            // 2 focuses 5, and Completed on 5 does nothing. Entries with equal numbers are never
            // each other's next.
            NavigationList?.Where(x => x.OrderNumber > OrderNumber).OrderBy(x => x.OrderNumber).FirstOrDefault()?._entry?.Focus();
        }
    }
}
