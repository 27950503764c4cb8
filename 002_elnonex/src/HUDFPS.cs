using UnityEngine;
using System.Collections;

/// <summary>
/// Sample class for performance debug
/// </summary>
[AddComponentMenu("Utilities/HUDFPS")]
public class HUDFPS : MonoBehaviour 
{
	/// <summary>
	/// Start position and size of FPS counter
	/// </summary>
	[SerializeField]
	private Rect m_startRect		= new Rect(10, 10, 75, 50);

	/// <summary>
	/// Flag to update color of counter based on FPS value
	/// </summary>
	[SerializeField]
	private bool m_updateColor 		= true;

	/// <summary>
	/// Flag to allow draging of the window
	/// </summary>
	[SerializeField]
	private bool m_allowDrag 		= true;

	/// <summary>
	/// Frequency of update
	/// </summary>
	[SerializeField]
	private float m_frequency 		= 1f;

	/// <summary>
	/// Number of decimals shown for the FPS values
	/// </summary>
	[SerializeField]
	private int m_nbDecimal 		= 1;

	/// <summary>
	/// Format of the Current FPS value
	/// </summary>
	private string m_curFpsFormat 	= "Cur FPS: {0}";

	/// <summary>
	/// Format of the Average FPS value
	/// </summary>
	private string m_avgFpsFormat 	= "Avg FPS: {0}";

	/// <summary>
	/// Reset button text
	/// </summary>
	private string m_resetButtonText= "Reset Avg FPS";

	/// <summary>
	/// Rectangle coordinate of the draggable window
	/// </summary>
	private Rect m_dragWindowRect;

	/// <summary>
	/// Rectangle coordinate of the Current FPS text
	/// </summary>
	private Rect m_curFpsRect;

	/// <summary>
	/// Rectangle coordinate of the Average FPS text
	/// </summary>
	private Rect m_avgFpsRect;

	/// <summary>
	/// Rectangle coordinate of the Reset button
	/// </summary>
	private Rect m_resetButtonRect;

	/// <summary>
	/// Custom style to be applied for the button
	/// </summary>
	private GUIStyle m_buttonStyle;

	/// <summary>
	/// Color of the FPS text given the value of the current FPS
	/// </summary>
	private Color m_color			= Color.white;

	/// <summary>
	/// Accumulation of frame rate used to calculate average frame rate
	/// </summary>
	private float m_accum 			= 0.0f;

	/// <summary>
	/// Total number of frame since the last update of variable m_sFPS
	/// </summary>
	private int m_frames  			= 0;

	/// <summary>
	/// Holds the Current FPS as string
	/// </summary>
	private string m_sFPS 			= string.Empty;

	/// <summary>
	/// Holds the Average FPS as string
	/// </summary>
	private string m_avgFPS 		= string.Empty;

	/// <summary>
	/// Custom style to be applied to the window text
	/// </summary>
	private GUIStyle m_style;

	/// <summary>
	/// Total accumulated frame rate to calculate the total average frame rate
	/// </summary>
	private float m_totalAccum		= 0.0f;

	/// <summary>
	/// Total frame calculated since the last reset
	/// </summary>
	private int m_totalFrame		= 0;
		
