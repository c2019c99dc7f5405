using System;
using System.Linq;
using System.Runtime.InteropServices;
using Android.App;
using AndroidHost;
using Prism.Ioc;
using Xamarin.Essentials;
using Xunit;
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.LteService;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.PlatformRepositories.SystemInfo;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.Services.Services;
using Zenvaria.Services.Services.UserGuide;
using Zenvaria.ViewModels.ViewModels;

namespace QuanoBex.Tests
{
    /// <summary>Issue 11: dashboard, help, options and debug menu jobs, typed into the host.</summary>
    [Collection("AndroidHostBridge")]
    public class DashboardJobsTests
    {
        [DllImport("libc")]
        static extern int setenv(string name, string value, int overwrite);

        static string Do(HostSession session, params string[] lines)
        {
            foreach (var line in lines)
                session.Input(line);
            return session.Screen();
        }

        /// <summary>Logs in and leaves the push permission page the Dashboard opens on first run ("not now", back).</summary>
        static void LogIn(HostSession session, string phone = "9255550100", string password = "quano-pass-1")
        {
            Do(session, "tap MANAGE AN EXISTING ZENVARIA DEVICE", "type ZenvariaTextEntryPhoneNumber " + phone,
                "type ShowHidePasswordEntryPwd " + password, "tap LOG IN", "wait 1");
            Assert.Equal("== PermissionForPushNotifications ==", session.Page());
            Do(session, "tap NOT NOW", "back");
            Assert.Equal("== Dashboard: Dashboard ==", session.Page());
        }

