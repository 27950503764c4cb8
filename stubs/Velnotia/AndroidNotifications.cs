// Stand-in for the Velnotia Android local-notifications plugin (Velnotia.Notifications.AndroidNotifications):
// there is no device to show notifications, so scheduled ones are only kept in a list until cancelled.
using System.Collections.Generic;

namespace Velnotia.Notifications
{
    public static class AndroidNotifications
    {
        private static readonly List<NotificationInstance> s_scheduled = new List<NotificationInstance>();

        public static IList<NotificationInstance> Scheduled { get { return s_scheduled.AsReadOnly(); } }

        public static void scheduleNotification(NotificationInstance notification)
        {
            s_scheduled.RemoveAll(n => n.id == notification.id);
            s_scheduled.Add(notification);
        }

        public static void cancelAll()
        {
            s_scheduled.Clear();
        }

        /// <summary>
        /// Received notifications are only ever shown by a device, so there is none to clear.
        /// </summary>
        public static void clearAll()
        {
        }
    }
}
