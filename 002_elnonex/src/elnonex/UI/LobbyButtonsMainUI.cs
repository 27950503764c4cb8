/*
 * Drives the lobby's tab bar in its post-match form, with Garage, QuickPlay and Settings toggles
 * plus an OK button, and turns presses into lobby events. It loads the same prefab as
 * LobbyButtonsUI but hides the Watch button. Each toggle is tagged with its enum value, so one
 * handler can tell which was pressed, light only that tab and send the matching event. Both OK and
 * any tab press clear the team name lists in MainGameDataManager; tab presses also empty the head
 * icon list. A Lobby_EnableCarMatchButtons event shows or hides QuickPlay, Garage and OK together.
 */
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
    public class LobbyButtonsMainUI : ScreenBase
    {

        /// <summary>
        /// Tag values are the enum's integer values: None 0, Garage 1, QuickPlay 2, Settings 3.
        /// </summary>
        public enum EButton
        {
            None,
            Garage,
            QuickPlay,
            Settings,
        }

        /// <summary>
        /// Holds exactly the three toggles added in the constructor; None has no entry.
        /// </summary>
        private Dictionary<EButton, Toggle> m_buttons;

        GameObject m_buttonReturn;

        // event's
        GameEventListener m_eventListener;

        // ------------------------
        // constructor/destructor
        // ------------------------
        public LobbyButtonsMainUI() : base()
        {
            this.LoadScreen("Assets/Bundles/UIPrefabs/Lobby/LobbyButtonsUI.prefab", CanvasType.Normal, true, "ui_prefabs");

            m_buttons = new Dictionary<EButton, Toggle>();
            m_buttons.Add(EButton.Garage, GameObjectUtils.FindChildByPath(Root, "Buttons/Garage").GetComponent<Toggle>());
            m_buttons.Add(EButton.QuickPlay, GameObjectUtils.FindChildByPath(Root, "Buttons/QuickPlay").GetComponent<Toggle>());
            // The Settings entry is bound to the child named Options in the prefab.
            m_buttons.Add(EButton.Settings, GameObjectUtils.FindChildByPath(Root, "Buttons/Options").GetComponent<Toggle>());
            GameObjectUtils.FindChildByPath(Root, "Buttons/Watch").SetActive(false);
            m_buttonReturn      = GameObjectUtils.FindChildByPath(Root, "Buttons/OK");

            // The front-end event goes out before the team name lists are nulled.
            UIEventListener.Get(m_buttonReturn).onClick = delegate ()
            {
                Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Lobby_ReturnToFrontEnd, null);
                Services.Get<MainGameDataManager>().m_teamBlueNames = null;
                Services.Get<MainGameDataManager>().m_teamRedNames = null;
            };

            foreach (KeyValuePair<EButton, Toggle> btn in m_buttons)
            {
                // The tag stores the enum as an int so OnButtonClicked can map the sender back to
                // its button. The dictionary keys are unique, so each toggle gets one tag.
                btn.Value.gameObject.AddComponent<UITags>().Int = (int)btn.Key;
                SetOnClickedObjCallback(btn.Value.gameObject, OnButtonClicked);
            }

            RegisterEvents();
        }

        public override void Destroy()
        {
            if (null != m_eventListener)
            {
                m_eventListener.Destroy();
                m_eventListener = null;
            }
 
            base.Destroy();
        }

        void RegisterEvents()
        {
            m_eventListener = new GameEventListener();

            m_eventListener.ListenForEvent((int)EGameEvents.Lobby_EnableCarMatchButtons, OnEnableCarMatchButtons);
        }

        // ----------------------
        /// event-handler/class
        // ----------------------

        public EventResult OnEnableCarMatchButtons(object p_eventData)
        {
            // The payload must be a boxed bool, because the unboxing cast throws on any other type
            // or on null.
            var visible = (bool)p_eventData;

            GameObject _btnQuickplay = GameObjectUtils.FindChildByPath(Root, "Buttons/QuickPlay");
            GameObject _btnGarage = GameObjectUtils.FindChildByPath(Root, "Buttons/Garage");
            GameObject _btnOk = GameObjectUtils.FindChildByPath(Root, "Buttons/OK");

            // Each button is checked on its own, so one missing child only logs an error and the
            // others are still toggled.
            if (null != _btnQuickplay)
            {
                _btnQuickplay.SetActive(visible);
            }
            else
            {
                RiDebug.LogError("Unable to find button : QuickPlay");
            }

            if (null != _btnGarage)
            {
                _btnGarage.SetActive(visible);
            }
            else
            {
                RiDebug.LogError("Unable to find button : Garage");
            }

            if (null != _btnOk)
            {
                _btnOk.SetActive(visible);
            }
            else
            {
                RiDebug.LogError("Unable to find button : PlayAgain");
            }

            return null;
        }

        /// <summary>
        /// Turns on only the toggle whose key matches and turns off the rest. Passing None turns
        /// every toggle off.
        /// </summary>
        void SetActivedTab(EButton ebutton)
        {
            foreach (KeyValuePair<EButton, Toggle> item in m_buttons)
            {
                item.Value.isOn = item.Key == ebutton;
            }
        }

        /// <summary>
        /// Shared match data is cleared before the tag is read, so it is reset even if the
        /// following lookup fails.
        /// </summary>
        void OnButtonClicked(GameObject sender)
        {
            Services.Get<MainGameDataManager>().m_teamRedNames = null;
            Services.Get<MainGameDataManager>().m_teamBlueNames = null;
            Services.Get<MainGameDataManager>().m_HeadIcons.Clear();
            UITags tags = sender.GetComponent<UITags>();
            // Example: a sender tagged 2 becomes QuickPlay, lights that tab and sends
            // Lobby_QuickPlayClicked.
            EButton ebutton = (EButton)tags.Int;
            SetActivedTab(ebutton);

            // None has no case, so it would only update the tabs and send nothing.
            switch (ebutton)
            {
                case EButton.Garage:
                    Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Lobby_GoToGarage, null);
                    break;
                case EButton.QuickPlay:
                    Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Lobby_QuickPlayClicked, null);
                    break;
                case EButton.Settings:
                    Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Lobby_SettingsClicked, null);
                    break;
            }
        }

    }
}
