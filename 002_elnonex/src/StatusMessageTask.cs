/*
 * Shows the local player's achievement pop-ups one at a time. Each accepted MainGame_StatusMessage
 * type is appended to a queue. checkQueue shows the head of the queue, grants its XP to the local
 * player, plays two sounds, and schedules a 2.5 second timer. The timer hides the message and
 * calls checkQueue again for the next entry. Messages are ignored while the time-frame state is on
 * or the step is Replay, and queued ones wait while the step is GameOver.
 */
using System.Collections.Generic;
using UnityEngine;

using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Utils;

using ELNONEX.RB.Data;
using ELNONEX.HTTPRequests;
using Services = ELNONEX.Utils.Services;

/// <summary>
/// Status message task.
/// </summary>
public class StatusMessageTask : ELNONEX.StateManagement.Task
{
    /// <summary>
    /// Fetched once in the constructor, so a local player must already exist when this task is
    /// built.
    /// </summary>
    private PlayerXP                                m_localPlayerXP;
    private StatusMessageUI                         m_statusMessageUI;
    /// <summary>
    /// True from the moment a message is shown until its timer fires; while it is set, checkQueue
    /// returns without touching the queue.
    /// </summary>
    private bool                                    m_isInShow;
    private List<AchievementSettings.AchievementType>  m_statusQueue = new List<AchievementSettings.AchievementType>();
    private Timer                                   m_queueCheckTimer;
    private bool                                    m_isTimeFrameState;
    private ELNONEX.RB.Enums.GameStep                    m_gameStep;

    /// <summary>
    /// Initializes a new instance of the <see cref="StatusMessageTask"/> class.
    /// </summary>
    public StatusMessageTask()
    {
        m_localPlayerXP = Services.Get<PlayerManager>().GetLocalPlayer(false).GetPlayerXP();
        m_statusMessageUI = new StatusMessageUI();
        // Kept inactive until the first message is shown.
        m_statusMessageUI.Root.SetActive(false);
        LoadData ();
        ListenForEvent(EGameEvents.MainGame_StatusMessage, OnStatusMessageFire);
        ListenForEvent(EGameEvents.Bullet_IsTimeFrameState, OnIsTimeFrameState);
        ListenForEvent(EGameEvents.MainGame_GameStepChanged, OnStepChanged);
    }

    /// <summary>
    /// Pause this instance.
    /// </summary>
    public override void Pause()
    {
        Show(false);
    }

    /// <summary>
    /// Resume this instance.
    /// </summary>
    public override void Resume()
    {
        Show(true);
    }

    /// <summary>
    /// Show the specified show.
    /// </summary>
    /// <param name="show">Show.</param>
    public override void Show(bool show)
    {
    }

    /// <summary>
    /// Update the specified deltaTime.
    /// </summary>
    /// <param name="deltaTime">Delta time.</param>
    public override void Update(float deltaTime)
    {
    }

    /// <summary>
    /// Destroy this instance.
    /// </summary>
    public override void Destroy()
    {
        base.Destroy();

        if (m_queueCheckTimer != null)
        {
            Services.Get<TimerManager>().Remove(m_queueCheckTimer);
            m_queueCheckTimer = null;
        }

        if (m_statusMessageUI != null)
        {
            m_statusMessageUI.Destroy();
            m_statusMessageUI = null;
        }
    }

    /// <summary>
    /// Loads the data.
    /// </summary>
    private void LoadData()
    {
        GetScoringPointData.Send ();
    }

    /// <summary>
    /// Raises the status message fire event.
    /// </summary>
    /// <returns>The status message fire.</returns>
    /// <param name="data">Data.</param>
    private EventResult OnStatusMessageFire(object data)
    {
        // Messages rejected here are dropped, not queued, so they are never shown later.
        if (m_isTimeFrameState || m_gameStep == ELNONEX.RB.Enums.GameStep.Replay)
        {
            return null;
        }

        ELNONEX.RB.Data.AchievementSettings achievementSettings = Services.Get<MainGameDataManager>().GetAchievementSettings();
        if (achievementSettings == null)
		{
			return null;
		}

        var type = (AchievementSettings.AchievementType)data;
		if (achievementSettings.GetAchievementData(type) == null)
		{
			RiDebug.LogError(string.Format("no this type = {0} can access", type));
			return null;
		}

        // Queued even when a message is on screen; checkQueue then returns early, and the running
        // timer picks this entry up later.
        m_statusQueue.Add(type);
        checkQueue();

        return null;
    }

    /// <summary>
    /// Ons the is time frame state.
    /// </summary>
    /// <returns>The is time frame state.</returns>
    /// <param name="data">Data.</param>
    private EventResult OnIsTimeFrameState(object data)
    {
        m_isTimeFrameState = (bool)data;
        return null;
    }

    /// <summary>
    /// Ons the step changed.
    /// </summary>
    /// <returns>The step changed.</returns>
    /// <param name="data">Data.</param>
    private EventResult OnStepChanged(object data)
    {
        m_gameStep = (ELNONEX.RB.Enums.GameStep)data;
        return null;
    }

    /// <summary>
    /// Checks the queue.
    /// </summary>
    private void checkQueue()
    {
        // During GameOver, entries stay queued; they are neither shown nor credited with XP by
        // this call.
        if (this == null || m_isInShow || m_statusQueue == null || m_statusQueue.Count == 0 || m_gameStep == ELNONEX.RB.Enums.GameStep.GameOver)
        {
            return;
        }
            
        var type = m_statusQueue[0];
        // Set ui
        ELNONEX.RB.Data.AchievementSettings achievementSettings = Services.Get<MainGameDataManager>().GetAchievementSettings();
        if (achievementSettings != null)
        {
            var achievementData = achievementSettings.GetAchievementData (type);
            // XP is granted when a message is displayed, not when it is queued.
            m_localPlayerXP.AddXP(achievementData.xp);
            m_statusMessageUI.SetMessage (achievementData.l10n_id);
            m_statusMessageUI.SetAddPoint (achievementData.achievementPoint);
            m_statusMessageUI.SetIcon (achievementData.image);
        }

        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_POINTS_RECEIVED, false, false, 0f, 0.5f, 1);
        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_CROWD_REACT, false, false, 0f, 0.5f, 1);

        m_isInShow = true;
        m_statusMessageUI.Show ();

        // Example: two achievements arriving at time 0 show the first at once and the second at
        // 2.5 s, after Stop hides the first.
        m_queueCheckTimer = Services.Get<TimerManager>().Schedule(2.5f, delegate(Timer timer)
        {
            if (this == null || m_statusMessageUI == null)
            {
                return;
            }

            // The flag is cleared before the next checkQueue call, so the following entry can
            // start at once.
            m_isInShow = false;
            m_statusMessageUI.Stop ();
            checkQueue();
        });

        m_statusQueue.RemoveAt(0);
    }
}
