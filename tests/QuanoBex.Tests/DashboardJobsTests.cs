using System;
using System.Linq;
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
        /// <summary>Logs in and leaves the push permission page the Dashboard opens on first run ("not now", back).</summary>
        static void ToDashboard(HostSession session, string phone = "9255550100", string password = "quano-pass-1")
        {
            session.LogIn(phone, password);
            Assert.Equal("== PermissionForPushNotifications ==", session.Page());
            session.Type("tap NOT NOW", "back");
            Assert.Equal("== Dashboard: Dashboard ==", session.Page());
        }

        /// <summary>
        /// The view model of the navigation stack's top page; the cast fails if MainPage is not a
        /// NavigationPage.
        /// </summary>
        static object ViewModel() => ((Xamarin.Forms.NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage.BindingContext;

        [Fact]
        public void DashboardShowsAndSharesTheNumberAndOpensStoreFaqAndStatusLights()
        {
            using var session = HostTest.StartWithBackend(out var backend);
            // Declared after the session, so the backend is disposed before it.
            using var _ = backend;
            ToDashboard(session);
            var screen = session.Screen();
            // The number is shown grouped 3-3-4.
            Assert.Contains("925 555 0100", screen);
            Assert.Contains("[ACTIVATE 4G ADAPTER]", screen);
            Assert.Contains("[4G ADAPTER STATUS]", screen);
            Assert.Contains(">> Share: My new phone number: 925 555 0100", session.Type("tap SHARE PHONE NUMBER"));

            // The store link carries the access token.
            Assert.Contains($"WebView: {backend.Url}/market?access_token=", session.Type("tap BROWSE OUR STORE"));
            Assert.Equal("== ZenvariaMarket ==", session.Page());
            Assert.Contains($"WebView: {backend.Url}/pages/user-guide", session.Type("back", "tap FAQ FOR QUANOBEX APP"));
            Assert.Equal("== OpenWebPage ==", session.Page());
            Assert.Contains("Base Station Status Light", session.Type("back", "tap GUIDE TO STATUS LIGHTS"));
            Assert.Equal("== GuideToStatusLights ==", session.Page());
        }

        [Fact]
        public void CanadianCustomersSeeNoLteButtons()
        {
            using var first = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            ToDashboard(first);
            // The device's country is known from its activation on this phone.
            ContainerLocator.Current.Resolve<IAppModel>().ActivationInfo.DeviceInfo.PartnerId = "ZENVARIA_VIP_ca";
            using var session = first.Restart();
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
            var screen = session.Type("tap HELP");
            Assert.Equal("== UserGuide ==", session.Page());
            // Logged out, the guide offers no account deletion.
            Assert.DoesNotContain("Delete Account", screen);
            Assert.Contains("v1.0 (1)", screen);
            session.Type("tap Guide to status light");
            Assert.Equal("== GuideToStatusLights ==", session.Page());
            Assert.Contains($"WebView: {backend.Url}/pages/user-guide", session.Type("back", "tap FAQ"));
            // A link to another site opens in the browser; the app's own legal pages stay in the web view.
            Assert.Contains(">> Opened: https://www.provider.example/911", session.Type("link https://www.provider.example/911"));
            Assert.Contains($"WebView: {backend.Url}/pages/privacy/us", session.Type($"link {backend.Url}/pages/privacy/us"));

            screen = session.Type("back", "tap Email customer service");
            Assert.Contains(">> E-mail to support@zenvaria.example: Zenvaria Setup app problem report", screen);
            // "-" stands for no activation code.
            Assert.Contains("Activation Code: -", screen);
            Assert.DoesNotContain("LTE Module info", screen);
            Assert.Contains(">> Dialer: 18005550100", session.Type("tap Call customer support"));

            Assert.Contains($"WebView: {backend.Url}/market?access_token=",
                session.Type("back", "tap ACTIVATE A NEW ZENVARIA DEVICE", "tap BROWSE WHAT ZENVARIA HAS TO OFFER"));
        }

        [Fact]
        public void HelpWhenLoggedInMailsTheLteStatusDeletesTheAccountAndTellsWhenThePhoneCannot()
        {
            using var session = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            ToDashboard(session, "3035550150", "quano-pass-2");
            var screen = session.Type("tap dashboard_options", "tap Help", "tap Email customer service");
            Assert.Contains("Zenvaria Phone #: 3035550150", screen);
            Assert.Contains("LTE Module info:", screen);
            Assert.Contains("imei: 351792090000290", screen);
            Assert.Contains($">> Browser: {backend.Url}/pages/account-delete", session.Type("tap Delete Account"));
            session.Type("type Phone number 3035550150", "type Password quano-pass-2", "tap Delete my account", "wait 0.5", "back");
            // Deletion removes both the account and every session that belonged to it.
            Assert.Null(backend.State.AccountByPhone("3035550150"));
            Assert.DoesNotContain(backend.State.Sessions.Values, s => s.Account?.Phone == "3035550150");
            try
            {
                // PhoneApps.Missing is static. finally resets it, or later tests would find no
                // mail, dialer or browser.
                PhoneApps.Missing = "email,dialer,browser";
                Assert.Contains("!! Email client not found", session.Type("tap Email customer service"));
                Assert.Contains("!! Can't dial the phone number", session.Type("tap OK", "tap Call customer support"));
                Assert.Contains("!! Can't delete the account", session.Type("tap OK", "tap Delete Account"));
            }
            finally { PhoneApps.Missing = ""; }
            session.Type("tap OK", "back", "tap Log out", "wait 1");
            // The login fails because the account was deleted.
            Assert.Contains("don't recognize", session.LogIn("3035550150", "quano-pass-2"));  // the deleted account
        }

        [Fact]
        public void ScanHelpPagesOpenTheUserGuide()
        {
            using var session = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            session.Type("tap ACTIVATE A NEW ZENVARIA DEVICE", "tap Start activation >>", "tap I HAVE THIS", "tap I AM NEAR TELO", "tap NEED HELP FINDING QR CODE?");
            Assert.Equal("== ScanQrCodeHelp ==", session.Page());
            session.Type("tap HELP");
            Assert.Equal("== UserGuide ==", session.Page());

            // Six backs return to the start page before logging in.
            session.Type("back", "back", "back", "back", "back", "back");
            ToDashboard(session, "3035550150", "quano-pass-2");
            session.Type("tap ACTIVATE 4G ADAPTER", "tap YES, GRANT ACCESS TO THE CAMERA", "tap Allow", "tap NEED HELP FINDING QR CODE?");
            Assert.Equal("== ScanLteQrCodeHelp ==", session.Page());
            session.Type("tap HELP");
            Assert.Equal("== UserGuide ==", session.Page());
        }

        [Fact]
        public void OptionsOpenHelpReadOnlyTermsPrivacyAndNotifications()
        {
            using var session = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            ToDashboard(session);
            var screen = session.Type("tap dashboard_options");
            Assert.Equal("== DashboardOptions ==", session.Page());
            Assert.Contains("- Debug", screen);
            Assert.Contains("v1.0 (1)", screen);
            session.Type("tap Help");
            Assert.Equal("== UserGuide ==", session.Page());

            screen = session.Type("back", "tap Terms of service");
            Assert.Contains($"WebView: {backend.Url}/pages/terms/us", screen);
            var terms = (TermsAndConditionsViewModel)ViewModel();
            Assert.True(terms.ReadOnlyMode && terms.AgreedToTermsAndConditions && terms.AcceptedLimitationsOf911);
            // Read-only mode shows both agreements ticked: one checkmark each.
            Assert.Equal(2, screen.Split('\n').Count(l => l == "[checkmark]"));

            Assert.Contains($"WebView: {backend.Url}/pages/privacy/us", session.Type("back", "tap Privacy policy"));
            session.Type("back", "tap Push Notifications", "tap YES, KEEP ME UPDATED", "tap Allow");
            Assert.True(AndroidHostBridge.IsPermissionGranted(Android.Manifest.Permission.PostNotifications));
            Assert.Equal("== Dashboard: Dashboard ==", session.Page());
        }

        [Fact]
        public void DebugMenuOpensByDoubleTapTogglesTlsSendsRecordsAndShowsUserData()
        {
            using var session = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            // A single tap does nothing; only a double tap opens the menu.
            Assert.Contains("Nothing to tap", session.Type("tap oomalogo.png"));
            session.Type("doubletap oomalogo.png");
            Assert.Equal("== DebugMenu: Debug menu ==", session.Page());

            session.Type("tap Use TLS (HTTPS) Mode");
            Assert.True(ContainerLocator.Current.Resolve<IConfigService>().UseTlsMode);
            // Counted first so only uploads from the tap are compared.
            var uploads = backend.State.Uploads.Count;
            Assert.Contains("[Done!]", session.Type("tap Send CSL logs", "wait 0.5"));
            Assert.True(backend.State.Uploads.Count > uploads);

            uploads = backend.State.Uploads.Count;
            var data = session.Type("tap View Debug Data", "tap Allow");
            foreach (var part in new[] { "# No product features are assigned.", "# Camera perm. is granted:", "# Active Environment: Cp", "# Device name:",
                         "# No push tokens to delete", "# TeloAir2 BLE is connected:", "# LTE data is unavailable", "# Firebase options:" })
                Assert.Contains(part, data);

            // Going to the background writes its record, then sends what the app has logged since the last upload.
            session.Type("pause");
            // Reads under a lock on the state, since uploads can arrive while the test reads.
            string Sent() { lock (backend.State) return string.Concat(backend.State.Uploads.Skip(uploads).Select(u => u.Body)); }
            // Up to 50 waits of 0.2 s, about 10 s, for the background record to arrive.
            for (var i = 0; i < 50 && !Sent().Contains("\"app_bg\""); i++)
                session.Type("wait 0.2");
            // The tap recorded earlier is sent in the same upload that going to the background
            // triggers.
            Assert.Contains("\"control\":\"View Debug Data\"", Sent());
        }

        [Fact]
        public void ProducedCrashIsLoggedAndReportedOnTheNextStart()
        {
            using var session = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            Assert.Contains("The app crashed", session.Type("doubletap oomalogo.png", "tap Produce Crash"));
            Assert.True(session.Ended);
            using var next = session.Restart();
            // Gives the crash report 5.5 s after the start to be uploaded.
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
            // Saved so finally can restore them; the test changes these entries in place.
            var (cp, sandbox) = (config.EnvironmentUris[Environments.Cp], config.EnvironmentUris[Environments.Sandbox]);
            try
            {
                // Cleared for this test and set back to backend.Url in finally.
                Environment.SetEnvironmentVariable("QUANOBEX_BACKEND_URL", null);
                // Cp points at port 9 on loopback, where nothing is expected to answer. Only after
                // the switch do calls reach the test backend.
                config.EnvironmentUris[Environments.Cp] = new ConfigService.BaseUris { WebApiBaseUri = "http://127.0.0.1:9/", AuthApiBaseUri = "http://127.0.0.1:9/" };
                config.EnvironmentUris[Environments.Sandbox] = new ConfigService.BaseUris { WebApiBaseUri = backend.Url + "/", AuthApiBaseUri = backend.Url + "/" };
                session.Type("doubletap oomalogo.png", "tap Sandbox");
                Assert.Equal("== StartHere ==", session.Page());
                Assert.Equal(Environments.Sandbox, config.Environment);
                Assert.Equal(Environments.Sandbox, ContainerLocator.Current.Resolve<IAppModel>().Environment);

                ToDashboard(session);
                // The login reached the test backend, so backend calls go to Sandbox after the
                // switch.
                Assert.Contains(backend.State.Sessions.Values, s => s.Account?.Phone == "9255550100");
                var screen = session.Type("tap dashboard_options", "tap Debug");
                Assert.Contains("[Send Push Notification]", screen);
                // Logged in, the environment list is hidden.
                Assert.DoesNotContain("- Sandbox", screen);
            }
            finally
            {
                (config.EnvironmentUris[Environments.Cp], config.EnvironmentUris[Environments.Sandbox]) = (cp, sandbox);
                // Restored, or later tests would run against Sandbox.
                config.Environment = config.DefaultEnvironment;
                Environment.SetEnvironmentVariable("QUANOBEX_BACKEND_URL", backend.Url);
            }
        }

        [Fact]
        public void SupportMessageNamesTheTeloAir2OverTheAdapter()
        {
            var appModel = Fakes.NewAppModel();
            var service = new UserSupportService(appModel, Fake<ISystemInfoRepository>.Of(), Fake<IConfigService>.Of(), Fake<ILoggerService>.Of(),
                Fake<ICrossDeviceInfoRepository>.Of());
            appModel.ActivationInfo.AddFeature(ProductFeaturesEnum.GtcLteAdapter);
            Assert.Contains("Product: 4G Adapter" + Environment.NewLine, service.BuildSupportEmailBody(new LteServiceResponse()));
            // With both features present, the message names TeloAir2 over the adapter.
            appModel.ActivationInfo.AddFeature(ProductFeaturesEnum.TeloAir2);
            Assert.Contains("Product: TeloAir2" + Environment.NewLine, service.BuildSupportEmailBody(new LteServiceResponse()));
        }
    }
}
