using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.Config;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;

namespace Zenvaria.Services.Services
{
    /// <summary>
    /// Settings shipped with the app (Config/config.json, embedded). The environment variable
    /// QUANOBEX_BACKEND_URL, when set, replaces every environment's backend address.
    /// </summary>
    public class ConfigService : IConfigService
    {
        private List<DeploymentEnvironment> _environmentList;

        public ConfigService(IAppModel appModel)
        {
            using (var stream = typeof(ConfigService).Assembly.GetManifestResourceStream("Zenvaria.Services.config.json"))
            using (var reader = new StreamReader(stream))
            {
                JsonConvert.PopulateObject(reader.ReadToEnd(), this);
            }
            // Starts on the environment the debug menu stored (AppModel.Environment).
            Environment = appModel.Environment;
        }

        public class BaseUris
        {
            public string WebApiBaseUri { get; set; }
            public string AuthApiBaseUri { get; set; }
        }

        public Environments DefaultEnvironment { get; set; }
        public List<Environments> ProductionEnvironments { get; set; }
        public Dictionary<Environments, BaseUris> EnvironmentUris { get; set; }
        public CslApiConfiguration Csl { get; set; }
        public Dictionary<string, string> Paths { get; set; }
        public Dictionary<string, ZenvariaCountryConfiguration> Countries { get; set; }

#if DEBUG
        public bool IsDebugMode => true;
#else
        public bool IsDebugMode => false;
#endif

        [JsonIgnore]
        public Environments Environment { get; set; }

        public List<DeploymentEnvironment> EnvironmentList =>
            _environmentList ?? (_environmentList = EnvironmentUris.Keys.OrderBy(e => (int)e).Select(e => new DeploymentEnvironment(e)).ToList());

        public DeploymentEnvironment GetDeploymentEnvironment(Environments environment) =>
            EnvironmentList.FirstOrDefault(e => e.Environment == environment);

        public string CslAppName => Csl.CslAndroidAppName;
        public string CslApiKey => Csl.CslApiKey;
        public string CslUserKey => Csl.CslUserKey;
        public string WebApiBaseUri => GetWebApiBaseUri(Environment);
        public string AuthApiBaseUri => BackendOverride ?? EnvironmentUris[Environment].AuthApiBaseUri;
        public string Name { get; set; }
        public bool IsProduction => ProductionEnvironments.Contains(Environment);
        public string SupportAndroidMinimumBuildNumber { get; set; }
        public string SupportiOsMinimumBuildNumber { get; set; }
        public string HowToGetStrongerSignalUri => OnBackend(Paths["HowToGetStrongerSignal"]);
        public string UserGuideUri => OnBackend(Paths["UserGuide"]);
        public string PhoneGenieGuideUri => OnBackend(Paths["PhoneGenieGuide"]);
        public string ActivationSetupUri => OnBackend(Paths["ActivationSetup"]);
        public string AccountDeleteUri => OnBackend(Paths["AccountDelete"]);
        public string TermsAndConditionsUri => GetTermsAndConditionUrl(DataStructures.Models.States.SupportedCountry.UnitedStates);
        public string PrivacyPolicyUri => GetPrivacyPolicyUrl(DataStructures.Models.States.SupportedCountry.UnitedStates);
        public bool IsCameraAvailable { get; set; }
        public bool UseTlsMode { get; set; }
        public bool UseMockRepositories { get; set; }
        public ApiPrefix ApiPrefixes { get; set; }
        public string AppSecretKey { get; set; }
        public string AppId { get; set; }
        public string SupportEmail { get; set; }
        public string SupportPhoneNumber { get; set; }
        public string LoginGuestActivationFlow { get; set; }
        public string PasswordGuestActivationFlow { get; set; }
        public string AppBundleId { get; set; }
        public string TestPushCategory { get; set; }
        public string AppStoreId { get; set; }
        public string StaticLmsToken { get; set; }

        public string GetWebApiBaseUri(Environments environment) => BackendOverride ?? EnvironmentUris[environment].WebApiBaseUri;

        /// <summary>
        /// Country is "United States" or "Canada"; any other value gets the US page.
        /// </summary>
        public string GetTermsAndConditionUrl(string country) => OnBackend(CountryConfiguration(country).TermsAndConditionsUri);
        public string GetPrivacyPolicyUrl(string country) => OnBackend(CountryConfiguration(country).PrivacyPolicyUri);

        private ZenvariaCountryConfiguration CountryConfiguration(string country) =>
            country != null && Countries.TryGetValue(country, out var configuration) ? configuration : Countries[DataStructures.Models.States.SupportedCountry.UnitedStates];

        private static string BackendOverride
        {
            get
            {
                var url = System.Environment.GetEnvironmentVariable("QUANOBEX_BACKEND_URL");
                return string.IsNullOrWhiteSpace(url) ? null : url;
            }
        }

        private string OnBackend(string path) => new Uri(new Uri(WebApiBaseUri), path).AbsoluteUri;
    }
}
