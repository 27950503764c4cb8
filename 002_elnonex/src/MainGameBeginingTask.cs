/*
 * Runs the pre-match countdown on MainGameBeginingUI and mirrors the seconds left into
 * MainGameDataManager.RemainTime for the UI. Resume loads the start value, and Update counts it
 * down in whole seconds. From 3 down, single player drives the display itself through
 * SendCountDownEvent; otherwise the display comes from the MainGame_ShowGameStartCountDown event.
 * Zero sends MainGame_CountDownOver, and a timer one second after the zero display hides the
 * screen and restores the start value.
 */
using ELNONEX;
using ELNONEX.UI;
using ELNONEX.Utils;
using ELNONEX.Event;
using ELNONEX.Service;

public class MainGameBeginingTask : ELNONEX.StateManagement.Task {
    /// <summary>
    /// Start value read from MainGameDataManager; when it is 0 in Practice_FreePlayWithAI mode, 3
    /// is used instead.
    /// </summary>
    int m_countDownTime;
    /// <summary>
    /// Seconds left, in whole numbers; below zero Update does nothing.
    /// </summary>
    int m_remainTime;
    /// <summary>
    /// Time gathered toward the next whole second. It is reset to 0 on each tick, so any part past
    /// one second is dropped.
    /// </summary>
    float m_accumilateTime;
	MainGameBeginingUI	m_screen;

    /// <summary>
    /// Set once the 3-second events have been sent, so they don't repeat each frame; Show(true)
    /// clears it.
    /// </summary>
    public bool isCountDown;
    public bool isFakeWaiting;

    public MainGameBeginingTask(){
		m_screen						= new MainGameBeginingUI();
		// The screen is built hidden; the countdown handlers turn its root on when a number is
		// shown.
		m_screen.Visible				= false;
        ListenForEvent(EGameEvents.MainGame_ShowGameStartCountDown,         ShowCountdownAnimation, true);
        m_countDownTime = Services.Get<MainGameDataManager>().CountdownTimeInSec;
        if (m_countDownTime == 0 && Services.Get<NetworkDataManager>().CheckGameMode(GameMode.Practice_FreePlayWithAI)){
            m_countDownTime = 3;
        }
    }

    public void AddFakeWaitingTime(int waitTime){
        // The extra seconds are added to the current count, which keeps the countdown longer in
        // the silent phase above 3. Example: at 5, adding 4 gives 9.
        m_remainTime += waitTime;
        isFakeWaiting = true;
    }

    public override void Pause () {
        Show(false);
    }

    public override void Resume () {
        m_remainTime = m_countDownTime;
        Services.Get<MainGameDataManager>().RemainTime = m_countDownTime; // Set remainTime for UI to show
        Show(true);
    }

    public override void Show (bool show) {
        if (show) {
            isCountDown = false;
        }
    }

    public EventResult ShowCountdown(object text) {
        string stringText = (string)text;
        // int.Parse throws on text that isn't a whole number, so callers pass the count as a
        // numeric string.
        int intText = int.Parse(stringText);
        if (intText <= 0)
        {
            // At zero or below, HideCountdown hides the screen one second later.
            Services.Get<TimerManager>().Schedule(1.0f, HideCountdown);
            stringText = "GO";
        }
        m_screen.Root.SetActive(true);
        m_screen.ShowGoAnimation(intText);
        return null;
    }

    public EventResult ShowCountdownAnimation(object text) {
        string stringText = (string)text;
        int intText = int.Parse(stringText);
        m_screen.Root.SetActive(true);
        m_screen.ShowGoAnimation(intText);
        // In multiplayer, 3 also sends the coach message and a speech reminder. The reminder is
        // true when SpeechToText cannot record.
        if (intText == 3 && !Services.Get<NetworkDataManager>().IsSinglePlayer()) {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.MainGame_ShowCoachMessage, true);
            Services.Get<EventManager>().SendEvent((int)EGameEvents.MainGame_SpeechReminder, !Services.Get<SpeechToText>().CanRecord());
        }
        if (intText <= 3 && intText >= 1) {
            // Stopping first restarts the one-second tick sound from its beginning for each of 3,
            // 2 and 1.
            SoundManager.Instance.StopSfx(SoundManager.SFX_DEFINE.SFX_COUNTDOWN_1SEC);
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_COUNTDOWN_1SEC, false, false);
        }
        else if (intText == 0){
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_COUNTDOWN_START, false, false);
        }
        // The number just shown becomes the remain time the UI reads.
        Services.Get<MainGameDataManager>().RemainTime = intText;
        return null;
    }
    
    public override void Update (float deltaTime) {
        if (m_remainTime < 0) {
            return;
        }
        m_accumilateTime += deltaTime;
        // Example with a start of 5: after two one-second ticks the count is 3, and on that frame
        // the 11-seconds-left event and the 3 display go out once.
        if (m_remainTime == 3 && !isCountDown) {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.MatchCount_11SecondsLeft);
            SendCountDownEvent();
            isCountDown = true;
        }
        if (m_accumilateTime >= 1.0f) {
            // Above 3 the seconds pass silently. At 3 or below, each tick shows the new number, 2
            // also sends the first-person state report, and 0 or less ends the countdown.
            if (m_remainTime > 3) {
                m_accumilateTime = 0f;
                m_remainTime--;
            }
            else {
                m_accumilateTime = 0f;
                m_remainTime--;
                if (m_remainTime <= 0){
                    SendCountDownEvent();
                    if (Services.Get<EventManager>() != null) {
                        Services.Get<EventManager>().SendEvent((int)EGameEvents.MainGame_CountDownOver);
                    }
                }
                else{
                    SendCountDownEvent();
                    if (m_remainTime == 2 && Services.Get<EventManager>() != null)
                    {
                        Services.Get<EventManager>().SendEvent((int)EGameEvents.StatesReport_FirstPersonState);
                    }
                }
            }
            // RemainTime changes only on a tick, so between ticks the UI keeps the last whole
            // number.
            Services.Get<MainGameDataManager>().RemainTime = m_remainTime;
        }
    }

    void SendCountDownEvent()
    {
        // The countdown is shown from here only in single player.
        if (Services.Get<NetworkDataManager>().IsSinglePlayer() == true)
        {
            ShowCountdown(m_remainTime.ToString());
            ShowCountdownAnimation(m_remainTime.ToString());
        }
    }

    void HideCountdown(ELNONEX.Timer timer)
    {
        if (this == null) {
            return;
        }
        if (m_screen != null)
        {
            m_screen.Root.SetActive(false);
        }
        // The count and RemainTime go back to the start value once the zero display has been
        // hidden.
        m_remainTime = m_countDownTime;
        Services.Get<MainGameDataManager>().RemainTime = m_countDownTime;
    }

    public override void Destroy () {
        DestroyScreen();
        base.Destroy();
    }

    private void DestroyScreen () {
        m_screen.Destroy();
        m_screen = null;
		Services.Get<MainGameDataManager>().RemainTime = m_countDownTime; // Set remainTime for UI to show
    }
}
