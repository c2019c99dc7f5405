/*
 * Posts a password-reset request for a phone number and email address, with a cancellable progress
 * dialog shown while it runs.
 */
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.Authentication;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.Authentication;
using Zenvaria.Interfaces.Repositories.BaseRepositories;
using Zenvaria.Interfaces.Services;
using Zenvaria.RestRepositories.BaseRepositories;
using GalriTo.DataStructures.Interfaces;

namespace Zenvaria.Repositories.Repositories.Authentication
{
    public class ResetPasswordRepository : TeloSetupRestRepository, IResetPasswordRepository
    {
        public ResetPasswordRepository(IUserDialogRepository userDialogRepository, IConfigService configService, ILoggerService loggerService, ICslRepository cslRepository,
            IJsonDataFilterService jsonDataFilterService, IHttpClientRepository httpClientRepository, IZenvariaRestService zenvariaRestService) : base(userDialogRepository, configService, loggerService, cslRepository,
                jsonDataFilterService, httpClientRepository, zenvariaRestService)
        {
        }

        public async Task<ResetPasswordResponse> ResetPasswordAsync(string zenvariaNumber, string userEmail)
        {
            var cancelTokenSource = new CancellationTokenSource();
            // Wraps the fields in a ResetPasswordData object; zenvariaNumber is sent as
            // PhoneNumber.
            var postData = new ResetPasswordRequest
            {
                ResetPasswordData = new ResetPasswordRequestData
                {
                    Email = userEmail,
                    PhoneNumber = zenvariaNumber
                }
            };

            // The same source feeds the dialog and the post's token, which links the two. Awaiting
            // inside the block keeps the dialog up until the response arrives.
            using (UserDialogRepository.Progress(cancelTokenSource, "Resetting Password"))
            {
                // The path carries ApiPrefix explicitly. This class doesn't override
                // RestUriFromDataUri, unlike CustomerActivationRepository and
                // CreditCardRepository.
                return await PostJsonData<ResetPasswordResponse>(ApiPrefix + "/login/reset_password", cancelTokenSource.Token, jsonObject: postData);
            }
        }
    }
}
