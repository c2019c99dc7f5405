/*
 * Shows local notifications immediately or schedules them for later, and removes them. An
 * immediate notification is built on a single channel and posted under a fixed id, so it replaces
 * whatever this class posted last. A scheduled one is stored as an alarm broadcast to
 * AlarmReceiver, which later asks the repository to show it. SetBadgeCount and ClearBadgeCount use
 * the same id. Both posting paths first make sure the channel exists.
 */
using System;
using Android.Content;
using Android.OS;
using Android.App;
using QuanoBex.Droid.Classes;
using Xamarin.Essentials;
using Zenvaria.Interfaces.PlatformRepositories;
using AndroidX.Core.App;
using Android.Graphics;
using Java.Lang;

namespace QuanoBex.Droid.PlatformRepositories
{
    public class PushNotificationRepository_Droid : IPushNotificationRepository
    {
        /// <summary>
        /// Shared by SendLocalNotification, SetBadgeCount and ClearBadgeCount. Each posting
        /// therefore replaces the last, and ClearBadgeCount removes whichever one is showing.
        /// </summary>
        const int NOTIFICATION_ID = 1;
        const string CHANNEL_ID = "default_channel";
        const string CATEGORY = "category";
        /// <summary>
        /// The icon is the generated id of the notification_icon drawable, so it follows the built
        /// resources.
        /// </summary>
        const int NOTIFICATION_ICON = Resource.Drawable.notification_icon;

        /// <summary>
        /// Request code for the alarm broadcast. Scheduling and cancelling build matching
        /// PendingIntents with this code, so only one alarm is pending at a time. Scheduling again
        /// replaces the earlier alarm's extras and time.
        /// </summary>
        const int ALARM_ID = 1;
        /// <summary>
        /// Request code for the tap action that opens MainActivity.
        /// </summary>
        const int REQUEST_ID = 0;
        public void SendLocalNotification(string title, string body, string category, DateTime? when = null, int badgeCount = 0)
        {
            CreateNotificationChannel();

            if (when.HasValue)
            {
                Intent intent = new Intent(Android.App.Application.Context, typeof(AlarmReceiver));
                intent.PutExtra("title", title);
                intent.PutExtra("message", body);
                intent.PutExtra("badgeCount", badgeCount);
                intent.PutExtra(CATEGORY, category);

                PendingIntent pendingIntent = null;
                // Android 12 (S) and later require every PendingIntent to state its mutability, so
                // the Mutable flag is added only on those versions.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.S)
                {
                    pendingIntent = PendingIntent.GetBroadcast(Android.App.Application.Context, ALARM_ID, intent, PendingIntentFlags.Mutable | PendingIntentFlags.UpdateCurrent);
                }
                else
                {
                    pendingIntent = PendingIntent.GetBroadcast(Android.App.Application.Context, ALARM_ID, intent, PendingIntentFlags.UpdateCurrent);
                }

                AlarmManager alarmManager = (AlarmManager)Android.App.Application.Context.GetSystemService(Context.AlarmService);
                // The delay is measured against the .NET clock and added to the Java clock. For a
                // time 10 minutes ahead, 600000 ms is added. A time in the past gives a negative
                // delay, and the alarm fires at once.
                var triggerTime = when.Value - DateTime.Now;
                // RtcWakeup works in wall-clock time and wakes the device if it is asleep.
                alarmManager.Set(AlarmType.RtcWakeup, JavaSystem.CurrentTimeMillis() + (long)triggerTime.TotalMilliseconds, pendingIntent);
            }
            else
            {
                var notificationIntent = new Intent(Android.App.Application.Context, typeof(MainActivity));
                // ClearTop brings an existing MainActivity forward and closes activities above it,
                // instead of stacking another copy. The category goes along as an extra.
                notificationIntent.AddFlags(ActivityFlags.ClearTop);
                notificationIntent.PutExtra(CATEGORY, category);

                PendingIntent pendingIntent = null;
                if (Build.VERSION.SdkInt >= BuildVersionCodes.S)
                {
                    // OneShot lets this PendingIntent be used only once.
                    pendingIntent = PendingIntent.GetActivity(Android.App.Application.Context, REQUEST_ID, notificationIntent, PendingIntentFlags.OneShot | PendingIntentFlags.Mutable);
                }
                else
                {
                    pendingIntent = PendingIntent.GetActivity(Android.App.Application.Context, REQUEST_ID, notificationIntent, PendingIntentFlags.OneShot);
                }

                var builder = new NotificationCompat.Builder(Android.App.Application.Context, CHANNEL_ID)
                    .SetAutoCancel(true)
                    .SetSmallIcon(NOTIFICATION_ICON)
                    .SetLargeIcon(BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, NOTIFICATION_ICON))
                    .SetNumber(badgeCount)
                    .SetContentIntent(pendingIntent);

                // A blank or whitespace title or body is left off rather than set as empty text.
                if (!string.IsNullOrWhiteSpace(title))
                    builder.SetContentTitle(title);

                if (!string.IsNullOrWhiteSpace(body))
                    builder.SetContentText(body);

                var manager = (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);

                manager.Notify(NOTIFICATION_ID, builder.Build());
            }
        }

