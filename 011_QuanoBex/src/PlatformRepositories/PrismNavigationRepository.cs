using System.Threading.Tasks;
using Prism.Navigation;
using Zenvaria.Interfaces.PlatformRepositories;

namespace QuanoBex.PlatformRepositories
{
    /// <summary>
    /// Lets services navigate through the app's navigation service, which App sets at start.
    /// The parameter travels under the key the view models read (PARAMETER_KEY).
    /// </summary>
    public class PrismNavigationRepository : IPrismNavigationRepository
    {
        public INavigationService NavigationService { get; set; }

        public Task NavigateToNewRoot(string path) => NavigationService.NavigateAsync(path);

        public Task NavigateToNewRoot(string path, object param) =>
            NavigationService.NavigateAsync(path, new NavigationParameters { { "PARAMETER_KEY", param } });
    }
}
