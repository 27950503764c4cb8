/*
 * Debug panel that launches robot clients and tracks how they spread across matches. Start looks
 * up child controls by path and wires the server toggles, the start and dump buttons, and
 * listeners for log and connect events. It then defaults the client count to 1 and sends an Auth
 * request. The start button sends the client count and selected server name in a RobotClient_Start
 * event and disables itself. Connected events count clients per match id, and the dump button
 * reports those counts as log events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using ELNONEX.Utils;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;

public class RobotClientControlPanelUI : MonoBehaviour
{
	InputField m_inputFieldServerAddr;
	InputField m_inputFieldNumClients;
	List<Toggle> m_toggles;
	GameEventListener m_eventListener;
	TMPro.TextMeshProUGUI m_logs;
	ChatViewSizeHelper m_sizeHelper;

	const string SERVER_NA = "nam-1";
	const string SERVER_KR = "asia-1";

	/// <summary>
	/// Defaults to SERVER_NA until a toggle changes it.
	/// </summary>
	string m_serverName = SERVER_NA;
	/// <summary>
	/// Maps match id to the number of connected robot clients, filled by OnClientConnected.
	/// </summary>
	Dictionary<int, int> m_numClientPerMatch = new Dictionary<int, int>();

	void Start()
	{
		m_inputFieldNumClients = GameObjectUtils.GetChildComponentByPath<InputField>(gameObject, "TextNumClients/InputField");
		m_logs = GameObjectUtils.GetChildComponentByPath<TMPro.TextMeshProUGUI>(gameObject, "Logs/Mask/Text");
		m_sizeHelper = GameObjectUtils.GetChildComponentByPath<ChatViewSizeHelper>(gameObject, "Logs/Mask/Text");

		m_toggles = new List<Toggle>();
		m_toggles.Add(GameObjectUtils.GetChildComponentByPath<Toggle>(gameObject, "Servers/Toggles/NA"));
		m_toggles.Add(GameObjectUtils.GetChildComponentByPath<Toggle>(gameObject, "Servers/Toggles/KR"));

		for (int i=0; i<m_toggles.Count; i++)
		{
			m_toggles[i].onValueChanged.AddListener(OnToggleChanged);
		}

		UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "ButtonStart"))
			.onClick = OnButtonStartClicked;

		UIEventListener.Get(GameObjectUtils.FindChildByPath(gameObject, "ButtonDump"))
			.onClick = ()=>{
			Services.Get<EventManager>().SendEvent(EGameEvents.RobotClient_LogEvent, string.Format("Total Num Matches:{0}", m_numClientPerMatch.Count));
			foreach (KeyValuePair<int, int> pair in m_numClientPerMatch)
			{
				Services.Get<EventManager>().SendEvent(EGameEvents.RobotClient_LogEvent, string.Format("Match id:{0} numClients:{1}", pair.Key, pair.Value));
			}
		};

		m_eventListener = new GameEventListener();
		m_eventListener.ListenForEvent(EGameEvents.RobotClient_Log, (object eventData)=>{
			// Each log line is appended on a new line, then the view is resized so the text fits.
			m_logs.text += "\n" + (string)eventData;
			m_sizeHelper.CorrectSize();
			return null;
		});

		m_eventListener.ListenForEvent(EGameEvents.RobotClient_Connected, OnClientConnected);

		m_inputFieldNumClients.text = "1";

		RequestSession();
	}

	void OnButtonStartClicked()
	{
		GameEventTypes.RobotManagerStart data = new GameEventTypes.RobotManagerStart();

		if (m_inputFieldNumClients != null)
		{
			// int.Parse throws a FormatException on empty or non-numeric text, and in that case no
			// start event is sent.
			data.numClients = int.Parse(m_inputFieldNumClients.text);
		}
		data.serverAddr = m_serverName;

		Services.Get<EventManager>().SendEvent(EGameEvents.RobotClient_Start, data);

		// Disabling the button prevents the same start request from being sent twice.
		GameObjectUtils.GetChildComponentByPath<Button>(gameObject, "ButtonStart").interactable = false;
	}

	void OnToggleChanged(bool value)
	{
		// The toggle value passed in is ignored; every toggle is rescanned, so the highest-indexed
		// toggle that is on wins. For example, with both on, i = 1 gives SERVER_KR. With none on,
		// the previous server name stays.
		for (int i=0; i<m_toggles.Count; i++)
		{
			if (m_toggles[i].isOn)
			{
				switch(i)
				{
				case 0:
					m_serverName = SERVER_NA;
					break;
				case 1:
					m_serverName = SERVER_KR;
					break;
				}
			}
		}
	}

	void RequestSession()
	{
		Auth.Send();
	}

	EventResult OnClientConnected(object eventData)
	{
		GameEventTypes.RobotClientConnected data = (GameEventTypes.RobotClientConnected)eventData;
		// The first connection for a match creates the entry at 0, and the increment then brings
		// it to 1.
		if (!m_numClientPerMatch.ContainsKey(data.matchId))
		{
			m_numClientPerMatch[data.matchId] = 0;
		}
		m_numClientPerMatch[data.matchId]++;
		return null;
	}
}
