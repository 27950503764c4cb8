/*
 * Drives one AI-controlled vehicle. It builds one behavior per role from parsed definitions, runs
 * the active behavior each frame, and provides the movement, jump and zone helpers that behaviors
 * call through AiData. BuildAI must run before UpdateAI, because it fills m_behaviors and starts
 * the first role. Each UpdateAI first advances the jump state, may skip the behavior or trigger a
 * recovery jump, clears throttle and boost, and applies any delayed role change. It then updates
 * the behavior, which writes vehicle inputs through MoveTowards or the jump methods. When a
 * behavior finishes, OnAIDone picks the next role from the ball's zone and starts it.
 */
using ELNONEX.AI.Core;
using System.Collections.Generic;
using ELNONEX.AI.Utility;
using UnityEngine;
using ELNONEX.Utils;
using ELNONEX.RB.Data;
using ELNONEX.AI.Parser;
using ELNONEX.AI.Utility.Data;
using ri.MainGame;
using AssemblyCSharp;

namespace ELNONEX.AI
{
	public class VehicleAIData
	{
		public int PlayerId;
		public BulletVehicle Vehicle;
		public VehicleCtrlAI ctrlObj;
		public TeamType Team;
		/// <summary>
		/// Only the ball's position is read, in world space.
		/// </summary>
		public Transform Ball;
		/// <summary>
		/// IsInZone indexes this by a ZoneType's integer value, and GetGoal treats index 0 as the
		/// red goal and index 1 as the blue goal.
		/// </summary>
		public Bounds[] Zones;
		public string Name;
		public float lastGetBoostTime;
        public AIShootingAccuracy ShotAccuracy = null;

        /// <summary>
        /// Built on the first GetTeamMembers call and then reused for the life of this object.
        /// </summary>
        private List<BulletVehicle> m_teamMembers = null;
        /// <summary>
        /// Indexed by (int)Role; the slots are filled in BuildAI.
        /// </summary>
        private AIBehavior[] m_behaviors;
        private AIBehavior m_currentBehavior;

		/// <summary>
		/// -1 means no role has been started yet.
		/// </summary>
		private int m_role = -1;
		/// <summary>
		/// -1 means no delayed role is pending. StartRole(delayed: true) sets it, and the next
		/// UpdateAI consumes it together with m_nextRoleForce.
		/// </summary>
		private int m_nextRole = -1;
        private bool m_nextRoleForce = false;

        /// <summary>
        /// Starts true and changes only through SetTipOff.
        /// </summary>
        private bool m_isTipOff = true;

        // Jump
        public const float SecondJumpForce = 1.8f;
        public const float DoubleJumpSide = 25.8f;
        public const float DoubleJumpSide_impulse = 10.6f;
        /// <summary>
        /// StartJump moves the state to StartedJump. It becomes InAir once the car leaves the
        /// ground and returns to NotJumping on landing, and each step is also forced after 4
        /// seconds.
        /// </summary>
        enum JumpState { NotJumping, StartedJump, InAir }
        private JumpState m_jumpState = JumpState.NotJumping;
        /// <summary>
        /// Time.time when the last StartJump ran; UpdateJump uses it for the 4-second release.
        /// </summary>
        private float m_jumpStartTime = 0;
        /// <summary>
        /// When set, UpdateAI skips behaviors for the whole jump, and landing restarts the current
        /// role with force.
        /// </summary>
        private bool m_resetAiAfterJump = false;
        /// <summary>
        /// Cleared in each UpdateAI before the behavior runs and set by MoveTowards and
        /// MoveForward, so it tells whether the behavior drove the car this frame.
        /// </summary>
        public bool m_isActivelyMoving = false;

        public Vector3 GetPosition()
		{
			return Vehicle.gameObject.transform.position;
		}

		public Vector3 GetFacing()
		{
			return Vehicle.transform.forward;
		}