        /// <summary>
        /// Shows the notification at once, because the null time sends it down the immediate
        /// branch.
        /// </summary>
        public void SendLocalNotification(string title, string body, string category, int badgeCount = 0)
        {
            SendLocalNotification(title, body, category, null, badgeCount);
        }

        public void CancelAllLocalNotifications()
        {
            var manager = (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);
            manager.CancelAll();

            // Android compares PendingIntents without looking at extras, so an intent aimed at the
            // same receiver matches the one scheduled earlier.
            Intent intent = new Intent(Android.App.Application.Context, typeof(AlarmReceiver));

            PendingIntent pendingIntent = null;
            if (Build.VERSION.SdkInt >= BuildVersionCodes.S)
            {
                // CancelCurrent drops any existing PendingIntent with this request code before
                // creating the new one. The alarm manager then cancels the alarm that matches it.
                pendingIntent = PendingIntent.GetBroadcast(Android.App.Application.Context, ALARM_ID, intent, PendingIntentFlags.CancelCurrent | PendingIntentFlags.Mutable);
            }
            else
            {
                pendingIntent = PendingIntent.GetBroadcast(Android.App.Application.Context, ALARM_ID, intent, PendingIntentFlags.CancelCurrent);
            }

            AlarmManager alarmManager = (AlarmManager)Android.App.Application.Context.GetSystemService(Context.AlarmService);
            alarmManager.Cancel(pendingIntent);
        }

        public void SetBadgeCount(int badgeCount)
        {
            // Android 8 and later drop a notification without an existing channel.
            CreateNotificationChannel();

            // Posts a notification with no title, text or tap action, only to carry the badge
            // number. Because it uses the shared id, it replaces any notification shown by
            // SendLocalNotification.
            var builder = new NotificationCompat.Builder(Android.App.Application.Context, CHANNEL_ID)
                            .SetSmallIcon(NOTIFICATION_ICON)
                            .SetLargeIcon(BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, NOTIFICATION_ICON))
                            .SetTicker("Test")
                            .SetNumber(badgeCount);

            var manager = (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);

            manager.Notify(NOTIFICATION_ID, builder.Build());
        }

        public void ClearBadgeCount()
        {
            var manager = (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);

            // Removes the single notification posted under the shared id, along with the badge
            // number it carries.
            manager.Cancel(NOTIFICATION_ID);
        }

        private void CreateNotificationChannel()
        {
            // Notification channels exist only from Android 8 (O). Earlier versions post without
            // one.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            var name = "Local notifications";
            var description = "Local notifications";
            var channel = new NotificationChannel(CHANNEL_ID, name, NotificationImportance.Default)
            {
                Description = description
            };
            var notificationManager = (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);
            // Creating a channel with an id that already exists does not add a second channel, so
            // calling this before every post is allowed.
            notificationManager.CreateNotificationChannel(channel);
        }
    }
}
