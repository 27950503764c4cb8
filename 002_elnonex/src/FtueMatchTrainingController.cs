/*
 * Runs the first-time training flow from the match selection screen. It decides whether the flow
 * still applies, shows the instruction popup that fits the player's saved checkpoint, and launches
 * FTUE or practice matches. EnterToPracticeMode is static and works in a fixed order: it picks a
 * stadium, clears AI and career picks, tears down the lobby popups, records the stadium and game
 * mode, and shows a loading window. It then asks for vehicle physics and, only when that call
 * succeeds, for ball physics. The ball physics callback stores its settings on the shared
 * BattleInfo and raises EndOfMatch. Each instance keeps the match selection UI so that instruction
 * popups can unblock match entry.
 */
using ELNONEX;
using ELNONEX.Event;
using ri.MainGame;
using UnityEngine;
using System.Collections.Generic;
using System;

public class FtueMatchTrainingController
{
	public const string FTUE_MASK_UI_PATH			= "Assets/Bundles/UIPrefabs/Popup/FtueMask.prefab";
	public const string FTUE_MASK_UI_OBJ_NAME		= "FtueMask(Clone)";
	public const string FTUE_DIRECTION_UI_OBJ_NAME	= "FtueDirectionUi(Clone)";

	private MatchSelectionUi m_matchSelectionUi;
	private GameEventListener m_eventLienter;

	/// <summary>
	/// ShowTrainingHintText indexes into these seven entries. An index outside 0..6 throws inside
	/// the dialog callback, not at the call site.
	/// </summary>
	private string[] m_trainingHintTexts = {
		"BEAT 1:15 TO UNLOCK NEXT LESSON"
		, "BEAT 1.00 TO UNLOCK NEXT SESSION"
		, "Time to beat to unlock next lesson\nReward for a time under 1:40 minutes"
		, "Time to beat to unlock next lesson\nReward for a time under 2:00 minutes"
		, "Goals needed to block to progress\nReward for stopping more than 5"
		, "Goals needed to score to progress\nReward for scoring more than 5"
		, "BEAT THE AI\nReward for beating AI"
														};

	/// <summary>
	/// At checkpoint 0 the selected car id is overwritten before anything else reads it. The
	/// started-training flag is written only when the profile does not have it yet.
	/// </summary>
	public FtueMatchTrainingController( MatchSelectionUi matchselection )
	{
		LocalPlayerCtrl playerCtrl = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer();
        if(playerCtrl.GetProfile().data.ftue_progress == 0)
        {
            ELNONEX.Utils.Services.Get<MainGameDataManager>().selectedCarData.SelectedCarId = 29;
		}

        m_matchSelectionUi = matchselection;

		if ( false == playerCtrl.GetProfile().data.client__startedTraining )
		{
			playerCtrl.SetStartedTraining();
		}

		RegisterEvent();
	}

	/// <summary>
	/// Stays true until the profile reports FTUE finished. EnterToPracticeMode also uses it to
	/// decide whether free play gets a hint.
	/// </summary>
	public static bool ShouldStart()
	{
        return !ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().GetProfile().data.IsFinishedFTUE();
	}

