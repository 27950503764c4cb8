/*
 * Runs a loading overlay: each time the object is enabled it raises its Canvas sorting order and
 * starts an endlessly looping iTween spin on the spinner image, and while m_alwaysOnTop stays true
 * Update moves it to the last sibling every frame so it draws above its siblings. On destroy it
 * stops that named spin and invokes the callback passed to SetCloseCb, if any.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.UI;

public class SimpleLoadingUI : MonoBehaviour, IPopupClosed {
	[SerializeField] private GameObject		m_imgSpiner;
	[SerializeField] private bool	m_alwaysOnTop = true;
	[SerializeField] private Image	m_bg;

	public bool OnPopupClosed() {
		return true; 
	}	

	//==============================================================================
	private Canvas m_loadingCanvas;

	//==============================================================================
	void OnEnable()
	{
		if( null == m_loadingCanvas )
			m_loadingCanvas = GetComponent<Canvas>();
		if( null != m_loadingCanvas )
		{
			m_loadingCanvas.sortingOrder = 20;
		}
	
		StartSpiner();
	}
	/// <summary>
	/// Spin!Spin!Spin!
	/// </summary>
	private void StartSpiner()
	{
		// Adds 359 degrees of local z rotation every 2 seconds, linear and looping; the name
		// LoadingSpin is what OnDestroy uses to stop it.
		iTween.RotateAdd(m_imgSpiner, iTween.Hash("z", 359f, "looptype", "loop", "time", 2.0f,
			"easetype", "linear","islocal",true, "name", "LoadingSpin"));
	}
	void Update()
	{
		if( m_alwaysOnTop )
		{
			transform.SetAsLastSibling();
		}
	}
	/// <summary>
	/// Whether always on top
	/// </summary>
	/// <param name="p_onTop">If set to <c>true</c> p_on top of all others.</param>
	public void SetAlwaysOnTop(bool p_onTop)
	{
		m_alwaysOnTop = p_onTop;
	}
    private UIEventListener.VoidDelegate	m_cb;
    
    /// <summary>
    /// Defines whether the BG is partly Transparent
    /// </summary>
    /// <param name="alpha">0~1ｆ</param>
    public void SetTransparent( float alpha)
    {
        m_bg.color = new Color( 0, 0, 0, alpha);    
    }

    public void SetCloseCb(UIEventListener.VoidDelegate p_cb)
    {
        m_cb = p_cb;
    }

    public void OnDestroy()
    {
        iTween.StopByName(m_imgSpiner, "LoadingSpin");
        
        if (m_cb != null)
            m_cb();
    }
}
