/*
 * Drives one leaderboard row built from a RankerPlayerElements prefab. SetValues fills the name,
 * rank, score or tier badge, stars and level, and binds the row's user id to its buttons. It then
 * asks services for the online status, the profile picture and the friendship state. The user id
 * stored by SetValues is what SetAddFriendButton, the status handler and the image lookup later
 * compare against, so SetValues must run before them. SetRankBackground separately picks bar and
 * top-three badge sprites from the rank, and OnUserStatusChanged refreshes the online and in-match
 * labels for events that match this row's id.
 */
using UnityEngine;

namespace ELNONEX.UI
{
	public class RankerPlayer
	{
		/// <summary>
		/// Set by SetValues and used as the key for friend checks, status events and the profile
		/// image lookup.
		/// </summary>
		private long m_userId;
		private RankerPlayerElements m_uiElements;
		private ELNONEX.Event.GameEventListener m_eventListener = null;
		private int m_tournamentTier = 0;
		private int m_tournamentStar = 0;

		public RankerPlayer (RankerPlayerElements elements)
		{
			m_uiElements = elements;
		}

		public int TournamentTier { get { return m_tournamentTier; } }
		public int TournamentStar { get { return m_tournamentStar; } }

		/// <summary>
		/// Destroys the whole row GameObject, not just the elements component; does nothing if no
		/// elements were given.
		/// </summary>
		public void DestoryElements ()
		{
			if (null != m_uiElements)
			{
				Object.Destroy(m_uiElements.gameObject);
			}
		}
		
		/// <summary>
		/// Rank is zero-based: rank 0 displays "1", and a negative rank displays localized text
		/// 1054 instead of a number; a value of zero or less shows the same text. The friend and
		/// unfriend buttons must be assigned, while the head icon button is optional.
		/// </summary>
		public void SetValues (long userID, string name, int rank, int value, int level, int tier, int star )
		{
			if (null == m_uiElements)
			{
				RiDebug.LogError ("Null Reference of ui elements");
				return;
			}

			// Each button carries the user id as event data so its click handler knows which
			// player the row shows.
			RIButtonAction button = m_uiElements.FriendRequestButton.GetComponent<RIButtonAction> ();
			if (null != button)
			{
				button.EventData = userID;
			}
			
			button = m_uiElements.UnFriendRequestButton.GetComponent<RIButtonAction> ();
			if (null != button)
			{
				button.EventData = userID;
			}
			if (null != m_uiElements.HeadIconButton)
			{
				button = m_uiElements.HeadIconButton.GetComponent<RIButtonAction> ();
				if (null != button)
				{
					button.EventData = userID;
				}
			}
			
			// Stored before the friend button and profile image calls below, which read m_userId
			// rather than the parameter.
			m_userId = userID;
			m_uiElements.PlayerNameText.text = name;
			if( rank < 0 )
			{
				m_uiElements.RankText.text = LocalizationManager.Localize(1054);
			}
			else
			{
				m_uiElements.RankText.text = (rank + 1).ToString ("N0");
			}
			if( value <= 0 )
			{
				m_uiElements.ValueText.text = LocalizationManager.Localize(1054);
			}
			else
			{
				m_uiElements.ValueText.text = value.ToString ("N0");
			}
			// The two conditions are exact complements, so the row shows either the tier badge or
			// the numeric value, never both; e.g. tier 2 at rank 5 shows the badge, while tier 0
			// or rank -1 shows the value.
			m_uiElements.TierObject.SetActive(tier!=0 && rank >= 0);
			m_uiElements.ValueText.gameObject.SetActive(tier==0 || rank < 0);
			LoadTierImage(tier);
			m_tournamentTier = tier;

			m_uiElements.StarText.text = star.ToString();
			m_tournamentStar = star;

			// A level of 0 leaves whatever level text the row already had.
			if( level != 0 )
			{
				m_uiElements.LevelText.text = LocalizationManager.LocalizeFormat(709, level.ToString ("N0"));
			}
			SetOnlineCheckMark(ELNONEX.Utils.Services.Get<ELNONEX.Service.OnlineStatusChecker>().GetUserStatus(userID));

			// The picture is delivered to OnProfileImageReady, which shows it, or clears and hides
			// the image when none is returned.
			ELNONEX.Utils.Services.Get<ProfileImageService>().LoadFacebookProfileImageWithUserId(m_userId, OnProfileImageReady);
			SetAddFriendButton();
		}

