/*
 * Declares scheduling and cancelling local notifications and managing the badge count. One
 * SendLocalNotification overload takes an optional nullable delivery time; the other has none.
 */
using System;

namespace Zenvaria.Interfaces.PlatformRepositories
{
    public interface IPushNotificationRepository
    {
        void SendLocalNotification(string title, string body, string category, DateTime? when = null, int badgeCount = 0);

        void SendLocalNotification(string title, string body, string category, int badgeCount = 0);

        void CancelAllLocalNotifications();

        void SetBadgeCount(int badgeCount);

        void ClearBadgeCount();
    }
}
