using System.Collections.Generic;
using BulletUnity;
using ELNONEX.AI;
using ELNONEX.Collections;
using ELNONEX.Networking.Messages;
using ELNONEX.Utils;
using ri.MainGame;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;

namespace ELNONEX
{
	/// <summary>
	/// Runs the match world: it gives each car the controller that drives it (local player,
	/// remote player, AI or server puppet), steps the physics at the fixed rate with the
	/// controllers around each step, and keeps client and server in step through time frame
	/// states (the server sends one after each step; a client applies the latest it received
	/// before its next step).
	/// </summary>
	public class WorldSimulator
	{
		/// <summary>
		/// The world of the match being played.
		/// </summary>
		public static WorldSimulator instance;

		/// <summary>
		/// The zones of the field (the goal mouths, then four strips across), as the AI reads them.
		/// </summary>
		private static readonly Bounds[] FIELD_ZONES =
		{
			new Bounds(new Vector3(0, 0, -20.5f), new Vector3(9, 100, 5)),
			new Bounds(new Vector3(0, 0, 20.5f), new Vector3(9, 100, 5)),
			new Bounds(new Vector3(0, 0, -15f), new Vector3(40, 100, 12)),
			new Bounds(new Vector3(0, 0, -4.5f), new Vector3(30, 100, 9)),
			new Bounds(new Vector3(0, 0, 4.5f), new Vector3(30, 100, 9)),
			new Bounds(new Vector3(0, 0, 15f), new Vector3(40, 100, 12)),
		};
		private const int SHOOTING_BUCKETS = 10;

		public GameVehicleManager gameVehicleManager;
		public Ball Ball;

		private int m_serialNum;
		private bool m_hasTimeFrameState;
		private TimeFrameState.Data m_timeFrameState;
		private Bucket<float>[] m_shootingBuckets;

		public WorldSimulator()
		{
			instance = this;
			gameVehicleManager = Services.Get<GameVehicleManager>();

			// Shot spread of each AI level, widest for the weakest.
			m_shootingBuckets = new Bucket<float>[SHOOTING_BUCKETS];
			float max = 2.0f;
			float step = max / SHOOTING_BUCKETS;
			for (int i = 0; i < SHOOTING_BUCKETS; i++)
			{
				Bucket<float> bucket = new Bucket<float>(2);
				bucket.AddItem(max - (i + 1) * step);
				bucket.AddItem(max - (i + 1) * step);
				m_shootingBuckets[i] = bucket;
			}

			// The AI cars' behaviour trees name these nodes, so the parser must know them before
			// the first car is built.
			RegisterAIBehaviour();
		}

		/// <summary>
		/// Puts a car in the world at its start place, driven by the given kind of controller.
		/// </summary>
		public void AddVehicle(BulletVehicle vehicle, BRigidBody rigidBody, TeamType team, ControllerType controller, Vector3 startPosition, Quaternion rotation, byte playerId, long userId)
		{
			VehicleSimulationData data = new VehicleSimulationData(rigidBody);
			data.playerId = playerId;
			data.userId = userId;
			data.startPos = startPosition;
			data.startRotate = rotation;
			vehicle.TeamType = team;
			vehicle.SetData(data);
			// The match stats name the car's player, by which the server adds the player's user.
			vehicle.m_StatsData.playerId = playerId;
			data.SetPosition(startPosition);
			data.SetRotation(rotation);

			vehicle.CtrlType = controller;
			vehicle.CtrlObj = CreateController(controller, data);
			gameVehicleManager.AddVehicle(vehicle);
		}

		private VehicleCtrl CreateController(ControllerType controller, VehicleSimulationData data)
		{
			switch (controller)
			{
				case ControllerType.Local:
					return new VehicleCtrlLocalPlayer(data);
				case ControllerType.Single:
					// The player's own car of an online match: driven here and sent to the server,
					// whose state frames correct it.
					if (!Services.Get<NetworkDataManager>().IsSinglePlayer())
					{
						return new VehicleCtrlLocalPlayer(data);
					}
					return new VehicleCtrlSinglePlayer(data);
				case ControllerType.SinglePlayer:
					return new VehicleCtrlSinglePlayer(data);
				case ControllerType.Ai:
					return CreateAI(data);
				case ControllerType.Puppet:
					return new VehicleCtrlPuppet(data);
				default:
					return new VehicleCtrlRemotePlayer(data);
			}
		}

		private VehicleCtrlAI CreateAI(VehicleSimulationData data)
		{
			VehicleCtrlAI ai = new VehicleCtrlAI(data);
			ai.SetZones(FIELD_ZONES);
			int level = Mathf.Clamp(Services.Get<MainGameDataManager>().AiLevel - 1, 0, SHOOTING_BUCKETS - 1);
			ai.SetShooting(m_shootingBuckets, level);
			ai.SetAIID(data.playerId);
			ai.BuildAI();
			return ai;
		}