        static object ViewModel() => ((Xamarin.Forms.NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage.BindingContext;

        [Fact]
        public void DashboardShowsAndSharesTheNumberAndOpensStoreFaqAndStatusLights()
        {
            using var session = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            LogIn(session);
            var screen = session.Screen();
            Assert.Contains("925 555 0100", screen);
            Assert.Contains("[ACTIVATE 4G ADAPTER]", screen);
            Assert.Contains("[4G ADAPTER STATUS]", screen);
            Assert.Contains(">> Share: My new phone number: 925 555 0100", Do(session, "tap SHARE PHONE NUMBER"));

            Assert.Contains($"WebView: {backend.Url}/market?access_token=", Do(session, "tap BROWSE OUR STORE"));
            Assert.Equal("== ZenvariaMarket ==", session.Page());
            Assert.Contains($"WebView: {backend.Url}/pages/user-guide", Do(session, "back", "tap FAQ FOR QUANOBEX APP"));
            Assert.Equal("== OpenWebPage ==", session.Page());
            Assert.Contains("Base Station Status Light", Do(session, "back", "tap GUIDE TO STATUS LIGHTS"));
            Assert.Equal("== GuideToStatusLights ==", session.Page());
        }

        /// <summary>The app started again on the same data folder (stored login and activation kept).</summary>
        static HostSession Restart(HostSession session)
        {
            var dataDir = AndroidHostBridge.DataDir;
            session.Dispose();
            AndroidHostBridge.Reset();
            AndroidHostBridge.DataDir = dataDir;
            var next = new HostSession();
            next.Start();
            return next;
        }

        [Fact]
        public void CanadianCustomersSeeNoLteButtons()
        {
            using var first = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            LogIn(first);
            // The device's country is known from its activation on this phone.
            ContainerLocator.Current.Resolve<IAppModel>().ActivationInfo.DeviceInfo.PartnerId = "ZENVARIA_VIP_ca";
            using var session = Restart(first);
            Assert.Equal("== Dashboard: Dashboard ==", session.Page());
            var screen = session.Screen();
            Assert.Contains("[CONFIGURE TELO AIR 2]", screen);
            Assert.DoesNotContain("4G ADAPTER", screen);
        }

        [Fact]
        public void HelpOpensGuidesWebLinksSupportAndTheStoreWhenLoggedOut()
        {
            using var session = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            var screen = Do(session, "tap HELP");
            Assert.Equal("== UserGuide ==", session.Page());
            Assert.DoesNotContain("Delete Account", screen);
            Assert.Contains("v1.0 (1)", screen);
            Do(session, "tap Guide to status light");
            Assert.Equal("== GuideToStatusLights ==", session.Page());
            Assert.Contains($"WebView: {backend.Url}/pages/user-guide", Do(session, "back", "tap FAQ"));
            // A link to another site opens in the browser; the app's own legal pages stay in the web view.
            Assert.Contains(">> Opened: https://www.provider.example/911", Do(session, "link https://www.provider.example/911"));
            Assert.Contains($"WebView: {backend.Url}/pages/privacy/us", Do(session, $"link {backend.Url}/pages/privacy/us"));

            screen = Do(session, "back", "tap Email customer service");
            Assert.Contains(">> E-mail to support@zenvaria.example: Zenvaria Setup app problem report", screen);
            Assert.Contains("Activation Code: -", screen);
            Assert.DoesNotContain("LTE Module info", screen);
            Assert.Contains(">> Dialer: 18005550100", Do(session, "tap Call customer support"));

            Assert.Contains($"WebView: {backend.Url}/market?access_token=",
                Do(session, "back", "tap ACTIVATE A NEW ZENVARIA DEVICE", "tap BROWSE WHAT ZENVARIA HAS TO OFFER"));
        }

        [Fact]
        public void HelpWhenLoggedInMailsTheLteStatusDeletesTheAccountAndTellsWhenThePhoneCannot()
        {
            using var session = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            LogIn(session, "3035550150", "quano-pass-2");
            var screen = Do(session, "tap dashboard_options", "tap Help", "tap Email customer service");
            Assert.Contains("Zenvaria Phone #: 3035550150", screen);
            Assert.Contains("LTE Module info:", screen);
            Assert.Contains("imei: 351792090000290", screen);
            Assert.Contains($">> Browser: {backend.Url}/pages/account-delete", Do(session, "tap Delete Account"));
            try
            {
                PhoneApps.Missing = "email,dialer,browser";
                Assert.Contains("!! Email client not found", Do(session, "tap Email customer service"));
                Assert.Contains("!! Can't dial the phone number", Do(session, "tap OK", "tap Call customer support"));
                Assert.Contains("!! Can't delete the account", Do(session, "tap OK", "tap Delete Account"));
            }
            finally { PhoneApps.Missing = ""; }
        }

        [Fact]
        public void ScanHelpPagesOpenTheUserGuide()
        {
            using var session = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            Do(session, "tap ACTIVATE A NEW ZENVARIA DEVICE", "tap Start activation >>", "tap I HAVE THIS", "tap I AM NEAR TELO", "tap NEED HELP FINDING QR CODE?");
            Assert.Equal("== ScanQrCodeHelp ==", session.Page());
            Do(session, "tap HELP");
            Assert.Equal("== UserGuide ==", session.Page());

            Do(session, "back", "back", "back", "back", "back", "back");
            LogIn(session, "3035550150", "quano-pass-2");
            Do(session, "tap ACTIVATE 4G ADAPTER", "tap YES, GRANT ACCESS TO THE CAMERA", "tap Allow", "tap NEED HELP FINDING QR CODE?");
            Assert.Equal("== ScanLteQrCodeHelp ==", session.Page());
            Do(session, "tap HELP");
            Assert.Equal("== UserGuide ==", session.Page());
        }

        [Fact]
        public void OptionsOpenHelpReadOnlyTermsPrivacyAndNotifications()
        {
            using var session = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            LogIn(session);
            var screen = Do(session, "tap dashboard_options");
            Assert.Equal("== DashboardOptions ==", session.Page());
            Assert.Contains("- Debug", screen);
            Assert.Contains("v1.0 (1)", screen);
            Do(session, "tap Help");
            Assert.Equal("== UserGuide ==", session.Page());

            screen = Do(session, "back", "tap Terms of service");
            Assert.Contains($"WebView: {backend.Url}/pages/terms/us", screen);
            var terms = (TermsAndConditionsViewModel)ViewModel();
            Assert.True(terms.ReadOnlyMode && terms.AgreedToTermsAndConditions && terms.AcceptedLimitationsOf911);
            Assert.Equal(2, screen.Split('\n').Count(l => l == "[checkmark]"));

            Assert.Contains($"WebView: {backend.Url}/pages/privacy/us", Do(session, "back", "tap Privacy policy"));
            Do(session, "back", "tap Push Notifications", "tap YES, KEEP ME UPDATED", "tap Allow");
            Assert.True(AndroidHostBridge.IsPermissionGranted(Android.Manifest.Permission.PostNotifications));
            Assert.Equal("== Dashboard: Dashboard ==", session.Page());
        }

        [Fact]
        public void DebugMenuOpensByDoubleTapTogglesTlsSendsRecordsAndShowsUserData()
        {
            using var session = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            setenv("QUANOBEX_LOG_UPLOAD_URL", backend.Url + "/csl/upload", 1);
            Assert.Contains("Nothing to tap", Do(session, "tap oomalogo.png"));
            Do(session, "doubletap oomalogo.png");
            Assert.Equal("== DebugMenu: Debug menu ==", session.Page());

            Do(session, "tap Use TLS (HTTPS) Mode");
            Assert.True(ContainerLocator.Current.Resolve<IConfigService>().UseTlsMode);
            var uploads = backend.State.Uploads.Count;
            Assert.Contains("[Done!]", Do(session, "tap Send CSL logs", "wait 0.5"));
            Assert.True(backend.State.Uploads.Count > uploads);

            var data = Do(session, "tap View Debug Data", "tap Allow");
            foreach (var part in new[] { "# No product features are assigned.", "# Camera perm. is granted:", "# Active Environment: Cp", "# Device name:",
                         "# No push tokens to delete", "# TeloAir2 BLE is connected:", "# LTE data is unavailable", "# Firebase options:" })
                Assert.Contains(part, data);
        }

        [Fact]
        public void ProducedCrashIsLoggedAndReportedOnTheNextStart()
        {
            using var backend = BackendServer.Program.Start("http://127.0.0.1:0");
            Environment.SetEnvironmentVariable("QUANOBEX_BACKEND_URL", backend.Url);
            setenv("QUANOBEX_LOG_UPLOAD_URL", backend.Url + "/csl/upload", 1);
            using var session = HostTest.Start();
            Assert.Contains("The app crashed", Do(session, "doubletap oomalogo.png", "tap Produce Crash"));
            Assert.True(session.Ended);
            using var next = Restart(session);
            next.Input("wait 5.5");
            Assert.Contains(backend.State.Uploads, u => u.Body.Contains("Exception,Killed") && u.Body.Contains("This is a test Crashlytics exception"));
        }

        /// <summary>Logged out the list switches the environment (the next backend calls go there); logged in it is hidden.</summary>
        [Fact]
        public void EnvironmentSwitchRules()
        {
            using var session = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            var config = (ConfigService)ContainerLocator.Current.Resolve<IConfigService>();
            var (cp, sandbox) = (config.EnvironmentUris[Environments.Cp], config.EnvironmentUris[Environments.Sandbox]);
            try
            {
                Environment.SetEnvironmentVariable("QUANOBEX_BACKEND_URL", null);
                config.EnvironmentUris[Environments.Cp] = new ConfigService.BaseUris { WebApiBaseUri = "http://127.0.0.1:9/", AuthApiBaseUri = "http://127.0.0.1:9/" };
                config.EnvironmentUris[Environments.Sandbox] = new ConfigService.BaseUris { WebApiBaseUri = backend.Url + "/", AuthApiBaseUri = backend.Url + "/" };
                Do(session, "doubletap oomalogo.png", "tap Sandbox");
                Assert.Equal("== StartHere ==", session.Page());
                Assert.Equal(Environments.Sandbox, config.Environment);
                Assert.Equal(Environments.Sandbox, ContainerLocator.Current.Resolve<IAppModel>().Environment);

                LogIn(session);
                Assert.Contains(backend.State.Sessions.Values, s => s.Account?.Phone == "9255550100");
                var screen = Do(session, "tap dashboard_options", "tap Debug");
                Assert.Contains("[Send Push Notification]", screen);
                Assert.DoesNotContain("- Sandbox", screen);
            }
            finally
            {
                (config.EnvironmentUris[Environments.Cp], config.EnvironmentUris[Environments.Sandbox]) = (cp, sandbox);
                config.Environment = config.DefaultEnvironment;
                Environment.SetEnvironmentVariable("QUANOBEX_BACKEND_URL", backend.Url);
            }
        }

        [Fact]
        public void SupportMessageRules()
        {
            var appModel = Fakes.NewAppModel();
            var config = Fake<IConfigService>.Of(("get_SupportEmail", a => "help@x.example"), ("get_SupportPhoneNumber", a => "18000"));
            var system = Fake<ISystemInfoRepository>.Of(("GetAppVersion", a => "2.1"), ("GetBuildNumber", a => ""),
                ("GetOperationSystemName", a => "Android"), ("GetOperationSystemVersion", a => "13"), ("GetPhoneModel", a => " "));
            var service = new UserSupportService(appModel, system, config, Fake<ILoggerService>.Of(),
                Fake<ICrossDeviceInfoRepository>.Of(("GetUniqueDeviceId", a => "phone-1")));
            Assert.Equal(("help@x.example", "18000", "Zenvaria Setup app problem report"),
                (service.GetSupportEmail(), service.GetSupportPhoneNumber(), service.BuildSupportEmailSubject()));

            // Blank values are "-"; the number falls back to the activation's; no LTE block without a status.
            appModel.ActivationInfo.ZenvariaPhoneNumber = "5125550161";
            var body = service.BuildSupportEmailBody(null);
            Assert.StartsWith("Please describe your problem:" + Environment.NewLine + string.Concat(Enumerable.Repeat(Environment.NewLine, 5)), body);
            foreach (var line in new[] { "App v: 2.1 ()", "OS: Android 13", "Phone Model: -", "Activation Code: -", "PhoneId: phone-1", "Zenvaria Phone #: 5125550161", "Product: -" })
                Assert.Contains(line + Environment.NewLine, body);
            Assert.DoesNotContain("LTE Module info", body);

            // TeloAir2 wins over the 4G adapter; the LTE block lists every parameter, blank ones as "-".
            appModel.ExistingAccountPhoneNumber = "9255550100";
            appModel.ActivationInfo.DeviceCode = "39E3882";
            appModel.ActivationInfo.AddFeature(ProductFeaturesEnum.GtcLteAdapter);
            Assert.Contains("Product: 4G Adapter", service.BuildSupportEmailBody(new LteServiceResponse()));
            appModel.ActivationInfo.AddFeature(ProductFeaturesEnum.TeloAir2);
            body = service.BuildSupportEmailBody(new LteServiceResponse
            {
                TimeStamp = 1700000000000,
                Parameters = new System.Collections.Generic.Dictionary<string, string> { ["imei"] = "351792090000290", ["carrier"] = " " }
            });
            foreach (var line in new[] { "Activation Code: 39E3882", "Zenvaria Phone #: 9255550100", "Product: TeloAir2" + Environment.NewLine,
                         "LTE Module info:", $"UTC TimeStamp: {new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc)}", "imei: 351792090000290", "carrier: -" })
                Assert.Contains(line + Environment.NewLine, body);
        }
    }
}
