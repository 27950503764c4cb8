/*
 * Drives a popup of room controls for a networked match. Each button only sends a command event.
 * Join and Start begin disabled and are re-enabled by incoming events: Join when a match is
 * created, Start when a room-state update lists at least one player. Clicking either disables it
 * again, so one click sends one request until the next enabling event. A show event toggles the
 * popup and fills in the server address from NetworkDataManager.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using ELNONEX.Event;
using ELNONEX.Networking.Messages;

namespace ELNONEX.UI
{
    public class BulletNetworkRoomCtrlUI : ScreenBase
    {
        GameEventListener eventListener;

        /// <summary>
        /// Holds only Join and Start, in the order given by the index constants below.
        /// </summary>
        List<Button> buttons;

        TextMeshProUGUI textServerIp;

        const int IDX_BUTTON_JOIN = 0;
        const int IDX_BUTTON_START = 1;

        public BulletNetworkRoomCtrlUI(bool isPopup)
        {
            LoadScreen("UI/BulletNetworkRoomCtrlUI", CanvasType.Popup, false, "ui_prefabs");

            this.InitEventListener();

            this.SetOnClickedCallback("Buttons/Join", this.OnJoinClicked);
            this.SetOnClickedCallback("Buttons/Start", this.OnStartClicked);
            this.SetOnClickedCallback("Buttons/RedAI/Add", this.OnRedAiAddClicked);
            this.SetOnClickedCallback("Buttons/RedAI/Remove", this.OnRedAiRemoveClicked);
            this.SetOnClickedCallback("Buttons/BlueAI/Add", this.OnBlueAiAddClicked);
            this.SetOnClickedCallback("Buttons/BlueAI/Remove", this.OnBlueAiRemoveClicked);

            this.buttons = new List<Button>();
            // Added in index order: Join at 0, Start at 1.
            this.buttons.Add(Utils.GameObjectUtils.GetChildComponentByPath<Button>(Root, "Buttons/Join"));
            this.buttons.Add(Utils.GameObjectUtils.GetChildComponentByPath<Button>(Root, "Buttons/Start"));

            // Neither button can be used until the match-created and room-state events arrive.
            this.buttons[IDX_BUTTON_JOIN].interactable = false;
            this.buttons[IDX_BUTTON_START].interactable = false;

            this.textServerIp = Utils.GameObjectUtils.GetChildComponentByPath<TextMeshProUGUI>(Root, "Infos/TextServerIp");
        }

        /// <summary>
        /// Stops listening before the base teardown, so the handlers no longer touch this screen's
        /// buttons.
        /// </summary>
        public override void Destroy()
        {
            if (this.eventListener != null)
            {
                this.eventListener.Destroy();
                this.eventListener = null;
            }

            base.Destroy();
        }

        void InitEventListener()
        {
            this.eventListener = new GameEventListener();
            this.eventListener.ListenForEvent(EGameEvents.Bullet_NetworkRoomCtrl_Show, this.HandleShow);
            this.eventListener.ListenForEvent(EGameEvents.Bullet_NetworkRoomState_UpdateState, this.HandleUpdateState);
            this.eventListener.ListenForEvent(EGameEvents.NetworkServer_MatchCreated, this.HandleMatchCreated);
        }

        void OnJoinClicked()
        {
            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Bullet_NetworkCommand_RequestJoinRoom);

            // Stays disabled until the next match-created event.
            this.buttons[IDX_BUTTON_JOIN].interactable = false;
        }

        void OnStartClicked()
        {
            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Bullet_NetworkCommand_StartRoom);
            
            // Re-enabled by the next room-state update that lists a player.
            this.buttons[IDX_BUTTON_START].interactable = false;
        }

        /// <summary>
        /// The AI add and remove buttons only send their request events and change nothing locally.
        /// </summary>
        void OnRedAiAddClicked()
        {
            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Bullet_NetworkCommand_RequestAddRedAI);
        }

        void OnRedAiRemoveClicked()
        {
            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Bullet_NetworkCommand_RequestRemoveRedAI);
        }

        void OnBlueAiAddClicked()
        {
            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Bullet_NetworkCommand_RequestAddBlueAI);
        }

        void OnBlueAiRemoveClicked()
        {
            Utils.Services.Get<EventManager>().SendEvent(EGameEvents.Bullet_NetworkCommand_RequestRemoveBlueAI);
        }

        EventResult HandleShow(object eventData)
        {
            // The event data must be a bool; true shows the popup and refreshes the address text.
            this.Visible = (bool)eventData;
            if (this.Visible)
            {
                this.textServerIp.text = string.Format("Server Ip: {0}", Utils.Services.Get<NetworkDataManager>().ServerIP);
            }
            return null;
        }

        EventResult HandleUpdateState(object eventData)
        {
            RoomState.Data data = (RoomState.Data)eventData;
            // An empty player list disables Start and any player enables it, which is also what
            // re-enables it after a click.
            this.buttons[IDX_BUTTON_START].interactable = data.players.Length > 0;
            return null;
        }

        EventResult HandleMatchCreated(object eventData)
        {
            this.buttons[IDX_BUTTON_JOIN].interactable = true;
            return null;
        }
    }
}
