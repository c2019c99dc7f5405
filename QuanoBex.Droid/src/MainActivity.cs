/*
 * Hosts the Xamarin.Forms app on Android. OnCreate initializes the UI plugins, builds the App,
 * resolves services from its container and hooks crash handlers. It then starts the Firebase token
 * and remote-config requests. Push payloads arrive as intent extras and pass through OnNewIntent,
 * which OnCreate also calls with the launching intent when Play Services is available, so a cold
 * start from a notification is handled too. Lifecycle callbacks log start, stop and low memory
 * through the CSL repository, and OnResume re-sends the push token when needed and processes the
 * notification queue.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using AndroidX.Core.View;
using Java.Lang;
using Rg.Plugins.Popup;
using Acr.UserDialogs;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using QuanoBex.Droid.Classes.Fcm;
using Prism.Ioc;
using AndroidX.Core.Content;
using Android.Util;
using Firebase.Messaging;
using Xamarin.Forms;
using Firebase;
using ZXing.Net.Mobile.Android;
using Firebase.RemoteConfig;
using Plugin.VersionTracking;
using Shiny;
using Application = Android.App.Application;
using Activity = Android.App.Activity;
using Android.Hardware;
using GalriTo.DataStructures.Interfaces;

namespace QuanoBex.Droid
{
    [Activity(Label = "QuanoBex", Icon = "@mipmap/ic_launcher", RoundIcon = "@mipmap/ic_launcher_round",
         ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
         Exported = true, ScreenOrientation = ScreenOrientation.UserPortrait)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        public override void OnLowMemory()
        {
            // The low-memory event is logged before the base class handles it.
            CslRepository.LogSystemLowMemory();
            base.OnLowMemory();
        }

        protected override void OnCreate(Bundle bundle)
        {
            // Both layout resources are assigned before base.OnCreate so the Forms AppCompat base
            // can use them when it builds its tab bar and toolbar.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);
            
            AndroidExtensions.ShinyOnCreate(this);
            
            Popup.Init(this);

            // Flags have to be set before Forms.Init, or the experimental CarouselView stays
            // disabled.
            Forms.SetFlags("CarouselView_Experimental");
            Forms.Init(this, bundle);
            
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this, bundle);

            UserDialogs.Init(this);

            // The ZXing scanner platform is initialized only when the device reports at least one
            // camera. A device with none is flagged through AppModel at the end of OnCreate.
            if (Android.Hardware.Camera.NumberOfCameras > 0)
            {
                ZXing.Net.Mobile.Forms.Android.Platform.Init();
            }

            // The App's container supplies every service below, so all resolution has to follow
            // this line.
            var app = new App(new AndroidInitializer());
            
            ConfigService = app.Container.Resolve<IConfigService>();
            LoggerService = app.Container.Resolve<ILoggerService>();
            AppVersionService = app.Container.Resolve<IAppVersionService>();
            CslRepository = app.Container.Resolve<ICslRepository>();
            PushNotificationService = app.Container.Resolve<IPushNotificationService>();
            PushNotificationRepository = app.Container.Resolve<IPushNotificationRepository>();
            FirebaseService = app.Container.Resolve<IFirebaseService>();
            // FirebaseMsgService gets its services through static properties, set here before
            // LoadApplication and the Firebase requests start.
            FirebaseMsgService.PushNotificationService = PushNotificationService;
            FirebaseMsgService.LoggerService = LoggerService;
            AppModel = app.Container.Resolve<IAppModel>();

            // All three crash sources are forwarded to LoggerService.FatalException. Because these
            // are static events, OnDestroy removes the same handlers.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;
            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironmentOnUnhandledExceptionRaiser;

            LoadApplication(app);

            // All Firebase steps share one try block. An exception from InitializeApp or the token
            // request therefore also skips the remote-config fetch and is logged as a
            // remote-config failure.
            try
            {
                FirebaseApp.InitializeApp(this);
                // When Play Services is unavailable, the launching intent's payload is not
                // processed and no token is requested. IsPlayServicesAvailable may also finish the
                // activity.
                if (IsPlayServicesAvailable())
                {
                    // Passing the activity's own Intent makes OnNewIntent treat the payload as a
                    // launch from the notification.
                    OnNewIntent(Intent);
                    // The listener only logs the outcome. It is registered with this activity, so
                    // its lifetime is tied to the activity.
                    FirebaseMessaging.Instance.GetToken().AddOnCompleteListener(this, new FirebaseMessagingCompleteListener(LoggerService));
                }

                //Remote config
                FirebaseRemoteConfig firebaseRemoteConfig = FirebaseRemoteConfig.Instance;
                // In debug mode a minimum fetch interval of 0 lets each launch fetch fresh values
                // instead of reusing cached ones.
                if (ConfigService.IsDebugMode)
                {
                    FirebaseRemoteConfigSettings settings = new FirebaseRemoteConfigSettings.Builder()
                        .SetMinimumFetchIntervalInSeconds(0)
                        .Build();
                    firebaseRemoteConfig.SetConfigSettingsAsync(settings);
                }
                // On success the listener calls FirebaseService.OnConfigFetchCallback; on failure
                // it logs the task exception.
                RemoteFetchCompleteListener listener = new RemoteFetchCompleteListener(LoggerService, FirebaseService);
                firebaseRemoteConfig.FetchAndActivate().AddOnCompleteListener(listener);
            }
            catch (System.Exception e)
            {
                LoggerService.Fatal("Firebase error: remote config fetching failed");
                LoggerService.Exception(e);
            }

            
            // Records the current app version with the version-tracking plugin on each creation of
            // this activity.
            CrossVersionTracking.Current.Track();
            
            // The flag is only ever set to true here; with one or more cameras it is left as it
            // is.
            if (Camera.NumberOfCameras == 0)
            {
                AppModel.HasNoCamera = true;
            }
        }

        private void AndroidEnvironmentOnUnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
        {
            LoggerService.FatalException(e.Exception);   
        }

        private void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            LoggerService.FatalException(e.Exception);
        }

        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object, so a thrown value that is not a System.Exception
            // is not logged.
            if (e.ExceptionObject is System.Exception exception)
            {
                LoggerService.FatalException(exception);
            }
        }

        public override void OnBackPressed()
        {
            // While the UpdateApp page is shown, back presses are swallowed, so that page cannot
            // be left with the back button.
            if (AppModel.CurrentPage != Zenvaria.DataStructures.Enums.AppPages.UpdateApp)
            {
                base.OnBackPressed();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            
            // The token is re-sent only when the service reports that registration is needed.
            // Neither call is awaited, so both run while resuming continues.
            if (PushNotificationService.HasToRegisterPushToken())
            {
                PushNotificationService.UpdateTokenAsync(AppModel.PushNotificationToken.Token);
            }
            
            PushNotificationService.CheckAndClearQueueAsync();
        }

        public bool IsPlayServicesAvailable()
        {
            // Returns true only for ConnectionResult.Success. A user-resolvable error is just
            // logged, while any other error also finishes the activity; both cases return false.
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    LoggerService.ToCrashlytics(GoogleApiAvailability.Instance.GetErrorString(resultCode));
                }
                else
                {
                    LoggerService.ToCrashlytics("This device doesn't support Firebase Cloud Messaging.");
                    Finish();
                }
                return false;
            }
            LoggerService.ToCrashlytics("Google Play Services is available.");
            return true;
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            // Shiny receives the intent before the payload is parsed.
            AndroidExtensions.ShinyOnNewIntent(this, intent);

            // Reads the intent given (a new one keeps its own payload); from OnCreate it is the
            // activity's Intent.
            if (intent.Extras != null)
            {
                try
                {
                    // Extras are copied into .NET values, and only Long, String and Integer values
                    // are kept. For example, extras {"id": Integer 5, "flag": Boolean true} become
                    // the payload {"id": 5}. KeySet keys are unique, so Add cannot hit a
                    // duplicate.
                    var payload = new Dictionary<string, object>();
                    foreach (var key in intent.Extras.KeySet())
                    {
                        var value = intent.Extras.Get(key);
                        switch (value)
                        {
                            case Java.Lang.Long l:
                                payload.Add(key, Convert.ToInt64(l));
                                break;
                            case Java.Lang.String s:
                                payload.Add(key, Convert.ToString(s));
                                break;
                            case Java.Lang.Integer i:
                                payload.Add(key, Convert.ToInt32(i));
                                break;
                        }
                    }

                    // The launching intent (from OnCreate) means the app was launched from the
                    // notification; a new intent means it was opened while in the background.
                    var state = intent == Intent ? Zenvaria.DataStructures.Enums.AppLifecycleStateEnum.Launched : Zenvaria.DataStructures.Enums.AppLifecycleStateEnum.Background;
                    // Processing is passed as an async delegate to LoggerService.HandleExceptions
                    // and is not awaited. The surrounding catch therefore covers building the
                    // payload, not the processing itself.
                    LoggerService.HandleExceptions(async () =>
                        await PushNotificationService.ProcessPushNotificationPayload(payload,
                            state));

                }
                catch (System.Exception e)
                {
                    LoggerService.Fatal("PUSH_NOTIFICATION error: process payload failed");
                    LoggerService.Exception(e);
                }
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Paired with OnStop, so each visible period of the activity is logged as a start and
            // a stop.
            CslRepository.LogSystemAppStart();
        }

        protected override void OnStop()
        {
            base.OnStop();
            
            CslRepository.LogSystemAppStop();
        }

        protected override void OnDestroy()
        {
            // The crash handlers subscribed in OnCreate are static events, so a recreated activity
            // would otherwise add another set and keep this one alive.
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomainOnUnhandledException;
            TaskScheduler.UnobservedTaskException -= TaskSchedulerOnUnobservedTaskException;
            AndroidEnvironment.UnhandledExceptionRaiser -= AndroidEnvironmentOnUnhandledExceptionRaiser;

            base.OnDestroy();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Activity results go to the base class first, then to Shiny.
            AndroidExtensions.ShinyOnActivityResult(this, requestCode, resultCode, data);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Each permission result is passed in turn to PermissionsHandler, Xamarin.Essentials,
            // Shiny and finally the base class, so each of them sees every result.
            PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            
            AndroidExtensions.ShinyOnRequestPermissionsResult(this, requestCode, permissions, grantResults);
            
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// These are filled once in OnCreate from the App's container, and the other callbacks read
        /// them from there.
        /// </summary>
        private IConfigService ConfigService { get; set; }
        private ILoggerService LoggerService { get; set; }
        private IAppVersionService AppVersionService { get; set; }
        private IPushNotificationService PushNotificationService { get; set; }
        private ICslRepository CslRepository { get; set; }
        private IPushNotificationRepository PushNotificationRepository { get; set; }
        private IAppModel AppModel { get; set; }
        private IFirebaseService FirebaseService { get; set; }
    }
}
