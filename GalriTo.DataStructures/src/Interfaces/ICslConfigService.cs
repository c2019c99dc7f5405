namespace GalriTo.DataStructures.Interfaces
{
    /// <summary>
    /// Supplies the fixed identity of the user, app and device.
    /// </summary>
    public interface ICslConfigService
    {
        /// <summary>
        /// User key
        /// </summary>
        string UserKey { get; }

        /// <summary>
        /// Programs, API key
        /// </summary>
        string ApiKey { get; }

        /// <summary>
        /// Deice ID
        /// </summary>
        string DevId { get; }

        /// <summary>
        /// Device Model, e.g. Mobile
        /// </summary>
        string DevModel { get; }

        /// <summary>
        /// Deive Name, e.g. iPhone 11 Pro
        /// </summary>
        string DevName { get; }

        /// <summary>
        /// iOS system version, e.g. 13.1
        /// </summary>
        string OsVersion { get; }

        /// <summary>
        /// OS locale, e.g. en-US
        /// </summary>
        string OsLocale { get; }

        /// <summary>
        /// App name, e.g. ZenvariaConnect
        /// </summary>
        string AppName { get; }

        /// <summary>
        /// App version, e.g. 1.0.0
        /// </summary>
        string AppVersion { get; }
    }
}
