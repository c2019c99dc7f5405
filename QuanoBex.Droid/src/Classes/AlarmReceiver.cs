/*
 * Turns a broadcast from a scheduled alarm into a visible local notification. It reads the title,
 * message, category and badge count stored on the intent and hands them to the push notification
 * repository.
 */
namespace QuanoBex.Droid.Classes
{
    using Android.App;
    using Android.Content;
    using Zenvaria.Interfaces.PlatformRepositories;
    using QuanoBex.Droid.PlatformRepositories;

    [BroadcastReceiver]
    public class AlarmReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var category = intent.GetStringExtra("category");
            string message = intent.GetStringExtra("message");
            string title = intent.GetStringExtra("title");
            int badgeCount = intent.GetIntExtra("badgeCount", 0);

            // The static repository may have been set by other code. If it wasn't, a Droid one is
            // created on first use and kept for later alarms.
            if (PushNotificationRepository == null)
            {
                PushNotificationRepository = new PushNotificationRepository_Droid();
            }

            PushNotificationRepository.SendLocalNotification(title, message, category, badgeCount);
        }

        public static IPushNotificationRepository PushNotificationRepository { get; set; }
    }
}
