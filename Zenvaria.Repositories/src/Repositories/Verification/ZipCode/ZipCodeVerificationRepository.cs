/*
 * Asks the server to verify a zip code by posting to a path that carries the code. A progress
 * handle shares the request's cancellation source while the post runs.
 */
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.Verification.ZipCode;
using Zenvaria.Interfaces.PlatformRepositories;
using GalriTo.DataStructures.Interfaces;
using Zenvaria.Interfaces.Services;
using Zenvaria.Repositories.BaseRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.Verification.ZipCode;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.BaseRepositories;

namespace Zenvaria.Repositories.Repositories.Verification.ZipCode
{
    public class ZipCodeVerificationRepository : TeloSetupAuthenticatedRestRepository, IZipCodeVerificationRepository
	{
        public ZipCodeVerificationRepository(IUserDialogRepository userDialogRepository, IConfigService configService, IAppModel appModel, IAuthenticationService authenticationService, ILoggerService loggerService, ICslRepository cslRepository, IJsonDataFilterService jsonDataFilterService, IHttpClientRepository httpClientRepository, IZenvariaRestService zenvariaRestService) : base(userDialogRepository, configService, appModel, authenticationService, loggerService, cslRepository, jsonDataFilterService, httpClientRepository, zenvariaRestService)
        {
        }

        #region IZipCodeVerificationRepository implementation

        /// <summary>
        /// The code is appended to the path unchanged: "12345" gives "/activate/verify_zip/12345",
        /// and a null code gives "/activate/verify_zip/" because string concatenation treats null
        /// as empty.
        /// </summary>
        public async Task<ZipCodeVerificationResponse> VerifyZipCodeAsync (string zipCode)
		{
            var cts = new CancellationTokenSource();
			
			// The source is handed to the progress dialog as well,
			// so the dialog and the request share one cancellation source.
			using (UserDialogRepository.Progress(cts, "Verifying Zip Code"))
            {
				// PostData receives only the path and the token, with no request model as in the
				// PostJsonData calls elsewhere, so the zip code reaches the server only through
				// the path.
				return await PostData<ZipCodeVerificationResponse>("/activate/verify_zip/" + zipCode, cts.Token);
			}
		}

        #endregion
    }
}
