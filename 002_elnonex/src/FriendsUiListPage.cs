/*
 * Builds and maintains the scrollable friends list. Rows come from FriendsService's list and are
 * instantiated from a prefab under m_freindsListRoot. ResetPosition stacks them and hides rows
 * whose display name does not contain the search text. The list is rebuilt on enable and on the
 * FriendCreateFriendList event, re-sorted with online friends first and then by name when an
 * online status changes, and restacked when a row is removed through RemoveUnit. OnItemExpand
 * keeps one row expanded at a time and scrolls down when the bottom visible row expands.
 */
using ELNONEX;
using System;
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.SDK;
using ELNONEX.Service;
using ELNONEX.Utils;
using System.Collections.Generic;

public class FriendsUiListPage : MonoBehaviour
{
    [SerializeField]
    private FaceBookManager _facebookManager;
    [SerializeField]
    private GameObject m_noFriendsNotification;
    [SerializeField]
    private GameObject m_freindUnitPrefab;
    [SerializeField]
    private ScrollRect m_scrollRect;
    [SerializeField]
    private UnityEngine.RectTransform m_freindsListRoot;

    [SerializeField]
    private Button m_SearchFriendBtn;
    [SerializeField]
    private TMPro.TextMeshProUGUI m_searchText;

    [SerializeField]
    private ScBtnEffect m_searchBtnEffect;

    private GameEventListener m_gameEventListener = null;
    private List<GameObject> listGO = new List<GameObject>();
    private List<FriendUnit> listFriendUnits = new List<FriendUnit>();
    /// <summary>
    /// The row last reported as expanded; OnItemExpand collapses it when a different row expands.
    /// </summary>
    private FriendUnit _nowExpandFriendUnit;
    float cellPaddingSize = 3f;
    /// <summary>
    /// True until the first CreateFriendsList call ends; on that call a non-empty list raises an
    /// event instead of building rows.
    /// </summary>
    private bool m_isFirstTimeOpen = true;

    private void Awake()
    {
        
        m_gameEventListener = new GameEventListener();
        m_gameEventListener.ListenForEvent(EGameEvents.FriendCreateFriendList, OnFriendUpdate);
        m_gameEventListener.ListenForEvent(EGameEvents.onExpandedFriendUnit, OnItemExpand);
        m_gameEventListener.ListenForEvent(EGameEvents.OnlineStatusChange, OnStatusChanged);
        // This button only re-filters rows already built; it sends no query.
        m_SearchFriendBtn.onClick.AddListener(SearchFriend);
    }
    private EventResult OnFriendUpdate(object args)
    {
        // Skipped while the page object is inactive, because OnEnable rebuilds the list anyway.
        if (!this.gameObject.activeSelf)
        {
            return null;
        }
        CreateFriendsList();
        Services.Get<EventManager>().SendEvent(GameEvents.FriendShowTextStatus, new GameEventTypes.FriendShowTextStatus
        {
            show = false
        });
        return null;
    }

    private void OnDisable()
    {
        // Rows are destroyed on disable so that the next enable starts from an empty root.
        for(int i = 0; i<listGO.Count; i++)
        {
            Destroy(listGO[i]);
        }
        listGO.Clear();
        listFriendUnits.Clear();
    }

    private void OnDestroy()
    {
        if (m_gameEventListener != null)
        {
            m_gameEventListener.Destroy();
            m_gameEventListener = null;
        }
    }

    private void OnEnable()
    {
        Services.Get<EventManager>().SendEvent(GameEvents.FriendShowTextStatus, new GameEventTypes.FriendShowTextStatus
        {
            show = false
        });
        // Rebuilds from the service's current data every time the page is shown.
        Reset();
    }

    private void Reset()
    {
        for (int i = 0; i < listGO.Count; i++)
        {
            Destroy(listGO[i]);
        }
        listGO.Clear();
        CreateFriendsList();
    }

