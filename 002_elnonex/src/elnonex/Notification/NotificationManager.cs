/*
 * Schedules local Android notifications while the game is in the background, and passes the
 * Firebase push token on. The constructor subscribes to game events and clears pending
 * notifications. On pause or quit, AddScheduledNotifications queues reminders for inactivity,
 * daily bonus, car repair and chest unlocking, each through Schedule. On resume, all of them are
 * cancelled again. Once the player profile arrives, Firebase handlers are attached, and each new
 * token is stored and sent.
 */
using ELNONEX.Chest;
using ELNONEX.HTTPRequests;
using ELNONEX.Networking.Realtime;
using ELNONEX.Utils;
using UnityEngine;
using Velnotia.Notifications;
using ELNONEX.Event;
using Firebase.Messaging;

namespace ELNONEX.Notification {

public class NotificationManager : EventListener
{

    private const int DEFAULT_SOUND = 1;

    /// <summary>
    /// Id for each scheduled notification; Schedule post-increments it, so ids run 0, 1, 2 and on
    /// for the life of this object.
    /// </summary>
    private int m_androidId = 0;

    public NotificationManager() {
        Services.Get<ELNONEX.Event.EventManager>();
        ListenForEvent(EGameEvents.EVENT_PLAYER_PROFILE_FETCHED, OnGotProfile);
        ListenForEvent(EGameEvents.EVENT_PAUSE, OnAppPaused);
        ListenForEvent(EGameEvents.EVENT_RESUME, OnAppResumed);
        ListenForEvent(EGameEvents.EVENT_QUIT, OnAppQuit);
        // Clears anything left from an earlier background period, so reminders exist only while
        // the app is away.
        CancelScheduledNotifications();
      
    }

    public void AddScheduledNotifications() {
        LastTimePlayedLocalNotification();
        
        //daily bonus
        if (Services.Has<PlayerManager>() && Services.Get<PlayerManager>().GetLocalPlayer(false) != null && Services.Get<PlayerManager>().GetLocalPlayer(false).Gold <= Services.Get<MainGameDataManager>().DailyBonusData.bill_limit) {
            DailyBonusNotification();
        }
        //car repair
        if (Services.Has<GarageService>() && Services.Get<GarageService>().CarRepairEndTime > 0) {
            CarRepairEndNotification();
        }

        //countdown chest
        if (Services.Has<ChestService>()) {
            // Any countdown chest data lets ChestCanOpenNotification run; that method then looks
            // for an unlocking chest itself.
            if (Services.Get<ChestService>().GetCountdownChestDataRoot().Chests != null && Services.Get<ChestService>().GetCountdownChestDataRoot().Chests.Length > 0) {
                ChestCanOpenNotification();
            }
        }

    }

    public void LastTimePlayedLocalNotification() {
        RiDebug.Log("Register LastTimePlayedLocalNotification");
        
        // Reminders fire 23, 47 and 71 hours after going to the background: 82800, 169200 and
        // 255600 seconds.
        Schedule(60 * 60 * 23, LocalizationManager.Localize(559));
        Schedule(60 * 60 * 47, LocalizationManager.Localize(560));
        Schedule(60 * 60 * 71, LocalizationManager.Localize(561));
        
    }


    public void DailyBonusNotification() {
        RiDebug.Log("Register DailyBonusNotification");

        if (!Services.Has<DailyBonusService>()) {
            return;
        }
        DailyBonusService bonusService = Services.Get<DailyBonusService>();
        long reqPassedS = bonusService.SecondsSinceLastClaim();
        long cooldownTimeS = bonusService.SecsPerClaim();

        // Holds the remaining cooldown in seconds, or 0 once it has passed; for example, an 86400
        // s cooldown with 3600 s gone gives 82800.
        int requestSeconds = 0;

        if (reqPassedS < cooldownTimeS) {
            requestSeconds = (int)(cooldownTimeS - reqPassedS);
        }

        if(requestSeconds > 0)
            Schedule(requestSeconds, LocalizationManager.Localize(755));
        
        // The second reminder comes 30 days (2592000 s) after the first, or 30 days from now if
        // the bonus is already claimable.
        requestSeconds += 60 * 60 * 24 * 30;

        if (requestSeconds > 0)
            Schedule(requestSeconds, LocalizationManager.Localize(756));
    }