		public void BuildAI()
		{
            // AiData carries this object to every behavior created below.
            var aiData = new AiData();
            aiData.Data = this;

            var networkData = Services.Get<NetworkDataManager>();
            var parser = Services.Get<BehaviorParser>();

            // A career match's AI name, lowercased, replaces the default suffix. Example: "Hard"
            // gives behavior names such as "Goalie_hard".
            string aiType = "default";
            if(Services.Has<CareerModeService>())
            {
                var careerData = Services.Get<CareerModeService>().SelectedMatchInfo;
                if(careerData != null && careerData.AI != null)
                {
                    aiType = careerData.AI.ToLower();
                }
            }

            // Every Role used as an index here must have an integer value below 5.
            m_behaviors = new AIBehavior[5];
			m_behaviors[(int)Role.DefenseClearer] = AIBehavior.Create(parser, string.Format("{0}_{1}", "DefenseClearer", aiType), aiData, OnAIDone);
			m_behaviors[(int)Role.Goalie] = AIBehavior.Create(parser, string.Format("{0}_{1}", "Goalie", aiType), aiData, OnAIDone);
			m_behaviors[(int)Role.OffenseShooter] = AIBehavior.Create(parser, string.Format("{0}_{1}", "OffenseShooter", aiType), aiData, OnAIDone);
			m_behaviors[(int)Role.OffensePositioner] = AIBehavior.Create(parser, string.Format("{0}_{1}", "OffensePositioner", aiType), aiData, OnAIDone);

			// coingame
			var gameMode = networkData.GameMode;
            // Any mini game AI level other than EASY or NORMAL gets the hard coin game behavior.
            var AI_level =Services.Get < MiniGameService>().GetAILevel(gameMode);
            if(AI_level == MiniGameService.AI_Level.EASY)
            {
                m_behaviors[(int)Role.CoinGame] = AIBehavior.Create(parser, "CoinGame_easy", aiData, OnAIDone);
            }
            else if(AI_level == MiniGameService.AI_Level.NORMAL)
            {
                m_behaviors[(int)Role.CoinGame] = AIBehavior.Create(parser, "CoinGame_normal", aiData, OnAIDone);
            } else
            {
                m_behaviors[(int)Role.CoinGame] = AIBehavior.Create(parser, "CoinGame_hard", aiData, OnAIDone);
            }

            // Coin game modes start in the CoinGame role, and all other modes start as
            // OffenseShooter. With no current behavior, force=false does not block the start.
            if (gameMode == GameMode.CoinGame_1 || gameMode == GameMode.CoinGame_2 || gameMode == GameMode.CoinGame_3)
            {
                StartRole((int)Role.CoinGame, false);
            }
            else
            {
                StartRole((int)Role.OffenseShooter, false);
            }
        }

        public int GetCurrentRole() // Role = int :D
        {
            return m_role;
        }

        /// <summary>
        /// Skips null entries. The first non-AI teammate reached ends the scan with false, so AI
        /// teammates listed after it are not checked.
        /// </summary>
        public bool IsATeammatePerformingRole(int role)
        {
            var teammates = GetTeamMembers();
            foreach (var teammate in teammates)
            {
                if (teammate == null)
                {
                    continue;
                }

                if (teammate.CtrlType != ControllerType.Ai)
                {
                    return false;
                }

                var AICtrl = (VehicleCtrlAI)teammate.CtrlObj;
                    if (AICtrl != null)
                    {
                        if (AICtrl.GetRole() == role)
                        {
                            return true;
                        }
                    }
            }

            return false;
        }

