/*
 * Snapshot of the match as seen by one AI vehicle. It wraps that vehicle, the ball, every
 * BoostNode found, and every other vehicle, split into teammates and opponents by team. GetTargets
 * hands these out by Target kind to considerations and actions. Blackboard is an open int-keyed
 * store.
 */
using System.Collections.Generic;
using ELNONEX.AI.Utility.Data;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.AI.Utility
{
	public class DecisionContext
	{
		private VehicleTargetInfo m_self;
		private BallTargetInfo m_ball;
		private List<ITargetInfo> m_opponents = new List<ITargetInfo>();
		private List<ITargetInfo> m_teammates = new List<ITargetInfo>();
		private List<ITargetInfo> m_boostNodes = new List<ITargetInfo>();
		public Dictionary<int, object> Blackboard = new Dictionary<int, object>();

		public DecisionContext(VehicleCtrlAI aiVehicle)
		{
			var gameVehicles = Services.Get<GameVehicleManager>();
			var self = gameVehicles.GetGameVehicle(aiVehicle.GetId());
			var team = self.vehicleData.BulltVehicleObj.TeamType;
			m_self = new VehicleTargetInfo(self);

			for (int i = 0; i < gameVehicles.GetNumGameVehicles(); i++)
			{
				GameVehicle gv = gameVehicles.GetGameVehicleByIdx(i);
				// Null entries and the AI's own vehicle, matched by playerId, are left out of both
				// lists.
				if (gv == null || gv.vehicleData.playerId == self.vehicleData.playerId)
				{
					continue;
				}
				
				var otherTeam = gv.vehicleData.BulltVehicleObj.TeamType;
				if (otherTeam == team)
				{
					m_teammates.Add(new VehicleTargetInfo(gv));
				}
				else
				{
					m_opponents.Add(new VehicleTargetInfo(gv));
				}
			}

			m_ball = new BallTargetInfo(Services.Get<WorldSimulator>().Ball);

			// FindObjectsOfTypeAll also returns inactive objects.
			BoostNode[] boosts = Resources.FindObjectsOfTypeAll<BoostNode>();
			for (int i = 0; i < boosts.Length; i++)
			{
				m_boostNodes.Add(new BoostTargetInfo(boosts[i]));
			}
		}

		public VehicleTargetInfo GetSelf()
		{
			return m_self;
		}

		public BallTargetInfo GetBall()
		{
			return m_ball;
		}

		public List<ITargetInfo> GetTargets(Target type)
		{
			switch (type)
			{
				case Target.Ball:
					// Ball and Self get a fresh one-element list. The other kinds return the
					// context's own lists, so a caller that edits them changes the context.
					return new List<ITargetInfo>() { m_ball };
				case Target.BoostNode:
					return m_boostNodes;
				case Target.Self:
					return new List<ITargetInfo>() { m_self };
				case Target.Opponent:
					return m_opponents;
				case Target.Teammate:
					return m_teammates;
			}

			// Any other kind gives null, which the considerations check for.
			return null;
		}
	}
}
