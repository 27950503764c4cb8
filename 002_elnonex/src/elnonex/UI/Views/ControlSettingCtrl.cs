/*
 * Runs the controller settings view on top of its element prefab. Preload fetches the elements
 * from the main UI manager, and CreateJoySitckUI builds the joystick preview once. The size and
 * handedness setters call that joystick directly, so both steps must come first. The size value is
 * mirrored to the joystick, the slider and a label, and the transitions show or hide the elements
 * and track visibility.
 */
using ri.MainGame;
using ELNONEX.UI.Views;
using System;
using UnityEngine;

namespace ELNONEX.UI.Views
{
    #region Interface
    public class ControlSettingCtrl : IView
    {
        /// <summary>
        /// Path passed to the main UI manager in Preload.
        /// </summary>
        public const string UI_PREFAB_PATH = "converted/ControllerSettingUI.prefab";

        ControllerSettingElements m_eles;

        VirtualJoyStickUI_WhiteCat m_joyStickUI = null;

        float m_sizeValue;
        bool m_isLeftHaned;
        bool m_isVisible;

        public void ChangeControlSize(float value)
        {
            // Adds a step and clamps to the slider range, e.g. 1.0 plus 0.1 gives 1.1 unless the
            // slider's maximum is lower.
            m_sizeValue += value;
            m_sizeValue = Mathf.Clamp(m_sizeValue, m_eles.SizeSlider.minValue, m_eles.SizeSlider.maxValue);
            SetControlSizeText(m_sizeValue);
        }

        public void SetControlSizeText(float value)
        {
            m_sizeValue = value;
            m_joyStickUI.InitSize(value);
            // The label shows ten times the size, truncated: 1.25 shows "12".
            m_eles.BtnSizeTxt.text = ((int)(value * 10)).ToString();
            m_eles.SizeSlider.value = value;
        }

        public void SetSwitchUIValue(bool initValue,SwitchUiCtrl.OnSwitchCallback cb)
        {
            m_eles.SwitchUI.Init(cb, initValue);
        }

        public void CreateJoySitckUI(ri.Joystick.JoyStickType type)
        {
            if (m_joyStickUI == null)
            {
                // Made once and parented without keeping its world position, so later calls only
                // switch the visible joystick type.
                m_joyStickUI = new VirtualJoyStickUI_WhiteCat(TeamType.Blue);
                m_joyStickUI.Root.transform.SetParent(m_eles.transform, false);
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

        public bool IsVisible()
        {
            return m_isVisible;
        }

        #region IView 介面
        public void Preload(IViewDelegates.OnPreloaded callback = null)
        {
            m_eles = MainUiManager.Instance.GetUi<ControllerSettingElements>(UI_PREFAB_PATH);
        }

        public void Close() { }

        public void Destroy()
        {
            // Destroys the joystick preview before the elements that parent it.
            if(m_joyStickUI != null)
            {
                m_joyStickUI.Destroy();
            }

            if (m_eles != null)
            {
                UnityEngine.Object.Destroy(m_eles.gameObject);
            }
        }

        public void TransitionIn(IViewDelegates.TransitionDone callback)
        {
            MainUiManager.Instance.ShowUI(this.m_eles.transform);
            // Moves the view to the end of its siblings so it draws over them.
            this.m_eles.transform.SetAsLastSibling();
            m_isVisible = true;
        }

        public void TransitionOut(IViewDelegates.TransitionDone callback)
        {
            MainUiManager.Instance.HideUI(this.m_eles.transform);
            m_isVisible = false;
        }

        public void TransitionBackIn(IViewDelegates.TransitionDone callback) { }

        public void TransitionBackOut(IViewDelegates.TransitionDone callback) { }
        #endregion
    }
    #endregion
}