        /// <summary>
        /// Chooses a role from the ball's physical zone and the vehicle's side. When the ball is in
        /// the vehicle's own half it takes Goalie, or DefenseClearer if a teammate is already
        /// Goalie. In the other half it takes OffenseShooter, or OffensePositioner if that is
        /// taken. Example: Red team, ball in B, teammate already Goalie gives DefenseClearer. An
        /// unmatched zone logs a warning and keeps the current role.
        /// </summary>
        public int DetermineNewRole()
        {
            ZoneType zone = GetBallsCurrentZone();
            // Side is read from Vehicle.TeamType here, while zone mapping elsewhere uses the Team
            // field.
            if (Vehicle.TeamType == TeamType.Red)
            {
                switch (zone)
                {
                    case ZoneType.RedGoal:
                    case ZoneType.A:
                    case ZoneType.B:
                        {
                            if (IsATeammatePerformingRole((int)Role.Goalie))
                            {
                                return (int)Role.DefenseClearer;
                            }

                            return (int)Role.Goalie;
                        }
                    case ZoneType.C:
                        {
                            if (IsATeammatePerformingRole((int)Role.OffenseShooter))
                            {
                                return (int)Role.OffensePositioner;
                            }

                            return (int)Role.OffenseShooter;
                        }
                    case ZoneType.BlueGoal:
                    case ZoneType.D:
                        {
                            if (IsATeammatePerformingRole((int)Role.OffenseShooter))
                            {
                                return (int)Role.OffensePositioner;
                            }

                            return (int)Role.OffenseShooter;
                        }
                }

                RiDebug.LogWarning("Could not find role for AI, something is wrong here");
            }
            else
            {
                switch (zone)
                {
                    case ZoneType.RedGoal:
                    case ZoneType.A:
                        {
                            if (IsATeammatePerformingRole((int)Role.OffenseShooter))
                            {
                                return (int)Role.OffensePositioner;
                            }

                            return (int)Role.OffenseShooter;
                        }

                    case ZoneType.B:
                        {
                            if (IsATeammatePerformingRole((int)Role.OffenseShooter))
                            {
                                return (int)Role.OffensePositioner;
                            }

                            return (int)Role.OffenseShooter;
                        }

                    case ZoneType.BlueGoal:
                    case ZoneType.C:
                    case ZoneType.D:
                        {
                            if (IsATeammatePerformingRole((int)Role.Goalie))
                            {
                                return (int)Role.DefenseClearer;
                            }

                            return (int)Role.Goalie;
                        }
                }

                    RiDebug.LogWarning("Could not find role for AI, something is wrong here");
            }

            return m_role;
        }

        /// <summary>
        /// With delayed set, it only records the request for the next UpdateAI. Otherwise it clears
        /// any pending request and keeps a running behavior that is unfinished, already in this
        /// role and not forced. In every other case the old behavior is halted and the new one
        /// started. Example: StartRole(Goalie) while Goalie runs does nothing, but
        /// StartRole(Goalie, true) restarts it.
        /// </summary>
        public void StartRole(int role, bool force = false, bool delayed = false)
		{
            if (delayed)
            {
                m_nextRole = role;
                m_nextRoleForce = force;
                return;
            }

            m_nextRole = -1;
            m_nextRoleForce = false;

            if (m_currentBehavior != null)
			{
				if (!m_currentBehavior.IsDone() && m_role == role && force == false)
                {
                    return;
                }
                
                m_currentBehavior.Halt();
			}

			// m_role is updated even if the slot is empty, so GetCurrentRole reports the requested
			// role.
			m_role = role;
			m_currentBehavior = m_behaviors[m_role];

            if (m_currentBehavior == null)
            {
                RiDebug.LogWarning("Missing behavior!");
            }
            else
            {
                m_currentBehavior.Start();
            }
		}

        /// <summary>
        /// Compares the body's up vector with the direction opposite gravity. Assuming unit
        /// vectors, a dot below 0.8 means a tilt of more than about 37 degrees, so a car on its
        /// side also counts as inverted.
        /// </summary>
        bool IsInverted()
        {
            var gravity = -Vehicle.GetRigidBody().GetGravity();
            var up = Vehicle.VehicleData.GetBodyUpVector();
            float dot =  Vector3.Dot(gravity.normalized, up);
            return dot < 0.8f;
        }

