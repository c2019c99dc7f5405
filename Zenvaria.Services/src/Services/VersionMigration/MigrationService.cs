/*
 * Moves the stored migration state in AppModel.VersionMigration forward to ReworkedCacheService,
 * clearing old cache entries on the way. CheckIfMigrationNeeded runs the steps in a fixed order,
 * and each step reads the current state and writes the next one. The state therefore records how
 * far the migration got, so a later call resumes from that point instead of repeating finished
 * steps.
 */
using System.Threading.Tasks;
using Zenvaria.DataStructures.Enums.Migration;
using Migration = Zenvaria.DataStructures.Enums.Migration.VersionMigration;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;

namespace Zenvaria.Services.Services.VersionMigration
{
    public class MigrationService : IMigrationService
    {
        private IAppModel AppModel { get; }
        private ICacheService CacheService { get; }
        private IProductFeatureService ProductFeatureService { get; }

        public MigrationService(IAppModel appModel, ICacheService cacheService, IProductFeatureService productFeatureService)
        {
            AppModel = appModel;
            CacheService = cacheService;
            ProductFeatureService = productFeatureService;
        }

        /// <summary>
        /// The order matters. A fresh install (NewlyInstalledApp) is first marked
        /// ReworkedCacheService, so it skips the cache-clearing steps below.
        /// </summary>
        public async Task CheckIfMigrationNeeded()
        {
            NewlyInstalledApp();
            await MigrateIfNeeded();
            await UpdateDataIfNeeded();
        }

        private void NewlyInstalledApp()
        {
            // Only the NewlyInstalledApp state is changed here; every other state is left as it is
            // for MigrateIfNeeded to handle.
            if (AppModel.VersionMigration == Migration.NewlyInstalledApp)
            {
                AppModel.VersionMigration = Migration.ReworkedCacheService;
            }
        }

        private async Task MigrateIfNeeded()
        {
            // Each step sets the next state, so a DataMigrationCreated install goes through both
            // steps in one pass and ends at ReworkedCacheService. No step runs twice.
            if (AppModel.VersionMigration == Migration.DataMigrationCreated)
            {
                RemoveLoginCacheKeys();
                // The state moves on only after all four keys are cleared. If a Clear call throws,
                // the state stays DataMigrationCreated and the step runs again on the next call.
                AppModel.VersionMigration = Migration.RemovedLoginCachingData;
            }

            if (AppModel.VersionMigration == Migration.RemovedLoginCachingData)
            {
                // This runs both for installs that were already at RemovedLoginCachingData and for
                // those the step above has just moved there.
                CacheService.Clear("LteHistoricalData.HistoryRecords");
                AppModel.VersionMigration = Migration.ReworkedCacheService;
            }
        }


        public async Task UpdateDataIfNeeded()
        {
        }


        #region Helper Methods

        private void RemoveLoginCacheKeys()
        {
            // The four keys share the DashboardOptions.TryLogoutAsync prefix, and each one is
            // cleared on its own.
            CacheService.Clear("DashboardOptions.TryLogoutAsync.ExistingAccountPhoneNumber");
            CacheService.Clear("DashboardOptions.TryLogoutAsync.ProductFeatures");
            CacheService.Clear("DashboardOptions.TryLogoutAsync.DeviceCode");
            CacheService.Clear("DashboardOptions.TryLogoutAsync.TeloInstallationTimeStamp");
        }
        #endregion
    }
}
