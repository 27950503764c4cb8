/*
 * Represents one chat channel tab. Init stores the channel id and label; a click plays a sound and
 * broadcasts the id; SetPressed switches between the on and off looks. On Start it subscribes to
 * chat notification updates and shows an unread badge whose count ChatManager gives for its own
 * channel id, and OnDestroy drops that subscription. Init must run before Start, because Start
 * reads the stored id.
 */
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

public class ChatChannelTabUI : MonoBehaviour
{
    [SerializeField]
    private TMPro.TMP_InputField m_inputField;

	[SerializeField]
	private TMPro.TextMeshProUGUI m_textLabel;

    [SerializeField]
    private Color m_textLabelClickedColor;

    [SerializeField]
    private Image m_imageOn;

    [SerializeField]
    private Image m_imageOff;

    [SerializeField]
    private GameObject m_notifIcon;

    [SerializeField]
    private TMPro.TextMeshProUGUI m_textNotifCount;

    /// <summary>
    /// Channel id set by Init. It filters notification events and is the payload of the click
    /// event.
    /// </summary>
    private string m_id;
    private bool m_isGroupChannel;
    private bool m_isOn;
    private GameEventListener m_eventListener;

    void Start()
    {
        PointerEventTrigger.Get(this.gameObject).OnClick = this.OnClicked;
        // The optional input field is hidden and made non-clickable at start.
        if (m_inputField != null)
        {
			SetLabelInteractable (false);
        }

        m_eventListener = new GameEventListener();
        m_eventListener.ListenForEvent(EGameEvents.Chat_NotificationsUpdate, this.OnChatNotifUpdate);
        // Shows the count already pending for this channel before any update event arrives.
        UpdateNotifCount(m_id);
    }

    void OnDestroy()
    {
        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
            m_eventListener = null;
        }
    }

	public void Init(string id, string label, bool isGroupChannel)
    {
        m_id = id;
		m_isGroupChannel = isGroupChannel;

		if (m_inputField != null)
		{
			m_inputField.text = label;
		}

		SetDisplayName (label);
    }

    public string GetId()
    {
        return m_id;
    }

    public void SetPressed(bool pressed)
    {
        if(m_imageOn != null)
        {
            m_imageOn.enabled = pressed;
        }

        if(m_imageOff != null)
        {
            m_imageOff.enabled = !pressed;
        } 

		if (m_textLabel != null) {
			// The pressed tab uses the configured colour; every other tab goes back to white.
			m_textLabel.color = pressed ? m_textLabelClickedColor : Color.white;
		}

	    m_isOn = pressed;
    }

	public void SetDisplayName(string displayName)
	{
		if (m_textLabel != null) {
	    	m_textLabel.text = displayName;

	   	    // A label that is exactly a large plus sign is raised 15 units; any other label sits
	   	    // at zero.
	   	    if (m_textLabel.text == "<SIZE=100>+</SIZE>")
	   	    {
		   	    ((RectTransform)m_textLabel.transform).anchoredPosition = new Vector2 (0.0f, 15.0f);
	        }
	        else
	        {
		        ((RectTransform)m_textLabel.transform).anchoredPosition = new Vector2(0.0f, 0.0f);
		    }
    	}
	}

	public void isDefaultClicked()
	{

	}

    void OnClicked()
    {
        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false);
        Services.Get<EventManager>().SendEvent(EGameEvents.ChatChannelTabsRootUI_OnChannelClicked, m_id);
    }

	void SetLabelInteractable(bool interactable)
	{
		m_inputField.interactable = (interactable);
		(m_inputField.placeholder as TMPro.TextMeshProUGUI).raycastTarget = (interactable);
		m_inputField.textComponent.raycastTarget = (interactable);
		m_inputField.gameObject.SetActive(interactable);
	}

    void UpdateNotifCount(string channelName)
    {
        // Events for other channels are ignored, since every tab hears every update.
        if(channelName.Equals(m_id))
        {
            int notifCount = ELNONEX.Utils.Services.Get<ELNONEX.ChatManager>().GetChannelNotifCount(channelName);
            // The badge hides at a count of zero, but its text is still updated.
            m_notifIcon.SetActive(notifCount > 0);
            m_textNotifCount.text = notifCount.ToString();
        }
    }

    EventResult OnChatNotifUpdate(object eventData)
    {
        GameEventTypes.ChatNotificationsData data = (GameEventTypes.ChatNotificationsData)eventData;
        UpdateNotifCount(data.channelID);
        return null;
    }
}
