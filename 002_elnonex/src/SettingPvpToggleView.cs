/*
 * Wraps one PvP server toggle: a caller places, names and activates the object, then sets its
 * label, icon and on-state. The GameObject name doubles as the toggle's identifier.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;

public class SettingPvpToggleView : MonoBehaviour
{

        [SerializeField]
        private Toggle m_toggle;

        [SerializeField]
        private RectTransform m_toggleTransForm;

        [SerializeField]
        private Text m_toggleText;

        [SerializeField]
        private Image m_imageRegionIcon;

        public void SetPvpServerToggle(string name, Vector3 pos, Quaternion rotate, Vector3 scale)
        {
                // This name is what GetPvpServerToggleName returns, so callers can tell toggles
                // apart by it.
                this.gameObject.name = name;
                this.transform.localPosition = pos;
                this.transform.localRotation = rotate;
                this.transform.localScale = scale;
                // Activation comes last, after the transform has been placed.
                this.gameObject.SetActive(true);
        }

        public void SetPvpServerToggleText(string value)
        {
                m_toggleText.text = value;
        }

        public void SetPvpServerToggleIcon(string spriteName)
        {
                Services.Get<ELNONEX.ResourceManager>().LoadSprite(spriteName, "SettingUIAtlas", m_imageRegionIcon, "ui_settingui", false);
        }

        public void SetPvpServerToggleIsOn(bool isOn)
        {
                // Setting isOn raises the Toggle's onValueChanged when the value changes, so
                // listeners run as if the user had clicked.
                m_toggle.isOn = isOn;
        }

        public bool GetPvpServerToggleIsOn()
        {
                return m_toggle.isOn;
        }

        public string GetPvpServerToggleName()
        {
                return this.gameObject.name;
        }

}
