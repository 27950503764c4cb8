/*
 * Drives a boost meter on a 0–100 scale. SetCurrentBoostValue sets the target, and each Update
 * call moves the displayed value toward it at a fixed speed, updating the number, the rotation of
 * the mask and fill, and a light sprite that slides with the fill. The light hides after more than
 * 10 consecutive calls with no change. OnEatBoostNode pulses the bar's scale at 53, 72 and 100,
 * and the 100 pulse plays once until the target drops below 100 again.
 */
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

public class BoostBarScreen : ScreenBase, ELNONEX.IUpdatable
{
    /// <summary>
    /// Units per second on the 0–100 scale; at deltaTime 0.0167 one call moves the value by about
    /// 1, so an empty-to-full change takes about 1.67 s.
    /// </summary>
    private const float BOOST_BAR_SPEED = 60f;
    /// <summary>
    /// The light's anchored x runs from -200 at empty to 200 at full, e.g. fillAmount 0.5 puts it
    /// at 0.
    /// </summary>
    private const float BOOST_LIGHT_EDGE = 200f;

    private Text m_boostValue;
    private Image m_boostBar;
    private RectTransform m_boostBarLight;
    private RectTransform m_boostBarParent;
    private RectTransform m_boostBarMask;
    private RectTransform m_boostBarFill;
    /// <summary>
    /// Counts Update calls, not time, since the value last changed.
    /// </summary>
    private int m_boostCheckTime;
    private bool m_boostValueFull;

    private float m_currentBoostValue;

    /// <summary>
    /// The z angle is interpolated from -80 at 0% to -10 at 100%, e.g. 50 gives -45; Update
    /// overrides it to -90 at exactly 0 and 0 at exactly 100.
    /// </summary>
    private Vector3 BOOST_BAR_MIN_ANGLE = new Vector3(0, 0, -80);
    private Vector3 BOOST_BAR_MAX_ANGLE = new Vector3(0, 0, -10);

    public BoostBarScreen()
    {
        // this line has to be there.
        LoadScreen("Assets/Bundles/UIPrefabs/BoostBarScreen.prefab", CanvasType.Normal, true);
        m_boostBarParent = GameObjectUtils.GetChildComponent<RectTransform>(Root, "BoostBar_Down");
        m_boostBarLight = GameObjectUtils.GetChildComponent<RectTransform>(Root, "BoostBar_Light");
        m_boostBarMask = GameObjectUtils.GetChildComponent<RectTransform>(Root, "BoostBar_Mask");
        m_boostBarFill = GameObjectUtils.GetChildComponent<RectTransform>(Root, "BoostBar_Fill");
        m_boostBar = GameObjectUtils.GetChildComponent<Image>(Root, "BoostBar_Down_FillArea");
        m_boostValue = GameObjectUtils.GetChildComponent<Text>(Root, "BoostBar_Down_Value");
    }

    /// <summary>
    /// Only a target below 100 clears the full flag, so the largest pulse in OnEatBoostNode can
    /// play again after the value drops.
    /// </summary>
    public void SetCurrentBoostValue(int currentValue)
    {
        m_currentBoostValue = currentValue;
        if (m_currentBoostValue < 100f)
        {
            m_boostValueFull = false;
        }
    }

    public void Update(float deltaTime)
    {
        // 0 - 100
        float value = m_boostBar.fillAmount * 100f;
        if (value != m_currentBoostValue)
        {
            m_boostCheckTime = 0;
            if (value > m_currentBoostValue)
            {
                // Clamped so a step never passes the target, e.g. value 30, target 29.5 and step 1
                // lands exactly on 29.5.
                value -= BOOST_BAR_SPEED * deltaTime;
                if (value < m_currentBoostValue)
                {
                    value = m_currentBoostValue;
                }
            }
            else
            {
                value += BOOST_BAR_SPEED * deltaTime;
                if (value > m_currentBoostValue)
                {
                    value = m_currentBoostValue;
                }
            }
            // The text shows the value truncated toward zero after a leading space, e.g. 57.9
            // shows " 57".
            m_boostValue.text = string.Format(" {0}", (int)value);
            
            // 0 - 1
            float valuePercentage = value / 100f;

            Vector3 currentRotationAngle = Vector3.Lerp(BOOST_BAR_MIN_ANGLE, BOOST_BAR_MAX_ANGLE, valuePercentage);
            if (value == 100f)
            {
                currentRotationAngle.z = 0;
            }
            if (value == 0f)
            {
                currentRotationAngle.z = -90f;
            }
            m_boostBarMask.localEulerAngles = currentRotationAngle;
            m_boostBarFill.localEulerAngles = -currentRotationAngle;
            m_boostBar.fillAmount = value / 100f;

            // light animation
            if (!m_boostBarLight.gameObject.activeSelf)
            {
                m_boostBarLight.gameObject.SetActive(true);
            }
            float newX = Mathf.Lerp(-BOOST_LIGHT_EDGE, BOOST_LIGHT_EDGE, m_boostBar.fillAmount);
            m_boostBarLight.anchoredPosition = new Vector2(newX, m_boostBarLight.anchoredPosition.y);
        }
        else
        {
            m_boostCheckTime++;
            // Any change resets the counter to 0, so the light stays visible while the bar moves
            // and for 10 idle calls after.
            if (m_boostBarLight.gameObject.activeSelf && m_boostCheckTime > 10)
            {
                m_boostBarLight.gameObject.SetActive(false);
            }
        }
    }

    private void OnEatBoostNode()
    {
        if (!m_boostValueFull)
        {
            if (m_currentBoostValue >= 100f)
            {
                // Resets to scale 1 before iTween.ScaleFrom animates from the enlarged scale back
                // to it, so a new pulse always ends at normal size.
                m_boostBarParent.localScale = Vector3.one;
                iTween.ScaleFrom(m_boostBarParent.gameObject, Vector3.one * 1.7f, 0.3f);
                m_boostValueFull = true;
            }
            else if (m_currentBoostValue >= 72f)
            {
                m_boostBarParent.localScale = Vector3.one;
                iTween.ScaleFrom(m_boostBarParent.gameObject, Vector3.one * 1.4f, 0.2f);
            }
            else if (m_currentBoostValue >= 53f)
            {
                m_boostBarParent.localScale = Vector3.one;
                iTween.ScaleFrom(m_boostBarParent.gameObject, Vector3.one * 1.2f, 0.2f);
            }
        }
    }
}
