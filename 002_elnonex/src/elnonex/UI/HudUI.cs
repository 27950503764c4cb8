/*
 * Shows the local player's soft and hard currency totals in the lobby header, and turns taps on
 * either currency into a jump to the store. The constructor loads the prefab, finds both currency
 * buttons and subscribes HandleUpdateHud to Lobby_RequestUpdateHud, so the shown totals change
 * only when other code raises that event. A tap checks the network first. Online, it sends
 * Lobby_ChangePanel with the Shopping tab and then Lobby_StoreSetItem with a product type;
 * offline, it opens a one-button notice instead.
 */
using ELNONEX.Event;
using ELNONEX.RB.Data;
using ELNONEX.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI
{
    public class HudUI : ScreenBase
    {
        GameEventListener _eventListener;

        GameObject buttonCoin, buttonBill;

        // ------------------------
        // constructor/destructor
        // ------------------------
        public  HudUI() : base()
        {
            this.LoadScreen("Assets/Bundles/UIPrefabs/Lobby/HudUI.prefab", CanvasType.Normal, true, "ui_prefabs");
            // These child names must match the prefab exactly, and the same names appear in the
            // value-text paths read by HandleUpdateHud.
            buttonCoin = GameObjectUtils.FindChild(Root, "Coin(Soft)");
            buttonBill = GameObjectUtils.FindChild(Root, "Bill(Hard)");

            _eventListener = new GameEventListener();
            _eventListener.ListenForEvent((int)EGameEvents.Lobby_RequestUpdateHud, HandleUpdateHud);

            // The coin button opens the store on the Exchange list, where bills are traded for
            // coins; the bill button below opens the Purchase list.
            UIEventListener.Get(buttonCoin).onClick = () =>
            {
                if (Tools.Network.CheckNetwork())
                {
                    // The panel change goes out before the store type, the same order
                    // LobbyButtonsUI uses when it handles Lobby_OnBackToShopping.
                    Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Lobby_ChangePanel, LobbyButtonsUI.EButton.Shopping);
                    Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Lobby_StoreSetItem, IAPSettings.EProductType.Exchange);
                }
                else
                {
                    // Offline taps send no events, so the current panel stays as it is.
                    ManagerComponent<PopupManager>.Instance.LoadDialogBox(delegate (DialogueBoxUI p_popup)
                    {
                        p_popup.SetTitle(LocalizationManager.Localize(110));
                        p_popup.SetBodyText(LocalizationManager.Localize(111));
                        p_popup.SetBtnText(LocalizationManager.Localize(13));
                        p_popup.SetBtnCb(null);
                    });
                }
            };

            UIEventListener.Get(buttonBill).onClick = () =>
            {
                if (Tools.Network.CheckNetwork())
                {
                    Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Lobby_ChangePanel, LobbyButtonsUI.EButton.Shopping);
                    Services.Get<ELNONEX.Event.EventManager>().SendEvent((int)EGameEvents.Lobby_StoreSetItem, IAPSettings.EProductType.Purchase);
                }
                else
                {
                    ManagerComponent<PopupManager>.Instance.LoadDialogBox(delegate (DialogueBoxUI p_popup)
                    {
                        p_popup.SetTitle(LocalizationManager.Localize(110));
                        p_popup.SetBodyText(LocalizationManager.Localize(111));
                        p_popup.SetBtnText(LocalizationManager.Localize(13));
                        p_popup.SetBtnCb(null);
                    });
                }
            };

        }

        public override void Destroy()
        {
            // The null check plus the reset let a repeated Destroy skip the listener and go
            // straight to the base teardown.
            if (null != _eventListener)
            {
                _eventListener.Destroy();
                _eventListener = null;
            }
            base.Destroy();
        }

        /// <summary>
        /// Ignores the payload and reads both totals from the local player, finding the text
        /// objects by path on each call. For example, Coin 1500 and Bill 12 display as "1500" and
        /// "12".
        /// </summary>
        EventResult HandleUpdateHud(object eventData)
        {
            LocalPlayerCtrl player = Services.Get<PlayerManager>().GetLocalPlayer(false) as LocalPlayerCtrl;

            GameObject name = GameObjectUtils.FindChildByPath(Root, "PlayerInfo/Name/Text");
            GameObject coin = GameObjectUtils.FindChildByPath(Root, "Currencies/Coin(Soft)/Value/Text");
            GameObject bill = GameObjectUtils.FindChildByPath(Root, "Currencies/Bill(Hard)/Value/Text");

            coin.GetComponent<TextMeshProUGUI>().text = player.Coin.ToString();
            bill.GetComponent<TextMeshProUGUI>().text = player.Bill.ToString();

            return null;
        }

    }
}
