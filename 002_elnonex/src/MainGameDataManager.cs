using System.Collections.Generic;
using ELNONEX;
using ELNONEX.Networking.Messages;
using ELNONEX.RB.Data;
using ELNONEX.Utils;
using ri.Joystick;
using ri.MainGame;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

/// <summary>
/// What the match being set up or played is made of on the game side: the arena and its start
/// positions, the cars and the local player's loadout, the scores and the clock, the match's
/// world objects (ball, cameras, flag) as the match tasks create them, and the settings from app
/// data the match reads (achievement points, group match costs, share rewards, daily bonus).
/// </summary>
public class MainGameDataManager
{
	/// <summary>
	/// The selected car (id) and which owned copy of it (unit id).
	/// </summary>
	public class SelectedCarData
	{
		public int SelectedCarId;
		public int SelectedCarUnitId;

		public SelectedCarData()
		{
		}

		public SelectedCarData(int carId, int unitId = 0)
		{
			SelectedCarId = carId;
			SelectedCarUnitId = unitId;
		}
	}

	/// <summary>
	/// The local player plays for Blue in every match without a server; Red is the other side.
	/// </summary>
	public const TeamType DEFAULT_PLAYER_TEAM_TYPE = TeamType.Blue;
	public const TeamType DEFAULT_OPPONENT_TEAM_TYPE = TeamType.Red;

	private const string FTUE_EXPLOSION_PATH = "Prefabs/Detonator-Bill";
	private const string FTUE_TELEPORT_PATH = "Prefabs/TeleportFX";
	private const int FTUE_EXPLOSION_COUNT = 3;
	private const string RANDOM_NAMES_PATH = "Data/RandomNames";

	// Arena and rules of the match.
	public StadiumResData m_MatchSetting;
	public int StadiumId;
	public int EntryFee;
	public string SkyboxName = string.Empty;
	public int RoundTimeInSec;
	/// <summary>
	/// Seconds of the countdown before kick-off.
	/// </summary>
	public int CountdownTimeInSec = 3;
	public int RemainTime;
	public float GoalTime;

	// World objects of the running match, set by the tasks that create them.
	public GameObject Arena;
	public Ball Ball;
	public BallProjector BallProjector;
	public CarCamera CarCamera;
	public MatchResultCamera m_MatchResultCam;
	public GameFlag Flag;
	public GameObject GoalCelebrateRed;
	public GameObject GoalCelebrateBlue;
	public CarCamera.CameraMode CameraMode;
	public JoyStickVisualType JoyStickVisualTypeValue = JoyStickVisualType.Normal;
	public string DebugJoyStickBtnState = string.Empty;

	// Players and teams.
	public TeamType m_RealPlayerTeamType = DEFAULT_PLAYER_TEAM_TYPE;
	public int[] m_RedTeamAiCarIds;
	public int[] m_BlueTeamAiCarIds;
	public List<StartBattle.PlayerData> m_SinglePlayBattleCarIds = new List<StartBattle.PlayerData>();
	public List<string> m_teamRedNames;
	public List<string> m_teamBlueNames;
	public Dictionary<int, int> m_HeadIcons = new Dictionary<int, int>();
	public int NumTeamRedMember;
	public int NumTeamBlueMember;
	public int OrigJackPot;
	public string AWSGameLiftPlayerSessionId = string.Empty;
	public SelectedCarData selectedCarData = new SelectedCarData();
	public Dictionary<int, ELNONEX.HTTPRequests.GetVehiclePhysics.VehiclePhysicsSettings> TrainningVehiclePhysicsSettings;

	// State of the match.
	public GamePlayerStats.Data PlayerStatsResult = new GamePlayerStats.Data();
	public bool IsGameOver;
	public bool IsReplay;
	public bool IsPlayerDisconnect;
	public bool IsConnectFailedInMatch;
	public bool HasShard;

