/*
 * Drives the pre-match waiting screen. It builds six player slots, with even indices for
 * orange/red and odd indices for blue, and fills them as room-state events arrive. For each player
 * who has picked a car, it drives a 3D car into view, and once everyone is in it plays a timed
 * coin, pot and jackpot sequence that ends in a get-ready text. Showing the screen resets
 * everything through SetupVisualization, and the room-state and reject handlers do nothing while
 * it is hidden. m_stopRolling is the shared per-slot state: a slot's searching text and icon reel
 * loop until its flag turns true, and once every flag is true CheckRollingEndThenPlayCoinFlying
 * runs the end sequence.
 */
using System.Collections;
using System.Collections.Generic;
using LiteNetLib;
using ELNONEX.Challenge;
using ELNONEX.CarObject;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Networking.Client;
using ELNONEX.Networking.Messages;
using static ELNONEX.Networking.Messages.RoomState;
using ELNONEX.Utils;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;
using UnityEngine.UI;

namespace ELNONEX.UI
{
	/// <summary>
	/// Built once in the constructor. Its Visible setter is the entry point that resets the
	/// per-visit state, and Destroy frees the preview cars and the event subscriptions.
	/// </summary>
	public class NetworkSearchOpponentUI : ScreenBase
	{
		/// <summary>
		/// Each path constant pairs with the text component field below it. The paths are resolved
		/// from Root once in the constructor, so renaming a node in the prefab breaks the lookup
		/// there.
		/// </summary>
		private const string POT_COIN_TEXT = "GamePot/PotCoin";
		private TMPro.TextMeshProUGUI m_potCointText;

		private const string POT_TEXT = "GamePot/PrizeText";
		private TMPro.TextMeshProUGUI m_potText;

		private const string JACK_POT_TEXT = "GamePot/JackPotText";
		private TMPro.TextMeshProUGUI m_jackPotText;

		private const string JACK_POT_COINS_TEXT = "GamePot/JackPotCoin";
		private TMPro.TextMeshProUGUI m_jackPotCoinText;

		private const string PAID_BY_WHO = "GamePot/Payer";
		private TMPro.TextMeshProUGUI m_paidByWho;

		private const string JOINED_MEMBER_NUM = "GamePot/JoinedMemberNum";
		private TMPro.TextMeshProUGUI m_joinedMemberNum;

		/// <summary>
		/// One stadium backdrop per entry. arenaImageIndex values are 1-based into this array, so
		/// an index of 1 selects the first entry.
		/// </summary>
		private string[] m_backgroundPrefixs = { "Background/Background01", "Background/Background02", "Background/Background03" };

		/// <summary>
		/// Clip played on the root Animation each time the screen is shown.
		/// </summary>
		private const string m_animName = "WaitRoomAnim";
		private const float SEARCH_TEXT_FADE_OUT_PERIOD = 0.25f;
		private const float ICON_FADE_IN_PERIOD = 0.25f;
		/// <summary>
		/// Also the time unit of the end sequence. CheckRollingEndThenPlayCoinFlying schedules its
		/// steps at multiples of 0.2 s: ×7 = 1.4 s, ×13 = 2.6 s, ×15 = 3.0 s, ×26 = 5.2 s and ×27.5
		/// = 5.5 s.
		/// </summary>
		private const float COIN_TEXT_FLY_IN_PERIOD = 0.2f;
		/// <summary>
		/// Slot count. The room-state loop gives no slot to any player at index 6 or above, and
		/// PLAYER_NUM must not exceed this value or SetupVisualization indexes past the slot
		/// arrays.
		/// </summary>
		private const int MAX_NUM_PLAYERS = 6;
		/// <summary>
		/// Only the first four rolling icons of a slot fade in and roll. MoveIcon's wrap range of
		/// four 98-unit steps matches this count.
		/// </summary>
		private const int NUM_ICONS = 4;

		private Animation m_animation;
		private Image[] m_backgroundImgs;
		/// <summary>
		/// Per slot, false while the slot still shows its searching animation and true once a
		/// player has joined it or it is unused in this match. The shine and icon loops read it on
		/// every step to end themselves.
		/// </summary>
		private bool[] m_stopRolling;
		private SearchOpponentPlayerUI[] m_searchOpponentPlayerUIs;
		/// <summary>
		/// Network player ids that have already been through GetTeamIdx. The list is cleared on
		/// each show, so every player is assigned at most once per visit.
		/// </summary>
		private List<byte> m_playerIds = new List<byte>();
		/// <summary>
		/// Preview cars keyed by network player id. Room state repeats, so the key check keeps each
		/// player to one car; Destroy frees them.
		/// </summary>
		private Dictionary<int, GameObject> m_playerCars = new Dictionary<int, GameObject>();
		/// <summary>
		/// Latch that makes CheckRollingEndThenPlayCoinFlying run its end sequence at most once;
		/// later calls only log a warning.
		/// </summary>
		private bool m_isAllSearchingStop;
		private GameEventListener eventListener;
		private TMPro.TextMeshProUGUI m_networkTitleTxt;
		private TMPro.TextMeshProUGUI m_networkInfoTxt;
		/// <summary>
		/// Set by OnCancel. While it is true, a later challenge timeout leaves the cancel, quit and
		/// add-AI buttons as they are.
		/// </summary>
		private bool m_isPrivateClickCancel;
		private GameObject m_buttonCancel;
		private ScBtnEffect m_cancelBtnEffect;
		private GameObject m_buttonCancelQuickMatch;
		private GameObject m_buttonTryAgain;
		private GameObject m_buttonQuitMatch;
		private GameObject m_buttonAddAI;
		/// <summary>
		/// Number of custom-match players with a positive userID, recounted by
		/// SetGroupMatchPlayerName. UpdateState subtracts the joined real players from it for the
		/// title.
		/// </summary>
		private int m_customMatchPlayerCount;
		/// <summary>
		/// Camera that the cars' 3D name labels are given, in UpdateState.
		/// </summary>
		private Camera m_carCamera;
		/// <summary>
		/// Parent of every preview car, which places them in this root's local space.
		/// </summary>
		private Transform m_car3DRoot;		
		
		#region - Cars Transform Setting -
		/// <summary>
		/// Target local positions for orange cars, taken in arrival order through
		/// tempOrangeTeamCounter: the first orange car with a chosen vehicle gets entry 0, the next
		/// entry 1, and so on.
		/// </summary>
		private Vector3[] m_orangeTeamCarPos = {
			new Vector3(-149f,17f,306f),
			new Vector3(-125f,17f,417f),
			new Vector3(-122f,17f,554f)
		};

		private Vector3[] m_blueTeamCarPos = {
			new Vector3(147.975f,14.11f,317.2f),
			new Vector3(125f,17f,417f),
			new Vector3(122f,17f,554f)
		};

		/// <summary>
		/// Start positions lie further out along x than the matching targets (-375 against -149 for
		/// the first), so each car drives inward during its 0.8 s move.
		/// </summary>
		private Vector3[] m_orangeTeamCarPosFrom = {
			new Vector3(-375f,17f,376f),
			new Vector3(-451f,17f,572f),
			new Vector3(-471f,17f,720f)
		};

		private Vector3[] m_blueTeamCarPosFrom = {
			new Vector3(371f,14.11f,385f),
			new Vector3(401f,17f,507f),
			new Vector3(469f,17f,754f)
		};

		/// <summary>
		/// Euler rotations, indexed by the same arrival counter as the positions.
		/// </summary>
		private Vector3[] m_orangeTeamCarRot = {
			new Vector3(0f,106.88f,0f),
			new Vector3(0f,115.5f,0f),
			new Vector3(0f,115.5f,0f)
		};

		private Vector3[] m_blueTeamCarRot = {
			new Vector3(0f,-106.7f,-4.728f),
			new Vector3(0f,-108.1f,0f),
			new Vector3(0f,240f,0f)
		};
		#endregion

