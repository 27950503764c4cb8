using UnityEngine;
using RiExtensions;
using ri;
using ri.Utils;
using TMPro;
using ri.MainGame.GameObjModule;
using ELNONEX;
using ELNONEX.Utils;
using ri.Model;
using ri.CompilerFlags;
using ELNONEX.Event;
using RI.StateMachine;
using ri.MainGame;
using RI.MainGame;


public class TrainingModeInstructionUi : MonoBehaviour 
{
	public delegate void CloseInstructionUiCb();
	private CloseInstructionUiCb m_cb = null;

	public TrainingModeInstructionUi()
	{

	}

    public void SetupCb(CloseInstructionUiCb p_cb)
    {
        m_cb = p_cb;
    }

    /// <summary>
    /// Runs the registered callback before the window closes, so the callback still sees this popup
    /// open. With no callback it only closes.
    /// </summary>
    public void Close()
    {
        if (null != m_cb)
        {
            m_cb();
        }
        ManagerComponent<PopupManager>.Instance.CloseWindow(gameObject);
    }
}
