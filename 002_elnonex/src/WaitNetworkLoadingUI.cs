/*
 * Runs a loading screen with a spinning icon that other code shows, hides and fills with log lines
 * through events. The constructor builds the screen and subscribes both handlers. The cancel
 * button only raises an event for other code to act on.
 */
using UnityEngine;
using System.Collections;
using ELNONEX.Event;
using ELNONEX.UI;
using ELNONEX.Utils;

public class WaitNetworkLoadingUI : ScreenBase 
{
	private GameEventListener   m_eventListener;
	private UnityEngine.UI.Text m_textLogs;
	private TMPro.TMP_Text		m_infoTxt;

	public WaitNetworkLoadingUI() 
	{
		LoadScreen("UI/WaitNetworkLoadingUI", CanvasType.Normal, false,  "ui_prefabs" );

		GameObject img_icon = GameObjectUtils.FindChild(Root, "Icon");
		// The icon turns a full 360 degrees about Z every 3 seconds at constant speed and repeats
		// without end.
		Hashtable  hTable = new Hashtable();             
		hTable.Add("amount", new Vector3(0, 0, 360));
		hTable.Add("easeType", iTween.EaseType.linear);
		hTable.Add("loopType", iTween.LoopType.loop);
		hTable.Add("time", 3.0f);
		iTween.RotateAdd(img_icon, hTable);	

		// cancel
		Transform trans_cancel = GameObjectUtils.GetChildComponent<Transform>(Root, "Cancel");
		UIEventListener.Get(trans_cancel.gameObject).onClick = OnClickCancel;

		m_textLogs = GameObjectUtils.FindChildByPath(Root, "TextLogs").GetComponent<UnityEngine.UI.Text>();
		// Both texts are cleared here so the screen only shows lines received after construction.
		m_textLogs.text = string.Empty;

		m_infoTxt = GameObjectUtils.FindChildByPath(Root, "infoTxt").GetComponent<TMPro.TMP_Text>();
		m_infoTxt.text = string.Empty;

		m_eventListener = new GameEventListener();
		m_eventListener.ListenForEvent(EGameEvents.Network_WaitingUIVisible, VisibleWaitNetworkLoadingUI);
		m_eventListener.ListenForEvent(EGameEvents.Network_Log, HandleLog);

	}

	void OnClickCancel()
	{
		Services.Get<EventManager>().SendEvent((int)EGameEvents.Network_ClosedWaitNetworlkLoadingByUI, null);
	}

	private EventResult VisibleWaitNetworkLoadingUI(object eventData)
	{
		// The payload must be a boxed bool; any other type makes the cast throw.
		bool v = (bool)eventData;
		this.Visible = v;
		return null;
	}

	private EventResult HandleLog(object eventData)
	{
		GameEventTypes.NetworkLog log = (GameEventTypes.NetworkLog)eventData;
		string s = log.msg;
		// Warnings are wrapped in yellow and errors in red rich-text color tags; every other log
		// type keeps the plain message.
		switch(log.type)
		{
		case LogType.Warning:
			s = System.String.Format("<color=yellow>{0}</color>",s); 
			break;
		case LogType.Error:
			s = System.String.Format("<color=red>{0}</color>",s); 
			break;
		}
		// Each entry is appended with a trailing newline, so the log keeps every line received so
		// far; info entries also replace infoTxt with the same, possibly colored, string.
		m_textLogs.text = m_textLogs.text + s + "\n";
		if(log.isInfo)
		{
			m_infoTxt.text = s;
		}
		return null;
	}
}
