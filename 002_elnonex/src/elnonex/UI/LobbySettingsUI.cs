/*
 * Drives the lobby settings screen. It binds toggles for vibration, sound effects, music and
 * Google Play sign-in to the game settings service, lets the player choose one of six joystick
 * schemes, and edits the local player's name. The constructor loads the prefab, copies current
 * values into the toggles, attaches change handlers, subscribes to sign-in and sign-out success
 * events and marks the player's current joystick scheme. Each toggle handler writes its setting
 * and saves right away, while the name is committed only when the screen is hidden. Destroy
 * releases the event listener before the base screen.
 */
namespace ELNONEX.UI
{
    using System;
    using ELNONEX.Utils;

    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;

    using TMPro;

    using ELNONEX.Event;

    public class LobbySettingsUI : ScreenBase
    {
        private const string CHILD_VIBRATION_ON_TOUCH_BALL = "VibrationOnTouchBall";
        private const string CHILD_GOOGLE_PLAY_SIGN_IN = "GooglePlaySignIn";
        private const string JOYSTICK_CONF_PREFIX = "JoystickConf";
        private const string JOYSTICK_BACKGROUND = "ImageBackground";
        private const int NUM_JOYSTICK_SCHEMES = 6;

        private GameEventListener m_eventListener;
        private TMP_InputField m_playername;

        public LobbySettingsUI()
            : base()
        {
            LoadScreen("Assets/Bundles/UIPrefabs/Lobby/LobbySettingsUI.prefab", CanvasType.Normal, true, "ui_prefabs");
            // SetupUI sets the toggle values before SetupCallbacks adds the listeners, so those
            // initial values trigger no saves or handler runs.
            SetupUI();
            SetupCallbacks();
            RegisterEvents();

            // joystick section
            for(int joystickIndex = 1; joystickIndex <= NUM_JOYSTICK_SCHEMES; ++joystickIndex)
            {
                // Paths are JoystickConfN/ImageBackground/ActiveIcon or ActiveText for N from 1 to
                // 6. Every marker is hidden first, so only the current scheme's markers end up
                // shown.
                GameObject objDisable = GameObjectUtils.FindChildByPath(Root, JOYSTICK_CONF_PREFIX + joystickIndex.ToString()+"/"+JOYSTICK_BACKGROUND+"/ActiveIcon");
                GameObject textDisable = GameObjectUtils.FindChildByPath(Root, JOYSTICK_CONF_PREFIX + joystickIndex.ToString()+"/"+JOYSTICK_BACKGROUND+"/ActiveText");
                if(null != objDisable)
                {
                    objDisable.SetActive(false);
                }
                if(null != textDisable)
                {
                    textDisable.SetActive(false);
                }
            }
            var player = Services.Get<PlayerManager>().GetLocalPlayer(false);
            // Schemes are numbered from 1 in the hierarchy but the joystick type starts at 0, so
            // type value 2 marks JoystickConf3.
            int enableJoystickIdx = (int)player.JoyStickType+1;
            GameObject obj = GameObjectUtils.FindChildByPath(Root, JOYSTICK_CONF_PREFIX + enableJoystickIdx.ToString()+"/"+JOYSTICK_BACKGROUND+"/ActiveIcon");
            GameObject text = GameObjectUtils.FindChildByPath(Root, JOYSTICK_CONF_PREFIX + enableJoystickIdx.ToString()+"/"+JOYSTICK_BACKGROUND+"/ActiveText");
            if(null != obj)
            {
                obj.SetActive(true);
            }
            if(null != text)
            {
                text.SetActive(true);
            }

        }

        public override bool Visible {
            get {
                return base.Visible;
            }

            set {
                base.Visible = value;
                
                // On show, the field is filled with the current name. On hide, a non-empty name
                // that differs from the current one is sent through EditName, so clearing the
                // field keeps the old name.
                if (base.Visible) {
                    m_playername.text = Services.Get<PlayerManager>().GetLocalPlayer(false).Name;
                }
                else if(!string.IsNullOrEmpty(m_playername.text) && Services.Get<PlayerManager>().GetLocalPlayer(false).Name != m_playername.text)
                {
                    Services.Get<PlayerManager>().GetLocalPlayer(false).EditName(m_playername.text);
                }
            }
        }

        public override void Destroy() {
            if (m_eventListener != null) {
                // The listener is torn down before the base screen is destroyed; the null check
                // makes a repeated Destroy skip this step.
                m_eventListener.Destroy();
                m_eventListener = null;
            }

            base.Destroy();
        }

