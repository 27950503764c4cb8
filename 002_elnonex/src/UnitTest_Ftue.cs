/*
 * Debug buttons rewrite first-time-user progress. Most of them block input with the event system
 * off and show a half-transparent loading popup under SCDebugUI. Inside the popup callback they
 * reset progress locally and on the server, then advance it with nested UpdateFtueProgress.Send
 * calls. The Controller button sends once, Gatcha twice, and Practice and UnlockAll three times.
 * Only the innermost callback turns input back on, destroys the popup and raises FtueRestarted. If
 * a request never calls back, input stays off.
 */
using UnityEngine;
using SimpleUnitTesting;
using ELNONEX;
using ELNONEX.Utils;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;

public class UnitTest_Ftue : SimpleUnitTesting.BaseUnitTesting
{


	[TestButton]
	public void ResetFtue() {

		MainUiManager.Instance.DeactiveEventSystem ();

		// Every later step runs inside this load callback, so the popup exists before the reset
		// starts.
		PopupManager.Instance.LoadFromResThenShowWindowAsync<SimpleLoadingUI> (
			"Assets/Bundles/UIPrefabs/SimpleLoadingUI.prefab", p_popup =>
			{
				// Parented under the debug UI so the loading overlay shows inside it.
				p_popup.transform.SetParent(this.GetComponentInParent<SCDebugUI>().transform);
				p_popup.SetTransparent(0.5f);

				//Reset all
				FtueStatus.SetProgress(0);
				// The completion steps run only after the server confirms the reset.
				UpdateFtueProgress.SendReset(delegate { 
					MainUiManager.Instance.ActiveEventSystem ();
					Destroy(p_popup.gameObject);
					Services.Get<EventManager>().SendEvent(EGameEvents.FtueRestarted, null, false);
				});
			},
			"ui_prefabs",
			true, true, false, false);
	}

	[TestButton]
	public void PassControllerFtue() {
		
		MainUiManager.Instance.DeactiveEventSystem ();

		PopupManager.Instance.LoadFromResThenShowWindowAsync<SimpleLoadingUI> (
			"Assets/Bundles/UIPrefabs/SimpleLoadingUI.prefab", p_popup =>
			{
				p_popup.transform.SetParent(this.GetComponentInParent<SCDebugUI>().transform);
				p_popup.SetTransparent(0.5f);
				
				//Reset all
				FtueStatus.SetProgress(0);
				UpdateFtueProgress.SendReset(delegate {
					// A single Send after the reset moves progress one step, past the controller
					// stage.
					UpdateFtueProgress.Send(delegate { 
						MainUiManager.Instance.ActiveEventSystem ();
						Destroy(p_popup.gameObject);
						Services.Get<EventManager>().SendEvent(EGameEvents.FtueRestarted, null, false);
					});
				});

			},
			"ui_prefabs",
			true, true, false, false);

		//first Time Load
		LocalPlayerCtrl player = Services.Get<PlayerManager>().GetLocalPlayer(false);
		player.AnalyticsFirstLoad = true;
		player.SendAnalytics(null);
	}

	[TestButton]
	public void PassGatchaFtue() {
		
		MainUiManager.Instance.DeactiveEventSystem ();

		PopupManager.Instance.LoadFromResThenShowWindowAsync<SimpleLoadingUI> (
			"Assets/Bundles/UIPrefabs/SimpleLoadingUI.prefab", p_popup =>
			{
				p_popup.transform.SetParent(this.GetComponentInParent<SCDebugUI>().transform);
				p_popup.SetTransparent(0.5f);
				
				//Reset all
				FtueStatus.SetProgress(0);
				UpdateFtueProgress.SendReset(delegate {
					UpdateFtueProgress.Send(delegate { 
						// Two chained Sends, each waiting for the previous one to call back.
						UpdateFtueProgress.Send(delegate { 
							MainUiManager.Instance.ActiveEventSystem ();
							Destroy(p_popup.gameObject);
							Services.Get<EventManager>().SendEvent(EGameEvents.FtueRestarted, null, false);
						});
					});
				});

			},
			"ui_prefabs",
			true, true, false, false);
	}

