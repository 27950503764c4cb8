/*
 * Shows a list of announcements as tabs sharing one message text and reports which ones were
 * viewed. Init builds a toggle for each announcement with translated text, selects the first and
 * shows its message. Selecting another tab arrives as a toggle-changed event carrying
 * AnnouncementToggleData, which swaps the message and records the id. Closing sends qualifying
 * viewed ids to the server, and a match-ready event closes the popup without that step.
 */
using System.Collections.Generic;
using System.Linq;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
public class AnnouncementUi : MonoBehaviourUi, IPopupClosed
{
	[SerializeField] private ToggleGroup ToggleGroup;
	[SerializeField] private Toggle ToggleTemplete;
	[SerializeField] private Text Message;

	private System.Action m_onBackButtonCallback = null;
	private GameEventListener m_gameEventListener = null;
	private List<GameObject> m_listToggles = new List<GameObject>();
	private List<Toggle> m_toggles = new List<Toggle>();
	/// <summary>
	/// Maps each announcement id viewed in this popup to its max_views; an id is stored only once
	/// per popup instance.
	/// </summary>
	private Dictionary<int, int> m_viewDic = new Dictionary<int, int>();
	public enum AnnouncementType
	{
		HotFixes,
		Event
	}
	/// <summary>
	/// The popup manager's close hook runs the same path as the back button, which also sends the
	/// view ids.
	/// </summary>
	public bool OnPopupClosed()
	{
		OnClose();
		return true;
	}

	private void Awake()
	{
		m_gameEventListener = new GameEventListener();
		m_gameEventListener.ListenForEvent(EGameEvents.UI_ANNOUNCEMENT_ToggleChanged, OnToggleChanged);
		m_gameEventListener.ListenForEvent(EGameEvents.RTA_MatchMaking_MatchReady, OnMatchMakingReady);
	}

	public override void Show()
	{
		
	}

	public override void Hide()
	{
		
	}

	private void OnDestroy()
	{
		if (m_gameEventListener != null)
		{
			m_gameEventListener.Destroy();
			m_gameEventListener = null;
		}
	}

	private void Update()
	{
	}

	public void OnClose()
	{
		SendViewIdsToServer();
		SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
		
		if (m_onBackButtonCallback != null)
		{
			m_onBackButtonCallback();
		}
		// Unity's overloaded equality makes this false once the component is destroyed, so the
		// window is only closed while it still exists.
		if (this != null && gameObject != null)
		{						
			PopupManager.Instance.CloseWindow(gameObject);
		}
	}

	public void Init(AnnouncementRequest.AnnouncementData announcementData, System.Action onBackButtonCallback = null)
	{
		m_onBackButtonCallback = onBackButtonCallback;
		if (announcementData == null)
		{
			return;
		}

		string firstMessage = string.Empty;
		int maxViews = 0;
		for (int i = 0; i < announcementData.m_announcementData.Count; i++)
		{
			if (announcementData.m_announcementData[i] == null)
			{
				continue;
			}
			// Reset for each entry, so an entry without data counts with max_views 0.
			maxViews = 0;
			if (announcementData.m_announcementData[i].translated != null)
			{
				if (announcementData.m_announcementData[i].data != null)
				{
					maxViews = announcementData.m_announcementData[i].data.max_views;
				}
				// Only the first translated entry is recorded here because it starts selected; the
				// others are recorded when their toggle turns on.
				if (string.IsNullOrEmpty(firstMessage))
				{
					firstMessage = announcementData.m_announcementData[i].translated.message;					
					AddViewId(announcementData.m_announcementData[i].id, maxViews);
				}				
				CreateEventToggle(announcementData.m_announcementData[i].id, announcementData.m_announcementData[i].category,
								announcementData.m_announcementData[i].translated.message, maxViews);
			}
		}

		if (m_toggles.Count > 0)
		{
			// Selects the first toggle created and shows the first message.
			m_toggles[0].isOn = true;
			Message.text = firstMessage;
		}

		UpdateToggleTextFont();
	}

	private EventResult OnToggleChanged(object evtData)
	{
		GameEventTypes.ToggleActionDataObject request = (evtData as GameEventTypes.ToggleActionDataObject);
		// Only toggles turning on are handled; events for toggles turning off are ignored.
		if (request != null && request.isOn)
		{
			AnnouncementToggleData toggleData = request.eventData as AnnouncementToggleData;
			if (toggleData != null)
			{
				Message.text = toggleData.m_message;
				AddViewId(toggleData.m_id, toggleData.m_maxViews);
			}
			
			UpdateToggleTextFont();
		}

		return null;
	}

