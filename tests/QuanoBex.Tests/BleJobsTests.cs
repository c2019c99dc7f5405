using System;
using Android.App;
using AndroidHost;
using Prism.Ioc;
using Prism.Navigation;
using Shiny;
using Shiny.BluetoothLE;
using Xunit;
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.ViewModels.ViewModels.Base;

namespace QuanoBex.Tests
{
    /// <summary>The base device jobs typed into the host: the app's own BLE services speak to the simulated device the host's phone sees.</summary>
    [Collection("AndroidHostBridge")]
    public class BleJobsTests : IDisposable
    {
        readonly BackendServer.BackendHost _backend;
        readonly HostSession _session;

        public BleJobsTests()
        {
            SimulatedBle.AccessState = AccessState.Available;
            var device = SimulatedBle.Device;
            (device.Myxid, device.InRange, device.ServiceType, device.InService) = ("00186139E388", true, "wired", true);
            (device.ApScanTime, device.JoinTime) = (TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(0.5));
            device.SavedSsids.Clear();
            _session = HostTest.StartWithBackend(out _backend);
            _session.StepTimeout = TimeSpan.FromSeconds(2);  // the app's own polls keep a step busy: Until waits instead
        }

        public void Dispose()
        {
            ContainerLocator.Current.Resolve<IZenvariaBleStatusService>().SetActivationCode(null);  // the app's BLE lets go of the device
            _session.Dispose();
            _backend.Dispose();
        }

        void Type(params string[] lines) { foreach (var l in lines) _session.Input(l); }

        /// <summary>Waits (typed `wait`) until the screen shows the text.</summary>
        void Until(string text, int seconds = 15)
        {
            for (var end = DateTime.UtcNow.AddSeconds(seconds); !_session.Screen().Contains(text) && DateTime.UtcNow < end;)
                _session.Input("wait 0.5");
            Assert.Contains(text, _session.Screen());
        }

        /// <summary>Logs in, taps CONFIGURE TELO AIR 2, grants location and Bluetooth, and names the base by its QR code.</summary>
        void ToTeloStatus()
        {
            Type("tap MANAGE AN EXISTING ZENVARIA DEVICE", "type ZenvariaTextEntryPhoneNumber 9255550100", "type ShowHidePasswordEntryPwd quano-pass-1",
                "tap LOG IN", "wait 1", "tap NOT NOW", "back", "tap CONFIGURE TELO AIR 2");
            Assert.Contains("!! QuanoBex app needs Location permissions", _session.Screen());
            Type("tap Ok", "tap Allow", "tap CONFIGURE TELO AIR 2", "tap YES, GRANT ACCESS TO BLUETOOTH");
            Assert.Contains("BLUETOOTH_SCAN, android.permission.BLUETOOTH_CONNECT? [Allow]", _session.Screen());
            Type("tap Allow");
            Until("== ChooseTeloType ==");  // the app knows no base for this login yet
            Type("tap I HAVE THIS", "tap I AM NEAR TELO", "scan 39E3882");
            Until("Zenvaria Phone Service\nLive");
        }

        /// <summary>The state an activation leaves (a Telo Air 2 with its code), shown on TeloConnectionType.</summary>
        void ToTeloConnectionType()
        {
            ContainerLocator.Current.Resolve<IAppModel>().ActivationInfo.AddFeature(ProductFeaturesEnum.TeloAir2).DeviceCode = "39E3882";
            AndroidHostBridge.MainThread.Post(() => ContainerLocator.Current.Resolve<INavigationService>().NavigateAsync("/NavigationPage/TeloConnectionType"));
            Type("wait 0.5");
            Assert.Equal("== TeloConnectionType ==", _session.Page());
        }

