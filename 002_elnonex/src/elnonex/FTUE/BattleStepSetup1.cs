/*
 * Prepares the arena before the tutorial match. It hides the GUI, turns on car AI, physics and
 * health, shows a message dialog, locks the joystick, and places the ball at rest in the centre.
 * It then sends a game reset. The step finishes when the message button is clicked, which hides
 * the dialog and arrow and turns the FTUE joystick on.
 */
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.FTUE
{
  public class BattleStepSetup1 : BaseFtueStep
  {
    public override void SetupStep()
    {
      InitUI();
      InitAI();
      InitMessage();
      InitController();
      InitBall();

      SendAnalytics();

      // The reset is sent last, after the ball is placed, with a zero vector as its data.
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ResetGame, Vector3.zero);
    }

    private void InitUI()
    {
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableGUI, false);
    }

    private void InitAI()
    {
      // The AI stays on while the dialog is up, since the joystick is disabled in InitController.
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableCarAI, true);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableCarPhysics, true);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableCarHealth, true);
    }

    private void InitMessage()
    {
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_SETTXT, LocalizationManager.Localize(1149));
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_DIALOG, true);
    }

    private void InitController()
    {
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableJoystick, false);
    }

    /// <summary>
    /// Places the ball at (0, 0.5, 0) with no rotation and zero linear and angular velocity, so it
    /// starts still.
    /// </summary>
    private void InitBall()
    {
      Ball ball = ELNONEX.Utils.Services.Get<MainGameDataManager>().Ball;

      ball.gameObject.SetActive(true);
      ball.VisibleBallAppear(true);
      ball.SetPosition(new Vector3(0f, 0.5f, 0f));
      ball.SetRotation(Quaternion.identity);
      ball.SetVelocity(Vector3.zero);
      ball.SetAngularVelocity(Vector3.zero);
    }

    private void SendAnalytics()
    {
      // Analytics progress marker for this step.
      ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>().SendFtue(18);
    }

    public override void RegisterCompleteTrigger()
    {
      base.RegisterCompleteTrigger();
      // Any click on the message button completes the step; the event data is not checked.
      m_eventListener.ListenForEvent(EGameEvents.UI_FTUE_MESSAGE_BUTTON_CLICK, OnStepComplete);
    }

    public override EventResult OnStepComplete(object eventData)
    {
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_ARROW, false);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_DIALOG, false);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_FtueJoystickOn);
      return base.OnStepComplete(eventData);
    }
  }
}
