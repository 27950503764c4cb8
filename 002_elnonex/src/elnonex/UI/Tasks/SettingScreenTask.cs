/*
 * Drives the settings screen: it receives UI events from the settings view and the
 * controller-layout view, writes the chosen values into the shared game settings, and passes them
 * on to the player, quality, sound and ping services. The constructor registers every handler and
 * preloads both views. The first time the screen is shown it fills the view from the stored
 * settings, and each time it is hidden it saves them. A second, optional flow opens the
 * controller-layout view for one control scheme and commits the size, hand and scheme only when
 * the player confirms. Server-region changes and account resets go through confirmation popups
 * before anything is changed.
 */
using ri.Joystick;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.SDK;
using ELNONEX.Service;
using ELNONEX.StateManagement;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ELNONEX.UI.Tasks
{
    public class SettingScreenTask : Task
    {
        /// <summary>
        /// Prefab path for the controller-layout view. It is public so other code can refer to the
        /// same asset.
        /// </summary>
        public const string CONTROL_SETTING_PREFAB_PATH = "converted/ControllerSettingUI.prefab";
        /// <summary>
        /// Page indices passed to SetTogglePage, so they must follow the order of the view's pages.
        /// </summary>
        private const int TOGGLE_SETTING = 0;
        private const int TOGGLE_CONTROL = 1;
        private const int TOGGLE_SERVER = 2;
        private const int TOGGLE_ABOUT = 3;
        private const int TOGGLE_HELP = 4;
        private const int TOGGLE_CREDITS = 5;

        /// <summary>
        /// Control-scheme indices used for the view's control toggles, tab bars and device toggles.
        /// InitJoystickSettings loops from 0 up to CONTROL_JOYSTICK_EASY, so that constant must
        /// stay the highest index.
        /// </summary>
        private const int CONTROL_DPAD = 0;
        private const int CONTROL_DPAD2 = 1;
        private const int CONTROL_JOYSTICK = 2;

        private const int CONTROL_DPAD_MOBA = 3;
        private const int CONTROL_DPAD2_MOBA = 4;
        private const int CONTROL_JOYSTICK_MOBA = 5;
        private const int CONTROL_JOYSTICK_EASY = 6;

        private const int AUDIO_SFX = 0;
        private const int AUDIO_MUSIC = 1;

        /// <summary>
        /// Step passed to the controller view's size change for each add or subtract press, in the
        /// view's displayed units, which are ten times the stored ControlsSize.
        /// </summary>
        private const int CHANGE_CONTROL_SIZE = 5;

        /// <summary>
        /// Scheme last chosen through the control toggles. It is loaded from the local player in
        /// InitJoystickSettings.
        /// </summary>
        private JoyStickType m_joystickType;
        /// <summary>
        /// Scheme currently open in the controller-layout view. OnControlSettingUse reads it back
        /// when the player confirms.
        /// </summary>
        private JoyStickType m_joystickTypeInControllerUI;
        /// <summary>
        /// Last quality level applied through the slider. Once it holds CUSTOM, the slider no
        /// longer applies any level.
        /// </summary>
        private QualityService.QualityType m_qualityType;

        /// <summary>
        /// Name and toggle index of the committed PvP server. They are used to skip refreshes when
        /// the region is unchanged and to restore the old toggle when a change is cancelled.
        /// </summary>
        private string m_tempPvpName;
        private int m_tempLastPvpIndex = 0;
        private SettingScreenView m_view;
        private ControllerSettingView m_controllerSettingView;
        /// <summary>
        /// Set after the first UpdateAllValues, so the view is filled from the settings only once
        /// per task.
        /// </summary>
        private bool m_initValue;

        /// <summary>
        /// Every handler is registered before the views are preloaded, so events fired by the views
        /// are already routed to this task.
        /// </summary>
        public SettingScreenTask()
            : base()
        {
            ListenForEvent(EGameEvents.UI_SETTING_ButtonSettingsPressed, OnButtonSettingsPressed);
            ListenForEvent(EGameEvents.UI_SETTING_ButtonControlsPressed, OnButtonControlsPressed);
            ListenForEvent(EGameEvents.UI_SETTING_ButtonServerPressed, OnButtonServerPressed);
            ListenForEvent(EGameEvents.UI_SETTING_ButtonAboutPressed, OnButtonAboutPressed);
            ListenForEvent(EGameEvents.UI_SETTING_ButtonHelpPressed, OnButtonHelpPressed);
            ListenForEvent(EGameEvents.UI_SETTING_ButtonCreditsPressed, OnButtonCreditsPressed);
            ListenForEvent(EGameEvents.UI_SETTING_ToggleDpadValueChanged, OnToggleDpadValueChanged);
            ListenForEvent(EGameEvents.UI_SETTING_ToggleDpad2ValueChanged, OnToggleDpad2ValueChanged);
            ListenForEvent(EGameEvents.UI_SETTING_ToggleJoystickValueChanged, OnToggleJoystickValueChanged);
            ListenForEvent(EGameEvents.UI_SETTING_ToggleDpadMobaValueChanged, OnToggleDpadMobaValueChanged);
            ListenForEvent(EGameEvents.UI_SETTING_ToggleDpad2MobaValueChanged, OnToggleDpad2MobaValueChanged);
            ListenForEvent(EGameEvents.UI_SETTING_ToggleJoystickMobaValueChanged, OnToggleJoystickMobaValueChanged);
            ListenForEvent(EGameEvents.UI_SETTING_ToggleJoystickEasyValueChanged, OnToggleJoystickEasyValueChanged);
            ListenForEvent(EGameEvents.UI_SETTING_SliderQualityValueChanged, OnSliderQualityValueChanged);
            ListenForEvent(EGameEvents.UI_SETTING_SliderQualityAddPressed, OnSliderQualityAddPressed);
            ListenForEvent(EGameEvents.UI_SETTING_SliderQualitySubPressed, OnSliderQualitySubPressed);
            ListenForEvent(EGameEvents.UI_SETTING_SliderSensitivityValueChanged, OnSliderSensitivityValueChanged);
            ListenForEvent(EGameEvents.UI_SETTING_SliderSensitivityAddPressed, OnSliderSensitivityAddPressed);
            ListenForEvent(EGameEvents.UI_SETTING_SliderSensitivitySubPressed, OnSliderSensitivitySubPressed);
            ListenForEvent(EGameEvents.UI_SETTING_Air_SliderSensitivityValueChanged, OnAirSliderSensitivityValueChanged);
            ListenForEvent(EGameEvents.UI_SETTING_Air_SliderSensitivityAddPressed, OnAirSliderSensitivityAddPressed);
            ListenForEvent(EGameEvents.UI_SETTING_Air_SliderSensitivitySubPressed, OnAirSliderSensitivitySubPressed);
            ListenForEvent(EGameEvents.UI_SETTING_ButtonCustomizeDpadMobaPressed, OnButtonCustomizeDpadMobaPressed);
            ListenForEvent(EGameEvents.UI_SETTING_ButtonCustomizeDpad2MobaPressed, OnButtonCustomizeDpad2MobaPressed);
            ListenForEvent(EGameEvents.UI_SETTING_ButtonCustomizeJoystickMobaPressed, OnButtonCustomizeJoystickMobaPressed);
            ListenForEvent(EGameEvents.UI_SETTING_ButtonCustomizeAutoDrivePressed, OnButtonCustomizeAutoDrivePressed);

            ListenForEvent(EGameEvents.UI_SETTING_TogglePvpServerValueChanged, OnTogglePvpServerValueChanged);
            ListenForEvent(EGameEvents.UI_SETTING_ButtonSupportPressed, OnButtonSupportPressed);
            ListenForEvent(EGameEvents.UI_SETTING_ButtonFaqPressed, OnButtonFaqPressed);
            ListenForEvent(EGameEvents.UI_SETTING_ButtonForumPressed, OnButtonForumPressed);
            ListenForEvent(EGameEvents.UI_SETTING_ButtonBackPressed, OnButtonBackPressed);
            ListenForEvent(EGameEvents.UI_SETTING_ButtonCreditsInfoPressed, OnButtonCreditsInfoPressed);
            ListenForEvent(EGameEvents.UI_SETTING_ControllerSettingUse, OnControlSettingUse);
            ListenForEvent(EGameEvents.UI_SETTING_ControllerSettingCancel, OnControlSettingCancel);
            ListenForEvent(EGameEvents.UI_SETTING_SliderControlSizeValueChanged, OnSliderControlSizeValueChanged);
            ListenForEvent(EGameEvents.UI_SETTING_SliderControlSizeAddPressed, OnControlSettingSizeAdd);
            ListenForEvent(EGameEvents.UI_SETTING_SliderControlSizeSubPressed, OnControlSettingSizeSub);
            ListenForEvent(EGameEvents.UI_SETTING_ResetAccountClicked, OnResetAccountClicked);

            // 載入畫面主看板
            m_view = MainUiManager.Instance.GetUi<SettingScreenView>("converted/SettingScreen.prefab");
            m_view.Preload();

            // 載入控制器介面看板
            m_controllerSettingView = MainUiManager.Instance.GetView<ControllerSettingView>(CONTROL_SETTING_PREFAB_PATH);
            m_controllerSettingView.Preload();
        }

        /// <summary>
        /// Tears down the base task first and then each view that was created.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();

            if (null != m_view)
            {
                m_view.Destroy();
            }

            if (null != m_controllerSettingView)
            {
                m_controllerSettingView.Destroy();
            }
        }

        /// <summary>
        /// Hides the emotion UI while the screen is covered, and Resume shows it again. Both go
        /// through Show, so pausing also saves the settings.
        /// </summary>
        public override void Pause()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.HIDE_UI_EMOTION, true);
            Show(false);
        }

        public override void Resume()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.HIDE_UI_EMOTION, false);
            Show(true);
        }

        /// <summary>
        /// On show, the shared background appears, the values are filled on the first show only,
        /// the view transitions in, and the UI music and arrow events are sent. On hide, both views
        /// transition out and the settings are saved, so changes made through the sliders reach
        /// storage here.
        /// </summary>
        public override void Show(bool show)
        {
            if (show)
            {
                MainUiManager.Instance.ShowMainBg(true);

                if (!m_initValue)
                {
                    UpdateAllValues();
                    m_initValue = true;
                }

                m_view.TransitionIn();
                Services.Get<EventManager>().SendEvent(EGameEvents.BGM_CHANGE, true);
                Services.Get<EventManager>().SendEvent(EGameEvents.BGM_CHANGE_FADE_USE, SoundManager.BGM_DEFINE.BGM_UI_300);
                Services.Get<EventManager>().SendEvent(EGameEvents.SHOW_ARROW, false);
            }
            else
            {
                m_controllerSettingView.TransitionOut();
                m_view.TransitionOut();

                // Save Settings
                ServiceLocator<GameSettingsService>.Instance.Save();
            }
        }

        public override void Update(float deltaTime)
        {
        }

        /// <summary>
        /// Reports the final settings to the analytics service when the screen is closed. Quality
        /// and the two sensitivities are cast to int before they are sent.
        /// </summary>
        private void SendAnalytics()
        {
            Services.Get<CountlyService>().SendSettingClose(
                ServiceLocator<GameSettingsService>.Instance.Data.Vibration,
                ServiceLocator<GameSettingsService>.Instance.Data.PlaySfx,
                ServiceLocator<GameSettingsService>.Instance.Data.PlayMusic,
                ServiceLocator<GameSettingsService>.Instance.Data.HighFPS,
                (int)Services.Get<QualityService>().GameQualityType,
                (int)ServiceLocator<GameSettingsService>.Instance.Data.JoystickSensitity,
                (int)ServiceLocator<GameSettingsService>.Instance.Data.JoystickSensitityAir
                );
        }

        #region EventHandler

        // Change Toggle
        private EventResult OnButtonSettingsPressed(object evtData)
        {
            OnToggleValueChanged(TOGGLE_SETTING);
            return null;
        }

        private EventResult OnButtonControlsPressed(object evtData)
        {
            OnToggleValueChanged(TOGGLE_CONTROL);
            return null;
        }

        private EventResult OnButtonServerPressed(object evtData)
        {
            OnToggleValueChanged(TOGGLE_SERVER);
            return null;
        }

        private EventResult OnButtonAboutPressed(object evtData)
        {
            OnToggleValueChanged(TOGGLE_ABOUT);
            return null;
        }

        private EventResult OnButtonHelpPressed(object evtData)
        {
            OnToggleValueChanged(TOGGLE_HELP);
            return null;
        }

        private EventResult OnButtonCreditsPressed(object evtData)
        {
            OnToggleValueChanged(TOGGLE_CREDITS);
            return null;
        }

        /// <summary>
        /// Turns every page off and then turns the clicked one on, so only one page is visible
        /// whatever was shown before.
        /// </summary>
        private void OnToggleValueChanged(int clickIndex)
        {
            for (int i = 0; i < m_view.GetToggleLength(); i++)
            {
                m_view.SetTogglePage(i, false);
            }
            m_view.SetTogglePage(clickIndex, true);

        }

        // Change Controls


        private EventResult OnToggleDpadValueChanged(object evtData)
        {
            OnControlValueChanged(CONTROL_DPAD);
            return null;
        }

        private EventResult OnToggleDpad2ValueChanged(object evtData)
        {
            OnControlValueChanged(CONTROL_DPAD2);
            return null;
        }

        private EventResult OnToggleJoystickValueChanged(object evtData)
        {
            OnControlValueChanged(CONTROL_JOYSTICK);
            return null;
        }

        private EventResult OnToggleDpadMobaValueChanged(object evtData)
        {
            OnControlValueChanged(CONTROL_DPAD_MOBA);
            return null;
        }

        private EventResult OnToggleDpad2MobaValueChanged(object evtData)
        {
            OnControlValueChanged(CONTROL_DPAD2_MOBA);
            return null;
        }

        private EventResult OnToggleJoystickMobaValueChanged(object evtData)
        {
            OnControlValueChanged(CONTROL_JOYSTICK_MOBA);
            return null;
        }

        private EventResult OnToggleJoystickEasyValueChanged(object evtData)
        {
            OnControlValueChanged(CONTROL_JOYSTICK_EASY);
            return null;
        }

        /// <summary>
        /// Applies the scheme first and then updates the tabs. The tab update runs even when the
        /// toggle was switched off.
        /// </summary>
        private void OnControlValueChanged(int index)
        {
            OnJoystickChange(index);
            OnControlTabClicked(index);
        }

        /// <summary>
        /// Acts only when the toggle at this index is on. The scheme comes from the toggle's object
        /// name, not from the index, so renaming a toggle in the prefab breaks the match. An
        /// unknown name keeps the previous m_joystickType, but that type is still pushed to the
        /// local player.
        /// </summary>
        private void OnJoystickChange(int index)
        {
            bool isOnToggle = m_view.GetControlTogglesIsOn(index);
            string toggleName = m_view.GetControlTogglesName(index);
            if (!isOnToggle)
            {
                return;
            }
            switch (toggleName)
            {
                case "Toggle_Dpad":
                    m_joystickType = JoyStickType.DPad;
                    break;
                case "Toggle_Dpad2":
                    m_joystickType = JoyStickType.DPad2;
                    break;
                case "Toggle_Joystick":
                    m_joystickType = JoyStickType.JoyStick;
                    break;
                case "Toggle_DpadMoba":
                    m_joystickType = JoyStickType.DpadMoba;
                    break;
                case "Toggle_Dpad2Moba":
                    m_joystickType = JoyStickType.Dpad2Moba;
                    break;
                case "Toggle_JoystickMoba":
                    m_joystickType = JoyStickType.JoyStickMoba;
                    break;
                case "Toggle_JoystickEasy":
                    m_joystickType = JoyStickType.AutoDrive;
                    break;
            }
            Services.Get<PlayerManager>().GetLocalPlayer().SetJoystickType(m_joystickType);
        }

        // UI Tab Switch
        private void OnControlTabClicked(int index)
        {
            for (int i = 0; i < m_view.GetControlTabBarsLength(); i++)
            {
                m_view.SetControlTabBars(i, false);
                m_view.SetControlDeviceToggle(i, false);
            }
            m_view.SetControlTabBars(index, true);
            m_view.SetControlDeviceToggle(index, true);
        }

        // Game Option
        private void OnToggleAssistValueChanged(bool isOn)
        {
            ServiceLocator<GameSettingsService>.Instance.Data.CarAssistDrive = isOn;

            // Save Settings
            ServiceLocator<GameSettingsService>.Instance.Save();
        }

        private void OnToggleVibrationValueChanged(bool isOn)
        {
            ServiceLocator<GameSettingsService>.Instance.Data.Vibration = isOn;

            // Save Settings
            ServiceLocator<GameSettingsService>.Instance.Save();

            //震動開啟時播放震動測試
            if (isOn)
            {
                Services.Get<VibrationService>().PlayVibration(VibrationService.VibrationType.SETTING_OPEN);
            }
        }

        /// <summary>
        /// Turning sound effects off also stops any effects that are already playing. Turning them
        /// on plays nothing until the next effect is triggered.
        /// </summary>
        private void OnToggleSFXValueChanged(bool isOn)
        {
            ServiceLocator<GameSettingsService>.Instance.Data.PlaySfx = isOn;

            // Save Settings
            ServiceLocator<GameSettingsService>.Instance.Save();

            if (!ServiceLocator<GameSettingsService>.Instance.Data.PlaySfx)
            {
                SoundManager.Instance.StopAllSfx();
            }
        }

        /// <summary>
        /// Turning music off stops the current track. Turning it on starts a random track instead
        /// of resuming the old one.
        /// </summary>
        private void OnToggleMusicValueChanged(bool isOn)
        {
            ServiceLocator<GameSettingsService>.Instance.Data.PlayMusic = isOn;

            // Save Settings
            ServiceLocator<GameSettingsService>.Instance.Save();

            if (!ServiceLocator<GameSettingsService>.Instance.Data.PlayMusic)
            {
                SoundManager.Instance.StopCurrentBgm();
            }
            else
            {
                SoundManager.Instance.PlayRandomBgm();
            }
        }

        /// <summary>
        /// The target frame rate is applied at once through the settings service, before the flag
        /// is stored and saved.
        /// </summary>
        private void OnToggleHighFPSValueChanged(bool isOn)
        {
            ServiceLocator<GameSettingsService>.Instance.SetTargetFPS(isOn);
            ServiceLocator<GameSettingsService>.Instance.Data.HighFPS = isOn;

            // Save Settings
            ServiceLocator<GameSettingsService>.Instance.Save();
        }

        private void OnToggleDebugMoldValueChanged(bool isOn)
        {
            ServiceLocator<GameSettingsService>.Instance.Data.IsDebugMode = isOn;

            // Save Settings
            ServiceLocator<GameSettingsService>.Instance.Save();
        }

        /// <summary>
        /// The event data must be a boxed float. The view clamps or rounds the value, so the
        /// quality level is read back from the view instead of from the raw input. The level is
        /// applied only when it differs from the last one and the last one is not CUSTOM. For
        /// example, a slider read back as 2 with the current level 1 applies level 2 and stores it.
        /// </summary>
        private EventResult OnSliderQualityValueChanged(object evtData)
        {
            float value = (float)evtData;

            m_view.SetSliderQuality(value);

            QualityService.QualityType targetType = (QualityService.QualityType)(int)m_view.GetSliderQuality();
            if (targetType != m_qualityType && m_qualityType != QualityService.QualityType.CUSTOM)
            {
                Services.Get<QualityService>().ApplyQualityType(targetType);
                m_qualityType = targetType;
            }
            return null;
        }

        /// <summary>
        /// The add and subtract buttons reuse the value-changed handler with the slider position
        /// plus or minus one, so limits and application follow the same path.
        /// </summary>
        private EventResult OnSliderQualityAddPressed(object evtData)
        {
            OnSliderQualityValueChanged(m_view.GetSliderQuality() + 1);
            return null;
        }

        private EventResult OnSliderQualitySubPressed(object evtData)
        {
            OnSliderQualityValueChanged(m_view.GetSliderQuality() - 1);
            return null;
        }

        /// <summary>
        /// The view is set first and its formatted value is stored, so the saved sensitivity
        /// follows the view's conversion and limits rather than the raw slider step. The value is
        /// not saved here; it is saved when the screen hides.
        /// </summary>
        private EventResult OnSliderSensitivityValueChanged(object evtData)
        {
            float value = (float)evtData;
            m_view.SetSliderSensitivity(value);
            ServiceLocator<GameSettingsService>.Instance.Data.JoystickSensitity = m_view.GetFormatSliderSensitivity();
            return null;
        }

        private EventResult OnSliderSensitivityAddPressed(object evtData)
        {
            OnSliderSensitivityValueChanged(m_view.GetSliderSensitivity() + 1);
            return null;
        }

        private EventResult OnSliderSensitivitySubPressed(object evtData)
        {
            OnSliderSensitivityValueChanged(m_view.GetSliderSensitivity() - 1);
            return null;
        }

        /// <summary>
        /// Same flow as the ground sensitivity, but it writes the air sensitivity field through the
        /// view's air slider.
        /// </summary>
        private EventResult OnAirSliderSensitivityValueChanged(object evtData)
        {
            float value = (float)evtData;
            m_view.SetAirSliderSensitivity(value);
            ServiceLocator<GameSettingsService>.Instance.Data.JoystickSensitityAir = m_view.GetAirFormatSliderSensitivity();
            return null;
        }

        private EventResult OnAirSliderSensitivityAddPressed(object evtData)
        {
            OnAirSliderSensitivityValueChanged(m_view.GetAirSliderSensitivity() + 1);
            return null;
        }

        private EventResult OnAirSliderSensitivitySubPressed(object evtData)
        {
            OnAirSliderSensitivityValueChanged(m_view.GetAirSliderSensitivity() - 1);
            return null;
        }

        // Custom Customize
        private EventResult OnSliderControlSizeValueChanged(object evtData)
        {
            float value = (float)evtData;
            m_controllerSettingView.SetControlSizeText(value);
            return null;
        }

        /// <summary>
        /// Each customize button records which scheme is being edited and then opens the layout
        /// view for it. The recorded type is what OnControlSettingUse applies.
        /// </summary>
        private EventResult OnButtonCustomizeDpadMobaPressed(object evtData)
        {
            m_joystickTypeInControllerUI = JoyStickType.DpadMoba;
            SetControllerSettingUI(JoyStickType.DpadMoba);
            return null;
        }

        private EventResult OnButtonCustomizeDpad2MobaPressed(object evtData)
        {
            m_joystickTypeInControllerUI = JoyStickType.Dpad2Moba;
            SetControllerSettingUI(JoyStickType.Dpad2Moba);
            return null;
        }

        private EventResult OnButtonCustomizeJoystickMobaPressed(object evtData)
        {
            m_joystickTypeInControllerUI = JoyStickType.JoyStickMoba;
            SetControllerSettingUI(JoyStickType.JoyStickMoba);
            return null;
        }

        private EventResult OnButtonCustomizeAutoDrivePressed(object evtData)
        {
            m_joystickTypeInControllerUI = JoyStickType.AutoDrive;
            SetControllerSettingUI(JoyStickType.AutoDrive);
            return null;
        }

        /// <summary>
        /// Opens the layout editor for one scheme. It reports the opening, shows the view, builds
        /// that scheme's controls, wires the hand switch so it flips the preview layout at once,
        /// applies the stored hand setting, and shows the stored size times ten. For example, a
        /// stored size of 1.2 is shown as 12.
        /// </summary>
        private void SetControllerSettingUI(JoyStickType type)
        {
            Services.Get<CountlyService>().SendControlSetting();
            m_controllerSettingView.TransitionIn();
            m_controllerSettingView.CreateJoySitckUI(type);
            m_controllerSettingView.SetSwitchUIValue(ServiceLocator<GameSettingsService>.Instance.Data.PlayLeftHanded, (bool isOn) => { m_controllerSettingView.SetJoyStickLefHand(isOn); });
            m_controllerSettingView.SetJoyStickLefHand(ServiceLocator<GameSettingsService>.Instance.Data.PlayLeftHanded);
            m_controllerSettingView.SetControlSizeText(ServiceLocator<GameSettingsService>.Instance.Data.ControlsSize * 10);
        }

        /// <summary>
        /// Finds the PvP toggle that is now on. If several report on, the last one in order wins.
        /// Nothing happens when the region is unchanged. Otherwise a two-button popup asks for
        /// confirmation before anything is stored.
        /// </summary>
        private EventResult OnTogglePvpServerValueChanged(object evtData)
        {
            //讀取目標server name
            string targetServerName = string.Empty;
            int targetIndex = 0;
            for (int i = 0; i < m_view.GetPvpServerToggleLength(); i++)
            {
                if (m_view.GetPvpToggleView(i).GetPvpServerToggleIsOn())
                {
                    targetServerName = m_view.GetPvpToggleView(i).GetPvpServerToggleName();
                    targetIndex = i;
                }
            }

            //確認toggle是否有改變區域，否則不重整地區
            if (m_tempPvpName == targetServerName)
            {
                return null;
            }

            //已改變Pvp地區=>顯示警語
            PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) =>
            {
                p_popup.transform.SetAsLastSibling();

                p_popup.SetButtonCount(2);
                p_popup.SetTitleText(LocalizationManager.Localize(871));
                p_popup.SetBodyText(LocalizationManager.Localize(872));

                p_popup.SetLeftButtonText(LocalizationManager.Localize(3));
                // Cancel turns the previously committed toggle back on. If that fires this handler
                // again, the name now equals m_tempPvpName, so it returns early without another
                // popup.
                p_popup.SetLeftButtonCallback(() =>
                {
                    m_view.GetPvpToggleView(m_tempLastPvpIndex).SetPvpServerToggleIsOn(true);
                });
                p_popup.SetRightButtonText(LocalizationManager.Localize(16));
                // Confirm records the new region as committed, then updates the cached profile,
                // both server fields of the local settings, and the backend, in that order.
                p_popup.SetRightButtonCallback(() =>
                {
                    m_tempPvpName = targetServerName;
                    m_tempLastPvpIndex = targetIndex;
                    SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_5);

                    //改變user profile 的prefered local
                    GetProfile.ProfileDataRoot userProfile = Services.Get<PlayerManager>().GetProfile(Services.Get<PlayerManager>().GetLocalPlayerUserID());
                    if (userProfile != null)
                    {
                        userProfile.data.matchmaking_region = targetServerName;
                    }

                    //改變client server設定值
                    ServiceLocator<GameSettingsService>.Instance.Data.PvpServer = targetServerName;
                    ServiceLocator<GameSettingsService>.Instance.Data.PvpHomeServer = targetServerName;
                    ServiceLocator<GameSettingsService>.Instance.Save();

                    //更新後端的prefered local
                    UpdateServerRegionRequest.Send(targetServerName);

                    //立即刷新ping server
                    if (Services.Has<PingService>())
                    {
                        Services.Get<PingService>().StopRepeatedPing();
                        string pvpServerAddress = Services.Get<CreateMatchService>().GetCurrentPingServerAddress();
                        if (!string.IsNullOrEmpty(pvpServerAddress))
                        {
                            Services.Get<PingService>().StartRepeatingPing(pvpServerAddress, 5);
                        }
                    }
                });
            });
            return null;
        }

        /// <summary>
        /// Builds a mail link whose body lists player, device, graphics, OS, version and the CRC of
        /// each asset bundle, then hands it to the OS. The pointer size tells whether the process
        /// runs as 64-bit or 32-bit.
        /// </summary>
        private EventResult OnButtonSupportPressed(object evtData)
        {
            string os = IntPtr.Size == 8 ? " (64bit)" : " (32bit)";
            string email = "sc-support@studio.example";
            string subject = MyEscapeURL("Support request");
            string version = string.Empty;
            version = Application.identifier;

            string body =
                "\n\n--- Reporter Info (do not modify)---"
                + "\nNick Name:    " + Services.Get<PlayerManager>().GetLocalPlayer().Name
                + "\nPlayer infos:    " + Services.Get<PlayerManager>().GetLocalPlayer().UserId
                + "\nDevice infos:    " + SystemInfo.deviceModel + " / " + SystemInfo.deviceType + " / " + SystemInfo.systemMemorySize + " MB / "
                + "\nGraphic infos:    " + SystemInfo.graphicsDeviceID + " / " + SystemInfo.graphicsDeviceName
                + " / " + SystemInfo.graphicsDeviceVendor + " / " + SystemInfo.graphicsMemorySize
                + " MB / " + SystemInfo.maxTextureSize
                + "\nOS:    " + SystemInfo.operatingSystem + os
                + "\nVersion infos:    " + CurrentBundleVersion.versionShort + " / " + version
                + "\nCRCs:    ";

            // Null bundle entries are skipped, so a missing entry does not break the report.
            for (int i = 0, imax = BuildScenes.allAssetBundles.Count; i < imax; ++i)
            {
                BuildScenes.AssetBundleData assetBundle = BuildScenes.allAssetBundles[i];
                if (assetBundle == null) continue;
                body += "\n\t" + assetBundle.bundleName + " : " + assetBundle.crc;
            }

            body += "\n--- Reporter Info ---\n\n";
            // Only the subject and body are escaped. The address and the query separators stay
            // literal, so the mailto link keeps its structure.
            body = MyEscapeURL(body);

            string mailAddr = "mailto:" + email + "?subject=" + subject + "&body=" + body;
            Application.OpenURL(mailAddr);
            return null;
        }

        private string MyEscapeURL(string url)
        {
            return WWW.EscapeURL(url).Replace("+", "%20");
        }

        private EventResult OnButtonFaqPressed(object evtData)
        {
            Application.OpenURL("https://help.studio.example/a/supercharged/");
            return null;
        }

        private EventResult OnButtonForumPressed(object evtData)
        {
            Application.OpenURL("http://forum.studio.example/");
            return null;
        }

        /// <summary>
        /// Back closes the layout editor first if it is open. Only when the editor is not open does
        /// it leave the settings screen and send the closing analytics, so one press undoes one
        /// level.
        /// </summary>
        private EventResult OnButtonBackPressed(object evtData)
        {
            if (m_controllerSettingView != null && m_controllerSettingView.IsVisible())
            {
                m_controllerSettingView.TransitionOut();
            }
            else
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_SETTING_Exit);
                SendAnalytics();
            }
            return null;
        }

        /// <summary>
        /// The event data must be a string. Only the one recognised credit key opens a page; every
        /// other key is ignored.
        /// </summary>
        private EventResult OnButtonCreditsInfoPressed(object evtData)
        {
            string url = (string)evtData;
            if (!url.Equals("EMOJIONE"))
            {
                return null;
            }
            Application.OpenURL("http://emojione.com/");
            return null;
        }

        #endregion EventHandler

        #region SettingScreen

        /// <summary>
        /// Shows the version label, fills the switches and sliders, the control scheme, the server
        /// list and the credits, and then opens the first page. It runs on the first show only.
        /// </summary>
        private void UpdateAllValues()
        {
            m_view.SetClientVersion(LocalizationManager.LocalizeFormat(1063, CurrentBundleVersion.versionShort));

            InitSettings();
            InitJoystickSettings();
            InitMiscSettings();
            InitCreditsInfo();

            //預設開啟遊戲設定
            OnToggleValueChanged(0);
        }

        /// <summary>
        /// Each switch gets its callback together with its current stored value. The sliders are
        /// set from the quality service and from the stored sensitivities, converted to slider
        /// steps by subtracting 70 and dividing by 5. For example, a stored sensitivity of 100
        /// gives slider position 6.
        /// </summary>
        private void InitSettings()
        {
            m_view.SetSwitchUiVibrationCallBack(OnToggleVibrationValueChanged, ServiceLocator<GameSettingsService>.Instance.Data.Vibration);
            m_view.SetSwitchUiSFXCallBack(OnToggleSFXValueChanged, ServiceLocator<GameSettingsService>.Instance.Data.PlaySfx);
            m_view.SetSwitchUiMusicCallBack(OnToggleMusicValueChanged, ServiceLocator<GameSettingsService>.Instance.Data.PlayMusic);
            m_view.SetSwitchUiHighFPSCallBack(OnToggleHighFPSValueChanged, ServiceLocator<GameSettingsService>.Instance.Data.HighFPS);
            m_view.SetDebugToggleActive(false);
            m_qualityType = Services.Get<QualityService>().GameQualityType;
            m_view.SetSliderQuality((int)m_qualityType);
            m_view.SetSliderSensitivity((ServiceLocator<GameSettingsService>.Instance.Data.JoystickSensitity - 70) / 5);
            m_view.SetAirSliderSensitivity((ServiceLocator<GameSettingsService>.Instance.Data.JoystickSensitityAir - 70) / 5);
        }

        /// <summary>
        /// Clears every control toggle and tab bar from 0 through CONTROL_JOYSTICK_EASY, then
        /// selects the one matching the player's current scheme. Any scheme not listed falls back
        /// to the first D-pad index. Unlike OnControlTabClicked, it does not touch the device
        /// toggles.
        /// </summary>
        private void InitJoystickSettings()
        {
            //讀取joystick設定值
            m_joystickType = Services.Get<PlayerManager>().GetLocalPlayer().JoyStickType;

            //依joystick值打開toggle
            for (int i = 0; i <= CONTROL_JOYSTICK_EASY; i++)
            {
                m_view.SetControlToggles(i, false);
                m_view.SetControlTabBars(i, false);
            }
            switch (m_joystickType)
            {
                case JoyStickType.DPad:
                    m_view.SetControlToggles(CONTROL_DPAD, true);
                    m_view.SetControlTabBars(CONTROL_DPAD, true);
                    break;
                case JoyStickType.JoyStick:
                    m_view.SetControlToggles(CONTROL_JOYSTICK, true);
                    m_view.SetControlTabBars(CONTROL_JOYSTICK, true);
                    break;
                case JoyStickType.DPad2:
                    m_view.SetControlToggles(CONTROL_DPAD2, true);
                    m_view.SetControlTabBars(CONTROL_DPAD2, true);
                    break;
                case JoyStickType.DpadMoba:
                    m_view.SetControlToggles(CONTROL_DPAD_MOBA, true);
                    m_view.SetControlTabBars(CONTROL_DPAD_MOBA, true);
                    break;
                case JoyStickType.Dpad2Moba:
                    m_view.SetControlToggles(CONTROL_DPAD2_MOBA, true);
                    m_view.SetControlTabBars(CONTROL_DPAD2_MOBA, true);
                    break;
                case JoyStickType.JoyStickMoba:
                    m_view.SetControlToggles(CONTROL_JOYSTICK_MOBA, true);
                    m_view.SetControlTabBars(CONTROL_JOYSTICK_MOBA, true);
                    break;
                case JoyStickType.AutoDrive:
                    m_view.SetControlToggles(CONTROL_JOYSTICK_EASY, true);
                    m_view.SetControlTabBars(CONTROL_JOYSTICK_EASY, true);
                    break;
                default:
                    m_view.SetControlToggles(CONTROL_DPAD, true);
                    m_view.SetControlTabBars(CONTROL_DPAD, true);
                    break;
            }
        }

        /// <summary>
        /// When no server toggles exist yet, it creates one for each server in the match service's
        /// list. Otherwise it only updates which one is on. In both cases the toggle whose name
        /// matches the stored PvP server is switched on and becomes the committed name and index.
        /// </summary>
        private void InitMiscSettings()
        {
            if (m_view.GetPvpServerToggleLength() == 0)
            {
                //依伺服器清單開啟server設定toggle
                float toggleOffset = -100;
                IList<SinglePvpServerData> tempPvpServerData = Services.Get<CreateMatchService>().GetPvpServerDataList();

                // Each toggle is placed 100 units below the previous one. For example, the third
                // server (i = 2) sits at y = -200. The new toggle's index is the toggle count
                // minus one, because it was just appended.
                if (tempPvpServerData != null && tempPvpServerData.Count > 0)
                {
                    for (int i = 0; i < tempPvpServerData.Count; ++i)
                    {
                        m_view.CreatePvpServerToggle(tempPvpServerData[i].name, new Vector3(0, (toggleOffset * i), 0), Quaternion.identity, Vector3.one);

                        //設定目前toggle的icon及label
                        int PvpToggleIndex = m_view.GetPvpServerToggleLength() - 1;
                        m_view.GetPvpToggleView(PvpToggleIndex).SetPvpServerToggleText(tempPvpServerData[i].label);
                        string Pvptext = tempPvpServerData[i].name.ToLower();

                        // The lower-cased server name is tested as a substring of each fixed
                        // region string in turn. The first match picks the icon, and no match uses
                        // ServerRegion_5. For example, "ASIA-1" becomes "asia-1", is not found in
                        // the first two strings, is found in "asia-1", and gets ServerRegion_3.
                        if ("nam-1".Contains(Pvptext))
                            m_view.GetPvpToggleView(PvpToggleIndex).SetPvpServerToggleIcon("ServerRegion_1");
                        else if ("sam-1".Contains(Pvptext))
                            m_view.GetPvpToggleView(PvpToggleIndex).SetPvpServerToggleIcon("ServerRegion_2");
                        else if ("asia-1".Contains(Pvptext))
                            m_view.GetPvpToggleView(PvpToggleIndex).SetPvpServerToggleIcon("ServerRegion_3");
                        else if ("asia-2".Contains(Pvptext))
                            m_view.GetPvpToggleView(PvpToggleIndex).SetPvpServerToggleIcon("ServerRegion_4");
                        else
                            m_view.GetPvpToggleView(PvpToggleIndex).SetPvpServerToggleIcon("ServerRegion_5");

                        //打開目前的設定
                        if (tempPvpServerData[i].name == ServiceLocator<GameSettingsService>.Instance.Data.PvpServer)
                        {
                            m_view.GetPvpToggleView(PvpToggleIndex).SetPvpServerToggleIsOn(true);
                            m_tempPvpName = tempPvpServerData[i].name;
                            m_tempLastPvpIndex = i;
                        }
                        else
                        {
                            m_view.GetPvpToggleView(PvpToggleIndex).SetPvpServerToggleIsOn(false);
                        }
                    }
                }
                else
                {
                    RiDebug.LogError("The Pvp server data is empty or null!");
                }
            }
            else
            {
                //只需要更新各區域是否有開啟
                IList<SinglePvpServerData> tempPvpServerData = Services.Get<CreateMatchService>().GetPvpServerDataList();
                if (tempPvpServerData != null && tempPvpServerData.Count > 0)
                {
                    // Toggles are matched to servers by position, so a list whose length differs
                    // from the existing toggles is logged and left unapplied.
                    if (tempPvpServerData.Count != m_view.GetPvpServerToggleLength())
                    {
                        RiDebug.LogError("tempPvpServerData.Count != m_view.GetPvpServerToggleLength()");
                        return;
                    }

                    for (int i = 0; i < tempPvpServerData.Count; i++)
                    {
                        //打開目前的設定
                        if (tempPvpServerData[i].name == ServiceLocator<GameSettingsService>.Instance.Data.PvpServer)
                        {
                            m_view.GetPvpToggleView(i).SetPvpServerToggleIsOn(true);
                            m_tempPvpName = tempPvpServerData[i].name;
                            m_tempLastPvpIndex = i;
                        }
                        else
                        {
                            m_view.GetPvpToggleView(i).SetPvpServerToggleIsOn(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the credits text resource and puts its whole text into the credits view.
        /// </summary>
        private void InitCreditsInfo()
        {
            TextAsset credits = Services.Get<ResourceManager>().Load("Data/Credits") as TextAsset;
            m_view.SetCreditsInfo(credits.text);
        }
        #endregion SettingScreen

        #region ControllerSettingScreen

        /// <summary>
        /// Maps the edited scheme to its control index and runs the normal toggle path, so the main
        /// screen's toggle and tab follow the choice. The switch has no default branch, so any
        /// other type leaves the toggles unchanged.
        /// </summary>
        private EventResult OnControlSettingUse(System.Object eventData)
        {
            switch (m_joystickTypeInControllerUI)
            {
                case JoyStickType.DpadMoba:
                    OnControlValueChanged(CONTROL_DPAD_MOBA);
                    break;
                case JoyStickType.Dpad2Moba:
                    OnControlValueChanged(CONTROL_DPAD2_MOBA);
                    break;
                case JoyStickType.JoyStickMoba:
                    OnControlValueChanged(CONTROL_JOYSTICK_MOBA);
                    break;
                case JoyStickType.AutoDrive:
                    OnControlValueChanged(CONTROL_JOYSTICK_EASY);
                    break;
            }

            // The view's size value is in displayed units and is stored divided by 10. For
            // example, a value of 15 is saved as 1.5.
            bool isLeftHand = m_controllerSettingView.GetIsLeftHand();
            float settingValuehuaida = m_controllerSettingView.GetSizeValue();

            ServiceLocator<GameSettingsService>.Instance.Data.ControlsSize = settingValuehuaida / 10.0f;
            ServiceLocator<GameSettingsService>.Instance.Data.PlayLeftHanded = isLeftHand;

            // The edited scheme is set on the player directly as well, because OnJoystickChange
            // changes the scheme only when its toggle already reads as on. The settings are then
            // saved and the editor is closed through the cancel handler.
            Services.Get<PlayerManager>().GetLocalPlayer().SetJoystickType(m_joystickTypeInControllerUI);

            // Save Settings
            ServiceLocator<GameSettingsService>.Instance.Save();

            OnControlSettingCancel(null);
            return null;
        }

        /// <summary>
        /// Cancel only hides the editor. Size and hand changes made in it are not written to the
        /// settings.
        /// </summary>
        private EventResult OnControlSettingCancel(System.Object eventData)
        {
            m_controllerSettingView.TransitionOut();
            return null;
        }

        /// <summary>
        /// Each press changes the editor's size by CHANGE_CONTROL_SIZE in displayed units, which is
        /// half a unit of the stored ControlsSize.
        /// </summary>
        private EventResult OnControlSettingSizeAdd(System.Object eventData)
        {
            m_controllerSettingView.ChangeControlSize(CHANGE_CONTROL_SIZE);
            return null;
        }

        private EventResult OnControlSettingSizeSub(System.Object eventData)
        {
            m_controllerSettingView.ChangeControlSize(-CHANGE_CONTROL_SIZE);
            return null;
        }

        #endregion ControllerSettingScreen


        /// <summary>
        /// The first of two confirmation popups. Only its right button continues to the final
        /// warning, and the left button just closes it.
        /// </summary>
        private EventResult OnResetAccountClicked(System.Object eventData)
        {
            // show popup confirm box
            PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) => {
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize(1342));
                p_popup.SetBodyText(LocalizationManager.Localize(1345));
                p_popup.SetButtonCount(2);
                p_popup.SetLeftButtonText(LocalizationManager.Localize(2));
                p_popup.SetRightButtonText(LocalizationManager.Localize(1346));
                p_popup.SetRightButtonCallback(() => {
                    ResetAccountLastWarningPopup();
                });
            });

            return null;
        }

        /// <summary>
        /// The second popup. Only its right button starts the reset request.
        /// </summary>
        private void ResetAccountLastWarningPopup()
        {
            PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) => {
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize(1347));
                p_popup.SetBodyText(LocalizationManager.Localize(1348));
                p_popup.SetButtonCount(2);
                p_popup.SetLeftButtonText(LocalizationManager.Localize(2));
                p_popup.SetRightButtonText(LocalizationManager.Localize(1349));
                p_popup.SetRightButtonCallback(() => { ResetAccount(); });
            });
        }

        /// <summary>
        /// The listener is registered before the request is sent, so the completion event cannot
        /// arrive unhandled.
        /// </summary>
        private void ResetAccount()
        {
            ListenForEvent(EGameEvents.Network_ResetAccount, OnAccountReset);

            ELNONEX.HTTPRequests.ResetAccount.Send();
        }

        /// <summary>
        /// Stops listening first, so a repeated completion event is ignored. It then marks the
        /// social login as failed, logs out of the Facebook SDK, deletes every PlayerPrefs key, and
        /// sends the game back to its loading procedure.
        /// </summary>
        private EventResult OnAccountReset(System.Object evtData)
        {
            StopListeningForEvent(EGameEvents.Network_ResetAccount);

            ServiceLocator<FaceBookManager>.Instance.IsLogInSuccess = false;
            Facebook.Unity.FB.LogOut();

            PlayerPrefs.DeleteAll();
            Services.Get<EventManager>().SendEvent(EGameEvents.ON_BACK_TO_LOADING_PROCEDURE);

            return null;
        }
    }
}
