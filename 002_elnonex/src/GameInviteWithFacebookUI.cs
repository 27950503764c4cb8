/*
 * Facebook invite option that starts a Facebook login when clicked and deactivates itself once
 * login succeeds.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameInviteWithFacebookUI : MonoBehaviour
{

    void Update()
    {
        this.gameObject.SetActive(!ELNONEX.ServiceLocator<ELNONEX.SDK.FaceBookManager>.Instance.IsLogInSuccess);
    }

    public void OnButtonCheckClicked()
    {
      
        ELNONEX.ServiceLocator<ELNONEX.SDK.FaceBookManager>.Instance.LoginFb();

    }
}
