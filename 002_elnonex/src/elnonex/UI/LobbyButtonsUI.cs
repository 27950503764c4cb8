/*
 * Drives the main lobby tab bar of Garage, QuickPlay, Shopping and Options toggles, and reports
 * the chosen tab by sending Lobby_ChangePanel with the enum value. It loads the same prefab as
 * LobbyButtonsMainUI but hides the OK button and turns Watch into a one-button notice. Other code
 * can switch tabs by raising the Lobby_OnGoToShopClicked or Lobby_OnBack* events, which all go
 * through the same click handler. The constructor registers those listeners and then selects
 * Garage, so Garage is the starting panel.
 */
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
    public class LobbyButtonsUI : ScreenBase
    {
        /// <summary>
        /// Other screens send these values as the Lobby_ChangePanel payload, for example HudUI with
        /// Shopping and LobbyShoppingUI with Garage.
        /// </summary>
        public enum EButton
        {
            None,
            Garage,
            QuickPlay,
            Shopping,
            Options,
            Empty
        }

        /// <summary>
        /// Holds the four tab toggles; a missing child in the prefab makes the constructor throw
        /// when it reads GetComponent.
        /// </summary>
        private Dictionary<EButton, Toggle> m_buttons;
        GameObject m_btnWatch;

        // event's
        GameEventListener m_eventListener;

        // ------------------------
        // constructor/destructor
        // ------------------------

        public LobbyButtonsUI() : base()
        {
            this.LoadScreen("Assets/Bundles/UIPrefabs/Lobby/LobbyButtonsUI.prefab", CanvasType.Normal, true, "ui_prefabs");

            m_buttons = new Dictionary<EButton, Toggle>();
            m_buttons.Add(EButton.Garage, GameObjectUtils.FindChildByPath(Root, "Buttons/Garage").GetComponent<Toggle>());
            m_buttons.Add(EButton.QuickPlay, GameObjectUtils.FindChildByPath(Root, "Buttons/QuickPlay").GetComponent<Toggle>());
            m_buttons.Add(EButton.Shopping, GameObjectUtils.FindChildByPath(Root, "Buttons/Shopping").GetComponent<Toggle>());
            m_buttons.Add(EButton.Options, GameObjectUtils.FindChildByPath(Root, "Buttons/Options").GetComponent<Toggle>());

            GameObjectUtils.FindChildByPath(Root, "Buttons/OK").SetActive(false);

            foreach (KeyValuePair<EButton, Toggle> btn in m_buttons)
            {
                // The tag carries the enum as an int for OnButtonClicked; for example, Shopping is
                // stored as 3.
                btn.Value.gameObject.AddComponent<UITags>().Int = (int)btn.Key;
                SetOnClickedObjCallback(btn.Value.gameObject, OnButtonClicked);
            }

            m_btnWatch = GameObjectUtils.FindChildByPath(Root, "Buttons/Watch");
            UIEventListener.Get(m_btnWatch).onClick = delegate ()
            {
                // The Watch button opens a one-button notice with no title and no callback, and it
                // does not change the tab.
                ManagerComponent<SoundManager>.Instance.PlaySfx((int)SoundManager.SFX_DEFINE.SFX_CLICK);

                ManagerComponent<PopupManager>.Instance.LoadDialogBox(delegate (DialogueBoxUI p_popup)
                {
                    p_popup.SetTitle(string.Empty);
                    p_popup.SetBodyText(LocalizationManager.Localize(112));
                    p_popup.SetBtnText(LocalizationManager.Localize(16));
                    p_popup.SetBtnCb(null);
                });
            };

            RegisterEvents();

            // Runs after RegisterEvents, so the tabs show Garage and a Lobby_ChangePanel with
            // Garage is sent as soon as the screen is built.
            OnButtonClicked(m_buttons[EButton.Garage].gameObject);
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

            m_eventListener.ListenForEvent((int)EGameEvents.Lobby_OnGoToShopClicked, delegate (object eventData)
            {
                // This route plays the click sound itself before switching to Shopping.
                ManagerComponent<SoundManager>.Instance.PlaySfx((int)SoundManager.SFX_DEFINE.SFX_CLICK);

                OnButtonClicked(m_buttons[EButton.Shopping].gameObject);
                return null;
            });

            m_eventListener.ListenForEvent((int)EGameEvents.Lobby_OnBackToQuickPlay, delegate (object eventData)
            {
                OnButtonClicked(m_buttons[EButton.QuickPlay].gameObject);
                return null;
            });

            m_eventListener.ListenForEvent((int)EGameEvents.Lobby_OnBackToShopping, delegate (object eventData)
            {
                OnButtonClicked(m_buttons[EButton.Shopping].gameObject);
                // The incoming payload is passed on unchanged as the store type, after the
                // Shopping panel change has been sent.
                Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Lobby_StoreSetItem, eventData);
                return null;
            });

            m_eventListener.ListenForEvent((int)EGameEvents.Lobby_OnBackToSettings, delegate (object eventData)
            {
                OnButtonClicked(m_buttons[EButton.Options].gameObject);
                return null;
            });

        }

        /// event-handler/class
        
        void SetActivedTab(EButton ebutton)
        {
            // Exactly one toggle ends up on for a mapped key; None or Empty leave all of them off.
            foreach (KeyValuePair<EButton, Toggle> item in m_buttons)
            {
                item.Value.isOn = item.Key == ebutton;
            }
        }

        void OnButtonClicked(GameObject sender)
        {
            UITags tags = sender.GetComponent<UITags>();
            // The sender must carry the UITags added in the constructor, or this line throws on
            // the null component.
            EButton ebutton = (EButton)tags.Int;
            SetActivedTab(ebutton);

            // The enum itself is the payload, so listeners can tell which panel to show.
            Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Lobby_ChangePanel, ebutton);
        }

    }
}
