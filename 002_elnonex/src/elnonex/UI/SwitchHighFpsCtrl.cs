/*
 * Two-state on/off switch widgets. SwitchUiCtrl keeps the current value, shows exactly one of its
 * on/off button objects to match it, and reports each change to the callback given in Init.
 * SwitchHighFpsCtrl adds a confirmation step: switching on first opens a two-button dialog, and
 * the toggle runs only from that dialog's right-button callback, while switching off toggles at
 * once. Init must run before OnClick, because it sets the starting state, the visible button and
 * the callback.
 */
using UnityEngine;
using ELNONEX.UI;

namespace ELNONEX.UI
{
    public class SwitchHighFpsCtrl : SwitchUiCtrl
    {
        /// <summary>
        /// This function is created to customize when button is clicked
        /// </summary>
        public override void OnClick()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_5, false, false, 0.0f, 0.5f);
            // m_currentValue still holds the old state here, so false means the user is trying to
            // switch on.
            if (false == m_currentValue)
            {
                PopupManager.Instance.LoadDialoguePopup (delegate (DialoguePopup p_popup)
                {
                    p_popup.SetTitleText(LocalizationManager.Localize(711));
                    p_popup.SetBodyText(LocalizationManager.Localize(1301));
                    p_popup.SetButtonCount (2);
                    p_popup.SetLeftButtonText (LocalizationManager.Localize(2));
                    p_popup.SetRightButtonText (LocalizationManager.Localize (1));
                    // Only the right button gets a callback here, so the value changes only
                    // through it; base.OnClick then flips the state, swaps the buttons and
                    // notifies m_switchCb.
                    p_popup.SetRightButtonCallback (
                        delegate()
                        {
                            base.OnClick();
                        }
                    );
                });
            }
            else 
            {
                base.OnClick();
            }
        }
    }

    public class SwitchUiCtrl : MonoBehaviour
    {
        public delegate void OnSwitchCallback(bool isOn);

        [SerializeField] GameObject m_switchOnBtn;
        [SerializeField] GameObject m_switchOffBtn;


        ///KEY OF THE CURRENT SWITCH STATE (ON OR OFF)
        protected bool m_currentValue;
        private OnSwitchCallback m_switchCb;

        public void Init(OnSwitchCallback switchCb = null, bool initValue = false)
        {
            m_currentValue = initValue;
            m_switchOnBtn.gameObject.SetActive(m_currentValue);
            m_switchOffBtn.gameObject.SetActive(!m_currentValue);

            this.m_switchCb = switchCb;
        }

        /// <summary>
        /// This function is created to customize when button is clicked
        /// </summary>
        public virtual void OnClick()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_5, false, false, 0.0f, 0.5f);
            m_currentValue = !m_currentValue;
            m_switchOnBtn.gameObject.SetActive(m_currentValue);
            m_switchOffBtn.gameObject.SetActive(!m_currentValue);

            if(m_switchCb != null)
                m_switchCb(m_currentValue);
        }
    }
}