		public void UpdateAI()
		{
            UpdateJump();
            // During a jump started with resetAiAfterJump, behaviors are paused entirely until
            // UpdateJump sees the landing and restarts the role.
            if (isJumping() && m_resetAiAfterJump) //reset after jump in air
            {
                return;
            }

            // An inverted car that is not already jumping spends this frame starting a recovery
            // jump instead of running its behavior.
            if (IsInverted() && !isJumping())
            {

               StartJump();
                return;
            }

            // Throttle and boost are reset every frame, so a behavior that calls no move helper
            // leaves the car coasting. Steering is not reset.
            m_isActivelyMoving = false;
            Vehicle.VehicleData.vehicleParams.throttle = 0;
            Vehicle.VehicleData.vehicleParams.isBoost = false;

            // Delayed role requests take effect here, before the behavior update in the same
            // frame.
            if (m_nextRole != -1)
            {
                StartRole(m_nextRole, m_nextRoleForce);
            }

            if (m_currentBehavior != null)
            {
                if (m_currentBehavior.IsDone())
                {
                    RiDebug.LogWarning("ai is done and has nothing to do!");
                }
                // A finished behavior is still updated after the warning.
                m_currentBehavior.Update();
            }
		}

        /// <summary>
        /// Collects teammates on Team from GameVehicleManager, excluding this vehicle and null
        /// slots.
        /// </summary>
        public List<BulletVehicle> GetTeamMembers()
        {
            if (m_teamMembers != null)
            {
                return m_teamMembers;
            }

            m_teamMembers = new List<BulletVehicle>();
            var bullets = Services.Get<GameVehicleManager>().GetCarsByTeam(Team);
            for (int i = 0; i < bullets.Length; ++i)
            {   
                if(bullets[i] == null || bullets[i] == Vehicle)
                {
                    continue;
                }

                m_teamMembers.Add(bullets[i]);
            }

            return m_teamMembers;
        }

        /// <summary>
        /// Horizontal distance from the car to the ball's surface: the XZ distance between centers
        /// minus half of BallScale, floored at 0. Example: centers 5 apart with BallScale 2 gives
        /// 4, and centers 0.5 apart gives 0.
        /// </summary>
        public float DistanceToBall()
        {
            var ballPos = Ball.position;
            ballPos.y = 0;

            var pos = GetPosition();
            pos.y = 0;

            float dist = Vector3.Distance(ballPos, pos);
            float scaled = Services.Get<MatchVariablesDataObject>().BallScale * 0.5f;
            if (dist < scaled)
            {
                return 0;
            }

            return dist - scaled;
        }

        /// <summary>
        /// float.MaxValue when no boost node is available, so any distance comparison treats the
        /// missing boost as farthest.
        /// </summary>
        public float DistToClosestBoost()
        {
            float distance = 0;
            BoostNode node;
            if(FindClosestAvailableBoostNode(out distance, out node))
            {
                return distance;
            }

            return float.MaxValue;
        }

        /// <summary>
        /// Scans every BoostNode that Resources.FindObjectsOfTypeAll returns, which includes
        /// inactive objects. It skips null and unavailable nodes and picks the nearest by XZ
        /// distance. When none qualify it returns false with distance 0 and node null.
        /// </summary>
        public bool FindClosestAvailableBoostNode(out float distance, out BoostNode node)
        {
            var nodeArray = Resources.FindObjectsOfTypeAll<BoostNode>();
            var pos = GetPosition();
            pos.y = 0;

            BoostNode target = null;
            float distToClosestNode = 0;
            for (int i = 0; i < nodeArray.Length; ++i)
            {
                var cur = nodeArray[i];
                if(cur == null || !cur.IsAvailable())
                {
                    continue;
                }

                var nodePos = cur.gameObject.transform.position;
                nodePos.y = 0;
                float distToNode = Vector3.Distance(nodePos, pos);
                if (target == null || distToClosestNode > distToNode)
                {
                    distToClosestNode = distToNode;
                    target = cur;
                }
            }

            distance = distToClosestNode;
            node = target;
            return target != null;
        }

        /// <summary>
        /// ours selects this team's goal and otherwise the opponent's. For ours, only Blue maps to
        /// index 1. For the opponent's goal, only Red maps to index 1, so any other Team value gets
        /// index 0 in both cases.
        /// </summary>
        public Bounds GetGoal(bool ours)
        {
            if(ours)
            {
                if(Team == TeamType.Blue)
                {
                    return Zones[1]; //Blue
                }
                else
                {
                    return Zones[0]; //Red
                }
            }
            
            if (Team == TeamType.Red)
            {
                return Zones[1]; //Blue
            }
            else
            {
                return Zones[0]; //Red
            }
        }

