/*
 * Decides, on the server, which achievements each vehicle earns and keeps a per-vehicle count of
 * them. A goal is turned into MainGame_StatusMessageServer events, which this task also handles.
 * Each accepted achievement updates the team accolade, is sent to the player (raised locally in
 * free play with AI, otherwise sent through the dedicated server), and is counted in the vehicle's
 * recorder, where repeat rules can award further achievements. When scores are calculated, those
 * counts are multiplied by each achievement's points. Achievements are dropped while the
 * time-frame state is on or the game step is Replay, and both flags are kept from their own
 * events.
 */
using System.Collections.Generic;
using UnityEngine;

using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Utils;

using ELNONEX.RB.Data;
using ELNONEX.HTTPRequests;
using ELNONEX.Networking.Server;
using ri.MainGame;
using Services = ELNONEX.Utils.Services;

/// <summary>
/// Status message task.
/// </summary>
public class StatusMessageServerTask : ELNONEX.StateManagement.Task
{
	private Timer 				    m_queueCheckTimer;
	private bool 					m_isTimeFrameState;
	private ELNONEX.RB.Enums.GameStep    m_gameStep;
	private EventManager 			m_eventManager;

	/// <summary>
	/// Initializes a new instance of the <see cref="StatusMessageServerTask"/> class.
	/// </summary>
	public StatusMessageServerTask()
	{
		m_eventManager = Services.Get<EventManager>();
		LoadData ();
		ListenForEvent(EGameEvents.MainGame_StatusMessageServer, OnStatusMessageFire);
		ListenForEvent (EGameEvents.MainGame_Goal, OnGoal);
		ListenForEvent(EGameEvents.Bullet_IsTimeFrameState, OnIsTimeFrameState);
		ListenForEvent(EGameEvents.MainGame_GameStepChanged, OnStepChanged);

		ListenForEvent (EGameEvents.MainGame_CalculateScore, OnCalculateScore);
		ListenForEvent (EGameEvents.MainGame_CountDownOver, OnCountDownOver);
	}

	/// <summary>
	/// Pause this instance.
	/// </summary>
	public override void Pause()
	{
		Show(false);
	}

	/// <summary>
	/// Resume this instance.
	/// </summary>
	public override void Resume()
	{
		Show(true);
	}

	/// <summary>
	/// Show the specified show.
	/// </summary>
	/// <param name="show">Show.</param>
	public override void Show(bool show)
	{
	}

	/// <summary>
	/// Update the specified deltaTime.
	/// </summary>
	/// <param name="deltaTime">Delta time.</param>
	public override void Update(float deltaTime)
	{
	}

	/// <summary>
	/// Destroy this instance.
	/// </summary>
	public override void Destroy()
	{
		base.Destroy();

		if (m_queueCheckTimer != null)
		{
			Services.Get<TimerManager>().Remove(m_queueCheckTimer);
			m_queueCheckTimer = null;
		}
	}

	/// <summary>
	/// Loads the data.
	/// </summary>
	private void LoadData()
	{
		// Requests scoring data once, when the task is built. The handlers below return early
		// whenever MainGameDataManager has no achievement settings.
		GetScoringPointData.Send ();
	}

