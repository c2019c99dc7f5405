// Stand-in for Prism.Navigation (not served): URI navigation over Application.MainPage, its NavigationPage,
// the modal stack and (with Prism.Plugin.Popups) the popup stack, calling the view models' lifecycle interfaces.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.AppModel;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);
        bool ContainsKey(string key);
        object this[string key] { get; }
        T GetValue<T>(string key);
    }

    public class NavigationParameters : INavigationParameters
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void Add(string key, object value) => _values.Add(key, value);
        public bool ContainsKey(string key) => _values.ContainsKey(key);
        /// <summary>Null for a missing key.</summary>
        public object this[string key] => _values.TryGetValue(key, out var v) ? v : null;
        public T GetValue<T>(string key) => (T)this[key];
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface INavigationResult
    {
        bool Success { get; }
        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }
        public Exception Exception { get; set; }
    }

    public interface INavigationAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    /// <summary>Called once, when the page is created by navigation, before it is shown.</summary>
    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    /// <summary>Awaited once, when the page is created by navigation, before it is shown.</summary>
    public interface IInitializeAsync
    {
        Task InitializeAsync(INavigationParameters parameters);
    }

    /// <summary>Called when the page leaves the navigation stack for good.</summary>
    public interface IDestructible
    {
        void Destroy();
    }

    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name);
        /// <summary>"/A/B" replaces the main page (A, then B pushed onto it when A is a NavigationPage); "A" pushes A onto the
        /// current NavigationPage (modal when there is none, popup stack for a PopupPage); each leading "../" removes one page first.</summary>
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
        Task<INavigationResult> GoBackAsync();
        /// <summary>Removes the top page (popup, modal or pushed page) and returns to the one below.</summary>
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);
    }

    public class PageNavigationService : INavigationService
    {
        /// <summary>Navigation names and their page types, filled by RegisterForNavigation.</summary>
        internal static readonly Dictionary<string, Type> Pages = new Dictionary<string, Type>();

        static int _absoluteNavigations;
        static bool _popping;

        /// <summary>PopupPages go on the popup stack only when Prism.Plugin.Popups is registered.</summary>
        protected virtual bool UsePopupStack => false;

        static Application App => Application.Current;

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null);

        public Task<INavigationResult> GoBackAsync() => GoBackAsync(null);

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters) => NavigateAsync("..", parameters);

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            try
            {
                parameters = parameters ?? new NavigationParameters();
                bool absolute = name.StartsWith("/");
                int generation = absolute ? ++_absoluteNavigations : 0;
                var segments = name.Split('/').Where(s => s.Length > 0).ToList();
                int backs = absolute ? 0 : segments.TakeWhile(s => s == "..").Count();
                var created = segments.Skip(backs).Select(CreatePage).ToList();
                var shown = created.Where(p => !(p is NavigationPage)).ToList();
                foreach (var page in shown)
                {
                    PageUtilities.InvokeViewAndViewModelAction<IInitialize>(page, x => x.Initialize(parameters));
                    foreach (var target in new object[] { page, page.BindingContext }.OfType<IInitializeAsync>())
                        await target.InitializeAsync(parameters);
                }
                if (absolute && generation != _absoluteNavigations)
                {
                    // A newer absolute navigation started meanwhile (e.g. from an Initialize) and has replaced the pages.
                    created.ForEach(Destroy);
                    return new NavigationResult { Exception = new InvalidOperationException($"{name} was superseded") };
                }

                var from = PageUtilities.GetCurrentPage();
                var shownBefore = PageUtilities.GetPageBelowPopups();
                var removed = new List<Page>();
                if (absolute)
                {
                    removed.AddRange(PopupNavigation.Instance.PopupStack.Reverse());
                    while (PopupNavigation.Instance.PopupStack.Count > 0)
                        await PopupNavigation.Instance.PopAsync();
                    var main = App.MainPage;
                    while (main != null && main.Navigation.ModalStack.Count > 0)
                        removed.Add(await main.Navigation.PopModalAsync(false));
                    if (main != null)
                        removed.Add(main);
                    App.MainPage = created[0];
                    foreach (var page in created.Skip(1))
                        await Push(page);
                }
                else
                {
                    for (int i = 0; i < backs; i++)
                    {
                        var page = await PopTop();
                        if (page == null)
                        {
                            if (i == 0 && created.Count == 0)
                                return new NavigationResult { Exception = new InvalidOperationException("There is no page to go back from") };
                            break;
                        }
                        removed.Add(page);
                    }
                    foreach (var page in created)
                        await Push(page);
                }

                var to = PageUtilities.GetCurrentPage();
                var chain = new List<Page> { from };
                chain.AddRange(shown);
                if (shown.Count == 0)
                    chain.Add(to);
                for (int i = 0; i + 1 < chain.Count; i++)
                {
                    PageUtilities.InvokeViewAndViewModelAction<INavigationAware>(chain[i], x => x.OnNavigatedFrom(parameters));
                    PageUtilities.InvokeViewAndViewModelAction<INavigationAware>(chain[i + 1], x => x.OnNavigatedTo(parameters));
                }
                // Popups get Appearing/Disappearing from the popup stack; the page below them stays shown.
                var shownAfter = PageUtilities.GetPageBelowPopups();
                if (shownBefore != shownAfter)
                    shownBefore?.SendDisappearing();
                removed.ForEach(Destroy);
                if (shownBefore != shownAfter)
                    shownAfter?.SendAppearing();
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"Navigation to '{name}' failed: {e}");
                return new NavigationResult { Exception = e };
            }
        }

        Page CreatePage(string name)
        {
            if (!Pages.TryGetValue(name, out var type))
                throw new InvalidOperationException($"No page is registered for navigation as '{name}'");
            var page = typeof(NavigationPage).IsAssignableFrom(type)
                ? (Page)Activator.CreateInstance(type)
                : (Page)ContainerLocator.Current.Resolve(type);
            if (page.BindingContext == null)
                ViewModelLocator.Autowire(page);
            if (page is NavigationPage navigationPage)
                navigationPage.Popped += OnSystemPopped;
            page.Appearing += (s, e) => PageUtilities.InvokeViewAndViewModelAction<IPageLifecycleAware>(page, x => x.OnAppearing());
            page.Disappearing += (s, e) => PageUtilities.InvokeViewAndViewModelAction<IPageLifecycleAware>(page, x => x.OnDisappearing());
            return page;
        }

        /// <summary>The NavigationPage new pages are pushed onto: the top modal's, else the main page's (none while a modal is open).</summary>
        static NavigationPage CurrentNavigationPage()
        {
            var modals = App.MainPage?.Navigation.ModalStack;
            return (modals != null && modals.Count > 0 ? modals[modals.Count - 1] : App.MainPage) as NavigationPage;
        }

        async Task Push(Page page)
        {
            if (page is PopupPage popup && UsePopupStack)
                await PopupNavigation.Instance.PushAsync(popup);
            else if (page is NavigationPage || CurrentNavigationPage() == null)
                await App.MainPage.Navigation.PushModalAsync(page, false);
            else
                await CurrentNavigationPage().PushAsync(page, false);
        }

        /// <summary>Removes the top popup, else the top page of the current NavigationPage, else the top modal; null when only the root is left.</summary>
        static async Task<Page> PopTop()
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                var popup = popups[popups.Count - 1];
                await PopupNavigation.Instance.PopAsync();
                return popup;
            }
            var navigationPage = CurrentNavigationPage();
            if (navigationPage != null && navigationPage.Navigation.NavigationStack.Count > 1)
            {
                _popping = true;
                try { return await navigationPage.PopAsync(false); }
                finally { _popping = false; }
            }
            var main = App.MainPage;
            if (main != null && main.Navigation.ModalStack.Count > 0)
                return await main.Navigation.PopModalAsync(false);
            return null;
        }

        /// <summary>A page popped by the system back button: the same lifecycle as GoBack.</summary>
        static void OnSystemPopped(object sender, NavigationEventArgs e)
        {
            if (_popping)
                return;
            var to = ((NavigationPage)sender).CurrentPage;
            var parameters = new NavigationParameters();
            PageUtilities.InvokeViewAndViewModelAction<INavigationAware>(e.Page, x => x.OnNavigatedFrom(parameters));
            PageUtilities.InvokeViewAndViewModelAction<INavigationAware>(to, x => x.OnNavigatedTo(parameters));
            e.Page.SendDisappearing();
            Destroy(e.Page);
            to?.SendAppearing();
        }

        static void Destroy(Page page)
        {
            if (page is NavigationPage navigationPage)
            {
                navigationPage.Popped -= OnSystemPopped;
                foreach (var child in navigationPage.Navigation.NavigationStack.Reverse())
                    Destroy(child);
            }
            PageUtilities.InvokeViewAndViewModelAction<IDestructible>(page, x => x.Destroy());
            page.BindingContext = null;
        }
    }
}

