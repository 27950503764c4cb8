/*
 * Mirrors the coin mini-game on the client by reacting to events that carry the server's ball
 * position, score changes, explosion effects and ball-reset countdowns. Explosion and teleport
 * effects come from two pools, and a scheduled timer returns each one to the pool it came from. In
 * modes 1 and 2 the ball is pinned to its start position every frame, and in modes 2 and 3 the
 * reset countdown feeds the HUD timer. In single-player, step changes also run match setup at Init
 * and the winner-coin request, stats collection and game-over at PreGameOver.
 */
using System;
using ri.MainGame;
using static ELNONEX.RB.Enums;
using ELNONEX.Utils;
using ELNONEX.Networking;
using System.Collections.Generic;
using ELNONEX.Networking.Messages;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;

public class CoinGameClientFlowManager : BaseClientFlowManager
{
	public enum ExplosionType
	{
		BillExplosion,
		Teleport,
	}

	/// <summary>
	/// Carries the pool type along with the effect object, so the timer callback can return the
	/// object to the pool it came from.
	/// </summary>
	class EffectTimerData
	{
		public ExplosionType Type;
		public GameObject ExplosionObj;
	}

	private MainGameDataManager m_gameDataMgr;
	private EventManager m_eventMgr;
	private TimerManager m_timerMgr;

	private BallExplosionPool m_explosionPool;
	private BallExplosionPool m_teleportPool;

	/// <summary>
	/// Time.time at which the ball resets, or -1 when no countdown is shown.
	/// </summary>
	private float m_resetBallTime = -1;
 
	public CoinGameClientFlowManager() : base() 
	{
		m_gameDataMgr = Services.Get<MainGameDataManager>();
		m_eventMgr = ELNONEX.Utils.Services.Get<EventManager>();
		m_timerMgr = ELNONEX.Utils.Services.Get<TimerManager>();
		
		m_eventListener.ListenForEvent(EGameEvents.MiniGame_ChangeBallMovingPos, OnChangeBallMovingPos);
		m_eventListener.ListenForEvent(EGameEvents.MiniGame_ChangeTeamScore, OnChangeTeamScore);
		m_eventListener.ListenForEvent(EGameEvents.MiniGame_PlayBallExplosion, OnPlayBallExplosion);
		m_eventListener.ListenForEvent(EGameEvents.MiniGame_ResetBallTime, OnResetBallTime);
		
		m_explosionPool = new BallExplosionPool("Prefabs/Detonator-Bill", 5);
		m_teleportPool = new BallExplosionPool("Prefabs/TeleportFX", 3);
	}

