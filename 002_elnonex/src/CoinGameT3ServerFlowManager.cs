/*
 * Runs the server flow for CoinGame_3, where the ball moves freely under physics. When the ball
 * touches the ground during Playing, a countdown starts, and it is shorter in bonus time. When it
 * runs out, the ball is teleported to a random spot and launched with a random impulse. A hit does
 * the same at once and scores, adding the bonus score in bonus time. Init shows both teams' arena
 * colliders, and Playing first launches the ball from where it lies, without teleporting.
 */
using System;
using ELNONEX.Tasks;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using ELNONEX.Event;
using ri.MainGame;
using static ELNONEX.RB.Enums;
using ELNONEX.Networking;
using ELNONEX.Networking.Messages;
using ELNONEX.Utils;
using ELNONEX;

public class CoinGameT3ServerFlowManager : CoinGameBaseServerFlowMgr 
{
	private float m_curentBallResetTime = -1;
	/// <summary>
	/// -1 while the ball is in the air or just launched; a ground contact sets it to the relaunch
	/// deadline.
	/// </summary>
	private float m_ballResetTime = -1;

	public CoinGameT3ServerFlowManager() : base(Services.Get<MiniGameService>().GetGameTime(GameMode.CoinGame_3), GameMode.CoinGame_3) 
	{
		m_eventListener.ListenForEvent(EGameEvents.RigidBody_CollisionGround, OnBallCollisionGround);
	}

	public override void OnCurStateChanged()
	{
		base.OnCurStateChanged();

		switch(m_curStep)
		{
			case GameStep.Init:
			{
					GameEventTypes.ArenaColliderVisible data = new GameEventTypes.ArenaColliderVisible();
				data.Team = TeamType.Blue;
				data.Visible = true;
				
				Services.Get<EventManager>().SendEvent(EGameEvents.ArenaCollider_Visible, data);
				
				data.Team = TeamType.Red;
				data.Visible = true;
				
				Services.Get<EventManager>().SendEvent(EGameEvents.ArenaCollider_Visible, data);
				break;
			}
			case GameStep.Playing:
				RandomSetBoostNode();
				// The opening launch keeps the ball's position and sends no teleport effect.
				RandomAddForceOnBall(false);
				break;
		}
	}
	
	public override void UpdateIGameFlow(float deltaTime) 
	{
		base.UpdateIGameFlow(deltaTime);
		
		if(m_ballResetTime != -1)
		{
			m_curentBallResetTime += deltaTime;

			if(m_curentBallResetTime >= m_ballResetTime)
			{
				RandomAddForceOnBall();
			}
		}
	}
	
	public override void OnBallHitEvent(BulletVehicle vehicle)
	{
		if(m_curStep != GameStep.Playing)
			return;
		
		base.OnBallHitEvent(vehicle);
		
		SendBallExplosion(CoinGameClientFlowManager.ExplosionType.BillExplosion);
		
		RandomAddForceOnBall();

		int changeScore = m_miniGameMgr.GetHitBallScore(GameMode.CoinGame_3);

		if(IsInBonusTime())
		{
			// A hit score of 10 and a bonus score of 5 give 15.
			changeScore += m_miniGameMgr.GetBonusScore(GameMode.CoinGame_3);
		}

		ChangeScore(vehicle.TeamType, changeScore);

		if(m_roundTimeMeter.IsOverTime)
		{
			m_nextStep = GameStep.PreGameOver;
			return;
		}
	}

	private EventResult OnBallCollisionGround(object data)
	{
		// Further ground contacts do not restart a running countdown.
		if(m_ballResetTime == -1 && m_curStep == GameStep.Playing)
		{
			float resetTime = m_miniGameMgr.GetResetBallTime(m_gameMode);

			if(IsInBonusTime())
				resetTime = m_miniGameMgr.GetBonusResetBallTime(m_gameMode);

			m_ballResetTime = Time.time + resetTime;
			m_curentBallResetTime = Time.time;

			m_miniGameMgr.SendBallRestTime(resetTime);
		}

		return null;
	}

	private void RandomAddForceOnBall(bool resetInitPos = true)
	{
		if(null == m_mgdm.Ball)
			return;


		// Clearing the deadline stops UpdateIGameFlow from relaunching again and lets the next
		// ground contact start a new countdown. Sending 0 below also clears the clients' HUD
		// timer.
		m_ballResetTime = -1;
		
		Vector3 pos = m_mgdm.Ball.GetPosition();
		
		if(resetInitPos)
		{
			pos = GetBallRandomInitPos();
		}
		
		Vector3 direct = GetBallRandomDirect();
		
		
		m_mgdm.Ball.SetPosition(pos);
		m_mgdm.Ball.SetVelocity(Vector3.zero);
		m_mgdm.Ball.SetAngularVelocity(Vector3.zero);
        m_miniGameMgr.SendChangeBallMovingPos(pos, Vector3.zero);

        m_miniGameMgr.SendBallRestTime(0);

		// The impulse is the unit direction times a value from 5 to 10; a straight-up direction
		// and 7 give an impulse of 7 upward.
		float addForceValue = UnityEngine.Random.Range(5f, 10f);
		
		m_mgdm.Ball.GetRigidBody().AddImpulse(direct * addForceValue);

		m_mgdm.Ball.GetRigidBody().GetCollisionObject().Activate(true);
		
		if(resetInitPos)
		{
			SendBallExplosion(CoinGameClientFlowManager.ExplosionType.Teleport);
		}
	}
	
	
	private Vector3 GetBallRandomDirect()
	{
		float rndPosX = UnityEngine.Random.Range(-5f, 5f);
		// Y is at least 0.5 before normalizing, so every launch has an upward part.
		float rndPosY = UnityEngine.Random.Range(0.5f, 1f);
		float rndPosZ = UnityEngine.Random.Range(-5f, 5f);
		
		return new Vector3(rndPosX, rndPosY, rndPosZ).normalized;
	}
	
}
