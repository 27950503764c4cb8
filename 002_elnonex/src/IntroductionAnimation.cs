/*
 * Plays a staged reveal for a tutorial highlight as a chain of iTween value tweens. Each stage's
 * oncomplete names the next method. Play first calls Init, which hides everything. The background
 * then darkens to alpha 0.71, and the button masks, hexagon masks and middle lines grow. Next the
 * stage named by oncomplete runs, by default the line extension, after which the description
 * slides up and fades in. The final stage clears IsPlaying, shows the close button and invokes the
 * finish callback. SetSize and SetLinePosition change the hexagon size and the line position that
 * the tweens use.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.UI;

public class IntroductionAnimation : MonoBehaviour 
{
    #region serialized field
    [SerializeField]
    private Image m_imageUiMasked = null;
    private Material m_materialUiMasked = null;
    [SerializeField]
    private Image[] m_imageUiMasks = null;
    /// <summary>
    /// Built by Init with the same length as m_imageUiMasks; OnRevealBackgroundUpdate indexes both
    /// arrays with one counter, so Init must run first.
    /// </summary>
    private Material[] m_materialUiMasks = null;
    [SerializeField]
    private RectTransform[] m_buttonMasks = null;
    [SerializeField]
    private RectTransform[] m_hexagonMasks = null;
    [SerializeField]
    private RectTransform[] m_hexagonMasksImage = null;
    [SerializeField]
    private RectTransform m_textDescription = null;
    [SerializeField]
    private RectTransform m_imageLine = null;
    [SerializeField]
    private RectTransform[] m_imageMiddleLines = null;
    [SerializeField]
    private GameObject m_buttonClose = null;

    [SerializeField]
    private float m_durationBackground = 0.5f;
    [SerializeField]
    private float m_durationOuterHexagon = 0.5f;
    [SerializeField]
    private float m_durationLine = 0.25f;
    [SerializeField]
    private float m_durationDescription = 0.25f;

    [SerializeField]
    private float m_buttonRadius = 330;
    /// <summary>
    /// The width and height the hexagon masks grow to; SetSize overwrites them.
    /// </summary>
    [SerializeField]
    private float m_width = 420.0f;
    [SerializeField]
    private float m_height = 481.82f;
    [SerializeField]
    private float m_lineWidth = 300.0f;
    [SerializeField]
    private float m_middleLineWidth = 50.0f;
    #endregion

    #region field
    /// <summary>
    /// Set by Play and OnMoveDescription; becomes false only in OnLineFadeOut, so a chain that
    /// never reaches that stage leaves it true.
    /// </summary>
    private bool m_isPlaying = false;
    public bool IsPlaying
    {
        get { return m_isPlaying; }
    }

    private System.Action m_animationFinishCallback = null;
    /// <summary>
    /// The method name passed to iTween as the oncomplete of the hexagon reveal, which decides what
    /// follows it.
    /// </summary>
    private string m_oncomplete;
    #endregion

    #region method
    public void SetAnimationFinishCallback(System.Action callback)
    {
        m_animationFinishCallback = callback;
    }

    public void SetSize(float width, float height)
    {
        m_width = width;
        m_height = height;
        for (int i = 0; i < m_hexagonMasksImage.Length; i++)
        {
            // The hexagon images are resized here at once, but the reveal masks pick up the new
            // width only on their next tween update.
            m_hexagonMasksImage[i].sizeDelta = new Vector2(width, height);
        }
    }

    public void SetLinePosition(Vector2 position, Vector2 size)
    {
        // Scales the line's current local position and then adds the offset. A line at (100, 50)
        // with size (2, 1) and position (10, 0) moves to (210, 50). Repeated calls build on each
        // other.
        m_imageLine.localPosition = new Vector2(m_imageLine.localPosition.x * size.x + position.x, m_imageLine.localPosition.y * size.y + position.y);
    }

    public void Update()
    {
        // Pressing R restarts the whole sequence with the default settings, whatever stage is
        // playing.
        if (Input.GetKeyDown(KeyCode.R))
        {
            Play();
        }
    }

    private void Init()
    {
        if (null != m_imageUiMasked)
        {
            m_materialUiMasked = m_imageUiMasked.material;
            if (null != m_materialUiMasked)
            {
                // Clearing every material's colour hides the dimmed background until the first
                // tween update sets its alpha.
                m_materialUiMasked.color = Color.clear;
            }
        }

        if (null != m_imageUiMasks && m_imageUiMasks.Length > 0)
        {
            m_materialUiMasks = new Material[m_imageUiMasks.Length];
            for (int i = 0; i < m_imageUiMasks.Length; i++)
            {
                m_materialUiMasks[i] = m_imageUiMasks[i].material;
                if (null != m_materialUiMasks[i])
                {
                    m_materialUiMasks[i].color = Color.clear;
                }
            }
        }

        if (null != m_buttonMasks && m_buttonMasks.Length > 0)
        {
            for (int i = 0; i < m_buttonMasks.Length; i++)
            {
                m_buttonMasks[i].sizeDelta = Vector2.zero;
            }
        }

        if (null != m_hexagonMasks && m_hexagonMasks.Length > 0)
        {
            for (int i = 0; i < m_hexagonMasks.Length; i++)
            {
                // The masks keep their full height and start at zero width, so the reveal only
                // widens them.
                m_hexagonMasks[i].sizeDelta = new Vector2(0, m_height);
            }
        }

        if (null != m_imageLine)
        {
            m_imageLine.sizeDelta = new Vector2(0, m_imageLine.sizeDelta.y);
        }

        if (null != m_textDescription)
        {
            Vector2 anchoredPosition = m_textDescription.anchoredPosition;
            // Parks the description 500 units below its anchor; OnMoveDescriptionUpdate slides it
            // back from -500 to 15.
            anchoredPosition.y = -500;
            m_textDescription.anchoredPosition = anchoredPosition;

            Text text = m_textDescription.GetComponent<Text>();
            if (null != text)
            {
                text.enabled = false;
            }
        }

        if (null != m_imageMiddleLines && m_imageMiddleLines.Length > 0)
        {
            for (int i = 0; i < m_imageMiddleLines.Length; ++i)
            {
                m_imageMiddleLines[i].sizeDelta = new Vector2(0, m_imageMiddleLines[i].sizeDelta.y);
            }
        }
    }

    public void Play(bool immediately = false, string oncomplete = "OnExtendLine")
    {
        m_isPlaying = true;
        m_oncomplete = oncomplete;

        Init();

        if (immediately)
        {
            // The immediate path sets the final background alpha at once but still tweens the
            // hexagon reveal and every stage after it.
            OnRevealBackgroundUpdate(0.71f);
            OnRevealOuterHexgon();
        }
        else
        {
            Hashtable args = new Hashtable();
            args.Add("from", 0.0f);
            // 0.71 is the final darkness of the background, used as the alpha of a black colour.
            args.Add("to", 0.71f);
            args.Add("time", m_durationBackground);
            args.Add("onupdate", "OnRevealBackgroundUpdate");
            args.Add("oncomplete", "OnRevealOuterHexgon");
            iTween.ValueTo(gameObject, args);
        }
    }

    private void OnRevealBackgroundUpdate(float value)
    {
        Color color = new Color(0, 0, 0, value);
        if (null != m_materialUiMasked)
        {
            m_materialUiMasked.color = color;
        }

        for (int i = 0; i < m_imageUiMasks.Length; i++)
        {
            if (null != m_materialUiMasks[i])
            {
                m_materialUiMasks[i].color = color;
            }
        }
    }

    private void OnRevealOuterHexgon()
    {
        Hashtable args = new Hashtable();
        args.Add("from", 0.0f);
        args.Add("to", 1.0f);
        args.Add("time", m_durationOuterHexagon);
        args.Add("onupdate", "OnRevealOuterHexgonUpdate");
        // Uses the caller's oncomplete instead of a fixed name, so a caller can end the chain here
        // or redirect it.
        args.Add("oncomplete", m_oncomplete);
        iTween.ValueTo(gameObject, args);
    }

    private void OnRevealOuterHexgonUpdate(float value)
    {
        if (null != m_buttonMasks && m_buttonMasks.Length > 0)
        {
            for (int i = 0; i < m_buttonMasks.Length; i++)
            {
                // All masks grow together. At value 0.5 with a radius of 330, each button mask is
                // 165x165, and a 420-wide hexagon mask is 210 wide.
                m_buttonMasks[i].sizeDelta = Vector2.Lerp(Vector2.zero, Vector2.one * m_buttonRadius, value);
            }
        }

        if (null != m_hexagonMasks && m_hexagonMasks.Length > 0)
        {
            for (int i = 0; i < m_hexagonMasks.Length; i++)
            {
                m_hexagonMasks[i].sizeDelta = new Vector2(Mathf.Lerp(0, m_width, value), m_height);
            }
        }

        if (null != m_imageMiddleLines && m_imageMiddleLines.Length > 0)
        {
            for (int i = 0; i < m_imageMiddleLines.Length; ++i)
            {
                m_imageMiddleLines[i].sizeDelta = new Vector2(Mathf.Lerp(0.0f, m_middleLineWidth, value), m_imageMiddleLines[i].sizeDelta.y);
            }
        }
    }

    private void OnExtendLine()
    {
        Hashtable args = new Hashtable();
        args.Add("from", 0.0f);
        args.Add("to", 1.0f);
        args.Add("time", m_durationLine);
        args.Add("onupdate", "OnExtendLineUpdate");
        args.Add("oncomplete", "OnMoveDescription");
        iTween.ValueTo(gameObject, args);
    }

    private void OnExtendLineUpdate(float value)
    {
        if (null == m_imageLine)
        {
            return;
        }

        Vector2 sizeDelta = m_imageLine.sizeDelta;
        sizeDelta.x = Mathf.Lerp(0.0f, m_lineWidth, value);
        m_imageLine.sizeDelta = sizeDelta;
    }

    /// <summary>
    /// Public, so DynamicIntroductionUI can start this stage directly; that is why it sets
    /// IsPlaying again itself.
    /// </summary>
    public void OnMoveDescription()
    {
        m_isPlaying = true;
        if (null != m_textDescription)
        {
            m_textDescription.GetComponent<RiText>().enabled = true;
        }

        Hashtable args = new Hashtable();
        args.Add("from", 0.0f);
        args.Add("to", 1.0f);
        args.Add("time", m_durationDescription);
        args.Add("onupdate", "OnMoveDescriptionUpdate");
        args.Add("oncomplete", "OnLineFadeOut");
        iTween.ValueTo(gameObject, args);
    }

    private void OnMoveDescriptionUpdate(float value)
    {
        if (null == m_textDescription)
        {
            return;
        }

        Vector2 textDescriptionPosition = m_textDescription.anchoredPosition;
        textDescriptionPosition.y = Mathf.Lerp(-500.0f, 15.0f, value);
        m_textDescription.anchoredPosition = textDescriptionPosition;

        // Fades the text in from clear to white while it moves, using the same tween value as the
        // position.
        m_textDescription.GetComponent<RiText>().color = Color.Lerp(Color.clear, Color.white, value);
    }

    private void OnLineFadeOut()
    {
        m_isPlaying = false;

        if (null != m_buttonClose)
        {
            // The close button appears only at the end of the sequence, matching
            // DynamicIntroductionUI's rule of ignoring clicks while the animation plays.
            m_buttonClose.SetActive(true);
        }

        if (null != m_animationFinishCallback)
        {
            m_animationFinishCallback();
        }
    }
    #endregion
}
