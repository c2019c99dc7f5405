/*
 * The UI tests drive sessions against a local backend. They cover push token registration and
 * deletion, pushes arriving in the foreground, in the background and through a new intent, the
 * installation countdown and its alarm, the permission page, the forced-update page and the debug
 * push. The tests below build PushNotificationService over fakes that record each server delete,
 * registration, navigation and alert in one ordered list. From that list they check the
 * installation-notice rule and the queue of failed token deletes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidHost;
using GalriTo.DataStructures.Interfaces;
using Prism.Ioc;
using Xunit;
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.PushService;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.PlatformRepositories.SystemInfo;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.Services.Services;

namespace QuanoBex.Tests
{
    [Collection("AndroidHostBridge")]
    public class PushJobsTests
    {
        const string PostNotifications = "android.permission.POST_NOTIFICATIONS";

        static IAppModel AppModel => ContainerLocator.Current.Resolve<IAppModel>();

        static void NewRoot(HostSession session, string path)
        {
            // The navigation is posted to the host's main thread, and the typed wait then lets it
            // run before the test reads the screen.
            AndroidHostBridge.MainThread.Post(() => ContainerLocator.Current.Resolve<IPrismNavigationRepository>().NavigateToNewRoot(path));
            session.Input("wait 0.3");
        }

        [Fact]
        public void TokenIsRegisteredAfterLoginAndOnResume_LogoutRemovesIt_AFailedDeleteIsRetried()
        {
            using var session = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            // With the push server down, registration during login fails, so nothing is registered
            // yet.
            backend.State.PushServerDown = true;
            AndroidHostBridge.SetPermission(PostNotifications, true);
            session.LogIn();
            var token = AppModel.PushNotificationToken.Token;
            Assert.Empty(backend.State.PushRegistrations);

            backend.State.PushServerDown = false;
            session.Input("pause");
            session.Input("resume");
            // Resuming retries the registration, which is stored under the base's myxid.
            Assert.Single(backend.State.PushRegistrations, r => r.Token == token && r.Name == "00186139E388");

            backend.State.PushServerDown = true;
            session.Input("tap dashboard_options");
            session.Input("tap Log out");
            Assert.Equal("== StartHere ==", session.Page());
            // A delete that fails at logout leaves the token queued.
            Assert.Single(AppModel.ToDeleteQueuePushToken, t => t.Token == token);

            backend.State.PushServerDown = false;
            session.Input("pause");
            // On resume, the queued delete is retried, which empties both the server's
            // registrations and the queue.
            session.Input("resume");
            Assert.Empty(backend.State.PushRegistrations);
            Assert.Empty(AppModel.ToDeleteQueuePushToken);
        }

        [Fact]
        public void PushesInFrontAndFromANotificationTapOpenTheirPages()
        {
            using var session = HostTest.StartLoggedIn(out var backend);
            using var _ = backend;
            session.Input("push category=TestPush");
            // In the foreground, the test push shows an alert rather than a notification.
            Assert.Contains("!! Test push has been received.", session.Screen());
            session.Input("tap Ok");

            // The installation push only opens its page while the notice is scheduled.
            AppModel.UserState.InstallationNotificationScheduled = true;
            session.Input("push category=TeloInstallationComplete");
            Assert.Equal("== PlayVoiceMessage ==", session.Page());

            session.Input("pause");
            // While the app is paused, the push appears as a notification, and tapping it opens
            // the LTE status page.
            session.Input("push category=LteModemStatus title=LTE body=changed");
            Assert.Contains(">> Notification: LTE: changed", session.Screen());
            session.Input("tap LTE");
            Assert.StartsWith("== LteStatus", session.Page());

            // A new intent brings its own payload (not the one the activity was launched with).
            AppModel.UserState.InstallationNotificationScheduled = true;
            var activity = AndroidHostBridge.CurrentActivity;
            // A new intent carries its own extras, and the category here decides which page opens.
            AndroidHostBridge.MainThread.Post(() => activity.PerformNewIntent(new Intent(activity, activity.GetType()).PutExtra("category", "TeloInstallationComplete")));
            session.Input("wait 0.3");
            Assert.Equal("== PlayVoiceMessage ==", session.Page());
        }

        [Fact]
        public void GoToDashboardCountsDownSchedulesTheNoticeAndEndsWithTheVoiceMessage()
        {
            using var session = HostTest.StartLoggedIn(out var backend);
            using var _ = backend;
            var alarms = (AlarmManager)Application.Context.GetSystemService(Context.AlarmService);
            // This checks whether the alarm manager holds an alarm whose intent has the
            // installation category.
            bool Scheduled() => alarms.Alarms.Any(a => a.Operation.Intent.GetStringExtra("category") == "TeloInstallationComplete");
            NewRoot(session, "/NavigationPage/ConfiguringTelo");
            session.Input("tap Select option >>");
            session.Input("wait 1.2");
            // About a second into the 45-minute countdown, the screen shows 44:5x, and the alarm
            // is set.
            Assert.Contains("\n44:5", session.Screen());
            Assert.True(Scheduled());

            // The start is moved to 45 minutes ago less 10 s, so the Dashboard shows between 00:00
            // and 00:10 left.
            AppModel.TeloInstallationTimeStamp = DateTime.UtcNow.AddMinutes(-45).AddSeconds(10);
            NewRoot(session, "/NavigationPage/Dashboard");
            Assert.Matches("\n00:(0\\d|10)", session.Screen());
            session.WaitFor("== PlayVoiceMessage ==");
            // When the countdown ends, the voice-message page opens and the alarm is gone.
            Assert.False(Scheduled());

            session.Input("tap NEXT");
            Assert.Equal("== ConfirmVoiceMessage ==", session.Page());
            session.Input("tap Yes, I heard the message");
            Assert.Equal("== Dashboard: Dashboard ==", session.Page());
        }

        [Fact]
        public void PushPermissionPageOpensOnFirstRunAndFromOptions()
        {
            // With notifications not allowed, the permission page opens before the Dashboard.
            using var session = HostTest.StartLoggedIn(out var backend, pushAllowed: false);
            using var _ = backend;
            Assert.Equal("== PermissionForPushNotifications ==", session.Page());
            session.Input("tap NOT NOW");
            Assert.Equal("== DashboardOptions ==", session.Page());

            session.Input("tap Push Notifications");
            session.Input("tap YES, KEEP ME UPDATED");
            session.Input("tap Allow");
            Assert.Equal("== Dashboard: Dashboard ==", session.Page());
        }

        [Fact]
        public void RemoteMinimumBuildAboveThisBuildOpensUpdateAppWhichOnlyLeadsToTheStore()
        {
            // A remote minimum build one above this build forces the update page, and back does
            // not leave it.
            AndroidHostBridge.RemoteConfig["SupportAndroidMinimumBuildNumber"] = (AndroidHostBridge.VersionCode + 1).ToString();
            try
            {
                using var session = HostTest.Start();
                Assert.Equal("== UpdateApp ==", session.Page());
                session.Input("back");
                Assert.Equal("== UpdateApp ==", session.Page());
                session.Input("tap UPDATE");
                Assert.True(session.Ended);
                Assert.Contains("Opened: market://details/?id=com.zenvaria.quanobex", AndroidHostBridge.ShownTexts);
            }
            finally { AndroidHostBridge.RemoteConfig.Clear(); }
        }

        [Fact]
        public void DebugMenuSendPushReachesThePushServerAndThePhone()
        {
            using var session = HostTest.StartLoggedIn(out var backend);
            using var _ = backend;
            session.Input("tap dashboard_options");
            session.Input("tap Debug");
            session.Input("tap Send Push Notification");
            var sent = Assert.Single(backend.State.SentPushes);
            // The backend records one push with the base's myxid, the test category and the bundle
            // id.
            Assert.Equal("00186139E388/TestPush/com.zenvaria.quanobex", $"{sent["name"]}/{sent["type"]}/{sent["app_name"]}");
            session.Input("wait 1.5");  // the Firebase stand-in fetches it from the push service
            Assert.Contains("!! Test push has been received.", session.Screen());
        }

        // PushNotificationService rules, over fakes.
        static (PushNotificationService Service, IAppModel AppModel, List<string> Calls) NewPushService(Func<bool> pushServerUp = null)
        {
            var calls = new List<string>();
            var appModel = Fakes.NewAppModel();
            // The web API base address is built from the environment name, so each recorded delete
            // shows which environment it targeted.
            var config = Fake<IConfigService>.Of(("get_Environment", a => Environments.Cp), ("get_TestPushCategory", a => "TestPush"),
                ("get_AppBundleId", a => "app"), ("GetWebApiBaseUri", a => $"http://{a[0]}/"));
            // Deletes succeed only when pushServerUp returns true; with no delegate, every delete
            // fails.
            DeleteTokenResponse Answer() => new DeleteTokenResponse { Status = pushServerUp?.Invoke() == true ? "success" : "error" };
            var server = Fake<IPushServerRepository>.Of(
                ("DeleteTokenAsync", a => { calls.Add($"delete {((DeleteToken)a[0]).Token} at {(a.Length > 1 ? a[1] : "current")}"); return Task.FromResult(Answer()); }),
                ("RegisterTokenAsync", a => { calls.Add($"register {((RegisterToken)a[0]).Token}"); return Task.FromResult(new RegisterTokenResponse { Status = "success" }); }));
            var service = new PushNotificationService(Fake<ISystemInfoRepository>.Of(), server, config, appModel, Fake<ILoggerService>.Of(),
                Fake<IPrismNavigationRepository>.Of(("NavigateToNewRoot", a => { calls.Add("open " + a[0]); return Task.CompletedTask; })),
                Fake<ICslRepository>.Of(), Fake<IBuildInfoRepository>.Of(),
                Fake<IUserDialogRepository>.Of(("AlertAsync", a => { calls.Add("alert " + a[0]); return Task.CompletedTask; })));
            return (service, appModel, calls);
        }

        /// <summary>The installation notice opens its page only while it is scheduled, and only once.</summary>
        [Fact]
        public async Task InstallationNoticeOpensOnlyWhileScheduledAndOnce()
        {
            var (service, appModel, calls) = NewPushService();
            var telo = new Dictionary<string, object> { ["category"] = "TeloInstallationComplete" };
            // The first call is ignored because nothing is scheduled. Of the next two, only one
            // opens the page.
            await service.ProcessPushNotificationPayload(telo, AppLifecycleStateEnum.Background);
            appModel.UserState.InstallationNotificationScheduled = true;
            await service.ProcessPushNotificationPayload(telo, AppLifecycleStateEnum.Background);
            await service.ProcessPushNotificationPayload(telo, AppLifecycleStateEnum.Foreground);
            Assert.Equal(new[] { "open /NavigationPage/Dashboard/PlayVoiceMessage" }, calls);
        }

        [Fact]
        public async Task DeletesGoToTheTokensOwnEnvironmentAndFailedOnesAreQueuedUntilRetried()
        {
            var up = false;
            var (service, appModel, calls) = NewPushService(() => up);
            appModel.ExistingAccountPhoneNumber = "9255550100";
            appModel.ExistingAccountPassword = "pw";
            appModel.ActivationInfo.DeviceCode = "39E3885";
            appModel.PushNotificationToken.Token = "old";
            // The stored token belongs to Sandbox, while the config reports Cp.
            appModel.PushNotificationToken.DeploymentEnvironment = Environments.Sandbox;

            await service.RegisterPushTokenAsync();
            await service.UpdateTokenAsync("new");
            // Each failed delete is still followed by a registration: the old token's delete goes
            // to Sandbox first, then to Cp before the new token.
            Assert.Equal(new[] { "delete old at http://Sandbox/", "register old", "delete old at http://Cp/", "register new" }, calls);
            Assert.Equal(new[] { "old Sandbox", "old Cp" }, appModel.ToDeleteQueuePushToken.Select(t => $"{t.Token} {t.DeploymentEnvironment}"));

            calls.Clear();
            // While the server is down, each queued delete is tried once and the call reports
            // false.
            Assert.False(await service.CheckAndClearQueueAsync());
            up = true;
            Assert.True(await service.CheckAndClearQueueAsync());
            // Once the server is up, both deletes succeed and the queue empties.
            Assert.Equal(new[] { "delete old at http://Sandbox/", "delete old at http://Cp/", "delete old at http://Sandbox/", "delete old at http://Cp/" }, calls);
            Assert.Empty(appModel.ToDeleteQueuePushToken);
        }
    }
}