		public void SetLevel(int level)
		{
			m_uiElements.LevelText.text = LocalizationManager.LocalizeFormat(709, level.ToString ("N0"));
		}

		/// <summary>
		/// The local player's own row never offers a friend button; for others the button shows
		/// only when they are not already friends, and it is disabled with text 184 once a request
		/// has been sent.
		/// </summary>
		public void SetAddFriendButton()
		{
			if (m_userId != ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer(false).UserId)
			{
				bool isFriend = ELNONEX.Utils.Services.Get<FriendsService>().IsFriend(m_userId);
				ShowFriendButton(!isFriend);
				
				bool hasSentRequest = ELNONEX.Utils.Services.Get<FriendsService>().HasSentRequest(m_userId);
				SetFriendRequestButtonInterable(!hasSentRequest);
				// Reads the flag just set, so the label changes only when the button ended up
				// non-interactable; an interactable button keeps its current label.
				if(m_uiElements.FriendRequestButton.interactable == false)
				{
					SetFriendRequestButtonText(184);
				}
			}
			else
			{
				ShowFriendButton(false);
			}
		}
		
		public void ShowFriendButton (bool value)
		{
			m_uiElements.FriendRequestButton.gameObject.SetActive(value);
		}
		
		public void SetFriendRequestButtonInterable (bool interactable)
		{
			m_uiElements.FriendRequestButton.interactable = interactable;
		}
		
		public bool GetFriendRequestButtonInterable ()
		{
			return m_uiElements.FriendRequestButton.interactable;
		}
		
		public void SetFriendRequestButtonText (int textId)
		{
			m_uiElements.FriendRequestText.text = LocalizationManager.Localize (textId);
		}

		/// <summary>
		/// Takes the zero-based rank and passes it one-based to the loaders: rank 0 becomes 1,
		/// which selects the first-place bar and the "no1" badges, while rank 3 becomes 4 and hides
		/// both badges.
		/// </summary>
		public void SetRankBackground(int rank)
		{
			LoadBackGroundImage(rank+1);
			LoadRankBackGroundImage(rank+1);
			LoadRankBackGroundImageText(rank+1);
		}

		/// <summary>
		/// Reads the row's local y, relative to its parent transform, not a world or screen
		/// position.
		/// </summary>
		public float GetPosY()
		{
			float posY = 0.0f;
			posY = m_uiElements.transform.localPosition.y;
			return posY;
		}

		public long GetUserId()
		{
			return m_userId;
		}

		public string GetUserName()
		{
			return m_uiElements.PlayerNameText.text;
		}

		public string GetUserValue()
		{
			return m_uiElements.ValueText.text;
		}
		
		/// <summary>
		/// Targets the RIButtonAction on the row root itself, separate from the per-button actions
		/// bound in SetValues.
		/// </summary>
		public void SetButtionActionEventData(object data)
		{
			if (null != m_uiElements)
			{
				RIButtonAction action = m_uiElements.GetComponent<RIButtonAction>();
				if (null != action)
				{
					action.EventData = data;
				}
			}
		}

		public void HideRankerImageBackground()
		{
			m_uiElements.RankTextBackgroundImage.gameObject.SetActive(false);
			m_uiElements.RankBackgroundImage.gameObject.SetActive(false);
		}

		public void SetName(string name)
		{
			m_uiElements.PlayerNameText.text = name;
		}

