/*
 * Teaches the boost. Forward, direction and boost are enabled on the joystick. Boost nodes 0 to 11
 * are disabled, node 7 is respawned, and the smart camera is pointed at the arena's Node8 object.
 * A boost-button hint shows at first. Pressing forward or boost hides it, and after
 * NO_INTERACT_TIME with no button held it comes back. The step completes when a boost node is
 * eaten, which also resets the camera.
 */
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.FTUE
{
  public class BoostStep : BaseFtueStep
  {
    /// <summary>
    /// Idle time after which the boost hint is shown again.
    /// </summary>
    private const float NO_INTERACT_TIME = 5f;

    /// <summary>
    /// Update pauses the idle timer while this is true.
    /// </summary>
    private bool m_introductionShowUp;
    private float m_timer;
    private bool m_interacting;

    public override void SetupStep()
    {
      InitController();
      InitBoostNode();
      InitMessage();
      InitIntroduction();

      SendAnalytics();
    }

    private void InitController()
    {
      ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Tutorial_ResetJoystick);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableJoystickBoost, true);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableJoystickForward, true);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableJoystickDirection, true);
    }

    private void InitBoostNode()
    {
      //disable boost nodes
      for (int i = 0; i < 12; i++)
      {
        ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_BoostNodeDisable, i);
      }
      //enable boost node 7(center)
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_BoostNodeRespawn, 7);

      //mark boost node 7
      GameObject mark = GameObjectUtils.FindChildByPath(ELNONEX.Utils.Services.Get<MainGameDataManager>().Arena, "BoostNodes/Node8");
      // If the path is not found under the arena, the camera is left where it is.
      if (null != mark)
      {
        ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.SmartCamera_SetCameraPosition, mark.transform);
      }
    }

    private void InitMessage()
    {
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_SETTXT, LocalizationManager.Localize(1139));
    }

    private void InitIntroduction()
    {
      SetIntroduction(true);
    }

    private void SetIntroduction(bool show)
    {
      m_introductionShowUp = show;
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_INTRODUCTION_BUTTON_BOOST, m_introductionShowUp);
    }

    private void SendAnalytics()
    {
      ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>().SendFtue(6);
    }

    public override void Update(float deltaTime)
    {
      // The idle timer runs only while the hint is hidden and no button is held.
      if (m_introductionShowUp)
      {
        return;
      }

      if (m_interacting)
      {
        return;
      }

      // m_timer is reset only on a press, not when the hint reappears.
      m_timer += deltaTime;

      // For example, a release followed by 5 idle units brings the hint back. The next press
      // resets the timer and hides the hint.
      if (m_timer >= NO_INTERACT_TIME)
      {
        SetIntroduction(true);
      }
    }

    public override void RegisterCompleteTrigger()
    {
      base.RegisterCompleteTrigger();
      // Any eaten boost node completes the step; the node index in the data is not checked.
      m_eventListener.ListenForEvent(EGameEvents.MainGame_EatBoostNode, OnStepComplete);
      m_eventListener.ListenForEvent(EGameEvents.VirtualJoystick_Forward, OnUpdateInterating);
      m_eventListener.ListenForEvent(EGameEvents.VirtualJoystick_Boost, OnUpdateInterating);
    }

    public override EventResult OnStepComplete(object eventData)
    {
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.SmartCamera_ResetCameraPosition);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_ARROW, false);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_FtueJoystickOn);
      return base.OnStepComplete(eventData);
    }

    /// <summary>
    /// Shared by the forward and boost events, whose data is a bool for pressed. A release from
    /// either one clears m_interacting even if the other is still held.
    /// </summary>
    private EventResult OnUpdateInterating(object eventData)
    {
      m_interacting = (bool)eventData;

      if (m_interacting)
      {
        m_timer = 0;
        SetIntroduction(false);
      }

      return null;
    }
  }
}
