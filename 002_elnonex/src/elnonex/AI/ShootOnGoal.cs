using System;
using ri;
using ELNONEX.AI.Core;
using ELNONEX.Event;
using UnityEngine;

namespace ELNONEX.AI
{
	/// <summary>
	/// Behaviour-tree step that steers the car onto the ball and tries to strike it towards goal.
	/// It succeeds once this car hits the ball and fails once it gets past it.
	/// </summary>
	public class ShootOnGoal : Node
	{

		private GameEventListener m_eventListener;
		private Guid m_vehicleId;
		private bool m_hitBallLastFrame;
		private bool m_boost;
		private const float HalfMaxBallShootingAngle = 5f;
	    private const float HalfMaxGoalShootingAngle = 2.5f;

		public override bool SetParameter(string name, string value)
		{
			if (name == "boost" && Boolean.TryParse(value, out m_boost))
			{
				return true;
			}
			return false;
		}

		protected override void OnReset()
		{
			// The listener is destroyed on reset so a re-initialised node does not stack a second
			// ball-hit subscription.
			if (m_eventListener != null)
			{
				m_eventListener.Destroy();
			}
			m_eventListener = null;

			m_hitBallLastFrame = false;
		}

		protected override void OnInitialize(AiData data)
		{
			// A null Data leaves m_vehicleId unset and creates no listener, so this node can never
			// see its own hit.
			VehicleAIData vehicleData = (VehicleAIData)data.Data;
			if (vehicleData == null)
			{
				return;
			}

			m_vehicleId = vehicleData.Vehicle.GetUniqueID();
			m_eventListener = new GameEventListener();
			m_eventListener.ListenForEvent(EGameEvents.MainGame_OnHitBall, OnBallHit, 0);
		}

		protected override NodeResult OnUpdate(AiData data)
		{
			// Set by OnBallHit when this car touched the ball, so the shot counts as done.
			if (m_hitBallLastFrame)
			{
				return NodeResult.Success;
			}

			VehicleAIData vehicleData = (VehicleAIData)data.Data;
			if (vehicleData == null)
			{
				return NodeResult.Failure;
			}

			// Height is zeroed on both points so distances and the past-ball test work on the
			// ground plane only.
			Vector3 pos = vehicleData.GetPosition();
			pos.y = 0;
			Vector3 ballPos = vehicleData.Ball.position;
			ballPos.y = 0;

			float distance = Vector3.Distance(pos, ballPos);
			Vector3 backOfGoal = vehicleData.GetBackOfGoal(false);

			// if player is past the ball, along the attack towards the back of the goal it shoots at:
			// it fails, so the tree's next step gets it back behind the ball
			if ((pos.z - ballPos.z) * backOfGoal.z > 0)
			{
				return NodeResult.Failure;
			}

		    // The strike point is one unit ahead of the car. For example, facing +z from (0,0,0)
		    // it is (0,0,1).
		    Vector3 shootPoint = pos + (vehicleData.GetFacing() * 1.0f);
            float shootDist = Vector3.Distance(shootPoint, ballPos);
			// check ball is within range and we can shoot at goal
			if (vehicleData.isJumping() == false &&
			    shootDist < 3.0f &&
				(vehicleData.IsDirectionFromPlayerToPosWithinAngle(shootPoint, backOfGoal, vehicleData.Vehicle.transform.right, HalfMaxGoalShootingAngle) ||
				vehicleData.IsDirectionFromPlayerToPosWithinAngle(shootPoint, backOfGoal, -vehicleData.Vehicle.transform.right, HalfMaxGoalShootingAngle)))
			{
				if (vehicleData.SideJumpTowardsBall(shootPoint, HalfMaxBallShootingAngle))
				{
					return NodeResult.Running;
				}
			}

			// check ball is above and within range
			if (vehicleData.isJumping() == false &&
				distance < 2.0f &&
				vehicleData.IsBallAbovePlayer())
			{
				vehicleData.Jump(false);
				RiDebug.LogFormat("AI: {0} - {1}", vehicleData.Name, "is jumping to hit ball");
			}

			// Always drives towards the ball while running, even on the frame a jump started.
			vehicleData.MoveTowards(ballPos, 1f, m_boost);
			return NodeResult.Running;
		}

		/// <summary>
		/// Only hits by this node's own vehicle count; hits by other cars are ignored.
		/// </summary>
		private EventResult OnBallHit(object data)
		{
			if (data != null)
			{
				var vehicle = (BulletVehicle)data;
				if (vehicle != null && m_vehicleId == vehicle.GetUniqueID())
				{
					m_hitBallLastFrame = true;
				}
			}
			return null;
		}
	}
}
