/*
 * Asks the authenticated REST API for the phone numbers available in one area code and city,
 * showing a progress dialog while the request runs and handing back the deserialised response.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.PhoneNumbers;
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
    public class ZenvariaPhoneNumbersForCityRepository : TeloSetupAuthenticatedRestRepository, IZenvariaPhoneNumbersForCityRepository
    {
        public ZenvariaPhoneNumbersForCityRepository(IUserDialogRepository userDialogRepository, IConfigService configService, IAppModel appModel, IAuthenticationService authenticationService, ILoggerService loggerService, ICslRepository cslRepository, IJsonDataFilterService jsonDataFilterService, IHttpClientRepository httpClientRepository, IZenvariaRestService zenvariaRestService) : base(userDialogRepository, configService, appModel, authenticationService, loggerService, cslRepository, jsonDataFilterService, httpClientRepository, zenvariaRestService) { }

        public async Task<ZenvariaPhoneNumbersForCityResponse> GetZenvariaPhoneNumbersForCity(string areaCode, string city)
        {
            var cancelSource = new CancellationTokenSource();
            // The source is given to the progress dialog and its token to GetData, so both share
            // one cancellation signal; the using block disposes the dialog whether the request
            // returns or throws.
            using (UserDialogRepository.Progress(cancelSource, "Retrieving Available Numbers"))
            {
                // Only the city is escaped: area code 408 and city "San Jose" give
                // "/did_request/overlays/408/San%20Jose".
                return await GetData<ZenvariaPhoneNumbersForCityResponse>($"/did_request/overlays/{areaCode}/{Uri.EscapeUriString(city)}", cancelSource.Token);
            }
        }
    }
}