    public void CarRepairEndNotification() {
        // The server time is subtracted from the repair end time and the difference divided by
        // 1000 to get seconds; nothing is scheduled once that difference is zero or less.
        long diff = (Services.Get<GarageService>().CarRepairEndTime - Services.Get<RTAService>().GetServerEpocTime()) / 1000;
        if (diff > 0)
            Schedule((int)diff, LocalizationManager.Localize(825));
    }

    public void ChestCanOpenNotification() {
        RiDebug.Log("Register ChestCanOpenNotification");

        ChestService chestService = Services.Get<ChestService>();
        long time = 0;
        // If several chests are unlocking, the last one in the array wins and only its time is
        // scheduled; with none, time stays 0 and nothing is scheduled.
        for (int i = 0; i < chestService.GetCountdownChestDataRoot().Chests.Length; ++i) {
            if (chestService.GetCountdownChestDataRoot().Chests[i].state == "unlocking") {
                time = chestService.GetCountdownChestDataRoot().Chests[i].GetRemainingTime();
            }
        }

        long diff = time;
        if (diff > 0)
            Schedule((int)diff, LocalizationManager.Localize(1483));
    }

    private void Schedule(int seconds, string text, string group = "NONE", int badgecount = 1) {
        string title = UnityEngine.Application.productName;
        string msg = text;
        // The delay is built from seconds alone, so 90061 becomes 1 day, 1 hour, 1 minute and 1
        // second.
        var fireTime = new System.TimeSpan(0, 0, seconds);

        var builder = new NotificationBuilder(m_androidId++, title, msg);
        builder.setTicker("New notification arrived!");
        builder.setDefaults(DEFAULT_SOUND);
        builder.setAlertOnlyOnce(true);
        builder.setDelay(fireTime);
        builder.setRepeating(false);
        builder.setAutoCancel(true);
        builder.setColor("#2E4340");
        // Pixel devices get only the small icon; all others get both the large and the small icon.
        if (SystemInfo.deviceModel.ToUpper().Contains("PIXEL"))
        {
            builder.setSmallIcon("sc_app_icon_small");
        }
        else {
            builder.setLargeIcon("sc_app_icon_96x96");
            builder.setSmallIcon("sc_app_icon_small");
        }
        AndroidNotifications.scheduleNotification(builder.build());
        
        RiDebug.Log("NOTIFICATION - Schedule notification: Scheduled notification " + seconds + "s from now. Group: " + group + ". Text: " + text);
    }

    public void CancelScheduledNotifications() {
        AndroidNotifications.cancelAll();
        RiDebug.Log("NOTIFICATION - Cancelled all scheduled local notifications");
    }

    public void ClearReceivedNotifications() {
        RiDebug.Log("NOTIFICATION : Clearing all received notifications");
        AndroidNotifications.clearAll();
        RiDebug.Log("NOTIFICATION - : Cleared all received notifications");
    }

    private void ResetIconBadgeNumber() {
        
    }

    #region events

    private EventResult OnGotProfile(object eventData)
    {
        // A known token means the handlers are already attached, so they are not added twice.
        if (m_pushNotificationsToken != null)
            return null;

        try
        {
            FirebaseMessaging.TokenReceived += OnTokenReceived;
            FirebaseMessaging.MessageReceived += OnMessageReceived;
        }

        catch (System.Exception ex)
        {
            RiDebug.LogErrorFormat("Failed to init firebase {0}", ex.ToString());
        }

        // Stops listening, so the Firebase handlers are attached at most once per manager even if
        // the profile is fetched again.
        StopListeningForEvent(EGameEvents.EVENT_PLAYER_PROFILE_FETCHED);
        return null;
    }

    private bool m_waitingForToken = false;
    private EventResult OnUpdate(object evtData)
    {
        if (!m_waitingForToken) {
            StopListeningForEvent(EGameEvents.EVENT_UPDATE);
            return null;
        }

        return null;
    }


    private EventResult OnAppQuit(object evtData) {
        AddScheduledNotifications();
        return null;
    }

    private EventResult OnAppPaused(object evtData) {
        AddScheduledNotifications();
        return null;
    }

    private EventResult OnAppResumed(object evtData) {
        CancelScheduledNotifications();
        return null;
    }

    private string m_pushNotificationsToken = null;


    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        // A repeated identical token is ignored, so the server hears only about changes.
        if (m_pushNotificationsToken == token.Token)
        {
            return;
        }
        m_pushNotificationsToken = token.Token;
        RiDebug.LogFormat("Received Registration Token: {0}", token.Token);
        PushNotification.Send(false, token.Token);
    }

    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        RiDebug.Log("Received a new message from: " + e.Message.From);
    }

    #endregion
}

}
