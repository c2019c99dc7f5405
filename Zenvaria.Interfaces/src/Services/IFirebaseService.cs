namespace Zenvaria.Interfaces.Services
{
    /// <summary>
    /// Encapsulate Firebase work
    /// </summary>
    public interface IFirebaseService
    {
        /// <summary>
        /// Fetch and remote config
        /// </summary>
        void OnConfigFetchCallback();
    }
}
