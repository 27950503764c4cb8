/*
 * Shows the Facebook login prompt only while the player isn't logged in, and reports clicks on the
 * login and control-style buttons.
 */
using UnityEngine;

public class FtueDirectionUI : MonoBehaviour 
{
    #region serialized field
    [SerializeField]
    private GameObject m_facebookRoot = null;
    #endregion

    #region method
    private void Update()
    {
        // Runs every frame, so the prompt hides as soon as login succeeds and reappears if the
        // login state is lost.
        m_facebookRoot.SetActive(!ELNONEX.ServiceLocator<ELNONEX.SDK.FaceBookManager>.Instance.IsLogInSuccess);
    }

    public void OnFbButtonClicked()
    {
        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3);
        ELNONEX.ServiceLocator<ELNONEX.SDK.FaceBookManager>.Instance.LoginFb();
    }

    public void OnStartFtueWithDpadMoba()
    {
        // Tells listeners that the control-style choice is finished; no style value is sent with
        // the event.
        ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UI_FTUE_SHOW_DIREICTION_STYLE_SELECTION_FINISH, null);
    }
	#endregion
}
