/*
 * Sets up the flip lesson before FlipStep. It hides the GUI, resets the camera position and
 * joystick, and switches the car camera to FollowBall mode. It places the ball and car at the same
 * spots FlipStep uses and shows a message dialog. While the dialog is open, Update keeps the ball
 * fixed and snaps the car back whenever it strays. The step completes when the dialog button is
 * clicked.
 */
using BulletSharp;
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.FTUE
{
  public class FlipStepSetup : BaseFtueStep
  {
    private Ball m_ball;
    private BulletVehicle m_vehicle;
    /// <summary>
    /// Same car and ball positions as in FlipStep, so the next step starts from the layout shown
    /// here.
    /// </summary>
    private Vector3 m_carPosition = new Vector3(0f, 0.05f, -16f);
    private Vector3 m_ballPosition = new Vector3(0f, 1f, -18f);

    public override void SetupStep()
    {
      InitUI();
      InitController();
      InitCamera();
      InitBall();
      InitCar();
      InitMessage();

      SendAnalytics();
    }

    private void InitUI()
    {
      ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Tutorial_EnableGUI, false);
    }

    private void InitController()
    {
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.SmartCamera_ResetCameraPosition); 
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_ResetJoystick); 
    }

    private void InitCamera()
    {
      // The mode is stored on MainGameDataManager, applied to the camera, then broadcast with that
      // same stored value.
      ELNONEX.Utils.Services.Get<MainGameDataManager>().CameraMode = CarCamera.CameraMode.FollowBall;

      ELNONEX.Utils.Services.Get<MainGameDataManager>().CarCamera.SetCarCamera(CarCamera.CameraMode.FollowBall);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.CarCamera_SetCameraMode, ELNONEX.Utils.Services.Get<MainGameDataManager>().CameraMode);
    }

    private void InitBall()
    {
      if (null == m_ball)
      {
        m_ball = ELNONEX.Utils.Services.Get<MainGameDataManager>().Ball;
      }

      m_ball.gameObject.SetActive(true);
      m_ball.VisibleBallAppear(true);
      m_ball.SetPosition(m_ballPosition);
      m_ball.SetRotation(Quaternion.identity);
      m_ball.SetVelocity(Vector3.zero);
      m_ball.SetAngularVelocity(Vector3.zero);

      // Forces both bodies active so the teleported positions take effect in the simulation at
      // once.
      m_ball.GetRigidBody().GetCollisionObject().ForceActivationState(ActivationState.ACTIVE_TAG);
      m_ball.GetRigidBody().GetCollisionObject().Activate();

      //Ball behind, hide hit guide....(not show UI when swipe screen)
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_BallBehind, true);
    }

    private void InitCar()
    {
      if (null == m_vehicle)
      {
        m_vehicle = ELNONEX.Utils.Services.Get<MainGameDataManager>().MyBulletCar;
      }

      m_vehicle.SetPosition(m_carPosition);
      // Yaw of 180 degrees about the vertical axis.
      m_vehicle.SetRotation(Quaternion.Euler(0f, 180f, 0f));
      m_vehicle.SetVelocity(Vector3.zero);
      m_vehicle.SetAngularVelocity(Vector3.zero);
      // Pushes the new pose and velocities to the physics vehicle at once.
      m_vehicle.UpdatePhysics();

      m_vehicle.GetRigidBody().GetCollisionObject().ForceActivationState(ActivationState.ACTIVE_TAG);
      m_vehicle.GetRigidBody().GetCollisionObject().Activate();
    }

    private void InitMessage()
    {
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_SETTXT, LocalizationManager.Localize(1146));
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_DIALOG, true);
    }

    private void SendAnalytics()
    {
      ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>().SendFtue(13);
    }

    public override void Update(float deltaTime)
    {
      // The whole ball setup runs every frame, including zero velocities, activation and the
      // BallBehind event. The ball therefore cannot move while the dialog is up.
      InitBall();

      if (null != m_ball)
      {
        m_ball.SetPosition(m_ballPosition);
      }

      // Car distance from its own start point, not from the ball.
      float dist = Vector3.Distance(m_vehicle.GetRootTrans().position, m_carPosition);

      //Player runs over 1 meter away, reset his position
      if (dist > 1f)
      {
        // For example, a car pushed to z = -14.5 is 1.5 from its start at -16 and is placed back
        // with zero velocity.
        InitCar();
      }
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
