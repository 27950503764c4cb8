/*
 * Shows a short status message as a popup. It fades in when enabled and schedules its own close
 * 1.5 seconds later on the TimerManager. Closing fades the background and text from 1 to 0 and
 * then asks PopupManager to close the window. The transition methods report done at once, so all
 * visual change comes from the tweens.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Utils;

public class StatusNotifMessage : MonoBehaviour , IPopupClosed
{
    public Image background;
    public Text m_textMessage;

    GameEventListener m_eventListener;
    
    void Awake()
    {
        m_eventListener = new GameEventListener();
        // Both start transparent so that the fade-in in OnEnable begins from nothing.
        background.color = new Color(1,1,1,0);
        m_textMessage.color = new Color(1, 1, 1, 0); 
    }

    /// <summary>
    /// Closing from the popup system uses the same fade-out path as the timer and reports true.
    /// </summary>
    public bool OnPopupClosed()
    {
        OnCloseScreen(null);
        return true;
    }

    void OnDestroy()
    {
        if (m_eventListener != null)
        {
            m_eventListener.Destroy();
            m_eventListener = null;
        }
    }

    public void SetData(string message)
    {
        m_textMessage.text = message;
    }

    void OnCloseScreen(ELNONEX.Timer timer)
    {
        // Unity's overloaded == makes a destroyed component compare equal to null, so a timer
        // firing after destruction does nothing.
        if (this == null)
        {
            return;
        }
        new RiLinearTweener(1, 0, 0.5f, 0, (value) =>
        {
            background.color = new Color(1, 1, 1, value);
            m_textMessage.color = new Color(1, 1, 1, value);
        },0.03f,()=>
        {
            PopupManager.Instance.CloseWindow(gameObject); 
        });
    }

    void OnEnable()
    {
        new RiLinearTweener(0, 1, 0.5f, 0, (value) =>
        {
            background.color = new Color(1, 1, 1, value);
            m_textMessage.color = new Color(1, 1, 1, value);
        }, 0.03f,null);
        // The close is timed from each enable, so a popup that is re-enabled schedules another
        // close.
        Services.Get<TimerManager>().Schedule(1.5f, OnCloseScreen);
    }

    public void TransitionIn(ELNONEX.UI.Views.IViewDelegates.TransitionDone callback)
    {
        if (callback != null)
        {
            callback();
        }
    }

    public void TransitionOut(ELNONEX.UI.Views.IViewDelegates.TransitionDone callback)
    {
        if (callback != null)
        {
            callback();
        }
    }

    public void TransitionBackIn(ELNONEX.UI.Views.IViewDelegates.TransitionDone callback)
    {
        if (callback != null)
        {
            callback();
        }
    }

    public void TransitionBackOut(ELNONEX.UI.Views.IViewDelegates.TransitionDone callback)
    {
        if (callback != null)
        {
            callback();
        }
    }
}
