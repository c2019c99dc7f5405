/*
 * Receives the completion of the FCM registration-token request started in MainActivity and writes
 * a debug line saying whether it succeeded; the token value itself is not read here.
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

namespace QuanoBex.Droid
{
    internal class FirebaseMessagingCompleteListener : Java.Lang.Object, IOnCompleteListener
    {
        public FirebaseMessagingCompleteListener(ILoggerService loggerService)
        {
            LoggerService = loggerService;
        }

        private ILoggerService LoggerService { get; }
        
        public void OnComplete(Task task)
        {
            // A failed task logs and returns early, so the success message appears only when the
            // token request completed successfully.
            if (!task.IsSuccessful)
            {
                LoggerService.Debug("Fetching FCM registration token failed");
                return;
            }
            LoggerService.Debug("FCM registration token received");
        }
    }
}
