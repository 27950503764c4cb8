/*
 * Drives one row of a group-match member picker, showing a friend's name, head icon, online state,
 * server-region icon and orange/blue team toggles. Show fills the row, marks the local player's
 * own row, applies the user's current status from OnlineStatusChecker and subscribes to later
 * changes. The listener created in Awake routes status-change and region events to the handlers
 * until OnDestroy tears it down. Toggle clicks report back to the owning
 * GroupMatchMemberSelectionUi, and GetSelectedTeam reads the team from the toggle order. Status
 * drives visibility, so an Offline status deactivates the row.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using ELNONEX;
using ELNONEX.Service;
using ELNONEX.HTTPRequests;
using ri.MainGame;

public class SingleGroupMatchFriend : MonoBehaviour
{
    [SerializeField] HeadIconUI m_headIconUI;
    [SerializeField] Text m_name;

    /// <summary>
    /// The array index is the TeamType value: GetSelectedTeam casts the index, and ORANGE and BLUE
    /// are used as indexes, so the toggle order must match the enum.
    /// </summary>
    [SerializeField] Toggle[] m_teamSelectionToggles;

    [SerializeField] Image m_onlineCheckMark;
    [SerializeField] TextMeshProUGUI m_inMatchText;

    [SerializeField] Transform m_serverRegionIconsRoot;
    [SerializeField] Image[] m_serverRegionIcons;

    /// <summary>
    /// Stays -1 until Show runs.
    /// </summary>
    long m_userId = -1;
    public long m_UserId { get { return m_userId; } }

    public string m_UserName { get { return m_name.text; } }


    private ELNONEX.Event.GameEventListener m_eventListener;

    private GroupMatchMemberSelectionUi m_selectionUi;

    private bool m_isSelf;
    public bool m_IsSelf { get { return m_isSelf; } }


    bool m_isExtra;

    public bool m_IsExtra { get { return m_isExtra; } set { m_isExtra = value; } }

    OnlineStatusChecker.UserStatus m_status;

    public OnlineStatusChecker.UserStatus GetStatus()
    {
        return m_status;
    }

    private void Awake()
    {
        m_eventListener = new ELNONEX.Event.GameEventListener();
        m_eventListener.ListenForEvent(EGameEvents.User_StatusChanged, OnUserStatusChanged);
        m_eventListener.ListenForEvent(EGameEvents.RI_CountryCode, OnGetUserRegion);
    }

    public void Show(SendBird.User p_user, string p_userId, GroupMatchMemberSelectionUi p_ui)
    {
        // long.TryParse sets the out value to 0 when parsing fails, so a bad id string shows the
        // row with user id 0.
        long.TryParse(p_userId, out m_userId);

        Show(p_user.Nickname, m_userId, p_ui);
    }

    public void Show(string userName, long userId,GroupMatchMemberSelectionUi p_ui)
    {

        m_selectionUi = p_ui;

        m_name.text = userName;
        m_userId = userId;

        // Only the local player's own row gets the self treatment.
        if (m_userId == ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().UserId)
        {
            SetToSelfColumn();
        }

        // Seeds the row with the current status before subscribing, so it shows the right state at
        // once. Later changes arrive through OnUserStatusChanged.
        SetStatus(ELNONEX.Utils.Services.Get<OnlineStatusChecker>().GetUserStatus(m_UserId));

        LoadProfileImage();

        ELNONEX.Utils.Services.Get<OnlineStatusChecker>().SubscribeToUser(m_userId);
    }

    private void LoadProfileImage()
    {
        m_headIconUI.Initial(m_userId);
    }

    //click toggle sound
    public void OnTeamToggleClick(int p_team)
    {
        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);

        // Refreshes the team count text after every toggle click.
        m_selectionUi.UpdateTeamNumberInfoText();
    }

    public void OnTeamToggleOrangeChecked(Toggle p_toggle)
    {
        // The handler fires when the toggle turns on and when it turns off, but only turning on is
        // reported.
        if (p_toggle.isOn)
        {
            m_selectionUi.SetPrevSelectedOrange(this);
        }
    }

    public void OnTeamToggleBlueChecked(Toggle p_toggle)
    {
        if (p_toggle.isOn)
        {
            m_selectionUi.SetPrevSelectedBlue(this);
        }
    }

    public TeamType GetSelectedTeam()
    {
        // The first toggle that is on decides the team. For example, if only index 1 is on, the
        // result is (TeamType)1. If none are on, the result is NONE.
        for (int tIndex = 0; tIndex < m_teamSelectionToggles.Length; tIndex++)
        {
            if (m_teamSelectionToggles[tIndex].isOn)
            {
                return (TeamType)tIndex;
            }
        }
        return TeamType.NONE;
    }

    ELNONEX.Event.EventResult OnUserStatusChanged(object p_arg)
    {
        GameEventTypes.UserStatusChanged data = (GameEventTypes.UserStatusChanged)p_arg;

        // Every row receives status events for all users, so events for other users are ignored.
        if (data.userId != m_userId)
        {
            return null;
        }
        // SetStatus below writes "In Match" again when the status is InMatch.
        m_inMatchText.text = string.Empty;

        SetStatus(data.status);

        // Also reactivates the row for any non-Offline status that SetStatus's switch does not
        // handle.
        if (data.status != OnlineStatusChecker.UserStatus.Offline)
        {
            gameObject.SetActive(true);
        }

        return null;
    }

    ELNONEX.Event.EventResult OnGetUserRegion(object p_data)
    {
        // Puts the region icons 60 units right of the name's rendered end. For example, a name at
        // x 20 with preferred width 100 puts the icons at x 180. This runs before the null check,
        // so it happens even when there is no data.
        float namePosX = m_name.transform.localPosition.x + m_name.preferredWidth;
        m_serverRegionIconsRoot.transform.localPosition = new Vector3(namePosX + 60, m_serverRegionIconsRoot.transform.localPosition.y, m_serverRegionIconsRoot.transform.localPosition.z);

        if (p_data == null)
        {
            return null;
        }
        
        GetProfile.ProfileDataRoot profileData = (GetProfile.ProfileDataRoot)p_data;

        // Hides every icon first, so an unrecognised region leaves all of them hidden.
        for(int i=0; i<m_serverRegionIcons.Length; i++)
        {
            m_serverRegionIcons[i].gameObject.SetActive(false);
        }

        // Matches a case-insensitive substring: "asia" selects icon 0 and "nam" selects icon 1.
        if (profileData.data.matchmaking_region.ToLower().Contains("asia"))
        {
            m_serverRegionIcons[0].gameObject.SetActive(true);
        }
        else if (profileData.data.matchmaking_region.ToLower().Contains("nam"))
        {
            m_serverRegionIcons[1].gameObject.SetActive(true);
        }
        else
        {
            RiDebug.LogError("Unknown region : " + profileData.data.matchmaking_region);
        }

        return null;
    }

    void SetStatus(OnlineStatusChecker.UserStatus status)
    {
        m_status = status;

        // Statuses not listed here only update m_status.
        switch (status)
        {
            case OnlineStatusChecker.UserStatus.InMatch:
                gameObject.SetActive(true);
                m_onlineCheckMark.gameObject.SetActive(true);
                m_inMatchText.text = "In Match";
                break;
            case OnlineStatusChecker.UserStatus.Online:
                gameObject.SetActive(true);
                m_onlineCheckMark.gameObject.SetActive(true);
                m_inMatchText.text = string.Empty;
                break;
            case OnlineStatusChecker.UserStatus.Offline:
                gameObject.SetActive(false);
                m_onlineCheckMark.gameObject.SetActive(false);
                m_inMatchText.text = string.Empty;
                break;
        }
    }

    void OnDestroy()
    {
        if(m_eventListener != null)
        {
            m_eventListener.Destroy();
            m_eventListener = null;
        }
    }

    public string GetUserName()
    {
        return m_name.text;
    }

    void SetToSelfColumn()
    {
        // Appends the localized "you" label, so m_UserName and GetUserName return the name with
        // this suffix from then on.
        m_name.text += string.Format(" {0}", ELNONEX.LocalizationManager.Localize(LocalizationTable.Text_You));

        // The local player defaults to the orange team.
        m_teamSelectionToggles[(int)TeamType.ORANGE].isOn = true;
        m_onlineCheckMark.gameObject.SetActive(true);

        m_isSelf = true;

        ToggleGroup tg = GetComponent<ToggleGroup>();
        if (null != tg)
        {
            // Stops the local player from switching every toggle off, so the player's own row
            // keeps a team.
            tg.allowSwitchOff = false;
        }
    }

    public void SelfSelect()
    {
        // Only has an effect on the local player's row.
        if(m_userId == ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer().UserId)
        {
            m_teamSelectionToggles[(int)TeamType.ORANGE].isOn = true;
        }
    }

    public void CancelSelect()
    {
        for (int i = 0; i < m_teamSelectionToggles.Length; i++)
        {
            m_teamSelectionToggles[i].isOn = false;
        }
    }

    public void SetToOrangeTeam(bool p_toggle)
    {
        m_teamSelectionToggles[(int)TeamType.ORANGE].isOn = p_toggle;
    }

    public void SetToBlueTeam(bool p_toggle)
    {
        m_teamSelectionToggles[(int)TeamType.BLUE].isOn = p_toggle;
    }

    public void SetAllTogglesActive(bool value)
    {
        for (int i = 0; i < m_teamSelectionToggles.Length; i++)
        {
            if (m_teamSelectionToggles[i] != null)
            {
                m_teamSelectionToggles[i].gameObject.SetActive(value);
            }
        }
    }
}
