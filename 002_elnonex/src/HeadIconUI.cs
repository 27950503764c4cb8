/*
 * Shows a user's profile picture in a RawImage, and sends a show-player-info event with the user
 * id when the icon is held down for one second. Initial clears the picture, stores the id and asks
 * the profile image service to load it. OnProfileImageReady then shows the loaded texture, or
 * hides the image if nothing came back. Re-enabling the object reloads the picture for the stored
 * id.
 */
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.UI;
using ELNONEX.Event;
using TMPro;

public class HeadIconUI : MonoBehaviour
{
    [SerializeField]
    RawImage m_profileImage;

    private const float DURATION_TRIGGER_PRESSED = 1.0f;
    /// <summary>
    /// -1 means no user has been assigned yet, so OnEnable skips the reload until Initial has run.
    /// </summary>
    private long m_userId = -1;
    private ELNONEX.Timer m_pressTimer;

    private void Awake()
    {
        UIEventListener.Get (this.gameObject).onDown = ()=>{
            // Fires 1 second after the press starts unless it is released first; m_userId is read
            // when the timer fires, not when it was scheduled.
            m_pressTimer = Services.Get<ELNONEX.TimerManager>().Schedule(DURATION_TRIGGER_PRESSED, (ELNONEX.Timer timer) => {
                Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.EGE_SHOW_PLAYER_INFO_SHOW, m_userId);
            });
        };
        UIEventListener.Get (this.gameObject).onUp = ()=>{
            // Releasing before the timer fires cancels the event.
            Services.Get<ELNONEX.TimerManager>().Remove(m_pressTimer);
        };
    }

    void OnEnable ()
    {
        if (-1 != m_userId) {
            Initial (m_userId);
        }
    }

    public void Initial(long userId)
    {
        if (null != m_profileImage) {
            // The image is hidden while loading, so the previous user's picture is not shown in
            // the meantime.
            m_profileImage.texture = null;
            m_profileImage.gameObject.SetActive(false);
        }
        m_userId = userId;

        Services.Get<ProfileImageService> ().LoadFacebookProfileImageWithUserId(m_userId, OnProfileImageReady);
    }

    private void OnProfileImageReady(Texture2D texture)
    {
        if (null == texture || null == m_profileImage) {
            if (null != m_profileImage) {
                m_profileImage.texture = null;
                m_profileImage.gameObject.SetActive (false);
            }
            return;
        }

        m_profileImage.texture = texture;
        m_profileImage.gameObject.SetActive(true);
    }
}