		/// <summary>
		/// Resolves every node from the prefab up front. It ends with Visible = false, which runs
		/// the override and sends the listener-off event, so the screen starts hidden and
		/// SetupVisualization waits for a later show.
		/// </summary>
		public NetworkSearchOpponentUI()
		{
			LoadScreen("Assets/Bundles/UIPrefabs/SearchOpponentUI.prefab");

			m_animation = Root.GetComponent<Animation>();
			m_stopRolling = new bool[MAX_NUM_PLAYERS];
			m_searchOpponentPlayerUIs = new SearchOpponentPlayerUI[MAX_NUM_PLAYERS];

			GameObject l_memberUnitRed = GameObjectUtils.FindChildByPath(Root, "Members/MemberUnitRed");
			GameObject l_memberUnitBlue = GameObjectUtils.FindChildByPath(Root, "Members/MemberUnitBlue");
			GameObject l_membersRoot = GameObjectUtils.FindChildByPath(Root, "Members");

			// Teams alternate by slot: even indices get the red member template and the
			// TeamOrange{i} search text, odd ones the blue template and TeamBlue{i`}. This gives
			// orange slots 0, 2 and 4 and blue slots 1, 3 and 5, a parity that GetTeamIdx,
			// SetGroupMatchPlayerName and every animation rely on.
			for(int i = 0; i < MAX_NUM_PLAYERS; ++i)
			{
				m_stopRolling[i] = false;
				if(i % 2 == 0)
				{
					GameObject l_searchText = GameObjectUtils.FindChildByPath(Root, "3DRoot/TeamOrange" + i + "/SearchText");
					m_searchOpponentPlayerUIs[i] = new SearchOpponentPlayerUI(l_membersRoot, l_memberUnitRed, l_searchText.GetComponent<TMPro.TextMeshPro>());
				}
				else
				{
					GameObject l_searchText = GameObjectUtils.FindChildByPath(Root, "3DRoot/TeamBlue" + i + "/SearchText");
					m_searchOpponentPlayerUIs[i] = new SearchOpponentPlayerUI(l_membersRoot, l_memberUnitBlue, l_searchText.GetComponent<TMPro.TextMeshPro>());
				}
			}

			m_potText = GameObjectUtils.FindChildByPath(Root, POT_TEXT).GetComponent<TMPro.TextMeshProUGUI>();
			m_potCointText = GameObjectUtils.FindChildByPath(Root, POT_COIN_TEXT).GetComponent<TMPro.TextMeshProUGUI>();
			m_jackPotText = GameObjectUtils.FindChildByPath(Root, JACK_POT_TEXT).GetComponent<TMPro.TextMeshProUGUI>();
			m_jackPotCoinText = GameObjectUtils.FindChildByPath(Root, JACK_POT_COINS_TEXT).GetComponent<TMPro.TextMeshProUGUI>();
			m_paidByWho = GameObjectUtils.FindChildByPath(Root, PAID_BY_WHO).GetComponent<TMPro.TextMeshProUGUI>();
			m_joinedMemberNum = GameObjectUtils.FindChildByPath(Root, JOINED_MEMBER_NUM).GetComponent<TMPro.TextMeshProUGUI>();

			m_networkTitleTxt = GameObjectUtils.FindChildByPath(Root, "NetworkTitleTxt").GetComponent<TMPro.TextMeshProUGUI>();
			m_networkTitleTxt.text = string.Empty;	
			m_networkInfoTxt = GameObjectUtils.FindChildByPath(Root, "NetworkInfoTxt").GetComponent<TMPro.TextMeshProUGUI>();
			m_networkInfoTxt.text = string.Empty;

			m_backgroundImgs = new Image[m_backgroundPrefixs.Length];
			for(int i = 0; i < m_backgroundPrefixs.Length; ++i)
			{
				m_backgroundImgs[i] = GameObjectUtils.FindChildByPath(Root, m_backgroundPrefixs[i]).GetComponent<Image>();
			}

			// Every button starts hidden. VisibleCancelButton and the room-state countdown decide
			// which ones appear.
			m_buttonCancel = GameObjectUtils.FindChildByPath(Root, "ButtonCancel");
			m_buttonCancel.SetActive(false);
			UIEventListener.Get(m_buttonCancel).onClick = HandleCancelClicked;

			m_cancelBtnEffect = GameObjectUtils.FindChildByPath(Root, "ButtonCancel/ButtonEffect").GetComponent<ScBtnEffect>();

			m_buttonCancelQuickMatch = GameObjectUtils.FindChildByPath(Root, "ButtonCancel_QuickMatch");
			m_buttonCancelQuickMatch.SetActive(false);
			UIEventListener.Get(m_buttonCancelQuickMatch).onClick = HandleCancelQuickMatchClicked;

			m_buttonQuitMatch = GameObjectUtils.FindChildByPath(Root, "ButtonQuitChallenge");
			m_buttonQuitMatch.SetActive(false);
			UIEventListener.Get(m_buttonQuitMatch).onClick = HandleQuitClicked;

			m_buttonTryAgain = GameObjectUtils.FindChildByPath(Root, "ButtonTryAgain");
			m_buttonTryAgain.SetActive(false);
			UIEventListener.Get(m_buttonTryAgain).onClick = HandleTryAgainClicked;
			m_buttonAddAI = GameObjectUtils.FindChildByPath(Root, "ButtonAddAI");
			m_buttonAddAI.SetActive(false);
			UIEventListener.Get(m_buttonAddAI).onClick = HandleAddAIClicked;

			m_carCamera = GameObjectUtils.FindChildByPath(Root, "Camera").GetComponent<Camera>();
			m_car3DRoot = GameObjectUtils.FindChildByPath(Root, "3DRoot").transform;

			// All four event subscriptions go through one listener, so Destroy can drop them
			// together.
			eventListener = new GameEventListener();	
			eventListener.ListenForEvent(EGameEvents.Bullet_NetworkRoomState_UpdateState, HandleRoomUpdateState);

			eventListener.ListenForEvent(EGameEvents.Network_StartBattle, OnNetworkStartBattle, CallbackPriority.HIGH);
			eventListener.ListenForEvent(EGameEvents.Challenge_ReceivedReject, OnReject);
			eventListener.ListenForEvent(EGameEvents.Challenge_TimeOut, OnChallengeTimeout);
			Visible = false;
		}

		/// <summary>
		/// Calls base first so that the Visible getter used right after already reflects the new
		/// value. Showing registers the network listeners, closes the group match UI, rebuilds the
		/// slots and hides the lobby background; hiding only unregisters the listeners.
		/// </summary>
		public override bool Visible
		{
			set
			{
				base.Visible = value;
				if(Visible == true)
				{
					Services.Get<EventManager>().SendEvent(EGameEvents.SmartFox_RegisterListener, true);
					ManagerComponent<MainUiManager>.Instance.CloseGroupMatchUI();
					SetupVisualization();
					#region Hide the lobby background  , should only call in main lobby page, but can't do it because there are multiple stack managing by STACK MANAGER
					Services.Get<EventManager>().SendEvent(EGameEvents.Bullet_LobbyBackgroundFolderEnableState, false);
					#endregion
				}
				else
				{
					Services.Get<EventManager>().SendEvent(EGameEvents.SmartFox_RegisterListener, false);
				}
			}
		}


		/// <summary>
		/// Cars that have a BulletVehicle are released through its DestroyObj; anything else falls
		/// back to a plain GameObject.Destroy. Clearing the dictionary afterwards means a second
		/// call finds nothing to free.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();

			foreach(KeyValuePair<int, GameObject> l_CarPair in m_playerCars)
			{
				BulletVehicle l_bulletVehicle = l_CarPair.Value.GetComponent<BulletVehicle>();
				if(null != l_bulletVehicle)
				{
					l_bulletVehicle.DestroyObj();
				} 
				else
				{
					GameObject.Destroy(l_CarPair.Value);
				}
			}

			m_playerCars.Clear();

			if( eventListener != null )
			{
				eventListener.Destroy();
			}
		}

		/// <summary>
		/// Room state is ignored while hidden, so updates that arrive before the screen is shown
		/// are dropped, not queued. eventData must be a RoomState.Data or the cast throws.
		/// </summary>
		private EventResult HandleRoomUpdateState(object eventData)
		{
			if(Visible == false)
			{
				return null;
			}

			UpdateState((ELNONEX.Networking.Messages.RoomState.Data) eventData);
			return null;
		}

		/// <summary>
		/// The popup-name check prevents a second loading popup when the event repeats. EnterMatch
		/// then leaves the waiting screen.
		/// </summary>
		private EventResult OnNetworkStartBattle(object eventData)
		{
			if(!ManagerComponent<PopupManager>.Instance.GetCurrentWindowName().Contains("LogoLoadingUi"))
				ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<LogoLoadingUi>("Assets/Bundles/UIPrefabs/Popup/LogoLoadingUi.prefab",
					p_popup =>
					{

					}, false, "ui_prefabs", true, false, false);
			
			EnterMatch();
			return null;
		}

		/// <summary>
		/// The inviter is taken to be the first entry of the custom match player list. A null or
		/// empty list means the local player is not the inviter.
		/// </summary>
		private bool IsInviter()
		{
			NetworkDataManager l_networkMgr = Services.Get<NetworkDataManager>();
			if(l_networkMgr.CustomMatch.players != null && l_networkMgr.CustomMatch.players.Length > 0)
				return l_networkMgr.CustomMatch.players[0].userID == Services.Get<PlayerManager>().GetLocalPlayer().UserId;

			return false;
		}

		/// <summary>
		/// Only stadium ids 5 and 6 count as a private match here; every other id takes the
		/// matchmaking branches.
		/// </summary>
		private bool IsPrivateMatch()
		{
			NetworkDataManager l_networkMgr = Services.Get<NetworkDataManager>();
			return l_networkMgr.CustomMatch.stadiumId == 5 || l_networkMgr.CustomMatch.stadiumId == 6;
		}

