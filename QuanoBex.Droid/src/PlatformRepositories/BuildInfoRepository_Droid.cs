/*
 * Reports the APN as production in every build, because the property is the constant true.
 */
using Zenvaria.Interfaces.PlatformRepositories;

namespace QuanoBex.Droid.PlatformRepositories
{
    public class BuildInfoRepository_Droid : IBuildInfoRepository
    {
        public bool IsProductionApn => true;
    }
}
