/*
 * Fills one row of a ranking list. Init stores a ranked player's fields, pushes them into the
 * RankerPlayerView given at construction, then sets the friend button and the online and in-match
 * labels from services fetched through the service locator. The view must be passed in before Init
 * runs, because every step writes to it. The local player's own row gets no friend button and
 * neither label.
 */
using ELNONEX;
using ELNONEX.Service;
using ELNONEX.UI.Views;
using UnityEngine;
using Services = ELNONEX.Utils.Services;

public class RankerPlayerTask {

    private long m_userID;
    private string m_name = string.Empty;
    private int m_rank;
    private int m_value;
    private int m_level;
    private int m_tier;
    private int m_star;

    private RankerPlayerView m_view;

    public RankerPlayerTask(RankerPlayerView view) {
        m_view = view;
    }

    public void Init(long userID, string name, int rank, int value, int level, int tier, int star)
    {
        m_userID = userID;
        m_name = name;
        m_rank = rank;
        m_value = value;
        m_level = level;
        m_tier = tier;
        m_star = star;

        m_view.SetValues(m_userID, m_name, m_rank, m_value, m_level, m_tier, m_star);
        m_view.HideRankerImageBackground();
        // The rank is passed one higher here, so a rank of 0 loads the background for 1, while
        // m_rank and SetValues keep the unshifted value.
        m_view.LoadRankBackGroundImageText(rank + 1);
        SetAddFriendButton();
        // The status is looked up once here and handed in, rather than being fetched inside
        // SetOnlineCheckMark.
        SetOnlineCheckMark(Services.Get<OnlineStatusChecker>().GetUserStatus(userID));
    }

    /// <summary>
    /// Friend state is read fresh from FriendsService on each call, so calling this again updates
    /// the row.
    /// </summary>
    public void SetAddFriendButton()
    {
        if (m_userID == Services.Get<PlayerManager>().GetLocalPlayer().UserId)
        {
            m_view.ShowFriendButton(false);
        }
        else
        {
            bool isLocalFriend = Services.Get<FriendsService>().IsFriend(m_userID);
            bool hasAlreadySentRequest = Services.Get<FriendsService>().HasSentRequest(m_userID);
            // A friend gets no button at all. Anyone else sees it, but it cannot be pressed once a
            // request has already been sent to them.
            m_view.ShowFriendButton(!isLocalFriend);
            m_view.SetFriendRequestButtonInterable(!hasAlreadySentRequest);
            if (isLocalFriend)
            {
                m_view.SetFriendRequestButtonText((int)LocalizationTableReference.Table_UI.Friends_Mng_Already_Friended);
            }
        }
    }

    private void SetOnlineCheckMark(OnlineStatusChecker.UserStatus status)
    {
        if (m_userID != Services.Get<PlayerManager>().GetLocalPlayerUserID())
        {
            // "Online" and "in match" are exclusive: Offline shows neither, InMatch shows only
            // the in-match label.
            m_view.SetOnlineTextActive(status != OnlineStatusChecker.UserStatus.Offline &&
                                            status != OnlineStatusChecker.UserStatus.InMatch);
        }
        else
        {
            m_view.SetOnlineTextActive(false);
        }
        
        // The in-match label uses the same rule: on the local player's own row both labels are
        // forced off whatever the status.
        if(m_userID != Services.Get<PlayerManager>().GetLocalPlayerUserID())
        {
            m_view.SetInMatchTextActive(status == OnlineStatusChecker.UserStatus.InMatch);
        }
        else
        {
            m_view.SetInMatchTextActive(false);
        }
    }

}
