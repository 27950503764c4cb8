/*
 * Runs the server side of the coin mini-game modes on top of BaseServerFlowManager, with one
 * subclass per mode. The constructor gets the shared services, subscribes to ball-hit and
 * boost-node events, and takes the boost-node task from an event response. Ball hits are filtered
 * here and passed on to the virtual OnBallHitEvent. An eaten boost node scores for the eater's
 * team and arms a refill timer that UpdateIGameFlow counts down. Score changes and explosions go
 * out through MiniGameService rather than being applied here.
 */
#define DEBUG_TRACE
using System;
using ELNONEX;
using System.Collections.Generic;
using ELNONEX.Tasks;
using ri.MainGame;
using static ELNONEX.RB.Enums;
using ELNONEX.Utils;
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Networking;

public class CoinGameBaseServerFlowMgr : BaseServerFlowManager 
{
	/// <summary>
	/// -1 means no refill is pending; otherwise m_currentRandomTime counts up toward
	/// m_randomNodeTime.
	/// </summary>
	private float m_currentRandomTime = -1;
	private float m_randomNodeTime = -1;
	
	protected BoostNodeServerTask m_nodeServerTask;
	
	protected MainGameDataManager m_mgdm;
	protected GameVehicleManager m_vehicleMgr;
	protected MiniGameService m_miniGameMgr;

	protected GameMode m_gameMode;

	int m_bonusTime;

	public CoinGameBaseServerFlowMgr(int serverTime, GameMode gameMode) : base(serverTime) 
	{
		m_gameMode = gameMode;
		m_mgdm = Services.Get<MainGameDataManager>();
		m_vehicleMgr = Services.Get<GameVehicleManager>();
		m_miniGameMgr = Services.Get<MiniGameService>();
		
		m_bonusTime = m_miniGameMgr.GetBonusTime(m_gameMode);
		
		// The car that hits the target reports it as its ball hit.
		m_eventListener.ListenForEvent(EGameEvents.MainGame_OnHitBall, OnBallHit);
		m_eventListener.ListenForEvent(EGameEvents.BoostNode_Change, OnEatBoostNode);
		

		// The boost-node task arrives as the event's response. If nothing answers,
		// m_nodeServerTask stays null and RandomSetBoostNode does nothing.
		EventResult nodeResult = Services.Get<EventManager>().SendEvent(EGameEvents.Network_GetBoostNodeInfo, null);
	   
		if(nodeResult != null) 
		{
			if(nodeResult.Response != null) 
			{
				m_nodeServerTask = (BoostNodeServerTask)nodeResult.Response;
				// Turns off the task's own node updating and zeroes its default values, so node
				// values in these modes come from RandomSetBoostNode.
				m_nodeServerTask.SetShouldUpdateBoostNode(false);
				m_nodeServerTask.SetDefaultNormalValue(0);
				m_nodeServerTask.SetDefaultFullValue(0);
			}
		}
	}

	public override void OnCurStateChanged() 
	{
		base.OnCurStateChanged();

		Services.Get<MiniGameService>().SendServerStepChanged(m_curStep);
	}

	public override void OnTimeout() 
	{
		base.OnTimeout();
		// A tie leaves the step picked by the base timeout in place; only unequal scores force
		// PreGameOver.
		if(!m_mgdm.IsEqualScores())
			m_nextStep = GameStep.PreGameOver;
	}
	
	protected void ChangeScore(TeamType team, int changeScore)
	{
		m_miniGameMgr.SendChangeScore(team, changeScore);
	}


	protected Vector3 GetBallRandomInitPos()
	{
		float rndPosX = UnityEngine.Random.Range(-10f, 10f);
		float rndPosY = UnityEngine.Random.Range(0.8f, 1.5f);
		float rndPosZ = UnityEngine.Random.Range(-10f, 10f);

		return new Vector3(rndPosX, rndPosY, rndPosZ);
	}
	
	
	public override void UpdateIGameFlow(float deltaTime) 
	{
		base.UpdateIGameFlow(deltaTime);

		// The counter starts at Time.time and adds deltaTime. With Time.time 100 and a reset time
		// of 5, the deadline is 105 and the node refills after about five seconds.
		if(m_randomNodeTime != -1)
		{
			m_currentRandomTime += deltaTime;
			if(m_currentRandomTime >= m_randomNodeTime)
			{
				RandomSetBoostNode();
				m_randomNodeTime = -1;
			}
		}
	}

	protected void RandomSetBoostNode()
	{
		if(m_nodeServerTask == null)
			return;
		
		List<BoostNode> nodes = m_nodeServerTask.GetAllBoostNodes();

		if(nodes == null)
		{
			RiDebug.LogErrorFormat("no boost nodes can get");
			return;
		}
		
		int rndIndex = UnityEngine.Random.Range(0, nodes.Count);

		m_nodeServerTask.SetBoostNodeValue(rndIndex, m_miniGameMgr.GetBoostMaxValue());
	}



	protected void SendBallExplosion(CoinGameClientFlowManager.ExplosionType type)
	{
		m_miniGameMgr.SendBallExplosion(type, m_mgdm.Ball.GetPosition());
	}

	protected bool IsInBonusTime()
	{
		// Zero or negative bonus time turns the bonus off. With a bonus time of 30 and 25
		// remaining, this returns true.
		if(m_bonusTime <= 0)
			return false;

		return m_roundTimeMeter.RemainTime <= m_bonusTime;
	}

	#region Events
	private EventResult OnBallHit(object arg)
	{
		if(arg == null)
			return null;

		BulletVehicle vehicle = arg as BulletVehicle;

		if(null == vehicle)
			return null;

		OnBallHitEvent(vehicle);

		return null;
	}

	public virtual void OnBallHitEvent(BulletVehicle vehicle)
	{
		
	}

	private EventResult OnEatBoostNode(object data)
	{
		// Nodes eaten outside Playing neither score nor start a refill.
		if(m_curStep != GameStep.Playing)
			return null;

		EatBoostNodeData nodeData = (EatBoostNodeData)data;

		m_currentRandomTime = Time.time;
		m_randomNodeTime = Time.time + m_miniGameMgr.GetResetBoostNodeTime(m_gameMode);

		BulletVehicle vehicle = m_vehicleMgr.GetBulletVehicleByGuid(nodeData.VehicleId);
		
		if(vehicle != null)
			ChangeScore(vehicle.TeamType, m_miniGameMgr.GetHitNodeScore(m_gameMode));

		return null;
	}
	#endregion



	public void SetIsGameStarted(bool value)
	{
		this.m_isGameStarted = value;
	}
}