    private void CreateFriendsList()
    {
        float fCurr = 0f;
        // Height is zeroed first and then grows to the stacked height of the rows.
        m_freindsListRoot.sizeDelta = new Vector2(m_freindsListRoot.sizeDelta.x, 0);

        List<GetFriends.FriendListData> lstData = Services.Get<FriendsService>().GetFriendsList();

        // Rows still tracked are destroyed before new ones are made, so a repeated event never
        // duplicates them.
        if (listFriendUnits != null)
        {
            for (int i = 0; i < listFriendUnits.Count; i++)
                GameObject.Destroy(listFriendUnits[i].gameObject);
            listFriendUnits.Clear();
        }

        if (lstData != null)
        {
            // An empty list raises NoFriend and builds nothing.
            if (lstData.Count <= 0)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.FriendCreateFriendList_NoFriend, null);
            }
            else
            {
                // On the first build a non-empty list raises an event instead of creating rows;
                // later builds create them.
                if (m_isFirstTimeOpen)
                {
                    Services.Get<EventManager>().SendEvent(EGameEvents.FriendCreateFriendList_Did_Not_Open, null);
                }
                else
                {
                    for (int i = 0; i < lstData.Count; i++)
                    {
                        FriendUnit unit = CreateFriend(lstData[i]);
                        listFriendUnits.Add(unit);
                        unit.root.anchoredPosition = new Vector2(unit.root.anchoredPosition.x, -fCurr);
                        fCurr += unit.GetHeight() + cellPaddingSize;

                        // Each friend's user id is subscribed with the status checker;
                        // OnlineStatusChange events then re-sort the list through OnStatusChanged.
                        Services.Get<OnlineStatusChecker>().SubscribeToUser(lstData[i].user.userId);
                    }

                    Vector2 sizeDelta = m_freindsListRoot.sizeDelta;
                    sizeDelta.y = fCurr;
                    m_freindsListRoot.sizeDelta = sizeDelta;
                }
            }

            // The friend count is reported only when the current base page name contains
            // "SocialUI", and it is reported even when the count is zero.
            if (ManagerComponent<PopupManager>.Instance.GetCurrentBasePageName().Contains("SocialUI"))
            {
                Services.Get<AnalyticsManager>().OnFriendCount(lstData.Count);
            }

