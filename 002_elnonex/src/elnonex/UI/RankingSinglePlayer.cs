/*
 * Drives one expandable ranking row built from a RankingSinglePlayerElements prefab. The
 * constructor captures the row's starting preferred height and background color, which
 * SetItemExpand and SetBackGroundColor restore later. SetValues binds the user id to the friend,
 * unfriend and view-profile buttons, fills the name, ordinal rank and total score, resets the
 * background and requests the profile picture. Expanding adds a fixed height, flips the arrow and
 * shows the extra buttons.
 */
namespace ELNONEX.UI
{
	using UnityEngine;

	public class RankingSinglePlayer
	{
		private long m_userId;
		private bool m_isExpand;
		private RankingSinglePlayerElements m_uiElements;
		private float m_templayoutHeight;
		private Color m_defaultBackgroundColor;
		/// <summary>
		/// Extra preferred height added while expanded; e.g. a base of 120 becomes 220.
		/// </summary>
		private int m_expandHeight = 100;

		public RankingSinglePlayer (RankingSinglePlayerElements elements)
		{
			m_uiElements = elements;
			// Captured once at construction, so a row must be wrapped before anything changes its
			// height or color, or that changed value becomes the baseline.
			m_templayoutHeight = m_uiElements.LayoutElement.preferredHeight;
			m_defaultBackgroundColor = m_uiElements.BackgroundImage.color;
		}

		public void DestoryElements ()
		{
			if (null != m_uiElements)
			{
				Object.Destroy(m_uiElements.gameObject);
			}
		}

		public void SetValues (long userID, string name, int rank, int totalScore  )
		{
			if (null == m_uiElements)
			{
				RiDebug.LogError ("Null Reference of ui elements");
				return;
			}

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

			button = m_uiElements.ViewProfileButton.GetComponent<RIButtonAction> ();
			if (null != button)
			{
				button.EventData = userID;
			}

			m_userId = userID;
			m_uiElements.PlayerNameText.text = name;
			m_uiElements.RankText.text = PositionToRank(rank);
			m_uiElements.TotalScoreText.text = totalScore.ToString("N0");
			// Always resets to the default color; a caller highlighting the local player must call
			// SetBackGroundColor(true) after SetValues.
			SetBackGroundColor (false);

			ELNONEX.Utils.Services.Get<ProfileImageService>().LoadFacebookProfileImageWithUserId(m_userId, OnProfileImageReady);

		}

		private void OnProfileImageReady (Texture2D texture)
		{
			if (null == texture || null == m_uiElements.ProfileImage )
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

		public void SetItemExpand (bool value)
		{
			if (null == m_uiElements)
			{
				RiDebug.LogError ("Null Reference of ui elements");
				return;
			}
			m_uiElements.LayoutElement.preferredHeight = value ? m_templayoutHeight + m_expandHeight : m_templayoutHeight;
			// The arrow is rotated 180 degrees about z while expanded and reset to zero rotation
			// when collapsed.
			m_uiElements.ExpandArrowTransform.localEulerAngles = value ? Vector3.forward*180 : Vector3.zero;
			m_uiElements.ExpandButtonsObject.SetActive(value);
			m_isExpand = value;
		}

		public bool CheckExpanded()
		{
			return m_isExpand;
		}

		public void ShowFriendButton (bool value)
		{
			m_uiElements.FriendRequestButton.gameObject.SetActive(value);
		}

		public void ShowUnFriendButton (bool value)
		{
			m_uiElements.UnFriendRequestButton.gameObject.SetActive(value);
		}

		public void SetFriendRequestButtonInterable (bool interactable)
		{
			m_uiElements.FriendRequestButton.interactable = interactable;
		}

		public void SetFriendRequestButtonText (int textId)
		{
			m_uiElements.FriendRequestText.text = LocalizationManager.Localize (textId);
		}

		public void SetBackGroundColor(bool isLocalPlayer)
		{
			m_uiElements.BackgroundImage.color = isLocalPlayer ? m_uiElements.LocalBackGroundColor : m_defaultBackgroundColor;
		}

		public long GetUserId()
		{
			return m_userId;
		}

		public string GetUserName()
		{
			return m_uiElements.PlayerNameText.text;
		}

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

		/// <summary>
		/// Converts a zero-based position to an English ordinal: -1 gives "??", 0 gives "1ST", 20
		/// gives "21ST", 10 gives "11TH" and 111 gives "112TH".
		/// </summary>
		private string PositionToRank(int p_position)
		{
			if (p_position < 0)
				return "??";
			
			string s = (p_position + 1).ToString();
			
			// The 11, 12 and 13 checks must come before the single-digit ones, otherwise "11"
			// would match EndsWith("1") and read "11ST".
			if (s.EndsWith("11"))
				return (s + "TH");
			if (s.EndsWith("12"))
				return (s + "TH");
			if (s.EndsWith("13"))
				return (s + "TH");
			if (s.EndsWith("1"))
				return (s + "ST");
			if (s.EndsWith("2"))
				return (s + "ND");
			if (s.EndsWith("3"))
				return (s + "RD");
			return (s + "TH");
		}
	}
}
