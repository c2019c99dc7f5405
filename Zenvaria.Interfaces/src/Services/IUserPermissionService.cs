using System.Threading.Tasks;

namespace Zenvaria.Interfaces.Services
{
    /// <summary>
    /// Service for asking user permissions
    /// </summary>
    public interface IUserPermissionService
    {
        /// <summary>
        /// Get user permission for location access
        /// </summary>
        /// <returns>Task with result</returns>
        Task<bool> GetLocationPermissionAsync();
    }
}