namespace Prism.Common
{
    public static class PageUtilities
    {
        /// <summary>The page on top: the last popup, else the last modal, else the main page (inside a NavigationPage, its current page).</summary>
        public static Page GetCurrentPage()
        {
            var popups = PopupNavigation.Instance.PopupStack;
            return popups.Count > 0 ? popups[popups.Count - 1] : GetPageBelowPopups();
        }

        internal static Page GetPageBelowPopups()
        {
            var main = Application.Current?.MainPage;
            var modals = main?.Navigation.ModalStack;
            var page = modals != null && modals.Count > 0 ? modals[modals.Count - 1] : main;
            while (page is NavigationPage navigationPage)
                page = navigationPage.CurrentPage;
            return page;
        }

        /// <summary>Runs the action on the view and on its BindingContext, each if it implements T.</summary>
        public static void InvokeViewAndViewModelAction<T>(object view, Action<T> action) where T : class
        {
            if (view is T v)
                action(v);
            if ((view as BindableObject)?.BindingContext is T vm)
                action(vm);
        }
    }
}

namespace Prism.Plugin.Popups
{
    using Prism.Navigation;

    public class PopupPageNavigationService : PageNavigationService
    {
        protected override bool UsePopupStack => true;
    }

    public static class PopupRegistrationExtensions
    {
        /// <summary>Navigation puts PopupPages on the popup stack; GoBack closes the top popup first.</summary>
        public static IContainerRegistry RegisterPopupNavigationService(this IContainerRegistry containerRegistry)
            => containerRegistry.Register(typeof(INavigationService), typeof(PopupPageNavigationService));
    }
}