		/// <summary>
		/// A player who left (or never loaded) is driven by the AI from now on.
		/// </summary>
		public void ControlByAI(byte playerId)
		{
			BulletVehicle vehicle = gameVehicleManager.GetBulletVehicle(playerId);
			if (vehicle == null)
			{
				return;
			}
			if (vehicle.CtrlObj != null)
			{
				vehicle.CtrlObj.Destroy();
			}
			vehicle.CtrlType = ControllerType.Ai;
			vehicle.CtrlObj = CreateAI(vehicle.VehicleData);
		}

		private List<VehicleCtrl> GetControllers()
		{
			var controllers = new List<VehicleCtrl>();
			BulletVehicle[] vehicles = gameVehicleManager.GetAllBulletVehicles();
			for (int i = 0; i < vehicles.Length; i++)
			{
				if (vehicles[i] != null && vehicles[i].CtrlObj != null)
				{
					controllers.Add(vehicles[i].CtrlObj);
				}
			}
			return controllers;
		}

		/// <summary>
		/// Once a frame: the controllers read their input.
		/// </summary>
		public void OnUpdate()
		{
			List<VehicleCtrl> controllers = GetControllers();
			for (int i = 0; i < controllers.Count; i++)
			{
				controllers[i].OnUpdate();
			}
		}

		/// <summary>
		/// One fixed step: the latest state from the server is applied, the controllers act, the
		/// physics world steps and the controllers see the result. Returns true once the step ran.
		/// </summary>
		public bool StepSimulation()
		{
			List<VehicleCtrl> controllers = GetControllers();
			if (m_hasTimeFrameState)
			{
				ApplyTimeFrameState(controllers);
				m_hasTimeFrameState = false;
			}

			for (int i = 0; i < controllers.Count; i++)
			{
				controllers[i].OnFixedUpdateStarted();
				controllers[i].OnFixedUpdate();
			}
			BulletUtils.SimulatePhysics();
			for (int i = 0; i < controllers.Count; i++)
			{
				controllers[i].AfterLocalPlayerSimulate();
				controllers[i].AfterPhysSimulation();
			}
			m_serialNum++;
			return true;
		}

		private void ApplyTimeFrameState(List<VehicleCtrl> controllers)
		{
			TimeFrameState.PlayerData[] players = m_timeFrameState.players;
			for (int p = 0; players != null && p < players.Length; p++)
			{
				for (int i = 0; i < controllers.Count; i++)
				{
					if (controllers[i].GetId() == players[p].playerId)
					{
						controllers[i].ProcessTimeFrameStateData(m_timeFrameState.serialNum, players[p]);
					}
				}
			}
			if (Ball != null)
			{
				Ball.SetPosition(m_timeFrameState.ballPosition);
				Ball.SetRotation(m_timeFrameState.ballRotation);
				Ball.SetVelocity(m_timeFrameState.ballVelocity);
				Ball.SetAngularVelocity(m_timeFrameState.ballAngularVelocity);
			}
		}

		/// <summary>
		/// The latest state from the server, applied at the next step.
		/// </summary>
		public void SetTimeFrameState(TimeFrameState.Data data)
		{
			m_timeFrameState = data;
			m_hasTimeFrameState = true;
		}

		public void ClearTimeFrameState()
		{
			m_hasTimeFrameState = false;
		}

		/// <summary>
		/// The server tells the clients where every car and the ball are after the step.
		/// </summary>
		public void SendTimeFrameState()
		{
			BulletVehicle[] vehicles = gameVehicleManager.GetAllBulletVehicles();
			var players = new List<TimeFrameState.PlayerData>();
			for (int i = 0; i < vehicles.Length; i++)
			{
				if (vehicles[i] == null || vehicles[i].VehicleData == null)
				{
					continue;
				}
				VehicleSimulationData data = vehicles[i].VehicleData;
				TimeFrameState.PlayerData player = new TimeFrameState.PlayerData();
				player.playerId = data.playerId;
				player.position = data.GetPosition();
				player.rotation = data.GetRotation();
				player.velocity = data.rigidBody.velocity;
				player.angularVelocity = data.rigidBody.angularVelocity;
				player.vehicleParams = data.vehicleParams;
				player.vehicleState = data.physicState;
				player.boostValue = vehicles[i].CtrlObj != null ? vehicles[i].CtrlObj.BoostValue : 0f;
				players.Add(player);
			}

			TimeFrameState.Data state = new TimeFrameState.Data();
			state.serialNum = m_serialNum;
			state.players = players.ToArray();
			if (Ball != null)
			{
				state.ballPosition = Ball.GetPosition();
				state.ballRotation = Ball.GetRotation();
				state.ballVelocity = Ball.GetVelocity();
				state.ballAngularVelocity = Ball.GetAngularVelocity();
			}
			Services.Get<ELNONEX.Networking.Server.DedicatedServer>().SendTimeFrameState(state);
		}