	public override void OnCurStateChanged()
	{
		base.OnCurStateChanged();

		if(m_networkMgr.IsSinglePlayer())
		{
			if(m_curStep == GameStep.Init)
			{
				// Marks the player as in a match; DestroyIGameFlow clears this again.
				SetInMatchStatus.Send(true);

				Services.Get<MiniGameService>().SendMainGameCreated();

				if(m_networkMgr.GameMode == GameMode.CoinGame_3)
				{
					GameEventTypes.ArenaColliderVisible data = new GameEventTypes.ArenaColliderVisible();
					data.Team = TeamType.Blue;
					data.Visible = true;
					
					Services.Get<EventManager>().SendEvent(EGameEvents.ArenaCollider_Visible, data);
					
					data.Team = TeamType.Red;
					data.Visible = true;
					
					Services.Get<EventManager>().SendEvent(EGameEvents.ArenaCollider_Visible, data);
				}
			}
			else if(m_curStep == GameStep.PreGameOver)
			{
				// Counts a played career match when the tutorial should start or none has been
				// played yet, then sends the stats.
				if(FtueStatus.ShouldStart() || Services.Get<PlayerManager>().GetLocalPlayer(false).CareerModePlayedTimes == 0 )
				{
					Services.Get<PlayerManager>().GetLocalPlayer(false).CareerModePlayedTimes++;
					
					Services.Get<PlayerManager>().GetLocalPlayer(false).SendStats();
					
					FtueStatus.IncrementProgress( true );
				}

				int blueTeamScore = Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE);				
				int redTeamScore = Services.Get<MainGameDataManager>().GetTeamScore(MainGameDataManager.DEFAULT_OPPONENT_TEAM_TYPE);

				// Only a blue win requests the winner coin, with PreGameOver as the callback. A
				// draw or a loss goes straight to game over.
				if(blueTeamScore > redTeamScore)
				{
					Services.Get<MiniGameService>().RequestWinnerCoin(m_networkMgr.GameMode, PreGameOver);
				}
				else
				{
					PreGameOver(true);
				}
			}
			
		}
	}
	
	/// <summary>
	/// GameOver must run before SetCurStep. It returns early once the step is GameOver, so
	/// reversing the order would skip it.
	/// </summary>
	private void PreGameOver(bool isOK)
	{
		GameOver();
		
		SetCurStep(GameStep.GameOver);
	}

	private void GameOver()
	{
		// Stops a second game-over from resending the events and stats.
		if(m_curStep == GameStep.GameOver)
			return;
		
		m_eventMgr.SendEvent(EGameEvents.HUDTimer_RemainTime, 0f);
		
		if(FtueStatus.ShouldStart())
		{
			
			Services.Get<PlayerManager>().GetLocalPlayer(false).CareerModePlayedTimes++;
			
			Services.Get<PlayerManager>().GetLocalPlayer(false).SendStats();
		}
		
		Services.Get<EventManager>().SendEvent(EGameEvents.GameOver, null);
		
		
		Services.Get<AccoladeManager>().OnCheckMvp();

		// Each team's list holds the stats of the cars still present, followed by the data kept
		// for disconnected players, so both appear in the results sent with
		// Network_ClientGameOver.
		BulletVehicle[] bluePlayers = Services.Get<GameVehicleManager>().GetCarsByTeam(TeamType.Blue);
		BulletVehicle[] redPlayers = Services.Get<GameVehicleManager>().GetCarsByTeam(TeamType.Red);
		
		GamePlayerStats.Data data;
		data = new GamePlayerStats.Data();
		
		List<GamePlayerStats.PlayerData> blueStats = new List<GamePlayerStats.PlayerData>();
		List<GamePlayerStats.PlayerData> redStats = new List<GamePlayerStats.PlayerData>();
		
		for(int i = 0; i < bluePlayers.Length; i++)
		{
			blueStats.Add(bluePlayers[i].m_StatsData);
		}
		
		for(int i = 0; i < redPlayers.Length; i++)
		{
			redStats.Add(redPlayers[i].m_StatsData);
		}

		blueStats.AddRange(Services.Get<GameVehicleManager>().GetPlayerDataDisconnect(TeamType.Blue));
		redStats.AddRange(Services.Get<GameVehicleManager>().GetPlayerDataDisconnect(TeamType.Red));
		
		
		data.blueStats = blueStats.ToArray();
		data.redStats = redStats.ToArray();
		
		Services.Get<EventManager>().SendEvent(EGameEvents.Network_ClientGameOver, data);
	}
	
	public override void UpdateIGameFlow(float deltaTime) 
	{
		base.UpdateIGameFlow(deltaTime);

		if(m_gameDataMgr.Ball != null)
		{
			// In these modes the ball stays put. Each frame resets it to StartPos with no rotation
			// or motion, and only OnChangeBallMovingPos moves StartPos.
			if(m_networkMgr.GameMode == GameMode.CoinGame_1 || m_networkMgr.GameMode == GameMode.CoinGame_2)
			{
				m_gameDataMgr.Ball.SetPosition(m_gameDataMgr.Ball.StartPos);
				m_gameDataMgr.Ball.SetRotation(Quaternion.identity);
				m_gameDataMgr.Ball.SetVelocity(Vector3.zero);
				m_gameDataMgr.Ball.SetAngularVelocity(Vector3.zero);
			}
		}

		if(m_curStep == GameStep.Playing)
		{
			if(m_networkMgr.GameMode == GameMode.CoinGame_2 || m_networkMgr.GameMode == GameMode.CoinGame_3)
			{
				// Sends the seconds left; a deadline of 12 at Time.time 10 shows 2.
				if(m_resetBallTime != -1f)
					m_eventMgr.SendEvent(EGameEvents.HUDTimer_RemainTime, m_resetBallTime - Time.time);
			}
		}
	}

	public override void DestroyIGameFlow()
	{
		base.DestroyIGameFlow();

		SetInMatchStatus.Send(false);
		
		m_explosionPool.Destroy();
		m_teleportPool.Destroy();
	}
	
	#region EventHandle
	private EventResult OnChangeBallMovingPos(object data)
	{
		if(m_gameDataMgr.Ball != null)
		{
			ChangeBallMovingPos.Data ballData = (ChangeBallMovingPos.Data)data;

			// Updating StartPos makes the per-frame pinning hold the ball at the new spot, and
			// activating the collision object wakes the body in physics.
			m_gameDataMgr.Ball.StartPos = ballData.StartPos;
			m_gameDataMgr.Ball.SetPosition(m_gameDataMgr.Ball.StartPos);
			m_gameDataMgr.Ball.SetVelocity(Vector3.zero);
			m_gameDataMgr.Ball.SetAngularVelocity(Vector3.zero);
			
			m_gameDataMgr.Ball.GetRigidBody().GetCollisionObject().Activate(true);

		}
		
		return null;
	}

	private EventResult OnChangeTeamScore(object data)
	{
		ChangeSocre.Data changeData = (ChangeSocre.Data)data;
		
		m_gameDataMgr.ChangeTeamScore(changeData.team, changeData.changeScore);
		
		m_eventMgr.SendEvent(EGameEvents.ScoreChanged, null);
		
		return null;
	}


	private EventResult OnPlayBallExplosion(object data)
	{
		PlayBallExplosion.Data playData = (PlayBallExplosion.Data)data;
		GameObject explosionObj = null;
		
		// Any type other than BillExplosion uses the teleport pool.
		if(playData.ExplosionType == ExplosionType.BillExplosion)
		{
			explosionObj = m_explosionPool.GetObject();
		}
		else
		{
			explosionObj = m_teleportPool.GetObject();
		}

		if(explosionObj != null)
			explosionObj.transform.position = playData.ExplosionPos;

		EffectTimerData timerData = new EffectTimerData();
		timerData.ExplosionObj = explosionObj;
		timerData.Type = playData.ExplosionType;
		
		// OnExplosionEffectFinish returns the effect to its pool after a delay of 3 on the timer
		// manager. A null object is still scheduled and is ignored there.
		m_timerMgr.Schedule (3,OnExplosionEffectFinish,timerData,false);

		return null;
	}


	private void OnExplosionEffectFinish (Timer timer)
	{
		if( this == null )
		{
			return;
		}
		
		if( timer == null || timer.Data == null )
		{
			return;
		}
		
		EffectTimerData timerData = timer.Data as EffectTimerData;

		if(timerData == null || timerData.ExplosionObj == null)
			return;
		
		// Returns the object to the same pool it was taken from, as recorded in the timer data.
		if(timerData.Type == ExplosionType.BillExplosion)
			m_explosionPool.Recovery(timerData.ExplosionObj);
		else
			m_teleportPool.Recovery(timerData.ExplosionObj);


	}

	EventResult OnResetBallTime(object eventData)
	{
		MiniGameResetBallTime.Data data = (MiniGameResetBallTime.Data)eventData;

		// Zero or negative ends the countdown and clears the HUD timer. The CoinGame_3 server
		// sends 0 when it relaunches the ball.
		if(data.ResetTime <= 0f)
		{
			m_resetBallTime = -1f;
			m_eventMgr.SendEvent(EGameEvents.HUDTimer_RemainTime, 0f);
			return null;
		}

		// With Time.time 50 and a ResetTime of 8, the deadline is 58, which UpdateIGameFlow counts
		// down.
		m_resetBallTime = Time.time + data.ResetTime;

		return null;
	}
	#endregion
	
}
