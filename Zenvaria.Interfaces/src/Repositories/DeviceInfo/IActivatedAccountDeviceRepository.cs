/*
 * Declares an asynchronous lookup that returns activated device information for one string
 * identifier.
 */
using Zenvaria.DataStructures.Models.ResAccount;
using System.Threading.Tasks;

namespace Zenvaria.Interfaces.Repositories.DeviceInfo
{
    public interface IActivatedAccountDeviceRepository
    {
        Task<ActivatedDeviceInfo> GetActivatedDeviceInfoAsync(string myxId);
    }
}
