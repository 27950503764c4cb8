/*
 * Shows one member slot in a match-creation screen. Init keeps the user id and then picks a layout
 * from it. A positive id gets a player name and icon, and -99 or -98 get the "AI" label and bot
 * icon. An empty slot is hidden in private matchmaking; otherwise it is laid out by team. Init
 * then sets the ready marker and the host marker, which compares the id with the match owner. The
 * remaining methods toggle, enable or configure the remove and change-team buttons, and each skips
 * a button that is not assigned.
 */
using ELNONEX;
using static ELNONEX.HTTPRequests.GetProfile;
using ELNONEX.Utils;
using ri.MainGame;
using UnityEngine;
using UnityEngine.UI;

public class CreateMatchMemberView : MonoBehaviour
{
	[SerializeField]
	private ProfileImageView m_profileImageView;

	[SerializeField]
	private Image m_profileImage;

	[SerializeField]
	private Image m_imageReady;

	[SerializeField]
	private Button m_buttonRemove;

	[SerializeField]
	private Button m_buttonChangeTeam;

	[SerializeField]
	private Image m_imageHost;

	[SerializeField]
	private Text m_textPlayerName;

	private long m_userId;

	public void Init(TeamType type, long userId, bool ready)
	{
		m_userId = userId;
		// The profile image starts hidden, so empty slots of any team other than Unknown keep it
		// hidden.
		m_profileImageView.gameObject.SetActive(value: false);
		if (m_userId > 0 || m_userId == -99 || m_userId == -98)
		{
			SetProfileImage(m_userId);
			m_profileImageView.gameObject.SetActive(value: true);
			if (m_textPlayerName != null)
			{
				m_textPlayerName.gameObject.SetActive(value: true);
				if (m_userId > 0)
				{
					if (Services.Get<PlayerManager>().GetLocalPlayerUserID() == userId)
					{
						m_textPlayerName.text = Services.Get<PlayerManager>().GetLocalPlayerName();
					}
					else
					{
						// Other players' names arrive through the profile callback, so the name
						// text stays as it was until the profile returns.
						Services.Get<PlayerManager>().GetProfile(userId, delegate(ProfileDataRoot profile)
						{
							m_textPlayerName.text = profile.appDisplayName;
						});
					}
					Services.Get<ResourceManager>().LoadSprite("Profile_Icon", "CommonUINewAtlas", m_profileImage, "atlas_common");
				}
				else
				{
					m_textPlayerName.text = "AI";
					Services.Get<ResourceManager>().LoadSprite("create_room_bot-profile", "CreateMatchAtlas", m_profileImage, "ui_creatematch");
				}
			}
		}
		else if (Services.Get<NetworkDataManager>().CurrentMatchMakingType == NetworkDataManager.MatchMakingType.PRIVATE)
		{
			m_profileImageView.gameObject.SetActive(value: false);
			m_textPlayerName.gameObject.SetActive(value: false);
			ShowButtonChangeTeam(show: false);
		}
		else
		{
			ShowButtonChangeTeam(show: false);
			m_textPlayerName.gameObject.SetActive(value: false);
			// For an empty slot, a Blue team hides the image. An Unknown team shows the
			// unknown-player sprite and hides the remove button.
			if (type == TeamType.Blue)
			{
				m_profileImageView.gameObject.SetActive(value: false);
			}
			else if (type == TeamType.Unknown)
			{
				m_profileImageView.gameObject.SetActive(value: true);
				Services.Get<ResourceManager>().LoadSprite("create_room_unknown", "CreateMatchAtlas", m_profileImage, "ui_creatematch");
				ShowButtonRemove(show: false);
			}
		}
		if (m_imageReady != null)
		{
			m_imageReady.gameObject.SetActive(ready);
		}
		if (m_imageHost != null)
		{
			m_imageHost.gameObject.SetActive(Services.Get<CreateMatchService>().GetMatchOwnerId() == userId);
		}
	}

	public void SetProfileImage(long userId)
	{
		Services.Get<ProfileImageService>().UpdateProfileImage(m_profileImageView, userId);
	}

	public long GetUserId()
	{
		return m_userId;
	}

	public void ShowButtonRemove(bool show)
	{
		if (m_buttonRemove != null)
		{
			m_buttonRemove.gameObject.SetActive(show);
		}
	}

	public void ShowButtonChangeTeam(bool show)
	{
		if (m_buttonChangeTeam != null)
		{
			m_buttonChangeTeam.gameObject.SetActive(show);
		}
	}

	public void SetButtonChangeTeamInteractable(bool interactable)
	{
		if (m_buttonChangeTeam != null)
		{
			m_buttonChangeTeam.interactable = interactable;
		}
	}

	public void SetButtonRemoveEventData(long userId)
	{
		if (m_buttonRemove != null)
		{
			RIButtonAction component = m_buttonRemove.GetComponent<RIButtonAction>();
			if (component != null)
			{
				// The remove button's action carries the member's user id as its event data.
				component.EventData = userId;
			}
		}
	}

	public void SetTextPlayerNameColor(Color color)
	{
		if (m_textPlayerName != null)
		{
			m_textPlayerName.color = color;
		}
	}
}
