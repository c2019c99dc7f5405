/*
 * Runs the base-device jobs end to end against the static SimulatedBle device. xUnit builds a new
 * instance for each test, so the constructor sets the device fields the tests change, clears its
 * saved networks and starts a session with a backend. Dispose releases the app's BLE hold on the
 * device before closing the session and then the backend. ToTeloStatus reaches the status page
 * through login, the permission prompts and a scanned code. ToTeloConnectionType sets up the state
 * an activation leaves and navigates straight to the connection-type page.
 */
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
        /// <summary>
        /// Owned by this instance and disposed last in Dispose, after the session that uses it.
        /// </summary>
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
            _session.StepTimeout = TimeSpan.FromSeconds(2);  // the app's own polls keep a step busy: WaitFor waits instead
        }

        public void Dispose()
        {
            // Clearing the code happens before the session closes, while the container is still
            // there to resolve the status service.
            ContainerLocator.Current.Resolve<IZenvariaBleStatusService>().SetActivationCode(null);  // the app's BLE lets go of the device
            _session.Dispose();
            _backend.Dispose();
        }

        /// <summary>Logs in, taps CONFIGURE TELO AIR 2, grants location and Bluetooth, and names the base by its QR code.</summary>
        void ToTeloStatus()
        {
            // NOT NOW dismisses the notification permission page, and "back" returns to the
            // dashboard that holds the configure button.
            _session.LogIn();
            _session.Type("tap NOT NOW", "back", "tap CONFIGURE TELO AIR 2");
            // The first tap only raises the location prompt, so the flow grants it and taps
            // CONFIGURE TELO AIR 2 again to reach the Bluetooth request.
            Assert.Contains("!! QuanoBex app needs Location permissions", _session.Screen());
            _session.Type("tap Ok", "tap Allow", "tap CONFIGURE TELO AIR 2", "tap YES, GRANT ACCESS TO BLUETOOTH");
            Assert.Contains("BLUETOOTH_SCAN, android.permission.BLUETOOTH_CONNECT? [Allow]", _session.Screen());
            _session.Type("tap Allow");
            _session.WaitFor("== ChooseTeloType ==");  // the app knows no base for this login yet
            // "scan" feeds the code as if read from the QR label. The wait then holds until the
            // status text shows the phone service live.
            _session.Type("tap I HAVE THIS", "tap I AM NEAR TELO", "scan 39E3885");
            _session.WaitFor("Zenvaria Phone Service\nLive");
        }

        /// <summary>The state an activation leaves (a Telo Air 2 with its code), shown on TeloConnectionType.</summary>
        void ToTeloConnectionType()
        {
            // The code is assigned to the object AddFeature returns, in the same statement that
            // adds the TeloAir2 feature.
            ContainerLocator.Current.Resolve<IAppModel>().ActivationInfo.AddFeature(ProductFeaturesEnum.TeloAir2).DeviceCode = "39E3885";
            // Navigation is posted to the app's main thread. The leading slash makes Prism replace
            // the navigation stack, so the page opens as the root of a new NavigationPage.
            AndroidHostBridge.MainThread.Post(() => ContainerLocator.Current.Resolve<INavigationService>().NavigateAsync("/NavigationPage/TeloConnectionType"));
            _session.Type("wait 0.5");
            Assert.Equal("== TeloConnectionType ==", _session.Page());
        }

        /// <summary>
        /// With ServiceType wifi and one saved network, the status page lists Ethernet disconnected
        /// and Wi-Fi connected to that network. A pause and resume then drop the base and reconnect
        /// to it.
        /// </summary>
        [Fact]
        public void CheckTheBaseShowsItsConnectionServiceAndNetwork()
        {
            SimulatedBle.Device.ServiceType = "wifi";
            SimulatedBle.Device.SavedSsids.Add("Strong and Secure");
            ToTeloStatus();
            _session.WaitFor("== TeloStatus ==\nTelo Status\nEthernet\nDisconnected\nWi-Fi\nConnected\nStrong and Secure\nZenvaria Phone Service\nLive\nBluetooth\nConnected");
            var status = ContainerLocator.Current.Resolve<IZenvariaBleStatusService>();
            // Type returns the screen text after "pause", which is checked for a loading overlay.
            Assert.DoesNotContain("Retrieving status...", _session.Type("pause"));  // no loading overlay made after the sleep
            Assert.False(status.ConnectedToTelo);  // OnSleep lets go of the base
            _session.Type("resume");
            _session.WaitFor("Live\nBluetooth\nConnected");  // OnResume listens again and finds it
            Assert.True(status.ConnectedToTelo);
            Assert.DoesNotContain("Retrieving status...", _session.Type("wait 1"));  // the one loading overlay is gone
        }

        /// <summary>
        /// A wrong password ends on the failure page. An open network skips the password page and
        /// goes straight to the joining alert, whose Cancel also ends on the failure page. The
        /// right password then reaches the configuring page.
        /// </summary>
        [Fact]
        public void ChangeWifiFailsWithAWrongPasswordSkipsItForOpenNetworksAndJoinsWithTheRightOne()
        {
            ToTeloStatus();
            _session.Type("tap CHANGE WIFI NETWORK");
            _session.WaitFor("- Weakling");
            _session.Type("tap Strong and Secure", "tap NEXT", "type ShowHidePasswordEntryWiFiPwd wrong", "tap JOIN");
            _session.WaitFor("== ConnectingToTeloWifiFailed ==");
            _session.Type("tap TRY AGAIN", "tap middle and open", "tap NEXT");
            Assert.StartsWith("== ChooseWifiFromTelo", _session.Page());  // no password page
            Assert.Contains("!! Connecting your Telo to your Wi-Fi network [Cancel]", _session.Screen());
            _session.Type("tap Cancel");
            _session.WaitFor("== ConnectingToTeloWifiFailed ==");
            _session.Type("tap TRY AGAIN", "tap Strong and Secure", "tap NEXT", "type ShowHidePasswordEntryWiFiPwd secure-one", "tap JOIN");
            _session.WaitFor("== WaitWhileConfiguringTelo ==");
            // The simulated device itself switched to Wi-Fi and saved the joined network first.
            Assert.Equal(("wifi", "Strong and Secure"), (SimulatedBle.Device.ServiceType, SimulatedBle.Device.SavedSsids[0]));
        }

        /// <summary>
        /// Runs the connection-type page twice: once through the Wi-Fi branch to ConfiguringTelo,
        /// and once through the Ethernet branch.
        /// </summary>
        [Fact]
        public void SetUpDuringActivationGoesToWifiOrWiredSetUp()
        {
            ToTeloConnectionType();
            // The first USE WIFI NETWORK tap only raises the location prompt. After it is granted,
            // the second tap moves on to the Bluetooth permission page.
            _session.Type("tap USE WIFI NETWORK", "tap Ok", "tap Allow", "tap USE WIFI NETWORK");
            Assert.Equal("== PermissionForBluetooth ==", _session.Page());
            _session.Type("tap YES, GRANT ACCESS TO BLUETOOTH", "tap Allow");
            _session.WaitFor("== ConnectToTeloWifi ==");
            _session.Type("tap CONNECT TO TELO");
            _session.WaitFor("- Weakling");
            _session.Type("tap Strong and Secure 2", "tap NEXT", "type ShowHidePasswordEntryWiFiPwd secure-two", "tap JOIN");
            _session.WaitFor("== ConfiguringTelo ==");

            // Sets the activation state again and navigates afresh, so the Ethernet choice starts
            // from the same page as the Wi-Fi one.
            ToTeloConnectionType();
            _session.Type("tap USE ETHERNET CONNECTION");
            Assert.Equal("== ConnectToTeloWired ==", _session.Page());
        }

        /// <summary>The one long test: the app searches for the base for its fixed 30 s.</summary>
        [Fact]
        public void BluetoothOffAsksToTurnItOnAFailedConnectionCrashesAndABaseOutOfRangeIsNotFound()
        {
            ToTeloConnectionType();
            // "ble off" switches the phone's Bluetooth off before the Bluetooth permission is
            // granted, so CONNECT TO TELO meets the turn-on prompt.
            _session.Type("tap USE WIFI NETWORK", "tap Ok", "tap Allow", "tap USE WIFI NETWORK", "ble off", "tap YES, GRANT ACCESS TO BLUETOOTH", "tap Allow");
            _session.WaitFor("== ConnectToTeloWifi ==");
            _session.Type("tap CONNECT TO TELO");
            Assert.Contains("!! Turn On Bluetooth to Allow \"Zenvaria Setup\" to Connect to Accessories [OK] [Settings]", _session.Screen());
            _session.Type("tap Settings");
            Assert.Contains(">> Opened: android.settings.BLUETOOTH_SETTINGS", _session.Screen());

            // "ble fail" makes the next connection attempt fail, which the app reports on
            // ConnectionToTeloCrashed.
            _session.Type("ble on", "ble fail", "tap CONNECT TO TELO");
            _session.WaitFor("== ConnectionToTeloCrashed ==");  // the phone's Bluetooth stack reported "Connection failed - 133"
            // "ble away" takes the device out of range. The connecting alert stays up through the
            // app's fixed 30-second search, so WaitFor is given 35 seconds.
            _session.Type("back", "ble away", "tap CONNECT TO TELO");
            Assert.Contains("!! Connecting to Telo Air 2 [Cancel]", _session.Screen());
            _session.WaitFor("We couldn't find your Telo.", 35);
            // With the device back in range, the same tap connects and reaches the network list.
            _session.Type("ble near", "tap CONNECT TO TELO");
            _session.WaitFor("- Weakling");
        }
    }
}
