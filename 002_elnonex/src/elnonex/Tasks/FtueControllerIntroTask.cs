/*
 * Shows or hides per-control FTUE introduction panels on a popup-canvas view in response to game
 * events. The constructor requests the view prefab from the "ui_ftue" bundle and subscribes six
 * events. Each event goes to a handler that toggles one panel with the event's bool payload. Until
 * the load callback assigns the view, every handler and Show return without effect, so events
 * raised before then are dropped. Pause and Resume transition the view out and in.
 */
using UnityEngine;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using ELNONEX.Event;
using ELNONEX.StateManagement;

namespace ELNONEX.Tasks
{
	/// <summary>
	/// FTUE controller introduction task.
	/// Controls the introduction view logic.
	/// </summary>
	public class FtueControllerIntroTask : ELNONEX.StateManagement.Task
	{
		public const string UI_PREFAB_PATH = "Converted/FtueControllerIntroUI.prefab";

		FtueControllerIntroView m_view = null;

		public FtueControllerIntroTask()
		{
			Services.Get<ResourceManager>().LoadUIFromBundle<FtueControllerIntroView> (
				UI_PREFAB_PATH, 
				MainUiManager.Instance.UiPopupCanvas,
				null,
				(FtueControllerIntroView result) => {
					// This is the only place the view is set; it stays null until this callback
					// runs.
					m_view = result;
				},
				"ui_ftue",
				true);

			ListenForEvent (EGameEvents.FTUE_SHOW_GAS_INTRODUCTION, OnShowGasIntroduction);
			ListenForEvent (EGameEvents.FTUE_SHOW_STEER_INTRODUCTION, OnShowSteerIntroduction);
			ListenForEvent (EGameEvents.FTUE_SHOW_BOOST_INTRODUCTION, OnShowBoostIntroduction);
			ListenForEvent (EGameEvents.FTUE_SHOW_JUMP_INTRODUCTION, OnShowJumpIntroduction);
			ListenForEvent (EGameEvents.FTUE_SHOW_CAMERA_INTRODUCTION, OnShowCameraSwitchIntroduction);
			ListenForEvent (EGameEvents.FTUE_SHOW_FLIP_INTRODUCTION, OnShowFlipIntroduction);
		}

		public override void Destroy()
		{
			base.Destroy();

			// The view may still be null if loading never completed, so it is destroyed only when
			// present.
			if (null != m_view) 
			{
				m_view.Destroy ();
			}
		}

		public override void Pause()
		{
			Show(false);
		}

		public override void Resume()
		{
			Show(true);
		}

		public override void Show(bool show)
		{
			if (null == m_view) return;

			if (show) 
			{
				m_view.TransitionIn(null);
			} 
			else 
			{
				m_view.TransitionOut(null);
			}
		}

		public override void Update(float deltaTime) { }

		#region Event Listener

		EventResult OnShowGasIntroduction(object eventData)
		{
			if (null == m_view) return null;

			// The payload must be a boxed bool: true shows the gas panel and false hides it, and
			// any other type throws on the cast. The five handlers below follow the same pattern.
			m_view.SetGasIntroActive ((bool)eventData);

			return null;
		}

		EventResult OnShowSteerIntroduction(object eventData)
		{
			if (null == m_view) return null;

			m_view.SetSteerIntroActive ((bool)eventData);

			return null;
		}

		EventResult OnShowBoostIntroduction(object eventData)
		{
			if (null == m_view) return null;

			m_view.SetBoostIntroActive ((bool)eventData);

			return null;
		}

		EventResult OnShowJumpIntroduction(object eventData)
		{
			if (null == m_view) return null;

			m_view.SetJumpIntroActive ((bool)eventData);

			return null;
		}

		EventResult OnShowCameraSwitchIntroduction(object eventData)
		{
			if (null == m_view) return null;

			m_view.SetCameraSwitchIntroActive ((bool)eventData);

			return null;
		}

		EventResult OnShowFlipIntroduction(object eventData)
		{
			if (null == m_view) return null;

			m_view.SetFlipIntroActive ((bool)eventData);

			return null;
		}

		#endregion
	}
}
