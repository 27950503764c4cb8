using UnityEngine;
using UnityEngine.UI;
using ELNONEX.HTTPRequests;
using ELNONEX.Event;
using ELNONEX.Utils;
using TMPro;
#if UNITY_IPHONE
#elif !UNITY_WEBGL && !UNITY_EDITOR_OSX
#endif
using ELNONEX.SDK;

public class FriendsUi : ToggleScreenBase
{
    [SerializeField] private GameObject m_notifIcon;

    // Page
    const int FRIEND_LIST_INDEX = 0;
    const int INVITES_INDEX = 1;
    const int REQUEST_INDEX = 2;    

    // Page root
    private RectTransform[] _pageRoots;
    
    // Event
    private GameEventListener m_gameEventListener;
    [SerializeField] TextMeshProUGUI m_textStatus;

    private FaceBookManager _facebookManager;

    // Function
    protected override void Initialize()
    {
        _facebookManager = ELNONEX.ServiceLocator<FaceBookManager>.Instance;
        _facebookManager.RegisterGetFriendListCb(GetFbFriendListComplete);
        _facebookManager.GetFbFriendList();

        SetupPageRoots();

        // assign callback function for toggle button
        _onToggleClickCallback = UpdateScreen;

        if (m_notifIcon != null && Services.Has<FriendsService>())
            m_notifIcon.SetActive(Services.Get<FriendsService>().HasRequest());


        m_gameEventListener = new GameEventListener();
        m_gameEventListener.ListenForEvent(EGameEvents.GAME_FRIEND_REQUEST_UPDATED, OnNotifUpdate);
        m_gameEventListener.ListenForEvent(EGameEvents.FRIEND_UI_OPEN_INVITE, SwitchToInvitePage);
        m_gameEventListener.ListenForEvent(EGameEvents.GAME_FRIEND_SHOW_TEXT_STATUS, OnShowTextStatus);
    }

    void OnEnable()
    {
        if (Services.Has<FriendsService>() && Services.Get<FriendsService>().HasRequest())
            OnToggleClicked(REQUEST_INDEX);
    }

    private EventResult OnNotifUpdate(System.Object args)
    {
        if (m_notifIcon != null)
            m_notifIcon.SetActive(Services.Get<FriendsService>().HasRequest());
        return null;
    }
    void SetupPageRoots()
    {
        _pageRoots = new RectTransform[_pages.Length];
        for (int i = 0; i < _pages.Length; i++)
            _pageRoots[i] = _pages[i].GetComponentInChildren<ScrollRect>().content;
    }

    void GetFbFriendListComplete()
    {
        if (null != _facebookManager && null != _facebookManager.m_FriendList)
            return;

        OnToggleClicked(INVITES_INDEX);
        return;
    }

    void UpdateScreen(int clickIndex)
    {
        if (_pageRoots[clickIndex] != null)
            _pageRoots[clickIndex].localPosition = Vector3.down * 1000;        
    }
    void OnDestroy()
    {
        if (m_gameEventListener != null)
        {
            m_gameEventListener.Destroy();
            m_gameEventListener = null;
        }
    }

    public EventResult SwitchToInvitePage(System.Object p_arg)
    {
        OnToggleClicked(INVITES_INDEX);
        return null;
    }

    private EventResult OnShowTextStatus(System.Object eventData)
    {
        var evt = (GameEventTypes.FriendShowTextStatus)eventData;
        if(null != m_textStatus)
        {
            m_textStatus.gameObject.SetActive(evt.show);
            if (evt.show)
                m_textStatus.text = evt.text;
        }
        return null;
    }

    public void OnTabClicked()
    {
        ManagerComponent<SoundManager>.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
    }
}
