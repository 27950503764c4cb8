using UnityEngine;
using System.Collections.Generic;
#region Enhancement
using ELNONEX.HTTPRequests;
using ELNONEX.Event;
using TMPro;
using System;
#endregion

/// <summary>
/// Builds one row per received friend request under the list root and rebuilds the whole list on
/// enable and on every request update.
/// </summary>
public class FriendRequest : MonoBehaviour
{
    [SerializeField] private GameObject m_requestUnitPrefab;
    [SerializeField] private Transform m_requestsListRoot;
    [SerializeField] private GameObject m_defaultText;

    private ELNONEX.Event.GameEventListener m_gameEventListener;
    List<GameObject> requests = new List<GameObject>();

    /// <summary>
    /// The listener is made in Awake and only removed in OnDestroy, so updates keep rebuilding the
    /// list while the object is disabled.
    /// </summary>
    void Awake()
    {
        m_gameEventListener = new ELNONEX.Event.GameEventListener();
        m_gameEventListener.ListenForEvent(EGameEvents.GAME_FRIEND_REQUEST_UPDATED, OnFriendRequestUpdate);
    }

    private ELNONEX.Event.EventResult OnFriendRequestUpdate(System.Object args)
    {
        Reset();
        CreateFriendsList();

        return null;
    }

    void OnEnable()
    {
        Reset();
        CreateFriendsList();
    }

    void OnDestroy()
    {
        if (m_gameEventListener != null)
        {
            m_gameEventListener.Destroy();
            m_gameEventListener = null;
        }
    }

    /// <summary>
    /// Destroying the rows is deferred to the end of the frame, so the old rows still exist under
    /// the root while the new ones are built in the same call.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < requests.Count; i++)
            UnityEngine.Object.Destroy(requests[i]);
        
        requests.Clear();
    }

    void CreateFriendsList()
    {
        var friendRequests = ELNONEX.Utils.Services.Get<FriendsService>().GetReceivedFriendRequest();
        if (null != friendRequests)
        {
            for (int i = 0; i < friendRequests.Count; i++)
            {
                // A request from someone already a friend gets no row.
                if (ELNONEX.Utils.Services.Get<FriendsService>().IsFriend(friendRequests[i].sender.userId))
                {
                    continue;
                }

                CreateFriend(friendRequests[i]);
            }
            var size = m_requestsListRoot.GetComponent<RectTransform>().sizeDelta;
            // Height is the full request count times 145, skipped friends included, so 3 requests
            // with 1 already a friend still give 435 with only two rows shown.
            m_requestsListRoot.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, friendRequests.Count * 145);
        }
        else
        {
            // With no request list the root is fixed at 400 high and no row is made, so the
            // default text shows.
            var size = m_requestsListRoot.GetComponent<RectTransform>().sizeDelta;
            m_requestsListRoot.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, 400);
        }

        // Counts the rows built, not the requests received, so skipped senders still leave the
        // default text on when no row remains.
        m_defaultText.SetActive(requests.Count == 0);
    }

    void CreateFriend(ELNONEX.HTTPRequests.GetPendingFriendRequests.FriendRequestData data)
    {
        GameObject obj = Instantiate(m_requestUnitPrefab) as GameObject;
        ApplyShader.ReassignShader(obj);
        // Setting the parent keeps the world transform, so scale, position and rotation are reset
        // to match the root afterwards.
        obj.transform.parent = m_requestsListRoot;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;

        FriendRequestUnit requestUnit = obj.GetComponent<FriendRequestUnit>();
        requestUnit.Initial(this, data.sender.userId, data.sender.appDisplayName);

        requests.Add(obj);
    }   
}