	// Lobby state kept between matches.
	public bool m_needFirstLoading = true;
	public int m_LastEnterTrainingIndex = -1;

	// Settings from app data.
	public GroupMatchCostDataArray m_GroupMatchCostData;
	public ELNONEX.HTTPRequests.GetAppData.DailyBonusData DailyBonusData;
	private AchievementSettings m_achievementSettings;
	private ShareRewardData m_shareRewardData;

	private Dictionary<TeamType, int> m_teamScores = new Dictionary<TeamType, int>();
	private int m_coinBeforeMatch;
	private int m_billBeforeMatch;

	/// <summary>
	/// Start positions of each team in the arena (objects tagged TeamPosObj), in name order,
	/// and the ones not yet handed out.
	/// </summary>
	private Dictionary<TeamType, List<GameObject>> m_teamPosObjs = new Dictionary<TeamType, List<GameObject>>();
	private Dictionary<TeamType, List<GameObject>> m_freeTeamPosObjs = new Dictionary<TeamType, List<GameObject>>();
	/// <summary>
	/// Start position index of each player id, kept for the match.
	/// </summary>
	public Dictionary<int, int> TeamPosMap = new Dictionary<int, int>();

	private List<GameObject> m_ftueExplosions = new List<GameObject>();
	private int m_ftueExplosionIndex;
	private GameObject m_ftueTeleport;

	public MainGameDataManager()
	{
		m_teamScores[TeamType.Red] = 0;
		m_teamScores[TeamType.Blue] = 0;
	}

	#region Arena

	/// <summary>
	/// Plays the next match in this arena.
	/// </summary>
	public void SetStadiumResData(StadiumResData stadiumResData)
	{
		m_MatchSetting = stadiumResData;
		SkyboxName = GetSkyBoxName();
	}

	public string GetArenaName()
	{
		return m_MatchSetting != null ? m_MatchSetting.arenaName : string.Empty;
	}

	public string GetArenaShortName()
	{
		return m_MatchSetting != null ? m_MatchSetting.arenaShortName : string.Empty;
	}

	public string GetSkyBoxName()
	{
		return m_MatchSetting != null ? m_MatchSetting.skybox : string.Empty;
	}

	public int GetArenaImageIndex()
	{
		return m_MatchSetting != null ? m_MatchSetting.arenaImageIndex : 0;
	}

	public string ArenaName
	{
		get { return GetArenaName(); }
	}

	/// <summary>
	/// Name of the arena object in the scene: its prefab (the arena's bullet variant) as
	/// instantiated.
	/// </summary>
	public string ArenaRealName
	{
		get
		{
			string arenaName = GetArenaName();
			return arenaName.Substring(arenaName.LastIndexOf('/') + 1) + "_Bullet";
		}
	}

	public int AiLevel
	{
		get { return m_MatchSetting != null ? m_MatchSetting.aiLevel : 0; }
	}

	#endregion

	#region Start positions

