// Stand-in for the Velnotia Android local-notifications plugin (Velnotia.Notifications.NotificationInstance):
// one notification as built by NotificationBuilder.
using System;

namespace Velnotia.Notifications
{
    [Serializable]
    public class NotificationInstance
    {
        public int id;
        public string title;
        public string text;
        public string ticker;
        public int defaults;
        public bool alertOnlyOnce;
        public TimeSpan delay;
        public bool repeating;
        public bool autoCancel;
        public string color;
        public string smallIcon;
        public string largeIcon;

        public void Print()
        {
            UnityEngine.Debug.Log(string.Format("Notification {0}: \"{1}\" \"{2}\" in {3}", id, title, text, delay));
        }
    }
}
