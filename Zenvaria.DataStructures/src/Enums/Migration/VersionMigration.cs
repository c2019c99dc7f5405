/*
 * Migration steps in declared order, starting from NewlyInstalledApp at 0.
 */
namespace Zenvaria.DataStructures.Enums.Migration
{
    public enum VersionMigration
    {
        NewlyInstalledApp,
        DataMigrationCreated,
        RemovedLoginCachingData,
        ReworkedCacheService
    }
}
