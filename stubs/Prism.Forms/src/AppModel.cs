// Stand-in for Prism.AppModel (not served): lifecycle interfaces that pages and view models implement.
namespace Prism.AppModel
{
    /// <summary>Called on the current page and its view model when the app goes to the background or comes back.</summary>
    public interface IApplicationLifecycleAware
    {
        void OnResume();
        void OnSleep();
    }

    /// <summary>Called on the page's view model when the page appears or disappears.</summary>
    public interface IPageLifecycleAware
    {
        void OnAppearing();
        void OnDisappearing();
    }
}
