/*
 * Declares one call that closes the running application on the platform.
 */
namespace Zenvaria.Interfaces.PlatformRepositories
{
    public interface ISystemActionRepository
    {
        void CloseApplication();
    }
}
