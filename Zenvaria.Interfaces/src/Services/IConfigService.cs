/*
 * Exposes the app's configuration as mostly read-only values. A few members are settable: the
 * selected environment, the minimum supported build numbers per platform, camera availability and
 * TLS mode. Data that depends on the environment can be read for the current selection through
 * properties such as WebApiBaseUri. It can also be read for an explicit Environments value through
 * GetDeploymentEnvironment or GetWebApiBaseUri.
 */
using System.Collections.Generic;
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.Config;

namespace Zenvaria.Interfaces.Services
{
    /// <summary>
    /// Interface of Config service for mobile apps
    /// </summary>
    public interface IConfigService
    {
        bool IsDebugMode { get; }
        DeploymentEnvironment GetDeploymentEnvironment(Zenvaria.DataStructures.Enums.Environments environment);
        List<DeploymentEnvironment> EnvironmentList { get; }
        /// <summary>
        /// Callers can change this selector; the parameterized methods ignore it and take their
        /// environment as an argument.
        /// </summary>
        Zenvaria.DataStructures.Enums.Environments Environment { get; set; }
        string CslAppName { get; }
        string CslApiKey { get; }
        string CslUserKey { get; }
        string WebApiBaseUri { get; }
        string AuthApiBaseUri { get; }
        string Name { get; }
        bool IsProduction { get; }
        /// <summary>
        /// Build numbers are held as strings rather than numbers and are writable, unlike most
        /// members here.
        /// </summary>
        string SupportAndroidMinimumBuildNumber { get; set; }
        string SupportiOsMinimumBuildNumber { get; set; }
        string HowToGetStrongerSignalUri { get; }
        string UserGuideUri { get; }
        string PhoneGenieGuideUri { get; }
        string ActivationSetupUri { get; }
        string TermsAndConditionsUri { get; }
        string PrivacyPolicyUri { get; }
        string AccountDeleteUri { get; }
        bool IsCameraAvailable { get; set; }
        bool UseTlsMode { get; set; }
        bool UseMockRepositories { get; }
        ApiPrefix ApiPrefixes { get; }
        string AppSecretKey { get; }
        string AppId { get; }
        string SupportEmail { get; }
        string SupportPhoneNumber { get; }
        string LoginGuestActivationFlow { get; }
        string PasswordGuestActivationFlow { get; }
        string AppBundleId { get; }
        string TestPushCategory { get; }
        string AppStoreId { get; }
        string StaticLmsToken { get; }
        string GetWebApiBaseUri(Environments environment);
        /// <summary>
        /// Takes a country string, whereas TermsAndConditionsUri and PrivacyPolicyUri take no
        /// argument.
        /// </summary>
        string GetTermsAndConditionUrl(string country);
        string GetPrivacyPolicyUrl(string country);
    }
}
