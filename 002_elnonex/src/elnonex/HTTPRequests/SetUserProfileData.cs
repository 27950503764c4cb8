/*
 * Writes fields of the player's profile with a POST to profiles/me on the General backend. Send<T>
 * wraps any value in RequestData<T>, so the body holds it under data. When a callback is given, it
 * travels with the request inside UserData, and Callback or OnErrorHandled report true or false to
 * it. The nested classes at the end are the shapes passed as T; each holds one or more client__
 * fields, so one call sends the fields of the chosen class.
 */
using System;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.HTTPRequests
{
	public class SetUserProfileData
	{
		/// <summary>
		/// Receives true after a response with no handled error, and false from OnErrorHandled.
		/// </summary>
		public delegate void SetUserProfileDataCb(bool success);

		/// <summary>
		/// Carries the caller's delegate through the request as its userData object. Callback and
		/// OnErrorHandled cast userData back to this type.
		/// </summary>
		public class UserData
		{
			public SetUserProfileDataCb callback;
		}

        #region API Response Class
		[Serializable]
		class Result
		{
			public int code;
			public ErrorData data;

		}

		[Serializable]
		class ErrorData
		{
			public string name;
		}

		/// <summary>
		/// A generic wrapper whose single field, data, holds the profile fields being written. For
		/// example, RequestData&lt;ftueVersion&gt; carries one client__ftueVersion value.
		/// </summary>
		[Serializable]
		public class RequestData<T>
		{
			public T data;
		}
        	
		#endregion

		private static void Callback(int id, string data, object userData)
		{

			Result outData;
			// userData goes to HandleError together with OnErrorHandled, which casts it to
			// UserData so the error path can reach the caller's delegate.
			if (HttpRequestError.HandleError(id, data, out outData, new HttpRequestError.ErrorCallback(OnErrorHandled),userData))
			{
				return;
			}

			// userData is null when Send got no callback, so success then ends without any
			// notification.
			if (userData != null)
			{
				UserData ud = (UserData)userData;
				if(ud.callback != null)
				{
					ud.callback(true);
				}
			}
		}

		private static void OnErrorHandled(object userData)
		{
			// The log line is written each time OnErrorHandled runs, whether or not a callback was
			// given.
			RiDebug.LogErrorFormat("Failed to update profile field data!");
			if (userData != null)
			{
				UserData ud = (UserData)userData;
				if(ud.callback != null)
				{
					ud.callback(false);
				}
			}
		}

		public static int Send <T> (T data, SetUserProfileDataCb cb = null)
		{
			RequestData<T> sendData = new RequestData<T>
			{
				data = data,
			};

			// UserData is created only when cb is non-null, so a call without a callback passes
			// null as userData.
			UserData userData = null;

			if (cb != null)
			{
				userData = new UserData();
				userData.callback = cb;
			}
			
			// Returns the request id from SendPost. A call looks like Send(new ftueComplete {
			// client__ftueComplete = true }, ok => ...).
			return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.General, "profiles/me", sendData, Callback,false,userData);
		}

		//Client keys
		[Serializable] public class ftueComplete { public bool client__ftueComplete; }
		/// <summary>
		/// Each key class below is a shape for Send&lt;T&gt;. The whole instance is sent, so a
		/// class with several fields carries all of them in one call, not only the one being
		/// changed.
		/// </summary>
		[Serializable] public class ftueVersion { public int client__ftueVersion; }
		/// <summary>
		/// badgeSlots and the five BadgeAchievement classes each carry one field, so the slot count
		/// and each achievement can be written separately.
		/// </summary>
		[Serializable] public class badgeSlots { public int client__BadgeSlots; }
		[Serializable] public class BadgeAchievement1 { public string client__BadgeAchievement1; }
		[Serializable] public class BadgeAchievement2 { public string client__BadgeAchievement2; }
		[Serializable] public class BadgeAchievement3 { public string client__BadgeAchievement3; }
		[Serializable] public class BadgeAchievement4 { public string client__BadgeAchievement4; }
		[Serializable] public class BadgeAchievement5 { public string client__BadgeAchievement5; }
		/// <summary>
		/// Both nextChangeNameDateTime and nextRefreshOfferItemDateTime are held as long values.
		/// </summary>
		[Serializable] public class nextChangeNameDateTime { public long client__nextChangeNameDateTime; }
		[Serializable] public class nextRefreshOfferItemDateTime { public long client__nextRefreshOfferItemDateTime; }
		[Serializable] public class purchaseStarterPackIap { public bool client__purchaseStarterPackIap; }
        [Serializable] public class lastArena { public string client__lastArenaName; }
        /// <summary>
        /// selectedCar sends the car id and the unit id together in one call.
        /// </summary>
        [Serializable] public class selectedCar { public int client__selectedCarId; public int client__selectedCarUnitId; }
        [Serializable] public class selectedBoostItem { public int client__selectedBoostItemId; }
        [Serializable] public class selectedTrail { public string client__selectedTrailSku; }
		[Serializable] public class selectedWheel { public string client__selectedWheelSku; }
        [Serializable] public class selectedTopper { public string client__selectedTopperSku; }
        [Serializable] public class selectedExplosion { public string client__selectedExplosionSku; }
        /// <summary>
        /// The four skill card slots start as string.Empty, so slots the caller leaves unset go out
        /// as empty strings rather than null.
        /// </summary>
        [Serializable] public class selectedSkillCards { public string client__selectedSkillCard1Sku  = string.Empty; public string client__selectedSkillCard2Sku= string.Empty; public string client__selectedSkillCard3Sku= string.Empty; public string client__selectedSkillCard4Sku= string.Empty; }
        /// <summary>
        /// updateTraining sends all seven flags at once, so a caller changing one of them must fill
        /// the others with their current values.
        /// </summary>
        [Serializable] public class updateTraining { public bool client__finishedGoalTraining; public bool client__finishedShootingTraining; public bool client__startedTraining; public bool client__seenTrainingMask; public bool client__canShowRateMe; public bool client__seenAchieventFTUE; public bool client__tournamentUnlock;}
		[Serializable] public class updateChallenge { public bool client__seenChallengesInactiveMsg; public bool client__seenChallengesActiveMsg; public bool client__seenFtueChallengeInfo; }
		[Serializable] public class updateBestScores { public int client__bestHitBallTime; public int client__bestHitBallTimeWithBrake; public int client__bestHitBallTimeWithBoost; public int client__bestHitBallTimeWithJump; public int client__bestGoalieScore; public int client__bestShootingScore; }
		[Serializable] public class badConnection { public int client__timesSeenConnectionBadWarning; }
		/// <summary>
		/// settings nests the whole GameSettingsService.DataObject together with the joystick type
		/// string.
		/// </summary>
		[Serializable] public class settings { public GameSettingsService.DataObject client__gameSettings; public string client__joystickType;}
		/// <summary>
		/// stats sends seventeen fields in one call: fourteen ints, one bool, and two strings,
		/// client__timesPracticed and client__nextPracticeTime.
		/// </summary>
		[Serializable] public class stats {
			public string client__timesPracticed;
			public string client__nextPracticeTime;
			public int client__careerWins;
			public int client__winStreak;
			public int client__maxWonStreak;
			public int client__wonCarCount;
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
            public bool client__seenAchievementCmopleteUI;
		}
		[Serializable] public class fbAutoLogin { public string client__autoLoginFB; }
		[Serializable] public class garageSlots { public int client__garageExtraSlots; }
		/// <summary>
		/// mutedUsers sends the full array of muted user ids rather than a single id to add or
		/// remove.
		/// </summary>
		[Serializable] public class mutedUsers { public long[] client__mutedUserIds; }
		[Serializable] public class ExtraSlotCarUIDs { public string client__ExtraSlotCarUIDs; }
		[Serializable] public class challenge { public string client__matchKey; }
		[Serializable] public class Country { public string client__Country;}
		/// <summary>
		/// analytics sends its three first-run flags together.
		/// </summary>
		[Serializable] public class analytics { 
			public bool client__analyticsFirstLoad;
			public bool client__analyticsFirstRun;
			public bool client__analyticsFtue1;
		}
		[Serializable] public class MiniFTUE_T1 { public bool client__hasPlayMiniT1;}
		[Serializable] public class MiniFTUE_T3 { public bool client__hasPlayMiniT3;}
		[Serializable] public class LatestChestTimestamp { public long client__latestChestTimestamp;}
		/// <summary>
		/// client__lastCheckinCount is explicitly initialized to 0, while client__lastCheckinMonth
		/// relies on the int default.
		/// </summary>
		[Serializable] public class LastCheckinData { public long client__lastCheckinCount = 0; public int client__lastCheckinMonth; }
	}
}