		/// <summary>
		/// Whether a point lies in a zone of the field, team-relative zones (offense, defense)
		/// read from that team's side; the ball zone is wherever the ball is.
		/// </summary>
		public bool IsPointInZone(Vector3 position, TeamType team, ZoneType zone)
		{
			ZoneType physicalZone = GetPhysicalZone(zone, team);
			if (physicalZone == ZoneType.BallZone)
			{
				return Ball != null && GetZoneOf(Ball.GetPosition()) == GetZoneOf(position);
			}
			if (physicalZone < ZoneType.RedGoal || (int)physicalZone >= FIELD_ZONES.Length)
			{
				return false;
			}
			Bounds bounds = FIELD_ZONES[(int)physicalZone];
			return position.x >= bounds.min.x && position.x <= bounds.max.x
				&& position.z >= bounds.min.z && position.z <= bounds.max.z;
		}

		private static ZoneType GetZoneOf(Vector3 position)
		{
			for (int i = 0; i < FIELD_ZONES.Length; i++)
			{
				if (position.z >= FIELD_ZONES[i].min.z && position.z <= FIELD_ZONES[i].max.z
					&& position.x >= FIELD_ZONES[i].min.x && position.x <= FIELD_ZONES[i].max.x)
				{
					return (ZoneType)i;
				}
			}
			return ZoneType.Invalid;
		}

		/// <summary>
		/// Red attacks the Blue goal (positive z), Blue the Red goal.
		/// </summary>
		private static ZoneType GetPhysicalZone(ZoneType zone, TeamType team)
		{
			bool red = team == TeamType.Red;
			switch (zone)
			{
				case ZoneType.OffenseMid: return red ? ZoneType.C : ZoneType.B;
				case ZoneType.OffenseZone: return red ? ZoneType.D : ZoneType.A;
				case ZoneType.OffenseGoal: return red ? ZoneType.BlueGoal : ZoneType.RedGoal;
				case ZoneType.DefenseMid: return red ? ZoneType.B : ZoneType.C;
				case ZoneType.DefenseZone: return red ? ZoneType.A : ZoneType.D;
				case ZoneType.DefenseGoal: return red ? ZoneType.RedGoal : ZoneType.BlueGoal;
				default: return zone;
			}
		}

		private static void RegisterAIBehaviour()
		{
			ELNONEX.AI.Parser.BehaviorParser behaviorParser = Services.Get<ELNONEX.AI.Parser.BehaviorParser>();
			behaviorParser.addNodeBank<AmIClosestTeamMemberToBall>();
			behaviorParser.addNodeBank<AmIInZone>();
			behaviorParser.addNodeBank<DefendGoal>();
			behaviorParser.addNodeBank<DistanceToBallLT>();
			behaviorParser.addNodeBank<DistanceToGoalCenterGT>();
			behaviorParser.addNodeBank<DistanceToGoalLT>();
			behaviorParser.addNodeBank<FaceBall>();
			behaviorParser.addNodeBank<FaceGoal>();
			behaviorParser.addNodeBank<HaveBoostPercent>();
			behaviorParser.addNodeBank<IsBallInZone>();
			behaviorParser.addNodeBank<IsBallNearXCenter>();
			behaviorParser.addNodeBank<IsBoostCloserThanBall>();
			behaviorParser.addNodeBank<IsBoostCloserThanCenter>();
			behaviorParser.addNodeBank<IsBoostCloserThanGoal>();
			behaviorParser.addNodeBank<IsTipOff>();
			behaviorParser.addNodeBank<ELNONEX.AI.Jump>();
			behaviorParser.addNodeBank<ELNONEX.AI.Log>();
			behaviorParser.addNodeBank<MoveToCenter>();
			behaviorParser.addNodeBank<MoveToClosestBoost>();
			behaviorParser.addNodeBank<MoveToFrontOfZone>();
			behaviorParser.addNodeBank<MoveToGoalCenter>();
			behaviorParser.addNodeBank<PersueBallTillHit>();
			behaviorParser.addNodeBank<PersueBallWithin>();
			behaviorParser.addNodeBank<PositionSelfToHitballInZone>();
			behaviorParser.addNodeBank<ELNONEX.AI.Random>();
			behaviorParser.addNodeBank<ShootOnGoal>();
			behaviorParser.addNodeBank<IsBallInFrontHalfOfZone>();
			behaviorParser.addNodeBank<PositionSelfToHitFromSide>();
			behaviorParser.addNodeBank<IsTeammateInZone>();
			behaviorParser.addNodeBank<SwapRoles>();
		}
	}
}
