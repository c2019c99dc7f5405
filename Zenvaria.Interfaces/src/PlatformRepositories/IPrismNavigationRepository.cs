/*
 * Declares navigation that replaces the root with a path, optionally passing a parameter.
 */
using System.Threading.Tasks;

namespace Zenvaria.Interfaces.PlatformRepositories
{
    public interface IPrismNavigationRepository
    {
        Task NavigateToNewRoot(string path);

        Task NavigateToNewRoot(string path, object param);
    }
}