	/// <summary>
	/// Called when the script instance is being loaded
	/// Initializing some variable based on Screen size
	/// </summary>
	private void Awake()
	{
		// The serialized rect is replaced here so the counter takes a tenth of the screen, e.g. a
		// 1080x1920 screen gives a 108x192 window.
		m_startRect		= new Rect(10, 10, Screen.width / 10f, Screen.height / 10f);
		// The drag area is in window-local coordinates and larger than the window, so the whole
		// window can be grabbed.
		m_dragWindowRect= new Rect(0, 0, Screen.width, Screen.height);
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () 
	{
		//Start FPS calculation
		StartCoroutine(FPS());
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{
		//Update frame rate
		m_accum += Time.timeScale/Time.deltaTime;
		// Each frame adds one instantaneous rate; multiplying by timeScale undoes the scaling of
		// deltaTime, e.g. 60 fps at timeScale 0.5 gives 0.5/0.00833 = 60.
		m_frames++;
	}

	/// <summary>
	/// Calculate the Current FPS and the Average FPS based on the update frequency
	/// </summary>
	/// <returns>The FP.</returns>
	IEnumerator FPS()
	{
		while(true)
		{
			//Calculate the Current FPS
			float fps = m_accum / m_frames;
			// Decimals are clamped to 0..10 before building the format, e.g. 1 gives "f1" and
			// 59.66 shows as 59.7.
			m_sFPS = fps.ToString("f" + Mathf.Clamp(m_nbDecimal, 0, 10));
			
			//Update the current color based on the FPS value
			m_color = (fps >= 30) ? Color.green : ((fps > 10) ? Color.red : Color.yellow);
			
			//Accumulate Total FPS
			m_totalAccum += m_accum;
			// The interval sums feed the totals before they are cleared, so the average is
			// weighted by frames since start or the last reset.
			m_totalFrame += m_frames;
			
			//Calculate the average FPS
			fps = m_totalAccum/m_totalFrame;
			m_avgFPS = fps.ToString("f" + Mathf.Clamp(m_nbDecimal, 0, 10));
			
			//Reset the accumulation and the number of frames
			m_accum = 0.0f;
			// Clearing here makes the next current value cover only the next interval.
			m_frames = 0;
			
			yield return new WaitForSeconds(m_frequency);
		}
	}

	/// <summary>
	/// OnGUI this instance.
	/// </summary>
	void OnGUI()
	{
		// Styles are built lazily here because GUI.skin is only usable inside OnGUI; sizes follow
		// the rect set in Awake.
		if(m_style == null)
		{
			m_style					= new GUIStyle(GUI.skin.label);
			m_style.normal.textColor= Color.white;
			m_style.alignment		= TextAnchor.MiddleCenter;
			m_style.fontSize 		= (int)(m_startRect.width / 8);
			
			m_curFpsRect			= new Rect(0, 0, m_startRect.width, m_startRect.height * 0.4f);
			// The average row sits one font height below the current row.
			m_avgFpsRect 			= new Rect(0, m_style.fontSize, m_startRect.width, m_startRect.height * 0.4f);
		}
		
		if(m_buttonStyle == null)
		{
			m_buttonStyle					= new GUIStyle(GUI.skin.button);
			m_buttonStyle.normal.textColor	= Color.white;
			m_buttonStyle.alignment			= TextAnchor.MiddleCenter;
			m_buttonStyle.fontSize			= (int)(m_startRect.width / 9);

			// The button is inset half a font size on each side and starts 2.5 label font heights
			// down, e.g. width 108 gives font 12, inset 6, width 96.
			m_resetButtonRect	= new Rect(m_buttonStyle.fontSize * 0.5f, m_style.fontSize * 2.5f,
				m_startRect.width - m_buttonStyle.fontSize, m_startRect.height * 0.4f);
		}
		
		// GUI.color tints the whole window, labels and button alike.
		GUI.color 		= (m_updateColor) ? m_color : Color.white;
		
		// GUI.Window returns the dragged rect; storing it keeps the new position on the next
		// frame.
		m_startRect 	= GUI.Window(0, m_startRect, DoMyWindow, string.Empty);
	}
	
	/// <summary>
	/// The window that will be rendered
	/// </summary>
	/// <param name="windowID">Window I.</param>
	void DoMyWindow(int windowID) 
	{
		GUI.Label(m_curFpsRect, string.Format(m_curFpsFormat, m_sFPS), m_style);
		GUI.Label(m_avgFpsRect, string.Format(m_avgFpsFormat, m_avgFPS), m_style);
		
		if(GUI.Button(m_resetButtonRect, m_resetButtonText, m_buttonStyle))
		{
			// Only the average totals are cleared; the current interval keeps counting.
			m_totalAccum	= 0;
			m_totalFrame 	= 0;
		}
		
		if(m_allowDrag)
			GUI.DragWindow(m_dragWindowRect);
	}
}