        private void SetupUI()
        {
            // The input field is cached here for the Visible setter, so SetupUI must run before
            // the screen is first shown or hidden.
            m_playername = GameObjectUtils.FindChildByPath(Root, "InputField").GetComponent<TMP_InputField>();
            Toggle rumbleToggle = GameObjectUtils.FindChildByPath(Root, CHILD_VIBRATION_ON_TOUCH_BALL).GetComponent<Toggle>();
            rumbleToggle.isOn = ServIns.GameSettingsService.Data.Vibration;

            RefreshGooglePlaySignInUI();

            // Two toggles show and set the vibration setting: the one at
            // CHILD_VIBRATION_ON_TOUCH_BALL and this one under AdditionalOptions.
            GameObjectUtils.FindChildByPath(Root, "Grid/AdditionalOptions/ImageBackground/RumbleText").GetComponent<Toggle>().isOn = ServIns.GameSettingsService.Data.Vibration;
            GameObjectUtils.FindChildByPath(Root, "Grid/AdditionalOptions/ImageBackground/SoundFXText").GetComponent<Toggle>().isOn = ServIns.GameSettingsService.Data.PlaySfx;
            GameObjectUtils.FindChildByPath(Root, "Grid/AdditionalOptions/ImageBackground/MusicText").GetComponent<Toggle>().isOn = ServIns.GameSettingsService.Data.PlayMusic;
        }

        private void SetupCallbacks()
        {
            SetToggleValueChangedCallback(CHILD_VIBRATION_ON_TOUCH_BALL, OnVibrationOnTouchBallChanged);
            SetToggleValueChangedCallback(CHILD_GOOGLE_PLAY_SIGN_IN, OnGooglePlaySignInChanged);

            SetToggleValueChangedCallback("Grid/AdditionalOptions/ImageBackground/RumbleText", OnVibrationOnTouchBallChanged);
            SetToggleValueChangedCallback("Grid/AdditionalOptions/ImageBackground/SoundFXText", OnPlaySfxToggleChanged);
            SetToggleValueChangedCallback("Grid/AdditionalOptions/ImageBackground/MusicText", OnPlayMusicToggleChanged);
        }

        private void RegisterEvents()
        {
            m_eventListener = new GameEventListener();
            // The sign-in toggle follows the service's state, and these success events re-sync it
            // after a sign-in or sign-out completes.
            m_eventListener.ListenForEvent(EGameEvents.GooglePlay_SignInSuccess, (object data) => {
                RefreshGooglePlaySignInUI();
                return null;
            }, 0);
            m_eventListener.ListenForEvent(EGameEvents.GooglePlay_SignOutSuccess, (object data) => {
                RefreshGooglePlaySignInUI();
                return null;
            }, 0);

            for(int joystickIndex = 1; joystickIndex <= NUM_JOYSTICK_SCHEMES; ++joystickIndex)
            {
                GameObject joystickConfObj = GameObjectUtils.FindChildByPath(Root, JOYSTICK_CONF_PREFIX+joystickIndex.ToString());
                if(null != joystickConfObj)
                {
                    // Every scheme card gets the same click handler, which reads the scheme number
                    // from the clicked object's name.
                    PointerEventTrigger.Get(joystickConfObj).OnClickGameObj = OnJoyStickSettingsClicked;
                }
            }
        }

        private void OnJoyStickSettingsClicked(GameObject p_obj)
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_CLICK, false, false, 0f, 0.5f, 1f);

            for(int joystickIndex = 1; joystickIndex <= NUM_JOYSTICK_SCHEMES; ++joystickIndex)
            {
                GameObject objDisable = GameObjectUtils.FindChildByPath(Root, JOYSTICK_CONF_PREFIX + joystickIndex.ToString()+"/"+JOYSTICK_BACKGROUND+"/ActiveIcon");
                GameObject textDisable = GameObjectUtils.FindChildByPath(Root, JOYSTICK_CONF_PREFIX + joystickIndex.ToString()+"/"+JOYSTICK_BACKGROUND+"/ActiveText");
                if(null != objDisable)
                {
                    objDisable.SetActive(false);
                }
                if(null != textDisable)
                {
                    textDisable.SetActive(false);
                }
            }

