/*
 * Drives a sliding news-center request panel. Setup stores a request and copies its text.
 * SetVisible slides the panel through the tween and, when showing, re-enables both buttons and
 * rewires their handlers. Each button disables itself and drops its handler after one press, so a
 * request is acted on once per show. Go and Dismiss both pass the stored request on through the
 * EventManager.
 */
using ELNONEX.Event;
using ELNONEX.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NewsCenterRequestUI : MonoBehaviour
{
    [SerializeField]
    private Button m_buttonGo;
    [SerializeField]
    private Button m_buttonDismiss;
    [SerializeField]
    private Text m_text;
    [SerializeField]
    private TweenMoveLocalX m_tweenMoveLocalX;
    [SerializeField]
    private Image bg;
    private GameEventTypes.NewsCenterRequestBase m_requestBase;

    private void Awake()
    {
        UIEventListener.Get(m_buttonGo.gameObject).onClick = OnGoClicked;
        UIEventListener.Get(m_buttonDismiss.gameObject).onClick = OnDismissClicked;
        SetVisible(false);
    }
    private void OnGoClicked()
    {
        Services.Get<EventManager>().SendEvent((int)EGameEvents.NewsCenterRequestGoClicked, null);
        // Disabling the button and clearing its listener blocks a second press until
        // SetVisible(true) wires it again.
        m_buttonGo.interactable = false;
        UIEventListener.Get(m_buttonGo.gameObject).onClick = null;
        // The stored request rides along with the popup event; it is null if Setup was never
        // called.
        Services.Get<EventManager>().SendEvent((int)EGameEvents.RequestPopup, m_requestBase);
    }

    public void OnDismissClicked()
    {
        m_buttonDismiss.interactable = false;
        UIEventListener.Get(m_buttonDismiss.gameObject).onClick = null;
        Services.Get<EventManager>().SendEvent((int)EGameEvents.RequestPopupDismiss, m_requestBase);
    }

    public void Setup(GameEventTypes.NewsCenterRequestBase requestBase)
    {
        m_requestBase = requestBase;
        if (m_text != null && m_requestBase != null)
        {
            m_text.text = requestBase.text;
        }
    }

    public void SetVisible(bool show)
    {
        if (m_tweenMoveLocalX != null)
        {
            m_tweenMoveLocalX.AnimSlide(show);
        }

        if (show)
        {
            m_buttonGo.interactable = true;
            m_buttonDismiss.interactable = true;
            UIEventListener.Get(m_buttonGo.gameObject).onClick = OnGoClicked;
            UIEventListener.Get(m_buttonDismiss.gameObject).onClick = OnDismissClicked;
        }
    }

    public void Show()
    {
        SetVisible(true);

    }

    public void Hide()
    {
        SetVisible(false);
    }

    public bool IsVisible()
    {
        // Reads the grandparent object's own active flag, not the slide state, so a panel slid out
        // by SetVisible(false) can still report visible.
        return this.transform.parent.parent.gameObject.activeSelf;
    }
}
