/*
 * Drives the joystick settings screen. It owns a preview joystick UI created on demand, keeps the
 * size value, slider and label in step, and records the left-hand choice. CreateJoySitckUI has to
 * run before SetControlSizeText or SetJoyStickLefHand, which use the preview directly. Showing and
 * hiding go through MainUiManager, and m_isVisible tracks that state for IsVisible.
 */
using UnityEngine;
using ri;
using ri.Joystick;
using ri.MainGame;
using UnityEngine.UI;

namespace ELNONEX.UI.Views {
public class ControllerSettingView : MonoBehaviour, IView
{
    [SerializeField] private Transform m_settingWindowTransform;
    [SerializeField] private Text m_btnSizeTxt;
    [SerializeField] private SwitchUiCtrl m_switchUI;
    [SerializeField] private Slider m_sizeSlider;

    private VirtualJoyStickUI_WhiteCat m_joyStickUI;
    private float m_sizeValue;
    private bool m_isLeftHaned;
    private bool m_isVisible;

    public void Preload(IViewDelegates.OnPreloaded callback = null)
    {
    }

    public void Close()
    {
    }

    public void Destroy()
    {
        // Tears down the preview joystick before the view's own object.
        if(m_joyStickUI != null){ m_joyStickUI.Destroy(); }
        Destroy(gameObject);
    }

        public void TransitionIn(IViewDelegates.TransitionDone callback = null) {
            MainUiManager.Instance.ShowUI(transform);
            // Moves the view after its siblings so it draws above them.
            transform.SetAsLastSibling();
            m_isVisible = true;
        }
        public void TransitionOut(IViewDelegates.TransitionDone callback = null) {
            MainUiManager.Instance.HideUI(transform);
            m_isVisible = false;
        }
    public void TransitionBackIn(IViewDelegates.TransitionDone callback)
    {
    }

    public void TransitionBackOut(IViewDelegates.TransitionDone callback)
    {
    }

    /// <summary>
    /// Steps the size by value and clamps it to the slider range. For example, with range 5–15 and
    /// current value 14, a step of +2 gives 15.
    /// </summary>
    public void ChangeControlSize(float value)
    {
        m_sizeValue += value;
        m_sizeValue = Mathf.Clamp(m_sizeValue, m_sizeSlider.minValue, m_sizeSlider.maxValue);
        SetControlSizeText(m_sizeValue);
    }

    /// <summary>
    /// Scales the preview by value / 10 (15 → 1.5), shows the integer part (12.7 → "12") and moves
    /// the slider to match.
    /// </summary>
    public void SetControlSizeText(float value)
    {
        m_sizeValue = value;
        m_joyStickUI.InitSize(value / 10.0f);
        m_btnSizeTxt.text = ((int)value).ToString();
        m_sizeSlider.value = value;
    }

    public void SetSwitchUIValue(bool initValue, SwitchUiCtrl.OnSwitchCallback cb)
    {
        m_switchUI.Init(cb, initValue);
    }

    public void CreateJoySitckUI(JoyStickType type)
    {
        // Only one preview is ever created; later calls just change which controls are visible.
        if (m_joyStickUI == null)
        {
            m_joyStickUI = new VirtualJoyStickUI_WhiteCat(TeamType.Blue);
            // Passing false keeps the preview's local layout instead of preserving its world
            // position under the new parent.
            m_joyStickUI.Root.transform.SetParent(transform, false);

            // ControllerSettingView window UI should be ahead of Joystick UIs in hierarchy
            if (m_settingWindowTransform != null)
            {
                m_settingWindowTransform.SetAsLastSibling();
            }
        }
        m_joyStickUI.VisibleUIByType(type);
    }

    public void SetJoyStickLefHand(bool leftHand)
    {
        m_isLeftHaned = leftHand;
        m_joyStickUI.ReverseController(leftHand);
    }

    public bool GetIsLeftHand()
    {
        return m_isLeftHaned;
    }

    public float GetSizeValue()
    {
        return m_sizeValue;
    }

    public bool IsVisible() {
        return m_isVisible;
    }
}
}