        public Vector3 GetBackOfZone(ZoneType zone)
        {
            // Team-relative zones are first mapped to their physical zone, which then indexes
            // Zones.
            var bounds = Zones[(int)GetPhysicalZone(zone)];

            return GetBackOfBounds(bounds);
        }

        /// <summary>
        /// The back is the z face farther from z = 0; x and y stay at the center. Example: z from
        /// 40 to 50 gives 50, z from -50 to -40 gives -50, and equal magnitudes give min.z.
        /// </summary>
        public Vector3 GetBackOfBounds(Bounds bounds)
        {
            var pos = bounds.center;
            float zMax = bounds.max.z;
            float zMin = bounds.min.z;

            if (Mathf.Abs(zMax) > Mathf.Abs(zMin))
            {
                pos.z = zMax;
            }
            else
            {
                pos.z = zMin;
            }

            return pos;
        }

        public Vector3 GetFrontOfZone(ZoneType zone)
        {
            var bounds = Zones[(int)GetPhysicalZone(zone)];

            return GetFrontOfBounds(bounds);
        }

        /// <summary>
        /// The mirror of GetBackOfBounds, picking the z face nearer z = 0. Example: z from 40 to 50
        /// gives 40, and equal magnitudes give max.z.
        /// </summary>
        public Vector3 GetFrontOfBounds(Bounds bounds)
        {
            var pos = bounds.center;
            float zMax = bounds.max.z;
            float zMin = bounds.min.z;

            if (Mathf.Abs(zMax) > Mathf.Abs(zMin))
            {
                pos.z = zMin;
            }
            else
            {
                pos.z = zMax;
            }

            return pos;
        }

        /// <summary>
        /// Applies the GetBackOfBounds rule to the goal that GetGoal selects.
        /// </summary>
        public Vector3 GetBackOfGoal(bool ours)
        {
            var goalBounds = GetGoal(ours);
            var pos = goalBounds.center;
            float zMax = goalBounds.max.z;
            float zMin = goalBounds.min.z;

            if (Mathf.Abs(zMax) > Mathf.Abs(zMin))
            {
                pos.z = zMax;
            }
            else
            {
                pos.z = zMin;
            }

            return pos;
        }

        /// <summary>
        /// Applies the GetFrontOfBounds rule to the goal that GetGoal selects.
        /// </summary>
        public Vector3 GetFrontOfGoal(bool ours)
        {
            var goalBounds = GetGoal(ours);
            var pos = goalBounds.center;
            float zMax = goalBounds.max.z;
            float zMin = goalBounds.min.z;

            if (Mathf.Abs(zMax) > Mathf.Abs(zMin))
            {
                pos.z = zMin;
            }
            else
            {
                pos.z = zMax;
            }

            return pos;
        }

        #region MovementHelpers
        /// <summary>
        /// Only the target's x and z are used. The debug line is drawn at y = 1 for 0.05 seconds.
        /// </summary>
        public void MoveTowards(Vector3 target, float accel = 1, bool boost = false)
        {
            Vector2 xzTarget = new Vector2(target.x, target.z);
            MoveTowards(xzTarget, accel, boost);
            target.y = 1;
            Debug.DrawLine(target, Vehicle.transform.position, Color.red, 0.05f, false);
        }

        /// <summary>
        /// Same as MoveTowards, but the private overload measures the angle from the car's rear and
        /// negates the throttle.
        /// </summary>
        public void ReverseTowards(Vector3 target, float accel = 1, bool boost = false)
        {
            Vector2 xzTarget = new Vector2(target.x, target.z);
            MoveTowards(xzTarget, accel, boost, true);
            target.y = 1;
            Debug.DrawLine(target, Vehicle.transform.position, Color.red, 0.05f, false);
        }

