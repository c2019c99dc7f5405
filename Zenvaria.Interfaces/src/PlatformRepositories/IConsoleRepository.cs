/*
 * Declares a single line-writing call for console output on the platform.
 */
namespace Zenvaria.Interfaces.PlatformRepositories
{
    public interface IConsoleRepository
    {
        void WriteLine(string value);
    }
}
