/*
 * Tracks the game step on a client. The step changes only when the server announces a new one, or
 * when the constructor sets Init, and UpdateIGameFlow does nothing by default. Each real step
 * change runs OnCurStateChanged, which sends step-specific events and then always broadcasts the
 * new step. Server time syncs feed a RoundTimeMeter and create the remaining-time effect on the
 * first sync. Subclasses extend this through the virtual update, destroy and step-change hooks.
 */
using ELNONEX;
using ELNONEX.Event;
using static ELNONEX.RB.Enums;
using ELNONEX.Utils;
using UnityEngine;

public class BaseClientFlowManager : IGameFlowManager
{
    protected GameEventListener m_eventListener;
    protected RoundTimeMeter m_roundTimeMeter;
    protected TimeRemainingEffect m_timeRemainingEffect;
    protected NetworkDataManager m_networkMgr;
    protected GameStep m_prevStep;
    protected GameStep m_curStep;
    protected GameStep m_nextStep;
    public BaseClientFlowManager()
    {
        m_roundTimeMeter = new RoundTimeMeter(Services.Get<MainGameDataManager>().RoundTimeInSec);
        m_networkMgr = Services.Get<NetworkDataManager>();
        m_eventListener = new GameEventListener();
        m_eventListener.ListenForEvent(EGameEvents.MainGame_ServerGameStepChanged, OnServerGameStepChanged );
        m_eventListener.ListenForEvent(EGameEvents.NetworkClient_SyncTime, OnSynGameTime);
        // The change hook runs only if Init differs from the field's default value, and because it
        // is virtual and called inside the base constructor, a subclass override runs before the
        // subclass constructor body has added its own listeners.
        SetCurStep(GameStep.Init);
    }

    public void Update(float deltaTime)
    {
        UpdateIGameFlow(deltaTime);
    }

    public virtual void UpdateIGameFlow(float deltaTime)
    {

    }

    public void Destroy()
    {
        DestroyIGameFlow();
    }

    public virtual void DestroyIGameFlow()
    {
        if (m_eventListener != null) { m_eventListener.Destroy(); m_eventListener = null; }
        if (m_timeRemainingEffect != null)
        {
            m_timeRemainingEffect.Destroy();
            m_timeRemainingEffect = null;
        }
    }

    public GameStep GetCurrentStep() { return m_curStep; }

    public int TimePassed() { return m_roundTimeMeter.TimePassed; }

    /// <summary>
    /// The payload must be a boxed int of remaining seconds. Only the first sync creates the
    /// TimeRemainingEffect and, if the stored game time differs, updates it; later syncs just reset
    /// the meter.
    /// </summary>
    EventResult OnSynGameTime(object eventData)
    {
        int gameTime = (int)eventData;
        m_roundTimeMeter.SetRemainTime(gameTime);

        if(m_timeRemainingEffect == null)
        {
            if (Services.Get<MainGameDataManager>().GetGameTime() != gameTime)
            {
                Services.Get<MainGameDataManager>().ChangeGameTime(gameTime);
            }
            m_timeRemainingEffect = new TimeRemainingEffect();
        }
        return null;
    }

    EventResult OnServerGameStepChanged(object eventData)
    {
        SetCurStep((GameStep)eventData);
        return null;
    }

    /// <summary>
    /// Previous, current and next step end up consistent. The change hook is skipped when the new
    /// step equals the current one, so a repeated announcement of the same step sends no events.
    /// </summary>
    public void SetCurStep(GameStep newState)
    {
        m_prevStep = m_curStep;
        m_curStep = newState;
        m_nextStep = m_curStep;
        if (m_prevStep != m_curStep)
        {
            OnCurStateChanged();
        }
    }

    public virtual void OnCurStateChanged()
    {
        var evtMan = Services.Get<EventManager>();
        switch (m_curStep)
        {
            case GameStep.Init:
                {
                    MainUiManager.Instance.ShowMainBg(false);
                    var param = new GameEventTypes.ResetScoreBoard();
                    param.gameTime = Services.Get<MainGameDataManager>().RoundTimeInSec;
                    evtMan.SendEvent(EGameEvents.MainGame_ResetScoreBoard, param);

                    // The created notice goes out only when a DedicatedClient service is
                    // registered.
                    if(Services.Has<ELNONEX.Networking.Client.DedicatedClient>())
                    {
                        Services.Get<ELNONEX.Networking.Client.DedicatedClient>().SendMainGameCreated();
                    }

                    break;
                }

            case GameStep.Preparing:
                {
                    evtMan.SendEvent( EGameEvents.MainGame_GameReset);
                    evtMan.SendEvent( EGameEvents.MainGame_ClearScoreIndicators);
                    break;
                }
            case GameStep.Replay:
                {
                    evtMan.SendEvent(EGameEvents.MainGame_ReplayStart);
                    break;
                }
        }
        evtMan.SendEvent(EGameEvents.MainGame_GameStepChagned, m_curStep);
    }

}