        /// <summary>
        /// Tests ZoneType values 0 to 11 in order, each through GetPhysicalZone, and returns the
        /// first that contains the ball. If none does, zone still holds (ZoneType)11 from the last
        /// pass, not Invalid.
        /// </summary>
        public ZoneType GetBallsCurrentZone()
        {
            var ballPos = Ball.position;
            ZoneType zone = ZoneType.Invalid;
            
            for (int i = 0; i < 12; ++i)
            {
                zone = (ZoneType)i;
                if (IsPointInZone(zone, ballPos))
                {
                    break;
                }
            }
            return zone;
        }

        public bool IsPointInZone(ZoneType zone, Vector3 point)
        {
            return IsInZone(GetPhysicalZone(zone), point);
        }

        public bool IsTipOff()
        {
            return m_isTipOff;
        }

        public void SetTipOff(bool value)
        {
            m_isTipOff = value;
        }

        /// <summary>
        /// The ball must be more than 0.8 units above the car's position.
        /// </summary>
        public bool IsBallAbovePlayer()
        {
            var playerPos = GetPosition();
            return Ball.position.y > playerPos.y + 0.8;
        }

        /// <summary>
        /// After delay seconds, TimerManager calls OnDelayedJumpTimeUp, which performs a full
        /// two-stage Jump.
        /// </summary>
        public void DoDelayedJump(float delay)
        {
            Services.Get<TimerManager>().Schedule(delay, OnDelayedJumpTimeUp);
        }

        /// <summary>
        /// Single jump: when the jump starts, bicycle and vertical steering are cleared, and no
        /// follow-up is scheduled.
        /// </summary>
        public void JumpNormal()
        {
            if (StartJump())
            {
                Vehicle.VehicleData.vehicleParams.isBicycle = false;
                Vehicle.VehicleData.vehicleParams.steering.y = 0;
            }
        }

        /// <summary>
        /// Two-stage jump: it starts the jump, and 0.3 seconds later ContinueJump presses jump
        /// again with steering.y = 1 and bicycle set.
        /// </summary>
        public void Jump(bool resetAiAfterJump = false)
        {
            if(StartJump(resetAiAfterJump))
            {
                Services.Get<TimerManager>().Schedule(0.3f, ContinueJump);
            }
        }

        /// <summary>
        /// Returns false and changes nothing while a jump is already in progress.
        /// </summary>
        public bool StartJump(bool resetAiAfterJump = false)
        {
            if (isJumping() == false)
            {
                m_jumpState = JumpState.StartedJump;
                Vehicle.VehicleData.vehicleParams.isJump = true;
                m_resetAiAfterJump = resetAiAfterJump;
                m_jumpStartTime = Time.time;
                return true;
            }
            return false;
        }

        public void UpdateJump()
        {
            // True once 4 seconds have passed since the last StartJump; it forces each state
            // forward so a jump that never lands or never lifts off cannot block the AI.
            bool jumprelease = Time.time - m_jumpStartTime >= 4.0f;
            switch (m_jumpState)
            {        
                case JumpState.InAir:
                    if(Vehicle.IsTouchingGround() || jumprelease)
                    {
                        m_jumpState = JumpState.NotJumping;
                        if (m_resetAiAfterJump)
                        {
                            m_resetAiAfterJump = false;
                            StartRole(m_role,true);
                        }
                    }
                    break;
                case JumpState.StartedJump:
                    // The StartedJump step means a car still on the ground right after jump is
                    // pressed is not taken as already landed.
                    if (Vehicle.IsTouchingGround() == false || jumprelease) //prev. air check
                    {
                        m_jumpState = JumpState.InAir;
                    }
                    break;
            }
        }

        public bool isJumping()
        {
            return m_jumpState != JumpState.NotJumping;
        }

        /// <summary>
        /// Presses jump now, and 0.1 seconds later steers fully left or right with bicycle and jump
        /// held. It does not set the jump state, so isJumping stays false through it.
        /// </summary>
        public void SideJump(bool isLeft)
        {
            if (isJumping()) return;

            m_resetAiAfterJump = false;
            Vehicle.VehicleData.vehicleParams.isJump = true;
            if (isLeft)
            {
                Services.Get<TimerManager>().Schedule(0.1f, ContinueLeftSideJump);
            }
            else
            {
                Services.Get<TimerManager>().Schedule(0.1f, ContinueRightSideJump);
            }
        }

