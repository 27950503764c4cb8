/*
 * Tracks which cars last touched the ball and turns that history into stat increments and
 * ACHIEVEMNT_HAPPEN events sent through the EventManager service. assignLastHitCars is called on
 * each touch and keeps a chain of the last and second-last touchers, plus the latest toucher per
 * team. The check methods read that chain together with flags set from outside through the
 * properties. Every check except OnCheckMvp returns early during a replay or when too few touches
 * are recorded. resetAccoladeRecord clears the chain, the repeat-hit counter and most flags;
 * ScoreData is a separate per-team goal counter.
 */
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.Networking.Messages;
using ELNONEX.RB.Data;
using ELNONEX.Utils;
using ELNONEX;
using ri;
using ri.MainGame;
using UnityEngine;

public class AccoladeManager
{
#region fileds

	private AchievementSettings.AchievementType _blueAccolade;
	private AchievementSettings.AchievementType _orangeAccolade;
	/// <summary>
	/// Read by checkSave: a save counts only when the opposing team's flag is set.
	/// </summary>
	private bool                                 _blueShotOnGoal;
	private bool                                 _orangeShotOnGoal;
	private BulletVehicle                        _lastCollisionCar;
	private BulletVehicle                        _secondLastCollisionCar;
	private BulletVehicle                        _lastCollisionBlueCar;
	private BulletVehicle                        _lastCollisionOrangeCar;
	/// <summary>
	/// Consecutive touches by _lastCollisionCar, used to detect JUGGLE.
	/// </summary>
	private int                                  _sameCarHitsCount;
	private bool                                 _ballInCenter;
	/// <summary>
	/// Written only through HitInCenter and read only by checkClear.
	/// </summary>
	private bool                                 _hitInCenter;
	/// <summary>
	/// While true, checkSave, checkCenter and checkClear do nothing.
	/// </summary>
	private bool                                 _isGoal;
	private bool                                 _isOvetTime;
	private bool                                 _isBoostInAir;
#endregion

	public AchievementSettings.AchievementType BlueAccolade
	{
		get
		{
			return _blueAccolade;
		}
		set
		{
			_blueAccolade = value;
		}
	}

	public AchievementSettings.AchievementType OrangeAccolade
	{
		get
		{
			return _orangeAccolade;
		}
		set
		{
			_orangeAccolade = value;
		}
	}

	public bool BlueShotOnGoal
	{
		get
		{
			return _blueShotOnGoal;
		}
		set
		{
			_blueShotOnGoal = value;
		}
	}

	public bool OrangeShotOnGoal
	{
		get
		{
			return _orangeShotOnGoal;
		}
		set
		{
			_orangeShotOnGoal = value;
		}
	}

	public BulletVehicle LastCollisionCar
	{
		get { return _lastCollisionCar; }
	}

	public BulletVehicle SecondLastCollisionCar
	{
		get { return _secondLastCollisionCar; }
	}

	public BulletVehicle LastCollisionBlueCar
	{
		get { return _lastCollisionBlueCar; }
	}

	public BulletVehicle LastCollisionOrangeCar
	{
		get { return _lastCollisionOrangeCar; }
	}

	public int SameCarHitsCount
	{
		set
		{
			_sameCarHitsCount = value;
		}
	}

	public bool BallInCenter
	{
		get { return _ballInCenter; }
		set
		{
			_ballInCenter = value;
		}
	}

	public bool HitInCenter
	{
		set
		{
			this._hitInCenter = value;
		}
	}

	public bool IsGoal
	{
		set
		{
			this._isGoal = value;
		}
	}

	public bool IsOverTime
	{
		get { return _isOvetTime; }
		set
		{
			_isOvetTime = value;
		}
	}

	public bool IsBoostInAir
	{
		get { return _isBoostInAir; }
		set
		{
			_isBoostInAir = value;
		}
	}

	/// <summary>
	/// The per-team last touchers, _isGoal and _isBoostInAir are not reset here, so they keep their
	/// values across this call.
	/// </summary>
	public void resetAccoladeRecord()
	{
		_blueAccolade    = AchievementSettings.AchievementType.NONE;
		_orangeAccolade  = AchievementSettings.AchievementType.NONE;
		_blueShotOnGoal  = false;
		_orangeShotOnGoal = false;
		_lastCollisionCar       = null;
		_secondLastCollisionCar = null;
		_sameCarHitsCount = 0;
		_ballInCenter     = false;
		_hitInCenter      = false;
		_isOvetTime       = false;
	}

