/*
 * Fills a tag above a car with a team-coloured panel, a profile image, a name, a level and a
 * ranked tier icon. SetUerInfo picks the panel by team and first reads cached data from
 * PlayerManager. When the cache lacks the rank or the profile, it starts a request whose callback,
 * SetRankedData or SetPlayerProfile, fills the fields later. SetAiInfo fills AI players with a
 * fixed level and no lookups. SetCarNameSetting stores the targets, and Update copies the look
 * target's rotation and keeps the tag above the follow target.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;
using ri.MainGame;
using ELNONEX;
using ELNONEX.HTTPRequests;
using ELNONEX.UI;

public class CarNameTag : MonoBehaviour {

    [SerializeField]
    private GameObject m_panelBlue;
    [SerializeField]
    GameObject m_panelRed;

    [SerializeField]
    private ProfileImageView m_blueProfileImageView;
    [SerializeField]
    private ProfileImageView m_redProfileImageView;

    [SerializeField]
    private RiText m_textName;
    [SerializeField]
    private RiText m_textLevel;

    [SerializeField]
    Image m_imageTier;

    private Transform m_lookAtTarget;
    private Transform m_followTarget;
    private Transform m_rootTrans;
    /// <summary>
    /// Default height above the follow target; SetCarNameSetting overwrites it.
    /// </summary>
    private float m_playerNameHeightOffset = 0.55f;

    void Awake()
    {
        m_rootTrans = gameObject.transform;
    }

	void Start () 
    {
	
	}

    void Update()
    {
        if (m_lookAtTarget != null)
        {
            m_rootTrans.LookAt(m_rootTrans.position + m_lookAtTarget.rotation * Vector3.forward,
            m_lookAtTarget.rotation * Vector3.up);
        }

        if (m_followTarget != null)
        {
            m_rootTrans.position =
                new Vector3(m_followTarget.position.x - 0.1f, m_followTarget.position.y + m_playerNameHeightOffset, m_followTarget.position.z);
        }
    }

    /// <summary>
    /// Any team value other than Blue gets the red panel and the red profile image view.
    /// </summary>
    public void SetUerInfo(long userId, TeamType team)
    {
        if(team == TeamType.Blue)
        {
            m_panelBlue.SetActive(true);
            m_panelRed.SetActive(false);

            Services.Get<ProfileImageService>().UpdateProfileImage(m_blueProfileImageView, userId);
        }
        else
        {
            m_panelBlue.SetActive(false);
            m_panelRed.SetActive(true);

            Services.Get<ProfileImageService>().UpdateProfileImage(m_redProfileImageView, userId);
        }

        var rankData = Services.Get<PlayerManager>().GetPlayerRankedData(userId);

        // With cached rank data the tier image loads at once, and the tier object's active state
        // is left unchanged.
        if(rankData != null && !string.IsNullOrEmpty(rankData.tier))
        {
            int tierNum = Services.Get<TournamentService>().GetTierNumByServerFormat(rankData.tier);
            LoadTierImage(tierNum);
        }
        else
        {
            // The tier icon stays hidden until the request returns. SetRankedData then shows it
            // only for a non-zero tier.
            m_imageTier.gameObject.SetActive(false);
            RiDebug.LogErrorFormat("Player {0} RankData is null", userId);

            Services.Get<PlayerManager>().GetPlayerRankedData(userId, SetRankedData);
        }

        // The local player's name and level come from PlayerManager's local-player accessors, not
        // from a profile lookup.
        if(userId == Services.Get<PlayerManager>().GetLocalPlayerUserID())
        {
            
            m_textName.text = Services.Get<PlayerManager>().GetLocalPlayerName() ;
            m_textLevel.text = LocalizationManager.Localize("HUD_Level") + ": " + Services.Get<PlayerManager>().GetLocalPlayerLevel();
        }
        else
        {
            var profile = Services.Get<PlayerManager>().GetProfile(userId);

            if(profile != null)
            {
                SetPlayerProfile(profile);
            }
            else
            {
                // The fields are cleared so that earlier text does not show while the profile
                // request is pending.
                m_textName.text = string.Empty;
                m_textLevel.text = string.Empty;

                RiDebug.LogErrorFormat("Player {0} not find", userId);

                Services.Get<PlayerManager>().GetProfile(userId, SetPlayerProfile);
            }
        }
    }

    public void SetAiInfo(string playerName, TeamType team)
    {
        m_textName.text = playerName;
        // AI tags always show level 4 and never touch the tier icon.
        m_textLevel.text = LocalizationManager.Localize("HUD_Level") + ": " + "4";


        if(team == TeamType.Blue)
        {
            m_panelBlue.SetActive(true);
            m_panelRed.SetActive(false);
        }
        else
        {
            m_panelBlue.SetActive(false);
            m_panelRed.SetActive(true);
        }

    }

    public void SetCarNameSetting(float scale, float playerNameOffset, Transform lookAtTarget = null, BulletVehicle followTarget = null)
    {
        m_lookAtTarget = lookAtTarget;

        m_followTarget = followTarget != null ? followTarget.transform : null;

        m_rootTrans.localScale = Vector3.one * scale;

        m_playerNameHeightOffset = playerNameOffset;

    }

    public void SetLookAtTarget(Transform lookAtTarget)
    {
        m_lookAtTarget = lookAtTarget;
    }

    void SetPlayerProfile (ELNONEX.HTTPRequests.GetProfile.ProfileDataRoot tempProfileData)
    {
        m_textName.text = tempProfileData.appDisplayName;
        m_textLevel.text = LocalizationManager.Localize("HUD_Level") + ": " + tempProfileData.data.level;
    }

    void SetRankedData(GetRankedDataRequest.RankedPlayerItem tempRankedData)
    {
        // Returns without change when the response is null, has no tier, or the tier image
        // reference is null.
        if (tempRankedData == null || string.IsNullOrEmpty(tempRankedData.tier) || m_imageTier == null)
            return;

        int tierNum = Services.Get<TournamentService>().GetTierNumByServerFormat(tempRankedData.tier);

        // A tier number of 0 hides the icon, but the image is still loaded into it.
        m_imageTier.gameObject.SetActive(tierNum != 0);
        LoadTierImage(tierNum);
    }

    private void LoadTierImage(int tier)
    {
        Services.Get<TournamentService>().SetTierImg(tier, m_imageTier, 0.3f);
    }

    /// <summary>
    /// Lets callers show or hide the tier icon regardless of the rank data.
    /// </summary>
    public void SetTireImage(bool active)
    {
        m_imageTier.gameObject.SetActive(active);
    }

}
