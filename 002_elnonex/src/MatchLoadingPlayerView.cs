using UnityEngine;
using ELNONEX.Utils;

/// <summary>
/// One player card of the match loading screen, shown on its MatchLoadingPlayerElements: name,
/// level, profile picture, tier and car images, and the highlight of the local player's card.
/// </summary>
public class MatchLoadingPlayerView
{
    private MatchLoadingPlayerElements m_elements;

    public MatchLoadingPlayerView(MatchLoadingPlayerElements elements)
    {
        m_elements = elements;
    }

    public void SetHighlightActive(bool active)
    {
        m_elements.highlight.SetActive(active);
    }

    /// <summary>
    /// Shows the player's picture once it has loaded; until then the picture stays hidden.
    /// </summary>
    public void SetPlayerProfile(long userId)
    {
        UnityEngine.UI.RawImage profileImage = m_elements.profileImageElements.ProfileImage;
        profileImage.texture = null;
        profileImage.gameObject.SetActive(false);

        Services.Get<ProfileImageService>().LoadFacebookProfileImageWithUserId(userId, (texture) =>
        {
            if (null != texture)
            {
                profileImage.texture = texture;
                profileImage.gameObject.SetActive(true);
            }
        });
    }

    public void SetNameText(string text)
    {
        m_elements.nameText.text = text;
    }

    public void SetLevelText(string text)
    {
        m_elements.levelText.text = text;
    }

    public void SetTierImage(Sprite sprite)
    {
        m_elements.tierImage.sprite = sprite;
    }

    public void SetCarImage(Sprite sprite)
    {
        m_elements.carImage.sprite = sprite;
    }
}
