/*
 * Opens a URI in the external browser unless its AbsoluteUri equals one of four configured URIs or
 * a terms or privacy URL for one of the listed countries. For those URIs it opens nothing and
 * returns false. The open itself is handed to the logger's exception wrapper.
 */
using Zenvaria.Interfaces.Services;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using System;

namespace Zenvaria.Services.Services
{
    public class PlatformService : IPlatformService
    {
        public PlatformService(IConfigService configService, IXamarinEssentialsRepository xamarinEssentialsRepository, ILoggerService loggerService)
        {
            ConfigService = configService;
            XamarinEssentialsRepository = xamarinEssentialsRepository;
            LoggerService = loggerService;
        }

        public bool OpenUrlInExternalBrowser(Uri uri)
        {
            // Matching is exact string equality on AbsoluteUri, which the Uri class normalizes (a
            // host-only address gains a trailing slash), so a configured value must be in that
            // form to match.
            if (uri.AbsoluteUri != ConfigService.UserGuideUri
                    && uri.AbsoluteUri != ConfigService.ActivationSetupUri
                    && uri.AbsoluteUri != ConfigService.HowToGetStrongerSignalUri
                    && uri.AbsoluteUri != ConfigService.PhoneGenieGuideUri
                    && IsNotLegalZenvariaUrl(uri.AbsoluteUri))
            {
                LoggerService.HandleExceptions(async () =>
                {
                    await XamarinEssentialsRepository.OpenUrlAsync(uri);
                });

                // True means only that the URI passed the filter; the outcome of OpenUrlAsync is
                // not part of the result.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false on the first terms or privacy URL equal to url; e.g. the United States
        /// privacy URL is reached only after both Canada lookups miss.
        /// </summary>
        bool IsNotLegalZenvariaUrl(string url)
        {
            string[] countries = { "Canada", "United States" };

            bool isNotLegalUrl = true;
            foreach (var country in countries)
            {
                if (ConfigService.GetTermsAndConditionUrl(country) == url)
                {
                    isNotLegalUrl = false;
                    break;
                }
                else if (ConfigService.GetPrivacyPolicyUrl(country) == url)
                {
                    isNotLegalUrl = false;
                    break;
                }
            }
            return isNotLegalUrl;
        }

        IConfigService ConfigService { get; }
        IXamarinEssentialsRepository XamarinEssentialsRepository { get; }
        ILoggerService LoggerService { get; }
    }
}
