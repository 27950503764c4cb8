/*
 * Runs a timed practice match as a tutorial step, with m_curStep driving a round cycle. StartMatch
 * loads a final-countdown popup and creates the round meter in the load callback, then starts a
 * round in CountDownToStart. The countdown-over event switches to Playing and gives the player
 * control. A goal during Playing moves to Scored with slow motion, and a timer later moves it to
 * Replay. A goal during Replay, or the replay touch event, starts the next round. When the meter
 * reaches zero the step becomes GameOver, and a two-button dialog either restarts the whole match
 * or completes the step.
 */
using ELNONEX.Event;
using static ELNONEX.RB.Enums;
using ELNONEX.Service;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.FTUE
{
  public class BattleStep : BaseFtueStep
  {
    /// <summary>
    /// Duration handed to a new RoundTimeMeter at every match start, so a restarted match gets the
    /// full time again.
    /// </summary>
    public const int TIME_DURATION = 30;

    /// <summary>
    /// Delay given to TimerManager after each goal. It is used both for Scored to Replay and for
    /// Replay to the next round.
    /// </summary>
    private const float ON_GOAL_NEXT_ROUND_TIME = 3.0f;

    /// <summary>
    /// Assigned only in the async load callback in StartMatch and null until then, which is why
    /// OnRemainTimeChanged and Destroy check it.
    /// </summary>
    private MainGameTimeFinalCountDownUI m_mainGameTimeFinalCountDownUI;

    /// <summary>
    /// Also created in the load callback. Update returns early while it is null, so no round time
    /// passes before the popup exists.
    /// </summary>
    private RoundTimeMeter m_roundTimeMeter;

    /// <summary>
    /// Every handler branches on this value. UpdateGameStep sets it and broadcasts it, while
    /// OnRoundTimeFinished sets GameOver without a broadcast.
    /// </summary>
    private ELNONEX.RB.Enums.GameStep m_curStep;

    /// <summary>
    /// Last countdown value shown on the popup. The initial -1 matches no real value, so the first
    /// value of 10 or less is always shown.
    /// </summary>
    private int m_roundTime = -1;

    public override void SetupStep()
    {
      // Makes the car camera follow the local player's car before the match is set up.
      ELNONEX.Utils.Services.Get<MainGameDataManager>().CarCamera.ChangePlayer(ELNONEX.Utils.Services.Get<MainGameDataManager>().MyBulletCar);

      StartMatch();
    }

    private void StartMatch()
    {
      // Clears game data and the ball-hit, goal and own-goal analytics counters. This also runs
      // when the player retries from the time-up dialog, so each attempt starts counting from
      // zero.
      ELNONEX.Utils.Services.Get<MainGameDataManager>().ResetData();
      ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>().InitBallHit();
      ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>().InitGoalsScored();
      ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>().InitOwnGoalsScored();
      ELNONEX.Utils.Services.Get<MainGameDataManager>().Ball.gameObject.SetActive(true);
      // The joystick stays off through the countdown; OnCountDownOver turns it back on.
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableJoystick, false);

      // Everything after the popup load happens in this callback. The popup is hidden at once and
      // shown by OnRemainTimeChanged only in the last ten values.
      PopupManager.Instance.LoadFromResThenShowWindowAsync<MainGameTimeFinalCountDownUI>("Assets/Bundles/UIPrefabs/MainGameTimeFinalCountDownUI.prefab", (MainGameTimeFinalCountDownUI countDownUI) =>
      {
        m_mainGameTimeFinalCountDownUI = countDownUI;
        m_mainGameTimeFinalCountDownUI.gameObject.SetActive(false);

        m_roundTimeMeter = new RoundTimeMeter(TIME_DURATION);

        ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_StartTimer, true);
        ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ResetScoreBoard, new GameEventTypes.ResetScoreBoard());

        // The first round begins only after the meter exists, so Update can run as soon as the
        // step reaches Playing.
        StartNextRound();
      }, "ui_matchfinalcountdown", true, true, false, false);
    }

    /// <summary>
    /// Each round starts in CountDownToStart with the car AI driving and the joystick off.
    /// MainGame_CountDownOver later hands control to the player.
    /// </summary>
    private void StartNextRound()
    {
      UpdateGameStep(ELNONEX.RB.Enums.GameStep.CountDownToStart);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ResetGame);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableCarAI, true);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableJoystick, false);
    }

    /// <summary>
    /// Keeps m_curStep and the MainGame_StepChanged listeners in agreement by changing both
    /// together.
    /// </summary>
    private void UpdateGameStep(ELNONEX.RB.Enums.GameStep gameStep)
    {
      m_curStep = gameStep;
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_StepChanged, gameStep);
    }

    /// <summary>
    /// None of these four handlers calls OnStepComplete. In this class, completion comes only from
    /// the time-up dialog's right button.
    /// </summary>
    public override void RegisterCompleteTrigger()
    {
      base.RegisterCompleteTrigger();

      m_eventListener.ListenForEvent(EGameEvents.MainGame_RemainTimeChanged, OnRemainTimeChanged);
      m_eventListener.ListenForEvent(EGameEvents.MainGame_Goal, OnGoal);
      m_eventListener.ListenForEvent(EGameEvents.MainGame_ReplayTouchScreen, OnReplyTouchScreen);
      m_eventListener.ListenForEvent(EGameEvents.MainGame_CountDownOver, OnCountDownOver);
    }

    public override EventResult OnStepComplete(object eventData)
    {
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_FtueJoystickOn);
      return base.OnStepComplete(eventData);
    }

    /// <summary>
    /// The popup is destroyed only if the async load ever finished and assigned it.
    /// </summary>
    public override void Destroy()
    {
      base.Destroy();
      if (null != m_mainGameTimeFinalCountDownUI)
      {
        GameObject.Destroy(m_mainGameTimeFinalCountDownUI.gameObject);
      }
    }

    public override void Update(float deltaTime)
    {
      // Round time is consumed only in Playing, so the countdown, the goal slow motion and the
      // replays do not use it up.
      if (null == m_roundTimeMeter || m_curStep != ELNONEX.RB.Enums.GameStep.Playing)
      {
        return;
      }

      m_roundTimeMeter.Update(deltaTime);

      // After OnRoundTimeFinished sets GameOver, this method returns early, so the dialog is
      // raised once per match.
      if (0 == m_roundTimeMeter.RemainTime)
      {
        OnRoundTimeFinished();
      }
    }

    private void OnRoundTimeFinished()
    {
      // Set directly, without a StepChanged event, to freeze the meter and the goal logic while
      // the dialog is open.
      m_curStep = ELNONEX.RB.Enums.GameStep.GameOver;

      PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) =>
      {
        p_popup.transform.SetAsLastSibling();
        p_popup.SetTitleText(LocalizationManager.Localize(1155));
        p_popup.SetBodyText(LocalizationManager.Localize(1154));

        // Left button logs a replay and reruns StartMatch, which loads a fresh popup and meter.
        // Right button completes the step.
        p_popup.SetButtonCount(2);

        p_popup.SetLeftButtonText(LocalizationManager.Localize(13));

        p_popup.SetLeftButtonCallback(delegate
        {
          ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>().SendFtueReplay();
          StartMatch();
        });
        p_popup.SetRightButtonText(LocalizationManager.Localize(1));

        p_popup.SetRightButtonCallback(delegate
        {
          OnStepComplete(null);
        });

      }, false);

      // Sent right after the dialog is requested, whichever button the player later picks.
      ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>().SendFtueAgainPopup();
    }

    private EventResult OnCountDownOver(object eventData)
    {
      // Switches to Playing, turns the car AI off, and unlocks every joystick control and the GUI
      // for the player.
      UpdateGameStep(ELNONEX.RB.Enums.GameStep.Playing);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableCarAI, false);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableJoystick, true);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_ResetJoystick);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableJoystickForward, true);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableJoystickDirection, true);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableJoystickJump, true);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableHitByButton, true);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableJoystickBoost, true);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableGUI, true);
      return null;
    }

    /// <summary>
    /// Restores normal speed, ends the replay and starts the next round without checking m_curStep.
    /// </summary>
    private EventResult OnReplyTouchScreen(object eventData)
    {
      Time.timeScale = 1.0f;
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ReplayEnded);

      StartNextRound();
      return null;
    }

    private EventResult OnGoal(object data)
    {
      // A goal counts only while Playing. In Replay the event only schedules the next round, and
      // in every other step it is ignored.
      if (m_curStep == ELNONEX.RB.Enums.GameStep.Playing)
      {
        UpdateGameStep(ELNONEX.RB.Enums.GameStep.Scored);

        GameEvents.EventGoalData evData = data as GameEvents.EventGoalData;
        // Adds EarnScore to the goal team's score before the cars and ball are paused.
        ELNONEX.Utils.Services.Get<MainGameDataManager>().ChangeTeamScore(evData.GoalTeam, evData.EarnScore);

        ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_PauseCarAndBall);

        //if hit ball vehicle is my car
        var hitVehicle = ELNONEX.Utils.Services.Get<ELNONEX.GameVehicleManager>().GetBulletVehicle(evData.hitCarPlayerId);
        // Analytics apply only when the car that hit the ball has a stats name equal to the local
        // player's display name. If that car's team equals GoalTeam it counts as a goal; otherwise
        // it counts as an own goal.
        if (null != hitVehicle && hitVehicle.m_StatsData.name == ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(false).GetProfile().appDisplayName)
        {
          if (hitVehicle.TeamType == evData.GoalTeam)
          {
            ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>().RecordGoalsScored();
          }
          else
          {
            ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>().RecordOwnGoalsScored();
          }
        }

        // Half speed until OnNextRound restores 1.0 when the scheduled delay ends.
        Time.timeScale = 0.5f;
        ELNONEX.Utils.Services.Get<TimerManager>().Schedule(ON_GOAL_NEXT_ROUND_TIME, this.OnNextRound);
      }
      else if (m_curStep == ELNONEX.RB.Enums.GameStep.Replay)
      {
        Time.timeScale = 0.5f;
        ELNONEX.Utils.Services.Get<TimerManager>().Schedule(ON_GOAL_NEXT_ROUND_TIME, this.OnNextRound);
      }

      return null;
    }

    /// <summary>
    /// Scored moves to Replay and starts it. Replay ends the replay and starts the next round. In
    /// any other step, only the time scale is reset.
    /// </summary>
    private void OnNextRound(Timer time)
    {
      if (this == null)
        return;

      Time.timeScale = 1.0f;

      if (m_curStep == ELNONEX.RB.Enums.GameStep.Replay)
      {
        ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ReplayEnded);
        StartNextRound();
      }
      else if (m_curStep == ELNONEX.RB.Enums.GameStep.Scored)
      {
        UpdateGameStep(ELNONEX.RB.Enums.GameStep.Replay);
        ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_Replay);
      }
    }

    private EventResult OnRemainTimeChanged(object eventData)
    {
      // The event data must be a boxed int for this cast.
      int remainTime = (int)eventData;

      // m_roundTime filters repeats. For values 11, 10, 10, 9: 11 is ignored, the first 10 shows,
      // the second 10 is skipped, and 9 updates the popup.
      if (m_roundTime != remainTime && remainTime <= 10)
      {
        m_roundTime = remainTime;

        if (null != m_mainGameTimeFinalCountDownUI)
        {
          m_mainGameTimeFinalCountDownUI.gameObject.SetActive(true);
          m_mainGameTimeFinalCountDownUI.SetupContents(remainTime);
        }
      }

      return null;
    }
  }
}
