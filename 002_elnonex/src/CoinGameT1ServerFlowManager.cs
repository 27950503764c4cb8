/*
 * Runs the server flow for CoinGame_1, where the ball never moves on its own: each frame holds it
 * at StartPos. A hit during Playing explodes the ball, moves StartPos to a random spot, tells the
 * clients and scores for the hitter's team.
 */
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

public class CoinGameT1ServerFlowManager : CoinGameBaseServerFlowMgr 
{
	public CoinGameT1ServerFlowManager() : base(Services.Get<MiniGameService>().GetGameTime(GameMode.CoinGame_1), GameMode.CoinGame_1) 
	{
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
	}

	public override void OnBallHitEvent(BulletVehicle vehicle)
	{
		if(m_curStep != GameStep.Playing)
			return;
		
		base.OnBallHitEvent(vehicle);
		
		Vector3 pos = GetBallRandomInitPos();
		
		SendBallExplosion(CoinGameClientFlowManager.ExplosionType.BillExplosion);

		m_mgdm.Ball.StartPos = pos;
		m_mgdm.Ball.SetPosition(m_mgdm.Ball.StartPos);
		m_miniGameMgr.SendChangeBallMovingPos(pos, Vector3.zero);

		ChangeScore(vehicle.TeamType, m_miniGameMgr.GetHitBallScore(GameMode.CoinGame_1));
		
		// Once the round is over time, the next scoring hit moves the game to PreGameOver.
		if(m_roundTimeMeter.IsOverTime)
		{
			m_nextStep = GameStep.PreGameOver;
		}
	}
}