        [Fact]
        public void CheckTheBaseShowsItsConnectionServiceAndNetwork()
        {
            SimulatedBle.Device.ServiceType = "wifi";
            SimulatedBle.Device.SavedSsids.Add("Strong and Secure");
            ToTeloStatus();
            Until("== TeloStatus ==\nTelo Status\nEthernet\nDisconnected\nWi-Fi\nConnected\nStrong and Secure\nZenvaria Phone Service\nLive\nBluetooth\nConnected");
        }

        [Fact]
        public void ChangeWifiFailsWithAWrongPasswordSkipsItForOpenNetworksAndJoinsWithTheRightOne()
        {
            ToTeloStatus();
            Type("tap CHANGE WIFI NETWORK");
            Until("- Weakling");
            Type("tap Strong and Secure", "tap NEXT", "type ShowHidePasswordEntryWiFiPwd wrong", "tap JOIN");
            Until("== ConnectingToTeloWifiFailed ==");
            Type("tap TRY AGAIN", "tap middle and open", "tap NEXT");
            Assert.StartsWith("== ChooseWifiFromTelo", _session.Page());  // no password page
            Assert.Contains("!! Connecting your Telo to your Wi-Fi network [Cancel]", _session.Screen());
            Type("tap Cancel");
            Until("== ConnectingToTeloWifiFailed ==");
            Type("tap TRY AGAIN", "tap Strong and Secure", "tap NEXT", "type ShowHidePasswordEntryWiFiPwd secure-one", "tap JOIN");
            Until("== WaitWhileConfiguringTelo ==");
            Assert.Equal(("wifi", "Strong and Secure"), (SimulatedBle.Device.ServiceType, SimulatedBle.Device.SavedSsids[0]));
        }

        [Fact]
        public void SetUpDuringActivationGoesToWifiOrWiredSetUp()
        {
            ToTeloConnectionType();
            Type("tap USE WIFI NETWORK", "tap Ok", "tap Allow", "tap USE WIFI NETWORK");
            Assert.Equal("== PermissionForBluetooth ==", _session.Page());
            Type("tap YES, GRANT ACCESS TO BLUETOOTH", "tap Allow");
            Until("== ConnectToTeloWifi ==");
            Type("tap CONNECT TO TELO");
            Until("- Weakling");
            Type("tap Strong and Secure 2", "tap NEXT", "type ShowHidePasswordEntryWiFiPwd secure-two", "tap JOIN");
            Until("== ConfiguringTelo ==");

            ToTeloConnectionType();
            Type("tap USE ETHERNET CONNECTION");
            Assert.Equal("== ConnectToTeloWired ==", _session.Page());
        }

        /// <summary>The one long test: the app searches for the base for its fixed 30 s.</summary>
        [Fact]
        public void BluetoothOffAsksToTurnItOnAFailedConnectionCrashesAndABaseOutOfRangeIsNotFound()
        {
            ToTeloConnectionType();
            Type("tap USE WIFI NETWORK", "tap Ok", "tap Allow", "tap USE WIFI NETWORK", "ble off", "tap YES, GRANT ACCESS TO BLUETOOTH", "tap Allow");
            Until("== ConnectToTeloWifi ==");
            Type("tap CONNECT TO TELO");
            Assert.Contains("!! Turn On Bluetooth to Allow \"Zenvaria Setup\" to Connect to Accessories [OK] [Settings]", _session.Screen());
            Type("tap Settings");
            Assert.Contains(">> Opened: android.settings.BLUETOOTH_SETTINGS", _session.Screen());

            Type("ble on", "ble fail", "tap CONNECT TO TELO");
            Until("== ConnectionToTeloCrashed ==");  // the phone's Bluetooth stack reported "Connection failed - 133"
            Type("back", "ble away", "tap CONNECT TO TELO");
            Assert.Contains("!! Connecting to Telo Air 2 [Cancel]", _session.Screen());
            Until("We couldn't find your Telo.", 35);
            Type("ble near", "tap CONNECT TO TELO");
            Until("- Weakling");
        }
    }
}