	[TestButton]
	public void PassPracticeFtue() {
		
		MainUiManager.Instance.DeactiveEventSystem ();

		PopupManager.Instance.LoadFromResThenShowWindowAsync<SimpleLoadingUI> (
			"Assets/Bundles/UIPrefabs/SimpleLoadingUI.prefab", p_popup =>
			{
				p_popup.transform.SetParent(this.GetComponentInParent<SCDebugUI>().transform);
				p_popup.SetTransparent(0.5f);
				
				//Reset all
				FtueStatus.SetProgress(0);
				UpdateFtueProgress.SendReset(delegate
				{
					UpdateFtueProgress.Send(delegate
					{
						UpdateFtueProgress.Send(delegate
						{
							// The third nested Send; every level waits for the previous request.
							UpdateFtueProgress.Send(delegate
							{
								MainUiManager.Instance.ActiveEventSystem ();
								Destroy(p_popup.gameObject);
								Services.Get<EventManager>().SendEvent(EGameEvents.FtueRestarted, null, false);
							});
						});
					});
				});
				
			},
			"ui_prefabs",
			true, true, false, false);
	}

	[TestButton]
	public void UnlockPracticeMatches() {

		MainUiManager.Instance.DeactiveEventSystem ();

		PopupManager.Instance.LoadFromResThenShowWindowAsync<SimpleLoadingUI> (
			"Assets/Bundles/UIPrefabs/SimpleLoadingUI.prefab", p_popup =>
			{

				p_popup.transform.SetParent(this.GetComponentInParent<SCDebugUI>().transform);
				p_popup.SetTransparent(0.5f);
				
				//set Data
				LocalPlayerCtrl player = Services.Get<PlayerManager>().GetLocalPlayer(false);
				// Sets played career levels to the "ach_1" requirement without resetting FTUE
				// progress, then uploads the stats.
				player.CareerModePlayedTimes = Services.Get<AchievementService>().GetAchievementRewardData().GetAchievementReward("ach_1").requirements.career_level_played;
				// The success flag is ignored; cleanup runs whether or not the upload succeeded.
				player.SendStats(delegate(bool success) { 
					MainUiManager.Instance.ActiveEventSystem ();
					Destroy(p_popup.gameObject);
					Services.Get<EventManager>().SendEvent(EGameEvents.FtueRestarted, null, false);
				});
				
			},
			"ui_prefabs",
			true, true, false, false);
	}

	[TestButton]
	public void UnlockAllFtue() {
		
		MainUiManager.Instance.DeactiveEventSystem ();

		PopupManager.Instance.LoadFromResThenShowWindowAsync<SimpleLoadingUI> (
			"Assets/Bundles/UIPrefabs/SimpleLoadingUI.prefab", p_popup =>
			{
				p_popup.transform.SetParent(this.GetComponentInParent<SCDebugUI>().transform);
				p_popup.SetTransparent(0.5f);
				
				//Reset all
				FtueStatus.SetProgress(0);
				UpdateFtueProgress.SendReset(delegate {
					UpdateFtueProgress.Send(delegate {
						UpdateFtueProgress.Send(delegate {
							UpdateFtueProgress.Send(delegate {
								//set Data
								LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer(false);
								localPlayer.CareerModePlayedTimes = Services.Get<AchievementService>().GetAchievementRewardData().GetAchievementReward("ach_1").requirements.career_level_played;
								localPlayer.SendStats(delegate(bool success) { 
									localPlayer.SetSeenAchievementFTUE(delegate(bool successed) { 
										MainUiManager.Instance.ActiveEventSystem ();
										Destroy(p_popup.gameObject);
										Services.Get<EventManager>().SendEvent(EGameEvents.FtueRestarted, null, false);
									});
								});
							});
						});
					});
				});
				
			},
			"ui_prefabs",
			true, true, false, false);

		//first Time Load
		LocalPlayerCtrl player = Services.Get<PlayerManager>().GetLocalPlayer(false);
		player.AnalyticsFirstLoad = true;
		player.SendAnalytics(null);
	}

    [TestButton]
    public void PlayTrainingFtueMatch()
    {
        // Starts a practice free-play AI match through the FTUE event at once, with no loading
        // popup or input block.
        Services.Get<EventManager>().SendEvent(EGameEvents.Single_Play_Match_FTUE,GameMode.Practice_FreePlayWithAI);
    }
	
}