	/// <summary>
	/// Closes any open FTUE direction and mask windows first. If no stadium fits the mode, the
	/// method returns before it touches the camera, popups or game mode, so the lobby stays as it
	/// was.
	/// </summary>
	public static void EnterToPracticeMode( ELNONEX.GameMode mode )
	{
		ManagerComponent<PopupManager>.Instance.CloseWindowByName( FTUE_DIRECTION_UI_OBJ_NAME );
		ManagerComponent<PopupManager>.Instance.CloseWindowByName( FTUE_MASK_UI_OBJ_NAME );

		StadiumResDataRoot stadiumDataRoot = ELNONEX.Utils.Services.Get<ri.StadiumDataService>().stadiumData;
		StadiumResData stadiumData = null;

		// FTUE takes the first stadium whose displayName is exactly "FTUE". Every other mode takes
		// the first stadium with an entry fee of zero or less, so array order decides among free
		// stadiums.
		if ( mode == ELNONEX.GameMode.FTUE )
		{
			for ( int i = 0; i < stadiumDataRoot.stadiums.Length; ++i )
			{
				if ( stadiumDataRoot.stadiums[i].displayName == "FTUE" )
				{
					stadiumData = stadiumDataRoot.stadiums[i];
					break;
				}
			}
		}
		else
		{
			for ( int i = 0; i < stadiumDataRoot.stadiums.Length; ++i )
			{
				if ( stadiumDataRoot.stadiums[i].m_serverData.data.entry_fee <= 0 )
				{
					stadiumData = stadiumDataRoot.stadiums[i];
					break;
				}
			}
		}
		if ( stadiumData == null )
			return;

		GameObject mainCameraProxyObj = GameObject.Find ( "CameraCanvas" );
		// With clear flags set to depth only, this camera clears just the depth buffer, so
		// whatever was drawn before it stays visible underneath.
		mainCameraProxyObj.GetComponent<Camera> ().clearFlags = CameraClearFlags.Depth;

		// Both team AI car id lists are nulled, so no AI lineup from an earlier selection carries
		// over into this match.
		ELNONEX.Utils.Services.Get<MainGameDataManager>().m_RedTeamAiCarIds = null;
		ELNONEX.Utils.Services.Get<MainGameDataManager>().m_BlueTeamAiCarIds = null;

		ELNONEX.Utils.Services.Get<ri.StadiumDataService>().SelectStadium(stadiumData.id, -1);

		// Only free play with AI builds its roster here. The roster is the local player's vehicle
		// followed by three AI vehicles, and it is written back through the BattleInfo setter.
		if (mode == ELNONEX.GameMode.Practice_FreePlayWithAI)
		{
			List<ELNONEX.Networking.Messages.StartBattle.PlayerData> allplayerData = new List<ELNONEX.Networking.Messages.StartBattle.PlayerData>();
			allplayerData.Add(ELNONEX.Utils.Services.Get<MainGameDataManager>().CreatePlayerVehicleData());

			allplayerData.AddRange(ELNONEX.Utils.Services.Get<MainGameDataManager>().CreateAiVehicleData(3));

			ELNONEX.Networking.Messages.StartBattle.Data data = ELNONEX.Utils.Services.Get<NetworkDataManager>().BattleInfo;
			data.players = allplayerData.ToArray();
			ELNONEX.Utils.Services.Get<NetworkDataManager>().BattleInfo = data;

			ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().SetPracticesTimes();

		}

		ELNONEX.Utils.Services.Get<ELNONEX.RB.Data.CareerModeService>().SelectCareerData = null;

		ManagerComponent<PopupManager>.Instance.DestroyAllBasePage();
		ManagerComponent<PopupManager>.Instance.CloseCurrentPopup();
        ManagerComponent<PopupManager>.Instance.OnLobby = false;

		// The stadium goes to both the main and debug data managers, and the game mode is stored
		// before the loading window is requested.
		ELNONEX.Utils.Services.Get<MainGameDataManager>().SetStadiumResData(stadiumData);
		ELNONEX.Utils.Services.Get<DebugDataManager>().SetStadiumResData(stadiumData);

		ELNONEX.Utils.Services.Get<NetworkDataManager>().GameMode = mode;

		ManagerComponent<MainUiManager>.Instance.HideBottomBar();

		// An already open LogoLoadingUi is closed so that the one loaded below does not stack on
		// top of it.
		if(ManagerComponent<PopupManager>.Instance.GetCurrentWindowName().Contains("LogoLoadingUi"))
		{
            ManagerComponent<PopupManager>.Instance.CloseWindowByName("LogoLoadingUi(Clone)");
        }

		ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<LogoLoadingUi>("Assets/Bundles/UIPrefabs/Popup/LogoLoadingUi.prefab", 
			delegate(LogoLoadingUi p_popup)
			{
			// Each FTUE or practice mode gets its localized hint in upper case. Free play with AI
			// gets a hint only while FTUE is unfinished, and that text keeps its own case. Any
			// other mode leaves the hint unset.
			switch (mode)
			{
			case ELNONEX.GameMode.FTUE:
				p_popup.SetHintText(LocalizationManager.Localize(471).ToUpper());
				break;
			case ELNONEX.GameMode.Practice_HitBall:
				p_popup.SetHintText(LocalizationManager.Localize(472).ToUpper());
				break;
			case ELNONEX.GameMode.Practice_HitBallWithBoost:
				p_popup.SetHintText(LocalizationManager.Localize(473).ToUpper());
				break;
			case ELNONEX.GameMode.Practice_HitBallWithBrake:
				p_popup.SetHintText(LocalizationManager.Localize(474).ToUpper());
				break;
			case ELNONEX.GameMode.Practice_HitBallWithJump:
				p_popup.SetHintText(LocalizationManager.Localize(475).ToUpper());
				break;
			case ELNONEX.GameMode.Practice_Shooting:
				p_popup.SetHintText(LocalizationManager.Localize(476).ToUpper());
				break;
			case ELNONEX.GameMode.Practice_Goalie:
                    p_popup.SetHintText(LocalizationManager.Localize(477).ToUpper());
                    break;
                case ELNONEX.GameMode.Practice_FreePlayWithAI:
                    if (ShouldStart())
					{
                        p_popup.SetHintText(LocalizationManager.Localize(562));
                    }
                    break;
            }

                // Runs after the switch for every mode, so the lobby's arena background is always
                // destroyed once the loading window is up.
                ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.m_LobbyController.DestroyArenaBG();
            }
			, false, "ui_prefabs", true );

		// Only the selected car's physics are requested. Ftue_LoadComplete is sent right away,
		// without waiting for the vehicle or ball responses.
		List<int> carIds = new List<int>();
        carIds.Add(ELNONEX.Utils.Services.Get<MainGameDataManager>().selectedCarData.SelectedCarId);

        ELNONEX.HTTPRequests.GetVehiclePhysics.Send(carIds, OnGotVehiclePhysics);
		ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Ftue_LoadComplete, true);
	}

	/// <summary>
	/// A null result logs an error and ends the chain here. Ball physics are then never requested,
	/// and TrainningVehiclePhysicsSettings keeps its old value.
	/// </summary>
	private static void OnGotVehiclePhysics(Dictionary<int, ELNONEX.HTTPRequests.GetVehiclePhysics.VehiclePhysicsSettings> data)
	{
        if (data == null)
        {
            RiDebug.LogError("get vehicle physics error!!");
            return;
        }

		ELNONEX.Utils.Services.Get<MainGameDataManager>().TrainningVehiclePhysicsSettings = data;
		ELNONEX.HTTPRequests.GetBallPhysics.Send(OnGotBallPhysics);
	}

	private static void OnGotBallPhysics(ELNONEX.RB.Data.BallPhysicsSettings data)
	{
		// Ball physics and the countdown from MainGameDataManager are both written to BattleInfo
		// before EndOfMatch is raised.
		ELNONEX.Utils.Services.Get<NetworkDataManager>().BattleInfo.SetBallPhysicsSettings(data);
		ELNONEX.Utils.Services.Get<NetworkDataManager>().BattleInfo.SetCountdownTimeInSec(ELNONEX.Utils.Services.Get<MainGameDataManager>().CountdownTimeInSec);

		ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.EndOfMatch, null);
	}


	/// <summary>
	/// Checkpoints map to popups as follows: 0 shows the direction UI, 1 the gacha mask, 2 the
	/// training mask and 3 the career mask. Any other value just unblocks match entry. If the
	/// training mask was seen before, the choice happens at once. Otherwise the seen flag is saved
	/// first and the same choice runs after a one second timer. That delayed branch uses the
	/// checkpoint captured before scheduling.
	/// </summary>
	public void ShowHavePlayedBeforePopup()
	{
		LocalPlayerCtrl playerCtrl = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer();
		int finishedCheckpoint = playerCtrl.GetProfile().data.ftue_progress;

        if (playerCtrl.GetProfile().data.client__seenTrainingMask)
		{
            if (finishedCheckpoint == 0)
            {
                ShowFtueDirectionUi();
            }
            else if (finishedCheckpoint == 1)
            {
                ShowGachaUiInstruction();
            }
            else if (finishedCheckpoint == 2)
			{
				ShowTrainingUiInstruction();
            }
			else if (finishedCheckpoint == 3)
			{
				ShowCareerModeInstruction();
			}
			else
			{
				m_matchSelectionUi.SetBlockEnterAnyMatch( false );
			}
			return;
		}

		playerCtrl.SetSeenTrainingMask();

		ELNONEX.Utils.Services.Get<ELNONEX.TimerManager>().Schedule(1f, delegate( ELNONEX.Timer timer )
		{
			if (finishedCheckpoint == 0)
			{
                ShowFtueDirectionUi();
			}
			else if (finishedCheckpoint == 1)
			{
                ShowGachaUiInstruction();
            }
			else if (finishedCheckpoint == 2)
			{
				ShowTrainingUiInstruction();
			}
			else if (finishedCheckpoint == 3)
			{
				ShowCareerModeInstruction();
			}
			else
			{
				m_matchSelectionUi.SetBlockEnterAnyMatch( false );
			}
		});
	}

	private void JumpToMainUi()
	{
	}

	/// <summary>
	/// Logs the start-screen analytics step and closes any existing direction window. It then shows
	/// a fresh one on top, with the event system turned back on.
	/// </summary>
	private void ShowFtueDirectionUi()
	{
		ELNONEX.Utils.Services.Get<AnalyticsManager>().OnFtueStepNormal(AnalyticsManager.FTUEType.START_SCREEN);

		ManagerComponent<PopupManager>.Instance.CloseWindowByName(FTUE_DIRECTION_UI_OBJ_NAME);
		ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<FtueDirectionUI>("Assets/Bundles/UIPrefabs/Popup/FtueDirectionUi.prefab",
			delegate(FtueDirectionUI p_popup)
			{
				ManagerComponent<MainUiManager>.Instance.ActiveEventSystem();
				p_popup.transform.SetAsLastSibling();
            });
    }

    /// <summary>
    /// Input is turned off before the mask loads. The mask callback unblocks match entry, gives the
    /// mask the match selection UI and points it at the gacha.
    /// </summary>
    private void ShowGachaUiInstruction()
	{
        ManagerComponent<PopupManager>.Instance.CloseWindowByName(FTUE_MASK_UI_PATH);
		ManagerComponent<MainUiManager>.Instance.InActiveEventSystem();
		ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<FtueMaskController>(FTUE_MASK_UI_PATH,
			delegate(FtueMaskController p_popup)
			{
				m_matchSelectionUi.SetBlockEnterAnyMatch(false);
				p_popup.SetMatchSelectionUiRef(m_matchSelectionUi);
                p_popup.ShowIndicateGacha();
				p_popup.transform.SetAsLastSibling();
			}, false, "ui_prefabs", true, true);
    }

	/// <summary>
	/// Works the same way as the gacha instruction, but the mask points at training instead.
	/// </summary>
	private void ShowTrainingUiInstruction()
	{
		ManagerComponent<PopupManager>.Instance.CloseWindowByName(FTUE_MASK_UI_PATH);
		ManagerComponent<MainUiManager>.Instance.InActiveEventSystem();
		ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<FtueMaskController>(FTUE_MASK_UI_PATH,
			delegate (FtueMaskController p_popup)
			{
				m_matchSelectionUi.SetBlockEnterAnyMatch( false );
				p_popup.SetMatchSelectionUiRef(m_matchSelectionUi);
				p_popup.ShowIndicateTraining();
				p_popup.transform.SetAsLastSibling();
			}, false, "ui_prefabs", true, true);
	}

	private void ShowTrainingUiInst2nd(){


		ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<FtueMaskController>( FTUE_MASK_UI_PATH,
			delegate( FtueMaskController p_popup )
			{
				p_popup.SetMatchSelectionUiRef(m_matchSelectionUi);
				p_popup.ShowIndicateTrainingInfo();
				p_popup.transform.SetAsLastSibling();
			}, false, "ui_prefabs", true, true);

	}

	/// <summary>
	/// Unlike the gacha and training masks, this mask does not unblock match entry. It only
	/// receives the match selection UI and shows the career indicator.
	/// </summary>
	private void ShowCareerModeInstruction()
	{
		ManagerComponent<PopupManager>.Instance.CloseWindowByName(FTUE_MASK_UI_PATH);
		ManagerComponent<MainUiManager>.Instance.InActiveEventSystem();
		ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<FtueMaskController>(FTUE_MASK_UI_PATH,
			delegate (FtueMaskController p_popup)
			{
				p_popup.SetMatchSelectionUiRef(m_matchSelectionUi);
				p_popup.ShowCareerModeIndicate();
				p_popup.transform.SetAsLastSibling();
			}, false, "ui_prefabs", true, true);
	}

	/// <summary>
	/// The dialog body is m_trainingHintTexts[p_index], and p_cb becomes the dialog's button
	/// callback.
	/// </summary>
	public void ShowTrainingHintText( int p_index, UIEventListener.VoidDelegate p_cb )
	{
		ManagerComponent<PopupManager>.Instance.LoadDialogBox(
			delegate( DialogueBoxUI p_popup )
			{
				p_popup.SetBodyText(m_trainingHintTexts[p_index]);
				p_popup.SetBtnCb(p_cb);

				p_popup.transform.SetAsLastSibling();
			}, true
		);
	}

	// Event stuffs
	private void RegisterEvent()
	{
		m_eventLienter = new GameEventListener();
	}

	private void OnDestroy()
	{
		if(m_eventLienter != null)
		{
			m_eventLienter.Destroy ();
		}
	}
}
