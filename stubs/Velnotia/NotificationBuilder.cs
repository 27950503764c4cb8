// Stand-in for the Velnotia Android local-notifications plugin (Velnotia.Notifications.NotificationBuilder):
// collects the settings of one notification and builds it.
using System;

namespace Velnotia.Notifications
{
    public class NotificationBuilder
    {
        private readonly NotificationInstance m_instance = new NotificationInstance();

        public NotificationBuilder(int id, string title, string text)
        {
            m_instance.id = id;
            m_instance.title = title;
            m_instance.text = text;
        }

        public NotificationBuilder setTicker(string ticker) { m_instance.ticker = ticker; return this; }
        public NotificationBuilder setDefaults(int defaults) { m_instance.defaults = defaults; return this; }
        public NotificationBuilder setAlertOnlyOnce(bool alertOnlyOnce) { m_instance.alertOnlyOnce = alertOnlyOnce; return this; }
        public NotificationBuilder setDelay(TimeSpan delay) { m_instance.delay = delay; return this; }
        public NotificationBuilder setRepeating(bool repeating) { m_instance.repeating = repeating; return this; }
        public NotificationBuilder setAutoCancel(bool autoCancel) { m_instance.autoCancel = autoCancel; return this; }
        public NotificationBuilder setColor(string color) { m_instance.color = color; return this; }
        public NotificationBuilder setSmallIcon(string icon) { m_instance.smallIcon = icon; return this; }
        public NotificationBuilder setLargeIcon(string icon) { m_instance.largeIcon = icon; return this; }

        public NotificationInstance build()
        {
            return m_instance;
        }
    }
}