        /// <summary>
        /// Checks the left side (-right) first, so it wins when both sides qualify. Returns false
        /// when the ball lies outside halfMaxAngle of both sides.
        /// </summary>
        public bool SideJumpTowardsBall(Vector3 playerPos, float halfMaxAngle)
        {
            var ballPos = Ball.position;
            if (IsDirectionFromPlayerToPosWithinAngle(playerPos, ballPos, (-Vehicle.transform.right), halfMaxAngle))
            {
                SideJump(true);
                return true;
            }

            if (IsDirectionFromPlayerToPosWithinAngle(playerPos, ballPos, (Vehicle.transform.right), halfMaxAngle))
            {
                SideJump(false);
                return true;
            }

            return false;
        }

        public bool IsDirectionFromPlayerToPosWithinAngle(Vector3 playerPos, Vector3 targetPos, Vector3 dir, float halfAngle)
        {
            // Capped at 90, so the widest accepted region is the half-plane in front of dir.
            // Vector3.Angle is never negative, so the lower bound always holds.
            if (halfAngle > 90)
            {
                halfAngle = 90;
            }

            float angle = GetAngleToPoint(playerPos, targetPos, dir);
            return angle >= -halfAngle && angle <= halfAngle;
        }

        public float GetAngleToPoint(Vector3 point)
        {
            return GetAngleToPoint(GetPosition(), point, Vehicle.transform.forward);
        }

        /// <summary>
        /// Returns the unsigned angle in degrees, 0 to 180, between facingDir and the direction to
        /// point in the XZ plane. It does not tell left from right.
        /// </summary>
        public float GetAngleToPoint(Vector3 playerPos, Vector3 point, Vector3 facingDir)
        {
            //Project onto XZ plane.
            playerPos.y = 0;
            point.y = 0;
            facingDir.y = 0;

            var dir = point - playerPos;
            float angle = Vector3.Angle(dir.normalized, facingDir);
            return angle;
        }
        #endregion MovementHelpers

        /// <summary>
        /// Maps team-relative zones to physical ones. For Red, offense is C, D and BlueGoal and
        /// defense is B, A and RedGoal; any other team gets the mirror. Example: DefenseGoal for
        /// Blue gives BlueGoal. Physical and unlisted values are returned unchanged.
        /// </summary>
        public ZoneType GetPhysicalZone(ZoneType type)
        {
            if (Team == TeamType.Red)
            {
                switch (type)
                {
                    case ZoneType.OffenseMid:
                        return ZoneType.C;
                    case ZoneType.OffenseZone:
                        return ZoneType.D;
                    case ZoneType.OffenseGoal:
                        return ZoneType.BlueGoal;
                    case ZoneType.DefenseMid:
                        return ZoneType.B;
                    case ZoneType.DefenseZone:
                        return ZoneType.A;
                    case ZoneType.DefenseGoal:
                        return ZoneType.RedGoal;
                }
            }
            else
            {
                switch (type)
                {
                    case ZoneType.DefenseMid:
                        return ZoneType.C;
                    case ZoneType.DefenseZone:
                        return ZoneType.D;
                    case ZoneType.DefenseGoal:
                        return ZoneType.BlueGoal;
                    case ZoneType.OffenseMid:
                        return ZoneType.B;
                    case ZoneType.OffenseZone:
                        return ZoneType.A;
                    case ZoneType.OffenseGoal:
                        return ZoneType.RedGoal;
                }
            }

            return type;
        }
        
        #region TimerCallbacks
        private void ContinueLeftSideJump(Timer timer)
        {
            ContinueSideJump(-1);
        }

        private void ContinueRightSideJump(Timer timer)
        {
            ContinueSideJump(1);
        }

