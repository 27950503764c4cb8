/*
 * Plays a timed status banner. Play stops running tweens on this object and its children, then
 * resets everything through Initialization, which also slides the panel in. It then schedules the
 * later stages on TimerManager relative to the call: at 0.4 seconds the icon and message appear,
 * at 0.9, 1.1 and 1.3 seconds the panel blinks, and at 2.1 seconds everything fades and drifts up.
 * Each iTween ValueTo reports through an onupdate method named by a string, which iTween calls by
 * name on this GameObject, so renaming those private methods breaks the animation.
 */
using System.Collections;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

public class StatusMessageAnimation : MonoBehaviour
{
    [SerializeField] private RectTransform m_panel;
    [SerializeField] private CanvasGroup m_panelCanvasGroup;
    [SerializeField] private Image m_icon;
    [SerializeField] private GameObject m_statusMsg;
    [SerializeField] private GameObject m_statusPoint;
    [SerializeField] private float m_fromY = 100f;
    [SerializeField] private float m_toY = -450f;

    private Color m_redStartColor = new Color(1, 0, 0.07450981f, 0);
    private Color m_blueStartColor = new Color(0.49803922f, 0.8f, 1, 0); 

	public void Play()
    {
		iTween.Stop(gameObject, true);
        Initialization();
    	 
		// Play does not cancel timers from an earlier call, so calling it again within 2.1 seconds
		// leaves the earlier stages pending.
		ELNONEX.Utils.Services.Get<ELNONEX.TimerManager>().Schedule( 0.4f, new ELNONEX.Timer.OnTimerUp(
			(ELNONEX.Timer timer)=>
		{
            TweenFontSprite();
		}), null, false);
		
        // Each blink takes 0.2 seconds (0.1 out and 0.1 back in), so the three blinks run back to
        // back from 0.9 to 1.5 seconds.
        ELNONEX.Utils.Services.Get<ELNONEX.TimerManager>().Schedule( 0.9f, new ELNONEX.Timer.OnTimerUp(
            (ELNONEX.Timer timer) =>
            {
                FadeInOut();
            }), null, false);
        ELNONEX.Utils.Services.Get<ELNONEX.TimerManager>().Schedule( 1.1f, new ELNONEX.Timer.OnTimerUp(
            (ELNONEX.Timer timer) =>
            {
                FadeInOut();
            }), null, false);
        ELNONEX.Utils.Services.Get<ELNONEX.TimerManager>().Schedule( 1.3f, new ELNONEX.Timer.OnTimerUp(
            (ELNONEX.Timer timer) =>
            {
                FadeInOut();
            }), null, false);

        ELNONEX.Utils.Services.Get<ELNONEX.TimerManager>().Schedule( 2.1f, new ELNONEX.Timer.OnTimerUp(
            (ELNONEX.Timer timer) =>
            {
                FadeOut();
            }), null, false);
    }

    public void Initialization()
    {
		m_statusPoint.transform.localScale = Vector3.one;

        //icon init color
        Color color = m_icon.color;
        color.a = 1;
        m_icon.color = color;
        // Both start colors carry alpha 0, so the icon stays invisible until TweenFontSprite fades
        // it in; the alpha of 1 set just above is replaced here.
        if (ELNONEX.Utils.Services.Get<MainGameDataManager>().MyBulletCar.TeamType == ri.MainGame.TeamType.Red)
        {
            m_icon.color = m_redStartColor;
        }
        else
        {
            m_icon.color = m_blueStartColor;
        }
        m_icon.transform.localScale = Vector3.one;
        

        //main statusMsg init
        m_statusMsg.GetComponent<CanvasGroup>().alpha = 0;
        m_statusPoint.GetComponent<CanvasGroup>().alpha = 0;
        
        Vector3 pointLocalPos = m_statusPoint.GetComponent<RectTransform>().localPosition;
        // The point text starts 80 units down, and FadeOut resets it to the same spot before
        // moving it to 10.
        pointLocalPos.y = -80;
        m_statusPoint.GetComponent<RectTransform>().localPosition = pointLocalPos;

        //panel init
        m_panelCanvasGroup.alpha = 1;
        // Uses the same 100 as the default m_fromY, where the slide-in tween begins.
        m_panel.anchoredPosition = new Vector2(0, 100);

        //panel 바깥에서 panel안으로 이동
        Hashtable hash = new Hashtable
        {
            {"from", m_fromY},
            {"to", m_toY},
            {"time", 0.3f},
            {"onupdate", "SetPanelAnchorY"},
        };
        iTween.ValueTo(gameObject, hash);
    }

