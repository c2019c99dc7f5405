using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.ResAccount;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.BaseRepositories;
using Zenvaria.Interfaces.Repositories.DeviceInfo;
using Zenvaria.Interfaces.Services;
using Zenvaria.Repositories.BaseRepositories;
using GalriTo.DataStructures.Interfaces;

namespace Zenvaria.RestRepositories.Repositories.DeviceInfo
{
    /// <summary>
    /// Fetches activation details for a device through the authenticated base repository.
    /// </summary>
    public class ActivatedAccountDeviceRepository : TeloSetupAuthenticatedRestRepository, IActivatedAccountDeviceRepository
    {
        public ActivatedAccountDeviceRepository(
            IUserDialogRepository userDialogRepository,
            IConfigService configService,
            IAppModel appModel,
            IAuthenticationService authenticationService,
            ILoggerService loggerService,
            ICslRepository cslRepository,
            IJsonDataFilterService jsonDataFilterService,
            IHttpClientRepository httpClientRepository,
            IZenvariaRestService zenvariaRestService)
            : base(userDialogRepository, configService, appModel, authenticationService, loggerService, cslRepository, jsonDataFilterService, httpClientRepository, zenvariaRestService)
        {
        }

        /// <summary>
        /// Same as the base version except that the newer API prefix is used. With no query
        /// parameters the path is returned bare, with neither prefix; the authenticated requests
        /// always pass the access token as one, so they reach the newer API version.
        /// </summary>
        protected override string RestUriFromDataUri(string dataUrl, Dictionary<string, object> queryParams = null)
        {
            if (queryParams == null)
            {
                return dataUrl;
            }
            // With NewerVersionApiPrefix "/v2" and one pair id=5 this gives
            // "/v2/account/device/X?" followed by the pairs joined with ",".
            return (NewerVersionApiPrefix + dataUrl + "?" + queryParams.ToQueryString(","));
        }

        /// <summary>
        /// Passes no query parameters of its own; GetData adds the access token, so the request
        /// path is "/v2/account/device/{myxId}?access_token=..." resolved against the base URI.
        /// </summary>
        public async Task<ActivatedDeviceInfo> GetActivatedDeviceInfoAsync(string myxId)
        {
            // This source is never cancelled or disposed here, so the request cannot be cancelled
            // by the caller.
            var cancellationTokenSource = new CancellationTokenSource();

            // The id is interpolated without escaping, so a reserved URI character in it changes
            // the path.
            var uri = $"/account/device/{myxId}";

            return await GetData<ActivatedDeviceInfo>(uri, cancellationTokenSource.Token);
        }
    }
}
