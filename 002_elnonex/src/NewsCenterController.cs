/*
 * Queues incoming challenge and friend requests and shows them one at a time in the news center
 * UI. Requests arrive as events in HandleRequest, where each gets an expiry time, muted friend
 * requesters are declined, and duplicates are dropped before the request joins m_requests.
 * CheckAndShowRequest pops the queue head and starts a timed chain: RequestStartAnim,
 * OnRequestStartMoveFinish, NotificatedImgMove, ShowRequest. ShowRequest then schedules an
 * auto-close after 30 s. OK, dismiss and friend-response events answer the request and call
 * HideRequest, which clears the m_showingRequest flag that CheckAndShowRequest needs before it
 * will show the next request. Lobby_OnInit must fire before any request is shown, because it
 * supplies m_newsCenterUI.
 */
using System.Collections.Generic;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Utils;

using System;

using UnityEngine;
using UnityEngine.UI;
using ri;
using HTTPRequests = ELNONEX.HTTPRequests;
public class NewsCenterController : MonoBehaviour
{
	/// <summary>
	/// The shown methods switch on NewsCenterServices.RequestType rather than on this nested enum.
	/// </summary>
	public enum RequestType
	{
		CHANLLENGE,
		FRIEND
	}

	/// <summary>
	/// True from the start of RequestStartAnim until HideRequest; while it is set,
	/// CheckAndShowRequest leaves new requests waiting in m_requests.
	/// </summary>
	private bool m_showingRequest;
	private ELNONEX.Event.GameEventListener m_eventListener;

	private NewsCenterUI m_newsCenterUI;

	public NewsCenterUI m_NewsCenterUI
	{
		get { return m_newsCenterUI; }
	}

	/// <summary>
	/// Format string for a highlighted name followed by a message. It takes two arguments, {0} and
	/// {1}.
	/// </summary>
	private string m_textFormat = " <color=#FFDC4A>{0}:</color> {1}";

	private float m_stayTime = 2.0f;
	private float m_currentCheckTime;
	private float m_checkTime = 1.0f;
	
	/// <summary>
	/// Lifetime of a challenge request, in seconds, before it counts as timed out. Awake may
	/// replace this default from stadium data.
	/// </summary>
	private int m_ignoreChallengeTime = 180;

	private void Awake()
	{
		// Keeps an existing listener if one is already assigned, so the handlers below are
		// registered on that listener.
		if (null == m_eventListener)
		{
			m_eventListener = new ELNONEX.Event.GameEventListener();
		}
		m_eventListener.ListenForEvent(EGameEvents.Lobby_OnInit, OnLobbyInit);
		m_eventListener.ListenForEvent(EGameEvents.NewsCenter_AddRequest, HandleRequest);
		m_eventListener.ListenForEvent(EGameEvents.NewsCenter_RequestOK, OnRequestOK);
		m_eventListener.ListenForEvent(EGameEvents.NewsCenter_RequestDismiss, OnRequestDismiss);
		m_eventListener.ListenForEvent(EGameEvents.Network_RespondedToFriendRequestDone, OnRespondedToFriendRequestDone);
		
		//get data
		StadiumResDataRoot stadiumData = Services.Get<StadiumDataService>().stadiumData;
		// Reads match_making_time from stadium data entry 5 only when that key exists. Otherwise
		// the 180-second default stays.
		if (stadiumData.m_StadiumDataRoot.m_dataMap.ContainsKey(5))
		{
			StadiumData data = stadiumData.m_StadiumDataRoot.m_dataMap[5];
			m_ignoreChallengeTime = data.data.match_making_time;
		}
	}

	/// <summary>
	/// FIFO queue of requests waiting to be shown. The head, index 0, is always the next candidate
	/// for CheckAndShowRequest.
	/// </summary>
	private List<GameEventTypes.NewsCenterRequestBase> m_requests = new List<GameEventTypes.NewsCenterRequestBase>();
	private GameEventTypes.NewsCenterRequestBase m_currentRequest;

	private bool IsRequestTimeout(GameEventTypes.NewsCenterRequestBase p_request)
	{
		// rejectTime is set in HandleRequest as EpocTime plus an offset in milliseconds. A request
		// is timed out once that moment has passed.
		if (p_request.rejectTime < Timer.EpocTime())
		{
			return true;
		}
		return false;
	}

	private void OnDestroy()
	{
		if (null != m_eventListener)
		{
			m_eventListener.Destroy();
		}
	}

