/*
 * Drives the quick-play win-streak results screen: it builds a QuickPlayStreakView, subscribes to
 * game, UI and network events, and turns each one into view updates or WinStreakService calls.
 * When streak data arrives, or on Resume before the opening animation has finished, UpdateScreen
 * fills the per-win rewards and UpdateState plays the opening animation. The view's
 * animation-complete event then sets m_openAnimationFinished, and OnDisplayButton chooses which
 * action buttons appear. The victory-result event fills the title, scores and per-player stats
 * rows. It keeps m_statsViews and m_playerDatas in the same order, so a row's index also finds its
 * player for friend requests. The coin tally is animated over several Update frames using the
 * m_winTally* fields.
 */
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Networking.Messages;
using ELNONEX.RB.Data;
using ELNONEX.Service;
using ELNONEX.StateManagement;
using ELNONEX.Utils;
using ELNONEX.UI.Views;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace ELNONEX.UI.Tasks
{
	public class QuickPlayStreakTask : Task 
	{
		private QuickPlayStreakView m_view = null;
		/// <summary>
		/// The player whose friend request was last sent; OnSentFriendRequest reads its name for
		/// the confirmation popup, so it must be set before SendFriendRequest goes out.
		/// </summary>
		private GamePlayerStats.PlayerData m_curSelectPlayerData = null;
		/// <summary>
		/// While true, Update moves the coin text from m_winTallyStartValue toward
		/// m_winTallyEndValue; Update clears it once the timer reaches WIN_TALLY_TIME.
		/// </summary>
		private bool m_playWinTallyAnimation = false;
		private int  m_winTallyStartValue = 0;
		private int  m_winTallyEndValue = 0;
		private float m_winTallyTimer = 0;
		/// <summary>
		/// Tally length in seconds, used both as the timer limit and as the divisor for the Lerp
		/// fraction.
		/// </summary>
		private float WIN_TALLY_TIME = 1.2f;

		/// <summary>
		/// Stays false until the view reports that the streak animation is complete; until then the
		/// tab toggles are ignored and Resume rebuilds the screen.
		/// </summary>
		private bool m_openAnimationFinished = false;
		/// <summary>
		/// Parallel to m_playerDatas: entry i of each list describes the same stats row, and i is
		/// the action ID given to that row's button.
		/// </summary>
		private List<StreakStatsView> m_statsViews = new List<StreakStatsView>();
		private List<GamePlayerStats.PlayerData> m_playerDatas = new List<GamePlayerStats.PlayerData>();
		public QuickPlayStreakTask()
		{
			m_view = new QuickPlayStreakView();
			m_view.Preload();

			Services.Get<EventManager>().SendEvent(1030, null);
			this.ListenForEvent(EGameEvents.MainGame_SetVictoryResultUI, OnSetScore);
			this.ListenForEvent(EGameEvents.UI_QuickPlayStreak_OnStreakToggleClicked, OnStreakToggleClicked);
			this.ListenForEvent(EGameEvents.UI_QuickPlayStreak_OnStatsToggleClicked, OnStatsToggleClicked);
			this.ListenForEvent(EGameEvents.UI_QuickPlayStreak_QuitNLoseCoinsButtonClicked, OnQuitNLoseCoinsButtonClicked);
			this.ListenForEvent(EGameEvents.UI_QuickPlayStreak_CheckoutButtonClicked, OnCheckoutButtonClicked);
			this.ListenForEvent(EGameEvents.UI_QuickPlayStreak_ContinueButtonClicked, OnContinueButtonClicked);
			this.ListenForEvent(EGameEvents.UI_QuickPlayStreak_TryAgainClicked, OnTryAgainButtonClicked);
			this.ListenForEvent(EGameEvents.UI_QuickPlayStreak_TryAgainWithCurrencyButtonClicked, OnTryAgainWithCurrencyButtonClicked);
			this.ListenForEvent(EGameEvents.UI_QuickPlayStreak_CollectBonusButtonClicked, OnCollectBonusButtonClicked);
			this.ListenForEvent(EGameEvents.Network_GotStreakDataComplete, OnGotStreakDataComplete);

			this.ListenForEvent(EGameEvents.UI_QuickPlayStreak_FriendRequestClicked, OnFriendRequestClicked);
			this.ListenForEvent(EGameEvents.UI_QuickPlayStreak_RecordModeButtonClicked, OnShareButtonClicked);
			this.ListenForEvent(EGameEvents.Network_SentFriendRequest, OnSentFriendRequest);
			this.ListenForEvent(EGameEvents.Network_GetShareStatus, OnCheckShareStatus);

			this.ListenForEvent(EGameEvents.UI_QuickPlayStreak_BackButtonClicked, OnBackButtonClicked);
			this.ListenForEvent(EGameEvents.UI_QuickPlayStreak_OnPlayCoinStackAnimation, OnPlayCoinStackAnimation);
			this.ListenForEvent(EGameEvents.UI_QuickPlayStreak_OnStreakAnimationComplete, OnStreakAnimationComplete);
		}

		/// <summary>
		/// The base teardown runs before the view is destroyed.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();

			if(m_view != null)
			{
				m_view.Destroy();
			}
		}
		
		public override void Pause()
		{
			m_view.TransitionOut();
		}
		
		public override void Resume()
		{
			m_view.TransitionIn();

			// Before the opening animation has completed, each resume rebuilds the rewards and
			// replays the animation; after it completes, the screen is left as it is.
			if (!m_openAnimationFinished)
			{
				UpdateScreen();
			}
		}

		public override void Show(bool show)
		{
		}

		public override void Update(float deltaTime)
		{
			// Example: start 0, end 1000. After 0.6 s the fraction is 0.5, so Lerp gives 500 and
			// "500" is shown. Once 1.2 s or more has passed, the timer is clamped, so the last
			// frame shows exactly 1,000 and the tally stops. The int cast truncates.
			if (m_playWinTallyAnimation)
			{
				m_winTallyTimer += deltaTime;

				if (m_winTallyTimer >= WIN_TALLY_TIME)
				{
					m_winTallyTimer = WIN_TALLY_TIME;
					m_playWinTallyAnimation = false;
				}

				int tallyValue = (int)Mathf.Lerp(m_winTallyStartValue, m_winTallyEndValue, (m_winTallyTimer / WIN_TALLY_TIME));
				m_view.SetCoinsCollectedText(tallyValue.ToString("N0"));
			}
		}

		private void UpdateScreen()
		{
			m_view.SetStreakContentsActive(true);
			m_view.SetStatsContentsActive(false);

			var streakService = Services.Get<WinStreakService>();
			int bonusAmount = 0;
			// The loop index is zero-based, but the service takes one-based win numbers, so i = 0
			// gives the label "Win 1" and reads the reward for win 1.
			for(int i = 0; i < streakService.GetStreakLength(); i++)
			{
				m_view.SetStreakTitleText(i, string.Format(LocalizationManager.Localize("Win {0}"), i + 1));
				m_view.SetStreakRewardText(i, streakService.GetSingleStreakReward(i + 1).ToString("N0"));

				bonusAmount = streakService.GetStreakWinBonus(i + 1);
				// A bonus box type is set only for wins that have a non-zero bonus; the other
				// slots keep whatever the view already had.
				if(bonusAmount != 0)
				{
					m_view.SetStreakBonusBoxType(i, streakService.GetStreakBonusBoxType(i + 1));
				}
			}

			m_view.SetShareReward(streakService.GetShareRewardAmount());

			UpdateState();
		}

		private void UpdateState()
		{
			// All action buttons are hidden first; OnDisplayButton shows the right ones after the
			// opening animation completes.
			ResetState();

			var streakService = Services.Get<WinStreakService>();
			int currentStreak = streakService.GetCurrentStreak();
			bool winning = streakService.IsStateCurrentlyWinning();

			m_view.PlayOpenAnimation(currentStreak, winning);

			// On a loss, the total for the current streak is written straight into the coins text;
			// on a win, the text is left for the tally that OnPlayCoinStackAnimation starts.
			if(!winning)
			{
				var streakService2 = Services.Get<WinStreakService>();
				m_view.SetCoinsCollectedText(streakService2.GetTotalStreakReward(currentStreak).ToString("N0"));
			}
		}

		private void ResetState()
		{
			m_view.SetCollectCoinButtonActive(false);
			m_view.SetEndStreakButtonActive(false);
			m_view.SetExtendStreakButtonActive(false);
			m_view.SetTryAgainButtonActive(false);
			m_view.SetSaveStreakButtonActive(false);
			m_view.SetShareButtonActive(false);
			m_view.SetCollectBonusButtonActive(false);
			m_view.SetCompleteStreakButtonActive(false);
		}

		private EventResult OnSetScore(object eventData)
		{
			// The payload must be a GameResultTask.GameResultData, or the cast throws.
			var data = (GameResultTask.GameResultData)eventData;
			// IsOwnPlayerWin also updates the local player's win, loss and career counters, so it
			// must be called only once per result.
			bool isWin = IsOwnPlayerWin(data.redScore, data.blueScore);

			string result = isWin == true ? LocalizationManager.Localize("Victory!") : LocalizationManager.Localize("Defeat!");
			// A draw overrides the title; isWin is false for a draw, so neither team is
			// treated as winning below.
			if (data.redScore == data.blueScore)
			{
				result = LocalizationManager.Localize("Draw!");
			}
			 
			m_view.SetTitleText(result);
			m_view.SetRedScoreText(data.redScore.ToString());
			m_view.SetBlueScoreText(data.blueScore.ToString());

			MainGameDataManager mgDataMgr = Services.Get<MainGameDataManager>();
			// Red rows are created first, with the red background (false), and blue rows follow;
			// this order fixes the row indexes that friend requests use.
			CreateStreakStats(m_view.GetRedStatsRoot(), mgDataMgr.PlayerStatsResult.redStats,false);
			CreateStreakStats(m_view.GetBlueStatsRoot(), mgDataMgr.PlayerStatsResult.blueStats,true);

			// The share button stays visible only on a win; it is hidden on a loss or a draw.
			if(!isWin)
			{
				m_view.HideShareButton();
			}
			
			return null;
		}

		private bool IsOwnPlayerWin(int redScore, int blueScore)
		{
			// Checks are made in order. A disconnect flag counts as a win whatever the scores,
			// even in career mode. Career mode always counts a game played and sends stats; on a
			// win it also counts a career win, sends stats again and sends the XP update. A career
			// draw or loss returns false without a loss counter. Normal mode adds to TimesWon or
			// TimesLost without sending stats. Example: blue 3, red 1, team Red adds one to
			// TimesLost and returns false.
			ri.MainGame.TeamType teamType = Services.Get<MainGameDataManager>().MyBulletCar.TeamType;

			// A win by the opponent leaving mid-match is flagged from the disconnect notification
			if (Services.Get<MainGameDataManager>().IsPlayerDisconnect) {
				Services.Get<PlayerManager>().GetLocalPlayer().TimesWon += 1;
				return true;
			}

            if(Services.Get<CareerModeService>().IsCareerMode())
            {
				Services.Get<PlayerManager>().GetLocalPlayer().CareerModePlayedTimes++;
				Services.Get<PlayerManager>().GetLocalPlayer().SendStats();

				if ((blueScore > redScore && teamType == ri.MainGame.TeamType.Blue)
					|| (redScore > blueScore && teamType == ri.MainGame.TeamType.Red))
				{
					Services.Get<PlayerManager>().GetLocalPlayer().TimesCareerWon++;
					Services.Get<PlayerManager>().GetLocalPlayer().SendStats();
					UpdateCareerModeXP.Send();
					return true;
				}
				else
				{
					return false;
				}
			}
            else
            {
				// Normal
				if (blueScore > redScore)
				{
					switch (teamType)
					{
						case ri.MainGame.TeamType.Red:
							Services.Get<PlayerManager>().GetLocalPlayer().TimesLost += 1;
							return false;

						case ri.MainGame.TeamType.Blue:
							Services.Get<PlayerManager>().GetLocalPlayer().TimesWon += 1;
							return true;
					}
				}
				else if (redScore > blueScore)
				{
					switch (teamType)
					{
						case ri.MainGame.TeamType.Red:
							Services.Get<PlayerManager>().GetLocalPlayer().TimesWon += 1;
							return true;

						case ri.MainGame.TeamType.Blue:
							Services.Get<PlayerManager>().GetLocalPlayer().TimesLost += 1;
							return false;
					}
				}
			}

			// Reached on a normal draw, or when the team type matches neither Red nor Blue.
			return false;
		}

		private void CreateStreakStats(Transform root, GamePlayerStats.PlayerData[] playerData,bool isBlueteam)
		{
			// A null or empty team adds no rows and leaves both lists unchanged.
			if (playerData == null || playerData.Length == 0)
			{
				return;
			}

			GameObject statsElements = null;
			StreakStatsView cacheStatsView = null;
			GamePlayerStats.PlayerData data = playerData[0];
			bool isOwnPlayer = false;

			for (int i = 0; i < playerData.Length; i++)
			{
				data = playerData[i];
				// Each row is a new view instance under root. SetParent keeps the world scale by
				// default, so the local scale is reset to one after parenting.
				statsElements = m_view.CreateStreakStats();
				statsElements.transform.SetParent(root);
				statsElements.transform.localScale = Vector3.one;
				statsElements.SetActive(true);

				// The local player is recognised only by a name match. If the match has userID 0,
				// the local user ID is written into data, so the profile image, level lookup and
				// friend check below use the real ID.
				isOwnPlayer = data.name == Services.Get<PlayerManager>().GetLocalPlayer().Name; //if name is equal

				if (isOwnPlayer && data.userID == 0)
				{
					data.userID = Services.Get<PlayerManager>().GetLocalPlayerUserID();
				}

				cacheStatsView = new StreakStatsView(statsElements.GetComponent<StreakStatsElements>());
				cacheStatsView.SetTeamBackground(isBlueteam);
				cacheStatsView.SetHighlightBackgroundActive(isOwnPlayer);
				cacheStatsView.SetNameText(data.name);
				// A userID of 0 shows "Level 1" without a lookup; otherwise the level text is set
				// later, in the GetProfile callback.
				if (data.userID == 0)
				{
					cacheStatsView.SetLevelText(LocalizationManager.Localize("Level")+ " 1");
				}
				else
				{
					Services.Get<PlayerManager>().GetProfile(data.userID, (profileData) =>
					{
						cacheStatsView.SetLevelText(LocalizationManager.Localize("Level") + " " + profileData.data.level);
					});
				}
				cacheStatsView.SetScoreText(data.score.ToString());
				cacheStatsView.SetGoalText(data.goals.ToString());
				cacheStatsView.SetAssistText(data.assists.ToString());
				cacheStatsView.SetSaveText(data.saves.ToString());
				cacheStatsView.SetShotText(data.shots.ToString());
				cacheStatsView.SetProfileImage(data.userID);
				// The action ID is the list count before this row is added, which is the row's
				// index across both teams. Example: with 3 red rows, the first blue row gets 3.
				// OnFriendRequestClicked receives this value.
				cacheStatsView.SetRIButtonActionID(m_statsViews.Count);

				// The friend button appears only for a user who is not already a friend, is not
				// the local player, has a non-zero ID and has a playerId below 10.
				bool isFriendButtonShow = !Services.Get<FriendsService>().IsFriend(data.userID) && 
				Services.Get<PlayerManager>().GetLocalPlayerUserID() != data.userID &&
				data.userID != 0 && data.playerId < 10;

				cacheStatsView.SetFriendRequestButtonActive(isFriendButtonShow);

				m_playerDatas.Add(data);
				m_statsViews.Add(cacheStatsView);
			}
		}

		private EventResult OnStreakToggleClicked(object eventData)
		{
			// Tab switching is ignored until the opening animation has completed.
			if (!m_openAnimationFinished)
			{
				return null;
			}
			
			bool active = (bool)eventData;

			// Only a true payload does anything. A false one is ignored, so the tabs are switched
			// by the other toggle's true event.
			if(active)
			{
				m_view.SetStreakOnImageActive(active);
				m_view.SetStreakContentsActive(active);
				m_view.SetStatsOnImageActive(!active);
				m_view.SetStatsContentsActive(!active);
			}

			return null;
		}

		private EventResult OnStatsToggleClicked(object eventData)
		{
			if (!m_openAnimationFinished)
			{
				return null;
			}

			bool active = (bool)eventData;

			if(active)
			{
				m_view.SetStreakOnImageActive(!active);
				m_view.SetStreakContentsActive(!active);
				m_view.SetStatsOnImageActive(active);
				m_view.SetStatsContentsActive(active);
			}

			return null;
		}

		private EventResult OnQuitNLoseCoinsButtonClicked(object eventData)
		{
			// Only the left "Quit" button gets a callback here; "Stay" is given none.
			PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup)=>{
				p_popup.transform.SetAsLastSibling();
				p_popup.SetTitleText(LocalizationManager.Localize("Are You Sure?"));
				p_popup.SetBodyText(LocalizationManager.Localize("If you quit now you will lose all the coins you've earned."));
				p_popup.SetButtonCount(2);
				p_popup.SetButtonColor(DialoguePopup.ButtonType.Left, DefaultImageColor.ColorType.Red);
				p_popup.SetLeftButtonText(LocalizationManager.Localize("Quit"));
				p_popup.SetLeftButtonCallback(OnQuitDialogLeftButtonClicked);
				p_popup.SetRightButtonText(LocalizationManager.Localize("Stay"));
			});

			return null;
		}

		private void OnQuitDialogLeftButtonClicked()
		{
			// Quitting resets the tabs, hides the buttons, ends the streak and reports the quit,
			// then goes straight to the lobby without a coin tally.
			m_view.SetStreakToggle(true);
			ResetState();
			Services.Get<WinStreakService>().EndStreak();
			Services.Get<CountlyService>().SendQuickPlayQuit();

			OnBackToLobby(null);
		}

		private void OnQuitDialogRightButtonClicked()
		{
			OnTryAgainWithCurrencyButtonClicked(null);
		}

		private EventResult OnCheckoutButtonClicked(object eventData)
		{
			// At the maximum streak, checkout runs from the reward popup's callback and shows the
			// streak total without asking. Otherwise a confirmation popup is shown first, because
			// checking out gives up the remaining streak wins.
			if (Services.Get<WinStreakService>().IsMaxStreaks())
			{
				int streak = Services.Get<WinStreakService>().GetCurrentStreak();
				int reward = Services.Get<WinStreakService>().GetTotalStreakReward(streak);
				PopupManager.Instance.ShowRewardUI(LocalizationManager.Localize("Reward"), string.Empty, new XpLevelRewardData(reward,0,0),
				(GameObject obj) =>
				{
					OnCheckoutButtonClicked();
				});
			}
			else
			{
				PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup)=>{
					p_popup.transform.SetAsLastSibling();
					p_popup.SetTitleText(LocalizationManager.Localize("Are You Sure?"));
					p_popup.SetBodyText(LocalizationManager.Localize("If you continue you will lose any remaining streaks."));
					p_popup.SetButtonCount(2);
					p_popup.SetButtonColor(DialoguePopup.ButtonType.Left, DefaultImageColor.ColorType.Red);
					p_popup.SetLeftButtonText(LocalizationManager.Localize("Continue"));
					p_popup.SetLeftButtonCallback(OnCheckoutButtonClicked);
					p_popup.SetRightButtonText(LocalizationManager.Localize("Stay"));
				});
			}
			
			return null;
		}

		private void OnAreYouSureDialogRightButtonClicked()
		{
			OnContinueButtonClicked(null);
		}


		/// <summary>
		/// Ends the streak and tallies the coins down from the streak total to 0, then returns to
		/// the lobby.
		/// </summary>
		private void OnCheckoutButtonClicked()
		{
			SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_COINS_AWARDED);
			m_view.SetStreakToggle(true);
			ResetState();
			// EndStreak is called before GetCurrentStreak is read, so the total below uses
			// whatever streak the service reports after ending.
			Services.Get<WinStreakService>().EndStreak();

			// On End Streak start animations

			var streakService = Services.Get<WinStreakService>();
			int currentStreak = streakService.GetCurrentStreak();

			m_winTallyTimer = 0.0f;
			m_winTallyStartValue = streakService.GetTotalStreakReward(currentStreak);
			m_winTallyEndValue = 0;
			m_playWinTallyAnimation = true;

			// With nothing to tally, the timer jumps to the end, so the next Update shows 0 and
			// stops.
			if (m_winTallyStartValue == 0)
			{
				m_winTallyTimer = WIN_TALLY_TIME;
			}

			// The paid-out report is labelled "play_win" at the maximum streak and "play_collect"
			// otherwise; only the second also sends the collect event.
			if (Services.Get<WinStreakService>().IsMaxStreaks())
			{
				Services.Get<CountlyService>().SendCoinPaidOut("play_win", streakService.GetTotalStreakReward(currentStreak));
			}
			else
			{
				Services.Get<CountlyService>().SendCoinPaidOut("play_collect", streakService.GetTotalStreakReward(currentStreak));
				Services.Get<CountlyService>().SendQuickPlayCollect(streakService.GetTotalStreakReward(currentStreak));
			}

			Services.Get<EventManager>().SendEvent(EGameEvents.UI_Lobby_SwitchToMainOption);
			// When there are coins, the lobby opens after 2 s, which gives the 1.2 s tally time to
			// finish; with no coins it opens at once.
			Services.Get<TimerManager>().Schedule(m_winTallyStartValue != 0 ? 2.0f : 0.0f, OnBackToLobby);
		}

		private void OnBackToLobby(Timer data)
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.UI_Dashboard_ButtonClicked, null);
		}

		private EventResult OnTryAgainButtonClicked(object eventData)
		{
			// Starts a new streak at no cost, unlike OnTryAgainWithCurrencyButtonClicked.
			m_view.SetStreakToggle(true);
			ResetState();
			Services.Get<CountlyService>().SendQuickPlayAgain();
			OnPlayStreak(null);

			return null;
		}

		private EventResult OnContinueButtonClicked(object eventData)
		{
			// The streak continues only if the network check reports OK; otherwise nothing changes
			// and the buttons stay as they were.
			Services.Get<NetworkDataManager>().CheckNetworkEnviroment((bool isOK) =>
			{
				if (isOK)
				{
					m_view.SetStreakToggle(true);
					ResetState();
					OnPlayStreak(null);
				}
			});
			
			return null;
		}

		private void OnPlayStreak(Timer timer)
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.UI_Quickplay_EnterStreak);
		}

		private EventResult OnTryAgainWithCurrencyButtonClicked(object eventData)
		{
			int streak = Services.Get<WinStreakService>().GetCurrentStreak();
			int currencyCost = Services.Get<WinStreakService>().GetStreakSaveAmount(streak);

			// The cost and the currency type both depend on the current streak. If the
			// not-enough-currency check returns true, the method stops here and no state is
			// changed.
			if(PopupManager.Instance.NeedToShowNotEnoughCurrencyDialog(currencyCost, Services.Get<WinStreakService>().GetStreakSaveType(streak), null))
			{
				return null;
			}

			m_view.SetStreakToggle(true);
			ResetState();
			SaveStreakRequest.Send();
            Services.Get<CountlyService>().SendGoldPaidIn("play", currencyCost);
			Services.Get<CountlyService>().SendQuickPlayAgain();
			OnPlayStreak(null);

			return null;
		}

		private EventResult OnCollectBonusButtonClicked(object eventData)
		{
			ResetState();

			var streakService = Services.Get<WinStreakService>();
			int streak = streakService.GetCurrentStreak();
			int prize = streakService.GetStreakWinBonus(streak);

            Services.Get<CountlyService>().SendCoinPaidOut("play_bonus", prize);

			// HasBeenReceived is set before the popup, so any later OnDisplayButton shows collect
			// and extend in place of the bonus button.
			streakService.HasBeenReceived = true;
			PopupManager.Instance.ShowRewardUI(LocalizationManager.Localize("Earn Your Reward"), string.Empty, new XpLevelRewardData(prize,0,0),
			(GameObject obj) => 
			{
				// The buttons hidden by ResetState come back only once the reward popup's callback
				// runs.
				m_view.SetCollectCoinButtonActive(true);
				m_view.SetShareButtonActive(true);
				m_view.SetExtendStreakButtonActive(!Services.Get<WinStreakService>().IsMaxStreaks());
			});

			return null;
		}

		private EventResult OnGotStreakDataComplete(object eventData)
		{
			UpdateScreen();

			return null;
		}
		
		private EventResult OnFriendRequestClicked(object eventData)
		{
			// eventData is the row index set by SetRIButtonActionID, and it indexes both parallel
			// lists.
			int selectID = (int)eventData;
			StreakStatsView statsElement = m_statsViews[selectID];

			// FOR CACHE, NEED TO SET WHEN REQUEST SENT.
			// THIS ORDER HAS TO BE SAME WITH INSERT
			// SO WE CAN GET CORRECT USER ID
			m_curSelectPlayerData = m_playerDatas[selectID];

			// The button is disabled at once, so the same row cannot send a second request.
			statsElement.SetFriendRequestButtonInteractable(false);
			
			Services.Get<CountlyService>().SendFriendRequest("Results");
			SendFriendRequest.Send(m_curSelectPlayerData.userID);

			return null;
		}

		private EventResult OnSentFriendRequest(object eventData)
		{
			// A null or false result shows no popup. The name shown comes from the row that was
			// clicked last.
			if (eventData != null)
			{
				var result = (bool)eventData;
				if (result)
				{
					PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) =>
					{
						p_popup.transform.SetAsLastSibling();
						p_popup.SetTitleText(LocalizationManager.Localize("Friend Request"));
						p_popup.SetBodyText(string.Format(LocalizationManager.Localize("A Friend Request has been sent to {0}."), m_curSelectPlayerData.name));
					});
				}
			}

			return null;
		}

		private EventResult OnGotProfile(object evtData)
		{
			// Stops listening as soon as the event arrives, so only one profile is handled per
			// subscription.
			this.StopListeningForEvent(EGameEvents.Network_GotOthersProfile);

			var po = (GetProfile.ProfileDataRoot)evtData;

			if (po != null)
			{
				m_view.TransitionOut();
				PopupManager.Instance.ShowPlayerProfile(po);
			}

			return null;
		}

		private void OnStartWinTallyAnimation()
		{
			SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_COINS);

			var streakService = Services.Get<WinStreakService>();
			int currentStreak = streakService.GetCurrentStreak();

			// The tally counts up from 0 to the streak total, the reverse of checkout; a total of
			// 0 jumps straight to the end.
			m_winTallyStartValue = 0;
			m_winTallyEndValue = streakService.GetTotalStreakReward(currentStreak);
			m_playWinTallyAnimation = true;

			if (m_winTallyEndValue == 0)
			{
				m_winTallyTimer = WIN_TALLY_TIME;
			}
			else
			{
				m_winTallyTimer = 0.0f;
			}
		}

		private void OnDisplayButton()
		{
			m_view.SetShareButtonActive(true);

			var streakService = Services.Get<WinStreakService>();
			int currentStreak = streakService.GetCurrentStreak();
			bool winning = streakService.IsStateCurrentlyWinning();

			// The label asks for the next win: a current streak of 2 gives "Bet 3".
			m_view.SetTryAgainText(string.Format(LocalizationManager.Localize("Bet {0}"), currentStreak + 1));
			// Builds the text from the localized "Save", a sprite tag and the cost for the current
			// streak, with group separators.
			m_view.SetSaveStreakText(string.Format(LocalizationManager.Localize("Save") + " {0} {1}", "<sprite=1>", streakService.GetStreakSaveAmount(currentStreak).ToString("N0")));

			// A win with an unclaimed bonus shows only the bonus button. A win with a claimed
			// bonus shows collect and, below the maximum, extend. A win with no bonus at the
			// maximum shows the completion panel; below the maximum it shows collect and extend. A
			// loss shows "Try Again", plus save while saves remain.
			if (winning)
			{
				Services.Get<CountlyService>().SendQuickPlayWins();
				Services.Get<CountlyService>().SendQuickPlayWinsIndex();

				int prize = streakService.GetStreakWinBonus(currentStreak);
				if (prize != 0)
				{
					if (streakService.HasBeenReceived)
					{
						m_view.SetCollectCoinButtonActive(true);
						m_view.SetExtendStreakButtonActive(!streakService.IsMaxStreaks());
					}
					else
					{
						m_view.SetCollectBonusButtonActive(true);
					}
				}
				else
				{
					m_view.SetExtendStreakButtonActive(!streakService.IsMaxStreaks());
					if (streakService.IsMaxStreaks())
					{
						m_view.SetCompleteStreakButtonActive(true);
						m_view.SetCompleteStreakText(LocalizationManager.Localize("Congratulations!"), streakService.GetTotalStreakReward(currentStreak).ToString("N0"));

					}
					else
					{
						m_view.SetCollectCoinButtonActive(true);
					}
				}
			}
			else
			{
				Services.Get<CountlyService>().SendQuickPlayLoss();
				m_view.SetEndStreakText(LocalizationManager.Localize("Try Again"));
				m_view.SetEndStreakButtonActive(true);
				m_view.SetSaveStreakButtonActive(!streakService.IsMaxSaves());
			}

			// This is the case that loss and check out
			if (!winning && currentStreak == 0)
			{
				m_view.SetEndStreakText(LocalizationManager.Localize("Cancel"));
				m_view.SetTryAgainButtonActive(true);
				m_view.SetSaveStreakButtonActive(false);
			}
		}


		private EventResult OnShareButtonClicked(object eventData)
		{
			ShareVideoRequest.GetStatus();
			return null;
		}

		private EventResult OnCheckShareStatus(object eventData)
		{
			var data = (ShareVideoRequest.ReplaysData)eventData;
			// Below the daily limit, record mode opens directly. At the limit, HasShard is set and
			// a warning is shown, but its "Ok" button still opens record mode.
			if (data.total_shared < data.daily_limit)
			{ 
				Services.Get<EventManager>().SendEvent(EGameEvents.UI_Quickplay_ShowRecordMode);
			}
			else
			{
				Services.Get<WinStreakService>().HasShard = true;
				PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) =>
				{
					p_popup.transform.SetAsLastSibling();
					p_popup.SetTitleText(LocalizationManager.Localize("Sorry"));
					p_popup.SetBodyText(LocalizationManager.Localize("You've reached your video sharing limit; try again tomorrow!"));
					p_popup.SetButtonCount(2);
					p_popup.SetRightButtonText(LocalizationManager.Localize("Ok"));
					p_popup.SetLeftButtonText(LocalizationManager.Localize("Cancel"));
					p_popup.SetRightButtonCallback(()=>{
						Services.Get<EventManager>().SendEvent(EGameEvents.UI_Quickplay_ShowRecordMode);
					});
				});
			}

			return null;
		}

		private EventResult OnBackButtonClicked(object eventData)
		{
			// Back copies the first visible action in this order: collect bonus, then checkout,
			// then the quit dialog. If none of these buttons is visible, it does nothing.
			if (m_view.GetCollectBonusButtonActive())
			{
				OnCollectBonusButtonClicked(null);
			}
			else if (m_view.GetCollectCoinButtonActive())
			{
				OnCheckoutButtonClicked(null);
			}
			else if (m_view.GetEndStreakButtonActive())
			{
				OnQuitNLoseCoinsButtonClicked(null);
			}

			return null;
		}

		private EventResult OnPlayCoinStackAnimation(object eventData)
		{
			OnStartWinTallyAnimation();

			return null;
		}

		private EventResult OnStreakAnimationComplete(object eventData)
		{
			// Setting the flag here turns on the tab toggles and stops Resume from rebuilding the
			// screen.
			m_openAnimationFinished = true;
			m_view.SetStreakScrollRectEnable(true);

			OnDisplayButton();

			return null;
		}
	}
}
