/*
 * Registers the app's HTTP client, configuration, logging, BLE, repository and service types with
 * a Prism container so they can be resolved later. One HTTP client object is created first and
 * registered under two interfaces. Next come the core singletons, including IConfigService. That
 * config service is then resolved straight away, and its UseMockRepositories flag decides whether
 * the mock or the live implementation is registered for each of the nineteen repository and BLE
 * status interfaces. The user-support, states-and-provinces and remaining service registrations
 * follow, whatever the flag says.
 */
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.Models.AppModel;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.Activation;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.Authentication;
using Zenvaria.Interfaces.Repositories.BaseRepositories;
using Zenvaria.Interfaces.Repositories.Cities;
using Zenvaria.Interfaces.Repositories.CreditCard;
using Zenvaria.Interfaces.Repositories.DeviceInfo;
using Zenvaria.Interfaces.Repositories.LMS;
using Zenvaria.Interfaces.Repositories.PhoneNumbers;
using Zenvaria.Interfaces.Repositories.PremierTrialDisclaimer;
using Zenvaria.Interfaces.Repositories.States;
using Zenvaria.Interfaces.Repositories.UserGuide;
using Zenvaria.Interfaces.Repositories.Verification.Address;
using Zenvaria.Interfaces.Repositories.Verification.ZipCode;
using Zenvaria.Interfaces.Services;
using Zenvaria.Services.Services;
using Zenvaria.Repositories.BaseRepositories;
using Zenvaria.Services.Services.VersionMigration;
using Zenvaria.Repositories.Repositories;
using Zenvaria.Repositories.RepositoryMockups;
using Zenvaria.Repositories.Repositories.States;
using Zenvaria.Repositories.RepositoryMockups.Activation;
using Zenvaria.Repositories.RepositoryMockups.Authentication;
using Zenvaria.Repositories.RepositoryMockups.BLE;
using Zenvaria.Repositories.RepositoryMockups.Cities;
using Zenvaria.Repositories.RepositoryMockups.CreditCard;
using Zenvaria.Repositories.RepositoryMockups.DeviceInfo;
using Zenvaria.Repositories.RepositoryMockups.LMS;
using Zenvaria.Repositories.RepositoryMockups.PhoneNumbers;
using Zenvaria.Repositories.RepositoryMockups.PremierTrialDisclaimer;
using Zenvaria.Repositories.RepositoryMockups.Verification.Address;
using Zenvaria.Repositories.RepositoryMockups.Verification.ZipCode;
using Zenvaria.Repositories.Repositories.Activation;
using Zenvaria.Repositories.Repositories.Authentication;
using Zenvaria.Repositories.Repositories.Cities;
using Zenvaria.Repositories.Repositories.CreditCard;
using Zenvaria.Repositories.Repositories.DeviceInfo;
using Zenvaria.Repositories.Repositories.LMS;
using Zenvaria.Repositories.Repositories.PhoneNumbers;
using Zenvaria.Repositories.Repositories.PremierTrialDisclaimer;
using Zenvaria.Repositories.Repositories.Verification.Address;
using Zenvaria.Repositories.Repositories.Verification.ZipCode;
using Zenvaria.Services.Services.UserGuide;
using Prism.Ioc;
using Prism.Plugin.Popups;
using GalriTo.DataStructures.Interfaces;
using GalriTo.RestApi;


