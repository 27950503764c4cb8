/*
 * Unity settings screen view that wraps serialized widgets in small getters and setters, so
 * another object can read and write audio, vibration, frame rate, debug, quality and sensitivity
 * values, control toggles, tab pages and text labels. Preload sends event 340 with this view
 * through the shared EventManager, hides the screen through MainUiManager, and hides the reset
 * account button and server tab before running its callback. Every transition shows or hides the
 * transform through MainUiManager and then runs the optional callback at once. PvP server toggles
 * are cloned from a template toggle at runtime and kept in a list, in creation order, for later
 * lookup by index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ELNONEX.Event;

namespace ELNONEX.UI.Views
{
	public class SettingScreenView : MonoBehaviour, IView
	{
		public const string UI_PREFAB_PATH = "converted/SettingScreen.prefab";

		[Header("Toggle")]
		[SerializeField]
		private GameObject[] m_togglePages;

		[Header("Setting")]
		[SerializeField]
		private SwitchUiCtrl m_switchUiVibration;
		[SerializeField]
		private SwitchUiCtrl m_switchUiSFX;
		[SerializeField]
		private SwitchUiCtrl m_switchUiMusic;
		[SerializeField]
		private SwitchUiCtrl m_switchUiHighFPS;
		[SerializeField]
		private GameObject m_switchUiDebugObj;
		[SerializeField]
		private SwitchUiCtrl m_switchUiDebug;
		[SerializeField]
		private GameObject m_resetAccountButtonGameObject;
		[SerializeField]
		private Slider m_sliderQualityValue;
		[SerializeField]
		private Text m_sliderQualityText;
		[SerializeField]
		private Slider m_sliderSensitivityGroundValue;
		[SerializeField]
		private Text m_sliderSensitivityGroundText;
		[SerializeField]
		private Slider m_sliderSensitivityAirValue;
		[SerializeField]
		private Text m_sliderSensitivityAirText;

		[Header("Control")]
		[SerializeField]
		private Toggle[] m_controlToggles;
		[SerializeField]
		private GameObject[] m_controlTabBars;
		[SerializeField]
		private GameObject[] m_controlToggleDevices;

		[SerializeField]
		private GameObject m_serverTab;

		[Header("Server")]
		[SerializeField]
		private Toggle m_pvpServerToggle;
		[SerializeField]
		private RectTransform m_pvpServerToggleTransform;
		[SerializeField]
		private ToggleGroup m_pvpServerToggleGroup;

		/// <summary>
		/// Filled only by CreatePvpServerToggle and never cleared here, so an index equals creation
		/// order and the count grows with each call.
		/// </summary>
		private List<SettingPvpToggleView> m_pvpToggles = new List<SettingPvpToggleView>();

		[Header("Other")]
		[SerializeField]
		private Text m_clientVersion;

		[SerializeField]
		private GameObject m_helpTab;

		[Header("Credits")]
		[SerializeField]
		private Text m_creditsInfo;
		public void Preload(IViewDelegates.OnPreloaded callback = null)
		{
			EventManager eventManager = ELNONEX.Utils.Services.Get<EventManager>();
			eventManager.SendEvent(340, this, false);

			// Passing null means nothing runs after hiding; the screen starts hidden until
			// TransitionIn is called.
			TransitionOut(null);

			m_resetAccountButtonGameObject.SetActive(false);
			m_serverTab.SetActive(false);

			if (null != callback)
				callback();
		}

		public void Close()
		{
			this.gameObject.SetActive(false);
		}

		public void Destroy()
		{
			GameObject.Destroy(this.gameObject);
		}

		public void TransitionIn(IViewDelegates.TransitionDone callback = null)
		{
			MainUiManager.Instance.ShowUI(this.transform);

			if (null != callback)
				callback();
		}

		public void TransitionOut(IViewDelegates.TransitionDone callback = null)
		{
			MainUiManager.Instance.HideUI(this.transform);

			if (null != callback)
				callback();
		}

		/// <summary>
		/// Behaves the same as TransitionIn, but the callback has no default, so callers must pass
		/// one explicitly, even if it is null.
		/// </summary>
		public void TransitionBackIn(IViewDelegates.TransitionDone callback)
		{
			MainUiManager.Instance.ShowUI(this.transform);

			if (null != callback)
				callback();
		}

		/// <summary>
		/// Mirrors TransitionOut; a null callback is skipped.
		/// </summary>
		public void TransitionBackOut(IViewDelegates.TransitionDone callback)
		{
			MainUiManager.Instance.HideUI(this.transform);

			if (null != callback)
				callback();
		}

		public void SetClientVersion(string value)
		{
			m_clientVersion.text = value;
		}

		public int GetToggleLength()
		{
			return m_togglePages.Length;
		}

		/// <summary>
		/// The index is not range checked, so callers should stay below GetToggleLength or the
		/// array access throws.
		/// </summary>
		public void SetTogglePage(int index, bool active)
		{
			m_togglePages[index].SetActive(active);
		}

		public void SetSwitchUiVibrationCallBack(SwitchUiCtrl.OnSwitchCallback onSwitchCallback, bool isOn)
		{
			m_switchUiVibration.Init(onSwitchCallback, isOn);
		}

		public void SetSwitchUiSFXCallBack(SwitchUiCtrl.OnSwitchCallback onSwitchCallback, bool isOn)
		{
			m_switchUiSFX.Init(onSwitchCallback, isOn);
		}

		public void SetSwitchUiMusicCallBack(SwitchUiCtrl.OnSwitchCallback onSwitchCallback, bool isOn)
		{
			m_switchUiMusic.Init(onSwitchCallback, isOn);
		}

		public void SetSwitchUiHighFPSCallBack(SwitchUiCtrl.OnSwitchCallback onSwitchCallback, bool isOn)
		{
			m_switchUiHighFPS.Init(onSwitchCallback, isOn);
		}

		public void SetSwitchUiDebugCallBack(SwitchUiCtrl.OnSwitchCallback onSwitchCallback, bool isOn)
		{
			m_switchUiDebug.Init(onSwitchCallback, isOn);
		}

		public void SetDebugToggleActive(bool active)
		{
			m_switchUiDebugObj.SetActive(active);
		}

		public float GetSliderQuality()
		{
			return m_sliderQualityValue.value;
		}

		public void SetSliderQuality(float value)
		{
			m_sliderQualityValue.value = value;
			// Reads the label back from the slider rather than from the argument, so the text
			// shows any clamping or whole-number rounding the Slider applied.
			m_sliderQualityText.text = m_sliderQualityValue.value.ToString();
		}

		public float GetSliderSensitivity()
		{
			return m_sliderSensitivityGroundValue.value;
		}

		public float GetFormatSliderSensitivity()
		{
			// Linear mapping with 5 per slider step from a base of 70; for example, raw 0 gives 70
			// and raw 6 gives 100.
			float formatSensitivity = 70f + (m_sliderSensitivityGroundValue.value * 5f);
			return formatSensitivity;
		}

		public void SetSliderSensitivity(float value)
		{
			m_sliderSensitivityGroundValue.value = value;
			// The label shows the mapped value, not the raw one; setting 4 displays 90.
			m_sliderSensitivityGroundText.text = GetFormatSliderSensitivity().ToString();
		}

		public float GetAirSliderSensitivity()
		{
			return m_sliderSensitivityAirValue.value;
		}

		public float GetAirFormatSliderSensitivity()
		{
			// Same formula as the ground slider, so both labels share one scale; raw 2 gives 80.
			float formatSensitivity = 70f + (m_sliderSensitivityAirValue.value * 5f);
			return formatSensitivity;
		}

		public void SetAirSliderSensitivity(float value)
		{
			m_sliderSensitivityAirValue.value = value;
			m_sliderSensitivityAirText.text = GetAirFormatSliderSensitivity().ToString();
		}

		public int GetControlTogglesLength()
		{
			return m_controlToggles.Length;
		}

		public string GetControlTogglesName(int index)
		{
			// Returns the toggle's GameObject name, so the name set in the scene is what
			// identifies each entry.
			return m_controlToggles[index].name;
		}

		public bool GetControlTogglesIsOn(int index)
		{
			return m_controlToggles[index].isOn;
		}

		public void SetControlToggles(int index, bool isOn)
		{
			// Assigning isOn fires the Toggle's onValueChanged listeners whenever the value
			// actually changes.
			m_controlToggles[index].isOn = isOn;
		}

		public int GetControlTabBarsLength()
		{
			return m_controlTabBars.Length;
		}

		public void SetControlTabBars(int index, bool active)
		{
			m_controlTabBars[index].SetActive(active);
		}

		public void SetControlDeviceToggle(int index, bool active)
		{
			m_controlToggleDevices[index].SetActive(active);
		}

		public void CreatePvpServerToggle(string name, Vector3 pos, Quaternion rotate, Vector3 scale)
        {
			// Clones the template at the origin; the template itself is never added to the list,
			// and placement is applied afterwards by SetPvpServerToggle.
			GameObject toggleObj = GameObject.Instantiate(m_pvpServerToggle.gameObject, Vector3.zero, Quaternion.identity);
			if (null != toggleObj)
			{
				// Parents the clone under the toggle group's object so it appears inside the
				// server list.
				ELNONEX.Utils.GameObjectUtils.AddChild(m_pvpServerToggleGroup.gameObject, toggleObj);

				SettingPvpToggleView pvpServerToggleView = toggleObj.GetComponent<SettingPvpToggleView>();
				pvpServerToggleView.SetPvpServerToggle(name, pos, rotate, scale);
				// Added after setup, so the stored view already carries its name and transform.
				m_pvpToggles.Add(pvpServerToggleView);
			}
		}

		public SettingPvpToggleView GetPvpToggleView(int index)
        {
			// Indices follow creation order and are not range checked; bound them with
			// GetPvpServerToggleLength.
			return m_pvpToggles[index];
		}

		public int GetPvpServerToggleLength()
        {
			return m_pvpToggles.Count;
		}

		public void SetCreditsInfo(string text)
		{
			m_creditsInfo.text = text;
		}

		public void ShowHelpTab(bool show)
		{
			// The help tab may be left unassigned; in that case the call does nothing, while other
			// fields are used without a null check.
			if (null != m_helpTab)
			{
				m_helpTab.SetActive(show);
			}
		}
	}
}
