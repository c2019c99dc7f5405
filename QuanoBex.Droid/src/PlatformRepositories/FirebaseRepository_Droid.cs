using Android.App;
using Android.Gms.Common.Apis;
using Android.OS;
using Firebase;
using Firebase.Analytics;
using Firebase.RemoteConfig;
using Java.Interop;
using Zenvaria.DataStructures.Models;
using Zenvaria.Interfaces.PlatformRepositories;
using Plugin.CurrentActivity;
using System;
using System.Text;

namespace QuanoBex.Droid.PlatformRepositories
{
    public class FirebaseRepository_Droid : IFirebaseRepository
    {
        /// <summary>
        /// The instance is fetched from the current activity on every access, so a current activity
        /// must exist when it is used.
        /// </summary>
        FirebaseAnalytics _firebaseAnalytics => FirebaseAnalytics.GetInstance(CrossCurrentActivity.Current.Activity);

        /// <summary>
        /// An empty Remote Config string is treated the same as a missing key and returns null.
        /// </summary>
        public string GetStringValue(string key)
        {
            var value = FirebaseRemoteConfig.Instance.GetString(key);
            if (string.IsNullOrEmpty(value))
                return null;

            return value;
        }

        /// <summary>
        /// Sets the user identifier across Firebase logs
        /// </summary>
        /// <param name="userId"></param>
        public void SetUserId(string userId)
        {
            _firebaseAnalytics.SetUserId(userId);
        }

        /// <summary>
        /// Logs an event in Firebase
        /// </summary>
        /// <param name="name">The name of the event being logged</param>
        /// <param name="info">A description of the event</param>
        public void LogEvent(string name, string info)
        {
            var bundle = new Bundle();
            // An empty info value is left out of the event bundle.
            if (!string.IsNullOrEmpty(info))
            {
                bundle.PutString("info", info);
            }
            _firebaseAnalytics.LogEvent(name, bundle);
        }

        /// <summary>
        /// Sets a user property in Firebase
        /// </summary>
        /// <param name="name">The name of the user property being tracked</param>
        /// <param name="value">The value of the user property to be tracked</param>
        public void SetUserProperty(string name, string value)
        {
            _firebaseAnalytics.SetUserProperty(name, value);
        }

        /// <summary>
        /// Logs a Firebase event to track the current screen
        /// </summary>
        /// <param name="screenName">The name of the current screen</param>
        public void SetCurrentScreen(string screenName)
        {
            var bundle = new Bundle();
            if (!string.IsNullOrEmpty(screenName))
            {
                bundle.PutString("screen_name", screenName);
            }
            // Logs a manual "screen_view" event. With no screen name, the event is sent with an
            // empty bundle.
            _firebaseAnalytics.LogEvent("screen_view", bundle);
        }

        public FirebaseOption GetFirebaseOptions()
        {
            return new FirebaseOption
            {
                ApiKey = FirebaseApp.Instance.Options.ApiKey,
                ProjectId = FirebaseApp.Instance.Options.ProjectId,
                StorageBucket= FirebaseApp.Instance.Options.StorageBucket,
                GoogleAppId = FirebaseApp.Instance.Options.ApplicationId,
                GcmSenderId = FirebaseApp.Instance.Options.GcmSenderId,
                DatabaseUrl= FirebaseApp.Instance.Options.DatabaseUrl
            };
        }
    }
}
