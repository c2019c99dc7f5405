using System;
using System.IO;
using Android.App;
using AndroidHost;
using GalriTo.DataStructures.Interfaces;
using Prism.Ioc;
using Xunit;
using Zenvaria.Interfaces.BleServices;

namespace QuanoBex.Tests
{
    public static class HostTest
    {
        /// <summary>Starts the app the way the host does, on a fresh data folder (no stored credentials).</summary>
        public static HostSession Start()
        {
            AndroidHostBridge.Reset();
            Zenvaria.ViewModels.ViewModels.Base.NavigationPreferencesViewModelBase.ResetNavigationPreferences();  // static in the app: a new process starts without
            AndroidHostBridge.DataDir = Directory.CreateTempSubdirectory().FullName;
            var session = new HostSession();
            session.Start();
            return session;
        }

        /// <summary>Starts the backend stand-in on a free loopback port, points the app at it, then starts the app.</summary>
        public static HostSession StartWithBackend(out BackendServer.BackendHost backend)
        {
            backend = BackendServer.Program.Start("http://127.0.0.1:0");
            Environment.SetEnvironmentVariable("QUANOBEX_BACKEND_URL", backend.Url);
            return Start();
        }

        public static string Page(this HostSession session) => session.Screen().Split('\n')[0].Trim();
    }

    [Collection("AndroidHostBridge")]
    public class HostStartTests
    {
        [Fact]
        public void StartsOnStartHereAndTapsNavigate()
        {
            using var session = HostTest.Start();
            Assert.Equal("== StartHere ==", session.Page());
            Assert.Contains("[ACTIVATE A NEW ZENVARIA DEVICE]", session.Screen());

            session.Input("tap ACTIVATE A NEW ZENVARIA DEVICE");
            Assert.Equal("== NewCustomerOptions ==", session.Page());
            session.Input("back");
            Assert.Equal("== StartHere ==", session.Page());

            session.Input("tap HELP");
            Assert.Equal("== UserGuide ==", session.Page());
            Assert.Contains("- Guide to status light", session.Screen());
            session.Input("back");
            Assert.Equal("== StartHere ==", session.Page());
        }

        [Fact]
        public void PauseAndResumeReachTheApp()
        {
            using var session = HostTest.Start();
            var ble = ContainerLocator.Current.Resolve<IZenvariaBleDeviceService>();
            ble.SetActivationCode("39E3885");

            session.Input("pause");
            Assert.Null(ble.ActivationCode);  // App.OnSleep clears it

            session.Input("resume");
            Assert.Contains("\"app_fg\"", ContainerLocator.Current.Resolve<ICslRepository>().ExtractAllLogs());
            Assert.Equal("== StartHere ==", session.Page());
        }
    }
}
