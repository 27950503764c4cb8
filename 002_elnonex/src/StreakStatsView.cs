/*
 * Holds the widgets of one player's row in a stats list and exposes setters a caller uses to fill
 * it. The setters cover team color, name, score, goal, assist, save and shot texts, profile image,
 * tier, stars, MVP badges and a friend request button. The highlight follows whichever team
 * background is active, so SetTeamBackground has to run before SetHighlightBackgroundActive.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX;
using ELNONEX.Utils;

public class StreakStatsView : MonoBehaviour
{
    [SerializeField] GameObject m_root;
    [SerializeField] GameObject m_templateRoot;

    [SerializeField] GameObject m_blueBackground;
    [SerializeField] GameObject m_redBackground;
    [SerializeField] GameObject m_blueHighlightBackground;
    [SerializeField] GameObject m_redHighlightBackground;
    [SerializeField] ProfileImageView m_profileImageView;
    [SerializeField] Text m_nameText;
    [SerializeField] Image m_tierImage;
    [SerializeField] Text m_starNumberText;
    [SerializeField] Text m_scoreText;
    [SerializeField] Text m_goalText;
    [SerializeField] Text m_assistText;
    [SerializeField] Text m_saveText;
    [SerializeField] Text m_shotText;
    [SerializeField] RIButtonAction m_friendRequestButton;

    [SerializeField] GameObject m_winMVP;
    [SerializeField] GameObject m_loseMVP;

    /// <summary>
    /// Toggles only the highlight that matches the active team background; if neither background is
    /// active, nothing changes.
    /// </summary>
    public void SetHighlightBackgroundActive(bool active)
    {
        if (m_blueBackground.activeSelf)
        {
            m_blueHighlightBackground.SetActive(active);
        }
        else if (m_redBackground.activeSelf)
        {
            m_redHighlightBackground.SetActive(active);
        }
    }

    public void SetProfileImage(long userId)
    {
        // The profile image for this user id is loaded into the view through ProfileImageService.
        Services.Get<ProfileImageService>().UpdateProfileImage(m_profileImageView, userId);
    }

    public void SetTeamBackground(bool isBlue)
    {
        // Exactly one of the blue and red backgrounds ends up active.
        m_blueBackground.SetActive(isBlue);
        m_redBackground.SetActive(!isBlue);
    }

    public void SetNameText(string text)
    {
        m_nameText.text = text;
    }

    public void SetScoreText(string text)
    {
        m_scoreText.text = text;
    }

    public void SetGoalText(string text)
    {
        m_goalText.text = text;
    }

    public void SetAssistText(string text)
    {
        m_assistText.text = text;
    }

    public void SetSaveText(string text)
    {
        m_saveText.text = text;
    }

    public void SetShotText(string text)
    {
        m_shotText.text = text;
    }

    public void SetFriendRequestButtonInteractable(bool enable)
    {
        // Acts on the Button component on the friend request button's object.
        m_friendRequestButton.GetComponent<Button>().interactable = enable;
    }

    public void SetFriendRequestButtonActive(bool active)
    {
        m_friendRequestButton.gameObject.SetActive(active);
    }

    public void SetRIButtonActionID(int id)
    {
        // Stores the id on the friend request button as its EventData.
        m_friendRequestButton.EventData = id;
    }

    public void LoadTierImage(int tier)
    {
        // The tier image, star text and MVP badges are optional; each of their setters does
        // nothing when its reference is unassigned.
        if (null != m_tierImage)
        {
            Services.Get<TournamentService>().SetTierImg(tier, m_tierImage, 0.3f, true);
        }
    }

    public void SetTierActive(bool active)
    {
        if (null != m_tierImage)
        {
            m_tierImage.gameObject.SetActive(active);
        }
    }

    public void SetStarNumber(int number)
    {
        if (null != m_starNumberText)
        {
            m_starNumberText.text = number.ToString();
        }
    }

    public void SetWinMVP(bool active)
    {
        if (null != m_winMVP)
        {
            m_winMVP.SetActive(active);
        }
    }

    public void SetLoseMVP(bool active)
    {
        if (null != m_loseMVP)
        {
            m_loseMVP.SetActive(active);
        }
    }
}
