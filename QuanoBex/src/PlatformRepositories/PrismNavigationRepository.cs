using System.Threading.Tasks;
using Prism.Navigation;
using Xamarin.Forms;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.ViewModels.ViewModels.Base;

namespace QuanoBex.PlatformRepositories
{
    /// <summary>
    /// Lets services navigate through the app's navigation service, which App sets at start.
    /// The parameter travels under the key the view models read (PARAMETER_KEY). Services call it from any
    /// thread (a push arrives on a worker thread), so it navigates on the main thread.
    /// </summary>
    public class PrismNavigationRepository : IPrismNavigationRepository
    {
        public INavigationService NavigationService { get; set; }

        public Task NavigateToNewRoot(string path) => Device.InvokeOnMainThreadAsync(() => NavigationService.NavigateAsync(path));

        public Task NavigateToNewRoot(string path, object param) =>
            Device.InvokeOnMainThreadAsync(() => NavigationService.NavigateAsync(path, new NavigationParameters { { NavigationViewModelBase.PARAMETER_KEY, param } }));
    }
}