	/// <summary>
	/// Raises the goal event.
	/// </summary>
	/// <returns>The goal.</returns>
	/// <param name="eventData">Event data.</param>
	private EventResult OnGoal(object eventData)
	{
		var data = (GameEvents.EventGoalData)eventData;
		// A bash-in is reported for its own vehicle regardless of who scored, and before the
		// scorer checks below.
		if (data.bashInVehicle != null)
		{
			m_eventManager.SendEvent (EGameEvents.MainGame_StatusMessageServer, new AchievementStatsData(data.bashInVehicle, AchievementSettings.AchievementType.BASH_IN));
		}

		var collisionCar = Services.Get<AccoladeManager> ().LastCollisionCar;
		// The last car to touch the ball earns goal achievements only if its team is the scoring
		// team. A last touch by the other team awards nothing here, not even the assist.
		if (collisionCar != null && collisionCar.TeamType == data.GoalTeam)
		{
			// Exactly one goal type is sent, picked in this priority order: overtime, long,
			// aerial, bicycle, backwards, then plain goal. For example, an aerial hit scored in
			// overtime yields only OVERTIME_GOAL.
			if (Services.Get<AccoladeManager>().IsOverTime)
			{
				m_eventManager.SendEvent (EGameEvents.MainGame_StatusMessageServer, new AchievementStatsData(collisionCar, AchievementSettings.AchievementType.OVERTIME_GOAL));
			}
			else if (data.m_IsLongGoal)
			{
				m_eventManager.SendEvent(EGameEvents.MainGame_StatusMessageServer, new AchievementStatsData(collisionCar, AchievementSettings.AchievementType.LONG_GOAL));
			}
			else if (collisionCar.m_speHitBeforeGoal == AchievementSettings.AchievementType.AERIAL_HIT)
			{
				m_eventManager.SendEvent (EGameEvents.MainGame_StatusMessageServer, new AchievementStatsData(collisionCar, AchievementSettings.AchievementType.AERIAL_GOAL));
			}
			else if (collisionCar.m_speHitBeforeGoal == AchievementSettings.AchievementType.BICYCLE_HIT)
			{
				m_eventManager.SendEvent (EGameEvents.MainGame_StatusMessageServer, new AchievementStatsData(collisionCar, AchievementSettings.AchievementType.BICYCLE_GOAL));
			}
			else if (collisionCar.m_isBackHit)
			{
				m_eventManager.SendEvent (EGameEvents.MainGame_StatusMessageServer, new AchievementStatsData(collisionCar, AchievementSettings.AchievementType.BACKWARDS_GOAL));
			}
			else {
				m_eventManager.SendEvent (EGameEvents.MainGame_StatusMessageServer, new AchievementStatsData(collisionCar, AchievementSettings.AchievementType.GOAL));
			}

			if (Services.Get<AccoladeManager> ().checkAssist ())
			{
				// The assist is credited to the second-last car to touch the ball, whenever
				// checkAssist returns true.
				m_eventManager.SendEvent (EGameEvents.MainGame_StatusMessageServer, new AchievementStatsData(Services.Get<AccoladeManager> ().SecondLastCollisionCar, AchievementSettings.AchievementType.ASSIST));
			}

		}
		return null;
	}

	private EventResult OnStatusMessageFire(object data)
	{
		// Dropped outright rather than deferred, so achievements during the time-frame state or a
		// replay are never counted.
		if (m_isTimeFrameState || m_gameStep == ELNONEX.RB.Enums.GameStep.Replay)
		{
			return null;
		}

		var statsData = (AchievementStatsData)data;
		AchievementSettings achievementSettings = Services.Get<MainGameDataManager>().GetAchievementSettings();
		if (achievementSettings == null)
		{
			return null;
		}

		if (achievementSettings.GetAchievementData (statsData.type) == null)
		{
			RiDebug.LogError(string.Format("no this type = {0} can access", statsData.type));
			return null;
		}

		if (Services.Get<AccoladeManager> ().LastCollisionCar != null)
		{
			// The accolade slot follows the team of the last collision car, not the vehicle in
			// statsData. Any team other than Blue writes OrangeAccolade.
			if (Services.Get<AccoladeManager>().LastCollisionCar.TeamType == TeamType.Blue)
			{
				Services.Get<AccoladeManager>().BlueAccolade = statsData.type;
			}
			else
			{
				Services.Get<AccoladeManager>().OrangeAccolade = statsData.type;
			}

		}
		// AI vehicles get no message, but they still reach CheckRepeatAchievement below and so
		// still score.
		if (!statsData.vehicle.GetIsAI())
		{
			if (Services.Get<NetworkDataManager>().GameMode == GameMode.Practice_FreePlayWithAI)
			{
				// Raised as MainGame_StatusMessage, which StatusMessageTask and ReplayTask in this
				// program listen for.
				Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_StatusMessage, statsData.type);
			}
			else
			{
				Services.Get<DedicatedServer>().SendPlayerAchievement(statsData);
			}
		}

		CheckRepeatAchievement (statsData.vehicle, statsData.type);

