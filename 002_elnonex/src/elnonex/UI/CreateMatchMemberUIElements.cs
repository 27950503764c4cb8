/*
 * Shows one member slot of a created match: profile image, name, ready and host markers, and
 * remove and change team buttons. Init uses the user id to decide whether the slot is filled. It
 * sets the name either at once or when a profile request calls back. The other methods each set
 * one button or field and don't depend on each other.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;
using ELNONEX.HTTPRequests;
using TMPro;

namespace ELNONEX.UI
{
	public class CreateMatchMemberUIElements : MonoBehaviour
	{
		[SerializeField]
		Image m_imageAdd;

		[SerializeField]
		ProfileImageElements m_profileImageElements;

		[SerializeField]
		Image m_imageReady;

		[SerializeField]
		Button m_buttonRemove;

		[SerializeField]
		Button m_buttonChangeTeam;

		[SerializeField]
		Image m_imageHost;

		[SerializeField]
		TextMeshProUGUI m_textPlayerName;

		long m_userId;

		public void Init(long userId, bool ready)
		{
			m_userId = userId;

			// The slot is filled when the id is positive or exactly -99 or -98; zero and other
			// negative ids count as empty. Those two negative ids get the name "AI" below.
			bool hasMember = m_userId > 0 || m_userId == -99 || m_userId == -98;

			if (hasMember)
			{
				SetProfileImage(m_userId);
				m_profileImageElements.gameObject.SetActive(true);

				if (m_textPlayerName != null)
				{
					m_textPlayerName.gameObject.SetActive(true);

					if (m_userId <= 0)
					{
						m_textPlayerName.text = "AI";
					}
					else
					{
						PlayerManager playerManager = Services.Get<PlayerManager>();

						// Other players' names arrive through a callback, so the text keeps its
						// previous value until the profile returns.
						if (playerManager.GetLocalPlayerUserID() == userId)
						{
							m_textPlayerName.text = playerManager.GetLocalPlayerName();
						}
						else
						{
							playerManager.GetProfile(userId, (GetProfile.ProfileDataRoot profile) =>
							{
								m_textPlayerName.text = profile.appDisplayName;
							});
						}
					}
				}
			}
			else
			{
				// These calls have no null checks, so m_imageHost and m_textPlayerName must be
				// assigned wherever a slot can be empty.
				m_profileImageElements.gameObject.SetActive(false);
				m_imageHost.gameObject.SetActive(false);
				m_textPlayerName.gameObject.SetActive(false);
				ShowButtonChangeTeam(false);
			}

			if (m_imageReady != null)
			{
				m_imageReady.gameObject.SetActive(ready);
			}

			// This runs after both branches, so even an empty slot shows the host image if its id
			// equals the owner id.
			if (m_imageHost != null)
			{
				bool isOwner = Services.Get<CreateMatchService>().GetMatchOwnerId() == userId;
				m_imageHost.gameObject.SetActive(isOwner);
			}
		}

		public void SetProfileImage(long userId)
		{
			Services.Get<ProfileImageService>().UpdateProfileImage(new ProfileImageView(m_profileImageElements), userId);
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
			if (m_buttonRemove == null)
			{
				return;
			}

			// The id is passed as the remove button's EventData; if the button has no
			// RIButtonAction, the call does nothing.
			RIButtonAction buttonAction = m_buttonRemove.GetComponent<RIButtonAction>();
			if (buttonAction != null)
			{
				buttonAction.EventData = userId;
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
}