	/// <summary>
	/// Reads the start positions from the arena: every object tagged TeamPosObj, whose name says
	/// its team ("Blue" for Blue, anything else for Red).
	/// </summary>
	public void SetTeamPosData(GameObject arena)
	{
		m_teamPosObjs[TeamType.Red] = new List<GameObject>();
		m_teamPosObjs[TeamType.Blue] = new List<GameObject>();
		if (arena == null)
		{
			return;
		}
		Transform[] children = arena.GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < children.Length; i++)
		{
			GameObject obj = children[i].gameObject;
			if (!obj.CompareTag(TagContainer.TEAM_POSITION_TAG))
			{
				continue;
			}
			TeamType team = obj.name.Contains("Blue") ? TeamType.Blue : TeamType.Red;
			m_teamPosObjs[team].Add(obj);
		}
		m_teamPosObjs[TeamType.Red].Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		m_teamPosObjs[TeamType.Blue].Sort((a, b) => string.CompareOrdinal(a.name, b.name));
	}

	/// <summary>
	/// Makes every start position free again.
	/// </summary>
	public void RefreshTeamPos()
	{
		m_freeTeamPosObjs.Clear();
		foreach (var kvp in m_teamPosObjs)
		{
			m_freeTeamPosObjs[kvp.Key] = new List<GameObject>(kvp.Value);
		}
	}

	/// <summary>
	/// Hands out a free start position of the team at random; null when none is left.
	/// </summary>
	public GameObject GetRandomTeamPos(TeamType team)
	{
		List<GameObject> free;
		if (!m_freeTeamPosObjs.TryGetValue(team, out free) || free.Count == 0)
		{
			return null;
		}
		int index = Random.Range(0, free.Count);
		GameObject posObj = free[index];
		free.RemoveAt(index);
		return posObj;
	}

	public Vector3 GetTeamPos(TeamType team, int posIdx)
	{
		List<GameObject> positions;
		if (!m_teamPosObjs.TryGetValue(team, out positions) || posIdx < 0 || posIdx >= positions.Count)
		{
			RiDebug.LogErrorFormat("No start position {0} for team {1}", posIdx, team);
			return Vector3.zero;
		}
		return positions[posIdx].transform.position;
	}

	#endregion

	#region Score and clock

	public int GetTeamScore(TeamType team)
	{
		int score;
		return m_teamScores.TryGetValue(team, out score) ? score : 0;
	}

	public void SetTeamScore(TeamType team, int score)
	{
		m_teamScores[team] = score;
	}

	public void ChangeTeamScore(TeamType team, int changeScore)
	{
		m_teamScores[team] = GetTeamScore(team) + changeScore;
	}

	public bool IsEqualScores()
	{
		return GetTeamScore(TeamType.Red) == GetTeamScore(TeamType.Blue);
	}

	/// <summary>
	/// True when the local player's team leads.
	/// </summary>
	public bool IsClientWin()
	{
		TeamType other = m_RealPlayerTeamType == TeamType.Blue ? TeamType.Red : TeamType.Blue;
		return GetTeamScore(m_RealPlayerTeamType) > GetTeamScore(other);
	}

	public void ChangeGameTime(int remainTime)
	{
		RemainTime = remainTime;
	}

	/// <summary>
	/// Seconds left in the round.
	/// </summary>
	public int GetGameTime()
	{
		return RemainTime;
	}

	/// <summary>
	/// Sound effects play during the live match, not while a replay runs.
	/// </summary>
	public bool CanPlaySfx()
	{
		return !IsReplay;
	}

	/// <summary>
	/// Starts a match afresh: scores, clock and flags back to the start, and the player's
	/// currencies noted so the result can show what the match changed.
	/// </summary>
	public void ResetData()
	{
		m_teamScores[TeamType.Red] = 0;
		m_teamScores[TeamType.Blue] = 0;
		RemainTime = RoundTimeInSec;
		IsGameOver = false;
		IsReplay = false;
		IsPlayerDisconnect = false;
		IsConnectFailedInMatch = false;
		TeamPosMap.Clear();

		if (Services.Has<PlayerManager>())
		{
			LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer(true);
			if (localPlayer != null)
			{
				m_coinBeforeMatch = localPlayer.Coin;
				m_billBeforeMatch = localPlayer.Gold;
			}
		}
	}

	public int GetCoinBeforeMatch()
	{
		return m_coinBeforeMatch;
	}

	public int GetBillBeforeMatch()
	{
		return m_billBeforeMatch;
	}

	#endregion

	#region Cars and players

	/// <summary>
	/// The local player's car in the running match.
	/// </summary>
	public BulletVehicle MyBulletCar
	{
		get
		{
			if (!Services.Has<GameVehicleManager>())
			{
				return null;
			}
			BulletVehicle[] vehicles = Services.Get<GameVehicleManager>().GetAllBulletVehicles();
			for (int i = 0; i < vehicles.Length; i++)
			{
				if (vehicles[i] != null && vehicles[i].isMyCar)
				{
					return vehicles[i];
				}
			}
			return null;
		}
	}

	public GameObject MyCar
	{
		get
		{
			BulletVehicle car = MyBulletCar;
			return car != null ? car.gameObject : null;
		}
	}

	/// <summary>
	/// The player's garage, as the garage service holds it.
	/// </summary>
	public GarageData m_GarageData
	{
		get { return Services.Get<GarageService>().CurrentGarageData; }
	}

	public void SetSelectedCarData(int carId, int unitId)
	{
		selectedCarData.SelectedCarId = carId;
		SetSelectedCarUnitId(unitId);
	}

	/// <summary>
	/// Selects an owned copy of a car; the player's profile keeps the choice.
	/// </summary>
	public void SetSelectedCarUnitId(int unitId)
	{
		selectedCarData.SelectedCarUnitId = unitId;
		LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer(true);
		if (localPlayer != null)
		{
			localPlayer.SetSelectedCarUnitId(unitId);
			selectedCarData.SelectedCarId = localPlayer.GetSelectedCarId();
		}
	}

	public int SelectedBoostItemId
	{
		get { return Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedBoostItemId(); }
	}

	public string SelectedTrailSku
	{
		get { return Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedTrailSku(); }
	}

	public string SelectedTopperSku
	{
		get { return Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedTopperSku(); }
	}

	public string SelectedWheelSku
	{
		get { return Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedWheelSku(); }
	}

	/// <summary>
	/// The skill cards of the deck the player has set for the model of the selected car, each
	/// at the level the player's copy has reached.
	/// </summary>
	public List<PlayerInfo.SkillCardData> GetPlayerCurrentSkillCards()
	{
		var result = new List<PlayerInfo.SkillCardData>();
		LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer(true);
		SkillCardService skillCards = Services.Get<SkillCardService>();
		if (localPlayer == null || skillCards.SkillCardData == null || localPlayer.GetCardDecks() == null || localPlayer.GetCardDecks().Models == null)
		{
			return result;
		}
		SingleCarDataRoot car = Services.Get<GarageService>().GetCarInfoById(localPlayer.GetSelectedCarId());
		if (car == null)
		{
			return result;
		}

		EquippedSkillCardData decks = localPlayer.GetCardDecks().Models;
		SingleCardDeckData deck = null;
		switch (car.GetCarModelType())
		{
			case SkillCardService.CarModelType.truck_A: deck = decks.truck_A; break;
			case SkillCardService.CarModelType.muscle_A: deck = decks.muscle_A; break;
			case SkillCardService.CarModelType.sports_A: deck = decks.sports_A; break;
			case SkillCardService.CarModelType.sports_B: deck = decks.sports_B; break;
			case SkillCardService.CarModelType.van_A: deck = decks.van_A; break;
		}
		if (deck == null)
		{
			return result;
		}

		string[] skus = { deck.card_0, deck.card_1, deck.card_2, deck.card_3 };
		for (int i = 0; i < skus.Length; i++)
		{
			if (string.IsNullOrEmpty(skus[i]))
			{
				continue;
			}
			SingleCarDataRoot card = skillCards.SkillCardData.GetItemBySku(skus[i]);
			if (card == null || card.data == null)
			{
				continue;
			}
			PlayerInfo.SkillCardData cardData = new PlayerInfo.SkillCardData();
			cardData.Type = skillCards.GetSkillTypeLocal(card.data.upgrade_type);
			cardData.Level = (card.owner_data != null && card.owner_data.Length > 0 && card.owner_data[0].data != null) ? card.owner_data[0].data.level : 1;
			result.Add(cardData);
		}
		return result;
	}

	/// <summary>
	/// The local player as the match's player 0 on the player's team, with the loadout they
	/// have chosen.
	/// </summary>
	public StartBattle.PlayerData CreatePlayerVehicleData()
	{
		LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer();
		m_RealPlayerTeamType = DEFAULT_PLAYER_TEAM_TYPE;

		StartBattle.PlayerData data = new StartBattle.PlayerData();
		data.id = 0;
		data.teamType = DEFAULT_PLAYER_TEAM_TYPE;
		data.name = localPlayer.Name;
		data.userId = localPlayer.UserId;
		data.selectedCarId = localPlayer.GetSelectedCarId();
		data.selectedBoostId = SelectedBoostItemId;
		data.selectedTrailSku = SelectedTrailSku;
		data.selectedTopperSku = SelectedTopperSku;
		data.selectedWheelSku = SelectedWheelSku;
		data.skillCards = GetPlayerCurrentSkillCards().ToArray();
		return data;
	}

	/// <summary>
	/// The given number of AI cars, players 1 onwards, each joining the side with fewer cars
	/// (the first one the opponents). Their cars are the ones set for the team's AI, if any,
	/// else drawn from all cars; their names are drawn from the random names table, and AI have
	/// no account (user id 0).
	/// </summary>
	public List<StartBattle.PlayerData> CreateAiVehicleData(int aiCount)
	{
		var result = new List<StartBattle.PlayerData>();
		// The local player is already on Blue.
		int redCount = 0;
		int blueCount = 1;
		CarResSettings carResSettings = Services.Get<CarResSettings>();
		TextAsset namesTable = Services.Get<ResourceManager>().Load(RANDOM_NAMES_PATH) as TextAsset;
		string[] names = namesTable != null ? namesTable.text.Split(',') : new string[0];
		for (int i = 0; i < aiCount; i++)
		{
			StartBattle.PlayerData data = new StartBattle.PlayerData();
			data.id = (byte)(i + 1);
			data.userId = 0L;
			data.teamType = redCount < blueCount ? DEFAULT_OPPONENT_TEAM_TYPE : DEFAULT_PLAYER_TEAM_TYPE;

			int[] teamCarIds = data.teamType == TeamType.Red ? m_RedTeamAiCarIds : m_BlueTeamAiCarIds;
			int teamIndex = data.teamType == TeamType.Red ? redCount : blueCount - 1;
			if (teamCarIds != null && teamIndex < teamCarIds.Length && teamCarIds[teamIndex] != 0)
			{
				data.selectedCarId = teamCarIds[teamIndex];
			}
			else
			{
				CarResSettings.Setting setting = carResSettings.GetRandomSetting();
				data.selectedCarId = setting != null ? setting.id : 0;
			}
			data.name = names.Length > 0 ? names[Random.Range(0, names.Length)].Trim('\n', ' ', '\t', '\r') : string.Empty;
			data.selectedBoostId = 1;

			if (data.teamType == TeamType.Red)
			{
				redCount++;
			}
			else
			{
				blueCount++;
			}
			result.Add(data);
		}
		return result;
	}

	#endregion

	#region Flow

	/// <summary>
	/// The flow manager that runs a match of this mode: the server's own on the dedicated
	/// server, otherwise the client flow of the mode.
	/// </summary>
	public IGameFlowManager GetGameFlowManager(GameMode gameMode)
	{
		if (Services.Get<NetworkDataManager>().roleType == NetworkDataManager.RoleType.Server)
		{
			return new ELNONEX.BulletGameServerFlowManager();
		}

		switch (gameMode)
		{
			case GameMode.FTUE:
				return new ELNONEX.FTUE.FtueGameFlowManager();
			case GameMode.Practice_FreePlay:
				return new ELNONEX.FreeplayGameFlowManager();
			case GameMode.Practice_FreePlayWithAI:
				return new ELNONEX.FreePlayWithAIGameFlowManager();
			case GameMode.Practice_HitBall:
			case GameMode.Practice_HitBallWithBoost:
			case GameMode.Practice_HitBallWithBrake:
			case GameMode.Practice_HitBallWithJump:
				return new ELNONEX.HitBallGameFlowManager();
			case GameMode.Practice_Shooting:
				return new ELNONEX.ShootingGameFlowManager();
			case GameMode.Practice_Goalie:
				return new ELNONEX.GoalieGameFlowManager();
			case GameMode.CoinGame_1:
			case GameMode.CoinGame_2:
			case GameMode.CoinGame_3:
				return new CoinGameClientFlowManager();
			default:
				return new ELNONEX.BulletGameClientFlowManager();
		}
	}

	#endregion

	#region Tutorial effects

	/// <summary>
	/// Makes the explosions the tutorial plays where the ball is hit; they wait hidden.
	/// </summary>
	public void CreateFTUEExplosion()
	{
		DestroyFTUEExplosion();
		Object prefab = Services.Get<ResourceManager>().Load(FTUE_EXPLOSION_PATH);
		for (int i = 0; i < FTUE_EXPLOSION_COUNT && prefab != null; i++)
		{
			GameObject explosion = Object.Instantiate(prefab) as GameObject;
			explosion.SetActive(false);
			m_ftueExplosions.Add(explosion);
		}
		m_ftueExplosionIndex = 0;
	}

	/// <summary>
	/// The next explosion in turn, started again so it plays where it is put.
	/// </summary>
	public Transform GetFTUENextExplosion()
	{
		if (m_ftueExplosions.Count == 0)
		{
			return null;
		}
		GameObject explosion = m_ftueExplosions[m_ftueExplosionIndex];
		m_ftueExplosionIndex = (m_ftueExplosionIndex + 1) % m_ftueExplosions.Count;
		explosion.SetActive(false);
		explosion.SetActive(true);
		return explosion.transform;
	}

	public void DestroyFTUEExplosion()
	{
		for (int i = 0; i < m_ftueExplosions.Count; i++)
		{
			if (m_ftueExplosions[i] != null)
			{
				Object.Destroy(m_ftueExplosions[i]);
			}
		}
		m_ftueExplosions.Clear();
	}

	public void CreateFTUETeleport()
	{
		DestroyFTUETeleport();
		Object prefab = Services.Get<ResourceManager>().Load(FTUE_TELEPORT_PATH);
		if (prefab != null)
		{
			m_ftueTeleport = Object.Instantiate(prefab) as GameObject;
			m_ftueTeleport.SetActive(false);
		}
	}

	/// <summary>
	/// The teleport effect, started again so it plays where it is put.
	/// </summary>
	public Transform GetFTUETeleport()
	{
		if (m_ftueTeleport == null)
		{
			return null;
		}
		m_ftueTeleport.SetActive(false);
		m_ftueTeleport.SetActive(true);
		return m_ftueTeleport.transform;
	}

	public void DestroyFTUETeleport()
	{
		if (m_ftueTeleport != null)
		{
			Object.Destroy(m_ftueTeleport);
			m_ftueTeleport = null;
		}
	}

	#endregion

	#region Settings from app data

	public void SetAchievementSettings(AchievementSettings settings)
	{
		m_achievementSettings = settings;
	}

	public AchievementSettings GetAchievementSettings()
	{
		return m_achievementSettings;
	}

	public void SetShareRewardData(ShareRewardData data)
	{
		m_shareRewardData = data;
	}

	/// <summary>
	/// Reward for sharing a replay.
	/// </summary>
	public int GetShareRewardAmount()
	{
		return m_shareRewardData != null ? m_shareRewardData.reward : 0;
	}

	/// <summary>
	/// How many shares a day are rewarded.
	/// </summary>
	public int GetShareRewardLimite()
	{
		return m_shareRewardData != null ? m_shareRewardData.daily_limit : 0;
	}

	#endregion
}
