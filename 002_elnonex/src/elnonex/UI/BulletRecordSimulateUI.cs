/*
 * Builds a debug screen for recorded physics playback. Its controls only raise Simulate_* events
 * through EventManager and do not act on playback themselves: six buttons each send their own
 * click event, and four toggles forward their new bool value. The play button also flips its own
 * label, and SetDebugInfoText lets listeners show status text.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;

namespace ELNONEX.UI
{
	public class BulletRecordSimulateUI : ScreenBase
	{
		Text m_playBtnTxt;
		Text m_debugInfo;
		Toggle m_serverToggle;
		bool m_isPlay;

		public BulletRecordSimulateUI() : base()
		{
			// Root can be used only after LoadScreen, so every lookup below depends on this call
			// coming first.
			LoadScreen("Prefabs/BulletRecordSimulateUI", CanvasType.Normal);
			m_playBtnTxt = GameObjectUtils.GetChildComponentByPath<Text>(Root, "PlayBtn/Text");
			m_debugInfo = GameObjectUtils.GetChildComponentByPath<Text>(Root, "DebugInfo");

			UIEventListener.Get(GameObjectUtils.FindChild(Root, "PlayBtn")).onClick = OnPlayBtnClick;
			UIEventListener.Get(GameObjectUtils.FindChild(Root, "PauseBtn")).onClick = OnPauseBtnClick;
			UIEventListener.Get(GameObjectUtils.FindChild(Root, "RecordBtn")).onClick = OnRecordBtnClick;
			UIEventListener.Get(GameObjectUtils.FindChild(Root, "StopBtn")).onClick = OnStopBtnClick;
			UIEventListener.Get(GameObjectUtils.FindChild(Root, "ForwardBtn")).onClick = OnForwardBtnClick;
			UIEventListener.Get(GameObjectUtils.FindChild(Root, "BackwardBtn")).onClick = OnBackwardBtnClick;
			m_serverToggle = GameObjectUtils.GetChildComponentByPath<Toggle>(Root, "Toogles/Server");
			// The toggle callbacks capture this one EventManager instance, looked up at
			// construction, whereas the button handlers look it up again on every click.
			Event.EventManager evtMan = Services.Get<Event.EventManager>();
			m_serverToggle.onValueChanged.AddListener((arg0) => { evtMan.SendEvent(EGameEvents.Simulate_ServerToggleChanged, arg0); });

			Toggle beforeToggle = GameObjectUtils.GetChildComponentByPath<Toggle>(Root, "Toogles/Before");
			beforeToggle.onValueChanged.AddListener((arg0) => { evtMan.SendEvent(EGameEvents.Simulate_BeforeToggleChanged, arg0); });

			Toggle afterToggle = GameObjectUtils.GetChildComponentByPath<Toggle>(Root, "Toogles/After");
			afterToggle.onValueChanged.AddListener((arg0) => { evtMan.SendEvent(EGameEvents.Simulate_AfterToggleChanged, arg0); });

			Toggle pureToggle = GameObjectUtils.GetChildComponentByPath<Toggle>(Root, "Toogles/Pure");
			pureToggle.onValueChanged.AddListener((arg0) => { evtMan.SendEvent(EGameEvents.Simulate_PureToggleChanged, arg0); });
		}

		public void SetDebugInfoText( string info )
		{
			m_debugInfo.text = info;
		}

		public void OnPlayBtnClick()
		{
			// m_isPlay starts false, so the first click shows Pause. The click event is sent on
			// every click whichever label is shown, and the pause button leaves this flag
			// untouched.
			m_isPlay = !m_isPlay;
			if(m_isPlay == true)
			{
				m_playBtnTxt.text = "Pause";
			}
			else
			{
				m_playBtnTxt.text = "Play";
			}

			Services.Get<Event.EventManager>().SendEvent(EGameEvents.Simulate_PlayBtnClick);
		}

		public void OnPauseBtnClick()
		{
			Services.Get<Event.EventManager>().SendEvent(EGameEvents.Simulate_PauseBtnClick);
		}

		public void OnRecordBtnClick()
		{
			Services.Get<Event.EventManager>().SendEvent(EGameEvents.Simulate_RecordBtnClick);
		}

		public void OnStopBtnClick()
		{
			Services.Get<Event.EventManager>().SendEvent(EGameEvents.Simulate_StopBtnClick);
		}

		public void OnForwardBtnClick()
		{
			Services.Get<Event.EventManager>().SendEvent(EGameEvents.Simulate_ForwardBtnClick);
		}

		public void OnBackwardBtnClick()
		{
			Services.Get<Event.EventManager>().SendEvent(EGameEvents.Simulate_BackwardBtnClick);
		}
	}
}
