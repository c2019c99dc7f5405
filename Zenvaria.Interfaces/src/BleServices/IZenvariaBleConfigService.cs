/*
 * Declares BLE configuration: service and characteristic GUIDs as strings, Wi-Fi and service
 * status constants, a search timeout, and the currently selected Wi-Fi network and password kept
 * as settable shared state.
 */
using System;
using Zenvaria.DataStructures.Models.BLE;

namespace Zenvaria.Interfaces.BleServices
{
    public interface IZenvariaBleConfigService
    {
        string TeloAirClearTextServiceGuid { get; }

        string TeloAirEncryptedServiceGuid { get; }

        string TeloAirCharacteristicGuid { get; }

        string WiFiStatusNotConnectedConstant { get; }

        string WiFiStatusDialoutConstant { get; }

        string WiFiStatusWiredConstant { get; }

        string ZenvariaServiceLiveConstant { get; }

        string ZenvariaServiceOfflineConstant { get; }

        TimeSpan ConfigurableTeloSearchTimeout { get; }

        AvailableWifiConnection SelectedTeloWifiConnection { get; set; }

        string SelectedWifiPassword { get; set; }
    }
}
