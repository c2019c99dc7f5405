// Stand-in for Rg.Plugins.Popup (not served): PopupPage, Popup.Init and the popup stack that pages are pushed on.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>The activity is not needed here: popups are kept on PopupNavigation's stack and shown by the host.</summary>
        public static void Init(object context)
        {
        }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>A page shown over the current page; its content and Padding come from ContentPage.</summary>
    public class PopupPage : ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Services
{
    /// <summary>The stack of open popups, last one on top.</summary>
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => _stack;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            page.Parent = Application.Current;
            _stack.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (_stack.Count == 0)
                return Task.CompletedTask;
            var page = _stack[_stack.Count - 1];
            _stack.RemoveAt(_stack.Count - 1);
            page.SendDisappearing();
            page.Parent = null;
            return Task.CompletedTask;
        }
    }
}
