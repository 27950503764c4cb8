/*
 * Shows one friend or blocked user as a list row: name, level, profile image, online status badge,
 * tier, chat notification badge and, for block lists, an unblock button. Awake subscribes to
 * status and chat events. Initial then fills the row from FriendListData and starts profile and
 * ranked data requests, whose replies fill in the rest of the row later. srcData is shared with
 * the owning page, which reads userId and appDisplayName to filter and sort rows. OnDestroy tears
 * down the listener.
 */
namespace ELNONEX.UI
{
	using ELNONEX.Event;
	using ELNONEX.HTTPRequests;
	using ELNONEX.Service;
	using System.Collections;
	using UnityEngine;
	using UnityEngine.UI;

	public class FriendUnit : MonoBehaviour
	{
		[SerializeField]
		private ProfileImageView m_profileImageView;

		[SerializeField]
		private RIButtonAction m_bgButton;

		[SerializeField]
		private Text m_friendName;

		[SerializeField]
		private Text m_inMatchCheck;

		[SerializeField]
		private Image m_inMatchBG;
		public GetFriends.FriendListData srcData;
		public RectTransform root;
		public RectTransform panel;

		[SerializeField]
		private Text m_level;

		[SerializeField]
		private GameObject m_Unblock;

		[SerializeField]
		private GameObject m_Notification;

		[SerializeField]
		private Toggle m_ClickToggle;

		GameObject tempWindow;

		private OnlineStatusChecker.UserStatus m_currentStatus;

		EventListener m_eventListener;

		[Header("Tier")]
		[SerializeField]
		private Image m_imageTier;

		[SerializeField]
		private Text m_textStarNum;

		public OnlineStatusChecker.UserStatus GetStatus()
		{
			return m_currentStatus;
		}

		public long GetFriendId()
		{
			// Returns 0 when the row has not been initialised.
			if (srcData != null)
			{
				return srcData.user.userId;
			}

			return 0;
		}

		private void Awake()
		{
			if (m_eventListener == null)
			{
				// The listener is created in Awake so it exists before Initial, which can call
				// UpdateRegion and add PROFILE_GET to it.
				m_eventListener = new GameEventListener();
			}

			m_eventListener.ListenForEvent(EGameEvents.USER_STATUS_CHANGED, OnUserStatusChanged);
			m_eventListener.ListenForEvent(EGameEvents.FRIENDS_STATE_CHANGED, SetNotification);
		}

		public void Initial(GetFriends.FriendListData data, bool isBlockList = false)
		{
			srcData = data;

			// A null display name hides the label until GetUserProfiles arrives and fills it in.
			if (srcData.user.appDisplayName != null)
			{
				m_friendName.text = srcData.user.appDisplayName;
			}
			else
			{
				m_friendName.gameObject.SetActive(false);
			}

			LoadProfileImage();

			// The ranked data reply arrives in SetRankedData, which updates the tier image and
			// star count only when a tier string exists.
			Utils.Services.Get<PlayerManager>().GetPlayerRankedData(srcData.user.userId, SetRankedData);
			UpdateRegion();

			SetOnlineCheckMark(Utils.Services.Get<OnlineStatusChecker>().GetUserStatus(srcData.user.userId));
			// The level label stays hidden until the profile reply arrives.
			m_level.gameObject.SetActive(false);

			//if blacklist
			m_Unblock.SetActive(isBlockList);
			if (isBlockList)
			{
				// The userId is stored boxed as a long; the blocked page's UNBLOCK_CLICKED handler
				// unmutes only when it receives a long.
				m_Unblock.GetComponent<RIButtonAction>().EventData = data.user.userId;
			}
			if (m_profileImageView != null)
			{
				// The profile image button carries both the user id and this row's transform, so
				// whoever receives its event knows which row was tapped.
				Hashtable data2 = new Hashtable()
				{
					{"userID",data.user.userId},
					{"transform", this.transform},
				};
				m_profileImageView.GetComponent<RIButtonAction>().EventData = data2;
			}

			if (m_bgButton != null)
			{
				m_bgButton.EventData = data.user.userId;
			}

			m_Notification.SetActive(Utils.Services.Get<ChatManager>().HavePrivateChatNotificon(srcData.user.userId));

			Utils.Services.Get<PlayerManager>().GetProfile(srcData.user.userId, (data2) => { GetUserProfiles(data2); });
		}

		private void GetUserProfiles(GetProfile.ProfileDataRoot data)
		{
			// A reply for any other user id is ignored, so a reused row is not overwritten with a
			// previous user's profile.
			if (data.userId.Equals(srcData.user.userId))
			{
				m_level.gameObject.SetActive(true);
				m_level.text = LocalizationManager.Localize(220) + ": " + (data.data.level);

				m_friendName.gameObject.SetActive(true);
				m_friendName.text = data.appDisplayName;
				// The fetched name is written back into srcData, so the owning page's name filter
				// can now match this row.
				srcData.user.appDisplayName = data.appDisplayName;
			}
		}

