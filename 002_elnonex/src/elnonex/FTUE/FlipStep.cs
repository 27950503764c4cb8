/*
 * Teaches a flip shot at the ball. The car is placed at (0, 0.05, -16), and the ball is held in
 * the air at (0, 1, -18) until the car hits it. If the car gets more than 5 from the ball before
 * the hit, everything is reset. After the hit, the joystick is locked and a goal must come within
 * NO_INTERACT_TIME, or the setup resets. A goal completes the step 2 units later. The jump hint
 * follows an idle timer like the other steps.
 */
using BulletSharp;
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.FTUE
{
  public class FlipStep : BaseFtueStep
  {
    /// <summary>
    /// Used both as the idle delay before the jump hint returns and as the time allowed to score
    /// after hitting the ball.
    /// </summary>
    private const float NO_INTERACT_TIME = 5f;

    private bool m_introductionShowUp;
    private float m_timer;
    private bool m_interacting;
    private bool m_hitBall;
    private Ball m_ball;
    private Vector3 m_carPosition = new Vector3(0f, 0.05f, -16f);
    /// <summary>
    /// The ball is placed 2 units further along -z than the car.
    /// </summary>
    private Vector3 m_ballPosition = new Vector3(0f, 1f, -18f);
    private float m_resetTimer;
    /// <summary>
    /// Set by OnGoal. Once true, the post-hit timer can no longer reset the step.
    /// </summary>
    private bool m_goal;
    private BulletVehicle m_vehicle;
    

    public override void SetupStep()
    {
      InitUI();
      InitIntroduction();
      ResetStep();
      SendAnalytics();
    }

    /// <summary>
    /// Clears the hit and goal flags and places the ball, car, controls and message again. The idle
    /// timer and hint state are left untouched.
    /// </summary>
    private void ResetStep()
    {
      m_resetTimer = 0f;
      m_hitBall = false;
      m_goal = false;
      InitBall();
      InitCar();
      InitController();
      InitMessage();
    }

    private void InitUI()
    {
      ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Tutorial_EnableGUI, false);
    }

    private void InitController()
    {
      ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.SmartCamera_ResetCameraPosition);
      ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Tutorial_ResetJoystick);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableJoystickJump, true);
    }

    private void InitMessage()
    {
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_SETTXT, LocalizationManager.Localize(1147));
    }

    private void InitIntroduction()
    {
      SetIntroduction(true);
    }

    private void SetIntroduction(bool show)
    {
      m_introductionShowUp = show;
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_INTRODUCTION_BUTTON_FLIP, m_introductionShowUp);
    }

    private void InitBall()
    {
      // Cached on first use, so later resets reuse the same ball.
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

      // Forces the body active so the physics engine simulates it right after the teleport instead
      // of leaving it asleep.
      m_ball.GetRigidBody().GetCollisionObject().ForceActivationState(ActivationState.ACTIVE_TAG);
      m_ball.GetRigidBody().GetCollisionObject().Activate();
    }

    private void InitCar()
    {
      if (null == m_vehicle)
      {
        m_vehicle = ELNONEX.Utils.Services.Get<MainGameDataManager>().MyBulletCar;
      }

      // Called again on every reset. The reference is cached only once, from MyBulletCar.
      m_vehicle.SetPosition(m_carPosition);
      m_vehicle.SetRotation(new Quaternion(0f, 180f, 0f, 1f));
      m_vehicle.SetVelocity(Vector3.zero);
      m_vehicle.SetAngularVelocity(Vector3.zero);
      m_vehicle.UpdatePhysics();

      m_vehicle.GetRigidBody().GetCollisionObject().ForceActivationState(ActivationState.ACTIVE_TAG);
      m_vehicle.GetRigidBody().GetCollisionObject().Activate();
    }

    private void SendAnalytics()
    {
      ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>().SendFtue(14);
    }

    public override void Update(float deltaTime)
    {
      if (null != m_ball && !m_hitBall)
      {
        // Until it is hit, the ball is pinned in place every frame so it hangs in the air.
        m_ball.SetPosition(m_ballPosition);

        //player runs over 5 meters away, reset this step
        float distance = Vector3.Distance(m_ball.RootTrans.position, m_vehicle.GetRootTrans().position);
        // For example, if the car drives back to z = -24, the distance to the ball at z = -18 is
        // about 6, so the whole step resets.
        if (distance > 5f)
        {
          ResetStep();
        }
      }
      else if (null == m_ball)
      {
        InitBall();
      }

      // After the hit, the hint logic is skipped. If no goal comes within NO_INTERACT_TIME, the
      // step resets, which clears m_hitBall and unpins nothing else.
      if (m_hitBall)
      {
        m_resetTimer += deltaTime;
        if (m_resetTimer >= NO_INTERACT_TIME && !m_goal)
        {
          ResetStep();
        }
        return;
      }

      if (m_introductionShowUp)
      {
        return;
      }

      if (m_interacting)
      {
        return;
      }

      m_timer += deltaTime;

      if (m_timer >= NO_INTERACT_TIME)
      {
        SetIntroduction(true);
      }
    }

    public override void RegisterCompleteTrigger()
    {
      base.RegisterCompleteTrigger();
      m_eventListener.ListenForEvent(EGameEvents.MainGame_OnBallBeHitted, OnHitBall);
      m_eventListener.ListenForEvent(EGameEvents.MainGame_Goal, OnGoal);
      m_eventListener.ListenForEvent(EGameEvents.VirtualJoystick_Jump, OnUpdateInterating);
    }

    private EventResult OnHitBall(object eventData)
    {
      // Only the first hit after a reset counts; ResetStep clears the flag.
      if (m_hitBall)
      {
        return null;
      }

      m_hitBall = true;

      // Locks every joystick control after the hit, so the outcome depends only on the ball's
      // flight.
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableJoystickBoost, false);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableJoystickForward, false);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableJoystickDirection, false);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableJoystickJump, false);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_EnableJoystickCamera, false);
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_ARROW, false);

      return null;
    }

    private EventResult OnGoal(object eventData)
    {
      // Any goal event sets the flag and schedules completion; m_hitBall is not checked.
      m_goal = true;
      ELNONEX.Utils.Services.Get<TimerManager>().Schedule(2f, this.OnGoalFinish);
      return null;
    }

    private void OnGoalFinish(Timer timer)
    {
      OnStepComplete(null);
    }

    public override EventResult OnStepComplete(object eventData)
    {
      ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Tutorial_FtueJoystickOn);
      return base.OnStepComplete(eventData);
    }

    /// <summary>
    /// Data is the jump button's pressed state. A press resets the idle timer and hides the hint.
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