        /// <summary>
        /// steerValue -1 steers fully left and 1 fully right, with bicycle and jump held.
        /// </summary>
        private void ContinueSideJump(float steerValue)
        {
            if(this == null)
            {
                return;
            }

            Vehicle.VehicleData.vehicleParams.steering.x = steerValue;
            Vehicle.VehicleData.vehicleParams.isBicycle = true;
            Vehicle.VehicleData.vehicleParams.isJump = true;
        }

        private void OnDelayedJumpTimeUp(Timer timer)
        {
            Jump();
        }

        private void ContinueJump(Timer timer)
        {
            if(this == null)
            {
                return;
            }

            Vehicle.VehicleData.vehicleParams.isJump = true;
            Vehicle.VehicleData.vehicleParams.steering.y = 1;
            Vehicle.VehicleData.vehicleParams.isBicycle = true;
        }

        private bool IsInZone(ZoneType zone, Vector3 pos)
        {
            // Bounds.Contains counts points on the box faces as inside.
            return Zones[(int)zone].Contains(pos);
        }

        /// <summary>
        /// Steering is the signed angle to the target divided by SteeringValue times a speed-scaled
        /// angle, clamped to [-1, 1]. Mathf.Lerp clamps speed/NormalSpeed to 0..1, so at or above
        /// NormalSpeed the high angle applies. Example: angle 30, SteeringValue 1 and scaled angle
        /// 60 give steering 0.5.
        /// </summary>
        private void MoveTowards(Vector2 target, float accel = 1, bool boost = false, bool isReverse = false)
        {
            Vector2 xzPos;

            var facingDir = Vehicle.transform.forward;
            if(isReverse)
            {
                facingDir *= -1;
                accel = -accel;
            }

            var worldPos = Vehicle.transform.position;
            xzPos.x = worldPos.x;
            xzPos.y = worldPos.z;

            Vector3 movDir = new Vector3(target.x - xzPos.x, 0, target.y - xzPos.y);

            float angle = Vector3.Angle(movDir, facingDir);

            // In Unity's left-handed axes, a positive cross y means the target is to the left, so
            // left turns get negative steering, matching MoveForward.
            if (Vector3.Cross(movDir, facingDir).y > 0)
                angle = -angle;

            // Velocity based
            float velocityBasedSteeringAngle = Mathf.Lerp(Vehicle.VehicleData.PhysicAttr.SteeringLowAngle, Vehicle.VehicleData.PhysicAttr.SteeringHighAngle, Vehicle.VehicleData.vehicleSimulate.GetCurrentSpeed() / Vehicle.VehicleData.PhysicAttr.NormalSpeed);
            float steering = angle / (Vehicle.VehicleData.PhysicAttr.SteeringValue * velocityBasedSteeringAngle);
            steering = Mathf.Clamp(steering, -1f, 1f);
            Vehicle.VehicleData.vehicleParams.steering.x = steering;
            Vehicle.VehicleData.vehicleParams.throttle = accel;
            Vehicle.VehicleData.vehicleParams.isBoost = boost;

            m_isActivelyMoving = true;
        }

        /// <summary>
        /// Full left (-1) or right (1) steering with the given throttle. Boost is not changed here.
        /// </summary>
        public void MoveForward(bool left, float accel)
        {
            float steering = left ? -1f : 1f;
            Vehicle.VehicleData.vehicleParams.steering.x = steering;
            Vehicle.VehicleData.vehicleParams.throttle = accel;

            m_isActivelyMoving = true;
        }
        #endregion TimerCallbacks

        /// <summary>
        /// Runs when a behavior finishes. Coin game modes restart CoinGame, and other modes choose
        /// a role from the ball's zone. force makes the restart happen even when the role is
        /// unchanged.
        /// </summary>
        private void OnAIDone(NodeResult result)
        {
            if (Services.Get<NetworkDataManager>().GameMode == GameMode.CoinGame_1 || Services.Get<NetworkDataManager>().GameMode == GameMode.CoinGame_2 || Services.Get<NetworkDataManager>().GameMode == GameMode.CoinGame_3)
            {
                StartRole((int)Role.CoinGame, true);
            }
            else
            {
                StartRole(DetermineNewRole(), true);
            }
        }
    }
}