		/// <summary>
		/// A null texture clears and hides the picture so no earlier texture stays visible; if the
		/// row has no ProfileImage, nothing changes.
		/// </summary>
		private void OnProfileImageReady (Texture2D texture)
		{
			if (texture == null || m_uiElements.ProfileImage ==null)
			{
				if (null != m_uiElements.ProfileImage )
				{
					m_uiElements.ProfileImage.texture = null;
					m_uiElements.ProfileImage.gameObject.SetActive(false);
				}
				return;
			}
			m_uiElements.ProfileImage.texture = texture;
			m_uiElements.ProfileImage.gameObject.SetActive(true);
		}

		private void LoadTierImage( int tier )
		{
			ELNONEX.Utils.Services.Get<TournamentService>().SetTierImg(tier, m_uiElements.TierImage, 0.6f, true);
		}

		/// <summary>
		/// Only first place (one-based 1) gets its own bar background; every other rank uses the
		/// common one.
		/// </summary>
		private void LoadBackGroundImage( int rank )
		{
			string imageName = rank == 1? "leaderboard_bar_bg_no1":"leaderboard_bar_bg";
			ELNONEX.Utils.Services.Get<ResourceManager>().LoadSprite(imageName,"RankingsAtlas",m_uiElements.BackgroundImage,"ui_rankings",false);
		}

		private void LoadRankBackGroundImage( int rank )
		{
			// Hidden first so ranks outside 1..3 end up with no badge even if an earlier call
			// showed one; rank 2 loads "leaderboard_bar_no2".
			m_uiElements.RankBackgroundImage.gameObject.SetActive(false);

			if( rank > 3 || rank <= 0 )
				return ;
			
			string imageName = string.Format("leaderboard_bar_no{0}",rank);
			ELNONEX.Utils.Services.Get<ResourceManager>().LoadSprite(imageName,"RankingsAtlas",m_uiElements.RankBackgroundImage,"ui_rankings",false);
			m_uiElements.RankBackgroundImage.gameObject.SetActive(true);
		}

		private void LoadRankBackGroundImageText( int rank )
		{
			// Same 1..3 rule as the bar badge, applied to the light behind the rank text.
			m_uiElements.RankTextBackgroundImage.gameObject.SetActive(false);
			
			if( rank > 3 || rank <= 0 )
				return ;
			
			string imageName = string.Format("leaderboard_light_no{0}",rank);
			ELNONEX.Utils.Services.Get<ResourceManager>().LoadSprite(imageName,"RankingsAtlas",m_uiElements.RankTextBackgroundImage,"ui_rankings",false);
			m_uiElements.RankTextBackgroundImage.gameObject.SetActive(true);
		}

		#region server status

		private ELNONEX.Event.EventResult OnUserStatusChanged(object evtData)
		{
			// The payload is cast directly, so any other event type throws InvalidCastException;
			// events for other users return before touching the row.
			GameEventTypes.UserStatusChanged eventData = (GameEventTypes.UserStatusChanged)evtData;
			if (eventData.userId != m_userId)
			{
				return null;
			}

			UpdateUserStatus(eventData.status, eventData.canBeChallenged);
			return null;
		}

		private void UpdateUserStatus(ELNONEX.Service.OnlineStatusChecker.UserStatus status, bool canBeChallenged)
		{
			SetOnlineCheckMark(status);
		}

		/// <summary>
		/// Online text hides for Offline and InMatch; the in-match text is never shown on the local
		/// player's row.
		/// </summary>
		private void SetOnlineCheckMark(ELNONEX.Service.OnlineStatusChecker.UserStatus status)
		{
			// ステータス表示
			if (m_uiElements.OnlineTextObject != null)
				m_uiElements.OnlineTextObject.SetActive(status != ELNONEX.Service.OnlineStatusChecker.UserStatus.Offline && status != ELNONEX.Service.OnlineStatusChecker.UserStatus.InMatch);
			// Both labels are optional and are left untouched when not assigned.
			if (m_uiElements.InMatchTextObject != null)
			{
				if (m_userId != ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayerUserID())
				{
					m_uiElements.InMatchTextObject.SetActive(status == ELNONEX.Service.OnlineStatusChecker.UserStatus.InMatch);
				}
				else
				{
					m_uiElements.InMatchTextObject.SetActive(false);
				}
			}
		}

		#endregion
	}
}
