/*
 * Shows a message dialog while moving the car camera from its current pose to a fixed position and
 * angle. SetupStep detaches the camera from any player and records the start pose. Update advances
 * m_timer from 0 to 1 and writes a blend of the start and end poses each frame until it reaches 1.
 * The step completes when the dialog button is clicked.
 */
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.FTUE
{
  public class BattleStepSetup2 : BaseFtueStep
  {
    private CarCamera m_carCamera;

    private Vector3 m_startPosition;
    private Vector3 m_endPosition;

    private Vector3 m_startAngles;
    private Vector3 m_endAngles;

    /// <summary>
    /// m_timer grows by deltaTime times 2, so the blend ends once deltaTime has summed to 0.5.
    /// </summary>
    private const float LERP_SPEED = 2f;
    private float m_timer;

    /// <summary>
    /// Cleared when the blend reaches its end, after which Update does nothing.
    /// </summary>
    private bool m_isLerp = true;

    public override void SetupStep()
    {
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_SETTXT, LocalizationManager.Localize(1152));
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_DIALOG, true);

      m_carCamera = Services.Get<MainGameDataManager>().CarCamera;
      m_carCamera.ChangePlayer(null);
      // The start pose is read after the camera is detached from the player.
      m_startPosition = m_carCamera.RootTrans.position;
      m_endPosition = new Vector3(0f, 0.6f, 4.2f);

      m_startAngles = m_carCamera.RootTrans.localEulerAngles;
      m_endAngles = new Vector3(5.4f, 180f, 0f);

      SendAnalytics();
    }

    private void SendAnalytics()
    {
      ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>().SendFtue(21);
    }

    public override void Update(float deltaTime)
    {
      if (!m_isLerp)
      {
        return;
      }

      m_timer += deltaTime * LERP_SPEED;

      // Clamping to 1 makes the last frame write the end pose exactly before the blend stops.
      if (m_timer >= 1f)
      {
        m_timer = 1f;
        m_isLerp = false;
      }

      m_carCamera.RootTrans.position = Vector3.Lerp(m_startPosition, m_endPosition, m_timer);
      // Euler angles blend number by number with no wrap-around. For example, a start x of 350
      // sweeps down 344.6 degrees to 5.4 rather than turning 15.4 degrees up.
      m_carCamera.RootTrans.localEulerAngles = Vector3.Lerp(m_startAngles, m_endAngles, m_timer);
    }

    public override void RegisterCompleteTrigger()
    {
      base.RegisterCompleteTrigger();
      // Completion does not wait for the camera blend to finish.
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
