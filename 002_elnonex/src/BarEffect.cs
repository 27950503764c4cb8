/*
 * Plays a timed highlight on a UI bar. Start measures the outer frame and the bar, then sizes and
 * positions the mask to match the bar. Show first calls Reset to put everything back in its hidden
 * start pose. It then creates four RiLinearTweener objects that fade two corner lights in, slide
 * them along opposite edges, fade them out, and finally sweep a light across the bar. Each
 * tweener's fourth argument is the sum of the earlier phase durations (0, 0.2, 0.6, 0.8), which
 * lines the phases up one after another.
 */
using ELNONEX.Utils;
using UnityEngine;

public class BarEffect : MonoBehaviour
{
    [SerializeField]
    RectTransform m_outerRectTarget;

    [SerializeField]
    RectTransform m_barRectTarget;

    [SerializeField]
    UnityEngine.UI.Image m_upperLight;

    [SerializeField]
    UnityEngine.UI.Image m_bottomLight;

    [SerializeField]
    UnityEngine.UI.Image m_barLight;

    [SerializeField]
    RectTransform m_mask;

    Vector2 m_outerSize;
    Vector2 m_barSize;

    void Start()
    {
        m_outerSize = m_outerRectTarget.sizeDelta;

        // The bar's width is the outer width plus the bar's own sizeDelta.x, which is an offset.
        // For example, an outer width of 300 and a bar sizeDelta.x of -20 give a width of 280. Its
        // height is taken from the bar as it is.
        m_barSize = new Vector2(m_outerSize.x + m_barRectTarget.sizeDelta.x, m_barRectTarget.sizeDelta.y);

        m_mask.transform.localPosition = m_barRectTarget.transform.localPosition;
        m_mask.sizeDelta = m_barSize;

        Reset();
    }

    void Reset()
    {
        m_upperLight.color = new Color(1f, 1f, 1f, 0f);
        m_bottomLight.color = new Color(1f, 1f, 1f, 0f);

        //マスク効果があり,上と下のポジションがリセットする必要がある。
        m_upperLight.transform.localPosition = new Vector3(-m_outerSize.x / 2f, m_outerSize.y / 2f, 0f);
        m_bottomLight.transform.localPosition = new Vector3(m_outerSize.x / 2f, -m_outerSize.y / 2f, 0f);

        //半分サイズ引けた状態で,点滅オブジェクトが反対側から出てくるため。
        m_barLight.transform.localPosition = new Vector3(-m_barSize.x / 2f - m_barLight.rectTransform.sizeDelta.x / 2f, 0f, 0f);
    }

    /// <summary>
    /// Show can be called again at any time, because Reset restores alpha 0 and the starting
    /// positions before the new tweeners are created.
    /// </summary>
    public void Show()
    {
        Reset();

        float fadeInTime = 0.2f;
        float stayTime = 0.4f;
        float fadeOutTime = 0.2f;
        float barMoveTime = 0.5f;

        new RiLinearTweener(0f, 1f, fadeInTime, 0f, (p_val) =>
        {
            m_upperLight.color = new Color(1f, 1f, 1f, p_val);
            m_bottomLight.color = new Color(1f, 1f, 1f, p_val);

        }, 0.03f, null);

        // One value drives both lights. The upper light moves from left to right, and the bottom
        // light uses -p_val, so it moves the opposite way.
        new RiLinearTweener(-m_outerSize.x / 2f, m_outerSize.x / 2f, stayTime, fadeInTime, (p_val) =>
        {
            m_upperLight.transform.localPosition = new Vector3(p_val, m_upperLight.transform.localPosition.y, m_upperLight.transform.localPosition.z);
            m_bottomLight.transform.localPosition = new Vector3(-p_val, m_bottomLight.transform.localPosition.y, m_bottomLight.transform.localPosition.z);
        }, 0.03f, null);

        new RiLinearTweener(1f, 0f, fadeOutTime, fadeInTime + stayTime, (p_val) =>
        {
            m_upperLight.color = new Color(1f, 1f, 1f, p_val);
            m_bottomLight.color = new Color(1f, 1f, 1f, p_val);
        }, 0.03f, null);

        // The light starts and ends half its own width past each edge of the bar, so it begins and
        // finishes fully outside. For example, a bar 280 wide and a light 40 wide run from -160 to
        // 160.
        new RiLinearTweener(-m_barSize.x / 2f - m_barLight.rectTransform.sizeDelta.x / 2f, m_barSize.x / 2f + m_barLight.rectTransform.sizeDelta.x / 2f, barMoveTime, fadeInTime + stayTime + fadeOutTime, (p_val) =>
        {
            m_barLight.transform.localPosition = new Vector3(p_val, m_barLight.transform.localPosition.y, m_barLight.transform.localPosition.z);
        }, 0.03f, null);
    }
}
