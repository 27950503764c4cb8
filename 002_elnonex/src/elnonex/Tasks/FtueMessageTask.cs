/*
 * Drives the FTUE message popup. The constructor loads its view from the "ui_ftue" bundle onto the
 * popup canvas and subscribes four events that set the message's visibility, position, text and OK
 * button. Handlers unbox the payload to the type the view setter takes and do nothing while the
 * view is still null.
 */
using UnityEngine;
using ELNONEX.UI.Views;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.StateManagement;

namespace ELNONEX.Tasks
{
	/// <summary>
	/// FTUE message task.
	/// Control the information logic.
	/// </summary>
	public class FtueMessageTask : ELNONEX.StateManagement.Task
	{
		const string UI_PREFAB_PATH = "Converted/FtueMessageUI.prefab";

		FtueMessageView m_view = null;

		public FtueMessageTask()
		{
			Services.Get<ResourceManager>().LoadUIFromBundle<FtueMessageView>
			(
				UI_PREFAB_PATH, 
				MainUiManager.Instance.UiPopupCanvas,
				null,
				(FtueMessageView result) => 
				{
					m_view = result;
				},
				"ui_ftue",
				true
			);

			ListenForEvent (EGameEvents.FTUE_MESSAGE_SET_PARENT, OnSetParent);
			ListenForEvent (EGameEvents.FTUE_MESSAGE_SET_POSITION, OnSetPosition);
			ListenForEvent (EGameEvents.FTUE_MESSAGE_SET_TEXT, OnSetText);
			ListenForEvent (EGameEvents.FTUE_MESSAGE_SET_BUTTON, OnSetButton);
		}

		public override void Destroy()
		{
			base.Destroy();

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

		EventResult OnSetParent(object eventData)
		{
			if (null == m_view) return null;

			// The bool payload toggles the message's visibility; nothing here touches a parent.
			m_view.SetMessageActive ((bool)eventData);

			return null;
		}

		EventResult OnSetPosition(object eventData)
		{
			if (null == m_view) return null;

			// The payload must be a boxed float; a boxed int or double throws on this unboxing
			// cast.
			m_view.SetMessagePosition ((float)eventData);

			return null;
		}

		EventResult OnSetText(object eventData)
		{
			if (null == m_view) return null;

			m_view.SetMessageText ((string)eventData);
			// Setting text also reveals the message, so a sender needs no separate visibility
			// event to show it.
			m_view.SetMessageActive (true);

			return null;
		}

		EventResult OnSetButton(object eventData)
		{
			if (null == m_view) return null;

			m_view.SetOkButtonActive ((bool)eventData);

			return null;
		}

		#endregion
	}
}