	private EventResult OnMatchMakingReady(object data)
	{
		if (this != null && gameObject != null)
		{
			PopupManager.Instance.CloseWindow(gameObject);
		}
		return null;
	}

	private void CreateEventToggle(int id, string category, string message, int maxViews = 0)
	{
		if (string.IsNullOrEmpty(category))
		{
			RiDebug.LogError("category is missing !!!");
			return;
		}

		if (string.IsNullOrEmpty(message))
		{
			RiDebug.LogError("message is missing !!!");
			return;
		}


		// The category is compared case-insensitively: "hotfixes" uses localization key 1340 and
		// every other category uses 1341. Entries with an empty category or message get no toggle.
		int language = (category.ToLower().Equals("hotfixes")) ? 1340 : 1341;

		GameObject newToggle = GameObject.Instantiate(ToggleTemplete.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
		if (null != newToggle)
		{
			GameObjectUtils.AddChild(ToggleGroup.gameObject, newToggle);         
			newToggle.SetActive(true);

			m_toggles.Add(newToggle.GetComponent<Toggle>());

			Text toggleText = GameObjectUtils.GetChildComponent<Text>(newToggle, "Text");
			if (null != toggleText)
			{
				toggleText.text = LocalizationManager.Localize(language);                
			}

			RIToggleActionWithEventData tActionWithData = newToggle.GetComponent<RIToggleActionWithEventData>();
			if (tActionWithData != null)
			{
				AnnouncementToggleData messageData = new AnnouncementToggleData(id, message, maxViews);
				// The id, message and max views are attached to the toggle so that OnToggleChanged
				// receives them as event data.
				tActionWithData.EventData = messageData;
			}

		}
	}

	private void AddViewId(int id, int maxViews)
	{
		if (m_viewDic == null)
		{
			return;
		}

		if (!m_viewDic.ContainsKey(id))
		{
			m_viewDic.Add(id, maxViews);

			// The shared view count goes up only on the first add for each id in this popup.
			PopupManager.Instance.AnnouncementData.AddViewCounts(id);
		}
	}

	private void SendViewIdsToServer()
	{
		if (m_viewDic == null)
		{
			return;
		}

		List<AnnouncementViewRequest.RequestItem> list = new List<AnnouncementViewRequest.RequestItem>();		
		for (int i = 0; i < m_viewDic.Count; i++)
		{
			var pair = m_viewDic.ElementAt(i);
			// An id is reported while its max_views is at least its counted views: with max 3, a
			// count of 2 is sent and a count of 4 is not.
			if (pair.Value >= PopupManager.Instance.AnnouncementData.GetViewCounts(pair.Key))
			{
				AnnouncementViewRequest.RequestItem item = new AnnouncementViewRequest.RequestItem();
				item.id = pair.Key;
				list.Add(item);
			}	  			
		}

		if (list.Count > 0)
		{
			// No request is sent when no id qualifies.
			AnnouncementViewRequest.Send(list);
		}
	}

	private void UpdateToggleTextFont()
	{
		// Redraws every tab label: the selected one at size 80 in dark red, all others at size 64
		// in white.
		if (m_listToggles != null && m_toggles.Count > 0)
		{
			for (int i = 0; i < m_toggles.Count; i++)
			{
				if (null != m_toggles[i] && null != m_toggles[i].gameObject)
				{
					Text toggleText = GameObjectUtils.GetChildComponent<Text>(m_toggles[i].gameObject, "Text");
					if (null != toggleText)
					{
						if (m_toggles[i].isOn)
						{
							toggleText.fontSize = 80;
							toggleText.color = new Color(0.32156864f, 0f, 0f);
						}
						else
						{
							toggleText.color = new Color(1f, 1f, 1f);
							toggleText.fontSize = 64;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Payload carried by each toggle and read back by OnToggleChanged.
	/// </summary>
	public class AnnouncementToggleData
	{
		public int m_id;
		public int m_maxViews;
		public string m_message;
		public AnnouncementToggleData(int id, string message, int maxViews)
		{
			m_id = id;
			m_message = message;
			m_maxViews = maxViews;
		}
	}
}
}