		private EventResult OnReject(object eventData)
		{
			//challenge might get created before this gets shown, or when this is no longer show, ignore it
			if(Visible == false)
			{
				// eventData carries the rejected challenge id as a long. The reject is acted on
				// only when it matches the local current challenge: a declined dialog is then
				// queued and the cancel path runs.
				return null;
			}

			long challengeId = (long) eventData;
			ELNONEX.Challenge.Data currentChallenger = Services.Get<ChallengeManager>().GetCurrentChallenge();

			if(currentChallenger == null)
			{
				RiDebug.LogError("no current challenge data can get!!");
				return null;
			}

			if(currentChallenger.id != challengeId)
			{
				RiDebug.Log("not my challenge need to handle");
				return null;
			}

			DelayPopupChallengeDeclined(challengeId);
			OnCancel();
			return null;
		}

		private EventResult OnChallengeTimeout(object p_eventData)
		{
			// The buttons switch from cancel to quit and add-AI only if the user has not already
			// cancelled. The title and info text are replaced with the expiry prompt either way.
			if(m_isPrivateClickCancel == false)
			{
				VisibleCancelButton(false);
				m_isPrivateClickCancel = false;
			}
			
			m_networkTitleTxt.text = "TIME EXPIRED";
			m_networkInfoTxt.text = "DO YOU WANT TO :";
			return null;
		}

		/// <summary>
		/// Only the inviter sees these buttons. Cancel is shown exactly when quit and add-AI are
		/// hidden, and the reverse; try-again is untouched here.
		/// </summary>
		private void VisibleCancelButton(bool visible)
		{
			if(IsInviter() == true)
			{
				m_buttonCancel.SetActive(visible);
				m_buttonQuitMatch.SetActive(!visible);
				m_buttonAddAI.SetActive(!visible);
			}
		}


		public void EnterMatch()
		{
			// The disconnect flag is cleared before the match starts, and match-start analytics
			// run only for multiplayer. Hiding the screen at the end also unregisters the network
			// listeners through the Visible setter.
			Services.Get<MainGameDataManager>().IsPlayerDisconnect = false;

			if(Services.Get<NetworkDataManager>().IsSinglePlayer() == false)
			{
				Services.Get<AnalyticsManager>().InitMatch();
				Services.Get<AnalyticsManager>().InitMatchFinishedCheckStats();
				Services.Get<AnalyticsManager>().OnMatchStart();


			}

			Visible = false;
		}

