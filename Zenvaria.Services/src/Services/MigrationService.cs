/*
 * Brings the stored app model version up to the latest value and clears old login-related cache
 * entries on upgrade. CheckIfMigrationNeeded runs the two steps in order: version 0 jumps straight
 * to 2, then version 1 has four cache keys cleared before being set to 2. Other versions are left
 * as they are.
 */
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using System;
using System.Threading.Tasks;

namespace Zenvaria.Services.Services
{
    public class MigrationService : IMigrationService
    {
        const int NEW_INSTALLATION_VERSION = 0;
        const int DATA_MIGRATION_CREATED_VERSION = 1;
        const int REMOVE_LOGIN_CACHING_DATA_VERSION = 2;

        public MigrationService(IAppModel appModel, ICacheService cacheService)
        {
            AppModel = appModel;
            CacheService = cacheService;
        }

        public async Task CheckIfMigrationNeeded()
        {
            // Runs first; a new install leaves here at 2, so the version 1 check below does not
            // match it.
            await NewlyInstalledApp();
            await MigrateIfNeeded();
        }

        async Task NewlyInstalledApp()
        {
            if (AppModel.AppModelVersion == NEW_INSTALLATION_VERSION)
            {
                AppModel.AppModelVersion = REMOVE_LOGIN_CACHING_DATA_VERSION;
            }
        }

        async Task MigrateIfNeeded()
        {
            if (AppModel.AppModelVersion == DATA_MIGRATION_CREATED_VERSION)
            {
                RemoveLoginCacheKeys();
                // Set after clearing, so later runs see 2 and skip the clearing.
                AppModel.AppModelVersion = REMOVE_LOGIN_CACHING_DATA_VERSION;
            }
        }

        void RemoveLoginCacheKeys()
        {
            CacheService.Clear("DashboardOptions.TryLogoutAsync.ExistingAccountPhoneNumber");
            CacheService.Clear("DashboardOptions.TryLogoutAsync.ProductFeatures");
            CacheService.Clear("DashboardOptions.TryLogoutAsync.DeviceCode");
            CacheService.Clear("DashboardOptions.TryLogoutAsync.TeloInstallationTimeStamp");
        }

        IAppModel AppModel { get; }
        ICacheService CacheService { get; }
    }
}
