/*
 * Schedules Android local reminders while the player is away. They are added when the app pauses
 * or quits and all cancelled on Start and on resume. Each reminder goes through Schedule, which
 * builds one notification with a delay in seconds and an id taken from a static counter.
 * AddScheduledNotifications queues two sets. The first is three fixed "last played" reminders. The
 * second is daily-bonus reminders timed from DailyBonusController's seconds until the next claim.
 * Start also launches a registration coroutine, whose handle OnDestroy uses to stop it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances and incremented once per scheduled notification. It is never reset,
    /// so ids keep growing for the life of the process, starting at 0.
    /// </summary>
    static int m_androidId = 0; // for android notification

    public static string m_NotificationToken = string.Empty;

    Coroutine tempCoroutine;

    public bool Init()
    {
        return true;
    }

    void Start()
    {
        if (tempCoroutine == null)
        {
            // The handle is kept so the coroutine is started once per instance and OnDestroy can
            // stop it.
            tempCoroutine = StartCoroutine(RegisterForPushNotifications());
        }
        // Reminders queued during an earlier pause or quit are removed because the player is now
        // in the app.
        CancelScheduledNotifications();
    }

    void OnApplicationQuit()
    {
        AddScheduledNotifications();
    }

    /// <summary>
    /// pause is true when the app goes to the background, so reminders exist only while it is not
    /// in front.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            AddScheduledNotifications();
        }
        else
        {
            CancelScheduledNotifications();
        }
    }

    void OnDestroy()
    {
        if (tempCoroutine != null)
        {
            StopCoroutine(tempCoroutine);
            tempCoroutine = null;
        }
    }

    public void AddScheduledNotifications()
    {
        LastTimePlayedLocalNotification();
        DailyBonusNotification();
    }

    public void LastTimePlayedLocalNotification()
    {
        RiDebug.Log("Register LastTimePlayedLocalNotification");

        // 1 * 3600 * 23 = 82800 seconds, which is 23 hours. The three calls fire at 23, 46 and 69
        // hours.
        Schedule(1 * 3600 * 23, ELNONEX.LocalizationManager.Localize(559), "NONE", 1);
        Schedule(2 * 3600 * 23, ELNONEX.LocalizationManager.Localize(560), "NONE", 1);
        Schedule(3 * 3600 * 23, ELNONEX.LocalizationManager.Localize(561), "NONE", 1);
    }

    public void DailyBonusNotification()
    {
        RiDebug.Log("Register DailyBonusNotification");

        long seconds = ELNONEX.DailyBonusController.SecondsSinceLastClaim();
        long claimThreshold = ELNONEX.DailyBonusController.SecsPerClaim();
        
        // Stays 0 when the bonus is already claimable, meaning seconds >= claimThreshold. In that
        // case the first reminder is skipped. Example: a threshold of 86400 with 80000 seconds
        // elapsed gives 6400.
        int notificationTime = 0;
        if (seconds < claimThreshold)
        {
            notificationTime = (int)(claimThreshold - seconds);
        }

        if (notificationTime > 0)
        {
            Schedule(notificationTime, "Come play - Bills available!", "NONE", 1);
        }
        // The second reminder is 30 days after the first one's time, or 30 days from now if the
        // bonus is claimable. Example: 6400 + 2592000 = 2598400.
        notificationTime += 2592000; // 30 days * 24 hrs * 60 mins * 60 seconds

        if (notificationTime > 0)
        {
            Schedule(notificationTime, "Grab your Bills! Supercharged needs you!", "NONE", 1);
        }
    }

    /*** Notifications ***/
    void Schedule(int seconds, string text, string group = "NONE", int badgecount = 1)
    {
        string title = Application.productName;
        string message = text;
        // TimeSpan normalizes seconds above 59. For example, 82800 becomes 23:00:00.
        System.TimeSpan delaytime = new System.TimeSpan(0, 0, seconds);

        var notificationBuilder = new Velnotia.Notifications.NotificationBuilder(
            m_androidId++, title, message);

        notificationBuilder.setTicker("New notification arrived!");
        notificationBuilder.setDefaults(1); // Notification.DEFAULT_SOUND (0x01)
        notificationBuilder.setAlertOnlyOnce(true);

        notificationBuilder.setDelay(delaytime);
        notificationBuilder.setRepeating(false);
        notificationBuilder.setAutoCancel(true);

        notificationBuilder.setLargeIcon("sc_app_icon_large");
        notificationBuilder.setSmallIcon("sc_app_icon_small");

        notificationBuilder.setColor("#2E4340"); // bar 顏色

        // Schedule it
        Velnotia.Notifications.AndroidNotifications.scheduleNotification(notificationBuilder.build());
        RiDebug.Log("NOTIFICATION - Schedule notification: " + "Scheduled notification " + seconds + "s from now. Group: " + @group + ". Text: " + text);
    }

    public void CancelScheduledNotifications()
    {
        // Removes pending scheduled notifications. ClearReceivedNotifications removes ones already
        // shown.
        Velnotia.Notifications.AndroidNotifications.cancelAll();
        RiDebug.Log("NOTIFICATION - Cancelled all scheduled local notifications");
    }

    public void ClearReceivedNotifications()
    {
        RiDebug.Log("NOTIFICATION - " + name + ": Clearing all received notifications");
        Velnotia.Notifications.AndroidNotifications.clearAll();
        RiDebug.Log("NOTIFICATION - " + name + ": Cleared all received notifications");
    }

    private void ResetIconBadgeNumber()
    {
    }

    IEnumerator<float> RegisterForPushNotifications()
    {
        // Yields once and finishes, so the handle in Start refers to a coroutine that ends after
        // one frame.
        yield return 0;
    }
}
