/*
 * An instruction popup whose Close runs the optional callback given to SetupCb and then asks
 * PopupManager to close its game object, so the callback always runs before the window closes.
 */
using UnityEngine;
using ri;
using TMPro;
using ELNONEX;
using ELNONEX.Utils;
using ELNONEX.Event;
using ri.MainGame;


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

    public void Close()
    {
        if (null != m_cb)
        {
            m_cb();
        }
        ManagerComponent<PopupManager>.Instance.CloseWindow(gameObject);
    }
}
