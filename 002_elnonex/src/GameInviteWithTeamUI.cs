/*
 * One team row in the invite list. It holds the chat channel URL given by SetUrl, shows the team
 * name, shows how many other members of that group channel are online, and lets the player check
 * the row. A game event listener created in Start and destroyed in OnDestroy recounts online
 * members whenever a user's status changes. GetTeamMembers hands back the channel members only for
 * a checked row.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.UI;
using TMPro;
using System.Collections.Generic;

public class GameInviteWithTeamUI : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_textAvailable;
    [SerializeField]
    private TextMeshProUGUI m_textDescription;
    [SerializeField]
    private GameObject m_imageChecked;

    private ELNONEX.Event.GameEventListener m_eventListener;
    /// <summary>
    /// Stays null until SetUrl runs; while it is empty, the available count is 0 and GetTeamMembers
    /// returns null.
    /// </summary>
    private string m_url;

    public string Url
    {
        get { return m_url; }
    }

    public void SetTeamName(string name)
    {
        m_textDescription.text = string.Format(ELNONEX.LocalizationManager.Localize(423), name);
    }
    /// <summary>
    /// Refreshes the count because OnEnable can run before the URL is known, for example when the
    /// row is activated before SetUrl is called. That leaves the text at 0 until this call.
    /// </summary>
    public void SetUrl(string url)
    {
        m_url = url;
        UpdateAvailableText();
    }

    void Start()
    {
        m_eventListener = new ELNONEX.Event.GameEventListener();
        m_eventListener.ListenForEvent(EGameEvents.User_StatusChanged, OnUserStatusChanged);
    }

    void OnDestroy()
    {
        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
            m_eventListener = null;
        }
    }

    /// <summary>
    /// Recounts only when the changed user is a member of this row's channel and not the local
    /// player. Members whose UserId is not a number are skipped. A non-group channel leaves members
    /// null, so the loop runs zero times.
    /// </summary>
    ELNONEX.Event.EventResult OnUserStatusChanged(object evtData)
    {
        GameEventTypes.UserStatusChanged msg = (GameEventTypes.UserStatusChanged)evtData;
        if (!string.IsNullOrEmpty(m_url))
        {
            SendbirdChat.CachedChannel cachedChannel = SendbirdChat.FindCachedChannel(m_url);
            List<SendBird.User> members = null;
            if (cachedChannel.channel.IsGroupChannel()) {
                members = (cachedChannel.channel as SendBird.GroupChannel).Members;
            }
            long userId = 0;
            for(int i = 0,imax = members != null ? members.Count : 0; i < imax; ++i)
            {
                if(long.TryParse(members[i].UserId,out userId))
                {
                    if(userId != ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayerUserID() && userId == msg.userId)
                    {
                        UpdateAvailableText();
                        break;
                    }
                }
            }
        }
        return null;
    }

    public List<SendBird.User> GetTeamMembers()
    {
        // Unchecked rows and rows without a URL yield null, so only checked teams contribute
        // members. The returned list includes the local player.
        if ( string.IsNullOrEmpty(m_url) || !m_imageChecked.activeSelf)
        {
            return null;
        }

        SendbirdChat.CachedChannel cachedChannel = SendbirdChat.FindCachedChannel(m_url);
        if (cachedChannel.channel.IsGroupChannel())
        {
            return (cachedChannel.channel as SendBird.GroupChannel).Members;
        }
        return null;
    }

    public void OnButtonCheckClicked()
    {
        if (null == m_imageChecked)
        {
            return;
        }

        m_imageChecked.SetActive(!m_imageChecked.activeSelf);
    }

    /// <summary>
    /// Counts group channel members who are not the local player and are Online. For example,
    /// members "5", "7" and "x", with local player 5 and member 7 online, give 1.
    /// </summary>
    void UpdateAvailableText()
    {
        int availableCount = 0;

        if (!string.IsNullOrEmpty(m_url))
        {
            SendbirdChat.CachedChannel cachedChannel = SendbirdChat.FindCachedChannel(m_url);
            List<SendBird.User> members = null;
            if (cachedChannel.channel.IsGroupChannel())
            {
                members = (cachedChannel.channel as SendBird.GroupChannel).Members;
            }
            ELNONEX.Service.OnlineStatusChecker onlineChecker = ELNONEX.Utils.Services.Get<ELNONEX.Service.OnlineStatusChecker>();
            long userId = 0;

            for (int i = 0, imax = members != null ? members.Count : 0; i < imax; ++i)
            {
                if (long.TryParse(members[i].UserId, out userId))
                {
                    if (userId != ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayerUserID() && onlineChecker.GetUserStatus(userId) == ELNONEX.Service.OnlineStatusChecker.UserStatus.Online)
                    {
                        availableCount++;
                    }
                }
            }
        }
        m_textAvailable.text = string.Format(ELNONEX.LocalizationManager.Localize(424), availableCount);
    }

    void OnEnable()
    {
        UpdateAvailableText();
    }
}
