/*
 * Shows one player slot in the join-match view: name, level text, and either a profile image or a
 * fixed bot or unknown sprite. SetValues stores the user id that JoinMatchItemView later reads
 * back to match slots to players.
 */
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

public class JoinMatchPlayer : MonoBehaviour
{
    public GameObject PlayerObject;
    [SerializeField]
    private ProfileImageView m_profileImageView;
    public  Image HeadImage;
    public Text PlayerNameText;
    public Text LevelText;

    /// <summary>
    /// Set only by SetValues. JoinMatchItemView treats a positive value as a real player.
    /// </summary>
    private long m_userId;

    public long GetUserId()
    {
        return m_userId;
    }

    public void SetValues(long userid, string name, int level)
    {
        m_userId = userid;
        PlayerNameText.text  = name;
        SetLevelText(level);
		// Runs for every id, including the 0 that waiting and AI slots pass in.
		Services.Get<ProfileImageService>().UpdateProfileImage(m_profileImageView, userid);
    }

    public void SetLevelText(int level)
    {
        // A negative level clears the text, which is how waiting and AI slots show no level.
        if (level >= 0)
        {
            LevelText.text = ELNONEX.LocalizationManager.LocalizeFormat(709, level.ToString("N0"));
        }
        else
        {
            LevelText.text = string.Empty;
        }
    }

    public void SetAIImage()
    {
        SetImage("JoinMatch_bot");
    }

    public void SetWaittingImage()
    {        
        SetImage("JoinMatch_unknown");
    }

    private void SetImage(string imageName)
    {
        // Loads the named sprite from the JoinMatchAtlas atlas into HeadImage.
        ELNONEX.Utils.Services.Get<ELNONEX.ResourceManager>().LoadSprite(imageName, "JoinMatchAtlas", HeadImage, "ui_joinmatchui", false);
    }
}
