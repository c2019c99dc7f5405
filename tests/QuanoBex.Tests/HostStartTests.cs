using System;
using System.IO;
using System.Runtime.InteropServices;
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
        // The native log engine reads its upload address from the process environment.
        [DllImport("libc")]
        static extern int setenv(string name, string value, int overwrite);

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
            setenv("QUANOBEX_LOG_UPLOAD_URL", backend.Url + "/csl/upload", 1);
            return Start();
        }

        /// <summary>Ends the app and starts it again on the same data folder (stored login and activation kept).</summary>
        public static HostSession Restart(this HostSession session)
        {
            var dataDir = AndroidHostBridge.DataDir;
            session.Dispose();
            AndroidHostBridge.Reset();
            AndroidHostBridge.DataDir = dataDir;
            var next = new HostSession();
            next.Start();
            return next;
        }

        public static string Page(this HostSession session) => session.Screen().Split('\n')[0].Trim();

        /// <summary>Types the lines into the host, one step each, and returns the screen after the last.</summary>
        public static string Type(this HostSession session, params string[] lines)
        {
            foreach (var line in lines)
                session.Input(line);
            return session.Screen();
        }

        /// <summary>Lets the app run (typed `wait`) until the screen shows <paramref name="text"/>: backend and BLE answers take a while.</summary>
        public static void WaitFor(this HostSession session, string text, int seconds = 15)
        {
            for (var end = DateTime.UtcNow.AddSeconds(seconds); !session.Screen().Contains(text) && DateTime.UtcNow < end;)
                session.Input("wait 0.2");
            Assert.Contains(text, session.Screen());
        }

        /// <summary>Starts the app with the backend stand-in (notifications allowed unless said) and logs in.</summary>
        public static HostSession StartLoggedIn(out BackendServer.BackendHost backend, string phone = "9255550100", string password = "quano-pass-1", bool pushAllowed = true)
        {
            var session = StartWithBackend(out backend);
            if (pushAllowed)
                AndroidHostBridge.SetPermission("android.permission.POST_NOTIFICATIONS", true);
            session.LogIn(phone, password);
            return session;
        }

        /// <summary>Logs in from StartHere as a seeded customer, and lets the Dashboard's first timer tick run.</summary>
        public static string LogIn(this HostSession session, string phone = "9255550100", string password = "quano-pass-1") =>
            session.Type("tap MANAGE AN EXISTING ZENVARIA DEVICE", "type ZenvariaTextEntryPhoneNumber " + phone,
                "type ShowHidePasswordEntryPwd " + password, "tap LOG IN", "wait 1.1");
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
