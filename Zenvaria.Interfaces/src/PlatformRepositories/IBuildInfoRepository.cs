/*
 * Declares one flag reporting whether the build uses the production APN.
 */
namespace Zenvaria.Interfaces.PlatformRepositories
{
    public interface IBuildInfoRepository
    {
        bool IsProductionApn { get; }
    }
}
