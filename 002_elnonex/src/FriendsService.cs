/*
 * Keeps a local cache of the player's friends and of sent and received friend requests. Event
 * handlers registered in the constructor fill it when network replies arrive. Initial fires the
 * three fetches, and the handlers rebuild the lists and broadcast Friend_FriendListChanged or
 * Friend_RequestListChanged. Invite, accept, decline and list-change events mostly trigger a fresh
 * fetch rather than editing the cache. The public query methods only read these lists, so they
 * reflect the last handled reply.
 */
using System;
using System.Collections.Generic;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Utils;
using static GameEventTypes;
using ELNONEX.HTTPRequests;

public class FriendsService
{
	private GameEventListener m_eventListener = null;
	
    private List<GetFriends.FriendListData> friendsList = new List<GetFriends.FriendListData>();

    private List<GetPendingFriendRequests.FriendRequestData> friendRequestList_Sent = new List<GetPendingFriendRequests.FriendRequestData>();

    /// <summary>
    /// Requests addressed to the local player; replaced by either the pending-requests reply or the
    /// received-requests reply, whichever is handled last.
    /// </summary>
    private List<GetPendingFriendRequests.FriendRequestData> friendRequestList_Received = new List<GetPendingFriendRequests.FriendRequestData>();
	
	public FriendsService()
	{
		m_eventListener = new GameEventListener();
		m_eventListener.ListenForEvent(EGameEvents.Network_GotPendingFriendRequests, OnGotPendingFriendRequests);
		m_eventListener.ListenForEvent(EGameEvents.Network_GotRecievedFriendRequests, OnGotRecievedFriendRequests, 99);
		m_eventListener.ListenForEvent(EGameEvents.Network_GotFriends, OnGotFriends);
		m_eventListener.ListenForEvent(EGameEvents.Network_RespondedToFriendRequestDone, OnRespondedToFriendRequest);
        m_eventListener.ListenForEvent(EGameEvents.Friend_GotInvite, OnGotInvation);
        m_eventListener.ListenForEvent( EGameEvents.Friend_InviteDeclined, OnInviteDeclined, 100 );
        m_eventListener.ListenForEvent(EGameEvents.Friend_InviteAccepted, OnInviteAccepted);
        m_eventListener.ListenForEvent(EGameEvents.Friend_ListChanged, OnFriendChanged);
        m_eventListener.ListenForEvent(EGameEvents.Friend_WasUnfriended, OnUnfriended);

	}
    ~FriendsService()
    {
        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
            m_eventListener = null;
        }
	}
	
	/// <summary>
	/// Fires the three fetches without waiting; the results arrive later as events, so the lists
	/// stay empty until those are handled.
	/// </summary>
	public void  Initial()
	{
        GetFriends.Send();

		GetPendingFriendRequests.Send();

        GetRecievedFriendRequests.Send();

	}
	
	public List<long> GetFriendIds()
	{
		// Returns null, not an empty list, when there are no friends, so callers must check for
		// null.
		if (friendsList.Count == 0) 
		{
			return null;
		} 
		
		List<long> result = new List<long>(friendsList.Count);
		for (int i = 0; i < friendsList.Count; ++i) 
		{
			result.Add(friendsList[i].user.userId);
		}
		
		return result;
	}
	
	private EventResult OnGotFriends(object data)
	{
        GetFriends.GotFriendsEvent evtData = (GetFriends.GotFriendsEvent)data;
		if (evtData == null || evtData.friends == null) {
			return null;
		}
		
		// Snapshot the old IDs before the list is cleared, so only friends absent from the
		// previous reply count as new; e.g. old {1, 2} and reply {2, 3} gives newFriendIds {3}.
		List<long> existedIds = new List<long>();
		for (int i = 0; i < friendsList.Count; ++i )
		{
			existedIds.Add(friendsList[i].user.userId);
		}
		
		List<long> newFriendIds = new List<long>();
		
		friendsList.Clear();
		for (int i = 0; i < evtData.friends.Length; ++i) 
		{
			friendsList.Add(evtData.friends[i]);
			if (!existedIds.Contains(evtData.friends[i].user.userId))
			{
				newFriendIds.Add(evtData.friends[i].user.userId);
			}
		}
		
		Services.Get<EventManager>().SendEvent((int)EGameEvents.Friend_FriendListChanged, null);
						
		//get online status of these friends
		if (newFriendIds.Count > 0) {
			// Online status is requested only for newly seen friends, so the first reply queries
			// everyone and later replies query only additions.
			GetOnlineStatus.Send(newFriendIds);
		}
		return null;
					
	}
	
	//method for get all pending request
	private EventResult OnGotPendingFriendRequests(object evtData)
	{
        GetPendingFriendRequests.GotPendingFriendRequestEvent data = (GetPendingFriendRequests.GotPendingFriendRequestEvent)evtData;

        // Both lists are cleared before the null check, so a null payload empties them and still
        // raises Friend_RequestListChanged.
        friendRequestList_Sent.Clear();
        friendRequestList_Received.Clear();

        if (data != null && data.requests != null)
        {
            long localPlayerID = Services.Get<PlayerManager>().GetLocalPlayer(false).UserId;

            GetPendingFriendRequests.FriendRequestData item = null;
            for (int i = 0; i < data.requests.Length; ++i)
            {
                item = data.requests[i];
                // Each request is sorted by whether the local player is the sender or the
                // recipient; a request matching neither is dropped.
                if (item.sender != null && item.sender.userId == localPlayerID)
                {
                    friendRequestList_Sent.Add(item);
                }
                else if (item.recipient != null && item.recipient.userId == localPlayerID)
                {
                    friendRequestList_Received.Add(item);
                }
            }
        }

		Services.Get<EventManager>().SendEvent((int)EGameEvents.Friend_RequestListChanged, null);
		return null;
					
	}
	
	//method for get all incoming request
	private EventResult OnGotRecievedFriendRequests(object evtData)
	{
        // This event carries a bare array rather than an event object, and only the received list
        // is replaced; the sent list is left as it was.
        GetPendingFriendRequests.FriendRequestData[] recievedFriendRequests = (GetPendingFriendRequests.FriendRequestData[])evtData;

        friendRequestList_Received.Clear();

        if (recievedFriendRequests != null)
        {
            long localPlayerID = Services.Get<PlayerManager>().GetLocalPlayer(false).UserId;

            for (int i = 0; i < recievedFriendRequests.Length; ++i)
            {
                GetPendingFriendRequests.FriendRequestData item = recievedFriendRequests[i];
                friendRequestList_Received.Add(item);
            }
        }

		Services.Get<EventManager>().SendEvent((int)EGameEvents.Friend_RequestListChanged, null);
		return null;
					
	}

	//public methods for the friend service client
	public void RemoveFriend(long userID)
	{
		// The first matching friend is dropped from the cache at once, before the delete request
		// is sent; no list-changed event is raised here.
		for (int i = 0; i < friendsList.Count; ++i)
		{
			if (friendsList[i].user.userId == userID)
			{
				friendsList.RemoveAt(i);

				break;
			}
		}

        SendDeleteFriendRequest.Send(userID);
	}

	private EventResult OnRespondedToFriendRequest(object evtData)
	{
		// Instead of editing the lists, the whole pending set is fetched again and rebuilt when
		// the reply arrives.
		GetPendingFriendRequests.Send();
		return null;

	}
	
	//public functions to get data
	public bool IsFriend(long userID)
	{
		if (friendsList == null) {
			return false;
		}
		for (int i = 0; i < friendsList.Count; ++i) 
		{
			if (friendsList[i].user.userId == userID)
			{
				return true;
			}
		}
		
		return false;
		
				
	}
	
	public bool HasSentRequest(long userID)
	{
		if (friendRequestList_Sent == null) {
			return false;
		}
		
		for (int i = 0; i < friendRequestList_Sent.Count; ++i) 
		{
			if (friendRequestList_Sent[i].recipient.userId == userID)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public bool HasRequest()
	{
		if (friendRequestList_Received == null || friendRequestList_Received.Count == 0) {
			return false;		
		}
			
		// Received requests from users already in friendsList are ignored, so this is true only
		// when some sender is not yet a friend.
		for (int i = 0; i < friendRequestList_Received.Count; ++i)
		{
			if (!IsFriend(friendRequestList_Received[i].sender.userId))
			{
				return true;
			}
		}
		
		return false;
		
	}
	
	public int NumOfFriendRequest()
	{
		if (friendRequestList_Received == null || friendRequestList_Received.Count == 0) 
		{
			return 0;		
		}
		
		// Same filter as HasRequest: with received requests from users 5 and 7 and only 5 already
		// a friend, the result is 1.
		int result = 0;
		for (int i = 0; i < friendRequestList_Received.Count; ++i)
		{
			if (!IsFriend(friendRequestList_Received[i].sender.userId))
			{
				++result;
			}
		}
		
		return result;
		
	}
	
	public List<GetFriends.FriendListData> GetFriendsList()
	{
		// Returns the cached list itself, not a copy, so callers see it cleared and refilled by
		// later replies, and any change they make alters the cache.
		return friendsList;
	}

    public List<GetPendingFriendRequests.FriendRequestData> GetReceivedFriendRequest()
    {
        return friendRequestList_Received;
    }
	
	EventResult OnFriendChanged(object eventData)
	{
      GetFriends.Send();
        return null;
	}

    EventResult OnUnfriended ( object evtData )
	{
        FriendInviteData data = (FriendInviteData)evtData;
        
		// Matching entries are removed straight from the cache and the change is announced,
		// without a refetch.
		for (int i = 0; i < friendsList.Count; ++i)
		{
			if (friendsList[i].user.userId == data.userId)
			{
				friendsList.RemoveAt(i);
			}
		}
		
		ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Friend_FriendListChanged, null);
	
        return null;
	}

	//Friend request back end
	EventResult OnGotInvation( object eventData )
    {
        FriendInviteData inviteData = (FriendInviteData)eventData;

		// The invite is not stored; it only raises a badge notification whose text is localized
		// string 325 formatted with the sender's name.
		ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Friend_ShowBadgeNoti, 
		                                                         new GameEventTypes.FriendRequest() 
		{
	        show = true, 
	        text = string.Format(LocalizationManager.Localize(325), inviteData.userName), 
	        userID = inviteData.userId
		});
		
		return null;
    }

	EventResult OnInviteDeclined(object eventData)
	{
		FriendInviteData data = (FriendInviteData)eventData;
        
		// The first sent request to the declining user is removed at once; the pending list is
		// then refetched, which rebuilds both request lists.
		for (int i = 0; i < friendRequestList_Sent.Count; ++i)
		{
			if (friendRequestList_Sent[i].recipient.userId == data.userId)
			{
				friendRequestList_Sent.RemoveAt(i);
			   break;
			}
		}
		
		GetPendingFriendRequests.Send();
		
		return null;
	}

    EventResult OnInviteAccepted(object eventData)
    {
        // Acceptance affects both requests and friendships, so both are refetched.
        GetPendingFriendRequests.Send();
        GetFriends.Send();

		return null;
    }

}