            // Removing the prefix leaves the number: "JoystickConf4" gives 4, which marks scheme 4
            // and stores joystick type 3. A name that doesn't parse leaves all markers hidden and
            // the type unchanged.
            string idx = p_obj.name.Replace(JOYSTICK_CONF_PREFIX, string.Empty);
            int joystickIdx = 0;
            if(int.TryParse(idx, out joystickIdx))
            {
                GameObject enableObj = GameObjectUtils.FindChildByPath(Root, JOYSTICK_CONF_PREFIX + joystickIdx.ToString()+"/"+JOYSTICK_BACKGROUND+"/ActiveIcon");
                GameObject enableText = GameObjectUtils.FindChildByPath(Root, JOYSTICK_CONF_PREFIX + joystickIdx.ToString()+"/"+JOYSTICK_BACKGROUND+"/ActiveText");
                if(null != enableObj)
                {
                    enableObj.SetActive(true);
                }
                if(null != enableText)
                {
                    enableText.SetActive(true);
                }

                joystickIdx -= 1;

                // The choice is stored on the local player at once, with no save call in this
                // class.
                Services.Get<PlayerManager>().GetLocalPlayer(false).SetJoystickType((ri.Joystick.JoyStickType)joystickIdx);
            }
        }

        private void SetToggleValueChangedCallback(string gameObjPath, UnityAction<bool> callback)
        {
            // A missing object only logs a warning, so the remaining toggles still get their
            // handlers.
            GameObject go = GameObjectUtils.FindChildByPath(Root, gameObjPath);
            if(null != go)
            {
                SetToggleValueChangedCallback(go.GetComponent<Toggle>(),callback);
            }
            else
            {
                RiDebug.LogWarning("GameObject NOT found ! gameObjPath="+gameObjPath);
            }
        }

        private void SetToggleValueChangedCallback(Toggle toggle,UnityAction<bool> callback)
        {
            if(null != toggle)
            {
                // AddListener adds a listener and does not replace one, so binding the same toggle
                // twice would run the handler twice per change.
                toggle.onValueChanged.AddListener(callback);
            }
            else
            {
                RiDebug.LogWarning("Toggle is null !");
            }
        }

        private void RefreshGooglePlaySignInUI()
        {
            Toggle toggle = GameObjectUtils.FindChildByPath(Root, CHILD_GOOGLE_PLAY_SIGN_IN).GetComponent<Toggle>();
            // Reads the service's sign-in flag, not the saved settings data, so the toggle shows
            // the live sign-in state.
            toggle.isOn = ServIns.GameSettingsService.GooglePlaySignedIn;
        }

        private void OnVibrationOnTouchBallChanged(bool tick)
        {
            // Each change is saved immediately, and the label is set to one of two localized
            // strings chosen by tick.
            ServIns.GameSettingsService.Data.Vibration = tick;
            ServIns.GameSettingsService.Save();

            // Both vibration toggles call this handler, but only the RumbleText label is
            // rewritten.
            TextMeshProUGUI onOffText = GameObjectUtils.FindChildByPath(Root, "Grid/AdditionalOptions/ImageBackground/RumbleText/OnOffText").GetComponent<TextMeshProUGUI>();
            onOffText.text = tick ? LocalizationManager.Localize (198) : LocalizationManager.Localize (199);
        }

        private void OnGooglePlaySignInChanged(bool tick)
        {
            // The toggle is reset to the current sign-in state right away; it changes only when a
            // sign-in or sign-out success event arrives. That reset calls back here with the
            // current state, which sends nothing.
            if(tick == ServIns.GameSettingsService.GooglePlaySignedIn)
            {
                return;
            }
            RefreshGooglePlaySignInUI();

            // Ticking sends the social sign-in request and unticking sends the sign-out request,
            // each with null data.
            if(tick)
            {
                Services.Get<EventManager>().SendEvent((int)EGameEvents.EGE_SOCIAL_SIGNIN, null);
            }
            else
            {
                Services.Get<EventManager>().SendEvent((int)EGameEvents.EGE_SOCIAL_SIGNOUT, null);
            }
        }

        private void OnPlayMusicToggleChanged(bool p_enable)
        {
            // Same save-then-relabel steps as vibration, applied to the music label.
            ServIns.GameSettingsService.Data.PlayMusic = p_enable;
            ServIns.GameSettingsService.Save();

            TextMeshProUGUI onOffText = GameObjectUtils.FindChildByPath(Root, "Grid/AdditionalOptions/ImageBackground/MusicText/OnOffText").GetComponent<TextMeshProUGUI>();
            onOffText.text = p_enable ? LocalizationManager.Localize (198) : LocalizationManager.Localize (199);
        }

        private void OnPlaySfxToggleChanged(bool p_enable)
        {
            // Same steps again, applied to the sound-effects label.
            ServIns.GameSettingsService.Data.PlaySfx = p_enable;
            ServIns.GameSettingsService.Save();

            TextMeshProUGUI onOffText = GameObjectUtils.FindChildByPath(Root, "Grid/AdditionalOptions/ImageBackground/SoundFXText/OnOffText").GetComponent<TextMeshProUGUI>();
            onOffText.text = p_enable ? LocalizationManager.Localize (198) : LocalizationManager.Localize (199);
        }
    }
}
