/*
 * Holds the player profile record, including the fields prefixed client__ with their starting
 * defaults. Changes to ftue_progress go through SetFtueProgress. It raises an event when the value
 * changes, then recomputes the FTUE-complete flag from the step count for client__ftueVersion and
 * sends it. PostProcess cleans matchmaking_region after loading. AreChallengesEnabled exposes
 * disable_challenges inverted.
 */
using System;
using ELNONEX.Chest;
using ELNONEX.HTTPRequests;
using ELNONEX.RB.Data;
using UnityEngine;

[Serializable]
public class ProfileData
{
	public int level = 1;

	public int soft_currency;

	public int hard_currency;

	public int parts_currency;

	public int score;

	public string selected_team_type;

	public int weekly_score;

	public int xp;

	/// <summary>
	/// Energy and its maximum are kept as strings, not integers.
	/// </summary>
	public string energy;

	public string max_energy;

	public int won;

	public int lost;

	public int time_played;

	public int favorite_carid;

	public bool disable_challenges;

	public int garage_slots;

	public int ftue_progress;

	public int gacha_1_progress;

	public int gacha_2_progress;

	public int gacha_3_progress;

	public PurchaseLog economy_purchase_log;

	public string matchmaking_region;

	public long last_reward_claimed;

	public StreakData streak_data;

	public int free_gacha_1;

	public int free_gacha_2;

	public int free_gacha_3;

	public int free_gacha_ach_1;

	public int free_gacha_ach_4;

	public string referral_code;

	public long referred_by;

	public int elo;

	public EquippedSkillCardDataRoot card_decks;

	public string client__lastArenaName = "Assets/Bundles/Arena/Arena2";

	public string client__autoLoginFB = "false";

	/// <summary>
	/// The practice count is a string while its cap below is an int; both start at 10.
	/// </summary>
	public string client__timesPracticed = "10";

	public int timesPracticedMax = 10;

	public string client__nextPracticeTime = "0";

	public string client__joystickType = "6";

	public int client__selectedBoostItemId = 1000;

	public int client__selectedCarUnitId;

	public string client__selectedTrailSku = string.Empty;

	public string client__selectedWheelSku = string.Empty;

	public string client__selectedTopperSku = string.Empty;

	public string client__selectedExplosionSku = string.Empty;

	public bool client__finishedGoalTraining;

	public bool client__finishedShootingTraining;

	public bool client__startedTraining;

	public bool client__seenChallengesInactiveMsg;

	public bool client__seenChallengesActiveMsg;

	public bool client__seenFtueChallengeInfo;

	public bool client__seenTrainingMask;

	public bool client__seenAchieventFTUE;

	public bool client__seenAchievementCmopleteUI;

	public bool client__canShowRateMe = true;

	/// <summary>
	/// The best-result fields start at -1 rather than 0.
	/// </summary>
	public int client__bestHitBallTime = -1;

	public int client__bestHitBallTimeWithBrake = -1;

	public int client__bestHitBallTimeWithBoost = -1;

	public int client__bestHitBallTimeWithJump = -1;

	public int client__bestGoalieScore = -1;

	public int client__bestShootingScore = -1;

	public int client__ftueVersion = 2;

	public int client__timesSeenConnectionBadWarning;

	public int client__garageExtraSlots;

	public int client__careerWins;

	public bool client__ftueComplete;

	public int client__wonCarCount;

	public int client__winStreak;

	public int client__maxWonStreak;

	public int client__friendMatchesStarted;

	public int client__lastLost;

	public int client__maxCarLevel;

	public int client__Level10CarCount;

	public int client__tournamentRank;

	public int client__tournamentTier;

	public int client__careerModePlayedTimes;

	public int client__maxCollectCoins;

	public int client__maxfriends;

	public int client__friendMatch;

	public bool client__tournamentUnlock;

	public bool client__purchaseStarterPackIap;

	public long client__nextChangeNameDateTime;

	public long client__nextRefreshOfferItemDateTime;

	public GameSettingsService.DataObject client__gameSettings;

	public string client__matchKey = string.Empty;

	public long[] client__mutedUserIds;

	public bool client__analyticsFirstLoad;

	public bool client__analyticsFirstRun;

	public bool client__analyticsFtue1;

	public bool client__hasPlayMiniT1;

	public bool client__hasPlayMiniT3;

	public long client__latestChestTimestamp;

	public CountdownChestDataRoot lock_chests;

	public string client__Country = string.Empty;

	public CalendarProcessDataRoot calendar;

	public int client__lastCheckinMonth;

	public int client__lastCheckinCount;

	/// <summary>
	/// Created eagerly, so replay_claims is non-null on a fresh instance.
	/// </summary>
	public ReplayClaimsData replay_claims = new ReplayClaimsData();

	public void SetFtueProgress(int value)
	{
		// Only a real change stores the value and sends event 1091 through EventManager.
		if (this.ftue_progress != value)
		{
			this.ftue_progress = value;
			ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(1091, null, false);
		}
		// Once the FTUE is complete, later nonzero values skip this block. A value of 0 always
		// recomputes the flag and sends it, even when unchanged.
		if (!this.client__ftueComplete || value == 0)
		{
			// Reads ftue_progress after the update above. If NumSteps[client__ftueVersion] were 5,
			// progress 4 would give false and 5 would give true.
			this.client__ftueComplete = (this.ftue_progress >= ri.ftue.Versioning.NumSteps[this.client__ftueVersion]);
			// Sends the flag on every pass through this block, whether or not it changed.
			SetUserProfileData.Send<SetUserProfileData.ftueComplete>(new SetUserProfileData.ftueComplete
			{
				client__ftueComplete = this.client__ftueComplete
			}, null);
		}
	}

	/// <summary>
	/// Goes through SetFtueProgress, so the event and completion sync run as for any other value.
	/// </summary>
	public void IncrementFtueProgress()
	{
		this.SetFtueProgress(this.ftue_progress + 1);
	}

	/// <summary>
	/// Stored inverted: setting true writes disable_challenges = false.
	/// </summary>
	public bool AreChallengesEnabled
	{
		get
		{
			return !this.disable_challenges;
		}
		set
		{
			this.disable_challenges = !value;
		}
	}

	public void PostProcess()
	{
		// Strips every double-quote character, so "eu" with its quotes becomes eu. Null becomes an
		// empty string, so the field is never null after this.
		if (!string.IsNullOrEmpty(this.matchmaking_region))
		{
			this.matchmaking_region = this.matchmaking_region.Replace("\"", string.Empty);
		}
		else
		{
			this.matchmaking_region = string.Empty;
		}
	}

	/// <summary>
	/// Returns only the cached flag; SetFtueProgress refreshes it, and nothing is recomputed here.
	/// </summary>
	public bool IsFinishedFTUE()
	{
		return this.client__ftueComplete;
	}
}