namespace Zenvaria.ServiceLocator
{
    /// <summary>
    /// Services initializer.
    /// </summary>
    public static class ServicesInitializer
    {
        /// <summary>
        /// Initializes all services.
        /// </summary>
        public static void InitializeServices(IContainerRegistry containerRegistry, IContainerProvider containerProvider)
        {
            // A single object is built here and registered under both IHttpClientRepository and
            // ICslHttpClientService. Resolving either interface therefore yields this same
            // instance, and any state it holds is shared by both kinds of consumer.
            var httpClientRepository = new HttpClientRepository();
            containerRegistry.RegisterInstance<IHttpClientRepository>(httpClientRepository);
            containerRegistry.RegisterInstance<ICslHttpClientService>(httpClientRepository);

            // Extension method from Prism.Plugin.Popups that adds the popup navigation service to
            // the registry.
            containerRegistry.RegisterPopupNavigationService();

            // RegisterSingleton makes the container hand out one shared instance per container.
            // Register, used for IAppVersionService below, gives a new instance on each resolve.
            // This registration has to stay ahead of the resolve of IConfigService further down.
            containerRegistry.RegisterSingleton<IConfigService, ConfigService>();
            containerRegistry.RegisterSingleton<ILoggerService, LoggerService>();
            containerRegistry.Register<IAppVersionService, AppVersionService>();
            containerRegistry.RegisterSingleton<IAppModel, AppModel>();
            // The qualified Ble.Services name picks this implementation type explicitly. The same
            // applies to the BLE device service two lines down.
            containerRegistry.RegisterSingleton<IZenvariaBleConfigService, Ble.Services.ZenvariaBleConfigService>();
            containerRegistry.RegisterSingleton<ISharedLibraryService, SharedLibraryService>();
            containerRegistry.RegisterSingleton<IZenvariaBleDeviceService, Ble.Services.ZenvariaBleDeviceService>();

            // Resolving during registration creates ConfigService now, so its constructor runs
            // before the rest of the registrations are made. The UseMockRepositories value is read
            // once at this point. Changing it later does not alter which repositories are
            // registered.
            var configService = containerProvider.Resolve<IConfigService>();
            // If UseMockRepositories is true, resolving IAuthenticationRepository later returns a
            // MockAuthenticationRepository; otherwise it returns an AuthenticationRepository. The
            // same switch applies to every interface in these two branches.
            if (configService.UseMockRepositories)
            {
                containerRegistry.Register<IResetPasswordRepository, MockResetPasswordRepository>();
                containerRegistry.Register<IDeviceInfoRepository, MockDeviceInfoRepository>();
                // The qualified RestRepositories name selects this mock type by namespace, in the
                // same way as the matching live registration in the other branch.
                containerRegistry.Register<IActivatedAccountDeviceRepository, RestRepositories.RepositoryMockups.DeviceInfo.MockActivatedAccountDeviceRepository>();
                containerRegistry.Register<IZipCodeVerificationRepository, MockZipCodeVerificationRepository>();
                containerRegistry.Register<IAddressVerificationRepository, MockAddressVerificationRepository>();
                containerRegistry.Register<IPremierTrialDisclaimerRepository, MockPremierTrialDisclaimerRepository>();
                containerRegistry.Register<ICitiesForAreaCodeRepository, MockCitiesForAreaCodeRepository>();
                containerRegistry.Register<IZenvariaPhoneNumbersForCityRepository, MockZenvariaPhoneNumbersForCityRepository>();
                containerRegistry.Register<IReserveNumberRepository, MockReserveNumberRepository>();
                containerRegistry.Register<ICustomerActivationRepository, MockCustomerActivationRepository>();
                // The BLE status service is switched to its mock alongside the repositories and
                // kept as a singleton. Every consumer therefore observes the same status object.
                containerRegistry.RegisterSingleton<IZenvariaBleStatusService, MockZenvariaBleStatusService>();
                containerRegistry.Register<IPushServerRepository, MockPushServerRepository>();
                // ICslRestRepository is a singleton in both branches, so one instance serves all
                // consumers for the container's lifetime.
                containerRegistry.RegisterSingleton<ICslRestRepository, MockCslRestRepository>();
                containerRegistry.Register<ICreditCardRepository, MockCreditCardRepository>();
                containerRegistry.Register<ILteBillingPlansRepository, MockLteBillingPlansRepository>();
                containerRegistry.Register<ILteManagerRepository, MockLteManagerRepository>();
                containerRegistry.Register<IAuthenticationRepository, MockAuthenticationRepository>();
                containerRegistry.Register<IResAccountRepository, MockResAccountRepository>();
                containerRegistry.Register<IZenvariaMarketRepository, MockZenvariaMarketRepository>();
            }
            else
            {
                // This branch registers the same nineteen interfaces, with the same lifetimes, as
                // the mock branch. Code that resolves them does not depend on which branch ran. A
                // new repository interface needs an entry in both branches, or resolving it will
                // fail in one of the two modes.
                containerRegistry.Register<IResetPasswordRepository, ResetPasswordRepository>();
                containerRegistry.Register<IDeviceInfoRepository, DeviceInfoRepository>();
                containerRegistry.Register<IActivatedAccountDeviceRepository, RestRepositories.Repositories.DeviceInfo.ActivatedAccountDeviceRepository>();
                containerRegistry.Register<IZipCodeVerificationRepository, ZipCodeVerificationRepository>();
                containerRegistry.Register<IAddressVerificationRepository, AddressVerificationRepository>();
                containerRegistry.Register<IPremierTrialDisclaimerRepository, PremierTrialDisclaimerRepository>();
                containerRegistry.Register<ICitiesForAreaCodeRepository, CitiesForAreaCodeRepository>();
                containerRegistry.Register<IZenvariaPhoneNumbersForCityRepository, ZenvariaPhoneNumbersForCityRepository>();
                containerRegistry.Register<IReserveNumberRepository, ReserveNumberRepository>();
                containerRegistry.Register<ICustomerActivationRepository, CustomerActivationRepository>();
                containerRegistry.RegisterSingleton<IZenvariaBleStatusService, Ble.Services.ZenvariaBleStatusService>();
                containerRegistry.Register<IPushServerRepository, PushServerRepository>();
                containerRegistry.RegisterSingleton<ICslRestRepository, CslRestRepository>();
                containerRegistry.Register<ICreditCardRepository, CreditCardRepository>();
                containerRegistry.Register<ILteBillingPlansRepository, LteBillingPlansRepository>();
                containerRegistry.Register<ILteManagerRepository, LteManagerRepository>();
                containerRegistry.Register<IAuthenticationRepository, AuthenticationRepository>();
                containerRegistry.Register<IResAccountRepository, ResAccountRepository>();
                containerRegistry.Register<IZenvariaMarketRepository, ZenvariaMarketRepository>();
            }
            
            // These two registrations sit outside the mock switch, so the same implementations are
            // used whatever UseMockRepositories says.
            containerRegistry.Register<IUserSupportService, UserSupportService>();
            containerRegistry.Register<ISupportedStatesAndProvincesRepository, SupportedStatesAndProvincesRepository>();

            // All remaining services are registered with Register, so each resolve builds a new
            // instance. Their dependencies come from the registrations above, including whichever
            // repository set the config flag selected.
            containerRegistry.Register<IPushNotificationService, PushNotificationService>();
            containerRegistry.Register<ICreditCardService, CreditCardService>();
            containerRegistry.Register<IFirebaseService, FirebaseService>();
            containerRegistry.Register<IJsonDataFilterService, JsonDataFilterService>();
            containerRegistry.Register<IDeviceCodeService, DeviceCodeService>();
            containerRegistry.Register<ILteStatusService, LteStatusService>();
            containerRegistry.Register<IAuthenticationService, AuthenticationService>();
            containerRegistry.Register<ICacheService, CacheService>();
            containerRegistry.Register<IUserPermissionService, UserPermissionService>();
            containerRegistry.Register<IZenvariaRestService, ZenvariaRestService>();
            containerRegistry.Register<ICslConfigService, CslConfigService>();
            containerRegistry.Register<IPlatformService, PlatformService>();
            // The fully qualified name picks the MigrationService type from the VersionMigration
            // namespace.
            containerRegistry.Register<IMigrationService, Services.Services.VersionMigration.MigrationService>();
            containerRegistry.Register<IProductFeatureService, ProductFeatureService>();
        }
    }
}