            // Sorting reorders listFriendUnits, and ResetPosition then replaces the positions set
            // in the loop above and applies the search filter.
            SortList();
            ResetPosition();
        }
        else
        {
            Vector2 sizeDelta = m_freindsListRoot.sizeDelta;
            // A null list gets a fixed height of 400 and the same NoFriend event as an empty one.
            m_freindsListRoot.sizeDelta = new Vector2(sizeDelta.x, 400f);
            Services.Get<EventManager>().SendEvent(EGameEvents.FriendCreateFriendList_NoFriend, null);

        }
        m_isFirstTimeOpen = false;

    }
    private FriendUnit CreateFriend(GetFriends.FriendListData data)
    {
        GameObject GO = UnityEngine.Object.Instantiate(m_freindUnitPrefab);
        ApplyShader.ReassignShader(GO);
        GO.transform.SetParent(m_freindsListRoot, false);
        GO.transform.localScale = Vector3.one;
        GO.transform.localRotation = Quaternion.identity;

        listGO.Add(GO);

        FriendUnit unit = GO.GetComponent<FriendUnit>();
        unit.Initial(data, this);
        unit.root.anchoredPosition = Vector2.zero;

        return unit;
    }

    public void ResetPosition()
    {
        float fCurr = 0f;
        for (int i = 0; i < listFriendUnits.Count; i++)
        {
            // Matching ignores case because both sides are upper-cased; only the search text is
            // trimmed. Empty search text matches every row. A search for " al " shows "Alice" and
            // "Sal".
            string search_text = m_searchText.text.ToUpper();
            FriendUnit unit = listFriendUnits[i];
            string unit_text = listFriendUnits[i].srcData.user.appDisplayName.ToUpper();
            if (!unit_text.Contains(search_text.Trim()))
            {
                unit.gameObject.SetActive(false);
            }
            else
            {
                unit.gameObject.SetActive(true);
                unit.root.anchoredPosition = new Vector2(unit.root.anchoredPosition.x, -fCurr);
                // Hidden rows take no space, so the visible rows close up: if the second of three
                // rows is filtered out, the third moves to the second row's offset.
                fCurr += unit.GetHeight() + cellPaddingSize;
            }
        }

        Vector2 sizeDelta = m_freindsListRoot.sizeDelta;
        sizeDelta.y = fCurr;
        m_freindsListRoot.sizeDelta = sizeDelta;
    }

    private void ScrollToBottom()
    {
        // A normalizedPosition of (0,0) is the bottom-left of the content.
        m_scrollRect.normalizedPosition = new Vector2(0, 0);
    }

    public void RemoveUnit(FriendUnit unit)
    {
        // The row is dropped from both lists before it is destroyed, then the remaining rows are
        // restacked to close the gap.
        listGO.Remove(unit.gameObject);
        listFriendUnits.Remove(unit);
        UnityEngine.Object.Destroy(unit.gameObject);
        ResetPosition();
    }
    private void SortList()
    {
        // Online friends come before everyone else, and within each group rows are ordered by
        // display name.
        listFriendUnits.Sort((x, y) =>
        {
            if (x.GetStatus() == OnlineStatusChecker.UserStatus.Online && y.GetStatus() != OnlineStatusChecker.UserStatus.Online)
            {
                return -1;
            }
            else if (x.GetStatus() != OnlineStatusChecker.UserStatus.Online && y.GetStatus() == OnlineStatusChecker.UserStatus.Online)
            {
                return 1;
            }
            else if (x.GetStatus() == OnlineStatusChecker.UserStatus.Online && y.GetStatus() == OnlineStatusChecker.UserStatus.Online)
            {
                return x.srcData.user.appDisplayName.CompareTo(y.srcData.user.appDisplayName);
            }
            else
            {
                return x.srcData.user.appDisplayName.CompareTo(y.srcData.user.appDisplayName);
            }
        }
        );
    }

    private void SearchFriend()
    {
        if (m_searchBtnEffect.m_IsShowing == false)
        {
            // The filter runs when the effect finishes, not at the moment of the click.
            m_searchBtnEffect.RegisterCb(()=> { ResetPosition(); });
            m_searchBtnEffect.ShowEffect();
        }
    }

    private EventResult OnStatusChanged(object eventData)
    {
        // A status change can move a row between the online and offline groups, so the list is
        // sorted and restacked again.
        SortList();
        ResetPosition();
        return null;
    }

    /// <summary>
    /// 下拉式選單要直接打開且永遠保持在畫面最下方，且將所有好友名單往上推
    /// </summary>
    private EventResult OnItemExpand(object eventData)
    {
        // The event payload must be a FriendUnit; any other type makes the cast throw.
        FriendUnit unit = (FriendUnit)eventData;
        
        // if there are more then one transform
        float fDistance = float.MaxValue;
        UnityEngine.Transform targetChild = null;

        //      Get closet active child
        for (int i = 0; i < m_freindsListRoot.transform.childCount; i++)
        {
            Transform child = m_freindsListRoot.transform.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                float tmp = child.localPosition.y;
                if(tmp <= fDistance)
                {
                    targetChild = child;
                    fDistance = tmp;
                }
            }
        }

        if (targetChild != null)
        {
            // The list scrolls only when the row that expanded is that bottom row.
            if (targetChild.GetInstanceID() == unit.transform.GetInstanceID())
            {
                ScrollToBottom();
            }
        }


        if (_nowExpandFriendUnit != null)
        {
            // If the same row expands again, it stays current and nothing is collapsed.
            if (unit.GetInstanceID() == _nowExpandFriendUnit.GetInstanceID())
            {
                return null;
            }

            // The earlier row is collapsed only if it still reports being expanded.
            if (_nowExpandFriendUnit.CheckExpanded())
            {
                _nowExpandFriendUnit.Unexpand();
            }
        }

        _nowExpandFriendUnit = unit;

        return null;
    }
}
