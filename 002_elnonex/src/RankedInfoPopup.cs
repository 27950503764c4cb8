/*
 * Confirmation popup whose OK button and popup-manager close both play a click sound and close its
 * window.
 */
using UnityEngine;

public class RankedInfoPopup : MonoBehaviour, IPopupClosed
{
    public void OnOKClick()
    {
        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_3, false, false, 0, 0.5f);
        PopupManager.Instance.CloseWindow(gameObject);
    }

    public bool OnPopupClosed()
    {
        OnOKClick();
        return true;
    }
}
