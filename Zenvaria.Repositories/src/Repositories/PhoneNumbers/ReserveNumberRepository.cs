/*
 * Reserves a phone number for the current device by POSTing the device's purchaser key to a
 * reserve path built from the number, while a progress dialog is shown. The service's response is
 * returned as is.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.PhoneNumbers;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.BaseRepositories;
using Zenvaria.Interfaces.Repositories.PhoneNumbers;
using Zenvaria.Interfaces.Services;
using Zenvaria.Repositories.BaseRepositories;
using GalriTo.DataStructures.Interfaces;

namespace Zenvaria.Repositories.Repositories.PhoneNumbers
{
    public class ReserveNumberRepository : TeloSetupAuthenticatedRestRepository, IReserveNumberRepository
    {
        public ReserveNumberRepository(IUserDialogRepository userDialogRepository, IConfigService configService, IAppModel appModel, IAuthenticationService authenticationService, ILoggerService loggerService, ICslRepository cslRepository, IJsonDataFilterService jsonDataFilterService, IHttpClientRepository httpClientRepository, IZenvariaRestService zenvariaRestService) : base(userDialogRepository, configService, appModel, authenticationService, loggerService, cslRepository, jsonDataFilterService, httpClientRepository, zenvariaRestService)
        {
        }

        public async Task<ReserveNumberResponse> ReserveNumberAsync(string phoneNumber)
        {
            var cancelSource = new CancellationTokenSource();

            // Built before the dialog opens, so a null ActivationInfo or DeviceInfo throws a
            // NullReferenceException with no progress shown. The anonymous body carries only this
            // key, under the name DeviceId.
            var reserveRequest = new { DeviceId = AppModel.ActivationInfo.DeviceInfo.PurchaserPrimaryKey };
            using (UserDialogRepository.Progress("Reserving Selected Number"))
            {
                // The ToDigitsOnly result is appended straight after the literal path with no
                // separator, so a result of 5551234567 gives /did_request/reserve/15551234567.
                // Because the return is inside the using block, the dialog is disposed only after
                // the awaited post completes.
                return await PostJsonData<ReserveNumberResponse>("/did_request/reserve/1" + phoneNumber.ToDigitsOnly(), cancelSource.Token, jsonObject: reserveRequest);
            }
        }
    }
}
