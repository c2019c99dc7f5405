/*
 * Sends an address to the authenticated REST API for validation and returns the service's
 * response. The province code decides a US or CA locale, every address field is posted as form
 * data under a progress dialog, and the path override routes requests that carry query parameters
 * to the newer API version.
 */
using Zenvaria.DataStructures.Models.Verification.Address;
using System.Threading.Tasks;
using Zenvaria.Interfaces.Repositories.Verification.Address;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.BaseRepositories;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Services;
using GalriTo.DataStructures.Interfaces;
using Zenvaria.Repositories.BaseRepositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using System;
using System.Collections.Generic;
using Zenvaria.Interfaces.Extensions;
using System.Threading;

namespace Zenvaria.Repositories.Repositories.Verification.Address
{
    public class AddressVerificationRepository : TeloSetupAuthenticatedRestRepository, IAddressVerificationRepository
    {
        public AddressVerificationRepository(IUserDialogRepository userDialogRepository,
            IConfigService configService,
            IAppModel appModel,
            IAuthenticationService authenticationService,
            ILoggerService loggerService,
            ICslRepository cslRepository,
            IJsonDataFilterService jsonDataFilterService,
            IHttpClientRepository httpClientRepository,
            IZenvariaRestService zenvariaRestService) :
            base(userDialogRepository, configService, appModel, authenticationService, loggerService, cslRepository, jsonDataFilterService, httpClientRepository, zenvariaRestService)
        { }

        protected override string RestUriFromDataUri(string dataUrl, Dictionary<string, object> queryParams = null)
        {
            // Everything we need from teloSetup is out on a version of the API that isn't the head
            if (queryParams == null)
            {
                // Without query parameters the path is used unchanged; with them the prefix and
                // ToQueryString output are added, the same rule as in
                // PremierTrialDisclaimerRepository.
                return dataUrl;
            }

            return NewerVersionApiPrefix + dataUrl + "?" + queryParams.ToQueryString();
        }

        /// <summary>
        /// The Address type is qualified because inside this namespace a bare Address would resolve
        /// to the enclosing Verification.Address namespace rather than the model class.
        /// </summary>
        public async Task<AddressVerificationResponse> VerifyAddressAsync(DataStructures.Models.Verification.Address.Address address)
        {
            // The same thirteen codes as the Canadian list in
            // SupportedStatesAndProvincesRepository, kept separately, so both must be changed
            // together.
            var canadianProvinces = new List<string>
            {
                "AB",
                "BC",
                "MB",
                "NB",
                "NL",
                "NT",
                "NS",
                "NU",
                "ON",
                "PE",
                "QC",
                "SK",
                "YT"
            };

            var locale = "US";
            // ToUpper makes the check case-insensitive: "qc" becomes "QC" and gives locale CA,
            // while "ny" or any code not listed keeps US. A null StateOrProvince throws here
            // before any request is made.
            if (canadianProvinces.Contains(address.StateOrProvince.ToUpper()))
            {
                locale = "CA";
            }

            // Every field is sent as form data. The base class always passes query parameters
            // (the access token), so RestUriFromDataUri adds the newer API prefix.
            var formData = new Dictionary<string, object>
            {
                { "address[address_line1]", address.StreetAddress },
                { "address[address_line2]", address.StreetAddress2 },
                { "address[city]", address.City },
                { "address[zip]", address.PostalCode},
                { "address[zip4]", address.Zip4 },
                { "address[state]", address.StateOrProvince },
                { "address[locale]", locale }
            };

            var cancelSource = new CancellationTokenSource();
            // The progress dialog covers only the network call; the locale and form data are built
            // before it opens.
            using (UserDialogRepository.Progress(cancelSource, "Verifying Address"))
            {
                // The query parameters argument is null because the address goes only in the form
                // data.
                return await PostData<AddressVerificationResponse>("/address/validate", cancelSource.Token, null, formData);
            }
        }
    }
}
