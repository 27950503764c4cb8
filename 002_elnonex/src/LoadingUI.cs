/*
 * Shows or hides a loading background and spinner in response to game events, locking the
 * button-action gate while shown and unlocking it when hidden. The listener is created lazily in
 * Update once the EventManager service exists. From then on it routes the show event to OnShowUI
 * and the alpha event to SetBgAlpha.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX;
using ELNONEX.Utils;

public class LoadingUI : MonoBehaviour
{
    [SerializeField]
    private GameObject m_bg;
    [SerializeField]
    private GameObject m_spinner;

    private GameEventListener m_eventListener;
    private float m_bgOriAlpha;
    private UnityEngine.UI.Image m_bgImg;

    public void Awake()
    {
        m_bgImg = m_bg.GetComponent<UnityEngine.UI.Image>();
        // The prefab's alpha is kept so that Show can undo any change made by SetBgAlpha.
        m_bgOriAlpha = m_bgImg.color.a;
        Hide();
    }
    private void Hide()
    {
        m_spinner.SetActive(false);
        m_bg.SetActive(false);
        // Hide already runs from Awake, so the gate call is skipped while the service is not
        // registered.
        if (ELNONEX.Utils.Services.Has<EventManager>())
        {
            ELNONEX.Utils.Services.Get<EventManager>().UnlockGateForButtonAction();
        }
    }
    private void Show()
    {
        m_spinner.SetActive(true);
        m_bg.SetActive(true);
        transform.SetAsLastSibling();
        UnityEngine.Color tempColor = m_bgImg.color;
        tempColor.a = m_bgOriAlpha;
        m_bgImg.color = tempColor;
        if (ELNONEX.Utils.Services.Has<EventManager>())
        {
            ELNONEX.Utils.Services.Get<EventManager>().LockGateForButtonAction();
        }
    }
    private ELNONEX.Event.EventResult OnShowUI(object data)
    {
        if((bool)data)
        {
            Show();
        }
        else
        {
            Hide();
        }
        return null;
    }
    private ELNONEX.Event.EventResult SetBgAlpha(object data)
    {
        // The event data must be a boxed float; any other type throws on unboxing.
        float changeAlpha = (float)data;
        UnityEngine.Color tempColor = m_bgImg.color;
        tempColor.a = changeAlpha;
        m_bgImg.color = tempColor;
        return null;
    }
    public void Update()
    {
        if (m_eventListener == null && ELNONEX.Utils.Services.Has<EventManager>())
        {
            m_eventListener = new GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.LoadingGateShow, OnShowUI);
            m_eventListener.ListenForEvent(EGameEvents.LoadingGateBgChangeAlpha, SetBgAlpha);
        }
    }
    public void OnDestroy()
    {
        if(m_eventListener != null)
        {
            m_eventListener.Destroy();
            m_eventListener = null;
        }
    }
}
