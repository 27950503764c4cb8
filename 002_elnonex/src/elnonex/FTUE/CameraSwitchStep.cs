/*
 * Teaches camera switching. It resets the joystick, enables its camera control, and shows the
 * camera introduction and its message. The step completes on the first VirtualJoystick_Camera
 * event, which hides the introduction and arrow and turns the FTUE joystick on.
 */
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;
using UnityEngine;


namespace ELNONEX.FTUE
{
  public class CameraSwitchStep : BaseFtueStep
  {
    public override void SetupStep()
    {
      InitController();
      InitIntroduce();
      InitMessage();

      SendAnalytics();
    }

    private void InitController()
    {
      // The joystick is reset before the camera control is enabled, so this step only adds the
      // camera button on top of the reset state.
      Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_ResetJoystick);
      Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableJoystickCamera, true);
    }

    private void InitIntroduce()
    {
      Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_INTRODUCTION_CAMERA, true);
    }

    private void InitMessage()
    {
      Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_SETTXT, LocalizationManager.Localize(1140));
    }

    private void SendAnalytics()
    {
      Services.Get<CountlyService>().SendFtue(7);
    }

    public override void RegisterCompleteTrigger()
    {
      base.RegisterCompleteTrigger();
      // Any camera joystick event completes the step, whatever its data.
      m_eventListener.ListenForEvent(EGameEvents.VirtualJoystick_Camera, OnStepComplete);
    }

    public override EventResult OnStepComplete(object eventData)
    {
      Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_INTRODUCTION_CAMERA, false);
      Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_ARROW, false);
      Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_FtueJoystickOn);
      return base.OnStepComplete(eventData);
    }
  }
}