    private void SetPanelAnchorY( float value )
    {
        m_panel.anchoredPosition = new Vector2(0, value);
    }

    public void TweenFontSprite()
    {
        // All four tweens here last 0.3 seconds, so the icon grows to 1.5 times its size and fades
        // in while the message moves to y 0 and both texts fade in, all together.
        iTween.ScaleTo(m_icon.gameObject, Vector3.one * 1.5f, 0.3f);

        Hashtable hash = new Hashtable();
        hash.Add("from", 0);
        hash.Add("to", 1);
        hash.Add("time", 0.3f);
        hash.Add("onupdate", "SetIconAlpha");
        iTween.ValueTo(gameObject, hash);
        
        hash = new Hashtable();
        hash.Add("y", 0);
        hash.Add("islocal", true);
        hash.Add("time", 0.3f);
        iTween.MoveTo(m_statusMsg, hash);
        
        hash = new Hashtable();
        hash.Add("from", 0);
        hash.Add("to", 1);
        hash.Add("time", 0.3f);
        hash.Add("onupdate", "OnStatusMsgCanvasGroupAlphaChanged");
        iTween.ValueTo(gameObject, hash);

        m_statusMsg.SetActive(true);
    }

    private void OnStatusMsgCanvasGroupAlphaChanged(float value)
    {
        m_statusMsg.GetComponent<CanvasGroup>().alpha = value;
        m_statusPoint.GetComponent<CanvasGroup>().alpha = value;
    }

    public void FadeInOut()
    {
        Hashtable hash = new Hashtable();
        hash.Add("from", 1);
        hash.Add("to", 0);
        hash.Add("time", 0.1f);
        hash.Add("onupdate", "SetPanelCanvasGroupAlpha");
        // When the 0.1 second fade-out ends, FadeInOutComplete fades the panel back to full over
        // another 0.1 seconds.
        hash.Add("oncomplete", "FadeInOutComplete");
        iTween.ValueTo(gameObject, hash);
    }

    private void SetPanelCanvasGroupAlpha(float value)
    {
        m_panelCanvasGroup.alpha = value;
    }

    private void FadeInOutComplete()
    {
        Hashtable hash = new Hashtable();
        hash.Add("from", 0);
        hash.Add("to", 1);
        hash.Add("time", 0.1f);
        hash.Add("onupdate", "SetPanelCanvasGroupAlpha");
        iTween.ValueTo(gameObject, hash);
    }
    
    public void FadeOut()
    {
        Hashtable hash = new Hashtable();
        hash.Add("from", 1);
        hash.Add("to", 0);
        // The icon fades in 0.25 seconds while the panel takes 0.3, so the icon is gone slightly
        // before the rest.
        hash.Add("time", 0.25f);
        hash.Add("onupdate", "SetIconAlpha");
        iTween.ValueTo(gameObject, hash);
        
        hash = new Hashtable();
        hash.Add("from", 1);
        hash.Add("to", 0);
        hash.Add("time", 0.3f);
        hash.Add("onupdate", "SetPanelCanvasGroupAlpha");
        iTween.ValueTo(gameObject, hash);
        
        // Both texts are first reset to their post-entry positions, so the upward drift (message
        // from 0 to 20, point from -80 to 10) starts from a known spot even if an earlier tween
        // was cut short.
        Vector3 pos = m_statusMsg.transform.localPosition;
        pos.y = 0;
        m_statusMsg.transform.localPosition = pos;
        
        hash = new Hashtable();
        hash.Add("y", 20);
        hash.Add("islocal", true);
        hash.Add("time", 0.3f);
        iTween.MoveTo(m_statusMsg, hash);

        pos = m_statusPoint.transform.localPosition;
        pos.y = -80;
        m_statusPoint.transform.localPosition = pos;

        hash = new Hashtable();
        hash.Add("y", 10);
        hash.Add("islocal", true);
        hash.Add("time", 0.3f);
        iTween.MoveTo(m_statusPoint, hash);
    }

    private void SetIconAlpha(float alpha)
    {
        Color color = m_icon.color;
        color.a = alpha;
        m_icon.color = color;
	}
}