	public void assignLastHitCars(BulletVehicle carData)
	{
		// Any team other than Blue is stored in the orange slot.
		if (carData.TeamType == TeamType.Blue)
		{
			_lastCollisionBlueCar = carData;
		}
		else
		{
			_lastCollisionOrangeCar = carData;
		}

		// With no toucher yet, the car becomes the last toucher and the counter is left unchanged
		// (0 after a reset).
		if (null == _lastCollisionCar)
		{
			_lastCollisionCar = carData;
		}
		else if (carData != _lastCollisionCar)
		{
			_secondLastCollisionCar = _lastCollisionCar;
			_lastCollisionCar       = carData;
			// A new car starts its run at one touch.
			_sameCarHitsCount       = 1;
		}
		else if (carData == _lastCollisionCar)
		{
			++_sameCarHitsCount;
			// Traced: after a car change, the same car touching three times takes the counter 1,
			// 2, 3 and fires JUGGLE. Right after a reset it takes four touches: 0 (first), 1, 2,
			// 3.
			if (_sameCarHitsCount >= 3)
			{
				Services.Get<EventManager>().SendEvent(
					(int)EGameEvents.ACHIEVEMNT_HAPPEN,
					new AchievementStatsData(
						_lastCollisionCar,
						AchievementSettings.AchievementType.JUGGLE),
					false);
				// Restarting at 0 means three more consecutive touches are needed for the next
				// JUGGLE.
				_sameCarHitsCount = 0;
			}
		}
	}

