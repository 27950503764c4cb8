/*
 * Hosts the NewsCenter's two request panels and routes each request to one of them. Room
 * invitations and match-room challenges go to the challenge panel with its loading overlay on, and
 * every other type goes to the friend request panel. It also exposes the panels and the request
 * banner images to other code.
 */
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;

public class NewsCenterUI : MonoBehaviour
{
    [SerializeField] private GameObject m_friendRequestParent = null;
    [SerializeField] private GameObject m_challengeRequestParent = null;
    [SerializeField] private NewsCenterFriendRequestUI m_friendRequestUI = null;
    [SerializeField] private NewsCenterChallengeUI m_challengeUI = null;


    public NewsCenterFriendRequestUI m_FriendRequestUI { get { return m_friendRequestUI; } }
    public NewsCenterChallengeUI m_ChallengeUI { get { return m_challengeUI; } }

    #region Monobehaviour Methods
    void Awake()
    {
        // The challenge panel starts hidden; only ShowRequest activates it.
        ShowChallengeRequest(false);
    }
    #endregion

    #region public API
    public void SetVisible(bool isVisible)
    {
        // Unity's overloaded == makes a destroyed component compare equal to null, so calls on a
        // destroyed panel are ignored.
        if (null == this)
        {
            return;
        }
        this.gameObject.SetActive(isVisible);
    }

    public void ShowRequest(GameEventTypes.NewsCenterRequestBase requestData)
    {
        if (requestData == null)
        {
            return;
        }
        if (requestData.type == NewsCenterServices.RequestType.INVITE_JOIN_ROOM || requestData.type == NewsCenterServices.RequestType.MATCH_ROOM_CHALLENGE)
        {       
            // Setup and the loading overlay run before the panel is activated, so it opens with
            // all seats cleared; the roster itself arrives later by event.
            m_challengeUI.Setup(requestData);
            m_challengeUI.ShowLoadingUI(true);
            
            ShowChallengeRequest(true);
        }
        else
        {
            m_friendRequestUI.Setup(requestData);
            ShowFriendRequest(true);
            m_friendRequestUI.Show();
        }
    }

    public void HideRequest()
    {
        // The friend panel is hidden, and its request cleared through Hide, only when it is active
        // in the hierarchy; the challenge panel is deactivated in every case.
        if (m_friendRequestParent != null && m_friendRequestParent.activeInHierarchy)
        {
            ShowFriendRequest(false);
            if (m_friendRequestUI != null)
            {
                m_friendRequestUI.Hide();
            }
        }
        ShowChallengeRequest(false);
    }

    public void ShowFriendRequest(bool show)
    {
        if (m_friendRequestParent != null)
        {
            m_friendRequestParent.SetActive(show);
        }
    }

    public void ShowChallengeRequest(bool show)
    {
        if (m_challengeRequestParent != null)
        {
            m_challengeRequestParent.SetActive(show);
        }
    }
    #endregion

    [SerializeField] private NewsCenterRequestUI m_requestUI = null;
    [SerializeField] private UnityEngine.UI.Image m_requestBG = null;
    [SerializeField] private UnityEngine.UI.Image m_requestNotificatedImg = null;
    [SerializeField] private UnityEngine.UI.Image m_requestNotificatedImgBright = null;

    /// <summary>
    /// The request banner that NewsCenterController slides in.
    /// </summary>
    public NewsCenterRequestUI m_RequestUI { get { return m_requestUI; } }

    public UnityEngine.UI.Image GetRequestBG()
    {
        return m_requestBG;
    }

    public UnityEngine.UI.Image GetRequestNotificatedImg()
    {
        return m_requestNotificatedImg;
    }

    public UnityEngine.UI.Image GetRequestNotificatedImgBright()
    {
        return m_requestNotificatedImgBright;
    }
}
