/*
 * Keeps a tutorial popup's highlight pinned to a world object and handles its close button. Each
 * frame, Update projects the target's position through the main camera into canvas coordinates. It
 * then moves the target marker and the mask there, and sizes the mask from the hexagon's height.
 * The setters store the target, the text and the mask offsets, and pass the offsets to the sibling
 * IntroductionAnimation, which also plays the reveal. Closing waits until that animation has
 * finished, runs the caller's callback, and then closes the window unless closing is blocked.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX;
using ELNONEX.Utils;

public class DynamicIntroductionUI : MonoBehaviour
{
    #region serialized field
    [SerializeField]
    private GameObject  m_root = null;
    [SerializeField]
    private Text        m_textDescription = null;
    [SerializeField]
    private Button      m_buttonClose = null;
    [SerializeField]
    private RectTransform m_targetRectTransform = null;
    [SerializeField]
    private RectTransform m_hexagonRectTransform = null;
    [SerializeField]
    private RectTransform m_maskRectTransform = null;
    #endregion

    #region field
    /// <summary>
    /// Set by SetTarget; while it is null, Update does no positioning.
    /// </summary>
    private Transform               m_target = null;
    private RectTransform           m_canvasRectTransform = null;
    private UIEventListener.VoidDelegate m_closeCallback = null;
    private bool m_closeBlock = false;
    private IntroductionAnimation   m_animation = null;
    #endregion

    #region field
    /// <summary>
    /// Added to the mask's local position every frame; SetMaskOffsetPosition also adds it once to
    /// the hexagon's local position.
    /// </summary>
    private Vector2 m_maskOffsetPosition = Vector2.one;
    private Vector2 m_maskOffsetSize = Vector2.one;
    #endregion

    #region method
    private void Awake()
    {
        m_buttonClose.onClick.AddListener(OnButtonCloseClicked);
        // May be null; every use of the animation below checks for that, so the UI works without
        // one.
        m_animation = GetComponent<IntroductionAnimation>();
    }

    private void Update()
    {
        // Positioning starts only once the target, the canvas and the main camera all exist. The
        // canvas RectTransform is looked up lazily here, but that frame still returns, so the
        // first placement happens on the next frame.
        if (null == m_target || null == m_canvasRectTransform || null == Services.Get<CameraService>().MainCamera)
        {
            if (null == m_canvasRectTransform)
            {
                m_canvasRectTransform = MainUiManager.Instance.UiCanvas.GetComponent<RectTransform>();
            }
            return;
        }

        Vector3 screenPoint = Services.Get<CameraService>().MainCamera.WorldToViewportPoint(m_target.position);
        // Converts viewport coordinates (0..1) into offsets from the canvas centre. With a
        // 1920x1080 canvas and a viewport point of (0.75, 0.5), x = 1440 - 960 = 480 and y = 540 -
        // 540 = 0.
        Vector2 positionInCamera = new Vector2((screenPoint.x * m_canvasRectTransform.sizeDelta.x) - (m_canvasRectTransform.sizeDelta.x * 0.5f), (screenPoint.y * m_canvasRectTransform.sizeDelta.y) - (m_canvasRectTransform.sizeDelta.y * 0.5f));

        // A negative z means the target is behind the camera, where the projection would mirror it
        // onto the screen. The marker is pushed to twice the screen size instead, which is off the
        // canvas.
        if (screenPoint.z < 0)
        {
            positionInCamera = new Vector2(Screen.width * 2, Screen.height * 2);
        }

        m_targetRectTransform.anchoredPosition = positionInCamera;

        // Copies the marker's world position, so the mask follows it even though the two have
        // different parents.
        m_maskRectTransform.position = m_targetRectTransform.position;

        Vector3 localPosition = m_maskRectTransform.localPosition;
        localPosition.z = 1;
        m_maskRectTransform.localPosition = localPosition + new Vector3(m_maskOffsetPosition.x, m_maskOffsetPosition.y, 0.0f);

        // The mask's width is 0.872 times the hexagon height plus 20, and its height is the
        // hexagon height plus 20. A hexagon 100 high gives a mask of 107.2 by 120.
        m_maskRectTransform.sizeDelta = new Vector2(0.872f * m_hexagonRectTransform.sizeDelta.y + 20.0f, m_hexagonRectTransform.sizeDelta.y + 20.0f);
    }

    private void OnButtonCloseClicked()
    {
        // Clicks are ignored while the reveal is playing, so the popup cannot close halfway
        // through its animation.
        if (null != m_animation && m_animation.IsPlaying)
        {
            return;
        }

        if (null != m_closeCallback)
        {
            m_closeCallback();
        }
        
        // The callback above runs even when closing is blocked; the block only keeps the window
        // open.
        if (true != m_closeBlock)
        {
            PopupManager.Instance.CloseWindow(gameObject);
        }
    }

    public void SetTarget(Transform target)
    {
        m_target = target;
    }

    public void SetDescription(string text)
    {
        m_textDescription.text = text;
    }

    public void SetMaskOffsetPosition(Vector2 position, Vector2 size)
    {
        m_maskOffsetPosition = position;
        // The shift adds to the current position, so calling this twice moves the hexagon by twice
        // the offset.
        m_hexagonRectTransform.localPosition = new Vector2(m_hexagonRectTransform.localPosition.x + m_maskOffsetPosition.x, m_hexagonRectTransform.localPosition.y + m_maskOffsetPosition.y);

        if (null != m_animation)
        {
            m_animation.SetLinePosition(position, size);
        }
    }

    public void SetMaskOffsetSize(Vector2 size)
    {
        m_maskOffsetSize = size;

        if (null != m_animation)
        {
            // Scales the hexagon's current size by the given factors. A 420x480 hexagon with size
            // (1.5, 1) gives the animation 630x480.
            m_animation.SetSize(m_hexagonRectTransform.sizeDelta.x * m_maskOffsetSize.x, m_hexagonRectTransform.sizeDelta.y * m_maskOffsetSize.y);
        }
    }

    public void SetMaskOffsetPositionAndSize(Vector2 position, Vector2 size)
    {
        // Position goes first so that the line is placed before the hexagon size is handed to the
        // animation.
        SetMaskOffsetPosition(position, size);
        SetMaskOffsetSize(size);
    }

    public void SetButtonCallback(UIEventListener.VoidDelegate callback)
    {
        m_closeCallback = callback;
    }

    /// <summary>
    /// The oncomplete value is the name of the method that iTween calls when the hexagon reveal
    /// ends; by default the line extension follows.
    /// </summary>
    public void PlayAnimation(bool immediately = false, string oncomplete = "OnExtendLine")
    {
        if (null != m_animation)
        {
            m_animation.Play(immediately, oncomplete);
        }
    }

    public void PlayTextAnimation()
    {
        if (null != m_animation)
        {
            // Jumps straight to the description stage, skipping the background and hexagon reveal.
            m_animation.OnMoveDescription();
        }
    }

    public void SetCloseBlock(bool block)
    {
        m_closeBlock = block;
    }
    #endregion
}