	/// <summary>
	/// An assist needs two different cars on the same team as the two latest touchers. Credit goes
	/// to the earlier one, and the method returns whether it was given.
	/// </summary>
	public bool checkAssist()
	{
		if (Services.Get<MainGameDataManager>().IsReplay ||
			null == _lastCollisionCar ||
			null == _secondLastCollisionCar)
			return false;
		if (_secondLastCollisionCar.TeamType == _lastCollisionCar.TeamType &&
			_secondLastCollisionCar != _lastCollisionCar)
		{
			_secondLastCollisionCar.m_StatsData.assists++;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Even though only _lastCollisionCar is credited, this needs two recorded touchers. isEpicSave
	/// only chooses between EPIC_SAVE and SAVE; the saves stat rises either way.
	/// </summary>
	public void checkSave(bool isEpicSave)
	{
		if (Services.Get<MainGameDataManager>().IsReplay ||
			null == _lastCollisionCar || null == _secondLastCollisionCar)
			return;
		if (_isGoal)
			return;

		if ((_orangeShotOnGoal && _lastCollisionCar.TeamType == TeamType.Blue)
			|| (_blueShotOnGoal && _lastCollisionCar.TeamType == TeamType.Orange))
		{
			_lastCollisionCar.m_StatsData.saves++;

			if (isEpicSave)
			{
				Services.Get<EventManager>().SendEvent(
					(int)EGameEvents.ACHIEVEMNT_HAPPEN,
					new AchievementStatsData(
						_lastCollisionCar,
						AchievementSettings.AchievementType.EPIC_SAVE),
					false);
			}
			else
			{
				Services.Get<EventManager>().SendEvent(
					(int)EGameEvents.ACHIEVEMNT_HAPPEN,
					new AchievementStatsData(
						_lastCollisionCar,
						AchievementSettings.AchievementType.SAVE),
					false);
			}
		}
	}

	/// <summary>
	/// CENTER fires when isOrange and the last toucher's team disagree: true with a Blue toucher,
	/// false with an Orange one.
	/// </summary>
	public void checkCenter(bool isOrange)
	{
		if (Services.Get<MainGameDataManager>().IsReplay ||
			null == _lastCollisionCar)
			return;
		if (_isGoal)
			return;

		if (isOrange && _lastCollisionCar.TeamType == TeamType.Blue)
		{
			Services.Get<EventManager>().SendEvent(
				(int)EGameEvents.ACHIEVEMNT_HAPPEN,
				new AchievementStatsData(
					_lastCollisionCar,
					AchievementSettings.AchievementType.CENTER),
				false);
		}
		else if (!isOrange && _lastCollisionCar.TeamType == TeamType.Orange)
		{
			Services.Get<EventManager>().SendEvent(
				(int)EGameEvents.ACHIEVEMNT_HAPPEN,
				new AchievementStatsData(
					_lastCollisionCar,
					AchievementSettings.AchievementType.CENTER),
				false);
		}
	}

	/// <summary>
	/// CLEAR is the mirror of checkCenter: isOrange must match the toucher's team, and _hitInCenter
	/// must also be set.
	/// </summary>
	public void checkClear(bool isOrange)
	{
		if (Services.Get<MainGameDataManager>().IsReplay ||
			null == _lastCollisionCar)
			return;
		if (_isGoal)
			return;

		if (isOrange && _hitInCenter && _lastCollisionCar.TeamType == TeamType.Orange)
		{
			Services.Get<EventManager>().SendEvent(
				(int)EGameEvents.ACHIEVEMNT_HAPPEN,
				new AchievementStatsData(
					_lastCollisionCar,
					AchievementSettings.AchievementType.CLEAR),
				false);
		}
		else if (!isOrange && _hitInCenter && _lastCollisionCar.TeamType == TeamType.Blue)
		{
			Services.Get<EventManager>().SendEvent(
				(int)EGameEvents.ACHIEVEMNT_HAPPEN,
				new AchievementStatsData(
					_lastCollisionCar,
					AchievementSettings.AchievementType.CLEAR),
				false);
		}
	}

	public void OnCheckMvp()
	{
		int redTeamScore  = Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Red);
		int blueTeamScore = Services.Get<MainGameDataManager>().GetTeamScore(TeamType.Blue);

		BulletVehicle[] blueCars = Services.Get<GameVehicleManager>().GetCarsByTeam(TeamType.Blue);
		BulletVehicle[] redCars  = Services.Get<GameVehicleManager>().GetCarsByTeam(TeamType.Red);

		GamePlayerStats.PlayerData[] playerData = null;

		// Only a strictly higher Red score picks the Red cars. A tie or a Blue lead picks the Blue
		// cars.
		if (redTeamScore > blueTeamScore)
		{
			playerData = new GamePlayerStats.PlayerData[redCars.Length];
			for (int i = 0; i < playerData.Length; ++i)
			{
				playerData[i] = redCars[i].m_StatsData;
			}
		}
		else
		{
			playerData = new GamePlayerStats.PlayerData[blueCars.Length];
			for (int i = 0; i < playerData.Length; ++i)
			{
				playerData[i] = blueCars[i].m_StatsData;
			}
		}

		GamePlayerStats.PlayerData[] mvpPlayers = GetMvpPlayerData(playerData);
		// Each MVP record is matched back to its vehicle by playerId across all vehicle indices.
		// The break stops at the first match, so each MVP player gets at most one MVP event.
		int numCars = Services.Get<GameVehicleManager>().GetNumGameVehicles();
		for (int i = 0; i < mvpPlayers.Length; ++i)
		{
			GamePlayerStats.PlayerData pData = mvpPlayers[i];
			for (int j = 0; j < numCars; ++j)
			{
				BulletVehicle car =
					Services.Get<GameVehicleManager>().GetBulletVehicleByIdx(j);
				if (car != null && pData.playerId == car.playerId)
				{
					Services.Get<EventManager>().SendEvent(
						(int)EGameEvents.ACHIEVEMNT_HAPPEN,
						new AchievementStatsData(
							Services.Get<GameVehicleManager>().GetBulletVehicleByIdx(j),
							AchievementSettings.AchievementType.MVP),
						false);
					break;
				}
			}
		}


	}

	/// <summary>
	/// Returns every player whose score equals the team's best, so ties give several MVPs. Example:
	/// scores 300, 450, 450 yield the two 450 entries. An empty team yields an empty array.
	/// </summary>
	private GamePlayerStats.PlayerData[] GetMvpPlayerData(GamePlayerStats.PlayerData[] team)
	{
		int highestScore = GetHighestPoint(team);

		List<GamePlayerStats.PlayerData> pDataList =
			new List<GamePlayerStats.PlayerData>();

		for (int i = 0; i < team.Length; ++i)
		{
			if (team[i].score == highestScore)
				pDataList.Add(team[i]);
		}

		return pDataList.ToArray();
	}

	private int GetHighestPoint(GamePlayerStats.PlayerData[] team)
	{
		// Starting at -1 means an empty array returns -1, and any score of 0 or more replaces it.
		int highestScore = -1;
		for (int i = 0; i < team.Length; ++i)
		{
			if (team[i].score > highestScore)
			{
				highestScore = team[i].score;
			}
		}

		return highestScore;
	}
}

/// <summary>
/// Per-team goal tally that starts at 0; each AddScore call adds one.
/// </summary>
public class ScoreData
{
	public TeamType m_teamType;
	public int      m_score;

	public ScoreData(TeamType teamType)
	{
		m_teamType = teamType;
		m_score    = 0;
	}

	public void AddScore()
	{
		m_score++;
	}
}
