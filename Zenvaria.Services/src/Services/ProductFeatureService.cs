/*
 * Asks the device-code service whether the device has the TeloAir2 feature and records the answer
 * in two places: the feature list on the app model's activation info, and a cached flag that hides
 * the default dashboard. ShowDefaultDashboard reads that cached flag back, so it reflects the last
 * update that set it.
 */
using System;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;

namespace Zenvaria.Services.Services
{
    public class ProductFeatureService : IProductFeatureService
    {
        public ProductFeatureService(IAppModel appModel, ICacheService cacheService, IDeviceCodeService deviceCodeService, ILteStatusService lteStatusService)
        {
            AppModel = appModel;
            CacheService = cacheService;
            DeviceCodeService = deviceCodeService;
            LteStatusService = lteStatusService;
        }

        public async Task UpdateTeloAir2ProductFeatureStatus()
        {
            // Without credentials and a valid device code nothing changes, and the cached flag and
            // features stay as they were.
            if (AppModel.HasExistingCredentials && AppModel.ActivationInfo.DeviceCode.IsValidDeviceCode())
            {
                bool? hasNexGenAdapter = await DeviceCodeService.HasTeloAir2ProductFeatureAsync(AppModel.ActivationInfo.DeviceCode);
                // An unknown answer (null) shows the default dashboard and leaves the feature list
                // untouched.
                if (hasNexGenAdapter == null)
                {
                    CacheService.Set(CacheServiceKeys.HideDefaultDashboard, false);
                    return;
                }

                if (hasNexGenAdapter.GetValueOrDefault())
                {
                    CacheService.Set(CacheServiceKeys.HideDefaultDashboard, true);
                    AppModel.ActivationInfo.AddFeature(ProductFeaturesEnum.TeloAir2);
                    return;
                }

                // On a definite no, the LTE adapter check is awaited first; the dashboard is still
                // hidden and the feature removed.
                await LteStatusService.CheckIfLteAdapterExistsAsync();
                CacheService.Set(CacheServiceKeys.HideDefaultDashboard, true);
                AppModel.ActivationInfo.RemoveFeature(ProductFeaturesEnum.TeloAir2);
            }
        }

        public bool ShowDefaultDashboard()
        {
            return !CacheService.GetBoolean(CacheServiceKeys.HideDefaultDashboard);
        }

        IAppModel AppModel { get; }
        ICacheService CacheService { get; }
        ILteStatusService LteStatusService { get; }
        IDeviceCodeService DeviceCodeService { get; }
    }
}
