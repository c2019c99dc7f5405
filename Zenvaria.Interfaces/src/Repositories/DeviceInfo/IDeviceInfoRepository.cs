/*
 * Declares one lookup of device information by a device code string.
 */
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.DeviceInfo;

namespace Zenvaria.Interfaces.Repositories.DeviceInfo
{
    public interface IDeviceInfoRepository
    {
        Task<DeviceInfoResponse> GetDeviceInfoAsync(string deviceCode);
    }
}
