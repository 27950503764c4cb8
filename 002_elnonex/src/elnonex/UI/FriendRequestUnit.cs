/*
 * Shows one incoming friend request as a row with the sender's profile image, name, level and
 * ranked tier, and sends the player's accept or decline answer to the server. The owner calls
 * Initial first so that m_userId is set, then SetProfile and SetRankedData fill in the row. Each
 * button plays a sound and either answers at once or, when a ScBtnEffect is assigned, answers from
 * the effect's callback. Accepting also records an analytics event and asks the notification list
 * to drop this request.
 */
namespace ELNONEX.UI
{
	using ELNONEX.Event;
	using ELNONEX.HTTPRequests;
	using ELNONEX.Service;
	using UnityEngine;
	using UnityEngine.UI;

	public class FriendRequestUnit : MonoBehaviour
	{
		[SerializeField]
		private ProfileImageView m_profileImageView;

		[SerializeField]
		private Text m_requestName;

		[SerializeField]
		private Text m_requestLevel;

		[SerializeField]
		private GameObject m_yesButton;

		[SerializeField]
		private GameObject m_noButton;

		[SerializeField]
		private ScBtnEffect m_yesBtnEffect;

		[SerializeField]
		private ScBtnEffect m_noBtnEffect;

		long m_userId;

		EventListener m_eventListener;

		private OnlineStatusChecker.UserStatus m_currentStatus;

		
		[Header("Tier")]
		[SerializeField]
		private Image m_imageTier;

		[SerializeField]
		private Text m_textStarNum;

		public long GetUserId()
		{
			return m_userId;
		}

		private void OnEnable()
		{
			// Every time the row is enabled, it broadcasts FRIEND_SHOW_TEXTSTATU with show =
			// false.
			Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.FRIEND_SHOW_TEXTSTATU, new GameEventTypes.FriendShowTextStatus { show = false });
		}


		public void Initial(long userId, string name)
		{
			Utils.Services.Get<ProfileImageService>().UpdateProfileImage(m_profileImageView, userId);

			m_userId = userId;
			m_requestName.text = name;

			// Calling Initial again on a reused row destroys the old listener before it creates a
			// fresh one, so only one listener exists at a time.
			if (m_eventListener != null)
			{
				m_eventListener.Destroy();
			}

			m_eventListener = new EventListener();
		}

		public void SetProfile(int level)
		{
			// The label is the localized text for key 220 with the level appended, e.g. level 12
			// gives "<text>: 12".
			m_requestLevel.text = LocalizationManager.Localize(220) + ": " + level;
		}

		public void OnYesBtnClicked()
		{
			SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);

			// With no effect assigned, the answer, the analytics event and the notification
			// removal all run right away.
			if (null == m_yesBtnEffect)
			{
				RespondToFriendRequest.Send(m_userId, true);

				Utils.Services.Get<CountlyService>().SendFriendAccepted();

				Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.FRIEND_DELETE_FROM_NOTIFICATION, m_userId, false);
			}
			else
			{
				// While the effect is still playing, further taps are ignored, so the callback is
				// not registered twice and the answer is not sent twice.
				if (!m_yesBtnEffect.m_IsShowing)
				{
					m_yesBtnEffect.RegisterCb(() =>
					{
						// These are the same three steps as the branch above; they run only when
						// the effect calls back.
						RespondToFriendRequest.Send(m_userId, true);

						Utils.Services.Get<CountlyService>().SendFriendAccepted();

						Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.FRIEND_DELETE_FROM_NOTIFICATION, m_userId, false);
					});
					m_yesBtnEffect.ShowEffect();
				}
			}
		}

		public void OnNoBtnClicked()
		{
			SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);

			// Declining follows the same effect pattern as accepting, but it sends only the
			// response, with no analytics event and no notification removal.
			if (null == m_noBtnEffect)
			{
				RespondToFriendRequest.Send(m_userId, false);
			}
			else
			{
				if (!m_noBtnEffect.m_IsShowing)
				{
					m_noBtnEffect.RegisterCb(() =>
					{
						RespondToFriendRequest.Send(m_userId, false);
					});
					m_noBtnEffect.ShowEffect();
				}
			}
		}

		public OnlineStatusChecker.UserStatus GetStatus()
		{
			return m_currentStatus;
		}

		public void OnDestroy()
		{
			if (m_eventListener != null)
			{
				m_eventListener.Destroy();
				m_eventListener = null;
			}
		}

		public void SetRankedData(GetRankedDataRequest.RankedPlayerItem tempRankedData)
		{
			// A null item or an empty tier string leaves the tier image and star count unchanged.
			if (tempRankedData != null && !string.IsNullOrEmpty(tempRankedData.tier))
			{

				int playTierNum = Utils.Services.Get<TournamentService>().GetTierNumByServerFormat(tempRankedData.tier);

				LoadTierImage(playTierNum);
				SetStarNumber(tempRankedData.won);
			}
		}
		private void LoadTierImage(int tier)
		{
			Utils.Services.Get<TournamentService>().SetTierImg(tier, m_imageTier,0.6f, true);
		}

		private void SetStarNumber(int number)
		{
			m_textStarNum.text = number.ToString();
		}
	}
}