		private EventResult OnUserStatusChanged(object evtData)
		{
			GameEventTypes.UserStatusChanged status = (GameEventTypes.UserStatusChanged)evtData;

			// The event goes to every row, so each row reacts only when the id matches its own
			// user.
			if (status.userId == srcData.user.userId)
			{
				SetOnlineCheckMark(status.status);
			}

			return null;
		}

		public void OnDestroy()
		{
			if (m_eventListener != null)
			{
				m_eventListener.Destroy();
				m_eventListener = null;
			}
		}

		private void LoadProfileImage()
		{
			Utils.Services.Get<ProfileImageService>().UpdateProfileImage(m_profileImageView, srcData.user.userId);
		}

		public float GetHeight()
		{
			return panel.sizeDelta.y;
		}

		public void UpdateRank()
		{
		}

		private void SetOnlineCheckMark(OnlineStatusChecker.UserStatus status)
		{
			// With no status label, the status is not stored either, so GetStatus keeps its
			// previous value.
			if (m_inMatchCheck != null)
			{
				m_currentStatus = status;

				string resName = string.Empty;

				// InMatch, Online and Offline each pick their own localized text and frame sprite,
				// which is loaded from the common atlas.
				if (status == OnlineStatusChecker.UserStatus.InMatch)
				{
					m_inMatchCheck.text = LocalizationManager.Localize(1087);
					resName = "Common__Frame_Ingame";
				}
				else if (status == OnlineStatusChecker.UserStatus.Online)
				{
					m_inMatchCheck.text = LocalizationManager.Localize(370);
					resName = "Common__Frame_Online";
				}
				else if (status == OnlineStatusChecker.UserStatus.Offline)
				{
					m_inMatchCheck.text = LocalizationManager.Localize(1088);

					resName = "Common__Frame_Offgame";
				}

				Utils.Services.Get<ResourceManager>().LoadSprite(resName, "CommonUINewAtlas_1", m_inMatchBG, "atlas_common", false);
			}
		}

		private void UpdateRegion()
		{
			if (srcData == null || srcData.user == null)
			{
				return;
			}

			GetProfile.ProfileDataRoot profile = Utils.Services.Get<PlayerManager>().GetProfile(srcData.user.userId);

			// A profile already in the cache needs no request; otherwise the row listens for
			// PROFILE_GET and asks PlayerManager to fetch or update it.
			if (profile == null)
			{
				if (m_eventListener == null)
				{
					m_eventListener = new GameEventListener();
				}

				// The check stops a second call from registering a duplicate handler.
				if (!m_eventListener.isListeningForEvent(EGameEvents.PROFILE_GET))
				{
					m_eventListener.ListenForEvent(EGameEvents.PROFILE_GET, OnGotProfile);
				}
				Utils.Services.Get<PlayerManager>().GetOrUpdateProfile(srcData.user.userId);
			}
		}

		private EventResult OnGotProfile(object evtData)
		{
			if (evtData == null)
			{
				return null;
			}

			if (srcData == null || srcData.user == null)
			{
				return null;
			}

			GetProfile.ProfileDataRoot data = (GetProfile.ProfileDataRoot)evtData;

			// Once this user's profile event arrives, the row stops listening; profiles for other
			// users leave the listener in place.
			if (data != null && data.userId == srcData.user.userId)
			{
				if (m_eventListener != null)
				{
					m_eventListener.StopListeningForEvent(EGameEvents.PROFILE_GET);
				}
			}

			return null;
		}

		private EventResult SetNotification(object eventData)
		{
			// The payload is expected to be a numeric string; long.Parse throws on anything else.
			long playerId = long.Parse((string)eventData);

			// The chat event goes to every row; only the row for that player shows the badge, and
			// muted players never do.
			if (!srcData.user.userId.Equals(playerId))
			{
				return null;
			}

			if (Utils.Services.Get<ChatManager>().IsMutedUser(playerId))
			{
				return null;
			}

			m_Notification.SetActive(true);

			return null;

		}
		public void CheckNotification(long playerId)
		{
			// Clears the stored chat notification as well as the badge, and marks this row's
			// toggle as selected.
			Utils.Services.Get<ChatManager>().RemovePrivateChatNotificon(playerId);
			m_Notification.SetActive(false);
			m_ClickToggle.isOn = true;
		}

		public void ClearToggle()
		{
			m_ClickToggle.isOn = false;
		}


		private void SetRankedData(GetRankedDataRequest.RankedPlayerItem tempRankedData)
		{
			if (tempRankedData != null && !string.IsNullOrEmpty(tempRankedData.tier))
			{

				int playTierNum = Utils.Services.Get<TournamentService>().GetTierNumByServerFormat(tempRankedData.tier);

				LoadTierImage(playTierNum);
				SetStarNumber(tempRankedData.won);
			}
		}

		private void LoadTierImage(int tier)
		{
			Utils.Services.Get<TournamentService>().SetTierImg(tier, m_imageTier,0.6f,true);
		}

		private void SetStarNumber(int number)
		{
			m_textStarNum.text = number.ToString();
		}
	}

}
