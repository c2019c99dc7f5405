/*
 * Receives Firebase Cloud Messaging events on Android and hands them to the app's push
 * notification service. Message data is copied into an object-valued dictionary and processed as a
 * foreground payload, and refreshed tokens are passed on with a false flag. Both static services
 * must be assigned before messages arrive, since they are used without null checks apart from the
 * token path.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Firebase.Messaging;
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Services;

namespace QuanoBex.Droid.Classes.Fcm
{
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseMsgService : FirebaseMessagingService
    {
        public static IPushNotificationService PushNotificationService { get; set; }
        public static ILoggerService LoggerService { get; set; }

        public override void OnMessageReceived(RemoteMessage message)
        {
            LoggerService.HandleExceptions(async () =>
            {
                await SendNotification(message.Data);
            });
        }

        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);

            if (PushNotificationService != null)
            {
                PushNotificationService.UpdateTokenAsync(token, false);
            }
            else
            {
                // With no service yet, the update is tried once more after five seconds, on the
                // assumption that the service has been assigned by then.
                LoggerService.HandleExceptions(async () =>
                {
                    await Task.Delay(TimeSpan.FromSeconds(5));

                    await PushNotificationService.UpdateTokenAsync(token, false);
                });
            }
        }

        private async Task SendNotification(System.Collections.Generic.IDictionary<string, string> data)
        {
            try
            {
                // Copying widens the string values to object, the value type the service's payload
                // method takes.
                System.Collections.Generic.Dictionary<string, object> payload = new System.Collections.Generic.Dictionary<string, object>();

                foreach (var dataPiece in data)
                {
                    payload.Add(dataPiece.Key, dataPiece.Value);
                }

                // The state is always reported as Foreground, whatever the app's actual lifecycle
                // state.
                await PushNotificationService.ProcessPushNotificationPayload(payload, AppLifecycleStateEnum.Foreground);
            }
            catch (Exception e)
            {
                // The error is logged here and not rethrown, so it does not reach the caller's
                // HandleExceptions.
                LoggerService.Fatal("PUSH_NOTIFICATION error: process payload failed");
                LoggerService.Exception(e);
            }
        }
    }
}
