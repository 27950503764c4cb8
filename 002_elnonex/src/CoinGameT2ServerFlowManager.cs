/*
 * Runs the server flow for CoinGame_2, where the ball is held at StartPos each frame and a respawn
 * timer teleports it to a random spot whenever it runs out. Entering Playing fills a random boost
 * node and starts that timer. Each hit explodes the ball and scores, then teleports it and
 * restarts the timer unless the round is over time.
 */
using ELNONEX.Tasks;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;
using ELNONEX.Event;
using ri.MainGame;
using static ELNONEX.RB.Enums;
using ELNONEX.Networking;
using ELNONEX.Networking.Messages;
using ELNONEX.Utils;
using ELNONEX;

public class CoinGameT2ServerFlowManager : CoinGameBaseServerFlowMgr 
{
	/// <summary>
	/// -1 until Playing starts; after that the current time counts up toward this deadline.
	/// </summary>
	float m_resetBallPosTime = -1;
	float m_currentResetBallTime = -1;
	
	public CoinGameT2ServerFlowManager() : base(Services.Get<MiniGameService>().GetGameTime(GameMode.CoinGame_2), GameMode.CoinGame_2) 
	{
		
	}

	public override void OnCurStateChanged() 
	{
		base.OnCurStateChanged();

		switch(m_curStep)
		{
			case GameStep.Playing:
				RandomSetBoostNode();
				ResetBallRespawnTime();
				break;
		}
	}
	
	public override void UpdateIGameFlow(float deltaTime) 
	{
		base.UpdateIGameFlow(deltaTime);

		if(m_mgdm.Ball != null)
		{
			m_mgdm.Ball.SetPosition(m_mgdm.Ball.StartPos);
			m_mgdm.Ball.SetRotation(Quaternion.identity);
			m_mgdm.Ball.SetVelocity(Vector3.zero);
			m_mgdm.Ball.SetAngularVelocity(Vector3.zero);
		}
		
		if(m_resetBallPosTime != -1 && m_curStep == GameStep.Playing)
		{
			m_currentResetBallTime += deltaTime;
			
			if(m_currentResetBallTime >= m_resetBallPosTime)
			{
				SendBallExplosion(CoinGameClientFlowManager.ExplosionType.Teleport);
				ChangeBallInitPos();
				ResetBallRespawnTime();
			}
		}
	}
	
	public override void OnBallHitEvent(BulletVehicle vehicle)
	{
		if(m_curStep != GameStep.Playing)
			return;
		
		base.OnBallHitEvent(vehicle);
		
		SendBallExplosion(CoinGameClientFlowManager.ExplosionType.BillExplosion);
		
		ChangeScore(vehicle.TeamType, m_miniGameMgr.GetHitBallScore(GameMode.CoinGame_2));
		
		if(m_roundTimeMeter.IsOverTime)
		{
			m_nextStep = GameStep.PreGameOver;
			// Returning here leaves the ball where it was hit while the game moves to PreGameOver.
			return;
		}

		ChangeBallInitPos();
		ResetBallRespawnTime();
	}


	private void ChangeBallInitPos()
	{
		Vector3 pos = GetBallRandomInitPos();

		m_mgdm.Ball.StartPos = pos;
		m_mgdm.Ball.SetPosition(m_mgdm.Ball.StartPos);
		m_miniGameMgr.SendChangeBallMovingPos(pos, Vector3.zero);
		
		SendBallExplosion(CoinGameClientFlowManager.ExplosionType.Teleport);
	}


	private void ResetBallRespawnTime()
	{
		// Sets the deadline and starts the counter at Time.time, so the timer fires after
		// GetResetBallTime seconds. The same duration goes to the clients for their HUD countdown.
		m_resetBallPosTime = UnityEngine.Time.time + m_miniGameMgr.GetResetBallTime(m_gameMode);

		m_currentResetBallTime = Time.time;
		
		m_miniGameMgr.SendBallRestTime(m_miniGameMgr.GetResetBallTime(m_gameMode));
	}
}
