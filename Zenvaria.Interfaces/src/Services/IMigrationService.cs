using System.Threading.Tasks;

namespace Zenvaria.Interfaces.Services
{
    /// <summary>
    /// Service for migration operations
    /// </summary>
    public interface IMigrationService
    {
        /// <summary>
        /// Check if migration available and proceed it if needed
        /// </summary>
        Task CheckIfMigrationNeeded();
    }
}
