/*
 * Handles completion of the Remote Config fetch-and-activate started in MainActivity. On success
 * it calls FirebaseService.OnConfigFetchCallback; on failure it logs the task's exception.
 */
using System;
using Zenvaria.Interfaces.Repositories;
using Android.App;
using Android.Gms.Extensions;
using Android.Gms.Tasks;
using Android.Media;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Java.Lang;
using Zenvaria.Interfaces.Services;

namespace QuanoBex.Droid
{
    internal class RemoteFetchCompleteListener : Java.Lang.Object, IOnCompleteListener
    {
        public RemoteFetchCompleteListener(ILoggerService loggerService, IFirebaseService firebaseService)
        {
            LoggerService = loggerService;
            FirebaseService = firebaseService;
        }

        private ILoggerService LoggerService { get; }

        private IFirebaseService FirebaseService { get; }

        public void OnComplete(Task task)
        {
            if (task.IsSuccessful)
            {
                FirebaseService.OnConfigFetchCallback();
            }
            else
            {
                LoggerService.Exception(task.Exception);
            }
            // This line runs after either branch, so a failed fetch leaves both an exception entry
            // and a debug line reading False.
            LoggerService.Debug($"Remote Config Fetched: {task.IsSuccessful}");
        }
    }
}
