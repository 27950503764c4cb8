/*
 * Controls the end card: it toggles the logo and the panel, sets the player's name, and loads a
 * profile picture by user id.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;

public class EndCardView : MonoBehaviour
{
    [SerializeField]
    private GameObject m_logoGameObject;
    [SerializeField]
    private GameObject m_endCardPanel;
    [SerializeField]
    private Text m_playerNameText;
    [SerializeField]
    private ProfileImageView m_profileImageView;

    public void SetLogoActive(bool active)
    {
		m_logoGameObject.SetActive(active);
    }

    public void SetPanelActive(bool active)
    {
		m_endCardPanel.SetActive(active);
    }

	public void SetPlayerNameText(string text)
	{
		m_playerNameText.text = text;
	}

    public void SetPlayerProfile(long userId)
    {
        // Looks ProfileImageService up through Services on every call and hands it the image view
        // to fill for userId.
        ELNONEX.Utils.Services.Get<ProfileImageService>().UpdateProfileImage(m_profileImageView, userId);
    }
}
