/*
 * Exercises the BLE status and device services directly, without the app's UI, against
 * SimulatedBaseDevice instances reached through SimulatedBleManager. BleSession.Start builds one
 * device service and one status service per simulated device, with fakes for the other
 * dependencies, starts listening and then sets the activation code. Tests release each device at
 * the end by setting the code to null. Eventually polls a condition so tests can wait for state
 * the services update in the background.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using GalriTo.DataStructures.Interfaces;
using Shiny.BluetoothLE;
using Xunit;
using Zenvaria.Ble.Classes;
using Zenvaria.Ble.Services;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;

namespace QuanoBex.Tests
{
    /// <summary>The app's real BLE services speaking to a simulated base device, one session per device.</summary>
    public static class BleSession
    {
        /// <summary>
        /// A default SimulatedBaseDevice is accepted under this code, while one with another Myxid
        /// is not, as the first test checks.
        /// </summary>
        public const string ActivationCode = "39E3885";

        /// <summary>
        /// StartListening runs before SetActivationCode, so the status service is already listening
        /// when the code lets the device service pick a device.
        /// </summary>
        public static async Task<(ZenvariaBleStatusService Status, ZenvariaBleDeviceService Devices)> Start(SimulatedBaseDevice device)
        {
            var config = new ZenvariaBleConfigService();
            var devices = new ZenvariaBleDeviceService(Fake<ILoggerService>.Of(), config, Fake<IAnalyticRepository>.Of(),
                Fake<ICslRepository>.Of(), Fake<IJsonDataFilterService>.Of(), new SimulatedBleManager(device));
            var status = new ZenvariaBleStatusService(config, devices, Fake<ILoggerService>.Of(), Fake<IUserPermissionRepository>.Of(), Fake<IAppModel>.Of());
            await status.StartListening();
            status.SetActivationCode(ActivationCode);
            return (status, devices);
        }

        /// <summary>
        /// Checks first and then waits 200 ms between checks. It returns true as soon as the check
        /// holds, and false on the first failed check after the deadline; with 20 seconds that is
        /// roughly a hundred checks.
        /// </summary>
        public static async Task<bool> Eventually(Func<bool> check, int seconds)
        {
            for (var end = DateTime.UtcNow.AddSeconds(seconds); !check(); await Task.Delay(200))
                if (DateTime.UtcNow > end)
                    return false;
            return true;
        }
    }

    public class BleDeviceCheckTests
    {
        [Fact]
        public async Task OnlyTheDeviceWhoseMyxidMatchesTheCodeIsTaken()
        {
            // Each session has its own manager and device, so the wrong device can only fail
            // through its Myxid.
            var right = await BleSession.Start(new SimulatedBaseDevice());
            var wrong = await BleSession.Start(new SimulatedBaseDevice { Myxid = "001861AB12CD" });

            Assert.True(await BleSession.Eventually(() => right.Status.ConnectedToTelo && !right.Status.InLoadingStatus, 20));
            // The status values the default simulated device reports once loading has finished.
            Assert.Equal(("wired", "1", "240685"), (right.Status.ServiceType, right.Status.InService, right.Status.BuildNumber));
            Assert.False(wrong.Status.ConnectedToTelo);
            right.Devices.SetActivationCode(null);
            wrong.Devices.SetActivationCode(null);
        }

        /// <summary>An empty or cut reply is a Bluetooth error: the app lets go of the code and the device.</summary>
        [Fact]
        public async Task AnEmptyOrCutReplyIsReportedAsAnError()
        {
            // Length 0 gives an empty reply and 20 a cut one. Either way the device service must
            // clear its code within ten seconds.
            foreach (var length in new[] { 0, 20 })
            {
                var session = await BleSession.Start(new SimulatedBaseDevice { MaxReplyLength = length });
                Assert.True(await BleSession.Eventually(() => session.Devices.ActivationCode == null, 10));
            }
        }

        [Fact]
        public async Task AStoppedDeviceConnectsAgainOnStart()
        {
            // Takes the first scan result from a manager that sees a single device.
            var found = await new SimulatedBleManager(new SimulatedBaseDevice()).Scan(new ScanConfig()).FirstAsync();
            // DispatchProxy names a property getter get_ActivationCode, so the answer under that
            // name supplies the code.
            var device = new BleDevice(found.Peripheral, Fake<IBleActivationCodeService>.Of(("get_ActivationCode", _ => BleSession.ActivationCode)),
                new ZenvariaBleConfigService(), Fake<ILoggerService>.Of(), Fake<ICslRepository>.Of(), Fake<IJsonDataFilterService>.Of());
            // The second run shows that Start connects and passes the check again after Stop.
            for (var run = 0; run < 2; run++)
            {
                Assert.True(await device.Start().FirstAsync().Timeout(TimeSpan.FromSeconds(10)));
                await Task.Delay(500);  // the check's reply is handled through
                device.Stop();
            }
        }

        /// <summary>A device published in place of another, with no null between, alone feeds the status.</summary>
        [Fact]
        public void ANewDeviceAloneFeedsTheStatus()
        {
            // Builds a fake device whose four string properties all read from the same observable
            // and which never reports loading.
            IBleDevice Device(IObservable<string> values) => Fake<IBleDevice>.Of(("get_InLoadingStatus", _ => Observable.Return(false)),
                ("get_ServiceType", _ => values), ("get_InService", _ => values), ("get_ConnectedWifiName", _ => values), ("get_BuildNumber", _ => values));
            var feed = new Subject<IBleDevice>();
            // The status service reads devices from the feed subject through the fake's
            // ActivationTelo getter.
            var status = new ZenvariaBleStatusService(new ZenvariaBleConfigService(), Fake<IZenvariaBleDeviceService>.Of(("get_ActivationTelo", _ => feed)),
                Fake<ILoggerService>.Of(), Fake<IUserPermissionRepository>.Of(), Fake<IAppModel>.Of());
            var old = new Subject<string>();
            feed.OnNext(Device(old));
            feed.OnNext(Device(Observable.Return("wired")));
            // A value from the replaced device arrives after the new one published wired. The
            // status keeping wired shows that the old subscriptions were dropped.
            old.OnNext("wifi");
            Assert.Equal("wired", status.ServiceType);
        }

        [Fact]
        public async Task AccessPointRoundsFetchEveryNetworkTheDeviceSees()
        {
            var device = new SimulatedBaseDevice();
            var single = new SimulatedBaseDevice();
            // Keeps only the first access point, and the next device sees none, so the rounds
            // cover many, one and zero networks.
            single.AccessPoints.RemoveRange(1, single.AccessPoints.Count - 1);
            var none = new SimulatedBaseDevice();
            none.AccessPoints.Clear();
            var sessions = new[] { await BleSession.Start(device), await BleSession.Start(single), await BleSession.Start(none) };

            // Each scan has its own 30-second token, and WaitAsync bounds all three together at 40
            // seconds.
            var lists = await Task.WhenAll(sessions.Select(s => s.Status.GetAvailableWifiConnections(new CancellationTokenSource(TimeSpan.FromSeconds(30)).Token))).WaitAsync(TimeSpan.FromSeconds(40));

            // Rssi is compared as text, and SecurityUI is true for any security other than none.
            Assert.Equal(device.AccessPoints.Select(a => (a.Ssid, a.Rssi.ToString(), a.Security != "none")), lists[0].Select(w => (w.Ssid, w.Rssi, w.SecurityUI)));
            Assert.Equal(new[] { "Strong and Secure" }, lists[1].Select(w => w.Ssid));
            Assert.Empty(lists[2]);  // a scan that sees no network is a finished round too
            foreach (var session in sessions)
                session.Devices.SetActivationCode(null);
        }
    }

    public class BleWifiJoinTests
    {
        /// <summary>A device that answers busy is asked again until it takes the network.</summary>
        [Fact]
        public async Task JoiningANetworkOutlastsABusyAnswer()
        {
            // The device answers busy for five seconds before it accepts a join.
            var device = new SimulatedBaseDevice { BusyTime = TimeSpan.FromSeconds(5) };
            var session = await BleSession.Start(device);
            var list = await session.Status.GetAvailableWifiConnections(new CancellationTokenSource(TimeSpan.FromSeconds(30)).Token);
            // The 60-second token outlasts the busy period, so the join has to retry rather than
            // give up.
            var joined = await session.Status.SetWifi(list.First(w => w.Ssid == "Strong and Secure"), "secure-one", new CancellationTokenSource(TimeSpan.FromSeconds(60)).Token);
            var shown = await BleSession.Eventually(() => session.Status.ServiceType == "wifi" && session.Status.InService == "1"
                && session.Status.ConnectedWifiName == "Strong and Secure", 20);
            session.Devices.SetActivationCode(null);

            // Both the join result and the status update are required; the device must also report
            // Wi-Fi on its own side.
            Assert.True(joined == true && shown);
            Assert.Equal("wifi", device.ServiceType);
        }
    }
}