	private void OnDisable()
	{
		// Skips the hide when no MainUiManager instance exists.
		if (null == MainUiManager.Instance)
		{
			return;
		}

		MainUiManager.Instance.HideNewsCenterUI();
	}

	private void Update()
	{
	}

	private void TestRequest()
	{
		if (Input.GetKeyDown(KeyCode.Z))
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.NewsCenter_AddRequest, new GameEventTypes.FriendRequest()
			{
				show = true, text = string.Format(LocalizationManager.Localize(325),"test"), userID = 0L
			});
		}
	}

	/// <summary>
	/// Shows the request start animation.
	/// </summary>
	private void RequestStartAnim()
	{
		// Does not start the animation while a popup whose name contains "GachaSlot" is on top, or
		// while the engine is in BulletPhysWorldState. Returning here leaves m_showingRequest
		// false, so the next CheckAndShowRequest call takes the following queued request.
		if (PopupManager.Instance.GetCurrentPopupName().Contains("GachaSlot"))
		{
			return;
		}
		
		if (RiEngine.Instance.StateMgr.CurrentState is ELNONEX.StateManagement.BulletPhysWorldState)
		{
			return;
		}

		// Set before the animation chain starts, so any request that arrives during the animation
		// is queued instead of shown.
		m_showingRequest = true;
		m_newsCenterUI.GetRequestNotificatedImgBright().gameObject.SetActive(false);
		m_newsCenterUI.SetVisible(true);

		// Challenges and other request types get different background tints, both at alpha 215.
		if (m_currentRequest.type == NewsCenterServices.RequestType.CHANLLENGE)
		{
			m_newsCenterUI.GetRequestBG().color = new Color32(0, 7, 51, 215);
		}
		else
		{
			m_newsCenterUI.GetRequestBG().color = new Color32(2, 51, 0, 215);
		}
		m_newsCenterUI.GetRequestBG().gameObject.SetActive(true);

		m_newsCenterUI.GetRequestNotificatedImg().canvasRenderer.SetAlpha(1.0f);
		// The notification image starts 200 units below its anchor and slides up to 0 in 0.3 s.
		// OnRequestStartMoveFinish continues the chain.
		m_newsCenterUI.GetRequestNotificatedImg().rectTransform.anchoredPosition = new Vector2(0, -200);
		LeanTween.moveY(m_newsCenterUI.GetRequestNotificatedImg().rectTransform, 0f, 0.3f).setOnComplete(OnRequestStartMoveFinish);
	}
	/// <summary>
	/// Called when [request start move finish].
	/// </summary>
	private void OnRequestStartMoveFinish()
	{
		m_newsCenterUI.GetRequestNotificatedImgBright().gameObject.SetActive(true);
		// Pulses the bright overlay's alpha between its current value and 0.1 in 0.15 s ping-pong
		// loops. The 0.6 s timer below then hides it in NotificatedImgMove.
		LeanTween.alpha(m_newsCenterUI.GetRequestNotificatedImgBright().rectTransform, 0.1f, 0.15f).setLoopPingPong(4);
		Services.Get<TimerManager>().Schedule(0.6f, NotificatedImgMove);
	}

	private void NotificatedImgMove(Timer timer)
	{
		m_newsCenterUI.GetRequestNotificatedImgBright().gameObject.SetActive(false);
		// Slides the image 1000 units to the right over 0.4 s while the request content is shown
		// at the same time.
		LeanTween.moveX(m_newsCenterUI.GetRequestNotificatedImg().rectTransform, 1000, 0.4f);
		ShowRequest();
	}

	private void ShowRequest()
	{
		m_newsCenterUI.ShowRequest(m_currentRequest);
		
		// The request itself is passed as timer data, so OnAutoClose removes exactly that request
		// after 30 s even if another one is current by then.
		Services.Get<TimerManager>().Schedule(30.0f, OnAutoClose, m_currentRequest);
	}
	
	/// <summary>
	/// Return after auto close
	/// </summary>
	/// <param name="timer"></param>
	private void OnAutoClose(Timer timer)
	{
		GameEventTypes.NewsCenterRequestBase currentData = (GameEventTypes.NewsCenterRequestBase)timer.Data;
		// If the request was already answered, the queue search and the current-request check both
		// find no match and nothing is hidden. CheckAndShowRequest still runs and may start the
		// next request.
		HandleRemoveRequest(currentData);
		CheckAndShowRequest();
	}
	
	/// <summary>
	/// Called when [lobby initialize].
	/// </summary>
	/// <param name="eventData">Event data.</param>
	private EventResult OnLobbyInit(System.Object eventData)
	{
		MainUiManager.Instance.ShowNewsCenterUI();
		// m_newsCenterUI is only assigned here, so the animation and hide methods depend on
		// Lobby_OnInit having fired first.
		m_newsCenterUI = MainUiManager.Instance.NewsCenterUI;
		m_newsCenterUI.GetRequestBG().gameObject.SetActive(false);
		
		return null;
	}

	/// <summary>
	/// Handles the request.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	private EventResult HandleRequest(System.Object eventData)
	{
		var requestData = eventData as GameEventTypes.NewsCenterRequestBase;
		// A request sent with show false acts as a withdrawal: it is removed from the queue, or
		// hidden if current, and is not queued.
		if (!requestData.show)
		{
			HandleRemoveRequest(requestData);
			return null;
		}
		
		switch (requestData.type)
		{
		case NewsCenterServices.RequestType.CHANLLENGE:
			RiDebug.Log("made challenge news item");
			
			//set the request time, if time out, auto reject request
			requestData.rejectTime = Timer.EpocTime() + (m_ignoreChallengeTime * 1000);
				
			var challengeRequestData = requestData as GameEventTypes.ChallengeSetupInvitationUI;

			break;
		case NewsCenterServices.RequestType.FRIEND:
			RiDebug.Log("made friend news item");
		    var friendRequestData = requestData as GameEventTypes.FriendRequest;
            
		    // Requests from muted users are declined automatically after 1 s and never enter the
		    // queue.
		    if (Services.Get<ChatManager>().IsMutedUser(friendRequestData.userID))
		    {
		        Services.Get<TimerManager>().Schedule(1f, (t) =>
		        {
		            HTTPRequests.RespondToFriendRequest.Send(friendRequestData.userID, false);
                    RiDebug.Log("[Friend] Auto reject the friend request from muted players");
                });
                return null;
		    }
		    
		    //Dispatch a event to refresh the friend request
			HTTPRequests.GetRecievedFriendRequests.Send();
			
			//if user will not response it within 10s, the friend request is time out and auto return false
			requestData.rejectTime = Timer.EpocTime() + (1000 * 10);
			break;
		}

		// Skips the request if it matches the one currently shown, as judged by IsSameRequest, or
		// any queued one. Only new requests are queued and trigger a display attempt.
		if (null == m_currentRequest || !m_currentRequest.IsSameRequest(requestData))
		{
			bool hadSameRequest = false;

			for (int i = 0; i < m_requests.Count; i++)
			{
				if (m_requests[i].IsSameRequest(requestData))
				{
					hadSameRequest = true;
					break;
				}
			}

			if (!hadSameRequest)
			{
				m_requests.Add(requestData);
				CheckAndShowRequest();
			}
		}

		return null;
	}

	/// <summary>
	/// Checks and shows request.
	/// </summary>
	private void CheckAndShowRequest()
	{
		//stop request while user is new
		if (FtueMatchTrainingController.ShouldStart())
		{
			RiDebug.Log("User is a newb, not passed the FTUE, should not show challenge request");
			return;
		}
		
		// Pops the queue head. Heads that have timed out, or challenges that ChallengeManager
		// reports as finished, are dropped, and the method recurses until one is shown or the
		// queue is empty.
		if (!m_showingRequest)
		{
			RiDebug.Log("not showing a request, will add one");
			
			if (m_requests.Count <= 0)
			{
				return;
			}

			if (IsRequestTimeout(m_requests[0]))
			{
				RiDebug.Log(String.Format("Request is timeout, msg : {0}", m_requests[0].text));
				m_requests.RemoveAt(0);
				CheckAndShowRequest();
			} 
            //Checks if the challenge is finished.
            else if (m_requests[0] is GameEventTypes.ChallengeSetupInvitationUI)
            {
                var _challengeData = m_requests[0] as GameEventTypes.ChallengeSetupInvitationUI;
                var _challenge = Services.Get<ELNONEX.Challenge.ChallengeManager>().GetChallengeData(_challengeData.challengeId);
                //Challenges within League_Challenges is not in ChallengeManager
                if (_challenge != null && _challenge.IsFinished())
                {
                    RiDebug.Log(String.Format("Challenge is finished, id : {0}, msg : {1}", _challengeData.challengeId, _challengeData.text));
                    m_requests.RemoveAt(0);
		            CheckAndShowRequest();
                }
                else
                {
                    m_currentRequest = new GameEventTypes.NewsCenterRequestBase();
                    m_currentRequest = m_requests[0];
                    m_requests.RemoveAt(0);

                    RequestStartAnim();
                }
		    }
			else
			{				
				m_currentRequest = m_requests[0];
				m_requests.RemoveAt(0);

				RequestStartAnim();
			}
		}
		else
		{
			RiDebug.Log("There's already a request showing");
		}
	}

	/// <summary>
	/// Removes the request.
	/// </summary>
	/// <param name="requestData">Request data.</param>
	private void HandleRemoveRequest(GameEventTypes.NewsCenterRequestBase requestData)
	{
		if (null == requestData)
		{
			return;
		}

		// Removes only the first queued match, then checks separately whether the request is the
		// one on screen.
		for (int i = 0; i < m_requests.Count; i++)
		{
			if (m_requests[i].IsSameRequest(requestData))
			{
				RemoveRequest(requestData,i);		
				break;
			}
		}

		HandleRemoveCurrentRequest(requestData);
	}

	private void HandleRemoveCurrentRequest(GameEventTypes.NewsCenterRequestBase requestData)
	{
		if (null != m_currentRequest && m_currentRequest.IsSameRequest(requestData))
		{
			HideRequest();
		}
	}
	
	private void RemoveRequest(GameEventTypes.NewsCenterRequestBase requestData ,int requestIdx)
	{
		// Guards against an index that is out of range.
		if (requestIdx < 0 || requestIdx >= m_requests.Count)
		{
			return;
		}
		
		m_requests.RemoveAt(requestIdx);
	}

	private EventResult OnRequestOK(System.Object eventData)
	{
		var data = (GameEventTypes.NewsCenterRequestBase)eventData;
		
		switch (data.type)
		{
		case NewsCenterServices.RequestType.CHANLLENGE:
			GameEventTypes.ChallengeSetupInvitationUI challengeData = (GameEventTypes.ChallengeSetupInvitationUI)data;
			Services.Get<EventManager>().SendEvent(EGameEvents.Challenge_AcceptChallenge, challengeData.challengeId);			

			// After a challenge is accepted, every still-queued request is broadcast as
			// NewsCenter_ClearRequests. m_requests itself is not modified here.
			if (null != m_requests && m_requests.Count > 0)
			{
				for (int i = 0; i < m_requests.Count; i++)
				{
					Services.Get<EventManager>().SendEvent(EGameEvents.NewsCenter_ClearRequests, m_requests[i]);
				}
			}

			break;
		case NewsCenterServices.RequestType.FRIEND:
			GameEventTypes.FriendRequest friendData = (GameEventTypes.FriendRequest)data;
			HTTPRequests.RespondToFriendRequest.Send(friendData.userID, true);
            //Notice friend panel to show that we are friends
            Services.Get<EventManager>().SendEvent(EGameEvents.FriendsList_SentFriendRequestDone, friendData.userID);
			break;
		}
			
		// Runs for every request type and ends the showing state, but does not start the next
		// queued request.
		HideRequest();

		return null;
	}

	private EventResult OnRequestDismiss(System.Object eventData)
	{
		var data = (GameEventTypes.NewsCenterRequestBase)eventData;

		if (null != data)
		{
			switch (data.type)
			{
				case NewsCenterServices.RequestType.CHANLLENGE:
					GameEventTypes.ChallengeSetupInvitationUI challengeData = (GameEventTypes.ChallengeSetupInvitationUI)data;
					Services.Get<EventManager>().SendEvent(EGameEvents.Challenge_RejectChallenge, challengeData.challengeId);
					break;
				case NewsCenterServices.RequestType.FRIEND:
					GameEventTypes.FriendRequest friendData = (GameEventTypes.FriendRequest)data;
					HTTPRequests.RespondToFriendRequest.Send(friendData.userID, false);
					break;
			}
		}
		else
		{
			RiDebug.LogWarning("Dismiss data is null!");
		}

		// Unlike OnRequestOK, dismissal also removes the request and then tries to show the next
		// one.
		HandleRemoveRequest(data);
		CheckAndShowRequest();

		return null;
	}

	private void HideRequest()
	{
		m_showingRequest = false;
		m_newsCenterUI.HideRequest();
		m_currentRequest = null;

		if (m_requests.Count == 0)
		{
			// The background stays active while requests are still queued.
			m_newsCenterUI.GetRequestBG().gameObject.SetActive(false);
		}
	}

	private EventResult OnRespondedToFriendRequestDone(System.Object data)
	{
		HideRequest();

		return null;
	}
}