		return null;
	}

	/// <summary>
	/// Ons the is time frame state.
	/// </summary>
	/// <returns>The is time frame state.</returns>
	/// <param name="data">Data.</param>
	private EventResult OnIsTimeFrameState(object data)
	{
		m_isTimeFrameState = (bool)data;
		return null;
	}
	
	/// <summary>
	/// Ons the step changed.
	/// </summary>
	/// <returns>The step changed.</returns>
	/// <param name="data">Data.</param>
	private EventResult OnStepChanged(object data)
	{
		m_gameStep = (ELNONEX.RB.Enums.GameStep)data;
		return null;
	}

	/// <summary>
	/// Counts one more of the type for this vehicle, then checks each repeat rule that covers the
	/// type. The counts of all types in a rule are summed, and when the sum is a multiple of
	/// repeatCount, the rule's own type is awarded through OnStatusMessageFire. That award is
	/// counted in turn and can trigger further rules. Example: a rule with repeatCount 3 covers
	/// types A and B, and the vehicle holds A 1 and B 1. Another A makes A 2, so times is 2 + 1 =
	/// 3, 3 % 3 = 0, and the rule's type fires.
	/// </summary>
	private void CheckRepeatAchievement(BulletVehicle vehicle, AchievementSettings.AchievementType achievementType)
	{
		if (vehicle.m_achievementRecorder.ContainsKey(achievementType))
		{
			vehicle.m_achievementRecorder[achievementType]++;
		}
		else
		{
			vehicle.m_achievementRecorder.Add(achievementType, 1);
		}

		if (Services.Get<MainGameDataManager>().GetAchievementSettings() == null)
			return;
		
		List<AchievementSettings.AchievementData> list = Services.Get<MainGameDataManager>().GetAchievementSettings().GetRepeatAchievementDatas();
		int count = list.Count;
		if (count == 0)
		{
			return;
		}

		AchievementSettings.AchievementData data = null;
		for (int i = 0; i < count; i++)
		{
			data = list[i];
			if (data != null && data.IsRepeatType(achievementType))
			{
				//超過數量額外給予成就點數
				int times = vehicle.m_achievementRecorder[achievementType];
				foreach (KeyValuePair<AchievementSettings.AchievementType,int> KVP in vehicle.m_achievementRecorder)
				{
					if (data.IsRepeatType(KVP.Key) && KVP.Key != achievementType)
					{
						times = times + KVP.Value;
					}
				}

				if ((times % data.repeatCount) == 0)
				{
					// fix 優化規格 hT不出現在way to goal裡過
					if (data.type == AchievementSettings.AchievementType.HAT_TRICK && vehicle.m_achievementRecorder.ContainsKey(data.type))
					{
						// For HAT_TRICK, once the vehicle has any recorded hat trick, the whole
						// method returns here and skips the remaining rules too.
						return;
					}

					OnStatusMessageFire(new AchievementStatsData(vehicle, data.type));
				}
			}
		}
	}

	/// <summary>
	/// Raises the calculate score event.
	/// </summary>
	/// <returns>The calculate score.</returns>
	/// <param name="data">Data.</param>
	public EventResult OnCalculateScore(object data)
	{
		// Each car's score is the sum over its recorder of achievementPoint times count. For
		// example, 2 of a 100-point type plus 1 of a 50-point type gives 250. The total is cast to
		// ushort, so totals above 65535 wrap.
		BulletVehicle[] blueCar = Services.Get<GameVehicleManager>().GetCarsByTeam (TeamType.Blue);
		BulletVehicle[] redCar = Services.Get<GameVehicleManager>().GetCarsByTeam (TeamType.Red);

		if (Services.Get<MainGameDataManager>().GetAchievementSettings() == null)
			return null;

		for(int i=0;i<blueCar.Length;i++){

			int score = 0;
			foreach(var kvp in blueCar[i].m_achievementRecorder)
			{
				score += Services.Get<MainGameDataManager>().GetAchievementSettings().GetAchievementData(kvp.Key).achievementPoint * kvp.Value;
			}
			blueCar [i].m_StatsData.score = (ushort)score;
		}

		for (int i = 0; i < redCar.Length; i++)
		{
			int score = 0;
			foreach(var kvp in redCar[i].m_achievementRecorder)
			{
				// Unlike the blue loop, each product is narrowed to ushort before it is added to
				// the int total.
				score +=  (ushort)((Services.Get<MainGameDataManager>().GetAchievementSettings().GetAchievementData(kvp.Key).achievementPoint) * kvp.Value);
			}
			redCar [i].m_StatsData.score = (ushort)score;
		}
		return null;
	}

	/// <summary>
	/// Raises the count down over event.
	/// </summary>
	/// <returns>The count down over.</returns>
	/// <param name="data">Data.</param>
	public EventResult OnCountDownOver(object data)
	{
		Services.Get<AccoladeManager> ().IsGoal = false;
		Services.Get<AccoladeManager> ().resetAccoladeRecord ();
		return null;
	}
}
