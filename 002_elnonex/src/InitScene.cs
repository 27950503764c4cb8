/*
 * Gates entry to the main game on an AndroidPermissionManager permission request. Start hides and
 * sets up two popups, then makes the first request, and the manager answers through one of three
 * callbacks. Accept loads the main game scene. A plain denial shows a retry-or-quit popup. A
 * never-ask-again answer shows a popup that can open the app settings. When the app resumes from
 * settings, the storage permission is checked again and routed to the same accept or deny
 * handlers.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using ELNONEX.RB.GameFlow;
using static ELNONEX.RB.Consts;
public class InitScene : MonoBehaviour {
    public InitPermissionPopup PopupDialougAlert;
    public InitPermissionPopup PopupDialougNeverAskAgain;
    /// <summary>
    /// Set once the main game scene load has been issued, so that later accept callbacks, for
    /// example from a resume check, do not load the scene a second time.
    /// </summary>
    private bool m_isLoadedMainGame;

	// Use this for initialization
	void Start () {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Application.runInBackground = true;

        // Both popups start hidden; the deny and never-ask-again handlers then switch which one is
        // visible, and never show both at once.
        PopupDialougAlert.gameObject.SetActive(false);
        PopupDialougAlert.AddClickOKCb(OnPopupAlertOkClick);
        PopupDialougAlert.AddClickCancelCb(OnPopupAlertCancelClick);
        PopupDialougAlert.SetTitle(InitPopLang.LangTitleDatas);
        PopupDialougAlert.SetContent(InitPopLang.LangContentDatas);
        PopupDialougAlert.SetOkButtonText(InitPopLang.LangOKDatas);
        PopupDialougAlert.SetCancelButtonText(InitPopLang.LangCancelDatas);

        PopupDialougNeverAskAgain.gameObject.SetActive(false);
        PopupDialougNeverAskAgain.AddClickOKCb(OnPopupNeverAskAgainOkClick);
        PopupDialougNeverAskAgain.AddClickCancelCb(OnPopupNeverAskAgainCancelClick);
        PopupDialougNeverAskAgain.SetTitle(SystemPermissionLang.LangTitleDatas);
        PopupDialougNeverAskAgain.SetContent(SystemPermissionLang.LangContentDatas);
        PopupDialougNeverAskAgain.SetOkButtonText(SystemPermissionLang.LangSettingDatas);
        PopupDialougNeverAskAgain.SetCancelButtonText(SystemPermissionLang.LangCancelDatas);
        StartPermission();
    }

    private void OnApplicationPause(bool pause)
    {
        //Resume request permission after user back to game from app setting
        if (pause == false)
        {
            // On resume only write-external-storage is checked. If it is granted, the accept path
            // runs at once. Otherwise the alert popup is shown again rather than another system
            // request.
            if (AndroidPermissionManager.Instance.IsPermitted("android.permission.WRITE_EXTERNAL_STORAGE") == false)
            {
                OnDenyRequest();
            }
            else {
                OnAcceptRequest();
            }
        }
    }

    /******
     * Permission Handler
     * *******/
    private void StartPermission()
    {
        AndroidPermissionManager.Instance.RequestGameStartPremission(OnAcceptRequest, OnDenyRequest, OnNeverAskAgainRequest);
    }

    private void OnAcceptRequest()
    {
        if (m_isLoadedMainGame == false)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(SceneName.MainGame);
        }
        m_isLoadedMainGame = true;
    }

    private void OnDenyRequest()
    {
        PopupDialougAlert.gameObject.SetActive(true);
        PopupDialougNeverAskAgain.gameObject.SetActive(false);
    }

    private void OnNeverAskAgainRequest()
    {
        PopupDialougAlert.gameObject.SetActive(false);
        PopupDialougNeverAskAgain.gameObject.SetActive(true);
    }

    /*******
     * POPUP DIALOUG 1
     * ********/
    private void OnPopupAlertOkClick()
    {
        // OK on the alert sends the full permission request again, which can lead back to any of
        // the three callbacks.
        StartPermission();
    }

    private void OnPopupAlertCancelClick()
    {
        Application.Quit();
    }


    /*******
     * POPUP DIALOUG 2
     * ********/
    private void OnPopupNeverAskAgainOkClick()
    {
        AndroidPermissionManager.Instance.DirectToAppSetting();
    }

    private void OnPopupNeverAskAgainCancelClick()
    {
        PopupDialougAlert.gameObject.SetActive(true);
        PopupDialougNeverAskAgain.gameObject.SetActive(false);
    }
}
