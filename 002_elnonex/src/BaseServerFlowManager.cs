/*
 * Drives the game step on the server. Event handlers and the step hook write m_nextStep, and the
 * next UpdateIGameFlow applies it, so a step requested during event dispatch takes effect on a
 * later frame. While Playing, the RoundTimeMeter advances, and OnTimeout, empty here, is called on
 * every frame that remaining time is zero or below. Step changes are broadcast only when this
 * process has the Server role.
 */
using ELNONEX;
using ELNONEX.Event;
using static ELNONEX.RB.Enums;
using ELNONEX.Utils;
using UnityEngine;

public class BaseServerFlowManager : IGameFlowManager
{
    protected bool m_isGameOver = false;
    protected RoundTimeMeter m_roundTimeMeter;
    protected GameEventListener m_eventListener;
    protected NetworkDataManager m_networkMgr;
    protected GameStep m_prevStep;
    protected GameStep m_curStep;
    protected GameStep m_nextStep;
    protected bool m_isGameStarted = false;

    public BaseServerFlowManager(int gameTime)
    {
        m_roundTimeMeter = new RoundTimeMeter(gameTime);
        m_networkMgr = Services.Get<NetworkDataManager>();
        m_eventListener = new GameEventListener();
        m_eventListener.ListenForEvent(EGameEvents.MainGame_CountDownOver, OnCountDownOver);
        m_eventListener.ListenForEvent(EGameEvents.MainGame_RemainTimeChanged, OnRemainTimeChanged );
        SetCurStep(GameStep.Init);
    }
    public void Update(float deltaTime)
    {
        UpdateIGameFlow(deltaTime);
    }

    public virtual void UpdateIGameFlow(float deltaTime)
    {
        if (m_nextStep != m_curStep)
        {
            SetCurStep(m_nextStep);
        }

        switch (m_curStep)
        {
            case GameStep.Playing:
                {
                    m_roundTimeMeter.Update(deltaTime);
                    if (m_roundTimeMeter.RemainTime <= 0) OnTimeout();
                }
                break;
        }

    }

    public void Destroy()
    {
        if (m_eventListener != null) { m_eventListener.Destroy(); m_eventListener = null; }
    }

    public GameStep GetCurrentStep() { return m_curStep; }

    public void SetCurStep(GameStep newState)
    {
        m_prevStep = m_curStep;
        m_curStep = newState;
        // Resetting m_nextStep before the hook lets OnCurStateChanged queue a follow-up step that
        // then survives until the next Update.
        m_nextStep = m_curStep;

        if (m_prevStep != m_curStep)
        {
            OnCurStateChanged();
        }
    }

    public int TimePassed() { return m_roundTimeMeter.TimePassed; }
    EventResult OnCountDownOver(object eventData)
    {
        m_nextStep = GameStep.Playing;
        return null;
    }
    /// <summary>
    /// The payload must be a boxed int, and it replaces the stored game time.
    /// </summary>
    EventResult OnRemainTimeChanged(object eventData)
    {
        Services.Get<MainGameDataManager>().ChangeGameTime( (int)eventData);
        return null;
    }
    EventResult OnGameOver(object eventData)
    {
        m_nextStep = GameStep.GameOver;
        return null;
    }
    public virtual void OnTimeout() { }

    public virtual void OnCurStateChanged()
    {
        var evtMan = Services.Get<EventManager>();
        switch (m_curStep)
        {
            case GameStep.None:
            {
                break;
            }
            case GameStep.Init:
                {
                    var param = new GameEventTypes.ResetScoreBoard();
                    param.gameTime = Services.Get<MainGameDataManager>().RoundTimeInSec;
                    evtMan.SendEvent(EGameEvents.MainGame_ResetScoreBoard, param);
                    evtMan.SendEvent(EGameEvents.MainGame_SyncScoreBoard);
                    break;
                }

            case GameStep.Preparing:
                {
                    // Restores normal time speed, which a goal may have slowed.
                    Time.timeScale = 1f;
                    m_isGameOver = false;

                    // An over-time round queues PreGameOver. Otherwise, once CountDownToStart has
                    // been entered at least once, Preparing queues CountDownToStart on its own;
                    // before that it stays in Preparing until the countdown-over event queues
                    // Playing.
                    if (m_roundTimeMeter.IsOverTime)
                    {
                        m_nextStep = GameStep.PreGameOver;
                    }
                    else if (m_isGameStarted)
                    {
                        m_nextStep = GameStep.CountDownToStart;
                    }
                    break;
                }
            case GameStep.CountDownToStart:
                {
                    m_isGameStarted = true;
                    break;
                }
            case GameStep.PreGameOver:
                {
                    Services.Get<EventManager>().SendEvent(EGameEvents.ClientReadyGameOver);
                    break;
                }
        }
        if (m_networkMgr.roleType == NetworkDataManager.RoleType.Server)
        {
            evtMan.SendEvent(EGameEvents.MainGame_GameStepChagned, m_curStep);
        }
    }
}
