using static ELNONEX.RB.Enums;
using ELNONEX.Utils;
using ELNONEX.StateManagement;
using UnityEngine;
using ELNONEX.Event;

namespace ELNONEX.Tasks
{
    /// <summary>
    /// Task for bullet game ball
    /// </summary>
    public class BulletGameBallTask : Task
    {
        /// <summary>
        /// Ball gameObject
        /// </summary>
        private Ball     m_ball;
		private BallProjector m_ballProjector;
        private const string PREFAB_PATH_BALL = "Model/Ball_Bullet";

        private GameStep m_gameStep;

        /// <summary>
        /// Constructor.
        /// </summary>
        public BulletGameBallTask()
        {
            // Priority 99 with immediate delivery puts the ball back before later reset handlers
            // run. Replay_Start goes through the same handler, so a replay always begins from a
            // reset ball.
            ListenForEvent(EGameEvents.MainGame_GameReset, OnGameReset, isImmediate: true, priority: 99);
            ListenForEvent(EGameEvents.Replay_Start, OnGameReset, isImmediate: true);
            ListenForEvent(EGameEvents.MainGame_GameStepChanged, OnStepChanged);
            ListenForEvent(EGameEvents.MainGame_SetBallProjectorActive, OnSetBallProjectorActive);
            
            CreateBall();
        }
        
        /// <summary>
        /// Reset ball
        /// </summary>
        private void ResetBall()
        {
            // Guards only the start-position lookup. The overload that takes a position does not
            // check m_ball.
            if (m_ball != null)
            {
               ResetBall(m_ball.StartPos);
            }
        }

        /// <summary>
        /// Reset ball
        /// </summary>
        /// <param name="pos">Reset position.</param>
        private void ResetBall(Vector3 pos)
        {
			// Position, rotation, linear velocity and angular velocity are all cleared together,
			// so nothing from the previous rally carries over.
			m_ball.SetPosition(pos);
            m_ball.SetRotation(Quaternion.identity);
			m_ball.SetVelocity(Vector3.zero);
			m_ball.SetAngularVelocity (Vector3.zero);
			m_ball.VisibleBallAppear(true);
        }

        /// <summary>
        /// Create ball objct with parameter and setting
        /// </summary>
        private void CreateBall()
        {
            GameObject ballObj = Object.Instantiate(Services.Get<ResourceManager>().Load(PREFAB_PATH_BALL)) as GameObject;
            ballObj.name = "Ball";
            m_ball = ballObj.GetComponent<Ball>();
			m_ball.SetServerBallPhysics (Services.Get<NetworkDataManager>().GetBallPhysic());

            Services.Get<MainGameDataManager>().Ball = m_ball;

            // Send ball need RB to everyone
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_BulletRBNeedUnique,
                                                    new UniqueIdTransforms(m_ball.GetUniqueID(), m_ball.GetRigidBody()));
            // The camera task waits for this event to get its follow target, so the ball must
            // exist before it is sent.
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_BallCreated, m_ball);
            // The ball is reset after the creation events go out. Listeners therefore hold the
            // ball before it is moved to its start position.
            ResetBall();

			// The projector follows the ball root, so it has to be built after the ball is
			// instantiated.
			m_ballProjector = new BallProjector( m_ball.Root.transform );

            Services.Get<MainGameDataManager>().BallProjector = m_ballProjector;
        }
        
        /// <summary>
        /// Destroys ball object
        /// </summary>
        private void DestroyBall()
        {
            // m_ball is used without a null check, so this must only run while a ball exists.
            m_ball.Destroy();
            m_ball = null;

            if( m_ballProjector != null ) {
                Utils.Destroyable.Destroy( m_ballProjector );
                m_ballProjector = null;
            }
        }
        
        /// <summary>
        /// Pause the task.
        /// </summary>
		public override void Pause()
		{
		}
            
        /// <summary>
        /// Resume the task.
        /// </summary>
		public override void Resume()
		{
		}
        
        /// <summary>
        /// Shows or hides the view objects of the task.
        /// The view objects are the view parts that are part of the task, and may be
        /// used for decorative effects or other environment elements.
        /// Do NOT use this method to show or hide the UI view parts. Use the separate
        /// ShowUI method instead to show or hide the UI parts.
        /// </summary>
        /// <param name="show">If set to <c>true</c>, the view objects of the task are shown; otherwise the view objects are hidden.</param>
		public override void Show(bool show)
		{
		}

        /// <summary>
        /// Updates the task.
        /// </summary>
        /// <param name="deltaTime">The time in seconds since the last call to Update.</param>
		public override void Update(float deltaTime)
		{
			if( m_ballProjector != null ) {
				m_ballProjector.Update( deltaTime );
			}
		}
        
        /// <summary>
        /// Destroys the task.
        /// </summary>
        public override void Destroy()
		{
            // The ball and projector are torn down before the base task cleanup runs.
            DestroyBall();
			base.Destroy();
		}
        /// <summary>
        /// Raises the game reset event. Reset ball.
        /// </summary>
        /// <param name="eventData">Position to Reset ball</param>
        /// <returns>null</returns>
        private EventResult OnGameReset(object eventData)
        {
            // Use overwrited postion to Reset ball
            Vector3 resetPos = Vector3.zero;
            // When event data is present it must be a Vector3, or the unbox throws. That point is
            // treated as ground level and the ball is raised by half its scale so it rests on it.
            // For example, a scale of 2 puts the centre at y + 1.
            if (eventData != null)
            {
                resetPos = (Vector3)eventData;
                resetPos.y += Services.Get<MatchVariablesDataObject>().BallScale * 0.5f;
            }
            // Use the initial position to reset ball
            else if (m_ball != null)
            {
                // With no data and no ball, resetPos stays at zero and ResetBall still runs, so
                // m_ball must already exist when this fires.
                resetPos = m_ball.StartPos;
            }
            ResetBall(resetPos);
            return null;
        }
        /// <summary>
        /// Raises the match started event. fillup ball force while there is no handler.
        /// </summary>
        /// <param name="eventData">Event data.</param>
        /// <returns>null</returns>
        private EventResult OnStepChanged(object eventData)
        {
            m_gameStep = (GameStep)eventData;
            // Only the switch into Playing kicks off the ball, and only in Normal and AI free-play
            // modes. Other modes leave the ball at rest.
            if (m_gameStep == GameStep.Playing)
            {
                if (Services.Get<NetworkDataManager>().GameMode == GameMode.Normal ||
                  Services.Get<NetworkDataManager>().GameMode == GameMode.Practice_FreePlayWithAI)
                {
                    // A zero StartForce skips the impulse but the body is still woken, so it can
                    // respond to hits straight away.
                    if (m_ball.StartForce != Vector3.zero)
                    {
                        m_ball.GetRigidBody().AddImpulse(m_ball.StartForce);
                    }
                    // Forcing ActiveTag and then calling Activate keeps BulletSharp from leaving a
                    // resting ball asleep at kickoff.
                    m_ball.GetRigidBody().GetCollisionObject().ForceActivationState(BulletSharp.ActivationState.ActiveTag);
                    m_ball.GetRigidBody().GetCollisionObject().Activate();
                }
            }
            return null;
        }

        private EventResult OnSetBallProjectorActive(object eventData)
        {
            // Event data must be a bool, or the unbox throws.
            bool isActive = (bool)eventData;
            if (m_ballProjector != null)
            {
                m_ballProjector.Root.SetActive(isActive);
            }

            return null;
        }
    }
}
