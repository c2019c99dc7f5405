/*
 * Shows or hides a toolbar item by adding it to, or removing it from, the ToolbarItems of its
 * parent Page. Visibility is applied again when the parent is set, so a value set earlier still
 * takes effect. When the binding context is an ILoggerViewModel, each click logs the item's Text
 * through it.
 */
using System;
using Zenvaria.Interfaces.ViewModels;
using Xamarin.Forms;

namespace QuanoBex.Controls
{
    public class HideableToolbarItem : ToolbarItem
    {
        public static BindableProperty IsVisibleProperty = BindableProperty.Create(
            nameof(IsVisible),
            typeof(bool),
            typeof(HideableToolbarItem),
            true,
            BindingMode.OneWay,
            propertyChanged: OnIsVisibleChanged);

        public HideableToolbarItem()
        {
            // Before the item has a Page parent this returns early. OnParentSet applies the value
            // later.
            OnIsVisibleChanged(this, true, IsVisible);
            Clicked += OnClicked;
        }

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        private static void OnIsVisibleChanged(
            object bindable,
            object oldvalue,
            object newvalue)
        {
            HideableToolbarItem item = bindable as HideableToolbarItem;

            // If there is no parent, or the parent is not a Page, nothing changes.
            if (!(item?.Parent is Page page))
            {
                return;
            }

            var items = page.ToolbarItems;
            var isVisible = (bool)newvalue;

            // The Contains checks keep the item from being added twice or removed when it is
            // absent.
            if (isVisible && !items.Contains(item))
            {
                // The change runs later on the main thread. Add puts a re-shown item at the end of
                // the toolbar.
                Device.BeginInvokeOnMainThread(() => { items.Add(item); });
            }
            else if (!isVisible && items.Contains(item))
            {
                Device.BeginInvokeOnMainThread(() => { items.Remove(item); });
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // A visibility set before the item had a page is applied once it has one.
            OnIsVisibleChanged(this, true, IsVisible);
        }

        protected override void OnBindingContextChanged()
        {
            // Removing the handler first keeps OnClicked from being attached more than once. If
            // the new context is not a logger, the handler stays removed.
            Clicked -= OnClicked;

            if (BindingContext is ILoggerViewModel loggerViewModel)
            {
                LoggerViewModel = loggerViewModel;
                Clicked += OnClicked;
            }

            base.OnBindingContextChanged();
        }

        private void OnClicked(object sender, EventArgs eventArgs)
        {
            LoggerViewModel?.LogControlTapping(Text);
        }

        private ILoggerViewModel LoggerViewModel { get; set; }
    }
}
