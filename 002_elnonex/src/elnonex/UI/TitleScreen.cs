/*
 * Builds the title screen from its prefab and routes its buttons to game events. The constructor
 * creates a hidden NetworkRoomSettingUI and finds the one player, create room and add room buttons
 * by name. It binds each to a handler that sends its title screen event with no payload. The
 * settings button toggles the network setting UI, and the player and spectator toggles send
 * TogglePlayer with true or false; these three play a click sound first.
 */
using UnityEngine;
using ELNONEX.Utils;
using ELNONEX.Event;
using ELNONEX.UI;
using UnityEngine.UI;

namespace ELNONEX.UI
{
    public class TitleScreen : ScreenBase
    {
        public GameObject m_onePlayerButton;
        public GameObject m_createRoomButton;
        public GameObject m_addRoomButton;
        public GameObject m_multiPlayerButton;
        public ToggleGroup m_toggleGroup;

        public NetworkRoomSettingUI m_NetworkSettingUI;

        public TitleScreen()
        {
            LoadScreen("Assets/Bundles/UIPrefabs/TitleScreen.prefab", CanvasType.Normal, true, "ui_prefabs");
            m_NetworkSettingUI = new NetworkRoomSettingUI();
            // Starts hidden until the settings button toggles it.
            m_NetworkSettingUI.Visible = false;

            m_onePlayerButton = GameObjectUtils.FindChild(this.Root, "Button_OnePlayer");
            m_createRoomButton = GameObjectUtils.FindChild(this.Root, "Button_CreateRoom");
            m_addRoomButton = GameObjectUtils.FindChild(this.Root, "Button_AddRoom");

            UIEventListener.Get(m_onePlayerButton).onClick = OnOnePlayerClicked;
            UIEventListener.Get(m_createRoomButton).onClick = OnCreateBattleClicked;
            UIEventListener.Get(m_addRoomButton).onClick = OnAddBattleClicked;

            var settingBtn = GameObjectUtils.FindChild(this.Root, "Button_MultiPlayerSetting");
            UIEventListener.Get(settingBtn).onClick = () =>
            {
                SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_CLICK);
                m_NetworkSettingUI.Visible = !m_NetworkSettingUI.Visible;
            };

            // The same TogglePlayer event carries true for player and false for spectator, so
            // listeners tell the two apart by the payload.
            UIEventListener.Get(GameObjectUtils.FindChild(Root, "PlayerToggle")).onClick = () => 
            {
                SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_CLICK);
                Services.Get<EventManager>().SendEvent(EGameEvents.TogglePlayer, true); 
            };
            UIEventListener.Get(GameObjectUtils.FindChild(Root, "SpectatorToggle")).onClick = () => 
            {
                SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_CLICK);
                Services.Get<EventManager>().SendEvent(EGameEvents.TogglePlayer, false); 
            };
        }

        public void VisibleNetworkBtns(bool visible)
        {
            // The constructor does not look this button up, so m_multiPlayerButton must be
            // assigned from outside before this is called.
            m_multiPlayerButton.SetActive(visible);
        }


        private void OnOnePlayerClicked()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.OnTitleScreenOnePlayButtonClicked, null);
        }

        private void OnCreateBattleClicked()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.OnTitleScreenCreateBattleButtonClicked, null);
        }

        private void OnAddBattleClicked()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.OnTitleScreenAddBattleButtonClicked, null);
        }
    }
}
