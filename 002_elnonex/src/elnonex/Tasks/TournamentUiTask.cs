/*
 * Runs the tournament lobby screen: the constructor loads the view and subscribes to its UI and
 * lobby events, and Show(true) asks the tournament service for the rank list before filling the
 * view. When the rank list arrives, the view is filled from service and player data and shown,
 * then either a level reward task is requested from the lobby or CheckTierUp runs. CheckTierUp
 * picks a star-gain or a tier-change animation, and the animation end events decide when the
 * diamond animation plays. A close click then hides the rank-up UI and runs the pending
 * OnTierUpFinished callback once, which after a tier change shows the tier's hard currency reward.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.StateManagement;
using ELNONEX.UI.Views;
using ELNONEX.Utils;

namespace ELNONEX.Tasks
{
	public class TournamentUiTask : Task
	{
		private TournamentView m_tournamentView;
		/// <summary>
		/// True from the rank list request in Show(true) until its callback runs; OnBackClick
		/// ignores clicks while it is set.
		/// </summary>
		private bool m_isQueryData = false;

		/// <summary>
		/// Upper bound for the star-gain branch in CheckTierUp: that branch runs only while the
		/// current star count is at most 5.
		/// </summary>
		private const int STAR_MAX_NUM = 5;

		/// <summary>
		/// Star slot offsets for three-, four- and five-star layouts, ordered left to right and
		/// symmetric about x = 0.
		/// </summary>
		public Vector2[] m_starPos_3 = new Vector2[]{ 
			new Vector2(-125, 250),
			new Vector2(0, 306),
			new Vector2(125, 250)
		};

		public Vector2[] m_starPos_4 = new Vector2[]{ 
			new Vector2(-220, 220),
			new Vector2(-80, 280),
			new Vector2(80, 280),
			new Vector2(220, 220)
		};

		public Vector2[] m_starPos_5 = new Vector2[] { 
			new Vector2(-220, 220),
			new Vector2(-110, 280),
			new Vector2(0, 306),
			new Vector2(110, 280),
			new Vector2(220, 220)
		};

		/// <summary>
		/// Rank-up banner colours, picked by GetTierColor from the player's tier number.
		/// </summary>
		readonly Color tier7 = new Color(0.69f, 0.52f, 0.36f);
		readonly Color tier6 = new Color(0.77f, 0.77f, 0.77f);
		readonly Color tier5 = new Color(1, 0.79f, 0.33f);
		readonly Color tier4 = new Color(0.26f, 0.88f, 1f);
		readonly Color tier3 = new Color(0.38f, 0.6f, 1);
		readonly Color tier2 = new Color(0.49f, 0.36f, 0.84f);
		readonly Color tier1 = new Color(0.49f, 0.36f, 0.84f);

		/// <summary>
		/// Set by CheckTierUp only on a tier change and cleared after one call in
		/// OnRankUpAnimationClicked; OnRankUpTransInEnd also checks it to decide whether the
		/// diamond animation plays at once.
		/// </summary>
		private System.Action OnTierUpFinished;

		/// <summary>
		/// OnRankUpAnimationClicked acts only while this is true; CheckTierUp and the animation end
		/// handlers set it.
		/// </summary>
		private bool isAnmationEnd = false;

		public TournamentUiTask() : base()
		{
			m_tournamentView = MainUiManager.Instance.GetUi<TournamentView>("converted/TournamentUi.prefab");
			// The view is preloaded here so the first Show only has to transition it.
			m_tournamentView.Preload();

			ListenForEvent(EGameEvents.UI_Tournament_OnBackClick, OnBackClick);
			ListenForEvent(EGameEvents.UI_Tournament_OnStartMatch, OnStartMatch);
			ListenForEvent(EGameEvents.UI_Tournament_OnLeaderboardClick, OnLeaderboardsClick);
			ListenForEvent(EGameEvents.UI_Tournament_OnInfoClick, OnInfoClick);
			ListenForEvent(EGameEvents.UI_Tournament_OnRankedPlayRulesInfoClick, OnRankedPlayRulesInfoClick);
			ListenForEvent(EGameEvents.UI_Tournament_OnRankedPlayRulesInfoClose, OnRankedPlayRulesInfoClose);

			// Gives CheckTierUp a second entry point besides the Show callback, run when the lobby
			// reports that a preceding task finished.
			ListenForEvent(EGameEvents.Lobby_PreTaskFinish, OnPreTaskFinish);

			// The next three events come from the rank-up animation and its close button, in the
			// order trans-in end, tier-up end, close click.
			ListenForEvent(EGameEvents.UI_Tournament_OnRankUpTransInEnd, OnRankUpTransInEnd);
			ListenForEvent(EGameEvents.UI_Tournament_OnRankUpTierUpEnd, OnRankUpTierUpEnd);
			ListenForEvent(EGameEvents.UI_Tournament_OnRankUpAnimationCloseClick, OnRankUpAnimationClicked);
		}

		public override void Destroy()
		{
			// base.Destroy runs first; the view is destroyed only if the constructor managed to
			// get one.
			base.Destroy();

			if(null != m_tournamentView)
			{
				m_tournamentView.Destroy();
			}
		}

		public override void Pause()
		{
			// Pause only hides the task; unlike Show(false) it plays no transition and leaves the
			// music running.
			Visible = false;
		}

		public override void Resume()
		{
			if(Visible)
				return;

			Visible = true;
		}

		public override void Show(bool show)
		{
			if (show)
			{
				TournamentService tournamentService = Services.Get<TournamentService>();

				// The view is moved out first so old data is not on screen while the rank list
				// loads.
				m_tournamentView.TransitionOut();
				m_isQueryData = true;

				Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_ShowWaitingWindow, true);

				// The callback clears the query flag and fills the view before it transitions in,
				// then restores the lobby controls and hides the waiting window.
				tournamentService.QueryRankList(()=> 
				{
					m_isQueryData = false;
					InitUI();
					m_tournamentView.TransitionIn();

					Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_EnableToggleGroup, true);
					Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_ToggleLobbyButton, 757);
					Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_ShowWaitingWindow, false);

					// A pending level reward goes first; in that case the tier check is not run
					// from this callback.
					if(Services.Get<PlayerManager>().GetLocalPlayer().IsShowLevelReward())
					{
						Services.Get<EventManager>().SendEvent((int)EGameEvents.LobbyState_OnLobbyAbleToProcessTask, LobbyState.ETask.TOURNAMENT_LEVEL_UP);
					}
					else 
					{
						CheckTierUp();
					}

				});

				// The profile image and music start at once without waiting for the rank list.
				UpdateFacebookProfileImage();

				Services.Get<EventManager>().SendEvent((int)EGameEvents.AudioManager_PlayTournamentBgm);
			}
			else
			{
				m_tournamentView.TransitionOut();

				Services.Get<EventManager>().SendEvent((int)EGameEvents.AudioManager_StopTournamentBgm);
			}
		}

		private void OnRankedTierUpAnimFinish()
        {
            // Looks up the reward for the player's current tier, which by now is the new tier;
            // only a hard currency reward is acted on.
            ri.Data.TournamentResponseData.EventsReward_Server tierReward = Services.Get<TournamentService>().GetRewardByTier(Services.Get<TournamentService>().PlayerTournamenInfo.TierNum);
			if (null != tierReward && tierReward.target != string.Empty && tierReward.target == "hard_currency")
			{
				int rewardNum = 0;
				// A data value that does not parse leaves the amount at 0; for example "50" gives
				// a popup and a report of 50.
				int.TryParse(tierReward.data, out rewardNum);

				GameInventoryServices.InventoryDataRoot reward = new GameInventoryServices.InventoryDataRoot();
				reward.InventoryType = GameInventoryServices.InventoryTypeEnum.CURRENCY;
				reward.CurrencyData = new GameInventoryServices.CurrencyData();
				reward.CurrencyData.CurrencyType = "hard_currency";
				reward.CurrencyData.Amount = rewardNum;

				PopupManager.Instance.ShowRewardUIWithType(reward, null);

				Services.Get<CountlyService>().SendGoldPlayerGot("tier-up", rewardNum);
			}
        }

		public override void Update(float deltaTime)
		{

		}

		private EventResult OnRewardCarPopupClose(object eventData)
		{
			// eventData must be a boxed int car id, otherwise the cast throws.
			int carId = (int)eventData;
			Services.Get<EventManager>().SendEvent((int)EGameEvents.LobbyState_OnLobbyAbleToProcessTask, LobbyState.ETask.TOURNAMENT_CAR_PLATFORM);
			// The third argument makes this a one-off listener; OnVehiclePlatformDebutFinish also
			// removes it explicitly.
			ListenForEvent(EGameEvents.VehiclePlatform_DebutFinish, OnVehiclePlatformDebutFinish, true);
			// The car id is sent back to the lobby together with a second value of 0.
			Services.Get<EventManager>().SendEvent((int)EGameEvents.VehiclePlatform_BackToLobby, new MainGameDataManager.SelectedCarData(carId, 0));
			return null;
		}

		private EventResult OnVehiclePlatformDebutFinish(object eventData)
		{
			StopListeningForEvent(EGameEvents.VehiclePlatform_DebutFinish);
			// After the car debut the lobby is asked to return to the tournament task.
			Services.Get<EventManager>().SendEvent((int)EGameEvents.LobbyState_OnLobbyAbleToProcessTask, LobbyState.ETask.TOURNAMENT);
			return null;
		}

		private void InitUI()
		{
			InitPlayerInfo();
			InitReward();
		}

		private void InitPlayerInfo()
		{
			TournamentService tournamentService = Services.Get<TournamentService>();
			m_tournamentView.SetSeasonName(tournamentService.CurrentEvent.translated["name"]);
			// Start and end times are milliseconds since the Unix epoch in UTC; they are converted
			// to local time for display.
			System.DateTime date = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
			System.DateTime timeStart = date.AddMilliseconds(tournamentService.CurrentEvent.starttime);
			timeStart = timeStart.ToLocalTime();
			System.DateTime timeEnd = date.AddMilliseconds(tournamentService.CurrentEvent.endtime);
			timeEnd = timeEnd.ToLocalTime();

			m_tournamentView.SetSeasonDuration(timeStart.ToString() + " \n- " + timeEnd.ToString());

			LocalPlayerCtrl player = Services.Get<PlayerManager>().GetLocalPlayer();
			m_tournamentView.SetUserName(player.Name);
			m_tournamentView.SetLevel(player.GetProfile().data.level);

			m_tournamentView.SetTierTxt(tournamentService.PlayerTournamenInfo.TierNum);
			m_tournamentView.SetPlayerTierImg(tournamentService.PlayerTournamenInfo.TierNum);
			m_tournamentView.SetStarNumber(tournamentService.PlayerTournamenInfo.StarNum);
		}

		private void InitReward()
		{
			TournamentService tournamentService = Services.Get<TournamentService>();
			// The currency reward depends on the player's tier, while the car reward is looked up
			// without a tier.
			TournamentService.EventFinishRewardData eventFinishRewardData = tournamentService.GetEventFinishCurrencyReward(tournamentService.PlayerTournamenInfo.TierNum);
			TournamentService.EventFinishRewardData carFinishRewardData = tournamentService.GetEventFinishCarReward();

			// Both sections are hidden first, so a null reward keeps its section hidden even if an
			// earlier Show displayed it.
			m_tournamentView.SetEndRewardRootVisible(false);
			m_tournamentView.SetMissionRewardRootVisible(false);

			if (null != eventFinishRewardData)
			{
				m_tournamentView.SetEndRewardRootVisible(true);
				m_tournamentView.SetEndRewardPartsCountTxt(eventFinishRewardData.PartsRewardNum);
			}

			if (null != carFinishRewardData)
			{
				m_tournamentView.SetMissionRewardRootVisible(true);
				m_tournamentView.SetMissionRewardDescTxt(carFinishRewardData.TierNum);
				int playerStarNum = 0;
				// Stars count toward the car reward only when its tier matches the player's tier;
				// for example with reward tier 3 and player tier 4 the text reads "0/MinWin".
				if (carFinishRewardData.TierNum == tournamentService.PlayerTournamenInfo.TierNum)
				{
					playerStarNum = tournamentService.PlayerTournamenInfo.StarNum;
				}
				// The count text is hidden when the reward needs no wins.
				m_tournamentView.VisibleMissionRewardNumTxt(carFinishRewardData.MinWin != 0);
				// Clamp with the value as its own minimum only caps it at MinWin: 7 stars with
				// MinWin 5 show "5/5".
				m_tournamentView.SetMissionRewardNumTxt(string.Format("{0}/{1}", Mathf.Clamp(playerStarNum, playerStarNum, carFinishRewardData.MinWin), carFinishRewardData.MinWin));

				// The name comes from the first car in the reward list; if no car info is found,
				// the name text is left as it was.
				SingleCarDataRoot carInfo = Services.Get<GarageService>().GetCarInfoBySku(carFinishRewardData.CarRewards[0].SkuName);
				if(null != carInfo)
				{
					string str = string.Format("{0} {1}", carInfo.translated.display_name, carInfo.translated.sub_name);
					m_tournamentView.SetEndRewardCarNameTxt(str.ToUpper());
				}
			}
		}

		private EventResult OnBackClick(object eventData)
		{
			if(m_isQueryData)
				return null;

			// The event system is switched off here and switched back on in OnAnimationClose once
			// the close event has been sent.
			MainUiManager.Instance.DeactiveEventSystem();
			OnAnimationClose(null);
			return null;
		}
		private EventResult OnStartMatch(object eventData)
		{
			// The match does not start when IsPopupPlayerInMatch returns true.
			if(Services.Get<CreateMatchService>().IsPopupPlayerInMatch())
				return null;

			Services.Get<TournamentService>().StartMatch();

			return null;
		}
        private EventResult OnAnimationClose(object eventData)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_Tournament_OnAnimationClose);

			MainUiManager.Instance.ActiveEventSystem();
            return null;
		}
		private EventResult OnLeaderboardsClick(object evtData)
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_ShowLeaderboards);
			return null;
		}
		private EventResult OnInfoClick(object evtData)
		{
			PopupManager.Instance.ShowRankedInfoPopup();
			return null;
		}

		private EventResult OnRankedPlayRulesInfoClick(object evtData)
		{
			PopupManager.Instance.ShowRankedPlayRulesInfoPopup();
			return null;
		}

		private EventResult OnRankedPlayRulesInfoClose(object evtData)
		{
			PopupManager.Instance.CloseCurrentPopup();
			return null;
		}

		private EventResult OnPreTaskFinish(object evtData)
		{
			CheckTierUp();
			return null;
		}

		private EventResult OnRankUpTransInEnd(object evtData)
		{
			// With no callback pending (the star-gain path), the diamonds play as soon as the
			// trans-in ends; the tier-change path waits for OnRankUpTierUpEnd instead.
			if(null == OnTierUpFinished)
			{
				m_tournamentView.PlayDiamondAnimation(Services.Get<TournamentService>().PlayerTournamenInfo.StarNum);
				isAnmationEnd = true;
			}

			return null;
		}

		private EventResult OnRankUpTierUpEnd(object evtData)
		{
			m_tournamentView.PlayDiamondAnimation(Services.Get<TournamentService>().PlayerTournamenInfo.StarNum);
			isAnmationEnd = true;
			return null;
		}

		private EventResult OnRankUpAnimationClicked(object evtData)
		{
			// Hides the rank-up UI, then calls the pending callback at most once, clearing it so a
			// repeated click cannot grant the reward twice.
			if(isAnmationEnd)
			{
				m_tournamentView.SetRankUpUIActive(false);

				if(null != OnTierUpFinished)
				{
					OnTierUpFinished();
					OnTierUpFinished = null;
				}
			}
			return null;
		}

		private void UpdateFacebookProfileImage()
		{
			LocalPlayerCtrl player = Services.Get<PlayerManager>().GetLocalPlayer();
			m_tournamentView.SetProfileImage(player.UserId);
		}

		private void CheckTierUp()
		{
			TournamentService tournamentService = Services.Get<TournamentService>();
			// Clears any callback left from an earlier check, so only the branch taken below can
			// set one.
			OnTierUpFinished = null;
			// if player starnum is changed, animation diamond, if star > 5 change tier
			if (tournamentService.PlayerTournamenInfo.StarNum > tournamentService.PlayerTournamenInfo.LastStarNum	&& tournamentService.PlayerTournamenInfo.StarNum <= STAR_MAX_NUM)
			{
				// Star gain: LastStarNum 2 and StarNum 3 take this branch; 6 stars or no increase
				// fall through to the tier check.
				isAnmationEnd = true;
				m_tournamentView.SetDiamondStatus(tournamentService.GetStarMaxNum(tournamentService.PlayerTournamenInfo.TierNum), tournamentService.PlayerTournamenInfo.StarNum);

				m_tournamentView.SetRankUpTierColor(GetTierColor(tournamentService.PlayerTournamenInfo.TierNum));

				m_tournamentView.SetRankUpUIActive(true);
				m_tournamentView.PlayRankUpUIAnimation("RankUp_TransInFX");

				m_tournamentView.SetPlayerOldTierImg(tournamentService.PlayerTournamenInfo.TierNum);
			}
			else if (tournamentService.IsPlayerGetNewTier())
			{
				OnTierUpFinished = OnRankedTierUpAnimFinish;
				isAnmationEnd = true;
				m_tournamentView.SetDiamondStatus(tournamentService.GetStarMaxNum(tournamentService.PlayerTournamenInfo.TierNum), tournamentService.PlayerTournamenInfo.StarNum);

				m_tournamentView.SetRankUpTierColor(GetTierColor(tournamentService.PlayerTournamenInfo.TierNum));

				m_tournamentView.SetRankUpUIActive(true);
				m_tournamentView.PlayRankUpUIAnimation("RankUp_TransInFX");
				m_tournamentView.SetRankUpAnimatorTriggerValue(true);

				m_tournamentView.SetPlayerOldTierImg(tournamentService.PlayerTournamenInfo.TierNum + 1);
				m_tournamentView.SetPlayerNewTierImg(tournamentService.PlayerTournamenInfo.TierNum);
			}
		}

		/// <summary>
		/// Tiers 1 to 7 map to their own colours; any other number gets the tier 7 colour.
		/// </summary>
		private Color GetTierColor(int tier)
		{
			switch(tier)
			{
				case 1: return tier1;
				case 2: return tier2;
				case 3: return tier3;
				case 4: return tier4;
				case 5: return tier5;
				case 6: return tier6;
				case 7: return tier7;
				default: return tier7;
			}
		}
	}
}
