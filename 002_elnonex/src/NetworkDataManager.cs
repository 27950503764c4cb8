using System;
using System.Collections.Generic;
using ELNONEX;
using ELNONEX.Networking.Messages;
using ELNONEX.RB.Data;
using ELNONEX.Utils;
using ri.MainGame;

/// <summary>
/// What the next or running match is on the network side: the mode and the kind of matchmaking
/// that found it, the room set-up (custom match) and the players of the battle, whether this
/// process is the server or a client, and the physics values the server hands out.
/// </summary>
public class NetworkDataManager
{
	public enum MatchMakingType
	{
		NORMAL,
		QUICK,
		EVENT,
		PRIVATE,
		WAGER,
		GREEN,
		PROGRESSIVE,
	}

	public enum RoleType
	{
		Client,
		Server,
	}

	/// <summary>
	/// Start positions each team has in an arena.
	/// </summary>
	public int TEAM_POS_NUM = 3;
	/// <summary>
	/// The physics world steps once every this many frames.
	/// </summary>
	public int bulletPhysSimEveryXFrames = 1;

	public int PLAYER_NUM = 2;
	public int AI_RED_CAR_NUM;
	public int AI_BLUE_CAR_NUM;
	public int HUMANS_ONLY;
	public int MatchMakingTime;
	public int RetryConnectCount;

	public RoleType roleType = RoleType.Client;
	public GameMode GameMode = GameMode.Normal;
	public MatchMakingType CurrentMatchMakingType = MatchMakingType.NORMAL;

	public StartBattle.Data BattleInfo = new StartBattle.Data();
	public long[] BattleUserId = new long[0];
	public SetUpCustomMatch.Data CustomMatch = new SetUpCustomMatch.Data();
	public List<PlayerJoined.Data> MatchMakingPlayers = new List<PlayerJoined.Data>();

	public BallPhysicsSettings BallPhysicsData;
	public VehicleModelPhysics VehiclePhysicsData;

	/// <summary>
	/// This client's player id in the match, given by the server on connect.
	/// </summary>
	public int PlayerId;
	public string ServerIP = string.Empty;
	public string SpectatorHost = string.Empty;
	public int SpectatorPort;

	public bool IsCustomMatch;
	public bool IsGroupMatch;
	public bool IsReMatch;
	public bool IsSpectator;
	public bool IsChallengeInto;

	public int SimulateCount;
	public int TimeframesMissed;

	/// <summary>
	/// Quick play is played as a win streak.
	/// </summary>
	public bool IsMatchStreak
	{
		get { return CurrentMatchMakingType == MatchMakingType.QUICK; }
	}

	/// <summary>
	/// Every mode but the online match runs without a game server.
	/// </summary>
	public bool IsSinglePlayer()
	{
		return GameMode != GameMode.Normal && GameMode != GameMode.Online_LadderMatch;
	}

	public bool CheckGameMode(GameMode gameMode)
	{
		return GameMode == gameMode;
	}

	/// <summary>
	/// Goes on (true) when the device is online; otherwise tells the player and answers false.
	/// </summary>
	public void CheckNetworkEnviroment(Action<bool> callback)
	{
		bool isOK = Tools.Network.CheckNetwork();
		if (!isOK)
		{
			PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) =>
			{
				p_popup.transform.SetAsLastSibling();
				p_popup.SetTitleText(LocalizationManager.Localize(11));
				p_popup.SetBodyText(LocalizationManager.Localize(12));
			});
		}
		if (callback != null)
		{
			callback(isOK);
		}
	}

	/// <summary>
	/// Forgets the players of the last connection.
	/// </summary>
	public void Clear()
	{
		MatchMakingPlayers.Clear();
		BattleUserId = new long[0];
		TimeframesMissed = 0;
	}

	private StartBattle.PlayerData[] GetPlayers()
	{
		return (BattleInfo != null && BattleInfo.players != null) ? BattleInfo.players : new StartBattle.PlayerData[0];
	}

	public int GetPlayerCount()
	{
		return GetPlayers().Length;
	}

	/// <summary>
	/// AI cars have no account, so their user id is 0.
	/// </summary>
	public bool IsAI(int playerId)
	{
		StartBattle.PlayerData[] players = GetPlayers();
		for (int i = 0; i < players.Length; i++)
		{
			if (players[i].id == playerId)
			{
				return players[i].userId == 0L;
			}
		}
		return false;
	}

	public int GetAICount()
	{
		int count = 0;
		StartBattle.PlayerData[] players = GetPlayers();
		for (int i = 0; i < players.Length; i++)
		{
			if (players[i].userId == 0L)
			{
				count++;
			}
		}
		return count;
	}

	public int GetHumanCount()
	{
		return GetPlayerCount() - GetAICount();
	}

	public int GetPlayersOnTeam(TeamType team)
	{
		int count = 0;
		StartBattle.PlayerData[] players = GetPlayers();
		for (int i = 0; i < players.Length; i++)
		{
			if (players[i].teamType == team)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// The user id of the first player of the battle, which names the match's voice channels.
	/// </summary>
	public string GetFirstPlayerData()
	{
		StartBattle.PlayerData[] players = GetPlayers();
		return players.Length > 0 ? players[0].userId.ToString() : string.Empty;
	}

	public BallPhysicsSettings GetBallPhysic()
	{
		return BallPhysicsData;
	}

	/// <summary>
	/// The server's handling values of each car, found by the car's model (its car_model tag);
	/// cars of an unknown model are left out.
	/// </summary>
	public Dictionary<int, ModelBasePhysics> GetVehiclePhysics(List<int> carIds)
	{
		var result = new Dictionary<int, ModelBasePhysics>();
		if (VehiclePhysicsData == null || VehiclePhysicsData.datas == null)
		{
			return result;
		}
		GarageService garage = Services.Get<GarageService>();
		for (int i = 0; i < carIds.Count; i++)
		{
			SingleCarDataRoot car = garage.GetCarInfoById(carIds[i]);
			string model;
			if (car == null || !car.m_Categories.TryGetValue("car_model", out model))
			{
				continue;
			}
			for (int j = 0; j < VehiclePhysicsData.datas.Length; j++)
			{
				if (string.Equals(VehiclePhysicsData.datas[j].name, model, StringComparison.OrdinalIgnoreCase))
				{
					result[carIds[i]] = VehiclePhysicsData.datas[j];
					break;
				}
			}
		}
		return result;
	}
}