		/// <summary>
		/// Returns a slot index for a player, or -1. The id is recorded before the search, so a
		/// repeated update returns -1, and a player who found no slot is not tried again until the
		/// next show. The first pass prefers a free slot reserved for this user: a userId above 0
		/// must equal the slot's userID, while a userId of 0 or less takes a slot whose userID is
		/// -1.
		/// </summary>
		private int GetTeamIdx(ELNONEX.Networking.Messages.RoomState.PlayerData data)
		{
			if(m_playerIds.Contains(data.playerId)) return -1;
			m_playerIds.Add(data.playerId);

			for(int i = 0; i < m_searchOpponentPlayerUIs.Length; ++i)
			{
				if(m_searchOpponentPlayerUIs[i].HasPlayer == false)
				{
					if((data.userId <= 0 && m_searchOpponentPlayerUIs[i].PlayerData.userID == -1) || (data.userId > 0 && data.userId == m_searchOpponentPlayerUIs[i].PlayerData.userID))
					{
						m_searchOpponentPlayerUIs[i].HasPlayer = true;
						return i;
					}
				}
			}


			// Fallback pass: the first free slot of the team's parity, even for red and odd for
			// any other team. For example, a blue player with no reserved slot, arriving while
			// slot 1 is taken, gets slot 3.
			if(data.teamType == ri.MainGame.TeamType.Red)
			{
				for(int i = 0; i < MAX_NUM_PLAYERS; ++i)
				{
					if(i % 2 == 0)
					{
						if(m_searchOpponentPlayerUIs[i].HasPlayer == false)
						{
							m_searchOpponentPlayerUIs[i].HasPlayer = true;
							return i;
						}
					}
				}
			}
			else
			{
				for(int i = 0; i < MAX_NUM_PLAYERS; ++i)
				{
					if(i % 2 == 1)
					{
						if(m_searchOpponentPlayerUIs[i].HasPlayer == false)
						{
							m_searchOpponentPlayerUIs[i].HasPlayer = true;
							return i;
						}
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Runs on every room update and must tolerate repeats. Cars are built only for players who
		/// have a chosen car and no entry in m_playerCars, and GetTeamIdx skips players already
		/// placed. It then checks that the inviter is still present, marks newly placed slots as
		/// joined, and updates the countdown, the buttons and the title.
		/// </summary>
		private void UpdateState(ELNONEX.Networking.Messages.RoomState.Data stateDatas)
		{
			for(int i = 0; i < stateDatas.players.Length; ++i)
			{
				// A selectedCarId of 0 or less means no car yet; the same player gets a car on a
				// later update once one is chosen.
				if((stateDatas.players[i].selectedCarId > 0) && (m_playerCars.ContainsKey(stateDatas.players[i].playerId) == false))
				{
					GameObject l_carObj = CarUtils.CreateVehicleGameObj(stateDatas.players[i].selectedCarId, "Assets/Bundles/Vehicles/Balrog", true);
					if(null != l_carObj)
					{
						Vector3 l_fromPos = new Vector3();
						Vector3 l_toPos = new Vector3();
						Vector3 l_carRotation = new Vector3();
						// Each team's counter picks the next position set, so cars line up in
						// arrival order. A team type that is neither red nor blue keeps zero
						// vectors, and that car sits at the 3D root's origin.
						if(stateDatas.players[i].teamType == ri.MainGame.TeamType.Red)
						{
							l_toPos = m_orangeTeamCarPos[tempOrangeTeamCounter];
							l_fromPos = m_orangeTeamCarPosFrom[tempOrangeTeamCounter];
							l_carRotation = m_orangeTeamCarRot[tempOrangeTeamCounter];
							++tempOrangeTeamCounter;
						}
						else if(stateDatas.players[i].teamType == ri.MainGame.TeamType.Blue)
						{
							l_toPos = m_blueTeamCarPos[tempBlueTeamCounter];
							l_fromPos = m_blueTeamCarPosFrom[tempBlueTeamCounter];
							l_carRotation = m_blueTeamCarRot[tempBlueTeamCounter];
							++tempBlueTeamCounter;
						}
						else
						{
							RiDebug.LogError("Unknown team type : " + stateDatas.players[i].teamType);
						}
						m_playerCars.Add(stateDatas.players[i].playerId, l_carObj);
						// Reads joined/total, e.g. 3/6 after the third car is created. Because it
						// counts cars, a player who has not chosen a car is not yet included.
						m_joinedMemberNum.text = m_playerCars.Count + "/" + Services.Get<NetworkDataManager>().PLAYER_NUM;

						l_carObj.name = "CarForPlayer" + stateDatas.players[i].playerId;
						l_carObj.transform.SetParent(m_car3DRoot);
						l_carObj.transform.localPosition = l_fromPos;
						l_carObj.transform.localRotation = Quaternion.Euler(l_carRotation);
						l_carObj.transform.localScale = new Vector3(220f,220f,220f);

						UnityEngine.Object l_carDustParticle = Services.Get<ResourceManager>().Load("Model/CarDustParticles");
						if(null != l_carDustParticle)
						{
							GameObject l_carDustParticleObj = Object.Instantiate(l_carDustParticle) as GameObject;
							CarDustEffectInstaller tempDust= l_carDustParticleObj.GetComponent<CarDustEffectInstaller>();
							tempDust.transform.SetParent(l_carObj.transform);
							tempDust.transform.localPosition = Vector3.zero;
							tempDust.transform.localRotation = Quaternion.Euler(0f,180f,0f);
							tempDust.transform.localScale = Vector3.one;
							tempDust.Show(true);
							// The dust shows for 0.8 s, the same duration as the
							// NonePhysicalMoveTo below, so it lasts as long as the drive-in.
							Services.Get<TimerManager>().Schedule(0.8f,timer=>
							{
								tempDust.Show(false);
							});
						}
						else
						{
							RiDebug.LogError("Unable to instantiate dust effect");
						}

						BulletVehicle l_bulletVehicle = l_carObj.GetComponent<BulletVehicle>();
						if(null != l_bulletVehicle)
						{
							
							// The name label is given the UI camera's transform; the car then
							// moves from its start to its target over 0.8 s and is tinted by team.
							l_bulletVehicle.ShowCarName3D(stateDatas.players[i].playerName, stateDatas.players[i].teamType, m_carCamera.transform);
							l_bulletVehicle.StopUpdate = true;
							l_bulletVehicle.NonePhysicalMoveTo(l_toPos, 0.8f);
							ELNONEX.CarObject.CarUtils.SetBodyColor(l_carObj.GetComponent<BulletUnity.BRigidBody>().gameObject, stateDatas.players[i].teamType);
	
						}
						else
						{
							RiDebug.LogError("Unable to get BulletVehicle from the car game object");
						}
						GameObjectUtils.ChangeLayer(l_carObj, "UI_front_effect");
					}
					else
					{
						RiDebug.LogError("Unable to create car id : " + stateDatas.players[i].selectedCarId);
					}
				}
			}

			ChallengeManager cm = Services.Get<ChallengeManager>();
			ELNONEX.Challenge.Data currentChallenger = cm.GetCurrentChallenge();

			// Shows the creator's name through localized format 431 whenever a challenge exists.
			if(m_paidByWho != null && currentChallenger != null)
			{
				m_paidByWho.text = string.Format(LocalizationManager.Localize(431), currentChallenger.creatorName);
			}

			// Matchmaking has no challenge, so foundInviter starts true there. With a challenge,
			// the creator's id must appear among the room's userIds, or the host is treated as
			// gone.
			bool foundInviter = false;
			long inviterPlayerId = 0;

			if(currentChallenger != null)
			{
				inviterPlayerId = currentChallenger.creatorId;
			}
			else
			{
				//Matchmaking doesn't create challenge, inviter is never used
				foundInviter = true;
			}

			List<int> tIndexOfPlayersThatJoined = new List<int>();
			for(int i = 0; i < stateDatas.players.Length; i++)
			{
				if(inviterPlayerId == stateDatas.players[i].userId)
				{
					foundInviter = true;
				}

				// Players past the sixth are still checked for the inviter above but get no slot.
				if(i >= m_searchOpponentPlayerUIs.Length) continue;

				int indexOfPlayer = GetTeamIdx(stateDatas.players[i]);

				if(indexOfPlayer == -1) continue;

				m_searchOpponentPlayerUIs[indexOfPlayer].SetProfile(stateDatas.players[i].userId);
				
				tIndexOfPlayersThatJoined.Add(indexOfPlayer);	
			}

			// Host missing: the challenge is cancelled and the host-cancelled dialog follows 0.2 s
			// later. Returning here skips the join animations and the countdown for this update.
			if(foundInviter == false)
			{
				OnCancel();
				Services.Get<TimerManager>().Schedule(COIN_TEXT_FLY_IN_PERIOD, ShowHostCancelled);
				return;
			}

			// Joins are applied only after the inviter check, so no slot stops rolling in an
			// update that ends in cancellation.
			for(int i = 0; i < tIndexOfPlayersThatJoined.Count; ++i)
			{
				PlayerJoin(tIndexOfPlayersThatJoined[i]);
			}

			if( null != m_networkInfoTxt)
			{
				// A remainingTime of 0 is the moment the wait runs out, a negative value hides the
				// info text, and a positive value is shown as a countdown through the localized
				// format.
				if(stateDatas.remainingTime == 0)
				{
					if(IsPrivateMatch())
					{
						// Private match at zero: the inviter gets quit and add-AI in place of
						// cancel, and the ready-to-join event is raised.
						VisibleCancelButton(false);
						Services.Get<EventManager>().SendEvent(EGameEvents.Count_Ready_Join_Match, null);
					}
					else
					{
						NetworkDataManager l_networkMgr = Services.Get<NetworkDataManager>();
						if(null != l_networkMgr)
						{
							// A humans-only quick match at zero hides every button and offers a
							// dialog whose button cancels the quick match.
							if(l_networkMgr.HUMANS_ONLY > 0)
							{
								m_buttonCancel.SetActive(false);
								m_buttonAddAI.SetActive(false);
								m_buttonQuitMatch.SetActive(false);
								ManagerComponent<PopupManager>.Instance.LoadDialogBox(p_popup =>
								{
									p_popup.SetTitle(LocalizationManager.Localize(63));
									p_popup.SetBodyText(LocalizationManager.Localize(64));
									p_popup.SetBtnText(LocalizationManager.Localize(16));
									p_popup.SetBtnCb(HandleCancelQuickMatchClicked);
								});
							}
						}
						else
						{
							RiDebug.LogError("Unable to find network data manager!");
						}
					}
				}
				else if(stateDatas.remainingTime <= 0)
				{
					m_networkInfoTxt.gameObject.SetActive(false);
				}
				else
				{
					m_networkInfoTxt.gameObject.SetActive(true);
					if(IsPrivateMatch())
					{
						// During a private countdown the inviter keeps the cancel button, using
						// text 334; matchmaking uses 335 and leaves the buttons alone.
						VisibleCancelButton(true);
						m_networkInfoTxt.text = string.Format(LocalizationManager.Localize(334), stateDatas.remainingTime);
					}
					else
					{
						m_networkInfoTxt.text = string.Format(LocalizationManager.Localize(335), stateDatas.remainingTime);
					}
				}
			}

			// Once every slot has joined, the private match can no longer be cancelled from this
			// screen.
			if(IsPrivateMatch() && IsPlayeyfullOfRoom())
			{			
				m_buttonCancel.SetActive(false);
			}

			if(null != m_networkTitleTxt)
			{
				if(IsPrivateMatch())
				{
					SetUpCustomMatch.Data l_customMatchData = Services.Get<NetworkDataManager>().CustomMatch;
					if(null != l_customMatchData.players)
					{
						// With more than two custom players, the title shows how many real users
						// are still missing: m_customMatchPlayerCount minus the slots that hold a
						// joined player with a positive userID. For example, 4 invited users with
						// 3 joined shows 1.
						if(l_customMatchData.players.Length > 2)
						{
							int l_spectatorNum = 0;
							for(int i = 0; i < m_searchOpponentPlayerUIs.Length; ++i)
							{
								if(m_searchOpponentPlayerUIs[i].PlayerData.userID > 0 && m_searchOpponentPlayerUIs[i].HasPlayer)
								{
									++l_spectatorNum;
								}
							}

							int l_currentPlayerNum = m_customMatchPlayerCount - l_spectatorNum;
							m_networkTitleTxt.text = string.Format(LocalizationManager.Localize(490), l_currentPlayerNum);
							
						}
						else if(l_customMatchData.players.Length > 1)
						{
							// With exactly two players, the title names player entry 1 of the
							// custom list.
							m_networkTitleTxt.text = string.Format(LocalizationManager.Localize(491), l_customMatchData.players[1].playerName);
						}
					}
				}
				else
				{
					m_networkTitleTxt.text = string.Empty;
				}
			}	
		}

		/// <summary>
		/// Static, so it can be scheduled as a timer callback without needing this screen once the
		/// screen has been cancelled.
		/// </summary>
		private static void ShowHostCancelled(Timer timer)
		{
			ManagerComponent<PopupManager>.Instance.LoadDialogBox(dbu =>
			{
				dbu.SetTitle(LocalizationManager.Localize(113));
				dbu.SetBodyText(LocalizationManager.Localize(114));
				dbu.SetBtnText(LocalizationManager.Localize(16));
			});
		}

		private bool IsFriendMatch()
		{
			ELNONEX.Challenge.Data l_currentChallenge = Services.Get<ChallengeManager>().GetCurrentChallenge();
			if(null == l_currentChallenge)
			{
				return false;
			}
			if(l_currentChallenge.invitees.Length > 0)
			{
				return true;
			}
			return false;
		}

		private void PlayerJoin(int p_inidex)
		{
			// Stopping the slot ends its shine and icon loops on their next step. The end-sequence
			// check runs on each join but only proceeds once every slot is stopped.
			m_stopRolling[p_inidex] = true;
			FlyingPlayerName(p_inidex);
		}

		/// <summary>
		/// True when every slot is stopped, including the slots that SetupVisualization marked
		/// unused.
		/// </summary>
		private bool IsPlayeyfullOfRoom()
		{
			for(int i = 0; i < m_stopRolling.Length; ++i)
			{
				if(m_stopRolling[i] == false)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Next index into the three-entry car position arrays for each team, incremented once per
		/// car created.
		/// </summary>
		private int tempOrangeTeamCounter;
		private int tempBlueTeamCounter;
		/// <summary>
		/// Coin pile images filled in by ProcessFlyingCoin.
		/// </summary>
		private Image[] tempCoinImgs;
		private GameObject tempLoadingScreen;


		/// <summary>
		/// Resets all per-visit state each time the screen is shown. Order matters: all six slots
		/// are first stopped and hidden, then the first PLAYER_NUM slots are restarted, then empty
		/// private-match seats are stopped again, so by the end only seats that still await a
		/// player roll.
		/// </summary>
		protected virtual void SetupVisualization()
		{
			ManagerComponent<MainUiManager>.Instance.HideBottomBar();
			m_playerIds.Clear();
			for(int i = 0; i < m_searchOpponentPlayerUIs.Length; ++i)
			{
				m_searchOpponentPlayerUIs[i].InitValue();
			}

			// activite random stadium image index : false
			for(int i = 0; i < m_backgroundPrefixs.Length; ++i)
			{
				m_backgroundImgs[i].gameObject.SetActive(false);
			}

			// arenaImageIndex is 1-based, so a value of 0 or one past the array leaves every
			// backdrop hidden.
			int tempStadiumImageIndex = Services.Get<MainGameDataManager>().m_MatchSetting.arenaImageIndex - 1;
			if(tempStadiumImageIndex >= 0 && tempStadiumImageIndex < m_backgroundPrefixs.Length)
			{
				// Custom matches use the stadium resource's own image index and fall back to the
				// first backdrop when no stadium data is found.
				if(Services.Get<MainGameDataManager>().m_MatchSetting.id == (int)ri.EGame.MatchMode.Custom)
				{
					ri.StadiumResData l_stadiumResData = Services.Get<ri.StadiumDataService>().GetStadiumResData(Services.Get<NetworkDataManager>().CustomMatch.stadiumResId);
					if(null != l_stadiumResData)
					{
						m_backgroundImgs[l_stadiumResData.arenaImageIndex - 1].gameObject.SetActive(true);
					}
					else
					{
						m_backgroundImgs[0].gameObject.SetActive(true);
					}
				}
				else
				{
					m_backgroundImgs[Services.Get<MainGameDataManager>().m_MatchSetting.arenaImageIndex - 1].gameObject.SetActive(true);
				}
			}

			for(int i = 0; i < MAX_NUM_PLAYERS; ++i)
			{
				m_stopRolling[i] = true;
				m_searchOpponentPlayerUIs[i].SetVisible(false);
			}

			// PLAYER_NUM above six would index past the slot arrays in the loop below.
			int maxPlayers = Services.Get<NetworkDataManager>().PLAYER_NUM;

			for(int i = 0; i < maxPlayers; ++i)
			{
				m_stopRolling[i] = false;
				m_searchOpponentPlayerUIs[i].SetVisible(true);
			}

			if(IsPrivateMatch())
			{
				// Seats in the custom list with userID 0 are counted per team, team 0 as orange
				// and anything else as blue, so that many slots of that team can be hidden below.
				ELNONEX.Networking.Messages.SetUpCustomMatch.Data l_customMatchSetting = Services.Get<NetworkDataManager>().CustomMatch;
				int l_orangeRemoveNum = 0;
				int l_blueRemoveNum = 0;
				for(int i = 0; i < l_customMatchSetting.players.Length; ++i)
				{
					if(l_customMatchSetting.players[i].userID == 0)
					{
						if(l_customMatchSetting.players[i].team == 0)
						{
							++l_orangeRemoveNum;
						}
						else
						{
							++l_blueRemoveNum;
						}
					}
				}
				// Walking down from the last slot removes the team's highest slots first. Each
				// removal lands only on a slot of its own team's parity.
				for(int i = maxPlayers - 1; i >= 0; --i)
				{
					// Example: with six players and one empty orange seat, the loop passes slot 5
					// (blue, with nothing to remove) and then stops and hides slot 4.
					if(i % 2 == 0 && l_orangeRemoveNum > 0)
					{
						m_stopRolling[i] = true;
						m_searchOpponentPlayerUIs[i].SetVisible(false);
						--l_orangeRemoveNum;
					}
					else if(i % 2 == 1 && l_blueRemoveNum > 0)
					{
						m_stopRolling[i] = true;
						m_searchOpponentPlayerUIs[i].SetVisible(false);
						--l_blueRemoveNum;
					}
				}
			}

			
			// Positions depend on the final player count, and the slot data must be set before the
			// delayed icon and text animations start.
			SetupMemberPos(maxPlayers);
			SetGroupMatchPlayerName();


			if(null != m_animation)
			{
				m_animation.Play(m_animName);
			}

			// Inventory is requested only when garage data has never been loaded.
			if(Services.Get<MainGameDataManager>().m_GarageData == null)
			{
				GetInventory.Send();
			}
			// Icons start 0.5 s after the screen is shown. The reel rolls only with more than two
			// players; otherwise the icons just fade in.
			Services.Get<TimerManager>().Schedule(0.5f, p_timer =>
			{
				SetupHeadIcons();
				for(int idx = 0; idx < maxPlayers; ++idx)
				{
					FadeInIcons(idx);
					if(maxPlayers > 2)
					{
						RollingIcons(idx);
					}
					ShineSearchingText(idx);
				}
			});
		}

		/// <summary>
		/// Orange slots sit at x -850 and blue at x 850, and each orange/blue pair shares a row.
		/// Four players give rows at y 85 and -85; six give 140, 0 and -140. Any count other than
		/// 2, 4 or 6 leaves the positions unchanged.
		/// </summary>
		private void SetupMemberPos(int playerNum)
		{
			switch(playerNum)
			{
				case 2:
					
					for(int i = 0; i < playerNum; ++i)
					{
						if(i % 2 == 0)
						{
							m_searchOpponentPlayerUIs[i].SetPosition(new Vector2(-850f,0));
						}
						else
						{
							m_searchOpponentPlayerUIs[i].SetPosition(new Vector2(850f, 0f));
						}
					}

				break;
				case 4:
					
					int tempY = 85;
					for(int i = 0; i < playerNum; ++i)
					{
						if(i % 2 == 0)
						{
							m_searchOpponentPlayerUIs[i].SetPosition(new Vector2(-850f,tempY));
						}
						else
						{
							m_searchOpponentPlayerUIs[i].SetPosition(new Vector2(850f, tempY));
							tempY -= 170;
						}
					}

				break;
				case 6:

					int tempY2 = 140;
					for(int i = 0; i < playerNum; ++i)
					{
						if(i % 2 == 0)
						{
							m_searchOpponentPlayerUIs[i].SetPosition(new Vector2(-850f,tempY2));
						}
						else
						{
							m_searchOpponentPlayerUIs[i].SetPosition(new Vector2(850f, tempY2));
							tempY2 -= 140;
						}
					}

				break;
			}
		}

		/// <summary>
		/// Deals custom players into slots by team in list order, orange to 0, 2, 4 and blue to 1,
		/// 3, 5. It requires at most three players per team. It also recounts
		/// m_customMatchPlayerCount from the entries with a positive userID.
		/// </summary>
		private void SetGroupMatchPlayerName()
		{
			m_customMatchPlayerCount = 0;
			SetUpCustomMatch.Data l_customMatchData = Services.Get<NetworkDataManager>().CustomMatch;
			SetUpCustomMatch.PlayerData[] l_customMatchPlayers = l_customMatchData.players;
			if(null != l_customMatchPlayers)
			{
				int l_orangePos = 0;
				int l_bluePos = 1;
				for(int i = 0; i < l_customMatchPlayers.Length; ++i)
				{
					if(l_customMatchPlayers[i].team == 0)
					{
						m_searchOpponentPlayerUIs[l_orangePos].SetPlayersData(l_customMatchPlayers[i]);
						l_orangePos += 2;
					}
					else
					{
						m_searchOpponentPlayerUIs[l_bluePos].SetPlayersData(l_customMatchPlayers[i]);
						l_bluePos += 2;
					}

					if(l_customMatchPlayers[i].userID > 0)
					{
						++m_customMatchPlayerCount;
					}
				}
			}
		}


		private void FlyingPlayerName(int p_index)
		{
			// Every join tries the end sequence and flashes the VS emblem.
			CheckRollingEndThenPlayCoinFlying();
			ShineCentralCircle();
		}

		// Coin Ready shinning, for GamePot coin waiting to be shown.
		private void ShineCentralCircle()
		{
			// The bright image replaces the normal one for 0.3 s and then the two swap back.
			GameObject tempGo = GameObjectUtils.FindChildByPath(Root, "Image_VS/Image_VS_normal");
			GameObject tempBright = GameObjectUtils.FindChildByPath(Root,"Image_VS/Image_VS_Bright");
			tempBright.SetActive(true);
			tempGo.SetActive(false);
			Services.Get<TimerManager>().Schedule(0.3f, p_timer =>
			{
				tempBright.SetActive(false);
				tempGo.SetActive(true);
			});		
		}

		// Shine with different player's name.
		private void ShineSearchingText(int p_index)
		{
			// Pulses alpha between 0.5 and 1 in 0.125 s halves. Each completed pulse checks
			// m_stopRolling and either repeats through recursion or hands over to
			// FadeOutSearchingText, so the loop ends only when the slot is marked joined or
			// unused.
			if(Root == null)
			{
				return;
			}

			TMPro.TextMeshPro tempText = m_searchOpponentPlayerUIs[p_index].m_SearchText;
			if(null != tempText)
			{
				RiLinearTweener fadeInTween = new RiLinearTweener(0.5f, 1f, 0.125f, 0f,
				(val)=>
				{
					tempText.color = new Color(1f, 1f, 1f, val);
				}, 0.03f, () => 
				{
					if(m_stopRolling[p_index] == false)
					{
						RiLinearTweener fadeOutTween = new RiLinearTweener(1f, 0.5f, 0.125f, 0f,
						(temp)=>
						{
							tempText.color = new Color(1f, 1f, 1f, temp);
						}, 0.03f, ()=>
						{
							ShineSearchingText(p_index);
						});
					}
					else
					{
						FadeOutSearchingText(p_index);
					}
				});
			}
		}

		// Moving game obj to certain place with fade out effect.
		private void FadeOutSearchingText(int p_index)
		{
			TMPro.TextMeshPro tempText = m_searchOpponentPlayerUIs[p_index].m_SearchText;
			if(null != tempText)
			{
				// The 0.25 s fade and the 0.5 s, 380-unit outward slide start together.
				RiLinearTweener fadeOutTween = new RiLinearTweener(1f, 0f, SEARCH_TEXT_FADE_OUT_PERIOD, 0f,
				(val)=>
				{
					tempText.color = new Color(1f, 1f, 1f, val);
				});

				if(p_index %2 == 1) // blue team move to the right
				{
					RiLinearTweener moveTween = new RiLinearTweener(tempText.transform.localPosition.x, tempText.transform.localPosition.x + 380, 0.5f, 0f,
					(val)=>
					{
						tempText.transform.localPosition = new Vector3(val,tempText.transform.localPosition.y,0f);
					});	
				}
				else if(p_index % 2 == 0)	// Orange team move to the left
				{
					RiLinearTweener moveTween = new RiLinearTweener(tempText.transform.localPosition.x, tempText.transform.localPosition.x - 380, 0.5f, 0f,
					(val)=>
					{
						tempText.transform.localPosition = new Vector3(val,tempText.transform.localPosition.y,0f);
					});	
				}
				
			}
		}

		/// <summary>
		/// For each slot with a saved head icon id, that icon is placed at y 0 and the others at y
		/// -98 and hidden, which freezes the reel on the saved choice.
		/// </summary>
		private void SetupHeadIcons()
		{
			for(int i = 0; i < MAX_NUM_PLAYERS; ++i)
			{
				if(Services.Get<MainGameDataManager>().m_HeadIcons.ContainsKey(i))
				{
					int l_savedIconId = Services.Get<MainGameDataManager>().m_HeadIcons[i];
					for(int j = 0; j < MAX_NUM_PLAYERS; ++j)
					{
						GameObject l_headIcon = m_searchOpponentPlayerUIs[i].RoolingIcons[j].gameObject;
						if(j == l_savedIconId)
						{
							l_headIcon.transform.localPosition = new Vector3(l_headIcon.transform.localPosition.x, 0f,0);
						}
						else
						{
							l_headIcon.transform.localPosition = new Vector3(l_headIcon.transform.localPosition.x, -98f,0);
							l_headIcon.SetActive(false);
						}
					}
				}
			}
		}

		// Icon fade in effect.
		private void FadeInIcons(int p_index)
		{
			// The array only supplies the count of four icons.
			GameObject[] l_headIcons = new GameObject[NUM_ICONS];
			for(int i = 0; i < l_headIcons.Length; ++i)
			{
				GameObject l_icon = m_searchOpponentPlayerUIs[p_index].RoolingIcons[i].gameObject;
				Image l_icnoImg = l_icon.GetComponent<Image>();
				if(null != l_icnoImg)
				{
					RiLinearTweener fadeInTween = new RiLinearTweener(0f, 1f, ICON_FADE_IN_PERIOD, 0f,
					(val) =>
					{
						l_icnoImg.color = new Color(l_icnoImg.color.r, l_icnoImg.color.g, l_icnoImg.color.b, val);
					});
				}
			}
		}

		// Rolling start.
		private void RollingIcons(int p_index)
		{
			GameObject[] l_headIcons = new GameObject[NUM_ICONS];
			for(int i = 0; i < l_headIcons.Length; ++i)
			{
				l_headIcons[i] = m_searchOpponentPlayerUIs[p_index].RoolingIcons[i].gameObject;
				// Each icon runs its own chain of tweens.
				MoveIcon(l_headIcons[i].transform,p_index);
			}
		}

		/// <summary>
		/// Each step lowers the icon by 98 over 0.1 s, and an icon below -195 first wraps to 196.
		/// Starting at 0, the path is -98, -196, then 196, 98 and back to 0: a four-step loop that
		/// matches the four icons. Steps repeat until the slot's flag turns true.
		/// </summary>
		private void MoveIcon(Transform p_trans, int p_index)
		{
			if(null != p_trans)
			{
				if(p_trans.localPosition.y < -195)
				{
					p_trans.localPosition = new Vector3(p_trans.transform.localPosition.x, 196, p_trans.transform.localPosition.z);
				}
				RiLinearTweener moveTween = new RiLinearTweener(p_trans.localPosition.y, p_trans.localPosition.y - 98, 0.1f, 0f,
				(val)=>
				{
					if(null != p_trans)
					{
						p_trans.localPosition = new Vector3(p_trans.localPosition.x, val, p_trans.localPosition.z);
					}
				}, 0.03f, ()=>
				{
					if(m_stopRolling[p_index] == false)
					{
						MoveIcon(p_trans, p_index);
					}
				});
			}
		}

		private void CheckRollingEndThenPlayCoinFlying()
		{
			// Runs on each join but continues only when the latch is unset and no slot is still
			// rolling. It then hides the title and info texts and reports join analytics by match
			// type. When EntryFee is above 0, it schedules the coin, pot and jackpot steps on the
			// 0.2 s grid, the last of which leads to the get-ready text; with no entry fee, none
			// of that timeline runs.
			if(m_isAllSearchingStop == true)
			{
				RiDebug.LogWarning("Trying to execute CheckRollingEndThenPlayCoinFlying multiple times, block it");
				return;
			}

			bool tIsAllStop = true;
			for(int i = 0; i < m_stopRolling.Length;++i)
			{
				if(m_stopRolling[i] == false)
				{
					tIsAllStop = false;
					break;
				}
			}

			if(tIsAllStop == true)
			{
				if( null != m_networkTitleTxt)
				{
					m_networkTitleTxt.gameObject.SetActive(false);
				}

				if( null != m_networkInfoTxt)
				{
					m_networkInfoTxt.gameObject.SetActive(false);
					ManagerComponent<SoundManager>.Instance.PlaySfx(38, false, false, 0f, 0.5f, 1f);	// COMBAT_START
				}
				
				// Sent on every completed search, whatever the match type.
				Services.Get<EventManager>().SendEvent(EGameEvents.BossOrTutorialMatch_RapidGotoGamePlay, null);	// for tutorial
				if(IsPrivateMatch())
				{
					if(Services.Get<AnalyticsManager>().CheckFriendMatch())
					{
						Services.Get<AnalyticsManager>().RecordTimeJoinEnd();

						int playerNum = Services.Get<NetworkDataManager>().PLAYER_NUM;

						// The reported number is half of PLAYER_NUM: 4 players report 2 and 6
						// report 3; other counts report nothing.
						if(playerNum == 4)
						{
							Services.Get<AnalyticsManager>().OnMatchFriendTimeJoin(2);
						}
						else if(playerNum == 6)
						{
							Services.Get<AnalyticsManager>().OnMatchFriendTimeJoin(3);
						}
					}
					else
					{
						Services.Get<AnalyticsManager>().RecordSelectStadium(1);
						Services.Get<AnalyticsManager>().RecordTimeAnotherJoinEnd();
						Services.Get<AnalyticsManager>().OnChatChallengeMatchAnotherJoin();
					}
				
				}
				else
				{
					// Matchmaking reports a quick-play join time instead.
					Services.Get<AnalyticsManager>().RecordTimeJoinEnd();
					Services.Get<AnalyticsManager>().OnMatchQuickPlayTimeJoin();
				}
				
				
				
				m_isAllSearchingStop = true;
				if(Services.Get<MainGameDataManager>().EntryFee > 0)
				{
					// At 1.4 s every slot's coin text slides in, including slots unused in this
					// match.
					Services.Get<TimerManager>().Schedule(COIN_TEXT_FLY_IN_PERIOD*7f,p_timer =>
					{
						for(int i = 0; i < MAX_NUM_PLAYERS; ++i)
						{
							FlyingCoinText(i);
						}
					});

					if(null != m_potText && null != m_potCointText)
					{
						// At 2.6 s the pot label and amount fade in over 0.35 s and slide to local
						// x 0 over 0.4 s.
						Services.Get<TimerManager>().Schedule(COIN_TEXT_FLY_IN_PERIOD*13f,p_anotherTimer =>
						{
							m_potCointText.text = "0 " + LocalizationManager.Localize(332);
							RiLinearTweener fadeInTween = new RiLinearTweener(0f, 1f, 0.35f, 0f,
							(val)=>
							{
								m_potText.alpha = val;
								m_potCointText.alpha = val;
							});

							Hashtable potTextMoveProp = new Hashtable();
							potTextMoveProp.Add("x", 0);
							potTextMoveProp.Add("time", 0.4f);
							potTextMoveProp.Add("islocal", true);

							if(null != m_potText)
							{
								iTween.MoveTo(m_potText.gameObject, potTextMoveProp);
							}

							if(null != m_potCointText)
							{
								iTween.MoveTo(m_potCointText.gameObject, potTextMoveProp);
							}						
						});
					}

					// At 3.0 s the coin pile animation and the pot count-up start.
					Services.Get<TimerManager>().Schedule(COIN_TEXT_FLY_IN_PERIOD*15, p_anotherTimer =>
					{
						ProcessFlyingCoin();			
					});

					if(null != m_jackPotCoinText && null != m_jackPotText)
					{
						// The jackpot labels stay hidden when the original jackpot is 0; otherwise
						// they appear at 5.2 s.
						m_jackPotCoinText.gameObject.SetActive(Services.Get<MainGameDataManager>().OrigJackPot != 0);
						m_jackPotText.gameObject.SetActive(Services.Get<MainGameDataManager>().OrigJackPot != 0);
						if(Services.Get<MainGameDataManager>().OrigJackPot != 0)
						{
							Services.Get<TimerManager>().Schedule(COIN_TEXT_FLY_IN_PERIOD*26, p_timer =>
							{
								m_jackPotCoinText.text = string.Format(LocalizationManager.Localize(333), Services.Get<MainGameDataManager>().OrigJackPot.ToString());
								RiLinearTweener fadeInTween = new RiLinearTweener(0f, 1f, 0.35f, 0f,
								(val)=>
								{
									m_jackPotCoinText.alpha = val;
									m_jackPotText.alpha = val;
								});

								Hashtable jackPotTextMoveProp = new Hashtable();
								jackPotTextMoveProp.Add("x", 0);
								jackPotTextMoveProp.Add("time", 0.4f);
								jackPotTextMoveProp.Add("islocal", true);

								iTween.MoveTo(m_jackPotText.gameObject, jackPotTextMoveProp);
								iTween.MoveTo(m_jackPotCoinText.gameObject, jackPotTextMoveProp);
							});
						}
					}

					// At 5.5 s the jackpot count-up runs even with a zero jackpot, and it turns
					// the labels on itself.
					Services.Get<TimerManager>().Schedule(COIN_TEXT_FLY_IN_PERIOD*27.5f, p_jackPotTimer =>
					{
						UpdateJackPotCoins();
					});
				}
			}
		}

		private void FlyingCoinText(int p_index)
		{
			// Slides a slot's coin text to x 17 in 0.2 s: blue (odd) slots from -680, orange
			// (even) slots from 680. The text is enabled and emptied first.
			if(p_index >= MAX_NUM_PLAYERS)
			{
				RiDebug.LogWarning("Index out of range");
				return;
			}

			SearchOpponentPlayerUI tempPlayerUI = m_searchOpponentPlayerUIs[p_index];
			RectTransform tempCoinGo = null;
			if(null != tempPlayerUI && null != tempPlayerUI.CoinText)
			{
				tempCoinGo = tempPlayerUI.CoinText.rectTransform;
			}
			if(null == tempCoinGo)
			{
				RiDebug.LogError("Unable to find game object");
				return;
			}

			TMPro.TextMeshProUGUI tempText = tempCoinGo.GetComponent<TMPro.TextMeshProUGUI>();

			tempText.gameObject.SetActive(true);
			if(null != tempText)
			{
				tempText.text = string.Empty;
			}		

			// blue team
			if(p_index % 2 == 1)
			{
				RiLinearTweener moveTween = new RiLinearTweener(-680f, 17f, COIN_TEXT_FLY_IN_PERIOD, 0f,
				(val)=>
				{
					tempCoinGo.anchoredPosition = new Vector2(val,tempCoinGo.anchoredPosition.y);
				});
			}
			// red team
			else if(p_index % 2 == 0)
			{
				RiLinearTweener moveTween = new RiLinearTweener(680f, 17f, COIN_TEXT_FLY_IN_PERIOD, 0f,
				(val)=>
				{
					tempCoinGo.anchoredPosition = new Vector2(val,tempCoinGo.anchoredPosition.y);
				});
			}
			else
			{
				RiDebug.LogWarning("Unhandled index : " + p_index);
			}
		}

		private void FadeOutCoinText(int p_index)
		{
			// Fades the slot's coin text to transparent over 0.6 s, also resetting its tint to
			// white.
			if(p_index >= MAX_NUM_PLAYERS)
			{
				RiDebug.LogWarning("Index out of range");
				return;
			}

			GameObject tempCoinGo = m_searchOpponentPlayerUIs[p_index].CoinText.gameObject;
			if(null == tempCoinGo)
			{
				RiDebug.LogError("Unable to find game object");
				return;
			}
			TMPro.TextMeshProUGUI tempText = tempCoinGo.GetComponent<TMPro.TextMeshProUGUI>();
			if(null != tempText)
			{
				RiLinearTweener fadeOutTween = new RiLinearTweener(1f, 0f, 0.6f, 0f,
				(val)=>
				{
					tempText.color = new Color(1f,1f,1f, val);
				});
			}
		}

		private void ProcessFlyingCoin()
		{
			// Needs the root Animation; without one, only the sound plays. Otherwise it fades in
			// 13 coin pile images one after another, plays the FlyToCoinPile clip, and counts the
			// pot from 0 up to the match reward over 2.4 s.
			ManagerComponent<SoundManager>.Instance.PlaySfx(20, false, false, 0f, 0.5f, 1f);	// POKER_TABLE_IN

			if(null == m_animation)
			{
				return;
			}

			AnimationClip flyToCoinPileClip = m_animation.GetClip("FlyToCoinPile");

			// Find Coin Piles.
			tempCoinImgs = new Image[13];
			// 13 / 2 is integer division, giving 6, so 6 × 6 / 60 = 0.6 s is taken off the clip
			// length. A 2 s clip gives 1.4 s, so each coin fades over 1.05 s, and the fourth
			// argument of 0.1 × i has the last coin begin 1.2 s in.
			float flyToCoinPileClipLength = flyToCoinPileClip.length - ((tempCoinImgs.Length / 2) * 6f / 60f);
			for(int i = 1; i <= 13; ++i)
			{
				tempCoinImgs[i-1] = GameObjectUtils.FindChildByPath(Root, "CoinPile/ImageCoin" + i).GetComponent<Image>();
			}

			// Fade in the coin pile images one after another.
			for(int i = 0; i < tempCoinImgs.Length; ++i)
			{
				Color tempColor = tempCoinImgs[i].color;
				Image tempImg = tempCoinImgs[i];
				RiLinearTweener coinFadeInTween = new RiLinearTweener(0f, 1f, flyToCoinPileClipLength * 0.75f, 0.1f * i,
				(val)=>
				{
					if(null != tempImg)
					{
						tempImg.color = new Color(tempColor.r, tempColor.g, tempColor.b, val);
					}
				});
			}

			m_animation.Play(flyToCoinPileClip.name);
			GameObject tempPotCoinText = GameObjectUtils.FindChildByPath(Root, POT_TEXT);
			tempPotCoinText.SetActive(true);
			m_potCointText.gameObject.SetActive(true);
			m_potCointText.text = "0 " + LocalizationManager.Localize(332);

			int memberNum = Services.Get<MainGameDataManager>().NumTeamRedMember + Services.Get<MainGameDataManager>().NumTeamBlueMember;
			RiLinearTweener potTextTween = new RiLinearTweener
			(
				Services.Get<MainGameDataManager>().m_MatchSetting.m_serverData.data.entry_fee,
				0,
				2.4f,
				COIN_TEXT_FLY_IN_PERIOD,
				p_value =>
				{
					string tempCoinStr = string.Empty;
					for(int i = 0; i < MAX_NUM_PLAYERS; ++i)
					{
						m_searchOpponentPlayerUIs[i].CoinText.text = tempCoinStr;
					}
				}
			);

			RiLinearTweener rewardTextTween = new RiLinearTweener
			(
				0,
				Services.Get<MainGameDataManager>().m_MatchSetting.GetReward(),
				2.4f,
				COIN_TEXT_FLY_IN_PERIOD,
				p_value =>
				{
					// Only whole coins are shown, e.g. 137.8 displays as 137.
					m_potCointText.text = Mathf.FloorToInt(p_value) + " " + LocalizationManager.Localize(332);
				}
			);
		}

		private void UpdateJackPotCoins()
		{
			// Counts the jackpot up from OrigJackPot by the player and house shares over 0.8 s;
			// for example, 1000 plus 30 and 20 ends at 1050. When it finishes, every coin text
			// fades and the get-ready transition starts.
			if(null != m_jackPotText && null != m_jackPotCoinText)
			{			
				m_jackPotText.gameObject.SetActive(true);
				m_jackPotCoinText.gameObject.SetActive(true);
				m_jackPotCoinText.text = string.Format(LocalizationManager.Localize(333), Services.Get<MainGameDataManager>().OrigJackPot.ToString());

				int tempCoinToAdd = Services.Get<MainGameDataManager>().m_MatchSetting.m_serverData.data.player_jackpot + Services.Get<MainGameDataManager>().m_MatchSetting.m_serverData.data.house_jackpot;
				RiLinearTweener jackPotCoinTween = new RiLinearTweener
				(
					Services.Get<MainGameDataManager>().OrigJackPot,
					Services.Get<MainGameDataManager>().OrigJackPot + tempCoinToAdd,
					0.8f,
					COIN_TEXT_FLY_IN_PERIOD,
					p_value =>
					{
						m_jackPotCoinText.text = Mathf.FloorToInt(p_value) + " " + LocalizationManager.Localize(332);
					},
					0.03f,
					()=>
					{
						for(int i = 0; i < MAX_NUM_PLAYERS; ++i)
						{
							FadeOutCoinText(i);
						}

						ChangeToGetReady();
					}
				);
			}
		}

		private void ChangeToGetReady()
		{
			if(this == null)
			{
				return;
			}

			// Fades the ready text out over 0.3 s and swaps in the localized get-ready string when
			// that fade ends. The fade-in starts 0.45 s after the call, so the new string is in
			// place before the text reappears.
			RiLinearTweener SearchForOpponentFadeOutTween = new RiLinearTweener(1f, 0f, 0.3f, 0f, UpdateReadyTextAlpha, 0.03f, SetReadyTextToGetReady);
			RiLinearTweener GetReadyFadeInTween = new RiLinearTweener(0f, 1f, 0.3f, 0.45f, UpdateReadyTextScaleAndAlpha);
		}

		private void UpdateReadyTextScaleAndAlpha(float p_val)
		{
			GameObject l_readyText = GameObjectUtils.FindChildByPath(Root, "GamePot/GetReadyText");
			
			if(l_readyText == null)
			{
				return;
			}
			TMPro.TextMeshProUGUI l_readyTextObj = l_readyText.GetComponent<TMPro.TextMeshProUGUI>();
			if(l_readyTextObj == null)
			{
				return;
			}
			// Scale runs from 1.5 at value 0 to 1.0 at value 1 (1.5 minus half the value), so the
			// text shrinks into place as it appears; at 0.5 it is 1.25.
			l_readyTextObj.gameObject.transform.localScale = new Vector3(1.5f - p_val / 2, 1.5f - p_val / 2, 1f);
			l_readyTextObj.color = new Color(1f, 1f, 1f, p_val);
		}

		private void UpdateReadyTextAlpha(float alpha)
		{
			// Like the other two ready-text helpers, this looks the node up again on every call
			// and returns quietly if the node or its text component is gone.
			GameObject l_readyText = GameObjectUtils.FindChildByPath(Root, "GamePot/GetReadyText");
			
			if(l_readyText == null)
			{
				return;
			}
			TMPro.TextMeshProUGUI l_readyTextObj = l_readyText.GetComponent<TMPro.TextMeshProUGUI>();
			if(l_readyTextObj == null)
			{
				return;
			}
			l_readyTextObj.color = new Color(1f, 1f, 1f, alpha);
		}

		private void SetReadyTextToGetReady()
		{
			GameObject l_readyText = GameObjectUtils.FindChildByPath(Root, "GamePot/GetReadyText");
			
			if(l_readyText == null)
			{
				return;
			}
			TMPro.TextMeshProUGUI l_readyTextObj = l_readyText.GetComponent<TMPro.TextMeshProUGUI>();
			if(l_readyTextObj == null)
			{
				return;
			}
			l_readyTextObj.text = LocalizationManager.Localize(277);
		}

		private void HandleQuitClicked()
		{
			ManagerComponent<SoundManager>.Instance.PlaySfx(46, false, false, 0f, 0.5f, 1f);	// CANCEL
			OnCancel();
			SendAnalyticsTimeoutAction((int)TimeoutActionType.Challenge_Quit);
		}

		private void HandleCancelClicked()
		{
			// Ignored while the button effect is still showing, which blocks repeated taps. The
			// cancel and its analytics run from the callback registered on the effect, not
			// directly on the click.
			if(m_cancelBtnEffect.m_IsShowing == false)
			{
				ManagerComponent<SoundManager>.Instance.PlaySfx(46, false, false, 0f, 0.5f, 1f);	// CANCEL
				m_cancelBtnEffect.RegisterCb(()=>
				{
					OnCancel();
					if(IsPrivateMatch() && !Services.Get<AnalyticsManager>().CheckFriendMatch())
					{
						Services.Get<AnalyticsManager>().OnChatChallengeMatchCancel();
					}
				});
				m_cancelBtnEffect.ShowEffect();
			}
		}

		private void HandleCancelQuickMatchClicked()
		{
			ManagerComponent<SoundManager>.Instance.PlaySfx(46, false, false, 0f, 0.5f, 1f);	// CANCEL
			OnQuickMatchCancel();
		}

		private void OnCancel()
		{
			// Cancels the current challenge three ways: the private-match request with its match
			// key, the dedicated client if one is registered, and an event carrying the challenge
			// id. It does not hide the screen. The buttons and m_isPrivateClickCancel change even
			// when no challenge exists and the method returns early.
			ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowUserProfileBtn(true);

			m_buttonTryAgain.SetActive(false);
			m_buttonQuitMatch.SetActive(false);
			m_isPrivateClickCancel = true;
			ELNONEX.Challenge.Data challenge = Services.Get<ELNONEX.Challenge.ChallengeManager>().GetCurrentChallenge();
			long challengeId = 0;
			string challengeMatchKey = string.Empty;
			if(null != challenge)
			{
				challengeId = challenge.id;
				challengeMatchKey = challenge.matchKey;
			}
			else
			{
				RiDebug.LogError("Canceling invalid challenge, other clients aren't going to be happy. Match is probably never cancelled too");
				return;
			}
			CancelPrivateMatch.Send(challengeMatchKey);

			if(Services.Has<DedicatedClient>())
			{
				Services.Get<DedicatedClient>().SendCancelPrivateMatch();
			}
			Services.Get<EventManager>().SendEvent(EGameEvents.Challenge_SendCancelChallengeRequest, challengeId);
		}

		private void OnQuickMatchCancel()
		{
			// Unlike OnCancel, this hides the screen itself, after asking for the lobby with
			// RemoteConnectionClose as the reason.
			ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.ShowUserProfileBtn(true);

			m_buttonTryAgain.SetActive(false);
			m_buttonQuitMatch.SetActive(false);
			if(Services.Has<DedicatedClient>())
			{
				Services.Get<DedicatedClient>().SendCancelQuickMatch();
			}
			DisconnectReason l_disconnectReason = DisconnectReason.RemoteConnectionClose;
			Services.Get<EventManager>().SendEvent(EGameEvents.Network_ShowLobbyUI, l_disconnectReason);	// this will close SearchOppneent and bring up normal lobby
			Visible = false;
		}

		private void HandleTryAgainClicked()
		{
			// Fetches DedicatedClient without a Has check, so a DedicatedClient must be registered
			// when this runs.
			ManagerComponent<SoundManager>.Instance.PlaySfx(46, false, false, 0f, 0.5f, 1f);	// CANCEL
			SendAnalyticsTimeoutAction((int)TimeoutActionType.Custom_AudoMatching);
			m_buttonTryAgain.SetActive(false);
			m_buttonQuitMatch.SetActive(false);
			m_buttonAddAI.SetActive(false);
			Services.Get<DedicatedClient>().SendTryAgainCustomMatch();
		}

		private void HandleAddAIClicked()
		{
			// Resets the same buttons as try-again and asks the dedicated client to fill the
			// custom match with AI.
			ManagerComponent<SoundManager>.Instance.PlaySfx(46, false, false, 0f, 0.5f, 1f);	// CANCEL
			SendAnalyticsTimeoutAction((int)TimeoutActionType.Custom_AddAi);
			m_buttonTryAgain.SetActive(false);
			m_buttonQuitMatch.SetActive(false);
			m_buttonAddAI.SetActive(false);
			Services.Get<DedicatedClient>().SendAddAIForCustomMatch();
		}

		private void SendAnalyticsTimeoutAction(int action)
		{
			// Reports only for private matches. Friend matches report half of PLAYER_NUM as in the
			// join analytics; other private matches report a quit plus the action.
			if(IsPrivateMatch())
			{
				if(Services.Get<AnalyticsManager>().CheckFriendMatch())
				{
					int playerNum = Services.Get<NetworkDataManager>().PLAYER_NUM;

					if(playerNum == 4)
					{
						Services.Get<AnalyticsManager>().OnMatchFriendTimeoutAction(2, action);
					}
					else if(playerNum == 6)
					{
						Services.Get<AnalyticsManager>().OnMatchFriendTimeoutAction(3, action);
					}
				}
				else
				{
					Services.Get<AnalyticsManager>().OnChatChallengeMatchQuit();
					Services.Get<AnalyticsManager>().OnChatChallengeMatchTimeoutAction(action);
				}					
			}
		}

		private void DelayPopupChallengeDeclined(long challengeId)
		{
			string playerName = "Player";

			// The dialog opens 1.2 s after the reject. Its body fills the localized text with the
			// fixed name Player, and its button has no callback.
			Services.Get<TimerManager>().Schedule(1.2f, timer =>
			{
				ManagerComponent<PopupManager>.Instance.LoadDialogBox(p_popup =>
				{
					p_popup.SetTitle(LocalizationManager.Localize(101));
					p_popup.SetBodyText(string.Format(LocalizationManager.Localize(115), playerName));
					p_popup.SetBtnText(LocalizationManager.Localize(16));
					p_popup.SetBtnCb(null);
				});
			});
		}
	}
}
